/*
 * Appends timestamped lines to one shared file, Log\MainAppData.log under the application base
 * directory, creating the folder when needed.
 */
using System;
using System.IO;

namespace DALMEVIA.VALMENO.Framework
{
    public class DataLog
    {
        /// <summary>
        /// Lock object shared by all callers in the process, so only one thread at a time opens and
        /// appends to the log file.
        /// </summary>
        private static readonly object _obj = new object();
        public static void WriteLog(string msg)
        {
            //日志格式为： 日期：（DateTime）   日志：XXOO
            string logString = string.Format("[{0}]   {1}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), msg);
            // The formatted line and the path are built outside the lock; only the file write
            // itself is serialized.
            string logFilePath = GetDataLogFilePath();
            lock (_obj)
            {
                using (StreamWriter sw = new StreamWriter(logFilePath, true))
                {
                    sw.WriteLine(logString);
                }
            }
        }
        public static string GetDataLogFilePath()
        {
            string logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            return System.IO.Path.Combine(logPath, "MainAppData.log");
        }
    }
}
