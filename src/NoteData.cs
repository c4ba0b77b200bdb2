/*
 * Holds the settings for one chart note: the series and point it refers to, its text, font,
 * colors, rounding, compass placement, offset and a voltage-note flag. It also holds the chart
 * label object drawn from them. Every property is a plain get/set over its field with no checks.
 * ConfigureLabel reformats that label and sets its visibility, and does nothing until ChartLabel
 * has been assigned.
 */
namespace IXMENEX
{
    using Drawing = System.Drawing;

    public class NoteData
    {
        private int m_SeriesIndex;
        private int m_PointIndex;
        private string m_NoteText;
        private Drawing.Font m_Font;
        private Drawing.Color m_ForeColor;
        private Drawing.Color m_BackColor;
        private int m_Rounding;
        private Charting.CBACompass m_Compass;
        private bool m_autoPlace;
        private int m_Offset;
        private Charting.ICBALabel m_ChartLabel;
        private bool m_VoltageNote;

        /// <summary>
        /// InitialFont is stored as given. Both indexes start at -1, colors default to black on
        /// white, and placement defaults to Auto compass with AutoPlace on and an offset of 20.
        /// </summary>
        public NoteData(Drawing.Font InitialFont)
        {
            m_SeriesIndex = -1;
            m_PointIndex = -1;
            m_Font = InitialFont;
            m_ForeColor = Drawing.Color.FromKnownColor(Drawing.KnownColor.Black);
            m_BackColor = Drawing.Color.FromKnownColor(Drawing.KnownColor.White);
            m_Rounding = 0;
            m_Compass = Charting.CBACompass.Auto;
            m_autoPlace = true;
            m_Offset = 20;
            m_ChartLabel = null; // the label will be created a little later when the data is read
        }

        #region Properties
        public int SeriesIndex
        {
            get { return m_SeriesIndex; }
            set { m_SeriesIndex = value; }
        }
        public int PointIndex
        {
            get { return m_PointIndex; }
            set { m_PointIndex = value; }
        }
        public string Text
        {
            get { return m_NoteText; }
            set { m_NoteText = value; }
        }
        public Drawing.Font Font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }
        public Drawing.Color ForeColor
        {
            get { return m_ForeColor; }
            set { m_ForeColor = value; }
        }
        public Drawing.Color BackColor
        {
            get { return m_BackColor; }
            set { m_BackColor = value; }
        }
        public int Rounding
        {
            get { return m_Rounding; }
            set { m_Rounding = value; }
        }
        public Charting.CBACompass Compass
        {
            get { return m_Compass; }
            set { m_Compass = value; }
        }
        public bool AutoPlace
        {
            get { return m_autoPlace; }
            set { m_autoPlace = value; }
        }
        public int Offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }
        public Charting.ICBALabel ChartLabel
        {
            get { return m_ChartLabel; }
            set { m_ChartLabel = value; }
        }
        public bool VoltageNote
        {
            get { return m_VoltageNote; }
            set { m_VoltageNote = value; }
        }
        #endregion Properties

        // this allows the Label rounding to match the series rounding when the chart data is added after the series rounding has been changed.
        public void ConfigureLabel(bool ShowVoltageNotes)
        {
            if (m_ChartLabel != null)
            {
                m_ChartLabel.formatLabel();
                // Ordinary notes are always made visible. A note flagged as a voltage note is
                // shown only when ShowVoltageNotes is true.
                m_ChartLabel.IsVisible = !m_VoltageNote | ShowVoltageNotes;
            }
        } 
    }
}
