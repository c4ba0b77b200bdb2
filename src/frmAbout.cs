/*
 * Fills an about dialog from the branding singleton and the running assembly's version, and runs
 * the software update check. ShouldUpdateSW asks the main form for the latest version string and
 * compares it with the running version cut to three parts. btnCheckUpdate_Click turns its three
 * outcomes into a warning, a notice or a yes/no prompt. On yes, DownloadAndLaunchSWUpdate asks the
 * main form again for the installer URL, downloads it through frmUpdateSW to the temp folder,
 * starts the file and exits. Both static methods need Program.g_frmMain to be set and report
 * failure when it is null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Shows product, version and company, and offers the software update check.
    /// </summary>
    public class frmAbout : MyMasterForm
    {
        private PictureBox picLogo;
        private Label lblProduct;
        private Label lblVersion;
        private Label lblCompany;
        private Button btnCheckUpdate;
        private Button btnOK;

        public frmAbout()
        {
            InitializeComponent();
            this.picLogo.Image = Branding.Instance.GetSplashScreen;
            this.lblProduct.Text = Branding.Instance.GetProductName;
            this.lblVersion.Text = "Version " + CurrentVersion.ToString(3);
            this.lblCompany.Text = Branding.Instance.GetCompanyName;
            this.Text = "About " + Branding.Instance.GetProductShort;
        }

        private static Version CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// True when the update server offers a newer version than this one. A newer version within the
        /// same major version is ignorable (the user may skip it). False, with latest null, when the
        /// check fails (no network).
        /// </summary>
        public static bool ShouldUpdateSW(out bool ignorable, out Version current, out Version latest)
        {
            ignorable = false;
            // Rebuilt from three parts so the revision is dropped, and a three-part server string
            // such as 2.4.1 compares equal to it.
            current = new Version(CurrentVersion.ToString(3));
            latest = null;
            try
            {
                string version, url;
                if (Program.g_frmMain == null || !Program.g_frmMain.VELRANEX_GetLatestCBAVersion(out version, out url))
                    return false;
                // A malformed or null version string throws here, and the catch below turns that
                // into a logged warning and false, with latest still null.
                latest = new Version(version.Trim());
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "software version check failed: " + ex.Message);
                return false;
            }
            // An equal or older server version is not offered, but latest stays set so the caller
            // can tell this case from a failed check.
            if (latest <= current)
                return false;
            // Example: current 2.4.1 and latest 2.5.0 give ignorable true, while latest 3.0.0
            // gives false.
            ignorable = latest.Major == current.Major;
            return true;
        }

        /// <summary>
        /// Downloads the installer of the latest version to the temp folder, runs it and ends the program.
        /// </summary>
        public static void DownloadAndLaunchSWUpdate(Form parent)
        {
            string version, url;
            if (Program.g_frmMain == null || !Program.g_frmMain.VELRANEX_GetLatestCBAVersion(out version, out url))
            {
                Program.WarnUser(parent, "The update server could not be reached. Please try again later.");
                return;
            }
            // The local file keeps the URL's file name, so a URL ending in /setup.exe is saved as
            // setup.exe in the temp folder.
            string localPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
            using (frmUpdateSW frm = new frmUpdateSW())
            {
                frm.ShowDialog(parent, url, localPath);
                // An unfinished download, a missing file or an empty file returns without
                // launching, so the program keeps running.
                if (!frm.DownloadComplete || !File.Exists(localPath) || new FileInfo(localPath).Length == 0)
                    return;
            }
            // The downloaded file is started through the shell before Application.Exit closes the
            // program's forms.
            Process.Start(localPath);
            Application.Exit();
        }

        private void btnCheckUpdate_Click(object sender, EventArgs e)
        {
            bool ignorable;
            Version current, latest;
            // The wait cursor covers the server call, which runs on the UI thread and blocks it
            // until it returns.
            this.Cursor = Cursors.WaitCursor;
            bool newer = ShouldUpdateSW(out ignorable, out current, out latest);
            this.Cursor = Cursors.Default;
            // latest is tested first because a failed check also returns false, which would
            // otherwise be reported as "latest version".
            if (latest == null)
                Program.WarnUser(this, "The update server could not be reached. Please try again later.");
            else if (!newer)
                Program.NotifyUser(this, "You have the latest version (" + current + ").", MessageBoxIcon.Information);
            else if (Program.PromptUser(this, string.Format("Version {0} is available. Your version is {1}.\n\nDo you want to download and install it?", latest, current),
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                DownloadAndLaunchSWUpdate(this);
        }

        private void InitializeComponent()
        {
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCompany = new System.Windows.Forms.Label();
            this.btnCheckUpdate = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            this.picLogo.Location = new System.Drawing.Point(12, 12);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(360, 180);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 0;
            this.picLogo.TabStop = false;
            // 
            // lblProduct
            // 
            this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProduct.Location = new System.Drawing.Point(12, 200);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(360, 20);
            this.lblProduct.TabIndex = 1;
            this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(12, 222);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(360, 18);
            this.lblVersion.TabIndex = 2;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCompany
            // 
            this.lblCompany.Location = new System.Drawing.Point(12, 242);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(360, 18);
            this.lblCompany.TabIndex = 3;
            this.lblCompany.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCheckUpdate
            // 
            this.btnCheckUpdate.Location = new System.Drawing.Point(12, 272);
            this.btnCheckUpdate.Name = "btnCheckUpdate";
            this.btnCheckUpdate.Size = new System.Drawing.Size(130, 23);
            this.btnCheckUpdate.TabIndex = 4;
            this.btnCheckUpdate.Text = "Check for Updates";
            this.btnCheckUpdate.UseVisualStyleBackColor = true;
            this.btnCheckUpdate.Click += new System.EventHandler(this.btnCheckUpdate_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(297, 272);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // frmAbout
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(384, 307);
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.btnCheckUpdate);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
