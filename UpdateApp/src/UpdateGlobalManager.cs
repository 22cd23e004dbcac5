/*
 * A single process-wide instance holds the updater's shared settings. These are the launch source,
 * a random ID that tags every log line, a lazily created start-parameter list and the manifest
 * path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DALMEVIA.VALMENO.BLL.Update;

namespace DALMEVIA.VALMENO.UpdateApp
{
    /// <summary>
    /// 全局管理器
    /// </summary>
    public class UpdateGlobalManager
    {
        //单例
        public static readonly UpdateGlobalManager instance = new UpdateGlobalManager();

        private UpdateGlobalManager()
        {
        }

        /// <summary>
        /// 启动的源头
        /// </summary>
        public StarterType Starter { get; set; }

        /// <summary>
        /// A GUID string is 36 characters, so Substring(25) keeps its last 11 hex characters. The
        /// ID is fixed for the process's lifetime.
        /// </summary>
        private string _myProcessID = Guid.NewGuid().ToString().Substring(25);

        /// <summary>
        /// 在本进程内第一次请求进行升级的进程的ID
        /// </summary>
        public string MyProcessID { get { return _myProcessID; } }

        private List<string> _startParam;

        public List<string> StartParam
        {
            get
            {
                // The list is created on first read, so callers never receive null.
                if (_startParam == null)
                    _startParam = new List<string>();
                return _startParam;
            }
        }


        /// <summary>
        /// 维护文件路径
        /// </summary>
        public string AppFileListFilePath 
        {
            // The path resolves from the application base directory, not the working directory the
            // log file uses.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppFileList.xml"); }
        }

    }
}
