/*==================
 * frmNewTest.cs *
 *================*/

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using Resources = IXMENEX.Properties.Resources;
using IXMENEX;
using static IXMENEX.TestInfo;
using System.Text.RegularExpressions;
using System.Globalization;

namespace IXMENEX
{
	internal partial class frmNewTest: frmOKCancelApplyBase
	{
		
		

		/// <summary>
		/// Gets the current edit value from the GUI specified by the step and column values
		/// </summary>
		private double MdtGuiGetColumn(int step, int column)
		{
			// A step past the last row, an empty cell or unparsable text all yield 0, because
			// conversion errors are swallowed.
			double _Result = 0;
			if (step < this.MdtGuiGetNumSteps())
			{
				object item;
				string value = null;
				item = this.datagridMDST.Rows[step].Cells[column].Value;
				if (item != null)
				{
					value = Convert.ToString(item);
				}
				if (value != null)
				{
					try
					{
						_Result = Convert.ToDouble(value);
						// Only durations are passed through frmImport.resolutionRoundSeconds.
						// Power values are returned as entered.
						if (column == 2) // duration column
						{
							_Result = frmImport.resolutionRoundSeconds(_Result);
						}
					}
					catch
					{}
				}
			}
			return _Result;
		}
		
		/// <summary>
		/// Gets the current edit value for the power setting from the GUI.
		/// </summary>
		private double MdtGuiGetPower(int step)
		{
			return MdtGuiGetColumn(step, 1);
		}
		
		/// <summary>
		/// Sets the text displayed in the GUI to the specified  power setting
		/// </summary>
		private void MdtGuiSetPower(int step, double newSetting)
		{
			MdtGuiSetColumn(step, 1, newSetting);
		}
		
		/// <summary>
		/// Gets the current edit value for the duration from the GUI.
		/// </summary>
		private double MdtGuiGetDuration(int step)
		{
			return MdtGuiGetColumn(step, 2);
		}
		
		/// <summary>
		/// Sets the text displayed in the GUI to the specified duration
		/// </summary>
		private void MdtGuiSetDuration(int step, double newDuration)
		{
			MdtGuiSetColumn(step, 2, newDuration);
		}
		
		private void resizeTblMD(int size)
		{
			this.datagridMDST.SuspendLayout();
			
			string durationDefault = "5";
			string currentDefault = "0.2";
			
			// Defaults for new rows come from the primary unit's minimum time and current when one
			// is set. Otherwise "5" and "0.2" are used.
			if (m_NullableEngine != null)
			{
				durationDefault = Convert.ToString(m_NullableEngine.getMinTime(TestType.MultipleDischarge, !this.radNoAmp.Checked));
				currentDefault = Convert.ToString(m_NullableEngine.MinCurrent);
			}
			
			// Rows are added one per pass, numbered Count + 1. Shrinking keeps the first size rows
			// by copying them, cutting the array and re-adding the same row objects after Clear.
			while (datagridMDST.Rows.Count != size)
			{
				if (datagridMDST.Rows.Count < size)
				{
					string count = Convert.ToString(datagridMDST.Rows.Count + 1);
					string currentObj = currentDefault;
					string duration = durationDefault;
					
					datagridMDST.Rows.Add(new Object[] {count, currentObj, duration});
				}
				else if (datagridMDST.Rows.Count > size)
				{
					DataGridViewRow[] rows = new DataGridViewRow[datagridMDST.Rows.Count];
					
					this.datagridMDST.Rows.CopyTo(rows, 0);
					Array.Resize(ref rows, size);
					datagridMDST.Rows.Clear();
					datagridMDST.Rows.AddRange(rows);
				}
			}
			
			this.datagridMDST.ResumeLayout();
		}
		
		private bool TestCutoffV_ReusedForChargeMonitor()
		{
			TestType selectedTestType = ((TestType) m_TestTypeSelector.SelectedTestType);
			return (selectedTestType == TestType.ChargeMonitor);
		}
		
		public void displayTooLowWarning(bool ignoreFocus = false)
		{
			// Warnings are suppressed while the code itself is updating controls.
			if (m_CodeUpdating > 0)
			{
				return;
			}
			if ((this.ContainsFocus | ignoreFocus))
			{
				IWin32Window window1 = this.labelSampleRate;
				if ((lowWarningToolTipControl != null))
				{
					// Any previous balloon is hidden first, so at most one warning shows. It is
					// anchored to labelSampleRate for 6000 ms.
					lowWarningToolTipControl.Hide(window1);
				}
				lowWarningToolTipControl = new ToolTip();
				lowWarningToolTipControl.IsBalloon = true;
				lowWarningToolTipControl.Show("Some values entered were too low and cannot be\nreached by your CBA setup.  To correct this problem\nthe software has already raised these values to the\nminimum supported by your CBA setup.", window1, 6000);
				return;
			}
			// Without focus, the timer is created once and reused. It polls every 100 ms until the
			// form regains focus.
			if ((lowWarningToolTipTimer == null))
			{
				lowWarningToolTipParent = this;
				lowWarningToolTipTimer = new Timer();
				lowWarningToolTipTimer.Tick += new EventHandler(displayTooLowWarningOnFocus);
				lowWarningToolTipTimer.Interval = 100;
			}
			lowWarningToolTipTimer.Start();
		}
		
