/*
 * Handles the main window's closing and the File and Tools commands, most of which act on the test
 * tab currently selected in dpMain. Nearly every handler follows one pattern: take the selected
 * tab as an FrmCBAPanel, return if there is none, show the wait cursor, hand the work to the
 * panel, send exceptions to Program.ErrorHandler and restore the cursor in a finally block. The
 * open dialog and the PrintDocument are created on first use and then shared, so settings left on
 * them carry from one command to the next. The recent-files list is always changed in two steps:
 * AddToRecentFiles or RemoveFromRecentFiles, then ConfigureRecentFiles. The calibration commands
 * pick a device engine, show a dialog, write the result into Program.DeviceNames and persist it by
 * storing DeviceNames.ToString() in the app settings and saving them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using C1.Win.C1Command;
using C1.Win.C1Ribbon;
using IXMENEX.Properties;

namespace IXMENEX
{
    public partial class FrmMain : Form
    {
        #region Form Functions

        /// <summary>
        /// Runs before the form closes and can veto it by setting e.Cancel. It unsplits the window,
        /// then deals with running and empty test panels, stores the dock layout, closes the
        /// remaining documents, and finally saves the user and app settings. A cancelled close
        /// returns before any settings are saved. There is no catch, so an exception here
        /// propagates, but the finally block still passes the event to the base class first.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                // The unsplit handler is called directly with a null sender and null args, so it
                // must not depend on either.
                rbnbtnUnsplitWindow_Click(null, null);

                // Panels are copied into their own list first, so the loop below closes them
                // without enumerating dpMain.TabPages while panels are being closed.
                List<FrmCBAPanel> dockPanels = new List<FrmCBAPanel>();
                foreach (C1DockingTabPage tabPage in dpMain.TabPages)
                {
                    // The 'as' cast lets any tab that is not an FrmCBAPanel drop out without an
                    // exception.
                    FrmCBAPanel fp = tabPage as FrmCBAPanel;
                    if (fp != null)
                        dockPanels.Add(fp);
                }
                foreach (FrmCBAPanel fp in dockPanels) // see if any tests are running
                {
                    // In interactive mode the first running test cancels the whole close. Empty
                    // panels that came earlier in the list have already been closed by then, while
                    // later ones stay open.
                    if (fp.TestRunning() && !Program.HandsFreeMode())
                    {
                        string msg = "A test is still running. End it before closing the software.";
                        // Show error message.                        
                        Program.PromptUser(Program.g_frmMain, msg, MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        e.Cancel = true;
                        return;
                    }
                    else if (fp.TestRunning() && Program.HandsFreeMode())
                    {
                        // In hands-free mode no one is there to answer a prompt, so the test is
                        // stopped, saved without a warning and its tab closed.
                        fp.StopTest();
                        fp.Save(false); // don't warn user
                        fp.Close();
                    }
                    else if (fp.IsEmpty)
                        fp.Close(); // close tabs which don't contain any test data
                }
                // The dock layout is written to the app settings only once _dockLoaded is set.
                if (_dockLoaded)
                    Program.g_AppSettings.DockConfig = saveDockConfig();

                // The && short-circuits, so CloseAllDocs runs only when RegisteredKeys.Multi is
                // false. If it then returns false, the close is cancelled and no settings are
                // saved.
                if (!Program.RegisteredKeys.Multi && !CloseAllDocs())
                {
                    e.Cancel = true;
                    return;
                }

                // The selected ribbon tab is stored as a descriptor string, so it can be restored
                // on the next start.
                Program.g_UserSettings.LastTabSelected = _ToDescriptorString(rbnmenuMain.SelectedTab);

                if (Program.g_UserSettings != null)
                    Program.g_UserSettings.Save();

                if (Program.g_AppSettings != null)
                    Program.g_AppSettings.Save();
            }
            finally
            {
                // This runs on every path, including the early returns that cancel the close, so
                // base.OnClosing always sees the final value of e.Cancel.
                base.OnClosing(e);
            }

        }

        /// <summary>
        /// Opens the help at its table of contents. Any exception is caught here and not shown to
        /// the user.
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e)
        {
            try
            {
                Program.g_CBAHelp.ShowHelp(this, HelpNavigator.TableOfContents);
            }
            catch (Exception ex)
            {
                string errmsg = ex.Message;
            }
        }

        /// <summary>
        /// Each time an MDI child is activated the test state is reset. A failure is only logged at
        /// ERROR level and is never shown in a dialog.
        /// </summary>
        private void frmMain_MdiChildActivate(object sender, EventArgs e)
        {
            try
            {
                NullTestState();
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }

        /// <summary>
        /// Forwards to the register command, passing this form as the sender and null args.
        /// </summary>
        private void tsCBA_Click(object sender, EventArgs e)
        {
            mnuToolsRegister_Click(this, null);
        }

        #endregion

        #region File

        #region Menus

        #region New

        /// <summary>
        /// Creates a new empty test document, then turns on the notes and chart controls. The
        /// current pan mode is copied to the chart of the newly selected panel, after a null check.
        /// </summary>
        private void mnuFileNewTest_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                NewTestDoc(null, false);
                SetNotesVisibleEnabled(true);
                enableChartControlBtns(true);
                if (dpMain.SelectedCBAPanel != null)
                    dpMain.SelectedCBAPanel.ChtData.PanSelected = _selectPanMode;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Overlay

        /// <summary>
        /// Lets the user pick one or more test files and overlays them on the selected panel. An
        /// ApplicationException is shown as a warning, and any other exception goes through the
        /// general error handler.
        /// </summary>
        private void mnuFileOverlay_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;

                // The dialog instance is shared with the Open command, so properties set here,
                // such as Multiselect, stay set on it.
                if (_openFileDialog == null)
                    _openFileDialog = new OpenFileDialog();
                _openFileDialog.AddExtension = true;
                _openFileDialog.CheckFileExists = true;
                _openFileDialog.Multiselect = true;
                _openFileDialog.DefaultExt = Branding.Instance.GetTestFileExt;
                _openFileDialog.Filter = Branding.Instance.GetAllBTFilenameFilters + "|All files (*.*)|*.*";
                _openFileDialog.FilterIndex = 0;
                DialogResult dr = _openFileDialog.ShowDialog(this);
                // Only Cancel stops here; any other result goes on to the overlay.
                if (dr == DialogResult.Cancel)
                    return;

                // FileNames holds every selected file because Multiselect is on, and all of them
                // go to the panel in one call.
                fp.OverlayFiles(_openFileDialog.FileNames);

            }
            catch (ApplicationException aex)
            {
                Program.WarnUser(this, aex.Message);
                return;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Each Set...Enabled helper keeps a menu item and its ribbon button or buttons in step, so
        /// a command is never enabled in one place and disabled in the other.
        /// </summary>
        private void SetOverlayEnabled(bool enable)
        {
            mnuFileOverlay.Enabled = enable;
            rbnbtnTest_Overlay.Enabled = enable;
        }

        /// <summary>
        /// Asks the selected panel to extract its selected test. It does nothing when the selected
        /// tab is not a test panel.
        /// </summary>
        private void rbnbtnChart_Extract_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;
                fp.ExtractSelectedTest();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Truncate

        /// <summary>
        /// Asks the selected panel to truncate its selected test, using the same guard and error
        /// handling as the other panel commands.
        /// </summary>
        private void rbnbtnView_Truncate_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;
                fp.TruncateSelectedTest();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        #endregion

        #region Combine

        /// <summary>
        /// Asks the selected panel to combine its selected test, using the same guard and error
        /// handling as the other panel commands.
        /// </summary>
        private void rbnbtnView_Combine_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;
                fp.CombineSelectedTest();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Open

        /// <summary>
        /// Opens one test file chosen by the user. If it lies outside the stored open-file
        /// directory, the user may be offered a change of working directory. On success the file's
        /// folder becomes the new open-file directory, and the current pan mode is applied to the
        /// selected panel.
        /// </summary>
        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                if (_openFileDialog == null)
                    _openFileDialog = new OpenFileDialog();
                // FileName is cleared so the dialog does not offer the file chosen last time.
                _openFileDialog.FileName = "";
                _openFileDialog.InitialDirectory = RetrieveOpenFileDirectory();
                _openFileDialog.AddExtension = true;
                _openFileDialog.CheckFileExists = true;
                _openFileDialog.DefaultExt = Branding.Instance.GetTestFileExt;
                _openFileDialog.Filter = _openFileDialog.Filter =
                                         Branding.Instance.GetAllBTFilenameFilters + "|" +
                                         "All files(*.*)|*.*";
                _openFileDialog.FilterIndex = 0;
                DialogResult dr = _openFileDialog.ShowDialog(this);
                if (dr == DialogResult.Cancel)
                    return;

                // For example, "C:\Tests\run1.bta" gives "C:\Tests". Its result is compared with
                // the stored open-file directory.
                string selectedDirectory = Path.GetDirectoryName(_openFileDialog.FileName);
                // string.Equals compares ordinally and is case-sensitive, so "C:\tests" and
                // "C:\Tests" count as different here and can trigger the prompt.
                if (!selectedDirectory.Equals(RetrieveOpenFileDirectory()) && Program.g_AppSettings.WarnOnDirectoryChanged)
                {
                    // Ask user.
                    bool dontAskAgain;
                    // The out flag records whether the user ticked the option not to be asked
                    // again.
                    DialogResult userResp = Program.TogglePromptUser(this, "The selected directory is different from the working directory. Would you like to change the working directory?", out dontAskAgain, true, false);
                    // Save preference.
                    Program.g_AppSettings.WarnOnDirectoryChanged = !dontAskAgain;
                    if (userResp == DialogResult.Yes)
                        Program.g_AppSettings.WorkingDirectory = selectedDirectory;
                }

                // The file is opened before its directory is stored, so a failed open leaves the
                // stored open-file directory unchanged.
                OpenFile(_openFileDialog.FileName);
                SaveOpenFileDirectory(Path.GetDirectoryName(_openFileDialog.FileName));
                // Pan mode is applied to whichever panel is selected after OpenFile returns.
                dpMain.SelectedCBAPanel.ChtData.PanSelected = _selectPanMode;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Close

        /// <summary>
        /// Closes the selected test panel and adds its file to the recent list first, while the
        /// panel's Filename can still be read. After the close, the test state is reset, the newly
        /// selected tab (if any) restores its own state, and the notes and chart controls are
        /// turned off once no tabs remain.
        /// </summary>
        public void mnuFileClose_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp != null)
                {
                    AddToRecentFiles(fp.Filename);
                    ConfigureRecentFiles();
                }
                Cursor = Cursors.WaitCursor;
                if (fp != null)
                    fp.Close();
                NullTestState();
                if (dpMain.SelectedTab != null)
                    ((FrmCBAPanel)dpMain.SelectedTab).SetTestState();

                _OnAllDocumentsClosed();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Does nothing while any tab is still open. Once the count reaches zero, it disables the
        /// notes and chart controls.
        /// </summary>
        private void _OnAllDocumentsClosed()
        {
            if (dpMain.TabCount <= 0)
            {
                SetNotesVisibleEnabled(false);
                enableChartControlBtns(false);
            }
        }

        /// <summary>
        /// Closes every test panel and adds each file to the recent list before closing its panel.
        /// The reset and re-selection steps that follow are the same as for a single close.
        /// </summary>
        public void FileCloseAll_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                List<FrmCBAPanel> dockPanels = new List<FrmCBAPanel>();
                foreach (C1DockingTabPage tabPage in dpMain.TabPages)
                {
                    // This is an exact type test, so a tab of a type derived from FrmCBAPanel is
                    // logged as unexpected and left open, unlike the 'as' cast used when the form
                    // closes.
                    if (tabPage.GetType() != typeof(FrmCBAPanel))
                    {
                        Program.g_Logger.LogStackTrace(ErrorLevel.WARNING, "Unexpected state reached", 0, 5);
                    }
                    else
                        dockPanels.Add((FrmCBAPanel)tabPage);
                }
                foreach (FrmCBAPanel fp in dockPanels)
                {
                    AddToRecentFiles(fp.Filename);
                    // The recent-files list is rebuilt after every panel, not once at the end.
                    ConfigureRecentFiles();
                    fp.Close();
                }

                NullTestState();
                if (dpMain.SelectedTab != null)
                    ((FrmCBAPanel)dpMain.SelectedTab).SetTestState();
                _OnAllDocumentsClosed();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves the selected panel. It records whether the panel was already saved, because the
        /// recent list and the open-file directory are updated only when a save succeeds and the
        /// panel was not saved before, for example on the first save of a new test.
        /// </summary>
        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;

                Cursor = Cursors.WaitCursor;
                bool wasSaved = fp.Saved;

                // true is passed here, unlike the false passed when tests are stopped during a
                // hands-free close.
                if (fp.Save(true))
                {
                    // Add to the recently edited list
                    if (!wasSaved)
                    {
                        AddToRecentFiles(fp.Filename);
                        ConfigureRecentFiles();
                        SaveOpenFileDirectory(Path.GetDirectoryName(fp.Filename));
                    }
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Deletes the selected panel's file from disk after the user confirms, then closes the
        /// panel. Answering No returns with the panel still open. If the file does not exist, the
        /// panel is closed without a prompt.
        /// </summary>
        public void FileDelete_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;


                Cursor = Cursors.WaitCursor;

                // The panel's Filename is passed through CleanFilenameFromPath first, and both the
                // existence check and the delete use the cleaned path.
                string filename = FrmCBAPanel.CleanFilenameFromPath(fp.Filename);
                if (File.Exists(filename))
                {
                    DialogResult dr = Program.PromptUser(this,
                        "Are you sure you want to delete " + filename + " ?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.No)
                        return;
                    File.Delete(filename);
                }
                fp.Close();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Renames the selected panel's file on disk, keeping its folder and extension. Nothing
        /// happens if the file does not exist, the dialog is not OK, or the input is empty.
        /// </summary>
        public void FileRename_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;


                Cursor = Cursors.WaitCursor;

                string filename = FrmCBAPanel.CleanFilenameFromPath(fp.Filename);
                if (File.Exists(filename))
                {
                    var prevName = Path.GetFileNameWithoutExtension(filename);
                    var ibox = new frmInputBox();
                    DialogResult dr = ibox.ShowDialog(this, "Enter new file name:", prevName);
                    if (dr != DialogResult.OK)
                        return;

                    if (String.IsNullOrEmpty(ibox.UserInput))
                        return;
                    // The user's input is passed through CleanFilename before it becomes part of
                    // the new path.
                    var newBaseName = FrmCBAPanel.CleanFilename(ibox.UserInput);

                    // For example, "C:\Tests\run1.bta" with the input "run2" gives
                    // "C:\Tests\run2.bta".
                    var newName = Path.Combine(Path.GetDirectoryName(filename), newBaseName + Path.GetExtension(filename));
                    // An existing file at the target is deleted only if the user agrees. Otherwise
                    // the rename is abandoned and nothing changes.
                    if(File.Exists(newName))
                    {
                        dr = Program.PromptUser(this,
                            newName + " already exists. Do you want to delete it?",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1);
                        if (dr == DialogResult.No)
                            return;
                        File.Delete(newName);
                    }
                    
                    File.Move(filename, newName);
                    
                    // The panel learns its new name only after File.Move succeeds, so a failed
                    // move leaves the panel pointing at the old file.
                    fp.Filename = newName;
                    fp.ToolTipText = fp.Filename;
                    fp.OnFilenameChanged();
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetSaveEnabled(bool enable)
        {
            mnuFileSave.Enabled = enable;
            rbnbtnSave.Enabled = enable;
            rbnbtnTest_Save.Enabled = enable;
        }

        #endregion

        #region Save As

        /// <summary>
        /// Saves the selected panel under a name the user picks. Unlike Save, every successful Save
        /// As adds the file to the recent list and stores its folder as the open-file directory.
        /// </summary>
        private void mnuFileSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;


                Cursor = Cursors.WaitCursor;
                bool success = fp.SaveAs(false, true);
                if (!success)
                    return;

                // Add to the recently edited list
                AddToRecentFiles(fp.Filename);
                ConfigureRecentFiles();
                SaveOpenFileDirectory(Path.GetDirectoryName(fp.Filename));
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetSaveAsEnabled(bool enable)
        {
            mnuFileSaveAs.Enabled = enable;
            rbnbtnTest_SaveAs.Enabled = enable;
        }

        #endregion

        #region Export

        /// <summary>
        /// Exports only the panel's selected test, while the File menu's Export sends the whole
        /// panel through fp.Export.
        /// </summary>
        private void rbnbtnTestExportTest_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;

                Cursor = Cursors.WaitCursor;

                fp.ExportSelectedTest();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Hands a full export to the selected panel, using the same guard and cursor handling as
        /// the other commands.
        /// </summary>
        private void mnuFileExport_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;


                Cursor = Cursors.WaitCursor;

                fp.Export();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetExportEnabled(bool enable)
        {
            mnuFileExport.Enabled = enable;
            rbnbtnView_Export.Enabled = enable;
        }
        #endregion
        #region Export Image

        /// <summary>
        /// Asks the selected panel to export an image.
        /// </summary>
        private void mnuFileExportImage_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;


                Cursor = Cursors.WaitCursor;
                fp.ExportImage();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks the selected panel to export its summary.
        /// </summary>
        private void rbnbtnExportSummary_Click(object sender, EventArgs e)
        {
            try
            {
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;
                Cursor = Cursors.WaitCursor;
                fp.ExportSummary();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetExportImageEnabled(bool enable)
        {
            mnuFileExportImage.Enabled = enable;
            rbnbtnView_ExportImage.Enabled = enable;
        }

        #endregion

        #region Print

        /// <summary>
        /// Prints the selected panel through the shared PrintDocument. It stops with a warning when
        /// no printer is installed, and returns at once if the user cancels the print dialog.
        /// </summary>
        private void mnuFilePrint_Click(object sender, EventArgs e)
        {
            try
            {
                if (PrinterSettings.InstalledPrinters.Count == 0)
                {
                    Program.WarnUser(this, Resources.FrmMain_mnuFilePrint_Msg);
                    return;
                }
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;

                Cursor = Cursors.WaitCursor;
                if (_printDocument == null)
                    _printDocument = new PrintDocument();
                if (_printDialog == null)
                    _printDialog = new PrintDialog { UseEXDialog = true };
                _printDialog.Document = _printDocument;
                DialogResult dr = _printDialog.ShowDialog(this);
                if (dr == DialogResult.Cancel)
                    return;
                // The panel is attached to the document only for this one print. The inner finally
                // detaches it even when Print throws, before the outer catch reports the error.
                try
                {
                    fp.AttachPrintDoc(_printDocument);
                    _printDocument.Print();
                }
                finally
                {
                    fp.DetachPrintDoc(_printDocument);
                }

            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetPrintEnabled(bool enable)
        {
            mnuFilePrint.Enabled = enable;
            rbnbtnPrint.Enabled = enable;
            rbnbtnChart_Print.Enabled = enable;
        }

        /// <summary>
        /// Shows a print preview of the selected panel in a reused preview dialog, with the same
        /// printer check and the same attach and detach pair as Print.
        /// </summary>
        private void mnuFilePrintPreview_Click(object sender, EventArgs e)
        {
            try
            {
                if (PrinterSettings.InstalledPrinters.Count == 0)
                {
                    Program.WarnUser(this, Resources.FrmMain_mnuFilePrint_Msg);
                    return;
                }
                FrmCBAPanel fp = dpMain.SelectedTab as FrmCBAPanel;
                if (fp == null)
                    return;

                Cursor = Cursors.WaitCursor;
                if (_printDocument == null)
                    _printDocument = new PrintDocument();
                if (_printPreviewDialog == null)
                    _printPreviewDialog = new PrintPreviewDialog();
                _printPreviewDialog.Document = _printDocument;
                // Mono's preview leaves its own controller on the shared document, so a later Print
                // would only preview again: the document's controller is put back afterwards.
                PrintController printController = _printDocument.PrintController;
                try
                {
                    fp.AttachPrintDoc(_printDocument);
                    // When the main form is maximized, the preview takes 80% of the form's size
                    // and sits 10% in from the screen's edges. For example, a 1920x1040 form on a
                    // 1920x1080 screen gives a 1536x832 preview at (192, 108).
                    if (this.WindowState == FormWindowState.Maximized)
                    {
                        _printPreviewDialog.Size = new Size((int)(Size.Width * 0.8), (int)(Size.Height * 0.8));
                        var screen = Screen.FromControl(this);
                        _printPreviewDialog.Location = new Point((int)(screen.Bounds.Width * 0.1), (int)(screen.Bounds.Height * 0.1) );
                    }
                    else
                    {
                        // Otherwise the preview copies the main form's size and location.
                        // StartPosition is set only in this branch, and the dialog keeps it on
                        // later calls because the instance is reused.
                        _printPreviewDialog.StartPosition = FormStartPosition.CenterParent;
                        _printPreviewDialog.Size = Size;
                        _printPreviewDialog.Location = Location;
                    }
                    _printPreviewDialog.ShowDialog(this);
                }
                finally
                {
                    fp.DetachPrintDoc(_printDocument);
                    _printDocument.PrintController = printController;
                }

            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetPrintPreviewEnabled(bool enable)
        {
            mnuFilePrintPreview.Enabled = enable;
            rbnbtnChart_PrintPreview.Enabled = enable;
        }

        /// <summary>
        /// Shows page setup for the shared document. No installed-printer check is made here, and a
        /// new PageSetupDialog is created on each call.
        /// </summary>
        private void mnuFilePrintSetup_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The shared PrintDocument is created on first use, so these settings carry over to printing.
                if (_printDocument == null)
                    _printDocument = new PrintDocument();
                PrintDocument p = _printDocument;
                PageSetupDialog dlg = new PageSetupDialog
                                          {
                                              Document = p,
                                              AllowPrinter = true
                                          };
                dlg.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetPrintSetupEnabled(bool enable)
        {
            mnuFilePrintSetup.Enabled = enable;
            rbnbtnView_PrintSetup.Enabled = enable;
        }

        /// <summary>
        /// Opens the label-printing form, passing it a starting folder, the shared document's
        /// printer name and the current file name.
        /// </summary>
        private void mnuFilePrintLabels_Click(object sender, EventArgs e)
        {
            try
            {
                if (PrinterSettings.InstalledPrinters.Count == 0)
                {
                    Program.WarnUser(this, Resources.FrmMain_mnuFilePrint_Msg);
                    return;
                }
                Cursor = Cursors.WaitCursor;
                if (_printDocument == null)
                    _printDocument = new PrintDocument();
                if (_frmPrintLabels == null)
                    _frmPrintLabels = new frmPrintLabels();
                // curfilename is empty when there is no selected panel or the panel has no file
                // name.
                string curfilename = dpMain.SelectedCBAPanel != null && dpMain.SelectedCBAPanel.Filename != "" ? dpMain.SelectedCBAPanel.Filename : "";
                // Starts in the current file's folder if there is one, otherwise in the stored
                // open-file directory.
                string initDir = curfilename != "" ? Path.GetDirectoryName(curfilename) : RetrieveOpenFileDirectory();
                _frmPrintLabels.ShowDialog(this, initDir, _printDocument.PrinterSettings.PrinterName, curfilename);
                // The folder the label form ends with is stored as the open-file directory,
                // whatever result the dialog returned.
                SaveOpenFileDirectory(_frmPrintLabels._InitialDirectory);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void SetPrintLabelsEnabled(bool enable)
        {
            mnuFilePrintLabels.Enabled = enable;
            rbnbtnTest_PrintLabels.Enabled = enable;
        }

        #endregion

        /// <summary>
        /// Opens the file whose path is stored in the clicked tool-strip button's Tag. An
        /// ApplicationException is shown as a warning and removes that path from the recent list.
        /// Any other failure, including a bad cast of the sender, goes to the general handler and
        /// leaves the list as it is.
        /// </summary>
        private void RecentFile_Click(object sender, EventArgs e)
        {
            string filename = null;
            try
            {
                ToolStripButton btn = (ToolStripButton)sender;
                filename = (string)btn.Tag;
                OpenFile(filename);
            }
            catch (ApplicationException aex)
            {
                Program.WarnUser(this, aex.Message);
                if (String.IsNullOrEmpty(filename))
                    return;
                RemoveFromRecentFiles(filename);
                ConfigureRecentFiles();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Does the same as RecentFile_Click for a ribbon button. The sender is cast to
        /// RibbonButton instead.
        /// </summary>
        private void rbnRecentFile_Click(object sender, EventArgs e)
        {
            string filename = null;
            try
            {
                RibbonButton btn = (RibbonButton)sender;
                filename = (string)btn.Tag;
                OpenFile(filename);
            }
            catch (ApplicationException aex)
            {
                Program.WarnUser(this, aex.Message);
                if (String.IsNullOrEmpty(filename))
                    return;
                RemoveFromRecentFiles(filename);
                ConfigureRecentFiles();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #region Exit

        /// <summary>
        /// Calls Close, which runs OnClosing, so the exit can still be cancelled by a running test
        /// or by CloseAllDocs.
        /// </summary>
        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        #endregion
        #endregion

        #endregion

        #region Tools

        #region ManageDBase Menu

        /// <summary>
        /// Shows the preferences dialog with the app settings. On OK, every open test panel is
        /// reconfigured, and the dialog's RedrawChart flag decides whether each panel's chart is
        /// redrawn.
        /// </summary>
        private void mnuToolsPreferences_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                if (_frmPrefs == null)
                    _frmPrefs = new frmPrefs();
                DialogResult dr = _frmPrefs.ShowDialog(this, Program.g_AppSettings);
                if (dr != DialogResult.OK)
                    return;
                foreach (C1DockingTabPage tabPage in dpMain.TabPages)
                {
                    if (tabPage is FrmCBAPanel)
                    {
                        FrmCBAPanel fp = (FrmCBAPanel)tabPage;
                        fp.ConfigureAppSettings(_frmPrefs.RedrawChart);
                    }
                }

            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion
        #region Calibrate Menu

        /// <summary>
        /// Calibrates the external temperature for a chosen engine. AMP2PC engines and a cancelled
        /// engine choice are excluded. A missing probe only triggers a warning, and the dialog
        /// still opens.
        /// </summary>
        private void mnuToolsCalibrateTempCalib_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                if (_frmCalibrateTemp == null)
                    _frmCalibrateTemp = new frmCalibrateTemp();

                CBAEngine eng = _TrySelectEngineOrPrompt();
                if (eng == null || eng is EngineAMP2PC)
                    return;
                if (!eng.IsTempProbeConnected())
                    Program.WarnUser(this, "This unit does not have a temperature probe connected");

                _frmCalibrateTemp.devicelbl.Text = "Device: " + eng.Name;
                // The averaged readings are rounded to one decimal place before they are shown in
                // the dialog.
                float degreesCWithoutOffset = eng != null ? (float)Math.Round(eng.AvgExternalTempC, 1) : 999;
                float degreesFWithoutOffset = eng != null ? (float)Math.Round(eng.AvgExternalTempF, 1) : 999;
                DialogResult dr = _frmCalibrateTemp.ShowDialog(this,
                                                               degreesCWithoutOffset,
                                                               degreesFWithoutOffset);
                if (dr != DialogResult.OK)
                    return;
                CBAName name;
                // The calibration record is found by the selected panel's StickySerial when that
                // is non-zero, otherwise by the engine's own serial number.
                if (dpMain.SelectedCBAPanel != null && dpMain.SelectedCBAPanel.StickySerial != 0)
                    name = Program.DeviceNames.getCBAFromSerial(dpMain.SelectedCBAPanel.StickySerial);
                else
                    name = Program.DeviceNames.getCBAFromSerial(eng.SerialNumber);
                if (name != null && eng != null)
                {
                    // The temperature the user entered is converted back into the engine's raw
                    // units, and the offset is that value minus the current raw average. For
                    // example, on an EngineMPUSB an entry of 72.5 F gives 725, and a raw average
                    // of 720 gives a TempCalibration of 5.
                    double t = eng is EngineMPUSB ? _frmCalibrateTemp.DegreesF * 10 : Program.CalculateExtTempReverse(_frmCalibrateTemp.DegreesF);
                    name.TempCalibration = t - eng.AvgExternalTemp;
                    Program.g_AppSettings.Names = Program.DeviceNames.ToString();
                    Program.g_AppSettings.Save();
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Edits the current offset of a chosen non-AMP2PC engine. The dialog starts from the
        /// stored offset, and on OK the new value is written back and the settings are saved.
        /// </summary>
        private void mnuToolsCalibrateCurrent_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                CBAEngine eng = _TrySelectEngineOrPrompt();
                if (eng == null || eng is EngineAMP2PC)
                    return;

                if (_frmCalibrateCurrent == null)
                    _frmCalibrateCurrent = new frmCalibrateCurrent();
                _frmCalibrateCurrent.devicelbl.Text = "Device: " + eng.Name;
                DialogResult dr = _frmCalibrateCurrent.ShowDialog(this,
                    Program.DeviceNames.getCBAFromSerial(eng.SerialNumber).CurrentOffset);
                if (dr != DialogResult.OK)
                    return;

                Program.DeviceNames.getCBAFromSerial(eng.SerialNumber).CurrentOffset = _frmCalibrateCurrent.CurrentOffset;
                Program.g_AppSettings.Names = Program.DeviceNames.ToString();
                Program.g_AppSettings.Save();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Calibrates the voltage of a chosen engine. AMP2PC engines are allowed here, and their
        /// values are kept in separate AMP2PC records.
        /// </summary>
        private void mnuToolsVoltageCalibrate_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                CBAEngine eng = _TrySelectEngineOrPrompt();
                if (eng == null)
                    return;

                if (_frmCalibrateVoltage == null)
                    _frmCalibrateVoltage = new frmCalibrateVoltage();
                double previousValue = 0;
                // previousValue stays 0 for any engine that is not EngineMPUSB, Engine_USBxpress
                // or EngineAMP2PC.
                if (eng is EngineMPUSB || eng is Engine_USBxpress)
                    previousValue = Program.DeviceNames.getCBAFromSerial(eng.SerialNumber).VoltageCalibration;
                else if (eng is EngineAMP2PC)
                    previousValue = Program.DeviceNames.getAMP2PCFromSerial(eng.SerialNumber).VoltageCalibration;

                _frmCalibrateVoltage.devicelbl.Text = "Device: " + eng.Name;
                DialogResult dr = _frmCalibrateVoltage.ShowDialog(this, eng, previousValue);
                if (dr != DialogResult.OK)
                    return;

                // The dialog's RCalc result goes to the AMP2PC record for AMP2PC engines and to
                // the CBA record for every other engine type.
                if (eng is EngineAMP2PC)
                    Program.DeviceNames.getAMP2PCFromSerial(eng.SerialNumber).VoltageCalibration = _frmCalibrateVoltage.RCalc;
                else
                    Program.DeviceNames.getCBAFromSerial(eng.SerialNumber).VoltageCalibration = _frmCalibrateVoltage.RCalc;
                Program.g_AppSettings.Names = Program.DeviceNames.ToString();
                Program.g_AppSettings.Save();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion
        #endregion
    }
}
