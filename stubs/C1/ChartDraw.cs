// Stand-in for the ComponentOne C1Chart control: layout, drawing with System.Drawing, hit tests
// answered from the last layout, and zoom/translate mouse drags raising Transform.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace C1.Win.C1Chart
{
    public partial class C1Chart
    {
        private struct LegendEntry { public Rectangle R; public int G, S; public ChartDataSeries Series; }

        private static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));
        private bool layoutValid, rangeValid;
        private Size layoutSize;
        private Rectangle areaRect, headerRect, footerRect, legendRect;
        private readonly List<LegendEntry> legend = new List<LegendEntry>();
        private string drag;
        private Point dragStart, dragCur;
        private double[] dragRange;

        private Rectangle Plot { get { return ChartArea.PlotArea.rect; } }
        private Font AnnoFont { get { return ChartArea.Style.Font ?? Font; } }

        internal void Dirty()
        {
            layoutValid = rangeValid = false;
            if (repaint && IsHandleCreated) Invalidate();
        }

        internal void EnsureLayout()
        {
            if (!layoutValid || layoutSize != ClientSize) lock (measure) DoLayout(ClientSize, measure);
        }

        internal void EnsureRange()
        {
            if (!rangeValid) AutoRange();
        }

        internal static double Nice(double raw)
        {
            if (!(raw > 0) || double.IsInfinity(raw)) return 1;
            double p = Math.Pow(10, Math.Floor(Math.Log10(raw))), f = raw / p;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * p;
        }

        private void AutoRange()
        {
            rangeValid = true;
            var lo = new[] { double.MaxValue, double.MaxValue, double.MaxValue };
            var hi = new[] { double.MinValue, double.MinValue, double.MinValue };
            for (int gi = 0; gi < 2; gi++)
                foreach (ChartDataSeries s in ChartGroups[gi].ChartData.SeriesList)
                {
                    if (s.Display != SeriesDisplayEnum.Show) continue;
                    for (int k = 0; k < s.Length; k++)
                    {
                        double x = s.X.D(k), y = s.Y.D(k);
                        if (double.IsNaN(x) || double.IsNaN(y)) continue;
                        lo[0] = Math.Min(lo[0], x); hi[0] = Math.Max(hi[0], x);
                        lo[gi + 1] = Math.Min(lo[gi + 1], y); hi[gi + 1] = Math.Max(hi[gi + 1], y);
                    }
                }
            int i = 0;
            foreach (Axis a in ChartArea.Axes)
            {
                double l = lo[i], h = hi[i++];
                if (l > h) { l = 0; h = 10; } else if (l == h) { l -= 1; h += 1; }
                if (!a.AutoMin && h <= a.RawMin) h = a.RawMin + (h - l);
                if (!a.AutoMax && l >= a.RawMax) l = a.RawMax - (h - l);
                a.autoMin = l; a.autoMax = h;
            }
        }

        private void DoLayout(Size size, Graphics g)
        {
            layoutValid = true;
            layoutSize = size;
            AutoRange();
            var r = new Rectangle(Point.Empty, size);
            headerRect = footerRect = legendRect = Rectangle.Empty;
            if (Header.Visible && !string.IsNullOrEmpty(Header.Text))
            {
                int h = (int)g.MeasureString(Header.Text, Header.Style.Font ?? Font).Height + 4;
                headerRect = new Rectangle(r.X, r.Y, r.Width, h); r.Y += h; r.Height -= h;
            }
            if (Footer.Visible && !string.IsNullOrEmpty(Footer.Text))
            {
                int h = (int)g.MeasureString(Footer.Text, Footer.Style.Font ?? Font).Height + 4;
                footerRect = new Rectangle(r.X, r.Bottom - h, r.Width, h); r.Height -= h;
            }
            legend.Clear();
            if (Legend.Visible) LayoutLegend(g, ref r);
            areaRect = r;
            Rectangle plot = Rectangle.Empty;
            if (ChartArea.Visible)
            {
                int fh = (int)Math.Ceiling(AnnoFont.GetHeight(g));
                int left = 8, right = 12, top = fh / 2 + 6, bottom = 6;
                Axis ax = ChartArea.AxisX, ay = ChartArea.AxisY, ay2 = ChartArea.AxisY2;
                if (ax.Visible) bottom += 6 + fh + (string.IsNullOrEmpty(ax.Text) ? 0 : fh + 4);
                if (ay.Visible) left += 6 + AnnoWidth(g, ay) + (string.IsNullOrEmpty(ay.Text) ? 0 : fh + 4);
                if (ay2.Visible) right += 6 + AnnoWidth(g, ay2) + (string.IsNullOrEmpty(ay2.Text) ? 0 : fh + 4);
                plot = new Rectangle(r.X + left, r.Y + top, Math.Max(1, r.Width - left - right), Math.Max(1, r.Height - top - bottom));
            }
            ChartArea.PlotArea.rect = plot;
            LayoutLabels?.Invoke(this, EventArgs.Empty);
        }

        private void LayoutLegend(Graphics g, ref Rectangle r)
        {
            Font f = Legend.Style.Font ?? Font;
            int eh = f.Height + 4;
            bool vertical = Legend.Orientation == LegendOrientationEnum.Vertical ||
                (Legend.Orientation == LegendOrientationEnum.Auto && (Legend.Compass == CompassEnum.East || Legend.Compass == CompassEnum.West));
            int x = r.X, y = r.Y + 5, maxW = 0;
            for (int gi = 0; gi < 2; gi++)
            {
                var list = ChartGroups[gi].ChartData.SeriesList;
                for (int si = 0; si < list.Count; si++)
                {
                    ChartDataSeries s = list[si];
                    if (!s.LegendEntry || s.Display == SeriesDisplayEnum.Hide) continue;
                    int w = TextRenderer.MeasureText(s.Label ?? "", f).Width + 40;
                    if (vertical) { if (legend.Count > 0) y += eh; }
                    else if (legend.Count > 0 && x + w > r.Right && x > r.X) { x = r.X; y += eh; }
                    legend.Add(new LegendEntry { R = new Rectangle(x, y, w, eh), G = gi, S = si, Series = s });
                    if (!vertical) x += w;
                    maxW = Math.Max(maxW, w);
                }
            }
            if (legend.Count == 0) return;
            int height = y + eh + 5 - r.Y, width = vertical ? maxW + 8 : r.Width;
            int dx = 0, dy = 0;
            switch (Legend.Compass)
            {
                case CompassEnum.North: legendRect = new Rectangle(r.X, r.Y, r.Width, height); r.Y += height; r.Height -= height; break;
                case CompassEnum.South: dy = r.Bottom - height - r.Y; legendRect = new Rectangle(r.X, r.Bottom - height, r.Width, height); r.Height -= height; break;
                case CompassEnum.West: dy = Math.Max(0, (r.Height - height) / 2); legendRect = new Rectangle(r.X, r.Y + dy, width, height); r.X += width; r.Width -= width; break;
                default: dx = r.Right - width - r.X; dy = Math.Max(0, (r.Height - height) / 2); legendRect = new Rectangle(r.Right - width, r.Y + dy, width, height); r.Width -= width; break;
            }
            for (int i = 0; i < legend.Count; i++)
            {
                LegendEntry e = legend[i];
                e.R.Offset(dx, dy);
                legend[i] = e;
            }
        }

        private static int Decimals(double unit)
        {
            for (int d = 0; d < 8; d++)
            {
                double v = unit * Math.Pow(10, d);
                if (Math.Abs(v - Math.Round(v)) < 1e-6 * Math.Max(1, v)) return d;
            }
            return 8;
        }

        private static string Anno(Axis a, double v, double unit)
        {
            if (Math.Abs(v) < unit * 1e-9) v = 0;
            return a.IsLogarithmic ? v.ToString("G6") : v.ToString("F" + Decimals(unit));
        }

        private static List<double> Ticks(Axis a, double unit)
        {
            var t = new List<double>();
            double lo = a.RawMin, hi = a.RawMax;
            if (!(hi > lo) || double.IsInfinity(hi - lo)) return t;
            if (a.IsLogarithmic)
            {
                if (hi <= 0) return t;
                for (double e = Math.Floor(Math.Log10(Math.Max(lo, hi * 1e-12))); e <= Math.Ceiling(Math.Log10(hi)) && t.Count < 200; e++)
                {
                    double v = Math.Pow(10, e);
                    if (v >= lo && v <= hi) t.Add(v);
                }
                return t;
            }
            if (!(unit > 0) || (hi - lo) / unit > 400) unit = Nice((hi - lo) / 8);
            double start = Math.Ceiling(lo / unit - 1e-9);
            for (int k = 0; k < 401; k++)
            {
                double v = (start + k) * unit;
                if (v > hi + unit * 1e-9) break;
                t.Add(v);
            }
            return t;
        }

        private int AnnoWidth(Graphics g, Axis a)
        {
            int w = 10;
            double u = a.UnitMajor;
            foreach (double v in Ticks(a, u)) w = Math.Max(w, (int)Math.Ceiling(g.MeasureString(Anno(a, v, u), AnnoFont).Width));
            return w;
        }

        private static double T(Axis a, double v) { return a.IsLogarithmic ? (v > 0 ? Math.Log10(v) : double.NaN) : v; }
        private static double U(Axis a, double t) { return a.IsLogarithmic ? Math.Pow(10, t) : t; }

        private double XPix(double x)
        {
            Axis a = ChartArea.AxisX;
            double lo = T(a, a.RawMin), hi = T(a, a.RawMax);
            return Plot.Left + (T(a, x) - lo) / (hi - lo) * Plot.Width;
        }

        private double YPix(Axis a, double y)
        {
            double lo = T(a, a.RawMin), hi = T(a, a.RawMax);
            return Plot.Bottom - (T(a, y) - lo) / (hi - lo) * Plot.Height;
        }

        private double XVal(double px)
        {
            Axis a = ChartArea.AxisX;
            double lo = T(a, a.RawMin), hi = T(a, a.RawMax);
            return U(a, lo + (px - Plot.Left) / Plot.Width * (hi - lo));
        }

        private double YVal(Axis a, double py)
        {
            double lo = T(a, a.RawMin), hi = T(a, a.RawMax);
            return U(a, lo + (Plot.Bottom - py) / Plot.Height * (hi - lo));
        }

        private static float Clamp(double v) { return (float)Math.Max(-1e6, Math.Min(1e6, v)); }
        private static bool Bad(double v) { return double.IsNaN(v) || double.IsInfinity(v); }

        internal bool DataToPix(ChartGroup g, double x, double y, ref int px, ref int py)
        {
            EnsureLayout();
            double fx = XPix(x), fy = YPix(g.YAxis, y);
            if (Bad(fx) || Bad(fy) || Plot.IsEmpty) return false;
            px = (int)Math.Round(Clamp(fx));
            py = (int)Math.Round(Clamp(fy));
            return true;
        }

        internal bool PixToData(ChartGroup g, int px, int py, ref double x, ref double y)
        {
            EnsureLayout();
            if (Plot.IsEmpty) return false;
            double fx = XVal(px), fy = YVal(g.YAxis, py);
            if (Bad(fx) || Bad(fy)) return false;
            x = fx; y = fy;
            return true;
        }

        private bool SeriesPoint(ChartGroup g, ChartDataSeries s, int k, out PointF p)
        {
            double x = XPix(s.X.D(k)), y = YPix(g.YAxis, s.Y.D(k));
            p = new PointF(Clamp(x), Clamp(y));
            return !Bad(x) && !Bad(y);
        }

        internal bool NearestPoint(ChartGroup g, int px, int py, CoordinateFocusEnum focus, ref int seriesIndex, ref int pointIndex, ref int distance)
        {
            EnsureLayout();
            if (!g.Visible || Plot.IsEmpty) return false;
            Rectangle plot = Rectangle.Inflate(Plot, 1, 1);
            double best = double.MaxValue;
            var list = g.ChartData.SeriesList;
            for (int si = 0; si < list.Count; si++)
            {
                ChartDataSeries s = list[si];
                if (s.Display != SeriesDisplayEnum.Show) continue;
                for (int k = 0; k < s.Length; k++)
                {
                    if (!SeriesPoint(g, s, k, out PointF p) || !plot.Contains((int)p.X, (int)p.Y)) continue;
                    double d = focus == CoordinateFocusEnum.XCoord ? Math.Abs(p.X - px) : Math.Sqrt((p.X - px) * (p.X - px) + (p.Y - py) * (p.Y - py));
                    if (d < best) { best = d; seriesIndex = si; pointIndex = k; }
                }
            }
            if (best == double.MaxValue) return false;
            distance = (int)Math.Round(best);
            return true;
        }

        private static double SegDist(double px, double py, PointF a, PointF b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, l = dx * dx + dy * dy;
            double t = l == 0 ? 0 : Math.Max(0, Math.Min(1, ((px - a.X) * dx + (py - a.Y) * dy) / l));
            double x = a.X + t * dx - px, y = a.Y + t * dy - py;
            return Math.Sqrt(x * x + y * y);
        }

        internal bool NearestSeries(ChartGroup g, int px, int py, PlotElementEnum element, ref int seriesIndex, ref int distance)
        {
            EnsureLayout();
            if (!g.Visible || Plot.IsEmpty) return false;
            double best = double.MaxValue;
            var list = g.ChartData.SeriesList;
            for (int si = 0; si < list.Count; si++)
            {
                ChartDataSeries s = list[si];
                if (s.Display != SeriesDisplayEnum.Show) continue;
                bool lines = element != PlotElementEnum.Points && s.LineStyle.Pattern != LinePatternEnum.None;
                PointF prev = PointF.Empty;
                bool havePrev = false;
                for (int k = 0; k < s.Length; k++)
                {
                    if (!SeriesPoint(g, s, k, out PointF p)) { havePrev = false; continue; }
                    double d = lines && havePrev ? SegDist(px, py, prev, p) : SegDist(px, py, p, p);
                    if (d < best) { best = d; seriesIndex = si; }
                    prev = p; havePrev = true;
                }
            }
            if (best == double.MaxValue) return false;
            distance = (int)Math.Round(best);
            return true;
        }

        internal bool LegendHit(int x, int y, ref int groupIndex, ref int seriesIndex)
        {
            EnsureLayout();
            foreach (LegendEntry e in legend)
                if (e.R.Contains(x, y)) { groupIndex = e.G; seriesIndex = e.S; return true; }
            return false;
        }

        public ChartRegionEnum ChartRegionFromCoord(int x, int y)
        {
            EnsureLayout();
            int i = -1;
            if (ChartLabels.LabelFromCoord(x, y, ref i)) return ChartRegionEnum.ChartLabel;
            if (legendRect.Contains(x, y)) return ChartRegionEnum.Legend;
            if (headerRect.Contains(x, y)) return ChartRegionEnum.Header;
            if (footerRect.Contains(x, y)) return ChartRegionEnum.Footer;
            if (ChartArea.Visible && areaRect.Contains(x, y))
            {
                Rectangle p = Plot;
                if (p.Contains(x, y)) return ChartRegionEnum.PlotArea;
                if (x >= p.Left && x <= p.Right && y >= p.Bottom) return ChartRegionEnum.XAxis;
                if (x < p.Left) return ChartRegionEnum.YAxis;
                if (x > p.Right) return ChartRegionEnum.Y2Axis;
                return ChartRegionEnum.ChartArea;
            }
            return ClientRectangle.Contains(x, y) ? ChartRegionEnum.Control : ChartRegionEnum.None;
        }

        // Paints the chart straight into the bitmap (a container's DrawToBitmap may not reach it).
        public new void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SetClip(targetBounds);
                g.TranslateTransform(targetBounds.X, targetBounds.Y);
                using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, 0, 0, targetBounds.Width, targetBounds.Height);
                Render(g, targetBounds.Size);
            }
            if (targetBounds.Size != ClientSize) layoutValid = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Render(e.Graphics, ClientSize);
            if (drag == "Zoom")
                using (var pen = new Pen(Color.Black) { DashStyle = DashStyle.Dash })
                    e.Graphics.DrawRectangle(pen, Rectangle.FromLTRB(Math.Min(dragStart.X, dragCur.X), Math.Min(dragStart.Y, dragCur.Y), Math.Max(dragStart.X, dragCur.X), Math.Max(dragStart.Y, dragCur.Y)));
        }

        private void Render(Graphics g, Size size)
        {
            if (!layoutValid || layoutSize != size) DoLayout(size, g);
            g.SmoothingMode = UseAntiAliasedGraphics ? SmoothingMode.AntiAlias : SmoothingMode.Default;
            g.TextRenderingHint = UseAntiAliasedText ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            DrawTitle(g, Header, headerRect);
            DrawTitle(g, Footer, footerRect);
            if (ChartArea.Visible) DrawArea(g);
            if (Legend.Visible) DrawLegend(g);
            DrawLabels(g);
        }

        private void DrawTitle(Graphics g, Title t, Rectangle r)
        {
            if (r.IsEmpty) return;
            using (var b = new SolidBrush(t.Style.ForeColor))
            using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(t.Text, t.Style.Font ?? Font, b, r, sf);
        }

        private static void Box(Graphics g, Style st, Rectangle r)
        {
            int rad = Math.Min(st.Border.Rounding.All, Math.Min(r.Width, r.Height) / 2);
            using (var path = new GraphicsPath())
            {
                if (rad > 0)
                {
                    path.AddArc(r.X, r.Y, rad * 2, rad * 2, 180, 90);
                    path.AddArc(r.Right - rad * 2, r.Y, rad * 2, rad * 2, 270, 90);
                    path.AddArc(r.Right - rad * 2, r.Bottom - rad * 2, rad * 2, rad * 2, 0, 90);
                    path.AddArc(r.X, r.Bottom - rad * 2, rad * 2, rad * 2, 90, 90);
                    path.CloseFigure();
                }
                else path.AddRectangle(r);
                if (st.BackColor.A > 0) using (var b = new SolidBrush(st.BackColor)) g.FillPath(b, path);
                if (st.Border.BorderStyle != BorderStyleEnum.None)
                    using (var p = new Pen(st.Border.BorderStyle == BorderStyleEnum.Sunken ? Color.Gray : st.Border.Color)) g.DrawPath(p, path);
            }
        }

        private void DrawArea(Graphics g)
        {
            Box(g, ChartArea.Style, Rectangle.Inflate(areaRect, -1, -1));
            Rectangle p = Plot;
            if (!ChartArea.PlotArea.Visible || p.Width < 2 || p.Height < 2) return;
            Axis ax = ChartArea.AxisX, ay = ChartArea.AxisY, ay2 = ChartArea.AxisY2;
            GraphicsState state = g.Save();
            g.SetClip(p, CombineMode.Intersect);
            DrawZones(g);
            DrawGrid(g, ax, true);
            DrawGrid(g, ay, false);
            if (ay2.Visible) DrawGrid(g, ay2, false);
            for (int gi = 0; gi < 2; gi++) if (ChartGroups[gi].Visible) DrawGroup(g, ChartGroups[gi]);
            g.Restore(state);
            Color fore = ChartArea.Style.ForeColor;
            using (var pen = new Pen(fore))
            {
                g.DrawRectangle(pen, p);
                if (ax.Visible) DrawAxis(g, ax, pen, fore);
                if (ay.Visible) DrawAxis(g, ay, pen, fore);
                if (ay2.Visible) DrawAxis(g, ay2, pen, fore);
            }
        }

        private void DrawZones(Graphics g)
        {
            foreach (AlarmZone z in ChartArea.PlotArea.AlarmZones)
            {
                if (!z.Visible) continue;
                Axis ya = ChartGroups[z.GroupIndex == 1 ? 1 : 0].YAxis;
                using (var b = new SolidBrush(z.BackColor))
                {
                    if (z.Shape == AlarmZoneShapeEnum.Polygon)
                    {
                        ChartDataArray d = ((ChartCoordHolder)z.PolygonData).PointData;
                        var pts = new List<PointF>();
                        for (int i = 0; i < d.Length; i++)
                        {
                            PointF q = d.P(i);
                            double x = XPix(q.X), y = YPix(ya, q.Y);
                            if (!Bad(x) && !Bad(y)) pts.Add(new PointF(Clamp(x), Clamp(y)));
                        }
                        if (pts.Count >= 3) g.FillPolygon(b, pts.ToArray());
                        continue;
                    }
                    double x1 = XPix(z.NearExtent), x2 = XPix(z.FarExtent), y1 = YPix(ya, z.UpperExtent), y2 = YPix(ya, z.LowerExtent);
                    if (Bad(x1) || Bad(x2) || Bad(y1) || Bad(y2)) continue;
                    var r = RectangleF.FromLTRB(Clamp(Math.Min(x1, x2)), Clamp(Math.Min(y1, y2)), Clamp(Math.Max(x1, x2)), Clamp(Math.Max(y1, y2)));
                    if (z.Shape == AlarmZoneShapeEnum.Ellipse) g.FillEllipse(b, r); else g.FillRectangle(b, r);
                }
            }
        }

        private float AxisPix(Axis a, double v) { return Clamp(a.id == AxisIdEnum.X ? XPix(v) : YPix(a, v)); }

        private void Line(Graphics g, Pen pen, Axis a, float v)
        {
            Rectangle p = Plot;
            if (a.id == AxisIdEnum.X) g.DrawLine(pen, v, p.Top, v, p.Bottom); else g.DrawLine(pen, p.Left, v, p.Right, v);
        }

        private void DrawGrid(Graphics g, Axis a, bool isX)
        {
            if (a.GridMinor.Visible && !a.IsLogarithmic)
                using (var pen = new Pen(a.GridMinor.Color))
                    foreach (double v in Ticks(a, a.UnitMinor)) Line(g, pen, a, AxisPix(a, v));
            if (a.GridMajor.Visible)
                using (var pen = new Pen(a.GridMajor.Color))
                    foreach (double v in Ticks(a, a.UnitMajor)) Line(g, pen, a, AxisPix(a, v));
            foreach (ValueLabel l in a.ValueLabels)
                if (l.GridLine || l.Appearance == ValueLabelAppearanceEnum.Line)
                    using (var pen = new Pen(l.Color)) Line(g, pen, a, AxisPix(a, l.NumericValue));
        }

        private void DrawAxis(Graphics g, Axis a, Pen pen, Color fore)
        {
            Rectangle p = Plot;
            Font f = AnnoFont;
            double u = a.UnitMajor;
            float last = float.NaN;
            using (var b = new SolidBrush(fore))
            {
                var sf = new StringFormat();
                // Tick text here always comes from Anno as a plain number, and value labels are
                // drawn as extra text inside the plot, while C1Chart can instead annotate an axis
                // with its value labels or with date formats, as the axis annotation settings
                // choose.
                foreach (double v in Ticks(a, u))
                {
                    float px = AxisPix(a, v);
                    string s = Anno(a, v, u);
                    SizeF sz = g.MeasureString(s, f);
                    if (a.id == AxisIdEnum.X)
                    {
                        g.DrawLine(pen, px, p.Bottom, px, p.Bottom + 4);
                        if (a.NoAnnoOverlap && !float.IsNaN(last) && px - sz.Width / 2 < last + 2) continue;
                        g.DrawString(s, f, b, px - sz.Width / 2, p.Bottom + 5);
                        last = px + sz.Width / 2;
                    }
                    else if (a.id == AxisIdEnum.Y)
                    {
                        g.DrawLine(pen, p.Left - 4, px, p.Left, px);
                        g.DrawString(s, f, b, p.Left - 5 - sz.Width, px - sz.Height / 2);
                    }
                    else
                    {
                        g.DrawLine(pen, p.Right, px, p.Right + 4, px);
                        g.DrawString(s, f, b, p.Right + 5, px - sz.Height / 2);
                    }
                }
                foreach (ValueLabel l in a.ValueLabels)
                {
                    if (string.IsNullOrEmpty(l.Text)) continue;
                    float px = AxisPix(a, l.NumericValue);
                    using (var lb = new SolidBrush(l.Color))
                        if (a.id == AxisIdEnum.X) g.DrawString(l.Text, f, lb, px + 2, p.Top + 2);
                        else g.DrawString(l.Text, f, lb, a.id == AxisIdEnum.Y ? p.Left + 2 : p.Right - 2 - g.MeasureString(l.Text, f).Width, px - f.GetHeight(g));
                }
                if (string.IsNullOrEmpty(a.Text)) return;
                SizeF ts = g.MeasureString(a.Text, f);
                if (a.id == AxisIdEnum.X)
                {
                    g.DrawString(a.Text, f, b, p.Left + (p.Width - ts.Width) / 2, areaRect.Bottom - ts.Height - 4);
                    return;
                }
                GraphicsState st = g.Save();
                bool left = a.id == AxisIdEnum.Y;
                g.TranslateTransform(left ? areaRect.Left + 4 : areaRect.Right - 4, p.Top + p.Height / 2f);
                g.RotateTransform(left ? -90 : 90);
                g.DrawString(a.Text, f, b, -ts.Width / 2, 0);
                g.Restore(st);
            }
        }

        private static Pen MakePen(ChartLineStyle ls)
        {
            var pen = new Pen(ls.Color, Math.Max(1, ls.Thickness));
            switch (ls.Pattern)
            {
                case LinePatternEnum.Dash: pen.DashStyle = DashStyle.Dash; break;
                case LinePatternEnum.Dot: pen.DashStyle = DashStyle.Dot; break;
                case LinePatternEnum.DashDot: pen.DashStyle = DashStyle.DashDot; break;
                case LinePatternEnum.DashDotDot: pen.DashStyle = DashStyle.DashDotDot; break;
            }
            return pen;
        }

        /// <summary>
        /// Every visible series is drawn here only as connected lines plus symbols, whatever chart
        /// type its group has, while C1Chart draws bar, pie, area and its other chart types in
        /// their own shapes.
        /// </summary>
        private void DrawGroup(Graphics g, ChartGroup grp)
        {
            var list = grp.ChartData.SeriesList;
            for (int si = 0; si < list.Count; si++)
            {
                ChartDataSeries s = list[si];
                if (s.Display != SeriesDisplayEnum.Show || s.Length == 0) continue;
                var runs = new List<List<PointF>> { new List<PointF>() };
                for (int k = 0; k < s.Length; k++)
                {
                    if (SeriesPoint(grp, s, k, out PointF pt)) runs[runs.Count - 1].Add(pt);
                    else if (runs[runs.Count - 1].Count > 0) runs.Add(new List<PointF>());
                }
                if (s.LineStyle.Pattern != LinePatternEnum.None)
                {
                    var e = new DrawDataSeriesEventArgs { Pen = MakePen(s.LineStyle), DisposePen = true };
                    Pen own = e.Pen;
                    DrawDataSeries?.Invoke(s, e);
                    foreach (var run in runs) if (run.Count > 1) g.DrawLines(e.Pen, run.ToArray());
                    if (e.Pen != own) own.Dispose();
                    if (e.DisposePen) e.Pen.Dispose();
                }
                if (s.SymbolStyle.Shape != SymbolShapeEnum.None)
                    foreach (var run in runs) foreach (PointF pt in run) DrawSymbol(g, s.SymbolStyle, pt);
                foreach (PointStyle ps in grp.ChartData.PointStylesList)
                    if (ps.SeriesIndex == si && ps.PointIndex >= 0 && ps.PointIndex < s.Length && SeriesPoint(grp, s, ps.PointIndex, out PointF hp))
                        DrawSymbol(g, ps.SymbolStyle, hp);
            }
        }

        private static void DrawSymbol(Graphics g, ChartSymbolStyle st, PointF c)
        {
            float h = Math.Max(2, st.Size) / 2f;
            var r = new RectangleF(c.X - h, c.Y - h, 2 * h, 2 * h);
            PointF[] diamond = { new PointF(c.X, c.Y - h), new PointF(c.X + h, c.Y), new PointF(c.X, c.Y + h), new PointF(c.X - h, c.Y) };
            PointF[] tri = { new PointF(c.X, c.Y - h), new PointF(c.X + h, c.Y + h), new PointF(c.X - h, c.Y + h) };
            using (var b = new SolidBrush(st.Color))
            using (var o = new Pen(st.OutlineColor, Math.Max(1, st.OutlineWidth)))
            using (var line = new Pen(st.Color, Math.Max(1, st.OutlineWidth)))
                switch (st.Shape)
                {
                    case SymbolShapeEnum.Box:
                    case SymbolShapeEnum.Square: g.FillRectangle(b, r); g.DrawRectangle(o, r.X, r.Y, r.Width, r.Height); break;
                    case SymbolShapeEnum.Dot:
                    case SymbolShapeEnum.Circle: g.FillEllipse(b, r); g.DrawEllipse(o, r); break;
                    case SymbolShapeEnum.Diamond: g.FillPolygon(b, diamond); g.DrawPolygon(o, diamond); break;
                    case SymbolShapeEnum.DiamondTransparent: g.DrawPolygon(line, diamond); break;
                    case SymbolShapeEnum.Tri: g.FillPolygon(b, tri); g.DrawPolygon(o, tri); break;
                    case SymbolShapeEnum.Cross: g.DrawLine(line, r.Left, c.Y, r.Right, c.Y); g.DrawLine(line, c.X, r.Top, c.X, r.Bottom); break;
                    case SymbolShapeEnum.Star:
                        g.DrawLine(line, r.Left, c.Y, r.Right, c.Y); g.DrawLine(line, c.X, r.Top, c.X, r.Bottom);
                        g.DrawLine(line, r.Left, r.Top, r.Right, r.Bottom); g.DrawLine(line, r.Left, r.Bottom, r.Right, r.Top); break;
                }
        }

        private void DrawLegend(Graphics g)
        {
            if (legend.Count == 0) return;
            Box(g, Legend.Style, legendRect);
            Font f = Legend.Style.Font ?? Font;
            using (var b = new SolidBrush(Legend.Style.ForeColor))
                foreach (LegendEntry e in legend)
                {
                    ChartDataSeries s = e.Series;
                    float cy = e.R.Y + e.R.Height / 2f;
                    if (s.LineStyle.Pattern != LinePatternEnum.None)
                        using (Pen pen = MakePen(s.LineStyle)) g.DrawLine(pen, e.R.X + 2, cy, e.R.X + 30, cy);
                    if (s.SymbolStyle.Shape != SymbolShapeEnum.None) DrawSymbol(g, s.SymbolStyle, new PointF(e.R.X + 16, cy));
                    g.DrawString(s.Label ?? "", f, b, e.R.X + 34, cy - f.GetHeight(g) / 2);
                }
        }

        private bool LabelAnchor(Label l, out PointF a)
        {
            AttachMethodData d = l.AttachMethodData;
            a = new PointF((float)d.X, (float)d.Y);
            if (l.AttachMethod == AttachMethodEnum.Coordinate || l.AttachMethod == AttachMethodEnum.Axis) return true;
            ChartGroup grp = ChartGroups[d.GroupIndex == 1 ? 1 : 0];
            double x = d.X, y = d.Y;
            if (d.SeriesIndex >= 0 && d.PointIndex >= 0)
            {
                var list = grp.ChartData.SeriesList;
                if (d.SeriesIndex >= list.Count || d.PointIndex >= list[d.SeriesIndex].Length) return false;
                x = list[d.SeriesIndex].X.D(d.PointIndex);
                y = list[d.SeriesIndex].Y.D(d.PointIndex);
            }
            else if (l.AttachMethod == AttachMethodEnum.DataIndex) return false;
            double px = XPix(x), py = YPix(grp.YAxis, y);
            if (Bad(px) || Bad(py) || !Rectangle.Inflate(Plot, 1, 1).Contains((int)px, (int)py)) return false;
            a = new PointF((float)px, (float)py);
            return true;
        }

        private void DrawLabels(Graphics g)
        {
            foreach (Label l in ChartLabels.LabelsCollection)
            {
                l.drawn = Rectangle.Empty;
                if (!l.Visible || string.IsNullOrEmpty(l.Text) || !LabelAnchor(l, out PointF a)) continue;
                Font f = l.Style.Font ?? Font;
                SizeF ts = g.MeasureString(l.Text, f);
                int w = (int)Math.Ceiling(ts.Width) + 10, h = (int)Math.Ceiling(ts.Height) + 4;
                int dx = 0, dy = 0;
                switch (l.Compass)
                {
                    case LabelCompassEnum.North: dy = -1; break;
                    case LabelCompassEnum.NorthEast: dx = 1; dy = -1; break;
                    case LabelCompassEnum.East: dx = 1; break;
                    case LabelCompassEnum.SouthEast: dx = 1; dy = 1; break;
                    case LabelCompassEnum.South: dy = 1; break;
                    case LabelCompassEnum.SouthWest: dx = -1; dy = 1; break;
                    case LabelCompassEnum.West: dx = -1; break;
                    case LabelCompassEnum.NorthWest: dx = -1; dy = -1; break;
                    default: dy = l.AttachMethod == AttachMethodEnum.Coordinate || l.AttachMethod == AttachMethodEnum.Axis ? 0 : -1; break;
                }
                Rectangle r;
                bool fixedPos = l.AttachMethod == AttachMethodEnum.Coordinate || l.AttachMethod == AttachMethodEnum.Axis;
                if (fixedPos)
                {
                    // A label at a fixed point lies on the inner side of it, toward its compass corner.
                    float x = dx > 0 ? a.X - w : dx < 0 ? a.X : a.X - w / 2f;
                    float y = dy < 0 ? a.Y : dy > 0 ? a.Y - h : a.Y - h / 2f;
                    if (l.Compass == LabelCompassEnum.Auto) { x = a.X - w / 2f; y = a.Y - h / 2f; }
                    r = new Rectangle((int)x, (int)y, w, h);
                }
                else
                {
                    float k = dx != 0 && dy != 0 ? 0.7071f : 1f;
                    float ox = a.X + dx * l.Offset * k, oy = a.Y + dy * l.Offset * k;
                    float x = dx > 0 ? ox : dx < 0 ? ox - w : ox - w / 2f;
                    float y = dy < 0 ? oy - h : dy > 0 ? oy : oy - h / 2f;
                    r = new Rectangle((int)x, (int)y, w, h);
                    if (l.Connected)
                        using (var pen = new Pen(l.Style.Border.Color))
                            g.DrawLine(pen, a.X, a.Y, Math.Max(r.Left, Math.Min(r.Right, a.X)), Math.Max(r.Top, Math.Min(r.Bottom, a.Y)));
                }
                Box(g, l.Style, r);
                using (var b = new SolidBrush(l.Style.ForeColor))
                using (var sf = new StringFormat { Alignment = l.Style.HorizontalAlignment == AlignHorzEnum.Right ? StringAlignment.Far : l.Style.HorizontalAlignment == AlignHorzEnum.Left ? StringAlignment.Near : StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    g.DrawString(l.Text, f, b, Rectangle.Inflate(r, -3, 0), sf);
                l.drawn = r;
            }
        }

        private static readonly string[] dragActions = { "Zoom", "Translate" };

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (CanFocus && !Focused) Focus();
            EnsureLayout();
            if (Interaction.Enabled && ChartArea.Visible && Plot.Contains(e.Location))
            {
                Keys mods = ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt);
                foreach (string name in dragActions)
                {
                    Action a = Interaction.Actions[name];
                    if (a.MouseButton == MouseButtons.None || a.MouseButton != e.Button || a.Modifier != mods) continue;
                    drag = name;
                    dragStart = dragCur = e.Location;
                    Axis ax = ChartArea.AxisX, ay = ChartArea.AxisY, ay2 = ChartArea.AxisY2;
                    dragRange = new[] { ax.RawMin, ax.RawMax, ay.RawMin, ay.RawMax, ay2.RawMin, ay2.RawMax };
                    Capture = true;
                    break;
                }
            }
            base.OnMouseDown(e);
        }

        private static void Shift(Axis a, double lo, double hi, double frac, out double nlo, out double nhi)
        {
            double tl = T(a, lo), th = T(a, hi), d = (th - tl) * frac;
            nlo = U(a, tl + d); nhi = U(a, th + d);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (drag == "Translate" && e.Location != dragCur)
            {
                dragCur = e.Location;
                Rectangle p = Plot;
                var t = NewArgs();
                AxisFlagEnum f = Interaction.Actions["Translate"].Axis;
                Axis ax = ChartArea.AxisX, ay = ChartArea.AxisY, ay2 = ChartArea.AxisY2;
                double fx = -(double)(e.X - dragStart.X) / p.Width, fy = (double)(e.Y - dragStart.Y) / p.Height;
                double a, b;
                if ((f & AxisFlagEnum.X) != 0) { Shift(ax, dragRange[0], dragRange[1], fx, out a, out b); t.MinX = a; t.MaxX = b; }
                if ((f & AxisFlagEnum.Y) != 0) { Shift(ay, dragRange[2], dragRange[3], fy, out a, out b); t.MinY = a; t.MaxY = b; }
                if ((f & AxisFlagEnum.Y2) != 0) { Shift(ay2, dragRange[4], dragRange[5], fy, out a, out b); t.MinY2 = a; t.MaxY2 = b; }
                RaiseTransform(t, f);
            }
            else if (drag == "Zoom")
            {
                dragCur = e.Location;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (drag == "Zoom")
            {
                dragCur = e.Location;
                Rectangle r = Rectangle.Intersect(Plot, Rectangle.FromLTRB(Math.Min(dragStart.X, dragCur.X), Math.Min(dragStart.Y, dragCur.Y), Math.Max(dragStart.X, dragCur.X), Math.Max(dragStart.Y, dragCur.Y)));
                if (r.Width > 0 || r.Height > 0)
                {
                    var t = NewArgs();
                    AxisFlagEnum f = Interaction.Actions["Zoom"].Axis;
                    if ((f & AxisFlagEnum.X) != 0 && r.Width > 0) { t.MinX = XVal(r.Left); t.MaxX = XVal(r.Right); }
                    if ((f & AxisFlagEnum.Y) != 0 && r.Height > 0) { t.MinY = YVal(ChartArea.AxisY, r.Bottom); t.MaxY = YVal(ChartArea.AxisY, r.Top); }
                    if ((f & AxisFlagEnum.Y2) != 0 && r.Height > 0) { t.MinY2 = YVal(ChartArea.AxisY2, r.Bottom); t.MaxY2 = YVal(ChartArea.AxisY2, r.Top); }
                    RaiseTransform(t, f);
                }
            }
            if (drag != null) { drag = null; Capture = false; Invalidate(); }
            base.OnMouseUp(e);
        }

        private TransformEventArgs NewArgs()
        {
            Axis ax = ChartArea.AxisX, ay = ChartArea.AxisY, ay2 = ChartArea.AxisY2;
            return new TransformEventArgs { MinX = ax.RawMin, MaxX = ax.RawMax, MinY = ay.RawMin, MaxY = ay.RawMax, MinY2 = ay2.RawMin, MaxY2 = ay2.RawMax };
        }

        private void RaiseTransform(TransformEventArgs t, AxisFlagEnum f)
        {
            Transform?.Invoke(this, t);
            if (!t.Cancel)
            {
                if ((f & AxisFlagEnum.X) != 0) { ChartArea.AxisX.Min = t.MinX; ChartArea.AxisX.Max = t.MaxX; }
                if ((f & AxisFlagEnum.Y) != 0) { ChartArea.AxisY.Min = t.MinY; ChartArea.AxisY.Max = t.MaxY; }
                if ((f & AxisFlagEnum.Y2) != 0) { ChartArea.AxisY2.Min = t.MinY2; ChartArea.AxisY2.Max = t.MaxY2; }
            }
            Dirty();
            Update();
        }
    }
}
