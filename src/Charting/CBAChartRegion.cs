namespace IXMENEX.Charting
{
    /// <summary>
    /// Represents a particular region of a chart control (i.e. the legend, a point, an axis, etc). The order in this enum is important,
    /// do not change it unless you have good reason.
    /// </summary>
    public enum CBAChartRegion
    {
        /// <summary>
        /// No region.
        /// </summary>
        None,

        /// <summary>
        /// The whole control.
        /// </summary>
        Control,            

        /// <summary>
        /// The header only.
        /// </summary>
        Header,

        /// <summary>
        /// The footer only.
        /// </summary>
        Footer,

        /// <summary>
        /// The legend only.
        /// </summary>
        Legend,

        /// <summary>
        /// The chart area, including the legend and the header.
        /// </summary>
        ChartArea,


        /// <summary>
        /// The x-axis, including tick marks & labels.
        /// </summary>
        XAxis,

        /// <summary>
        /// The y-axis, including tick marks & labels.
        /// </summary>
        YAxis,

        /// <summary>
        /// The region to the right of the plot area, outside the axis.
        /// </summary>
        Y2Axis,         

        /// <summary>
        /// The region defined by the axes, including the ticks, where the points are actually rendered.
        /// </summary>
        PlotArea,

        /// <summary>
        /// A particular label of string on the chart. (data or non-data)
        /// </summary>
        ChartLabel,
    }
}
