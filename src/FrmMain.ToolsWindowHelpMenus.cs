/*
 * Menu, ribbon and toolbar handlers for the main window drive the engine (unit) panels hosted as
 * tab pages in dpMain: picking an engine, registering keys, splitting the view, showing help, and
 * starting, stopping, appending or quick-loading tests. Most handlers read
 * dpMain.SelectedCBAPanel, act on that panel or its NullableEngine, and report failures through
 * Program.ErrorHandler or the logger. After a test starts, _OnTestStartCleanup closes empty panels
 * and same-titled panels that have no engine, then makes sure the first engine has a panel. Paired
 * Set* helpers keep the duplicate ribbon buttons on different tabs in the same state, and
 * _selectPanMode is shared by the pan/zoom toggles and the Shift-key handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using C1.Win.C1Command;
using C1.Win.C1Chart;
using C1.Win.C1Ribbon;
using System.Drawing.Printing;

namespace IXMENEX
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Returns the engine of the selected panel when it has one; otherwise asks the user to
        /// pick one through FrmCBAPanel.SelectEngineInMultiMode. If nothing is picked, the user is
        /// warned and the method returns null, so callers must check the result.
        /// </summary>
        private CBAEngine _TrySelectEngineOrPrompt()
        {
            CBAEngine result;
            if (this.dpMain.SelectedCBAPanel != null && this.dpMain.SelectedCBAPanel.NullableEngine != null)
            {
                result = this.dpMain.SelectedCBAPanel.NullableEngine;
            }
            else
            {
                result = FrmCBAPanel.SelectEngineInMultiMode(this);
                if (result == null)
                {
                    Program.WarnUser(this, "No device was found to select");
                    result = null;
                }
            }
            return result;
        }
        /// <summary>
        /// The license dialog instance is kept in _frmLicenseKeys. When the user cancels, the early
        /// return skips the reset at the end, so the same instance is reused next time; after OK or
        /// a caught exception the field is cleared and a fresh dialog is built on the next click.
        /// </summary>
        private void mnuToolsRegister_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (this._frmLicenseKeys == null)
                {
                    this._frmLicenseKeys = new frmLicenseKeys();
                }
                DialogResult dialogResult = this._frmLicenseKeys.ShowDialog(this, Program.RegisteredKeys, Program.DeviceNames, Program.Engines);
                if (dialogResult != DialogResult.OK)
                {
                    return;
                }
                else
                {
                    // A failure while refreshing panel names is only logged, so the new keys and
                    // names are still saved below.
                    try
                    {
                        foreach (C1DockingTabPage c1DockingTabPage in this.dpMain.TabPages)
                        {
                            FrmCBAPanel frmCBAPanel = c1DockingTabPage as FrmCBAPanel;
                            if (frmCBAPanel != null)
                            {
                                // Each open panel re-reads its display name, which may depend on
                                // the newly registered keys and device names.
                                frmCBAPanel.RefreshCBAName();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
                    }
                    // Keys and names are stored as strings in the app settings and written out at
                    // once, so they survive a restart.
                    Program.g_AppSettings.Keys = Program.RegisteredKeys.ToString();
                    Program.g_AppSettings.Names = Program.DeviceNames.ToString();
                    Program.g_AppSettings.Save();
                }
            }
            catch (Exception ex2)
            {
                Program.ErrorHandler(ex2);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            this._frmLicenseKeys = null;
        }

        /// <summary>
        /// Each calibration item is ORed across all engines, so one engine with a temperature probe
        /// (or extended rights) is enough to enable it. The handler only turns these items on; it
        /// never turns them off. Current calibration is enabled unconditionally.
        /// </summary>
        private void mnuToolsLabCalibrate_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                foreach (CBAEngine engine in Program.Engines)
                {
                    this.mnuToolsCalibrateTempProbe.Enabled |= engine.IsTempProbeConnected();
                    this.rbnbtnTools_TempCalib.Enabled |= engine.IsTempProbeConnected();
                    this.mnuToolsCalibrateVoltage.Enabled |= Program.ExtendedAllowed(engine);
                    this.rbnbtnTools_CalibVolt.Enabled |= Program.ExtendedAllowed(engine);
                }
                this.mnuToolsCalibrateCurrent.Enabled = true;
                this.rbnbtnTools_CalibCurr.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Only enables the horizontal-split item, and only when a tab is selected; with no
        /// selected tab the item keeps its current state.
        /// </summary>
        private void mnuWindow_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                C1DockingTabPage selectedTab = this.dpMain.SelectedTab;
                if (selectedTab == null)
                {
                    return;
                }
                bool enabled = true;
                this.mnuWindowHorizontal.Enabled = enabled;
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }
        /// <summary>
        /// Public entry so other code can split the view without a menu event; the handler ignores
        /// both of its arguments.
        /// </summary>
        public void splitTab()
        {
            this.mnuWindowHorizontal_Click(null, null);
        }
        /// <summary>
        /// Moves the selected tab into a second docking panel shown below dpMain in splitMain. With
        /// no tabs, or no selected tab, it throws and the catch only logs, so nothing changes on
        /// screen.
        /// </summary>
        private void mnuWindowHorizontal_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.dpMain.TabPages.Count < 1 || this.dpMain.SelectedTab == null)
                {
                    throw new Exception("Error: No selected tab to split");
                }
                this.splitMain.Panel1.Controls.Add(this.dpMain);

                this.splitMain.Panel2.Controls.Add(this.dpSecondary);
                this.dpSecondary.Enabled = true;
                this.dpSecondary.Visible = true;
                this.splitMain.Enabled = true;
                this.splitMain.Visible = true;
                this.dpMain.Dock = DockStyle.Fill;
                this.dpSecondary.Dock = DockStyle.Fill;
                // Adding the tab page to dpSecondary's Controls takes it out of dpMain, since a
                // WinForms control has one parent.
                this.dpSecondary.Controls.Add(this.dpMain.SelectedTab);
                this.rbnbtnUnsplitWindow.Enabled = true;
                this.splitMain.BringToFront();
                // Starts with an even split: a splitter 600 pixels high gets a distance of 300.
                this.splitMain.SplitterDistance = this.splitMain.Height / 2;
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }
        /// <summary>
        /// Undoes the split: every page in dpSecondary, plus its selected tab, goes back into
        /// dpMain, the split container is hidden and disabled, and dpMain is placed back on the
        /// form and filled. Errors are only logged.
        /// </summary>
        public void rbnbtnUnsplitWindow_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (C1DockingTabPage tp in this.dpSecondary.Controls)
                {
                    this.dpMain.Controls.Add(tp);
                }
                if (this.dpSecondary.SelectedTab != null)
                {
                    this.dpMain.Controls.Add(this.dpSecondary.SelectedTab);
                }
                this.dpSecondary.Enabled = false;
                this.dpSecondary.Visible = false;
                this.splitMain.Enabled = false;
                this.splitMain.Visible = false;
                this.rbnbtnUnsplitWindow.Enabled = false;
                this.splitMain.Panel1.Controls.Remove(this.dpMain);
                this.Controls.Add(this.dpMain);
                this.dpMain.BringToFront();
                this.dpMain.Dock = DockStyle.None;
                // dpMain is positioned at vertical offset 148 before Fill is reapplied.
                this.dpMain.Location = new Point(0, 148);
                this.dpMain.Dock = DockStyle.Fill;
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }

        /// <summary>
        /// Opens the help file on its table of contents; the wait cursor is reset in finally even
        /// if the help viewer throws.
        /// </summary>
        private void mnuHelpContents_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                Program.g_CBAHelp.ShowHelp(this, HelpNavigator.TableOfContents);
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
        /// Same as the contents handler but opens the help index.
        /// </summary>
        private void mnuHelpIndex_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                Program.g_CBAHelp.ShowHelp(this, HelpNavigator.Index);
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
        /// The About form is created once and kept in _frmAbout for later opens.
        /// </summary>
        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (this._frmAbout == null)
                {
                    this._frmAbout = new frmAbout();
                }
                DialogResult dialogResult = this._frmAbout.ShowDialog(this);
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
        /// The ribbon checkbox has already toggled when this runs, so with no selected panel it is
        /// forced back to unchecked; otherwise the click is handed to the panel's own handler.
        /// </summary>
        private void cboExpectedResults_Click(object sender, EventArgs e)
        {
            RibbonCheckBox ribbonCheckBox = (RibbonCheckBox)sender;
            if (this.dpMain.SelectedCBAPanel == null)
            {
                Program.WarnUser(this, "Please start a test first.");
                ribbonCheckBox.Checked = false;
                return;
            }
            this.dpMain.SelectedCBAPanel.cmExpectedResults_Click(sender, e);
        }
        public void SetExpectedResultsEnabled(bool enable)
        {
            this.rbnchkView_ExpectedResults.Enabled = enable;
        }
        public void SetExpectedResultsChecked(bool check)
        {
            this.rbnchkView_ExpectedResults.Checked = check;
        }
        public bool GetExpectedResultsEnabled()
        {
            return this.rbnchkView_ExpectedResults.Enabled;
        }
        public bool GetExpectedResultsChecked()
        {
            return this.rbnchkView_ExpectedResults.Checked;
        }
        /// <summary>
        /// Prefixes the message with "Sorry! " and shows it as an information box.
        /// </summary>
        public void NotifyUnimplemented(string msg)
        {
            Program.NotifyUser(this, "Sorry! " + msg, MessageBoxIcon.Asterisk);
        }
        public void NotifyUnimplemented()
        {
            this.NotifyUnimplemented("this feature is not yet implemented");
        }
        /// <summary>
        /// Shows the license notice only when not in multi mode; in multi mode it shows nothing.
        /// </summary>
        public void NotifyUnsupportedForNonMultiMode()
        {
            if (!Program.MultiMode())
            {
                Program.NotifyUser(this, "This feature requires an extended license or CBA IV or newer.", MessageBoxIcon.Asterisk);
            }
        }
        private void rbnbtnCombineToRagone_Click(object sender, EventArgs e)
        {
            this.NotifyUnimplemented();
        }
        /// <summary>
        /// If the selected panel has no engine, one is found (by prompt or the first available) and
        /// connected before appending. With no selected panel, or no engine found, it returns
        /// without any message.
        /// </summary>
        private void rbnbtnAppendTest_Click(object sender, EventArgs e)
        {
            if (this.dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            if (this.dpMain.SelectedCBAPanel.NullableEngine == null)
            {
                CBAEngine engine;
                bool engineFound = this._FindEngineByPromptOrFirstAvailable(out engine);
                if (!engineFound)
                {
                    return;
                }
                this.dpMain.SelectedCBAPanel.ConnectEngine(engine);
            }
            this.dpMain.SelectedCBAPanel.AppendTest(false, false);
        }
        /// <summary>
        /// Quick load needs multi mode and is refused in hands-free mode. On success it disconnects
        /// the engine from the panel chosen for it, builds a fresh quick-test panel on that engine,
        /// selects it, and then runs the post-start cleanup.
        /// </summary>
        private void rbnbtnQuickLoadTest_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Program.MultiMode())
                {
                    this.NotifyUnsupportedForNonMultiMode();
                    return;
                }
                if (Program.HandsFreeMode())
                {
                    this.NotifyUnimplemented();
                    return;
                }
                CBAEngine engine = null;
                // aborted is set when a step fails: the test is built only when both the make-only-available
                // prompt and the engine search return true.
                bool aborted = !this._PromptMakeOnlyEngineAvailable(ref engine);
                if (!aborted)
                {
                    // The out parameter replaces whatever engine the previous call left in the
                    // variable.
                    aborted = !this._FindEngineByPromptOrFirstAvailable(out engine);
                    if (!aborted)
                    {
                        Program.g_Logger.Assert(engine != null, "Could not find a unit to connect to");
                        // The panel selected here for the engine is the one disconnected next, so
                        // the engine is free for the new quick-test panel.
                        this._SelectPanelFor(engine);
                        if (this.dpMain.SelectedCBAPanel != null)
                        {
                            this.dpMain.SelectedCBAPanel.DisconnectEngine();
                        }
                        FrmCBAPanel frmCBAPanel = new FrmCBAPanel();
                        frmCBAPanel.SpawnQuickTestPanel(engine);
                        this.dpMain.Controls.Add(frmCBAPanel);
                        this.dpMain.SelectedCBAPanel = frmCBAPanel;
                        frmCBAPanel.Show();
                        this._OnTestStartCleanup();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with a "Quick Test" message and the original exception as
                // inner exception.
                ErrorHandler(new InvalidProgramException(string.Format("Quick Test: Failed to start due to the following error\n{0}", ex.Message), ex));
            }
        }
        /// <summary>
        /// Runs after a test has started. If the selected panel holds no tests it is closed and
        /// selection moves to the panel picked by _FindFirstAvailablePanel. Then every other empty
        /// panel is closed, and so is every engine-less panel titled like the selected one. Last,
        /// if the first engine has no panel, one is connected or spawned for it.
        /// </summary>
        private void _OnTestStartCleanup()
        {
            if (this.dpMain.SelectedCBAPanel != null && this._IsEmptyPanel(this.dpMain.SelectedCBAPanel))
            {
                this.dpMain.SelectedCBAPanel.Close();
                this.dpMain.SelectedCBAPanel = this._FindFirstAvailablePanel();
            }
            this._CloseAnyEmptyPanels();
            this._CloseAnyDisconnectedPanelsOfSameFilename(this.dpMain.SelectedCBAPanel);
            if (Program.Engines.Count >= 1 && Program.Engines[0].ParentPanel == null)
            {
                this.ConnectAndSpawnOrSelectPanelFor(Program.Engines[0], false);
            }
        }
        /// <summary>
        /// Opens the publish page in the browser via Program.DirectToWeb; no test data is passed.
        /// </summary>
        private void rbnbtnPublishTest_Click(object sender, EventArgs e)
        {
            Program.DirectToWeb("https://www.vendor.example/cba-publish.php");
        }
        /// <summary>
        /// Opens the search page for published tests the same way.
        /// </summary>
        private void rbnbtnReviewPublished_Click(object sender, EventArgs e)
        {
            Program.DirectToWeb("https://www.vendor.example/cba-publish-search.php");
        }
        /// <summary>
        /// Opens the configured working directory in the platform file manager: Explorer on
        /// Win32NT, Finder on MacOSX. A missing folder goes to ErrorHandler; any other platform
        /// gets the not-implemented notice.
        /// </summary>
        private void rbnbtnOpenWorkingDirectory_Click(object sender, EventArgs e)
        {
            OperatingSystem osVersion = Environment.OSVersion;
            string workingDirectory = Program.g_AppSettings.WorkingDirectory;
            if (!Directory.Exists(workingDirectory))
            {
                Program.ErrorHandler(new IOException(string.Format("Config folder {0} does not exist", workingDirectory)));
                return;
            }
            if (osVersion.Platform == PlatformID.Win32NT)
            {
                Process.Start("explorer.exe", workingDirectory);
                return;
            }
            if (osVersion.Platform == PlatformID.MacOSX)
            {
                Process.Start("/System/Library/CoreServices/Finder.app", workingDirectory);
                return;
            }
            this.NotifyUnimplemented();
        }
        /// <summary>
        /// Same flow as the working-directory handler, but for ErrorLogger.PROJ_CONFIG_FOLDER.
        /// </summary>
        private void rbnbtnOpenDataFolder_Click(object sender, EventArgs e)
        {
            OperatingSystem osVersion = Environment.OSVersion;
            if (!Directory.Exists(ErrorLogger.PROJ_CONFIG_FOLDER))
            {
                Program.ErrorHandler(new IOException(string.Format("Config folder {0} does not exist", ErrorLogger.PROJ_CONFIG_FOLDER)));
                return;
            }
            if (osVersion.Platform == PlatformID.Win32NT)
            {
                Process.Start("explorer.exe", ErrorLogger.PROJ_CONFIG_FOLDER);
                return;
            }
            if (osVersion.Platform == PlatformID.MacOSX)
            {
                Process.Start("/System/Library/CoreServices/Finder.app", ErrorLogger.PROJ_CONFIG_FOLDER);
                return;
            }
            this.NotifyUnimplemented();
        }

        /// <summary>
        /// A new, modeless view-all form is made on each click.
        /// </summary>
        private void rbnbtnViewAll_Click(object sender, EventArgs e)
        {
            frmViewAllTests viewAllTestsForm = new frmViewAllTests();
            viewAllTestsForm.Show(this);
        }
        /// <summary>
        /// Picks the engine in this order: the selected panel's engine, then the only engine when
        /// exactly one exists, then a prompt. A unit test form opens only when the engine's
        /// TestState is Stopped.
        /// </summary>
        private void rbnbtnUnitTest_Click(object sender, EventArgs e)
        {
            CBAEngine engine = null;
            if (this.dpMain.SelectedCBAPanel != null && this.dpMain.SelectedCBAPanel.TestRunning())
            {
                MessageBox.Show("Please stop the current test before running a unit test.");
            }
            if (this.dpMain.SelectedCBAPanel != null && this.dpMain.SelectedCBAPanel.NullableEngine != null)
            {
                engine = this.dpMain.SelectedCBAPanel.NullableEngine;
            }
            else if (Program.Engines.Count == 1)
            {
                // With Count equal to 1 this index is 0, the only engine.
                engine = Program.Engines[Program.Engines.Count - 1];
            }
            else
            {
                engine = this._TrySelectEngineOrPrompt();
            }
            if (engine != null)
            {
                // An engine with no panel gets a temporary FrmCBAPanel while the unit test form is
                // built. Show is modeless, so ParentPanel is set back to null as soon as the form
                // is shown.
                if (engine.ParentPanel == null)
                {
                    engine.ParentPanel = new FrmCBAPanel();
                    if (engine.TestState == TestState.Stopped)
                    {
                        frmUnitTest unitTestForm = new frmUnitTest(this, engine);
                        unitTestForm.Show(this);
                    }
                    engine.ParentPanel = null;
                    return;
                }
                else if (engine.TestState == TestState.Stopped)
                {
                    frmUnitTest unitTestForm = new frmUnitTest(this, engine);
                    unitTestForm.Show(this);
                }
            }
        }
        /// <summary>
        /// Follows the menu item's enabled state, so the toolbar button cannot start a new test
        /// while the menu command is disabled; cleanup runs only if the menu handler does not
        /// throw.
        /// </summary>
        private void tsbtnNew_Click(object sender, EventArgs e)
        {
            if (!this.mnuFileNewTest.Enabled)
            {
                return;
            }
            try
            {
                this.mnuFileNewTest_Click(sender, e);
                this._OnTestStartCleanup();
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
        /// Scans tabs in order. The first panel not titled "New Document" becomes the fallback
        /// result, but the first panel with an engine wins at once. Example: tabs ["New Document",
        /// "A" without engine, "B" with engine] give B; without B they give A; only "New Document"
        /// tabs give null.
        /// </summary>
        private FrmCBAPanel _FindFirstAvailablePanel()
        {
            FrmCBAPanel result = null;
            foreach (C1DockingTabPage c1DockingTabPage in this.dpMain.TabPages)
            {
                if (c1DockingTabPage.GetType() != typeof(FrmCBAPanel))
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, "Unexpected state reached");
                }
                else
                {
                    FrmCBAPanel frmCBAPanel = (FrmCBAPanel)c1DockingTabPage;
                    bool isFirstNamedPanel = result == null && frmCBAPanel.Text != "New Document";
                    if (isFirstNamedPanel)
                    {
                        result = frmCBAPanel;
                    }
                    bool hasEngine = frmCBAPanel.NullableEngine != null;
                    if (hasEngine)
                    {
                        result = frmCBAPanel;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Closes one match per pass and rescans until a pass finds none, because closing a page
        /// inside the scan would change the TabPages collection being enumerated. Does nothing when
        /// targetPanel is null.
        /// </summary>
        private void _CloseAnyDisconnectedPanelsOfSameFilename(FrmCBAPanel targetPanel)
        {
            bool targetMissing = targetPanel == null;
            if (!targetMissing)
            {
                while (this._CloseNextDisconnectedPanelOfSameFilename(targetPanel))
                {
                }
            }
        }
        /// <summary>
        /// A panel matches when it is not the target, has the same Text (title) as the target and
        /// has no engine. Tab pages that are not FrmCBAPanel are logged and skipped.
        /// </summary>
        private bool _CloseNextDisconnectedPanelOfSameFilename(FrmCBAPanel targetPanel)
        {
            foreach (C1DockingTabPage c1DockingTabPage in this.dpMain.TabPages)
            {
                bool isNotPanel = c1DockingTabPage.GetType() != typeof(FrmCBAPanel);
                if (isNotPanel)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, "Unexpected state reached");
                }
                else
                {
                    FrmCBAPanel frmCBAPanel = (FrmCBAPanel)c1DockingTabPage;
                    bool shouldClose = frmCBAPanel != targetPanel && frmCBAPanel.Text == targetPanel.Text && frmCBAPanel.NullableEngine == null;
                    if (shouldClose)
                    {
                        frmCBAPanel.Close();
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true only after closing a panel titled "New Document"; null or any other title
        /// returns false and leaves the panel open.
        /// </summary>
        private bool _DeletePanelIfEmpty(FrmCBAPanel panel)
        {
            bool panelMissing = panel == null;
            bool result;
            if (panelMissing)
            {
                result = false;
            }
            else
            {
                bool isNewDocument = panel.Text == "New Document";
                if (isNewDocument)
                {
                    panel.Close();
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Empty means the panel exists and holds no tests; null counts as not empty.
        /// </summary>
        private bool _IsEmptyPanel(FrmCBAPanel panel)
        {
            return panel != null && !panel.ContainsTests;
        }
        /// <summary>
        /// Empty panels are gathered first and closed in a second loop, so the TabPages collection
        /// is not changed while it is enumerated. Any tab page that is not a FrmCBAPanel fails an
        /// assert and throws.
        /// </summary>
        private void _CloseAnyEmptyPanels()
        {
            List<C1DockingTabPage> emptyPanels = new List<C1DockingTabPage>();
            foreach (C1DockingTabPage c1DockingTabPage in this.dpMain.TabPages)
            {
                bool isNotPanel = c1DockingTabPage.GetType() != typeof(FrmCBAPanel);
                if (isNotPanel)
                {
                    Program.g_Logger.Assert(false, "unexpected state");
                    throw new InvalidProgramException("unreachable");
                }
                FrmCBAPanel frmCBAPanel = (FrmCBAPanel)c1DockingTabPage;
                bool isEmpty = this._IsEmptyPanel(frmCBAPanel);
                if (isEmpty)
                {
                    emptyPanels.Add(frmCBAPanel);
                }
            }
            foreach (C1DockingTabPage emptyPage in emptyPanels)
            {
                FrmCBAPanel emptyPanel = (FrmCBAPanel)emptyPage;
                emptyPanel.Close();
            }
        }
        /// <summary>
        /// The Open, Save and Print toolbar buttons act only when their menu item is enabled, then
        /// reuse the menu handler.
        /// </summary>
        private void tsbtnOpen_Click(object sender, EventArgs e)
        {
            if (this.mnuFileOpen.Enabled)
            {
                this.mnuFileOpen_Click(sender, e);
            }
        }
        private void tsbtnSave_Click(object sender, EventArgs e)
        {
            if (this.mnuFileSave.Enabled)
            {
                this.mnuFileSave_Click(sender, e);
            }
        }
        private void tsbtnPrint_Click(object sender, EventArgs e)
        {
            if (this.mnuFilePrint.Enabled)
            {
                this.mnuFilePrint_Click(sender, e);
            }
        }
        /// <summary>
        /// Uses the selected tab's panel, or a new panel when the selected tab is not one. When not
        /// in multi mode and at least one unit is connected, a new file is not allowed, so the user
        /// is asked whether to append to the current one instead; No aborts.
        /// </summary>
        private void tsbtnNewTest_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel frmCBAPanel = this.dpMain.SelectedTab as FrmCBAPanel ?? new FrmCBAPanel();
                if (!Program.MultiMode() && Program.Engines.ConnectedCount != 0)
                {
                    bool flag = Program.PromptUser(this, "For CBA III and older, you need a unit with an extended license to start a new test file, or close all open files first.\n\nAppend test?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                    if (!flag)
                    {
                        return;
                    }
                    frmCBAPanel.AppendTest(false, false);
                }
                else
                {
                    frmCBAPanel.NewTest(false, false);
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
        /// <summary>
        /// Does nothing when the selected tab is not a test panel.
        /// </summary>
        private void tsbtnTestProperties_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel frmCBAPanel = this.dpMain.SelectedTab as FrmCBAPanel;
                if (frmCBAPanel == null)
                {
                    return;
                }
                frmCBAPanel.TestProperties();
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
        /// Each Set*Enabled helper writes every ribbon copy of a button, so the copies on different
        /// ribbon tabs always agree.
        /// </summary>
        private void SetUnitTestEnabled(bool enable)
        {
            this.rbnbtnUnitTest.Enabled = enable;
        }
        private void SetTestPropertiesEnabled(bool enable)
        {
            this.rbnbtnTestProperties.Enabled = enable;
            this.rbnbtnTest_TestPropreties.Enabled = enable;
        }
        /// <summary>
        /// The sender must be a ToolStripButton; any other sender makes the cast throw, and the
        /// catch passes that to ErrorHandler. Both tooltip branches call StartTest.
        /// </summary>
        private void tsbtnStart_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel frmCBAPanel = this.dpMain.SelectedTab as FrmCBAPanel;
                if (frmCBAPanel == null)
                {
                    return;
                }
                if (((ToolStripButton)sender).ToolTipText.Contains("Pause"))
                {
                    frmCBAPanel.StartTest();
                }
                else
                {
                    frmCBAPanel.StartTest();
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
        /// <summary>
        /// Ribbon version of the start handler; the sender must be a RibbonButton, read through its
        /// ToolTip.
        /// </summary>
        private void rbnbtnStart_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel frmCBAPanel = this.dpMain.SelectedTab as FrmCBAPanel;
                if (frmCBAPanel == null)
                {
                    return;
                }
                if (((RibbonButton)sender).ToolTip.Contains("Pause"))
                {
                    frmCBAPanel.StartTest();
                }
                else
                {
                    frmCBAPanel.StartTest();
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
        private void SetExtendTestEnabled(bool enable)
        {
            this.rbnbtnTest_ExtendTest.Enabled = enable;
        }
        private void SetStartEnabled(bool enable)
        {
            this.rbnbtnStart.Enabled = enable;
            this.rbnbtnTest_Start.Enabled = enable;
        }
        private void SetStartButtonImage(Bitmap image)
        {
            this.rbnbtnStart.LargeImage = image;
            this.rbnbtnTest_Start.LargeImage = image;
        }
        /// <summary>
        /// May be called from a worker thread: when InvokeRequired, it re-calls itself on the UI
        /// thread through Invoke, which blocks until the text is set. The other Set* helpers here
        /// do not marshal and must be called on the UI thread.
        /// </summary>
        private void SetStartButtonText(string text)
        {
            if (base.InvokeRequired)
            {
                FrmMain.startButtonTextInvoker invoker = new FrmMain.startButtonTextInvoker(this.SetStartButtonText);
                base.Invoke(invoker, new object[]{ text });
            }
            else
            {
                this.rbnbtnStart.Text = text;
                this.rbnbtnTest_Start.Text = text;
            }
        }
        private void SetStartToolTip(string tooltip)
        {
            this.rbnbtnStart.ToolTip = tooltip;
            this.rbnbtnTest_Start.ToolTip = tooltip;
        }
        /// <summary>
        /// Stops the test on the selected panel; does nothing when the selected tab is not a test
        /// panel.
        /// </summary>
        private void tsbtnStop_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel frmCBAPanel = this.dpMain.SelectedTab as FrmCBAPanel;
                if (frmCBAPanel == null)
                {
                    return;
                }
                frmCBAPanel.StopTest();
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
        private void SetStopEnabled(bool enable)
        {
            this.rbnbtnStop.Enabled = enable;
            this.rbnbtnTest_Stop.Enabled = enable;
        }
        /// <summary>
        /// The toolbar help button opens the table of contents.
        /// </summary>
        private void tsbtnHelp_Click(object sender, EventArgs e)
        {
            this.mnuHelpContents_Click(sender, e);
        }
        /// <summary>
        /// Help, index and about are present on four ribbon tabs; all twelve buttons are switched
        /// together.
        /// </summary>
        private void SetHelpEnabled(bool enable)
        {
            this.rbnbtnContents.Enabled = enable;
            this.rbnbtnIndex.Enabled = enable;
            this.rbnbtnAbout.Enabled = enable;
            this.rbnbtnTest_Contents.Enabled = enable;
            this.rbnbtnTest_Index.Enabled = enable;
            this.rbnbtnTest_About.Enabled = enable;
            this.rbnbtnView_Contents.Enabled = enable;
            this.rbnbtnView_Index.Enabled = enable;
            this.rbnbtnView_About.Enabled = enable;
            this.rbnbtnTools_Contents.Enabled = enable;
            this.rbnbtnTools_Index.Enabled = enable;
            this.rbnbtnTools_About.Enabled = enable;
        }
        /// <summary>
        /// Zoom in and out act on the selected panel's chart and do nothing without a selected
        /// panel.
        /// </summary>
        private void tsbtnZoomIn_Click(object sender, EventArgs e)
        {
            bool noPanel = this.dpMain.SelectedCBAPanel == null;
            if (!noPanel)
            {
                this.dpMain.SelectedCBAPanel.ChtData.zoomIn();
            }
        }
        private void SetZoomInEnabled(bool enable)
        {
            this.rbnbtnZoomIn.Enabled = enable;
            this.rbnbtnView_ZoomIn.Enabled = enable;
        }
        private void tsbtnZoomOut_Click(object sender, EventArgs e)
        {
            bool noPanel = this.dpMain.SelectedCBAPanel == null;
            if (!noPanel)
            {
                this.dpMain.SelectedCBAPanel.ChtData.zoomOut();
            }
        }
        private void SetZoomOutEnabled(bool enable)
        {
            this.rbnbtnZoomOut.Enabled = enable;
            this.rbnbtnView_ZoomOut.Enabled = enable;
        }
        private void tsbtnSelectPan_Click(object sender, EventArgs e)
        {
            this.toggleSelectPan();
        }
        private void tsbtnSelectPanUpdate()
        {
        }
        /// <summary>
        /// Releases the zoom button, then leaves _selectPanMode false: it toggles only when the
        /// flag is true. When no panel is selected, toggleSelectPan changes nothing and the flag
        /// stays as it was.
        /// </summary>
        private void rbnbtnView_TogglePan_Click(object sender, EventArgs e)
        {
            this.rbnbtnView_toggleZoom.Pressed = false;
            if (this._selectPanMode)
            {
                this.toggleSelectPan();
            }
        }
        /// <summary>
        /// Mirror of the pan handler: releases the pan button and leaves _selectPanMode true when a
        /// panel is selected.
        /// </summary>
        private void rbnbtnView_toggleZoom_Click(object sender, EventArgs e)
        {
            this.rbnbtnView_TogglePan.Pressed = false;
            if (!this._selectPanMode)
            {
                this.toggleSelectPan();
            }
        }
        /// <summary>
        /// Flips the chart's PanSelected and the form's _selectPanMode together, so both keep the
        /// same relation. Returns false and changes nothing when no panel is selected.
        /// </summary>
        public bool toggleSelectPan()
        {
            bool noPanel = this.dpMain.SelectedCBAPanel == null;
            bool result;
            if (noPanel)
            {
                result = false;
            }
            else
            {
                this.dpMain.SelectedCBAPanel.ChtData.PanSelected = !this.dpMain.SelectedCBAPanel.ChtData.PanSelected;
                this._selectPanMode = !this._selectPanMode;
                this.tsbtnSelectPanUpdate();
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Sets the form flag only; the chart's PanSelected is not touched.
        /// </summary>
        public void setSelectPanFlagAndUpdateIcon(bool selectPan)
        {
            this._selectPanMode = selectPan;
            this.tsbtnSelectPanUpdate();
        }
        private void SetSelectPanEnabled(bool enable)
        {
            this.rbnbtnSelectPan.Enabled = enable;
        }
        private void tsbtnResetPanZoom_Click(object sender, EventArgs e)
        {
            this.resetPanZoom();
        }
        /// <summary>
        /// Acts only when a panel is selected and the reset buttons are enabled; test data is
        /// refreshed before the pan and zoom are reset.
        /// </summary>
        private void resetPanZoom()
        {
            bool noPanel = this.dpMain.SelectedCBAPanel == null;
            if (!noPanel)
            {
                bool resetEnabled = this.ResetPanZoomEnabled();
                if (resetEnabled)
                {
                    this.dpMain.SelectedCBAPanel.RefreshTestData();
                    this.dpMain.SelectedCBAPanel.resetPanZoom();
                }
            }
        }
        /// <summary>
        /// Both reset buttons are expected to share one state, kept so by SetResetPanZoomEnabled;
        /// the assert logs a mismatch and the main ribbon button's state is returned.
        /// </summary>
        private bool ResetPanZoomEnabled()
        {
            Program.g_Logger.Assert(this.rbnbtnView_ResetPanZoom.Enabled == this.rbnbtnResetPanZoom.Enabled, "nonidentical Reset Pan Zoom buttons");
            return this.rbnbtnResetPanZoom.Enabled;
        }
        private void SetResetPanZoomEnabled(bool enable)
        {
            this.rbnbtnResetPanZoom.Enabled = enable;
            this.rbnbtnView_ResetPanZoom.Enabled = enable;
        }
        /// <summary>
        /// Switches all chart navigation buttons (select/pan, zoom in, zoom out, reset) at once.
        /// </summary>
        private void enableChartControlBtns(bool enabled)
        {
            this.SetSelectPanEnabled(enabled);
            this.tsbtnSelectPanUpdate();
            this.SetZoomInEnabled(enabled);
            this.SetZoomOutEnabled(enabled);
            this.SetResetPanZoomEnabled(enabled);
        }
        public void SetNotesVisibleEnabled(bool enable)
        {
            this.tsNotesVisible.Enabled = enable;
            this.rbnbtnView_NotesVisible.Enabled = enable;
        }
        public void SetNotesVisibleChecked(bool check)
        {
            this.tsNotesVisible.Checked = check;
            this.rbnbtnView_NotesVisible.Checked = check;
        }
        /// <summary>
        /// The ribbon checkbox is the source of truth: if the toolbar copy differs it is
        /// overwritten before the ribbon value is returned.
        /// </summary>
        public bool GetNotesVisibleChecked()
        {
            bool outOfSync = this.tsNotesVisible.Checked != this.rbnbtnView_NotesVisible.Checked;
            if (outOfSync)
            {
                this.tsNotesVisible.Checked = this.rbnbtnView_NotesVisible.Checked;
            }
            return this.rbnbtnView_NotesVisible.Checked;
        }
        /// <summary>
        /// Pushes the notes state to both the chart labels and the panel's own notes setting.
        /// </summary>
        private void tsNotesVisible_Click(object sender, EventArgs e)
        {
            bool hasPanel = this.dpMain.SelectedCBAPanel != null;
            if (hasPanel)
            {
                this.dpMain.SelectedCBAPanel.ChtData.AllLabelsVisible = this.GetNotesVisibleChecked();
                this.dpMain.SelectedCBAPanel.setNotesVisibleChecked(this.GetNotesVisibleChecked());
            }
        }
        /// <summary>
        /// Flips _selectPanMode only on a real transition, so auto-repeated key-down events with
        /// the same isDown are ignored. Example: down, down, up flips twice, holding select/pan in
        /// the other mode while Shift is held. With no selected panel neither shiftKeyWasDown nor
        /// the mode changes.
        /// </summary>
        public void shiftKeyPressedReleased(bool isDown)
        {
            bool keyStateChanged = this.dpMain.SelectedCBAPanel != null && isDown != this.shiftKeyWasDown;
            if (keyStateChanged)
            {
                this.shiftKeyWasDown = isDown;
                this._selectPanMode = !this._selectPanMode;
                this.tsbtnSelectPanUpdate();
            }
        }
        /// <summary>
        /// Stores the panel that was selected before the tab change in oldPanel, read elsewhere
        /// after the change.
        /// </summary>
        private void dpMain_ChangingTab(object sender, EventArgs e)
        {
            oldPanel = dpMain.SelectedCBAPanel;
        }
    }
}
