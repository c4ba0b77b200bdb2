/*
 * Manages the main form's document tabs: creating and selecting test panels, moving unit engines
 * between them, opening session files and keeping the recent-files menus in sync. It also covers
 * single-instance startup, where a second launch hands its file to the running window and exits.
 * The support-report path chains a details dialog, an optional FTP log upload, a token fetch and a
 * form POST, and the version check reads an XML feed over HTTP. Connection-count and error
 * callbacks may arrive off the UI thread, so they are marshalled onto it before any controls are
 * touched.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Devices;

using System.Xml;


namespace IXMENEX
{
	// ============================================================================ 
	// FRMMAIN.CS
	//
	// ============================================================================
	public partial class FrmMain: System.Windows.Forms.Form
	{
		#region Event Handlers
		/// <summary>
		/// Runs when the active tab changes; `oldPanel` is set elsewhere and is read here as the
		/// previously active panel. Any exception is logged, so a failed switch never propagates
		/// out of the docking control's event.
		/// </summary>
		private void dpMain_ActiveDocumentChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(dpMain.SelectedCBAPanel != null)
				{
					dpMain.SelectedCBAPanel.DockLeave();
				}

				// A panel that is running a test keeps its own state, so the engine hand-over and
				// UI refresh are skipped for it.
				if(dpMain.SelectedCBAPanel != null && dpMain.SelectedCBAPanel.TestRunning() == false) 
				{
					// The engine moves only when neither panel is testing. It is disconnected from
					// the old panel before connecting to the new one, so one engine is never
					// attached to two idle panels.
					if(oldPanel != null && oldPanel.TestRunning() == false && oldPanel.NullableEngine != null)
					{
						var engine = oldPanel.NullableEngine;
						oldPanel.DisconnectEngine();
						dpMain.SelectedCBAPanel.ConnectEngine(engine);
					}

					// Menu checks and the side panel are refreshed from the newly active panel so
					// the form reflects that panel's chart settings.
					dpMain.SelectedCBAPanel.DockEnter();
					dpMain.SelectedCBAPanel.ChtData.PanSelected = _selectPanMode;

                    SetNotesVisibleChecked(dpMain.SelectedCBAPanel.ChtData.AllLabelsVisible);
                    SetExpectedResultsChecked(dpMain.SelectedCBAPanel.getExpectedResultsChecked());
                    dpMain.SelectedCBAPanel._RefreshSidePanelOnPanelSpawn();
                    dpMain.SelectedCBAPanel.forceStatBoxUpdate();
                }

                // The status text is reset even when no panel is selected or a test is running.
                UpdateStatusText(0u, "");
			}
			catch(Exception ex)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
			}
		}
		#endregion

		#region Member Functions
        #region Hands Free Mode
        /// <summary>
        /// Decides whether this process may continue. If another instance owns the named mutex, any
        /// file passed on the command line is forwarded to that instance, and this process then
        /// ends through Environment.Exit.
        /// </summary>
        public void CheckForPreviousInstance(string mutexName)
        {
            int exitCode = 0;

            // If there is no previous instance, or if in Hands Free Mode and Multi, don't do anything
            if (!PreviousInstanceExists(mutexName) || (Program.HandsFreeMode() && (!Program.HandsFreeMode() || Program.MultiMode())))
                return;

            string[] args = System.Environment.GetCommandLineArgs();

            if (args.Length > 1)
            {
                // Previously running instance of VELVATIX exists - sending test name
                string testName = args[1];
                // If there are space characters in the fileName, we need to take them into account 
                if (args.Length > 2 && !testName.Contains(".bt2"))
                {
                    // Unquoted paths with spaces are split by the shell, so arguments are rejoined
                    // until one contains the file extension. For example, "C:\My", "Tests\a.bt2"
                    // becomes "C:\My Tests\a.bt2".
                    for (int i = 2; i < args.Length; i++)
                    {
                        testName += " " + args[i];

                        if (args[i].Contains(".bt2"))
                            break;
                    }
                }
                Program.g_Logger.WriteLine(testName);
                // A forwarding message is sent only for a file that exists; otherwise this
                // instance still exits without notifying the other one.
                if (File.Exists(testName))
                {
                    Program.g_Logger.WriteLine(args[0]);
                    CopyData cd = default(CopyData);
                    cd.dwData = new IntPtr(47);
                    // The byte count includes one extra character for the string terminator,
                    // scaled by the platform character size.
                    cd.cbData = (testName.Length + 1) * Marshal.SystemDefaultCharSize;
                    cd.lpData = testName;

                    // The first process with the fixed name is the default target; the loop then
                    // prefers one whose main window title equals the mutex name.
                    Process[] allProcesses = Process.GetProcessesByName("VELVATIX");
                    Process mainProcess = allProcesses[0];
                    foreach (Process p in allProcesses)
                    {
                        Program.g_Logger.WriteLine(p.ToString());
                        Program.g_Logger.WriteLine(p.MainWindowTitle.ToString());
                        if (p.MainWindowTitle == mutexName)
                            mainProcess = p;
                    }
                    // Sending an open test message to the previous running instance of VELVATIX.exe..
                    SendMessage(mainProcess.MainWindowHandle, WM_COPYDATA, cd.dwData, ref cd);
                    Program.g_Logger.WriteLine("Message Sent to first VELVATIX.exe instance: " + testName);
                }
            }

            // Exiting current instance of VELVATIX
            Thread.Sleep(50);
            // Hands-free runs exit with a distinct non-zero code, so a caller can tell that this
            // launch was handed off; otherwise the code is 0.
            if (Program.HandsFreeMode())
                exitCode = -7;
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Returns true when another process already owns the mutex, and false when this process
        /// has just acquired it.
        /// </summary>
        private bool PreviousInstanceExists(string mutexName)
        {
            // The mutex is kept in a field so that ownership gained here stays with this process
            // while it runs.
            _objMutex = new Mutex(false, mutexName);   // Creates a new Mutex named VELVATIX
            // WaitOne with a zero timeout returns immediately; false means another process holds
            // the mutex.
            return !_objMutex.WaitOne(0, false);        // Checks whether an instance of VELVATIX is already running.
        }

        /// <summary>
        /// Brings a top-level window with the given exact title to the front. OpenIcon restores it
        /// if minimised, then SetForegroundWindow activates it.
        /// </summary>
        private void SwitchToWindow(string strWindowtext)
        {
            int iHandle = FindWindow(null, strWindowtext).ToInt32();    // finding out the handle of the previous window

            OpenIcon(iHandle);                      // showing the previous window
            SetForegroundWindow(iHandle);           // showing the previous window
        }

        #endregion

		//Panel changed, update menu/toolbar and right-side panel
		public void SetTestState(bool testConfigured, TestState state, bool testComplete, bool dirtyState, bool pauseAllowed)
		{
			//can't change engine state on second panel if test running in first
			if(dpMain.SelectedCBAPanel != null) 
			{
				// These three actions are enabled only while the selected panel is not testing, so
				// engine settings cannot change under a running test.
				SetTestPropertiesEnabled(dpMain.SelectedCBAPanel.TestRunning() == false);
				SetExtendTestEnabled(dpMain.SelectedCBAPanel.TestRunning() == false);
				SetUnitTestEnabled(dpMain.SelectedCBAPanel.TestRunning() == false);
			}

			// The Start button is a start/pause toggle: Stopped or Paused shows Start, a running
			// test shows Pause when pausing is allowed, and otherwise it shows Start but disabled.
			if(testConfigured)
			{
				//Allow starting the test, loading a session (if running no more changes are permitted
				if(state == TestState.Stopped || state == TestState.Paused)
				{
					SetStartEnabled(true);
					SetStartToolTip("Start");
					SetStartButtonText("Start Test");
					SetStartButtonImage(Properties.Resources.Start);
				}
				else if (pauseAllowed)
				{
					SetStartEnabled(true);
					SetStartToolTip("Pause");
					SetStartButtonText("Pause Test");
					SetStartButtonImage(Properties.Resources.Pause);
				}
				else
				{
					SetStartEnabled(false);
					SetStartToolTip("Start");
					SetStartButtonText("Start Test");
					SetStartButtonImage(Properties.Resources.Start);
				}
			}
			else
			{
				//Does not allow starting the test, no test specified
				SetStartEnabled(false);
				SetStartToolTip("Start");
				SetStartButtonText("Start Test");
				SetStartButtonImage(Properties.Resources.Start);
			}

			//Dealing with 5 "session" based menu/toolbar items...
			// 1) Save
			// 2) Export
			// 3) Export Image
			// 4) Print
			// 5) Print Preview

			//Stop allowed whenever test running
			SetStopEnabled(state != TestState.Stopped);
			
			//Allow running expansion equations on the data at any time.. meaning loaded files can have values added after the fact!
			//  and the session can still be saved to capture those changes.
			SetSaveEnabled(true);
			
			//SaveAs, Export, and Export Image are always allowed if the test is configured
			SetSaveAsEnabled(true);
			SetExportEnabled(true);
			SetExportImageEnabled(true);
            SetOverlayEnabled(true);
            SetPrintEnabled(true);
            SetPrintPreviewEnabled(true);
		}

		/// <summary>
		/// Disables every test and session command. It is a no-op while any tab is selected, so it
		/// only applies after the last tab has closed.
		/// </summary>
		public void NullTestState()
		{
			//Only applies when no tab is selected
			if(dpMain.SelectedTab != null)
				return;

			//No test state, all disabled
			SetExtendTestEnabled(false);
			SetTestPropertiesEnabled(false);
			SetStartEnabled(false);
			SetStopEnabled(false);
			SetSaveEnabled(false);
			SetSaveAsEnabled(false);
			SetExportEnabled(false);
			SetExportImageEnabled(false);
            SetOverlayEnabled(false);
            SetPrintEnabled(false);
            SetPrintPreviewEnabled(false);
		}
		#endregion

		public void NewTestDocument()
		{
            // Routes through the menu handler so a programmatic new test follows the same path as
            // the user's click.
            mnuFileNewTest_Click(this, System.EventArgs.Empty);
		}

		private void NewTestDoc(CBAEngine connectEngine)
        {
            NewTestDoc(connectEngine, promptUser: true);
        }

        /// <summary>
        /// Resolves an engine, then either builds a new panel or reuses the selected one. The
        /// display title uses `_nextNum`, e.g. 3 gives "Battery3". An early return leaves
        /// `_nextNum` unchanged, so the number advances only when this method reaches its end.
        /// </summary>
        private void NewTestDoc(CBAEngine engine, bool promptUser)
        {
            // With exactly one known engine, it is taken from its current panel; this fails only
            // when the user declines to stop a running test there.
            if (engine == null && !_PromptMakeOnlyEngineAvailable(ref engine))
            {
                return;
            }

            // If no engine is found yet, multi mode asks the user and single mode takes the first
            // listed engine; cancelling or finding none abandons the new test.
            if (engine == null && !_FindEngineByPromptOrFirstAvailable(out engine))
            {
                return;
            }

            // No panel is selected, so a fresh panel is built and the engine is connected to it.
            if (dpMain.SelectedCBAPanel == null)
            {
                // No connected CBA panels - probably have at least one or more CBAs available
                FrmCBAPanel cbaPanel = new FrmCBAPanel();
                // Selecting the engine's existing panel first lets the running-test check below
                // look at the panel that currently owns it.
                _SelectPanelFor(engine);// will cause it to show and select the panel of the engine

                if (_TestRunningInPanel(engine, dpMain.SelectedCBAPanel) && dpMain.SelectedCBAPanel.PromptStopTestIfRunning() == false)
                {
                    return;
                }

                cbaPanel.ConnectEngine(engine);
                // Hands-free runs use the filename given at launch; otherwise a name is produced
                // from settings for the current day.
                if (Program.HandsFreeMode())
                    cbaPanel.Filename = Program.g_OpenFilename;
                else
                    cbaPanel.SetFilenameFromSettingsForToday();
                cbaPanel.ToolTipText = cbaPanel.Filename;
                cbaPanel.Display("Battery" + _nextNum.ToString("0"), true, engine);

                dpMain.Controls.Add(cbaPanel);
                cbaPanel.Show();
            }
            else
            {
                // The already selected panel
                // sort of a configuration from panel
                _SelectPanelFor(engine);

                // If this engine is running a test in the selected panel, the user must confirm
                // stopping it. The same panel is then redisplayed with its own engine instead of
                // creating a new tab.
                if (_TestRunningInPanel(engine, dpMain.SelectedCBAPanel))
                {
                    // confirm before we just give up, because user could have already gotten
                    // reports and other data in a paused test.
                    if (dpMain.SelectedCBAPanel.PromptStopTestIfRunning() == false)
                        return;
                    // User had wanted to start a new test in the currently running test that spot
                    // 
                    // (or in one of the multi test mode or scope mode test spot.
                    dpMain.SelectedCBAPanel.Display("Battery" + _nextNum.ToString("0"), 
                        true, dpMain.SelectedCBAPanel.NullableEngine);

                }
                else if (Program.MultiMode() || Program.Engines.ConnectedCount == 0)
                {
                    // Multi mode, or no connected units, gets an extra panel that is displayed but
                    // not connected to the engine here.
                    FrmCBAPanel cbaPanel = new FrmCBAPanel();

                    cbaPanel.Display("Battery" + _nextNum.ToString("0"), true, engine);

                    dpMain.Controls.Add(cbaPanel);
                    cbaPanel.Show();
                }
                else
                {
                    // In single mode with a connected unit, the toolbar New Test handler is used
                    // instead.
                    tsbtnNewTest_Click(this, System.EventArgs.Empty);
                }
            }
            _nextNum++;
        }

        /// <summary>
        /// Returns false only when the user refuses to stop a running test. In every other case it
        /// returns true, with `engine` possibly still null, for the next lookup step.
        /// </summary>
        private bool _PromptMakeOnlyEngineAvailable(ref CBAEngine engine)
        {
            if (engine == null && Program.Engines.Count == 1)
            {
                _SelectPanelFor(Program.Engines[0]);
                if (dpMain.SelectedCBAPanel != null &&
                    dpMain.SelectedCBAPanel.NullableEngine != null)
                {
                    if (!dpMain.SelectedCBAPanel.PromptStopTestIfRunning())
                        return false;

                    engine = dpMain.SelectedCBAPanel.NullableEngine;
                    dpMain.SelectedCBAPanel.DisconnectEngine();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when `connectEngine` has been set. In multi mode a reused selection
        /// dialog picks the engine; in single mode the first engine in the shared list is taken
        /// under its lock.
        /// </summary>
        private bool _FindEngineByPromptOrFirstAvailable(out CBAEngine connectEngine)
        {
            connectEngine = null;
            if (Program.MultiMode())
            {
                if (_frmSelectEngine == null)
                    _frmSelectEngine = new frmSelectEngine();

                // Multimode
                _frmSelectEngine.ShowDialog(this, out connectEngine);
                // A null result from the dialog means the user made no choice.
                if (connectEngine == null)
                    return false;
            }
            else
            {
                // Single CBA is connected in single mode, we could have guard against not having a panel without
                // an engine...

                // Lock the list
                lock (Program.Engines.SyncRoot)
                {
                    foreach (CBAEngine e in Program.Engines)
                    {
                        connectEngine = e;
                        break;
                    }
                }

                // An empty engine list warns the user before failing, so callers can simply
                // return.
                if (connectEngine == null)
                {
                    _WarnNoEnginesAreConnected();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only when the panel's engine has the same serial number as `engine` and its state
        /// is Started; a Paused test does not count.
        /// </summary>
        private static bool _TestRunningInPanel(CBAEngine engine, FrmCBAPanel panel)
        {
            return panel != null && engine != null && panel.NullableEngine != null &&
                panel.NullableEngine.SerialNumber == engine.SerialNumber &&
                panel.NullableEngine.TestState == TestState.Started;
        }

        /// <summary>
        /// Selects and shows the tab for an engine. The engine's ParentPanel wins if it is still a
        /// tab; otherwise the first panel whose StickySerial matches the engine's serial is used.
        /// If nothing matches, the selection is left as it was.
        /// </summary>
        private void _SelectPanelFor(CBAEngine engine)
        {
            // Callers must pass a non-null engine, since its properties are read straight after
            // this check.
            Program.g_Logger.Assert(engine != null, "");
            if (engine.ParentPanel != null)
            {
                if (dpMain.TabPages.Contains(engine.ParentPanel))
                {
                    dpMain.SelectedCBAPanel = engine.ParentPanel;
                }
                else
                {
                    foreach (C1.Win.C1Command.C1DockingTabPage page in dpMain.TabPages)
                    {
                        if (page is FrmCBAPanel && ((FrmCBAPanel) page).StickySerial == engine.SerialNumber)
                        {
                            dpMain.SelectedCBAPanel = (FrmCBAPanel)page;
                            break;
                        }
                    }
                }
                if (dpMain.SelectedCBAPanel != null)
                {
                    dpMain.SelectedCBAPanel.Show();
                }
            }
            else
            {
                foreach (C1.Win.C1Command.C1DockingTabPage page in dpMain.TabPages)
                {
                    if (page is FrmCBAPanel && ((FrmCBAPanel)page).StickySerial == engine.SerialNumber)
                    {
                        dpMain.SelectedCBAPanel = (FrmCBAPanel)page;
                        if (dpMain.SelectedCBAPanel == null)
                            break;
                        dpMain.SelectedCBAPanel.Show();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Logs the no-units warning and shows the same text to the user, with the product's short
        /// name taken from branding.
        /// </summary>
        private void _WarnNoEnginesAreConnected()
        {
            string warn = "No " + Branding.Instance.GetProductShort + " units are available.";
            Program.g_Logger.WriteLine(ErrorLevel.WARNING, warn);
            Program.WarnUser(this, warn);
        }

        /// <summary>
        /// Asks each tab to close in order and stops at the first one that refuses, so later tabs
        /// stay open and false is returned.
        /// </summary>
        private bool CloseAllDocs()
		{
			foreach(C1.Win.C1Command.C1DockingTabPage page in dpMain.TabPages)
			{
				if (!((FrmCBAPanel) page).Close())
					return false;
			}

			return true;
		}

		//File opening computing directory
		private string RetrieveOpenFileDirectory()
		{
			// Starts from the configured working directory. If that is empty or missing, it falls
			// back to the user's Personal folder, or to a fixed subfolder under it when that
			// subfolder exists.
			string path = Program.g_AppSettings.WorkingDirectory;

			try
			{
				if(string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
				{
					path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					string cbaPath = System.IO.Path.Combine(path,"CBA");

					//point to CBA folder under Personal if it exists
					if(System.IO.Directory.Exists(cbaPath))
					{
						path = cbaPath;
					}
				}
			}
			catch(Exception ex)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
			}

			return path;
		}

		private void SaveOpenFileDirectory(string directory)
		{
			// Stores the chosen directory in user settings.
			Program.g_UserSettings.OpenFileDirectory = directory;
		}

		/// <summary>
		/// Opens a session file in its own tab, or brings forward the tab that already shows it.
		/// Restores the window's saved state and size before showing the panel.
		/// </summary>
		public void OpenFile(string name)
		{
            // Normalising to a full path lets relative and absolute names for the same file match
            // the Filename check below.
            string filename = new System.IO.FileInfo(name).FullName;
            Program.g_Logger.WriteLine("opening " + filename);

            WindowState = previousState;

            this.Width = previousWidth;
            this.Height = previousHeight;

            FrmCBAPanel cbaPanel = null;

            //Load a file, first see if it's already open
            foreach(C1.Win.C1Command.C1DockingTabPage page in dpMain.TabPages)
			{
				FrmCBAPanel cbaTest = page as FrmCBAPanel;

				if(cbaTest != null && cbaTest.Filename == filename)
				{
					//Already open, bring to front
					cbaPanel = cbaTest;
                    cbaPanel.Show();
                    enableChartControlBtns(true);
					break;
				}
			}

			if(cbaPanel == null)
			{
				// A new panel is created only when no tab already holds this file; only that case
				// updates the recent-files list and both menus.
				cbaPanel = new FrmCBAPanel(filename, 0u);
				dpMain.Controls.Add(cbaPanel);
				cbaPanel.Display(filename, false, null);
                
				AddToRecentFiles(filename);
				ConfigureRecentFiles();

                enableChartControlBtns(true); 

                SetNotesVisibleEnabled(true);
            }

            // Both paths end here, so an existing or a new panel is selected, activated and
            // refreshed in the same way.
            dpMain.SelectedCBAPanel = cbaPanel;
            this.Activate();

            cbaPanel.Show();
			cbaPanel.SetTestState();

            cbaPanel.RefreshTestData();
		}

		/// <summary>
		/// Moves the file to the front of the recent list and keeps at most eight entries. For
		/// example, [a, b, c] after opening b becomes [b, a, c]; a ninth distinct file pushes the
		/// oldest off the end.
		/// </summary>
		private void AddToRecentFiles(string filename)
		{
			List<string> list = Program.g_UserSettings.GetRecentFiles();
			if(list.Contains(filename))
			{
				list.Remove(filename); //File will go to the top of the list
			}

			list.Insert(0, filename);
			while(list.Count > 8)
			{
				list.RemoveAt(list.Count-1);
			}

			Program.g_UserSettings.SetRecentFiles(list);
		}

		private void RemoveFromRecentFiles(string filename)
		{
			List<string> list = Program.g_UserSettings.GetRecentFiles();
			if(list.Contains(filename))
			{
				list.Remove(filename);
			}
		}

		/// <summary>
		/// Rebuilds the classic menu and the ribbon menu from the stored recent list, with each
		/// button's Tag holding the full path that its click handler reads.
		/// </summary>
		private void ConfigureRecentFiles()
		{
			//Load up list
			foreach(ToolStripItem item in mnuFileRecentFiles.DropDownItems)
			{
				// Handlers are detached before the items are cleared, so discarded buttons no
				// longer reference this form's handlers.
				item.Click -= new System.EventHandler(this.RecentFile_Click);
			}

			foreach(C1.Win.C1Ribbon.RibbonButton btn in rbnmenuRecentFiles.Items)
			{
				btn.Click -= new System.EventHandler(this.rbnRecentFile_Click);
			}

			mnuFileRecentFiles.DropDownItems.Clear();
			rbnmenuRecentFiles.Items.Clear();

			foreach(string file_ in Program.g_UserSettings.GetRecentFiles())
			{
				string itemText = file_;
                try
				{
					// Only the file name is shown; if that fails, the full path is used as the
					// label instead.
					itemText = ToMenuText(System.IO.Path.GetFileName(file_));
				}
				catch(Exception ex)
				{
					Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
				}

				ToolStripButton tButton = new ToolStripButton(itemText);
				tButton.Tag = file_;
				tButton.ToolTipText = file_;
				tButton.Click += new System.EventHandler(this.RecentFile_Click);

				mnuFileRecentFiles.DropDownItems.Add(tButton);

				C1.Win.C1Ribbon.RibbonButton rButton = new C1.Win.C1Ribbon.RibbonButton(itemText);
				rButton.Tag = file_;
				rButton.ToolTip = file_;
				rButton.Click += new System.EventHandler(this.rbnRecentFile_Click);

				rbnmenuRecentFiles.Items.Add(rButton);
			}

			//If nothing in the list, inform the user!
			if(mnuFileRecentFiles.DropDownItems.Count == 0)
			{
				// An empty list gets a disabled "None" entry, so the submenu never opens empty.
				mnuFileRecentFiles.DropDownItems.Add("None").Enabled = false;
			}

            if(rbnmenuRecentFiles.Items.Count == 0)
            {
                rbnmenuRecentFiles.Items.Add("None").Enabled = false;
            }
            
            //Autosize to fit new item
            mnuFileRecentFiles.DropDown.AutoSize = false;
			mnuFileRecentFiles.DropDown.AutoSize = true;
		}

		//Converts file path to safe menu text (replaces & with &&)
		private string ToMenuText(string fileText)
		{
			// Menus treat a single ampersand as a mnemonic marker, so "R&D.bt2" becomes "R&&D.bt2"
			// to show a literal ampersand.
			return fileText.Replace("&", "&&");
		}

		#region Multithreading-accessed Member Functions
            /// <summary>
            /// May be called from any thread. It is ignored once the form is disposed and otherwise
            /// runs the handler synchronously on the UI thread through Invoke. Failures inside are
            /// logged as critical, not rethrown.
            /// </summary>
            public void ErrorHandler(Exception ex)
            {
                try
                {
                    if (IsDisposed)
                        return;
                    else if (InvokeRequired)
                        Invoke(m_dgErrorHandlerInvoker, new object[] { ex });
                    else
                        ErrorHandler_l(ex);
                }
                catch (Exception ex_)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.CRITICAL, ex_.ToString());
                }
            }

            /// <summary>
            /// Logs the stack trace, then offers the user a report dialog. The text comes from the
            /// exception's "UserMessage" data entry when one is present, and otherwise a generic
            /// message is used.
            /// </summary>
            void ErrorHandler_l(Exception ex)
            {
                try
                {
                    Program.g_Logger.LogStackTrace(ErrorLevel.ERROR, ex.ToString(), -1, 5);
                    string errorMessage = ex.Data.Contains("UserMessage") ? ex.Data["UserMessage"].ToString() : "Sorry! Something went wrong.";

                    errorMessage = errorMessage + "\n\nFor troubleshooting, See " + ErrorLogger.DEFAULT_LOG_PATH + "\n\nReport Problem?";

                    DialogResult answer = DialogResult.None;
                    // The flag allows only one prompt at a time; errors that arrive while it is
                    // shown are logged but not prompted. It is cleared after OK or Cancel so later
                    // errors can prompt again.
                    if (!errormessagedisplayed)
                    {
                        errormessagedisplayed = true;
                        answer = Program.PromptUser(this, errorMessage, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        if (answer == DialogResult.OK)
                        {
                            // OK starts the support-report flow with the default log file path.
                            VELRANEX_SendSupportEmail(ErrorLogger.DEFAULT_LOG_PATH);
                            errormessagedisplayed = false;
                        }
                        else if (answer == DialogResult.Cancel)
                        {
                            errormessagedisplayed = false;
                        }
                    }
                }
                catch (Exception ex_)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.CRITICAL, ex_.ToString());
                }
            }

        #endregion

        #region VELRANEX interface

        /// <summary>
        /// Sends a support request. The details dialog comes first, and Cancel aborts; the log may
        /// then be uploaded by FTP. A session token is fetched next, and the form is posted with
        /// that token.
        /// </summary>
        public void VELRANEX_SendSupportEmail(string log_attachment_path)
        {
            // dialog to collect details from user (to/subject/etc...)
            frmSupportEmail f = new frmSupportEmail();
            DialogResult answer = f.ShowDialog(this);
            if (answer == DialogResult.Cancel)
                return;

            // if attachments, upload attachments to ftp server
            if (f.AttachLogFile)
            {
                string hostname = "ftp://support.example";
                string username = "FTP_USERNAME";
                string password = "FTP_PASSWORD";

                // The upload runs before the token request, so the log is on the server before the
                // post refers to its filename.
                _VELRANEX_FTPUpload(hostname, username, password, log_attachment_path);
            }

            // get the VELRANEX security token and post email
            string token;
            string md4token;
            // Without both the token body and the token cookie nothing is posted; the failure is
            // only logged.
            bool got_token = _VELRANEX_GetToken("http://support.example/token.php", out token, out md4token);
            if (!got_token)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, "Could not get token to upload diagnostics");
                return;
            }

            // Empty dialog fields are replaced by default email, subject and description text so
            // that no form field is sent empty.
            string response = _VELRANEX_PostSupportEmail("http://support.example/contactEmail.php?dept=ts",
                token, md4token,
                String.IsNullOrEmpty(f.Email) ? "youremail@youriso.com" : f.Email,
                Path.GetFileName(log_attachment_path), f.AttachLogFile,
				String.IsNullOrEmpty(f.Subject) ? "CBA v3 Problem" : f.Subject,
                String.IsNullOrEmpty(f.Description) ? "No Description" : f.Description);

            return;
        }

        /// <summary>
        /// GETs the token URL and returns true only when the response carries a "token" cookie. On
        /// success the body becomes the token and the cookie value the second output. Any web or
        /// other error is logged and returns false.
        /// </summary>
        private bool _VELRANEX_GetToken(string hostname, out string nullableToken, out string nullableMD4TokenCookie)
        {
            HttpWebRequest tokenRequest = (HttpWebRequest)HttpWebRequest.Create(hostname);
            nullableToken = null;
            nullableMD4TokenCookie = null;
            try
            {
                using (HttpWebResponse tokenResponse = (HttpWebResponse)tokenRequest.GetResponse())
                using (Stream responseStream = tokenResponse.GetResponseStream())
                using (StreamReader responseReader = new StreamReader(responseStream))
                {
                    // The cookie is checked before the body is read, so a response without it
                    // gives false and leaves the token null.
                    if (!_VELRANEX_ParseTokenCookie(tokenResponse, out nullableMD4TokenCookie))
                        return false;
                    nullableToken = responseReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, "request timed out: " + ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, "request error: " + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tries to get the token= cookie from the response of the
        /// token.php script on the server - allows tracking of a session.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="nullableMD4TokenCookie"></param>
        /// <returns></returns>
        private bool _VELRANEX_ParseTokenCookie(HttpWebResponse response, out string nullableMD4TokenCookie)
        {
            // Reads only the first Set-Cookie header value. For example, "token=abc; path=/" is
            // cut at the semicolon to "token=abc", splits at the '=' (index 5) into key "token"
            // and value "abc", and returns true. Any other key, or no '=', returns false.
            nullableMD4TokenCookie = null;

            string tokenName = "Set-Cookie";
            bool hasToken = false;
            // Header names are compared case-sensitively to the exact string "Set-Cookie".
            foreach (string key in response.Headers.AllKeys)
            {
                if (key == tokenName)
                    hasToken = true;
            }

            if (!hasToken)
                return false;

            string cookie = response.Headers[tokenName];
            int semicolonIndex = cookie.IndexOf(';');
            int equalsIndex = cookie.IndexOf('=');
            if (semicolonIndex != -1)
                cookie = cookie.Substring(0, semicolonIndex);

            if (equalsIndex == -1)
                return false;

            string key_ = cookie.Substring(0, equalsIndex);
            string value = cookie.Substring(equalsIndex + 1);

            if (key_ != "token")
                return false;

            nullableMD4TokenCookie = value;
            return true;
        }

        /// <summary>
        /// Builds a URL-encoded form body and POSTs it with the token cookie attached, then returns
        /// the response body as text. Unlike the token request, network errors here are not caught.
        /// </summary>
        private string _VELRANEX_PostSupportEmail(
            string hostname,
            string token,
            string MD4TokenCookie,
            string email,
            string attachmentFilename,
            bool doAttach,
            string subject,
            string message)
        {
            // build strings to send over HTTP
            string escapedEmail = Uri.EscapeDataString(email);
            // Each user-supplied value is percent-encoded so characters such as '&' or '=' cannot
            // break the form's field separation.
            string escapedAttachmentFilename = Uri.EscapeDataString(attachmentFilename);
            string escapedSubject = Uri.EscapeDataString(subject);
            string escapedMessage = Uri.EscapeDataString(message);
            
            string post = "name=Technical+Support";
            post += "&app=CBA";
            post += "&email=" + escapedEmail;
            if (doAttach)
            {
                // The filename field is sent only when a log was attached, matching the optional
                // upload step.
                post += "&filename=" + escapedAttachmentFilename;
            }
            post += "&subject=" + escapedSubject;
            post += "&message=" + escapedMessage;
            post += "&sendEmail=Email+VELRANEX+Technical+Support";
            // The token is appended as received, without escaping.
            post += "&ts=" + token;
            
            // build HTTP post
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(hostname);
            // The cookie's domain is the host of the post URL, so the container sends it with this
            // request.
            _TryAddCookie(request, new Cookie("token", MD4TokenCookie, "/", new Uri(hostname).Host));
            // The encoded body is plain ASCII, and ContentLength must equal this byte count before
            // the request stream is written.
            byte[] buffer = Encoding.ASCII.GetBytes(post);
            request.AllowAutoRedirect = true;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = buffer.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(buffer, 0, buffer.Length);
            }

            // perform HTTP post
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader responseReader = new StreamReader(responseStream))
            {
                return responseReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Does nothing if the webRequest is not HttpWebRequest.  Otherwise
        /// try to add a cookie and returns a bool indicated success.
        /// </summary>
        /// <param name="webRequest"></param>
        /// <param name="cookie"></param>
        /// <returns></returns>
        public static bool _TryAddCookie(WebRequest webRequest, Cookie cookie)
        {
            // Returns false for request types other than HttpWebRequest; otherwise it adds the
            // cookie, creating a container on first use, and returns true.
            HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;

            if (httpWebRequest == null)
                return false;

            if (httpWebRequest.CookieContainer == null)
                httpWebRequest.CookieContainer = new CookieContainer();

            httpWebRequest.CookieContainer.Add(cookie);
            return true;
        }

        /// <summary>
        /// Uploads the attachment under its own file name to the given FTP host, then logs the
        /// result after reading the server's response.
        /// </summary>
        private static void _VELRANEX_FTPUpload(string hostname, string username, string password, string attachment)
        {
            //1) Create FtpWebRequest for the upload
            string attachmentFilename = Path.GetFileName(attachment);
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(hostname + "/" + attachmentFilename);
            request.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(username, password);

            // close Logger to get its lock off attachment file...
            bool logger_open = Program.g_Logger.IsOpen();
            // The logger is closed only if it was open, so its hold on the log file is released
            // while the file is read; it is reopened afterwards in the same state.
            if (logger_open)
                Program.g_Logger.Close();
            //2) Build byte array from the attachment file
            byte[] fileContents;
            // The file is read as text and re-encoded as UTF-8, so the bytes sent may differ from
            // those stored on disk.
            using (StreamReader logFileReader = new StreamReader(attachment))
            {
                fileContents = Encoding.UTF8.GetBytes(logFileReader.ReadToEnd());
            }
            if (logger_open)
                Program.g_Logger.Open();
            
            //3) Fill up Request byte buffer
            request.ContentLength = fileContents.Length;
            // ContentLength is set before the request stream is opened, because FTP needs the size
            // before the data is written.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(fileContents, 0, fileContents.Length);
            } 

            //4) Read response to the upload request.
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
                Program.g_Logger.WriteLine(ErrorLevel.INFO, string.Format(
                    "Uploaded diagnostics log file to DALRORIX"))
                    ;
            }
        }

        /// <summary>
        /// Downloads the version feed and looks for an "item" element whose first child is "name"
        /// with the product text, and whose children 1 and 4 are "version" and "url". Returns false
        /// if the feed, the item or that layout is missing.
        /// </summary>
        public bool VELRANEX_GetLatestCBAVersion(out string version, out string url)
        {
            version = "";
            url = "";
            XmlDocument xml = _HttpToXml("http://support.example/updateversions.xml");
            if (xml == null)
                return false;

            // get the right line
            XmlNode itemToUse = null;
            // Items with fewer than seven children are skipped. If several items match, the last
            // one wins.
            foreach (XmlNode item in xml.GetElementsByTagName("item"))
            {
                if (item.ChildNodes.Count >= 7)
                {
                    XmlNode name = item.ChildNodes[0];

                    if (name.Name != "name")
                        continue;

                    // this should be CBA's updateversions item
                    if (name.InnerText == "CBA")
                        itemToUse = item;
                }
            }

            if (itemToUse == null)
                return false;

            // recognized xml against known format
            XmlNode vNode = itemToUse.ChildNodes[1];
            XmlNode urlNode = itemToUse.ChildNodes[4];
            if (vNode.Name != "version" || urlNode.Name != "url")
                return false;

            // get the values!
            string v = vNode.InnerText.Substring(0, 5);
            version = v;
            url = urlNode.InnerText;
            if (!url.StartsWith("http://"))
                url = "http://" + url;

            return true;
        }

        /// <summary>
        /// Returns the body of a GET request, or an empty string after logging any failure. Callers
        /// therefore cannot tell an empty body from an error.
        /// </summary>
        private static string _HttpGetToString(string url)
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                using (StreamReader responseReader = new StreamReader(responseStream))
                {
                    return responseReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, "request timed out: " + ex.ToString());
                return "";
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, "request error: " + ex.ToString());
                return "";
            }
        }

        private static XmlDocument _HttpToXml(string url)
        {
            string httpdata = _HttpGetToString(url);
            // An empty string from the fetch is treated as failure and returns null, the same as
            // unparsable XML.
            if (httpdata == "")
                return null;

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the feed is
            // parsed.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(httpdata);
            }
            catch (XmlException e)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, String.Format("Could not load xml document: {0}", e.ToString()));
                return null;
            }

            return doc;
        }

        #endregion

        // Multithreading-accessed member function
		public void UpdateConnectState(int connectedCount, int chargerConnected, int cmConnected)
		{
            // Connection counts arrive from other threads. Calls are queued to the UI thread with
            // BeginInvoke, which returns without waiting, so the caller is never blocked.
            if (IsDisposed)
                return;

			try
			{
				if(InvokeRequired)
				{
					BeginInvoke(_DgUpdateConnectStateInvoker, new object[] { connectedCount, chargerConnected, cmConnected });
					return;
				}

				UpdateConnectState_l(connectedCount, chargerConnected, cmConnected);

			}
			catch(Exception ex)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.StackTrace.ToString());
			}
		}

        // Multithreading-accessed member function
		private void UpdateConnectState_l(int connectedCount, int chargerConnected, int cmConnected)
		{
			try
			{
				// A higher count than last time means a unit was added; the stored count is
				// updated straight away for the next comparison.
				bool newCBAEngine = connectedCount > _connectedCount;

				_connectedCount = connectedCount;

				//On the Status Bar
				if(connectedCount > 0)
				{
					//Connected
					tsCBA.Image = Properties.Resources.USB2_Connected;
					// The tooltip wording depends on the count: 1 gives "Connected to CBA unit.",
					// while 3 gives "Connected to 3 CBA units.".
					tsCBA.ToolTipText = (connectedCount == 1 ? 
						"Connected to CBA unit." : 
						"Connected to " + connectedCount.ToString("0") + " CBA units.");
				}
				else
				{
					//Not Connected!
					tsCBA.Image = Properties.Resources.USB2_Disconnected;
					tsCBA.ToolTipText = ("Not connected to " + Branding.Instance.GetProductShort + " unit.");
				}

				//On the Tabs, those with invalid engine, try to reconnect with the newly connected one
    			lock(Program.Engines)
    			{
    				// Each engine that has no parent panel is attached to the first tab whose
    				// StickySerial matches its serial number, so reconnected units return to their
    				// old tabs.
    				foreach(CBAEngine engine in Program.Engines)
    				{
    					if(engine.ParentPanel == null)
    					{
    						foreach(C1.Win.C1Command.C1DockingTabPage page in dpMain.TabPages)
    						{
                                FrmCBAPanel cbaPanel = page as FrmCBAPanel;
    							if(cbaPanel != null)
    							{
									if(cbaPanel.StickySerial == engine.SerialNumber)
									{
										//NOTE: The same engine may be connected to multiple panels() if the test is running
										cbaPanel.ConnectEngine(engine);
										break;
									}
    							}
    						}
    					}
    				}
    			}

    			//Disconnect those no longer connected
    			foreach(C1.Win.C1Command.C1DockingTabPage page in dpMain.TabPages)
    			{
    				// A panel keeps its engine only while that engine's Started flag is set;
    				// otherwise the engine is detached.
    				FrmCBAPanel cbaPanel = page as FrmCBAPanel;
    				if(cbaPanel != null)
    				{
    					if(cbaPanel.NullableEngine != null && !cbaPanel.NullableEngine.Started)
						{
							cbaPanel.DisconnectEngine();
						}
    				}
    			}

				// Open license and engine-selection dialogs are repopulated so their lists follow
				// the new connection state.
				if(_frmLicenseKeys != null && _frmLicenseKeys.Visible)
				{
					_frmLicenseKeys.Repopulate();
				}

				if(_frmSelectEngine != null && _frmSelectEngine.Visible)
				{
					_frmSelectEngine.Repopulate();
				}

				// When no unit was added, the selected panel is told connections changed. If no
				// panel is selected, the method returns before the operating mode is recalculated.
				if(!newCBAEngine || Program.g_OpenFilename != null)
				{
					if(!newCBAEngine)
					{
						//start off with this, then see if others need it
						FrmCBAPanel cbaPanel = dpMain.SelectedTab as FrmCBAPanel;

						if(cbaPanel == null)
						{
							return;
						}

						cbaPanel.ConnectionsChanged(newConnection: false);
					}
				}

				//Ready to say what mode we're operating in
				Program.Engines.CalcOperatingMode();
			}
			catch(Exception ex)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.StackTrace.ToString());
			}
		}

        // Multithreading-accessed member function
		public void UpdateStatusText(uint[] serialNumbers, string msg)
		{
			//Update text next to connection status
			if(dpMain.SelectedCBAPanel == null ||
				   dpMain.SelectedCBAPanel.NullableEngine == null)
			{
				// With no selected panel or engine, the label shows "None Selected" whatever
				// serial numbers were passed.
				cbaMessage.Text = "None Selected";
			}
			else if ( serialNumbers.Length > 0 && 
				dpMain.SelectedCBAPanel.NullableEngine.SerialNumber == serialNumbers[0] )
			{
				// For multi-unit panels, names are joined and the message appended. For example,
				// engines named "Left" and "Right" with message "Charging" give "Left, Right -
				// Charging".
				if(dpMain.SelectedCBAPanel.OperatingMultipleUnits())
				{
					//more than one serialNumber should be supplied to UpdateStatusText
					if(serialNumbers.Length <= 1)
					{
						Program.g_Logger.LogStackTrace(ErrorLevel.WARNING,
							"expected multiple units to be connected to panel", 0, 5);
					}
					//output format Name1, Name2, Name3 - msg
					cbaMessage.Text = "";
					foreach(uint serialNumber in serialNumbers)
					{
						CBAEngine e = Program.Engines.GetFromSerial(serialNumber);
						cbaMessage.Text += e.Name + ", ";
					}
					if(cbaMessage.Text.EndsWith(", "))
					{
						// The loop leaves a trailing ", " that is trimmed here before the message
						// is added.
						cbaMessage.Text = cbaMessage.Text.Substring(0, 
							cbaMessage.Text.Length-2);
					}
					cbaMessage.Text += " - " + msg;
				}
				else
				{
					if(serialNumbers.Length != 1)
					{
						Program.g_Logger.LogStackTrace(ErrorLevel.WARNING,
							"did not expect panel to be connected to multiple", 0, 5);
					}
					// Single-unit panels use the per-serial overload with the first serial number;
					// a count other than one is logged as a warning first.
					UpdateStatusText(serialNumbers[0], msg);
				}

				// update fan status in statusbar
                // don't do this for amp2pc
                if (dpMain.SelectedCBAPanel.NullableEngine.GetType() != typeof(EngineAMP2PC))
                    _fanStatus.FanRunning = dpMain.SelectedCBAPanel.NullableEngine.Fan;
			}
		}

	}
}
