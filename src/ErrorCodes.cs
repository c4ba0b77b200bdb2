using System;
using IXMENEX;

namespace IXMENEX
{
    /// <summary>
    /// Error codes associated with overall/program error/exceptions.
    /// </summary>
    /// <seealso cref="P:VELVATIX.Core.TestInfo.TestState.Abort(TestErrorCode,boolean)" />
    public enum ErrorCodes
    {
        /// <summary>
        /// No errors occurred.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// An invalid parameter was specified.
        /// </summary>
        InvalidParameters = -1,

        /// <summary>
        /// No Analyzer could be reached.
        /// This is sometimes returned when a test tries to start but there is no analyzer available.
        /// </summary>
        /// <seealso cref="P:VELVATIX.Core.LiveInfo.State" />
        /// 
        NoCBA = -2,

        /// <summary>
        /// Too much power was extracted from the CBA during the test.
        /// This is normally associated with a high current or high internal/batter temperature condition.
        /// </summary>
        /// <seealso cref="T:VELVATIX.Core.LiveInfo" />
        PowerExceeded = -3,

        /// <summary>
        /// The internal temperature rose above the specified limit during the test.
        /// This should never happen.
        /// </summary>
        HighIntTemp = -4,

        /// <summary>
        /// The external temperature rose above the specified limit during the test.
        /// This should never happen.
        /// </summary>
        HighExtTemp = -5,

        /// <summary>
        /// Indicates that there were different test types saved in the generated HTML file.
        /// </summary>
        MixedTests = -6,

        /// <summary>
        /// Indicates that conencted instrument cannot simultaneously test multiple batteries.
        /// </summary>
        NoMultiCBA = -7,

        /// <summary>
        /// An unknown VELVATIX.Core.CoreException was thrown in the Library.
        /// Contact Evdarex support for more information.
        /// The entire text of this exception (and how it occured) is contained in lasterr.log.
        /// </summary>
        Exception = -100,

        /// <summary>
        /// A critical error occurred in the library.
        /// This should be a difficult exception to reproduce and potentially indicates have a larger
        /// problem with the Evdarex Library.
        /// </summary>
        CriticalError = -101
    }

    /// <summary>
    /// The severity of errors to log.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Critical-errors, only fatal errors (e.g. VELVATIX shutting down).
        /// </summary>
        CRITICAL = 0,
        /// <summary>
        /// Error-level errors, typically errors that require the program to handle the problem (such as invalid user inputs or cababrated COMM port issues).
        /// </summary>
        ERROR = 1,
        /// <summary>
        /// Info-level errors, generic process related information (such as closing and opening the Analyzer communication port to insert data into the DB.
        /// </summary>
        INFO = 2,
        /// <summary>
        /// Warning-level.... not really used.
        /// </summary>
        WARNING = 3,
        /// <summary>
        /// Debug-level , basically everything...
        /// </summary>
        DEBUG = 4,
        /// <summary>
        /// Debug-level[1], all detailed, high-level debug information.
        /// </summary>
        DEBUG1 = 5,
        /// <summary>
        /// Debug-level[2], more detailed debug info
        /// </summary>
        DEBUG2 = 6,
        /// <summary>
        /// Debug-level[3], even more detailed debug info.
        /// </summary>
        DEBUG3 = 7,
        /// <summary>
        /// Debug-level[4], mostly packet info.
        /// </summary>
        DEBUG4 = 8,
        /// <summary>
        /// Do not log anything.
        /// </summary>
        INACTIVE = 9
    }

}
