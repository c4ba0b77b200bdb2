using System;
using System.Media;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Wraps MessageBox.Show so that a system asterisk sound repeats every BeepInterval ms for as
    /// long as the box stays open.
    /// </summary>
    internal class BeepMessageBox
    {
        /// <summary>
        /// Owns one Windows Forms timer per displayed box. Its Tick runs on the UI message loop,
        /// which the modal MessageBox keeps pumping, so beeps fire while Show is blocked.
        /// </summary>
        private class BeepMessageBoxInternal : IDisposable
        {
            private Timer m_BeepTimer;

            public BeepMessageBoxInternal(int BeepInterval)
            {
                m_BeepTimer = new Timer();
                m_BeepTimer.Tick += m_BeepTimer_Tick;
                m_BeepTimer.Interval = BeepInterval;
                // Created disabled so that nothing sounds before a box is actually shown.
                m_BeepTimer.Enabled = false;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);

            }

            ~BeepMessageBoxInternal()
            {
                // The finalizer passes false so it never touches the timer, which may already have
                // been finalized.
                Dispose(false);
            }

            protected virtual void Dispose(bool disposing)
            {
                // The null check makes repeated Dispose calls harmless.
                if (disposing && m_BeepTimer != null)
                {
                    m_BeepTimer.Dispose();
                    m_BeepTimer = null;
                }
            }

            private void m_BeepTimer_Tick(object sender, EventArgs e)
            {

                // A failure to play the sound is logged rather than thrown, because an exception
                // from Tick would escape into the message loop while the dialog is up.
                try
                {
                    SystemSounds.Asterisk.Play();
                }
                catch (Exception ex)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
                }
            }

            //
            // Summary:
            //     Displays a message box with specified text.
            //
            // Parameters:
            //   owner:
            //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
            //     dialog box.
            //
            //   text:
            //     The text to display in the message box.
            //
            // Returns:
            //     One of the System.Windows.Forms.DialogResult values.
            public DialogResult Show(IWin32Window owner, string text)
            {
                // The first beep comes one full interval after the box appears, not immediately.
                m_BeepTimer.Enabled = (m_BeepTimer.Interval > 0);
                DialogResult result = MessageBox.Show(owner, text);
                // Stopped as soon as the box returns, so no beep follows the operator's answer.
                m_BeepTimer.Enabled = false;
                return result;
            }

            //
            // Summary:
            //     Displays a message box with specified text and caption.
            //
            // Parameters:
            //   owner:
            //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
            //     dialog box.
            //
            //   text:
            //     The text to display in the message box.
            //
            //   caption:
            //     The text to display in the title bar of the message box.
            //
            // Returns:
            //     One of the System.Windows.Forms.DialogResult values.
            public DialogResult Show(IWin32Window owner, string text, string caption)
            {
                m_BeepTimer.Enabled = (m_BeepTimer.Interval > 0);
                DialogResult result = MessageBox.Show(owner, text, caption);
                m_BeepTimer.Enabled = false;
                return result;

            }

            //
            // Summary:
            //     Displays a message box with specified text, caption, and buttons.
            //
            // Parameters:
            //   owner:
            //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
            //     dialog box.
            //
            //   text:
            //     The text to display in the message box.
            //
            //   caption:
            //     The text to display in the title bar of the message box.
            //
            //   buttons:
            //     One of the System.Windows.Forms.MessageBoxButtons values that specifies which
            //     buttons to display in the message box.
            //
            // Returns:
            //     One of the System.Windows.Forms.DialogResult values.
            public DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
            {
                m_BeepTimer.Enabled = (m_BeepTimer.Interval > 0);
                DialogResult result = MessageBox.Show(owner, text, caption, buttons);
                m_BeepTimer.Enabled = false;
                return result;
            }

            //
            // Summary:
            //     Displays a message box with specified text, caption, buttons, and icon.
            //
            // Parameters:
            //   owner:
            //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
            //     dialog box.
            //
            //   text:
            //     The text to display in the message box.
            //
            //   caption:
            //     The text to display in the title bar of the message box.
            //
            //   buttons:
            //     One of the System.Windows.Forms.MessageBoxButtons values that specifies which
            //     buttons to display in the message box.
            //
            //   icon:
            //     One of the System.Windows.Forms.MessageBoxIcon values that specifies which
            //     icon to display in the message box.
            //
            // Returns:
            //     One of the System.Windows.Forms.DialogResult values.
            public DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                m_BeepTimer.Enabled = (m_BeepTimer.Interval > 0);
                DialogResult result = MessageBox.Show(owner, text, caption, buttons, icon);
                m_BeepTimer.Enabled = false;
                return result;
            }

        } //class BeepMessageBoxInternal


        /// <summary>
        /// With 10000 ms, the first beep comes 10 s after the box opens and then repeats every 10
        /// s.
        /// </summary>
        private const int BeepInterval = 10000; //10sec
        //
        // Summary:
        //     Displays a message box with specified text.
        //
        // Parameters:
        //   owner:
        //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
        //     dialog box.
        //
        //   text:
        //     The text to display in the message box.
        //
        // Returns:
        //     One of the System.Windows.Forms.DialogResult values.
        public static DialogResult Show(IWin32Window owner, string text)
        {
            // Each call uses its own timer, which is disposed once the box returns, so concurrent
            // or nested boxes do not share beep state.
            var BeepMsgDlg = new BeepMessageBoxInternal(BeepInterval);
            DialogResult result = BeepMsgDlg.Show(owner, text);
            BeepMsgDlg.Dispose();
            return result;
        }

        //
        // Summary:
        //     Displays a message box with specified text and caption.
        //
        // Parameters:
        //   owner:
        //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
        //     dialog box.
        //
        //   text:
        //     The text to display in the message box.
        //
        //   caption:
        //     The text to display in the title bar of the message box.
        //
        // Returns:
        //     One of the System.Windows.Forms.DialogResult values.
        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            var BeepMsgDlg = new BeepMessageBoxInternal(BeepInterval);
            DialogResult result = BeepMsgDlg.Show(owner, text, caption);
            BeepMsgDlg.Dispose();
            return result;
        }

        //
        // Summary:
        //     Displays a message box with specified text, caption, and buttons.
        //
        // Parameters:
        //   owner:
        //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
        //     dialog box.
        //
        //   text:
        //     The text to display in the message box.
        //
        //   caption:
        //     The text to display in the title bar of the message box.
        //
        //   buttons:
        //     One of the System.Windows.Forms.MessageBoxButtons values that specifies which
        //     buttons to display in the message box.
        //
        // Returns:
        //     One of the System.Windows.Forms.DialogResult values.
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            var BeepMsgDlg = new BeepMessageBoxInternal(BeepInterval);
            DialogResult result = BeepMsgDlg.Show(owner, text, caption, buttons);
            BeepMsgDlg.Dispose();
            return result;
        }

        //
        // Summary:
        //     Displays a message box with specified text, caption, buttons, and icon.
        //
        // Parameters:
        //   owner:
        //     An implementation of System.Windows.Forms.IWin32Window that will own the modal
        //     dialog box.
        //
        //   text:
        //     The text to display in the message box.
        //
        //   caption:
        //     The text to display in the title bar of the message box.
        //
        //   buttons:
        //     One of the System.Windows.Forms.MessageBoxButtons values that specifies which
        //     buttons to display in the message box.
        //
        //   icon:
        //     One of the System.Windows.Forms.MessageBoxIcon values that specifies which
        //     icon to display in the message box.
        //
        // Returns:
        //     One of the System.Windows.Forms.DialogResult values.
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var BeepMsgDlg = new BeepMessageBoxInternal(BeepInterval);
            DialogResult result = BeepMsgDlg.Show(owner, text, caption, buttons, icon);
            BeepMsgDlg.Dispose();
            return result;
        }

    }//class BeepMessageBox
} //namespace IXMENEX
