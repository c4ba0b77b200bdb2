/*
 * Fills the new-test and test-properties dialog with its combo-box choices and default values,
 * then sets which controls can be used. The method first builds lists used in both modes:
 * profiles, battery types, graph axes for each test type, and locally attached chargers. It then
 * branches. When an engine is present and no existing test is attached (m_TestInfo is null), it
 * sets up a new test: test types allowed by the engine and licence, defaults, and the last used
 * profile, battery type and test type. Otherwise it loads every field from m_TestInfo for the
 * test-properties view. A final block gates most editing controls on an attached engine outside
 * properties mode (bSetEditState) and on the parent document not running a test (bSetTestState).
 * Every list fill is wrapped in BeginUpdate/EndUpdate inside try/finally, so the control resumes
 * drawing even when filling throws.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using C1.Win.C1Chart;
using C1.Win.C1Input;
using System.Threading;
using C1.Win.C1Ribbon;

namespace IXMENEX
{
    internal partial class frmNewTest : frmOKCancelApplyBase
    {
        /// <summary>
        /// Takes no arguments and reads all of its input from fields (m_NullableEngine, m_TestInfo,
        /// m_TestTypeData, m_Parent, the m_b* flags) and from Program-wide state. Later steps read
        /// control state written by earlier ones, such as item counts, Enabled flags and
        /// SelectedItem, so reordering the blocks changes the outcome.
        /// </summary>
        protected override void OnPopulateForm()
        {
            // Populate Profile drop down
            cboProfile.BeginUpdate();
            // The finally below pairs EndUpdate with the BeginUpdate above, so an exception while
            // listing profiles still lets the combo repaint.
            try
            {
                // Items are cleared first so that running this method again rebuilds the list
                // instead of appending duplicates.
                cboProfile.Items.Clear();

                // Tracks whether a profile named STR_DEFAULT_PROFILE exists after name cleanup, so
                // that exactly one default entry can be guaranteed.
                bool defaultFound = false;
                // Each profile object from the application settings is added as-is, so the combo
                // shows whatever the TestProfile's string form is and holds the same instances
                // that settings holds.
                foreach (TestProfile testProfile in Program.g_AppSettings.TestProfiles)
                {
                    // Removes every character reported by Path.GetInvalidFileNameChars from the
                    // profile name. This rewrites the Name on the settings object itself, not a
                    // copy shown only in the combo. For example, a name "A|B" becomes "AB".
                    foreach(char c in Path.GetInvalidFileNameChars())
                    {
                        // Contains is checked before Replace so a name with no invalid characters
                        // is not reassigned.
                        if(testProfile.Name.Contains(c.ToString()))
                        {
                            // Replace removes every occurrence of the character, not only the
                            // first.
                            testProfile.Name = testProfile.Name.Replace(c.ToString(), "");
                        }
                    }
                    // Profiles are listed in the order the settings collection enumerates them.
                    // Index 0 used further down refers to the first of these.
                    cboProfile.Items.Add(testProfile);
                    // The comparison uses the cleaned name, so a stored name that only matched the
                    // default after invalid characters were stripped also counts as the default.
                    if (testProfile.Name == STR_DEFAULT_PROFILE)
                        defaultFound = true;
                }
                // When no default profile exists, one is appended to the combo only; it is not
                // written into Program.g_AppSettings.TestProfiles. This guarantees cboProfile has
                // at least one item, so index 0 is always valid later.
                if (!defaultFound)
                    cboProfile.Items.Add(new TestProfile(STR_DEFAULT_PROFILE, false));
            }
            finally
            {
                // Runs whether or not the loop threw, so the combo is never left with drawing
                // suspended.
                cboProfile.EndUpdate();
            }

            // Populate Battery Type drop down
            Battery MyBattery = new Battery(BatteryType.LeadAcid);
            // The Battery instance above exists only to supply display names through GetTypeName;
            // its own type does not affect the list.
            cboBatteryType.BeginUpdate();
            try
            {
                // Cleared before refilling so repeated calls don't duplicate battery types.
                cboBatteryType.Items.Clear();
                // One ComboItem per BatteryType enum value, pairing the enum value with its
                // display name.
                foreach (BatteryType Type in Enum.GetValues(typeof(BatteryType)))
                    cboBatteryType.Items.Add(new ComboItem(Type, MyBattery.GetTypeName(Type)));
                // Sorting is by display text, so item positions don't follow enum order. Code that
                // selects a battery type therefore matches on ComboItem.Value rather than using an
                // index.
                cboBatteryType.Sorted = true;
            }
            finally
            {
                // Pairs with BeginUpdate on cboBatteryType above.
                cboBatteryType.EndUpdate();
            }

            // Mission profile graph axis choices. Their order fixes the index meaning: 0 Minutes,
            // 1 Seconds, 2 AmpHrs.
            cboMissionProfileGraph.BeginUpdate();
            try
            {
                // Cleared first so that repeated population starts from an empty list.
                cboMissionProfileGraph.Items.Clear();
                cboMissionProfileGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                cboMissionProfileGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                cboMissionProfileGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                // Index 0 selects Minutes as the default axis. A stored test overrides this later
                // through SelectComboItem.
                cboMissionProfileGraph.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboMissionProfileGraph above.
                cboMissionProfileGraph.EndUpdate();
            }

            // Pass threshold units for mission profile tests, carried as ParamType values inside
            // each ComboItem.
            cboMissionThresholdType.BeginUpdate();
            try
            {
                // Cleared first to avoid duplicate entries on re-population.
                cboMissionThresholdType.Items.Clear();
                // Index 0, Percentage, is the default selected below.
                cboMissionThresholdType.Items.Add(new ComboItem(ParamType.Percentage, "Percent"));
                cboMissionThresholdType.Items.Add(new ComboItem(ParamType.MinAh, "Min AmpHrs"));
                cboMissionThresholdType.Items.Add(new ComboItem(ParamType.MinWattHrs, "Min WattHrs"));
                // Defaults to Percent; nothing later in this method changes this selection.
                cboMissionThresholdType.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboMissionThresholdType above.
                cboMissionThresholdType.EndUpdate();
            }

            // Discharge Only
            chkDischargeGraphTemp.Enabled = m_NullableEngine != null && Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();

            // Charge monitor graph axes, in the same order as the mission profile list: Minutes,
            // Seconds, AmpHrs.
            cboChargeMonitorGraph.BeginUpdate();
            try
            {
                // Cleared first so re-population does not duplicate.
                cboChargeMonitorGraph.Items.Clear();
                cboChargeMonitorGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                cboChargeMonitorGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                cboChargeMonitorGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                // Minutes is the default until an existing ChargeMonitor test selects its stored
                // axis.
                cboChargeMonitorGraph.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboChargeMonitorGraph above.
                cboChargeMonitorGraph.EndUpdate();
            }

            // Charge Monitor Only
            cboChargeMonitorCharger.BeginUpdate();
            // Charger list for charge monitoring. Entries are built from the chargers in
            // Program.Chargers that match configured names.
            try
            {
                // Cleared so stale chargers from an earlier population are dropped.
                cboChargeMonitorCharger.Items.Clear();
                // Walks every known charger by index. Those with a ParentPanel are skipped by the
                // check below.
                for (int i=0; i<Program.Chargers.Count; i++)
                {
                    // Do not include Remotely attached chargers to the Analyzer
                    if ( Program.Chargers[i].ParentPanel == null)
                    {
                        
                        // Find the DeviceName string for this charger in the configured DeviceNames...
                        foreach (DeviceName deviceName in Program.DeviceNames)
                        {
                            // A charger is listed only when a ChargerName entry has the same
                            // serial, and it is shown under that configured name. A charger with
                            // no matching name is omitted. One serial matched by two ChargerName
                            // entries is added twice.
                            if (deviceName is ChargerName
                                && deviceName.Serial == Program.Chargers[i].SerialNumber)
                            {
                                // The ComboItem keeps the charger object itself as its value, with
                                // the configured name as display text.
                                cboChargeMonitorCharger.Items.Add(new ComboItem(Program.Chargers[i], deviceName.Name));
                            }
                        }
                    }
                }
                // Selects the first charger when any exist; with zero chargers, -1 leaves nothing
                // selected.
                cboChargeMonitorCharger.SelectedIndex = (cboChargeMonitorCharger.Items.Count >= 1 ? 0 : -1);
                // With no chargers the combo is disabled. Further down, the Allow Charge checkbox
                // copies this Enabled state.
                cboChargeMonitorCharger.Enabled = cboChargeMonitorCharger.Items.Count >= 1;
                // lblCharger is assigned again from the Charge/Discharge charger count further
                // down. That list is built with the same filter, so both counts agree.
                lblCharger.Visible = cboChargeMonitorCharger.Items.Count >= 1;
            }
            finally
            {
                // Pairs with BeginUpdate on cboChargeMonitorCharger above.
                cboChargeMonitorCharger.EndUpdate();
            }

            // Graphing temperature needs all three conditions: an engine, an extended licence for
            // it, and a connected temperature probe. The && short-circuit keeps a null engine from
            // being dereferenced.
            chkChargeMonitorGraphTemp.Enabled = m_NullableEngine != null && Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();

            // Charging while monitoring is only offered when a charger can be picked. With zero
            // chargers, both controls stay disabled.
            chkMonitorAllowCharge.Enabled = cboChargeMonitorCharger.Enabled;

            // Update enabled status of the "Allow Charge" option and the options selected icons
            _SetChargeMonitorChargerOptionsVisible(chkMonitorAllowCharge.Checked);

            // Duration value and unit follow their enabling checkbox's current Checked state. For
            // an existing test that state is loaded later in this method.
            updMonitorMaxChargeDur.Enabled = chkMonitorMaxChargeDurEnabled.Checked;
            cboMonitorMaxChargeDurUnit.Enabled = chkMonitorMaxChargeDurEnabled.Checked;

            // Cutoff current entry is usable only while its checkbox is ticked.
            updMonitorCutoffCurrent.Enabled = chkMonitorCutoffCurrentEnabled.Checked;

            // Maximum voltage entry follows its checkbox. Its value is defaulted just below.
            updMonitorStopChargeExceeding.Enabled = chkMonitorStopChargeExceeding.Checked;

            // Set default to 2x nominal
            if (m_NullableEngine == null)
                updMonitorStopChargeExceeding.Value = 99;
            else
                SetUpDownValue(updMonitorStopChargeExceeding, (decimal)(m_NullableEngine.AvgVoltage * 2.0));

            // Duty Cycle Only
            cboDutyCycleGraph.BeginUpdate();
            // Duty cycle graph axes: 0 AmpHrs, 1 WattHrs, 2 Minutes, 3 Seconds.
            try
            {
                // Cleared first to avoid duplicates on re-population.
                cboDutyCycleGraph.Items.Clear();
                cboDutyCycleGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                cboDutyCycleGraph.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                cboDutyCycleGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                cboDutyCycleGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                // AmpHrs is the default axis until a stored duty cycle test selects another.
                cboDutyCycleGraph.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboDutyCycleGraph above.
                cboDutyCycleGraph.EndUpdate();
            }
            // The maximum cycle count can be edited only when its checkbox is ticked.
            updDutyCycleMaxCycles.Enabled = chkDutyCycleMaxCycles.Checked;

            // Constant Power Only
            cboConstantPowerGraph.BeginUpdate();
            // Constant power graph axes, same order as duty cycle: AmpHrs, WattHrs, Minutes,
            // Seconds.
            try
            {
                // Cleared first to avoid duplicates on re-population.
                cboConstantPowerGraph.Items.Clear();
                cboConstantPowerGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                cboConstantPowerGraph.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                cboConstantPowerGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                cboConstantPowerGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                cboConstantPowerGraph.SelectedIndex = 0;
                // Both the duration value and its unit combo follow the Stop Test After checkbox.
                updConstantPowerStopTestAfter.Enabled = chkConstantPowerStopTestAfter.Checked;
                cboConstantPowerStopTestAfter.Enabled = chkConstantPowerStopTestAfter.Checked;
            }
            finally
            {
                // Pairs with BeginUpdate on cboConstantPowerGraph above.
                cboConstantPowerGraph.EndUpdate();
            }

            // Constant Resistance Only
            cboConstantResistanceGraph.BeginUpdate();
            // Constant resistance graph axes, in the same four-item order as constant power.
            try
            {
                // Cleared first to avoid duplicates on re-population.
                cboConstantResistanceGraph.Items.Clear();
                cboConstantResistanceGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                cboConstantResistanceGraph.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                cboConstantResistanceGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                cboConstantResistanceGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                cboConstantResistanceGraph.SelectedIndex = 0;
                // Duration value and unit follow the Stop Test After checkbox, as for constant
                // power.
                updConstantResistanceStopTestAfter.Enabled = chkConstantResistanceStopTestAfter.Checked;
                cboConstantResistanceStopTestAfter.Enabled = chkConstantResistanceStopTestAfter.Checked;
            }
            finally
            {
                // Pairs with BeginUpdate on cboConstantResistanceGraph above.
                cboConstantResistanceGraph.EndUpdate();
            }

            // Charge/discharge maximum voltage defaults to twice the engine's AvgVoltage; for
            // example, 12.0 gives 24. With no engine, a fixed 99 is used. A stored ChargeDischarge
            // test overwrites this later.
            if (m_NullableEngine == null)
                nUDcdMaxVoltage.Value = 99;
            else
                SetUpDownValue(nUDcdMaxVoltage, (decimal)(m_NullableEngine.AvgVoltage * 2.0));

            // Charge Discharge Only
            cbocdCharger.BeginUpdate();
            // Charger list for charge/discharge tests, built with the same ParentPanel and
            // ChargerName rules as the charge monitor list above.
            try
            {
                // Cleared so chargers from an earlier population are not kept.
                cbocdCharger.Items.Clear();
                // Indexes into Program.Chargers. Chargers with a ParentPanel are skipped by the
                // check below.
                for (int i = 0; i < Program.Chargers.Count; i++)
                {
                    // Do not include Remotely attached chargers to the Analyzer
                    if (Program.Chargers[i].ParentPanel == null)
                    {
                        
                        // Find the DeviceName string for this charger in the configured DeviceNames...
                        foreach (DeviceName deviceName in Program.DeviceNames)
                        {
                            // Only ChargerName entries whose Serial equals the charger's
                            // SerialNumber produce an item, shown under the configured name.
                            if (deviceName is ChargerName
                                && deviceName.Serial == Program.Chargers[i].SerialNumber)
                            {
                                // The item value is the charger object, so the selected item
                                // yields the charger directly.
                                cbocdCharger.Items.Add(new ComboItem(Program.Chargers[i], deviceName.Name));
                            }
                        }
                    }
                }
                // First charger selected when available; otherwise -1, meaning no selection.
                cbocdCharger.SelectedIndex = (cbocdCharger.Items.Count >= 1 ? 0 : -1);
                // This combo is hidden rather than disabled when empty, unlike the charge monitor
                // combo.
                cbocdCharger.Visible = cbocdCharger.Items.Count >= 1;
                // This is the final assignment to lblCharger in this method, so the
                // charge/discharge count decides its visibility.
                lblCharger.Visible = cbocdCharger.Items.Count >= 1;
                // Temperature graphing for charge/discharge needs an engine, an extended licence
                // and a connected probe. Its Enabled value is later ANDed with bSetEditState.
                if (m_NullableEngine == null)
                    chkCDGraphTemp.Enabled = false;
                else
                    chkCDGraphTemp.Enabled = Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();
            }
            finally
            {
                // Pairs with BeginUpdate on cbocdCharger above.
                cbocdCharger.EndUpdate();
            }

            // Quick Test Only
            cboqtGraphType.BeginUpdate();
            // Quick test graph choices pair a GraphType with a descriptive axis label.
            try
            {
                // Cleared first so the quick test list starts empty.
                cboqtGraphType.Items.Clear();
                cboqtGraphType.Items.Add(new ComboItem(GraphType.Amps, "Voltage vs. Current"));
                cboqtGraphType.Items.Add(new ComboItem(GraphType.Volts, "Voltage vs. Power"));
                cboqtGraphType.Items.Add(new ComboItem(GraphType.Watts, "Power vs. Current"));
                // Index 0 selects the first choice.
                cboqtGraphType.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboqtGraphType above.
                cboqtGraphType.EndUpdate();
            }

            // Power Profile Only
            cboppGraphType.BeginUpdate();
            // Power profile graphs: index 0 Amps, index 1 Watts, with y/x roles spelled out in the
            // labels.
            try
            {
                // Cleared first to avoid duplicates on re-population.
                cboppGraphType.Items.Clear();
                cboppGraphType.Items.Add(new ComboItem(GraphType.Amps, "Voltage(y) vs. Current(x)"));
                cboppGraphType.Items.Add(new ComboItem(GraphType.Watts, "Power(y) vs. Current(x)"));
                // The Amps graph is selected by default.
                cboppGraphType.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboppGraphType above.
                cboppGraphType.EndUpdate();
            }

            // Dynamic Only
            cboDynGraphType.BeginUpdate();
            // Dynamic test graph axes, in the same four-item order as duty cycle.
            try
            {
                // Cleared first to avoid duplicates on re-population.
                cboDynGraphType.Items.Clear();
                cboDynGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                cboDynGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                cboDynGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                cboDynGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                // AmpHrs is the default until a stored dynamic test selects its own axis.
                cboDynGraphType.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboDynGraphType above.
                cboDynGraphType.EndUpdate();
            }

            // Dynamic load kinds. Enabling this combo further down also depends on the engine's
            // OperatingMode.
            cboDynLoadType.BeginUpdate();
            try
            {
                // Cleared first to avoid duplicates on re-population.
                cboDynLoadType.Items.Clear();
                cboDynLoadType.Items.Add(new ComboItem(ParamType.Current, "Current"));
                cboDynLoadType.Items.Add(new ComboItem(ParamType.Power, "Power"));
                cboDynLoadType.Items.Add(new ComboItem(ParamType.Resistance, "Resistance"));
                // Current is the default load kind.
                cboDynLoadType.SelectedIndex = 0;
            }
            finally
            {
                // Pairs with BeginUpdate on cboDynLoadType above.
                cboDynLoadType.EndUpdate();
            }

            // Newly Created Tests ONLY From here and down
            if (m_NullableEngine != null && m_TestInfo == null)
            {
                // A new test is being created (not a test profile)
                m_TestTypeSelector.BeginUpdate();
                // Suspends selector redraw while the permitted test types are switched off and
                // selectively back on.
                try
                {
                    // Defaults the sample rate to the string CBAEngine produces for 1 second. The
                    // selection takes effect only if the combo holds an equal string.
                    cboSampleRate.SelectedItem = CBAEngine.SampleRateSecondsToString(1);

                    // start with everything disabled
                    m_TestTypeSelector.DisableAllTestTypes();
                    // re-enable the ones we support
                    m_TestTypeSelector.EnableTestType(TestType.MissionProfile);
                    // Discharge and charge monitor, like mission profile, are enabled for every
                    // engine in the new-test path.
                    m_TestTypeSelector.EnableTestType(TestType.Discharge);
                    // ChargeMonitor is enabled without checking whether any charger was listed
                    // above.
                    m_TestTypeSelector.EnableTestType(TestType.ChargeMonitor);
                    // Timed discharge needs both conditions: an MPUSB or AMP2PC engine and an
                    // extended licence for that engine.
                    if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
                    {
                        if ( Program.ExtendedAllowed(m_NullableEngine))
                        {
                            // Only MPUSB and AMP2PC support Timed Discharge
                            // and only with an Extended License
                            m_TestTypeSelector.EnableTestType(TestType.TimedDischarge);
                        }
                    }
                    // PowerProfile and Dynamic depend only on the engine being MPUSB or AMP2PC,
                    // with no licence check.
                    if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
                    {
                        m_TestTypeSelector.EnableTestType(TestType.PowerProfile);
                        m_TestTypeSelector.EnableTestType(TestType.Dynamic);
                    }

                    // Compares enum members by their underlying numeric order, so every OpMode
                    // declared at or above FastTests unlocks these two test types.
                    if (m_NullableEngine.OperatingMode >= OpMode.FastTests)
                    {
                        m_TestTypeSelector.EnableTestType(TestType.DutyCycle);
                        m_TestTypeSelector.EnableTestType(TestType.MultipleDischarge);
                    }
                    // These three test types require an extended licence for the current engine.
                    if (Program.ExtendedAllowed(m_NullableEngine))
                    {
                        m_TestTypeSelector.EnableTestType(TestType.ConstantPower);
                        m_TestTypeSelector.EnableTestType(TestType.ConstantResistance);
                        m_TestTypeSelector.EnableTestType(TestType.InternalResistance);
                    }
                    // Charge/discharge needs an MPUSB or AMP2PC engine and at least one device
                    // reported by ChargerIO. A count of 0 leaves it disabled.
                    if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
                    {
                        if (ChargerIO.GetDeviceCount() > 0)
                            m_TestTypeSelector.EnableTestType(TestType.ChargeDischarge);
                    }
                }
                finally
                {
                    // Ends the selector update started before the enable/disable pass.
                    m_TestTypeSelector.EndUpdate();
                }

                // Discharge Only
                cboDischargeGraph.BeginUpdate();
                // Discharge graph axes. The fifth entry, Ragone, exists only under an extended
                // licence, so valid indexes are 0 to 3 or 0 to 4 depending on the licence.
                try
                {
                    // Cleared first to avoid duplicates on re-population.
                    cboDischargeGraph.Items.Clear();
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Ragone is added only with an extended licence for the current engine.
                    if (Program.ExtendedAllowed(m_NullableEngine))
                        cboDischargeGraph.Items.Add(new ComboItem(GraphType.Ragone, "Ragone"));
                    // AmpHrs is the default discharge axis.
                    cboDischargeGraph.SelectedIndex = 0;
                }
                finally
                {
                    // Pairs with BeginUpdate on cboDischargeGraph above.
                    cboDischargeGraph.EndUpdate();
                }

                // Multiple Discharge ---------------------------------
                cboMDGraphType.BeginUpdate();
                // Multiple discharge graph axes, four items, AmpHrs first.
                try
                {
                    // Cleared first to avoid duplicates on re-population.
                    cboMDGraphType.Items.Clear();
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // AmpHrs is the default for new multiple discharge tests.
                    cboMDGraphType.SelectedIndex = 0;
                }
                finally
                {
                    // Pairs with BeginUpdate on cboMDGraphType above.
                    cboMDGraphType.EndUpdate();
                }

                // Timed Discharge ----------------------------------------
                cboTDGraphType.BeginUpdate();
                // Captures the current selection before the list is cleared, so a previously
                // chosen axis survives a re-population. On the first population this is -1.
                int x = cboTDGraphType.SelectedIndex;
                try
                {
                    // Cleared first; the index saved just above is restored below.
                    cboTDGraphType.Items.Clear();
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Restores the saved index. -1, meaning nothing selected yet, falls back to 0
                    // (AmpHrs); a saved 3 keeps Seconds.
                    cboTDGraphType.SelectedIndex = (x >= 0 ? x : 0);

                }
                finally
                {
                    // Pairs with BeginUpdate on cboTDGraphType above.
                    cboTDGraphType.EndUpdate();
                }

                // Duty Cycle Only
                cboDutyCycleType.BeginUpdate();
                // Duty Cycle Only
                try
                {
                    // Duty cycle load kinds. Current is always available; Resistance and Power are
                    // added only for MPUSB engines with an extended licence.
                    cboDutyCycleType.Items.Clear();
                    // Current is always present at index 0.
                    cboDutyCycleType.Items.Add(new ComboItem(ParamType.Current, "Current"));
                    // AMP2PC engines don't qualify here, even though they unlock other test types
                    // above.
                    if (m_NullableEngine is EngineMPUSB && Program.ExtendedAllowed(m_NullableEngine))
                    {
                        cboDutyCycleType.Items.Add(new ComboItem(ParamType.Resistance, "Resistance"));
                        cboDutyCycleType.Items.Add(new ComboItem(ParamType.Power, "Power"));
                    }
                    // Index 0, Current, exists in every case, so this selection is always valid.
                    cboDutyCycleType.SelectedIndex = 0;
                }
                finally
                {
                    // Pairs with BeginUpdate on cboDutyCycleType above.
                    cboDutyCycleType.EndUpdate();
                }

                // Charge Discharge ------------------------------------------
                cbocdGraphType.BeginUpdate();
                // Both charge/discharge combos are suspended together and resumed together in the
                // finally below.
                cbocdFirst.BeginUpdate();
                // Both previous selections are saved before clearing, so a re-population keeps the
                // user's choices; -1 on first use.
                int y = cbocdFirst.SelectedIndex;
                // Saved graph index for charge/discharge; -1 triggers the default below.
                int z = cbocdGraphType.SelectedIndex;
                try 
                {
                    // Cleared first; the saved index is restored in the finally below.
                    cbocdFirst.Items.Clear();
                    // Each phase item carries the ChargeDischargeTestTypeData.Phase value for
                    // which phase runs first.
                    cbocdFirst.Items.Add(new ComboItem(TestInfo.ChargeDischargeTestTypeData.Phase.Discharge, "Discharge"));
                    cbocdFirst.Items.Add(new ComboItem(TestInfo.ChargeDischargeTestTypeData.Phase.Charge, "Charge"));

                    // Charge/discharge graph axes; Ragone is fifth when licensed.
                    cbocdGraphType.Items.Clear();
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Same licence gate for Ragone as the discharge graph.
                    if (Program.ExtendedAllowed(m_NullableEngine))
                        cbocdGraphType.Items.Add(new ComboItem(GraphType.Ragone, "Ragone"));
                    // With no prior selection the default is index 2, Minutes. A saved index is
                    // restored unchanged.
                    cbocdGraphType.SelectedIndex = (z >= 0 ? z : 2);
                
                }
                finally
                {
                    // Done in finally so the first-phase selection and a cycle count of 1 are
                    // applied even if filling the graph list failed. A missing prior selection
                    // defaults to Discharge (index 0).
                    cbocdFirst.SelectedIndex = (y >= 0 ? y : 0);
                    // Every new-test population resets the cycle count to 1.
                    nUDcdCycle.Value = 1;
                    // Ends both updates in the reverse of their start order.
                    cbocdFirst.EndUpdate();
                    cbocdGraphType.EndUpdate();
                }

                // Quick Test -----------------------------------------
                cboqtGraphType.BeginUpdate();
                // Quick test graph axes for a new test: four time and energy items, AmpHrs first.
                try 
                {
                    // Clearing here discards every item the combo held before.
                    cboqtGraphType.Items.Clear();
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // AmpHrs is the default for a new quick test.
                    cboqtGraphType.SelectedIndex = 0;
                
                }
                finally
                {
                    // Pairs with BeginUpdate on cboqtGraphType above.
                    cboqtGraphType.EndUpdate();
                }

                // The title names the engine. Both Extended and Multi licence keys append "
                // (Extended)"; any other key type leaves the bare title.
                string title = "New Test - " + m_NullableEngine.Name;
                //If extended license, inform the user
                switch (m_NullableEngine.KeyType)
                {
                    // Extended and Multi keys get the same suffix.
                    case LicenseKeyType.Extended:
                        title += " (Extended)";
                        break;
                    case LicenseKeyType.Multi:
                        title += " (Extended)";
                        break;
                }
                // The finished title is applied once, after the suffix decision.
                this.Text = title;

                // In new-test mode Start is the action. The properties branch disables Start and
                // uses OK instead.
                btnStart.Enabled = true;
                cboProfile.Enabled = true;
                // Deleting profiles is only offered when the application settings are writeable.
                btnDelete.Enabled = Program.g_AppSettings.isWriteable ? true : false;
                // Pressing Enter triggers Start in this mode.
                AcceptButton = btnStart;

                // Set values to defaults
                txtTestName.Text = String.Format("Test_{0}", 1);
                // Runs after the base name Test_1 is placed in the text box.
                _UpdateTestNameIfDuplicate();
                // The file name comes from the parent document. GetFileNameWithoutExtension drops
                // directory and extension, so "run.dat" shows as "run", and a null Filename yields
                // null text.
                Filename = m_Parent.Filename;
                txtFileName.Text = Path.GetFileNameWithoutExtension(Filename);
                // The file name can be edited only when a new test file is being made. The Choose
                // File button follows the same flag.
                txtFileName.Enabled = m_bIsNewTestFile;
                // With no parent file name, the box is read-only regardless of the Enabled state
                // above.
                txtFileName.ReadOnly = Filename == null;
                // Choose File follows the text box's Enabled state.
                btnChooseFile.Enabled = txtFileName.Enabled;
                // Weight, age, manufacturer and notes start empty or zero for every new test.
                udBatteryWeight.Value = 0;
                udBatteryAge.Value = 0;
                txtBatteryManufacturer.Text = "";
                txtBatteryNotes.Text = "";

                // The object created here is only a placeholder. As an out argument it is always
                // replaced by whatever TryGetValue assigns.
                TestProfile lastSelectedProfile = new TestProfile();
                // Looks up the profile stored under the last-used key in settings.
                Program.g_AppSettings.TestProfiles.TryGetValue(Program.g_AppSettings.LastTestProfile, out lastSelectedProfile);
                
                // A found profile is selected by IndexOf, which gives -1 when that instance isn't
                // in the combo, leaving nothing selected.
                if (lastSelectedProfile != null)
                {
                    // IndexOf matches the instance held by settings, which is the same object
                    // added to the combo at the top of this method.
                    cboProfile.SelectedIndex = cboProfile.Items.IndexOf(lastSelectedProfile);
                }
                else
                {
                    // Falls back to the first profile. Index 0 always exists because a default
                    // profile is appended whenever none was found.
                    cboProfile.SelectedIndex = 0;
                }

                // A failure while restoring the last battery type is logged and the form continues
                // loading.
                try
                {
                    // Searches by enum value because the list is sorted by text.
                    foreach (ComboItem ci in cboBatteryType.Items)
                    {
                        // Unboxes each item's Value as BatteryType and compares it with the last
                        // battery type saved in settings.
                        if ((BatteryType)ci.Value == Program.g_AppSettings.LastBatteryType)
                        {
                            // Only the first match is selected; break stops the search there.
                            cboBatteryType.SelectedItem = ci;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged at ERROR level with the full exception text.
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
                }

                // Chooses which test type the selector shows. Any exception is logged instead of
                // aborting the dialog.
                try
                {
                    // Uses the type from the current type data when present, otherwise the last
                    // type saved in settings.
                    TestType type = m_TestTypeData != null ? m_TestTypeData.Type : Program.g_AppSettings.LastTestType;
                    //Force Updates of Test Info
                    if (type == TestType.Discharge
                        && m_TestTypeData != null)
                    {
                                
                        // Mission profile and internal resistance tests are stored as Discharge
                        // data with a flag set, so the flags decide what the selector shows.
                        TestInfo.DischargeTestTypeData d = m_TestTypeData as TestInfo.DischargeTestTypeData;
                        // The mission profile flag is checked first, so when both flags are set,
                        // MissionProfile wins.
                        if (d.IsMissionProfileTest)
                        {
                            // Mission profile tests are shown under their own selector entry even
                            // though the stored type is Discharge.
                            type = TestType.MissionProfile;
                        }
                        else if (d.IsInternalResistanceTest)
                        {
                            // Do not treat this as a normal Discharge test.
                            type = TestType.InternalResistance;
                        }
                    }
                    if (m_NullableEngine != null)
                    {
                        // Recomputes which test types the selector allows before one is selected.
                        enableValidTestTypes();
                    }

                    // Requests the chosen type with MissionProfile as the alternative, and passes
                    // the inverse of the new-file flag.
                    m_TestTypeSelector.SelectTestTypeOr(type, TestType.MissionProfile, !m_bIsNewTestFile);
                }
                catch (Exception ex)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
                }
                // Called with false in both the new-test and the properties branch.
                BlankTestNameEditField(false);

                // Force some amp controls to return false so they dont skew the UI settings.
                rad8000Watt.Enabled = false;
                // Same unconditional disable for the 12000 watt option.
                rad12000Watt.Enabled = false;
                // Same unconditional disable for the 16000 watt option.
                rad16000Watt.Enabled = false;

                // The whole amplifier group is disabled for AMP2PC engines and enabled for any
                // other engine.
                if (_IsAMP2PC())
                {
                    // AMP2PC branch: the amplifier group is locked.
                    grpAmplifier.Enabled = false;
                }
                else
                {
                    // Any other engine: the amplifier group can be edited.
                    grpAmplifier.Enabled = true;
                }

                // Restores the last used power amplifier type from settings. Failures are logged
                // and don't stop population.
                try
                {
                    // Applies the power amp type saved in settings to the form's amplifier
                    // controls.
                    FormUpdatePowerAmp(Program.g_AppSettings.LastPowerAmpType);
                }
                catch (Exception ex)
                {
                    // Logged at ERROR level with the full exception text.
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
                }
            } // End of New Test
            else
            {
                /**********************************************************************
                 * Existing Tests From Here On
                 **********************************************************************/
                m_TestTypeSelector.BeginUpdate();
                // Properties mode: every test type is enabled so that any stored test's type can
                // be shown.
                try
                {
                    // start with everything disabled
                    m_TestTypeSelector.DisableAllTestTypes();
                    // then enable them all because this is a test properties dialog
                    m_TestTypeSelector.EnableAllTestTypes();
                }
                finally
                {
                    // Ends the selector update started before enabling all types.
                    m_TestTypeSelector.EndUpdate();
                }

                // Discharge Only
                cboDischargeGraph.BeginUpdate();
                // Properties mode lists Ragone unconditionally, so a stored Ragone axis can always
                // be displayed whatever the licence.
                try
                {
                    // Cleared first to avoid duplicates on re-population.
                    cboDischargeGraph.Items.Clear();
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Ragone sits at index 4.
                    cboDischargeGraph.Items.Add(new ComboItem(GraphType.Ragone, "Ragone"));
                    // Default until the stored test's graph type is selected in the switch below.
                    cboDischargeGraph.SelectedIndex = 0;
                }
                finally
                {
                    // Pairs with BeginUpdate on cboDischargeGraph above.
                    cboDischargeGraph.EndUpdate();
                }

                // Multiple Discharge ---------------------------------
                cboMDGraphType.BeginUpdate();
                // Same four multiple discharge axes as the new-test branch.
                try
                {
                    // Cleared first to avoid duplicates on re-population.
                    cboMDGraphType.Items.Clear();
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboMDGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Default until the switch below selects the stored axis.
                    cboMDGraphType.SelectedIndex = 0;
                }
                finally
                {
                    // Pairs with BeginUpdate on cboMDGraphType above.
                    cboMDGraphType.EndUpdate();
                }

                // Timed Discharge ----------------------------------------
                cboTDGraphType.BeginUpdate();
                // Unlike the new-test branch, no prior selection is kept here; the stored test
                // decides the axis.
                try
                {
                    // Cleared first; no earlier index is restored in this branch.
                    cboTDGraphType.Items.Clear();
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboTDGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Reset to AmpHrs before any stored value is applied.
                    cboTDGraphType.SelectedIndex = 0;

                }
                finally
                {
                    // Pairs with BeginUpdate on cboTDGraphType above.
                    cboTDGraphType.EndUpdate();
                }

                // Duty Cycle Only
                cboDutyCycleType.BeginUpdate();
                // All three load kinds are listed whatever the engine, so a stored Resistance or
                // Power load type can always be found.
                try
                {
                    // Cleared first to avoid duplicates on re-population.
                    cboDutyCycleType.Items.Clear();
                    cboDutyCycleType.Items.Add(new ComboItem(ParamType.Current, "Current"));
                    cboDutyCycleType.Items.Add(new ComboItem(ParamType.Resistance, "Resistance"));
                    cboDutyCycleType.Items.Add(new ComboItem(ParamType.Power, "Power"));
                    // Current is the default until a stored duty cycle test overrides it.
                    cboDutyCycleType.SelectedIndex = 0;
                }
                finally
                {
                    // Pairs with BeginUpdate on cboDutyCycleType above.
                    cboDutyCycleType.EndUpdate();
                }

                // Charge Discharge ------------------------------------------
                cbocdGraphType.BeginUpdate();
                // Both combos are suspended together and resumed together in the finally below.
                cbocdFirst.BeginUpdate();
                try
                {
                    // Same two phases as the new-test branch, Discharge first.
                    cbocdFirst.Items.Clear();
                    cbocdFirst.Items.Add(new ComboItem(TestInfo.ChargeDischargeTestTypeData.Phase.Discharge, "Discharge"));
                    cbocdFirst.Items.Add(new ComboItem(TestInfo.ChargeDischargeTestTypeData.Phase.Charge, "Charge"));

                    // Properties mode lists Ragone for charge/discharge without a licence check.
                    cbocdGraphType.Items.Clear();
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Ragone is index 4 for stored tests.
                    cbocdGraphType.Items.Add(new ComboItem(GraphType.Ragone, "Ragone"));
                }
                finally
                {
                    // Defaults to Discharge first with one cycle. The ChargeDischarge case below
                    // overwrites both from the stored test.
                    cbocdFirst.SelectedIndex = 0;
                    // Same cycle reset as the new-test branch.
                    nUDcdCycle.Value = 1;
                    // Ends both updates in the reverse of their start order.
                    cbocdFirst.EndUpdate();
                    cbocdGraphType.EndUpdate();
                }

                // Quick Test -----------------------------------------
                cboqtGraphType.BeginUpdate();
                // Quick test axes for a stored test, same four items as the new-test branch.
                try
                {
                    // Clearing drops whatever the combo held before.
                    cboqtGraphType.Items.Clear();
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.AmpHrs, "AmpHrs"));
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.WattHrs, "WattHrs"));
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.Minutes, "Minutes"));
                    cboqtGraphType.Items.Add(new ComboItem(GraphType.Seconds, "Seconds"));
                    // Overwritten by the stored GraphType in the QuickTest case below.
                    cboqtGraphType.SelectedIndex = 0;

                }
                finally
                {
                    // Pairs with BeginUpdate on cboqtGraphType above.
                    cboqtGraphType.EndUpdate();
                }

                // Set values according to specified test...
                this.Text = String.Format("Test Properties - {0}", m_TestInfo.Name);
                // An existing test can't be started from here; OK becomes the action and the
                // default Enter button.
                btnStart.Enabled = false;
                btnOK.Enabled = true;
                // The profile combo, profile delete and current suggestion are locked because the
                // values come from the stored test.
                cboProfile.Enabled = false;
                btnDelete.Enabled = false;
                btnSuggestCurrent.Enabled = false;
                // Pressing Enter triggers OK in this mode.
                AcceptButton = btnOK;

                // Raised before the battery fields are loaded from the stored test and lowered
                // once they are set. The decrement is guarded so the counter never drops below
                // zero.
                m_CodeUpdating++;
                // Selects the stored battery type by enum value, because list positions follow the
                // sorted text.
                foreach (ComboItem ci in cboBatteryType.Items)
                {
                    // Unboxes each item's Value as BatteryType and compares it with the stored
                    // test's type.
                    if ((BatteryType)ci.Value == m_TestInfo.BatteryType)
                    {
                        // The first match is selected and the loop stops.
                        cboBatteryType.SelectedItem = ci;
                        break;
                    }
                }
                // Capacity, voltage and cells go through SetUpDownValue; weight and age are
                // assigned to Value directly.
                SetUpDownValue(udCapacity, (decimal)m_TestInfo.BatteryCapacity);
                SetUpDownValue(udVoltage, (decimal)m_TestInfo.BatteryVoltage);
                SetUpDownValue(udCells, (decimal)m_TestInfo.BatteryCells);
                // Direct assignment to Value, not through SetUpDownValue.
                udBatteryWeight.Value = (decimal)m_TestInfo.BatteryWeight;
                udBatteryAge.Value = (decimal)m_TestInfo.BatteryAge;
                // Manufacturer and notes are copied verbatim from the stored test.
                txtBatteryManufacturer.Text = m_TestInfo.BatteryManufacturer;
                txtBatteryNotes.Text = m_TestInfo.BatteryNotes;

                // Undoes the increment made before the battery fields were loaded.
                if (m_CodeUpdating > 0)
                    m_CodeUpdating--;

                // The cutoff voltage is set on the m_testCutoff helper rather than on a single
                // control.
                m_testCutoff.Voltage = (decimal)m_TestInfo.TestCutoffVolts;
                // Shows the stored test's name.
                txtTestName.Text = m_TestInfo.Name;

                if (m_NullableEngine != null)
                {
                    // Runs only when an engine is attached, before a test type is selected.
                    enableValidTestTypes();
                }

                // Starts from the stored type and then maps special data classes to their own
                // selector entries.
                TestType typeToUse = m_TestInfo.TypeData.Type;
                // Internal resistance data also rewrites the stored TypeData.Type to
                // InternalResistance. This changes m_TestInfo itself, and it is what lets the
                // switch below reach the InternalResistance case.
                if (m_TestInfo.TypeData is TestInfo.InternalResistanceTestTypeData)
                {
                    typeToUse = TestType.InternalResistance;
                    // Changes m_TestInfo.TypeData itself, not a copy.
                    m_TestInfo.TypeData.Type = TestType.InternalResistance;
                }
                // A Discharge record flagged as mission profile is shown as MissionProfile, but
                // its stored Type is left unchanged.
                if (m_TestInfo.TypeData is TestInfo.DischargeTestTypeData
                    && (m_TestInfo.TypeData as TestInfo.DischargeTestTypeData).IsMissionProfileTest)
                {
                    // Only typeToUse changes here, so the switch below still sees the stored
                    // Discharge type.
                    typeToUse = TestType.MissionProfile;
                }

                // Shows the stored test's type, with MissionProfile as the alternative.
                m_TestTypeSelector.SelectTestTypeOr(typeToUse, TestType.MissionProfile, !m_bIsNewTestFile);

                // The sample rate list holds only the stored test's rate, converted to text.
                // Because that array has a single entry, the common block below disables
                // cboSampleRate.
                string sampleRateStr = CBAEngine.SampleRateSecondsToString(m_TestInfo.SampleRate);
                // A one-element array becomes the DataSource.
                cboSampleRate.DataSource = new string[1] { sampleRateStr };

                // Charge/Discharge sample rate shares same source as Sample Rate
                cbocdSampleRate.DataSource = cbocmSampleRate.DataSource = cboSampleRate.DataSource;

                // Switches on the stored Type, not on typeToUse, so a mission profile stored with
                // Type Discharge runs the Discharge case. Each case casts TypeData to its own
                // class and copies the fields into that test type's controls.
                switch (m_TestInfo.TypeData.Type)
                {
                    case TestType.InternalResistance:
                        // Direct cast to the internal resistance data class.
                        TestInfo.InternalResistanceTestTypeData irData = (TestInfo.InternalResistanceTestTypeData)m_TestInfo.TypeData;                 
                        // Copies the stored two-tier setting to the checkbox.
                        twoTierchkbx.Checked = irData.isTwoTier;
                        // Second-tier current, assigned directly to Value.
                        sndTierAmpDraw.Value = (decimal)irData.secondPhaseCurrent;
                        // Second-tier duration is derived from MinTime. In the second phase it is
                        // MinTime minus firstPhaseTime, otherwise MinTime minus 300. For MinTime
                        // 600 and firstPhaseTime 120 this gives 480 in the second phase and 300
                        // otherwise.
                        sndTierDuration.Value = (decimal)(irData.isInSecondPhase ? irData.MinTime - irData.firstPhaseTime : irData.MinTime - 300);
                        // First-tier current, assigned directly to Value.
                        udInternalResistanceCurrent.Value = (decimal)irData.Current;
                        // First-phase duration. This control is disabled in every mode further
                        // down.
                        udInternalResistanceDuration.Value = (decimal)irData.firstPhaseTime;        
                        break;
                    case TestType.MissionProfile:
                        {
                            // Mission profile data uses the Discharge data class.
                            TestInfo.DischargeTestTypeData tit = (TestInfo.DischargeTestTypeData)m_TestInfo.TypeData;
                            // Average current through SetUpDownValue.
                            SetUpDownValue(udMissionProfileAvgCurrent, (decimal)tit.Current);
                            // Selects the stored axis in the combo filled earlier.
                            SelectComboItem(cboMissionProfileGraph, tit.GraphType);
                            // The two radio buttons mirror one boolean: PassFail true selects
                            // Using Capacity and false selects Using Time.
                            radMissionUsingCapacity.Checked = tit.PassFail;
                            // Always the opposite of the line above, so exactly one radio is
                            // checked.
                            radMissionUsingTime.Checked = !tit.PassFail;
                            // Threshold value through SetUpDownValue.
                            SetUpDownValue(udMissionThreshold, (decimal)tit.Threshold);
                        }
                        break;
                    case TestType.Discharge:
                        {
                            // Direct cast to the Discharge data class.
                            TestInfo.DischargeTestTypeData tit = (TestInfo.DischargeTestTypeData)m_TestInfo.TypeData;
                            // Discharge current through SetUpDownValue.
                            SetUpDownValue(udDischargeTestAmps, (decimal)tit.Current);
                            // Selects the stored axis; Ragone is listed in properties mode.
                            SelectComboItem(cboDischargeGraph, tit.GraphType);
                            // The box is ticked from the stored flag, then Enabled is recomputed
                            // from the engine, licence and probe, so a stored true can end up
                            // shown but greyed out.
                            chkDischargeGraphTemp.Checked = tit.GraphTemp;
                            // Enabled needs an engine, an extended licence and a connected probe;
                            // the && chain stops at a null engine.
                            chkDischargeGraphTemp.Enabled = m_NullableEngine != null && Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();
                            // Recovery flag and duration from the stored test.
                            chkDischargeRecovery.Checked = tit.Recovery;
                            // Recovery duration through SetUpDownValue.
                            SetUpDownValue(udDischargeRecovery, (decimal)tit.RecoveryDur);
                        }
                        break;
                    case TestType.ChargeMonitor:
                        {
                            // Direct cast to the charge monitor data class.
                            TestInfo.ChargeMonitorTestTypeData mit = (TestInfo.ChargeMonitorTestTypeData)m_TestInfo.TypeData;
                            // MaxTime is divided by 3600 before display, so 7200 shows as 2.
                            SetUpDownValue(udChargeMonitorTime, (decimal)mit.MaxTime / (decimal)3600.0);
                            // Selects the stored axis.
                            SelectComboItem(cboChargeMonitorGraph, mit.GraphType);
                            // Stored temperature graph flag.
                            chkChargeMonitorGraphTemp.Checked = mit.GraphTemp;
                            // Stored Allow Charge flag.
                            chkMonitorAllowCharge.Checked = mit.AllowCharge;
                            // Stored flag for the maximum charge duration limit.
                            chkMonitorMaxChargeDurEnabled.Checked = mit.MaxChargeDurEnabled;
                            // The stored unit is looked up only when the limit is enabled and a
                            // unit exists; otherwise index 0. A unit not in the list gives IndexOf
                            // -1, which clears the selection.
                            cboMonitorMaxChargeDurUnit.SelectedIndex = mit.MaxChargeDurEnabled && mit.MaxChargeDurUnit != null ? cboMonitorMaxChargeDurUnit.Items.IndexOf(mit.MaxChargeDurUnit) : 0;
                            // Maximum charge duration through SetUpDownValue.
                            SetUpDownValue(updMonitorMaxChargeDur, (decimal)mit.MaxChargeDur);
                            // Stored cutoff current flag.
                            chkMonitorCutoffCurrentEnabled.Checked = mit.CutoffCurrentEnabled;
                            // The stored maximum voltage replaces the twice-AvgVoltage default set
                            // earlier.
                            SetUpDownValue(updMonitorStopChargeExceeding, (decimal)mit.MaxVoltage);
                            // Stored flag for the maximum voltage limit.
                            chkMonitorStopChargeExceeding.Checked = mit.MaxVoltageEnabled;
                            // Cutoff current goes to the m_testCutoff helper, like the cutoff
                            // voltage above.
                            m_testCutoff.Current = (decimal)mit.CutoffCurrent;
                        }
                        break;
                    case TestType.DutyCycle:
                        {
                            // Direct cast to the duty cycle data class.
                            TestInfo.DutyCycleTestTypeData dcit = (TestInfo.DutyCycleTestTypeData)m_TestInfo.TypeData;
                            // Load type is matched among the three kinds, all listed in properties
                            // mode.
                            SelectComboItem(cboDutyCycleType, dcit.LoadType);
                            // Load value through SetUpDownValue.
                            SetUpDownValue(udDutyCycleLoad, (decimal)dcit.Load);
                            // On and off periods, each through SetUpDownValue.
                            SetUpDownValue(udDutyCyclePeriodOn, (decimal)dcit.PeriodOn);
                            // Off period through SetUpDownValue.
                            SetUpDownValue(udDutyCyclePeriodOff, (decimal)dcit.PeriodOff);
                            // Selects the stored axis.
                            SelectComboItem(cboDutyCycleGraph, dcit.GraphType);
                            // Checked state first, then the cycle count value.
                            chkDutyCycleMaxCycles.Checked = dcit.MaxCyclesEnabled;
                            // Maximum cycles through SetUpDownValue.
                            SetUpDownValue(updDutyCycleMaxCycles, (decimal)dcit.MaxCycles);
                        }
                        break;
                    case TestType.ConstantPower:
                        {
                            // Direct cast to the constant power data class.
                            TestInfo.ConstantPowerTestTypeData cpit = (TestInfo.ConstantPowerTestTypeData)m_TestInfo.TypeData;
                            // Power in watts through SetUpDownValue.
                            SetUpDownValue(udConstantPowerWatts, (decimal)cpit.Power);
                            // Selects the stored axis.
                            SelectComboItem(cboConstantPowerGraph, cpit.GraphType);
                            // Stored flag for the maximum duration limit.
                            chkConstantPowerStopTestAfter.Checked = cpit.MaxDurEnabled;
                            // Same unit rule as charge monitor: stored unit only when enabled and
                            // non-null, else index 0; IndexOf -1 clears the selection.
                            cboConstantPowerStopTestAfter.SelectedIndex = cpit.MaxDurEnabled && cpit.MaxDurUnit != null ? cboConstantPowerStopTestAfter.Items.IndexOf(cpit.MaxDurUnit) : 0;
                            // Maximum duration through SetUpDownValue.
                            SetUpDownValue(updConstantPowerStopTestAfter, (decimal)cpit.MaxDur);
                        }
                        break;
                    case TestType.ConstantResistance:
                        {
                            // Direct cast to the constant resistance data class.
                            TestInfo.ConstantResistanceTestTypeData crit = (TestInfo.ConstantResistanceTestTypeData)m_TestInfo.TypeData;
                            // Resistance through SetUpDownValue.
                            SetUpDownValue(udConstantResistance, (decimal)crit.Resistance);
                            // Selects the stored axis.
                            SelectComboItem(cboConstantResistanceGraph, crit.GraphType);
                            // Stored flag for the maximum duration limit.
                            chkConstantResistanceStopTestAfter.Checked = crit.MaxDurEnabled;
                            // Unit selection follows the same enabled-and-non-null rule as
                            // constant power.
                            cboConstantResistanceStopTestAfter.SelectedIndex = crit.MaxDurEnabled && crit.MaxDurUnit != null ? cboConstantResistanceStopTestAfter.Items.IndexOf(crit.MaxDurUnit) : 0;
                            // Maximum duration through SetUpDownValue.
                            SetUpDownValue(updConstantResistanceStopTestAfter, (decimal)crit.MaxDur);
                        }
                        break;
                    case TestType.ChargeDischarge:
                        {
                            // Direct cast to the charge/discharge data class.
                            TestInfo.ChargeDischargeTestTypeData cdit = (TestInfo.ChargeDischargeTestTypeData)m_TestInfo.TypeData;
                            // Test current through SetUpDownValue.
                            SetUpDownValue(nUDcdTestAmps, (decimal)cdit.Current);
                            // The stored Cycles value is halved for display, so 6 stored cycles
                            // show as 3 and replace the reset value of 1 from above.
                            SetUpDownValue(nUDcdCycle, (decimal)(cdit.Cycles / 2));
                            // Both recovery times through SetUpDownValue.
                            SetUpDownValue(nUDcdRecoveryAfterDischarge, (decimal)cdit.RecoveryAfterDischarge);
                            // Recovery after charge through SetUpDownValue.
                            SetUpDownValue(nUDcdRecoveryAfterCharge, (decimal)cdit.RecoveryAfterCharge);
                            // The stored maximum voltage replaces the twice-AvgVoltage default.
                            SetUpDownValue(nUDcdMaxVoltage, (decimal)cdit.MaxVoltage);
                            // The first phase and the graph axis are matched by value in the lists
                            // built earlier in this branch.
                            SelectComboItem(cbocdFirst, cdit.First);
                            // Selects the stored axis; Ragone is listed in properties mode.
                            SelectComboItem(cbocdGraphType, cdit.GraphType);
                            // Stored temperature graph flag.
                            chkCDGraphTemp.Checked = cdit.GraphTemp;
                            // The stored charge unit is looked up only when the limit is enabled
                            // and a unit exists.
                            if (cdit.MaxChargeEnabled && cdit.MaxChargeUnits != null)
                            {
                                // IndexOf returns -1 for a unit not in the list, which clears the
                                // selection.
                                cboMaxChargeUnits.SelectedIndex = cboMaxChargeUnits.Items.IndexOf(cdit.MaxChargeUnits);
                            }
                            else
                            {
                                // Index 0 when the maximum charge limit is off or has no unit.
                                cboMaxChargeUnits.SelectedIndex = 0;
                            }
                            // Ignore time through SetUpDownValue.
                            SetUpDownValue(nUDcdIgnoreTime, (decimal)cdit.IgnoreTime);
                            // Stored current and voltage graph flags.
                            chkCDGraphCurrent.Checked = cdit.GraphCurrent;
                            // Stored voltage graph flag.
                            chkCDGraphVoltage.Checked = cdit.GraphVoltage;
                            chkCDGraphTemp.Checked = cdit.GraphTemp;
                            // Stored charge-back flags.
                            chkcdChargeBack.Checked = cdit.ChargeBack;
                            chkcdChargeBackFull.Checked = cdit.ChargeBackFull;
                            // This checkbox state is read further down to enable nUDcdMaxCharge.
                            chkcdMaxCharge.Checked = cdit.MaxChargeEnabled;
                            // Assigned directly to Value rather than through SetUpDownValue.
                            nUDcdMaxCharge.Value = (decimal)cdit.MaxCharge;
                            chkcdMinChargeAmps.Checked = cdit.MinChargeAmpsEnabled;
                            // Minimum charge current, assigned directly to Value.
                            nUDcdMinChargeAmps.Value = (decimal)cdit.MinChargeAmps;
                            // Stored maximum discharge time flag; it decides later whether
                            // nUDcdMaxDischargeSeconds is editable.
                            chkcdMaxDischargeTime.Checked = cdit.MaxDischargeTimeEnabled;
                            // The stored MaxDischargeTime is divided by 60 before display, so 300
                            // shows as 5.
                            nUDcdMaxDischargeSeconds.Value = (decimal)cdit.MaxDischargeTime / 60;
                        }
                        break;
                    case TestType.PowerProfile:
                        {
                            // Direct cast to the power profile data class.
                            TestInfo.PowerProfileTestTypeData ppit = (TestInfo.PowerProfileTestTypeData)m_TestInfo.TypeData;
                            // Selects the stored graph, Amps or Watts.
                            SelectComboItem(cboppGraphType, ppit.GraphType);
                            // Current step, initial current and cutoff current, each through
                            // SetUpDownValue.
                            SetUpDownValue(nUDppCurrentIncrement, (decimal)ppit.CurrentIncrement);
                            // Initial current through SetUpDownValue.
                            SetUpDownValue(updPowerProfileInitialCurrent, (decimal)ppit.InitialCurrent);
                            // Cutoff current through SetUpDownValue.
                            SetUpDownValue(nUDppCutoffCurrent, (decimal)ppit.CutoffCurrent);
                        }
                        break;
                    case TestType.MultipleDischarge:
                        {
                            // Direct cast to the multiple discharge data class.
                            TestInfo.MultipleDischargeTestTypeData mdit = (TestInfo.MultipleDischargeTestTypeData)m_TestInfo.TypeData;
                            // Selects the stored axis.
                            SelectComboItem(cboMDGraphType, mdit.GraphType);
                            // The set-point count is applied to its control and the grid is sized
                            // to that count before the rows are filled.
                            udMDSP_setValue(mdit.NumSetPoints);
                            // Sizes the set-point grid to NumSetPoints.
                            resizeTblMD(mdit.NumSetPoints);
                            // Units are matched by IndexOf; a value not in the list gives -1 and
                            // no selection.
                            cboMDUnits.SelectedIndex = cboMDUnits.Items.IndexOf(mdit.units);
                            // Stored loop flag.
                            chkMDLoop.Checked = mdit.Loop;

                            // The grid is sized to NumSetPoints again right before the rows are
                            // written, so row indexes 0 to NumSetPoints-1 exist.
                            resizeTblMD(mdit.NumSetPoints);
                            // Each set point gets its amps and its duration in seconds. With 0 set
                            // points the loop writes nothing.
                            for (int i = 0; i < mdit.NumSetPoints; i++)
                            {
                                // Writes the set point's amps into row i.
                                MdtGuiSetPower(i, mdit.GetAmpForSetpoint(i));
                                // Writes the set point's duration in seconds into row i.
                                MdtGuiSetDuration(i, mdit.GetSecondsForSetpoint(i));
                            }
                        }
                        break;
                    case TestType.QuickTest:
                        {
                            // Direct cast to the quick test data class.
                            TestInfo.QuickTestTypeData qtit = (TestInfo.QuickTestTypeData)m_TestInfo.TypeData;
                            // Quick test current through SetUpDownValue.
                            SetUpDownValue(udQuickTestAmps, (decimal)qtit.Current);
                            // Matched against the four quick test axes listed in this branch.
                            SelectComboItem(cboqtGraphType, qtit.GraphType);
                        }
                        break;
                    case TestType.TimedDischarge:
                        {
                            // Direct cast to the timed discharge data class.
                            TestInfo.TimedDischargeTestTypeData tdit = (TestInfo.TimedDischargeTestTypeData)m_TestInfo.TypeData;
                            // Discharge amount and starting percent from the stored test.
                            SetUpDownValue(nUDTDDuration, (decimal)tdit.dischargeAmount);
                            // Starting percentage through SetUpDownValue.
                            SetUpDownValue(nUDTDStartingCapacity, (decimal)tdit.startingPercent);
                            // Selects the stored axis.
                            SelectComboItem(cboTDGraphType, tdit.graphType);
                            // Test current through SetUpDownValue.
                            SetUpDownValue(nUDTDTestAmps, (decimal)tdit.current);
                        }
                        break;
                    case TestType.Dynamic:
                        {
                            // Load_Type has been deprecated, however we will still load the value.
                            TestInfo.DynamicTestTypeData dit = m_TestInfo.TypeData as TestInfo.DynamicTestTypeData;
                            // The as cast yields null for any other data class, and then no
                            // dynamic control is loaded.
                            if (dit != null)
                            {
                                // Selects the stored load type.
                                SelectComboItem(cboDynLoadType, dit.LoadType);
                                // The load value comes from getCurrentLoad rather than a field.
                                SetUpDownValue(nUDDynUnits, (decimal)dit.getCurrentLoad());
                                // Selects the stored axis.
                                SelectComboItem(cboDynGraphType, dit.GraphType);
                                // Stored temperature graph flag.
                                cbDynGraphTemp.Checked = dit.GraphTemp;
                            }
                        }
                        break;
                }

                // The amplifier group is disabled in properties mode either way. Only a stored
                // type other than NA is applied to the form.
                if (m_TestInfo.PowerAmpType != PowerAmpType.NA)
                {
                    // The group is disabled before the stored type is applied.
                    grpAmplifier.Enabled = false;

                    // Failures applying the stored power amp type are logged as a stack trace
                    // through DebugWriteLine.
                    try
                    {
                        // Applies the stored amplifier type to the form.
                        FormUpdatePowerAmp(m_TestInfo.PowerAmpType);
                    }
                    catch (Exception ex)
                    {
                        // Only the stack trace is logged, through DebugWriteLine.
                        Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, ex.StackTrace);
                    }
                }
                else
                {
                    // No stored amplifier: the group stays disabled with nothing applied.
                    grpAmplifier.Enabled = false;
                }
                // Called with false, the same as in the new-test branch.
                BlankTestNameEditField(false);

                // Set values according to Parent Document...
                _UpdateTestNameIfDuplicate();
                // Same file name handling as the new-test branch: name without extension, editable
                // only for a new test file, read-only when Filename is null.
                Filename = m_Parent.Filename;
                // Drops the directory and extension; a null Filename yields null text.
                txtFileName.Text = Path.GetFileNameWithoutExtension(Filename);
                // Editable only when making a new test file.
                txtFileName.Enabled = m_bIsNewTestFile;
                // Read-only when the parent has no file name.
                txtFileName.ReadOnly = Filename == null;
                // Choose File follows the text box's Enabled state.
                btnChooseFile.Enabled = txtFileName.Enabled;
            } // end of the else of New Test

            // Update controls according to status of the Parent document...
            {
                // Editing needs an attached engine and a dialog that is not in test-properties
                // mode; with a null engine this is false. bSetTestState is true while the parent
                // document has no running test.
                bool bSetEditState = (m_NullableEngine != null) && !m_bTestProperties;
                // Controls gated on this flag are locked while the parent document runs a test.
                bool bSetTestState = !m_Parent.TestRunning();

                // The sample rate combo stays enabled only when it already was and its string
                // array has more than one entry. A stored test's one-entry array always disables
                // it.
                cboSampleRate.Enabled = cboSampleRate.Enabled && ((cboSampleRate.DataSource as string[]).Length > 1);
                // The battery type combo is enabled in every mode.
                cboBatteryType.Enabled = true;

                // These two Battery instances only provide type names to compare against the
                // selected battery type.
                Battery mybattery = new Battery(BatteryType.PowerSupply);
                Battery mysolar = new Battery(BatteryType.SolarPanel);

                // Compares the selected item's text with the names of the power supply and solar
                // panel types. Either match disables cells and capacity; any other type enables
                // them.
                if (cboBatteryType.SelectedItem.ToString().Equals(mybattery.BatteryTypeName)
                    || cboBatteryType.SelectedItem.ToString().Equals(mysolar.BatteryTypeName))
                {
                    // Power supply or solar panel: cells and capacity are locked.
                    udCells.Enabled = false;
                    udCapacity.Enabled = false;
                }
                else
                {
                    // Any other battery type: cells and capacity can be edited.
                    udCapacity.Enabled = true;
                    udCells.Enabled = true;
                }

                // Weight, age, manufacturer and notes can be edited in every mode.
                udBatteryWeight.Enabled = true;
                udBatteryAge.Enabled = true;
                txtBatteryManufacturer.Enabled = true;
                txtBatteryNotes.Enabled = true;

                // Detect needs the edit state, meaning an engine outside properties mode.
                btnDetect.Enabled = bSetEditState;
                // The test name box is enabled in every mode.
                txtTestName.Enabled = true;
                // The cutoff display is turned off when the selected test type is ChargeMonitor
                // and on for every other type.
                m_testCutoff.SetDisplayState((TestType)m_TestTypeSelector.SelectedTestType != TestType.ChargeMonitor);
                // m_bEnableTestType decides whether the user can change the test type at all.
                m_TestTypeSelector.parent.Enabled = m_bEnableTestType;

                // If not enabled, we reset the actual display to how it is
                if (!m_bEnableTestType)
                {
                    // When the selector is locked, valid types are recomputed and the current type
                    // data is shown again.
                    if (m_NullableEngine != null)
                    {
                        // Runs only when an engine is attached.
                        enableValidTestTypes();
                    }

                    // Starts from m_TestTypeData's Type, mapped below the same way as earlier.
                    var select = m_TestTypeData.Type;
                    // Mission profile and internal resistance are flags on Discharge data, so they
                    // decide the entry shown.
                    if (m_TestTypeData is TestInfo.DischargeTestTypeData)
                    {
                        // The mission profile flag is checked first and wins when both flags are
                        // set.
                        if ((m_TestTypeData as TestInfo.DischargeTestTypeData).IsMissionProfileTest)
                        {
                            // Shown under the MissionProfile entry.
                            select = TestType.MissionProfile;
                        }
                        else if ((m_TestTypeData as TestInfo.DischargeTestTypeData).IsInternalResistanceTest)
                        {
                            // Shown under the InternalResistance entry.
                            select = TestType.InternalResistance;
                        }
                    }
                    // Unlike the earlier calls, the third argument here is always true.
                    m_TestTypeSelector.SelectTestTypeOr(select, TestType.MissionProfile, true);
                }

                // Cutoff and monitoring time are locked only while a test runs, not by the edit
                // state.
                udTestCutoff.Enabled = bSetTestState;
                // Same running-test gate for the monitoring time.
                udTimeToMonitor.Enabled = bSetTestState;

                // Mission profile controls are editable only with an engine outside properties
                // mode.
                udMissionProfileMinTime.Enabled = bSetEditState;
                // Same edit-state gate for the mission profile graph.
                cboMissionProfileGraph.Enabled = bSetEditState;
                // Same edit-state gate for the average current.
                udMissionProfileAvgCurrent.Enabled = bSetEditState;
                // Same edit-state gate for the stop-after-time option.
                chkMissionStopAfterTime.Enabled = bSetEditState;
                // Same edit-state gate for the stop-after-capacity option.
                chkStopMissionAfterCapacity.Enabled = bSetEditState;
                // Same edit-state gate for the mission threshold value.
                udMissionThreshold.Enabled = bSetEditState;
                // Same edit-state gate for the threshold type.
                cboMissionThresholdType.Enabled = bSetEditState;
                // Same edit-state gate for the threshold suggestion button.
                btnSuggestThreshold.Enabled = bSetEditState;
                // The labels follow the same gate so they grey out with their controls.
                lblDischargeCapacityType.Enabled = bSetEditState;
                // Same gate for the pass threshold label.
                lblDischargePassThreshold.Enabled = bSetEditState;
                // Same gate for the Using Capacity radio.
                radMissionUsingCapacity.Enabled = bSetEditState;
                // Same gate for the Using Time radio.
                radMissionUsingTime.Enabled = bSetEditState;
                // Discharge current is editable only in the edit state.
                udDischargeTestAmps.Enabled = bSetEditState;
                // In properties mode the earlier false is kept, since bSetEditState is false there
                // too.
                btnSuggestCurrent.Enabled = bSetEditState;
                // Same edit-state gate for the discharge graph.
                cboDischargeGraph.Enabled = bSetEditState;
                // Same edit-state gate for the monitoring time.
                udChargeMonitorTime.Enabled = bSetEditState;
                // Same edit-state gate for the charge monitor graph.
                cboChargeMonitorGraph.Enabled = bSetEditState;
                // &= keeps these disabled when no charger was listed, and also locks them outside
                // the edit state.
                cboChargeMonitorCharger.Enabled &= bSetEditState;
                // Same &= gate, so Allow Charge stays off when no charger was listed.
                chkMonitorAllowCharge.Enabled &= bSetEditState;
                // Same edit-state gate for the duty cycle load.
                udDutyCycleLoad.Enabled = bSetEditState;
                // Same edit-state gate for the on period.
                udDutyCyclePeriodOn.Enabled = bSetEditState;
                // Same edit-state gate for the off period.
                udDutyCyclePeriodOff.Enabled = bSetEditState;
                // Same edit-state gate for the duty cycle graph.
                cboDutyCycleGraph.Enabled = bSetEditState;
                // The load-kind combo matches the new-test listing rule: editable only for an
                // MPUSB engine with an extended licence.
                cboDutyCycleType.Enabled = bSetEditState && (m_NullableEngine is EngineMPUSB && Program.ExtendedAllowed(m_NullableEngine));
                // Same edit-state gate for the constant power value.
                udConstantPowerWatts.Enabled = bSetEditState;
                // Same edit-state gate for the constant power graph.
                cboConstantPowerGraph.Enabled = bSetEditState;
                // Same edit-state gate for the resistance value.
                udConstantResistance.Enabled = bSetEditState;
                // Same edit-state gate for the constant resistance graph.
                cboConstantResistanceGraph.Enabled = bSetEditState;
                // Same edit-state gate for the power profile current step.
                nUDppCurrentIncrement.Enabled = bSetEditState;
                // Same edit-state gate for the initial current.
                updPowerProfileInitialCurrent.Enabled = bSetEditState;
                // Same edit-state gate for the cutoff current.
                nUDppCutoffCurrent.Enabled = bSetEditState;
                // Same edit-state gate for the power profile graph.
                cboppGraphType.Enabled = bSetEditState;
                // Same edit-state gate for the hold time.
                cboppHoldTime.Enabled = bSetEditState;
                // Same edit-state gate for the set-point count.
                udMDSP.Enabled = bSetEditState;
                // Multiple discharge units need the edit state, an MPUSB or AMP2PC engine, and an
                // extended licence.
                cboMDUnits.Enabled = bSetEditState && ( (m_NullableEngine is EngineMPUSB) || 
                                                   (m_NullableEngine is EngineAMP2PC) ) && 
                                                   Program.ExtendedAllowed(m_NullableEngine);
                // Same edit-state gate for the loop option.
                chkMDLoop.Enabled = bSetEditState;

                // Same edit-state gate for the multiple discharge graph.
                cboMDGraphType.Enabled = bSetEditState;
                // The set-point grid becomes read-only outside the edit state instead of being
                // disabled.
                datagridMDST.ReadOnly = !bSetEditState;
                // Same edit-state gate for Import.
                btnMDImport.Enabled = bSetEditState;
                // The loop option is forced visible in properties mode; otherwise its visibility
                // is left unchanged.
                if (m_bTestProperties)
                {
                    // Properties mode only.
                    chkMDLoop.Visible = true;
                }

                // Same edit-state gate for the cycle count.
                nUDcdCycle.Enabled = bSetEditState;
                // Same edit-state gate for the maximum voltage.
                nUDcdMaxVoltage.Enabled = bSetEditState;
                // Same edit-state gate for recovery after discharge.
                nUDcdRecoveryAfterDischarge.Enabled = bSetEditState;
                // This can only disable the minimum charge amps entry; in the edit state its
                // current Enabled value is kept.
                if (!bSetEditState)
                    nUDcdMinChargeAmps.Enabled = false;
                // Same edit-state gate for recovery after charge.
                nUDcdRecoveryAfterCharge.Enabled = bSetEditState;
                // Same edit-state gate for the test current.
                nUDcdTestAmps.Enabled = bSetEditState;
                // Same edit-state gate for the ignore time.
                nUDcdIgnoreTime.Enabled = bSetEditState;
                // Same edit-state gate for the voltage graph option.
                chkCDGraphVoltage.Enabled = bSetEditState;
                // Same edit-state gate for both charge-back options.
                chkcdChargeBack.Enabled = bSetEditState;
                // Same edit-state gate for charge-back full.
                chkcdChargeBackFull.Enabled = bSetEditState;
                // The current graph option is enabled in every mode.
                chkCDGraphCurrent.Enabled = true;
                // &= keeps the earlier engine, licence and probe result and adds the edit-state
                // requirement.
                chkCDGraphTemp.Enabled &= bSetEditState;
                // Same edit-state gate for the first phase.
                cbocdFirst.Enabled = bSetEditState;
                // Same edit-state gate for the charge/discharge graph.
                cbocdGraphType.Enabled = bSetEditState;
                // Same edit-state gate for the three limit checkboxes.
                chkcdMaxCharge.Enabled = bSetEditState;
                // Same edit-state gate for minimum charge amps.
                chkcdMinChargeAmps.Enabled = bSetEditState;
                // Same edit-state gate for maximum discharge time.
                chkcdMaxDischargeTime.Enabled = bSetEditState;
                // Reads nUDcdMaxCharge.Enabled before the next line updates it, so the unit combo
                // follows that control's earlier state. Swapping these two lines changes the
                // result.
                cboMaxChargeUnits.Enabled = bSetEditState && nUDcdMaxCharge.Enabled;
                // The maximum charge value needs the edit state and its checkbox ticked.
                nUDcdMaxCharge.Enabled = bSetEditState && chkcdMaxCharge.Checked;
                // Same edit-state gate for the charger choice.
                cbocdCharger.Enabled = bSetEditState;
                // Maximum discharge time needs the edit state and its checkbox ticked.
                nUDcdMaxDischargeSeconds.Enabled = bSetEditState && chkcdMaxDischargeTime.Checked;
                // Same edit-state gate for the quick test length.
                nUDqtTestLength.Enabled = bSetEditState;
                // Same edit-state gate for the quick test current.
                udQuickTestAmps.Enabled = bSetEditState;
                // Same edit-state gate for the failure threshold.
                nUDqtFailureThreshold.Enabled = bSetEditState;
                // Same edit-state gate for the initial resistance.
                nUDqtInitialResistance.Enabled = bSetEditState;
                // Same edit-state gate for the quick test graph.
                cboqtGraphType.Enabled = bSetEditState;

                // Timed discharge controls follow the edit state.
                nUDTDTestAmps.Enabled = bSetEditState;
                // Same edit-state gate for the timed discharge graph.
                cboTDGraphType.Enabled = bSetEditState;
                // Same edit-state gate for the duration.
                nUDTDDuration.Enabled = bSetEditState;
                // Same edit-state gate for the discharge units.
                cboTDDischargeUnits.Enabled = bSetEditState;
                // Same edit-state gate for the current suggestion.
                btnTDSuggestCurrent.Enabled = bSetEditState;
                // Starting capacity needs the edit state and the selected discharge unit to be
                // Percent, compared as a TimedDischargeTestTypeData.unitType.
                nUDTDStartingCapacity.Enabled = bSetEditState && (TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem == TestInfo.TimedDischargeTestTypeData.unitType.Percent;

                // bSetEditState is false whenever the engine is null, so the && short-circuit
                // keeps OperatingMode from being read on a null engine. Enabling also needs an
                // OpMode at or above Extended.
                cboDynLoadType.Enabled = bSetEditState && m_NullableEngine.OperatingMode >= OpMode.Extended;
                // The label follows the edit state only, not the OperatingMode condition.
                lblDynLoadType.Enabled = bSetEditState;
                // Same edit-state gate for the load value and its label.
                nUDDynUnits.Enabled = bSetEditState;
                // Same edit-state gate for the unit label.
                lblDynUnit.Enabled = bSetEditState;
                // Same edit-state gate for the dynamic graph and its label.
                cboDynGraphType.Enabled = bSetEditState;
                // Same edit-state gate for the graph label.
                lblDynGraphType.Enabled = bSetEditState;
                // The temperature option also needs an extended licence for the engine; the
                // short-circuit again avoids the licence call when the edit state is off.
                cbDynGraphTemp.Enabled = bSetEditState && Program.ExtendedAllowed(this.m_NullableEngine);

                // internal resistance begin
                udInternalResistanceCurrent.Enabled = bSetEditState;
                // The first-phase duration is disabled in every mode, even though its value is
                // loaded from stored data.
                udInternalResistanceDuration.Enabled = false;
                // Same edit-state gate for the second-tier current.
                sndTierAmpDraw.Enabled = bSetEditState;
                // Same edit-state gate for the second-tier duration.
                sndTierDuration.Enabled = bSetEditState;
                // The two-tier option follows the edit state.
                twoTierchkbx.Enabled = bSetEditState;
                // Same edit-state gate for the resistance suggestion.
                btnSuggestIR.Enabled = bSetEditState;
                // internal resistance end
                applyTestProfileReadOnly(m_SelectedProfile, true);
            }
        }
    }
}
