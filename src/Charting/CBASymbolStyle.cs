namespace IXMENEX.Charting
{
    /// <summary>
    /// Defines the style of symbol on each data points.
    /// </summary>
    public enum CBASymbolStyle
    {
        /// <summary>
        /// No symbol is drawn.
        /// </summary>
        None,

        /// <summary>
        /// A dot (or blob) is drawn at each data Point.
        /// </summary>
        Dot
    }
}
