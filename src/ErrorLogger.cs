using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;


namespace IXMENEX
{
    /// <summary>Internal logging facility</summary>
    class ErrorLogger
    {
        // Public Consts
        public const string MSG_PROGRAM_STARTED = "Program started";
        public const string MSG_PROGRAM_ENDED = "Program ended";


        // file name and path
        public static string EXE_PATH = Assembly.GetExecutingAssembly().Location;
        public static string EXE_FILENAME = Path.GetFileNameWithoutExtension(EXE_PATH);
        private static string APPDATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Settings and the default log live under ApplicationData, in a "GarlaZo" folder, then a
        /// subfolder named after the executable without its extension.
        /// </summary>
        public static string PROJ_CONFIG_FOLDER = Path.Combine(Path.Combine(APPDATA_PATH, "GarlaZo"), EXE_FILENAME);
        public static string ERROR_LOG_FILENAME = EXE_FILENAME + ".log";
        public static string DEFAULT_LOG_PATH = Path.Combine(PROJ_CONFIG_FOLDER, ERROR_LOG_FILENAME);

        // properties
        public string LogPath { get; private set; }
        public int DebugLevel { get; set; }

        // private member variables
        private StreamWriter Writer;
        private string AccumMsg;


        /// <summary>Constructor for normal operation</summary>
        public ErrorLogger()
            : this(ErrorLogger.DEFAULT_LOG_PATH, 0)
        {

        }

        /// <summary>Constructor to specify log path; debug level set to 0</summary>
        public ErrorLogger(string logPath)
            : this(logPath, 0)
        {

        }

        /// <summary>Constructor for debug mode; uses default log path</summary>
        public ErrorLogger(int debugLevel)
            : this(ErrorLogger.DEFAULT_LOG_PATH, debugLevel)
        {

        }

        /// <summary>Constructor consolidates all features</summary>
        public ErrorLogger(string logPath, int debugLevel)
        {
            LogPath = logPath;

            // clean up old log files
            string backupLog = Path.Combine(Path.GetDirectoryName(logPath), "Backup.log");
            // A leftover "VELVATIX.log.1" is moved to Backup.log only when no Backup.log exists
            // yet. Otherwise it stays where it is.
            string oldLog = Path.Combine(Path.GetDirectoryName(logPath), "VELVATIX.log.1");
            if (File.Exists(oldLog))
            {
                if (!File.Exists(backupLog))
                {
                    File.Move(oldLog, backupLog);
                    System.IO.File.Delete(oldLog);
                }
            }

            // trim log file if needed
            ErrorLogger._TrimLogFile(LogPath, 100, 100000);  // 100 executions, 100000 lines

            // make sure path exists
            string dirPath = Path.GetDirectoryName(LogPath);
            // Trimming has already run and returns early when the log is missing, so the folder
            // only has to exist from here on, before Open creates the file.
            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);

            // open log
            Open();
            DebugLevel = debugLevel;
        }

        public void Clear()
        {
            // close and erase log
            Close();
            // append is false, so this truncates LogPath, even if the previous writer had fallen
            // back to Backup.log.
            Writer = new StreamWriter(LogPath, false);
        }

        public void WriteLine(string msg)
        {
            // default error level - use overloaded method
            WriteLine(ErrorLevel.INFO, msg);
        }

        public void WriteDiagnostic(string msg)
        {
            // Written at INFO, and only when Program.Diagnostics is set.
            if (Program.Diagnostics)
                WriteLine(msg);
        }

        /// <summary>
        /// Levels at or below INFO are always written. A defined level above INFO needs DebugLevel
        /// of at least its distance from INFO, e.g. two steps above INFO needs DebugLevel 2. With
        /// the default 0, every level above INFO is dropped.
        /// </summary>
        public void WriteLine(ErrorLevel errorLevel, string msg)
        {
            // log only those messages that are relevant for the debug level
            if (errorLevel > ErrorLevel.INFO && Enum.IsDefined(typeof(ErrorLevel), errorLevel))
                if (DebugLevel < errorLevel - ErrorLevel.INFO)
                    return;

            // write to file
            string storeMsg = _FormatErrorMessage(errorLevel, msg);
            // Flushing after each line keeps entries already written if the process dies.
            Writer.WriteLine(storeMsg);
            Writer.Flush();
        }

