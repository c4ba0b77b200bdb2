using System;
using System.Collections.Generic;
using System.Drawing;

namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// This is the implementaion of the ICBASeries interface provided by the Component1 chart control.
    /// </summary>
    public class CBAC1Series : ICBASeries
    {
        /// <summary>
        /// Series with this many raw points or more are thinned to at most this many plotted
        /// points; smaller ones are plotted whole.
        /// </summary>
        private const int MaxNumPts = 12000;                                                    // The maximum number of points rendered for a series.

        C1.Win.C1Chart.ChartDataSeries chartSeries = new C1.Win.C1Chart.ChartDataSeries();      // The C1.Win.C1Chart.ChartDataSeries used for actually charting. This series will be rendered in the chart.
        C1.Win.C1Chart.ChartDataSeries legendSeries = new C1.Win.C1Chart.ChartDataSeries();     // The C1.Win.C1Chart.ChartDataSeries the represents this series in the legend. This series is NOT rendered in the chart.

        /// <summary>
        /// Color, Pattern and setStyleSelected change only ls and ss and never assign them to the
        /// series again.
        /// </summary>
        C1.Win.C1Chart.ChartLineStyle ls = new C1.Win.C1Chart.ChartLineStyle();                 // A stock C1.Win.C1Chart.ChartLineStyle object for this series.
        C1.Win.C1Chart.ChartSymbolStyle ss = new C1.Win.C1Chart.ChartSymbolStyle();             // A stock C1.Win.C1Chart.ChartSymbolSTyle object for this series.

        private CBAC1Chart parent;                                                              // The chart on which this series belongs.

        private bool isSubSeries;                                                               // Whether or not this series is a subseries.
        private CBAC1Series subSeries;                                                          // The subseries of this series or null.

        private CBAC1Axis xaxis;                                                                // The x-axis of this series.
        private CBAC1Axis yaxis;                                                                // The y-axis of this series.

        private TestInfo ti;                                                                    // The TestInfo object for this series.

        /// <summary>
        /// The CBAC1Series constructor.
        /// Also initializes the series with default values.
        /// </summary>
        public CBAC1Series(CBAC1Axis xaxis, CBAC1Axis yaxis, TestInfo ti, CBAC1Chart chart)
        {
            // Initialize default values.
            this.ls.Pattern = C1.Win.C1Chart.LinePatternEnum.Solid;
            this.ls.Thickness = 2;
            this.ls.Color = Color.Black;

            this.ss.Color = Color.Black;

            this.chartSeries = new C1.Win.C1Chart.ChartDataSeries();
            this.chartSeries.Display = C1.Win.C1Chart.SeriesDisplayEnum.Show;
            this.chartSeries.Label = String.Empty;
            // The plotted series stays out of the legend and legendSeries provides the entry, so
            // each series is listed once.
            this.chartSeries.LegendEntry = false;
            this.chartSeries.LineStyle = this.ls;
            this.chartSeries.SymbolStyle = this.ss;
            this.DataPointSymbolStyle = CBASymbolStyle.None;

            this.legendSeries = new C1.Win.C1Chart.ChartDataSeries();
            // Shown with no data points, so it adds only a legend entry.
            this.legendSeries.Display = C1.Win.C1Chart.SeriesDisplayEnum.NoDataPoints;
            this.legendSeries.Label = String.Empty;
            this.legendSeries.LegendEntry = true;
            this.legendSeries.LineStyle = this.ls;
            this.legendSeries.SymbolStyle = this.chartSeries.SymbolStyle;

            this.xaxis = xaxis;
            this.yaxis = yaxis;
            this.ti = ti;
            this.parent = chart;

            this.xvalues = new List<double>();
            this.yvalues = new List<double>();
        }

        List<double> xvalues;
        List<double> yvalues;

        #region ICBASeries implementation
        /// <summary>
        /// Gets or sets the color on this series.
        /// </summary>
        public Color Color
        {
            get
            {
                return this.ls.Color;
            }
            set
            {
                this.ls.Color = value;
                this.ss.Color = value;
            }
        }

        /// <summary>
        /// Gets whether this series has a subseries.
        /// </summary>
        public bool HasSubSeries
        {
            get
            {
                return this.SubSeries != null;
            }
        }

        /// <summary>
        /// Gets or sets whether or not this series should appear in the legend.
        /// </summary>
        public bool InLegend
        {
            get
            {
                return this.legendSeries.LegendEntry;
            }
            set
            {
                this.legendSeries.LegendEntry = value;
            }
        }

        /// <summary>
        /// Gets the boolean whether or not we are a subseries.
        /// </summary>
        public bool IsSubSeries
        {
            get
            {
                return this.isSubSeries;
            }
            set
            {
                this.isSubSeries = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not this series is visible on the chart.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.chartSeries.Display == C1.Win.C1Chart.SeriesDisplayEnum.Show;
            }
            set
            {
                // Hiding sets NoDataPoints instead of removing the series, so its data and the
                // separate legend entry remain.
                this.chartSeries.Display = value ? C1.Win.C1Chart.SeriesDisplayEnum.Show : C1.Win.C1Chart.SeriesDisplayEnum.NoDataPoints;
            }
        }

        /// <summary>
        /// Gets or sets the label for this series. This label is displayed in the legend.
        /// </summary>
        public String Label
        {
            get
            {
                return this.chartSeries.Label;
            }
            set
            {
                // Both series carry the label. The legend text comes from legendSeries, since only
                // it is a legend entry.
                this.chartSeries.Label = value;
                this.legendSeries.Label = value;
            }
        }

        public TestInfo SeriesTestInfo
        {
            get
            {
                return ti;
            }
        }

        bool m_SetIgnoreMaxY_Do = false;
        double m_SetIgnoreMaxY_Val = 0;

        /// <summary>
        /// Sets a y cut-off. Plotted and stored points with Y at or above v are removed now, so a
        /// later re-thinning cannot bring them back, and later addXY calls drop such points before
        /// storing them.
        /// </summary>
        public void SetIgnoreMaxY ( double v )
        {
            m_SetIgnoreMaxY_Do = true;
            m_SetIgnoreMaxY_Val = v;

            for ( int i = this.chartSeries.Y.Length, ii = 0; ii < i; ii++ )
            {
                if ( ( double )this.chartSeries.Y[ii] >= m_SetIgnoreMaxY_Val )
                {
                    this.chartSeries.Y.RemoveAt ( ii );
                    this.chartSeries.X.RemoveAt ( ii );
                    // After a removal, the next element has moved into slot ii, so both the index
                    // and the bound step back one.
                    --i;
                    --ii;
                }
            }

            for ( int ri = this.xvalues.Count - 1; ri >= 0; ri-- )
            {
                if ( this.yvalues[ri] >= m_SetIgnoreMaxY_Val )
                {
                    this.xvalues.RemoveAt ( ri );
                    this.yvalues.RemoveAt ( ri );
                }
            }
        }

        /// <summary>
        /// Linear scan of the raw x values. On ties the earlier index wins, and an empty list gives
        /// 0.
        /// </summary>
        public int getClosest ( double x )
        {
            int index = 0;
            double dist = double.PositiveInfinity;
            for ( int i = 0; i < xvalues.Count; i++ )
            {
                if ( Math.Abs ( xvalues[i] - x ) < dist )
                {
                    index = i;
                    dist = Math.Abs ( xvalues[i] - x );
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the last raw x, which is the largest only when points arrive in ascending x.
        /// Unlike MaxX, it throws on an empty series.
        /// </summary>
        public double XCeiling
        {
            get
            {
                return xvalues[xvalues.Count - 1];
            }
        }

        public int MaxCount
        {
            get
            {
                return xvalues.Count;
            }
        }

        public double MaxZoom
        {
            get
            {
                // Cap over raw count: 48000 points give 0.25, fewer than 12000 give more than 1,
                // and no points give positive infinity.
                return (double ) MaxNumPts / xvalues.Count;
            }
        }

        public double MaxX
        {
            get
            {
                // Read from the raw list, while MaxY, MinX and MinY come from the plotted,
                // possibly thinned arrays.
                if ( xvalues.Count > 0 )
                    return xvalues[xvalues.Count - 1];
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets the maximum y value of this series.
        /// </summary>
        public double MaxY
        {
            get
            {
                return this.chartSeries.MaxY;
            }
        }

        /// <summary>
        /// Gets the minimum x value of this series.
        /// </summary>
        public double MinX
        {
            get
            {
                return this.chartSeries.MinX;
            }
        }

        /// <summary>
        /// Gets the minimum y value of this series
        /// </summary>
        public double MinY
        {
            get
            {
                return this.chartSeries.MinY;
            }
        }

        /// <summary>
        /// Gets or sets the symbol syle of the symbols at each data point.
        /// </summary>
        public CBASymbolStyle DataPointSymbolStyle
        {
            get
            {
                // Any shape other than the transparent diamond reads back as None.
                if ((this.ss.Shape) == C1.Win.C1Chart.SymbolShapeEnum.DiamondTransparent)
                    return CBASymbolStyle.Dot;
                else
                    return CBASymbolStyle.None;
            }
            set
            {
                if (value == CBASymbolStyle.Dot)
                {
                    this.ss.Shape = C1.Win.C1Chart.SymbolShapeEnum.DiamondTransparent;
                    this.ss.Size = 5;
                }
                else
                {
                    this.ss.Shape = C1.Win.C1Chart.SymbolShapeEnum.None;
                    this.ss.Size = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the pattern of the line for this series.
        /// </summary>
        public CBALinePattern Pattern
        {
            get
            {
                // Both casts map by integer value, so CBALinePattern must keep the member order of
                // the chart library's line pattern enum.
                return (CBALinePattern)this.ls.Pattern;
            }
            set
            {
                this.ls.Pattern = (C1.Win.C1Chart.LinePatternEnum)value;
            }
        }

        /// <summary>
        /// Gets or sets the subseries of this series.
        /// </summary>
        public ICBASeries SubSeries
        {
            get
            {
                return this.subSeries;
            }
            set
            {
                // Any other ICBASeries implementation throws InvalidCastException here; null
                // clears the subseries.
                this.subSeries = (CBAC1Series)value;
            }
        }

        /// <summary>
        /// Gets the number of data points in this series.
        /// </summary>
        public int Length
        {
            get
            {
                // Counts plotted points, at most MaxNumPts once thinned; MaxCount gives the raw
                // count.
                return this.chartSeries.X.Length;
            }
        }

        /// <summary>
        /// Needs at least one point. Each call grows each axis Max by at most one 25% step, such as
        /// 100 to 125, and re-thins after each growth.
        /// </summary>
        public void checkBounds()
        {
            double do_x = this.xaxis.Max;
            if (xvalues[xvalues.Count - 1] > this.xaxis.Max)
            {
                this.xaxis.Max *= 1.25;
                updateSeries2();
            }
            double do_y = this.yaxis.Max;
            if (yvalues[yvalues.Count - 1] > this.yaxis.Max)
            {
                this.yaxis.Max *= 1.25;
                updateSeries2();
            }
        }


        /// <summary>
        /// Adds a series of data to this series all at once.
        /// </summary>
        /// <param name="xVals">The x-values to add.</param>
        /// <param name="yVals">The y-values to add.</param>
        public void addXY(double[] xVals, double[] yVals)
        {
            // With a y cut-off active, points go one by one through the single-point overload, so
            // they are filtered and appended. Otherwise the raw lists are replaced by copies of
            // the arrays. yVals must be at least as long as xVals.
            if (m_SetIgnoreMaxY_Do)
            {
                for ( int i = xVals.Length, ii = 0; ii < i; ii++ )
                {
                    addXY ( xVals[ii], yVals[ii] );
                }
                return;
            }

            this.xvalues = new List<double>(xVals);
            this.yvalues = new List<double>(yVals);

            // While the chart reports no series, this series is thinned with the chart's pan and
            // zoom and sets the x range. Otherwise it is thinned around the current x view and
            // every series is refreshed.
            if (this.parent.isSeriesListEmpty)
                updateSeries(this.parent.pan, this.parent.zoom);
            else
            {
                updateSeries2();
                this.parent.updateAllSeries();
            }
        }

        public void addXY(double x, double y)
        {
            // Points at or above the cut-off never reach either list.
            if (m_SetIgnoreMaxY_Do && y >= m_SetIgnoreMaxY_Val)
            {
                return;
            }
            if (this.xvalues == null)
                this.xvalues = new List<double>();
            if (this.yvalues == null)
                this.yvalues = new List<double>();

            this.xvalues.Add(x);
            this.yvalues.Add(y);
            // The point is drawn at once; the next thinning pass rebuilds the plotted arrays from
            // the raw lists.
            this.chartSeries.X.Add(x);
            this.chartSeries.Y.Add(y);

            {
                // Make sure we are within bounds. (x)
                double t = this.xaxis.Max;
                // Past the pan limit, the limit grows by 25%, such as 100 to 125. The view Max
                // follows only when it sat exactly at the limit, so a zoomed-in view is kept. With
                // the default infinite limit this never fires.
                if (x > this.xaxis.PanZoomMax)
                {
                    if (this.xaxis.Max == this.xaxis.PanZoomMax)
                        this.xaxis.Max *= 1.25;
                    this.xaxis.PanZoomMax *= 1.25;
                    this.updateSeries2();
                    this.parent.updateAllSeries();
                }
            }

            {
                //Make sure we are within bounds. (y)
                double t = this.yaxis.Max;
                if (y > this.yaxis.PanZoomMax)
                {
                    if (this.yaxis.Max == this.yaxis.PanZoomMax)
                        this.yaxis.Max *= 1.25;
                    this.yaxis.PanZoomMax *= 1.25;
                    this.updateSeries2();
                    this.parent.updateAllSeries();
                }
            }
        }

        /// <summary>
        /// Thins from a raw index offset: thispan is the first raw index sampled and must lie
        /// inside the list, and thiszoom scales the step.
        /// </summary>
        public void updateSeries(int thispan, double thiszoom)
        {
            try
            {
                if (xvalues.Count < MaxNumPts)
                {
                    // No decimating needed, just copy
                    this.chartSeries.X.CopyDataIn(this.xvalues.ToArray());
                    this.chartSeries.Y.CopyDataIn(this.yvalues.ToArray());
                }
                else
                {
                    List<double> _xvalues = new List<double>();
                    List<double> _yvalues = new List<double>();

                    // Step = thiszoom × count / MaxNumPts, clamped to between 1 and count /
                    // MaxNumPts, so a zoom above 1 changes nothing. With 36000 points, zoom 1
                    // gives 3 (every third point), and zoom 0.5 gives 1.5, sampling indexes 0, 1,
                    // 3, 4, 6 and so on.
                    double blk_size = thiszoom * ((double)xvalues.Count / MaxNumPts);  // how many raw data points per plotted point

                    if (blk_size < 1)
                        blk_size = 1;

                    if (blk_size > (double)xvalues.Count / MaxNumPts)
                        blk_size = (double)xvalues.Count / MaxNumPts;

                    double index = 0;
                    for (int i = 0; i < MaxNumPts; i++)
                    {
                        _xvalues.Add(xvalues[(int)Math.Floor(index + thispan)]);
                        _yvalues.Add(yvalues[(int)Math.Floor(index + thispan)]);


                        index += blk_size;

                        // Sampling ends after MaxNumPts points or when the next index would leave
                        // the raw list. The check follows the add, so the first index is never
                        // tested.
                        if (index + thispan >= this.xvalues.Count || index + thispan < 0)
                            break;
                    }
                    this.chartSeries.X.CopyDataIn(_xvalues.ToArray());
                    this.chartSeries.Y.CopyDataIn(_yvalues.ToArray());
                }


                if (this.chartSeries.X.Length > 0)
                {
                    // Exact comparison: only a zoom of exactly 1 shows the full plotted range. Any
                    // other value shows the plotted points from one third to two thirds of the
                    // way, indexes 4000 and 8000 of 12000.
                    if (thiszoom == 1)
                    {
                        // All of the data.
                        this.xaxis.setMinMax((double )this.chartSeries.X[0], (double )this.chartSeries.X[this.chartSeries.X.Length - 1]);
                    }
                    else
                    {
                        // Just the middle 1/3rd of the data.
                        this.xaxis.setMinMax((double)this.chartSeries.X[(int)Math.Round(this.chartSeries.X.Length * 0.33333333d)],
                                            (double)this.chartSeries.X[(int)Math.Round(this.chartSeries.X.Length * 0.6666666d)]);
                    }
                }


                if (this.HasSubSeries)
                {
                    ((CBAC1Series)this.subSeries).updateSeries(thispan, thiszoom);
                }
            }
            catch (Exception e)
            {
                // Failures are passed to Program.ErrorHandler and do not reach the caller.
                Program.ErrorHandler(e);
            }
        }



        /// <summary>
        /// Re-thins around the current x view without changing the axes. About 4000 points cover
        /// the visible range, with a third of MaxNumPts before it and a third after it.
        /// </summary>
        public void updateSeries2()
        {
            if (xvalues.Count < MaxNumPts)
            {
                // No decimating needed, just copy
                this.chartSeries.X.CopyDataIn(xvalues.ToArray());
                this.chartSeries.Y.CopyDataIn(yvalues.ToArray());
            }
            else
            {
                List<double> _xvalues = new List<double>();
                List<double> _yvalues = new List<double>();

                // MaxNumPts / 3 is 4000 and both operands are int, so the step is truncated: a
                // visible span of 9999 raw indexes gives 2. It is clamped as in updateSeries, to
                // between 1 and count / MaxNumPts.
                double blk_size = (getClosest(this.xaxis.Max) - getClosest(this.xaxis.Min)) / (MaxNumPts / 3);  // how many raw data points per plotted point
                if (blk_size < 1)
                    blk_size = 1;

                if (blk_size > (double)MaxCount / MaxNumPts)
                    blk_size = (double)MaxCount / MaxNumPts;

                // Starts one visible width before the view and is kept within [0, count -
                // MaxNumPts]. Example: 120000 points with indexes 40000 to 60000 visible give step
                // 5 and start 20000, sampling 20000 to 79995.
                int startpos = this.getClosest(this.xaxis.Min) - (int)Math.Round((MaxNumPts / 3) * blk_size);
                if (startpos < 0) startpos = 0;
                if (startpos > MaxCount - MaxNumPts) startpos = MaxCount - MaxNumPts;

                double index = 0;
                for (int i = 0; i < MaxNumPts; i++)
                {
                    _xvalues.Add(xvalues[(int)Math.Floor(index + startpos)]);
                    _yvalues.Add(yvalues[(int)Math.Floor(index + startpos)]);


                    index += blk_size;

                    if (index + startpos >= this.xvalues.Count || index + startpos < 0)
                        break;
                }
                this.chartSeries.X.CopyDataIn(_xvalues.ToArray());
                this.chartSeries.Y.CopyDataIn(_yvalues.ToArray());
            }

            if (this.HasSubSeries)
            {
                this.subSeries.updateSeries2();
            }
        }


        #endregion ICBASeries implementations

        /// <summary>
        /// Indexes here count plotted points, not raw ones.
        /// </summary>
        public double getX(int index)
        {
            return (double)this.chartSeries.X[index];
        }

        public double getY(int index)
        {
            return (double)this.chartSeries.Y[index];
        }

        /// <summary>
        /// Exact match in the raw list, or -1 when absent. After thinning, this index differs from
        /// the getX/getY index of the same point.
        /// </summary>
        public int getPointIndex(double x)
        {
            return this.xvalues.IndexOf(x);
        }

        /// <summary>
        /// A utility method to style the line of this series when it is selected.
        /// </summary>
        /// <param name="isSelected">Whether or not this series is select.</param>
        public void setStyleSelected(bool isSelected)
        {
            this.ls.Thickness = isSelected ? 3 : 2;
        }

        /// <summary>
        /// Gets the C1Chart.SeriesDataSeries object bound to this instance.
        /// </summary>
        public C1.Win.C1Chart.ChartDataSeries ChartSeries
        {
            get
            {
                return this.chartSeries;
            }
        }

        /// <summary>
        /// Gets the C1Chart.SeriesDataSeries object which represents this series in the legend.
        /// </summary>
        public C1.Win.C1Chart.ChartDataSeries LegendSeries
        {
            get
            {
                return this.legendSeries;
            }
        }
    }
}
