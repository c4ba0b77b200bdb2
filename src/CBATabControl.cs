/*
 * Defines the docking tab control that hosts FrmCBAPanel pages, plus SecondaryData, a read-only
 * snapshot of averaged temperatures, a test-running flag and a sample list. The constructor sets
 * the tab appearance and wires the handlers. Changing the selected tab resizes tabs through the
 * main form, scrolls to the selected tab and refreshes that panel's test state. Closing a tab asks
 * the selected panel for permission. A right-click opens a context menu whose items all forward to
 * handlers on Program.g_frmMain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace IXMENEX
{
    /// <summary>
    /// A class to hold a small amount of the most important data run-time information.
    /// 
    /// Designed to eliminate all possible problems when trying to relay information across threads.
    /// </summary>
    internal class SecondaryData
    {
        public double avgInternalTempF { get; private set; }
        public double avgInternalTempC { get; private set; }
        public double avgExternalTempC { get; private set; }
        public double avgExternalTempRaw { get; private set; }
        public bool TestRunning { get; private set; }
        /// <summary>
        /// The private setter blocks replacing the list after construction, but the constructor
        /// stores the caller's list object itself, so later changes to that list are still seen
        /// through this property.
        /// </summary>
        internal List<TestInfo.CBASample> manySamples { get; private set; }
        /// <summary>
        /// Arguments map by position: IF and IC go to the internal Fahrenheit and Celsius averages,
        /// EC and ER to the external Celsius and raw averages, and tr and ms to the running flag
        /// and the samples.
        /// </summary>
        public SecondaryData(double IF, double IC, double EC, double ER, bool tr,List<TestInfo.CBASample> ms)
        {
            this.avgExternalTempC = EC;
            this.avgExternalTempRaw = ER;
            this.avgInternalTempC = IC;
            this.avgInternalTempF = IF;
            this.TestRunning = tr;
            this.manySamples = ms;
        }
    }

    public class CBATabControl : C1.Win.C1Command.C1DockingTab
    {
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip cmTab;
        private ToolStripMenuItem cmTabHorizontal;
        private ToolStripMenuItem cmTabClose;
        private ToolStripMenuItem closeAllToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem renameFileToolStripMenuItem;
        private ToolStripMenuItem unsplitWindowToolStripMenuItem;
        internal FrmCBAPanel SelectedCBAPanel
        {
            // A null SelectedTab yields null. Any selected page that is not an FrmCBAPanel throws
            // InvalidCastException.
            get { return (FrmCBAPanel)this.SelectedTab; }
            set { this.SelectedTab = value; }
        }
        public CBATabControl()
        {
            this.InitializeComponent();
            
            this.MouseDown += new MouseEventHandler(this.tabMouseDown);
            this.ShowToolTips = true;
            this.CanCloseTabs = true;
            this.ShowTabList = true;
            this.TabStyle = C1.Win.C1Command.TabStyleEnum.VisualStudio2010;
            this.TabAreaBorder = true;
            this.CanMoveTabs = true;
            this.TabAreaSpacing = 5;
            this.SelectedTabBold = true;
            OutlineMode = C1.Win.C1Command.OutlineModeEnum.Full;
            this.KeepClosedPages = false;
            this.TabsCanFocus = false;
            this.SelectedIndexChanged += new EventHandler(this.TabChanged);
            this.TabsSpacing = 2;
            this.TabPageClosing += new C1.Win.C1Command.TabPageCancelEventHandler(this.TabClosing);
            this.TabPageClosed += new C1.Win.C1Command.TabPageEventHandler(this.TabClosed);
            
        }
        
        private void TabClosed(object sender, C1.Win.C1Command.TabPageEventArgs e)
        {
            ScrollToSelectedTab();
        }
        private void TabClosing(object sender, C1.Win.C1Command.TabPageCancelEventArgs e)
        {
            this.ScrollToSelectedTab();
            // Asks the currently selected panel, not necessarily the page named in e, whether it
            // may close. A false answer sets e.Cancel, so the tab stays open.
            if (!((FrmCBAPanel)this.SelectedTab).shouldClose())
            {
                e.Cancel = true;
            }
        }

        private void TabChanged(object sender, EventArgs e)
        {
            // Tab sizing is forced before scrolling, so the scroll works on the new tab widths.
            Program.g_frmMain.forceTabSize();
            this.ScrollToSelectedTab();
            // After the last tab closes there is no selected tab, so the state refresh is skipped.
            if (this.SelectedTab != null)
                ((FrmCBAPanel)this.SelectedTab).SetTestState();
        }

        private void tabMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // e.Location is relative to this control, so the menu opens at the cursor.
                this.cmTab.Show(this, e.Location);
            }
        }

        private void cmTab_Opening(object sender, CancelEventArgs e)
        {
            // Re-enabled on every opening, so the split item is always usable when the menu
            // appears.
            cmTabHorizontal.Enabled = true;
            this.ScrollToSelectedTab();
        }


        private void cmTabClose_Click(object sender, EventArgs e)
        {
            // The menu item is passed on as sender, so the main form's handler acts as if its own
            // menu was used.
            Program.g_frmMain.mnuFileClose_Click(sender, e);
        }

        private void FileCloseAll_Click(object sender, EventArgs e)
        {
            Program.g_frmMain.FileCloseAll_Click(sender, e);
        }

        private void FileDelete_Click(object sender, EventArgs e)
        {
            Program.g_frmMain.FileDelete_Click(sender, e);
        }

        private void FileRename_Click(object sender, EventArgs e)
        {
            Program.g_frmMain.FileRename_Click(sender, e);
        }

        private void cmTabHorizontal_Click(object sender, EventArgs e)
        {
            Program.g_frmMain.splitTab();
        }

        private void unsplitWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Program.g_frmMain.rbnbtnUnsplitWindow_Click(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and owns cmTab, so disposing it also
            // releases the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cmTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmTabClose = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTabHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.unsplitWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmTabClose,
            this.closeAllToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.renameFileToolStripMenuItem,
            this.cmTabHorizontal,
            this.unsplitWindowToolStripMenuItem});
            this.cmTab.Name = "cmTab";
            this.cmTab.Size = new System.Drawing.Size(214, 158);
            this.cmTab.Opening += new System.ComponentModel.CancelEventHandler(this.cmTab_Opening);
            // 
            // cmTabClose
            // 
            this.cmTabClose.Image = global::IXMENEX.Properties.Resources.close_file2_24;
            this.cmTabClose.Name = "cmTabClose";
            this.cmTabClose.Size = new System.Drawing.Size(213, 22);
            this.cmTabClose.Text = "Close";
            this.cmTabClose.Click += new System.EventHandler(this.cmTabClose_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.close_file2_24;
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.closeAllToolStripMenuItem.Text = "Close All";
            this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.FileCloseAll_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.Delete_File_32;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.deleteToolStripMenuItem.Text = "Delete File";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.FileDelete_Click);
            // 
            // renameFileToolStripMenuItem
            // 
            this.renameFileToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.Rename_File_32;
            this.renameFileToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.renameFileToolStripMenuItem.Name = "renameFileToolStripMenuItem";
            this.renameFileToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.renameFileToolStripMenuItem.Text = "Rename File";
            this.renameFileToolStripMenuItem.Click += new System.EventHandler(this.FileRename_Click);
            // 
            // cmTabHorizontal
            // 
            this.cmTabHorizontal.Image = global::IXMENEX.Properties.Resources.horizontal_split_32;
            this.cmTabHorizontal.Name = "cmTabHorizontal";
            this.cmTabHorizontal.Size = new System.Drawing.Size(213, 22);
            this.cmTabHorizontal.Text = "New Horizontal Tab Group";
            this.cmTabHorizontal.Click += new System.EventHandler(this.cmTabHorizontal_Click);
            // 
            // unsplitWindowToolStripMenuItem
            // 
            this.unsplitWindowToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.unsplit_window_32;
            this.unsplitWindowToolStripMenuItem.Name = "unsplitWindowToolStripMenuItem";
            this.unsplitWindowToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.unsplitWindowToolStripMenuItem.Text = "Unsplit Window";
            this.unsplitWindowToolStripMenuItem.Click += new System.EventHandler(this.unsplitWindowToolStripMenuItem_Click);

        }

    }
}
