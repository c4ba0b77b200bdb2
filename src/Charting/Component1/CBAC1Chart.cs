/*
 * Puts a plotting chart and a legend-only chart side by side in a CtrlC1LegendScroll and drives
 * both through the ICBAChart interface. Each top-level series goes into group 0 on the X and Y
 * axes, and can own one sub-series in group 1 on the X and Y2 axes; the chart and legend series
 * lists are changed in step with cbaSeriesList, so a list position doubles as a chart series
 * index. Mouse-wheel zoom, drag transforms and button-up events pass new ranges to the CBAC1Axis
 * wrappers, then call updateSeries2 on every series so it re-samples for the visible range. Hover
 * hit tests look for a nearby data point first, then for a nearby line segment clipped to the
 * visible range, and mark the hit with point style 0 of its group plus a tooltip. Printing briefly
 * recolours, resizes and re-docks the control, renders it to a bitmap, and then puts every changed
 * setting back.
 */
using System;
using System.Collections.Generic; 
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging; 
using System.Drawing.Drawing2D;

using C1.Win.C1Chart;
using IXMENEX.Properties;

namespace IXMENEX.Charting.Component1 {
    /// <summary>
    /// Holds all chart state itself: both chart controls, the axis wrappers, the series and label
    /// lists, the selection and the hover highlight.
    /// </summary>
    public class CBAC1Chart : ICBAChart {
        private C1Chart chart = new C1Chart();
        /// <summary>
        /// Draws only the legend: setupDefaults hides its chart area and both of its groups. Every
        /// chart series gets a matching LegendSeries in the same group here, so legend hit tests
        /// can be mapped back to series.
        /// </summary>
        private C1Chart legendChart = new C1Chart();
        private CBAC1Axis xaxis;
        private CBAC1Axis yaxis;
        private CBAC1Axis y2axis;
        /// <summary>
        /// Together with hlPointIndex and hlGroupIndex this is the current hover highlight, and -1
        /// in all three means nothing is highlighted. highlightPoint sets all three at once and
        /// clearHighlight resets them. hlGroupIndex is 0 for the Y group and 1 for the Y2 group.
        /// </summary>
        private int hlSeriesIndex = -1;
        private int hlPointIndex = -1;
        private int hlGroupIndex = -1;
        /// <summary>
        /// Top-level series in the order they were added. addSeries and removeSeries change this
        /// list together with group 0 of both charts, so index i here is series i of group 0.
        /// Sub-series are not in this list; each is reached through its parent's SubSeries.
        /// </summary>
        private List<CBAC1Series> cbaSeriesList = new List<CBAC1Series>();
        private List<CBAC1Label> cbaLabelList = new List<CBAC1Label>();
        /// <summary>
        /// Null when no series is selected. highlightPoint reads it for the marker colours and for
        /// the series passed to the tooltip builder.
        /// </summary>
        private CBAC1Series selectedSeries;
        private ToolTip dataToolTip = new System.Windows.Forms.ToolTip();
        /// <summary>
        /// Set by transform when a drag has been accepted and the axis ranges changed. onPanMouseUp
        /// reads it to decide whether the series need re-sampling once the button is released.
        /// </summary>
        private bool refreshDataPan;
        /// <summary>
        /// New labels take this visibility in addLabel, and the AllLabelsVisible setter pushes it
        /// onto every existing label.
        /// </summary>
        private bool allLabelsVisible = true;
        /// <summary>
        /// Hosts both charts and is the control handed out by getControl. Coordinates passed into
        /// the public hit-test methods are in this control's client space.
        /// </summary>
        public CtrlC1LegendScroll ctrl; 

        /// <summary>
        /// The axis wrappers must exist before setupDefaults runs, because it subscribes to the Y
        /// and Y2 scroll bars through them.
        /// </summary>
        public CBAC1Chart() {
            this.xaxis = new CBAC1Axis(chart.ChartArea.AxisX);
            this.yaxis = new CBAC1Axis(chart.ChartArea.AxisY);
            this.y2axis = new CBAC1Axis(chart.ChartArea.AxisY2);
            this.setupDefaults(); 
        }

        /// <summary>
        /// Sets up appearance, interaction and event handlers for both charts. The order matters in
        /// places: the Interaction actions are set up before PanSelected is assigned, because that
        /// setter works by changing action modifiers. The highlight point styles are added here as
        /// the first entry of each group's PointStylesList, and later code depends on that
        /// position.
        /// </summary>
        private void setupDefaults() {
            this.chart.AllowDrop = false;  

            this.chart.Interaction.Enabled = true; 
            this.chart.Margin  = new System.Windows.Forms.Padding(0);
            this.chart.Name = "chtData";
            this.chart.TabIndex = 0;
            this.chart.Repaint = true; 
            this.chart.Visible = true;
            this.chart.ChartArea.Visible = true; 
            this.chart.ChartArea.PlotArea.Visible = true;
            this.chart.Legend.Visible = false;
            this.chart.Margin = new System.Windows.Forms.Padding(0);
            this.chart.Header.Visible = false; 
            this.chart.Legend.Visible = false; 
            this.chart.Footer.Visible = false; 

            this.legendChart.Repaint = true; 
            this.legendChart.Margin = new System.Windows.Forms.Padding(0); 
            this.legendChart.Visible = true;
            this.legendChart.Legend.Visible = true;
            this.legendChart.Legend.Compass = CompassEnum.North; 
            this.legendChart.Legend.Orientation = LegendOrientationEnum.East; 
            this.legendChart.ChartArea.Visible = false; 
            this.legendChart.ChartArea.PlotArea.Visible = false; 
            this.legendChart.Legend.Style.Autowrap = true; 
            this.legendChart.Footer.Visible = false;
            this.legendChart.Header.Visible = false;  
            // With both legend-chart groups hidden, only the legend entries of legendChart are
            // drawn.
            this.legendChart.ChartGroups.Group0.Visible = false; 
            this.legendChart.ChartGroups.Group1.Visible = false; 

            
            this.chart.Dock = DockStyle.Fill; 
            // The scroll control takes ownership of laying out both charts, so legend visibility
            // changes and printing go through ctrl.resize.
            this.ctrl = new CtrlC1LegendScroll(this.chart, this.legendChart); 

            // drawDataSeries supplies the pen for each series, layoutLabels places the notes, the
            // mouse wheel zooms, and Transform intercepts the library's own drag pan and zoom so
            // the axis wrappers can clamp and apply the range.
            this.chart.DrawDataSeries += new DrawDataSeriesEventHandler(this.drawDataSeries);
            this.chart.LayoutLabels += new EventHandler(this.layoutLabels);
            this.chart.MouseWheel += new MouseEventHandler(this.mouseZoom);  
            this.chart.Transform += new TransformEventHandler(this.transform);
            this.chart.MouseUp += new MouseEventHandler(this.onPanMouseUp);
            this.chart.MouseDown += new MouseEventHandler(this.onMouseDown); 

            this.chart.Cursor = System.Windows.Forms.Cursors.Default; 
            // Both vertical scroll bars go to the same handler, which copies each new value to the
            // other bar so Y and Y2 scroll together.
            this.yaxis.getAxis().ScrollBar.AxisScroll += new AxisScrollEventHandler(this.scroll);
            this.y2axis.getAxis().ScrollBar.AxisScroll += new AxisScrollEventHandler(this.scroll);
            this.chart.ChartGroups.Group0.Visible = true; 
            this.chart.ChartGroups.Group0.ChartType = Chart2DTypeEnum.XYPlot;  
            this.chart.ChartGroups.Group1.Visible = false; 
            this.chart.ChartGroups.Group1.ChartType = Chart2DTypeEnum.XYPlot; 

            this.xaxis.getAxis().Visible = true;
            this.yaxis.getAxis().Visible = true; 
            this.y2axis.getAxis().Visible = true; 

            this.chart.ChartArea.Style.BackColor = System.Drawing.Color.White;
            this.chart.ChartArea.Style.Border.BorderStyle = BorderStyleEnum.Sunken; 
            this.chart.ChartArea.Style.Border.Rounding.All = 10;
            this.chart.ChartArea.Style.ForeColor = System.Drawing.Color.Black;
            this.chart.ChartArea.Style.Border.Color = System.Drawing.Color.Black; 
            this.chart.Interaction.Enabled = true; 
            // Rotate and Scale have no mouse button. Translate and Zoom share the left button, and
            // the Shift modifier set by PanSelected decides which of them a left-drag triggers.
            this.chart.Interaction.Actions["Rotate"].MouseButton = System.Windows.Forms.MouseButtons.None; 
            this.chart.Interaction.Actions["Scale"].MouseButton = System.Windows.Forms.MouseButtons.None; 
            this.chart.Interaction.Actions["Translate"].MouseButton = System.Windows.Forms.MouseButtons.Left;
            this.chart.Interaction.Actions["Translate"].Axis = AxisFlagEnum.X | AxisFlagEnum.Y | AxisFlagEnum.Y2; 
            this.chart.Interaction.Actions["Zoom"].MouseButton = System.Windows.Forms.MouseButtons.Left; 
            this.chart.Interaction.Actions["Zoom"].Axis = AxisFlagEnum.X | AxisFlagEnum.Y | AxisFlagEnum.Y2;

            // false means a plain left-drag translates and Shift+drag zooms; the setter also
            // installs the panup2 resource cursor.
            this.PanSelected = false; 
            // One symbol style serves both groups. Its series and point index of -1 match no data
            // point, so nothing is marked until highlightPoint points the style at a real point.
            ChartSymbolStyle hlPtStyle = new ChartSymbolStyle();  
            hlPtStyle.Color = System.Drawing.Color.Black;
            hlPtStyle.OutlineColor = System.Drawing.Color.Black; 
            hlPtStyle.Size = 9;
            hlPtStyle.OutlineWidth = 1; 
            hlPtStyle.Shape = SymbolShapeEnum.Box; 
         
            PointStyle ptStyle;  
            // highlightPoint and clearHighlight read PointStylesList[0], so this style has to stay
            // the first point style in group 0, and the one below the first in group 1.
            ptStyle = this.chart.ChartGroups.Group0.ChartData.PointStylesList.AddNewPointStyle();
            ptStyle.SymbolStyle = hlPtStyle;
            ptStyle.SeriesIndex = -1;
            ptStyle.PointIndex = -1;
             
            ptStyle = this.chart.ChartGroups.Group1.ChartData.PointStylesList.AddNewPointStyle();
            ptStyle.SymbolStyle = hlPtStyle;
            ptStyle.SeriesIndex = -1;
            ptStyle.PointIndex = -1; 

            // Delays of 1 ms make the data tooltip appear almost at once while hovering, and it
            // stays up for 24 seconds.
            this.dataToolTip.InitialDelay = 1; 
            this.dataToolTip.ReshowDelay = 1; 
            this.dataToolTip.AutoPopDelay = 24000;  

            // These starting values match the 0 and 1.0 that resetPanZoom passes to each series.
            this.pan = 0;
            this.zoom = 1.0;
        }

