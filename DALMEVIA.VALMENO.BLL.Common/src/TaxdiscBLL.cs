/*
 * Wraps tax-disc and user operations in two business-layer classes that talk either to a local
 * SQLite store or to remote server endpoints. TaxDiscBLL is a lazily created singleton. Its
 * methods run parameterized SQL through a data-access object fetched once in a static initializer,
 * or send signed JSON or query-string requests to endpoints looked up by key. Each method reduces
 * the reply to a model, a bool or null. UserBLL is created directly by callers. It mixes
 * maintenance of the local TaxInfo, S_LastLogin and SubSoftInfo tables with remote user,
 * association, action-log and home-button requests. Several UserBLL members read the login state
 * held in UserAndSoftInfo, so they return null or do nothing until a login has filled
 * loginReturnInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Framework.RequestData;
using System.Windows;
using DALMEVIA.DAL;
using System.Data.SQLite;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    ///金税盘相关信息
    /// </summary>
    public class  TaxDiscBLL
    {
        /// <summary>
        /// Lock object that Instance holds only while it creates the singleton.
        /// </summary>
        private static object _lockHelp = new object();
        /// <summary>
        /// The single shared instance; it stays null until the first call to Instance.
        /// </summary>
        private static TaxDiscBLL _resource = null;
        /// <summary>
        /// Static initializer that runs once, when the class is first used. The local data-access
        /// object it fetches is shared by every call to UpdateTaxdiscPwd.
        /// </summary>
        private static IDAL dal=GlobalManager.instance.GetLocalDAL();
        /// <summary>
        /// Private, so the only way to get an object is through Instance.
        /// </summary>
        private TaxDiscBLL()
        {
        }
        /// <summary>
        /// Double-checked creation. The outer null test skips the lock once the object exists. The
        /// inner test stops two threads that both passed the outer test from each building an
        /// object.
        /// </summary>
        public static TaxDiscBLL Instance()
        {
            if (_resource == null)
            {
                lock (_lockHelp)
                {
                    if (_resource == null)//如果_resource=null则实例化该对象否则使用之前建立的实例
                    {
                        _resource = new TaxDiscBLL();
                    }
                }
            }
            return _resource;
        }
        /// <summary>
        /// 更新纳税人的税控设备密码（同时重置上传标志）
        /// </summary>
        /// <param name="pwd">密码</param>
        /// <param name="taxpayerNo">纳税人识别号</param>
        public bool UpdateTaxdiscPwd(string pwd, string taxpayerNo)
        {
            // The parameter names must match the placeholders in the statement below. @narsbh is
            // the taxpayer number, which the subquery turns into a taxpayerid.
            SQLiteParameter[] parms = {
                new SQLiteParameter("@pwd", pwd),
                new SQLiteParameter("@narsbh", taxpayerNo),
            };
            // Stamps updatedate with SQLite's current datetime() and sets isuploaded back to 0, so
            // the row counts as not yet uploaded. Returns true only if a row changed. If no
            // taxpayer has that narsbh, the subquery yields NULL, the WHERE matches nothing and
            // the method returns false.
            return dal.ExecuteNonQuery("update taxdisc set pwd=@pwd,updatedate=datetime(),isuploaded=0 where taxpayerid=(select taxpayerid from taxpayer where narsbh=@narsbh)", parms) > 0;
        }

        /// <summary>
        /// Fetches one disc record from the server by disc number and taxpayer id. It returns the
        /// first record, or null with the server message in msgStr.
        /// </summary>
        public TaxdiscModel GetTaxDiscByDiscIdNew(string discId, string taxpayerId, out string msgStr)
        {
            // The property names of this anonymous object become the JSON keys, so renaming them
            // changes what the server receives.
            var dic = new { taxpayerId = taxpayerId, discNo = discId };
            // The JSON is signed by SystemHelper.getSign and sent to the getTaxDiscByDiscNo
            // action, with 10000 passed as the timeout argument.
            ReturnDataModelNew ret = NetRequestHelper.SendRequest("getTaxDiscByDiscNo", SystemHelper.getSign(Newtonsoft.Json.JsonConvert.SerializeObject(dic)), 10000);


            // An out parameter must be assigned on every path, so it starts empty and is
            // overwritten only in the else branch.
            msgStr = "";
            // A success reply whose data is null or empty falls through and returns null.
            if (ret.status == "200" && !string.IsNullOrEmpty(Convert.ToString(ret.data)))
            {
                // The data is read as a list. Only the first element is returned, so any further
                // matching records are ignored.
                List<TaxdiscModel> lstTaxdisc = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TaxdiscModel>>(ret.data.ToString());
                if (lstTaxdisc != null && lstTaxdisc.Count > 0)
                {
                    return lstTaxdisc[0];
                }
            }
            else
            {
                // Reached whenever the status isn't "200" or the data is empty. For example, a
                // "200" reply with empty data still copies its message here before returning null.
                msgStr = ret.message;
            }

            return null;
        }

        /// <summary>
        /// 税盘上传验证
        /// </summary>
        /// <param name="taxdiscModel"></param>
        /// <returns></returns>
        public ReturnDataModelNew UpLoadTaxDisc(TaxdiscModel taxdiscModel)
        {
            // Maps model fields to the server's names: certificatePwd is sent as userPwd and port
            // as discPort.
            var dic = new { taxpayerId = taxdiscModel.taxpayerId, discType = taxdiscModel.discType, userPwd = taxdiscModel.certificatePwd, discNo = taxdiscModel.discNo, discPort = taxdiscModel.port };
            // Returns the raw reply without checking it; callers must inspect its status
            // themselves.
            return NetRequestHelper.SendRequest("upLoadTaxDisc", SystemHelper.getSign(Newtonsoft.Json.JsonConvert.SerializeObject(dic)), 10000);
        }

        /// <summary>
        /// 税盘删除验证
        /// </summary>
        /// <param name="discId"></param>
        /// <param name="taxpayerId"></param>
        /// <returns></returns>
        public ReturnDataModelNew DelTaxDisk(string discId, string taxpayerId)
        {
            // Sends the same two keys as GetTaxDiscByDiscIdNew, but to the delTaxDisk action. The
            // reply is passed back unchecked.
            var dic = new { taxpayerId = taxpayerId, discNo = discId };
            return NetRequestHelper.SendRequest("delTaxDisk", SystemHelper.getSign(Newtonsoft.Json.JsonConvert.SerializeObject(dic)), 10000);
        }

        /// <summary>
        /// 返回此税号税控盘是否绑定
        /// </summary>
        /// <param name="nsrsbh"></param>
        /// <returns></returns>
        public bool GetTaxDiscByDiscId(string nsrsbh)
        {
            // Only the taxpayer number is sent, so the answer says whether any disc is bound to
            // it, not which one.
            var dic = new { nsrsbh = nsrsbh };
            ReturnDataModelNew ret = NetRequestHelper.SendRequest("getTaxDiscByNsrsbh", SystemHelper.getSign(Newtonsoft.Json.JsonConvert.SerializeObject(dic)), 10000);
            // True requires all three: status "200", non-empty data, and a list with at least one
            // record. A reply with data "[]" passes this test, deserializes to an empty list and
            // ends at the final return false.
            if (ret.status == "200" && !string.IsNullOrEmpty(Convert.ToString(ret.data)))
            {
                List<TaxdiscModel> lstTaxdisc = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TaxdiscModel>>(ret.data.ToString());
                if (lstTaxdisc != null && lstTaxdisc.Count > 0)
                {
                    return true;
                }
            }
            else
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// 根据税控盘编号税号获取税控盘信息
        /// </summary>
        /// <param name="discId">盘号</param>
        /// <param name="narsbh">税号</param>
        /// <returns></returns>
        public TaxdiscModel GetTaxDiscByDiscId(string discId,string narsbh)
        {
            DALMEVIA.VALMENO.Framework.GlobalManager.instance.GetLocalDAL();
            // The query-string keys discNo and nsrsbh are sent as the second argument to HttpGet.
            // The endpoint comes from the GetTaxDiscByDiscNoUrl setting.
            string postData = "discNo=" + discId + "&nsrsbh=" + narsbh;
            string responseStr = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetTaxDiscByDiscNoUrl"), postData);
            // The whole response body is parsed into a TaxdiscModelInfoResult. On success its data
            // property holds the record that is returned.
            TaxdiscModelInfoResult data = Newtonsoft.Json.JsonConvert.DeserializeObject< TaxdiscModelInfoResult>(responseStr);
            // Null SUCCESS means failure. Only "true" (what GetTaxDiscByDiscNoUrl sends) or "成功"
            // counts as success; "false" returns null.
            if (data == null || data.SUCCESS == null)
            {
                return null;
            }
            else if (data.SUCCESS.Equals("true") || data.SUCCESS.Equals("成功"))
            {
                return data.data;
            }
            return null;

        }

        /// <summary>
        /// 根据税控盘编号税号删除税控盘信息
        /// </summary>
        /// <param name="discId">盘号</param>
        /// <param name="narsbh">税号</param>
        /// <returns></returns>
        public bool DelTaxDiscByDiscNo(string discId, string narsbh)
        {
            // Same query keys as GetTaxDiscByDiscId, but sent to the DelTaxDiscByDiscNoUrl
            // endpoint.
            string postData = "discNo=" + discId + "&nsrsbh=" + narsbh;
            string responseStr = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("DelTaxDiscByDiscNoUrl"), postData);
            // Success is judged by finding this exact success phrase in the response body. Any
            // other body, including an error message, gives false.
            if (responseStr.Contains("删除税控盘信息成功"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据税控盘编号税号更新税控盘状态
        /// </summary>
        /// <param name="narsbh">税号</param>
        /// <returns></returns>
        public bool UpdateTaxDiscState(string discId, string narsbh)
        {
            string postData = "discNo=" + discId + "&nsrsbh=" + narsbh;
            // Uses the DeletTaxDiscUrl key, a different endpoint from DelTaxDiscByDiscNo, although
            // the query parameters are the same.
            string responseStr = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("DeletTaxDiscUrl"), postData);
            // The success phrase here differs by one word from the one in DelTaxDiscByDiscNo, so
            // the two checks can't be swapped.
            if (responseStr.Contains("删除税盘信息成功"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Not a singleton: callers create instances. Most methods fetch a fresh local data-access
    /// object on each call, and several static members work from the login state in
    /// UserAndSoftInfo.
    /// </summary>
    public class UserBLL
    {
        public string ERROR = "";
        /// <summary>
        /// Returns the first user record from the server. It returns null when offline, when the
        /// body is empty or unparsable, when ERROR is set, or when SUCCESS isn't the exact success
        /// text.
        /// </summary>
        public uInfo GetUserInfo(string nsrsbh, string userName, string orgID, string userType)
        {
            // Checking connectivity first avoids waiting on a request that can't succeed.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                return null;
            }
            string postData = "nsrsbh=" + nsrsbh + "&userName=" + userName + "&orgID=" + orgID + "&userType=" + userType;
            string responseStr = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("UserInfoUrl"), postData);
            if (!string.IsNullOrEmpty(responseStr))
            {
                UserInfoResult data = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfoResult>(responseStr);
                if (data != null)
                {
                    // A non-empty ERROR wins even if SUCCESS is also filled in.
                    if (!string.IsNullOrEmpty(data.ERROR))
                        return null;
                    else if (data.SUCCESS.Equals("获取用户信息成功"))
                        return data.list[0];
                }
            }
            return null;
        }

        /// <summary>
        /// 管理员加入到本地数据库中
        /// </summary>
        /// <param name="uinfo"></param>
        /// <returns></returns>
        public bool AddAdminUserInfo(UserRegInfo uinfo)
        {
            // Inserts one TaxInfo row built from a registration record and returns whether a row
            // was added.
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into TaxInfo(");
            strSql.Append("TaxID,TaxName,RegionID,GroupID,LegalPerson,RegistrationType,Address,ZipCode,areaName,OrgId)");
            strSql.Append(" values (");
            strSql.Append("@TaxID,@TaxName,@RegionID,@GroupID,@LegalPerson,@RegistrationType,@Address,@ZipCode,@areaName,@OrgId)");
            SQLiteParameter[] param ={					
                                   new SQLiteParameter("@TaxID",System.Data.DbType.String,30),
					                new SQLiteParameter("@TaxName",System.Data.DbType.String,50),
					                new SQLiteParameter("@RegionID",System.Data.DbType.String,10),
					                new SQLiteParameter("@GroupID",System.Data.DbType.String,32),
					                new SQLiteParameter("@LegalPerson",System.Data.DbType.String,20),
					                new SQLiteParameter("@RegistrationType",System.Data.DbType.String,30),
					                new SQLiteParameter("@Address",System.Data.DbType.String,100),
					                new SQLiteParameter("@ZipCode",System.Data.DbType.String,20),
                                    new SQLiteParameter("@areaName",System.Data.DbType.String,100),
                                    new SQLiteParameter("@OrgId",System.Data.DbType.String,100)};
            // TAXPAYERID goes to TaxID and ORGNAME to TaxName. The parameter order matches the
            // column list above index by index.
            param[0].Value = uinfo.TAXPAYERID;
            param[1].Value = uinfo.ORGNAME;
            param[2].Value = uinfo.AREACODE;
            param[3].Value = uinfo.GROUPID;
            // ISPERSONAL is stored in the LegalPerson column and ORG_TYPE in RegistrationType.
            // Readers of TaxInfo must use the same mapping.
            param[4].Value = uinfo.ISPERSONAL;
            param[5].Value = uinfo.ORG_TYPE;
            // Address, ZipCode and areaName are always written as empty strings by this method.
            param[6].Value = "";
            param[7].Value = "";
            param[8].Value = "";
            param[9].Value = uinfo.ORGID;
            // Returns true when the insert touched at least one row.
            if (dal.ExecuteNonQuery(strSql.ToString(), param) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除管理员数据
        /// </summary>
        /// <param name="TaxID">税号</param>
        /// <returns></returns>
        public bool DeleteAdminUser(string TaxID)
        {
             // Deletes every TaxInfo row with the given tax number. Returns false when none
             // matched.
             IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from TaxInfo ");
            strSql.Append(" where TaxID=@TaxID");;
             SQLiteParameter[] param ={					
                  new SQLiteParameter("@TaxID",System.Data.DbType.String,30)};
            param[0].Value = TaxID;
            if (dal.ExecuteNonQuery(strSql.ToString(), param) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 删除管理员数据
        /// </summary>
        /// <param name="TaxID">orgId</param>
        /// <returns></returns>
        public bool DeleteAdminUserOrgid(string orgId)
        {
            // Deletes TaxInfo rows by organization id alone. Rows saved with a different OrgId are
            // left in place.
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from TaxInfo ");
            strSql.Append(" where OrgId=@OrgId");
            SQLiteParameter[] param ={					
                                    new SQLiteParameter("@OrgId",System.Data.DbType.String,30)};
            param[0].Value = orgId;
            if (dal.ExecuteNonQuery(strSql.ToString(), param) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 删除管理员数据
        /// </summary>
        /// <param name="TaxID">orgId</param>
        /// <returns></returns>
        public bool DeleteAdminUserOrgid(string orgId, string orgName)
        {
            // With OR, a row goes if either its OrgId or its TaxName matches. A name match can
            // therefore remove rows that belong to another OrgId.
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from TaxInfo ");
            strSql.Append(" where OrgId=@OrgId or TaxName=@TaxName");
            SQLiteParameter[] param ={					
                                    new SQLiteParameter("@OrgId",System.Data.DbType.String,30),
                                    new SQLiteParameter("@TaxName",System.Data.DbType.String,100)};
            param[0].Value = orgId;
            param[1].Value = orgName;
            param[0].Value = orgId;
            if (dal.ExecuteNonQuery(strSql.ToString(), param) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除管理员数据
        /// </summary>
        /// <param name="TaxID"></param>
        /// <returns></returns>
        public bool DeleteLastLoginInfo(string TaxID)
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from S_LastLogin ");
            // Only the last-login row whose FUserCode is the literal administrator-user value is
            // deleted. Other users' rows for the same taxpayer stay.
            strSql.Append(" where FTaxpayerID=@TaxID and FUserCode='管理用户'");

            SQLiteParameter[] param ={					
                  new SQLiteParameter("@TaxID",System.Data.DbType.String,30)};
            param[0].Value = TaxID;
            if (dal.ExecuteNonQuery(strSql.ToString(), param) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除主版本登记的嵌入式软件数据
        /// </summary>
        /// <param name="TaxID"></param>
        /// <returns></returns>
        public bool DeleteSubSoftInfoInfo(string TaxID)
        {
            // Removes every SubSoftInfo row registered under the tax number. Returns false when
            // there was nothing to delete.
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from SubSoftInfo ");
             strSql.Append(" where TaxID=@TaxID");;
            
             SQLiteParameter[] param ={					
                  new SQLiteParameter("@TaxID",System.Data.DbType.String,30)};
            param[0].Value = TaxID;
            if (dal.ExecuteNonQuery(strSql.ToString(), param) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取管理员数据
        /// </summary>
        /// <param name="TaxID"></param>
        /// <returns></returns>
        public bool IsAdminUserInfo(string taxid)
        {
             // The select is used only to count matches. Any row in the first result table makes
             // the answer true.
             IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from  TaxInfo ");
            strSql.Append(" where TaxID=@TaxID");
            SQLiteParameter[] param ={					
                                         new SQLiteParameter("@TaxID",System.Data.DbType.String,30)};
            param[0].Value = taxid;
            if (dal.Query(strSql.ToString(), param).Tables[0].Rows.Count>0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        ///根据企业获取管理员数据
        /// </summary>
        /// <param name="orgid"></param>
        /// <returns></returns>
        public bool IsAdminUserInfoByorgid(string orgid)
        {
            // Same row-count test as IsAdminUserInfo, but keyed on OrgId.
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from  TaxInfo ");
            strSql.Append(" where OrgId=@orgid");
            SQLiteParameter[] param ={					
                                         new SQLiteParameter("@orgid",System.Data.DbType.String,30)};
            param[0].Value = orgid;
            if (dal.Query(strSql.ToString(), param).Tables[0].Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        ///根据企业获取管理员数据
        /// </summary>
        /// <param name="orgid"></param>
        /// <returns></returns>
        public bool IsAdminUserInfoByorgid(string orgid,string orgName)
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from  TaxInfo ");
            // OR semantics, as in the two-argument DeleteAdminUserOrgid: a match on either the id
            // or the name counts.
            strSql.Append(" where OrgId=@orgid or TaxName=@TaxName");
            SQLiteParameter[] param ={					
                                         new SQLiteParameter("@orgid",System.Data.DbType.String,30),
                                           new SQLiteParameter("@TaxName",System.Data.DbType.String,100)};
            param[0].Value = orgid;
            param[1].Value = orgName;
            if (dal.Query(strSql.ToString(), param).Tables[0].Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 取消关联人
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public tiripPackage CancelAssociation(CancelAssociation info)
        {
            // The request is serialized to XML and posted under a service code. errcode is passed
            // by ref but then dropped, so callers see only the returned package.
            string xmlSendStr = XmlHelper.Serializer<CancelAssociation>(info);
            string errcode = "";
            return CommonBLL.PostData(xmlSendStr, "ZXTFPGL_PERSONAL_CANCEL_RELATION_ENTERPRISE", ref errcode);
        }

        /// <summary>
        /// 增加关联人
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public tiripPackage AddAssociation(EnterpriseAssociation info)
        {
            // Same path as CancelAssociation; only the payload type and the service code differ.
            string xmlSendStr = XmlHelper.Serializer<EnterpriseAssociation>(info);
            string errcode = "";
            return CommonBLL.PostData(xmlSendStr, "ZXTFPGL_PERSONAL_RELATION_ENTERPRISE", ref errcode);
        }


        /// <summary>
        /// 更新用户操作记录
        /// </summary> 
        public static void UpdateUserActionNew(string modelName,string operation1,string operation2,string operation3,string linkButton)
        {
            // Takes its endpoint from get143APIUrl rather than GetServerUrl like the other action
            // logger.
            string url = DALMEVIA.VALMENO.Framework.GlobalManager.instance.get143APIUrl("upLoadActionRecord");
            // operation1 goes out under the key "operation". The software name is fixed, and the
            // object's property names are the wire keys.
            var dia = new { softName = "e企简税平台", modelName = modelName, operation = operation1, operation2 = operation2, operation3 = operation3, linkButton = linkButton };
            string postData = SystemHelper.getSign(Newtonsoft.Json.JsonConvert.SerializeObject(dia));
            // Runs on the calling thread, and the reply is ignored.
            NetRequestHelper.SendAutoJsonRequest(url, postData, 10000);
        }
        public static void UpdateUserAction(string modelName, string operation, string linkButton)
        {
            // Nothing is logged before login, because the user fields below come from
            // loginReturnInfo.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return;
            }
            // The sub-software version is read here, before the background work starts, so the
            // lambda captures a ready string.
            subSoftInfo subsoft=SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager");
            string subversion = subsoft.subVersion;
            // The lambda checks loginReturnInfo again because a logout can happen before the
            // background call runs.
            Action action = () =>
            {
                if (UserAndSoftInfo.loginReturnInfo == null)
                {
                    return;
                }
                //设置请求地址和参数
                string responseStr = NetRequestHelper.GetNetRequest(string.Format(@"{0}?nsrsbh={1}&userName={2}&softName={3}&modelName={4}&operation={5}&linkButton={6}&userType={7}&orgId={8}&clientVersion={9}",
                    GlobalManager.instance.GetServerUrl("LoadActionRecord"),
                    UserAndSoftInfo.loginReturnInfo.TAXPAYERID,
                    UserAndSoftInfo.userName,
                    "e企简税平台",
                    modelName, operation, linkButton,
                    UserAndSoftInfo.loginReturnInfo.isIndividualUser ? "0" : "1",
                    UserAndSoftInfo.loginReturnInfo.ORGID,
                    subversion));
            };
            // BeginInvoke queues the lambda on the thread pool and returns at once. No EndInvoke
            // follows, so the response string and any outcome of the request stay unseen by the
            // caller.
            action.BeginInvoke(null, null);
        }
        /// <summary>
        /// 获取积分列表
        /// </summary>
        /// <returns></returns>
        public static UserIntegralReturnModel GetScoreRecordList()
        {
            // Returns null before login, because the user id and type come from loginReturnInfo.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return null;
            }
            // orgId is sent as an empty value when the login has no organization id.
            string orgId = "";
            if (!string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
            }
            //设置请求地址和参数
            string responseStr = NetRequestHelper.GetNetRequest(string.Format(@"{0}?userId={1}&userType={2}&orgId={3}",
                GlobalManager.instance.GetServerUrl("getScoreRecordListUrl"),
                UserAndSoftInfo.loginReturnInfo.USER_ID,
                UserAndSoftInfo.loginReturnInfo.isIndividualUser ? 0 : 1, orgId));

            // Parses the entire response body. What comes back for an empty body is decided by
            // Json.NET.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<UserIntegralReturnModel>(responseStr);
        }


        /// <summary>
        /// 获取首页按钮信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<IndexButton> GetIndexButton(string type)
        {
            // Any exception, including one from missing login or company info, is logged in the
            // catch block, and the method returns null.
            try
            {
                DALMEVIA.VALMENO.Framework.DataLog.WriteLog("同步系统参数信息");
                string areaCode = "";
                //区分个人用户和企业用户
                if (!UserAndSoftInfo.loginReturnInfo.isIndividualUser)
                {
                    areaCode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }

                // The region, button type and main-app version form the request, so the server can
                // answer per region and version.
                var dic = new { regionCode = areaCode, type = type, version = AppBLL.GetMainAppVersionNew() };
                ReturnDataModel ret =  RequestDataHelper.RequestData("GetPersonalButtonBusiness", dic, 5000);
               
                // "0000" is the only return code treated as success. Only then is the content
                // parsed.
                if (ret.returnCode == "0000")
                {
                    if (!string.IsNullOrEmpty(ret.content))
                    {
                        List<IndexButton> lst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<IndexButton>>(ret.content);
                        if (lst != null)
                        {
                            // The buttons are returned in ascending order of sindex. For example,
                            // sindex values 3, 1, 2 come back as 1, 2, 3.
                            return lst.OrderBy(o => o.sindex).ToList();
                        }
                    }
                }
                else
                {
                    // A non-success reply is logged with its returnMsg, and null is returned.
                    LogHelper.ErrorLog(string.Format("获取首页按钮参数信息，方法=UserBLL.GetIndexButton，msg={0}", ret.returnMsg), null);
                }

            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(string.Format("获取首页按钮信息，方法=UserBLL.GetIndexButton"),ex);
                
            }
            return null;
        }
    }
}
