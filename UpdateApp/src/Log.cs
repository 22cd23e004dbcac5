/*
 * Appends one line per call to a log file, stamped with this process's random ID and the local
 * time. The relative file name resolves against the current working directory.
 */
using System;
using System.IO;

namespace DALMEVIA.VALMENO.UpdateApp
{
    public class Log
    {
        private static readonly object _logLock = new object();

        /// <summary>
        /// 写文件日志
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteLog(string msg)
        {
            string log = string.Format("ID：{0}  [{1}]   {2}", UpdateGlobalManager.instance.MyProcessID, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), msg);
            // The lock only serializes writers inside this process. The file is reopened in append
            // mode on every call.
            lock (_logLock)
            {
                using (StreamWriter sw = new StreamWriter("AAAUpdateAppLog.log", true))
                {
                    sw.WriteLine(log);
                }
            }
        }


    }
}
