/*
 * Keeps a numeric box and a slider in step as two views of one decimal load value. The slider
 * holds integers, so values are multiplied by m_Scale on the way in and divided on the way out.
 * The m_Updating flag marks changes the code makes itself, so only a user's drag raises the
 * changed callback. Min, Max, Value and SetMaxDefault all end in UpdateTrackRange, which rebuilds
 * the slider's span and position from the box.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Status box for the load of a running dynamic test. Moving the slider reports each change at once;
    /// the Set button reports the typed value. The slider spans Min to the default maximum until a larger
    /// value is set, then Min to Max.
    /// </summary>
    public partial class FormControl_DynamicTrackbar : UserControl
    {
        private EventHandler m_Set;
        private EventHandler m_Changed;
        /// <summary>
        /// Two decimal places reach the slider: 12.34 becomes 1234, and finer digits are rounded
        /// away.
        /// </summary>
        private decimal m_Scale = 100m;
        /// <summary>
        /// Stays 0 until SetMaxDefault is called, and TrackMax ignores 0 whenever Min is 0 or more.
        /// </summary>
        private decimal m_MaxDefault;
        /// <summary>
        /// True while the code moves a control itself, so trackValue_ValueChanged neither writes
        /// back to the box nor raises m_Changed.
        /// </summary>
        private bool m_Updating;

        /// <summary>
        /// Either callback may be null; both call sites check before invoking.
        /// </summary>
        public FormControl_DynamicTrackbar(string line1, string line2, string unit, EventHandler set, EventHandler changed)
        {
            InitializeComponent();
            this.Line1 = line1;
            this.Line2 = line2;
            this.Unit = unit;
            this.m_Set = set;
            this.m_Changed = changed;
        }

        public string Line1
        {
            get { return this.lblLine1.Text; }
            set { this.lblLine1.Text = value; }
        }

        public string Line2
        {
            get { return this.lblLine2.Text; }
            set { this.lblLine2.Text = value; }
        }

        public string Unit
        {
            get { return this.lblUnit.Text; }
            set { this.lblUnit.Text = value; }
        }

        public decimal Min
        {
            get { return this.nudValue.Minimum; }
            set { this.nudValue.Minimum = value; this.UpdateTrackRange(); }
        }

        public decimal Max
        {
            get { return this.nudValue.Maximum; }
            set { this.nudValue.Maximum = value; this.UpdateTrackRange(); }
        }

        /// <summary>
        /// Like a NumericUpDown, throws when the value lies outside Min..Max.
        /// </summary>
        public decimal Value
        {
            get { return this.nudValue.Value; }
            set
            {
                // The finally clears the flag even when the box throws on an out-of-range value.
                this.m_Updating = true;
                try
                {
                    this.nudValue.Value = value;
                    // The range is rebuilt before the slider is moved, since the new value may lie
                    // above the default maximum and widen the span to Max.
                    this.UpdateTrackRange();
                    this.trackValue.Value = this.ToTrack(value);
                }
                finally
                {
                    this.m_Updating = false;
                }
            }
        }

        public void SetMaxDefault(decimal max)
        {
            this.m_MaxDefault = max;
            this.UpdateTrackRange();
        }

        /// <summary>
        /// Clamps to Min..TrackMax, then scales: with a span of 0..5, a value of 7.456 gives 500;
        /// 2.345 gives 234.5, which decimal Math.Round takes to the even 234.
        /// </summary>
        private int ToTrack(decimal v)
        {
            return (int)Math.Round(Math.Max(this.Min, Math.Min(v, this.TrackMax)) * this.m_Scale);
        }

        /// <summary>
        /// With Min 0, Max 50 and default 10, a value of 8 keeps the slider at 0..10, while 12
        /// widens it to 0..50.
        /// </summary>
        private decimal TrackMax
        {
            get
            {
                if (this.m_MaxDefault <= this.Min || this.m_MaxDefault >= this.Max || this.nudValue.Value > this.m_MaxDefault)
                    return this.Max;
                return this.m_MaxDefault;
            }
        }

        private void UpdateTrackRange()
        {
            // The caller's flag is saved and put back, so a call from inside the Value setter does
            // not clear that setter's guard early.
            bool updating = this.m_Updating;
            this.m_Updating = true;
            int min = (int)Math.Round(this.Min * this.m_Scale);
            // Never below min, so the slider's span is never inverted.
            int max = Math.Max(min, (int)Math.Round(this.TrackMax * this.m_Scale));
            this.trackValue.Maximum = max;
            this.trackValue.Minimum = min;
            // Ticks and large steps fall every tenth of the span, small steps every hundredth, and
            // none is under 1: a span of 0..5000 gives 500 and 50.
            this.trackValue.TickFrequency = Math.Max(1, (max - min) / 10);
            this.trackValue.LargeChange = Math.Max(1, (max - min) / 10);
            this.trackValue.SmallChange = Math.Max(1, (max - min) / 100);
            this.trackValue.Value = this.ToTrack(this.nudValue.Value);
            this.m_Updating = updating;
        }

        private void trackValue_ValueChanged(object sender, EventArgs e)
        {
            if (this.m_Updating)
                return;
            this.m_Updating = true;
            // An int divided by a decimal stays decimal, so 1234 becomes 12.34, clamped to
            // Min..Max before it reaches the box.
            this.nudValue.Value = Math.Max(this.Min, Math.Min(this.Max, this.trackValue.Value / this.m_Scale));
            this.m_Updating = false;
            if (this.m_Changed != null)
                this.m_Changed(this, e);
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // Re-applying the box's value through Value refits the slider's span and position
            // before the set callback runs.
            this.Value = this.nudValue.Value;
            if (this.m_Set != null)
                this.m_Set(this, e);
        }
    }
}