		private void displayTooLowWarningOnFocus(object src, EventArgs ea)
		{
			if (lowWarningToolTipParent.ContainsFocus)
			{
				// ignoreFocus is passed as true so the balloon shows even if focus moves again
				// before this call completes. The timer stops after showing.
				displayTooLowWarning(true);
				lowWarningToolTipTimer.Stop();
			}
		}
		
		void udCapacity_ValueChanged(object sender, EventArgs e)
		{
			nUDTDStartingCapacity_ValueChanged(sender, e);
			
			// EstimatedTimeUpdate is skipped until a test type selector exists.
			if(m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
			}
		}
		
		void cboDynLoadType_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (m_CodeUpdating > 0)
				{
					return;
				}
				switch ((ParamType) ((ComboItem) this.cboDynLoadType.SelectedItem).Value)
				{
					case (ParamType.Current):
						this.lblDynUnit.Text = "Amps";
						break;
					case (ParamType.Resistance):
						this.lblDynUnit.Text = "Ohms";
						break;
					case (ParamType.Power):
						this.lblDynUnit.Text = "Watts";
						break;
				}
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}
		
		void txtFileName_TextChanged(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(txtFileName.Text))
			{
				MessageBox.Show("Error: Filename empty.", "Filename Empty", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			var oRegex = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
			if (oRegex.IsMatch(txtFileName.Text))
			{
				MessageBox.Show("Error: Filename cannot include these illegal characters: < > : \" / \\ | ? *", "Illegal Characters", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				// Setting Text raises this handler again, so the stripped name passes through the
				// checks below and updates Filename.
				txtFileName.Text = string.Concat(txtFileName.Text.Split(Path.GetInvalidFileNameChars()));
				
				return;
			}
			
			string dir = Path.GetDirectoryName(this.Filename);
			string ext = Path.GetExtension(this.Filename);
			
			// Only the base name is replaced: the directory and extension of Filename are kept.
			// For example, "dir\old.ext" with text "run1" becomes "dir\run1.ext" before cleaning.
			this.Filename = Path.Combine(dir, txtFileName.Text + ext);
			this.Filename = FrmCBAPanel.CleanFilenameFromPath(this.Filename);
		}
		
		void cboEngine_DropDown(object sender, System.EventArgs e)
		{
			_AssertEngineSelectPreconditions();
			// Boxes are enabled by engine count, for a type that runs on several units, before refreshing, because the refresh adds no
			// engines to a disabled box.
			bool multiSupported = SelectEngineSupportedFor((TestType) m_TestTypeSelector.SelectedTestType);
			cboEngine2.Enabled = Program.Engines.Count > 1 && multiSupported;
			cboEngine3.Enabled = Program.Engines.Count > 2 && multiSupported;
			_EngineSelectFetchConnectedEngines();
		}
		
		void cboEngine_DropDownClosed(object sender, System.EventArgs e)
		{
			_AssertEngineSelectPreconditions();
			
			// because both the all-or-nothing and connect/disconnect events for cboEngine are
			//  only exposed at the "DropDownClosed" level, this function handles both.
			//  it checks prior to deciding what behavior to execute
			ComboBox cboEngine = (ComboBox) sender;
			ComboItem selItem = (ComboItem) cboEngine.SelectedItem;
			
			if (cboEngine == cboEngine1)
			{
				// refresh the list of connected engines
				_EngineSelectFetchConnectedEngines();
				// check to see whether there's a new selctIndex for cboEngine
				//	this occurs when a 2nd engine gets connected and thereby moves all the unit indexes
				int newSelectIndex = cboEngine1.Items.IndexOf(selItem);
				if (newSelectIndex != -1) {
					cboEngine1.SelectedIndex = newSelectIndex;
				}
			
			}
			
			// check if newly initialized engine boxes resulted in eng3 not being none
			ComboItem item3 = (ComboItem) cboEngine3.SelectedItem;
			// This is the position of box 3's engine within box 2's refreshed list, or -1 when box
			// 3 has no engine or box 2 doesn't list it.
			int cboIndexEng3 = item3 != null && item3.Value != null ? _IndexOf(cboEngine2, (CBAEngine)item3.Value) : -1;
			//	also determine whether cboEng2 now contains the none option
			int cboIndex2None = _IndexOf(cboEngine2, null);
			//	check that cboEng3 still doesn't contain none
			int cboIndex3None = _IndexOf(cboEngine3, null);
			//	if none didn't move for cboEng2, and isn't found in cboEng3, and chosen eng3 was found -> it should be selected by cboEng2
			//	NB: don't assert that eng3 should remain in any easily mentionable proximity, such as previously was eng3-1 or something
			//		because that relationship can easily break/change as gui selections (and non-selections) are made
			if (cboEngine2.SelectedIndex == cboIndex2None && cboEngine3.SelectedIndex != cboIndex3None && cboIndexEng3 != -1 && cboIndex3None != -1)
			{
				// When box 2 shows None but box 3 holds an engine that box 2 can list, that engine
				// moves up into box 2.
				cboEngine2.SelectedIndex = cboIndexEng3;
				//	after calling this, #eng got bumped up, so don't forget to reset eng3
				cboEngine3.SelectedIndex = cboIndex3None;
			}
			
			int numConnEng = 0;
			if ((cboEngine1.SelectedItem != null) && (cboEngine1.Text != STR_ENGINE_SELECT_NONE))
			{
				numConnEng++;
			}
			if ((cboEngine2.SelectedItem != null) && (cboEngine2.Text != STR_ENGINE_SELECT_NONE))
			{
				numConnEng++;
			}
			if ((cboEngine3.SelectedItem != null) && (cboEngine3.Text != STR_ENGINE_SELECT_NONE))
			{
				numConnEng++;
			}
			// AMP2PC setups always use the AIU graphics, whatever the count. A count of zero falls
			// through to the HR image.
			if (this._IsAMP2PC())
			{
				handleAIUGraphics();
			}
			else if (numConnEng == 1)
			{
				pbAmplifier.Image = Resources.amplifier_0;
			}
			else if (numConnEng == 2)
			{
				pbAmplifier.Image = Resources.CBAs_2;
			}
			else if (numConnEng == 3)
			{
				pbAmplifier.Image = Resources.CBAs_3;
			}
			// this approach doesn't scale, since resources don't exist for 4+ engines
			else if (numConnEng == 4)
			{
				pbAmplifier.Image = Resources.CBAs_4;
			}
			else
			{
				pbAmplifier.Image = Resources.amplifier_0_HR;
			}
		}
		
		void cboEngine_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_AssertEngineSelectPreconditions();
			ComboBox cboEngine = (ComboBox) sender;
			ComboItem item = (ComboItem) cboEngine.SelectedItem;
			CBAEngine engNullable = (CBAEngine) item.Value;
			if (cboEngine == cboEngine1)
			{
				// The form is rebuilt only when box 1 changes to a different non-null engine.
				// Choosing "none primary" or reselecting the same unit leaves m_NullableEngine and
				// the form as they are.
				if ((engNullable != null)	&& engNullable != this.m_NullableEngine)
				{
					this.m_NullableEngine = engNullable;
					_UpdateForm();
				}
				this.NullableEngine1 = engNullable;
			}
			else if (cboEngine == cboEngine2)
			{
				this.NullableEngine2 = engNullable;
			}
			else if (cboEngine == cboEngine3)
			{
				this.NullableEngine3 = engNullable;
			}
			else
			{
				Program.g_Logger.Assert(false, "unexpected state");
			}
			// The amplifier group is disabled whenever box 2 or 3 holds an engine.
			grpAmplifier.Enabled = !(this.InMultiUnitMode());
			handleAIUGraphics();
		}
		
		// NB: should be called exactly and exclusively when m_NullableEngine has been changed to a non-null engine
		//		e.g., this should only be called in one of two places:
		//		1. when initializing the gui for a non-CBA device (e.g., an opened chart)
		//		2. after changing the primary cbo choice
		private void _UpdateForm()
		{
			// very early in code,initializing cboengine to NONE code runs and it incrs m_NullableEngine which doesn't refresh the image... check for CBA_HR here in case that happens
			pbAmplifier.Image = _IsCBA_HR()? Resources.amplifier_0_HR : Resources.amplifier_0;
			setMinTimes();
			InitForm();
			OnPopulateForm();
		}
		
		private void _InitEngineSelectLists()
		{
			_AssertEngineSelectPreconditions();
			
			// cboEngine1 is always intended to be available
			this.cboEngine1.Enabled = true;
			this.cboEngine2.Enabled = Program.Engines.Count > 1;
			this.cboEngine3.Enabled = Program.Engines.Count > 2;
			
			this._EngineSelectFetchConnectedEngines();
			this._SetEngineSelectDefaults();
		}
		
		private void _SetEngineSelectDefaults() {
			this._SelectValidatedEngineItem(this.cboEngine1, this.m_NullableEngine);
			this._SelectValidatedEngineItem(this.cboEngine2, null);
			this._SelectValidatedEngineItem(this.cboEngine3, null);
		}
		
		private void _SelectValidatedEngineItem(ComboBox engSel, CBAEngine nullableEngine) {
			int selectIndex = this._IndexOf(engSel, nullableEngine);
			// In test-properties mode a missing engine leaves the box untouched. Otherwise the box
			// is disabled so no stale choice can be made.
			if (selectIndex == -1) {
				if (m_bTestProperties)
				{
					return;
				}
				Program.g_Logger.WriteLine(ErrorLevel.WARNING, "could not find unit");
				engSel.Enabled = false;
			}
			else
			{
				engSel.SelectedIndex = selectIndex;
			}
		}
		
		private ComboItem _ToSelectEngineComboItem(CBAEngine nullableEng) {
			if (nullableEng != null){
				//distinguish CBA and AMP2PC devices
			if(nullableEng.GetType() == typeof( IXMENEX.EngineAMP2PC))
			{
                // This is an exact type match, so a subclass of EngineAMP2PC would be labeled as a
                // CBA. These labels also serve as identities for duplicate filtering.
                return new ComboItem(nullableEng, string.Format("AIU # {0}", nullableEng.SerialNumber));
			}
			else
			{
			return new ComboItem(nullableEng, string.Format("CBA # {0}", nullableEng.SerialNumber));
			}
			}
			else return new ComboItem(nullableEng, STR_ENGINE_SELECT_NONE);
		}
		
		private ComboItem _FromNonePrimarySelectedEngine() {
            return new ComboItem(null, STR_ENGINE_SELECT_NONE_PRIMARY);
		}
		
		// gets index of engNullable in engSel.Items, or -1 if not present.
		private int _IndexOf(ComboBox engSel, CBAEngine nullableEng) {
			for (int j = 0; j < engSel.Items.Count; j++) {
				ComboItem item = (ComboItem) engSel.Items[j];
				// This uses reference equality on the engine. A null argument matches the first
				// None-style item.
				if (item.Value == nullableEng) {
					return j;
				}
			}
			return -1;
		}
		
		private void _EngineSelectFetchConnectedEngines() {
			// The order matters: box 2 is filtered against box 1's selection, and box 3 against
			// both, so box 1 must be refreshed first.
			_EngineSelectFetchConnectedEngines(this.cboEngine1, this.NullableEngine1);
			_EngineSelectFetchConnectedEngines(this.cboEngine2, this.NullableEngine2, this.cboEngine1);
			_EngineSelectFetchConnectedEngines(this.cboEngine3, this.NullableEngine3, this.cboEngine1, this.cboEngine2);
		}
		
		private bool _EngineSelectFetchConnectedEngines(ComboBox engSel, CBAEngine nullableEng, params ComboBox[] cboAlreadyInitialized) {
			// this function lists all engines that are connected on the engSel combo base
			//	if engSel contains a reference to nullableEng that item is selected.
			//	if eng2 or eng3 it is also locked to not override the selection of another engine box (and is thereby also skipped)
			//	make eng2 and eng3 have the ability to choose None, which means to try using the other rule (eng1 whichever is not None)
			//	return value currently not used, but indicates whether eng param was connected
			
			Program.g_Logger.Assert(!(engSel == null), "expected control not to be null");
			
			//	iterate over all connected engines
			//	add all engines to engSel->items provided
			//		engine1 has no restrictions
			//		engine2 may not match engine1's selection
			//		engine3 may not match either engine1 nor engine2
			
			ComboItem selectItem = (ComboItem) engSel.SelectedItem;
			// The old selection is saved before clearing so it can be restored below if its engine
			// is still listed.
			engSel.Items.Clear();
			
			//	if engNullable is found, this bool is set to true
			bool foundNullableEng = false;
			
			foreach (CBAEngine engIter in Program.Engines)
		    {
				// A disabled box gets no engine items at all. Boxes 2 and 3 then hold only the
				// None entry.
				if (!engSel.Enabled)
				{
					break;
				}
				//	engine1 accepts every engine type; the other boxes only accept MPUSB and AMP2PC engines
				if (engIter.GetType() == typeof(EngineMPUSB) || engIter.GetType() == typeof(EngineAMP2PC) || engSel == this.cboEngine1 )
				{
					ComboItem engIterItem = this._ToSelectEngineComboItem(engIter);
					
					//	filter out all engines that have already been selected for eng1 or eng2
					bool bAlreadyUsed = false;
					foreach(ComboBox otherEngSel in cboAlreadyInitialized)
					{
						//	make sure the combo item exists
						if (((ComboItem) otherEngSel.SelectedItem) != null)
						{
							//	filter out previous selections
							if(((ComboItem) otherEngSel.SelectedItem).DisplayValue == engIterItem.DisplayValue)
							{
								bAlreadyUsed = true;
								break;
							}
							//	engines of a different type than an already selected one are not eligible
							if(((ComboItem) otherEngSel.SelectedItem).Value != null && engIter.GetType() != ((ComboItem) otherEngSel.SelectedItem).Value.GetType())
							{
								bAlreadyUsed = true;
								break;
							}
						}
					}
					//	add all the eligible engine boxes to the widget's list-item collection
					if (!bAlreadyUsed)
					{
						engSel.Items.Add(engIterItem);
						if(engIter == nullableEng)
						{
							foundNullableEng = true;
						}
					}
				}
		    }
			//	always add None option to engine boxes > 1 (except engSel itself)
			if(engSel != cboEngine1)
			{
				engSel.Items.Add(_ToSelectEngineComboItem(null));
			}
			
			//	only add the special "none primary" engine if nothing else exists
			if (nullableEng == null && engSel == cboEngine1)
			{
				engSel.Items.Add(_FromNonePrimarySelectedEngine());
			}
			
			
			// IF this was an already set engine select try to leave as is...
			int curSelIndex = selectItem != null? _IndexOf(engSel, (CBAEngine) selectItem.Value) : -1;
			// should be none at start
			engSel.SelectedIndex = curSelIndex != -1
				? curSelIndex
				: _IndexOf(engSel, nullableEng);
			
			return foundNullableEng;
		}
		
		public bool InMultiUnitMode() {
			// Multi-unit mode depends only on boxes 2 and 3.
			return NullableEngine2 != null || NullableEngine3 != null;
		}
		
		public bool SelectEngineSupportedFor(TestType testType) {
			switch (testType) {
			case IXMENEX.TestType.ChargeMonitor:
			case IXMENEX.TestType.DutyCycle:
			case IXMENEX.TestType.ConstantResistance:
			case IXMENEX.TestType.PowerProfile:
			case IXMENEX.TestType.QuickTest:
			case IXMENEX.TestType.Dynamic:
			case IXMENEX.TestType.InternalResistance:
				return false;
			default:
				return true;
			}
		}
		
		private void SelectEngineSetEnabled(TestType testType) {
			bool enabled = SelectEngineSupportedFor(testType);
			// Defaults are restored before boxes 2 and 3 are enabled or disabled, so a test type
			// without multi-unit support drops any extra units.
			this._SetEngineSelectDefaults();
			cboEngine2.Enabled = enabled;
			cboEngine3.Enabled = enabled;
		}
		
		private void _AssertEngineSelectPreconditions() {
			Program.g_Logger.Assert(m_NullableEngine != null, "expected for a unit to be selected by parent form");
		}

		void txtBatteryManufacturer_TextChanged(object sender, EventArgs e)
		{
			try
			{
				if (m_CodeUpdating > 0)
				{
					return;
				}
				if(this.m_bTestProperties)
				    this.m_TestInfo.BatteryManufacturer = txtBatteryManufacturer.Text;
	
				try
				{
					m_CodeUpdating++;
				}
				finally
				{
					if (m_CodeUpdating > 0)
					{
						m_CodeUpdating--;
					}
				}
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}
		
		void txtBatteryNotes_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// The newline is appended at the end of the text, not at the caret.
				this.txtBatteryNotes.AppendText(Environment.NewLine);
			}
		}
		
