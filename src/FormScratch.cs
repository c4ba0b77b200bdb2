/*
 * An empty 800 by 450 form with a title and font-based scaling, plus the usual disposal of its
 * component container when the form is disposed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
    public class FormScratch : Form
    {
        private System.ComponentModel.IContainer components = null;

        public FormScratch()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // FormScratch
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Name = "FormScratch";
            Text = "FormScratch";
            ResumeLayout(false);

        }
    }
}
