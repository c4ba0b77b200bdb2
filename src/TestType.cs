namespace IXMENEX
{
    /// <summary>
    /// The different test types available.
    /// </summary>
    public enum TestType
    {
        /// <summary>
        /// Simple discharge (i.e. cap check).
        /// </summary>
        Discharge = 0,

        /// <summary>
        /// Time based charging (without the end of charge being detected).
        /// </summary>
        ChargeMonitor = 1,

        /// <summary>
        /// Cycles a battery a specified number of times between current magnitudes
        /// for a specified number of Amp seconds.
        /// </summary>
        DutyCycle = 2,

        /// <summary>
        /// Charge battery at a constant power. Stops when a specified voltage or time
        /// is specified.
        /// </summary>
        ConstantPower = 3,

        /// <summary>
        /// Not Implemented.
        /// </summary>
        MultipleDischarge = 4,

        /// <summary>
        /// Not Implemented.
        /// </summary>
        ConstantResistance = 5,

        /// <summary>
        /// Cycles a battery a specified number of times between a minimum an maximum voltage.
        /// </summary>
        ChargeDischarge = 6,

        /// <summary>
        /// Not Implemented.
        /// </summary>
        PowerProfile = 7,

        /// <summary>
        /// Not Implemented.
        /// </summary>
        MissionProfile = 8,

        /// <summary>
        /// Not Implemented
        /// </summary>
        QuickTest = 9,

        /// <summary>
        /// Discharges a battery at the rated capacity until the target capacity is reached.
        /// </summary>
        TimedDischarge = 10,

        /// <summary>
        /// Not Implemented
        /// </summary>
        Dynamic = 11,

        /// <summary>
        /// Tests a battery and reports the internal resistance at 1Hz (this is not the AC IR which is measured
        /// at 1000Hz).
        /// </summary>
        InternalResistance = 12,

        /// <summary>
        /// Every member has an explicit value, 0 through 13 without gaps. A new member needs the
        /// next free number, 14, since a repeated value would make two names share one test type.
        /// </summary>
        NotImplemented = 13
    }
}
