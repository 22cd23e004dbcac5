/*
 * Keeps login-related state for the client and talks to the login server. Taxpayer accounts live
 * in the local SQLite table TaxInfo, with a copy in the B_Taxpayer table of an Access database
 * reached through a Jet OLEDB connection string. Which user and account were used last is recorded
 * in S_LastLogin. Import methods read either that Access file or a one-line DKLUpdate.txt from the
 * main folder, and pass each taxpayer through InsertTaxInfo (or a direct TaxInfo insert),
 * SaveLastLogin and app registration. Login methods first exchange a key and token with
 * GetTokenOrKey.GetChangeKey, store the key in EncryptHelper.AESKey2, AES-encrypt a JSON or XML
 * payload with it and send it; the JSON variants retry through the shared _navRetryCount field.
 * The remaining helpers parse server XML for tokens, keys and upgrade entries, save download info,
 * and read system parameters and experience from the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Xml;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using System.Linq;
using System.IO;
using DALMEVIA.VALMENO.Framework.ClassLib;
using DALMEVIA.VALMENO.Framework.RequestData;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// The only per-instance state is the retry counter _navRetryCount. Everything else lives in
    /// the local database, the Access file, files under the working folder or static helpers, so
    /// methods such as GetDKLTaxInfoNew can create short-lived LoginBLL instances without losing
    /// anything.
    /// </summary>
    public class LoginBLL
    {
        /// <summary>
        /// Returns every TaxInfo row. ifnull puts the tax ID in place of a missing name, so TaxName
        /// is never null; a row with TaxID 'A1' and a NULL TaxName comes back with TaxName 'A1'.
        /// </summary>
        public DataSet GetTaxInfos()
        {
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();
            string sql = "select TaxID, ifnull(TaxName,TaxID) as TaxName ,OrgId as Orgid from   TaxInfo ";
            return localDAL.Query(sql, null);
        }

        /// <summary>
        /// Runs the same query as GetTaxInfos but converts the rows to TaxDiscInfo through PutAll.
        /// Keep the two column lists in step if either changes.
        /// </summary>
        public List<TaxDiscInfo> GetTaxInfosList()
        {
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();
            string sql = "select TaxID, ifnull(TaxName,TaxID) as TaxName ,OrgId as Orgid from   TaxInfo ";
            return localDAL.Query(sql, null).PutAll<TaxDiscInfo>().ToList();
        }

        /// <summary>
        /// Returns the TaxInfo rows and, through taxID, the value to preselect. When TaxInfo is
        /// empty, it seeds the table from the Access file. When TaxInfo already has rows, taxID is
        /// the FTaxpayerID of the first S_LastLogin row with FIsLastLogin=1, or empty if there is
        /// none. Any exception gives taxID empty and a null DataSet, so callers must check for
        /// null.
        /// </summary>
        public DataSet GetTaxInfo(string userType, out string taxID)
        {
            try
            {
                // The Access operator is created before the file is known to exist, but it is
                // queried only inside the File.Exists branch below.
                AccessOperater access = new AccessOperater(PathModel.DLKMasterDB() + ";Jet OLEDB:Database Password=fpdk123!");
                string tempUserName = "";
                DataTable Dt_taxpayer = new DataTable();
                IDAL localdal = GlobalManager.instance.GetLocalDAL();
                string query = "select TaxID,ifnull(TaxName,TaxID) as TaxName From TaxInfo ";
                // Whether TaxInfo is empty decides between a first-run import from the Access file
                // and a plain lookup of the last login.
                if (localdal.Query(query, null).Tables[0].Rows.Count == 0)
                {


                    if (File.Exists(PathModel.DLKMasterDB()))
                    {
                        Dt_taxpayer = access.SelectToDataTable("select FID,FRegionID  from B_Taxpayer");
                        foreach (DataRow dr in Dt_taxpayer.Rows)
                        {
                            // InsertTaxInfo skips the Access insert when the FID is already there
                            // and skips the TaxInfo insert when the TaxID is already there, so
                            // running this import again adds no duplicate accounts.
                            InsertTaxInfo(dr[0].ToString(), dr[1].ToString(), true);
                        }

                        Dt_taxpayer = access.SelectToDataTable("select FTaxpayerID,FUserCode,FIsAutoLogin,FPassword from S_LastLogin ");
                        foreach (DataRow dr in Dt_taxpayer.Rows)
                        {
                            // Each imported row is saved with only its taxpayer ID and flag 0, so
                            // none of them becomes the last login. The static SaveLastLogin
                            // deletes that taxpayer's old row first. After the loop, tempUserName
                            // holds the user code (second column) of the last row read.
                            SaveLastLogin(dr[0].ToString(), "", "", "", 0, userType);
                            tempUserName = dr[1].ToString();
                        }
                    }
                }
                else
                {
                    // If several rows carry FIsLastLogin=1, the row order returned by the query
                    // decides which one is used.
                    DataSet ds_last = localdal.Query("select FTaxpayerID from S_LastLogin where FIsLastLogin=1", null);
                    if (ds_last.Tables[0].Rows.Count == 0)
                    {
                        tempUserName = string.Empty;
                    }
                    else
                    {
                        tempUserName = ds_last.Tables[0].Rows[0][0].ToString();
                    }
                }
                taxID = tempUserName;
                // TaxInfo is queried again so the result includes rows that the import branch just
                // inserted.
                return localdal.Query(query, null);
            }
            catch (Exception ex)
            {
                // The out parameter must still be assigned on this path. The exception is not
                // logged.
                taxID = string.Empty;
                return null;
            }
        }

        /// <summary>
        /// 获取到抵扣联的数据文件
        /// </summary>
        public void GetDKLTaxInfoNew()
        {
            string destDLKMasterDB = DALMEVIA.VALMENO.Framework.PathModel.DLKMasterDB();

            //先查看更新包中是否有更新文件
            string zipFileName = (new DirectoryInfo(PathModel.MainPath()).FullName) + "DKLUpdate.txt";
            // The update file sits directly in the main folder. Only its first line is read, and
            // it must hold one JSON Root object whose nsrlst lists the taxpayers to import.
            if (File.Exists(zipFileName))
            {
                using (StreamReader sr = new StreamReader(zipFileName))
                {
                    string tdCsv = sr.ReadLine();                 
                    if (!string.IsNullOrEmpty(tdCsv))
                    {
                        IDAL localdal = GlobalManager.instance.GetLocalDAL();

                        // There is no try/catch in this method, so malformed JSON or a failing
                        // database call is thrown to the caller. GetDKLTaxInfo logs its errors
                        // instead.
                        Root s = JsonConvert.DeserializeObject<Root>(tdCsv);
                        if (s != null)
                        {

                            foreach (NsrlstItem item in s.nsrlst)
                            {
                                #region
                                EnterpriseBLL businessBLL = new EnterpriseBLL();
                                // Server lookup by taxpayer number. When the server knows the
                                // company, its name, orgId and nsrsbh replace the file values.
                                // Otherwise the raw NSRSBH is used as the name and orgid stays
                                // empty.
                                CompanyInfoModel companyInfoModel = businessBLL.GetUserOrg(item.NSRSBH);
                                string orgName = "";
                                string orgid = "";
                                string nsrsbh = item.NSRSBH;

                                if (companyInfoModel != null)
                                {
                                    orgName = companyInfoModel.orgName;
                                    orgid = companyInfoModel.orgId;
                                    nsrsbh = companyInfoModel.nsrsbh;

                                    //个人用户库中先删除orgid对应的用户
                                    UserBLL userBLL = new UserBLL();
                                    // Admin user rows for this org are deleted only when
                                    // IsAdminUserInfoByorgid reports that they exist. This happens
                                    // before the account is inserted again.
                                    bool flag = userBLL.IsAdminUserInfoByorgid(orgid, orgName);
                                    if (flag)
                                    {
                                        userBLL.DeleteAdminUserOrgid(orgid, orgName);
                                    }
                                }
                                else
                                {
                                    orgName = item.NSRSBH;
                                }

                                //插入新的纳税人信息
                                string sql3 = "Insert into TaxInfo(TaxID,RegionID,TaxName,OrgId) values(@TaxID,@RegionID,@TaxName,@OrgId)";
                                // No existence check comes before this insert. Importing the same
                                // file twice inserts the taxpayer again, or throws if TaxInfo
                                // enforces a unique TaxID.
                                localdal.ExecuteNonQuery(sql3, new IDataParameter[]
                                {
                                    new SQLiteParameter("@TaxID", nsrsbh),
                                    new SQLiteParameter("@RegionID", item.FRegionID),
                                    new SQLiteParameter("@TaxName", orgName),
                                    new SQLiteParameter("@OrgId", orgid)
                                });
                                //赋默认用户

                                if (item.SFMR == "1")
                                {
                                    // SFMR '1' marks the default account. It is saved as the
                                    // manager-user login with userType 1 and the resolved orgid.
                                    // The instance SaveLastLogin also resets FLastLoginType on
                                    // every other row, so this account becomes the one
                                    // GetLastLoginInfo returns.
                                    LoginBLL loginBLL = new LoginBLL();
                                    loginBLL.SaveLastLogin(nsrsbh, "管理用户", "0", "0", "", 0, 1, orgid);
                                }

                                // For a company known to the server, each app is uploaded under
                                // its orgid. For an unknown one, the apps are kept locally in
                                // DKLUpdateAppInfo under the raw NSRSBH, where DeleteAppInfo can
                                // later remove them.
                                if (companyInfoModel != null)
                                {
                                    if (item.YYXX != null)
                                    {
                                        foreach (YYXXItem yyItem in item.YYXX)
                                        {
                                            AppBLL.UploadOrgidAppToServer(yyItem.YYID, "", "", yyItem.YYBB, orgid);
                                        }
                                    }
                                }
                                else
                                {
                                    //增加应用信息
                                    if (item.YYXX != null)
                                    {
                                        foreach (YYXXItem yyItem in item.YYXX)
                                        {
                                            DKLUpdateAppInfo appInfo = new DKLUpdateAppInfo
                                            {
                                                NSRSBH = item.NSRSBH,
                                                YYBB = yyItem.YYBB,
                                                YYID = yyItem.YYID,
                                            };
                                            DKLUpdateAppInfo(appInfo);
                                        }
                                    }
                                }

                                #endregion

                            }
                            
                        }
                    }


                }
            }
        }
        /// <summary>
        /// 将 应用 信息备份
        /// </summary>
        /// <param name="appInfo"></param>
        /// <returns></returns>
        public bool DKLUpdateAppInfo(DKLUpdateAppInfo appInfo)
        {
            // Inserts one row per call, with no duplicate check. The NSRSBH value goes into the
            // column spelled NSRBH, and DeleteAppInfo filters on that same column. Returns true
            // when at least one row was affected.
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into DKLUpdateAppInfo(");
            strSql.Append("NSRBH,YYID,YYBB)");
            strSql.Append(" values (");
            strSql.Append("@NSRBH,@YYID,@YYBB)");
            SQLiteParameter[] parameters =
                {
					new SQLiteParameter("@NSRBH", DbType.String,30),
					new SQLiteParameter("@YYID", DbType.String,50),
					new SQLiteParameter("@YYBB", DbType.String,50)
                                           };
            parameters[0].Value = appInfo.NSRSBH;
            parameters[1].Value = appInfo.YYID;
            parameters[2].Value = appInfo.YYBB;

            // ExecuteNonQuery reports affected rows. For a single-row insert this is 1 on success,
            // so the method returns false only if nothing was written.
            if (localDAL.ExecuteNonQuery(strSql.ToString(), parameters) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取到抵扣联的数据文件
        /// </summary>
        public void GetDKLTaxInfo()
        {
            // This import path reads DKLUpdate.txt as comma-separated text. When the first line
            // has at least two fields, the second one chooses the Access database through
            // PathModel.DLKMasterDB(arrs[1]); for example, the line 'x,abc' passes 'abc'.
            // GetDKLTaxInfoNew parses the same file as JSON instead.
            try
            {
                string destDLKMasterDB = DALMEVIA.VALMENO.Framework.PathModel.DLKMasterDB();

                //先查看更新包中是否有更新文件
                string zipFileName = (new DirectoryInfo(PathModel.MainPath()).FullName) + "DKLUpdate.txt";
                if (File.Exists(zipFileName))
                {
                    using (StreamReader sr = new StreamReader(zipFileName))
                    {
                        string tdCsv = sr.ReadLine();
                        if (!string.IsNullOrEmpty(tdCsv))
                        {
                            string[] arrs = tdCsv.Split(',');
                            if (arrs.Length >= 2)
                            {
                                destDLKMasterDB = DALMEVIA.VALMENO.Framework.PathModel.DLKMasterDB(arrs[1]);
                            }
                        }

                    }
                }


                // The Access operator and InsertTaxInfo both use the same chosen path, so the
                // existence check and the insert act on one database.
                AccessOperater access = new AccessOperater(destDLKMasterDB + ";Jet OLEDB:Database Password=fpdk123!");

                DataTable Dt_taxpayer = new DataTable();

                IDAL localDal;
                localDal = GlobalManager.instance.GetLocalDAL();


                // A missing database file imports nothing and raises no error. Other failures are
                // logged with the category text below and swallowed.
                if (File.Exists(destDLKMasterDB))
                {
                    Dt_taxpayer = access.SelectToDataTable("select FID,FRegionID  from B_Taxpayer");
                    foreach (DataRow dr in Dt_taxpayer.Rows)
                    {
                        //增加一个账套
                        InsertTaxInfo(dr[0].ToString(), dr[1].ToString(), true, destDLKMasterDB);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("抵扣联升级数据存储", ex);
            }
        }
        /// <summary>
        /// 保存最后一次登录的用户信息
        /// </summary>
        /// <param name="FTaxpayerID">纳税人识别号</param>
        /// <param name="FUserCode">用户名</param>
        /// <param name="FIsAutoLogin">是否自动登录</param>
        /// <param name="FPassword">用户密码</param>
        /// <param name="flag">是否最后一次登录</param>
        /// <param name="userType"></param>
        /// <returns></returns>
        public static int SaveLastLogin(string FTaxpayerID, string FUserCode, string FIsAutoLogin, string FPassword, int flag,string userType)
        {
            // Static overload used by the Access import. An empty taxpayer ID writes nothing and
            // returns 0. A null ID is not equal to string.Empty, so it goes on to run the
            // statements.
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();

            if (FTaxpayerID != string.Empty)
            {
                string updateSql1 = "delete from S_LastLogin where FTaxpayerID=@FTaxpayerID";

                // The three statements run separately, not in one transaction. A failure after the
                // delete leaves the taxpayer with no S_LastLogin row.
                localDAL.ExecuteNonQuery(updateSql1, new IDataParameter[] { new SQLiteParameter("@FTaxpayerID", FTaxpayerID) });

                string updateSql = "update  S_LastLogin  set FIsLastLogin=0 where  UserType=@UserType";
                // Clears FIsLastLogin on every row of this userType, not only on this taxpayer's
                // rows. The insert below does not write UserType, so the new row gets the column
                // default.
                localDAL.ExecuteNonQuery(updateSql, new IDataParameter[] { new SQLiteParameter("@UserType", userType) });

                string sql = "Insert into S_LastLogin(FTaxpayerID,FUserCode,FIsAutoLogin,FPassword,FIsLastLogin) values(@FTaxpayerID,@FUserCode,@FIsAutoLogin,@FPassword,@FIsLastLogin)";
                // FIsLastLogin is bound as the text of flag, such as '0' or '1'. The return value
                // is the affected-row count of this insert alone.
                return localDAL.ExecuteNonQuery(sql, new IDataParameter[]
                {
                    new SQLiteParameter("@FTaxpayerID", FTaxpayerID),
                    new SQLiteParameter("@FUserCode", FUserCode),
                    new SQLiteParameter("@FIsAutoLogin", FIsAutoLogin),
                    new SQLiteParameter("@FPassword", FPassword),
                    new SQLiteParameter("@FIsLastLogin", flag.ToString())
                });
            }
            return 0;
        }

        /// <summary>
        /// 新增一个账套
        /// </summary>
        /// <param name="ATaxID"></param>
        /// <param name="ARegionID"></param>
        /// <param name="isSqlite"></param>
        /// <returns></returns>
        public static int InsertTaxInfo(string ATaxID, string ARegionID, bool isSqlite)
        {
            // Uses the default Access path from PathModel.DLKMasterDB() and passes isSqlite
            // through unchanged.
            string destDLKMasterDB = DALMEVIA.VALMENO.Framework.PathModel.DLKMasterDB();

            return InsertTaxInfo( ATaxID,  ARegionID,  isSqlite,destDLKMasterDB);
        }


        /// <summary>
        /// 新增一个账套
        /// </summary>
        /// <param name="ATaxID"></param>
        /// <param name="ARegionID"></param>
        /// <param name="isSqlite"></param>
        /// <returns></returns>
        public static int InsertTaxInfo(string ATaxID, string ARegionID, bool isSqlite,string dklMasterDB)
        {
            
            // Adds a taxpayer to both stores. Returns the TaxInfo insert count, which is 0 when
            // the TaxID was already present.
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();           
            int val = 0;

            try
            {
                AccessOperater access = new AccessOperater(dklMasterDB + ";Jet OLEDB:Database Password=fpdk123!");
                // The Access SQL is built with string.Format, so each value goes through
                // EscapeSqlText, which doubles single quotes: O'Neil becomes O''Neil.
                string accessDataCount = string.Format("select FID from  B_Taxpayer  where FID='{0}'", EscapeSqlText(ATaxID));


                // The FID is inserted only when it is absent. Any error in this Access step is
                // logged and does not stop the SQLite step below.
                if (access.SelectToDataTable(accessDataCount).Rows.Count < 1)
                {
                    //插入dlk表
                    string sql2 = string.Format("Insert into B_Taxpayer(FID,FRegionID) values('{0}','{1}')",
                        EscapeSqlText(ATaxID), EscapeSqlText(ARegionID));

                    access.ExecuteSQLNonquery(sql2);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("DBmodel错误", ex);
            }
            finally
            {
                // The SQLite step runs in finally, so a missing or unreadable Access file still
                // lets TaxInfo receive the account. Exceptions thrown here are not caught and
                // reach the caller.
                string dataCount = "select count(*) from  TaxInfo  where TaxID=@TaxID";
                // count(*) always yields exactly one row, so Rows[0][0] is present. Comparing its
                // text with '0' decides whether to insert.
                if (localDAL.Query(dataCount, new IDataParameter[] { new SQLiteParameter("@TaxID", ATaxID) }).Tables[0].Rows[0][0].ToString() == "0")
                {
                    //查看名称改为  服务器查询
                    EnterpriseBLL businessBLL = new EnterpriseBLL();
                    // Unlike GetDKLTaxInfoNew, only the server's name and orgId are used. TaxID
                    // stays ATaxID. A company unknown to the server gets its tax ID as the name
                    // and an empty OrgId.
                    CompanyInfoModel companyInfoModel = businessBLL.GetUserOrg(ATaxID);
                    string orgName = "";
                    string orgid = "";

                    if (companyInfoModel != null)
                    {
                        orgName = companyInfoModel.orgName;
                        orgid = companyInfoModel.orgId;
                    }
                    else
                    {
                        orgName = ATaxID;
                    }

                    //插入新的纳税人信息
                    string sql3 = "Insert into TaxInfo(TaxID,RegionID,TaxName,OrgId) values(@TaxID,@RegionID,@TaxName,@OrgId)";

                    val = localDAL.ExecuteNonQuery(sql3, new IDataParameter[]
                    {
                        new SQLiteParameter("@TaxID", ATaxID),
                        new SQLiteParameter("@RegionID", ARegionID),
                        new SQLiteParameter("@TaxName", orgName),
                        new SQLiteParameter("@OrgId", orgid)
                    });
                }
            }
            return val;
        }



        
        /// <summary>
        /// 仅修改经验值
        /// </summary>
        /// <param name="taxID"></param>
        /// <param name="expNum"></param>
        public void modifyExperience(string taxID, int expNum)
        {
            // expNum is an int, so the formatted SQL can only contain a number. Every S_User row
            // with this tax ID gets the value. Errors are swallowed, so the caller cannot tell
            // whether anything changed.
            try
            {
                IDAL localDal = GlobalManager.instance.GetLocalDAL();
                string query = string.Format("update S_User  set Experience={0} where TaxID=@TaxID ", expNum);
                localDal.ExecuteNonQuery(query, new IDataParameter[] { new SQLiteParameter("@TaxID", taxID) });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 将服务器端返回的xml字符串转换成LoginSuccessInfo对象
        /// </summary>
        /// <param name="resStr"></param>
        /// <returns></returns>
        public LoginSuccessInfo StringConvertXML(string resStr, string nodeStr,string gykey)
        {          
           // Unwraps the reply in three steps: deserialize the outer tiripPackage XML, AES-decrypt
           // its businessContent with the lower-cased key, then deserialize the plaintext as
           // LoginSuccessInfo. ChekedLogin sends with the lower-cased key as well. Any failure is
           // thrown to the caller.
           return XmlHelper.DESerializer<LoginSuccessInfo>(
               EncryptHelper.AESDecrypt(
               XmlHelper.DESerializer<tiripPackage>(resStr).businessContent, 
               gykey.ToLower()));         
        }

        public string getSysParamInfo(string url)
        {
            // Thin pass-through to NetRequestHelper.SendNoticeRequest. The URL is used as given.
            return  NetRequestHelper.SendNoticeRequest(url);
        }

        /// <summary>
        /// 获取服务器端参数信息
        /// </summary>
        /// <param name="syskey"></param>
        /// <returns></returns>
        public static string GetSysParamValue(string syskey)
        {

            // The key is wrapped in SysParamModel, serialized to JSON and signed before it is sent
            // to 'getPsystemValueByKey' with timeout argument 10000.
            SysParamModel param = new SysParamModel(syskey);
            string personJson = JsonConvert.SerializeObject(param);
            

            string signValue = SystemHelper.getSign(personJson);
            ReturnDataModelNew returnData = NetRequestHelper.SendRequest("getPsystemValueByKey", signValue, 10000);
            if (returnData.status == "200")
            {
                // Only status '200' with non-empty data returns a value. Every other outcome gives
                // string.Empty, so callers cannot tell a missing key from a failed request. A null
                // data would throw at ToString.
                if (!string.IsNullOrEmpty(returnData.data.ToString()))
                {
                    SysParamObj sysParam = JsonConvert.DeserializeObject<SysParamObj>(returnData.data.ToString());
                    return sysParam.value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 取升级升级经验所需积分时间间隔
        /// </summary>
        /// <returns></returns>
        public int GetExperienceInterval()
        {
            // -1 means no value: an empty or missing parameter returns -1. A non-numeric text
            // returns 0, because TryParse sets interval to 0 when it fails. For example, '30'
            // gives 30 and 'abc' gives 0.
            int interval = -1;
            string str = GetSysParamValue("ExperienceInterval");
            if (!string.IsNullOrEmpty(str))
            {
                int.TryParse(str, out interval);
                return interval;
            }
            return interval;
        }

        /// <summary>
        /// 增加用户登录经验
        /// </summary>
        /// <param name="exp"></param>
        public static int AddUserExpToServer(int exp)
        {
            NetWorkHelper.GetAddressIP();

            // Returns -1 before any request is made when no login result is stored in
            // UserAndSoftInfo.loginReturnInfo.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return -1;
            }
            int retExp = -1;
            ReturnDataModelNew returnData ;
            // The request carries only SystemHelper.getSign of an empty string, with timeout
            // argument 10000.
            returnData = NetRequestHelper.SendRequest("updateExp", SystemHelper.getSign(""), 10000);
            
            // Returns -1 for a non-200 status, a missing experience or a non-numeric experience.
            // Otherwise it returns the parsed value; for example, experience '120' gives 120.
            if (returnData.status == "200")
            {
                ExpResult retModel = JsonConvert.DeserializeObject<ExpResult>(returnData.data.ToString());
                if (retModel!=null && !string.IsNullOrEmpty(retModel.experience))
                {
                    if (!int.TryParse(retModel.experience, out retExp)){
                        return -1;
                    }
                }
            }
            return retExp;
        }



        /// <summary>
        ///保存用户最近一次登录信息
        /// </summary>
        /// <param name="info"></param>
        public void SaveLastLoginInfo(LoginSuccessInfo info)
        {
            if (info != null)
            {
                // The path is relative to the current working directory, and each call overwrites
                // the previous file. A null info leaves the old file unchanged.
                File.WriteAllText(".\\DataBase\\liblast.dll", XmlHelper.Serializer<LoginSuccessInfo>(info));
            }
        }

        /// <summary>
        /// 从文件中读取到最近一次登录的信息
        /// </summary>
        /// <returns></returns>
        public LoginSuccessInfo GetLastLoginInfoFromFile()
        {
            // Reads the file that SaveLastLoginInfo writes. A missing file or content that fails
            // to deserialize gives null.
            if (!File.Exists(".\\DataBase\\liblast.dll"))
            {
                return null;
            }
            // ReadAllText sits outside the try, so a read failure such as a locked file is thrown
            // rather than turned into null.
            string content = File.ReadAllText(".\\DataBase\\liblast.dll");
            try
            {
                LoginSuccessInfo info = XmlHelper.DESerializer<LoginSuccessInfo>(content);
                return info;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 保存最后一次登录的用户信息
        /// </summary>
        /// <param name="FTaxpayerID">纳税人识别号</param>
        /// <param name="FUserCode">用户名</param>
        /// <param name="FIsAutoLogin">是否自动登录</param>
        /// <param name="FPassword">用户密码</param>
        /// <param name="flag">是否最后一次登录</param>
        /// <returns></returns>
        public void SaveLastLogin(string FTaxpayerID, string FUserCode, string FIsAutoLogin, string FIsRememberPwd, string FPassword, int flag, int userType, string orgid)
        {
            // The four statements in each branch go to ExecuteSqlTran as one batch, in a fixed
            // order. First the old row is deleted. Next FIsLastLogin is cleared for the userType.
            // Then FLastLoginType is reset to '0' on every row of every user type. Finally the new
            // row is inserted with FLastLoginType '1'. Running them in this order leaves the new
            // row as the only one GetLastLoginInfo can find.
            ArrayList list = new ArrayList();
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();

            // Because flag is overwritten here, every row saved by this method has FIsLastLogin=1,
            // whatever the caller passed.
            flag = 1;//没有了最近登录，都使用默认登录。
            // The manager user code literal chooses the branch. Manager rows are replaced per
            // orgid and userType. Any other user's rows are replaced by user code, across all
            // taxpayers and types.
            if (FUserCode.Equals("管理用户"))
            {
                #region  新增某一个账套上本地个人用户信息
                // userType is an int, so it is formatted directly into the SQL. The text values
                // are escaped by doubling single quotes.
                string updateSql1 = "delete from S_LastLogin where OrgId='" + EscapeSqlText(orgid) + "' and UserType = '" + userType + "'";
                string updateSql = "update  S_LastLogin  set FIsLastLogin=0 where UserType = '" + userType + "'";
                string updateSql2 = "update  S_LastLogin  set FLastLoginType='0' ";
                string sql = string.Format("Insert into S_LastLogin(FTaxpayerID,FUserCode,FIsAutoLogin,FPassword,FIsLastLogin,UserType,FIsRememberPwd,OrgId,FLastLoginType) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                   EscapeSqlText(FTaxpayerID), EscapeSqlText(FUserCode), EscapeSqlText(FIsAutoLogin), EscapeSqlText(FPassword), flag, userType, EscapeSqlText(FIsRememberPwd), EscapeSqlText(orgid), "1");
                list.Add(updateSql1);
                list.Add(updateSql);
                list.Add(updateSql2);
                list.Add(sql);

                localDAL.ExecuteSqlTran(list);
                #endregion
            }
            else
            {
                string updateSql1 = "delete from S_LastLogin where FUserCode='" + EscapeSqlText(FUserCode) + "'";
                string updateSql = "update  S_LastLogin  set FIsLastLogin=0 where UserType = '" + userType + "'";
                string updateSql2 = "update  S_LastLogin  set FLastLoginType='0' ";

                string sql = string.Format("Insert into S_LastLogin(FTaxpayerID,FUserCode,FIsAutoLogin,FPassword,FIsLastLogin,UserType,FIsRememberPwd,OrgId,FLastLoginType) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                   EscapeSqlText(FTaxpayerID), EscapeSqlText(FUserCode), EscapeSqlText(FIsAutoLogin), EscapeSqlText(FPassword), flag, userType, EscapeSqlText(FIsRememberPwd), EscapeSqlText(orgid), "1");
                list.Add(updateSql1);
                list.Add(updateSql);
                list.Add(updateSql2);
                list.Add(sql);

                localDAL.ExecuteSqlTran(list);
            }
        }

        /// <summary>
        /// 
        /// 进行登录，返回服务器端的数据
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="taxID"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public string ChekedLogin(string userName, string password, string taxID, string url, string ipstr, out string gykey)
        {
            //先交换密钥，再以密钥加密登录信息
            string tokenStr = "";
            // Two-stage login. The key exchange happens here, and the overload then builds and
            // sends the encrypted payload. On return, gykey holds the exchanged key, which callers
            // pass to StringConvertXML to decrypt the reply.
            gykey = "";
            try
            {
                // The exchanged key is stored in the static EncryptHelper.AESKey2, where other
                // code can read it for the rest of the session.
                gykey = GetTokenOrKey.GetChangeKey(url, out tokenStr);
                EncryptHelper.AESKey2 = gykey;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("个人用户登录交换密钥失败", ex);
                // A failed exchange returns the text '0', which callers must tell apart from a
                // real server reply.
                return "0";
            }
            // orgId is sent empty, and the key is lower-cased to match how StringConvertXML
            // decrypts.
            return ChekedLogin(userName, password, taxID, "", url, ipstr, tokenStr, gykey.ToLower());
        }

        /// <summary>
        /// 进行登录（已交换密钥），返回服务器端的数据
        /// </summary>
        public string ChekedLogin(string userName, string password, string taxID,string orgId, string url, string ipstr,  string tokenStr,string changeKey)
        {

            try
            {

                // The payload is rebuilt on every retry, using the same token and key.
                string personJson = checkedUserInfoJson(userName, password, taxID, orgId, ipstr, tokenStr, changeKey);
                string timestamp = SystemHelper.GetTimestamp();
                string signValue = SystemHelper.getSign(personJson);

                string returnStr = NetRequestHelper.SendAutoJsonRequest(url, signValue, 30000);

                // Replies of '402' or the network-error text cause a retry: the JWT is refreshed
                // through getJWT(""), the counter drops by one, and the method calls itself.
                // Starting from 10, the log counts attempts 1 to 10, because 11 − 10 = 1 on the
                // first retry. After that, the network-error text is returned.
                if (returnStr == "402" || returnStr == "网络连接异常")
                {
                    if (_navRetryCount > 0)
                    {
                        LogHelper.ErrorLog("个人用户登录失败，重试第" + (11 - _navRetryCount).ToString() + "次");
                        NetRequestHelper.getJWT("");
                        _navRetryCount--;
                        return ChekedLogin(userName, password, taxID, orgId, url, ipstr, tokenStr, changeKey);
                    }
                    else
                    {
                        return "网络连接异常";
                    }
                }
                // The counter goes back to 10 only when a reply is not retried. After the retries
                // run out it stays at 0, so the next login on this instance, personal or manager,
                // will not retry.
                _navRetryCount = 10;
                return returnStr;
            }
            catch (Exception ex)
            {
                // An exception's message is returned in place of a server reply.
                return ex.Message;
            }

        }

        /// <summary>
        /// 获取到最后登录的用户信息
        /// </summary>
        /// <returns></returns>
        public LastLoginInfo GetLastLoginInfo()
        {
            DataSet dataSet = new DataSet();

            try
            {
                IDAL localDAL = GlobalManager.instance.GetLocalDAL();
                string sql = "select * from S_LastLogin";
                List<LastLoginInfo> infoList = localDAL.Query(sql, null).PutAll<LastLoginInfo>().ToList<LastLoginInfo>();
                if (infoList.Count > 0)
                {
                    //查找最近登录的用户信息
                    infoList = infoList.Where(p => p.FLastLoginType == "1").ToList<LastLoginInfo>();

                    if (infoList.Count>0)
                    {
                        return infoList[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取个人用户最近一次登陆的信息
        /// </summary>
        /// <returns></returns>
        public LastLoginInfo GetLastLoginInfo_Person()
        {
            DataSet dataSet = new DataSet();

            try
            {
                IDAL localdal = GlobalManager.instance.GetLocalDAL();
                int UserType = 0;
                // Personal users are the rows with UserType 0 and any user code other than the
                // manager literal.
                string sql = string.Format("select * from S_LastLogin where UserType={0} and  FUserCode !='管理用户'",UserType);
                List<LastLoginInfo> infoList = localdal.Query(sql, null).PutAll<LastLoginInfo>().ToList<LastLoginInfo>();
                if (infoList.Count > 0)
                {
                    // Returns the first row with FIsLastLogin 1. The instance SaveLastLogin clears
                    // this flag per user type before inserting, so this is the personal login it
                    // saved most recently.
                    infoList = infoList.Where(p => p.FIsLastLogin == 1).ToList< LastLoginInfo>();
                    if (infoList.Count > 0)
                    {
                        return infoList[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取管理用户最近一次登陆的信息
        /// </summary>
        /// <returns></returns>
        public LastLoginInfo GetLastLoginInfo_Manager()
        {
            DataSet dataSet = new DataSet();

            try
            {
                IDAL localDAL = GlobalManager.instance.GetLocalDAL();
                int userType = 1;
                // Mirrors the personal lookup, for UserType 1 and the manager user code.
                string sql = string.Format("select * from S_LastLogin where UserType={0} And FUserCode='管理用户'", userType);
                List<LastLoginInfo> infoList = localDAL.Query(sql, null).PutAll<LastLoginInfo>().ToList<LastLoginInfo>(); ;

                if (infoList.Count > 0)
                {
                    //查找最近登录的用户信息
                    infoList = infoList.Where(p => p.FIsLastLogin == 1).ToList<LastLoginInfo>();

                    if (infoList.Count > 0)
                    {
                        return infoList[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<TaxDiscInfo> GetTaxInfosListNoORgid()
        {
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();

            // Only accounts whose OrgId is the empty string match. Rows with NULL OrgId do not
            // compare equal in SQLite and are left out. InsertTaxInfo and GetDKLTaxInfoNew write
            // '' for companies the server does not know, so those accounts appear here.
            string sql = "select TaxID, ifnull(TaxName,TaxID) as TaxName ,OrgId as Orgid from   TaxInfo where  OrgId=''";
            return localDAL.Query(sql, null).PutAll<TaxDiscInfo>().ToList();
        }
        /// <summary>
        /// 删除纳税人的应用登录条件
        /// </summary>
        /// <returns></returns>
        public bool DeleteAppInfo(string nsrsbh)
        {
            // Removes every DKLUpdateAppInfo row for the taxpayer. Returns false when none
            // existed.
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from DKLUpdateAppInfo ");
            strSql.Append(" where NSRBH=@NSRBH");

            SQLiteParameter[] parameters =
                {
					new SQLiteParameter("@NSRBH", DbType.String,30)
                                           };
            parameters[0].Value = nsrsbh;
            if (localDAL.ExecuteNonQuery(strSql.ToString(), parameters) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 带参数的取id号
        /// </summary>
        /// <param name="FUserCode"></param>
        /// <param name="FTaxpayerID"></param>
        /// <returns></returns>
        public LastLoginInfo GetLastLoginInfo(string FUserCode,string FTaxpayerID)
        {
            DataSet dataSet = new DataSet();

            try
            {
                // The user code takes precedence over the taxpayer ID. When both are empty, the
                // method returns null without querying.
                IDAL localDal = GlobalManager.instance.GetLocalDAL();
                string sql = "";
                IDataParameter[] parameters;
                if (!string.IsNullOrEmpty(FUserCode))
                {
                    sql = "select * from S_LastLogin where  FUserCode=@FUserCode";
                    parameters = new IDataParameter[] { new SQLiteParameter("@FUserCode", FUserCode) };
                }else if (!string.IsNullOrEmpty(FTaxpayerID)){
                    sql = "select * from S_LastLogin where  FTaxpayerID=@FTaxpayerID";
                    parameters = new IDataParameter[] { new SQLiteParameter("@FTaxpayerID", FTaxpayerID) };
                }
                else
                {
                    return null;
                }
                // The chosen query runs twice: once to test whether it finds rows, and again to
                // map them.
                if (localDal.Query(sql, parameters).Tables[0].Rows.Count == 0)
                {
                    // If S_LastLogin has no match, the method falls back to the TaxInfo row.
                    // Columns are aliased and login fields padded with nulls so the row maps onto
                    // LastLoginInfo.
                    sql = @"select TaxID as FTaxpayerID, TaxName ,null as FUserCode ,
                                   null as FIsAutoLogin,null as FIsRememberPwd,null as FIsLastLogin,null as UserType
                                  from TaxInfo where TaxID=@FTaxpayerID";
                    // The fallback always filters by taxpayer ID, even when the lookup was by user
                    // code. For example, FUserCode 'u1' with no row and FTaxpayerID null searches
                    // for TaxID '' and usually returns null.
                    parameters = new IDataParameter[] { new SQLiteParameter("@FTaxpayerID", FTaxpayerID ?? string.Empty) };

                }
                List<LastLoginInfo> infoList = localDal.Query(sql, parameters).PutAll<LastLoginInfo>().ToList<LastLoginInfo>();

                if (infoList.Count > 0)
                {
                    return infoList.First<LastLoginInfo>();
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// 根据id取管理用户的视图信息----用于离线设置，站点管理
        /// </summary>
        /// <param name="FTaxpayerID"></param>
        /// <returns></returns>
        public LastLoginInfo GeMangerLoginInfo(string FTaxpayerID)
        {
            DataSet dataSet = new DataSet();
            try
            {
                IDAL localDal = GlobalManager.instance.GetLocalDAL();
                // Both queries use @FTaxpayerID, so the same parameter array serves the
                // S_LastLogin lookup and the TaxInfo fallback.
                IDataParameter[] parameters = new IDataParameter[] { new SQLiteParameter("@FTaxpayerID", FTaxpayerID ?? string.Empty) };
                // Only the manager user code is matched, so personal logins for the same taxpayer
                // are not returned.
                string sql = "select * from S_LastLogin where FUserCode='管理用户' and FTaxpayerID=@FTaxpayerID";
                if (localDal.Query(sql, parameters).Tables[0].Rows.Count == 0)
                {
                    sql = @"select TaxID as FTaxpayerID, TaxName ,null as FUserCode ,
                                   null as FIsAutoLogin,null as FIsRememberPwd,null as FIsLastLogin,null as UserType
                                  from TaxInfo where TaxID=@FTaxpayerID";
                }
                List<LastLoginInfo> infoList = localDal.Query(sql, parameters).PutAll<LastLoginInfo>().ToList<LastLoginInfo>();
                if (infoList.Count > 0)
                {
                    return infoList.First();
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 拼接个人登录请求的JSON
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="taxID"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private string checkedUserInfoJson(string userName, string password, string taxID, string orgId, string ipstr,string tokenStr,String changeKey)
        {
            // Builds the personal login body. The login fields are serialized to JSON and
            // AES-encrypted with the exchanged key. The outer JSON is assembled by string
            // concatenation and is signed by the caller.
            PerLoginModel person = new PerLoginModel();
            person.userName = userName;
            person.password = password;
            person.nsrsbh = taxID;
            person.orgId = orgId;

            bool isEmail = userName.Contains("@");
            person.regType = isEmail?"1":"0";
            person.ip = ipstr;
            person.deviceId = SystemHelper.GetDeviceID();
            person.clientVersion =AppBLL.GetMainAppVersionNew();
            person.operatingSystem = "Windows 10";//操作类型

            string signData = JsonConvert.SerializeObject(person);
            string signResult = EncryptHelper.AESEncrypt(signData, changeKey);

            // The outer object carries the user name and token in clear text. Everything else
            // travels only inside the encrypted data field.
            string resStr = "{\"userName\":\"" + userName + "\",\"securityToken\":\"" + tokenStr + "\"" + ",\"data\":\"" + signResult + "\"}";

            return resStr;
        }

        /// <summary>
        /// 管理用户登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="taxID"></param>
        /// <param name="orgid"></param>
        /// <param name="url"></param>
        /// <param name="ipstr"></param>
        /// <param name="gykey"></param>
        /// <returns></returns>
        public string ChekedLoginForManager(string userName, string password, string taxID, string orgid, string url, string ipstr, out string gykey)
        {
            // XML-based manager login: exchange the key, store it in AESKey2, build a tiripPackage
            // with ManagerUserXML using the lower-cased key, and POST it.
            string returnStr = "", tokenStr = "", gystr = "";
            gykey = "";
            try
            {
                gystr = GetTokenOrKey.GetChangeKey(url, out tokenStr);              
                gykey = gystr;
                EncryptHelper.AESKey2 = gystr;
                string tempXMLStr = ManagerUserXML(userName, password, taxID, orgid, ipstr, tokenStr, gystr.ToLower());
                returnStr = NetRequestHelper.SendPostRequest(url, tempXMLStr, 30000);
            }
            catch (Exception ex)
            {
                // Any failure, including a failed key exchange, yields an empty string. gykey
                // keeps any value assigned before the failure, so it can be filled even when the
                // result is empty.
                returnStr = "";
            }
            return returnStr;
        }

        /// <summary>
        /// 管理用户登录----修改成json格式
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="taxID"></param>
        /// <param name="orgid"></param>
        /// <param name="url"></param>
        /// <param name="ipstr"></param>
        /// <returns></returns>
        public string ChekedLoginForManagerJson(string userName, string password, string taxID, string orgid, string url, string ipstr, string tokenStr, string changeKey)
        {
            try
            {
                // Uses the same retry scheme and shared _navRetryCount as the personal
                // ChekedLogin. Here, though, exceptions return an empty string instead of their
                // message.
                string signValue = SystemHelper.getSign(ManagerUserJson(userName, password, taxID, orgid, ipstr, tokenStr, changeKey));
                string returnStr = NetRequestHelper.SendAutoJsonRequest(url, signValue, 30000);
                if (returnStr == "402" || returnStr == "网络连接异常")
                {
                    if (_navRetryCount > 0)
                    {
                        LogHelper.ErrorLog("管理用户登录失败，重试第" + (11 - _navRetryCount).ToString() + "次");
                        NetRequestHelper.getJWT("");
                        _navRetryCount--;
                        return ChekedLoginForManagerJson(userName, password, taxID, orgid, url, ipstr, tokenStr, changeKey);
                    }
                    else
                    {
                        return "网络连接异常";
                    }
                }
                _navRetryCount = 10;
                return returnStr;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public string ManagerUserJson(string userName, string password, string taxID, string orgid, string ipstr, string tokenStr, String changeKey)
        {
            // Same envelope as checkedUserInfoJson, using NewManagerUserLoginModel. The user name
            // is not set on the model and appears only in the outer JSON.
            NewManagerUserLoginModel managerModel = new NewManagerUserLoginModel();
            managerModel.nsrsbh = taxID;
            managerModel.password = password;
            managerModel.orgId = orgid;
            managerModel.ip = ipstr;
            managerModel.clientVersion = AppBLL.GetMainAppVersionNew();
            managerModel.operatingSystem = "Windows 10";
            managerModel.deviceId = SystemHelper.GetDeviceID();
            string signData = JsonConvert.SerializeObject(managerModel);
            string signResult = EncryptHelper.AESEncrypt(signData, changeKey);
            string resStr = "{\"userName\":\"" + userName + "\",\"securityToken\":\"" + tokenStr + "\"" + ",\"data\":\"" + signResult + "\"}";
            return resStr;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="taxID"></param>
        /// <param name="orgid"></param>
        /// <param name="ipstr"></param>
        /// <param name="keyStr"></param>
        /// <returns></returns>
        public string ManagerUserXML(string userName, string password, string taxID, string orgid, string ipstr, string keyStr, string xmlgy)
        {
            // identity.TOKEN receives the token from the key exchange, which ChekedLoginForManager
            // passes in as keyStr.
            identity identity = new identity();
            identity.serviceId = "ZXTFPGL_QYDDLYZ";
            identity.TOKEN = keyStr;
            identity.USERNAME = userName;

            ManagerUserLoginModel managerModel = new ManagerUserLoginModel();
            managerModel.USERNAME = userName;
            managerModel.TAXPAYERID = taxID;
            managerModel.USERPWD = password;
            managerModel.IP = ipstr;
            managerModel.ORGID =orgid;
            // The client version comes from the locally stored sub-software entry found by name,
            // while the JSON builders use AppBLL.GetMainAppVersionNew.
            string temp=DALMEVIA.VALMENO.BLL.Common.SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager").subVersion;
                
            managerModel.CLIENTVERSION =temp;

            string signStr = EncryptHelper.AESEncrypt(XmlHelper.Serializer<ManagerUserLoginModel>(managerModel), xmlgy);
            // jm '1' goes with AES-encrypted content here and in BuildUpSoftXML. getChangeKey
            // sends Base64-only content with jm '0'.
            return XmlHelper.Serializer<tiripPackage>(new tiripPackage { identity = identity, jm = "1", businessContent = signStr });
        }

        /// <summary>
        /// 获取到resString的LoginName结果值
        /// </summary>
        /// <param name="resString"></param>
        /// <param name="LoginName"></param>
        /// <returns></returns>
        public static string GetResString(string resString, string LoginName)
        {
            /*发送资源请求
            传入密钥A + 前台登陆用户名 进行MD5加密 取前16位 赋值给resString两次发送登录和修改请求需要先发送资源请求 再用resString发送登录/修改登陆密码请求*/
            //LoginName:用户名
            //ResourcesRes:返回的密钥A

            string resString1 = string.Empty;
            try
            {
                string str = resString + LoginName; //为AB混合字符串（ resString + LoginName）
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider(); //MD5操作类
                // The two inputs are concatenated and lower-cased before hashing, so the result
                // does not depend on letter case.
                byte[] md5Result = md5.ComputeHash(Encoding.UTF8.GetBytes(str.ToLower())); //对AB字符串求MD5值返回字节流数组
                for (int i = 0; i < md5Result.Length; i++)
                {
                    // Format 'X' writes each byte without padding: 0x0A becomes 'A' and 0xFF
                    // becomes 'FF'. The hash text is therefore between 16 and 32 characters long.
                    resString1 += md5Result[i].ToString("X"); //将字符流数组遍历并格式化到字符串
                }
                // Only the first 16 characters of that text are returned.
                return resString1.Substring(0, 16);//截取前16位
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 向服务器端发送修改密钥的请求
        /// </summary>
        /// <param name="newKey"></param>
        /// <param name="urlStr"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public string SendRequestChangeKey(string urlStr, string newKey, string token)
        {
            // Posts the XML from getChangeKey with timeout argument 10000 and returns the raw
            // reply text.
            string xmlStr = getChangeKey(newKey, token);
            return NetRequestHelper.SendPostRequest(urlStr, xmlStr, 10000);
        }

        /// <summary>
        /// 组织修改密钥的XML请求头
        /// </summary>
        /// <param name="newKey"></param>
        /// <returns></returns>
        private string getChangeKey(string newKey,string token)
        {
            // The new key is wrapped in ChangeKey XML and Base64-encoded, not AES-encrypted. The
            // identity uses the static UserAndSoftInfo.userName, so a user name must be set before
            // calling.
            var safeString = EncryptHelper.Base64Encode(XmlHelper.Serializer<ChangeKey>(new ChangeKey() { SS = newKey }));
            identity identity = new identity();
            identity.USERNAME = UserAndSoftInfo.userName;
            identity.serviceId = "ZXTFPGL_JHSS";
            identity.TOKEN = token;            
            return XmlHelper.Serializer<tiripPackage>(
                new tiripPackage { businessContent = safeString, identity = identity, jm = "0" });            
        }

        /// <summary>
        /// 解析返回的Token字符串
        /// </summary>
        /// <param name="keyStr"></param>
        /// <returns></returns>
        public string GetToken(string keyStr)
        {
            string tokenStr = "";
            try
            {
                string gyStr = string.Empty;
                var xmlDel = new XmlDocument();
                // With XmlResolver set to null, LoadXml does not fetch external DTDs or entities
                // named in the reply.
                xmlDel.XmlResolver = null;
                xmlDel.LoadXml(keyStr);
                // Success is signalled by returnCode '00000000'; any other code returns empty. A
                // parse error or a missing node is swallowed and also returns the empty initial
                // value, so every failure looks like "no token".
                if (xmlDel.SelectSingleNode("//returnCode").InnerText != "00000000")
                {
                    return string.Empty;
                }
                tokenStr = xmlDel.SelectSingleNode("//TOKEN").InnerText;
            }
            catch (Exception ex)
            {
            }
            return tokenStr;
        }

        /// <summary>
        /// 从XML字符串获取公钥
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public string GetSSKey(string xmlString)
        {
            string rsaString = "";
            try
            {
                string gyStr = string.Empty;
                var xmlDel = new XmlDocument();
                xmlDel.XmlResolver = null;
                xmlDel.LoadXml(xmlString);
                // A non-success code returns empty, while an exception returns null, so callers
                // must handle both.
                if (xmlDel.SelectSingleNode("//returnCode").InnerText != "00000000")
                {
                    return string.Empty;
                }
                // The businessContent text is returned as it is, still Base64-encoded.
                rsaString = xmlDel.SelectSingleNode("//businessContent").InnerText;
                string keyXml = EncryptHelper.Base64Decode(rsaString);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
            return rsaString;
        }

        /// <summary>
        /// 组织子软件升级验证的XML请求
        /// </summary>
        /// <param name="tokenStr"></param>
        /// <param name="xmlgy"></param>
        /// <returns></returns>
        public string BuildUpSoftXML(string tokenStr, string xmlgy)
        {
            ClientItemModel clientItem = new ClientItemModel();
            // Only the first sub-software entry is reported, so UserAndSoftInfo.subListInfo must
            // be filled before calling.
            clientItem.CLIENT_ID = UserAndSoftInfo.subListInfo[0].clientID;
            clientItem.CLIENT_NAME = UserAndSoftInfo.subListInfo[0].subName;
            clientItem.CLIENT_VERSION = UserAndSoftInfo.subListInfo[0].subVersion;

            ClientInfo clientInfo = new ClientInfo();
            clientInfo.CLIENT_ITEM = clientItem;

            string signStr = EncryptHelper.AESEncrypt(
                XmlHelper.Serializer<UpClientInfoModel>(new UpClientInfoModel { TAXPAYERID = UserAndSoftInfo.taxpayer_No, CLIENT = clientInfo }),
                xmlgy);

            identity identity = new identity();
            identity.USERNAME = UserAndSoftInfo.userName;
            identity.serviceId = "ZXTFPGL_ZXSJYZ";
            identity.TOKEN = tokenStr;
            return XmlHelper.Serializer<tiripPackage>(
                new tiripPackage { businessContent = signStr, identity = identity, jm = "1" });
        }

        /// <summary>
        /// Retry budget for the two JSON login methods, kept per instance. Each retry decrements
        /// it, and any reply that is not retried resets it to 10.
        /// </summary>
        private int _navRetryCount =10;//重试次数

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal; O'Neil becomes
        /// O''Neil. Null stays null, which string.Format renders as empty, so '{0}' yields ''.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 取得版本更新的信息
        /// </summary>
        /// <param name="strXML"></param>
        /// <param name="tempGy"></param>
        /// <returns></returns>
        public void SaveUpgradeInfo(string strXML, string tempGy, out DownLoadModel model)
        {
            // model stays null unless an update entry is found. Exceptions from parsing,
            // decryption or int.Parse are thrown to the caller.
            model = null;
            XmlDocument xmlDel = new XmlDocument();
            xmlDel.XmlResolver = null;
            xmlDel.LoadXml(strXML);
            // Any returnCode other than '00000000' returns early, with model null and nothing
            // saved.
            if (xmlDel.SelectSingleNode("//returnCode").InnerText != "00000000")
            {
                return;
            }
            else
            {
                //取得客户网站业务内容的标签

                XmlNode netContentNode = xmlDel.SelectSingleNode("//businessContent");

                if (netContentNode != null)
                {
                    //解密前
                    string s2 = netContentNode.InnerText;
                    //解密后
                    string byteContent = EncryptHelper.AESDecrypt(s2, tempGy.ToLower());

                    //取得纳税人相关信息

                    XmlDocument xmldel1 = new XmlDocument();
                    xmldel1.XmlResolver = null;
                    // The decrypted business content is itself XML, parsed with external
                    // resolution disabled.
                    xmldel1.LoadXml(byteContent);
                    XmlNode isUpdateNode = xmldel1.SelectSingleNode("//ISUPDATE");

                    XmlNode systemtimeNode = xmldel1.SelectSingleNode("//SYSTEMTIME");

                    // A missing ISUPDATE node throws here. Any value other than '1' means no
                    // update and leaves model null.
                    if (isUpdateNode.InnerText == "1")
                    {
                        //1更新
                        XmlNode updateNode = xmldel1.SelectSingleNode("//UPDATE");
                        if (updateNode.HasChildNodes)
                        {
                            DownLoadModel info = new DownLoadModel();
                            // The loop breaks after the first child, so only one update entry is
                            // taken even when the server lists several.
                            foreach (XmlNode node in updateNode.ChildNodes)
                            {
                                // Fields are read by position: children 0 to 6 are client ID,
                                // name, version, upgrade mode, URL, description and MD5.
                                // Reordering the server XML would shift them.
                                info.clientID = node.ChildNodes[0].InnerText;

                                info.clientName = node.ChildNodes[1].InnerText;

                                info.subSoftVersion = node.ChildNodes[2].InnerText;
                                // int.Parse throws on a non-numeric upgrade mode.
                                info.upgradeMode = int.Parse(node.ChildNodes[3].InnerText);

                                info.urlString = node.ChildNodes[4].InnerText;
                                string[] tempStrs = node.ChildNodes[4].InnerText.Split('/');

                                // The file name is the last '/' segment of the URL; for example,
                                // '.../pkg/setup.exe' gives 'setup.exe'.
                                info.fileName = tempStrs[tempStrs.Length - 1].ToString();//应用程序的名称

                                info.subClietntDes = node.ChildNodes[5].InnerText;

                                info.md5String = node.ChildNodes[6].InnerText;
                                model = info;
                                break;
                            }
                            // The entry is saved only when UPDATE has children. model is set to
                            // the same object.
                            SavaDownloadInfo(info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存从服务器获得的升级下载信息
        /// </summary>
        /// <param name="info"></param>
        public void SavaDownloadInfo(DownLoadModel info)
        {
            // Upsert keyed on clientName: update first, and insert only when no row matched.
            // Errors are swallowed, so a failed save is silent.
            try
            {
                List<IDataParameter> paramList = new List<IDataParameter>();
                paramList.Add(new SQLiteParameter("clientID", info.clientID));
                paramList.Add(new SQLiteParameter("clientName", info.clientName));
                paramList.Add(new SQLiteParameter("subSoftVersion", info.subSoftVersion));
                paramList.Add(new SQLiteParameter("upgradeMode", info.upgradeMode));
                paramList.Add(new SQLiteParameter("urlString", info.urlString));
                paramList.Add(new SQLiteParameter("fileName", info.fileName));
                paramList.Add(new SQLiteParameter("md5String", info.md5String));
                paramList.Add(new SQLiteParameter("subClietntDes", info.subClietntDes));

                //解析包含下载的信息
                string updateString = @"update updateInfo set  subSoftVersion=@subSoftVersion,upgradeMode=@upgradeMode,
                        urlString=@urlString,fileName=@fileName,md5String=@md5String,subClietntDes=@subClietntDes
                            where clientName=@clientName";

                IDAL localDAL = GlobalManager.instance.GetLocalDAL();
                // clientID is bound for both statements but only the insert uses it, so an
                // existing row keeps its old clientID.
                if(localDAL.ExecuteNonQuery(updateString, paramList.ToArray())==0)
                {
                    string sql1 = @"insert into [updateInfo](clientID,clientName,subSoftVersion,upgradeMode,urlString,fileName,md5String,subClietntDes) 
                     values(@clientID,@clientName,@subSoftVersion,@upgradeMode,@urlString,@fileName,@md5String,@subClietntDes)";
                    localDAL.ExecuteNonQuery(sql1, paramList.ToArray());
                }               

            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// 获取regionID
        /// </summary>
        /// <param name="ATaxpayerID"></param>
        /// <returns></returns>
        public string GetRegionID(string ATaxpayerID)
        {
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();

            string sql = "select RegionID From TaxInfo where TaxID = @TaxID";
            // A null tax ID is searched as ''.
            DataSet dataSet = localDAL.Query(sql, new IDataParameter[] { new SQLiteParameter("@TaxID", ATaxpayerID ?? string.Empty) });
            if (dataSet.Tables[0].Rows.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                // The first matching row wins. A NULL RegionID comes back as '', because
                // DBNull.ToString() is empty.
                return dataSet.Tables[0].Rows[0][0].ToString();
            }
        }

        /// <summary>
        /// 更新账户的TAXID
        /// </summary>
        /// <param name="orgID"></param>
        /// <param name="taxID"></param>
        /// <param name="taxName"></param>
        /// <returns></returns>
        public int UpdateLocalTaxInfo(string orgID, string taxID, string taxName)
        {
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();

            // Rows are matched by OrgId or TaxID, so one call can rewrite several rows. An empty
            // orgID matches every row whose OrgId is '', and InsertTaxInfo writes '' for companies
            // the server does not know.
            string sql =
                "update TaxInfo set TaxID=@TaxID ,TaxName=@TaxName,OrgId=@OrgId where OrgId=@OrgId or TaxID=@TaxID";
            // Nulls are bound as ''. The return value is the number of rows rewritten.
            return localDAL.ExecuteNonQuery(sql, new IDataParameter[]
            {
                new SQLiteParameter("@TaxID", taxID ?? string.Empty),
                new SQLiteParameter("@TaxName", taxName ?? string.Empty),
                new SQLiteParameter("@OrgId", orgID ?? string.Empty)
            });
        }


        /// <summary>
        /// 获取平台版本
        /// </summary>
        /// <param name="clientID"></param>
        /// <returns></returns>
        public string GetPlatVersion(string clientID)
        {
            IDAL localDAL = GlobalManager.instance.GetLocalDAL();
            string sql = "select * from SubSoftInfo where clientID=@clientID";
            // Looks up the locally stored sub-software row by client ID. A null ID is searched as
            // ''.
            DataRow dr = localDAL.ExecuteDataRow(sql, new IDataParameter[] { new SQLiteParameter("@clientID", clientID ?? string.Empty) });
            if (dr != null)
            {
                // Returns subVersion as text, or string.Empty when no row exists.
                return dr["subVersion"].ToString();
            }  
        return string.Empty;
        }

       
    }
    
}
