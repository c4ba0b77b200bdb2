/*
 * Shows a message in a read-only rich text box, with a check box the caller reads through Disabled
 * after the dialog closes. It uses the OK, Cancel and Apply buttons of frmOKCancelApplyBase,
 * hiding Apply and placing the other two under the message.
 */
using System.Windows.Forms;

namespace IXMENEX
{
	class frmTogglePrompt : frmOKCancelApplyBase
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkDisabled;
        private System.Windows.Forms.RichTextBox txtMessage;

        #region Constructor
		void init()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			InitForm();
		}

        public frmTogglePrompt()
        {
            init();
        }

        /// <summary>
        /// Sets up the dialog before showing it. yesNo relabels OK and Cancel as Yes and No,
        /// isWarning false changes the check box text, and the title comes from Program.AppText.
        /// These changes stay on the instance, so a reused form keeps earlier labels.
        /// </summary>
        public DialogResult ShowDialog(Form Parent, string msg, bool yesNo, bool isWarning = true)
        {
            //Customize form
            if(yesNo)
            {
                this.btnOK.Text = "Yes";
                this.btnCancel.Text = "No";
            }
            this.txtMessage.Text = msg;
            if (!isWarning) { this.chkDisabled.Text = "Disable this message"; }
            this.Text = Program.AppText;

            //Show as dialog
            return base.ShowDialog(Parent);
        }
        #endregion

        /// <summary>
        /// Reflects the check box at the moment it is read; meaningful once ShowDialog has
        /// returned.
        /// </summary>
        public bool Disabled
        {
            get{ return this.chkDisabled.Checked; }
        }

		#region Form Special Subroutines


		void InitForm()
		{
			
		}

		protected override void OnPopulateForm()
		{
			
			
		}

        #region Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTogglePrompt));
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtMessage = new System.Windows.Forms.RichTextBox();
            this.chkDisabled = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(246, 115);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(234, 115);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(140, 115);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.txtMessage);
            this.panel1.Location = new System.Drawing.Point(0, -2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(334, 111);
            this.panel1.TabIndex = 105;
            // 
            // txtMessage
            // 
            this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessage.Location = new System.Drawing.Point(9, 3);
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.txtMessage.Size = new System.Drawing.Size(322, 105);
            this.txtMessage.TabIndex = 0;
            this.txtMessage.Text = "---";
            // 
            // chkDisabled
            // 
            this.chkDisabled.AutoSize = true;
            this.chkDisabled.Location = new System.Drawing.Point(9, 120);
            this.chkDisabled.Name = "chkDisabled";
            this.chkDisabled.Size = new System.Drawing.Size(120, 17);
            this.chkDisabled.TabIndex = 106;
            this.chkDisabled.Text = "Disable this warning";
            this.chkDisabled.UseVisualStyleBackColor = true;
            // 
            // frmTogglePrompt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(334, 149);
            this.Controls.Add(this.chkDisabled);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmTogglePrompt";
            this.Text = "Prompt";
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.chkDisabled, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
		#endregion
    }
}
