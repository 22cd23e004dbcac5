/*
 * Locates an installed program's executable and returns its details, with the shell icon as a
 * Base64 PNG, as a JSON string. FindProgramFromLnk tries three sources in order and the first hit
 * wins. First come the Uninstall registry entries gathered by GetProgramAndPath, then desktop
 * shortcuts resolved through getDesktopLnkInfos and getLnkInfo, then the Program Files folders.
 * Shortcut data travels as JSON text that getLnkInfo builds by concatenation and
 * DeserializeJsonToObject reads back into ShortcutInfo. GetIcon and GetIconFromExe supply the icon
 * text that each source stores. Find walks a similar order, but it only writes the Program Files
 * and registry results to the console.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using DALMEVIA.VALMENO.BLL.Model;
using Newtonsoft.Json;
using System.Windows.Media;
using System.Windows.Shell;
using JCS;
using Microsoft.Win32;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// Holds no instance state, only constants, so every method reads the registry, desktop folders
    /// and file system afresh on each call.
    /// </summary>
    public class FindLocalExeBLL
    {
        #region loadUnicode

        /// <summary>
        /// Capacity of the buffer that SHGetFolderPath writes into; GetAllUsersDesktopFolderPath
        /// sizes its StringBuilder with it.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// CSIDL value that selects the desktop folder shared by all users rather than the current
        /// user's desktop.
        /// </summary>
        private const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;
        /// <summary>
        /// The int result of this call is ignored by GetAllUsersDesktopFolderPath, which returns
        /// whatever text the buffer holds.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder,
            IntPtr hToken, int dwFlags, StringBuilder lpszPath);

        /// <summary>  
        /// 从文件中获取icon  
        /// </summary>  
        [DllImport("User32.dll", EntryPoint = "PrivateExtractIcons")]
        public static extern int PrivateExtractIcons(
            string lpszFile, //该参数为ico图标保存的绝对路径  
            int nIconIndex, // 要获取的ico在该可执行文件中的编号  
            int cxIcon,  // 图标的宽  
            int cyIcon,  // 图标的高  
            IntPtr[] phicon, // 返回的图标指针  
            int[] piconid, // 返回的图标资源的ID  
            int nIcons,  // 要获取的图标数量  
            int flags // LR_DEFAULTCOLOR 等常数  
            );

        /// <summary>  
        /// 销毁icon  
        /// </summary>  
        [DllImport("User32.dll", EntryPoint = "DestroyIcon")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        #endregion


        /// <summary>
        /// 通过快捷方式名称,反查快捷方式，反查应用程序，返回应用程序属性结构体
        /// </summary>
        /// <param name="lnkName">快捷方式名称</param>
        /// <param name="exeRelPath">相对盘符的路径</param>
        /// <returns></returns>
        public string FindProgramFromLnk(string lnkName, string exeRelPath,string floderName, string relativelyPath, string uninstallName)
        {

            // The registry pass comes first; the list holds only non-update entries that have a
            // DisplayName, an UninstallString and an InstallLocation.
            List<RegistryModel> registryModels = GetProgramAndPath(floderName, relativelyPath, uninstallName);//通过注册表获取所以程序列表

            //通过注册表的引用程序路径查询
            for (int i = 0; i < registryModels.Count; i++)
            {
                RegistryModel registryModel = registryModels[i];
                // Matching is an exact, case-sensitive comparison with uninstallName, and the
                // install folder must also contain a backslash followed by floderName.
                if(uninstallName == registryModel.displayName)
                {
                    if(registryModel.installLocation.Contains("\\"+floderName))
                    {
                        if (registryModel.installLocation != null)
                        {
                            // For example, installLocation "C:\App" plus relativelyPath
                            // "bin\a.exe" gives "C:\App\bin\a.exe", and a trailing backslash is
                            // not doubled; unlike the other sources, this path is not checked for
                            // existence.
                            registryModel.applicationExePath = registryModel.installLocation + (registryModel.installLocation.EndsWith("\\") ? "" : "\\") + relativelyPath;
                            registryModel.icon = GetIcon(registryModel.applicationExePath);
                            // The whole RegistryModel is serialized, so this JSON also carries the
                            // uninstall string and version read from the registry.
                            return JsonConvert.SerializeObject(registryModel);
                        }
                    }
                }    
            }




            string applicationExePath;
            #region 通过快捷方式查找
            // The shortcut pass matches the shortcut's file name without its extension, and only
            // among desktop shortcuts whose target file exists.
            ShortcutInfo  exeApp = getShortCutApp(lnkName);
            if (exeApp != null)
            {
                RegistryModel registryApp=new RegistryModel();
                registryApp.applicationExePath = exeApp.path;
                registryApp.displayName = exeApp.name;
                registryApp.icon = exeApp.icon;
                // In this branch installLocation holds the full exe path, not its folder.
                registryApp.installLocation = exeApp.path;
                return JsonConvert.SerializeObject(registryApp);

            }
            #endregion


           

            #region 系统默认安装位置
            // Environment's ProgramFiles resolves to the x86 folder when the process runs as
            // 32-bit on a 64-bit system.
            applicationExePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // For example, "C:\Program Files" plus exeRelPath "App\a.exe" gives "C:\Program
            // Files\App\a.exe".
            string floderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + (applicationExePath.EndsWith("\\") ? "" : "\\") + exeRelPath;
            if (File.Exists(floderPath))
            {
                Console.WriteLine(string.Format("系统默认软件安装路径找到：{0}", floderPath));
                RegistryModel appProperty = new RegistryModel();
                appProperty.applicationExePath = floderPath;
                // displayName is the lnkName as passed, including any ".lnk" suffix, because only
                // getShortCutApp strips it, and only on its own copy.
                appProperty.displayName = lnkName;
                appProperty.icon = GetIcon(appProperty.applicationExePath);
                return JsonConvert.SerializeObject(appProperty);
            }

            floderPath = "";
            // Path.Combine inserts the separator itself; if exeRelPath is rooted, Combine returns
            // exeRelPath unchanged.
            floderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), exeRelPath);
            if (File.Exists(floderPath))
            {
                Console.WriteLine(string.Format("系统默认软件安装路径找到：{0}", floderPath));
                RegistryModel appProperty = new RegistryModel();
                appProperty.applicationExePath = floderPath;
                appProperty.displayName = lnkName;
                appProperty.icon = GetIcon(appProperty.applicationExePath);
                return JsonConvert.SerializeObject(appProperty);
            }
            #endregion



            // Callers receive null, not an empty JSON object, when none of the three sources
            // matched.
            return null;
        }

        /// <summary>
        /// Returns the first desktop shortcut whose name equals lnkName and whose target exists, or
        /// null; the user's desktop is scanned before the shared one, so the user's copy wins.
        /// </summary>
        public ShortcutInfo getShortCutApp(string lnkName)
        {

            if (lnkName.EndsWith(".lnk"))
            {
                // Replace removes every ".lnk" occurrence, not just the suffix, so "a.lnk.b.lnk"
                // becomes "a.b".
                lnkName = lnkName.Replace(".lnk", "");
            }
            // The full desktop list is rebuilt on every call, which resolves each shortcut and
            // encodes its icon.
            ShortcutsModel shortcutsModel = getDesktopLnkInfos();
            if (shortcutsModel.shortcuts.Count > 0)
            {
                for (int i = 0; i < shortcutsModel.shortcuts.Count; i++)
                {
                    if (shortcutsModel.shortcuts[i].name == lnkName)
                    {
                        ShortcutInfo shortcutInfo = shortcutsModel.shortcuts[i];
                        // A name match whose target is missing is skipped and the loop goes on, so
                        // a later duplicate with an existing target can still match.
                        if (File.Exists(shortcutInfo.path))
                        {
                            return shortcutInfo;
                        }

                    }

                }

            }
            return null;

        }

        /// <summary>  
        /// 从注册表中获取已安装的程序名  
        /// </summary>  
        /// <returns></returns> 
        private List<RegistryModel> GetProgramAndPath(string floderName,string relativelyPath, string uninstallName)
        {
            // Both the native and the WOW6432Node Uninstall views are listed, the native one
            // first.
            string[] keyNames = new string[]{
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                            @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
                        };
            string releaseType = null;
            int _count = 0;
            RegistryKey key = null;
            List<RegistryModel> models = new List<RegistryModel>();
            foreach (var keyName in keyNames)
            {
                RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
                if (regKey == null)
                {
                    // break rather than continue means that a missing first key ends the whole
                    // scan, so the WOW6432Node view is not read either.
                    break;
                }

                string[] subKeyNames = regKey.GetSubKeyNames();
                if (subKeyNames == null || subKeyNames.Length == 0)
                {
                    continue;
                }

                for (int i = 0; i < subKeyNames.Length; i++)
                {
                    try
                    {
                        String subkeyName = subKeyNames[i];
                        key = regKey.OpenSubKey(subkeyName);
                        var appProperty = new RegistryModel()
                        {
                            displayName = key.GetValue("DisplayName")?.ToString(),
                            installLocation = key.GetValue("InstallLocation")?.ToString(),
                            uninstallString = key.GetValue("UninstallString")?.ToString(),
                            displayVersion = key.GetValue("DisplayVersion")?.ToString(),

                        };
                        // Entries whose ReleaseType is "Security Update" or "Update" are patches;
                        // isUp marks them so that the filter below drops them.
                        object releaseObject = key.GetValue("ReleaseType")?.ToString();
                        bool isUp = false;
                        if (releaseObject != null)
                        {
                            releaseType = releaseObject.ToString();
                            if (releaseType == "Security Update" ||
                                releaseType == "Update")
                            {
                                isUp = true;

                            }

                        }
                        // An entry is kept only when it is not an update, has both DisplayName and
                        // UninstallString, and also has an InstallLocation.
                        if (isUp == false && appProperty.displayName != null &&
                            appProperty.uninstallString != null)
                        {
                            _count++;
                            if (appProperty.installLocation != null)
                            {
                                models.Add(appProperty);

                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception on any subkey abandons the rest of that view and moves on
                        // to the next one; entries already added are kept.
                        break;
                    }

                }
            }
            // The list may be empty, in which case FindProgramFromLnk falls through to the
            // shortcut pass.
            return models;
        }

        // 获得所有用户的桌面路径
        public static string GetAllUsersDesktopFolderPath()
        {
            StringBuilder path = new StringBuilder(MAX_PATH);
            // Flags of 0 ask for the folder's current path, written into the 260-character buffer.
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, path);
            return path.ToString();
        }
         
        /// <summary>  
        /// 从桌面快捷方式获取所有桌面信息
        /// </summary>  
        /// <returns></returns> 
        public ShortcutsModel getDesktopLnkInfos()
        {
            ShortcutsModel shortcutsModel = new ShortcutsModel();
            // The current user's desktop is read first and the shared desktop second, which fixes
            // the order of the resulting list.
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
           
            // GetFiles lists top-level files only, and because these calls sit outside any try, a
            // missing or inaccessible folder throws out of this method.
            string[] files = Directory.GetFiles(desktopPath);

            string desktopFloderPath = GetAllUsersDesktopFolderPath();

            string[] filesCommonFloder = Directory.GetFiles(desktopFloderPath);

            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    String shortCutPath = files[i];
                    // The suffix test is case-sensitive and has no dot, so ".LNK" files are
                    // skipped; getLnkInfo then checks the extension again by splitting on '.'.
                    if (shortCutPath.EndsWith("lnk"))
                    {
                        string shortcutInfo = getLnkInfo(shortCutPath);
                        // An invalid shortcut is recognised only by the failure text that
                        // getLnkInfo places in its JSON.
                        if (!shortcutInfo.Contains("快捷方式无效"))
                        {
                            ShortcutInfo shortInfo = DeserializeJsonToObject<ShortcutInfo>(shortcutInfo);
                            // Only targets ending in "exe" are kept; a null path throws, the empty
                            // catch swallows it, and that shortcut is simply dropped.
                            if (shortInfo != null && shortInfo.path.EndsWith("exe"))
                            {
                                shortcutsModel.shortcuts.Add(shortInfo);

                            }

                        }

                    }
                   
                   
                }
                catch
                {

                }

            }
            // The same filter runs on the shared desktop, and a shortcut present on both desktops
            // is added twice, the user's copy first.
            for (int i = 0; i < filesCommonFloder.Length; i++)
            {
                try
                {
                    String shortCutPath = filesCommonFloder[i];
                    if (shortCutPath.EndsWith("lnk"))
                    {
                        string shortcutInfo = getLnkInfo(shortCutPath);
                        if (!shortcutInfo.Contains("快捷方式无效"))
                        {
                            ShortcutInfo shortInfo = DeserializeJsonToObject<ShortcutInfo>(shortcutInfo);
                            if (shortInfo != null && shortInfo.path.EndsWith("exe"))
                            {
                                shortcutsModel.shortcuts.Add(shortInfo);

                            }

                        }

                    }


                }
                catch
                {

                }

            }


            // The success code and message are set unconditionally; shortcuts that failed
            // individually do not change them.
            shortcutsModel.msg = "成功！";
            shortcutsModel.code = 200;
            return shortcutsModel;
        }

        /// <summary>  
        /// 检测文件解析类型 
        /// </summary>  
        /// <returns></returns> 
        public static bool ifIsThis(string path, string ext)
        {
            // Compares the text after the last dot, case-sensitively: "a.exe" with ext "exe" gives
            // true, and a path with no dot is compared whole.
            string[] strArr = path.Split('.');
            if (strArr[strArr.Length - 1] == ext)
            {
                return true;
            }
            return false;
        }

        /// <summary>  
        /// 从某个路径解析快捷方式名称
        /// </summary>  
        /// <returns></returns>  
        public static string getLnkNameFromPath(string path)
        {

            string[] strArr1 = path.Split('/');
            string[] strArr2 = path.Split('.');
            string str = strArr1[strArr2.Length - 1];
            return str;

        }

        /// <summary>  
        /// 将json解析为Model
        /// </summary>  
        /// <returns></returns> 
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            // JSON that reads as null, or as something other than T, yields null through the as
            // cast; malformed JSON makes Newtonsoft throw.
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
            T t = o as T;
            return t;
        }

        /// <summary>  
        /// 获取快捷方式信息
        /// </summary>  
        /// <returns></returns>  
        public string getLnkInfo(string lnkPath)
        {

            // Returns JSON in three shapes: code "2" for a non-.lnk path, code "1" for an invalid
            // shortcut, and code "0" with name, path, arguments and icon on success.
            string[] strArr = lnkPath.Split('.');
            if (strArr[strArr.Length - 1] != "lnk")
            {
               
                return "{\"msg\":\"请选择快捷方式\",\"code\":\"2\"}";
            }
            // The helper returns either "lnkInv" or a '|'-separated string read by position: the
            // first field supplies the name, the second the target path and the third the
            // arguments.
            string lnkInfo = ShortcutHelper.GetDesktopShortcutTargetInfo(lnkPath);
            if (lnkInfo == "lnkInv")
            {
                string failRes = "{\"msg\":\"快捷方式无效\",\"code\":\"1\"}";
                return failRes;
            }
            // The name is the last backslash segment of the first field, cut at its first dot, so
            // "D:\Desk\My.App.lnk" gives "My".
            string name = lnkInfo.Split('|')[0].Split('\\')[lnkInfo.Split('|')[0].Split('\\').Length - 1].Split('.')[0];
            string targetFilePath = lnkInfo.Split('|')[1];
            string arguments = lnkInfo.Split('|')[2];

            // The JSON is built by hand: backslashes in the target path are doubled and quotes in
            // the arguments escaped so DeserializeJsonToObject can parse it; Base64 icon text
            // needs no escaping.
            string res = "{\"name\":\"" + name + "\",\"path\":\"" + targetFilePath.Replace(@"\", @"\\") + "\",\"arguments\":\"" + arguments.Replace("\"", "\\\"") + "\",\"icon\":\"" + GetIcon(targetFilePath) + "\",\"msg\":\"成功！\",\"code\":\"0\"}";
            return res;
           


        }


        /// <summary>  
        /// 从exe获取Icon
        /// </summary>  
        /// <returns></returns>  
        public string getExeIcon(string exePath)
        {
           return "";
        }

       

        //Icon转成字节数据
        public static byte[] ToByteArray(Icon icon)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Icon.Save writes the icon in .ico format into the stream.
                icon.Save(ms);
                return ms.GetBuffer();

            }
        }

        //字节数据转成Icon
        public static Icon ToIcon(byte[] bytes)
        {
            // The Icon is constructed while the stream is open; the using block disposes the
            // stream when the method returns.
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                return new Icon(ms);
            }
        }

       

        public static string GetIcon(string fileName)
        {
            // Null or empty input yields an empty string, which leaves the JSON icon field empty
            // instead of calling into the shell.
            if (fileName == "" || fileName == null)
            {
                return "";
            }
            // false requests the large icon rather than the small one.
            ImageSource imageSource = GetIconFromExe(fileName, false);


            MemoryStream ms = new MemoryStream();
            PngBitmapEncoder pbe = new PngBitmapEncoder();
            // The cast relies on GetIconFromExe returning the BitmapSource produced by
            // CreateBitmapSourceFromHIcon.
            pbe.Frames.Add(BitmapFrame.Create((BitmapSource)imageSource));
            pbe.Save(ms);
            // The PNG bytes become Base64 text so that they can sit inside a JSON string.
            return Convert.ToBase64String(ms.GetBuffer());


        }





        public static ImageSource GetIconFromExe(string strPath, bool bSmall)
        {
           
            var shfi = new Interop.SHFILEINFO(true);
            // The size of the struct is passed along with it so that the native call knows how
            // much it may fill.
            int shfiSize = Marshal.SizeOf(shfi);
            Interop.SHGFI flags;
            // bSmall adds the SmallIcon flag; otherwise only Icon and UseFileAttributes are
            // combined.
            if (bSmall)
            {
                flags = Interop.SHGFI.Icon | Interop.SHGFI.SmallIcon
                    | Interop.SHGFI.UseFileAttributes;
            }
            else
            {
                flags = Interop.SHGFI.Icon | Interop.SHGFI.UseFileAttributes;
            }
            // The call's result is not checked; the icon handle is read straight from shfi.hIcon.
            var result = Interop.SHGetFileInfo(strPath,
                256, out shfi, (uint)shfiSize, flags);
            IntPtr Icon = shfi.hIcon;
            // The bitmap is created from the handle before the handle is destroyed on the next
            // line; reversing the order would convert a destroyed handle.
            System.Windows.Media.ImageSource img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                Icon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            Interop.DestroyIcon(Icon);
            return img;
            
        }






        /// <summary>
        /// 检查安装包已安装未安装情况，若安装则返回应用路径
        /// </summary>
        /// <param name="uninstallDisplayName">注册表对应项表名滞</param>
        /// <returns></returns>
        public string FindLocalExe(string installFloderPath, string relativelyPath, string uninstallDisplayName)
        {
            string targetExePath = "";
            return targetExePath;

        }

        /// <summary>
        /// 寻找exe的方法集合
        /// </summary>
        /// <param name="shortCutName">快捷方式名称</param>
        /// <param name="exeRelPath">系统路径</param>
        /// <param name="registryItemName">注册表名称</param>
        /// <returns></returns>
        public string Find(string shortCutName, string exeRelPath, string registryItemName)
        {
            // 1. 从桌面快捷方式寻找
            string exePath = "";
            // Step 1 is the only step that sets the returned path; steps 2 and 3 only write what
            // they find to the console.
            exePath = ShortcutHelper.FindDesktopShortcutTargetPath(shortCutName);
            if (!string.IsNullOrEmpty(exePath))
            {
                Console.WriteLine(string.Format("桌面快捷方式找到：{0}", exePath));

            }

            // 2. 在系统默认安装路径寻找
            if (!string.IsNullOrEmpty(exeRelPath))
            {
                // Both Program Files locations are checked only for logging, and exeRelPath must
                // be non-empty for either check to run.
                string floderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), exeRelPath);
                if (File.Exists(floderPath))
                {
                    Console.WriteLine(string.Format("系统默认软件安装路径找到：{0}", floderPath));
                }

                floderPath = "";
                floderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), exeRelPath);
                if (File.Exists(floderPath))
                {
                    Console.WriteLine(string.Format("系统默认软件安装路径找到：{0}", floderPath));
                }
            }

            // 3. 从注册表寻找
            if (!string.IsNullOrEmpty(registryItemName))
            {
                // The WOW6432Node entry is tried first, then the native one; only the
                // UninstallString value is read.
                string registryKeyItem1 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + registryItemName;
                string registryKeyItem2 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + registryItemName;
                string ValueName = "UninstallString";
                RegistryKey registryKey = null;
                object value = null;
                try
                {
                    registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKeyItem1, false);
                    if (registryKey == null)
                    {
                        registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryKeyItem2);
                    }
                    if (registryKey != null)
                    {
                        value = registryKey.GetValue(ValueName);
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    if (registryKey != null)
                    {
                        // The key is closed in finally, so it is released even when GetValue
                        // throws.
                        registryKey.Close();
                    }
                }
                if (value != null)
                {
                    Console.WriteLine(string.Format("注册表找到：{0}", value.ToString()));
                }
            }

            // Empty when no desktop shortcut matched, whatever steps 2 and 3 found.
            return exePath;
        }


        /// <summary>
        /// 从注册表获取程序列表
        /// </summary>
        private void getAllAppsFromReg()
        {
            //结果集
            List<string> messageList = new List<string>();


            string releaseType = null;
            int _count = 0;
            RegistryKey key = null;
            // Reads only the native Uninstall view, applying the same update and name filters as
            // GetProgramAndPath.
            RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
            try
            {
                string[] subkeyNames = regkey.GetSubKeyNames();
                foreach (string subkeyName in subkeyNames)
                {
                    key = regkey.OpenSubKey(subkeyName);
                    object displayNameObject = key.GetValue("DisplayName");
                    object uninstallStringObject = key.GetValue("UninstallString");
                    object releaseObject = key.GetValue("ReleaseType");
                    bool isUp = false;
                    if (releaseObject != null)
                    {
                        releaseType = releaseObject.ToString();
                        if (releaseType == "Security Update" ||
                            releaseType == "Update")
                        {
                            isUp = true;

                        }

                    }
                    if (isUp == false && displayNameObject != null && uninstallStringObject != null)
                    {
                        _count++;
                        // Each kept display name is stored with a trailing newline; the list stays
                        // local to this method.
                        messageList.Add(displayNameObject.ToString() + Environment.NewLine);
                    }
                }

            }
            catch (Exception ex)
            {

                // Any failure inside the loop is shown in a WPF MessageBox, which blocks until it
                // is dismissed.
                MessageBox.Show(ex.Message.ToString());
            }
            regkey.Close();
        }
    }
}