		void udTestCutoff_ValueChanged(object sender, EventArgs e)
		{
			NumericUpDown udTestCutoff = (NumericUpDown) sender;
			if (m_testCutoff.IsVoltageCutoff())
			{
				// self.Voltage propogates to Current, but not the reverse...
				m_testCutoff.Voltage = udTestCutoff.Value;
			}
			else
			{
				m_testCutoff.Current = udTestCutoff.Value;
			}
		}

		/// contract: not a protected method
		/// may be (harmlessly) called if mission profile is not currently active
		void OnMissionProfilePassFailChanged(object unusedSender, EventArgs e)
		{
			// With neither radio checked, the mission profile isn't active and nothing changes.
			if (!radMissionUsingTime.Checked && !radMissionUsingCapacity.Checked)
			{
				return;
			}
			RadioButton btn =
				radMissionUsingTime.Checked
				? radMissionUsingTime
				: radMissionUsingCapacity;
			
			bool usingTime;
			if (btn.Name == radMissionUsingTime.Name)
			{
				usingTime = true;
			}
			else if (btn.Name == radMissionUsingCapacity.Name)
			{
				usingTime = false;
			}
			else
			{
				Program.g_Logger.Assert(false, "unexpected radio button: " + btn.Name);
				throw new InvalidProgramException("unreachable");
			}
			
			this._SelectMissionProfilePassFailPanel(usingTime);
			if(m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
			}
		}
		
