using System;
using System.Threading;

namespace IXMENEX
{
    // Polling base of the device engines: Start runs OnStart once on a new thread, then OnPoll every
    // PollingInterval ms until Stop, then OnShutdown. An exception out of OnPoll is logged and ends the loop.
    abstract class ThreadEngine : IDisposable
    {
        private Thread m_Thread;
        private volatile bool m_Started;
        private readonly ManualResetEvent m_StopEvent = new ManualResetEvent(false);

        public int PollingInterval { get; set; }
        public bool Started { get { return m_Started; } }

        public virtual void Start()
        {
            lock (m_StopEvent)
            {
                if (m_Started)
                    return;
                m_StopEvent.Reset();
                m_Started = true;
                m_Thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
                m_Thread.Start();
            }
        }

        // Ends the loop; from another thread it also waits (up to 5 s) for OnShutdown to finish.
        public virtual void Stop()
        {
            Thread t = m_Thread;
            m_StopEvent.Set();
            if (t != null && t != Thread.CurrentThread && t.IsAlive)
                t.Join(5000);
        }

        protected virtual void OnStart() { }
        protected virtual void OnPoll() { }
        protected virtual void OnShutdown() { }

        private void Run()
        {
            try
            {
                OnStart();
                while (!m_StopEvent.WaitOne(Math.Max(PollingInterval, 0)))
                    OnPoll();
            }
            catch (Exception ex)
            {
                if (Program.g_Logger != null)
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, GetType().Name + " poll: " + ex.ToString());
            }
            // Cleared before OnShutdown, so the rescan it triggers drops this engine.
            m_Started = false;
            try { OnShutdown(); }
            catch (Exception ex)
            {
                if (Program.g_Logger != null)
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, GetType().Name + " shutdown: " + ex.ToString());
            }
        }

        public virtual void Dispose()
        {
            Stop();
        }
    }
}
