/*
 * Appends lines tagged with the singleton's short process ID and a timestamp to a log file, one
 * writer at a time per process.
 */
using System;
using System.IO;

namespace DALMEVIA.VALMENO.MainApp
{
    public class Log
    {
        private static readonly object _logLock = new object();

        public static void WriteLog(string msg)
        {
            string log = string.Format("ID：{0}  [{1}]   {2}", MainAppUpdateBLL.instance.MyProcessID, System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"), msg);
            lock (_logLock)
            {
                // The relative name resolves against the current working directory.
                using (StreamWriter writer = new StreamWriter("AAAMainAppLog.log", true))
                {
                    writer.WriteLine(log);
                }
            }

        }

    }
}
