/*
 * Finds another running process that has the same process name as the current one. This lets the
 * program detect an instance that is already running.
 */
using System.Diagnostics;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    /// <summary>
    /// 进程帮助类
    /// </summary>
    public class ProcessHelper
    {
        /// <summary>
        /// 查找与当前程序同名的另一个正在运行的实例，没有则返回 null
        /// </summary>
        public static Process RuningInstance()
        {
            Process current = Process.GetCurrentProcess();
            // Processes are matched by name only, so any other program whose executable has the
            // same name also matches; the first one found is returned.
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id != current.Id)
                {
                    return process;
                }
            }
            return null;
        }
    }
}
