/*
 * Appends timestamped lines to a log file chosen by appid, kept under Log\App in the application
 * base directory.
 */
using System;
using System.IO;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 业务日志
    /// </summary> 
    public class AppLog
    {
        public static void WriteLog(string appid, string msg)
        {
            //日志格式为： 日期：（DateTime）   日志：XXOO
            string logString = string.Format("[{0}]   {1}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), msg);
            string logFilePath = GetAppLogFilePath(appid);
            // The file is opened in append mode on each call, so every entry is one line shaped
            // like "[yyyy.MM.dd HH:mm:ss]   msg", and the file is closed again before returning.
            using (StreamWriter sw = new StreamWriter(logFilePath, true))
            {
                sw.WriteLine(logString);
            }
        }
        public static string GetAppLogFilePath(string appid)
        {
            string logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log\\App");
            // The folder is created on first use; appid "x" maps to Log\App\x.log.
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            return System.IO.Path.Combine(logPath, appid + ".log");
        }
    }
}