		private void _SelectMissionProfilePassFailPanel(bool usingTime)
		{
			pnlMissionUsingTime.Visible = usingTime;
			pnlMissionUsingCapacity.Visible = !usingTime;
			// Both panels are placed in the same container, so exactly one of them shows in the
			// same spot.
			pnlMissionUsingTime.Parent = this.pnlMissionPassFailType;
			pnlMissionUsingCapacity.Parent = this.pnlMissionPassFailType;
		}
		
		void chkMonitorAllowCharge_CheckedChanged(object sender, EventArgs e)
		{
			//	if allow charge checkbox is checked,
			//	update the visibility of the group starting at charger
			CheckBox checkBox = (CheckBox) sender;
			_SetChargeMonitorChargerOptionsVisible(checkBox.Checked);
		}
		
		private void _SetChargeMonitorChargerOptionsVisible(bool visible)
		{
			lblMonitorCharger.Visible = cboChargeMonitorCharger.Visible = visible;
			chkMonitorMaxChargeDurEnabled.Visible = updMonitorMaxChargeDur.Visible = cboMonitorMaxChargeDurUnit.Visible = visible;
			chkMonitorCutoffCurrentEnabled.Visible = updMonitorCutoffCurrent.Visible = lblMonitorCutoffCurrent.Visible = visible;
			updMonitorStopChargeExceeding.Visible = lblMonitorStopChargeExceedingUnit.Visible = chkMonitorStopChargeExceeding.Visible = visible;
		}
		
