/*
 * Defines a combo-box entry record and a fixed 12x12 LED indicator control for WinForms.
 * ConnectInfo carries an index, a serial string and a device type, all set once at construction.
 * CbaLed picks one of three resource bitmaps from Value and LedOnColor and draws it at the
 * top-left corner. It draws either inside OnPaint or at once through its own Graphics when a
 * property changes. Any resize is forced back to 12x12 with a re-entry guard, and Dispose releases
 * the bitmaps and the background brush.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace IXMENEX
{
    /// <summary>
    /// Connect Combobox Item
    /// </summary>
    class ConnectInfo
    {
        /// <summary>
        /// The setters are private, so these values cannot change after construction.
        /// </summary>
        public ConnectInfo(int index, string serial, Type deviceType)
        {
            Index = index;
            Serial = serial;
            DeviceType = deviceType;
        }
        public int Index { get; private set; }
        public string Serial { get; private set; }
        public Type DeviceType { get; private set; }
    }

    /// <summary>
    /// 상태를 표시하는 작은 Image를 그리는 컨트롤
    /// </summary>
    public class CbaLed : UserControl
    {
        #region 멤버변수
        /// <summary>
        /// CheckSize holds the control at exactly this size, which matches the LED bitmaps drawn
        /// unscaled.
        /// </summary>
        private const int IMG_Width = 12;
        private const int IMG_Height = 12;

        private LedColor m_LedColor;
        private bool m_Value;
        /// <summary>
        /// Slot 0 is drawn when off, slot 1 when on with any colour other than Green, and slot 2
        /// when on with Green.
        /// </summary>
        private Bitmap[] m_bm = new Bitmap[3];

        private Point m_ptImage;
        /// <summary>
        /// Only the immediate-draw path uses this brush, to clear the old LED before redrawing; it
        /// is recoloured there if BackColor has changed.
        /// </summary>
        private SolidBrush m_Brush;
        /// <summary>
        /// Set while CheckSize runs, because setting Width and Height raises OnResize again.
        /// </summary>
        private bool m_bWorking;
        #endregion
        #region 생성자/소멸자
        /// <summary>
        /// 생성자
        /// </summary>
        public CbaLed()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.FixedHeight, true);
            SetStyle(ControlStyles.FixedWidth, true);
            SetStyle(ControlStyles.Selectable, false);
            this.TabStop = false;

            // Setting Size in InitializeComponent goes through OnResize, so CheckSize already
            // shrinks the control to 12x12 here. m_Brush is created afterwards and takes the
            // BackColor in effect at that point.
            InitializeComponent();
            InitValues();
            GetBitmaps();
        }

        /// <summary>
        /// 소멸자
        /// </summary>
        ~CbaLed()
        {
            Dispose(false);
        }
        #endregion
        #region  속성
        /// <summary>
		/// LED On Color  
		/// </summary>
		[Category("CbaLed"), Description("Specifies the color for the LED when on.")]
		[DefaultValue(LedColor.Red)]
		[Bindable(false)]
		public LedColor LedOnColor 
		{
			get 
			{
				return this.m_LedColor;
			}
			set 
			{
				this.m_LedColor = value;
                // Redraws only when lit, because the gray off image does not depend on the colour.
                if (this.Value)
                    DrawImage(null);
			}
		}

		/// <summary>
		/// true(on)/false(off)
		/// </summary>
		[Category("CbaLed"), Description("Specifies the Value for the LED. true = on, false = off.")]
		[DefaultValue(false)]
		[Bindable(true)]
		public bool Value 
		{
			get 
			{
				return this.m_Value;
			}
			set 
			{
				this.m_Value = value;
                // Draws at once rather than invalidating; passing null makes DrawImage create its
                // own Graphics.
                DrawImage(null);
			}
		}
        #endregion
        #region 기타 method
        /// <summary>
        /// m_Value, m_ptImage, m_Brush
        /// </summary>
        private void InitValues()
        {
            m_Value = false;
            m_ptImage = new Point(0, 0);
            m_Brush = new SolidBrush(this.BackColor);
        }

        private void GetBitmaps()
        {
            m_bm[0] = Properties.Resources.LedGray;
            m_bm[1] = Properties.Resources.LedRed;
            m_bm[2] = Properties.Resources.LedGreen;
        }

        /// <summary>
        /// OnPaint
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                this.DrawImage(e.Graphics);
            }
            catch (Exception ex)
            {
                // Paint failures are logged at ERROR level with only the stack trace and are not
                // rethrown.
                Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, ex.StackTrace);
            }
        }

        /// <summary>
        /// Draws the specified image onto the control at the position.
        /// </summary>
        /// <param name="G"></param>
        private void DrawImage(Graphics G)
        {
            // Value true with LedOnColor Red gives 1, Value true with Green gives 2, and Value
            // false gives 0 whatever the colour.
            int imgType;
            if (this.m_Value)
            {
                if (this.m_LedColor == LedColor.Green)
                    imgType = 2;
                else
                    imgType = 1;
            }
            else
                imgType = 0;

            // Without a paint event's Graphics, drawing goes through a Graphics made from the
            // window handle; reading Handle creates the handle if it does not exist yet.
            if (G == null)
            {
                G = Graphics.FromHwnd(this.Handle);
                if (!m_Brush.Color.Equals(this.BackColor))
                    m_Brush.Color = this.BackColor;
                // Clears the 12x12 area with the background colour first, so the previous image
                // does not show through transparent parts of the new one.
                G.FillRectangle(m_Brush, m_ptImage.X, m_ptImage.Y, IMG_Width, IMG_Height);
                G.DrawImageUnscaled(m_bm[imgType], m_ptImage);
                // This method created this Graphics and disposes it here; the paint path's
                // Graphics belongs to the caller and is left alone.
                G.Dispose();
            }
            else
                G.DrawImageUnscaled(m_bm[imgType], m_ptImage);
        }

        /// <summary>
        /// OnVisibleChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// OnResize
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // CheckSize's own Width and Height changes re-enter here and return at once; the
            // finally clears the flag even if resizing throws.
            if (m_bWorking)
                return;
            m_bWorking = true;
            try
            {
                this.CheckSize();
            }
            finally
            {
                m_bWorking = false;
            }
        }

        /// <summary>
        /// Resizes UserControl to ensure the image is visible.
        /// </summary>
        private void CheckSize()
        {
            this.m_ptImage.X = 0;
            this.m_ptImage.Y = 0;
            this.Width = IMG_Width;
            this.Height = IMG_Height;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                    components.Dispose();
            }
            // Each bitmap slot and the brush are set to null after disposal, so a second Dispose
            // call skips them.
            if (m_bm[0] != null)
            {
                m_bm[0].Dispose();
                m_bm[0] = null;
            }
            if (m_bm[1] != null)
            {
                m_bm[1].Dispose();
                m_bm[1] = null;
            }
            if (m_bm[2] != null)
            {
                m_bm[2].Dispose();
                m_bm[2] = null;
            }
            if (m_Brush != null)
            {
                m_Brush.Dispose();
                m_Brush = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CbaFan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CbaFan";
            this.Size = new System.Drawing.Size(50, 50);
            this.ResumeLayout(false);
        }
        #endregion
        #region 멤버필드
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