        /// <summary>
        /// In translate mode (PanSelected false) the cursor becomes the pan_cursor2 resource while
        /// the button is down; onPanMouseUp puts panup2 back on release.
        /// </summary>
        private void onMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (!this.PanSelected) {
                this.chart.Cursor = new System.Windows.Forms.Cursor(Resources.pan_cursor2.Handle); 
            }
        }  

        public bool isSeriesListEmpty {
            get { return this.cbaSeriesList.Count <= 0; }
        }

        /// <summary>
        /// Plain stored values set to 0 and 1.0 in setupDefaults; nothing else in this class reads
        /// or writes them.
        /// </summary>
        public int pan { get; set; } 
        public double zoom { get; set; }

        /// <summary>
        /// Returns the composite control, not the inner chart, so callers get the legend and the
        /// plot together.
        /// </summary>
        public Control getControl() {
            return this.ctrl; 
        }

        /// <summary>
        /// pnt is in chart client coordinates. The rectangle is grown by one pixel on each side, so
        /// points on the plot border count as inside. Example: a plot area at (50,20) of size
        /// 300x200 becomes (49,19) of size 302x202, and Contains then accepts x from 49 to 350 and
        /// y from 19 to 220.
        /// </summary>
        public bool pointInChartArea(Point pnt) {
            PlotArea pt = this.chart.ChartArea.PlotArea;
            Rectangle rect = new System.Drawing.Rectangle(pt.Location, pt.Size);
            rect.X--;
            rect.Y--;
            rect.Height += 2;
            rect.Width += 2; 
            if (rect.Contains(pnt)) {
                return true; 
            }
            return false;
        }

        /// <summary>
        /// Delegates bounds checking to each top-level series; sub-series are not visited directly.
        /// </summary>
        public void checkBounds() {
            foreach (CBAC1Series series in this.cbaSeriesList) {
                series.checkBounds();
            }
        } 

        /// <summary>
        /// x and y are ctrl coordinates. The control first decides legend or chart content. Only
        /// for content is the point converted through screen coordinates into chart client space
        /// and passed to the chart's own region test. That result is cast by numeric value, so the
        /// two region enums must agree value for value; any other region stays None.
        /// </summary>
        public CBAChartRegion regionFromCoord(int x, int y) { 
            ChartRegionEnum region = ctrl.regionFromPoint(new Point(x, y));
            CBAChartRegion cbaRegion = CBAChartRegion.None;
            switch (region) {  
                case ChartRegionEnum.Legend:
                    cbaRegion = CBAChartRegion.Legend;
                    break;
                case ChartRegionEnum.ChartContent:
                    Point chartPt = chart.PointToClient(ctrl.PointToScreen(new Point(x, y)));
                    cbaRegion = (CBAChartRegion)chart.ChartRegionFromCoord(chartPt.X, chartPt.Y); 
                    break;
                default:
                    break;
            }
            return cbaRegion;
        }

        public bool UseAntiAliasedText {
            get { return this.chart.UseAntiAliasedText; }
            set { this.chart.UseAntiAliasedText = value; }
        }

        public bool UseAntiAliasedGraphics {
            get { return this.chart.UseAntiAliasedGraphics; }
            set { this.chart.UseAntiAliasedGraphics = value; }
        }
       

        public string HeaderText {
            get { return this.ctrl.ChartTitle; }
            set { this.ctrl.ChartTitle = value; }
        }

        public bool HeaderIsVisible {
            get { return this.ctrl.ChartTitleVisible; }
            set { this.ctrl.ChartTitleVisible = value; }
        }

        /// <summary>
        /// The setter calls ctrl.resize so the scroll control re-divides space between legend and
        /// plot, then repaints.
        /// </summary>
        public bool LegendIsVisible {
            get { return this.legendChart.Legend.Visible; }
            set {
                this.legendChart.Legend.Visible = value;
                this.ctrl.resize();
                this.ctrl.Refresh(); 
            } 
        }

        /// <summary>
        /// Widens the X and Y ranges, and Y2 only while the second axis is enabled. Each series
        /// then re-samples its data for the new visible range through updateSeries2.
        /// </summary>
        public void zoomOut() {
            this.xaxis.zoomOut();
            this.yaxis.zoomOut();
            if (Y2Enabled) {
                this.y2axis.zoomOut();
            }

            foreach (CBAC1Series series in cbaSeriesList) {
                series.updateSeries2(); 
            }
        }

        /// <summary>
        /// The same steps as zoomOut, but narrowing the ranges.
        /// </summary>
        public void zoomIn() {
            this.xaxis.zoomIn();
            this.yaxis.zoomIn();
            if (Y2Enabled) {
                this.y2axis.zoomIn();
            }

            foreach (CBAC1Series series in cbaSeriesList) {
                series.updateSeries2();
            }
        }

        /// <summary>
        /// Nothing is stored: the getter reads it back from the Zoom action's modifier. true makes
        /// a plain left-drag zoom and Shift+drag translate with the default cursor. false swaps the
        /// modifiers and shows the panup2 cursor.
        /// </summary>
        public bool PanSelected {
            get {   
                return this.chart.Interaction.Actions["Zoom"].Modifier == System.Windows.Forms.Keys.None; 
            }
            set {
                if (value) {
                    this.chart.Interaction.Actions["Zoom"].Modifier = System.Windows.Forms.Keys.None; 
                    this.chart.Interaction.Actions["Translate"].Modifier = System.Windows.Forms.Keys.Shift; 
                    this.chart.Cursor = System.Windows.Forms.Cursors.Default;
                } else {
                    this.chart.Interaction.Actions["Zoom"].Modifier = System.Windows.Forms.Keys.Shift;
                    this.chart.Interaction.Actions["Translate"].Modifier = System.Windows.Forms.Keys.None;
                    this.chart.Cursor = new System.Windows.Forms.Cursor(Resources.panup2.Handle);
                }
            }
        }

        /// <summary>
        /// Sets repainting on both charts together, so a batch of changes can be made without
        /// either one redrawing. selectSeries also checks this value before refreshing.
        /// </summary>
        public bool Repaint {
            get { return this.chart.Repaint; }
            set {
                this.chart.Repaint = value;
                this.legendChart.Repaint = value;
            }
        }
         
        /// <summary>
        /// Builds each series' pen from its line style, mapping the library's line patterns onto
        /// GDI+ dash styles. Pattern None falls through to Solid, so such a series still draws a
        /// solid line. A miter limit of 1 bevels sharp joins between samples. DisposePen hands the
        /// new pen to the chart, which disposes it after drawing.
        /// </summary>
        private void drawDataSeries(object sender, DrawDataSeriesEventArgs e) {
            ChartDataSeries ds = (ChartDataSeries)sender; 
            Pen pen = new Pen(ds.LineStyle.Color, (float)ds.LineStyle.Thickness);
            System.Drawing.Drawing2D.DashStyle ds2 = System.Drawing.Drawing2D.DashStyle.Solid;
            switch(ds.LineStyle.Pattern) {
                case LinePatternEnum.Dash: 
                    ds2 = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case LinePatternEnum.DashDot: 
                    ds2 = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case LinePatternEnum.DashDotDot: 
                    ds2 = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
                case LinePatternEnum.Dot: 
                    ds2 = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case LinePatternEnum.Solid: 
                    ds2 = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                case LinePatternEnum.None: 
                    ds2 = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }
            pen.DashStyle = ds2; 
            pen.MiterLimit = 1;
            e.Pen = pen; 
            e.DisposePen = true; 
        }

        /// <summary>
        /// Runs on the chart's LayoutLabels event, so label positions are worked out again from the
        /// current plot area on every layout and follow resizes and zooms.
        /// </summary>
        private void layoutLabels(object sender, EventArgs e) {
            foreach (CBAC1Label cbaLabel in cbaLabelList) {
                layout(cbaLabel);
            }
        }

        /// <summary>
        /// Pins a free label to a pixel position inside the plot area chosen by its compass. Edge
        /// and corner placements sit noteData.Offset pixels in from the edge; Auto uses the centre.
        /// Example: a plot area at (40,10) of size 400x300 with Offset 5 and NorthEast gives X =
        /// 40+400-5 = 435 and Y = 10+5 = 15. Orthogonal, Radial and unknown values leave the
        /// label's attach data as it was.
        /// </summary>
        private void layout(CBAC1Label label) {
            NoteData noteData = label.NoteData;
            switch (noteData.Compass) {
                case CBACompass.Auto:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + chart.ChartArea.PlotArea.Size.Width / 2;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + chart.ChartArea.PlotArea.Size.Height / 2;
                    label.Label.Compass = LabelCompassEnum.Auto;
                    break;
                case CBACompass.North:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + chart.ChartArea.PlotArea.Size.Width / 2;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + noteData.Offset;
                    label.Label.Compass = LabelCompassEnum.North;
                    break;
                case CBACompass.NorthEast:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + chart.ChartArea.PlotArea.Size.Width - noteData.Offset;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + noteData.Offset;
                    label.Label.Compass = LabelCompassEnum.NorthEast;
                    break;
                case CBACompass.East:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + chart.ChartArea.PlotArea.Size.Width - noteData.Offset;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + chart.ChartArea.PlotArea.Size.Height / 2;
                    label.Label.Compass = LabelCompassEnum.East;
                    break;
                case CBACompass.SouthEast:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + chart.ChartArea.PlotArea.Size.Width - noteData.Offset;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + chart.ChartArea.PlotArea.Size.Height - noteData.Offset;
                    label.Label.Compass = LabelCompassEnum.SouthEast;
                    break;
                case CBACompass.South:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + chart.ChartArea.PlotArea.Size.Width / 2;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + chart.ChartArea.PlotArea.Size.Height - noteData.Offset;
                    label.Label.Compass = LabelCompassEnum.South;
                    break;
                case CBACompass.SouthWest:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + noteData.Offset;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + chart.ChartArea.PlotArea.Size.Height - noteData.Offset;
                    label.Label.Compass = LabelCompassEnum.SouthWest;
                    break;
                case CBACompass.West:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + noteData.Offset;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + chart.ChartArea.PlotArea.Size.Height / 2;
                    label.Label.Compass = LabelCompassEnum.West;
                    break;
                case CBACompass.Orthogonal: 
                    break;
                case CBACompass.Radial: 
                    break;
                case CBACompass.NorthWest:
                    label.Label.AttachMethodData.X = chart.ChartArea.PlotArea.Location.X + noteData.Offset;
                    label.Label.AttachMethodData.Y = chart.ChartArea.PlotArea.Location.Y + noteData.Offset;
                    label.Label.Compass = LabelCompassEnum.NorthWest;
                    break;  
                default:
                    break;
            }
        } 

