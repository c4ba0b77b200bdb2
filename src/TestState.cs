using System;

namespace IXMENEX
{
    /// <summary>
    /// Occurs when the current test is changed (started, stopped, paused and/or recovering).
    /// </summary>
    public delegate void TestProfileChangedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// The different states that a test can be in.
    /// </summary>
    public enum TestState
    {
        /// <summary>
        /// The test is stopped/finished.
        /// </summary>
        Stopped,
        /// <summary>
        /// The test has started.
        /// </summary>
        Started,
        /// <summary>
        /// The test is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// The library is recovering from an error. This will be ended about 30 seconds after the error occured.
        /// </summary>
        Recovery
    };
}
