using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// Suspends and resumes the redrawing of a control.
    /// </summary>
    internal class DrawingControl
    {
        /// <summary>
        /// The Win32 WM_SETREDRAW message number.
        /// </summary>
        private const int WM_SETREDRAW = 11;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        /// <summary>
        /// Stops the specified control from redrawing itself.
        /// </summary>
        /// <param name="parent">The control to suspend.</param>
        public static void SuspendDrawing(Control parent)
        {
            // Every call must be matched by ResumeDrawing; until then the control paints nothing.
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        /// <summary>
        /// Lets the specified control redraw itself again and refreshes it.
        /// </summary>
        /// <param name="parent">The control to resume.</param>
        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Refresh repaints now, since changes made while redraw was off were not painted.
            parent.Refresh();
        }
    }
}
