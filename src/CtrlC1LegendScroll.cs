/*
 * Stacks a title label, a legend chart and a plot chart from top to bottom inside one control.
 * resize works out each height from the client size and from how the legend's entries wrap. When
 * the plot would get less than MinChartHeight, it shows a scrollbar and shifts every child up by
 * the scrollbar's value. The inLayout flag stops resize from re-entering itself through the
 * layout, scroll or legend-invalidation events that its own SetBounds calls can raise. Mouse and
 * key events from the children are re-raised as this control's events, with mouse positions moved
 * into its coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Chart;

namespace IXMENEX
{
    /// <summary>
    /// Hosts a title, the legend chart and the plot chart one above the other. When the legend leaves the
    /// plot less than MinChartHeight, the content scrolls vertically. Mouse and key events of the charts
    /// are raised again by this control in its own coordinates.
    /// </summary>
    public class CtrlC1LegendScroll : Control
    {
        /// <summary>
        /// In scroll mode the plot gets exactly this height, and the scrollbar covers whatever the
        /// title and legend add on top of it.
        /// </summary>
        private const int MinChartHeight = 200;
        private C1Chart chart;
        private C1Chart legend;
        private System.Windows.Forms.Label lblTitle;
        private VScrollBar vScroll;
        /// <summary>
        /// Set by disableScroll; while true, resize never scrolls and the chart takes the leftover
        /// height, which can be 0.
        /// </summary>
        private bool scrollDisabled;
        /// <summary>
        /// True while resize runs; resize returns at once and legend_Invalidated does nothing while
        /// it is set, so layout and invalidation raised by SetBounds do not recurse.
        /// </summary>
        private bool inLayout;
        /// <summary>
        /// Holds the requested title state for resize and DrawToBitmap to use, apart from the
        /// label's own Visible property.
        /// </summary>
        private bool titleVisible;

        public CtrlC1LegendScroll(C1Chart chart, C1Chart legend)
        {
            this.chart = chart;
            this.legend = legend;
            this.lblTitle = new System.Windows.Forms.Label();
            this.vScroll = new VScrollBar();
            // Layout stays suspended while the children are added; ResumeLayout(false) skips an
            // immediate pass, so the first real layout comes through OnLayout.
            this.SuspendLayout();
            this.Dock = DockStyle.Fill;
            this.lblTitle.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            this.lblTitle.Visible = false;
            this.vScroll.Visible = false;
            this.vScroll.ValueChanged += new EventHandler(this.vScroll_ValueChanged);
            // Docking is turned off because resize places every child itself with SetBounds.
            this.chart.Dock = DockStyle.None;
            this.legend.Dock = DockStyle.None;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.legend);
            this.Controls.Add(this.chart);
            this.Controls.Add(this.vScroll);
            // Mouse and key events from the charts and the title all end up as this control's
            // events; see ToOwn for the coordinate shift.
            foreach (Control c in new Control[] { this.chart, this.legend, this.lblTitle })
            {
                c.MouseDown += new MouseEventHandler(this.child_MouseDown);
                c.MouseMove += new MouseEventHandler(this.child_MouseMove);
                c.MouseUp += new MouseEventHandler(this.child_MouseUp);
                c.KeyDown += new KeyEventHandler(this.child_KeyDown);
                c.KeyUp += new KeyEventHandler(this.child_KeyUp);
            }
            // A legend redraw can change how many rows it needs, so it may trigger a new layout.
            this.legend.Invalidated += new InvalidateEventHandler(this.legend_Invalidated);
            this.ResumeLayout(false);
        }

        public string ChartTitle
        {
            get { return this.lblTitle.Text; }
            // New title text can change its preferred height, so the layout is redone.
            set { this.lblTitle.Text = value; this.resize(); }
        }

        public bool ChartTitleVisible
        {
            get { return this.titleVisible; }
            set { this.titleVisible = value; this.lblTitle.Visible = value; this.resize(); }
        }

        public int ChartHeight
        {
            get { return this.chart.Height; }
            // resize assigns the chart's bounds, so a height set here lasts only until the next
            // layout.
            set { this.chart.Height = value; }
        }

        /// <summary>
        /// Lays out title, legend and chart. With scrolling disabled everything is fitted into the client
        /// area, as printing and export want it.
        /// </summary>
        public void resize()
        {
            if (this.inLayout)
                return;
            this.inLayout = true;
            try
            {
                int height = this.ClientSize.Height;
                int width = this.ClientSize.Width;
                // The title gets its preferred height plus 6 pixels, or nothing when hidden.
                int titleH = this.titleVisible ? this.lblTitle.PreferredHeight + 6 : 0;
                int legendH = this.LegendHeight(width);
                // Example: height 400, title 26 and legend 190 need 26 + 190 + 200 = 416 > 400, so
                // the content scrolls.
                bool scroll = !this.scrollDisabled && titleH + legendH + MinChartHeight > height;
                if (scroll)
                {
                    width -= this.vScroll.Width;
                    // The scrollbar takes width away, and the narrower legend may wrap into more
                    // rows, so its height is measured again.
                    legendH = this.LegendHeight(width);
                }
                int chartH = scroll ? MinChartHeight : Math.Max(0, height - titleH - legendH);
                int total = titleH + legendH + chartH;
                int offset = 0;
                this.vScroll.Visible = scroll;
                if (scroll)
                {
                    this.vScroll.SetBounds(width, 0, this.vScroll.Width, height);
                    // With LargeChange equal to the visible height, the highest Value the user can
                    // reach is Maximum - LargeChange + 1 = total - height; for total 416 and
                    // height 400 that is 16.
                    this.vScroll.Maximum = total - 1;
                    this.vScroll.LargeChange = Math.Max(1, height);
                    this.vScroll.SmallChange = 20;
                    // When the content has shrunk, the old scroll position is clamped so no empty
                    // space shows below the chart.
                    if (this.vScroll.Value > total - height)
                        this.vScroll.Value = Math.Max(0, total - height);
                    offset = this.vScroll.Value;
                }
                this.lblTitle.SetBounds(0, -offset, width, titleH);
                // A legend with no visible entries is hidden and gets zero height.
                this.legend.Visible = legendH > 0;
                this.legend.SetBounds(0, titleH - offset, width, legendH);
                this.chart.SetBounds(0, titleH + legendH - offset, width, chartH);
            }
            finally
            {
                this.inLayout = false;
            }
        }

        public void disableScroll(bool disable)
        {
            this.scrollDisabled = disable;
            // Setting Value to 0 raises ValueChanged only when it actually changes; the explicit
            // resize below covers the other case.
            if (disable)
                this.vScroll.Value = 0;
            this.resize();
        }

        /// <summary>
        /// pt is in this control's coordinates.
        /// </summary>
        public ChartRegionEnum regionFromPoint(Point pt)
        {
            // Points on the title or on the scrollbar fall through to None.
            if (this.legend.Height > 0 && this.legend.Bounds.Contains(pt))
                return ChartRegionEnum.Legend;
            if (this.chart.Bounds.Contains(pt))
                return ChartRegionEnum.ChartContent;
            return ChartRegionEnum.None;
        }

        /// <summary>
        /// The image is made of the children's own images (a container's DrawToBitmap paints only its
        /// background under Mono).
        /// </summary>
        public new void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
        {
            // The background and title text are painted directly with TextRenderer; the label
            // itself is not copied.
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                using (Brush b = new SolidBrush(this.BackColor))
                    g.FillRectangle(b, targetBounds);
                if (this.titleVisible && this.lblTitle.Height > 0)
                {
                    Rectangle r = new Rectangle(targetBounds.X + this.lblTitle.Left, targetBounds.Y + this.lblTitle.Top, this.lblTitle.Width, this.lblTitle.Height);
                    TextRenderer.DrawText(g, this.lblTitle.Text, this.lblTitle.Font, r, this.lblTitle.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
            // This runs after the Graphics is disposed, because each chart's DrawToBitmap writes
            // into the bitmap by itself. Child positions include the scroll offset, so the image
            // is unshifted only when scrolling is off.
            foreach (C1Chart c in new C1Chart[] { this.legend, this.chart })
            {
                if (c.Width > 0 && c.Height > 0)
                    c.DrawToBitmap(bitmap, new Rectangle(targetBounds.X + c.Left, targetBounds.Y + c.Top, c.Width, c.Height));
            }
        }

        /// <summary>
        /// Height the legend needs at the given width: its entries flow left to right and wrap.
        /// </summary>
        private int LegendHeight(int width)
        {
            if (!this.legend.Legend.Visible)
                return 0;
            // Falls back to this control's font when the legend style has none.
            Font font = this.legend.Legend.Style.Font ?? this.Font;
            // Each legend row is the font height plus 4 pixels.
            int rows = 0, x = 0, lineH = font.Height + 4;
            foreach (ChartGroup group in new ChartGroup[] { this.legend.ChartGroups.Group0, this.legend.ChartGroups.Group1 })
            {
                ChartDataSeriesCollection list = group.ChartData.SeriesList;
                for (int i = 0; i < list.Count; i++)
                {
                    // Series that are hidden or have no legend entry take no space.
                    if (!list[i].LegendEntry || list[i].Display == SeriesDisplayEnum.Hide)
                        continue;
                    // Each entry is as wide as its label text plus 40 pixels; a null label counts
                    // as empty.
                    int w = TextRenderer.MeasureText(list[i].Label ?? "", font).Width + 40;
                    // A new row starts for the first entry, or when the entry would overflow a row
                    // that already holds one. Example: width 300 and entries of 120 give rows at x
                    // = 0, 120, then 240 + 120 > 300 wraps. An entry wider than the whole width
                    // still takes a row of its own.
                    if (rows == 0 || (x + w > width && x > 0))
                    {
                        rows++;
                        x = 0;
                    }
                    x += w;
                }
            }
            // Example: two rows with a 13-pixel font give 2 * 17 + 10 = 44.
            return rows == 0 ? 0 : rows * lineH + 10;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.resize();
        }

        private void legend_Invalidated(object sender, InvalidateEventArgs e)
        {
            // A new layout happens only when the height the legend needs at its current width
            // differs from its actual height.
            if (!this.inLayout && this.legend.Height != this.LegendHeight(this.legend.Width))
                this.resize();
        }

        private void vScroll_ValueChanged(object sender, EventArgs e)
        {
            this.resize();
        }

        private MouseEventArgs ToOwn(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;
            // The child-relative position is shifted by the child's Left and Top, which already
            // include the scroll offset.
            return new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
        }

        private void child_MouseDown(object sender, MouseEventArgs e) { this.OnMouseDown(this.ToOwn(sender, e)); }
        private void child_MouseMove(object sender, MouseEventArgs e) { this.OnMouseMove(this.ToOwn(sender, e)); }
        private void child_MouseUp(object sender, MouseEventArgs e) { this.OnMouseUp(this.ToOwn(sender, e)); }
        /// <summary>
        /// Key events are passed on unchanged.
        /// </summary>
        private void child_KeyDown(object sender, KeyEventArgs e) { this.OnKeyDown(e); }
        private void child_KeyUp(object sender, KeyEventArgs e) { this.OnKeyUp(e); }
    }
}
