/*
 * Element, attribute and test-type names shared by the XML reader and writer of TestInfo and its
 * nested test-type classes. Declaring them once keeps both directions spelling each name the same
 * way.
 */
namespace IXMENEX
{
    partial class TestInfo
    {

        /// <summary>
        /// Values of the Name attribute on the TestType element. TestTypeData.FromXml and ToXml
        /// both switch on these with exact, case-sensitive matching.
        /// </summary>
        private const string StrDischarge = "Discharge";
        private const string StrChargeMonitor = "ChargeMonitor";
        private const string StrDutyCycle = "DutyCycle";
        private const string StrconstantPower = "ConstantPower";
        private const string StrRagone = "Ragone";
        private const string StrconstantResistance = "ConstantResistance";
        private const string StrMultipleDischarge = "MultipleDischarge";
        private const string StrchargeDischarge = "ChargeDischarge";
        private const string StrpowerProfile = "PowerProfile";
        private const string StrQuickTest = "QuickTest";
        private const string StrTimedDischargeTest = "TimedDischarge";
        private const string StrDynamic = "Dynamic";
        private const string StrInternalResistance = "InternalResistance";

        /// <summary>
        /// Names of a saved test's child elements, matched case-insensitively by FromXml. Strname
        /// is used instead as the attribute on the test element itself.
        /// </summary>
        private const string Strname = "Name";
        private const string StrDescription = "Description";
        private const string StrDateStarted = "DateStarted";
        private const string StrSampleRate = "SampleRate";
        private const string StrbatteryType = "BatteryType";
        private const string StrbatteryCapacity = "BatteryCapacity";
        private const string StrStalledMilliseconds = "StalledMilliseconds";
        private const string StrbatteryVoltage = "BatteryVoltage";
        private const string StrbatteryCells = "BatteryCells";
        private const string StrbatteryWeight = "BatteryWeight";
        private const string StrbatteryAge = "BatteryAge";
        private const string StrbatteryManufacturer = "BatteryManufacturer";
        private const string StrbatteryNotes = "BatteryNotes";
        private const string StrcellReaderSerial = "CellReaderSerial";
        private const string StrchargerSerial = "ChargerSerial";
        private const string StrtestType = "TestType";
        private const string StrtestCutoffV = "TestCutoffV";
        private const string StrtestedCapacity = "TestedCapacity";
        private const string StrpowerCapacity = "PowerCapacity";
        private const string StrtestTime = "TestTime";
        private const string StrstopReason = "StopReason";
        private const string Strhide = "Hide";
        private const string StrLineColor = "LineColor";
        private const string StrLinePattern = "LinePattern";
        private const string StrpowerAmpType = "PowerAmpType";

        /// <summary>
        /// Note element names. LoadNotes matches Note itself case-sensitively; LoadNote matches the
        /// children case-insensitively.
        /// </summary>
        private const string Strnotes = "Notes";
        private const string Strnote = "Note";
        private const string StrnoteAttachPoint = "NoteAttachPoint";
        private const string StrnoteText = "NoteText";

        private const string StrnoteFont = "NoteFont";
        /// <summary>
        /// Attribute names on the NoteFont element.
        /// </summary>
        private const string StrnoteFontName = "Name";
        private const string StrnoteFontSize = "Size";
        private const string StrnoteFontStyle = "Style";

        private const string StrnoteForeColor = "ForeColor";
        private const string StrnoteBackColor = "BackColor";
        private const string StrnoteRounding = "Rounding";
        private const string StrnoteCompass = "Compass";
        private const string StrnoteOffset = "Offset";
        private const string StrVoltageNote = "VoltageNote";

        /// <summary>
        /// Samples use either the long names (Sample with Time, Voltage, Current, Temperature) or
        /// the short ones (S with T, V, C, Tp). LoadSamples reads both; the writer emits only the
        /// short form.
        /// </summary>
        private const string Strsamples = "Samples";
        private const string Strsample = "Sample";
        private const string Strsample2 = "S";
        private const string StrcellSamples = "CellSamples";
        private const string StrsampleTime = "Time";
        private const string StrsampleTime2 = "T";
        private const string StrsampleVoltage = "Voltage";
        private const string StrsampleVoltage2 = "V";
        /// <summary>
        /// Also used as a column heading in ExportText and as a statistic name in
        /// PowerProfileTestTypeData.GetStatistics, where StrsampleTime is used the same way.
        /// </summary>
        private const string StrsampleCurrent = "Current";
        private const string StrsampleCurrent2 = "C";
        private const string StrsampleTemp = "Temperature";
        private const string StrsampleTemp2 = "Tp";

        private const string StrtestTypeName = "Name";
        /// <summary>
        /// Written by ToXml; FromXml has no branch that reads either of these two.
        /// </summary>
        private const string StraverageVoltage = "AverageVoltage";
        private const string StrinternalResistance = "InternalResistance";
    }
}
