/*
 * Writes leveled, timestamped lines to the file named by InitLog, or to standard error before
 * InitLog and whenever appending fails. Every write goes through Write under one lock, so lines
 * from this process's threads don't interleave. InitLog should run first so that early messages
 * reach the file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BrilaLix.hyperDroid.Common
{
    /// <summary>
    /// Appends timestamped lines to the installer's log file once InitLog has named it.
    /// </summary>
    public static class Logger
    {
        private static readonly object sLock = new object();
        private static string sLogFilePath;

        public static void InitLog(string logFilePath)
        {
            sLogFilePath = logFilePath;
            Info("----- {0} {1} started -----", Process.GetCurrentProcess().Id, Environment.CommandLine);
        }

        public static void Info(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        private static void Write(string level, string format, params object[] args)
        {
            // Callers pass ready-made text as well as format strings; only the latter are formatted.
            string msg = format;
            // Example: Info("a {0}", 5) gives "a 5". Text with a stray brace and no args is
            // written as is. A format that doesn't match its args falls back to the text followed
            // by the args joined with spaces.
            if (args != null && args.Length > 0)
            {
                try
                {
                    msg = string.Format(format, args);
                }
                catch (FormatException)
                {
                    msg = format + " " + string.Join(" ", args);
                }
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, msg);
            lock (sLock)
            {
                if (sLogFilePath == null)
                {
                    Console.Error.WriteLine(line);
                    return;
                }
                try
                {
                    // The file is opened and closed for every line, so nothing stays buffered if
                    // the installer exits abruptly.
                    File.AppendAllText(sLogFilePath, line + Environment.NewLine);
                }
                catch (Exception)
                {
                    Console.Error.WriteLine(line);
                }
            }
        }
    }
}