        // writes line from several calls; level will not be assigned till 'last'
        public void Write(ErrorLevel errorLevel, string msg, bool first = false, bool last = false)
        {
            // Without first, pieces are added to whatever an earlier unfinished sequence left
            // behind. Level filtering applies only to the whole text on the last call.
            if (first)
                AccumMsg = "";
            AccumMsg += msg;
            if (last)
            {
                WriteLine(errorLevel, AccumMsg);
                AccumMsg = "";
            }
        }

        public void DebugWriteLine(string msg)
        {
        }

        public void DebugWriteLine(ErrorLevel errorLevel, string msg)
        {
        }

        /// <summary>
        /// Always throws on a false condition, regardless of DebugLevel.
        /// </summary>
        public void Assert(bool cond, string msg = "")
        {
            if (!cond)
                throw new InvalidProgramException("Assertion: " + msg);
        }

        public void DebugAssert(bool cond, string msg)
        {
        }

        /// <summary>
        /// Returns true when cond is false, after handing a report of up to 5 frames, starting at
        /// the caller, to Program.ErrorHandler.
        /// </summary>
        public bool LogErrorIfNot(bool cond, string msg)
        {
            if (!cond)
            {
                // skip the frame of this function
                StackTrace stackTrace = new StackTrace(1, true);
                StackFrame stackFrame = stackTrace.GetFrame(0);
                StackFrame[] frames = stackTrace.GetFrames();

                // prepare report
                string report = _GenerateStackReport(frames, msg, 5);

                // pass to error handler
                Program.ErrorHandler(new InvalidProgramException(report));

                return true;
            }
            return false;
        }

        /// <summary>
        /// Each frame becomes "at Type.Method(types names)", with " in file:line" only when symbol
        /// information gives a nonzero line.
        /// </summary>
        private static string _GenerateStackReport(StackFrame[] frames, string report, int numFrames)
        {
            for (int f = 0; f < Math.Min(numFrames, frames.Length); f++)
            {
                // collect params as strings
                string allparams = "(";
                foreach (ParameterInfo item in frames[f].GetMethod().GetParameters())
                {
                    allparams += item.ParameterType?.ToString()
                        + " " + item.Name + ", ";
                }
                // Drops the trailing ", ", so a method with no parameters shows "()".
                if (allparams.EndsWith(", "))
                    allparams = allparams.Substring(0, allparams.Length - 2);
                allparams += ")";

                // collect place
                string fileName = frames[f].GetFileName();
                int fileLine = frames[f].GetFileLineNumber();

                // compile records
                report += Environment.NewLine + "   at " + frames[f].GetMethod().ReflectedType.FullName + "." + frames[f].GetMethod().Name + allparams;

                if (fileLine != 0 && fileName != null)
                    report += " in " + fileName + ":line " + fileLine.ToString();
            }
            // E.g. 8 frames with numFrames 5 ends with "... (3 others)".
            if (frames.Length > numFrames)
                report += Environment.NewLine + "   ... (" + (frames.Length - numFrames).ToString() + " others)";
            return report;
        }

