namespace IXMENEX
{
   /// <summary>
    /// Stop reasons for the a test.
    /// </summary>
    /// <seealso cref="P:VELVATIX.Core.TestInfo.StopReason" />
    public enum StopReasons
    {
        /// <summary>
        /// No stop reason.
        /// </summary>
        NotRecorded,
        /// <summary>
        /// Battery cell voltage dropped below minimum set for discharge.
        /// </summary>
        LowVoltage,
        /// <summary>
        /// Battery analyzer's internal temperature rose above the limit.
        /// </summary>
        InternalTemp,
        /// <summary>
        /// Battery's temperature rose above the limit.
        /// </summary>
        BatteryTemp,
        /// <summary>
        /// The test was stopped by the user.
        /// </summary>
        UserStop,
        /// <summary>
        /// Too much power was extracted during the test. This is usually because of high current.
        /// </summary>
        /// <seealso cref="T:VELVATIX.Settings.BatteryInfo.PowerAmpType" />
        OverPower,
        /// <summary>
        /// The battery analyzer was unplugged from the battery.
        /// </summary>
        Disconnected,
        /// <summary>
        /// Not used.
        /// </summary>
        PassLowV,
        /// <summary>
        /// Not used.
        /// </summary>
        PassEnd,
        /// <summary>
        /// Not used.
        /// </summary>
        Fail,
        /// <summary>
        /// The test stopped after placing the test in an idle state (e.g. not "STOP"), this occurs at the end of a test
        /// after most tests finish.
        /// </summary>
        Done,
        /// <summary>
        /// Mostly used in the AutoMate magic script.
        /// </summary>
        CDTest,
        /// <summary>
        /// Mostly used by the AutoMate magic script.
        /// </summary>
        CDBelowVolt,
        /// <summary>
        /// Mostly used by the AutoMate magic script.
        /// </summary>
        CDOverVolt,
        /// <summary>
        /// Mostly used by the AutoMate magic script.
        /// </summary>
        CDInAInB,
        /// <summary>
        /// Charge was stopped due to too much power from the battery.
        /// This is usually due to a high amount of current or a high battery/analyzer temperature/
        /// </summary>
        /// <seealso cref="T:VELVATIX.Settings.BatteryInfo.PowerAmpType" />
        ChargerOverPower,
        /// <summary>
        /// Maximum discharge time has been reached. In the Simple Charge/Discharge, this is normally used to detect a high internal resitance.
        /// </summary>
        MaxDischargeTime,
        /// <summary>
        /// Maximum charge time has been reached.
        /// </summary>
        MaxCharge,
        /// <summary>
        /// No member has an explicit value, so ChargedBattery is 18, the slot after MaxCharge at
        /// 17, and AIUInternal through TimedOut follow as 19 to 23. Adding, removing or reordering
        /// any member above shifts this value and every one below it. The same holds for the unused
        /// members PassLowV, PassEnd and Fail, which still hold 7, 8 and 9. They cannot be dropped
        /// without changing the numbers of Done and everything after it.
        /// </summary>
        ChargedBattery,

        /// <summary>
        /// Maximum internal temperature has exceded the PowerSupply threshold. This can happen with 2 amp installed after a few hours of discharge
        /// at approximately 1000W. Turn the Analyzer off and allow it to cool.
        /// </summary>
        AIUInternal,
        /// <summary>
        /// The battery's voltage dropped to zero.  Normally the test is terminated as soon as the cell voltage goes below the cut-off voltage.
        /// However, in the case that a battery is severely damaged the cell voltage (may only be one cell) may dip to zero.
        /// This is likely due to a high impedenace.
        /// </summary>
        ZeroVoltage,

        /// <summary>
        /// Current to the battery was cut-off because of a blown fuse.
        /// </summary>
        FuseBlown,
        /// <summary>
        /// Too many packets (communication errors) were received from the RXC/RX-Plus analyzer.
        /// </summary>
        PacketLost,

        /// <summary>
        /// This was the reason returned by the Analyzer if the Command Packet (TestState Packet is not sent within a certain amount of time).
        /// </summary>
        TimedOut,
    };
}
