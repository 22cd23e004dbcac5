/*
 * Copies update data between local SQLite tables and update folders into the install tree.
 * GetForceUpgrade reads pending rows from ClientInfo and keeps the first row for each client.
 * UpdateSubsoftVersionNo either inserts a SubSoftInfo row or changes only its version through
 * UpdateVersionNo. DeleteUpdateInfo removes a ClientInfo row for one client and upgrade mode. Copy
 * first collects source and target file paths through GetFiles_Upgrade and CopyDirectory, which
 * fill two parallel lists, and only then creates folders and copies files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// Has no fields, so calls share no state beyond the data layers returned by GlobalManager.
    /// </summary>
    public class UpdateVersionBLL
    {
        /// <summary>
        /// 根据用户基本信息把相关更新数据提取到在一个List中
        /// </summary>
        /// <returns></returns>
        public List<DownLoadModel> GetForceUpgrade()
        {
            // Reads through GlobalManager.instance, while every other method uses
            // instanceClient.GetLocalDAL(1).
            IDAL iDAL = GlobalManager.instance.GetLocalDAL();
            List<DownLoadModel> lstDownLoadInfo = new List<DownLoadModel>();
            string strSQL = @"select * from clientinfo where state=0;";

            #region 提取数据
            System.Data.DataSet DS = iDAL.Query(strSQL, null);
            //提取结果
            if (DS.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < DS.Tables[0].Rows.Count; i++)
                {
                    DownLoadModel m = new DownLoadModel();

                    m.clientID = DS.Tables[0].Rows[i]["ClientID"].ToString();
                    m.clientName = DS.Tables[0].Rows[i]["ClientName"].ToString();
                    m.fileName = DS.Tables[0].Rows[i]["FileName"].ToString();
                    m.md5String = DS.Tables[0].Rows[i]["MD5String"].ToString();
                    m.subSoftVersion = DS.Tables[0].Rows[i]["SubSoftVersion"].ToString();
                    // int.Parse throws on an empty or non-numeric UpGradeMode, and that aborts the
                    // whole read with no partial list.
                    m.upgradeMode = int.Parse(DS.Tables[0].Rows[i]["UpGradeMode"].ToString());
                    m.urlString = DS.Tables[0].Rows[i]["UrlString"].ToString();

                    lstDownLoadInfo.Add(m);
                }
            }

            /*去除重复更新记录*/
            var q = from qq in lstDownLoadInfo
                    group qq by qq.clientID into g
                    select g.First();

            return q.ToList<DownLoadModel>();

            #endregion

        }

        /// <summary>
        /// 根据软件名称更改相关软件的版本号
        /// </summary>
        /// <param name="clientID">软件名称</param>
        /// <param name="verisonStr">要更新的版本号</param>
        /// <returns>返回执行状态</returns>
        public int UpdateVersionNo(string clientID, string verisonStr)
        {
            // Writes SubSoftInfo through the client data layer, which is the same one
            // UpdateSubsoftVersionNo and GetSubClientName use.
            IDAL iDAL = GlobalManager.instanceClient.GetLocalDAL(1);

            #region 执行用户提取
            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> dbParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();
            dbParams.Add(new System.Data.SQLite.SQLiteParameter("ClientID", clientID));
            dbParams.Add(new System.Data.SQLite.SQLiteParameter("subsoftversion", verisonStr));

            string strSQL = @"Update SubSoftInfo set SubSoftversion=@subsoftversion where ClientID=@clientid;";

            // Returns whatever the data layer's ExecuteNonQuery reports for this update and passes
            // it on unchecked.
            return iDAL.ExecuteNonQuery(strSQL, dbParams.ToArray());

            #endregion
        }

        /// <summary>
        /// 根据软件名称删除下载更新信息
        /// </summary>
        /// <param name="clientID">软件md编号</param>
        public void DeleteUpdateInfo(string clientID, int upgradeMode)
        {
            IDAL iDAL = GlobalManager.instanceClient.GetLocalDAL(1);

            #region 执行用户提取
            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> dbParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();
            dbParams.Add(new System.Data.SQLite.SQLiteParameter("ClientID", clientID));
            dbParams.Add(new System.Data.SQLite.SQLiteParameter("UpGradeMode", upgradeMode));

            // Both client ID and upgrade mode must match, so records for the same client under
            // other modes stay.
            string strSQL = @"Delete from ClientInfo where ClientID=@clientid and upgradeMode=@upgradeMode;";

            // Runs the delete through Query and ignores its result, so callers cannot tell whether
            // a row was removed.
            iDAL.Query(strSQL, dbParams.ToArray());

            #endregion
        }
        /// <summary>
        /// 更新软件的版本号
        /// </summary>
        /// <param name="clientID"></param>
        /// <param name="subname"></param>
        /// <param name="verStr"></param>
        /// <param name="productInstallPath"></param>
        /// <param name="productShowName"></param>
        public void UpdateSubsoftVersionNo(string clientID, string subname, string verStr, string productInstallPath = "", string productShowName = "")
        {
            IDAL iDAL = GlobalManager.instanceClient.GetLocalDAL(1);

            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> selectParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();
            selectParams.Add(new System.Data.SQLite.SQLiteParameter("clientid", clientID ?? ""));
            string strSQL = @"select * from SubSoftInfo where ClientID=@clientid";
            // A null row means the client has no SubSoftInfo entry yet, which picks insert over
            // update.
            var row = iDAL.ExecuteDataRow(strSQL, selectParams.ToArray());
            if (row == null)
            {
                System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> insertParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();
                insertParams.Add(new System.Data.SQLite.SQLiteParameter("clientid", clientID ?? ""));
                insertParams.Add(new System.Data.SQLite.SQLiteParameter("subsoftname", subname ?? ""));
                insertParams.Add(new System.Data.SQLite.SQLiteParameter("subsoftversion", verStr ?? ""));
                // The taxpayer number comes from the shared UserAndSoftInfo state, so that state
                // needs to be set before the first insert for a client.
                insertParams.Add(new System.Data.SQLite.SQLiteParameter("taxpayerno", UserAndSoftInfo.taxpayer_No ?? ""));
                insertParams.Add(new System.Data.SQLite.SQLiteParameter("productinstallpath", productInstallPath ?? ""));
                // An empty or null show name falls back to subname. Each null is stored as an
                // empty string, never as a database NULL.
                insertParams.Add(new System.Data.SQLite.SQLiteParameter("productshowname", (string.IsNullOrEmpty(productShowName) ? subname : productShowName) ?? ""));
                strSQL = "insert into SubSoftInfo(clientid,subsoftname,subsoftversion,taxpayerno,productinstallpath,productshowname) values (@clientid,@subsoftname,@subsoftversion,@taxpayerno,@productinstallpath,@productshowname)";
                iDAL.ExecuteNonQuery(strSQL, insertParams.ToArray());
            }
            else
            {
                // For an existing row only the version changes. subname, install path and show
                // name are ignored here.
                UpdateVersionNo(clientID, verStr);
            }
        }
       
        /// <summary>
        /// 获取子软件名称集合
        /// </summary>
        /// <returns></returns>
        public List<string> GetSubClientName()
        {
            IDAL iDAL = GlobalManager.instanceClient.GetLocalDAL(1);
            List<string> sublist = new List<string>();
            string strSQL = @"select ProductInstallPath from SubSoftInfo where state=1;";
            System.Data.DataSet DS = iDAL.Query(strSQL, null);
            //提取结果
            if (DS.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < DS.Tables[0].Rows.Count; i++)
                {
                    // A NULL ProductInstallPath gives an empty string through DBNull.ToString, so
                    // an empty name is added to the list.
                    string strPackagePath = DS.Tables[0].Rows[i][0].ToString();
                    int index = strPackagePath.LastIndexOf('\\');
                    // Keeps the text after the last backslash and drops the _UPDATE.zip suffix, so
                    // "C:\pkg\ABC_UPDATE.zip" gives "ABC". With no backslash, LastIndexOf returns
                    // -1 and the whole string is kept.
                    sublist.Add(strPackagePath.Substring(index + 1).Replace(@"_UPDATE.zip", ""));

                }
            }
            return sublist;
        }
        /// <summary>
        /// 复制文件夹及文件
        /// </summary>
        /// <param name="infos">更新文件夹集合</param>
        /// <param name="upgrade">更新目录名称</param>
        public void Copy(DirectoryInfo[] infos, string upgrade)
        {
            #region 替换
            // infos must hold at least one entry with three parent folders, otherwise the index or
            // Parent chain fails before any copy.
            string sourcePath = infos[0].Parent.Parent.Parent.FullName + @"\CommonSoftUpgrade\" + upgrade;
            List<string> sourceFiles = null;
            List<string> targetFiles = null;
            // Every path pair is gathered before the first file is copied, so a failing folder
            // walk leaves the targets untouched.
            GetFiles_Upgrade(infos, sourcePath, out sourceFiles, out targetFiles);
            for (int i = 0; i < sourceFiles.Count; i++)
            {
                // Target folders are created one by one from each file's own directory, because
                // the walk records files only and never folders.
                if (!Directory.Exists(Path.GetDirectoryName(targetFiles[i])))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(targetFiles[i]));
                }
                // Existing target files are overwritten. A failure stops the loop, and files
                // copied before it stay in place.
                File.Copy(sourceFiles[i], targetFiles[i],true);
            }
            #endregion
        }
        /// <summary>
        ///  得到相应的变换文件路径
        /// </summary>
        /// <param name="fileInfos"></param>
        /// <param name="sourcePath"></param>
        /// <param name="sourceFiles"></param>
        /// <param name="targetFiles"></param>
        private void GetFiles_Upgrade(System.IO.FileSystemInfo[] fileInfos, string sourcePath, out List<string> sourceFiles, out List<string> targetFiles)
        {
            sourceFiles = new List<string>();
            targetFiles = new List<string>();
            // Each entry is passed to CopyDirectory, which lists its contents, so every entry must
            // be a directory.
            foreach (System.IO.FileSystemInfo fileSystemInfo in fileInfos)
            {
                string newDir = "";
                // A path containing ZXTE366DZJT_UPDATE is mapped by cutting
                // "ZXTE366DZJT_UPDATE\name" from it and appending "\ZXTE366DZJT\name". For
                // ...\ZXTE366DZJT_UPDATE\bin the target is the part before that folder plus
                // \ZXTE366DZJT\bin.
                if (fileSystemInfo.FullName.Contains("ZXTE366DZJT_UPDATE"))
                    newDir = fileSystemInfo.FullName.Replace(@"_UPDATE\" + fileSystemInfo.Name, "") + @"\ZXTE366DZJT" + '\\' + fileSystemInfo.Name;
                if (fileSystemInfo.FullName.Contains("ZXTE366DZJT_UPDATE"))
                    newDir = fileSystemInfo.FullName.Replace(@"ZXTE366DZJT_UPDATE" + @"\" + fileSystemInfo.Name, "") + @"\ZXTE366DZJT" + '\\' + fileSystemInfo.Name;
                else if (fileSystemInfo.FullName.Contains("DALMEVIA.VALMENO.IZForm.Host") && !fileSystemInfo.FullName.Contains("ZXTE366DZJT_UPDATE"))
                    newDir = fileSystemInfo.FullName.Replace(@"DALMEVIA.VALMENO.IZForm.Host" + @"\" + fileSystemInfo.Name, "") + @"\ZXTE366DZJT" + '\\' + fileSystemInfo.Name;
                // The two lists are filled in step, so index i of sourceFiles always pairs with
                // index i of targetFiles.
                this.CopyDirectory(fileSystemInfo.FullName, newDir, ref sourceFiles,ref targetFiles);
            }
        }
        /// <summary>
        /// 复制相应的文件路径
        /// </summary>
        /// <param name="srcdir">老文件夹路径</param>
        /// <param name="desdir">目标文件夹路径</param>
        private void CopyDirectory(string srcdir, string desdir, ref List<string> sourceFiles, ref List<string> targetFiles)
        {
            // The source folder's own name is needed only when desdir ends with a backslash.
            string folderName = srcdir.Substring(srcdir.LastIndexOf(@"\") + 1);
            string desfolderdir = desdir;//目标文件夹路径
            // An empty desdir also matches this test, since both sides are -1, so the target
            // becomes the bare folder name.
            if (desdir.LastIndexOf(@"\") == (desdir.Length - 1))
            {
                desfolderdir = desdir + folderName;
            }
            // Lists files and subfolders of one level only. Deeper levels are reached by
            // recursion.
            string[] filenames = Directory.GetFileSystemEntries(srcdir);
            foreach (string file in filenames)// 遍历所有的文件和目录
            {
                if (Directory.Exists(file))// 先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                {
                    // Each subfolder maps to a subfolder of the same name under the current
                    // target.
                    string currentdir = desfolderdir.Trim() + @"\" + file.Substring(file.LastIndexOf(@"\") + 1);
                    this.CopyDirectory(file, currentdir, ref sourceFiles, ref targetFiles);
                }
                else
                {
                    // 不是目录拷贝文件
                    string srcfileName = file.Substring(file.LastIndexOf(@"\") + 1);
                    // Files are only recorded here. Copy does the actual copying after the walk
                    // ends.
                    sourceFiles.Add(file.ToString());
                    targetFiles.Add((desfolderdir.Trim() + @"\" + srcfileName));
                }
            }
        }
    }
}
