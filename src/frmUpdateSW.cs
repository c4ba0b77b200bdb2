/*
 * Downloads one file from a URL to a local path while a modal dialog shows progress. ShowDialog
 * creates a fresh WebClient, starts the asynchronous download and then enters the modal loop.
 * Progress events drive the bar, and the completion handler records success in DownloadComplete,
 * sets the DialogResult and closes through the same handler as the Exit button, which first
 * cancels a download still in flight.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;
using System.Net;

namespace IXMENEX
{
	public partial class frmUpdateSW : MyMasterForm
	{
        /// <summary>
        /// Client for the current download, replaced on each ShowDialog call and disposed when the
        /// dialog closes through btnCancel_Click.
        /// </summary>
        WebClient m_downloadClient;

		public frmUpdateSW()
		{
			InitializeComponent();
		}

        	protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        public bool DownloadComplete { get; private set; }
        

        /// <summary>
        /// The download is started before the modal loop, so ShowDialog returns only after
        /// completion or Exit closes the form; DialogResult is OK only for a download that finished
        /// without error.
        /// </summary>
        public DialogResult ShowDialog(Form parent, string url, string localPath)
        {
            prgStatus.Minimum = 0;
            prgStatus.Maximum = 100;
            prgStatus.Value = 0;

            m_downloadClient = new WebClient();

            DownloadComplete = false;
            UiRestartControls();
            DownloadAsync(url, localPath);
            DialogResult r = this.ShowDialog(parent);
            return r;
        }

        /// <summary>
        /// Set properties on the UI thread
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <example>
        /// <code>SetControlPropertyThreadSafe(textBox1, "Text", status);</code>
        /// </example>
        public static void SetControlPropertyThreadSafe(Control control, string propertyName, object propertyValue)
        {
           // Calls from another thread re-enter this method through Invoke on the control's
           // thread; there the property is set by reflection, so the name must match a public
           // settable property or InvokeMember throws.
           if (control.InvokeRequired)
            {
                control.Invoke(new SetControlPropertyThreadSafeDelegate
                (SetControlPropertyThreadSafe),
                new object[] { control, propertyName, propertyValue }
                );

           }

            else
            {
                control.GetType().InvokeMember(propertyName, System.Reflection.BindingFlags.SetProperty, null, control, new object[] { propertyValue });
            }

        }

        delegate void SetControlPropertyThreadSafeDelegate(
        Control control,
        string propertyName,
        object propertyValue);

        /// <summary>
        /// Each value is written from one above, e.g. 42 is set as 43 then 42. At 100 that would
        /// pass Maximum, so 100 is written, dropped to 99 and written again.
        /// </summary>
        public void SetProgressBar(int value)
        {
            if (value < 100)
            {
                SetControlPropertyThreadSafe(this.prgStatus, "Value", value + 1);
                SetControlPropertyThreadSafe(this.prgStatus, "Value", value);
            }
            else
            {
                SetControlPropertyThreadSafe(this.prgStatus, "Value", value);
                SetControlPropertyThreadSafe(this.prgStatus, "Value", value - 1);
                SetControlPropertyThreadSafe(this.prgStatus, "Value", value);
            }
        }

        void UiRestartControls()
        {
            SetControlPropertyThreadSafe(this.btnCancel, "Text", "Exit");
        }

        /// <summary>
        /// Handlers are attached to the client created by ShowDialog, so each download has its own
        /// pair.
        /// </summary>
        private void DownloadAsync(string url, string localPath)
        {
            WebClient wc = m_downloadClient;
            {
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadCompleted);

                wc.DownloadFileAsync(new Uri(url), localPath);
            }
        }

        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.SetProgressBar(e.ProgressPercentage);
        }

        /// <summary>
        /// A cancelled download returns here without touching the result, because Exit already
        /// closes the form. Otherwise success means no Error, and btnCancel_Click then disposes the
        /// client and closes the dialog.
        /// </summary>
        void wc_DownloadCompleted(object sender, EventArgs e)
        {
            AsyncCompletedEventArgs args = e as AsyncCompletedEventArgs;
            if (args != null && args.Cancelled)
            {
                return;
            }
            this.DownloadComplete = args == null || args.Error == null;
            this.DialogResult = this.DownloadComplete ? DialogResult.OK : DialogResult.Cancel;
            this.btnCancel_Click(sender, e);
        }

 

        /// <summary>
        /// Cancels a running download before disposing the client; a failure is logged as a warning
        /// and the form still closes.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_downloadClient != null && m_downloadClient.IsBusy)
                {
                    m_downloadClient.CancelAsync();
                }
                
                m_downloadClient.Dispose();
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "failed to cancel download: " + ex.ToString());
            }

            this.Close();
        }

       
	}
}
