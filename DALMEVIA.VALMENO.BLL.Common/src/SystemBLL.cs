/*
 * Holds the client's local settings in one shared instance, loading them from and saving them to
 * the sys_config table through the local DAL from GlobalManager. Callers get the object from
 * Instance(), call LoadSetting before reading, change values through the properties, then call
 * SaveSetting to write them back; the constructor does not load. The certificate password is
 * DES-encrypted in the table and kept decrypted in memory. The class also edits folder access
 * rules and reads an app's version from T_OrgApp.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// Saved in the RelationTax column as the member name. LoadSetting also accepts the numeric
    /// value, for example "1" for HELT.
    /// </summary>
    public enum TaxControl
    {
        CW_YB=0,
        HELT=1
    }

    public class SystemBLL
    {
        /// <summary>
        /// These defaults hold until LoadSetting runs, and stay for any column that is absent or
        /// DBNull.
        /// </summary>
        private bool _autoStart = false;
        private bool _autoLogin = false;
        private bool _isRemPsw = false;
        private bool _isFirstRun = true;
        private bool _isShowGuide = true;
        private bool _closeMainFormHide = false;
        private bool _autoPopMsg = false;
        private TaxControl _relationTaxCtrl = TaxControl.CW_YB;//与报税盘绑定
        private bool _allowAccessTax = false;
        /// <summary>
        /// Taken once when the singleton is created, so a later change to GlobalManager's local DAL
        /// is not seen here.
        /// </summary>
        private IDAL dal = GlobalManager.instance.GetLocalDAL();
        private string _cerPsw = "";

        private static object _lockHelp = new object();
        private static SystemBLL _resource = null;
        private SystemBLL()
        {

        }

        /// <summary>
        /// Double-checked lock: the outer test skips locking once the instance exists, and the
        /// inner test stops two threads that both saw null from creating two instances.
        /// </summary>
        public static SystemBLL Instance()
        {
            if (_resource == null)
            {
                lock (_lockHelp)
                {
                    if (_resource == null)
                        _resource = new SystemBLL();
                }
            }
            return _resource;
        }

        public void LoadSetting()
        {
            System.Data.DataRow dr = dal.ExecuteDataRow("select * from sys_config");
            if (dr != null)
            {
                // A setting is read only if its column exists and is not DBNull. TryParse writes
                // false into the field when the text is not a boolean, so a stored "yes" turns
                // IsFirstRun from true to false.
                if (dr.Table.Columns.Contains("AutoStart") && dr["AutoStart"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AutoStart"].ToString(), out _autoStart);
                if (dr.Table.Columns.Contains("IsFirstRun") && dr["IsFirstRun"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["IsFirstRun"].ToString(), out _isFirstRun);
                if (dr.Table.Columns.Contains("IsShowGuide") && dr["IsShowGuide"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["IsShowGuide"].ToString(), out _isShowGuide);
                if (dr.Table.Columns.Contains("AutoLogin") && dr["AutoLogin"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AutoLogin"].ToString(), out _autoLogin);
                if (dr.Table.Columns.Contains("CloseMainFormHide") && dr["CloseMainFormHide"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["CloseMainFormHide"].ToString(), out _closeMainFormHide);
                if (dr.Table.Columns.Contains("AutoPopMsg") && dr["AutoPopMsg"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AutoPopMsg"].ToString(), out _autoPopMsg);
                // When parsing fails, Enum.TryParse leaves CW_YB, the zero member.
                if (dr.Table.Columns.Contains("RelationTax") && dr["RelationTax"].GetType() != typeof(DBNull))
                    Enum.TryParse(dr["RelationTax"].ToString(), out _relationTaxCtrl);
                if (dr.Table.Columns.Contains("AllowAccessTax") && dr["AllowAccessTax"].GetType() != typeof(DBNull))
                    Boolean.TryParse(dr["AllowAccessTax"].ToString(), out _allowAccessTax);
                if (dr.Table.Columns.Contains("CerPsw") && dr["CerPsw"].GetType() != typeof(DBNull))
                    _cerPsw = EncryptHelper.DESDecrypt(dr["CerPsw"].ToString(),null);
            }
        }

        public void SaveSetting()
        {
            // With no WHERE clause this writes every row of sys_config. Booleans go out as
            // "True"/"False" and the enum as its name, and LoadSetting parses both back.
            dal.ExecuteNonQuery(string.Format("update sys_config set AutoStart='{0}', IsFirstRun='{1}', IsShowGuide='{2}', AutoLogin='{3}', CloseMainFormHide='{4}', AutoPopMsg='{5}', RelationTax='{6}', AllowAccessTax='{7}', CerPsw='{8}'"
                             , _autoStart.ToString(), _isFirstRun.ToString(), _isShowGuide.ToString(), _autoLogin.ToString(), _closeMainFormHide.ToString(), _autoPopMsg.ToString(), _relationTaxCtrl.ToString(), _allowAccessTax.ToString(),EncryptHelper.DESEncrypt(_cerPsw,null)));
        }

        /// <summary>
        /// Adds a rule that applies to the folder, its subfolders and its files (container and
        /// object inherit, no propagation limit).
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
            // Reads the whole security descriptor, changes one rule and writes the descriptor
            // back. SetAccessControl runs even when nothing changed, and path or access errors
            // reach the caller as exceptions.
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

        /// <summary>
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public subSoftInfo GetSubSoftInfoByName(string clientId)
        {
            // Parameterized lookup by AppID; only the first matching row is used.
            string sql = "select * from T_OrgApp where AppID = @AppID ";

            System.Data.DataSet ds = dal.Query(sql, new System.Data.IDataParameter[] { new SQLiteParameter("@AppID", clientId) });

            subSoftInfo soft = new subSoftInfo();
            // Returns an empty subSoftInfo, not null, when no row matches or its AppVer is empty.
            // subName is always blank.
            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["AppVer"].ToString() != string.Empty)
            {
                soft.clientID = ds.Tables[0].Rows[0]["AppID"].ToString();
                soft.subName = "";
                soft.subVersion = ds.Tables[0].Rows[0]["AppVer"].ToString();
            }
            return soft;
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
        /// Kept only in memory; LoadSetting and SaveSetting neither read nor write it.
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
        public TaxControl RelationTaxCtrl
        {
            get { return _relationTaxCtrl; }
            set { _relationTaxCtrl = value; }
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
