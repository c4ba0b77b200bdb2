// Stand-in for the ComponentOne C1Chart control: own code written from the program's callers.
// Object model of the chart; drawing, layout, hit tests and mouse interaction are in ChartDraw.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Chart
{
    public enum LinePatternEnum { Solid, Dash, Dot, DashDot, DashDotDot, None }
    public enum SymbolShapeEnum { None, Dot, Box, Tri, Diamond, Star, Cross, Circle, Square, DiamondTransparent }
    public enum AlarmZoneShapeEnum { Rectangle, Ellipse, Polygon }
    public enum AlignHorzEnum { General, Left, Center, Right }
    public enum AnnotationMethodEnum { Values, ValueLabels, Mixed, DateTimeFormat }
    public enum AttachMethodEnum { Coordinate, DataCoordinate, DataIndex, Axis }
    [Flags] public enum AxisFlagEnum { None = 0, X = 1, Y = 2, Y2 = 4, AllAxes = 7 }
    public enum AxisIdEnum { X, Y, Y2 }
    [Flags] public enum AxisScrollBarButtonFlags { None = 0, NextMinor = 1, NextMajor = 2, NextPage = 4 }
    public enum BorderStyleEnum { None, Solid, Dashed, Dotted, Sunken, Raised }
    public enum Chart2DTypeEnum { XYPlot, Bar, Area }
    public enum ChartRegionEnum { None, Control, Header, Footer, Legend, ChartArea, XAxis, YAxis, Y2Axis, PlotArea, ChartLabel, ChartContent }
    public enum CompassEnum { North, East, South, West }
    public enum CoordinateFocusEnum { XandYCoord, XCoord, YCoord }
    public enum FormatEnum { NumericGeneral, DecimalPlaces }
    public enum LabelCompassEnum { North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest, Radial, Orthogonal, Auto, RadialText }
    public enum LegendOrientationEnum { Auto, Vertical, Horizontal, East }
    public enum PlotElementEnum { Series, Points, SeriesAndPoints }
    public enum PlotFilterMethodEnum { Undefined, Auto, Custom }
    public enum ScrollBarAppearanceEnum { Normal, Flat, XP }
    [Flags] public enum ScrollKeyFlags { None = 0, LeftRight = 1, UpDown = 2 }
    public enum SeriesDisplayEnum { Show, Hide, Exclude, NoDataPoints }
    public enum ValueLabelAppearanceEnum { Standard, Line, Triangle }

    public delegate void DrawDataSeriesEventHandler(object sender, DrawDataSeriesEventArgs e);
    public delegate void TransformEventHandler(object sender, TransformEventArgs e);
    public delegate void AxisScrollEventHandler(object sender, AxisScrollEventArgs e);

    public class DrawDataSeriesEventArgs : EventArgs
    {
        public Pen Pen { get; set; }
        public bool DisposePen { get; set; }
    }

    public class TransformEventArgs : CancelEventArgs
    {
        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public double MinY2 { get; set; }
        public double MaxY2 { get; set; }
    }

    public class AxisScrollEventArgs : EventArgs
    {
        public AxisScrollEventArgs(AxisIdEnum id, double newValue) { AxisId = id; NewValue = newValue; }
        public AxisIdEnum AxisId { get; }
        public double NewValue { get; }
    }

    public class Rounding { public int All { get; set; } }

    public class Border
    {
        public BorderStyleEnum BorderStyle { get; set; }
        public Color Color { get; set; } = Color.Black;
        public Rounding Rounding { get; } = new Rounding();
    }

    public class Style
    {
        public bool Autowrap { get; set; }
        public Color BackColor { get; set; } = Color.Transparent;
        public Color ForeColor { get; set; } = Color.Black;
        public Font Font { get; set; }
        public Border Border { get; } = new Border();
        public AlignHorzEnum HorizontalAlignment { get; set; }
    }

    public class Title
    {
        public bool Visible { get; set; } = true;
        public string Text { get; set; } = "";
        public Style Style { get; } = new Style();
    }

    public class ChartGridStyle
    {
        public bool Visible { get; set; }
        public Color Color { get; set; } = Color.LightGray;
    }

    public class ChartLineStyle
    {
        public Color Color { get; set; } = Color.Black;
        public LinePatternEnum Pattern { get; set; }
        public int Thickness { get; set; } = 1;
    }

    public class ChartSymbolStyle
    {
        public Color Color { get; set; } = Color.Black;
        public Color OutlineColor { get; set; } = Color.Black;
        public int OutlineWidth { get; set; } = 1;
        public SymbolShapeEnum Shape { get; set; }
        public int Size { get; set; } = 5;
    }

    public class ChartDataArray
    {
        private readonly List<object> items = new List<object>();
        internal System.Action changed;

        public int Length { get { return items.Count; } }
        public object this[int index]
        {
            get { return items[index]; }
            set { items[index] = Norm(value); changed?.Invoke(); }
        }
        public void Add(object value) { items.Add(Norm(value)); changed?.Invoke(); }
        public void RemoveAt(int index) { items.RemoveAt(index); changed?.Invoke(); }
        public void CopyDataIn(object data)
        {
            items.Clear();
            if (data is IEnumerable e) foreach (object o in e) items.Add(Norm(o));
            changed?.Invoke();
        }
        private static object Norm(object v) { return v != null && v.GetType().IsPrimitive && !(v is double) ? Convert.ToDouble(v) : v; }
        /// <summary>
        /// Only stored doubles count as numbers: D gives NaN for anything else, including DateTime
        /// values, so such points drop out of MinX and MaxX in this stub, whereas C1Chart accepts
        /// DateTime data for its axes.
        /// </summary>
        internal double D(int i) { return items[i] is double d ? d : double.NaN; }
        internal PointF P(int i) { return items[i] is PointF p ? p : new PointF(float.NaN, float.NaN); }
    }

    public class ChartDataSeries
    {
        internal C1Chart chart;
        public ChartDataSeries()
        {
            X.changed = Y.changed = () => chart?.Dirty();
        }
        public ChartDataArray X { get; } = new ChartDataArray();
        public ChartDataArray Y { get; } = new ChartDataArray();
        public SeriesDisplayEnum Display { get; set; }
        public string Label { get; set; } = "";
        public bool LegendEntry { get; set; } = true;
        public ChartLineStyle LineStyle { get; set; } = new ChartLineStyle();
        public ChartSymbolStyle SymbolStyle { get; set; } = new ChartSymbolStyle();
        public int PlotFilter { get; set; } = 1;
        public PlotFilterMethodEnum PlotFilterMethod { get; set; }
        public int Length { get { return Math.Min(X.Length, Y.Length); } }
        public double MinX { get { return Ext(X, true); } }
        public double MinY { get { return Ext(Y, true); } }
        public double MaxX { get { return Ext(X, false); } }
        public double MaxY { get { return Ext(Y, false); } }
        private static double Ext(ChartDataArray a, bool min)
        {
            double r = double.NaN;
            for (int i = 0; i < a.Length; i++)
            {
                double v = a.D(i);
                if (!double.IsNaN(v) && (double.IsNaN(r) || (min ? v < r : v > r))) r = v;
            }
            return r;
        }
    }

    public class ChartDataSeriesCollection : Collection<ChartDataSeries>
    {
        private readonly C1Chart chart;
        internal ChartDataSeriesCollection(C1Chart chart) { this.chart = chart; }
        protected override void InsertItem(int index, ChartDataSeries item) { item.chart = chart; base.InsertItem(index, item); chart.Dirty(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); chart.Dirty(); }
        protected override void ClearItems() { base.ClearItems(); chart.Dirty(); }
    }

    public class PointStyle
    {
        public int SeriesIndex { get; set; } = -1;
        public int PointIndex { get; set; } = -1;
        public ChartSymbolStyle SymbolStyle { get; set; } = new ChartSymbolStyle();
    }

    public class PointStylesCollection : Collection<PointStyle>
    {
        public PointStyle AddNewPointStyle() { var p = new PointStyle(); Add(p); return p; }
    }

    public class ChartData
    {
        internal ChartData(C1Chart chart) { SeriesList = new ChartDataSeriesCollection(chart); }
        public ChartDataSeriesCollection SeriesList { get; }
        public PointStylesCollection PointStylesList { get; } = new PointStylesCollection();
    }

    public class ChartGroup
    {
        private readonly C1Chart chart;
        private bool visible = true;
        internal readonly int index;
        internal ChartGroup(C1Chart chart, int index) { this.chart = chart; this.index = index; ChartData = new ChartData(chart); }
        public ChartData ChartData { get; }
        public Chart2DTypeEnum ChartType { get; set; }
        public bool Visible { get { return visible; } set { visible = value; chart.Dirty(); } }
        internal Axis YAxis { get { return index == 0 ? chart.ChartArea.AxisY : chart.ChartArea.AxisY2; } }

        public bool DataCoordToCoord(double x, double y, ref int px, ref int py) { return chart.DataToPix(this, x, y, ref px, ref py); }
        public bool CoordToDataCoord(int px, int py, ref double x, ref double y) { return chart.PixToData(this, px, py, ref x, ref y); }
        public bool CoordToDataIndex(int px, int py, CoordinateFocusEnum focus, ref int seriesIndex, ref int pointIndex, ref int distance)
        {
            return chart.NearestPoint(this, px, py, focus, ref seriesIndex, ref pointIndex, ref distance);
        }
        public bool CoordToSeriesIndex(int px, int py, PlotElementEnum element, ref int seriesIndex, ref int distance)
        {
            return chart.NearestSeries(this, px, py, element, ref seriesIndex, ref distance);
        }
    }

    public class ChartGroups
    {
        internal ChartGroups(C1Chart chart) { Group0 = new ChartGroup(chart, 0); Group1 = new ChartGroup(chart, 1); }
        public ChartGroup Group0 { get; }
        public ChartGroup Group1 { get; }
        public ChartGroup this[int index] { get { return index == 0 ? Group0 : index == 1 ? Group1 : throw new ArgumentOutOfRangeException(nameof(index)); } }
    }

    public class AxisScrollBar
    {
        private double value;
        internal AxisIdEnum id;
        public bool Visible { get; set; }
        public StringAlignment Alignment { get; set; }
        public ScrollBarAppearanceEnum Appearance { get; set; }
        public AxisScrollBarButtonFlags Buttons { get; set; }
        public ScrollKeyFlags ScrollKeys { get; set; }
        public double Scale { get; set; } = 1;
        public double Value
        {
            get { return value; }
            set { bool c = this.value != value; this.value = value; if (c) AxisScroll?.Invoke(this, new AxisScrollEventArgs(id, value)); }
        }
        public event AxisScrollEventHandler AxisScroll;
    }

    public class ValueLabel
    {
        public ValueLabelAppearanceEnum Appearance { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool GridLine { get; set; }
        public double NumericValue { get; set; }
        public string Text { get; set; } = "";
    }

    public class ValueLabelsCollection : Collection<ValueLabel>
    {
        public ValueLabel AddNewLabel() { var v = new ValueLabel(); Add(v); return v; }
    }

    public class Axis
    {
        private readonly C1Chart chart;
        private double min = double.NaN, max = double.NaN;
        internal double autoMin = 0, autoMax = 10;
        internal readonly AxisIdEnum id;
        internal Axis(C1Chart chart, AxisIdEnum id) { this.chart = chart; this.id = id; ScrollBar.id = id; Visible = id != AxisIdEnum.Y2; }

        public FormatEnum AnnoFormat { get; set; }
        public AnnotationMethodEnum AnnoMethod { get; set; }
        public bool AutoMajor { get; set; } = true;
        public bool AutoMinor { get; set; } = true;
        public bool NoAnnoOverlap { get; set; }
        public bool IsLogarithmic { get; set; }
        public ChartGridStyle GridMajor { get; } = new ChartGridStyle();
        public ChartGridStyle GridMinor { get; } = new ChartGridStyle { Color = Color.FromArgb(236, 236, 236) };
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public ValueLabelsCollection ValueLabels { get; } = new ValueLabelsCollection();
        public string Text { get; set; } = "";
        public bool Visible { get; set; }
        private double unitMajor, unitMinor;
        public double UnitMajor { get { return unitMajor > 0 ? unitMajor : C1Chart.Nice((RawMax - RawMin) / 8); } set { unitMajor = value; chart.Dirty(); } }
        public double UnitMinor { get { return unitMinor > 0 ? unitMinor : UnitMajor / 5; } set { unitMinor = value; chart.Dirty(); } }
        internal double SetMajor { get { return unitMajor; } }
        public bool AutoMin { get { return double.IsNaN(min); } set { if (value) { min = double.NaN; chart.Dirty(); } } }
        public bool AutoMax { get { return double.IsNaN(max); } set { if (value) { max = double.NaN; chart.Dirty(); } } }
        public double Min
        {
            get { if (double.IsNaN(min)) { chart.EnsureRange(); return autoMin; } return min; }
            set { min = value; chart.Dirty(); }
        }
        public double Max
        {
            get { if (double.IsNaN(max)) { chart.EnsureRange(); return autoMax; } return max; }
            set { max = value; chart.Dirty(); }
        }
        internal double RawMin { get { return double.IsNaN(min) ? autoMin : min; } }
        internal double RawMax { get { return double.IsNaN(max) ? autoMax : max; } }
    }

    public class AxesCollection : IEnumerable<Axis>
    {
        private readonly Axis[] axes;
        internal AxesCollection(params Axis[] axes) { this.axes = axes; }
        public Axis this[int index] { get { return axes[index]; } }
        public int Count { get { return axes.Length; } }
        public IEnumerator<Axis> GetEnumerator() { return ((IEnumerable<Axis>)axes).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return axes.GetEnumerator(); }
    }

    public class ChartCoordHolder
    {
        public ChartDataArray PointData { get; } = new ChartDataArray();
    }

    public class AlarmZone
    {
        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.LightYellow;
        public AlarmZoneShapeEnum Shape { get; set; }
        public double NearExtent { get; set; }
        public double FarExtent { get; set; }
        public double LowerExtent { get; set; }
        public double UpperExtent { get; set; }
        public int GroupIndex { get; set; }
        public bool Visible { get; set; } = true;
        public object PolygonData { get; } = new ChartCoordHolder();
    }

    public class AlarmZonesCollection : Collection<AlarmZone>
    {
        public AlarmZone AddNewZone() { var z = new AlarmZone(); Add(z); return z; }
    }

    public class PlotArea
    {
        internal Rectangle rect;
        public bool Visible { get; set; } = true;
        public Point Location { get { return rect.Location; } }
        public Size Size { get { return rect.Size; } }
        public AlarmZonesCollection AlarmZones { get; } = new AlarmZonesCollection();
    }

    public class Area
    {
        internal Area(C1Chart chart)
        {
            AxisX = new Axis(chart, AxisIdEnum.X);
            AxisY = new Axis(chart, AxisIdEnum.Y);
            AxisY2 = new Axis(chart, AxisIdEnum.Y2);
            Axes = new AxesCollection(AxisX, AxisY, AxisY2);
        }
        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public Axis AxisY2 { get; }
        public AxesCollection Axes { get; }
        public PlotArea PlotArea { get; } = new PlotArea();
        public Style Style { get; } = new Style();
        public bool Visible { get; set; } = true;
    }

    public class AttachMethodData
    {
        public int GroupIndex { get; set; }
        public int SeriesIndex { get; set; } = -1;
        public int PointIndex { get; set; } = -1;
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Label
    {
        internal Rectangle drawn;
        public AttachMethodEnum AttachMethod { get; set; }
        public AttachMethodData AttachMethodData { get; } = new AttachMethodData();
        public LabelCompassEnum Compass { get; set; }
        public bool Connected { get; set; }
        public int Offset { get; set; }
        public Style Style { get; } = new Style { BackColor = Color.Transparent };
        public string Text { get; set; } = "";
        public bool Visible { get; set; } = true;
    }

    public class LabelsCollection : Collection<Label>
    {
        private readonly C1Chart chart;
        internal LabelsCollection(C1Chart chart) { this.chart = chart; }
        public Label AddNewLabel() { var l = new Label(); Add(l); return l; }
        public void RemoveAll() { Clear(); }
        protected override void InsertItem(int index, Label item) { base.InsertItem(index, item); chart.Dirty(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); chart.Dirty(); }
        protected override void ClearItems() { base.ClearItems(); chart.Dirty(); }
    }

    public class ChartLabels
    {
        private readonly C1Chart chart;
        internal ChartLabels(C1Chart chart) { this.chart = chart; LabelsCollection = new LabelsCollection(chart); }
        public LabelsCollection LabelsCollection { get; }
        public bool LabelFromCoord(int x, int y, ref int labelIndex)
        {
            for (int i = LabelsCollection.Count - 1; i >= 0; i--)
            {
                Label l = LabelsCollection[i];
                if (l.Visible && l.drawn.Contains(x, y)) { labelIndex = i; return true; }
            }
            return false;
        }
    }

    public class Legend
    {
        private readonly C1Chart chart;
        internal Legend(C1Chart chart) { this.chart = chart; }
        public bool Visible { get; set; }
        public CompassEnum Compass { get; set; } = CompassEnum.East;
        public LegendOrientationEnum Orientation { get; set; }
        public Style Style { get; } = new Style();
        public string Text { get; set; } = "";
        public bool SeriesFromCoord(int x, int y, ref int groupIndex, ref int seriesIndex)
        {
            return chart.LegendHit(x, y, ref groupIndex, ref seriesIndex);
        }
    }

    public class Action
    {
        public MouseButtons MouseButton { get; set; }
        public Keys Modifier { get; set; }
        public AxisFlagEnum Axis { get; set; } = AxisFlagEnum.AllAxes;
    }

    public class ActionsCollection
    {
        private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();
        internal ActionsCollection()
        {
            actions["Rotate"] = new Action { MouseButton = MouseButtons.Left, Modifier = Keys.Control };
            actions["Scale"] = new Action { MouseButton = MouseButtons.Left, Modifier = Keys.Alt };
            actions["Translate"] = new Action { MouseButton = MouseButtons.Left, Modifier = Keys.Shift };
            actions["Zoom"] = new Action { MouseButton = MouseButtons.Left };
        }
        public Action this[string name] { get { return actions[name]; } }
    }

    public class Interaction
    {
        public bool Enabled { get; set; }
        public ActionsCollection Actions { get; } = new ActionsCollection();
    }

    public partial class C1Chart : Control
    {
        private bool repaint = true;

        public C1Chart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Control;
            ChartArea = new Area(this);
            ChartGroups = new ChartGroups(this);
            ChartLabels = new ChartLabels(this);
            Legend = new Legend(this);
        }

        public Area ChartArea { get; }
        public ChartGroups ChartGroups { get; }
        public ChartLabels ChartLabels { get; }
        public Legend Legend { get; }
        public Title Header { get; } = new Title();
        public Title Footer { get; } = new Title();
        public Interaction Interaction { get; } = new Interaction();
        public bool UseAntiAliasedGraphics { get; set; }
        public bool UseAntiAliasedText { get; set; }
        public bool Repaint { get { return repaint; } set { repaint = value; if (value) Dirty(); } }

        public event DrawDataSeriesEventHandler DrawDataSeries;
        public event EventHandler LayoutLabels;
        public event TransformEventHandler Transform;
    }
}

namespace C1.Win.C1Chart.Extended
{
    internal static class Placeholder { }
}
