/*
 * Holds two log4net loggers fetched by name and writes error entries to the one named logerror.
 * ErrorLog picks a format from which of its arguments are present: the info text alone, the info
 * text followed by the exception after a <br> marker, or the exception alone.
 */
using log4net;
using System;

namespace veltelix.Log
{
    public class LogHelper
    {
        public static readonly ILog loginfo = LogManager.GetLogger("loginfo");
        public static readonly ILog logerror = LogManager.GetLogger("logerror");
        public static void WriteLog(string info)
        {
         
        }

        public static void ErrorLog(string info, Exception ex)
        {
            if (!string.IsNullOrEmpty(info) && ex == null)
            {
                logerror.ErrorFormat("【附加信息】 : VELTELIX-{0}<br>", info);
            }
            else if (!string.IsNullOrEmpty(info) && ex != null)
            {
                logerror.ErrorFormat("【附加信息】 : VELTELIX-{0}<br>{1}", info, ex.ToString());
            }
            else if (string.IsNullOrEmpty(info) && ex != null)
            {
                // When info is empty and ex is null, no branch matches and nothing is logged.
                logerror.Error(ex.ToString());
            }
        }
    }
}
