namespace IXMENEX
{
    /// <summary>
    /// The quantities that can be plotted on a graph axis.
    /// </summary>
    public enum GraphType
    {
        /// <summary>
        /// Amp hours.
        /// </summary>
        AmpHrs = 0,

        /// <summary>
        /// Watt hours.
        /// </summary>
        WattHrs = 1,

        /// <summary>
        /// Elapsed minutes.
        /// </summary>
        Minutes = 2,

        /// <summary>
        /// Elapsed seconds.
        /// </summary>
        Seconds = 3,

        /// <summary>
        /// A Ragone (energy versus power) plot.
        /// </summary>
        Ragone = 4,

        /// <summary>
        /// Volts.
        /// </summary>
        Volts = 5,

        /// <summary>
        /// Watts.
        /// </summary>
        Watts = 6,

        /// <summary>
        /// Amps.
        /// </summary>
        Amps = 7
    }
}
