/*
 * Appends a line to one of three log files in a folder that is created as needed. ErrorLog, Log
 * and TraceLog differ only in the file name they pass to Write, and Write takes one shared lock
 * for each append.
 */
using System;
using System.IO;

namespace DBUtil
{
    /// <summary>
    /// Appends lines to the program's log files in Documents\JalrovanField\Logs.
    /// </summary>
    public static class SYSTEM_Logging
    {
        /// <summary>
        /// One lock for all three files, so only one append from any thread runs at a time.
        /// </summary>
        private static readonly object sync = new object();

        public static void ErrorLog(string s_Text)
        {
            Write("error.log", s_Text);
        }

        public static void Log(string s_Text)
        {
            Write("main.log", s_Text);
        }

        public static void TraceLog(string s_Text)
        {
            Write("trace.log", s_Text);
        }

        private static void Write(string s_File, string s_Text)
        {
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "JalrovanField", "Logs");
                // Called on each write because it does nothing when the folder already exists.
                Directory.CreateDirectory(dir);
                lock (sync)
                {
                    // Each line starts with the local time, to the second.
                    File.AppendAllText(Path.Combine(dir, s_File), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + s_Text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the caller.
            }
        }
    }
}
