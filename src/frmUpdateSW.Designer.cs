namespace IXMENEX
{
    partial class frmUpdateSW
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUpdateSW));
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblHdrStatus = new System.Windows.Forms.Label();
            this.prgStatus = new System.Windows.Forms.ProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(171, 90);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Exit";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblHdrStatus
            // 
            this.lblHdrStatus.AutoSize = true;
            this.lblHdrStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHdrStatus.Location = new System.Drawing.Point(63, 20);
            this.lblHdrStatus.Name = "lblHdrStatus";
            this.lblHdrStatus.Size = new System.Drawing.Size(129, 13);
            this.lblHdrStatus.TabIndex = 7;
            this.lblHdrStatus.Text = "Downloading Installer";
            // 
            // prgStatus
            // 
            this.prgStatus.Location = new System.Drawing.Point(17, 45);
            this.prgStatus.MarqueeAnimationSpeed = 0;
            this.prgStatus.Name = "prgStatus";
            this.prgStatus.Size = new System.Drawing.Size(231, 23);
            this.prgStatus.TabIndex = 8;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.prgStatus);
            this.panel1.Controls.Add(this.lblHdrStatus);
            this.panel1.Location = new System.Drawing.Point(-2, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(314, 84);
            this.panel1.TabIndex = 9;
            // 
            // frmUpdateSW
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(254, 119);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdateSW";
            this.ShowInTaskbar = false;
            this.Text = "Update CBA Firmware";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblHdrStatus;
        private System.Windows.Forms.ProgressBar prgStatus;
        private System.Windows.Forms.Panel panel1;
    }
}
