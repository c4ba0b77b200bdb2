using System;
using System.Drawing;
using IXMENEX;
using System.Windows.Forms;

namespace IXMENEX.Charting
{
    /// <summary>
    /// Defines an interface that provides a common API for different charting and drawing controls.
    /// </summary>
    public interface ICBAChart
    {

        /// <summary>
        /// Gets the control object itself.
        /// </summary>
        /// <returns></returns>
        Control getControl();

        /// <summary>
        /// Determines if a point is on the actual chart (i.e. between the axes) as opposed to on the axes.
        /// </summary>
        /// <param name="pnt">The point to test.</param>
        /// <returns></returns>
        bool pointInChartArea(Point pnt);

        /// <summary>
        /// Uses a (x,y) co-ordinate to locate an enclosing region within the chart control
        /// (such pas the axes, the plot area etc.). This can be used for hit testing on the control.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        CBAChartRegion regionFromCoord(int x, int y);

        // Chart commands

        /// <summary>
        /// Gets or sets whether or not text should be drawn anti-aliased.
        /// </summary>
        bool UseAntiAliasedText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not lines, axes, points etc, should be drawn anti-aliased.
        /// </summary>
        bool UseAntiAliasedGraphics
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the header text of the chart. Assigning text to this property automatically
        /// enables HeaderIsVisible.
        /// </summary>
        String HeaderText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not the header is visible. Setting the property HeaderText automatically
        /// enables this property.
        /// </summary>
        bool HeaderIsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not the legend is visible.
        /// </summary>
        bool LegendIsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Performs one zoom in operation on the current axes of this chart.
        /// </summary>
        void zoomIn();

        /// <summary>
        /// Performs one zoom out operation on the current axes of this chart.
        /// </summary>
        void zoomOut();

        /// <summary>
        /// Gets or sets whether or not panning should be performed on this chart.
        /// </summary>
        bool PanSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether or not the chart data/axis/labels should be repainted.
        /// </summary>
        bool Repaint
        {
            get;
            set;
        }

        // Axis commands

        /// <summary>
        /// Gets the x(bottom)-axis of the chart.
        /// </summary>
        ICBAAxis AxisX
        {
            // On a CBAC1Axis, PanZoomMin and PanZoomMax start at the infinities, so zooming out is
            // unclamped until a caller sets them.
            get;
        }

        /// <summary>
        /// Gets the y(left)-axis of the chart.
        /// </summary>
        ICBAAxis AxisY
        {
            // A CBAC1Series grows the PanZoomMax of its axes by 25% whenever an added point passes
            // it. It also grows Max when the view sits exactly at that limit.
            get;
        }

        /// <summary>
        /// Gets the y2(right)-axis of the chart.
        /// </summary>
        ICBAAxis AxisY2
        {
            get;
        }

