/*
 * Extends PictureBox so it can show an Icon, drawing the icon itself whenever one is set and
 * falling back to normal picture painting otherwise. The Icon property stores the icon and mirrors
 * it into Image as a bitmap.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
    public class IconPictureBox : System.Windows.Forms.PictureBox
    {
        public IconPictureBox() : base()
        {
            InitializeComponent();
        }


        protected override void Dispose(bool disposing)
        {
            // Releases the container only on explicit disposal, then lets the base class free its
            // own resources.
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (m_Icon != null)
            {
                switch (this.SizeMode)
                {
                    case PictureBoxSizeMode.StretchImage:
                        pe.Graphics.DrawIcon(m_Icon, this.ClientRectangle);
                        break;
                    case PictureBoxSizeMode.CenterImage:
                        // Centre offsets: a 100×60 client area with a 32×32 icon draws at (34,
                        // 14). A larger icon gives negative offsets and is clipped.
                        pe.Graphics.DrawIcon(m_Icon, (this.ClientSize.Width - m_Icon.Width) / 2, (this.ClientSize.Height - m_Icon.Height) / 2);
                        break;
                    case PictureBoxSizeMode.Normal:
                    // Normal, AutoSize and any unlisted mode such as Zoom draw at the top-left
                    // corner at native size.
                    case PictureBoxSizeMode.AutoSize:
                    default:
                        pe.Graphics.DrawIcon(m_Icon, 0, 0);
                        break;
                }
            }
            else
            {
                base.OnPaint(pe);
            }
        }

        [Category("Appearance")][Description("The icon displayed in the PictureBox. If this property is set then the icon will be drawn instead of the image.")][Bindable(false)]
        public Icon Icon
        {
            get { return m_Icon; }

            set
            {
                m_Icon = value;
                // Setting null also clears Image, so base painting no longer shows the old icon's
                // bitmap.
                Image = m_Icon == null ? null : m_Icon.ToBitmap();
            }
        }

        private Icon m_Icon;
    }

}
