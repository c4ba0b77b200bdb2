/*
 * Renders one rounded status tile: a state caption and coloured background, two message lines, a
 * secondary status line, and a vertical list of value fields keyed by their unit text. Each field
 * is a small panel whose first child is a read-only value box and whose second child is a unit
 * label; every lookup scans flowFields for a label whose text equals the unit key. The constructor
 * runs InitializeComponent, builds and hides all fields, then applies the starting state; that
 * order matters because the state setter shows or hides fields by key. Setting MyTestState changes
 * colour, captions and field visibility, then repaints. Each paint of flowMain clips the whole
 * control to a rounded outline.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace IXMENEX
{
    public partial class FormControl_TestStatusData : UserControl
    {
        //
        // Enumerables
        //
        public enum TestState
        {
            /// <summary>
            /// Each value needs a case in both GetTestStatusLabel and GetTestStatusColor, or those
            /// methods throw. LIVE_ONLY has underlying value 0, so it is also the default held by
            /// m_myTestState before any state is set.
            /// </summary>
            LIVE_ONLY, // Only display live data
            MESSAGE_ONLY, // Only display text message
            TEST_RUNNING, // Discharging(source), Recovery OCV(rest), Charging(sink)
            TEST_RECOVERY,
            TEST_CHARGE,
            TEST_DISCHARGE,
            TEST_PAUSED, // Special state: Pauses any test for manual charging, etc, called by user
            TEST_COMPLETE, // Successful Ending state
            TEST_STOPPED, // Failing ending states, should not be displayed
            /// <summary>
            /// FROM_TEST shows the caption "Test" with the bar line visible; TEST_POST_MONITORING
            /// shows "Monitoring". Both use the cyan background.
            /// </summary>
            FROM_TEST,
            TEST_POST_MONITORING
        }

        //
        // Statics
        //
        public static int statusBoxCount = 0;
        /// <summary>
        /// COLOR_CYAN has the same components as the designer's flowMain background, so a completed
        /// tile keeps the initial look.
        /// </summary>
        public static Color COLOR_ORANGE = Color.FromArgb(230, 159, 108);
        public static Color COLOR_GREEN = Color.FromArgb(107, 233, 117);
        public static Color COLOR_CYAN = Color.FromArgb(108, 225, 232);
        /// <summary>
        /// While true, SetFieldValueAndShow and SetFieldVisible return without changing anything,
        /// including the voltage field that the LIVE_ONLY branch of the state setter tries to show.
        /// </summary>
        public bool testFlag;

        // Data members
        private int statusBoxID;
        /// <summary>
        /// Starts as LIVE_ONLY, the enum's default value, until the constructor assigns the real
        /// state.
        /// </summary>
        private TestState m_myTestState;
        /// <summary>
        /// Holds the label of the "PCB Temp" heading row; _CreatePCBLabel replaces it each time the
        /// fields are rebuilt.
        /// </summary>
        private Label pcblLabel;
        /// <summary>
        /// Stays false until the constructor's first state assignment finishes, so that assignment
        /// always runs the full setter.
        /// </summary>
        private bool m_initialized = false;

        public TestState MyTestState
        {
            get
            {
                return m_myTestState;
            }
            set
            {
                // Skips work when the state does not change. The m_initialized test matters on
                // construction: with LIVE_ONLY requested and the field already LIVE_ONLY by
                // default, the setter would otherwise return before any label, colour or field is
                // set.
                if (m_myTestState == value && m_initialized == true)
                    return;

                m_myTestState = value;

                labelStatus.Text = GetTestStatusLabel(m_myTestState);
                flowMain.BackColor = GetTestStatusColor(m_myTestState);
                // MESSAGE_ONLY swaps the status caption for the two message lines and the
                // secondary status line; every other state shows only the caption, with the
                // message lines and secondary line hidden.
                labelStatus.Visible = (m_myTestState != TestState.MESSAGE_ONLY);
                labelMessage1.Visible = (m_myTestState == TestState.MESSAGE_ONLY);
                labelMessage2.Visible = (m_myTestState == TestState.MESSAGE_ONLY);
                labelSecondaryStatus.Visible = (m_myTestState == TestState.MESSAGE_ONLY);
                // The thin bar line above the caption shows only in the ending states
                // TEST_COMPLETE and TEST_STOPPED and in FROM_TEST.
                labelBar.Visible = (m_myTestState == TestState.TEST_COMPLETE || m_myTestState == TestState.TEST_STOPPED
                                    || m_myTestState == TestState.FROM_TEST);
                // Test State Specific operations
                if (m_myTestState == TestState.LIVE_ONLY)
                {
                    // Live view shows only the voltage field. Because SetFieldVisible throws when
                    // no field matches, the voltage field must already exist, which
                    // PopulateAndHideAllFields guarantees before the constructor sets the state.
                    HideAllFields();
                    SetFieldVisible(STR_UNIT_VOLTAGE, true);
                }
                else if (m_myTestState == TestState.MESSAGE_ONLY)
                {
                    // SetSecondaryStatus("") keeps the secondary line visible but empty; only a
                    // null argument would hide it.
                    HideAllFields();
                    SetSecondaryStatus("");
                }

                // Repaints at once so the new background colour and the rounded border appear
                // without waiting for a later paint.
                UpdateControl();
            }
        }

        /// <summary>
        /// Returns the caption for a state; MESSAGE_ONLY maps to an empty string. An integer cast
        /// to TestState that matches no case throws InvalidEnumArgumentException.
        /// </summary>
        public static string GetTestStatusLabel(TestState status)
        {
            switch (status)
            {
                case TestState.LIVE_ONLY:
                    return "Live Data";
                case TestState.MESSAGE_ONLY:
                    return "";
                case TestState.TEST_RUNNING:
                    return "Running";
                case TestState.TEST_RECOVERY:
                    return "Recovery";
                case TestState.TEST_CHARGE:
                    return "Charge";
                case TestState.TEST_DISCHARGE:
                    return "Discharge";
                case TestState.TEST_PAUSED:
                    return "Paused";
                case TestState.TEST_COMPLETE:
                    return "Complete";
                case TestState.TEST_STOPPED:
                    return "Stopped";
                case TestState.FROM_TEST:
                    return "Test";
                case TestState.TEST_POST_MONITORING:
                    return "Monitoring";
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("Invalid Test Status");
            }
        }

        /// <summary>
        /// Orange for live and message views, green for active test phases including pause, cyan
        /// for finished or monitoring states, and pale violet red for a stopped test.
        /// </summary>
        public static Color GetTestStatusColor(TestState state)
        {
            switch(state)
            {
                case TestState.LIVE_ONLY:
                    return COLOR_ORANGE;
                case TestState.MESSAGE_ONLY:
                    return COLOR_ORANGE;
                case TestState.TEST_RUNNING:
                    return COLOR_GREEN;
                case TestState.TEST_RECOVERY:
                    return COLOR_GREEN;
                case TestState.TEST_CHARGE:
                    return COLOR_GREEN;
                case TestState.TEST_DISCHARGE:
                    return COLOR_GREEN;
                case TestState.TEST_PAUSED:
                    return COLOR_GREEN;
                case TestState.TEST_COMPLETE:
                    return COLOR_CYAN;
                case TestState.TEST_STOPPED:
                    return Color.PaleVioletRed;
                case TestState.FROM_TEST:
                    return COLOR_CYAN;
                case TestState.TEST_POST_MONITORING:
                    return COLOR_CYAN;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("Invalid Test Status");
            }
        }


        //
        // START ==================================================================================================
        // Constructor:
        //    The testbox should be initialized with LIVE_ONLY for dataview
        //    and RUNNING State when test starts
        // ========================================================================================================
        //
        public FormControl_TestStatusData(TestState state)
        {
            // Each new instance increments the shared counter, so IDs run 1, 2, 3 in creation
            // order.
            statusBoxCount++;
            statusBoxID = statusBoxCount;

            InitializeComponent(); // Default Initializer   

            // Fields must exist before the state is applied, because the state setter looks fields
            // up by unit.
            PopulateAndHideAllFields();
            MyTestState = state;
            m_initialized = true;
            // The paint handler is attached last, after the initial state and colour are set.
            flowMain.Paint += panel_onPaint;
        }

        //
        // Public Methods
        //

        //
        // Methods for modifying how many data fields there are to display in the status panel
        //
        public void PopulateAndHideAllFields()
        {
            // This also removes the two designer template fields. They are kept only as style
            // sources: _CreateField copies their margin, font, size and alignment.
            _ClearFields();

            // add pointers to any new fields here
            AddField(STR_UNIT_VOLTAGE, "-", "Live battery voltage reported by the CBA device", false);
            AddField(STR_UNIT_AH, "-", "Accumulated discharge (in Amphours) drawn from the battery", false);
            AddField(STR_UNIT_WH, "-", "Accumulated discharge (in Watthours) drawn from the battery", false);
            AddField(STR_UNIT_TIME_MIN, "-", "Total test time", false);
            AddField(STR_UNIT_CURRENT, "-", "Live load current reported by the CBA device", false);
            AddField(STR_UNIT_CURRENT2, "-", "Load current reported from test data", false);
            AddField(STR_UNIT_WATT, "-", "Current Live power drawn from the battery", false);
            // Only one sample temperature field is created, labelled in Fahrenheit or Celsius from
            // the application setting. SetTemperatureUnit can rename it later.
            if (Program.g_AppSettings.DisplayFahrenheit)
            {
                AddField(STR_UNIT_TEMP_FAHRENHEIT, "-", "Sample Temperature read from the device", false);
            }
            else
            {
                AddField(STR_UNIT_TEMP_CELCIUS, "-", "Sample Temperature read from the device", false);
            }
            AddField(STR_UNIT_VOLT_DROP, "-", "Voltage drop used to calculate Internal Resistance", false);
            AddField(STR_UNIT_RESISTANCE, "-", "Measured Internal Resistance of the Battery", false);
            AddField(STR_UNIT_CYCLES, "-", "Number of charge discharge cycles remaining", false);
            AddField(STR_UNIT_MAX_WATT, "-", "Maximum wattage reached by the CBA device", false);
            AddField(STR_UNIT_AMPS_AT_MAX_WATT, "-", "Actual Amperage at the point with maxium wattage", false);

            // Adds a hidden heading row. It sits in flowFields just like a field, so it takes part
            // in every unit lookup.
            flowFields.Controls.Add(_CreatePCBLabel());
            if (Program.g_AppSettings.DisplayFahrenheit)
            {
                // The PCB unit strings end with a space, so "°F " and "°F" are different keys.
                // Without that space, this AddField would hit the duplicate check and throw.
                AddField(STR_UNIT_PCB_FAHRENHEIT, "-", "Internal Temperature read from the device", false);
            }
            else
            {
                AddField(STR_UNIT_PCB_CELCIUS, "-", "Internal Temperature read from the device", false);
            }
        }

        public void AddField(string unitID, string val)
        {
            // Both the unit key and the initial text are required. The key must be unique among
            // the children of flowFields.
            if (unitID == null || val == null)
            {
                throw new ArgumentNullException("Status: arguments should not be null");
            }

            // first, check if there is a duplicate
            FlowLayoutPanel control = _SelectField(unitID);

            // A second field with the same unit text would never be reached by _SelectField, which
            // returns the first match, so a duplicate is refused.
            if (control != null)
            {
                System.Diagnostics.Debug.Assert(false);
                throw new System.Data.DuplicateNameException("Status: found a field with duplicate units");
            }

            // The new field is appended at the bottom of the list and keeps its default
            // visibility.
            flowFields.Controls.Add(_CreateField(unitID, val));
        }

        public void AddField(string unitID, string val, string tooltip)
        {
            if (tooltip == null)
            {
                throw new ArgumentNullException("Status: tooltip text cannot be set to null");
            }

            // The field must exist before its tooltip is set. If it were missing, SetFieldTooltip
            // would create it itself with the value "0".
            AddField(unitID, val);
            SetFieldTooltip(unitID, tooltip);
        }

        public void AddField(string unitID, string val, string tooltip, bool visible)
        {
            AddField(unitID, val, tooltip);
            // The overload used during population passes false here, so every field starts hidden
            // until a value is shown.
            SetFieldVisible(unitID, visible);
        }

        public void RemoveField(string unitID)
        {
            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");

            var control = _SelectField(unitID);
            if (control == null)
                throw new System.Collections.Generic.KeyNotFoundException("no field with the specified unit was found");

            // Removing the panel from flowFields first keeps later lookups from reaching a
            // disposed control.
            flowFields.Controls.Remove(control);
            control.Dispose();
        }

        public bool FieldExists(string unitID)
        {
            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");
            var control = _SelectField(unitID);
            return control != null;
        }

        public bool IsFieldVisible(string unitID)
        {
            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");
            var control = _SelectField(unitID);
            if (control == null)
                throw new System.Collections.Generic.KeyNotFoundException("no field with the specified unit was found");
            else
                return control.Visible;
        }

        /// <summary>
        /// Empties flowFields and rebuilds the tooltip registry so that only the secondary status
        /// tip remains.
        /// </summary>
        private void _ClearFields()
        {
            // This runs on every live update with no test selected, so the fields made by
            // _CreateField are disposed and their tooltips dropped (Mono's ToolTip keeps every
            // control it was given until RemoveAll). The designer templates stay as style sources.
            string secondaryTip = toolTip1.GetToolTip(labelSecondaryStatus);
            // The children are copied to an array because Clear empties the collection that the
            // disposal loop below walks through.
            Control[] old = new Control[flowFields.Controls.Count];
            flowFields.Controls.CopyTo(old, 0);
            flowFields.Controls.Clear();
            // RemoveAll also drops the designer tooltip on labelSecondaryStatus, so it is read
            // beforehand and restored here.
            toolTip1.RemoveAll();
            toolTip1.SetToolTip(labelSecondaryStatus, secondaryTip);
            foreach (Control field in old)
                if (field != flowTemplateField1 && field != flowTemplateField2)
                    field.Dispose();
        }

        /// <summary>
        /// Hides every child of flowFields, including the PCB heading row, while keeping them all
        /// in place for later lookups.
        /// </summary>
        public void HideAllFields()
        {
            foreach (Control child in flowFields.Controls)
                child.Visible = false;
        }

        //
        // Methods for modifying the fields values
        //
        public void SetFieldValueAndShow(string unitID, string value)
        {
            // When testFlag is set the call returns silently, before the argument checks run.
            if (testFlag == true)
                return;

            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");
            if (value == null)
                throw new ArgumentNullException("Status: field value cannot be null");

            var control = _SelectField(unitID);
            if (control == null)
                throw new System.Collections.Generic.KeyNotFoundException("No field with the specified unit was found");

            ((TextBox)control.Controls[0]).Text = value;
            // Showing the field is part of setting its value. Refresh makes the new text paint
            // right away.
            control.Visible = true;
            control.Refresh();
        }
        /// <summary>
        /// Renames a field's unit label. Because lookups match on that label, the field is
        /// afterwards found only by the new unit. A missing field is first created with the value
        /// "0" under the old key and then renamed.
        /// </summary>
        public void SetFieldUnit(string unitID, string unit)
        {
            if (Disposing || IsDisposed)
                return;

            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");
            if (unit == null)
                throw new ArgumentNullException("Status: field unit cannot be null");

            var control = _SelectField(unitID);
            // A field added here is not hidden, unlike the ones created during population.
            if (control == null)  // add the field if it doesn't exist
                AddField(unitID, "0"); 

            control = _SelectField(unitID);
            if (control == null) 
            {
                System.Diagnostics.Debug.Assert(false);
                throw new System.Collections.Generic.KeyNotFoundException("No field with the specified unit was found");
            }
            ((Label)control.Controls[1]).Text = unit;            
        }
        /// <summary>
        /// Attaches the same tip to the value box, the unit label and their panel, so hovering any
        /// part of the field shows it. Like SetFieldUnit, it creates the field with "0" when the
        /// key is missing.
        /// </summary>
        public void SetFieldTooltip(string unitID, string toolTip)
        {
            if (Disposing || IsDisposed)
                return;

            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");
            if (toolTip == null)
                throw new ArgumentNullException("Status: tooltip text cannot be null");

            var control = _SelectField(unitID);
            if (control == null)  // add the field if it doesn't exist
                AddField(unitID, "0");

            control = _SelectField(unitID);
            if (control == null)
            {
                System.Diagnostics.Debug.Assert(false);
                throw new System.Collections.Generic.KeyNotFoundException("No field with the specified unit was found");
            }

            toolTip1.SetToolTip((TextBox)control.Controls[0], toolTip);
            toolTip1.SetToolTip((Label)control.Controls[1], toolTip);
            toolTip1.SetToolTip(control, toolTip);
        }
        /// <summary>
        /// Unlike the unit and tooltip setters, this throws when the key is missing rather than
        /// creating the field.
        /// </summary>
        public void SetFieldVisible(string unitID, bool visible)
        {
            if (testFlag == true)
                return;

            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");

            var control = _SelectField(unitID);
            if (control == null)
                throw new System.Collections.Generic.KeyNotFoundException("No field with the specified unit was found");

            control.Visible = visible;
        }

        //
        // Methods for modifying other aspects of the control
        //
        public void SetBackgroundColor(Color bg)
        {
            this.BackColor = bg;
        }

        public void SetBarColor(Color color)
        {
            labelBar.BackColor = color;
        }

        public void SetStatusLabel(string status)
        {
            labelStatus.Text = status;
        }

        /// <summary>
        /// Keeps the family and style of the current font and swaps only the size. The Font
        /// constructor used here takes that size in points.
        /// </summary>
        public void SetStatusLabelFontHeight(int fontHeight)
        {
            var currFont = labelStatus.Font;
            labelStatus.Font = new Font(currFont.FontFamily, (float)fontHeight, currFont.Style);
        }

        /// <summary>
        /// Null hides the line. Any other string, the empty string included, is shown.
        /// </summary>
        public void SetSecondaryStatus(string status)
        {
            if (status == null)
            {
                labelSecondaryStatus.Visible = false;
                return;
            }
            labelSecondaryStatus.Text = status;
            labelSecondaryStatus.Visible = true;
        }
        public void SetTemperatureUnit(string newUnit)
        {
            if (newUnit != STR_UNIT_TEMP_CELCIUS && newUnit != STR_UNIT_TEMP_FAHRENHEIT)
            {
                throw new ArgumentException("Status: Invalid unit to set temperature to");
            }
            // Tries both possible current labels. Trace: the field is labelled "°C" and "°F" is
            // requested. The first call renames "°C" to "°F" and returns true; the second call
            // sees "°F" equal to "°F" and returns true without a lookup.
            bool found = false;
            found |= _SetUnitIfExistsAndNonidentical(STR_UNIT_TEMP_CELCIUS, newUnit);
            found |= _SetUnitIfExistsAndNonidentical(STR_UNIT_TEMP_FAHRENHEIT, newUnit);
            if (!found)
            {
                System.Diagnostics.Debug.Assert(false);
                throw new System.InvalidProgramException("Status: Could not find temperature field");
            }
        }
        /// <summary>
        /// Same two-step rename as SetTemperatureUnit, but on the space-suffixed PCB keys, so the
        /// sample temperature field is never touched.
        /// </summary>
        public void SetPCBTemperatureUnit(string newUnit)
        {
            if (newUnit != STR_UNIT_PCB_CELCIUS && newUnit != STR_UNIT_PCB_FAHRENHEIT)
            {
                throw new ArgumentException("Status: Invalid unit to set pcb temperature to");
            }
            bool found = false;
            found |= _SetUnitIfExistsAndNonidentical(STR_UNIT_PCB_CELCIUS, newUnit);
            found |= _SetUnitIfExistsAndNonidentical(STR_UNIT_PCB_FAHRENHEIT, newUnit);
            if (!found)
            {
                System.Diagnostics.Debug.Assert(false);
                throw new System.InvalidProgramException("Status: Could not find pcb temperature field");
            }
        }
        /// <summary>
        /// Switches the total-time field between "min" and "sec" using the same two-step rename as
        /// the temperature setters.
        /// </summary>
        public void SetTimeUnit(string newUnit)
        {
            if (newUnit != STR_UNIT_TIME_MIN && newUnit != STR_UNIT_TIME_SEC)
            {
                throw new ArgumentException("Status: Invalid unit to set time to");
            }
            bool found = false;
            found |= _SetUnitIfExistsAndNonidentical(STR_UNIT_TIME_MIN, newUnit);
            found |= _SetUnitIfExistsAndNonidentical(STR_UNIT_TIME_SEC, newUnit);
            if (!found)
            {
                System.Diagnostics.Debug.Assert(false);
                throw new System.InvalidProgramException("Status: Could not find time field");
            }
        }

        //
        // Private methods
        //
        private bool _SetUnitIfExistsAndNonidentical(string unitID, string newUnit)
        {
            // When the requested unit equals the key, this reports success without checking that
            // the field exists.
            if (unitID == newUnit)
                return true;
            if (FieldExists(unitID))
            {
                SetFieldUnit(unitID, newUnit);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Walks the children of flowFields in order and returns the first whose unit label
        /// matches, or null when none does.
        /// </summary>
        private FlowLayoutPanel _SelectField(string unitID)
        {
            foreach (Control control in flowFields.Controls)
            {
                string label, value;
                // The cast and the indexing inside the helper require every child of flowFields to
                // be a FlowLayoutPanel with a TextBox at index 0 and a Label at index 1.
                _ExtractLabelValueFromPanel((FlowLayoutPanel)control, out label, out value);
                if (label == unitID)
                    return (FlowLayoutPanel)control;
            }
            return null;
        }

        private void _ExtractLabelValueFromPanel(FlowLayoutPanel control, out string label, out string value)
        {
            label = ((Label)control.Controls[1]).Text;
            value = ((TextBox)control.Controls[0]).Text;
        }

        /// <summary>
        /// Builds the hidden "PCB Temp" heading row in the same two-child layout as a field, so
        /// unit lookups can scan past it.
        /// </summary>
        private FlowLayoutPanel _CreatePCBLabel()
        {
            var flowPanel = new FlowLayoutPanel();
            flowPanel.AutoSize = true;
            flowPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowPanel.Margin = flowTemplateField1.Margin;
            flowPanel.BackColor = Color.Transparent;

            pcblLabel = new Label();
            pcblLabel.Font = labelTemplateUnit1.Font;
            pcblLabel.Margin = labelTemplateUnit1.Margin;
            pcblLabel.Size = labelTemplateUnit1.Size;
            pcblLabel.Name = "PCBLabel";
            pcblLabel.Text = "PCB Temp";
            // This later size replaces the template size copied above, widening the label to fit
            // its heading text; the left padding indents it.
            pcblLabel.Size = new System.Drawing.Size(100, 20);
            pcblLabel.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);

            // This hidden, empty box fills index 0, where _SelectField expects a TextBox in every
            // row.
            TextBox dummyTxtBox = new TextBox();
            dummyTxtBox.Visible = false;
            dummyTxtBox.Text = "";
            flowPanel.Controls.Add(dummyTxtBox);
            flowPanel.Controls.Add(pcblLabel);
            flowPanel.Visible = false;
            return flowPanel;
        }
        /// <summary>
        /// Builds a field panel that copies margin, size, alignment and font from the designer
        /// templates. The value box goes in first and the unit label second, the order that every
        /// lookup depends on.
        /// </summary>
        private FlowLayoutPanel _CreateField(string unitID, string val)
        {
            var flowPanel = new FlowLayoutPanel();
            flowPanel.AutoSize = true;
            flowPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowPanel.Margin = flowTemplateField1.Margin;
            flowPanel.BackColor = Color.Transparent;

            var textBox = new TextBox();
            textBox.Size = txtTemplateValue1.Size;
            textBox.ReadOnly = true;
            textBox.TabStop = txtTemplateValue1.TabStop;
            textBox.Text = val;
            textBox.TextAlign = txtTemplateValue1.TextAlign;

            var textLabel = new Label();
            textLabel.Font = labelTemplateUnit1.Font;
            textLabel.Margin = labelTemplateUnit1.Margin;
            textLabel.Size = labelTemplateUnit1.Size;
            textLabel.Text = unitID;

            flowPanel.Controls.Add(textBox);
            flowPanel.Controls.Add(textLabel);

            return flowPanel;
        }

        /// <summary>
        /// Requires exactly two lines, one for each message label.
        /// </summary>
        public void TriggerAndDisplayMessageOnly(string[] lines)
        {
            if (lines.Length != 2)
                throw new ArgumentOutOfRangeException("expected a 2-line array");
            // The state is set first because entering MESSAGE_ONLY hides all fields and reveals
            // the message labels. If the state is already MESSAGE_ONLY, the setter returns early,
            // but the texts below are still updated.
            MyTestState = TestState.MESSAGE_ONLY;
            labelMessage1.Text = lines[0];
            labelMessage2.Text = lines[1];
        }
        

        /// <summary>
        /// Runs on each paint of flowMain, which sits at the control's origin, so its client
        /// rectangle serves as the outline of the whole control.
        /// </summary>
        private void panel_onPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            RectangleF rect = flowMain.ClientRectangle;
            var path = GetRoundPath1(rect, 10);
            // Setting the control's Region clips it to the rounded shape, so the corners outside
            // the path are not drawn.
            this.Region = new Region(path);
            Pen p = new Pen(Color.Black, 1.75f);
            // Inset alignment keeps the 1.75-pixel stroke inside the path, so the clipping region
            // does not cut off half of it.
            p.Alignment = PenAlignment.Inset;
            g.DrawPath(p, path);
            p.Dispose();
            path.Dispose();
            base.OnPaint(e);
        }

        /// <summary>
        /// Draws the outline of GetRoundPath1 with the caller's pen and disposes the path
        /// afterwards; the pen stays owned by the caller.
        /// </summary>
        public void drawRoundRect(Graphics g, Pen pen, RectangleF rect, float radius)
        {
            GraphicsPath path = GetRoundPath1(rect, radius);
            g.DrawPath(pen, path);
            path.Dispose();
        }

        /// <summary>
        /// Builds a closed rounded rectangle whose corner arcs have the given radius. Trace for
        /// rect (0,0,100,50) with radius 10: the top edge runs from x=10 to x=80, and the top-right
        /// arc sits in the box (80,0,20,20) sweeping from 270° to 360°.
        /// </summary>
        public static GraphicsPath GetRoundPath1(RectangleF rect, float radius)
        {
            float X = rect.X;
            float Y = rect.Y;
            float Width = rect.Width;
            float Height = rect.Height;

            GraphicsPath path = new GraphicsPath();
            // Each AddLine or AddArc joins the previous point with a straight segment, so the
            // small gaps between line ends and arc starts are filled in automatically.
            path.AddLine(X + radius, Y, X + Width - radius * 2, Y);
            path.AddArc(X + Width - radius * 2, Y, radius * 2, radius * 2, 270, 90);
            path.AddLine(X + Width, Y + radius, X + Width, Y + Height - radius * 2);
            path.AddArc(X + Width - radius * 2, Y + Height - radius * 2, radius * 2, radius * 2, 0, 90);

            path.AddLine(X + Width - radius * 2, Y + Height, X + radius, Y + Height);
            path.AddArc(X, Y + Height - radius * 2, radius * 2, radius * 2, 90, 90);
            path.AddLine(X, Y + Height - radius * 2, X, Y + radius);
            path.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Here radius is the size of each arc's bounding box, so the corners have radius/2, and r2
        /// is the offset from a corner to where its arc meets the edge.
        /// </summary>
        private GraphicsPath GetRoundPath2(RectangleF Rect, int radius)
        {
            float r2 = radius / 2f;
            GraphicsPath GraphPath = new GraphicsPath();

            GraphPath.AddArc(Rect.X, Rect.Y, radius, radius, 180, 90);
            GraphPath.AddLine(Rect.X + r2, Rect.Y, Rect.Width - r2, Rect.Y);

            GraphPath.AddArc(Rect.X + Rect.Width - radius, Rect.Y, radius, radius, 270, 90);
            GraphPath.AddLine(Rect.Width, Rect.Y + r2, Rect.Width, Rect.Height - r2);

            GraphPath.AddArc(Rect.X + Rect.Width - radius, Rect.Y + Rect.Height - radius, radius, radius, 0, 90);
            GraphPath.AddLine(Rect.Width - r2, Rect.Height, Rect.X + r2, Rect.Height);

            GraphPath.AddArc(Rect.X, Rect.Y + Rect.Height - radius, radius, radius, 90, 90);
            GraphPath.AddLine(Rect.X, Rect.Height - r2, Rect.X, Rect.Y + r2);
            GraphPath.CloseFigure();
            return GraphPath;
        }

        //====================== Event Handlers ============================//
        public void flowMain_SizeChanged(object sender, System.EventArgs e)
        {
            // flowMain grows and shrinks as fields are shown or hidden, so every size change
            // triggers a repaint, and the paint handler recomputes the rounded region for the new
            // size.
            UpdateControl();
        }

        /// <summary>
        /// Called after every state change and every size change of flowMain.
        /// </summary>
        public void UpdateControl()
        {
            // Update control and draw rounded border

            Refresh(); // draws rounded border
            Update(); // calls onpaint to repaint on refresh

            // Enforces correct painting on flowMain: updating only self doesnt show correct paint
            flowMain.Update();
            // Also flushes pending paints for the field list so its rows appear with the new
            // layout.
            flowFields.Update();
        }
        internal void TestBtnHandler()
        {

        }

        private void txtTemplateValue1_TextChanged(object sender, EventArgs e)
        {

        }

        private void labelTemplateUnit1_Click(object sender, EventArgs e)
        {

        }

        public double getVoltageDrop(string unitID)
        {
            if (unitID == null)
                throw new ArgumentNullException("Status: unit cannot be null");

            var control = _SelectField(unitID);
            if (control == null)
                throw new System.Collections.Generic.KeyNotFoundException("no field with the specified unit was found");
            else
            {
                return Convert.ToDouble(control.Controls[0].Text);
            }
        }

        /// <summary>
        /// Returns a new bitmap of the control's current look. The caller owns the bitmap and must
        /// dispose it.
        /// </summary>
        public System.Drawing.Image getImage()
        {
            this.Refresh();
            Bitmap bm = new Bitmap(Width, Height);
            this.DrawToBitmap(bm, ClientRectangle);
            // Mono's DrawToBitmap paints a container without its children, so each visible child is painted over it.
            void DrawChildren(Control parent, Point at)
            {
                foreach (Control c in parent.Controls)
                {
                    if (!c.Visible || c.Width <= 0 || c.Height <= 0)
                        continue;
                    // Child positions are relative to their parent, so offsets add up. For
                    // example, flowFields at (3,80) inside flowMain at (0,0), with a field at
                    // (6,27) inside flowFields, gives (9,107).
                    Point p = new Point(at.X + c.Left, at.Y + c.Top);
                    using (Bitmap cb = new Bitmap(c.Width, c.Height))
                    using (Graphics g = Graphics.FromImage(bm))
                    {
                        c.DrawToBitmap(cb, new Rectangle(Point.Empty, c.Size));
                        g.DrawImage(cb, p);
                    }
                    DrawChildren(c, p);
                }
            }
            // The child pass runs only when the Mono runtime type can be found; on other runtimes
            // the single DrawToBitmap call above is the whole image.
            if (Type.GetType("Mono.Runtime") != null)
                DrawChildren(this, Point.Empty);
            return bm;
        }
    }
}
