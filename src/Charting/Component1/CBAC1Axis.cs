using System;
using System.Drawing;

namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// This is the implementaion of the ICBAAxis interface provided by the Component1 chart control.
    /// </summary>
    public class CBAC1Axis : ICBAAxis
    {

        private C1.Win.C1Chart.Axis axis;           // The reference to the C1.Win.C1Chart.Axis object which is bound to this instance.

        private double panZoomMin = Double.NegativeInfinity;                                        // The limit value on how far in the negative direction that an axis can be panned.
        private double panZoomMax = Double.PositiveInfinity;                                        // The limit value on how far in the positive direction that an axis can be panned.

        /// <summary>
        /// The CBAC1Axis contructor which takes the C1Axis object to bind with.
        /// Also initializes the C1Axis with default values.
        /// </summary>
        /// <param name="axis">The C1.Win.C1Chart.Axis object to bind with.</param>
        public CBAC1Axis(C1.Win.C1Chart.Axis axis)
        {
            this.axis = axis;
            // Spacing starts automatic. Every real change to Min or Max later goes through
            // updateFracDigits, which assigns UnitMajor directly.
            axis.AutoMajor = true;
            axis.AutoMinor = true;
            axis.NoAnnoOverlap = true;
            axis.AnnoFormat = C1.Win.C1Chart.FormatEnum.DecimalPlaces;
            axis.AnnoMethod = C1.Win.C1Chart.AnnotationMethodEnum.ValueLabels;
        }


        /// <summary>
        /// Returns the C1.Win.C1Chart.Axis object which is bound to this instance.
        /// </summary>
        /// <returns>The C1.Win.C1Chart.Axis object which is bound to this instance.</returns>
        public C1.Win.C1Chart.Axis getAxis()
        {
            return axis;
        }

        /// <summary>
        /// Picks a major grid step that gives 5 to 10 intervals across Max - Min. The loop finds
        /// the power of ten d for which span/d lies in [1, 10], and the ladder below divides d by
        /// 10, 8, 4, 2 or 1. Example: a span of 37 gives d = 10, span/d = 3.7, step 5, about 7
        /// intervals. Without a positive, finite span (setMinMax sets Min before Max) the step is kept.
        /// </summary>
        private void updateFracDigits()
        {
            if (!(axis.Max - axis.Min > 0) || double.IsInfinity(axis.Max - axis.Min))
                return;
            double d = 1;
            double _d;
            while(true)
            {
                _d = (axis.Max - axis.Min) / d;
                if (_d > 10)
                    d *= 10;
                else if (_d < 1)
                    d /= 10;
                else
                    break;
            }
            // Ratio up to 1 uses d/10, up to 1.25 uses d/8, up to 2.5 uses d/4, up to 5 uses d/2,
            // and above 5 uses d itself. A span of 1.2 gives step 0.125, about 9.6 intervals.
            if (_d <= 1)
                d /= 10;
            else if (_d <= 1.25)
                d /= 8;
            else if (_d <= 2.5)
                d /= 4;
            else if (_d <= 5)
                d /= 2;
            axis.UnitMajor = d;
        }

        #region ICBAAxis implementaions
        /// <summary>
        /// Gets or sets the logarithmic value of this axis.
        /// </summary>
        public bool IsLogarithmic
        {
            get
            {
                return axis.IsLogarithmic;
            }
            set
            {
                axis.IsLogarithmic = value;
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the major gridlines for this axis.
        /// </summary>
        public bool MajorIsVisible
        {
            get
            {
                return axis.GridMajor.Visible;
            }
            set
            {
                axis.GridMajor.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum value of this axis.
        /// </summary>
        public double Max
        {
            get
            {
                return axis.Max;
            }
            set
            {
                // The step is recomputed only on an actual change; setting the same value leaves
                // UnitMajor as it is.
                bool change = axis.Max != value;
                axis.Max = value;
                if (change)
                    updateFracDigits();
            }
        }
        /// <summary>
        /// Gets or sets the minumum value of this axis.
        /// </summary>
        public double Min
        {
            get
            {
                return axis.Min;
            }
            set
            {
                bool change = axis.Min != value;
                axis.Min = value;
                if (change)
                    updateFracDigits();
            }
        }

        /// <summary>
        /// Combines setting the Min and Max min one method.
        /// </summary>
        /// <param name="min">The value to set Min to.</param>
        /// <param name="max">The value to set Max to.</param>
        public void setMinMax(double min, double max)
        {
            // Min is set first and each assignment recomputes the step, so the first recompute
            // sees the new Min with the old Max.
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Gets or sets teh visibility of the minor grildines for this axis.
        /// </summary>
        public bool MinorIsVisible
        {
            get
            {
                return axis.GridMinor.Visible;
            }
            set
            {
                axis.GridMinor.Visible = value;
            }
        }
        /// <summary>
        /// Gets the number of markers for this axis.
        /// </summary>
        public int NumMarkers
        {
            get
            {
                return axis.ValueLabels.Count;
            }
        }


        /// <summary>
        /// Gets or sets title text for this axis.
        /// </summary>
        public string Text
        {
            get
            {
                return axis.Text;
            }
            set
            {
                axis.Text = value;
            }
        }

        /// <summary>
        /// The distance between two major grid lines.
        /// </summary>
        public double UnitMajor
        {
            get
            {
                return axis.UnitMajor;
            }
        }

        /// <summary>
        /// The distance between two minor grid lines.
        /// </summary>
        public double UnitMinor
        {
            get
            {
                return axis.UnitMinor;
            }
        }

        /// <summary>
        /// Gets or sets the displayablilty of the scrollbar for this axis.
        /// </summary>
        public bool ScrollEnabled
        {
            get
            {
                return axis.ScrollBar.Visible;
            }
            set
            {
                // The scroll bar settings below are applied only when scrolling is turned on;
                // turning it off just hides the bar. Scale 1 is the value the zoom-out methods
                // treat as fully zoomed out.
                axis.ScrollBar.Visible = value;
                if (value)
                {
                    axis.ScrollBar.Alignment = System.Drawing.StringAlignment.Center;
                    axis.ScrollBar.Appearance = C1.Win.C1Chart.ScrollBarAppearanceEnum.Normal;
                    axis.ScrollBar.Buttons = C1.Win.C1Chart.AxisScrollBarButtonFlags.NextMinor;
                    axis.ScrollBar.ScrollKeys = C1.Win.C1Chart.ScrollKeyFlags.LeftRight;
                    axis.ScrollBar.Scale = 1;
                }
            }
        }

        /// <summary>
        /// Perform one zoom in operation on this axis.
        /// </summary>
        public void zoomIn()
        {
            // Check if we can scroll.
            if (ScrollEnabled)
            {
                // We can, zoom by shrinking the scrollbar scale by 10%.
                double _min;
                // The new Min is taken from the range before the scale changes: 5% of the span, so
                // 0..100 gives 5.
                _min = Min + (Max - Min) * 0.05;

                // zoom in
                axis.ScrollBar.Scale *= 0.9;
                // At 0.9 per step, scale 1 reaches the 0.01 floor on the 44th zoom. Once clamped,
                // Min is left alone, so the view stops moving.
                if (axis.ScrollBar.Scale <= 0.01)
                {
                    // Lock scale
                    axis.ScrollBar.Scale = 0.01;
                }
                else
                {
                    // update min
                    Min = _min;
                }
            }
            else
            {
                // Shrinks the span by 10% around its centre, so 0..100 becomes 5..95. Max is set
                // first, and each set recomputes the grid step.
                double val = (Max - Min) * 0.05;
                Max -= val;                     // Change the value of the axis
                Min += val;
            }
        }

        /// <summary>
        /// Perform one zoom out operation on this axis.
        /// </summary>
        public void zoomOut()
        {
            if (ScrollEnabled)
            {
                // We can scroll, zoom by growing the scrollbar scale by 10%.
                double _min;
                // As in zoomIn, the new Min comes from the range before the scale changes.
                _min = Min - (Max - Min) * 0.05;

                // Dividing by 0.9 grows the scale about 11% per step. At 1 it is clamped and Min
                // is left alone.
                axis.ScrollBar.Scale /= 0.9;
                if (axis.ScrollBar.Scale >= 1)
                {
                    // Lock scale
                    axis.ScrollBar.Scale = 1;
                }
                else
                {
                    // update min
                    Min = _min;
                }
            }
            else
            {
                double val = (Max - Min) * 0.05;
                Max += val;                     // Change the value of the axis
                Min -= val;
                // Only this non-scrolling branch clamps to the pan limits. Max is clamped before
                // Min, so a range grown to -5..105 with limits 0 and 100 comes back as 0..100.
                if (this.Max > this.PanZoomMax)
                    this.Max = this.PanZoomMax;
                if (this.Min < this.PanZoomMin)
                    this.Min = this.PanZoomMin;
            }
        }

        /// <summary>
        /// Zoom in at a particular point.
        /// THIS IS DIFFERENT FROM zoomIn()
        /// </summary>
        /// <param name="pnt">The position the zoom to in on.</param>
        public void zoomInPoint(double pnt)
        {
            if (ScrollEnabled)
            {
                // ratio is pnt's relative position in the current range: 0 at Min, 1 at Max.
                double ratio = (pnt - Min) / (Max - Min);
                axis.ScrollBar.Scale *= 0.9;    // In...
                if (axis.ScrollBar.Scale <= 0.01)
                    // lock
                    axis.ScrollBar.Scale = 0.01;
                // Min is shifted so the point at ratio lands back on pnt. Unlike zoomIn, this
                // shift happens even when the scale was clamped.
                double NewMax = this.Min + (this.Max - this.Min) * ratio;

                double change = pnt - NewMax;
                this.Min += change;
            }
            else
            {

                double ratio = (pnt - Min) / (Max - Min);

                //Zoom in
                Max -= (Max - Min) * 0.1 * (1.0 - ratio);
                // Max moves first, so this line uses the already shortened span, and the shift
                // below corrects for that. Example: 0..100 with pnt 20 gives Max 92, then Min
                // 1.84, where 20 would sit at 19.872. Shifting both ends by 0.128 gives
                // 1.968..92.128, with 20 again at 20% of the range.
                Min += (Max - Min) * 0.1 * ratio;

                double mouseData = Min + (Max - Min) * ratio;

                double change = pnt - mouseData;
                Max += change;
                Min += change;
            }
        }

        /// <summary>
        /// Zoom out at a particular point.
        /// THIS IS DIFFERENT FROM zoomOut()
        /// </summary>
        /// <param name="pnt"></param>
        public void zoomOutPoint(double pnt)
        {
            if (ScrollEnabled)
            {
                double ratio = (pnt - Min) / (Max - Min);
                axis.ScrollBar.Scale /= 0.9;    // Out
                if (axis.ScrollBar.Scale >= 1)
                {
                    // lock
                    axis.ScrollBar.Scale = 1;
                }
                else
                {
                    // Here the shift is skipped when the scale reaches its limit of 1.
                    double NewMax = this.Min + (this.Max - this.Min) * ratio;

                    double change = pnt - NewMax;
                    this.Min += change;
                }
            }
            else
            {
                double ratio = (pnt - Min) / (Max - Min);

                //Zoom out
                Max += (Max - Min) * 0.1 * (1.0 - ratio);
                // This uses the same two-step scheme as zoomInPoint: 0..100 with pnt 20 becomes
                // -2.032..108.128, keeping 20 at 20% of the range.
                Min -= (Max - Min) * 0.1 * ratio;

                double mouseData = Min + (Max - Min) * ratio;

                double change = pnt - mouseData;
                Max += change;
                Min += change;

                // Clamping runs after the shift, so hitting a limit can move pnt away from its
                // relative position.
                if (this.Max > this.PanZoomMax)
                    this.Max = this.PanZoomMax;
                if (this.Min < this.PanZoomMin)
                    this.Min = this.PanZoomMin;
            }
        }

        /// <summary>
        /// The maximum value that we should be able to pan & zoom until.
        /// </summary>
        public double PanZoomMax
        {
            // Defaults to positive infinity, so no clamp applies until a limit is set.
            get { return this.panZoomMax; }
            set { this.panZoomMax = value; }
        }

        /// <summary>
        /// The minimum value that we should be able to pan & zoom until.
        /// </summary>
        public double PanZoomMin
        {
            // Defaults to negative infinity, which leaves Min unclamped.
            get { return this.panZoomMin; }
            set { this.panZoomMin = value; }
        }

        /// <summary>
        /// Add a marker to this axis.
        /// </summary>
        /// <param name="markerPos">The position of the marker in reference to this axis.</param>
        /// <param name="color">The color of the marker.</param>
        /// <returns>The index of the marker in the axis.</returns>
        public int addMarker(double markerPos, Color color)
        {
            // Markers are value labels with no text, drawn as coloured grid lines at markerPos.
            C1.Win.C1Chart.ValueLabel label = this.axis.ValueLabels.AddNewLabel();
            label.Color = color;
            label.Text = "";
            label.GridLine = true;
            label.NumericValue = markerPos;
            label.Appearance = C1.Win.C1Chart.ValueLabelAppearanceEnum.Line;
            // The index is the marker's position in ValueLabels and stays valid only until an
            // earlier marker is removed.
            return axis.ValueLabels.Count - 1;
        }

        /// <summary>
        /// Removes all markers on this axis.
        /// </summary>
        public void clearMarkers()
        {
            this.axis.ValueLabels.Clear();
        }

        /// <summary>
        /// Get the color of a particular marker on this axis.
        /// </summary>
        /// <param name="index">The index of the marker.</param>
        /// <returns></returns>
        public Color getMarkerColor(int index)
        {
            // Out-of-range indexes return black rather than throwing.
            if (index < 0 || index >= this.axis.ValueLabels.Count)
                return Color.Black;

            return this.axis.ValueLabels[index].Color;
        }

        /// <summary>
        /// Get the value of a particular marker on this axis. IN number
        /// </summary>
        /// <param name="index">The index of the marker.</param>
        /// <returns></returns>
        public double getMarkerPos(int index)
        {
            // Out-of-range indexes return 0.0, which is also a valid position, so check against
            // NumMarkers first.
            if (index < 0 || index >= this.axis.ValueLabels.Count) return 0.0;
            return this.axis.ValueLabels[index].NumericValue;
        }

        /// <summary>
        /// Remove a particular marker on this axis.
        /// </summary>
        /// <param name="index">The index of the marker to remove.</param>
        /// <returns></returns>
        public bool removeMarker(int index)
        {
            if (index >= 0 && index < this.axis.ValueLabels.Count)
            {
                // Removal shifts every later marker down one index.
                this.axis.ValueLabels.RemoveAt(index);
                return true;
            }
            return false;
        }

        #endregion ICBAAxis implementations
    }
}
