namespace IXMENEX.Charting
{
    /// <summary>
    /// Defines an interface for a Label (or NoteDisplay). Normally, modification to the properties of this label
    /// should only affect the instance of CBALabel and do not modify the underlying charting control until
    /// the commands formatLabel(), IsVisble etc are issued.
    /// </summary>
    public interface ICBALabel
    {
        /// <summary>
        /// Gets whether or not this is a data label.
        /// </summary>
        bool IsDataLabel
        {
            // In CBAC1Label, data labels attach to a series point by data coordinate and are
            // connected, while others attach by axis with no series or point.
            get;
        }

        /// <summary>
        /// Gets the series this data label is attached to. Is null if this is not a data label.
        /// </summary>
        ICBASeries LabeledSeries
        {
            get;
        }

        /// <summary>
        /// Gets the data point index if this is a data label.
        /// </summary>
        int PointIndex
        {
            // Non-data labels return 0, which is also a valid point index, so check IsDataLabel
            // first.
            get;
        }

        /// <summary>
        /// Gets the NoteData from which this label was created.
        /// </summary>
        NoteData NoteData
        {
            get;
        }

        /// <summary>
        /// Gets or sets whether or not this label is visible on the chart.
        /// </summary>
        bool IsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// A utility method to force updates to the label.
        /// </summary>
        void formatLabel();
    }
}
