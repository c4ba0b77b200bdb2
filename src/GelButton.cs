/*
 * Paints every pixel of a radio button itself. UpdateSelectedColor stores the two gradient colours
 * for the current checked state in paintTop and paintBottom, and is called by the constructor,
 * both colour setters and each change of Checked. OnPaint only reads those stored colours and
 * draws a gradient, a gloss over the upper half, a border, an optional image and the text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// A radio button drawn as a gel button: a vertical gradient from GradientTop to GradientBottom, and a
    /// blue gradient while checked.
    /// </summary>
    public class GelButton : RadioButton
    {
        private static readonly Color SelectedTop = Color.LightSkyBlue;
        private static readonly Color SelectedBottom = Color.SteelBlue;
        private Color gradientTop = Color.LightGray;
        private Color gradientBottom = Color.Gray;
        /// <summary>
        /// Colours OnPaint draws with; refreshed only through UpdateSelectedColor.
        /// </summary>
        private Color paintTop;
        private Color paintBottom;

        public GelButton()
        {
            // UserPaint hands all drawing to OnPaint, and OptimizedDoubleBuffer draws into a
            // buffer first to avoid flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Sets the paint colours before the first paint; without it they would stay empty.
            this.UpdateSelectedColor();
        }

        public Color GradientTop
        {
            get { return this.gradientTop; }
            set { this.gradientTop = value; this.UpdateSelectedColor(); }
        }

        public Color GradientBottom
        {
            get { return this.gradientBottom; }
            set { this.gradientBottom = value; this.UpdateSelectedColor(); }
        }

        /// <summary>
        /// Picks the colours for the current Checked state and repaints.
        /// </summary>
        public void UpdateSelectedColor()
        {
            this.paintTop = this.Checked ? SelectedTop : this.gradientTop;
            this.paintBottom = this.Checked ? SelectedBottom : this.gradientBottom;
            this.Invalidate();
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            // Runs on every change of Checked, including when a sibling in the same group takes
            // the check away from this button.
            this.UpdateSelectedColor();
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = this.ClientRectangle;
            // A gradient brush cannot be built over an empty rectangle, so a zero-sized button
            // draws nothing.
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // While disabled, both colours are lightened instead of being swapped for other
            // colours.
            Color top = this.Enabled ? this.paintTop : ControlPaint.Light(this.paintTop);
            Color bottom = this.Enabled ? this.paintBottom : ControlPaint.Light(this.paintBottom);
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, top, bottom, LinearGradientMode.Vertical))
                g.FillRectangle(brush, rect);
            // White fading from alpha 120 to 20 over the top half gives the gel shine; a height of
            // 1 halves to 0 and is skipped.
            Rectangle gloss = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height / 2);
            if (gloss.Height > 0)
                using (LinearGradientBrush brush = new LinearGradientBrush(gloss, Color.FromArgb(120, Color.White), Color.FromArgb(20, Color.White), LinearGradientMode.Vertical))
                    g.FillRectangle(brush, gloss);
            // Navy marks the checked button, and the pen is 2 pixels wide while the button has
            // focus.
            using (Pen pen = new Pen(this.Checked ? Color.Navy : Color.DimGray, this.Focused ? 2 : 1))
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            Rectangle textRect = rect;
            if (this.Image != null)
            {
                // The image sits 4 pixels from the left, centred vertically; the text then starts
                // 6 pixels past its width, so a 100-pixel button with a 16-pixel image leaves 78
                // pixels of text at x + 22.
                g.DrawImage(this.Image, rect.X + 4, rect.Y + (rect.Height - this.Image.Height) / 2, this.Image.Width, this.Image.Height);
                textRect = new Rectangle(rect.X + this.Image.Width + 6, rect.Y, Math.Max(0, rect.Width - this.Image.Width - 6), rect.Height);
            }
            // Text is centred both ways and wraps at word breaks; disabled text is drawn in the
            // system grey.
            TextRenderer.DrawText(g, this.Text, this.Font, textRect, this.Enabled ? this.ForeColor : SystemColors.GrayText,
                                  TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
