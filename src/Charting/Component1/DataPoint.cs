namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// A single (x,y) data point.
    /// </summary>
    public struct DataPoint
    {
        /// <summary>
        /// Gets or sets the x value.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the y value.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Creates a data point from its coordinates.
        /// </summary>
        /// <param name="newX">The x value.</param>
        /// <param name="newY">The y value.</param>
        public DataPoint(double newX, double newY)
            : this()
        {
            // The chained this() call is required so a struct with auto-properties is fully
            // assigned before its setters run.
            X = newX;
            Y = newY;
        }
    }
}
