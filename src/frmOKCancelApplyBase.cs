/*
 * Base dialog whose Load event calls OnPopulateForm and whose OK and Cancel buttons call the
 * virtual OnOK and OnCancel, so subclasses fill and commit the form by overriding them. A subclass
 * calls OnModified after an edit to turn Apply on. OnOK and OnCancel set DialogResult, and they
 * call Close only when the form is not modal.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Base dialog with OK, Cancel and Apply buttons. OnPopulateForm runs on Load; OK and Cancel close the form
    /// unless an override skips the base call; OnModified enables Apply.
    /// </summary>
    public class frmOKCancelApplyBase : MyMasterForm
    {
        protected System.Windows.Forms.Button btnOK;
        protected System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Button btnApply;

        public frmOKCancelApplyBase()
        {
            InitializeComponent();
        }

        protected virtual void OnPopulateForm()
        {
        }

        protected virtual void OnOK()
        {
            this.DialogResult = DialogResult.OK;
            // Setting DialogResult already ends a modal ShowDialog, so Close is needed only for a
            // form opened with Show.
            if (!this.Modal) this.Close();
        }

        protected virtual void OnCancel()
        {
            this.DialogResult = DialogResult.Cancel;
            if (!this.Modal) this.Close();
        }

        protected virtual void OnModified()
        {
            this.btnApply.Enabled = true;
        }

        private void frmOKCancelApplyBase_Load(object sender, EventArgs e)
        {
            OnPopulateForm();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            OnOK();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            OnCancel();
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Apply calls no virtual method here, so a click only disables the button until the
            // next OnModified.
            this.btnApply.Enabled = false;
        }

        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(12, 230);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(93, 230);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            this.btnApply.Enabled = false;
            this.btnApply.Location = new System.Drawing.Point(174, 230);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 2;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // frmOKCancelApplyBase
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOKCancelApplyBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.frmOKCancelApplyBase_Load);
            this.ResumeLayout(false);
        }
    }
}
