/*
 * Appends time-stamped entries to a UTF-8 text file in a Logs folder beside the application. The
 * file is opened on the first write and named after the time it was opened. Every step swallows
 * its exceptions, so logging problems never reach the caller.
 */
using System;
using System.Text;
using System.IO;

namespace SylaTra
{
    class AppLog
    {
        static System.IO.StreamWriter LogStream = null;
        static bool NeedLog = true;
        public static void WriteLog(string log)
        {
            if (!NeedLog) return;
            // If opening fails, LogStream stays null and the write below throws into the empty
            // catch, so the next call tries to open again.
            if (LogStream == null)
            {
                OpenStream();
            }

            try
            {
                // Each entry starts with a 14-digit local timestamp and " - ". No newline is
                // added, so callers supply their own line breaks.
                string time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                LogStream.Write(time + " - " + log);
                LogStream.Flush();
            }
            catch (Exception) { }
        }

        public static void OpenStream()
        {
            try
            {
                string time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                string AppDir = AppDomain.CurrentDomain.BaseDirectory + "Logs\\";
                System.IO.Directory.CreateDirectory(AppDir);
                AppDir += time + ".txt";
                LogStream = new StreamWriter(AppDir, true, Encoding.UTF8);
            }
            catch (Exception) { }
        }
        public static void CloseStream()
        {
            try
            {
                if (LogStream != null)
                {
                    LogStream.Close();
                    LogStream = null;
                }
            }
            catch (Exception) { }
        }
    }
}