        /// <summary>
        /// Only resets each series through updateSeries(0, 1.0); the axis wrappers' ranges are not
        /// touched here.
        /// </summary>
        public void resetPanZoom() {
            foreach (CBAC1Series series in this.cbaSeriesList) {
                series.updateSeries(0, 1.0); 
            }
        }

        /// <summary>
        /// A negative wheel delta zooms out and a positive one zooms in, each around the data
        /// coordinate under the cursor; a delta of 0 does nothing. Events outside the plot area are
        /// ignored.
        /// </summary>
        private void mouseZoom(Object sender, System.Windows.Forms.MouseEventArgs e) {
            if (e.Delta < 0) {
                if (pointInChartArea(new Point(e.X, e.Y))) {
                    // NegativeInfinity marks a conversion that did not happen: if CoordToDataCoord
                    // leaves either value as it was, no axis is changed, but the highlight is
                    // still refreshed.
                    double xCoord = double.NegativeInfinity;
                    double yCoord = double.NegativeInfinity;
                    this.chart.ChartGroups.Group0.CoordToDataCoord(e.X, e.Y, ref xCoord, ref yCoord);
                    if (xCoord != double.NegativeInfinity && yCoord != double.NegativeInfinity) {
                        this.xaxis.zoomOutPoint(xCoord);
                        this.yaxis.zoomOutPoint(yCoord);
                        if (Y2Enabled) {
                            double y2Coord = double.NegativeInfinity;
                            // Y2 needs its own conversion through group 1 because its data scale
                            // differs from Y. xCoord is overwritten here but is not used again for
                            // this event.
                            this.chart.ChartGroups.Group1.CoordToDataCoord(e.X, e.Y, ref xCoord, ref y2Coord);
                            if (y2Coord != double.NegativeInfinity) {
                                this.y2axis.zoomOutPoint(y2Coord);
                            }
                        }
                        foreach (CBAC1Series series in cbaSeriesList) {
                            series.updateSeries2();
                        }
                    }
                    // highlightNearDataPoint expects ctrl coordinates, so the chart-relative mouse
                    // position goes through screen space into ctrl space; the point under the
                    // cursor now holds different data.
                    this.highlightNearDataPoint(ctrl.PointToClient(chart.PointToScreen(e.Location))); 
                }  
            } else if (e.Delta > 0) {
                if (pointInChartArea(new Point(e.X, e.Y))) { 
                    double xCoord = double.NegativeInfinity;
                    double yCoord = double.NegativeInfinity;
                    this.chart.ChartGroups.Group0.CoordToDataCoord(e.X, e.Y, ref xCoord, ref yCoord);
                    if (xCoord != double.NegativeInfinity && yCoord != double.NegativeInfinity) {
                        this.xaxis.zoomInPoint(xCoord);
                        this.yaxis.zoomInPoint(yCoord);
                        if (Y2Enabled) {
                            double y2Coord = double.NegativeInfinity;
                            this.chart.ChartGroups.Group1.CoordToDataCoord(e.X, e.Y, ref xCoord, ref y2Coord);
                            if (y2Coord != double.NegativeInfinity) {
                                this.y2axis.zoomInPoint(y2Coord);
                            }
                        }
                        foreach (CBAC1Series series in cbaSeriesList) {
                            series.updateSeries2();
                        }
                    }
                    this.highlightNearDataPoint(ctrl.PointToClient(chart.PointToScreen(e.Location)));
                }
            }

        }

        /// <summary>
        /// Takes over the library's interactive pan and zoom. The proposed corners are turned into
        /// pixels; a drag only counts when either span is over 20 pixels and all four pixel values
        /// are 0 or more. An accepted window is slid back inside each axis's
        /// PanZoomMin..PanZoomMax, keeping its width, and then written to the wrappers. The event
        /// is cancelled in both branches, so the library never applies its own range. Any existing
        /// highlight is cleared.
        /// </summary>
        private void transform(object sender, TransformEventArgs e) { 
            int y2, y1, x2, x1;
            y1 = y2 = x2 = x1 = -1;
            bool bigEnough = false; 
            this.chart.ChartGroups.Group0.DataCoordToCoord(e.MinX, e.MinY, ref x1, ref y1);
            this.chart.ChartGroups.Group0.DataCoordToCoord(e.MaxX, e.MaxY, ref x2, ref y2);
            if (x1 >= 0 && y1 >= 0 && x2 >= 0 && y2 >= 0) {
                bigEnough = Math.Abs(x2 - x1) > 20 || Math.Abs(y2 - y1) > 20;
            }
            if (bigEnough) { 
                if (e.MaxX > this.xaxis.PanZoomMax) {
                    // Example: with X limits 0..100, a proposed window of 90..110 breaks the max,
                    // so MinX becomes 90-10 = 80 and MaxX becomes 100; the width stays 20.
                    e.MinX -= e.MaxX - this.xaxis.PanZoomMax;
                    e.MaxX = this.xaxis.PanZoomMax;
                } else if (e.MinX < this.xaxis.PanZoomMin) {
                    e.MaxX -= e.MinX - this.xaxis.PanZoomMin;
                    e.MinX = this.xaxis.PanZoomMin;
                }

                if (e.MaxY > this.yaxis.PanZoomMax) {
                    e.MinY -= e.MaxY - this.yaxis.PanZoomMax;
                    e.MaxY = this.yaxis.PanZoomMax;
                } else if (e.MinY < this.yaxis.PanZoomMin) {
                    e.MaxY -= e.MinY - this.yaxis.PanZoomMin;
                    e.MinY = this.yaxis.PanZoomMin;
                }
                if (Y2Enabled) {
                    if (e.MaxY2 > this.y2axis.PanZoomMax) {
                        e.MinY2 -= e.MaxY2 - this.y2axis.PanZoomMax;
                        e.MaxY2 = this.y2axis.PanZoomMax;
                    } else if (e.MinY2 < this.y2axis.PanZoomMin) {
                        e.MaxY2 -= e.MinY2 - this.y2axis.PanZoomMin;
                        e.MinY2 = this.y2axis.PanZoomMin;
                    }
                }

                this.xaxis.setMinMax(e.MinX, e.MaxX);
                this.yaxis.setMinMax(e.MinY, e.MaxY); 
                this.refreshDataPan = true; 
                if (Y2Enabled) {
                    this.y2axis.setMinMax(e.MinY2, e.MaxY2);
                }
                e.Cancel = true;
            } else {
                e.Cancel = true;
            }
            clearHighlight();
        }

        /// <summary>
        /// Re-sampling waits until button release, so a drag does not rebuild series on every
        /// Transform event. It only happens in translate mode and only after transform has accepted
        /// a range change.
        /// </summary>
        private void onPanMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (this.refreshDataPan) {
                if (!this.PanSelected) {
                    foreach (CBAC1Series series in cbaSeriesList) {
                        series.updateSeries2();
                    }
                }
            }

