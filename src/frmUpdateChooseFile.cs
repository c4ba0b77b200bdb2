/*
 * Runs a firmware update for one connected unit. ShowDialog stores the unit's serial, and the
 * Update button is enabled only while the path text names an existing file. On Update the engine
 * is looked up again by that serial and the whole file is read into memory. The bootloader's block
 * state is then reset and the bytes are sent in 32-byte blocks, stopping at the first failed send.
 * Success sets DialogResult to OK, which closes the dialog; failure re-enables the buttons so the
 * user can retry.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Picks a firmware file and sends it to the unit's bootloader in blocks.
    /// </summary>
    class frmUpdateChooseFile : MyMasterForm
    {
        /// <summary>
        /// Bytes per BootloaderBlocksSend call; the last block is shorter when the length is not a
        /// multiple of it, so a 100-byte file goes out as 32, 32, 32 and 4.
        /// </summary>
        private const int BLOCK_SIZE = 32;
        private Label lblDevice;
        private TextBox txtFile;
        private Button btnBrowse;
        private ProgressBar pbProgress;
        private Button btnUpdate;
        private Button btnCancel;
        /// <summary>
        /// Set only by ShowDialog(owner, serial); showing the form through the inherited ShowDialog
        /// leaves it 0.
        /// </summary>
        private uint _serial;

        public frmUpdateChooseFile()
        {
            InitializeComponent();
        }

        public DialogResult ShowDialog(Form owner, uint serial)
        {
            _serial = serial;
            this.lblDevice.Text = "Unit serial #" + serial.ToString() + ": choose the firmware file.";
            return base.ShowDialog(owner);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Firmware files (*.hex;*.bin)|*.hex;*.bin|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    this.txtFile.Text = dlg.FileName;
            }
        }

        private void txtFile_TextChanged(object sender, EventArgs e)
        {
            // File.Exists gives false for empty, malformed or directory paths, so Update stays
            // disabled until a real file is named.
            this.btnUpdate.Enabled = File.Exists(this.txtFile.Text);
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // The engine is fetched at click time because the unit may have been unplugged since
            // the dialog opened.
            CBAEngine engine = Program.Engines.GetFromSerial(_serial);
            if (engine == null)
            {
                Program.WarnUser(this, "The unit is no longer connected.");
                return;
            }
            byte[] data;
            try
            {
                data = File.ReadAllBytes(this.txtFile.Text);
            }
            catch (Exception ex)
            {
                Program.WarnUser(this, "Could not read the firmware file: " + ex.Message);
                return;
            }
            Cursor = Cursors.WaitCursor;
            this.btnUpdate.Enabled = this.btnBrowse.Enabled = this.btnCancel.Enabled = false;
            // The reset result gates the loop: if it fails, no block is sent and ok stays false.
            bool ok = engine.BootloaderBlocksReset();
            // Max(1, …) keeps Maximum above zero for an empty file; such a file sends no blocks,
            // so the outcome rests on the reset alone.
            this.pbProgress.Maximum = Math.Max(1, data.Length);
            for (int pos = 0; ok && pos < data.Length; pos += BLOCK_SIZE)
            {
                byte[] block = new byte[Math.Min(BLOCK_SIZE, data.Length - pos)];
                Array.Copy(data, pos, block, 0, block.Length);
                ok = engine.BootloaderBlocksSend(block);
                // Value is the byte count sent so far (32, 64, 96, 100 for a 100-byte file), so it
                // ends at data.Length and never passes Maximum.
                this.pbProgress.Value = pos + block.Length;
                // The buttons were disabled first, so while DoEvents repaints the progress bar,
                // their clicks cannot start a second update mid-send.
                Application.DoEvents();
            }
            Cursor = Cursors.Default;
            this.btnCancel.Enabled = true;
            if (!ok)
            {
                Program.WarnUser(this, "The firmware update failed. Reconnect the unit and try again.");
                this.btnUpdate.Enabled = this.btnBrowse.Enabled = true;
                return;
            }
            Program.NotifyUser(this, "The firmware was updated. Unplug the unit and plug it in again.", MessageBoxIcon.Information);
            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            this.DialogResult = DialogResult.OK;
        }

        private void frmUpdateChooseFile_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Program.g_CBAHelp.ShowTopic(this);
        }

        private void InitializeComponent()
        {
            this.lblDevice = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDevice
            // 
            this.lblDevice.Location = new System.Drawing.Point(12, 9);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(360, 18);
            this.lblDevice.TabIndex = 0;
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(12, 32);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(279, 20);
            this.txtFile.TabIndex = 1;
            this.txtFile.TextChanged += new System.EventHandler(this.txtFile_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(297, 30);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(12, 62);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(360, 18);
            this.pbProgress.TabIndex = 3;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Enabled = false;
            this.btnUpdate.Location = new System.Drawing.Point(216, 90);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 4;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 90);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmUpdateChooseFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 125);
            this.Controls.Add(this.lblDevice);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdateChooseFile";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update Firmware";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmUpdateChooseFile_HelpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
