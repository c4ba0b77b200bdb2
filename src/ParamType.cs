namespace IXMENEX
{
    /// <summary>
    /// Internal enum used for specifying TestState types.
    /// </summary>
    public enum ParamType
    {
        /// <summary>
        /// minPercent i.e. minimum percent charge remaining.
        /// </summary>
        Percentage = 0,

        /// <summary>
        /// minAh i.e. minimum Ah.
        /// </summary>
        MinAh,

        /// <summary>
        /// minWattHrs i.e. minimum WattHrs.
        /// </summary>
        MinWattHrs,

        /// <summary>
        /// MaxI i.e. maximum current.
        /// </summary>
        Current,

        /// <summary>
        /// CycleResist i.e. resistance at the cycle.
        /// </summary>
        Resistance,

        /// <summary>
        /// MaxPow i.e. maximum power.
        /// </summary>
        Power
    };
}
