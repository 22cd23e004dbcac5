/*
 * Wraps two log4net loggers, one for informational text and one for errors, plus a path that
 * appends directly to a fixed file in the log folder. WriteLog and WriteLogInfo each reload
 * log4net.config from the base directory before checking whether info logging is enabled. ErrorLog
 * does not load the config itself and uses whatever log4net configuration is active when it is
 * called. Exceptions passed to ErrorLog are turned into an HTML-formatted message by
 * BeautyErrorMsg.
 */
using System;
using System.Text;
using System.Web;
using System.IO;


namespace DALMEVIA.VALMENO.Framework
{
    public class LogHelper
    {
        /// <summary>
        /// 声明记录日记对象
        /// </summary>
        public static readonly log4net.ILog loginfo = log4net.LogManager.GetLogger("loginfo");
        /// <summary>
        /// Loggers are looked up by name, so the settings for loginfo and logerror in
        /// log4net.config are the ones that apply to these two fields.
        /// </summary>
        public static readonly log4net.ILog logerror = log4net.LogManager.GetLogger("logerror");

        /// <summary>
        /// 记录日记对象
        /// </summary>
        public static void WriteLog(string info)//组合之后会在logInfo中以<loginfo-[日期]>开头记录日志
        {
            string xmlpath = AppDomain.CurrentDomain.BaseDirectory + "\\log4net.config";
            // The configuration is reread from the file on every call, so edits to log4net.config
            // take effect on the next write.
            log4net.Config.XmlConfigurator.Configure(new FileInfo(xmlpath));
            if (loginfo.IsInfoEnabled)
            {
                loginfo.Info(info);
            }
        }

        public static void WriteLogInfo(string info)
        {
            string xmlpath = AppDomain.CurrentDomain.BaseDirectory + "\\log4net.config";
            log4net.Config.XmlConfigurator.Configure(new FileInfo(xmlpath));
            if (loginfo.IsInfoEnabled)
            {
                // This method writes straight to the file rather than through log4net;
                // IsInfoEnabled only decides whether anything is written at all.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "log\\TaxDiskMonitorService.log") == false)//如果该日志文件不存在
                {
                    // New file: the entry is the text, spaces and the local time, then a line of
                    // asterisks; because WriteLine adds its own line break after the embedded
                    // "\r\n", a blank line follows the text.
                    FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "log\\TaxDiskMonitorService.log", FileMode.Create, FileAccess.Write);
                    StreamWriter m_streamWriter = new StreamWriter(fs);
                    m_streamWriter.WriteLine(info + "       " + DateTime.Now + "\r\n");
                    m_streamWriter.WriteLine("**************************************************************************************************************************");
                    m_streamWriter.Close();
                    fs.Close();
                }
                else//如果该日志文件已经存在,则使用下面的方式进行写入
                {
                    FileStream files = null;
                    Encoding enc = System.Text.Encoding.UTF8;
                    byte[] buffer = enc.GetBytes(info + "      " + DateTime.Now + "\r\n" + "**************************************************************************************************************************" + "\r\n");
                    try
                    {
                        // OpenWrite does not append, so the position is moved to the end before
                        // writing; failures here are printed to the console and swallowed, whereas
                        // the new-file branch above lets exceptions propagate.
                        files = File.OpenWrite(AppDomain.CurrentDomain.BaseDirectory + "log\\TaxDiskMonitorService.log");
                        // 设置当前流的位置为流的末尾 
                        files.Position = files.Length;
                        // 将指定的字节数组写入此流的当前位置 
                        files.Write(buffer, 0, buffer.Length);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("文件打开失败{0}", ex.ToString());
                    }
                    finally
                    {
                        // 关闭此文件 
                        if (files != null)
                        {
                            files.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 记录错误日记
        /// </summary>
        /// <param name="info">信息</param>
        /// <param name="ex">错误对象</param>
        public static void ErrorLog(string info, Exception ex = null)
        {
            // When info is empty and ex is null, none of the branches match and nothing is logged.
            if (!string.IsNullOrEmpty(info) && ex == null)
            {
                logerror.ErrorFormat("【附加信息】 : {0}<br>", info);
            }
            else if (!string.IsNullOrEmpty(info) && ex != null)
            {
                string strErrorMsg = BeautyErrorMsg(ex);
                logerror.ErrorFormat("【附加信息】 : {0}<br>{1}", info, strErrorMsg);
            }
            else if (string.IsNullOrEmpty(info) && ex != null)
            {
                string strErrorMsg = BeautyErrorMsg(ex);
                logerror.Error(strErrorMsg);
            }
        }
        /// <summary>
        /// 美化错误内容
        /// </summary>
        /// <param name="ex">错误对象</param>
        /// <returns>错误信息</returns>
        private static string BeautyErrorMsg(Exception ex)
        {
            string strErrorInfo = string.Format("【异常类型】：{0} <br>【异常信息】：{1} <br>【堆栈调用】：{2}", ex.GetType().Name, ex.Message, ex.StackTrace);
            strErrorInfo = strErrorInfo.Replace("\r\n", "<br>");
            // Line breaks become <br> and every 位置 in the text is wrapped in red bold markup, so
            // the result renders as HTML.
            strErrorInfo = strErrorInfo.Replace("位置", "<strong style=\"color:red\">位置</strong>");
            return strErrorInfo;
        }
    }
}
