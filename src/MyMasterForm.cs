/*
 * A Form base class that sets its window icon from Branding.Instance.GetIcon when it loads. Its
 * WndProc override only hands messages to the base.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    public class MyMasterForm : Form
    {
        public MyMasterForm()
        {
            this.Load += MyOnLoad;
        }

        private void MyOnLoad(object sender, EventArgs e)
        {
            this.Icon = Branding.Instance.GetIcon;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
    }
}
