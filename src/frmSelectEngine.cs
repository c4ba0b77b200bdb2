/*
 * Dialog that lists the entries of Program.Engines and returns the one the user picks. ShowDialog
 * fills the list before showing it and, once it closes, reads the selected item into the out
 * parameter. Repopulate rebuilds the list while the dialog is open and uses the cached
 * m_PopulateInvoker to move the work to the UI thread when called from elsewhere. Populate keeps
 * the earlier selection if that unit is still listed and enables OK only while an item is
 * selected.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Lists the connected units (Program.Engines) so the user can choose one.
    /// </summary>
    internal class frmSelectEngine : MyMasterForm
    {
        private Label lblPrompt;
        private ListBox lstEngines;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Delegate created once in the constructor, so every cross-thread Repopulate posts the
        /// same instance.
        /// </summary>
        private MethodInvoker m_PopulateInvoker;

        private class EngineItem
        {
            public CBAEngine Engine;
            public override string ToString()
            {
                // Adds the owning panel's caption after the name when the unit has one.
                return Engine.ParentPanel != null ? Engine.Name + "  (" + Engine.ParentPanel.Text + ")" : Engine.Name;
            }
        }

        public frmSelectEngine()
        {
            InitializeComponent();
            this.m_PopulateInvoker = this.Populate;
        }

        /// <summary>
        /// engine is the chosen unit, or null when the dialog is cancelled.
        /// </summary>
        public DialogResult ShowDialog(Form parent, out CBAEngine engine)
        {
            this.Populate();
            DialogResult result = base.ShowDialog(parent);
            EngineItem item = this.lstEngines.SelectedItem as EngineItem;
            // Cancel, or OK with nothing selected, gives null.
            engine = (result == DialogResult.OK && item != null) ? item.Engine : null;
            return result;
        }

        /// <summary>
        /// May be called from another thread when units come and go.
        /// </summary>
        public void Repopulate()
        {
            // Does nothing once the form is disposed; any exception from invoking is logged rather
            // than thrown to the calling thread.
            if (this.IsDisposed)
                return;
            try
            {
                if (this.InvokeRequired)
                    this.BeginInvoke(this.m_PopulateInvoker);
                else
                    this.Populate();
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }

        private void Populate()
        {
            EngineItem selected = this.lstEngines.SelectedItem as EngineItem;
            this.lstEngines.BeginUpdate();
            this.lstEngines.Items.Clear();
            // The loop runs under the collection's SyncRoot, so code that changes Program.Engines
            // under the same lock cannot alter it mid-loop.
            lock (Program.Engines.SyncRoot)
            {
                foreach (CBAEngine eng in Program.Engines)
                {
                    int i = this.lstEngines.Items.Add(new EngineItem { Engine = eng });
                    // The match compares the unit itself, because the EngineItem wrappers are
                    // created anew on every rebuild.
                    if (selected != null && selected.Engine == eng)
                        this.lstEngines.SelectedIndex = i;
                }
            }
            // Falls back to the first unit when the previous one is gone or none was selected.
            if (this.lstEngines.SelectedIndex < 0 && this.lstEngines.Items.Count > 0)
                this.lstEngines.SelectedIndex = 0;
            this.lstEngines.EndUpdate();
            this.btnOK.Enabled = this.lstEngines.SelectedIndex >= 0;
        }

        private void lstEngines_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnOK.Enabled = this.lstEngines.SelectedIndex >= 0;
        }

        private void lstEngines_DoubleClick(object sender, EventArgs e)
        {
            // A double-click accepts like OK, but only when it lands on an item.
            if (this.lstEngines.SelectedIndex >= 0)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void InitializeComponent()
        {
            this.lblPrompt = new System.Windows.Forms.Label();
            this.lstEngines = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            this.lblPrompt.AutoSize = true;
            this.lblPrompt.Location = new System.Drawing.Point(12, 9);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new System.Drawing.Size(120, 13);
            this.lblPrompt.TabIndex = 0;
            this.lblPrompt.Text = "Select a unit:";
            // 
            // lstEngines
            // 
            this.lstEngines.Location = new System.Drawing.Point(12, 28);
            this.lstEngines.Name = "lstEngines";
            this.lstEngines.Size = new System.Drawing.Size(280, 134);
            this.lstEngines.TabIndex = 1;
            this.lstEngines.SelectedIndexChanged += new System.EventHandler(this.lstEngines_SelectedIndexChanged);
            this.lstEngines.DoubleClick += new System.EventHandler(this.lstEngines_DoubleClick);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(136, 172);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(217, 172);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmSelectEngine
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(304, 207);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.lstEngines);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectEngine";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Unit";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