        /// <summary>
        /// Gets or sets wether or not the y2(right)-axis is displayed on the chart.
        /// </summary>
        bool Y2Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets wether or not the x(bottom)-axis has a scroll bar.
        /// </summary>
        bool XScrollEnabled
        {
            // On a CBAC1Axis the scroll setting decides how zooming works. With it on, zoom calls
            // change the scroll bar scale between 0.01 and 1. With it off, they move Min and Max
            // directly. Turning it on resets the scale to 1.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets wether or not the y(left)-axis has a scroll bar.
        /// </summary>
        bool YScrollEnabled
        {
            get;
            set;
        }

        // point highlight commands;
        /// <summary>
        /// Higlights the data point closest to the specified point.
        /// </summary>
        /// <param name="pnt">Where the user clicked.</param>
        /// <returns>Whether or not a closest point was found that was within range.</returns>
        bool highlightNearDataPoint(Point pnt);

        /// <summary>
        /// Gets the index of the highlighted series if there is one.
        /// </summary>
        int HighlightedSeries
        {
            // highlightNearDataPoint reports whether a point was found. The interface gives no
            // sentinel here for the case of nothing highlighted.
            get;
        }

        /// <summary>
        /// Gets the index of the heighlighted point on the highlighed series if there is one.
        /// </summary>
        int HighlightedPoint
        {
            // In CBAC1Series, getX and getY count plotted, possibly thinned points, while
            // getPointIndex returns raw indexes. Use the kind of index this value was taken from.
            get;
        }

        /// <summary>
        /// Gets whether or not the highlighted series if there is one is bound to the y(left) or the y2(right) axis.
        /// </summary>
        bool HighlightedIsY2
        {
            get;
        }

        // series select/deselect commands
        /// <summary>
        /// Selects a series in the legend if one is at the specified coordinate.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        bool legendSelctSeries(int x, int y);

        /// <summary>
        /// Select a series on the chart area nearest to the specified coordinate.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        bool selectNearSeries(int x, int y);

        /// <summary>
        /// Unselects a currently selected series if one exists.
        /// </summary>
        void unselectSeries();

        /// <summary>
        /// Return whehter or not a particular series is selected.
        /// </summary>
        bool HasSelectedSeries
        {
            // The interface leaves SelectedSeriesIndex and SelectedSeries unspecified when nothing
            // is selected, so test this first.
            get;
        }

        /// <summary>
        /// Get the index of the selected series if there is one.
        /// </summary>
        int SelectedSeriesIndex
        {
            get;
        }

        /// <summary>
        /// Gets the reference to the selected series if one exists.
        /// </summary>
        ICBASeries SelectedSeries
        {
            get;
        }

        // all series commands

        /// <summary>
        /// Initializes a new series to the chart.
        /// </summary>
        /// <param name="ti">The TestInfo object for the series.</param>
        /// <returns></returns>
        ICBASeries addSeries(TestInfo ti);
        /// <summary>
        /// Gets the number of series on this chart.
        /// </summary>
        int NumSeries
        {
            get;
        }

        /// <summary>
        /// Gets the index of a particular series.
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        int indexOf(ICBASeries series);

        /// <summary>
        /// Gets the reference of a series from it's index.
        /// </summary>
        /// <param name="index">The index of the series to return</param>
        /// <returns></returns>
        ICBASeries getSeries(int index);
        /// <summary>
        /// Removes a specified series.
        /// </summary>
        /// <param name="index">Index of the series to remove.</param>
        /// <returns>Whether or not removed correctly.</returns>
        bool removeSeries(int index);

        /// <summary>
        /// Removes a specified series.
        /// </summary>
        /// <param name="series">The reference to the series to remove.</param>
        /// <returns>Whether or not removed correctly.</returns>
        bool removeSeries(ICBASeries series);

        /// <summary>
        /// Addes a subseries to the series at the specified index
        /// </summary>
        /// <param name="index">The index of the series.</param>
        /// <returns>Whether or not the subseries was added succesfully.</returns>
        bool addSubSeries(int index);

        /// <summary>
        /// Add a subseries to the specified series.
        /// </summary>
        /// <param name="series">The reference to the series to add a subseries to.</param>
        /// <returns>Whether or not the subseries was added succesfully (Always true).</returns>
        bool addSubSeries(ICBASeries series);

        /// <summary>
        /// Removes the subseries from the series at the specified index.
        /// </summary>
        /// <param name="index">The index of the series tor remove the subseries from.</param>
        /// <returns>Whether or not the subseries was removed successfully.</returns>
        bool removeSubSeries(int index);

        /// <summary>
        /// Removes the subseries from the specified series.
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        bool removeSubSeries(ICBASeries series);
        /// <summary>
        /// Set whether or not all of the subseries for all of the series on this chart should be displayed.
        /// </summary>
        bool AllSubseriesVisible
        {
            // Write-only, so callers that need the current state must keep it themselves.
            set;
        }

        /// <summary>
        /// Removes all series on the chart.
        /// </summary>
        void clearAllSeries();

        // Shadow commands

        /// <summary>
        /// Adds a vertical shadow region (where there are no points/drawing).
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="x1"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        int AddVerticalShadow(double x0, double x1, Color color);
        /// <summary>
        /// Adds a polyon shadow region (where there are no points/drawing).
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        int AddPolygonShadow(PointF[] polygon, Color color);
        /// <summary>
        /// Remove a shawdow region on the chart by it's index.
        /// </summary>
        /// <param name="index">The index of the region to remove.</param>
        void RemoveShadowRegion(int index);

        // Graphics commands
        /// <summary>
        /// Gets a bitmap representation of the current contents of the control.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        Image getImage(System.Drawing.Imaging.ImageFormat format);
        /// <summary>
        /// Draws the current contents of the control to the specified Graphics object/region.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="usePrintPreview"></param>
        /// <param name="isColor"></param>
        /// <param name="index"></param>
        void drawChart(Graphics g, Rectangle rect, bool usePrintPreview, bool isColor, int index = -1);

        // Label commands
        /// <summary>
        /// Gets the label at the specified coorninates.
        /// </summary>
        /// <remarks>
        /// If the point contains a data label and a non-data label, the data label is returned.
        /// </remarks>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        ICBALabel labelAtCoord(int x, int y);
        /// <summary>
        /// Add a data lable to the chart.
        /// </summary>
        /// <param name="noteData"></param>
        /// <param name="seriesIndex"></param>
        /// <param name="pointIndex"></param>
        /// <returns></returns>
        bool addLabel(NoteData noteData, int seriesIndex, int pointIndex);
        /// <summary>
        /// Adds a non-data label to the chart.
        /// </summary>
        /// <param name="noteData"></param>
        void addLabel(NoteData noteData);
        /// <summary>
        /// Removes the specified label from the chart.
        /// </summary>
        /// <param name="label"></param>
        void removeLabel(ICBALabel label);
        /// <summary>
        /// Sets whether or not all lables are visible.
        /// </summary>
        bool AllLabelsVisible
        {
            // Each CBAC1Label is made visible in both constructors, so new labels show regardless
            // of earlier settings here.
            get;
            set;
        }

        /// <summary>
        /// Removes all labels from the chart.
        /// </summary>
        void clearLabels();

        /// <summary>
        /// Resets the pan and zoom of the chart.
        /// </summary>
        void resetPanZoom();

        /// <summary>
        /// Force the chart to update/redraw itself.
        /// </summary>
        void forceUpdateSeries();

    }
}
