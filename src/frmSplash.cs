/*
 * Borderless start-up window showing the branding splash image above a version strip. The
 * constructor sizes the client area to the image, at least 200 wide, plus the label height, and
 * writes the product name followed by the three-part assembly version.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Borderless start-up screen: the branding splash image with the product name and version.
    /// </summary>
    public class frmSplash : Form
    {
        private PictureBox picSplash;
        private Label lblVersion;

        public frmSplash()
        {
            InitializeComponent();
            Image splash = Branding.Instance.GetSplashScreen;
            if (splash != null)
            {
                this.picSplash.Image = splash;
                // Without an image the designer's 400 x 300 size stays.
                this.ClientSize = new Size(Math.Max(splash.Width, 200), splash.Height + this.lblVersion.Height);
            }
            this.lblVersion.Text = Branding.Instance.GetProductName + "  " + Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        private void InitializeComponent()
        {
            this.picSplash = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picSplash)).BeginInit();
            this.SuspendLayout();
            // 
            // picSplash
            // 
            this.picSplash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picSplash.Name = "picSplash";
            this.picSplash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picSplash.TabIndex = 0;
            this.picSplash.TabStop = false;
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = System.Drawing.Color.White;
            this.lblVersion.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(400, 20);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmSplash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Controls.Add(this.picSplash);
            this.Controls.Add(this.lblVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSplash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSplash";
            ((System.ComponentModel.ISupportInitialize)(this.picSplash)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
