/*
 * Keeps a second shared copy of the client settings from the same sys_config table. It covers
 * ManagerAutoLogin, does not read or write RelationTax or the certificate password, and asks
 * GlobalManager for the local DAL on every load and save. Unlike SystemBLL it loads in its
 * constructor, so the first Instance() call reads the table. Both classes cache values separately
 * and write the same AutoStart, IsFirstRun, IsShowGuide, AutoLogin, CloseMainFormHide, AutoPopMsg
 * and AllowAccessTax columns, so whichever saves last sets them.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class SystemSettingBLL
    {
        private bool _autoStart = false;
        private bool _autoLogin = false;
        private bool _managerAutoLogin = false;
        private bool _isRemPsw = false;
        /// <summary>
        /// IsShowGuide starts false here, whereas SystemBLL starts it true.
        /// </summary>
        private bool _isShowGuide = false;
        private bool _closeMainFormHide = false;
        private bool _autoPopMsg = false;
        private bool _allowAccessTax = false;
        private bool _isFirstRun = true;
        /// <summary>
        /// Neither loaded nor saved by this class; it holds only what callers set.
        /// </summary>
        private string _cerPsw = "";

        private static object _lockHelp = new object();
        private static SystemSettingBLL _resource = null;
        private SystemSettingBLL()
        {
            // Loading here means the first Instance() call reads the database. An exception thrown
            // here escapes Instance() and leaves no instance, so the next call tries again.
            LoadSetting();
        }

        public static SystemSettingBLL Instance()
        {
            if (_resource == null)
            {
                lock (_lockHelp)
                {
                    if (_resource == null)
                        _resource = new SystemSettingBLL();
                }
            }
            return _resource;
        }

        public void LoadSetting()
        {
            System.Data.DataRow dr = GlobalManager.instance.GetLocalDAL().ExecuteDataRow("select * from sys_config");
            if (dr != null)
            {
                // A column is applied only when present and not DBNull, and text that is not a
                // boolean resets the field to false.
                if (dr.Table.Columns.Contains("AutoStart") && dr["AutoStart"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AutoStart"].ToString(), out _autoStart);
                if (dr.Table.Columns.Contains("IsFirstRun") && dr["IsFirstRun"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["IsFirstRun"].ToString(), out _isFirstRun);
                if (dr.Table.Columns.Contains("IsShowGuide") && dr["IsShowGuide"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["IsShowGuide"].ToString(), out _isShowGuide);
                if (dr.Table.Columns.Contains("AutoLogin") && dr["AutoLogin"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AutoLogin"].ToString(), out _autoLogin);
                if (dr.Table.Columns.Contains("ManagerAutoLogin") && dr["ManagerAutoLogin"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["ManagerAutoLogin"].ToString(), out _managerAutoLogin);
                if (dr.Table.Columns.Contains("CloseMainFormHide") && dr["CloseMainFormHide"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["CloseMainFormHide"].ToString(), out _closeMainFormHide);
                if (dr.Table.Columns.Contains("AutoPopMsg") && dr["AutoPopMsg"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AutoPopMsg"].ToString(), out _autoPopMsg);

                if (dr.Table.Columns.Contains("AllowAccessTax") && dr["AllowAccessTax"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AllowAccessTax"].ToString(), out _allowAccessTax);
            }
        }

        public void SaveSetting()
        {
            // Updates every row and leaves RelationTax and CerPsw untouched, so the values
            // SystemBLL writes to those columns survive.
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(string.Format("update sys_config set AutoStart='{0}', IsFirstRun='{1}', IsShowGuide='{2}', AutoLogin='{3}',ManagerAutoLogin='{4}', CloseMainFormHide='{5}', AutoPopMsg='{6}',  AllowAccessTax='{7}'"
                             , _autoStart.ToString(), _isFirstRun.ToString(), _isShowGuide.ToString(), _autoLogin.ToString(), _managerAutoLogin.ToString(), _closeMainFormHide.ToString(), _autoPopMsg.ToString(), _allowAccessTax.ToString()));
        }

        /// <summary>
        /// Uses the same inheritance as SystemBLL: the rule reaches the folder, its subfolders and
        /// its files.
        /// </summary>
        public bool SetFolderACL(string FolderPath, string UserName, FileSystemRights Rights, AccessControlType AllowOrDeny)
        {
            InheritanceFlags Inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            return SetFolderACL(FolderPath, UserName, Rights, AllowOrDeny, Inherits, PropagationFlags.None, AccessControlModification.Add);
        }

        public bool SetFolderACL(string FolderPath, string UserName,
           FileSystemRights Rights,
           AccessControlType AllowOrDeny,
           InheritanceFlags Inherits,
           PropagationFlags PropagateToChildren,
           AccessControlModification AddResetOrRemove)
        {
            // Exceptions from reading or writing the ACL are not caught here and reach the caller.
            DirectoryInfo Dir = new DirectoryInfo(FolderPath);

            //   Get   ACL   for   directory   and   set   up   the   new   ACL   entry   
            bool isModified;
            DirectorySecurity DirSec = Dir.GetAccessControl(AccessControlSections.All);
            FileSystemAccessRule FsAR = new FileSystemAccessRule(UserName, Rights, Inherits, PropagateToChildren, AllowOrDeny);
            DirSec.ModifyAccessRule(AddResetOrRemove, FsAR, out isModified);

            //   Save   new   ACL   on   Dir   
            Dir.SetAccessControl(DirSec);

            return isModified;
        }

        public bool AutoStart
        {
            get { return _autoStart; }
            set { _autoStart = value; }
        }

        public bool AutoLogin
        {
            get { return _autoLogin; }
            set { _autoLogin = value; }
        }
        /// <summary>
        /// Saved in its own column, which only this class reads and writes.
        /// </summary>
        public bool ManagerAutoLogin
        {
            get
            {
                return _managerAutoLogin;
            }

            set
            {
                _managerAutoLogin = value;
            }
        }
        /// <summary>
        /// Kept only in memory; this class neither loads nor saves it.
        /// </summary>
        public bool IsRemPsw
        {
            get { return _isRemPsw; }
            set { _isRemPsw = value; }
        }
        public bool IsFirstRun 
        {
            get { return _isFirstRun; }
            set { _isFirstRun = value; }
        }
        public bool IsShowGuide
        {
            get { return _isShowGuide; }
            set { _isShowGuide = value; }
        }
        public bool CloseMainFormHide
        {
            get { return _closeMainFormHide; }
            set { _closeMainFormHide = value; }
        }

        public bool AutoPopMsg
        {
            get { return _autoPopMsg; }
            set { _autoPopMsg = value; }
        }

        public bool AllowAccessTax
        {
            get { return _allowAccessTax; }
            set { _allowAccessTax = value; }
        }

        public string CerPsw
        {
            get { return _cerPsw; }
            set { _cerPsw = value; }
        }
    }
}
