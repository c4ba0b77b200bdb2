/*
 * Maps the application's forms to topics in a compiled HTML Help file that sits beside the
 * executable, and opens that file through the Windows Forms Help class. The constructor fixes the
 * file path once, and each show method reuses it. A caller can pass a topic string itself, or pass
 * a navigator such as the contents or index. It can also hand over a control and let the class
 * pick a topic from the form's type and, for the new-test form, from the kind of test data that
 * form holds.
 */
using System.Windows.Forms;
using System.IO;
namespace IXMENEX
{
    /// <summary>
    /// Holds no state besides the help file path, so one instance can serve any number of forms.
    /// </summary>
    class CBAHelp
    {
        #region Constants

        /// <summary>
        /// Topic identifiers kept as strings; the form-based overload sends them as topic IDs, so
        /// each value has to match an ID defined inside the help file.
        /// </summary>
        public const string CBAChargerInterface = "26";
        public const string CBATestingFromScript = "27";
        public const string ChargeDischarge = "28";
        public const string ChargeMonitorTest = "29";
        public const string ConstantPowerTest = "30";
        public const string ConstantResistance = "31";
        public const string DischargeTest = "32";
        public const string DutyCycleTest = "33";
        public const string ExtendedFeatures = "34";
        public const string FirmwareUpdates = "35";
        public const string GettingStarted = "36";
        public const string Introduction = "37";
        public const string Licensing = "38";
        public const string MultiCBASetupAndOperation = "39";
        public const string MultipleDischargeTest = "40";
        public const string PowerProfileTest = "41";
        public const string ProgramFeatures = "42";
        public const string Safety = "43";
        public const string SavingAndPrinting = "44";
        public const string Support = "45";
        public const string SystemRequirements = "46";
        public const string TemperatureProbeOption = "47";
        public const string TestConfiguration = "48";
        public const string TestExample = "49";
        public const string Troubleshooting = "50";
        public const string MissionProfile = "51";
        public const string TimedDischarge = "52";
        public const string DynamicTest = "53";
        #endregion
        private readonly string _path;
        public CBAHelp()
        {
            // The path is built from the executable's folder rather than the working directory, so
            // the help file is found however the program was started.
            _path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "VELVATIX.chm");
        }

        /// <summary>
        /// Passes the caller's string with HelpNavigator.Topic, which treats it as a topic name
        /// within the file rather than as one of the numeric IDs above.
        /// </summary>
        public void ShowTopic(Control parent, string topic)
        {
            Help.ShowHelp(parent, _path, HelpNavigator.Topic, topic);
        }

        public void ShowTopic(Control parent)
        {
            string topic = "";
            Form parentForm = parent as Form;

            // Only forms get help; a non-form control, or null, returns here without opening the
            // file.
            if (parentForm == null)
                return;

            // Checks run top to bottom and the first matching form type wins; several unrelated
            // forms share one general topic.
            if (parentForm is frmCalibrateCurrent)
            {
                topic = ProgramFeatures;
            }
            else if (parentForm is frmCalibrateTemp)
            {
                topic = ProgramFeatures;
            }
            else if (parentForm is frmCalibrateVoltage)
            {
                topic = ExtendedFeatures;
            }
            else if (parentForm is FrmChartProperties)
            {
                topic = TestConfiguration;
            }
            else if (parentForm is frmLicenseKeys)
            {
                topic = Licensing;
            }
            else if (parentForm is FrmMain)
            {
                topic = ProgramFeatures;
            }
            else if (parentForm is frmNewKey)
            {
                topic = Licensing;
            }
            else if (parentForm is frmNewTest)
            {
                // The MinTime check has to come before the plain discharge check. Discharge data
                // with MinTime 5 selects MissionProfile, while MinTime 0 falls through to
                // DischargeTest.
                if(((frmNewTest)parent).TestTypeData is TestInfo.DischargeTestTypeData &&
                    ((TestInfo.DischargeTestTypeData)(((frmNewTest)parent).TestTypeData)).MinTime != 0 )
                {
                    topic = MissionProfile;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.DischargeTestTypeData)
                {
                    topic = DischargeTest;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.ChargeMonitorTestTypeData)
                {
                    topic = ChargeMonitorTest;

                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.PowerProfileTestTypeData)
                {
                    topic = PowerProfileTest;
                }
                else if (((frmNewTest) parent).TestTypeData is TestInfo.ChargeDischargeTestTypeData)
                {
                    topic = ChargeDischarge;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.ConstantPowerTestTypeData)
                {
                    topic = ConstantPowerTest;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.ConstantResistanceTestTypeData)
                {
                    topic = ConstantResistance;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.DutyCycleTestTypeData)
                {
                    topic = DutyCycleTest;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.MultipleDischargeTestTypeData)
                {
                    topic = MultipleDischargeTest;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.TimedDischargeTestTypeData)
                {
                    topic = TimedDischarge;
                }
                else if (((frmNewTest)parent).TestTypeData is TestInfo.DynamicTestTypeData)
                {
                    topic = DynamicTest;
                }
            }
            else if (parentForm is frmNewTestPrompt)
            {
                topic = TestConfiguration;
            }
            else if (parentForm is frmNoteProperties)
            {
                topic = ExtendedFeatures;
            }
            else if (parentForm is frmPrefs)
            {
                topic = ExtendedFeatures;
            }
            else if (parentForm is frmPrintLabels)
            {
                topic = SavingAndPrinting;
            }
            else if (parentForm is frmSelectEngine)
            {
                topic = ProgramFeatures;
            }
            else if (parentForm is frmTestStopped)
            {
                topic = ProgramFeatures;
            }

            else if (parentForm is frmUpdateChooseFile)
            {
                topic = FirmwareUpdates;
            }
            else if (parentForm is frmUpdateProfile)
            {
                topic = TestConfiguration;
            }
            // Reached for every form, matched or not. A form whose type, or whose test data,
            // matched no branch still opens the file with the topic value it started with.
            Help.ShowHelp(parent, _path, HelpNavigator.TopicId, topic);
        }

        /// <summary>
        /// Opens the same file with a navigator alone, for entry points such as the contents, index
        /// or search that need no topic.
        /// </summary>
        public void ShowHelp(Control parent, HelpNavigator nav)
        {
            Help.ShowHelp(parent, _path, nav);
        }
    }
    }
