using System.Drawing;

namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// The implementaion of ICBALabel provided by the Component1 chart control.
    /// </summary>
    public class CBAC1Label : ICBALabel
    {
        C1.Win.C1Chart.Label label;                         // The renderered C1Chart.Label on the chart control.
        NoteData noteData;                                  // The NoteData from which this instance was created.


        bool isDataLabel;                                   // Whether or not this is a data label.
        int pointIndex;                                     // The index into the data labels series this this label is attached to.
        CBAC1Series labeledSeries;                          // The series that own the data label if it's for data.

        /// <summary>
        /// The constructor for non-data labels.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="noteData"></param>
        public CBAC1Label(C1.Win.C1Chart.Label label, NoteData noteData)
        {
            // The label is made visible at once; style and attachment are applied only when
            // formatLabel runs.
            this.label = label;
            this.noteData = noteData;
            this.isDataLabel = false;
            // Non-data labels report point 0 and no series; IsDataLabel tells this apart from a
            // real point 0.
            this.pointIndex = 0;
            this.labeledSeries = null;
            label.Visible = true;
        }

        /// <summary>
        /// The constructor for data labels.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="noteData"></param>
        /// <param name="labeledSeries"></param>
        /// <param name="pointIndex"></param>
        public CBAC1Label(C1.Win.C1Chart.Label label, NoteData noteData, CBAC1Series labeledSeries, int pointIndex)
        {
            this.label = label;
            this.noteData = noteData;
            this.isDataLabel = true;
            this.pointIndex = pointIndex;
            this.labeledSeries = labeledSeries;
            label.Visible = true;
        }

        #region ICBALabel implementationb
        /// <summary>
        /// Gets whether or not this is a data label.
        /// </summary>
        public bool IsDataLabel
        {
            get
            {
                return this.isDataLabel;
            }
        }

        /// <summary>
        /// Gets or sets whether or not this label is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.label.Visible;
            }
            set
            {
                // Writes straight to the chart label, unlike the style and attachment, which wait
                // for formatLabel.
                this.label.Visible = value;
            }
        }

        /// <summary>
        /// Gets the series this data label is attached to. Is null if this is not a data label.
        /// </summary>
        public ICBASeries LabeledSeries
        {
            get
            {
                return this.labeledSeries;
            }
        }


        /// <summary>
        /// Gets the NoteData from which this label was created.
        /// </summary>
        public NoteData NoteData
        {
            get
            {
                return this.noteData;
            }
        }

        /// <summary>
        /// Gets the data point index if this is a data label.
        /// </summary>
        public int PointIndex
        {
            get
            {
                return this.pointIndex;
            }
        }

        /// <summary>
        /// A utility method to force updates to the label.
        /// </summary>
        public void formatLabel()
        {
            // Every value is copied from noteData on each call, so edits to noteData show only
            // after formatLabel runs again.
            this.label.Style.Font = this.noteData.Font;
            this.label.Style.ForeColor = this.noteData.ForeColor;
            this.label.Style.BackColor = this.noteData.BackColor;
            this.label.Style.Border.Color = this.noteData.ForeColor;
            this.label.Style.Border.BorderStyle = C1.Win.C1Chart.BorderStyleEnum.Solid;
            this.label.Style.Border.Rounding.All = this.noteData.Rounding;
            this.label.Style.HorizontalAlignment = C1.Win.C1Chart.AlignHorzEnum.Right;

            if (!this.isDataLabel)
            {
                this.label.Compass = C1.Win.C1Chart.LabelCompassEnum.North;
                this.label.Connected = false;
                this.label.Offset = 0;
                this.label.AttachMethod = C1.Win.C1Chart.AttachMethodEnum.Axis;
                this.label.AttachMethodData.GroupIndex = 0;
                // Axis attachment places the label without a series or point, so both are set to
                // -1.
                this.label.AttachMethodData.SeriesIndex = -1;
                this.label.AttachMethodData.PointIndex = -1;
            }
            else
            {
                this.label.Compass = (C1.Win.C1Chart.LabelCompassEnum)this.noteData.Compass;
                this.label.Connected = true;
                this.label.Offset = this.noteData.Offset;
                this.label.AttachMethod = C1.Win.C1Chart.AttachMethodEnum.DataIndex;
                this.label.AttachMethodData.GroupIndex = 0;
                // Attachment takes series and point from noteData, not from the labeledSeries and
                // pointIndex given to the constructor. The two must agree for PointIndex to
                // describe where the label is drawn.
                this.label.AttachMethodData.SeriesIndex = this.noteData.SeriesIndex;
                this.label.AttachMethodData.PointIndex = this.noteData.PointIndex;
            }
            this.label.Text = this.noteData.Text;
        }

        /// <summary>
        /// Gets the C1.Win.C1Chart.Label object binded to this instance.
        /// </summary>
        public C1.Win.C1Chart.Label Label
        {
            get
            {
                return this.label;
            }
        }
        #endregion ICBALabel implementations
    }
}
