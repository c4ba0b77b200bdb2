using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Form that shows a panel's status data control on its own (FrmMain.button1_Click).
    /// </summary>
    public class TestForm : Form
    {
        public TestForm(FormControl_TestStatusData statusData)
        {
            Text = "TestForm";
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(statusData);
        }
    }
}
