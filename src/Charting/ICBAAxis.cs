using System;
using System.Drawing;

namespace IXMENEX.Charting
{
    /// <summary>
    /// Defines an interface for an axis. Normally modifications to the properties of an axis should only
    /// impact the axis object not the underlying charting control.
    /// </summary>
    public interface ICBAAxis
    {
        // Axis commands
        /// <summary>
        /// Gets or sets the minimum value of this axis.
        /// </summary>
        double Min { get;set;}
        /// <summary>
        /// Gets or sets the maximum value of this axis.
        /// </summary>
        double Max { get;set;}

        /// <summary>
        /// Combines setting the Min and Max min one method.
        /// </summary>
        /// <param name="min">The value to set Min to.</param>
        /// <param name="max">The value to set Max to.</param>
        void setMinMax(double min, double max);

        /// <summary>
        /// The maximum value that we should be able to pan & zoom until.
        /// </summary>
        double PanZoomMax
        {
            // In CBAC1Axis only the non-scrolling zoomOut and zoomOutPoint clamp Max to this
            // limit. Zoom-ins, scrolling zooms and direct Min or Max sets are not clamped. It
            // starts at positive infinity, which disables the clamp. CBAC1Series grows it by 25%
            // whenever an added point passes it.
            get;
            set;
        }

        /// <summary>
        /// The minimum value that we should be able to pan & zoom until.
        /// </summary>
        double PanZoomMin
        {
            // In CBAC1Axis this starts at negative infinity, and only the non-scrolling zoomOut
            // and zoomOutPoint clamp Min to it, after Max has been clamped.
            get;
            set;
        }
        // View commands

        /// <summary>
        /// The distance between two minor grid lines.
        /// </summary>
        double UnitMinor { get; }
        /// <summary>
        /// The distance between two major grid lines.
        /// </summary>
        double UnitMajor { get; }
        /// <summary>
        /// Gets or sets the teh visibility of the minor grildines for this axis.
        /// </summary>
        bool MinorIsVisible { get; set; }

        /// <summary>
        /// Gets or sets the visibility of the major gridlines for this axis.
        /// </summary>
        bool MajorIsVisible { get; set; }
        /// <summary>
        /// Gets or sets the logarithmic value of this axis.
        /// </summary>
        bool IsLogarithmic { get; set; }
        /// <summary>
        /// Gets or sets title text for this axis.
        /// </summary>
        String Text { get; set; }

        // Markers
        /// <summary>
        /// Add a marker to this axis.
        /// </summary>
        /// <param name="markerPos">The position of the marker in reference to this axis.</param>
        /// <param name="color">The color of the marker.</param>
        /// <returns>The index of the marker in the axis.</returns>
        int addMarker(double markerPos, Color color);
        /// <summary>
        /// Remove a particular marker on this axis.
        /// </summary>
        /// <param name="index">The index of the marker to remove.</param>
        /// <returns></returns>
        bool removeMarker(int index);
        /// <summary>
        /// Gets the position of a particular marker on this axis.
        /// </summary>
        /// <param name="index">The index of the marker.</param>
        /// <returns></returns>
        double getMarkerPos(int index);
        /// <summary>
        /// Gets the color of a particular marker on this axis.
        /// </summary>
        /// <param name="index">The index of the marker.</param>
        /// <returns></returns>
        Color getMarkerColor(int index);
        /// <summary>
        /// Gets the number of markers for this axis.
        /// </summary>
        int NumMarkers { get; }
        /// <summary>
        /// Removes all markers on this axis.
        /// </summary>
        void clearMarkers();
    }
}
