/*
 * Builds, parses and sanitizes test file names, and drives a battery-test panel's test menu, close
 * prompts, chart mouse handling and statistics box. CreateFilenameForToday produces "date_type_1"
 * names from the type name run through FilterWhitespaceAndAlphanumeric;
 * TryParseDefaultFilenameFields reverses that format and checks the type against every TestType,
 * and _IncFileName bumps the trailing counter. The start handler moves up to three engines
 * together through start, pause and resume, depending on the first engine's state. ClearDocument,
 * shouldClose and Close share the _bModified flag and the same save prompt. The mouse handlers
 * select a series, arm a drag rectangle and choose which context menu to show.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using C1.Win.C1Command;
using IXMENEX.Properties;
using C1.Win.C1Chart;
using System.IO;
using IXMENEX.Charting;
using C1.Win.C1Input;
#pragma warning disable 0612  // C1BaseChart.HitTest is obselete , but we are still using it anyway

namespace IXMENEX
{
    // Test - State -  Data
    //  chart storage
    //  validation
    //  filenames
    // Meters
    // Engine

    /**
     * main UI panel which controls tests on a particular battery.
     */
    internal partial class FrmCBAPanel : C1DockingTabPage
    {
        /**
         * create a base filename with the current date and test config.
         * use nullableTestType to create the filename based on that
         * test type, or leave it null to use the type of the current test.
         */
        public static string CreateFilenameForToday(TestType? nullableTestType)
        {
            // Chosen either from the argument or, when it is null, from the last test type kept in
            // the application settings.
            TestType testType;
            if (!nullableTestType.HasValue)
            {
                // A stored setting can hold an integer that is not a member of TestType, so it is
                // checked with Enum.IsDefined before its name is looked up.
                testType = Program.g_AppSettings.LastTestType;
                // make sure it's valid
                if (!Enum.IsDefined(typeof(TestType), testType))
                {
                    // Any undefined stored value falls back to Discharge, so the name lookup below
                    // always receives a defined member on this path.
                    testType = TestType.Discharge;
                }
            }
            else
            {
                testType = nullableTestType.Value;
            }

            // The display name is reduced to letters and digits so it can sit between underscores
            // without adding a delimiter of its own.
            string testTypeName = TestTypeInfo.TestTypeToName(testType);
            string sTestType = FilterWhitespaceAndAlphanumeric(testTypeName);

            // Two-digit year part from Year % 100, then month and day each padded to two digits,
            // so month 3 and day 7 become "03" and "07". Year is not padded, unlike month and day.
            string dateNumber = ((DateTime.Today.Year % 100).ToString() + DateTime.Today.Month.ToString("00") + DateTime.Today.Day.ToString("00"));
            // The trailing "_1" is the duplicate counter that _IncFileName increments and
            // TryParseDefaultFilenameFields reads back as dupCount.
            string sFilename = dateNumber + "_" + sTestType + "_1";
            return sFilename;
        }

        /// <summary>
        /// Keeps only characters for which char.IsLetterOrDigit is true, so spaces, punctuation and
        /// underscores are all removed. Because underscores are removed, the result never contains
        /// the field delimiter used by the default filename. An empty input gives an empty result;
        /// a null input throws at the Length read.
        /// </summary>
        public static string FilterWhitespaceAndAlphanumeric(string unfilteredTestTypeName)
        {
            ///<summary>
            /// convert a testTypeName string to FilterWhitespaceAndAlphanumeric
            /// e.g. "CBA Trickle Charge" gets converted to "CBATrickleCharge"
            /// </summary>
            ///
            string sFilteredTestType = "";
            // Walks the string one char at a time and appends each kept char to a new string.
            for (int i = 0; i < unfilteredTestTypeName.Length; ++i)
            {
                char c = unfilteredTestTypeName[i];
                if (char.IsWhiteSpace(c) == false && char.IsLetterOrDigit(c) == true) {
                    sFilteredTestType += c.ToString();
                }
            }
            return sFilteredTestType;
        }

        /// <summary>
        /// Returns the name with its trailing counter increased, or with "_1" appended when there
        /// is none. For example "X_Discharge_1" becomes "X_Discharge_2", "mytest" becomes
        /// "mytest_1", and "a_b" becomes "a_b_1" because "b" is not an integer.
        /// </summary>
        private static string _IncFileName(string filename)
        {
            string incFileName = "";
            int incCounter = 1;

            // Only the part after the last underscore is treated as a counter; earlier underscores
            // stay part of the base name.
            if (filename.Contains("_")) // if the file already has an incrementing number scheme, use it
            {
                int delimiterLoc = filename.LastIndexOf("_");
                // When the underscore is the last character this substring is empty, TryParse
                // fails, and the whole name gets "_1" appended, so "abc_" becomes "abc__1".
                String numberToInc = filename.Substring(delimiterLoc + 1, filename.Length - (delimiterLoc + 1));
                int tempNum;
                // Int32.TryParse also accepts a leading sign, so "x_-3" becomes "x_-2"; digits too
                // large for Int32 fail to parse and are kept as part of the base name.
                bool tryInt = Int32.TryParse(numberToInc, out tempNum);
                if (tryInt)
                {
                    // Base name is everything before the last underscore, so the old counter is
                    // replaced rather than appended to.
                    incFileName = filename.Substring(0, delimiterLoc);
                    incCounter = tempNum + 1;
                }
                else
                {
                    incFileName = filename;
                }
            }
            else
            {
                incFileName = filename;
            }

            // The counter is always rejoined with a single underscore, so the output again matches
            // the "base_number" shape this method reads.
            return incFileName + "_" + incCounter.ToString();
        }

        /**
         * Parse a default filename created by CreateFilenameForToday. return false
         * if parsing failed. output parameters are not valid if parsing fails.
         */
        public static bool TryParseDefaultFilenameFields(string filenameNoExt, out int dateCode, out string filteredTestType, out int dupCount)
        {
            // initialize outputs
            dateCode = -1;
            // Outputs get defined values up front because every early return below leaves whatever
            // has been assigned so far.
            filteredTestType = "";
            dupCount = -1;

            // Input is expected to be non-null; the IndexOf call below dereferences it.
            Program.g_Logger.Assert(filenameNoExt != null, "input must not be null");

            // date code is up until first underscore
            int idxOfFirstUnderscore = filenameNoExt.IndexOf('_');
            // No underscore at all means the name cannot have a date field, so parsing fails.
            if (idxOfFirstUnderscore == -1)
            {
                return false;
            }
            // Date field is everything before the first underscore, for example "240307" from
            // "240307_Discharge_1".
            string dateString = filenameNoExt.Substring(0, idxOfFirstUnderscore);

            // should be int
            if (!Int32.TryParse(dateString, out dateCode))
            {
                // A non-numeric date part fails here; dateCode may already hold the TryParse
                // result of 0 when false is returned.
                return false;
            }

            // sanity check, even years will keep this working until year 10,000 (so long as non-buggy systems continue to exist lol)
            if (dateCode < 100000)
            {
                // Rejects codes below 100000, that is fewer than six digits or negative, so a
                // short number before the first underscore is not mistaken for a date code.
                return false;
            }

            // strip past the first '_'
            filenameNoExt = filenameNoExt.Substring(idxOfFirstUnderscore+1);
            // A second underscore is required to close the type field; "240307_Discharge" alone
            // fails.
            idxOfFirstUnderscore = filenameNoExt.IndexOf('_');
            if (idxOfFirstUnderscore == -1)
            {
                return false;
            }

            // test type should be before second underscore

            filteredTestType = filenameNoExt.Substring(0, idxOfFirstUnderscore);

            // for error checking, lets make sure it's one of this programs test types
            bool foundTestTypeName = false;
            // Each enum value's display name is filtered the same way CreateFilenameForToday
            // filters it, so a name created by that method round-trips to a match here.
            foreach (TestType possibleTestType in Enum.GetValues(typeof(TestType)))
            {
                
                string possibleTestTypeName = FilterWhitespaceAndAlphanumeric(TestTypeInfo.TestTypeToName(possibleTestType));
                // Comparison is ordinal and case-sensitive, so a type field differing only in
                // letter case is not accepted.
                if (filteredTestType == possibleTestTypeName)
                {
                    foundTestTypeName = true;
                    break;
                }
            }
            if (!foundTestTypeName)
            {
                // A type field that matches no TestType name fails, even when the date and counter
                // fields are valid.
                return false;
            }

            // strip past the second '_'
            filenameNoExt = filenameNoExt.Substring(idxOfFirstUnderscore+1);

            // make sure there are no more underscores left
            idxOfFirstUnderscore = filenameNoExt.IndexOf('_');
            // Any further underscore means more than three fields, so names like
            // "240307_Discharge_1_2" are rejected.
            if (idxOfFirstUnderscore != -1)
            {
                return false;
            }

            // last field should just be int
            if (!Int32.TryParse(filenameNoExt, out dupCount))
            {
                return false;
            }

            // Reached only when all three fields parsed and the type matched a known test type.
            return true;
        }

        /// <summary>
        /// Returns true when the caller may go on: either no test is running, or the user pressed
        /// OK and the test was stopped. Returns false only when the user cancels the prompt.
        /// </summary>
        public bool PromptStopTestIfRunning()
        {
            if (TestRunning())
            {
                DialogResult dialogResult = Program.PromptUser(Program.g_frmMain,
                    Resources.frmCBAPanel__mnuTestNew_Click_,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);


                if (dialogResult == DialogResult.Cancel)
                {
                    // don't stop the test, and don't proceed
                    return false;
                }
                else
                {
                    // The running test is stopped with UserStop before true is returned, so
                    // callers proceed with no test running.
                    _StopTest(StopReasons.UserStop);
                }
                return true;
                
            }
            else
            {
                return true;
            }
        }

        /** given a test info, sets the graph type (and the voltage notes for power profiles) in chartProps */
        private static void _SetChartGraphTypeAndVoltageNotes(TestInfo testInfo, TestType testType, ChartProperties chartProps)
        {
            // Each case casts TypeData to the data class for that test type; if testInfo's
            // TypeData is of another class, the explicit cast throws InvalidCastException. A test
            // type with no case leaves chartProps unchanged.
            switch (testType)
            {
                case TestType.Discharge:
                    {
                    	chartProps.Graph = ((TestInfo.DischargeTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.MultipleDischarge:
                    {
                        chartProps.Graph = ((TestInfo.MultipleDischargeTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.ChargeMonitor:
                    {
                        chartProps.Graph = ((TestInfo.ChargeMonitorTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.DutyCycle:
                    {
                        chartProps.Graph = ((TestInfo.DutyCycleTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.ConstantPower:
                    {
                        chartProps.Graph = ((TestInfo.ConstantPowerTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.ConstantResistance:
                    {
                        chartProps.Graph = ((TestInfo.ConstantResistanceTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.ChargeDischarge:
                    {
                        chartProps.Graph = ((TestInfo.ChargeDischargeTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.PowerProfile:
                    {
                        chartProps.Graph = ((TestInfo.PowerProfileTestTypeData)testInfo.TypeData).GraphType;
                        // PowerProfile is the one case that also copies ShowVoltageNotes; every
                        // other case leaves that chart property as it was.
                        chartProps.ShowVoltageNotes = ((TestInfo.PowerProfileTestTypeData)testInfo.TypeData).ShowVoltageNotes;
                    }
                    break;

                case TestType.QuickTest:
                    {
                        chartProps.Graph = ((TestInfo.QuickTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;

                case TestType.TimedDischarge:
                    {
                        // This type data class exposes its graph type through a lower-case member
                        // name, unlike the other cases.
                        chartProps.Graph = ((TestInfo.TimedDischargeTestTypeData)testInfo.TypeData).graphType;
                    }
                    break;

                case TestType.Dynamic:
                    {
                        chartProps.Graph = ((TestInfo.DynamicTestTypeData)testInfo.TypeData).GraphType;
                    }
                    break;
            }
        }

        /**
         * run end-of-cycle processing for the test in hands-free mode. We
         * need to do this before the next thread so the test definition
         * may be changed for the next cycle.
         */
        TestInfo _ProcessTestInfoOnMidCycle()
        {
            TestInfo ret;

            // The newest test is the last entry of _tests, so _tests must hold at least one test
            // before this is called.
            int testIndex = _tests.Count - 1;
            // The new TestInfo is filled from a clone rather than from the stored test itself; how
            // deep Clone copies depends on TestInfo.
            TestInfo previousTi = (TestInfo)_tests[testIndex].Clone();
            // Carries battery details, type data, sample nodes, serials and base name forward so
            // the next cycle describes the same battery and test definition.
            ret = new TestInfo(previousTi.Name)
            {
                Description = previousTi.Description,
                BatteryType = previousTi.BatteryType,
                BatteryVoltage = previousTi.BatteryVoltage,
                BatteryCells = previousTi.BatteryCells,
                BatteryWeight = previousTi.BatteryWeight,
                BatteryAge = previousTi.BatteryAge,
                BatteryManufacturer = previousTi.BatteryManufacturer,
                BatteryNotes = previousTi.BatteryNotes,
                BatteryCapacity = previousTi.BatteryCapacity,
                TypeData = previousTi.TypeData,
                PowerAmpType = previousTi.PowerAmpType,
                TestCutoffVolts = previousTi.TestCutoffVolts,
                SamplesNode = previousTi.SamplesNode,
                CellSamplesNode = previousTi.CellSamplesNode,
                ChargerSerial = previousTi.ChargerSerial,
                CellReaderSerial = previousTi.CellReaderSerial,
                BaseName = previousTi.BaseName,
            };


            // In hands-free mode the cutoff voltage and both serials come from the global
            // hands-free test info instead of the previous test.
            if (Program.HandsFreeMode())
            {
                // the only values we want to retain from this form
                ret.TestCutoffVolts = Program.g_HandsFreeTestInfo.TestCutoffVolts;
                ret.ChargerSerial = Program.g_HandsFreeTestInfo.ChargerSerial;
                ret.CellReaderSerial = Program.g_HandsFreeTestInfo.CellReaderSerial;
            }
            else if (_frmNewTest != null) // if it's null, the entire test definition is already stored in _tests[testIndex]
            {
                // Cutoff voltage and cell reader serial follow the new-test form, but the charger
                // serial is taken from the previous test, not from the form.
                ret.TestCutoffVolts = _frmNewTest.TestCutoffV;
                ret.ChargerSerial = _tests[testIndex].ChargerSerial;
                ret.CellReaderSerial = _frmNewTest.CellReaderSerial;

                /* the returned test info from this form is not used for its TypeData, becauses that
                 * was used as the actual test definition */
            }

            // Engine serial and test time are written last, so they override whatever was copied
            // above; NullableEngine must be set at this point.
            ret.Serial = NullableEngine.SerialNumber;
           // Test time carries over from the newest test in _tests.
           ret.TestTime = _tests[testIndex].TestTime;
            return ret;

        }

        /** \brief start a new test
         */
        private void mnuTestNew_Click(object sender, EventArgs e)
        {
            // if this tab panel is for a new test,
            // create it.
            CreateNewTest(false, false);
        }

        /** \brief Clear the contents of the document, asking the user if this
         * is okay first
         */
        public bool ClearDocument()
        {
            // With no tests there is nothing to save or blank, so the document counts as cleared
            // and true is returned.
            if (_tests.Count > 0)
            {
                // prompt user of saving file if needed
                if (_bModified == true)
                {
                    string msg;
                    // In multi mode the prompt names the file, because several panels may be open
                    // at once.
                    if (Program.MultiMode())
                    {
                        msg = "Do you want to save changes to '" + Filename + "'?";
                    }
                    else
                    {
                        msg = "Do you want to save changes to the current test?";
                    }
                    // Yes saves first, No discards, Cancel aborts the clear.
                    DialogResult result = Program.PromptUser(Program.g_frmMain, msg, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    if (result != DialogResult.Cancel)
                    {
                        if (result == DialogResult.Yes)
                        {
                            // A save that fails or is cancelled returns false, so unsaved data is
                            // not blanked.
                            if (!Save(true))
                                return false;
                        }
                    }
                    else
                    {
                        // Cancel leaves the document and its modified flag untouched.
                        return false;
                    }
                }

                // blank the file variables
                if (!NewFileAs())
                {
                    // Even after the save prompt, clearing still fails if resetting the file
                    // variables fails.
                    return false;
                }
            }

            // True means the document is empty or was successfully reset.
            return true;
        }

        /** sanitize a "file name" so it can be used as a safe file name. this exists to
         * protect us from serial numbers that may include punctuation */
        public static string CleanFilename(string filename)
        {
            // Every character reported by Path.GetInvalidFileNameChars is replaced with an
            // underscore, so a serial such as "AB/12" becomes "AB_12". Underscores added here
            // count as field delimiters for _IncFileName and TryParseDefaultFilenameFields.
            if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) > -1)
            {
                //found potentially bad characters in filename
                foreach (char bad in Path.GetInvalidFileNameChars())
                {
                    filename = filename.Replace(bad, '_');
                }
            }

            // Names with no invalid characters are returned as passed in.
            return filename;

        }

        /** sanitize a "file path" so it can be used as a safe file path. this exists to
         * protect us from serial numbers that may include punctuation, where some part of
         * the file path inside the filename portion contain invalid characters */
        public static string CleanFilenameFromPath(string path)
        {
            // Only the name part is passed through CleanFilename; the directory and the extension
            // are kept exactly as given.
            string dir = Path.GetDirectoryName(path);
            string filename = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);

            filename = CleanFilename(filename);
            // The cleaned name and the original extension are joined back onto the directory.
            return Path.Combine(dir, filename + ext);
        }


        /** \brief Start a test
         * between each tick of the test timer, it'll analyze the whole sample history
         * update the analysis and add some samples.
         */
        private void mnuTestStart_Click(object sender, EventArgs e)
        {
            // One handler serves start, pause and resume: what it does depends on the
            // pauseOnStartIfZeroVoltage flag and the first engine's current state.
            try {
                // Without test info there is nothing to start; the handler logs a warning with
                // stack trace and leaves all state unchanged.
                if (_testInfo == null) {
                    Program.g_Logger.LogStackTrace( ErrorLevel.WARNING, "test info not set", 0, 5);
                    return;
                }
		        
                // Charger and cell reader are looked up again by serial on every press, so a
                // device reconnected since the last press is picked up.
                Charger = Program.Chargers.GetFromSerial(_testInfo.ChargerSerial);
		        CellRead = Program.CellReaders.GetFromSerial(_testInfo.CellReaderSerial);
		        // With no engine, or a charge-discharge test whose charger cannot be found, the
		        // accumulators are zeroed and the test is completed as Disconnected instead of
		        // started.
		        if(NullableEngine == null || (_testInfo.TypeData is TestInfo.ChargeDischargeTestTypeData && Charger == null)) {
			        _ampHrsAccum = 0.0;
			        _wattHrsAccum = 0.0;
			        Program.g_Logger.WriteLine(ErrorLevel.WARNING, "Stopping charge discharge test due to charger disconnected");
			        _TestCompleted(StopReasons.Disconnected);
			        return;
		        }

                if (Program.HandsFreeMode())
                {
                    // Hands-free mode pushes the test's sample rate, in seconds, into the engine
                    // in milliseconds, for example 0.5 s becomes 500 ms.
                    NullableEngine.SampleInterval = (int)(_testInfo.SampleRate * 1000);
                }
                // The rate is then read back from the engine so the test info matches what the
                // engine really uses; the cast to double matters, since 250 / 1000 in integer
                // division would give 0 instead of 0.25.
                _testInfo.SampleRate = (double)NullableEngine.SampleInterval/1000;
		        
		        
		        // Fast ADC mode is set only for intervals under 1000 ms that the engine also
		        // accepts as a valid rate; every other case clears the global flag.
		        if (NullableEngine.SampleInterval < 1000 && NullableEngine.isValidSampleRate(NullableEngine.SampleInterval)) {
			        Program.g_fastADC = true;
		        } else {
			        Program.g_fastADC = false;
		        }
                // For this device with a multiple-discharge test, fast DAC is needed if any point
                // time is under 1; the flag is recomputed from false each start and passed to the
                // device.
                if(NullableEngine.Device is DeviceMPUSB && _testInfo.TypeData is TestInfo.MultipleDischargeTestTypeData) {
                    Program.g_fastDAC = false;
                    foreach(double time in (_testInfo.TypeData as TestInfo.MultipleDischargeTestTypeData).getPointTimes()) {
                        Program.g_fastDAC |= time < 1;
                    } 
                    (NullableEngine.Device as DeviceMPUSB).TestNeedsFastDac = Program.g_fastDAC;
                }

  		        // Charge-discharge tests require the charger found above, and the charger is
  		        // pointed at this panel.
  		        if(_testInfo.TypeData is TestInfo.ChargeDischargeTestTypeData) {
                    Program.g_Logger.Assert(Charger != null, "assertion: charger not found");
                    Charger.ParentPanel = this;
		        }
		        
		        // A cell reader is optional; when present it is pointed at this panel.
		        if (CellRead != null) {
                    CellRead.ParentPanel = this;
		        }

		        // Reset so a stop reason from an earlier run does not carry into this one.
		        _stopTestReason = StopReasons.NotRecorded;

		        // Second and third engines are expected to be in the same state as the first,
		        // because the switch below only reads the first engine's state.
		        if(NullableEngine2 != null) {
			        Program.g_Logger.Assert(NullableEngine.TestState == NullableEngine2.TestState, "expected multi-units to be syncronized");
		        }
		        if(NullableEngine3 != null) {
			        Program.g_Logger.Assert(NullableEngine.TestState == NullableEngine3.TestState, "expected multi-units to be syncronized");
		        }
                // Start-then-pause path: the test is started on every engine and then paused at
                // once, and the flag is cleared so the next press follows the normal state switch.
                if(pauseOnStartIfZeroVoltage) {
                    Program.g_Logger.WriteLine(ErrorLevel.INFO, "Starting Test: " + _testInfo.Name + " " + _testInfo.TypeData.ToString() + " "
                                                                    + (_testInfo.TypeData is TestInfo.DischargeTestTypeData ? 
                                                                    "Load: " + ((TestInfo.DischargeTestTypeData) _testInfo.TypeData).Current.ToString() : " "));
                    // The amp-hour log is a relative path, so it is deleted from the current
                    // working directory before a fresh start.
                    if(File.Exists("AmpHourLog.txt")) {
					    File.Delete("AmpHourLog.txt");
				    }

                    ClearPollingStalled();
                    _ampHrsAccum = 0.0;
                    _wattHrsAccum = 0.0;
                         
                    // A fresh start uses each engine's own update-state TestInfo at indexes 0 to
                    // 2, while resume below uses _testInfo for all engines.
                    NullableEngine.TestStart(m_EngineUpdateStates[0].TestInfo);
                    if (NullableEngine2 != null)
                    {
                        NullableEngine2.TestStart(m_EngineUpdateStates[1].TestInfo);
                    }
                    if (NullableEngine3 != null)
                    {
                        NullableEngine3.TestStart(m_EngineUpdateStates[2].TestInfo);
                    }

                    // Start time, completion flag and modified flag are set so the new run is
                    // treated as unsaved and not yet finished.
                    _testInfo.DateStarted = DateTime.Now;
                    _testComplete = false;
                    _bModified = true;
                             
                    // Status text and control state are set to paused before the engines are
                    // paused.
                    SetTestState();
                    UpdateStatusText("Paused");
                    _SwitchControlStatusState( FormControl_TestStatusData.TestState.TEST_PAUSED );
                         
                    // Every connected engine is paused so the units stay in the same state.
                    NullableEngine.TestPause();
                    if( NullableEngine2 != null )
                    {
                        NullableEngine2.TestPause();
                    }
                    if( NullableEngine3 != null )
                    {
                        NullableEngine3.TestPause();
                    }
                    _bModified = true;
                    SetTestState();

                   
                    // Cleared so the immediate pause happens once per armed flag.
                    pauseOnStartIfZeroVoltage = false;
                    
                } else {

                    // Only the first engine's state chooses the action; the other engines follow
                    // it.
                    switch( NullableEngine.TestState )
                    {
                        // Returning here skips ConfigureChartProperties below as well, so the GUI
                        // stays exactly as it was.
                        case TestState.Recovery:
                        {
                            // cannot start a test in recovery, so return without changing GUI state
                            return;
                        }

                        // Stopped means a new run: log, delete the amp-hour log, clear the stalled
                        // flag, zero accumulators, then start each engine.
                        case TestState.Stopped:
                        {
                            Program.g_Logger.WriteLine(ErrorLevel.INFO, "Starting Test: " + _testInfo.Name + " " + _testInfo.TypeData.ToString() + " "
                                                                        + (_testInfo.TypeData is TestInfo.DischargeTestTypeData ? 
                                                                        "Load: " + ((TestInfo.DischargeTestTypeData) _testInfo.TypeData).Current.ToString() : " "));
                            if(File.Exists("AmpHourLog.txt")) {
					            File.Delete("AmpHourLog.txt");
				            }
                            ClearPollingStalled();
                            _ampHrsAccum = 0.0;
                            _wattHrsAccum = 0.0;

                            NullableEngine.TestStart( m_EngineUpdateStates[0].TestInfo );
                            if( NullableEngine2 != null )
                            {
                                NullableEngine2.TestStart( m_EngineUpdateStates[1].TestInfo );
                            }
                            if( NullableEngine3 != null )
                            {
                                NullableEngine3.TestStart( m_EngineUpdateStates[2].TestInfo );
                            }

                            // for now we don't do this with chained test types
                            _testInfo.DateStarted = DateTime.Now;

                            _testComplete = false;
                                
                            _bModified = true;
                    
                            SetTestState();
                    
                        }
                        break;

                        // Pressing start during a running test pauses it, updating the status
                        // display before pausing the engines.
                        case TestState.Started:
                        {
                            UpdateStatusText("Paused");
                            _SwitchControlStatusState( FormControl_TestStatusData.TestState.TEST_PAUSED );

                            Program.g_Logger.WriteLine(ErrorLevel.INFO, "Test Paused");
                            NullableEngine.TestPause();
                            if( NullableEngine2 != null )
                            {
                                NullableEngine2.TestPause();
                            }
                            if( NullableEngine3 != null )
                            {
                                NullableEngine3.TestPause();
                            }
                            _bModified = true;
                        
                            SetTestState();
                        }
                        break;

                        // Paused resumes the test on every engine with _testInfo and clears the
                        // stalled-polling flag first.
                        case TestState.Paused:
                        {
                            Program.g_Logger.WriteLine(ErrorLevel.INFO, "Test Resumed");
                            ClearPollingStalled();
                            NullableEngine.TestStart( _testInfo );
                            if( NullableEngine2 != null )
                            {
                                NullableEngine2.TestStart( _testInfo );
                            }
                            if( NullableEngine3 != null )
                            {
                                NullableEngine3.TestStart( _testInfo );
                            }

                            _bModified = true;
                            SetTestState();

                            // When the pause came from the zero-voltage check, the resume time is
                            // recorded and the flag cleared so it is recorded once.
                            if (zeroPauseFlag == true)
                            {
                                zeroVoltageUnpause = DateTime.Now;
                                zeroPauseFlag = false;
                            }

                            //restart charts
                            RefreshTestData();
                            // Charts are refreshed and pan and zoom reset after resuming, so the
                            // view follows the live data again.
                            resetPanZoom();
                        }
                        break;
                    }
                }
                // Chart properties are reapplied after every state change handled above, but not
                // after the early returns.
                ConfigureChartProperties(_chartProperties);
            }
            catch (AIUCode0Exception ex)
            {
                // On this exception each engine whose base state is Started is stopped, so no unit
                // is left running before the message box is shown.
                if( NullableEngine != null && NullableEngine.getBaseTestState() == TestState.Started )
                {
                    NullableEngine.TestStop();
                }
                if( NullableEngine2 != null && NullableEngine2.getBaseTestState() == TestState.Started )
                {
                    NullableEngine2.TestStop();
                }
                if( NullableEngine3 != null && NullableEngine3.getBaseTestState() == TestState.Started )
                {
                    NullableEngine3.TestStop();
                }
                
                // The box uses the Stop icon and an OK button only, and the handler returns after
                // it.
                MessageBox.Show( "A status code of 0 has been returned by the AIU unit. This generally means the " +
                                 "AIU unit or one of the amps in use requires calibration. Please contact DALRORIX support.",
                                 "AIU Code 0",
                                 System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop );
            }
            catch (Exception ex)
            {
                // Every other exception goes to the shared application error handler.
                Program.ErrorHandler(ex);
            }
        }

        /** \brief Stop a test in progress
         */
        private void mnuTestStop_Click(object sender, EventArgs e)
        {
            try
            {
                // No engine, or an engine already stopped, means there is nothing to stop.
                if( NullableEngine == null || NullableEngine.TestState == TestState.Stopped )
                {
                    return;
                }
                // If the engine belongs to another panel, this panel detaches from it and does not
                // stop the other panel's test.
                if( NullableEngine.ParentPanel != this )
                {
                    Program.g_Logger.WriteLine( ErrorLevel.WARNING, "unexpected state: there was no test to stop");
                    DisconnectEngine( );
                    return;
                }
                // A normal stop is recorded with the UserStop reason.
                _StopTest( StopReasons.UserStop );
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /** bring up the new test info form */
        private void mnuTestProperties_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing to show until a test has been selected on the chart.
                if ( _selectedTest == null )
                {
                    return;
                }
                // The wait cursor is restored in the finally block, even if the properties dialog
                // throws.
                this.Cursor = Cursors.WaitCursor;

                ShowTestProperties(_selectedTest);

                // update tooltip if this is the first test (its possible the name was updated)
                if (_tests.Count == 1 && Saved == false) {
                    // With a single unsaved test the tab's filename and tooltip follow the test
                    // name, which may have been edited in the dialog; _lastTestInfo is used when
                    // no current test info is set.
                    Filename = (_testInfo != null) ? _testInfo.Name : _lastTestInfo.Name;
                    this.ToolTipText = Filename;
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                // Runs on every exit path, so the cursor never stays on wait.
                this.Cursor = Cursors.Default;
            }
        }

        /** chart properties form - shows chart properties */
        private void mnuTestChartProperties_Click(object sender, EventArgs e)
        {
            // The cursor is set before the try, and the finally block restores it on every path.
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The chart properties form is created on first use and then reused for later
                // opens.
                if (_frmChartProperties == null)
                {
                    _frmChartProperties = new FrmChartProperties();
                }


                // With automatic ranges, the current axis limits are copied in so the dialog shows
                // the ranges the chart is really using.
                if(!_chartProperties.ManualXRange) {
			        _chartProperties.MinX = chtData.AxisX.Min;
			        _chartProperties.MaxX = chtData.AxisX.Max;
		        }
		        if(!_chartProperties.ManualYRange) {
			        _chartProperties.MinY = chtData.AxisY.Min;
			        _chartProperties.MaxY = chtData.AxisY.Max;
		        }

                // Tells the dialog which test type the chart shows.
                _chartProperties.Test = _testType;
                ChartProperties tempChartProps = _chartProperties;
                // The dialog takes the properties by reference, so a local copy is passed and then
                // written back to the field.
                var result = _frmChartProperties.ShowDialog(Program.g_frmMain, ref tempChartProps);
                _chartProperties = tempChartProps;

                // Only OK applies the new properties to the chart, reloads the test data and
                // forces the series to redraw.
                if (result == DialogResult.OK)
                {
                    ConfigureChartProperties(_chartProperties);
                    RefreshTestData();
                    chtData.forceUpdateSeries();
                }
                _chartProperties = tempChartProps;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// Asks the same stop and save questions as Close, but never disconnects, removes the tab
        /// or disposes, and leaves _bModified set. It returns false on Cancel, on a failed save or
        /// on an exception.
        /// </summary>
        public bool shouldClose()
        {
            try
            {
                string msg;
                // A running test must be confirmed with OK before anything else; Cancel returns
                // false and leaves the test running.
                if ( NullableEngine != null
                      && TestRunning() )
                {
			        msg = "Are you sure you want to stop the current test?";
                    if (Program.PromptUser(Program.g_frmMain, msg, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        return false;
                    }
                    // The test is stopped before the save prompt, so a saved file holds the
                    // stopped test.
                    StopTest();
			        
                }
                // prompt user of saving file if needed
                if (_bModified == true)
                {
                    if (Program.MultiMode())
                    {
                        // Multi mode names the tab text in the prompt so the user knows which
                        // panel is meant.
                        msg = "Do you want to save changes to '" + this.Text + "'?";
                    }
                    else
                    {
                        msg = "Do you want to save changes to the current test?";
                    }
                    DialogResult result = Program.PromptUser(Program.g_frmMain, msg, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    // No, and Yes once the save went through, return true. Cancel, a save that
                    // failed or was cancelled, or an exception keeps the panel open.
                    if (result != DialogResult.Cancel)
                    {
                        // unless they hit cancel, save the file regardless
                        if (result == DialogResult.Yes && !Save(true))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;


            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            // Reached only after an exception has been passed to the error handler.
            return false;
        }

        /** \brief Called when window is closing */
        public bool Close()
        {
            // The same prompt order as shouldClose: confirm stopping a running test, then offer to
            // save; any Cancel returns false before the panel is torn down.
            try
            {
                string msg;
                if ( NullableEngine != null
                        && TestRunning() )
                {
			        msg = "Are you sure you want to stop the current test?";
                    if (Program.PromptUser(Program.g_frmMain, msg, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
                    {
                        return false;
                    }
                    // The test is stopped before the save prompt, so Save writes the stopped
                    // state.
                    StopTest();
			        
                }

                // prompt user of saving file if needed
                if (_bModified == true)
                {
                    if (Program.MultiMode())
                    {
                        msg = "Do you want to save changes to '" + this.Text + "'?";
                    }
                    else
                    {
                        msg = "Do you want to save changes to the current test?";
                    }
                    DialogResult result = Program.PromptUser(Program.g_frmMain, msg, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    if (result != DialogResult.Cancel)
                    {
                        // unless they hit cancel, save the file regardless
                        if (result == DialogResult.Yes && !Save(true))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                // The modified flag is cleared after Yes and after No; Cancel and a failed save returned above.
                _bModified = false;

                // Teardown order: detach from the engine, remove the tab from the main form, then
                // dispose this panel last.
                DisconnectEngine( );
                Program.g_frmMain.closeTab(this);
                Dispose( );

                // True means the panel has been closed and disposed; the caller should not use it
                // afterwards.
                return true;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            // An exception during closing reports the error and keeps the panel open by returning
            // false.
            return false;
        }

        /** mouse move in chart - for hints callout */
        private void chtData_MouseMove(object sender, MouseEventArgs e)
        {
            // Left button drag is armed only by MouseDown; the rectangle stays empty unless a
            // series was selected there.
            if (e.Button == MouseButtons.Left)
            {
                // Once the pointer leaves the drag rectangle with a series still selected, drag
                // info is built for that series' test.
                if (_mouseDownRect != Rectangle.Empty && !_mouseDownRect.Contains(e.X, e.Y) && chtData.HasSelectedSeries )
                {
                    TestDragDropInfo ddTest = new TestDragDropInfo(this, _testType, _tests[chtData.SelectedSeriesIndex]);
                }
            }
            else
            {
                // seems like always calling this is a performance hit
                if(chtData.NumSeries > 0) {
                    // Without the left button down, the nearest data point is highlighted, but
                    // only when the chart has at least one series.
                    chtData.highlightNearDataPoint(e.Location);
                }
            }
        }

        private void chtData_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Scratch value passed by reference to the status helpers; its result is not read
                // afterwards.
                double storedVal = 0;

                // Every press first disarms any earlier drag rectangle, so a stale rectangle
                // cannot start a drag.
                _mouseDownRect = Rectangle.Empty;

                // The hit region decides the path: legend, chart label, or the plot area in the
                // final else.
                if (chtData.regionFromCoord(e.X, e.Y) == CBAChartRegion.Legend)
                {
                    // Clicking a legend entry selects its series; a miss falls through to the
                    // chart menu check at the end.
                    if (chtData.legendSelctSeries(e.X, e.Y))
                    {
                        int sel, lastHighlight;
                        TestSeriesSelection(out sel, out lastHighlight);

                        // A stored test refreshes the status box from the chart, while the live
                        // test checks the discharge pass line instead.
                        if (_IsCurrentTestLive() == false)
                        {
                            _UpdateTestStatusDataFromChart(ref storedVal);
                        }
                        else
                        {
                            _CheckGetDischargeTestPassLine(ref storedVal);
                        }
        
                        // Left click arms a drag rectangle of the system drag size centred on the
                        // pointer; if DragSize is 4 by 4 and the click is at (100, 50), the
                        // rectangle starts at (98, 48).
                        if (e.Button == MouseButtons.Left && chtData.HasSelectedSeries)
                        {

                            // If the mouse moves outside the rectangle, start the drag.
                            Size dragSize = SystemInformation.DragSize;

                            // Create a rectangle using the DragSize, with the mouse position being
                            // at the center of the rectangle.
                            _mouseDownRect = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);

                        } else if( e.Button == MouseButtons.Right ) {
                            // Right click records the series and highlighted point so the context
                            // menu items act on them later.
                            TestSeriesSelection(out sel, out lastHighlight);
                            _lastRightClickSeries = sel;
                            _lastRightClickPoint = chtData.HighlightedPoint;
                            cmSeriesName.Text = _selectedTest.Name;

                            // Add Note needs an extended unit allowed for this engine, or any
                            // extended unit when no engine is set, plus a selected series and a
                            // highlighted point.
                            cmSeriesAddNote.Enabled = (
                                (NullableEngine == null && Program.AnyExtendedConnected()) ||
                                Program.ExtendedAllowed(NullableEngine)
                            ) && sel != -1 && chtData.HighlightedPoint != -1;
                            // Delete is disabled only when an engine is present, not stopped, and
                            // the selected series is the last test, which is the one being
                            // recorded.
                            cmSeriesDelete.Enabled = NullableEngine == null ||
                                NullableEngine.TestState == TestState.Stopped ||
                                chtData.SelectedSeriesIndex != _tests.Count - 1;
                            // The Hide item shows the right-clicked test's current hidden state.
                            cmSeriesHide.Checked = _tests[sel].Hide;

                            cmSeries.Show(chtData.getControl(), e.Location);
                        }
                        // Return so a legend hit never also opens the general chart menu below.
                        return;
                    }
                }
                else if (chtData.regionFromCoord(e.X, e.Y) == CBAChartRegion.ChartLabel)
                {
                    // Chart labels react only to right click, opening the label menu for the label
                    // under the pointer.
                    if (e.Button == MouseButtons.Right )
                    {
                        IXMENEX.Charting.ICBALabel label = chtData.labelAtCoord(e.X, e.Y);
                        // Debug trace of the label hit test, showing the note text or null when no
                        // label is there.
                        Program.g_Logger.DebugWriteLine(ErrorLevel.DEBUG, String.Format(
                            "{0}(): labelAtCoord({1}, {2}): \"{3}\"",
                            Program.g_Logger.GetFuncName(),
                            e.X, e.Y, label != null ? label.NoteData.Text : null)
                            );
                        if (label != null)
                        {
                            // The label is kept so the label menu's actions know which note to
                            // work on.
                            _rightClickLabel = label;
                            cmLabel.Show(chtData.getControl(), e.Location);
                            return;
                        }
                    }

                }
                else
                {
                    // No Legend Left Click event

                    bool bSelectedData = chtData.selectNearSeries(e.X, e.Y);



                    // A click near a series follows the same selection, drag and context menu
                    // steps as a legend click.
                    if (bSelectedData)
                    {
                        int sel, lastHighlight;
                        TestSeriesSelection(out sel, out lastHighlight);

                        if (_IsCurrentTestLive() == false)
                        {
                            _UpdateTestStatusDataFromChart(ref storedVal);
                        }
                        else
                        {
                            _CheckGetDischargeTestPassLine(ref storedVal);
                        }
        
                        if (e.Button == MouseButtons.Left && chtData.HasSelectedSeries)
                        {

                            // If the mouse moves outside the rectangle, start the drag.
                            Size dragSize = SystemInformation.DragSize;

                            // Create a rectangle using the DragSize, with the mouse position being
                            // at the center of the rectangle.
                            _mouseDownRect = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);

                        } else if( e.Button == MouseButtons.Right ) {
                            TestSeriesSelection(out sel, out lastHighlight);
                            _lastRightClickSeries = sel;
                            _lastRightClickPoint = chtData.HighlightedPoint;
                            cmSeriesName.Text = _selectedTest.Name;

                            cmSeriesAddNote.Enabled = (
                                (NullableEngine == null && Program.AnyExtendedConnected()) ||
                                Program.ExtendedAllowed(NullableEngine)
                            ) && sel != -1 && chtData.HighlightedPoint != -1;
                            cmSeriesDelete.Enabled = NullableEngine == null ||
                                NullableEngine.TestState == TestState.Stopped ||
                                chtData.SelectedSeriesIndex != _tests.Count - 1;
                            // Same test as sel, read through the field just stored from it.
                            cmSeriesHide.Checked = _tests[_lastRightClickSeries].Hide;

                            cmSeries.Show(chtData.getControl(), e.Location);
                        }
                        return;
                    }
                }

                // Right clicks that selected no series or label reach here and open the chart
                // menu.
                if (e.Button == MouseButtons.Right )
                {
                    // Test Properties in the chart menu is enabled only while a series is
                    // selected.
                    cmChartTestProperties.Enabled = chtData.HasSelectedSeries;
                    cmChart.Show(chtData.getControl(), e.Location);
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Updates the status box fields named by the test type's statistics list and blanks the
        /// known ones it did not name.
        /// </summary>
        private void UpdateStatisticsBox(TestInfo test, TestInfo.TestTypeData typeData)
        {
            // Each known statistic starts as not shown; a key is set to true once the first loop
            // fills it in.
            ConcurrentDictionary<string, bool> statSet = new ConcurrentDictionary<string, bool>();
            statSet.TryAdd("Current", false);
            statSet.TryAdd("Current2", false);
            statSet.TryAdd("Power", false);
            statSet.TryAdd("MaxPower", false);
            statSet.TryAdd("AmpsAtMaxPower", false);
            statSet.TryAdd("WattHours", false);
            statSet.TryAdd("AmpHours", false);


            // Each name from the type data picks one status box field to fill with that test's
            // value.
            foreach (string s in typeData.GetStatistics())
            {
                switch (s)
                {
                    // "Time" is an accepted name but nothing is updated for it, whether or not a
                    // test is running.
                    case "Time":
                        {
                            if (TestRunning() == false)
                            {
                            }
                        }
                        break;

                    case "Current":
                        {
                            _UpdateLiveStatusCurrentLoad(typeData.GetCurrent(test));
                            // TryUpdate changes the flag only from false to true, so a repeated
                            // name refreshes the value again without error.
                            statSet.TryUpdate("Current", true, false);
                        }
                        break;

                    case "Current2":
                        {
                            _UpdateStatusCurrent2Load(typeData.GetCurrent2(test));
                            statSet.TryUpdate("Current2", true, false);
                        }
                        break;

                    case "Power":
                        {
                            _UpdateLiveStatusPowerLoad(typeData.GetPower(test));
                            statSet.TryUpdate("Power", true, false);
                        }
                        break;

                    case "MaxPower":
                        {
                            _UpdateMaxPowerStatus(typeData.GetMaxPower(test));
                            statSet.TryUpdate("MaxPower", true, false);
                        }
                        break;

                    case "AmpsAtMaxPower":
                        {
                            _UpdateAmpsAtMaxPowerStatus(typeData.GetAmpsAtMaxPower(test));
                            statSet.TryUpdate("AmpsAtMaxPower", true, false);
                        }
                        break;

                    // Names with no case are logged as errors and leave every field as it was.
                    default:
                        {
                            Program.g_Logger.Write(ErrorLevel.ERROR, "Invalid statistic attempted to be added to stat box.", false, false);
                        }
                        break;
                }

            }

            // Every known statistic left false is cleared by passing null to its update method.
            foreach (KeyValuePair<string, bool> kvp in statSet)
            {
                bool value = true;
                // Reads the current flag by key; with this dictionary the value matches kvp.Value.
                statSet.TryGetValue(kvp.Key, out value);

                if (value == false)
                {
                    switch (kvp.Key)
                    {
                        case "Current":
                            _UpdateLiveStatusCurrentLoad(null);
                            break;

                        case "Current2":
                            _UpdateStatusCurrent2Load(null);
                            break;

                        case "Power":
                            _UpdateLiveStatusPowerLoad(null);
                            break;

                        case "MaxPower":
                            _UpdateMaxPowerStatus(null);
                            break;

                        case "AmpsAtMaxPower":
                            _UpdateAmpsAtMaxPowerStatus(null);
                            break;

                        // Keys seeded above that have no clearing case end up here and are logged
                        // instead of being cleared.
                        default: 
                            {
                                Program.g_Logger.Write(ErrorLevel.ERROR, "Invalid statistic attempted to be cleared", false, false);
                            }
                            break;
                    }
                }
            }
        }
    }
}