        public void LogStackTrace(ErrorLevel errorLevel, string msg, int skipFrames = 0, int numFrames = 5)
        {
            // log only those messages that are relevant for the debug level
            if (errorLevel > ErrorLevel.INFO && Enum.IsDefined(typeof(ErrorLevel), errorLevel))
                if (DebugLevel < errorLevel - ErrorLevel.INFO)
                    return;

            // skip the frame of this function plus the requested ones
            StackTrace stackTrace = new StackTrace(1 + skipFrames, true);
            StackFrame stackFrame = stackTrace.GetFrame(0);
            StackFrame[] frames = stackTrace.GetFrames();

            // prepare report
            string report = _GenerateStackReport(frames, msg, numFrames);

            // log
            WriteLine(errorLevel, report);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetFuncName() { return GetFuncName(1); }

        /// <summary>
        /// The +1 skips this method, so frame_num 0 is its caller. Out of range gives "".
        /// </summary>
        public string GetFuncName(int frame_num)
        {
            StackTrace stackTrace = new StackTrace();
            if (frame_num + 1 >= stackTrace.FrameCount) return "";
            StackFrame stackFrame = stackTrace.GetFrame(frame_num + 1);
            return stackFrame.GetMethod().Name;
        }

        public void GetFuncWhereabouts(int frame_num, out string funcName, out string fileName, out int lineNum)
        {
            StackTrace stackTrace = new StackTrace(true);  // true = collect filename and line number info
            // Unlike GetFuncName, a frame beyond the stack throws.
            if (frame_num + 1 >= stackTrace.FrameCount) throw new ArgumentException("requested frame not contained in stacktrace");
            StackFrame stackFrame = stackTrace.GetFrame(frame_num + 1);
            funcName = stackFrame.GetMethod().Name;
            // Without symbol files this is null and the line number is 0.
            fileName = Path.GetFileName(stackFrame.GetFileName());
            lineNum = stackFrame.GetFileLineNumber();
        }

        /// <summary>
        /// Counts from this overload: 0 names this method and 1 its caller. Output looks like
        /// "Func() in File.cs:42".
        /// </summary>
        public string GetFuncWhereabouts(int frame_num, bool excludeFuncName = false)
        {
            string funcName;
            string fileName;
            int lineNum;
            GetFuncWhereabouts(frame_num, out funcName, out fileName, out lineNum);
            string rval = "";
            if (!excludeFuncName)
                rval = funcName + "() in ";
            rval += fileName + ":" + lineNum.ToString();
            return rval;
        }

        public string GetFuncSignature(int frame_num)
        {
            StackTrace stackTrace = new StackTrace();
            if (frame_num + 1 >= stackTrace.FrameCount) return "";
            StackFrame stackFrame = stackTrace.GetFrame(frame_num + 1);
            return stackFrame.GetMethod().ToString();
        }

        public string GetStackTrace(int start, int len)
        {
            string stackTrace= new StackTrace().ToString();
            if (len == -1)
                return stackTrace;
            List<string> saveList = new List<string>();
            string[] split = stackTrace.Split('\n');
            for (int i = 0; i < split.Length; i++)
            {
                if (i < start) continue;
                if (i >= len) break;
                saveList.Add(split[i]);
            }
            return string.Join("\n", saveList.ToArray());
        }

        public string GetFuncAndCaller()
        {
            // Each lookup also skips GetFuncName's own frame, so 1 is the method calling this and
            // 2 is its caller. The result reads "caller's caller() -> caller".
            return string.Format("{0}() -> {1}", GetFuncName(2), GetFuncName(1));
        }

        public bool IsOpen()
        {
            // A closed StreamWriter reports a null BaseStream, so after Close this is false and
            // Open creates a new writer.
            return Writer != null && Writer.BaseStream != null;
        }

        public void Open()
        {
            if (!IsOpen())
            {
                try
                {
                    Writer = new StreamWriter(LogPath, true);
                }
                catch (System.IO.IOException)
                {
                    // The log may be held open by another program.
                    // Instead write to Backup.log beside it.
                    // No closing any program due to error in logger!
                    string backupLog = Path.Combine(
                        Path.GetDirectoryName(LogPath), "Backup.log");
                    // LogPath is unchanged, so Clear and the next start's trimming still act on
                    // the main file.
                    Writer = new StreamWriter(backupLog, true);
                }
            }
        }

        /// <summary>
        /// Pads to the length of "CRITICAL" so messages line up: INFO becomes "(INFO)" followed by
        /// four spaces.
        /// </summary>
        private static string _FormatErrorLevel(ErrorLevel errorLevel)
        {
            // alignLeft
            return "(" + errorLevel.ToString() + ")" + new string(' ', "CRITICAL".Length - errorLevel.ToString().Length);
        }

        private static string _FormatErrorMessage(ErrorLevel errorLevel, string msg)
        {
            return _GetTimeStamp() + " " + _FormatErrorLevel(errorLevel) + " " + msg;
        }

        private static string _GetTimeStamp()
        {
            DateTime now = DateTime.Now;
            // Local time as [MM/DD/YYYY hh:mm:ss.fff], with a 24-hour clock.
            string timeStamp = string.Format("[{0:00}/{1:00}/{2:0000} {3:00}:{4:00}:{5:00}.{6:000}]",
                now.Month, now.Day, now.Year, now.Hour, now.Minute, now.Second, now.Millisecond);
            return timeStamp;
        }

        /// <summary>
        /// Runs before the log is opened, because trimming rewrites the file with its own writer.
        /// </summary>
        private static void _TrimLogFile(string logPath, int executionLimit, int lineLimit)
        {
            // exit if file doesnt exists yet
            if (!File.Exists(logPath)) return;

            // first check num lines
            int numLines = 0;
            List<int> progStart;
            try
            {
                progStart = ErrorLogger._ReadProgramStartLines(logPath, out numLines);
            }
            catch (IOException)
            {
                // If the log cannot be read, trimming moves to "<log>.1" and everything below acts
                // on that file instead.
                logPath += ".1";
                if (!File.Exists(logPath))
                    return;
                progStart = ErrorLogger._ReadProgramStartLines(logPath, out numLines);
            }
            int numExecutions = progStart.Count;

            // if we are at or under the execution limit, delete all days after that
            //  and if over, keep only last days 
            if (executionLimit == 0)
            {
                _TrimUntilLine(logPath, numLines);
            }
            else if (numExecutions > executionLimit)
            {
                _TrimUntilLine(logPath, progStart[numExecutions - executionLimit]);
                numLines -= progStart[numExecutions - executionLimit];
            }

            // if too many lines, chop out top lines
            if (numLines > lineLimit)
            {
                _TrimUntilLine(logPath, numLines - lineLimit);
            }
        }

        // reads lines and determine which lines have MSG_PROGRAM_START
        private static List<int> _ReadProgramStartLines(string _logPath, out int _numLines)
        {
            List<int> pStart = new List<int>();

            int k = 0;

            // read all lines
            string[] lines = File.ReadAllLines(_logPath);
            foreach (string line in lines)
            {
                // save num if we found
                if (line.Contains(ErrorLogger.MSG_PROGRAM_STARTED))
                    pStart.Add(k);
                k++;
            }
            _numLines = k;
            return pStart;
        }

        /// <summary>
        /// Keeps lines from lineNum onward: 10 lines with lineNum 3 leave 7. A lineNum past the end
        /// leaves one empty line. The file is rewritten with "\n" endings.
        /// </summary>
        private static void _TrimUntilLine(string _logPath, int lineNum)
        {
            // read all lines
            string[] allLines = File.ReadAllLines(_logPath);
            int numLines = allLines.Length;

            // chop remaining lines, combine
            string[] keptLines = new string[] { "" };
            if (lineNum < numLines)
                keptLines = new List<string>(allLines).GetRange(lineNum, numLines - lineNum).ToArray() as string[];
            string keepText = string.Join("\n", keptLines) + "\n";

            // write
            StreamWriter sw = new StreamWriter(_logPath);
            sw.Write(keepText);
            sw.Close();
        }

        /// <summary>
        /// Writer stays non-null after closing. IsOpen then reports false.
        /// </summary>
        public void Close()
        {
            // close output stream
            if (Writer != null && IsOpen())
                Writer.Close();
        }
    }
}
