using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Prompt shown before a new test is configured; help maps it to the test configuration topic.
    /// </summary>
    class frmNewTestPrompt : MyMasterForm
    {
        public frmNewTestPrompt()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmNewTestPrompt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 120);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmNewTestPrompt";
            this.Text = "New Test";
            this.ResumeLayout(false);
        }
    }
}
