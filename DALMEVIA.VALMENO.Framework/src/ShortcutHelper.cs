/*
 * Reads, creates, retargets and deletes .lnk files, mostly on the current user's desktop, all
 * through OpenShortcut, which gets a shortcut object from WScript.Shell by late binding. Public
 * methods take a shortcut name and build the desktop path with DesktopLnk, except
 * GetDesktopShortcutTargetInfo, which takes a full .lnk path. Changes reach disk only when a
 * method calls Save.
 */
using System;
using System.IO;
using System.Reflection;
using IWshRuntimeLibrary;
using File = System.IO.File;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 桌面快捷方式帮助类（通过 Windows Script Host 的 WScript.Shell 读写 .lnk 文件）
    /// </summary>
    public static class ShortcutHelper
    {
        private static string DesktopLnk(string shortcutName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), shortcutName + ".lnk");
        }

        private static IWshShortcut OpenShortcut(string lnkPath)
        {
            // Throws when the ProgID isn't registered, so every public method that opens a
            // shortcut can throw PlatformNotSupportedException.
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType == null)
            {
                throw new PlatformNotSupportedException("WScript.Shell is not available");
            }
            object shell = Activator.CreateInstance(shellType);
            // CreateShortcut loads the .lnk if it exists. Otherwise it returns an empty shortcut
            // that exists only in memory until Save.
            return (IWshShortcut)shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { lnkPath });
        }

        /// <summary>
        /// 快捷方式信息："路径|目标|参数"；快捷方式无效时为 "lnkInv"
        /// </summary>
        public static string GetDesktopShortcutTargetInfo(string lnkPath)
        {
            // File is the System.IO class through the alias, because IWshRuntimeLibrary also has a
            // File type. A missing file and a shortcut with no target both give lnkInv.
            if (!File.Exists(lnkPath))
            {
                return "lnkInv";
            }
            IWshShortcut shortcut = OpenShortcut(lnkPath);
            if (string.IsNullOrEmpty(shortcut.TargetPath))
            {
                return "lnkInv";
            }
            return lnkPath + "|" + shortcut.TargetPath + "|" + shortcut.Arguments;
        }

        /// <summary>
        /// 当前用户桌面上名为 shortcutName 的快捷方式的目标；没有时为空串
        /// </summary>
        public static string GetDesktopShortcutTargetPath(string shortcutName)
        {
            string lnk = DesktopLnk(shortcutName);
            return File.Exists(lnk) ? OpenShortcut(lnk).TargetPath : "";
        }

        /// <summary>
        /// 在当前用户和公共桌面上找名为 shortcutName 的快捷方式，返回其目标；没有时为空串
        /// </summary>
        public static string FindDesktopShortcutTargetPath(string shortcutName)
        {
            // A user shortcut with an empty target also falls through to the common desktop.
            string path = GetDesktopShortcutTargetPath(shortcutName);
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName + ".lnk");
            return File.Exists(common) ? OpenShortcut(common).TargetPath : "";
        }

        /// <summary>
        /// 在桌面上创建快捷方式
        /// </summary>
        public static void CreateShortcutOnDesktop(string shortcutName, string targetPath, string description, string iconLocation)
        {
            // If a shortcut with this name exists, it is opened and overwritten; a null
            // description or icon keeps that file's existing value.
            IWshShortcut shortcut = OpenShortcut(DesktopLnk(shortcutName));
            shortcut.TargetPath = targetPath;
            // The working directory follows the target's folder, so C:\X\App\a.exe runs in
            // C:\X\App.
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            if (description != null)
            {
                shortcut.Description = description;
            }
            if (iconLocation != null)
            {
                shortcut.IconLocation = iconLocation;
            }
            shortcut.Save();
        }

        /// <summary>
        /// 修改桌面快捷方式的目标
        /// </summary>
        public static void SetDesktopShortcutTargetPath(string shortcutName, string targetPath)
        {
            // If the shortcut is missing, Save creates one holding only the target and the working
            // directory.
            IWshShortcut shortcut = OpenShortcut(DesktopLnk(shortcutName));
            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            shortcut.Save();
        }

        /// <summary>
        /// 删除桌面快捷方式
        /// </summary>
        public static void DelShortcut(string shortcutName)
        {
            string lnk = DesktopLnk(shortcutName);
            if (File.Exists(lnk))
            {
                File.Delete(lnk);
            }
        }
    }
}
