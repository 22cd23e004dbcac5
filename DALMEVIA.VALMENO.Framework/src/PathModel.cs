/*
 * Derives every path from the executable's base directory. The result is the same whether the main
 * program or the updater in its UpdateApp subfolder is running.
 */
using System;
using System.IO;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 程序用到的目录和文件路径。应用安装在主程序目录的上级目录中。
    /// </summary>
    public class PathModel
    {
        /// <summary>
        /// 主程序目录（以目录分隔符结尾）；在升级程序（UpdateApp目录）中运行时为其上级目录
        /// </summary>
        public static string MainPath()
        {
            // Trailing separators are trimmed so that Name is the last folder. For
            // C:\X\App\UpdateApp\ the result is C:\X\App\.
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'));
            if (string.Equals(di.Name, "UpdateApp", StringComparison.OrdinalIgnoreCase))
            {
                di = di.Parent;
            }
            return di.FullName.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 应用安装包的下载目录
        /// </summary>
        public static string ProductDownloadPath
        {
            get { return Path.Combine(MainPath(), "Download"); }
        }

        /// <summary>
        /// 抵扣联程序的主数据库（Access）
        /// </summary>
        public static string DLKMasterDB()
        {
            // The DKL folder is a sibling of the main program folder. With MainPath C:\X\App\ this
            // gives C:\X\DKL\DataBase\Master.mdb.
            return DLKMasterDB(Path.Combine(new DirectoryInfo(MainPath()).Parent.FullName, "DKL"));
        }

        /// <summary>
        /// 指定抵扣联程序目录下的主数据库（Access）
        /// </summary>
        public static string DLKMasterDB(string dklPath)
        {
            return Path.Combine(Path.Combine(dklPath, "DataBase"), "Master.mdb");
        }
    }
}