		void radTestType_ChargeDischarge_Paint(object sender, PaintEventArgs e)
		{
			RadioButton button = (RadioButton)sender;
			Rectangle rec = button.ClientRectangle;
			RectangleF recf = (RectangleF) rec;
			GraphicsPath path = FormControl_TestStatusData.GetRoundPath1(recf, 10);
			Pen pen = new Pen(Color.Black, 1.75f);
			// The region clips the button to the rounded path. Inset alignment keeps the border
			// stroke inside that path so the clip doesn't cut it off.
			button.Region = new Region(path);
			pen.Alignment = PenAlignment.Inset;
			e.Graphics.DrawPath(pen, path);
			pen.Dispose();
			path.Dispose();
		}

		
		
		void groupBox2_Enter(object sender, EventArgs e)
		{

		}
		
		void frmNewTest_Load(object sender, EventArgs e)
		{
			List<GelButton> convertToGel = new List<GelButton>();
			
			foreach (RadioButton button in pnlTestType.Controls)
			{
				GelButton gelButton = frmNewTest._ToGelRadioButton(button);
				gelButton.CheckedChanged += new EventHandler(this.RadTestTypeSelector_onCheckedChanged);
				convertToGel.Add(gelButton);
			}
			// The current selection is captured before the original buttons are removed, falling
			// back to DefaultOrLast.
			TestType prevSelectedTestType = (TestType) ((this.m_TestTypeSelector.SelectedTestType != null) 
			                                            ? (TestType) this.m_TestTypeSelector.SelectedTestType
			                                            : Program.g_AppSettings.LastTestType
			                                           );
			
			// The foreach above only reads the collection. Clearing happens afterwards so the loop
			// isn't invalidated.
			this.pnlTestType.Controls.Clear();
			
			this.pnlTestType.Controls.AddRange(convertToGel.ToArray());
			
			if (m_NullableEngine != null)
			{
				enableValidTestTypes();
			}
			this.m_TestTypeSelector.SelectTestTypeOr(prevSelectedTestType, TestType.MissionProfile, !m_bIsNewTestFile);
			// The handler is called directly with null args so the panels match the selection even
			// if no CheckedChanged fired.
			this.RadTestTypeSelector_onCheckedChanged(this.m_TestTypeSelector.SelectedTestTypeButton, null);
		}
		
