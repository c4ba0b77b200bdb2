using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
    public partial class FrmMain : Form
    {

    private delegate void ErrorHandlerInvoker(Exception ex);


    /// <summary>
    /// Update the connection status display - call with "Invoke"
    /// </summary>
    /// <param name="cbaConnected">CalvoVikCBA connected</param>
    /// <param name="chargerConnected">BMBCS connected</param>
    /// <param name="cmConnected">CMBC connected</param>
    private delegate void UpdateConnectStateInvoker(int cbaConnected, int chargerConnected, int cmConnected);

    #region Delegates and Invokers
    private int _nextNum = 1;

    #region General purpose delegates for crossthreaded calls.

        /// <summary>
        /// Windows Forms controls may only be changed on the thread that created them, so
        /// background threads pass the start button's new image through this delegate with Invoke.
        /// </summary>
        private delegate void startButtonInvoker(Image image);

        /// <summary>
        /// Same rule for the start button's text.
        /// </summary>
        private delegate void startButtonTextInvoker(string text);

#endregion

    #endregion

        private CbaFan _fanStatus = new CbaFan();

        /// <summary>
        /// Main form construcotr
        /// </summary>
        public FrmMain() { }

        

        private int shiftKeyCode = -1;
    }
}
