namespace IXMENEX.Charting
{
    /// <summary>
    /// Defines the style of line (for a series).
    /// </summary>
    public enum CBALinePattern
    {
        /// <summary>
        /// The line will be continuous.
        /// </summary>
        Solid,

        /// <summary>
        /// The line will be dashed.
        /// </summary>
        Dash,

        /// <summary>
        /// The line will be dotted.
        /// </summary>
        Dot,

        /// <summary>
        /// The line will be a combination of dots and dashes. (-.-.-)
        /// </summary>
        DashDot,

        /// <summary>
        /// The line will be a combination of dots and double-dashes. (-..-..-)
        /// </summary>
        DashDotDot,

        /// <summary>
        /// No line is displayed. Note that in some cases, if the line doesn't render, check the CBASymbolStyle.
        /// </summary>
        None
    }
}
