/*
 * Mirrors console output into a log file. Log and LogS write a line stamped with the time to the
 * console and append a copy stamped with date and time to the file set by SetLogFileName. Out and
 * Error both expose one shared writer, which buffers characters until a newline and then sends the
 * finished line through Log. SetLogFileName must run before any logging, because every file append
 * uses the stored path.
 */
#nullable enable
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ReportUtil;

/// <summary>
/// A local class to write console messages also to file, consider using the log4net library
/// </summary>
internal sealed class LogConsole
{
    /// <summary>
    /// The default log file
    /// </summary>
    private static string? LogFile;

    /// <summary>
    /// A static instance of LogStreamWriter
    /// </summary>
    private static readonly TextWriter Writer = new LogStreamWriter();

    /// <summary>
    /// Gets a writer that logs each written line to console and to file
    /// </summary>
    public static TextWriter Out => Writer;

    /// <summary>
    /// Gets a writer that logs each written line to console and to file
    /// </summary>
    public static TextWriter Error => Writer;

    /// <summary>
    /// Logs the given message to console and to file (if set)
    /// </summary>
    /// <param name="fmt">The messages's format</param>
    /// <param name="args">The message's arguments</param>
    /// <returns>Awaitable task</returns>
    public static async Task Log(string fmt, params object[] args)
    {
        // Null, empty or whitespace-only formats are dropped, so a blank line produces neither
        // console nor file output.
        if (string.IsNullOrWhiteSpace(fmt))
            return;
        // The "T" long time pattern follows the current culture. Braces in fmt are treated as
        // format items and filled from args only when args are given, so a plain message may
        // hold braces.
        string msg = DateTime.Now.ToString("T") + @" - " + (args.Length == 0 ? fmt : string.Format(fmt, args)) + System.Environment.NewLine;
        Task consoleJob = Console.Out.WriteAsync(msg);
        // LogToFileOnly builds its own message with the "F" pattern, so the file line keeps the
        // date and gets its own timestamp, taken a moment after the console one.
        Task fileJob = LogToFileOnly(fmt, args);
        // Both writes run concurrently, and awaiting WhenAll surfaces an exception from either of
        // them, for example a failed file append.
        await Task.WhenAll(consoleJob, fileJob);
    }

    /// <summary>
    /// Logs the given message to console and to file (if set)
    /// </summary>
    /// <param name="fmt">The messages's format</param>
    /// <param name="args">The message's arguments</param>
    public static void LogS(string fmt, params object[] args)
    {
        if (string.IsNullOrWhiteSpace(fmt))
            return;
        var msg = DateTime.Now.ToString("T") + @" - " + (args.Length == 0 ? fmt : string.Format(fmt, args)) + System.Environment.NewLine;
        // The synchronous twin of Log writes to the console first and then appends to the file,
        // both on the calling thread.
        Console.Out.Write(msg);
        LogToFileOnlyS(fmt, args);
    }

    /// <summary>
    /// Logs the given messsage to file (if set)
    /// </summary>
    /// <param name="fmt">The message's format</param>
    /// <param name="args">The message's arguments</param>
    /// <returns>Awaitable task</returns>
    public static async Task LogToFileOnly(string fmt, params object[] args)
    {
        if (string.IsNullOrWhiteSpace(fmt))
            return;
        string msg = DateTime.Now.ToString("F") + @" - " + (args.Length == 0 ? fmt : string.Format(fmt, args)) + System.Environment.NewLine;
        // Each call opens the file, appends to it and closes it, and creates the file if it does
        // not exist yet.
        await File.AppendAllTextAsync(LogFile!, msg);
    }

    /// <summary>
    /// Logs the given messsage to file (if set)
    /// </summary>
    /// <param name="fmt">The message's format</param>
    /// <param name="args">The message's arguments</param>
    public static void LogToFileOnlyS(string fmt, params object[] args)
    {
        if (string.IsNullOrWhiteSpace(fmt))
            return;
        var msg = DateTime.Now.ToString("F") + @" - " + (args.Length == 0 ? fmt : string.Format(fmt, args)) + System.Environment.NewLine;
        File.AppendAllText(LogFile!, msg);
    }

    /// <summary>
    /// Sets the log file name that should be written to in the current directory.
    /// Internally, the file will be turned into an absolute path relative to the
    /// user profile path
    /// </summary>
    /// <param name="logFile">The log file relative to the user profile path</param>
    public static void SetLogFileName(string logFile)
    {
        // Path.Combine returns logFile unchanged when it is already rooted, so an absolute path is
        // kept as given. A relative name such as "ReportUtil.log" lands directly in the user
        // profile folder.
        LogFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            logFile
        );
    }

    /// <summary>
    /// Gets the log file name internally used
    /// </summary>
    /// <returns></returns>
    public static string GetLogFileName()
    {
        // Before SetLogFileName runs, this returns the placeholder "<null>" rather than null.
        return LogFile??"<null>";
    }

    /// <summary>
    /// A TextWriter implementation that supports a newline callback
    /// </summary>
    private sealed class LogStreamWriter : TextWriter
    {
        public override Encoding Encoding => Encoding.Default;

        /// <summary>
        /// Holds the characters of the current unfinished line; it is shared by every caller of Out
        /// and Error, since both return the same writer.
        /// </summary>
        private StringBuilder _sb = new();

        public override void Write(char value)
        {
            _sb.Append(value);
            // Only '\n' ends a line, so with "\r\n" the carriage return stays in the buffer and is
            // passed on together with the text.
            if (value == '\n')
            {
                // Synchronously log if we don't want the threads to fuck us into oblivion
                LogConsole.Log(_sb.ToString()).GetAwaiter().GetResult();
                // The buffer is cleared after the log call so the next line starts empty; text
                // written without a final newline stays buffered until a later newline arrives.
                _sb.Clear();
            }
        }
    }
}
