/*
 * Helper types nested in the new-test form. Two test-type selectors offer similar methods over
 * different controls. The ComboBox selector enables a type by adding an item and disables it by
 * removing the item. The radio selector instead toggles Enabled and Checked on named RadioButtons
 * inside a FlowLayoutPanel. Both map between TestType values and their controls. TestCutoff keeps
 * the voltage and current cutoffs in two unparented NumericUpDowns and mirrors the active one into
 * a single visible label and box, using the label text as the mode flag. A voltage-check enum and
 * a step/time/voltage/current sample record complete the set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

using C1.Win.C1Command;
using C1.Win.C1Ribbon;

namespace IXMENEX {
    /// <summary>
    /// Form used to create new tests. Does not actually do this by itself, creates a new test and passes it up to
    ///     frmMain (mdiParent)
    /// </summary>
    internal partial class frmNewTest : frmOKCancelApplyBase {
        #region types

        /// <summary>combo gui item used in combobox selector</summary>
        private class ComboItem {
            /// <summary>
            /// Value holds the boxed TestType the selector reads back, and DisplayValue is the text
            /// shown in the list.
            /// </summary>
            public ComboItem(object value, string displayValue) {
                Value = value;
                DisplayValue = displayValue;
            }

            /// <summary>value to be read from gui item when selected</summary>
            public object Value { get; private set; }
            /// <summary>human readable name</summary>
            public string DisplayValue { get; set; }

            /// <summary>
            /// ComboBox draws each item by calling ToString, so the list shows DisplayValue rather
            /// than the class name.
            /// </summary>
            public override string ToString() {
                return DisplayValue;
            }
        }

        /// <summary>used to select test type via comboBox</summary>
        internal class ComboTestTypeSelector {
            /// <summary>
            /// The ComboBox's Items list is this selector's whole state: a test type counts as
            /// enabled exactly when an item for it is present.
            /// </summary>
            public ComboBox parent; 

            /// <summary>currently selected test type (not thread safe)</summary>
            public object SelectedTestType {
                get {
                    // Null when nothing is selected, for example after DisableAllTestTypes empties
                    // the list. Otherwise it is the boxed TestType stored in the item.
                    if (parent.SelectedItem == null) {
                        return null;
                    }
                    return ((ComboItem)parent.SelectedItem).Value;
                }
            }


            /// <summary>select the desired test type</summary>
            /// <param name="value">desired test type</param>
            /// <returns>whether the requested test type is now selected</returns>
            public bool SelectTestType(TestType value) {
                // Returns whatever SelectComboItem reports for this ComboBox and value.
                return SelectComboItem(parent, value);
            }

            public ComboTestTypeSelector(ComboBox parent) {
                this.parent = parent;
            }

            /// <summary>
            /// Disabled types are removed rather than greyed out, so finding an item is the whole
            /// test.
            /// </summary>
            public bool IsTestTypeEnabled(TestType testType) {
                return _FindTestType(testType) != null;
            }
            /// <summary>
            /// Because disabled types are removed, an empty list means no type is enabled.
            /// </summary>
            public bool AreAllTestTypesDisabled() {
                return parent.Items.Count == 0;
            }
            /// <summary>
            /// Forwards to ComboBox.BeginUpdate so that a run of Add and Remove calls repaints
            /// once; pair each call with EndUpdate.
            /// </summary>
            public void BeginUpdate() {
                parent.BeginUpdate();
            }
            public void EndUpdate() {
                parent.EndUpdate();
            }
            /// <summary>
            /// Adds an item labelled by TestTypeInfo.TestTypeToName. If the type is already present
            /// nothing happens, so repeated calls never create duplicates.
            /// </summary>
            public void EnableTestType(TestType testType) {
                _ToggleEnableTestType(testType, TestTypeInfo.TestTypeToName(testType), true);
            }
            /// <summary>
            /// Removes the type's item if it exists and does nothing otherwise.
            /// </summary>
            public void DisableTestType(TestType testType) {
                _ToggleEnableTestType(testType, TestTypeInfo.TestTypeToName(testType), false);
            }


            /// <summary>
            /// Clearing the items also clears the selection, so SelectedTestType then returns null.
            /// </summary>
            public void DisableAllTestTypes() {
                parent.Items.Clear();
            }
            public void EnableAllTestTypes() {
                // Walks every TestType value, including QuickTest and NotImplemented, so each gets
                // a combo entry; new items are appended in enum order after any already present.
                foreach (TestType v in System.Enum.GetValues(typeof(TestType))) {
                    EnableTestType(v);
                }
            }

            /// <summary>
            /// Linear search that unboxes each item's Value. The cast assumes every item holds a
            /// TestType, which holds while items are added only through _ToggleEnableTestType.
            /// </summary>
            private ComboItem _FindTestType(TestType testType) {
                ComboItem item = null;
                foreach (ComboItem i in parent.Items) {
                    if ((TestType)i.Value == testType) {
                        item = i;
                        break;
                    }
                }
                return item;
            }

            /// <summary>
            /// Enabling appends to the end of the list, so item order follows the order of enable
            /// calls. For example, disabling Discharge and then enabling it again moves it to the
            /// last position.
            /// </summary>
            private void _ToggleEnableTestType(TestType testType, string testName, bool enable) {
                ComboItem existingItem = _FindTestType(testType);
                if (enable) {
                    //add new item if doesn't exist
                    if (existingItem == null) {
                        parent.Items.Add(new ComboItem(testType, testName));
                    }
                } else {
                    //remove item if exists
                    if (existingItem == null) {
                        return;
                    }
                    parent.Items.Remove(existingItem);
                }
            }
        }

        /// <summary>uses radio buttons instead of checkboxes but as mutually exclusive options backend is similar</summary>
        internal class RadTestTypeSelector {
            /// <summary>panel that owns radio buttons</summary>
            public FlowLayoutPanel parent;
            /// <summary>
            /// Scans every child control and throws if more than one is checked. It returns the
            /// TestType mapped from the checked button's name, or TestType.NotImplemented, not
            /// null, when none is checked.
            /// </summary>
            public object SelectedTestType {
                get {
                    object ret = null;

                    // The foreach casts each child to RadioButton, so any other kind of control in
                    // the panel causes an InvalidCastException.
                    foreach (RadioButton rad in parent.Controls) {
                        if (rad.Checked) {
                            if (ret != null) {
                                string str = "invalid state: multiple test type radio buttons checked";
                                Program.g_Logger.WriteLine(ErrorLevel.ERROR, str);
                                throw new System.InvalidProgramException(str);
                            }
                            ret = _RadioButtonToTestType(rad);
                        }
                    }

                    if (ret == null) {
                        ret = TestType.NotImplemented;
                    }

                    return ret;
                }
            }

            /// <summary>currently selected test type radio button (null if none selected)</summary>
            public object SelectedTestTypeButton {
                // Same scan and multiple-check guard as SelectedTestType, but it returns the
                // checked control itself, or null when none is checked.
                get {
                    object ret = null;

                    foreach (RadioButton rad in parent.Controls) {
                        if (rad.Checked) {
                            if (ret != null) {
                                string str = "invalid state: multiple test type radio buttons checked";
                                Program.g_Logger.WriteLine(ErrorLevel.ERROR, str);
                                throw new System.InvalidProgramException(str);
                            }
                            ret = rad;
                        }
                    }

                    return ret;
                }
            }

            /// <summary>
            /// Deselection runs before the target is looked up, so a call that returns false still
            /// leaves no enabled button checked. The force flag lets a disabled button be checked.
            /// For example, value QuickTest maps to no button, so the call returns false with
            /// nothing selected.
            /// </summary>
            public bool SelectTestType(TestType value, bool force = false) {
                //uncheck the currently checked enabled radio button
                void _DeselectTestType() {
                    // Only buttons that are both enabled and checked are cleared, and finding a
                    // second such button throws.
                    bool found = false;
                    foreach (RadioButton checkedRad in parent.Controls) {
                        if (checkedRad.Enabled && checkedRad.Checked) {
                            if (found) {
                                string str = "invalid state: multiple test type radio buttons checked";
                                Program.g_Logger.WriteLine(ErrorLevel.ERROR, str);
                                throw new System.InvalidProgramException(str);
                            }
                            checkedRad.Checked = false;
                            found = true;
                        }
                    }
                }

                _DeselectTestType();
                RadioButton rad = _TestTypeToRadioButton(value);
                if (rad == null || (!force && !rad.Enabled)) {
                    return false;
                }
                rad.Checked = true;

                return true;
            }

            /// <summary>
            /// Tries value first. If that fails and force is false, it logs and tries defaultValue
            /// normally. If the result is still false, defaultValue is force-checked even when
            /// disabled. With force true, a failed value goes straight to the forced default.
            /// </summary>
            public void SelectTestTypeOr(
                TestType value, TestType defaultValue, bool force = false) {
                bool success = SelectTestType(value, force);

                //use defaultValue if value not selectable
                if (!success && !force) {
                    Program.g_Logger.WriteLine("Default used instead of selected type");
                    success = SelectTestType(defaultValue);
                }

                if (!success) {
                    // A warning with a stack trace is logged before the forced selection. That
                    // selection fails only if defaultValue has no button, for example QuickTest or
                    // NotImplemented.
                    Program.g_Logger.LogStackTrace(
                        ErrorLevel.WARNING, "could not select default test type");
                    //this had better succeed
                    SelectTestType(defaultValue, true);
                }
            }

            /// <summary>name of this function is a bit jank, look for obvious irregularities in parent</summary>
            /// <param name="rad">check with one of a list of hardcoded names</param>
            /// <returns>test type associated with given radio button</returns>
            /// <exception cref="System.InvalidProgramException"></exception>
            private object _RadioButtonToTestType(RadioButton rad) {
                // Maps a button's Name to its TestType. Any other name throws, so every radio
                // button in the panel must use one of these names; no name maps to QuickTest or
                // NotImplemented.
                switch (rad.Name) {
                    case "radTestType_MissionProfile":
                        return TestType.MissionProfile;
                    case "radTestType_Discharge":
                        return TestType.Discharge;
                    case "radTestType_ChargeMonitor":
                        return TestType.ChargeMonitor;
                    case "radTestType_TimedDischarge":
                        return TestType.TimedDischarge;
                    case "radTestType_PowerProfile":
                        return TestType.PowerProfile;
                    case "radTestType_DutyCycle":
                        return TestType.DutyCycle;
                    case "radTestType_MultipleDischarge":
                        return TestType.MultipleDischarge;
                    case "radTestType_ConstantPower":
                        return TestType.ConstantPower;
                    case "radTestType_ConstantResistance":
                        return TestType.ConstantResistance;
                    case "radTestType_ChargeDischarge":
                        return TestType.ChargeDischarge;
                    case "radTestType_Dynamic":
                        return TestType.Dynamic;
                    case "radTestType_InternalResistance":
                        return TestType.InternalResistance;

                    default:
                        string str = string.Format(
                            "invalid state: radio button ({0}) not associated with a test type", rad.Name);
                        Program.g_Logger.WriteLine(ErrorLevel.ERROR, str);
                        throw new System.InvalidProgramException(str);
                }
            }
            /// <summary>name of this function is a bit jank, look for obvious irregularities in parent</summary>
            /// <param name="value">determine radio button with given scheme: "radTestType_" prefix + test type</param>
            /// <returns>radio button associated with given test type (null if none)</returns>
            /// <exception cref="System.InvalidProgramException">none matched scheme</exception>
            private RadioButton _TestTypeToRadioButton(TestType value) {
                // Reverse mapping through _GetRadioButtonByName. QuickTest and NotImplemented
                // return null, and a named button missing from the panel also yields null. Callers
                // treat null as not selectable.
                switch (value) {
                    case TestType.MissionProfile:
                        return _GetRadioButtonByName("radTestType_MissionProfile");
                    case TestType.Discharge:
                        return _GetRadioButtonByName("radTestType_Discharge");
                    case TestType.ChargeMonitor:
                        return _GetRadioButtonByName("radTestType_ChargeMonitor");
                    case TestType.TimedDischarge:
                        return _GetRadioButtonByName("radTestType_TimedDischarge");
                    case TestType.PowerProfile:
                        return _GetRadioButtonByName("radTestType_PowerProfile");
                    case TestType.DutyCycle:
                        return _GetRadioButtonByName("radTestType_DutyCycle");
                    case TestType.MultipleDischarge:
                        return _GetRadioButtonByName("radTestType_MultipleDischarge");
                    case TestType.ConstantPower:
                        return _GetRadioButtonByName("radTestType_ConstantPower");
                    case TestType.ConstantResistance:
                        return _GetRadioButtonByName("radTestType_ConstantResistance");
                    case TestType.ChargeDischarge:
                        return _GetRadioButtonByName("radTestType_ChargeDischarge");
                    case TestType.Dynamic:
                        return _GetRadioButtonByName("radTestType_Dynamic");
                    case TestType.QuickTest:
                        return null; //quicktest doesn't have an associated button
                    case TestType.InternalResistance:
                        return _GetRadioButtonByName("radTestType_InternalResistance");
                    case TestType.NotImplemented:
                        return null;

                    // Reached for a TestType value that none of the cases above name; it is logged
                    // and thrown.
                    default:
                        string str = string.Format(
                            "invalid state: test type ({0}) not associated with a radio button", value.ToString());
                        Program.g_Logger.WriteLine(ErrorLevel.ERROR, str);
                        throw new System.InvalidProgramException(str);
                }
            }

            /// <summary>may return null</summary>
            /// <param name="name">name of desired radio button</param>
            private RadioButton _GetRadioButtonByName(string name) {
                // Exact, case-sensitive name match, and the first matching child wins.
                foreach (RadioButton rad in parent.Controls) {
                    if (rad.Name.Equals(name)) {
                        return rad;
                    }
                }
                return null;
            }

            public RadTestTypeSelector(FlowLayoutPanel parent) {
                this.parent = parent;
            }
            /// <summary>
            /// Types without a button, such as QuickTest, report as disabled.
            /// </summary>
            public bool IsTestTypeEnabled(TestType testType) {
                RadioButton rad = _TestTypeToRadioButton(testType);
                return rad != null && rad.Enabled;
            }
            /// <summary>
            /// Also returns true when the panel has no children.
            /// </summary>
            public bool AreAllTestTypesDisabled() {
                foreach (RadioButton rad in parent.Controls) {
                    if (rad.Enabled) {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Radio buttons need no batching, so BeginUpdate and EndUpdate do nothing but keep the
            /// same call pattern as ComboTestTypeSelector.
            /// </summary>
            public void BeginUpdate() {
            } //nop
            public void EndUpdate() {
            } //nop
            /// <summary>
            /// Unchecks before enabling, so enabling never leaves a type selected; types without a
            /// button are ignored.
            /// </summary>
            public void EnableTestType(TestType testType) {
                RadioButton rad = _TestTypeToRadioButton(testType);
                if (rad == null) {
                    return;
                }
                rad.Checked = false;
                rad.Enabled = true;
            }
            /// <summary>
            /// Unchecking first stops a disabled button from staying the checked one.
            /// </summary>
            public void DisableTestType(TestType testType) {
                RadioButton rad = _TestTypeToRadioButton(testType);
                if (rad == null) {
                    return;
                }
                rad.Checked = false;
                rad.Enabled = false;
            }

            /// <summary>
            /// Only enabled buttons are touched, and each is unchecked before being disabled.
            /// </summary>
            public void DisableAllTestTypes() {
                foreach (RadioButton rad in parent.Controls) {
                    if (rad.Enabled) {
                        rad.Checked = false;
                        rad.Enabled = false;
                    }
                }
            }
            /// <summary>
            /// Every enum value is passed to EnableTestType. Each one that has a button ends
            /// enabled and unchecked, and values that map to null are skipped.
            /// </summary>
            public void EnableAllTestTypes() {
                foreach (TestType v in System.Enum.GetValues(typeof(TestType))) {
                    EnableTestType(v);
                }
            }
        }

        /// <summary>volt/amp cutoff selector thing used in design3</summary>
        private class TestCutoff {
            /// <summary>linked to display volt cutoff value</summary>
            private NumericUpDown testCutoffV;
            /// <summary>linked to display amp cutoff value</summary>
            private NumericUpDown testCutoffA;

            /// <summary>the volt/amp name of the current selection</summary>
            private Label lblDisplay;
            /// <summary>currently selected numeric value</summary>
            private NumericUpDown updDisplay;

            #region setters getters
            /// <summary>
            /// The Min, Max and value properties for voltage read and write the unparented
            /// testCutoffV, which serves only as storage. The visible updDisplay changes only
            /// through the Voltage and Current setters and SetDisplayState.
            /// </summary>
            public decimal MinVoltage {
                get {
                    return testCutoffV.Minimum;
                }
                set {
                    testCutoffV.Minimum = value;
                }
            }
            public decimal MaxVoltage {
                get {
                    return testCutoffV.Maximum;
                }
                set {
                    testCutoffV.Maximum = value;
                }
            }
            /// <summary>
            /// Stores the value through SetUpDownValue, then OnValueChanged copies whichever cutoff
            /// the label marks as active into the visible box.
            /// </summary>
            public decimal Voltage {
                get {
                    return testCutoffV.Value;
                }
                set {
                    SetUpDownValue(testCutoffV, value);
                    //update displayed too
                    OnValueChanged();
                }
            }
            /// <summary>
            /// Current counterparts of the voltage properties. testCutoffA keeps the NumericUpDown
            /// defaults (minimum 0, maximum 100), because the constructor sets none for it.
            /// </summary>
            public decimal MinCurrent {
                get {
                    return testCutoffA.Minimum;
                }
                set {
                    testCutoffA.Minimum = value;
                }
            }
            public decimal MaxCurrent {
                get {
                    return testCutoffA.Maximum;
                }
                set {
                    testCutoffA.Maximum = value;
                }
            }
            public decimal Current {
                get {
                    return testCutoffA.Value;
                }
                set {
                    SetUpDownValue(testCutoffA, value);
                    //update displayed too
                    OnValueChanged();
                }
            }

            /// <summary>enable/disable volt/amp visibility</summary>
            public bool Visible {
                // The label and box are shown or hidden together, and the getter asserts that they
                // still agree.
                set {
                    lblDisplay.Visible = updDisplay.Visible = value;
                }
                get {
                    Program.g_Logger.Assert(lblDisplay.Visible == updDisplay.Visible, "expected controls to be in sync");
                    return lblDisplay.Visible;
                }
            }
            /// <summary>enable/disable pointed numeric up down</summary>
            public bool Enabled {
                // Only the box is enabled or disabled; the label stays as it is.
                set {
                    updDisplay.Enabled = value;
                }
                get {
                    return updDisplay.Enabled;
                }
            }
            #endregion setters getters

            /// <summary>change the text and bounds of the updown and label when change between volt and amp</summary>
            /// <param name="useVoltageCutoff">whether using voltage cutoff</param>
            public void SetDisplayState(bool useVoltageCutoff) {
                lblDisplay.Text = useVoltageCutoff ? "Cutoff V:" : "Cutoff Amp:";
                // The branch assignments below overwrite the text set above, so the label always
                // ends as "Cutoff V:" or "Cutoff A:", the two strings IsVoltageCutoff accepts.
                if (useVoltageCutoff) {
                    lblDisplay.Text = "Cutoff V:";
                    // Bounds are set before Value because NumericUpDown rejects a Value outside
                    // Minimum..Maximum. For example, in voltage mode with default storage the box
                    // gets range 0.9..100 and value 0.9.
                    updDisplay.Minimum = MinVoltage;
                    updDisplay.Maximum = MaxVoltage;
                    updDisplay.Value = Voltage;
                }
                else {
                    lblDisplay.Text = "Cutoff A:";
                    updDisplay.Minimum = MinCurrent;
                    updDisplay.Maximum = MaxCurrent;
                    updDisplay.Value = Current;
                }
            }

            /// <summary>update the displayed value to match new</summary>
            /// <remarks>called after change of volt/amp, keep synchronized with SetDisplayState</remarks>
            private void OnValueChanged() {
                // The mode comes from the label text, and a stored value below the visible box's
                // minimum is raised to that minimum. For example, with a box minimum of 0.9 and a
                // stored value of 0.5, the box shows 0.9.
                if (IsVoltageCutoff()) {
                    if (testCutoffV.Value < updDisplay.Minimum) {
                        updDisplay.Value = updDisplay.Minimum;
                    }else {
                        updDisplay.Value = testCutoffV.Value;
                    }
                } else {
                    if (testCutoffA.Value < updDisplay.Minimum) {
                        updDisplay.Value = updDisplay.Minimum;
                    }
                    else {
                        updDisplay.Value = testCutoffA.Value;
                    }
                }
            }

            public bool IsVoltageCutoff() {
                // The label text is the only record of the mode, so it must hold one of the two
                // strings SetDisplayState writes before this is called.
                Program.g_Logger.Assert(
                    lblDisplay.Text == "Cutoff V:" 
                    || lblDisplay.Text == "Cutoff A:", 
                    "unexpected cutoff voltage label"
                );
                return lblDisplay.Text == "Cutoff V:";
            }

            public TestCutoff(
                ref Label lblTestCutoff, ref NumericUpDown udTestCutoff) {
                // The form's label and box are kept as references, so every later change here
                // appears on screen directly.
                lblDisplay = lblTestCutoff;
                updDisplay = udTestCutoff;

                //default values
                testCutoffV = new NumericUpDown();
                // new decimal(9, 0, 0, false, 1) is 9 × 10^-1 = 0.9. Raising the minimum above the
                // default value of 0 also raises the stored voltage to 0.9.
                testCutoffV.Minimum = new decimal(9, 0, 0, false, 1);
                testCutoffA = new NumericUpDown();
            }
        }

        /// <summary>which checker is selected in form</summary>
        private enum VoltageCheck {
            /// <summary>
            /// Disabled is 0 and the later members take 1, 2 and 3 in declaration order, which
            /// matters wherever these values are cast or stored as integers.
            /// </summary>
            Disabled = 0,
            BatteryUnplugged, //check for continuous voltage over time, started named "uncharged battery"
            WaitToUpdate,
            BatteryPluggedIn //checks for sudden change in voltage, started named "charge battery"
        };

        /// <summary>
        /// Has the same signature as System.EventHandler.
        /// </summary>
        public delegate void importChangedHandler(object sender, EventArgs e);
        /// <summary>
        /// Plain mutable record of one sample: step index, elapsed time, voltage and current, all
        /// held in public fields.
        /// </summary>
        public class MDobject {
            public int step; // need step since we will repeat steps.
            public System.TimeSpan time;
            public double voltage;
            public double amperage;

            /// <summary>
            /// Arguments are assigned in order: s to step, t to time, v to voltage and a to
            /// amperage.
            /// </summary>
            public MDobject(int s, System.TimeSpan t, double v, double a) {
                step = s;
                time = t;
                voltage = v;
                amperage = a;
            }

        }
        #endregion types
    }
}
