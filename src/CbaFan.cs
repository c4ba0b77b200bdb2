namespace IXMENEX {
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Drawing;
    using IXMENEX.Properties;

    public class CbaFan : System.Windows.Forms.UserControl {
        private Bitmap[]			m_bm		= new Bitmap[2];
        
        private const int IMG_Width = 50;
        private const int IMG_Height = 50;
        
        private int					m_Interval;
        private bool				m_FanRunning;
        private int					m_Value;
        private Point				m_ptImage;
        private SolidBrush			m_Brush;
        private bool				m_bWorking;
        private System.Windows.Forms.Timer m_Timer;

        /// <summary>
        /// Create an instance of the CbaFan without moving focus.
        /// </summary>
        public CbaFan() {

            this.SetStyle( ControlStyles.ResizeRedraw, true );
            this.SetStyle( ControlStyles.FixedHeight, true );
            this.SetStyle( ControlStyles.FixedWidth, true );
            // Together with TabStop = false, this keeps the control from ever taking focus.
            this.SetStyle( ControlStyles.Selectable, false );                
            this.TabStop = false;
            InitializeComponent();
            InitValues();
            GetBitmaps();
        }

        /// <summary>
        /// Standard destructor
        /// </summary>
        ~CbaFan() {
            Dispose( false );
        }

        #region Properties

        /// <summary>
        /// Gets or sets the interval (ms) used when the FanIsRunning flag is true
        /// </summary>
        [Category( "CbaFan" ),
        Description( "Interval (ms) used for fan." ), 
        DefaultValue( 250 ), 
        Bindable( false )]
        public int Interval {
            get { return m_Interval; }
            set {
                m_Interval = value;
                // Re-enters the FanRunning setter, which gives the timer this interval.
                if ( m_FanRunning ) {
                    FanRunning = true;
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the fan is running.
        /// </summary>
        [Category( "CbaFan" ),
        Description( "Fan is running." ), 
        DefaultValue( false ), 
        Bindable( false )]
        public bool FanRunning {
            get { return m_FanRunning; }
            set {
                m_FanRunning = value;
                if ( m_FanRunning ) {
                    // The designer never gets a timer, so the control does not animate at design
                    // time.
                    if( !this.DesignMode ) {
                        // The timer is created once and reused, so Tick is subscribed only once.
                        if( m_Timer == null ) {
                            m_Timer = new System.Windows.Forms.Timer();
                            m_Timer.Tick += new System.EventHandler( m_Timer_Tick );
                        }
                        m_Timer.Interval = m_Interval;
                        m_Timer.Enabled = true;
                    }
                }
                else if( m_Timer != null ) {
                    m_Timer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current fan frame
        /// </summary>
        [Category( "CbaFan" ),
        Description( "Specifies the Value." ), 
        DefaultValue( 0 ), 
        Bindable( true )]
        private int Value {
            get { return m_Value; }
            set {
                m_Value = value;
                // Redraws at once through DrawImage(null) instead of waiting for the next paint.
                DrawImage( null );
            }
        }

        /// <summary>
        /// Advances the fan to its next frame (must be called repeatedly to keep animating)
        /// </summary>
        [Category( "CbaFan" ),
        Description( "Increments the Value." )]
        private void Increment() {
            // Only 0 and 1 are handled, and Value is only set to those here, which keeps
            // m_bm[m_Value] in range.
            switch (Value)
            {
                case 0:
                    Value = 1;
                    // Also swaps the matching fan picture on the main window. A Windows Forms
                    // timer ticks on the UI thread, so that form is touched from its own thread.
                    Program.g_frmMain.fnCBA.Image = Resources.fan10;
                    break;
                case 1:
                    Value = 0;
                    Program.g_frmMain.fnCBA.Image = Resources.fan00;
                    break;
            }
        }
        #endregion

        #region Private Methods
        private void InitValues() {
            // Matches the DefaultValue(250) declared on Interval.
            m_Interval = 250;
            m_FanRunning = false;
            m_Value = 0;
            m_ptImage = new Point( 0, 0 );
            m_Brush = new SolidBrush( this.BackColor );
        }

        /// <summary>
        /// Gets the embedded bitmaps
        /// </summary>
        private void GetBitmaps() {
            // Fan animation frames
            m_bm[0] = Resources.fan0;
            m_bm[1] = Resources.fan1;
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// OnPaint: Overridden to draw the CBA
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains information about the control to paint.</param>
        protected override void OnPaint( System.Windows.Forms.PaintEventArgs e ) {
            try{
                DrawImage( e.Graphics );
            } catch(Exception ex) {
                // Paint errors are logged and not rethrown, so a bad frame never escapes OnPaint.
                Program.g_Logger.DebugWriteLine( ErrorLevel.ERROR, ex.StackTrace );
            }
        }

        /// <summary>
        /// Draws the current fan frame unscaled at the image position.
        /// </summary>
        /// <param name="G">The graphics object where the image will be drawn. If NULL, the control's graphics object will be used</param>
        private void DrawImage( Graphics G ) {
            if( G == null ) {
                // Graphics.FromHwnd reads Handle, which creates the window handle if it does not
                // exist yet.
                G = Graphics.FromHwnd( this.Handle );
                // BackColor can change after InitValues, so the brush colour is synced before each
                // off-paint redraw.
                if( !m_Brush.Color.Equals( this.BackColor ) ) {
                    m_Brush.Color = this.BackColor;
                }
                // Outside a paint event nothing erases the old frame, so the 50x50 area is cleared
                // to the background first.
                G.FillRectangle( m_Brush, m_ptImage.X, m_ptImage.Y, IMG_Width, IMG_Height );
                G.DrawImageUnscaled( m_bm[ m_Value ], m_ptImage );
                // This Graphics was created here, so it is released here; the paint-event Graphics
                // is left to its owner.
                G.Dispose();
            }
            else
                G.DrawImageUnscaled( m_bm[ m_Value ], m_ptImage );
        }

        /// <summary>
        /// OnVisibleChanged: Overrides the base method to repaint the control when Visible is changed
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnVisibleChanged( System.EventArgs e ) {
            // Queues a repaint before the base class raises VisibleChanged.
            Invalidate();
            base.OnVisibleChanged( e );
        }

        /// <summary>
        /// Handles the Timer's Tick event and advances the fan frame.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Contains the event data.</param>
        private void m_Timer_Tick(object sender, System.EventArgs e) {
            Increment();
        }

        /// <summary>
        /// OnResize: Overrides the base method to recalculate the control's layout when resized
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnResize( System.EventArgs e ) {
            // CheckSize sets Width and Height, which raises Resize again; this flag stops that
            // nested call from recursing.
            if( m_bWorking )
                return;

            m_bWorking = true;
            try {
                CheckSize();
            } finally {
                m_bWorking = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Explicit disposal, clean up all resources.</param>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null)
                    components.Dispose();
            }
            
            // The timer, bitmaps and brush are released on both the Dispose and finaliser paths.
            // Nulling each one lets a second Dispose call skip it.
            if( m_Timer != null ) {
                m_Timer.Dispose();
                m_Timer = null;
            }
            
            if( m_bm[0] != null ) {
                m_bm[0].Dispose();
                m_bm[0] = null;
            }

            if( m_bm[1] != null ) {
                m_bm[1].Dispose();
                m_bm[1] = null;
            }

            if( m_Brush != null ) {
                m_Brush.Dispose();
                m_Brush = null;
            }
        
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {             
            SuspendLayout();
            // 
            // Fan
            // 
            AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            AutoScaleMode = AutoScaleMode.Font;
            Name = "CbaFan";
            Size = new System.Drawing.Size( 50, 50 );

            ResumeLayout(false);
        }

        /// <summary>
        /// Checks and sizes controls accordingly.
        /// </summary>
        private void CheckSize() {
            m_ptImage.X = 0;
            m_ptImage.Y = 0;
            // Forces the 50x50 size that IMG_Width and IMG_Height assume.
            this.Width = 50;
            this.Height = 50;
        }
        #endregion
    }
}
