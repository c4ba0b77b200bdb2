/*
 * Shows a dialog that lists registered license keys and connected devices in one ListView, and
 * lets the user rename, license, delete, identify and update firmware on the selected row.
 * ShowDialog works on a copy of the caller's keys made by a string round-trip, and writes that
 * copy back only when the dialog returns OK. OnPopulateForm rebuilds every row from that copy,
 * then from Program.DeviceNames matched against the connected engines, chargers and cell readers,
 * and then re-runs the button-enable checks. Each row's Tag type (KeyInfo, a DeviceName subclass
 * or a string) decides which buttons are enabled and how a rename is stored. Column clicks install
 * a comparer and set the header arrows through a native set-column message, and Repopulate lets
 * other threads request a rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IXMENEX.Properties;

namespace IXMENEX
{
	internal partial class frmLicenseKeys : frmOKCancelApplyBase
	{
		#region Native User32 DLL API methods
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

		/// <summary>
		/// This overload passes the LVCOLUMN class by reference, so the list control reads the
		/// native column structure directly; ColumnSortImage uses it to change a column's format.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wp, LVCOLUMN lvcol);
		#endregion

		#region Member Variables
		/// <summary>
		/// These values are OR'd into a column's format word by ColumnSortImage; they match the
		/// header control's sort-down (0x200) and sort-up (0x400) format bits, and NONE adds no
		/// arrow.
		/// </summary>
		public enum WindowsArrow
		{
			WIN_ARROW_NONE = 0,
			WIN_ARROW_UP = 0x400,
			WIN_ARROW_DOWN = 0x200
		}

		#region Constants
		private const int LVM_GETHEADER = 4127;
		private const int HDM_SETIMAGELIST = 4616;
		private const int LVM_SETCOLUMN = 4122;
		private const int LVCF_FMT = 0x0001;
		private const int LVCF_IMAGE = 0x0010;
		private const int LVCFMT_IMAGE = 0x0800;
		private const int LVCFMT_BITMAP_ON_RIGHT = 0x1000;
		private const int LVM_GETCOLUMNW = 4191;
		/// <summary>
		/// 4192 is the list-view message base 4096 plus 96, the wide-character set-column message
		/// that ColumnSortImage sends.
		/// </summary>
		private const int LVM_SETCOLUMNW = 4192;
		#endregion

		#region Nested Types
		/// <summary>
		/// The field order and types must match the native list-view column structure, because it
		/// is marshalled sequentially; reordering or retyping a field would shift every later
		/// field. As a class it is passed as a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private class LVCOLUMN
		{
			public int mask;
			public int fmt;
			public int cx;
			public IntPtr pszText;
			public int cchTextMax;
			public int iSubItem;
			public int iImage;
			public int iOrder;
		}

		/// <summary>
		/// Each value is a column index and must stay in the same order as the headers added in
		/// InitializeComponent. The member count (12) also sizes every row's text array in
		/// OnPopulateForm.
		/// </summary>
		private enum LicenseColumns
		{
			Name = 0,
			Type,
			Serial,
			Firmware,
			Hardware,
			CalibrationDate,
			Licensetype,
			Power,
			Voltage,
			MinLoad,
			MaxCurrent,
			DACSpeed
		}

		/// <summary>
		/// Lets Repopulate marshal OnPopulateForm onto the UI thread through BeginInvoke.
		/// </summary>
		private delegate void UpdateFormInvoker();

		/// <summary>
		/// Orders ListViewItems by the text of one subitem, ascending or descending;
		/// lst_ColumnClick installs a new instance on each click, so its column and direction never
		/// change after construction.
		/// </summary>
		private class CBANamesComparer : IComparer
		{
			private int m_Column;
			private bool m_Ascending;

			public CBANamesComparer()
			{
				this.m_Column = 0;
				this.m_Ascending = true;
			}

			public CBANamesComparer(int Column, bool Ascending)
			{
				this.m_Column = Column;
				this.m_Ascending = Ascending;
			}

			public int Column
			{
				get { return this.m_Column; }
			}

			public bool Ascending
			{
				get { return this.m_Ascending; }
			}

			/// <summary>
			/// The Serial column is compared as integers so that, for example, 9 sorts before 10;
			/// as strings "10" would come first. Other columns use String.Compare, and descending
			/// order just swaps the operands.
			/// </summary>
			public int Compare(object x, object y)
			{
				try
				{
					// If we are sorting on serial numbers, we have to sort the numbers, not the strings..
					if (this.m_Column == (int) LicenseColumns.Serial)
					{
						System.Int32 Serial0 = System.Int32.Parse(((ListViewItem) x).SubItems[this.m_Column].Text);
						System.Int32 Serial1 = System.Int32.Parse(((ListViewItem) y).SubItems[this.m_Column].Text);
						return this.m_Ascending ? Serial0.CompareTo(Serial1) : Serial1.CompareTo(Serial0);
					}

					return this.m_Ascending
						       ? String.Compare(((ListViewItem) x).SubItems[this.m_Column].Text, ((ListViewItem) y).SubItems[this.m_Column].Text)
						       : String.Compare(((ListViewItem) y).SubItems[this.m_Column].Text, ((ListViewItem) x).SubItems[this.m_Column].Text);
				}
				catch (Exception e)
				{
					// A serial that does not parse, or a missing subitem, lands here; the error is
					// logged and the pair is treated as equal.
					Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString());
				}

				return 0;
			}
		}
		#endregion
		#endregion

		#region Windows Form Designer generated code
		private IContainer components;

		private System.Windows.Forms.ListView lstLicenseKeys;
		private Button btnLicense;
		private Button btnDelete;
		private ColumnHeader colCBASerial;
		private ColumnHeader colName;
		private ImageList ilListSort;
		private ColumnHeader colFirmware;
		private ToolStripMenuItem licenseToolStripMenuItem;
		private ColumnHeader colLicenseType;
		private Button btnUpdateFw;
		private ColumnHeader colCalibraiton;
		private Button btnIdentify;
		private ColumnHeader colMaxPower;
		private ColumnHeader colMaxVoltage;
		private ColumnHeader colMinCurrent;
		private ColumnHeader colMaxCurrent;
		private Label lblWriteWarning;
		private ColumnHeader colDACSpeed;
		private ColumnHeader colType;
		private ColumnHeader colHardware;
		#endregion

		#region Member Variables
		/// <summary>
		/// Serial strings, formatted with "0", that already have a row; OnPopulateForm uses it to
		/// keep a device from being listed twice.
		/// </summary>
		private List<String> m_usedSerials = new List<string>();

		/// <summary>
		/// Local copy of Keys for tracking the modifications.
		/// </summary>
		private RegisteredKeys m_Keys;

		private CBAEngineCollection m_Engines;
		private frmNewKey m_frmNewKey;
		/// <summary>
		/// Set when licensing or deleting switches Program.MultiMode, so ShowDialog can tell the
		/// user a restart is needed.
		/// </summary>
		private Boolean m_bKeysModified;
		private UpdateFormInvoker m_UpdateFormInvoker;
		#endregion

		#region Constructor
		public frmLicenseKeys()
		{
			InitializeComponent();
			// InitForm needs the controls that InitializeComponent creates, so this order must
			// stay.
			InitForm();

			this.m_UpdateFormInvoker = OnPopulateForm;
			// Closing the dialog by any route recalculates the engines' operating mode, so license
			// changes take effect on it.
			this.FormClosed += new FormClosedEventHandler(frmLicenseKeys_FormClosed);
		}
		#endregion

		#region Help
		private void Help_Event(Object sender, EventArgs e)
		{
			try
			{
				Program.g_CBAHelp.ShowTopic(this);
			}
			catch (Exception E)
			{
				// Help failures are swallowed, so a missing help topic never interrupts the
				// dialog.
				string err = E.Message;
			}
		}
		#endregion

		#region Events
		private void lstLicenseKeys_AfterLabelEdit(Object sender, LabelEditEventArgs e)
		{
			try
			{
				// A null label means the user ended the edit without changing the text, so there
				// is nothing to store.
				if (e.Label == null)
				{
					return;
				}

				// An empty or all-space name is rejected and the old text stays.
				if (e.Label.TrimEnd() == "")
				{
					e.CancelEdit = true;
					return;
				}

				// Only key rows carry a KeyInfo Tag; any other Tag makes this cast throw, which
				// sends control to the catch below where device-name rows are renamed.
				KeyInfo key = (KeyInfo)this.lstLicenseKeys.Items[e.Item].Tag;
				key.Name = e.Label;
			}
			catch
			{
				try
				{
					// Uses the selected row, which, with MultiSelect off, is the row being edited.
					// The new name is added to Program.DeviceNames as the same DeviceName
					// subclass, keeping the row's serial.
					ListViewItem item = this.lstLicenseKeys.Items[this.lstLicenseKeys.SelectedIndices[0]];
					if (item.Tag is CBAName)
					{
						Program.DeviceNames.Add(new CBAName(e.Label, ((DeviceName)item.Tag).Serial));
					}                    
                    else if (item.Tag is ChargerName)
					{
						Program.DeviceNames.Add(new ChargerName(e.Label, ((DeviceName)item.Tag).Serial));
					}
                    else if (item.Tag is AMP2PCName)
                    {
                        Program.DeviceNames.Add(new AMP2PCName(e.Label, ((DeviceName)item.Tag).Serial));
                    }                    
                    else
					{
						// Every Tag that is not one of the three types above ends in this branch.
						Program.DeviceNames.Add(new CellMonitorName(e.Label, ((DeviceName)item.Tag).Serial));
					}
				}
				catch (Exception Ex)
				{
					Program.ErrorHandler(Ex);
				}
			}
		}

		private void lstLicenseKeys_ItemActivate(Object sender, EventArgs e)
		{
			try
			{
				if (this.lstLicenseKeys.SelectedItems.Count > 0)
				{
					// Activating a row starts the same in-place rename as F2 below.
					this.lstLicenseKeys.SelectedItems[0].BeginEdit();
				}
			}
			catch (Exception ex)
			{
				Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, ex.StackTrace);
			}
		}

		private void lstLicenseKeys_KeyDown(Object sender, KeyEventArgs e)
		{
			try
			{
				Keys KeyCode = e.KeyCode;
				if (KeyCode == Keys.F2 && this.lstLicenseKeys.SelectedItems.Count > 0)
				{
					this.lstLicenseKeys.SelectedItems[0].BeginEdit();
				}
			}
			catch (Exception ex)
			{
				Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, ex.StackTrace);
			}
		}

		private void lstLicenseKeys_SelectedIndexChanged(Object sender, EventArgs e)
		{
			try
			{
				// Selection changes are the main trigger for re-checking which buttons apply to
				// the new row.
				this.SetDynamicButtonsEnabled();
			}
			catch (Exception ex)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
			}
		}

		private void lst_ColumnClick(Object sender, ColumnClickEventArgs e)
		{
			try
			{
				ListView view = (ListView)sender;
				// Null until the first click after each OnPopulateForm, because that method clears
				// the sorter.
				CBANamesComparer SortColumn = (CBANamesComparer)view.ListViewItemSorter;
				WindowsArrow newArrow = WindowsArrow.WIN_ARROW_UP;

				// Clicking the sorted column again flips the direction; any other column starts
				// ascending. Trace: the first click on column 3 gives UP (ascending), the second
				// gives DOWN, the third UP again.
				if (SortColumn != null && SortColumn.Column == e.Column)
				{
					newArrow = SortColumn.Ascending ? WindowsArrow.WIN_ARROW_DOWN : WindowsArrow.WIN_ARROW_UP;
				}

				for (int index = 0; index < view.Columns.Count; index++)
				{
					// Every other column gets NONE so that only the clicked header shows an arrow.
					this.ColumnSortImage(view, index, index == e.Column ? newArrow : WindowsArrow.WIN_ARROW_NONE);
				}

				// Assigning a sorter makes the ListView sort its items at once; ascending is true
				// exactly when the arrow is UP.
				view.ListViewItemSorter = new CBANamesComparer(e.Column, newArrow == WindowsArrow.WIN_ARROW_UP);
			}
			catch (Exception ex)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
			}
		}

		private void ColumnSortImage(ListView view, int index, WindowsArrow Arrow)
		{
			// Only the upper bound is checked here.
			if (index >= view.Columns.Count)
			{
				throw new ArgumentOutOfRangeException("Column index out of range");
			}

			LVCOLUMN column = new LVCOLUMN();
			column.mask = LVCF_FMT;
			//Set the format based on the sort order.
			column.mask = LVCF_FMT;                                         //Setting the Format as the only Mask        
			// The arrow bits plus LVCFMT_BITMAP_ON_RIGHT, e.g. UP gives 0x400 + 0x1000 = 0x1400;
			// NONE gives 0x1000.
			column.fmt = ((int) Arrow) + LVCFMT_BITMAP_ON_RIGHT; //Setting the Image on the right
			column.iImage = 0;
			column.cchTextMax = 0;
			column.cx = 0;
			column.iOrder = 0;
			column.iSubItem = 0;
			column.pszText = new IntPtr(0);
			IntPtr result = SendMessageW(view.Handle, LVM_SETCOLUMNW, new IntPtr(index), column);
		}

		/// <summary>
		/// Delegatge to repopulate the form.
		/// </summary>
		public void Repopulate()
		{
			// Can be called from any thread: off the UI thread it queues OnPopulateForm with
			// BeginInvoke and returns without waiting, and on the UI thread it rebuilds at once. A
			// disposed form is left alone.
			if (!this.IsDisposed)
			{
				try
				{
					if (this.InvokeRequired)
					{
						this.BeginInvoke(this.m_UpdateFormInvoker);
					}
					else
					{
						this.OnPopulateForm();
					}
				}
				catch (Exception ex)
				{
					Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
				}
			}
		}

		void frmLicenseKeys_FormClosed(object sender, EventArgs e)
		{
			Program.Engines.CalcOperatingMode();
		}

		void frmLicenseKeys_FormClosing(object sender, EventArgs e)
		{
			// Recalculates the operating mode and then commits through OnOK.
			Program.Engines.CalcOperatingMode();
			this.OnOK();
		}

		private void btnLicense_Click(Object sender, EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				// The mode is sampled before the key is added, so it can be compared with the mode
				// afterwards.
				Boolean multiMode = Program.MultiMode();

				if (this.m_frmNewKey == null)
				{
					this.m_frmNewKey = new frmNewKey();
				}

				// Needs a selected row; SetLicenseEnabled keeps the button disabled without one.
				ListViewItem item = this.lstLicenseKeys.SelectedItems[0];
				KeyInfo key;
				DialogResult res;
				if (item.Tag is KeyInfo)
				{
					// Subitem 0 is the name and subitem 2 the serial. A key row also pre-fills the
					// licensee and key; other rows start with both blank.
					res = this.m_frmNewKey.ShowDialog(this, item.SubItems[0].Text, item.SubItems[2].Text, ((KeyInfo)item.Tag).Licensee, ((KeyInfo)item.Tag).LicenseKey, out key);
				}
				else
				{
					res = this.m_frmNewKey.ShowDialog(this, item.SubItems[0].Text, item.SubItems[2].Text, "", "", out key);
				}

				if (res == DialogResult.OK)
				{
					// The new key goes into Program.RegisteredKeys, m_Keys is then set to whatever
					// that property returns, and the list is rebuilt from it.
					Program.RegisteredKeys.Add(key);
					this.m_Keys = Program.RegisteredKeys;
					this.OnPopulateForm();

					// Together the two tests flag a change only when exactly one of the before and
					// after samples is multi mode. Trace: false then true passes both tests; true
					// then true fails the inner test.
					if (multiMode || Program.MultiMode())
					{
						if (!multiMode || !Program.MultiMode())
						{
							this.m_bKeysModified = true;
						}
					}

					this.OnModified();
				}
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

		private void btnDelete_Click(Object sender, EventArgs e)
		{
			try
			{
				// Guards against a click with no selection, since the Tag cast below needs a row.
				if (this.lstLicenseKeys.SelectedItems.Count == 0)
				{
					return;
				}

				this.Cursor = Cursors.WaitCursor;
				int I = this.lstLicenseKeys.SelectedIndices[0];
				// SetDeleteEnabled allows this button only for rows whose Tag is a KeyInfo, so
				// this cast matches the row.
				KeyInfo key = (KeyInfo)this.lstLicenseKeys.Items[I].Tag;

				DialogResult res = Program.PromptUser(this, "Are you sure you want to delete CBA Serial #" + key.Serial, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
				                                      MessageBoxDefaultButton.Button1);

				if (res == DialogResult.Yes)
				{
					Boolean multiMode = Program.MultiMode();

					// Removes the key from the local copy first; the global list is searched by
					// serial below.
					this.m_Keys.Remove(key);

					// Need to locate a matching key in case the keys are modified.
					KeyInfo keyInfo = null;
					// The loop does not break, so when several keys share the serial the last
					// match is the one removed.
					foreach (KeyInfo info in Program.RegisteredKeys)
					{
						if (info.Serial == key.Serial)
						{
							keyInfo = info;
						}
					}

					Program.RegisteredKeys.Remove(keyInfo);

					// Ensure we remove all matching keys (there may be old license keys for a device that can be found in the registry)
					for (int k = 0; k < this.m_Keys.Count; k++)
					{
						if (this.m_Keys[k].Serial == key.Serial)
						{
							this.m_Keys.RemoveAt(k);
							// Don't increment the counter.
							k--;
						}
					}

					// The rebuild runs before the multi-mode check, using the same
					// before-and-after rule as btnLicense_Click.
					this.OnPopulateForm();

					if (multiMode || Program.MultiMode())
					{
						if (!multiMode || !Program.MultiMode())
						{
							this.m_bKeysModified = true;
						}
					}

					this.OnModified();
				}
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

		private void SetLicenseEnabled()
		{
			// Licensing needs write access and a selection, and is refused for charger and
			// cell-monitor rows; key, CBA, AMP2PC and amp rows qualify.
			this.btnLicense.Enabled = Program.g_AppSettings.isWriteable && this.lstLicenseKeys.SelectedItems.Count != 0
			                          && !(this.lstLicenseKeys.SelectedItems[0].Tag is ChargerName) && !(this.lstLicenseKeys.SelectedItems[0].Tag is CellMonitorName);
		}

		private void SetIdentifyEnabled()
		{
			// Image index 1 is the connected icon set in InitForm, so only rows with a connected
			// device can be identified.
			this.btnIdentify.Enabled = this.lstLicenseKeys.SelectedItems.Count != 0 && this.lstLicenseKeys.SelectedItems[0].ImageIndex == 1;
		}

		private UInt32 SetUpdateEnabled()
		{
			// Returns the selected row's serial, or 0 when there is no selection or the text is
			// not a number, because TryParse sets res to 0 on failure.
			UInt32 res = 0;
			this.btnUpdateFw.Enabled = false;
			if (this.lstLicenseKeys.SelectedItems.Count != 0 && UInt32.TryParse(this.lstLicenseKeys.SelectedItems[0].SubItems[2].Text, out res))
			{
				CBAEngine engine = Program.Engines.GetFromSerial(res);
				// An exact type test, so only EngineMPUSB itself, not a subclass, enables firmware
				// update.
				if (engine != null && engine.GetType() == typeof(EngineMPUSB))
				{
					this.btnUpdateFw.Enabled = true;
				}
			}
			return res;
		}

		private void SetDeleteEnabled()
		{
			this.btnDelete.Enabled = Program.g_AppSettings.isWriteable && this.lstLicenseKeys.SelectedItems.Count > 0 && this.lstLicenseKeys.SelectedItems[0].Tag is KeyInfo;
		}

		private void SetDynamicButtonsEnabled()
		{
			// Each setter reads the current selection on its own, so the call order does not
			// change the result.
			this.SetDeleteEnabled();
			this.SetLicenseEnabled();
			this.SetUpdateEnabled();
			this.SetIdentifyEnabled();
		}

		private void btnUpdateFw_Click(Object sender, EventArgs e)
		{
			// The check is repeated at click time to get the serial and to confirm that the engine
			// is still present.
			UInt32 res = this.SetUpdateEnabled();
			if (this.btnUpdateFw.Enabled)
			{
				CBAEngine engine = Program.Engines.GetFromSerial(res);
				if (engine != null)
				{
					frmUpdateChooseFile Dialog = new frmUpdateChooseFile();
					Dialog.ShowDialog(this, res);
					// The list is rebuilt after the update dialog closes, so the rows show the
					// device's state afterwards.
					this.OnPopulateForm();  // Clear out the form.
				}
			}
		}

		private void btnIdentify_Click(Object sender, EventArgs e)
		{
			if (lstLicenseKeys.SelectedItems.Count > 0)
			{
				try
				{
					// Subitem 6 is the License Type column; OnPopulateForm writes "Cell Monitor"
					// and "Charger" there for those devices, and every other row is looked up
					// among the engines by the serial in subitem 2.
					switch (lstLicenseKeys.SelectedItems[0].SubItems[6].Text)
					{
						case "Cell Monitor":
							Program.CellReaders.GetFromSerial(UInt32.Parse(lstLicenseKeys.SelectedItems[0].SubItems[2].Text)).Identify();
							break;
						case "Charger":
							Program.Chargers.GetFromSerial(UInt32.Parse(lstLicenseKeys.SelectedItems[0].SubItems[2].Text)).Identify();
							break;
						default:
							Program.Engines.GetFromSerial(UInt32.Parse(lstLicenseKeys.SelectedItems[0].SubItems[2].Text)).Identify();
							break;
					}
				}
				catch (Exception ex)
				{
					// Parse or lookup failures are reported through Program.ErrorHandler.
					Program.ErrorHandler(ex);
				}
			}
		}
		#endregion

		#region UI Functions

		/// <summary>
		/// Shows the dialog and allows the user to make changes on key names.
		/// </summary>
		/// <param name="Parent"></param>
		/// <param name="Keys"></param>
		/// <param name="Names"></param>
		/// <param name="Engines"></param>
		/// <returns>OK or Cancel</returns>
		public DialogResult ShowDialog(Form Parent, RegisteredKeys Keys, DeviceNames Names, CBAEngineCollection Engines)
		{
			// The caller's keys are copied by serialising them to a string and parsing it into a
			// new RegisteredKeys, so edits here reach the caller only through the Parse on OK
			// below.
			this.m_Keys = new RegisteredKeys(Keys.ToString());
			this.m_Engines = Engines;
			this.m_bKeysModified = false;

			this.lstLicenseKeys.Select();

			DialogResult res = base.ShowDialog(Parent);
			if (res == DialogResult.OK)
			{
				// Writes the edited copy back into the caller's object.
				Keys.Parse(this.m_Keys.ToString());
			}

			if (this.m_bKeysModified)
			{
				// The restart notice is shown whenever the mode flag was set, whatever button
				// closed the dialog.
				Program.NotifyUser(this, "You must exit and restart the program before changes will take affect.", MessageBoxIcon.Asterisk);
			}
			return res;
		}

		/// <summary>
		/// Initializes any form variables.
		/// </summary>
		private void InitForm()
		{
			// The image order sets the icon meaning used across the form: index 0 is disconnected
			// and index 1 is connected.
			this.lstLicenseKeys.SmallImageList = new ImageList();
			this.lstLicenseKeys.SmallImageList.Images.Add(Resources.USB2_Disconnected);
			this.lstLicenseKeys.SmallImageList.Images.Add(Resources.USB2_Connected);

            if (Program.g_AppSettings.isWriteable)
            {
                this.lblWriteWarning.Visible = false;
                // Without the warning label, the list grows from its designer height of 183 to 199
                // to fill the freed space.
                this.lstLicenseKeys.Height = 199;
            }

			this.Text = Branding.Instance.GetProductShort + " Devices";
		}

		/// <summary>
		/// Populates the ListView to display information about a list
		/// of the found CBAs.
		/// </summary>
		protected override void OnPopulateForm()
		{
			// BeginUpdate here and EndUpdate in the finally block keep the control from redrawing
			// on each Add, even if a step throws.
			this.lstLicenseKeys.BeginUpdate();

			try
			{
				this.lstLicenseKeys.Items.Clear();
				// Create a new list, no threading issues this way...
				this.m_usedSerials = new List<string>();
				// Clearing the sorter keeps rows in insertion order: keys first, then unlicensed
				// devices.
				this.lstLicenseKeys.ListViewItemSorter = null;
				ListViewItem lvItem;
				Int16 I = 0;

				this.lstLicenseKeys.SelectedIndices.Clear();
				this.lstLicenseKeys.SelectedItems.Clear();

				//Add all registered CBAs
				foreach (KeyInfo key in m_Keys)
				{
					// Only the first key with a given serial gets a row. Serials are formatted
					// with "0" (1234 gives "1234") so they match the strings checked in the
					// device-name loop.
					if (this.m_usedSerials.Contains(key.Serial.ToString("0")))
					{
						continue;
					}
					{
						string[] Items = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
						// Rows start as disconnected and switch to icon 1 when a connected engine
						// has the same serial.
						I = 0;  // I is the icon index to use (0 = Disconnected, 1 = Connected)
						Items[(int) LicenseColumns.Name] = Utils.RemoveSerial(key.Name);
						Items[(int) LicenseColumns.Serial] = key.Serial.ToString("0");
						this.m_usedSerials.Add(Items[(int) LicenseColumns.Serial]);
						Items[(int) LicenseColumns.Firmware] = "";
						Items[(int) LicenseColumns.CalibrationDate] = "";

						// Every engine is checked for each key; only a matching serial fills the
						// device columns below.
						foreach (CBAEngine engine in Program.Engines)
						{
							if (key.Serial == engine.SerialNumber)
							{
								I = 1;
								if (engine is Engine_USBxpress)
								{
									Items[(int) LicenseColumns.Type] = "II/III";
								}
								else if (engine is EngineMPUSB)
								{
									// The third VersionInfo byte picks the Type label: 64 gives
									// IV, 80 gives HR, and 96, 97 and 112 give V; any other value
									// leaves the column blank.
									if (engine.VersionInfo()[2] == 64)
									{
										Items[(int) LicenseColumns.Type] = "IV";
									}
                                    else if (engine.VersionInfo()[2] == 80)
                                    {
                                        Items[(int)LicenseColumns.Type] = "HR";
                                    }
                                    else if (engine.VersionInfo()[2] == 96)
                                    {
                                        Items[(int)LicenseColumns.Type] = "V";
                                    }
                                    else if (engine.VersionInfo()[2] == 97)
                                    {
                                        Items[(int)LicenseColumns.Type] = "V";
                                    }
                                    else if (engine.VersionInfo()[2] == 112)
                                    {
                                        Items[(int)LicenseColumns.Type] = "V";
                                    }
								}

								Items[(int) LicenseColumns.Firmware] = engine.VersionString();
								// A firmware date of 1970-01-01 is shown as Uncalibrated, except
								// on AMP2PC engines, which always show the date.
								if (engine.FirmwareDate == new DateTime(1970, 1, 1) && !(engine is EngineAMP2PC))
								{
									Items[(int) LicenseColumns.CalibrationDate] = "Uncalibrated";
								}
								else
								{
									Items[(int) LicenseColumns.CalibrationDate] = engine.FirmwareDate.ToShortDateString();
								}

								if (engine is EngineMPUSB)
								{
									// The same byte picks the hardware label: 96 gives Rev 1, 97
									// gives Rev 4 and 112 gives Rev 3; other values leave it
									// blank.
									if (engine.VersionInfo()[2] == 96)
									{
										Items[(int) LicenseColumns.Hardware] = "Rev 1";
									}
									else if (engine.VersionInfo()[2] == 97)
									{
										Items[(int) LicenseColumns.Hardware] = "Rev 4";
									}
									else if (engine.VersionInfo()[2] == 112)
									{
										Items[(int) LicenseColumns.Hardware] = "Rev 3";
									}
								}

								Items[(int) LicenseColumns.Power] = engine.MaxWattage.ToString();
								Items[(int) LicenseColumns.Voltage] = engine.MaxVoltage.ToString();
								Items[(int) LicenseColumns.MinLoad] = engine.MinCurrent.ToString();
								Items[(int) LicenseColumns.MaxCurrent] = engine.MaxCurrent.ToString();
								if (engine.Device is DeviceMPUSB)
								{
									// MPUSB devices report 100 ms when they have the fast DAC;
									// every other case shows 1000 ms.
									if ((engine.Device as DeviceMPUSB).UnitHasFastDac)
									{
										Items[(int) LicenseColumns.DACSpeed] = "100 ms";
									}
									else
									{
										Items[(int) LicenseColumns.DACSpeed] = "1000 ms";
									}
								}
								else
								{
									Items[(int) LicenseColumns.DACSpeed] = "1000 ms";
								}
							}

							// This test is outside the serial match, so each AMP2PC engine's amps
							// are listed while handling any key; the Find on the item name below
							// keeps each amp to one row.
							if (engine is EngineAMP2PC)
							{
								ArrayList ampArray = ((DeviceAMP2PC) engine.Device).AmpInfo();
								foreach (DeviceAMP2PC.AmpData ampData in ampArray)
								{
									// Put in the AMP2PC header
									string[] AmpItems = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
									string AmpName = "Amp #" + ampData.serialNumber;
									AmpItems[(int) LicenseColumns.Serial] = ampData.serialNumber;
									AmpItems[(int) LicenseColumns.Firmware] = ampData.firmwareVersion;
									AmpItems[(int) LicenseColumns.Name] = AmpName;
									lvItem = new ListViewItem(AmpItems, 1);
									lvItem.Name = AmpName;
									// The Tag is a plain string, so amp rows have no KeyInfo or
									// DeviceName behind them.
									lvItem.Tag = AmpName;
									// Keep duplicates from showing up
									if (this.lstLicenseKeys.Items.Find(AmpName, false).Length == 0)
									{
										this.lstLicenseKeys.Items.Add(lvItem);
									}
								}
							}
						}
						// Always add the main header with all licensing.
						if (key.Multi)
						{
							// The license type depends only on the key, so it is filled in whether
							// or not the device is connected.
							Items[(int) LicenseColumns.Licensetype] = LicenseKeyType.Multi.ToString();
						}
						else
						{
							Items[(int) LicenseColumns.Licensetype] = LicenseKeyType.Extended.ToString();
						}

						lvItem = new ListViewItem(Items, I);
						// A KeyInfo Tag is what enables Delete and makes a rename update the key's
						// name.
						lvItem.Tag = key;

						this.lstLicenseKeys.Items.Add(lvItem);
					} // Keys loop
				}

				// Show unlicensed CBAs
				foreach (DeviceName name in Program.DeviceNames)
				{
					CBAName cbaName = null;
					ChargerName bb = null;
					CellMonitorName cbCellMonitorName = null;
					AMP2PCName ampName = null;
					// CBA names
					if (name is CBAName)
					{
						cbaName = (CBAName) name;

						// Just skip, since this has already been added...
						if (this.m_usedSerials.Contains(cbaName.Serial.ToString("0")))
						{
							continue;
						}

						{
							string[] Items = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
							I = 0;  // I is the icon index to use (0 = Disconnected, 1 = Connected)
							Items[(int) LicenseColumns.Name] = Utils.RemoveSerial(cbaName.Name);

							foreach (CBAEngine engine in Program.Engines)
							{
								if (cbaName.Serial == engine.SerialNumber)
								{
									I = 1;
									if (engine is Engine_USBxpress)
									{
										Items[(int) LicenseColumns.Type] = "II/III";
									}
									else if (engine is EngineMPUSB)
									{
										// Same mapping as the key loop, except that 80 is not
										// listed here, so it leaves Type blank.
										if (engine.VersionInfo()[2] == 64)
										{
											Items[(int) LicenseColumns.Type] = "IV";
										}
										else if (engine.VersionInfo()[2] == 96)
										{
											Items[(int) LicenseColumns.Type] = "V";
										}
                                        else if (engine.VersionInfo()[2] == 97)
                                        {
                                            Items[(int)LicenseColumns.Type] = "V";
                                        }
                                        else if (engine.VersionInfo()[2] == 112)
                                        {
                                            Items[(int)LicenseColumns.Type] = "V";
                                        }
									}

									Items[(int) LicenseColumns.Serial] = cbaName.Serial.ToString("0");
									// The serial is recorded only once a matching engine is found,
									// and the row is added inside that match, so a name with no
									// connected engine gets no row.
									this.m_usedSerials.Add(Items[(int) LicenseColumns.Serial]);
									Items[(int) LicenseColumns.Firmware] = engine.VersionString();
									if (engine.FirmwareDate == new DateTime(1970, 1, 1) && !(engine is EngineAMP2PC))
									{
										Items[(int) LicenseColumns.CalibrationDate] = "Uncalibrated";
									}
									else
									{
										Items[(int) LicenseColumns.CalibrationDate] = engine.FirmwareDate.ToShortDateString();
									}

									if (engine is EngineMPUSB)
									{
										if (engine.VersionInfo()[2] == 96)
										{
											Items[(int) LicenseColumns.Hardware] = "Rev 1";
										}
										else if (engine.VersionInfo()[2] == 97)
										{
											Items[(int) LicenseColumns.Hardware] = "Rev 4";
										}
										else if (engine.VersionInfo()[2] == 112)
										{
											Items[(int) LicenseColumns.Hardware] = "Rev 3";
										}
									}

									Items[(int) LicenseColumns.Power] = engine.MaxWattage.ToString();
									Items[(int) LicenseColumns.Voltage] = engine.MaxVoltage.ToString();
									Items[(int) LicenseColumns.MinLoad] = engine.MinCurrent.ToString();
									Items[(int) LicenseColumns.MaxCurrent] = engine.MaxCurrent.ToString();
									if (engine.Device is DeviceMPUSB)
									{
										if ((engine.Device as DeviceMPUSB).UnitHasFastDac)
										{
											Items[(int) LicenseColumns.DACSpeed] = "100 ms";
										}
										else
										{
											Items[(int) LicenseColumns.DACSpeed] = "1000 ms";
										}
									}
									else
									{
										Items[(int) LicenseColumns.DACSpeed] = "1000 ms";
									}

									lvItem = new ListViewItem(Items, I);
									// A CBAName Tag leaves Delete disabled but allows License.
									lvItem.Tag = cbaName;
									this.lstLicenseKeys.Items.Add(lvItem);
								}
							}
						}
					}
						// AMP2PC Names
					else if (name is AMP2PCName)
					{
						ampName = (AMP2PCName) name;

						// Just skip, since this has already been added...
						if (this.m_usedSerials.Contains(ampName.Serial.ToString("0")))
						{
							continue;
						}

						{
							string[] Items = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
							I = 0;  // I is the icon index to use (0 = Disconnected, 1 = Connected)
							Items[(int) LicenseColumns.Name] = Utils.RemoveSerial(ampName.Name);

							foreach (CBAEngine engine in Program.Engines)
							{
								if (ampName.Serial == engine.SerialNumber)
								{
									I = 1;
									Items[(int) LicenseColumns.Serial] = ampName.Serial.ToString("0");
									this.m_usedSerials.Add(Items[(int) LicenseColumns.Serial]);
									Items[(int) LicenseColumns.Firmware] = engine.VersionString();

									Items[(int) LicenseColumns.Power] = engine.MaxWattage.ToString();
									Items[(int) LicenseColumns.Voltage] = engine.MaxVoltage.ToString();
									Items[(int) LicenseColumns.MinLoad] = engine.MinCurrent.ToString();
									Items[(int) LicenseColumns.MaxCurrent] = engine.MaxCurrent.ToString();
									// AMP2PC rows always show a fixed 50 ms; Type, hardware and
									// calibration date stay blank.
									Items[(int) LicenseColumns.DACSpeed] = "50 ms";
									lvItem = new ListViewItem(Items, I);
									lvItem.Tag = ampName;
									this.lstLicenseKeys.Items.Add(lvItem);

									// Now add in the specific AMP 
									if (engine is EngineAMP2PC)
									{
										ArrayList ampArray = ((DeviceAMP2PC) engine.Device).AmpInfo();
										foreach (DeviceAMP2PC.AmpData ampData in ampArray)
										{
											// Put in the AMP2PC header
											string[] AmpItems = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
											string AmpName = "Amp #" + ampData.serialNumber;
											AmpItems[(int) LicenseColumns.Serial] = ampData.serialNumber;
											AmpItems[(int) LicenseColumns.Firmware] = ampData.firmwareVersion;
											AmpItems[(int) LicenseColumns.Name] = AmpName;
											lvItem = new ListViewItem(AmpItems, 1);
											lvItem.Name = AmpName;
											lvItem.Tag = AmpName;
											// Keep duplicates from showing up
											if (this.lstLicenseKeys.Items.Find(AmpName, false).Length == 0)
											{
												this.lstLicenseKeys.Items.Add(lvItem);
											}
										}
									}
								}
							}
						}
					}
						// Charger names
					else if (name is ChargerName)
					{
						bb = (ChargerName) name;
						{
							// Charger and cell-monitor names are not checked against
							// m_usedSerials; a row is added for each connected device with that
							// serial, always with the connected icon.
							foreach (ChargerIO chgr in Program.Chargers)
							{
								if (bb.Serial == chgr.SerialNumber)
								{
									String[] Items = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
									Items[(int) LicenseColumns.Name] = Utils.RemoveSerial(bb.Name);
									// Unlike the CBA rows, this serial uses plain ToString rather
									// than the "0" format.
									Items[(int) LicenseColumns.Serial] = bb.Serial.ToString();
									Items[(int) LicenseColumns.Firmware] = chgr.VersionString();
									Items[(int) LicenseColumns.CalibrationDate] = chgr.FirmwareDate.ToShortDateString();
									// btnIdentify_Click reads this text to route Identify to the
									// charger list.
									Items[(int) LicenseColumns.Licensetype] = "Charger";
									if (chgr.MaxWattageIsLinear)
									{
										Items[(int) LicenseColumns.Power] = chgr.MaxWattage(0).ToString();
									}
									else
									{
										Items[(int) LicenseColumns.Power] = "Varies (";
										Items[(int) LicenseColumns.Power] += chgr.MaxWattage(chgr.MaxVoltage1()).ToString("0.0");
										Items[(int) LicenseColumns.Power] += " Watts@" + chgr.MaxVoltage1().ToString("0.0") + "Volts";
										Items[(int) LicenseColumns.Power] += " to ";
										Items[(int) LicenseColumns.Power] += chgr.MaxWattage(chgr.MaxVoltage2()).ToString("0.0");
										Items[(int) LicenseColumns.Power] += " Watts@" + chgr.MaxVoltage2().ToString("0.0") + "Volts";
										Items[(int) LicenseColumns.Power] += ")";
									}

									Items[(int) LicenseColumns.Voltage] = chgr.MaxVoltage.ToString();
									Items[(int) LicenseColumns.MinLoad] = chgr.MinCurrent.ToString();
									Items[(int) LicenseColumns.MaxCurrent] = chgr.MaxCurrent(0).ToString();

									lvItem = new ListViewItem(Items, 1);
									lvItem.Tag = bb;
									this.lstLicenseKeys.Items.Add(lvItem);
								}
							}
						}
					}
						// Cell Monitor Names
					else if (name is CellMonitorName)
					{
						cbCellMonitorName = (CellMonitorName) name;
						{
							foreach (CellReadIO cell in Program.CellReaders)
							{
								if (cbCellMonitorName.Serial == cell.SerialNumber)
								{
									String[] Items = new String[Enum.GetNames(typeof(LicenseColumns)).Length];
									Items[(int) LicenseColumns.Name] = Utils.RemoveSerial(cbCellMonitorName.Name);
									Items[(int) LicenseColumns.Serial] = cbCellMonitorName.Serial.ToString();
									Items[(int) LicenseColumns.Firmware] = "?";
									// btnIdentify_Click reads this text to route Identify to the
									// cell readers.
									Items[(int) LicenseColumns.Licensetype] = "Cell Monitor";

									lvItem = new ListViewItem(Items, 1);
									lvItem.Tag = cbCellMonitorName;
									this.lstLicenseKeys.Items.Add(lvItem);
								}
							}
						}
					}
				} // end DeviceNames foreach
			}
			finally
			{
				this.lstLicenseKeys.EndUpdate();
				// Runs after EndUpdate; the selection was cleared above, so the buttons are
				// re-evaluated against an empty selection.
				this.SetDynamicButtonsEnabled();
			} // try
		}

		protected override void OnOK()
		{
			try
			{
				// Errors from the base commit are reported through Program.ErrorHandler instead of
				// escaping the button handler.
				base.OnOK();
			}
			catch (Exception Ex)
			{
				Program.ErrorHandler(Ex);
			}
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLicenseKeys));
            this.lstLicenseKeys = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colCBASerial = new System.Windows.Forms.ColumnHeader();
            this.colFirmware = new System.Windows.Forms.ColumnHeader();
            this.colHardware = new System.Windows.Forms.ColumnHeader();
            this.colCalibraiton = new System.Windows.Forms.ColumnHeader();
            this.colLicenseType = new System.Windows.Forms.ColumnHeader();
            this.colMaxPower = new System.Windows.Forms.ColumnHeader();
            this.colMaxVoltage = new System.Windows.Forms.ColumnHeader();
            this.colMinCurrent = new System.Windows.Forms.ColumnHeader();
            this.colMaxCurrent = new System.Windows.Forms.ColumnHeader();
            this.colDACSpeed = new System.Windows.Forms.ColumnHeader();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnLicense = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.ilListSort = new System.Windows.Forms.ImageList(this.components);
            this.btnUpdateFw = new System.Windows.Forms.Button();
            this.btnIdentify = new System.Windows.Forms.Button();
            this.lblWriteWarning = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(133, 227);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(170, 227);
            this.btnCancel.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(688, 227);
            // 
            // lstLicenseKeys
            // 
            this.lstLicenseKeys.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstLicenseKeys.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colType,
            this.colCBASerial,
            this.colFirmware,
            this.colHardware,
            this.colCalibraiton,
            this.colLicenseType,
            this.colMaxPower,
            this.colMaxVoltage,
            this.colMinCurrent,
            this.colMaxCurrent,
            this.colDACSpeed});
            this.lstLicenseKeys.FullRowSelect = true;
            this.lstLicenseKeys.HideSelection = false;
            this.lstLicenseKeys.LabelEdit = true;
            this.lstLicenseKeys.Location = new System.Drawing.Point(12, 12);
            this.lstLicenseKeys.MultiSelect = false;
            this.lstLicenseKeys.Name = "lstLicenseKeys";
            this.lstLicenseKeys.Size = new System.Drawing.Size(764, 183);
            this.lstLicenseKeys.TabIndex = 1;
            this.lstLicenseKeys.UseCompatibleStateImageBehavior = false;
            this.lstLicenseKeys.View = System.Windows.Forms.View.Details;
            this.lstLicenseKeys.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstLicenseKeys_AfterLabelEdit);
            this.lstLicenseKeys.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lst_ColumnClick);
            this.lstLicenseKeys.ItemActivate += new System.EventHandler(this.lstLicenseKeys_ItemActivate);
            this.lstLicenseKeys.SelectedIndexChanged += new System.EventHandler(this.lstLicenseKeys_SelectedIndexChanged);
            this.lstLicenseKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstLicenseKeys_KeyDown);
            // 
            // colName
            // 
            this.colName.Text = "    Name";
            this.colName.Width = 53;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 36;
            // 
            // colCBASerial
            // 
            this.colCBASerial.Text = "Serial #";
            this.colCBASerial.Width = 62;
            // 
            // colFirmware
            // 
            this.colFirmware.Text = "Firmware";
            // 
            // colHardware
            // 
            this.colHardware.Text = "Hardware";
            // 
            // colCalibraiton
            // 
            this.colCalibraiton.Text = "Calibration Date";
            this.colCalibraiton.Width = 95;
            // 
            // colLicenseType
            // 
            this.colLicenseType.Text = "License Type";
            this.colLicenseType.Width = 80;
            // 
            // colMaxPower
            // 
            this.colMaxPower.Text = "Power";
            this.colMaxPower.Width = 50;
            // 
            // colMaxVoltage
            // 
            this.colMaxVoltage.Text = "Voltage";
            this.colMaxVoltage.Width = 52;
            // 
            // colMinCurrent
            // 
            this.colMinCurrent.Text = "MinLoad";
            this.colMinCurrent.Width = 68;
            // 
            // colMaxCurrent
            // 
            this.colMaxCurrent.Text = "Max Current";
            this.colMaxCurrent.Width = 72;
            // 
            // colDACSpeed
            // 
            this.colDACSpeed.Text = "ADC Speed";
            this.colDACSpeed.Width = 72;
            // 
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            // 
            // btnLicense
            // 
            this.btnLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLicense.Enabled = false;
            this.btnLicense.Location = new System.Drawing.Point(312, 227);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(88, 24);
            this.btnLicense.TabIndex = 2;
            this.btnLicense.Text = "L&icense";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Location = new System.Drawing.Point(406, 226);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(88, 24);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "De&lete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // ilListSort
            // 
            this.ilListSort.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilListSort.ImageStream")));
            this.ilListSort.TransparentColor = System.Drawing.Color.Magenta;
            this.ilListSort.Images.SetKeyName(0, "SortUp.bmp");
            this.ilListSort.Images.SetKeyName(1, "SortDown.bmp");
            // 
            // btnUpdateFw
            // 
            this.btnUpdateFw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdateFw.Location = new System.Drawing.Point(500, 227);
            this.btnUpdateFw.Name = "btnUpdateFw";
            this.btnUpdateFw.Size = new System.Drawing.Size(88, 24);
            this.btnUpdateFw.TabIndex = 105;
            this.btnUpdateFw.Text = "Update F/W";
            this.btnUpdateFw.UseVisualStyleBackColor = true;
            this.btnUpdateFw.Click += new System.EventHandler(this.btnUpdateFw_Click);
            // 
            // btnIdentify
            // 
            this.btnIdentify.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIdentify.Location = new System.Drawing.Point(594, 227);
            this.btnIdentify.Name = "btnIdentify";
            this.btnIdentify.Size = new System.Drawing.Size(88, 23);
            this.btnIdentify.TabIndex = 106;
            this.btnIdentify.Text = "Identify";
            this.btnIdentify.UseVisualStyleBackColor = true;
            this.btnIdentify.Click += new System.EventHandler(this.btnIdentify_Click);
            // 
            // lblWriteWarning
            // 
            this.lblWriteWarning.AutoSize = true;
            this.lblWriteWarning.Location = new System.Drawing.Point(9, 211);
            this.lblWriteWarning.Name = "lblWriteWarning";
            this.lblWriteWarning.Size = new System.Drawing.Size(354, 13);
            this.lblWriteWarning.TabIndex = 107;
            this.lblWriteWarning.Text = "You don\'t have write access, therefore some features have been disabled";
            // 
            // frmLicenseKeys
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(788, 263);
            this.Controls.Add(this.lblWriteWarning);
            this.Controls.Add(this.btnIdentify);
            this.Controls.Add(this.btnUpdateFw);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.lstLicenseKeys);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmLicenseKeys";
            this.Text = "CBA Devices";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Help_Event);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.lstLicenseKeys, 0);
            this.Controls.SetChildIndex(this.btnLicense, 0);
            this.Controls.SetChildIndex(this.btnDelete, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnUpdateFw, 0);
            this.Controls.SetChildIndex(this.btnIdentify, 0);
            this.Controls.SetChildIndex(this.lblWriteWarning, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
