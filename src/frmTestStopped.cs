/*
 * A modal dialog that gathers status messages, shows them in a read-only text box with blank lines
 * between them, and beeps until it is closed. ShowDialog(Form, String) resets the list to one
 * message, beeps at once, starts a ten-second repeating timer and then blocks. While the dialog is
 * open, AddMessage appends text and brings the form to the front. Closing stops the timer, and
 * Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Media;
using System.Drawing;

namespace IXMENEX
{
    public class frmTestStopped : MyMasterForm
    {
        /// <summary>
        /// Cleared by every ShowDialog call and joined by GetMessageText for display.
        /// </summary>
        List<String> m_Messages;
        /// <summary>
        /// Disposed and set to null in Dispose, which is why OnClosing checks it first.
        /// </summary>
        Timer m_BeepTimer = null;

        private System.ComponentModel.IContainer components = null;
        private Button btnOK;
        private Label lblMessage;
        private TextBox txtList;
        private IconPictureBox ipbIcon;
        private Label lblMessage2;

        public frmTestStopped()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because InitForm sets ipbIcon, which is created
            // there.
            InitForm();
        }

        /// <summary>
        /// Just call the regular ShowDialog(), but also clear the message list, add a first message, and beep.
        /// </summary>
        public DialogResult ShowDialog(Form Parent, String FirstMessage)
        {
            m_Messages.Clear();
            m_Messages.Add(FirstMessage);
            txtList.Text = GetMessageText();
            lblMessage.Text = "Tests are complete:";
            lblMessage2.Text = "Please disconnect the batteries.";

            // Calling the handler directly beeps at once, since the timer's first tick only comes
            // after 10000 ms.
            m_BeepTimer_Tick(this, EventArgs.Empty);
            m_BeepTimer.Enabled = true;
            btnOK.Select();

            return base.ShowDialog(Parent);
        }

        public void AddMessage(String NewMessage)
        {
            m_Messages.Add(NewMessage);
            txtList.Text = GetMessageText();
            this.BringToFront();
        }

        private String GetMessageText()
        {
            StringBuilder txt = new StringBuilder();
            foreach (String msg in m_Messages)
            {
                // The separator goes before every message except the first, so "A" and "B" give
                // "A\r\n\r\nB", and an empty list gives "".
                if (txt.Length > 0)
                {
                    txt.Append("\r\n\r\n");
                }
                txt.Append(msg);
            }
            return txt.ToString();
        }

        private void InitForm()
        {
            m_Messages = new List<String>();
            m_BeepTimer = new Timer();
            m_BeepTimer.Tick += new EventHandler(m_BeepTimer_Tick);
            m_BeepTimer.Interval = 10000;
            m_BeepTimer.Enabled = false;

            ipbIcon.Icon = SystemIcons.Information;
            Text = Branding.Instance.GetCompanyName + " " + Branding.Instance.GetProductShort;
            
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (m_BeepTimer != null)
            {
                // ShowDialog turns the timer on again the next time the dialog is shown.
                m_BeepTimer.Enabled = false;
            }
            base.OnClosing(e);
        }

        void m_BeepTimer_Tick(object sender, EventArgs e)
        {
            // If the sound fails to play, the error is logged and not thrown out of the timer
            // tick.
            try
            {
                SystemSounds.Asterisk.Play();
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {

        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_BeepTimer != null)
				{
					m_BeepTimer.Dispose();
					m_BeepTimer = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// btnOK's DialogResult of OK closes the modal dialog, and as AcceptButton it also responds
        /// to Enter. The Text set here is replaced by InitForm.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTestStopped));
            this.btnOK = new Button();
            this.lblMessage = new Label();
            this.txtList = new TextBox();
            this.lblMessage2 = new Label();
            this.ipbIcon = new IconPictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.ipbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(366, 179);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(74, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.Location = new Point(59, 25);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(381, 18);
            this.lblMessage.TabIndex = 2;
            // 
            // txtList
            // 
            this.txtList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtList.BackColor = SystemColors.Window;
            this.txtList.BorderStyle = BorderStyle.None;
            this.txtList.Location = new Point(18, 58);
            this.txtList.Multiline = true;
            this.txtList.Name = "txtList";
            this.txtList.ReadOnly = true;
            this.txtList.ScrollBars = ScrollBars.Vertical;
            this.txtList.Size = new Size(422, 95);
            this.txtList.TabIndex = 3;
            // 
            // lblMessage2
            // 
            this.lblMessage2.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lblMessage2.AutoEllipsis = true;
            this.lblMessage2.Location = new Point(15, 158);
            this.lblMessage2.Name = "lblMessage2";
            this.lblMessage2.Size = new Size(425, 18);
            this.lblMessage2.TabIndex = 5;
            // 
            // ipbIcon
            // 
            this.ipbIcon.Icon = null;
            this.ipbIcon.Location = new Point(18, 16);
            this.ipbIcon.Name = "ipbIcon";
            this.ipbIcon.Size = new Size(32, 32);
            this.ipbIcon.TabIndex = 4;
            this.ipbIcon.TabStop = false;
            // 
            // frmTestStopped
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(455, 221);
            this.Controls.Add(this.lblMessage2);
            this.Controls.Add(this.ipbIcon);
            this.Controls.Add(this.txtList);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTestStopped";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Branding.Instance.CompanyName + \" \" + Branding.Instance.ProductShort";
            ((System.ComponentModel.ISupportInitialize)(this.ipbIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