		static private GelButton _ToGelRadioButton(RadioButton btn)
		{
			// Event handlers on the original button are not copied, so Load attaches
			// CheckedChanged to each copy.
			GelButton newRadioButton = new GelButton();
			newRadioButton.GradientTop = System.Drawing.Color.LightGray;
			newRadioButton.GradientBottom = System.Drawing.Color.Gray;
			newRadioButton.Name = btn.Name;
			newRadioButton.Checked = btn.Checked;
			newRadioButton.Enabled = btn.Enabled;
			newRadioButton.Location = btn.Location;
			newRadioButton.Size = btn.Size;
			newRadioButton.TabIndex = btn.TabIndex;
			newRadioButton.Text = btn.Text;
			newRadioButton.UseVisualStyleBackColor = btn.UseVisualStyleBackColor;
			newRadioButton.BackgroundImage = btn.BackgroundImage;
			newRadioButton.Image = btn.Image;
			newRadioButton.Appearance = btn.Appearance;
			newRadioButton.TabIndex = btn.TabIndex;
			return newRadioButton;
		}
		
		void btnSaveProfile_Click(object sender, EventArgs e)
		{
			this.OnOK();
		}

		void cbocdFirst_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboItem item = (ComboItem) cbocdFirst.SelectedItem;
			if (item == null)
			{
				return;
			}
			ChargeDischargeTestTypeData.Phase firstPhase = (ChargeDischargeTestTypeData.Phase) item.Value;
			// The charge-back options apply only when the test starts with a charge phase.
			chkcdChargeBack.Enabled = chkcdChargeBack.Visible = (firstPhase == ChargeDischargeTestTypeData.Phase.Charge);
			chkcdChargeBackFull.Enabled = chkcdChargeBackFull.Visible = (firstPhase == ChargeDischargeTestTypeData.Phase.Charge);
		}

		void cboSampleRateClone_SelectedIndexChanged(object sender, EventArgs e)
		{
		ComboBox cboSource = (ComboBox)sender;
			// Clone boxes must share cboSampleRate's data source, so that an index means the same
			// rate in both. The equality check avoids setting an unchanged index.
			if (cboSource.DataSource == null || cboSource.DataSource != cboSampleRate.DataSource)
			{
				Program.g_Logger.WriteLine(ErrorLevel.WARNING, "Failed to syncronize sample rate");
				return;
			}
			if (cboSource.SelectedIndex == cboSampleRate.SelectedIndex)
			{
				return;
			}
			this.cboSampleRate.SelectedIndex = cboSource.SelectedIndex;
		}
		
		void chkCDGraphTemp_CheckedChanged(object sender, EventArgs e)
		{
			// The temperature and current graphs are kept exclusive in this direction.
			if (chkCDGraphTemp.Checked && chkCDGraphCurrent.Checked)
			{
				this.chkCDGraphCurrent.Checked = false;
			}
		}
		
		void updMonitorMaxChargeDur_ValueChanged(object sender, EventArgs e)
		{

		}
		
		void pbAmplifier_Click(object sender, EventArgs e)
		{

		}

		void label53_Click(object sender, EventArgs e)
		{

		}

		void label56_Click(object sender, EventArgs e)
		{

		}



		void AmpNumber_Click(object sender, EventArgs e)
		{

		}
		
		void cboSampleRate_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		void btnMDExport_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog {
				AddExtension = true,
				AutoUpgradeEnabled = true,
				CheckPathExists = true,
				DefaultExt = ".csv",
				InitialDirectory = Program.g_AppSettings.WorkingDirectory,
				FileName = "MultipleDischarge.csv",
				Filter = "Comma Seperated files (*.csv)|*.csv",
				FilterIndex = 1 ,
				OverwritePrompt = true,
				Title = "Export Multiple Discharge Plan" };
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			double voltage = Convert.ToDouble( this.udVoltage.Value );
			List<MDobject> rows = new List<MDobject>();
				rows.Add(new MDobject( 0, TimeSpan.Zero, 0d, 0d ));
			double time = 0.0;
			
			// Each row's time is taken before its own duration is added, so a row marks when its
			// step begins.
			foreach (DataGridViewRow row in this.datagridMDST.Rows) {
				int step = Convert.ToInt32(  row.Cells[0].FormattedValue);
				double amperage = Convert.ToDouble(  row.Cells[1].FormattedValue);
				double duration = Convert.ToDouble( row.Cells[2].FormattedValue);
				MDobject cur = new MDobject( step, TimeSpan.FromSeconds(time), voltage, amperage );
				rows.Add (cur);
				time += duration;
			}
			// The exported plan brackets the grid: a step-0 row at zero time with 0 V and 0 A, one
			// row per step stamped with that step's cumulative start time, then a closing row
			// numbered RowCount + 1 at the total time that repeats the last step's current. For
			// example, steps (0.2 A, 5 s) and (0.5 A, 10 s) at 12 V give rows 0/00:00:00/0/0,
			// 1/00:00:00/12/0.2, 2/00:00:05/12/0.5 and 3/00:00:15/12/0.5.
			rows.Add(new MDobject( this.datagridMDST.RowCount + 1, TimeSpan.FromSeconds(time), voltage, Convert.ToDouble( this.datagridMDST.Rows[this.datagridMDST.Rows.GetLastRow(DataGridViewElementStates.None)].Cells[1].FormattedValue ) ));
			
			if (File.Exists(dialog.FileName))
			{
				File.Delete(dialog.FileName);
			}
			StreamWriter writer = null;
			try
			{
				FileStream file = new FileStream( dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
				writer = new StreamWriter( file);
				writer.WriteLine( "#,Time (HH:MM:SS),Voltage (V),Current (A)");
				foreach (MDobject point in rows)
				{
					writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "{0},{1},{2},{3}", point.step, point.time, point.voltage, point.amperage ) );
				}
				
				
			}
			finally
			{
				if (writer != null)
				{
					writer.Flush();
					writer.Close();
					writer.Dispose();
				}
			}
		}

		void label9_Click(object sender, EventArgs e)
		{

		}

		void numericUpDown1_ValueChanged(object sender, EventArgs e)
		{

		}

		void udInternalResistanceDuration_ValueChanged(object sender, EventArgs e)
		{
			if(m_TestTypeSelector != null)
				{
					EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
				}
		}

		void udInternalResistanceCurrent_ValueChanged(object sender, EventArgs e)
		{

		}

		void twoTierchkbx_CheckedChanged(object sender, EventArgs e)
		{
			if(twoTierchkbx.Checked)
				{ 
				sndTierAmpDraw.Enabled = true;
				sndTierAmpsLabel.Enabled = true;
				sndTierCurrentDrawLabel.Enabled = true;
				sndTierDuration.Enabled = true;
				sndTierDurationLabel.Enabled = true;
				sndTierSecondsLabel.Enabled = true;
				
				// In two-tier mode the first-tier duration is fixed at 1 s and the second tier
				// defaults to 3 s. Durations are set before the suggestion runs.
				udInternalResistanceDuration.Enabled = false;
				udInternalResistanceDuration.Value = Convert.ToDecimal(1);

				sndTierDuration.Value = Convert.ToDecimal(3);
					
				_btnSuggestIR_Click();
				}
			else //get back to normal
			{
				sndTierAmpDraw.Enabled = false;
				sndTierAmpsLabel.Enabled = false;
				sndTierCurrentDrawLabel.Enabled = false;
				sndTierDuration.Enabled = false;
				sndTierDurationLabel.Enabled = false;
				sndTierSecondsLabel.Enabled = false;
				
				udInternalResistanceDuration.Enabled = true;
				
				// These 1 A / 10 s values are restored, then the current is immediately recomputed
				// by the suggestion.
				udInternalResistanceCurrent.Value = Convert.ToDecimal(1.0);
				udInternalResistanceDuration.Value = Convert.ToDecimal(10);	
				
				_btnSuggestIR_Click();
			}
			if(m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
			}
		}


		void firstTierTimeLabel_Click(object sender, EventArgs e)
		{

		}
		
		void grpAmplifier_Enter(object sender, EventArgs e)
		{

		}

		void btnSuggestIR_Click(object sender, EventArgs e)
		{
			_btnSuggestIR_Click();
		}
		
		void _btnSuggestIR_Click()
			{
			Battery battery;
			if (twoTierchkbx.Checked)
			{
				
				//ticket890 revised suggestion formula
				double capacity = System.Convert.ToDouble(udCapacity.Value);

				double minWattage = this.getMinWattage();
				double sndTierAmpDrawRecommend;
				
				//we need to make sure the value is lower than the defualt that CanAmp would give
				if (minWattage < capacity*System.Convert.ToDouble(udVoltage.Value))
				{
					// The second-tier current stays just under 99% of the weakest selected unit's
					// wattage at the entered voltage, floored to 0.01 A. For example, a minimum of
					// 12 W at 12 V with capacity 2 gives floor(0.99 * 100) / 100 = 0.99 A, and the
					// first tier becomes 0.99 * 0.15 = 0.1485 A.
					sndTierAmpDrawRecommend =((Math.Floor((minWattage*.99/System.Convert.ToDouble(udVoltage.Value))*100))/100);
				} 
				else 
				{
					// When the wattage limit is not the tighter bound, the capacity figure is used
					// directly as the current.
					sndTierAmpDrawRecommend = (capacity);
				}

				double firstTierAmpDrawRecommend = sndTierAmpDrawRecommend* .15;

				// Both tiers are raised to their control minimums, so the Value assignments below
				// never fall under Minimum.
				if((firstTierAmpDrawRecommend < (double) udInternalResistanceCurrent.Minimum))
				{
					firstTierAmpDrawRecommend = (double) udInternalResistanceCurrent.Minimum;
					
					// ticket 891
					MessageBox.Show("Note: Entered Battery Capacity resulted in a suggested current draw that was below the minimum. Phase 1 draw has been set to minimum current draw value of the current CBA. This may result in an inaccurate test, however.");
					
				}
				
				if((sndTierAmpDrawRecommend < (double) sndTierAmpDraw.Minimum))
				{
					sndTierAmpDrawRecommend = (double) sndTierAmpDraw.Minimum;

					MessageBox.Show("Note: Entered Battery Capacity resulted in a suggested current draw that was below the minimum. Phase 2 draw has been set to minimum current draw value of the current CBA. This may result in a inaccurate test, however.");
					
				}
				
				udInternalResistanceCurrent.Value = Convert.ToDecimal(firstTierAmpDrawRecommend);
				sndTierAmpDraw.Value = Convert.ToDecimal(sndTierAmpDrawRecommend);
				return;
			}
			battery = new Battery((BatteryType)((ComboItem) this.cboBatteryType.SelectedItem).Value) {
					Capacity = (double) udCapacity.Value,
					NumCells = (int) udCells.Value};
			// Outside two-tier mode the current is the battery's peak load current, capped at 1 A,
			// and the duration is always 10 s.
			if (1.0 > battery.PeakLoadCurrent)
			{
				udInternalResistanceCurrent.Value = Convert.ToDecimal(battery.PeakLoadCurrent);
			}
			else
			{
				udInternalResistanceCurrent.Value = Convert.ToDecimal(1.0);
			}
			udInternalResistanceDuration.Value = Convert.ToDecimal(10);
			return;
		}
		
		private double getMinWattage()
		{
			// NullableEngine1 must be set. Units 2 and 3 only count when selected, so the result
			// is the smallest MaxWattage0 among the chosen units.
			double smallestWattageSoFar = this.NullableEngine1.MaxWattage0;
			
			//loop through additional engines and check if they've got a smaller limit
			if (this.NullableEngine2 != null)
			{
				if(this.NullableEngine2.MaxWattage0 < smallestWattageSoFar)
				{
					smallestWattageSoFar = this.NullableEngine2.MaxWattage0;
				}
			}
			if (this.NullableEngine3 != null)
			{
				if(this.NullableEngine3.MaxWattage0 < smallestWattageSoFar)
				{
					smallestWattageSoFar = this.NullableEngine3.MaxWattage0;
				}
			}
			
			return smallestWattageSoFar;
		}

		void chkMDLoop_CheckedChanged(object sender, EventArgs e)
		{

		}

		void radTestType_MissionProfile_EnabledChanged(object sender, EventArgs e)
		{

		}

		void pnlTestType_EnabledChanged(object sender, EventArgs e)
		{
			
		}
		
		void udDischargeTestAmps_ValueChanged(object sender, EventArgs e)
		{
			if(m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
			}
		}
		
		void sndTierDuration_ValueChanged(object sender, EventArgs e)
		{
			if(m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
			}
		}

		void udMissionProfileAvgCurrent_ValueChanged(object sender, EventArgs e)
		{
			if(m_TestTypeSelector != null)
			{
				EstimatedTimeUpdate((TestType) m_TestTypeSelector.SelectedTestType);
			}
		}
	}
}