            if (!this.PanSelected) {
                this.chart.Cursor = new System.Windows.Forms.Cursor(Resources.panup2.Handle); 
            }
        }

        /// <summary>
        /// Copies the new position of whichever vertical scroll bar moved onto the other, so Y and
        /// Y2 scroll together.
        /// </summary>
        private void scroll(object sender, AxisScrollEventArgs e) {
            switch (e.AxisId) {
                case AxisIdEnum.Y: 
                    this.y2axis.getAxis().ScrollBar.Value = e.NewValue;
                    break;
                case AxisIdEnum.Y2:
                    this.yaxis.getAxis().ScrollBar.Value = e.NewValue;
                    break;
            }
        }

        /// <summary>
        /// Does nothing if any index is negative, or if the same point is already highlighted, so
        /// the tooltip is not reset while the mouse stays on one point. When the group changes, the
        /// old group's point style is reset so only one group shows the marker. The marker's fill
        /// comes from the selected series' line colour, with a red outline when that colour is
        /// black and a black outline otherwise, so the box stays visible against the line.
        /// </summary>
        private void highlightPoint(int groupIndex, int seriesIndex, int pointIndex) {
            if (groupIndex >= 0 && seriesIndex >= 0 && pointIndex >= 0) {
                if (groupIndex != this.hlGroupIndex || seriesIndex != this.hlSeriesIndex || pointIndex != this.hlPointIndex) {
                    if (hlGroupIndex >= 0) {
                        ChartGroup cg = this.chart.ChartGroups[this.hlGroupIndex];
                        if (this.hlGroupIndex != groupIndex) {
                            PointStyle ptStyle = cg.ChartData.PointStylesList[0];
                            ptStyle.PointIndex = -1;
                            ptStyle.SeriesIndex = -1;
                        }
                    }
                    this.hlGroupIndex = groupIndex; 
                    this.hlSeriesIndex = seriesIndex;
                    this.hlPointIndex = pointIndex;

                    ChartGroup cg2 = this.chart.ChartGroups[groupIndex];
                    PointStyle pt = cg2.ChartData.PointStylesList[0];
                    pt.SeriesIndex = seriesIndex;
                    pt.PointIndex = pointIndex;
                    CBAC1Series cbaSeries = this.selectedSeries;
                    if (cbaSeries.ChartSeries.LineStyle.Color != Color.Black) {
                        pt.SymbolStyle.OutlineColor = Color.Black;
                    } else {
                        pt.SymbolStyle.OutlineColor = Color.Red;
                    }
                    pt.SymbolStyle.Color = cbaSeries.ChartSeries.LineStyle.Color;
                    string toolTipText = this.CreateTooltipText(groupIndex, seriesIndex, pointIndex, cbaSeries);
                    this.dataToolTip.SetToolTip(this.chart, toolTipText);
                }
            }
        }

        /// <summary>
        /// seriesIndex picks the entry in cbaSeriesList. If it is past the end, a warning is logged
        /// and only the axis text without a time is returned; a point index past the sample count
        /// gives an empty tooltip. The sample is found with getClosest on the point's X value,
        /// taken from the sub-series' X data for group 1. The time of that sample becomes the time
        /// text, and type-specific and per-sample lines are appended.
        /// </summary>
        private string CreateTooltipText(int groupIndex, int seriesIndex, int pointIndex, CBAC1Series ds) {
            if (seriesIndex >= this.cbaSeriesList.Count) {
                Program.g_Logger.LogStackTrace(ErrorLevel.WARNING,"could not create proper pop-up message: could not find line");
                return GetChartAxisToolTipText(groupIndex, pointIndex, ds, "", null, 0);
            } 
            CBAC1Series series = this.cbaSeriesList[seriesIndex];
            if (pointIndex >= series.SeriesTestInfo.Samples.Count) {
                Program.g_Logger.LogStackTrace(ErrorLevel.WARNING,"invalid point " + pointIndex + " out of " + series.SeriesTestInfo.Samples.Count);
                return ""; 
            }
            // Stays -1 when no sample is found, which gives the text "-1 seconds" below.
            double timeInSeconds = -1;
            int index;
            if (groupIndex == 1) {
                index = series.getClosest((double)((CBAC1Series)series.SubSeries).ChartSeries.X[pointIndex]);
            } else {
                index = series.getClosest((double)series.ChartSeries.X[pointIndex]);
            }
            if (series.SeriesTestInfo != null && index < series.SeriesTestInfo.Samples.Count) {
                timeInSeconds = series.SeriesTestInfo.Samples[index].Time;
            }
            string timeStr = "";
            // Example: 125.5 s gives (int)125.5/60 = 2 and 125.5 % 60 = 5.5, so the text is "2:5.5
            // minutes". 45.9 s gives "45 seconds", because the value is truncated.
            if (timeInSeconds > 60) {
                timeStr = (((int)timeInSeconds) / 60).ToString() + ":" + (timeInSeconds % 60).ToString() + " minutes";
            } else {
                timeStr = ((int)timeInSeconds).ToString() + " seconds"; 
            }
            string toolTipText = "";
            toolTipText = GetChartAxisToolTipText(groupIndex, pointIndex, ds, timeStr, series.SeriesTestInfo, timeInSeconds);
            if (series.SeriesTestInfo != null) {
                string specificInfo = series.SeriesTestInfo.TypeData.specificTooltipInfo(pointIndex);
                if (!specificInfo.Equals(String.Empty))
                {
                    toolTipText = toolTipText + "\n" + specificInfo; 
                }
            }
            toolTipText += GetSampleToolTip(series.SeriesTestInfo, pointIndex, this.xaxis, groupIndex == 0? this.yaxis : this.y2axis);  
            return toolTipText;
        }

        /// <summary>
        /// Builds the main tooltip lines: the series label, a data point number from getClosest,
        /// the time in parentheses when present, the X value and the Y value. The Y line uses the Y
        /// or Y2 axis title depending on the group. For Amps or Watts graphs the sample's actual
        /// current at pointIndex is added.
        /// </summary>
        private string GetChartAxisToolTipText(int groupIndex, int pointIndex, CBAC1Series ds, string time, TestInfo testInfo, double t) {
            Program.g_Logger.Assert(ds != null, "series data is null"); 
            Program.g_Logger.Assert(time != null, "unexpected time parameter");
            Program.g_Logger.Assert(pointIndex < ds.ChartSeries.X.Length, "corrupted X axis"); 
            Program.g_Logger.Assert(pointIndex < ds.ChartSeries.Y.Length, "corrupted Y axis");
            string toolTipText;
            string toolTipPart4 = "";
            // The cast applies to t before the division, so whole minutes come from integer
            // division and the remainder keeps its fraction: t = 90.25 gives "1:30.25". This text
            // replaces the X value only when the X axis title contains "Minutes".
            string toolTipTime = ((int)t / 60).ToString() + ":" + (t % 60).ToString(); 
            if (xaxis.Text.Contains("Minutes")) {
                toolTipPart4 = " = " + toolTipTime + "\n"; 
            } else {
                // The format shows up to five decimals with no trailing zeros, so an X of 2.5
                // shows as " = 2.5".
                toolTipPart4 = string.Format(" = {0:0.#####}\n", ds.ChartSeries.X[pointIndex]);
            } 
            if (time != "") {
                time = string.Format(" ({0})", time); 
            }
            if (groupIndex == 0) {
                toolTipText = string.Format("{0}\ndata point {1:0}{2}\n" + this.xaxis.Text + toolTipPart4 + this.yaxis.Text + " = {3:0.#####}", ds.Label, ds.getClosest((double)ds.ChartSeries.X[pointIndex]), time, ds.ChartSeries.Y[pointIndex]);
            } else {
                toolTipText = string.Format("{0}\ndata point {1:0}{2}\n" + this.xaxis.Text + toolTipPart4 + this.y2axis.Text + " = {3:0.#####}", ds.Label, ds.getClosest((double)ds.ChartSeries.X[pointIndex]), time, ds.ChartSeries.Y[pointIndex]);
            }
            if (testInfo != null) {
                if (testInfo.TypeData.GetTheGraphType() == GraphType.Amps || testInfo.TypeData.GetTheGraphType() == GraphType.Watts) {
                    toolTipText += string.Format("\nCurrent Actual (A) = {0:0.#####}", testInfo.Samples[pointIndex].Current);
                }
            }
            return toolTipText;
        }

        /// <summary>
        /// Adds Volts, Current and Temperature lines for one sample, using -1 to mean leave out.
        /// Volts is left out when the Y axis title starts with "Volts". Current is left out for
        /// dynamic test data or when either axis title starts with "Current", since it is already
        /// shown. Temperature is left out when it is 999 or above 500.
        /// </summary>
        public static string GetSampleToolTip(TestInfo seriesTestInfo, int pointIndex, ICBAAxis xaxis, ICBAAxis yaxis)
        {
            double Volts = seriesTestInfo.Samples[pointIndex].Voltage;
            if (yaxis.Text.StartsWith("Volts"))
            {
                Volts = -1.0f;
            }
            double Current = seriesTestInfo.Samples[pointIndex].Current;
            if (seriesTestInfo.TypeData is TestInfo.DynamicTestTypeData || yaxis.Text.StartsWith("Current") || xaxis.Text.StartsWith("Current"))
            {
                Current = -1.0f;
            }
            double Temperature = seriesTestInfo.Samples[pointIndex].Temperature;
            if (Temperature == 999 || Temperature > 500)
            {
                Temperature = -1.0f;
            }
            // Samples are treated as Fahrenheit and converted only when the setting asks for
            // Celsius: 212 becomes (212-32)*5/9 = 100 °C.
            if (Temperature != -1 && !Program.g_AppSettings.DisplayFahrenheit)
            {
                Temperature = (Temperature - 32) * 5 / 9;
            }
            string toolTipText = "";
            if (Volts != -1) { toolTipText += string.Format("\nVolts = {0:0.###}", Volts); }
            if (Current != -1) { toolTipText += string.Format("\nCurrent = {0:0.###}", Current); }
            if (Temperature != -1) { toolTipText += string.Format("\nTemperature = {0:0.###} {1}", Temperature, Program.g_AppSettings.DisplayFahrenheit? "°F" : "°C" ); }
            return toolTipText;
        }

        /// <summary>
        /// Resets point style 0 in both groups and the three highlight indices, and empties the
        /// chart tooltip. transform, the printing path and a missed hover all use this.
        /// </summary>
        private void clearHighlight() {
            PointStyle ptStyle = this.chart.ChartGroups.Group0.ChartData.PointStylesList[0];
            ptStyle.PointIndex = -1;
            ptStyle.SeriesIndex = -1;
            ptStyle = this.chart.ChartGroups.Group1.ChartData.PointStylesList[0];
            ptStyle.PointIndex = -1;
            ptStyle.SeriesIndex = -1;
            this.hlGroupIndex = this.hlPointIndex = this.hlSeriesIndex = -1; // no need to highlight anymore
            this.dataToolTip.SetToolTip(this.chart, "");
        }

        /// <summary>
        /// Index of the highlighted point's series within its group, or -1 when nothing is
        /// highlighted.
        /// </summary>
        public int HighlightedSeries {
            get { return this.hlSeriesIndex; }
        }

        public int HighlightedPoint {
            get { return this.hlPointIndex; }
        }

        /// <summary>
        /// false both for group 0 and when nothing is highlighted.
        /// </summary>
        public bool HighlightedIsY2 {
            get { return this.hlGroupIndex == 1; }
        }

        private void swapD(ref double d1, ref double d2) {
            double t = d2; 
            d2 = d1;
            d1 = t;
        }

        private double dotProduct2d(double i1, double j1, double i2, double j2) {
            return i1 * i2 + j1 * j2;
        }

        /// <summary>
        /// Straight-line distance in the same units as the input, which is pixels where
        /// distPointToLine calls it.
        /// </summary>
        private double dist2Points(double x1, double y1, double x2, double y2) { 
            double deltaX = x2 - x1;
            double deltaY = y2 - y1;
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);  
        }
    
        /// <summary>
        /// Returns the distance from (px,py) to the segment between the two endpoints, not to the
        /// infinite line, so points past either end measure to the nearer endpoint. Vertical and
        /// horizontal segments take shortcuts. Otherwise the projection parameter d1 = (u·v)/(u·u)
        /// places the foot of the perpendicular. Example: segment (0,0)-(10,10) and point (10,0)
        /// give d1 = 100/200 = 0.5, a foot at (5,5), and a distance of about 7.07.
        /// </summary>
        private double distPointToLine(double px, double py, double x1, double y1, double x2, double y2) { 
            // make the lines always go in the right direction
            if (x2 < x1) {
                this.swapD(ref x1, ref x2);
                this.swapD(ref y1, ref y2);
            }
            if (x1 != x2 || y1 != y2) {
                if (x1 == x2) { // Vertical
                    if (y2 < y1) {
                        this.swapD(ref y1, ref y2);
                    }
                    if (py > y2) {
                        return this.dist2Points(x2, y2, px, py);
                    } else if (py < y1) {
                        return this.dist2Points(x1, y1, px, py);
                    } else {
                        return Math.Abs(px - x1);
                    }
                } else if (y1 == y2) { // Horizontal
                    if (px > x2) {
                        return this.dist2Points(x2, y2, px, py);
                    } else if (px < x1) {
                        return this.dist2Points(x1, y1, px, py);
                    } else {
                        return Math.Abs(py - y1);
                    }
                }
                // The earlier swap makes ui at least 0, and it is greater than 0 here because
                // vertical segments have already returned. So d2 > ui means the foot lies past the
                // second endpoint and d2 < 0 means before the first.
                double ui = x2 - x1;
                double uj = y2 - y1;
                double vi = px - x1;
                double vj = py - y1;

                // The denominator is never zero here, because a segment whose endpoints are equal
                // goes to the final else branch instead.
                double d1 = this.dotProduct2d(ui, uj, vi, vj) / this.dotProduct2d(ui, uj, ui, uj);
                double d2 = ui * d1;
                double d3 = uj * d1; 
                double dotcoord = 0;


                if (d2 > ui) {  
                    return this.dist2Points(x2, y2, px, py);                                 
                } else if (d2 < 0) {
                    return this.dist2Points(x1, y1, px, py);
                } else {
                    dotcoord = d2 + x1;
                    double dotcoordY = d3 + y1;
                    return this.dist2Points(dotcoord, dotcoordY, px, py);
                }
            } else { // if both end points are equal
                return this.dist2Points(x1, y1, px, py);
            }
        }

        // Returns: true if the point is close to a data point of the group
        private bool pointNearDataPoint(Point pnt, int groupIndex, ref int seriesIndex, ref int pointIndex, ref int distance) {
            // Reports a hit only when the chart's nearest-point search, with focus on the Y
            // coordinate, finds a point within 12 pixels and returns valid series and point
            // indices; all three outputs start at -1.
            bool retVal = false; 
            distance = -1;
            seriesIndex = -1;
            pointIndex = -1;
            if (groupIndex >= 0 && this.chart.ChartGroups[groupIndex].CoordToDataIndex(pnt.X, pnt.Y, CoordinateFocusEnum.YCoord, ref seriesIndex, ref pointIndex, ref distance)) {
                if (distance < 12 && distance >= 0 &&
                        seriesIndex >= 0 && pointIndex >= 0) {
                    retVal = true; 
                }
            }
            return retVal;
        }

        // 1 = left, 2 = right, 4 = below min y, 8 = above max y
        private byte getPointClipOp(double x, double y, double xmax, double xmin, double ymax, double ymin) {
            // The X bits and Y bits are set independently: a point left of xmin and above ymax
            // gives 1 | 8 = 9. A point inside both ranges gives 0.
            byte retVal = 0;
            if (x > xmax) {
                retVal |= 2;
            } else if (x < xmin) {
                retVal |= 1; 
            } 
            if (y > ymax) {
                retVal |= 8;
            } else if (y < ymin) {
                retVal |= 4; 
            }
            return retVal;
        }

        /// <summary>
        /// Moves (x1,y1) along the line through both points onto the edge x = clipVal
        /// (clipLineVert) or y = clipVal. The endpoints are swapped only for the arithmetic; the
        /// line's crossing with the edge is the same either way, and the result is always written
        /// back into x1,y1. It returns false when the line runs parallel to that edge. Example:
        /// (-5,0)-(5,10) with a vertical clip at 0 has slope 1 and gives (0,5).
        /// </summary>
        private bool clipPointStraightLine(
            ref double x1,
            ref double y1,
            double x2, 
            double y2, 
            double clipVal, 
            bool clipLineVert) { 
            double x1p = x1;
            double y1p = y1;
            double x2p = x2; 
            double y2p = y2;
            bool clipped = false;
            if (!clipLineVert) {   
                if (y2p < y1p) {
                    swapD(ref x1p, ref x2p);
                    swapD(ref y1p, ref y2p);
                }
            } else {
                if (x2p < x1p) {
                    swapD(ref x1p, ref x2p);
                    swapD(ref y1p, ref y2p);
                }
            }
            if (clipLineVert) {
                if (x1p != x2p) {//so we don't divide by 0 
                    double slope = (y2p - y1p) / (x2p - x1p);
                    y1p = (clipVal - x1p) * slope + y1p;
                    x1p = clipVal;  
                    clipped = true;
                } 
            } else {  
                if (y1p != y2p) { // So we don't divide by 0
                    double reciprocalSlope = (x2p - x1p) / (y2p - y1p);                 
                    x1p = x1p + (clipVal - y1p) * reciprocalSlope;
                    y1p = clipVal;
                    clipped = true;
                }     
            }

            x1 = x1p;
            y1 = y1p;
            return clipped;
        }

        /// <summary>
        /// A Cohen–Sutherland loop in data coordinates against the X axis range and the group's Y
        /// or Y2 range. Each pass moves every outside endpoint onto one edge, so a corner point can
        /// take two passes. It stops when both endpoints are inside (accept) or share an outside
        /// bit (reject). p1Clipped and p2Clipped stay true once an endpoint has been moved, so
        /// pointNearSeries knows which original data points were visible.
        /// </summary>
        private bool clipLine(int groupIndex, ref double x1, ref double y1, ref double x2, ref double y2, ref bool p1Clipped, ref bool p2Clipped) {
            CBAC1Axis YAxis = null;
            if (groupIndex == 0) {
                YAxis = this.yaxis;
            } else {
                YAxis = this.y2axis;
            }  
            p1Clipped = p2Clipped = false; 
            ClipCondition clipStatus = ClipCondition.Clip;  
            while (clipStatus != ClipCondition.TrivAccept && clipStatus != ClipCondition.TrivReject) {
                byte p1ClipOp = getPointClipOp(x1, y1, xaxis.Max, xaxis.Min, YAxis.Max, YAxis.Min);
                byte p2ClipOp = getPointClipOp(x2, y2, xaxis.Max, xaxis.Min, YAxis.Max, YAxis.Min);
                // Both codes 0 means the segment lies entirely within the visible ranges. A shared
                // bit, as in 1 & 1, means both endpoints are beyond the same edge, so nothing of
                // the segment can be visible.
                if (p1ClipOp == 0 && p2ClipOp == 0) {
                    clipStatus = ClipCondition.TrivAccept;
                } else if ((p1ClipOp & p2ClipOp) > 0) {
                    clipStatus = ClipCondition.TrivReject;
                } else {
                    if (!p1Clipped) {
                        p1Clipped = p1ClipOp > 0;
                    }
                    if (!p2Clipped) {
                        p2Clipped = p2ClipOp > 0;
                    }
                    bool c1 = true;
                    bool c2 = true;
                    if ((p1ClipOp & 1) > 0) {
                        c1 = clipPointStraightLine(ref x1, ref y1, x2, y2, xaxis.Min, true);
                    } else if ((p1ClipOp & 2) > 0) {
                        c1 = clipPointStraightLine(ref x1, ref y1, x2, y2, xaxis.Max, true);
                    } else if ((p1ClipOp & 4) > 0) {
                        c1 = clipPointStraightLine(ref x1, ref y1, x2, y2, YAxis.Min, false);
                    } else if ((p1ClipOp & 8) > 0) {
                        c1 = clipPointStraightLine(ref x1, ref y1, x2, y2, YAxis.Max, false);
                    }
                    if ((p2ClipOp & 1) > 0) {
                        c1 = clipPointStraightLine(ref x2, ref y2, x1, y1, xaxis.Min, true);
                    } else if ((p2ClipOp & 2) > 0) {
                        c1 = clipPointStraightLine(ref x2, ref y2, x1, y1, xaxis.Max, true);
                    } else if ((p2ClipOp & 4) > 0) {
                        c1 = clipPointStraightLine(ref x2, ref y2, x1, y1, YAxis.Min, false);
                    } else if ((p2ClipOp & 8) > 0) {
                        c1 = clipPointStraightLine(ref x2, ref y2, x1, y1, YAxis.Max, false);
                    }
                    if (!(c1 & c2)) { // if these bools are false
                        clipStatus = ClipCondition.TrivReject;
                    }
                }
            }
            return clipStatus == ClipCondition.TrivAccept;
        }

        /// <summary>
        /// The fallback hit test used when the cursor is between samples. It scans every segment of
        /// every series in the group, clips it to the visible range, converts it to pixels, and
        /// keeps the nearest one under 6 pixels. That segment is then mapped to a point: the only
        /// endpoint not clipped, or the nearer endpoint when neither was clipped. When both
        /// endpoints were clipped nothing is reported, since neither real point is on screen.
        /// </summary>
        private bool pointNearSeries(Point pnt, int groupIndex, ref int seriesIndex, ref int pointIndex, ref int distance) {
            bool nearSomething = false; 
            distance = -1;
            seriesIndex = -1;
            pointIndex = -1;

            if (groupIndex >= 0) {
                ChartGroup cg = this.chart.ChartGroups[groupIndex];
                double minDistance = double.PositiveInfinity;
                int minIndex = -1;
                Point minPoint = Point.Empty;
                Point minPoint2 = Point.Empty; 

                bool totalP1Clipped = false;
                bool totalP2Clipped = false; 
                for (int sIndex = 0; sIndex < cg.ChartData.SeriesList.Count; ++sIndex) { 
                    ChartDataSeries currentSeries = cg.ChartData.SeriesList[sIndex];
                    // A series with fewer than two points has no segments and is skipped. The work
                    // grows with the total number of points in the group.
                    for (int i = 0; i < currentSeries.Length - 1; ++i) { 
                        double x1 = (double)currentSeries.X[i];
                        double y1 = (double)currentSeries.Y[i];
                        double x2 = (double)currentSeries.X[i+1];
                        double y2 = (double)currentSeries.Y[i+1];
                        bool p1Clipped = false;
                        bool p2Clipped = false;
                        if (clipLine(groupIndex, ref x1, ref y1, ref x2, ref y2, ref p1Clipped, ref p2Clipped)) {
                            int p1x, p1y, p2x, p2y;
                            p1x = p1y = p2x = p2y = -1;
                            cg.DataCoordToCoord(x1, y1, ref p1x, ref p1y);
                            cg.DataCoordToCoord(x2, y2, ref p2x, ref p2y);
                            // The -1 starting values remain if a conversion fails, so any negative
                            // pixel coordinate skips the segment.
                            if (p1x >= 0 && p1y >= 0 && p2x >= 0 && p2y >= 0) {
                                double dist = distPointToLine(pnt.X, pnt.Y, p1x, p1y, p2x, p2y);
                                if (dist < 6 && dist < minDistance) {
                                    minDistance = dist;
                                    seriesIndex = sIndex;
                                    minIndex = i;
                                    minPoint.X = p1x;
                                    minPoint.Y = p1y;
                                    minPoint2.X = p2x;
                                    minPoint2.Y = p2y;
                                    totalP1Clipped = p1Clipped;
                                    totalP2Clipped = p2Clipped;
                                }
                            }
                        }
                    }
                }
                if (minDistance < 6 && minIndex >= 0) {
                    if (!totalP1Clipped && totalP2Clipped) {
                        pointIndex = minIndex;
                        nearSomething = true;
                        distance = (int)minDistance; 
                    } else if (!totalP2Clipped && totalP1Clipped) {
                        pointIndex = minIndex + 1;
                        nearSomething = true;
                        distance = (int)minDistance;
                    } else if (!totalP1Clipped && !totalP2Clipped) {
                        double dist1 = dist2Points(pnt.X, pnt.Y, minPoint.X, minPoint.Y);
                        double dist2 = dist2Points(pnt.X, pnt.Y, minPoint2.X, minPoint2.Y);
                        if (dist1 < dist2) {
                            pointIndex = minIndex;
                        } else {
                            pointIndex = minIndex + 1;
                        }                      
                        nearSomething = true;
                        distance = (int)minDistance;
                    }
                }
            }
            return nearSomething;
        }

        /// <summary>
        /// Converts the ctrl-space point into chart space and tests both groups for a nearby data
        /// point, preferring the smaller distance. If neither is closer, including a tie, it falls
        /// back to the segment test. InvalidProgramException from highlighting is only written to
        /// debug output, and the highlight is then cleared because nothing counts as highlighted.
        /// Other exceptions propagate.
        /// </summary>
        public bool highlightNearDataPoint(Point pnt) { 
            bool highlighted = false;
            // pnt is in ctrl coordinates, like the other hit tests.
            pnt = this.chart.PointToClient(ctrl.PointToScreen(pnt));
            if (this.pointInChartArea(pnt)) {
                bool pointNear = false;
                bool pointNear2 = false;
                int distance = -1;
                int distance2 = -1; 
                int targetSeriesIndex = -1;
                int targetPointIndex = -1;
                int targetSeriesIndex2 = -1;
                int targetPointIndex2 = -1;
                pointNear = pointNearDataPoint(pnt, 0, ref targetSeriesIndex, ref targetPointIndex, ref distance);
                pointNear2 = pointNearDataPoint(pnt, 1, ref targetSeriesIndex2, ref targetPointIndex2, ref distance2);
                // The second condition sends a tie between the two groups on to the segment test
                // rather than picking a group.
                if (pointNear && (!pointNear2 || distance < distance2)) { 
                    try {
                        this.highlightPoint(0, targetSeriesIndex, targetPointIndex); 
                        highlighted = true;
                    } catch (InvalidProgramException invalidProgExc) {
                        System.Diagnostics.Debug.WriteLine(invalidProgExc.Message+ invalidProgExc.StackTrace);
                    }
                } else if (pointNear2 && (!pointNear || distance2 < distance)) {
                    try {
                        this.highlightPoint(1, targetSeriesIndex2, targetPointIndex2);
                        highlighted = true;
                    } catch (InvalidProgramException invalidProgExc) {
                        System.Diagnostics.Debug.WriteLine(invalidProgExc.Message + invalidProgExc.StackTrace);
                    }
                } else { //default
                    // pointNearSeries resets its outputs as well; this clears the indices from the
                    // failed point test before the segment test runs.
                    distance = distance2 = targetSeriesIndex = targetSeriesIndex2 = targetPointIndex = targetPointIndex2 = -1;
                    pointNear = pointNearSeries(pnt, 0, ref targetSeriesIndex, ref targetPointIndex, ref distance);
                    pointNear2 = pointNearSeries(pnt, 1, ref targetSeriesIndex2, ref targetPointIndex2, ref distance2);
                    if (pointNear && (!pointNear2 || distance < distance2)) {
                        try {
                            this.highlightPoint(0, targetSeriesIndex, targetPointIndex);
                            highlighted = true;
                        } catch (InvalidProgramException invalidProgExc) {
                            System.Diagnostics.Debug.WriteLine(invalidProgExc.Message + invalidProgExc.StackTrace);
                        }
                    } else if (pointNear2 && (!pointNear || distance2 < distance)) {
                        try {
                            this.highlightPoint(1, targetSeriesIndex2, targetPointIndex2);
                            highlighted = true;
                        } catch (InvalidProgramException invalidProgExc) {
                            System.Diagnostics.Debug.WriteLine(invalidProgExc.Message + invalidProgExc.StackTrace);
                        }
                    }
                }
            }
            if (!highlighted) {
                this.clearHighlight();
            }
            return highlighted;
        } 

        public ICBAAxis AxisX {
            get { return this.xaxis; }  
        }

        public ICBAAxis AxisY {
            get { return this.yaxis; }
        }

        public ICBAAxis AxisY2 {
            get { return this.y2axis; }
        }

        /// <summary>
        /// Counts as enabled only when both the Y2 axis and group 1 are visible; the setter changes
        /// both. The zoom and transform code consult it before touching Y2.
        /// </summary>
        public bool Y2Enabled {
            get { return this.y2axis.getAxis().Visible && this.chart.ChartGroups.Group1.Visible; }
            set {
                this.y2axis.getAxis().Visible = value; 
                this.chart.ChartGroups.Group1.Visible = value; 
            }
        }

        public bool XScrollEnabled {
            get { return this.xaxis.ScrollEnabled; }
            set { this.xaxis.ScrollEnabled = value; }
        }

        /// <summary>
        /// The getter reads only the Y axis; the setter keeps Y and Y2 the same, which fits with
        /// scroll mirroring the two bars.
        /// </summary>
        public bool YScrollEnabled {
            get { return this.yaxis.ScrollEnabled; }
            set { this.yaxis.ScrollEnabled = value; this.y2axis.ScrollEnabled = value;  }
        }

        /// <summary>
        /// Ignores null and the series that is already selected. The previous selection and its
        /// sub-series go back to normal style first. The selected style is applied only when more
        /// than one series exists, so a lone series is always drawn plain. Both charts repaint only
        /// while Repaint is on.
        /// </summary>
        private void selectSeries(CBAC1Series series) {
            if (series != null && this.selectedSeries != series) {
                if (this.selectedSeries != null) {
                    this.selectedSeries.setStyleSelected(false);
                    if (this.selectedSeries.HasSubSeries) {
                        ((CBAC1Series)this.selectedSeries.SubSeries).setStyleSelected(false); 
                    }
                }
                this.selectedSeries = series; 
                if (this.cbaSeriesList.Count > 1) {
                    series.setStyleSelected(true);
                } else {
                    series.setStyleSelected(false);
                }
                if (this.selectedSeries.HasSubSeries) {
                    if (this.cbaSeriesList.Count > 1) {  
                        ((CBAC1Series)this.selectedSeries.SubSeries).setStyleSelected(true);
                    } else {
                        ((CBAC1Series)this.selectedSeries.SubSeries).setStyleSelected(false); 
                    }
                }
                if (this.Repaint) {
                    this.legendChart.Refresh();
                    this.chart.Refresh();
                }
            }
        }

        /// <summary>
        /// x and y are ctrl coordinates, converted into legend-chart space. The code reads the
        /// first hit-test output as the group (0 or 1) and the second as the series position within
        /// it. A group 0 position indexes cbaSeriesList directly. A group 1 entry is matched by
        /// finding the parent whose sub-series owns that data series, and any other value returns
        /// false.
        /// </summary>
        public bool legendSelctSeries(int x, int y) {
            int seriesIndex = -1;
            int pointIndex = -1;
            Point pnt = legendChart.PointToClient(ctrl.PointToScreen(new Point(x, y)));
            if (legendChart.Legend.SeriesFromCoord(pnt.X, pnt.Y, ref seriesIndex, ref pointIndex)) {
                if (seriesIndex == 0) {
                    selectSeries(this.cbaSeriesList[pointIndex]);
                    return true;
                } else if (seriesIndex == 1) {
                    ChartDataSeries cds = this.chart.ChartGroups.Group1.ChartData.SeriesList[pointIndex];
                    bool foundSeries = false; 
                    foreach (CBAC1Series cbaSeries in cbaSeriesList) {
                        if (cbaSeries.HasSubSeries && ((CBAC1Series)cbaSeries.SubSeries).ChartSeries == cds) {                            
                            this.selectSeries(cbaSeries);
                            foundSeries = true;
                        }
                    }
                    return foundSeries;
                } else {
                    return false;
                }
            } else {
                return false;
            } 
        }

        /// <summary>
        /// Tests group 0 first and group 1 only if nothing was found. The first output of
        /// CoordToSeriesIndex, held in groupIndex, is used as the list position, and the second
        /// must be at most 10. A group 1 hit is matched back to its parent series by comparing data
        /// series.
        /// </summary>
        public bool selectNearSeries(int x, int y) { 
            int groupIndex = -1;
            int seriesIndex = -1;
            bool found = false;
            Point pnt = this.chart.PointToClient(ctrl.PointToScreen(new Point(x, y)));
            if (chart.ChartGroups.Group0.CoordToSeriesIndex(pnt.X, pnt.Y, PlotElementEnum.Series, ref groupIndex, ref seriesIndex) && seriesIndex <= 10) {
                this.selectSeries(cbaSeriesList[groupIndex]);
                found = true;
            }
            if (!found && this.chart.ChartGroups.Group1.CoordToSeriesIndex(pnt.X, pnt.Y, PlotElementEnum.Series, ref groupIndex, ref seriesIndex) && seriesIndex <= 10) {
                ChartDataSeries cds = chart.ChartGroups.Group1.ChartData.SeriesList[groupIndex];
                foreach (CBAC1Series cbaSeries in this.cbaSeriesList) {
                    if (cbaSeries.HasSubSeries && ((CBAC1Series)cbaSeries.SubSeries).ChartSeries == cds) {
                        this.selectSeries(cbaSeries);
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Unlike selectSeries, this refreshes both charts even when Repaint is off.
        /// </summary>
        public void unselectSeries() {
            if (this.selectedSeries != null) {
                this.selectedSeries.setStyleSelected(false);
                if (this.selectedSeries.HasSubSeries) {
                    ((CBAC1Series)this.selectedSeries.SubSeries).setStyleSelected(false); 
                }
                this.selectedSeries = null;
                this.legendChart.Refresh();
                this.chart.Refresh();
            }
        } 
         
        public bool HasSelectedSeries {
            get { return this.selectedSeries != null; }
        }
        /// <summary>
        /// indexOf with a null selection finds nothing, so this gives -1 when no series is
        /// selected.
        /// </summary>
        public int SelectedSeriesIndex {
            get { return this.indexOf(this.selectedSeries); }
        }

        public ICBASeries SelectedSeries {
            get { return this.selectedSeries; }
        }

        /// <summary>
        /// The new series uses the X and Y axes and is added to group 0 of both charts and to
        /// cbaSeriesList in the same order, keeping indices aligned. It then becomes the selected
        /// series, which deselects any previous one.
        /// </summary>
        public ICBASeries addSeries(TestInfo ti) {
            CBAC1Series series = new CBAC1Series(xaxis, yaxis, ti, this);
            this.chart.ChartGroups.Group0.ChartData.SeriesList.Add(series.ChartSeries); 
            this.legendChart.ChartGroups.Group0.ChartData.SeriesList.Add(series.LegendSeries); 
            this.cbaSeriesList.Add(series);
            this.selectSeries(series);
            return series;
        }

        public int NumSeries {
            get { return this.cbaSeriesList.Count; }
        }

        /// <summary>
        /// Casting a series of another ICBASeries type to CBAC1Series throws InvalidCastException;
        /// null passes the cast and gives -1.
        /// </summary>
        public int indexOf(ICBASeries series) {
            if (this.cbaSeriesList.Contains((CBAC1Series)series)) {
                return this.cbaSeriesList.IndexOf((CBAC1Series)series);
            }
            return -1;
        }

        /// <summary>
        /// Returns null for an index at or past the end. A negative index reaches the List indexer,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        public ICBASeries getSeries(int index) { 
            if (index < this.cbaSeriesList.Count) {
                return this.cbaSeriesList[index]; 
            }
            return null; 
        }

        /// <summary>
        /// The sub-series goes first so group 1 keeps no series whose parent has gone. The series
        /// then leaves both charts and the list. If it was selected and others remain, the last
        /// remaining series becomes selected.
        /// </summary>
        public bool removeSeries(int index) {
            if (index < this.cbaSeriesList.Count) {
                CBAC1Series series = this.cbaSeriesList[index];
                if (series.HasSubSeries) {
                    this.removeSubSeries((ICBASeries)series);
                }
                this.chart.ChartGroups.Group0.ChartData.SeriesList.Remove(series.ChartSeries);
                this.legendChart.ChartGroups.Group0.ChartData.SeriesList.Remove(series.LegendSeries);
                this.cbaSeriesList.Remove(series); 
                if (this.selectedSeries == series && this.cbaSeriesList.Count > 0) {
                    this.selectSeries(this.cbaSeriesList[this.cbaSeriesList.Count-1]);
                }
                return true;
            } 
            return false;
        }

        /// <summary>
        /// The same removal as the index overload, but it finds the series by reference; false when
        /// the series is not in this chart.
        /// </summary>
        public bool removeSeries(ICBASeries series) {
            CBAC1Series c1Series = (CBAC1Series)series;
            if (this.cbaSeriesList.Contains(c1Series)) {
                if (series.HasSubSeries) {
                    this.removeSubSeries(series);
                }
                this.chart.ChartGroups.Group0.ChartData.SeriesList.Remove(c1Series.ChartSeries);
                this.legendChart.ChartGroups.Group0.ChartData.SeriesList.Remove(c1Series.LegendSeries);
                this.cbaSeriesList.Remove(c1Series);
                if (this.selectedSeries == series && this.cbaSeriesList.Count > 0) { 
                    this.selectSeries(this.cbaSeriesList[this.cbaSeriesList.Count-1]);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only a top-level series with no sub-series can get one. The new series has no test info,
        /// uses the X and Y2 axes, and is added to group 1 of both charts. This does not change
        /// Y2Enabled, so group 1 can hold series while hidden.
        /// </summary>
        public bool addSubSeries(int index) {
            if (index < this.cbaSeriesList.Count) {
                CBAC1Series series = this.cbaSeriesList[index];
                if (!series.IsSubSeries && !series.HasSubSeries) {
                    CBAC1Series ss = new CBAC1Series(this.xaxis, this.y2axis, null, this);
                    this.chart.ChartGroups.Group1.ChartData.SeriesList.Add(ss.ChartSeries); 
                    this.legendChart.ChartGroups.Group1.ChartData.SeriesList.Add(ss.LegendSeries);
                    series.SubSeries = ss;
                    ss.IsSubSeries = true; 
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The same as the index overload, without the list lookup; the series passed in does not
        /// have to be in cbaSeriesList.
        /// </summary>
        public bool addSubSeries(ICBASeries series) {
            CBAC1Series c1Series = (CBAC1Series)series;
            if (!series.IsSubSeries && !series.HasSubSeries) {
                CBAC1Series ss = new CBAC1Series(this.xaxis, this.y2axis, null, this);
                this.chart.ChartGroups.Group1.ChartData.SeriesList.Add(ss.ChartSeries);
                this.legendChart.ChartGroups.Group1.ChartData.SeriesList.Add(ss.LegendSeries);
                c1Series.SubSeries = ss;
                ss.IsSubSeries = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the sub-series out of group 1 of both charts and unlinks it from its parent; the
        /// parent stays. false for an index past the end or a series without a sub-series.
        /// </summary>
        public bool removeSubSeries(int index) {
            if (index < this.cbaSeriesList.Count) {
                CBAC1Series series = this.cbaSeriesList[index];
                if (series.HasSubSeries) {
                    CBAC1Series ss = (CBAC1Series)series.SubSeries;
                    this.chart.ChartGroups.Group1.ChartData.SeriesList.Remove(ss.ChartSeries);
                    this.legendChart.ChartGroups.Group1.ChartData.SeriesList.Remove(ss.LegendSeries);
                    series.SubSeries = null; 
                    return true;
                } return false;
            } return false;
        }

        public bool removeSubSeries(ICBASeries series) {
            CBAC1Series c1Series = (CBAC1Series)series;
            if (series.HasSubSeries) {
                CBAC1Series ss = (CBAC1Series)series.SubSeries;
                this.chart.ChartGroups.Group1.ChartData.SeriesList.Remove(ss.ChartSeries);
                this.legendChart.ChartGroups.Group1.ChartData.SeriesList.Remove(ss.LegendSeries);
                c1Series.SubSeries = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set-only; parents without a sub-series are skipped and top-level series are not
        /// affected.
        /// </summary>
        public bool AllSubseriesVisible { 
            set { 
                foreach (CBAC1Series series in this.cbaSeriesList) {
                    if (series.HasSubSeries) {
                        series.SubSeries.IsVisible = value; 
                    }
                }
            }
        }

        /// <summary>
        /// Removes from the front until the list is empty. Each removal of the selected series
        /// reselects the last remaining one, which can refresh the charts on every step while
        /// Repaint is on. Labels are left in place.
        /// </summary>
        public void clearAllSeries() {
            while (this.cbaSeriesList.Count > 0) {
                this.removeSeries((ICBASeries)this.cbaSeriesList[0]);
            }
        }

        /// <summary>
        /// Adds a rectangular alarm zone from x0 to x1 in X data units. Its vertical extent is the
        /// Y axis range at the time of the call, so later zooms do not stretch it. The returned
        /// position in the zone collection is what RemoveShadowRegion takes.
        /// </summary>
        public int AddVerticalShadow(double x0, double x1, Color color) {
            AlarmZonesCollection zones = this.chart.ChartArea.PlotArea.AlarmZones;
            AlarmZone zone = zones.AddNewZone();
            zone.Name = "Test Zone";
            zone.BackColor = color;
            zone.Shape = AlarmZoneShapeEnum.Rectangle; 
            zone.UpperExtent = this.chart.ChartArea.AxisY.Max;
            zone.LowerExtent = this.chart.ChartArea.AxisY.Min;
            zone.NearExtent = x0;
            zone.FarExtent = x1;
            zone.Visible = true;
            return zones.Count - 1; 
        }

        /// <summary>
        /// The polygon vertices are copied into the zone's polygon data; the Y extents are set from
        /// the current Y axis range as for the rectangle.
        /// </summary>
        public int AddPolygonShadow(PointF[] polygon, Color color) {
            AlarmZonesCollection zones = this.chart.ChartArea.PlotArea.AlarmZones;
            AlarmZone zone = zones.AddNewZone();
            zone.Name = "Test Zone";
            zone.BackColor = color;
            zone.Shape = AlarmZoneShapeEnum.Polygon;
            ((ChartCoordHolder)zone.PolygonData).PointData.CopyDataIn(polygon);
            zone.UpperExtent = this.chart.ChartArea.AxisY.Max;
            zone.LowerExtent = this.chart.ChartArea.AxisY.Min;
            zone.Visible = true;
            return zones.Count - 1; 
        }

        /// <summary>
        /// groupIndex is a zone position as returned by AddVerticalShadow or AddPolygonShadow.
        /// </summary>
        public void RemoveShadowRegion(int groupIndex) {
            AlarmZonesCollection zones = this.chart.ChartArea.PlotArea.AlarmZones;
            zones.RemoveAt(groupIndex); 
        }

        /// <summary>
        /// Renders the composite chart into g within rect. The highlight is cleared first so the
        /// hover marker and tooltip are not printed. When the black-and-white print setting is on,
        /// the backgrounds become white, series, sub-series and axis value labels become black, and
        /// plot filtering is switched off for those series. The rendering happens, then the colours
        /// and backgrounds are restored.
        /// </summary>
        public void drawChart(System.Drawing.Graphics g, System.Drawing.Rectangle rect, bool usePrintPreview, bool isColor,int test = -1) {
            this.clearHighlight(); 
            if (Program.g_AppSettings.PrintBlackWhite) {   
                Color tempBackColor = this.chart.BackColor;
                this.chart.BackColor = System.Drawing.Color.White; 
                this.legendChart.BackColor = System.Drawing.Color.White; 
                this.ctrl.BackColor = Color.White;
                ChartDataSeriesCollection dsc1 = this.chart.ChartGroups.Group0.ChartData.SeriesList;
                ChartDataSeriesCollection dsc2 = this.chart.ChartGroups.Group1.ChartData.SeriesList;
                // Indexed like cbaSeriesList. A sub-series' own colour is not saved; after
                // printing it gets its parent's saved colour.
                Color[] cbaColors = new Color[this.cbaSeriesList.Count];
                // turn all series to black temporarily
                for (int i = 0; i < this.cbaSeriesList.Count; ++i) {
                    CBAC1Series cbaSeries = this.cbaSeriesList[i];
                    CBAC1Series cbaSeries2 = cbaSeries.HasSubSeries? (CBAC1Series)cbaSeries.SubSeries : null;
                    cbaSeries.ChartSeries.PlotFilterMethod = PlotFilterMethodEnum.Undefined;
                    cbaSeries.LegendSeries.PlotFilterMethod = PlotFilterMethodEnum.Undefined;
                    if (cbaSeries2 != null) {
                        cbaSeries2.ChartSeries.PlotFilterMethod = PlotFilterMethodEnum.Undefined;
                        cbaSeries2.LegendSeries.PlotFilterMethod = PlotFilterMethodEnum.Undefined;
                    }
                    cbaColors[i] = cbaSeries.Color; 
                    cbaSeries.Color = Color.Black;
                    if (cbaSeries2 != null)
                    {
                        cbaSeries2.Color = Color.Black;
                    }
                }

                // print ValueLabels in black
                Queue<Color> prevColors = new Queue<Color>();
                // Axes and value labels are walked in the same order when saving and restoring, so
                // the queue hands each label its own colour back as long as neither collection
                // changes during drawing.
                foreach (Axis axis in this.chart.ChartArea.Axes) {
                    foreach (ValueLabel label in axis.ValueLabels) {
                        prevColors.Enqueue(label.Color);
                        label.Color = Color.Black;
                    }
                }

                this.drawChart(g, rect);
                //  turn series back to color
                for (int i = 0; i < this.cbaSeriesList.Count; ++i) {
                    CBAC1Series cbaSeries = this.cbaSeriesList[i];
                    CBAC1Series cbaSeries2 = cbaSeries.HasSubSeries ? (CBAC1Series)cbaSeries.SubSeries : null;
                    cbaSeries.Color = cbaColors[i];
                    if (cbaSeries2 != null) {
                        cbaSeries2.Color = cbaColors[i];
                    }
                }
                this.chart.BackColor = tempBackColor;
                this.legendChart.BackColor = tempBackColor;
                this.ctrl.BackColor = tempBackColor;
                // restore colors on valuelabels
                foreach (Axis axis in this.chart.ChartArea.Axes) {
                    foreach (ValueLabel label in axis.ValueLabels) {
                        label.Color = prevColors.Dequeue();
                    }
                }
            } else {
                // Colour path: in print preview each group 0 series with a plot filter method gets
                // PlotFilter 2 for this render, and afterwards any filtered series not at 1 is set
                // back to 1. Group 1 series are not touched.
                ChartDataSeriesCollection dsc1 = this.chart.ChartGroups.Group0.ChartData.SeriesList;
                for (int i = 0; i < dsc1.Count; ++i) {
                    if (usePrintPreview && dsc1[i].PlotFilterMethod != PlotFilterMethodEnum.Undefined) {
                        dsc1[i].PlotFilter = 2;
                    }
                }
                this.drawChart(g, rect);
                for (int i = 0; i < dsc1.Count; ++i) {
                    if (dsc1[i].PlotFilterMethod != PlotFilterMethodEnum.Undefined && dsc1[i].PlotFilter != 1) {
                        dsc1[i].PlotFilter = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Undocks the control and sizes it to the target rectangle with scrolling disabled, so the
        /// legend and plot are laid out at output size. It then draws the control into a bitmap,
        /// scales that into rect, and restores the dock, anchor, size and scrolling. Drawing is
        /// suspended around the resize so the on-screen control does not flicker at the temporary
        /// size.
        /// </summary>
        private void drawChart(System.Drawing.Graphics g, System.Drawing.Rectangle rect) { 
            DrawingControl.SuspendDrawing(this.ctrl); 
            DockStyle oldDock = this.ctrl.Dock;
            AnchorStyles oldAnchor = this.ctrl.Anchor;
            Size oldSize = this.ctrl.Size;
            this.ctrl.disableScroll(true);
            this.ctrl.Dock = System.Windows.Forms.DockStyle.None;
            this.ctrl.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ctrl.Size = rect.Size;
            this.legendChart.Refresh();
            DrawingControl.ResumeDrawing(this.ctrl); 
            DrawingControl.SuspendDrawing(this.ctrl);
            this.ctrl.resize(); 
            this.ctrl.Refresh();
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(this.ctrl.Width, this.ctrl.Height); 
            this.ctrl.DrawToBitmap(bmp, new System.Drawing.Rectangle(new Point(0, 0), this.ctrl.Size)); 
            g.DrawImage(bmp, rect);
            this.ctrl.disableScroll(false); 
            this.ctrl.Dock = oldDock;
            this.ctrl.Anchor = oldAnchor;
            this.ctrl.Size = oldSize;
            DrawingControl.ResumeDrawing(this.ctrl); 
            this.ctrl.resize();
        }

        /// <summary>
        /// Captures the control at its current on-screen size with scrolling turned off during the
        /// capture; the caller receives a new Bitmap.
        /// </summary>
        public System.Drawing.Image getImage(System.Drawing.Imaging.ImageFormat format) {
            this.ctrl.disableScroll(true);
            this.ctrl.Refresh();
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(this.ctrl.Width, this.ctrl.Height);
            this.ctrl.DrawToBitmap(bmp, this.ctrl.ClientRectangle);
            this.ctrl.disableScroll(false); 
            return bmp; 
        }  

        /// <summary>
        /// x and y are ctrl coordinates. The chart's label index is used as a position in
        /// cbaLabelList, which lines up because the add and remove methods change both collections
        /// together. Returns null on a miss or an index past the end.
        /// </summary>
        public ICBALabel labelAtCoord(int x, int y) { 
            int labelIndex = -1;
            Point pnt = this.chart.PointToClient(ctrl.PointToScreen(new Point(x, y)));
            if (this.chart.ChartLabels.LabelFromCoord(pnt.X, pnt.Y, ref labelIndex)) {
                if (labelIndex < this.cbaLabelList.Count) {
                    return this.cbaLabelList[labelIndex];
                }
                return null;
            } else {
                return null;
            }
        }
        
        /// <summary>
        /// Attaches a note to point pntIndex of series seriesIndex. It returns false and creates
        /// nothing when either index is past its range. The new label takes the current
        /// AllLabelsVisible value, and the note gets a back-reference to it.
        /// </summary>
        public bool addLabel(NoteData noteData, int seriesIndex, int pntIndex) {
            if (seriesIndex < this.cbaSeriesList.Count) {
                CBAC1Series series = this.cbaSeriesList[seriesIndex];
                if (pntIndex < series.Length) {
                    C1.Win.C1Chart.Label cbLabel = this.chart.ChartLabels.LabelsCollection.AddNewLabel();
                    cbLabel.Visible = this.allLabelsVisible;
                    CBAC1Label label = new CBAC1Label(cbLabel, noteData, series, pntIndex); 
                    noteData.ChartLabel = label;
                    this.cbaLabelList.Add(label);
                    return true;
                }
                return false;
            } 
            return false;
        }

        /// <summary>
        /// A note without a data point; layout positions it by its compass within the plot area.
        /// </summary>
        public void addLabel(NoteData noteData) { 
            C1.Win.C1Chart.Label cbLabel = this.chart.ChartLabels.LabelsCollection.AddNewLabel();
            cbLabel.Visible = this.allLabelsVisible; 
            CBAC1Label label = new CBAC1Label(cbLabel, noteData); 
            noteData.ChartLabel = label;
            this.cbaLabelList.Add(label); 
        }

        /// <summary>
        /// Removes the label from both the chart and the list and clears the note's back-reference.
        /// A label of another ICBALabel type makes the cast throw.
        /// </summary>
        public void removeLabel(ICBALabel label) {
            this.chart.ChartLabels.LabelsCollection.Remove(((CBAC1Label)label).Label);
            this.cbaLabelList.Remove((CBAC1Label)label);
            if (label.NoteData != null) {
                label.NoteData.ChartLabel = null; 
            }
        }

        /// <summary>
        /// The note back-references are cleared before the list is emptied, so no note keeps
        /// pointing at a removed label.
        /// </summary>
        public void clearLabels() {
            this.chart.ChartLabels.LabelsCollection.RemoveAll(); 
            foreach (CBAC1Label label in cbaLabelList) {
                if (label.NoteData != null) {
                    label.NoteData.ChartLabel = null;
                }
            }
            this.cbaLabelList.Clear();
        }


        /// <summary>
        /// Re-samples every top-level series for the current axis ranges without changing the
        /// ranges.
        /// </summary>
        public void updateAllSeries() {
            foreach (CBAC1Series series in this.cbaSeriesList) {
                series.updateSeries2(); 
            }
        }

        public void forceUpdateSeries() {
            updateAllSeries(); 
        }

        /// <summary>
        /// The setter walks the chart's own label collection, so every label there is covered, and
        /// it stores the value for labels added later.
        /// </summary>
        public bool AllLabelsVisible {
            get { return this.allLabelsVisible; }
            set {
                this.allLabelsVisible = value;
                foreach (C1.Win.C1Chart.Label label in this.chart.ChartLabels.LabelsCollection) {
                    label.Visible = value; 
                }
            }
        }
    }
}
