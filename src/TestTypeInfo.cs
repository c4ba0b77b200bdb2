/*
 * Maps each TestType to a fixed English display name and a one-sentence description through two
 * switch statements. The two switches list the same thirteen types, so a new test type needs a
 * case in both; any value not listed, including an undefined number cast to TestType, gets the
 * not-implemented text instead of an exception.
 */
namespace IXMENEX
{
    // Display name and description of each TestType. Names stay distinct once spaces and
    // punctuation are filtered out, since default file names carry them.
    static class TestTypeInfo
    {
        /// <summary>
        /// Callers get "Not Implemented" for an unlisted type, never null.
        /// </summary>
        public static string TestTypeToName(TestType testType)
        {
            switch (testType)
            {
                case TestType.Discharge: return "Discharge";
                case TestType.ChargeMonitor: return "Charge Monitor";
                case TestType.DutyCycle: return "Duty Cycle";
                case TestType.ConstantPower: return "Constant Power";
                case TestType.MultipleDischarge: return "Multiple Discharge";
                case TestType.ConstantResistance: return "Constant Resistance";
                case TestType.ChargeDischarge: return "Charge Discharge";
                case TestType.PowerProfile: return "Power Profile";
                case TestType.MissionProfile: return "Mission Profile";
                case TestType.QuickTest: return "Quick Test";
                case TestType.TimedDischarge: return "Timed Discharge";
                case TestType.Dynamic: return "Dynamic";
                case TestType.InternalResistance: return "Internal Resistance";
                // Also reached by values cast from numbers that TestType does not define.
                default: return "Not Implemented";
            }
        }

        /// <summary>
        /// The cases match TestTypeToName one for one, so both stay aligned when types change.
        /// </summary>
        public static string TestTypeToDescription(TestType testType)
        {
            switch (testType)
            {
                case TestType.Discharge: return "Discharges the battery at a constant current down to the cutoff voltage and measures its capacity.";
                case TestType.ChargeMonitor: return "Records voltage and current while the battery is charged, until the time or voltage limit is reached.";
                case TestType.DutyCycle: return "Switches the load on and off for set periods, repeating until the cutoff voltage or the cycle limit.";
                case TestType.ConstantPower: return "Discharges the battery at a constant power down to the cutoff voltage.";
                case TestType.MultipleDischarge: return "Discharges the battery through a sequence of current steps, each held for its own duration.";
                case TestType.ConstantResistance: return "Discharges the battery through a constant resistance down to the cutoff voltage.";
                case TestType.ChargeDischarge: return "Cycles the battery a set number of times between a minimum and a maximum voltage.";
                case TestType.PowerProfile: return "Discharges the battery following a stored power profile.";
                case TestType.MissionProfile: return "Discharges the battery following a mission profile of loads and durations.";
                case TestType.QuickTest: return "A short test that estimates the battery's condition.";
                case TestType.TimedDischarge: return "Discharges the battery at its rated capacity until the target capacity is reached.";
                case TestType.Dynamic: return "Discharges the battery at a load that can be changed while the test runs.";
                // The text itself separates this 1 Hz figure from the AC resistance measured at
                // 1000 Hz.
                case TestType.InternalResistance: return "Reports the battery's internal resistance at 1 Hz (not the AC resistance measured at 1000 Hz).";
                // Pairs with the "Not Implemented" name for the same unlisted types.
                default: return "This test type is not implemented.";
            }
        }
    }
}
