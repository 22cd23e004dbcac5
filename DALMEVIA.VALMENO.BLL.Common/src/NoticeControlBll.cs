/*
 * Keeps per-user, per-taxpayer notices in a local SQLite table named notice and exchanges notice
 * data with remote services. Every call gets the DAL from GlobalManager.instance. Most reads
 * filter by USERID, taxID and an EFFECTIVE_DATE still in the future, then copy each row into a
 * NoticeModel using the same column-priority rules. Writes replace a notice by deleting any
 * existing row with its ID and then inserting, either one notice at a time (AddNotice) or as one
 * transaction (batchOperation). ReadFlag, ReadedNoticeBath and SetIsShow only change the IsRead or
 * ISSHOW flags. Remote calls either send an HTTP GET query string and parse the JSON reply, or use
 * RequestDataHelper, where return code "0000" means success.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;
using System.Data;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using System.Runtime.InteropServices;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// The class holds no fields, so separate instances behave the same. All state lives in the
    /// SQLite file behind the DAL, in GlobalManager.instance and in
    /// UserAndSoftInfo.loginReturnInfo, which several methods read for the current user.
    /// </summary>
    public class NoticeControlBll
    {
        #region 系统通告
        /// <summary>
        /// 获取公告列表信息
        /// </summary>
        /// <returns></returns>
        public List<NoticeModel> GetNoticeList(int typeID, string userid, string nsrsbh)
        {
            // Returns every effective notice of one INFOTYPE for the user and taxpayer, newest
            // UPDATE_DATE first. The list is empty, never null, when nothing matches.
            List<NoticeModel> noticeList = new List<NoticeModel>();
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // typeID is an int, so it is formatted straight into the SQL, while the user and tax
            // IDs are bound as parameters. datetime('now') is SQLite's current UTC time as text,
            // and only rows whose EFFECTIVE_DATE compares greater than it are kept. A NULL
            // EFFECTIVE_DATE never passes that comparison.
            string sSql = string.Format("select * from notice where INFOTYPE={0} and  USERID=@USERID and taxID=@taxID and EFFECTIVE_DATE > datetime('now') order by UPDATE_DATE  desc ", typeID);//生效中和永久生效的展示
            // A null user or tax ID is bound as an empty string. Comparing a column to NULL with =
            // matches no row, so this makes a null argument select the rows stored with an empty
            // value.
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = dal.Query(sSql, parms);
            // Tables[0] is read without a check, so this relies on Query returning a DataSet that
            // contains a result table.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    NoticeModel notice = new NoticeModel();
                    // This row mapping is repeated in every reader in this class. ToString turns a
                    // NULL column into "". The guarded assignments (those with != "") therefore
                    // keep the model's default for NULL or empty columns, while the unguarded ones
                    // store "".
                    notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                    if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                    if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                    if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                    if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                    // IsRead becomes true only for the text "1". Any other non-empty value, such
                    // as "0", gives false, and NULL keeps the model's default.
                    if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                        notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString()=="1"?true:false;
                    // int.Parse throws FormatException on text that is not an integer. That aborts
                    // the whole method rather than skipping the one row.
                    if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                        notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                    notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                    if(ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString()!="")notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
             
                   
                    // SUMMARY, ISSHOW and popupType are copied without a guard, so a NULL column
                    // becomes "" rather than the model's default.
                    notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                    notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();
                    notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();

                    // CREATE_DATE is first set from the CreateUser column, then replaced by
                    // CreateTime and finally by the CREATE_DATE column whenever those are
                    // non-empty, so the last non-empty of the three wins. Example: CreateTime set
                    // and CREATE_DATE NULL leaves the CreateTime value.
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
            
                    notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                
                    // This unguarded assignment replaces the UPDATE_PERSON value read above. The
                    // model therefore ends up holding the UpdateUser column, or "" when that
                    // column is NULL.
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                    if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                    // UPDATE_DATE follows the same priority rule. UpdateTime is kept only when the
                    // UPDATE_DATE column read further down is NULL or empty.
                    if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                    {
                        // A non-empty CONTENT is cast to byte[] and decoded as UTF-8, so the
                        // column is expected to come back as a blob. A value returned as a string
                        // would make the cast throw InvalidCastException.
                        byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                        notice.CONTENT =System.Text.Encoding.UTF8.GetString(content);
                    }
                    // ISFORCE, YXBZ, AREA_CODE and CREATE_PERSON are unguarded, like SUMMARY
                    // above.
                    notice.ISFORCE =ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                    notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                    notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                    notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();
               
                    if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                    if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                    noticeList.Add(notice);
                }
            }
            return noticeList;
        }
        
        /// <summary>
        /// Deletes the user's notices. With a null or empty nsrsbh the taxID condition is dropped
        /// entirely, so rows under every taxpayer ID for that user are removed, not only rows with
        /// an empty taxID.
        /// </summary>
        public void DeleteNoticeBath(string userId, string nsrsbh)
        {
            List<IDataParameter> parms = new List<IDataParameter>();
            parms.Add(new SQLiteParameter("@USERID", userId ?? ""));
            string sql = "delete from  [Notice] where USERID=@USERID";
            if (!string.IsNullOrEmpty(nsrsbh))
            {
                sql = "delete from  [Notice] where USERID=@USERID and taxID=@taxID";
                parms.Add(new SQLiteParameter("@taxID", nsrsbh));
            }
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql, parms.ToArray());
        }
        /// <summary>
        /// Deletes one notice by ID for the user, narrowed to the taxpayer ID only when nsrsbh is
        /// non-empty. batchOperation uses this to clear an existing row before inserting the new
        /// copy.
        /// </summary>
        public void DeleteNoticeBath(string userId, string nsrsbh, string noticeId)
        {
            List<IDataParameter> parms = new List<IDataParameter>();
            parms.Add(new SQLiteParameter("@USERID", userId ?? ""));
            parms.Add(new SQLiteParameter("@ID", noticeId ?? ""));
            string sql = "delete from  [Notice] where USERID=@USERID and ID=@ID";
            if (!string.IsNullOrEmpty(nsrsbh))
            {
                sql = "delete from  [Notice] where USERID=@USERID and taxID=@taxID  and ID=@ID";
                parms.Add(new SQLiteParameter("@taxID", nsrsbh));
            }
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql, parms.ToArray());
        }
        /// <summary>
        /// 获取公告列表信息
        /// </summary>
        /// <returns></returns>
        public List<NoticeModel> GetUnreadNotice(List<NoticeModel> notModel)
        {
            // Reads the logged-in user's unread, effective notices.
            // UserAndSoftInfo.loginReturnInfo is dereferenced without a check here, so it must be
            // set before this method is called. A null notModel makes the Select below throw
            // ArgumentNullException.
            List<NoticeModel> notAllModel = getNoticeListUnread(UserAndSoftInfo.loginReturnInfo.USER_ID, UserAndSoftInfo.loginReturnInfo.TAXPAYERID);
            // Both lists are projected to fresh models carrying only ID, TITLE, CONTENT,
            // CREATE_DATE, CREATE_PERSON, ISREAD, TAXID and INFOTYPE; every other field stays at
            // its default. Union yields the caller's items first, and GroupBy on ID keeps the
            // first model for each ID. Example: the caller has A marked read, and the table has A
            // unread plus B; the result is A (read, from the caller) followed by B.
            return notModel.Select(a => new NoticeModel
                 {
                     ID = a.ID,
                     TITLE = a.TITLE,
                     CONTENT = a.CONTENT,
                     CREATE_DATE = a.CREATE_DATE,
                     CREATE_PERSON = a.CREATE_PERSON,
                     ISREAD = a.ISREAD,
                     TAXID = a.TAXID,
                     INFOTYPE=a.INFOTYPE
                 }).Union(notAllModel.Select(b => new NoticeModel
                 {
                     ID = b.ID,
                     TITLE = b.TITLE,
                     CONTENT = b.CONTENT,
                     CREATE_DATE = b.CREATE_DATE,
                     CREATE_PERSON = b.CREATE_PERSON,
                     ISREAD = b.ISREAD,
                     TAXID = b.TAXID,
                     INFOTYPE = b.INFOTYPE
                 })).ToList().GroupBy(q1 => new { q1.ID }).ToList().Select(q2 => new NoticeModel
                 {
                     ID = q2.FirstOrDefault().ID,
                     ISREAD = q2.FirstOrDefault().ISREAD,
                     TITLE = q2.FirstOrDefault().TITLE,
                     CONTENT = q2.FirstOrDefault().CONTENT,
                     CREATE_DATE = q2.FirstOrDefault().CREATE_DATE,
                     CREATE_PERSON = q2.FirstOrDefault().CREATE_PERSON,
                     TAXID = q2.FirstOrDefault().TAXID,
                     INFOTYPE = q2.FirstOrDefault().INFOTYPE
                 }).ToList().Distinct().ToList();
        }


        /// <summary>
        /// 批量处理信息
        /// </summary>
        /// <param name="listNotice"></param>
        public void batchOperation(List<NoticeModel> listNotice, string taxID, string userID)
        {
            // A null taxID becomes "". An empty taxID makes getAllNoticeListUnread and
            // DeleteNoticeBath skip their taxID filter, so lookups and deletes span all of the
            // user's taxpayer IDs, while the inserts store taxID as "".
            if (string.IsNullOrEmpty(taxID))
            {
                taxID = "";
            }
            // This loads every local notice of the user, and of the taxpayer when one is given,
            // whether read or unread and expired or not. That way an existing ID is found whatever
            // its state.
            List<NoticeModel> notModelLoc = getAllNoticeListUnread(userID, taxID);
            foreach (NoticeModel item in listNotice)
            {
                // An incoming ID that already exists locally has its row deleted, so the insert
                // below does not add a second copy. A new ID instead gets ISSHOW "0" set on the
                // caller's own object, and that value is then written by the insert.
                List<NoticeModel> listModelLoc = notModelLoc.Where(e => e.ID.Equals(item.ID)).ToList();
                if (listModelLoc != null && listModelLoc.Count > 0)
                {
                    // These deletes run one at a time, each through its own ExecuteNonQuery,
                    // before the transaction built below. They are therefore not part of that
                    // transaction.
                    DeleteNoticeBath(userID, taxID, listModelLoc[0].ID);
                }
                else
              
                {
                    item.ISSHOW = "0"; //新添加的消息只要已读了就状态就设为已显示
                }
            }
            // The keys are the SQL text. Each statement gets a new GUID appended so identical
            // inserts still have distinct keys, because Dictionary.Add throws ArgumentException on
            // a duplicate key.
            Dictionary<string, IDataParameter[]> paramsList = new Dictionary<string, IDataParameter[]>();
            try
            {
                // Every model in listNotice is inserted, including those whose old rows were just
                // deleted. Two items with the same ID in listNotice produce two inserts.
                foreach (NoticeModel model in listNotice)
                {
                    //系统消息保存Model
                    List<SQLiteParameter> newModelList = new List<SQLiteParameter>();
                    // Each parameter name must match a placeholder in the insert text below.
                    // Adding a column means adding both the column and its parameter.
                    newModelList.Add(new SQLiteParameter("@ID", model.ID));
                    newModelList.Add(new SQLiteParameter("@USERID", userID));
                    newModelList.Add(new SQLiteParameter("@TITLE", model.TITLE));
                    newModelList.Add(new SQLiteParameter("@CONTENT", model.CONTENT));
                    newModelList.Add(new SQLiteParameter("@AREA_CODE", model.AREA_CODE));
                    newModelList.Add(new SQLiteParameter("@CREATE_DATE", model.CREATE_DATE));
                    newModelList.Add(new SQLiteParameter("@EFFECTIVE_DATE", model.EFFECTIVE_DATE));
                    newModelList.Add(new SQLiteParameter("@YXBZ", model.YXBZ));
                    newModelList.Add(new SQLiteParameter("@UPDATE_PERSON", model.UPDATE_PERSON));
                    newModelList.Add(new SQLiteParameter("@UPDATE_DATE", model.UPDATE_DATE));
                    newModelList.Add(new SQLiteParameter("@ISFORCE", model.ISFORCE));
                    newModelList.Add(new SQLiteParameter("@CREATE_PERSON", model.CREATE_PERSON));
                    // IsRead is written from the model's ReadNotice property, not from ISREAD.
                    newModelList.Add(new SQLiteParameter("@IsRead", model.ReadNotice));
                    newModelList.Add(new SQLiteParameter("@INFOTYPE", model.INFOTYPE));
                    // The row's taxID is the method argument (possibly ""), not the model's TAXID.
                    newModelList.Add(new SQLiteParameter("@taxID", taxID));
                    newModelList.Add(new SQLiteParameter("@SUMMARY", model.SUMMARY));
                    newModelList.Add(new SQLiteParameter("@ISSHOW", model.ISSHOW));
                    newModelList.Add(new SQLiteParameter("@popupType", model.popupType));
                    newModelList.Add(new SQLiteParameter("@windowTitle", model.windowTitle));
                    newModelList.Add(new SQLiteParameter("@windowUrl", model.windowUrl));
                    newModelList.Add(new SQLiteParameter("@windowWay", model.windowWay));
                    newModelList.Add(new SQLiteParameter("@summaryHtml", model.summaryHtml));

                    string keyString = @"insert into [Notice](ID,USERID,TITLE,CONTENT,AREA_CODE,CREATE_DATE,EFFECTIVE_DATE,YXBZ,UPDATE_PERSON,UPDATE_DATE,ISFORCE,CREATE_PERSON,IsRead,INFOTYPE,taxID,SUMMARY,ISSHOW,popupType,windowTitle,windowUrl,windowWay,summaryHtml)  values(@ID,@USERID,@TITLE,@CONTENT,@AREA_CODE,@CREATE_DATE,@EFFECTIVE_DATE,@YXBZ,@UPDATE_PERSON,@UPDATE_DATE,@ISFORCE,@CREATE_PERSON,@IsRead,@INFOTYPE,@taxID,@SUMMARY,@ISSHOW,@popupType,@windowTitle,@windowUrl,@windowWay,@summaryHtml)";
                    keyString = keyString + Guid.NewGuid();
                    paramsList.Add(keyString, newModelList.ToArray());
                }
                // All inserts go through one ExecuteSqlTran call. An empty listNotice passes an
                // empty dictionary.
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(paramsList);//保存未修改再发布的文章
            }
            catch (Exception)
            {
                // Any exception from building or running the batch is caught here, and the method
                // returns normally without passing an error to the caller.
                return;
            }
        }

        /// <summary>
        /// Returns -2 when the stored copy has the same update time. Otherwise it deletes any
        /// stored copy and inserts info, returning the DAL's ExecuteNonQuery result for the insert.
        /// A null or empty taxID is stored as "".
        /// </summary>
        public int AddNotice(NoticeModel info, string userID, string taxID)
        {
            if (string.IsNullOrEmpty(taxID))
            {
                taxID = "";
            }

            // The existence check runs under the logged-in user ID, or "0000" when there is no
            // login, and only sees rows whose EFFECTIVE_DATE is in the future. The delete and
            // insert below use the userID argument instead. An expired row with the same ID is not
            // found here, so it is not deleted first.
            NoticeModel noticeModel = getNoticeByNoticeID(info.ID,taxID);

            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // getNoticeByNoticeID always returns an object, and only a found row gives it an ID.
            // The ID test is what separates found from not found.
            if (noticeModel != null && noticeModel.ID != null)
            {

                // The stored UPDATE_DATE is parsed with current-culture rules and re-formatted as
                // yyyy-MM-dd HH:mm:ss. It matches only if info.UPDATE_DATE is written in that
                // exact pattern down to the second. A match returns -2 and leaves the database
                // untouched. A stored value that is not a date makes Convert.ToDateTime throw
                // FormatException.
                DateTime time1 = Convert.ToDateTime(noticeModel.UPDATE_DATE);
                //数据库中更新时间相同则返回值为-2
                if (time1.ToString("yyyy-MM-dd HH:mm:ss").Equals(info.UPDATE_DATE))
                {
                    return -2;
                }

         
            
                // The delete matches on ID and userID only. A copy of this ID under any of the
                // user's taxpayer IDs is removed before the insert.
                string strSql = "delete from notice where ID=@ID and USERID=@USERID";
                List<SQLiteParameter> deleteParams = new List<SQLiteParameter>();
                deleteParams.Add(new SQLiteParameter("@ID", info.ID));
                deleteParams.Add(new SQLiteParameter("@USERID", userID));

                dal.ExecuteNonQuery(strSql.ToString(), deleteParams.ToArray());
            }

                        //系统消息保存Model
            List<SQLiteParameter> newModelList = new List<SQLiteParameter>();


            // These are the same 22 parameters as in batchOperation. IsRead again comes from
            // ReadNotice, and taxID comes from the argument rather than the model.
            newModelList.Add(new SQLiteParameter("@ID", info.ID));
            newModelList.Add(new SQLiteParameter("@USERID", userID));
            newModelList.Add(new SQLiteParameter("@TITLE", info.TITLE));
            newModelList.Add(new SQLiteParameter("@CONTENT", info.CONTENT));
            newModelList.Add(new SQLiteParameter("@AREA_CODE", info.AREA_CODE));
            newModelList.Add(new SQLiteParameter("@CREATE_DATE", info.CREATE_DATE));
            newModelList.Add(new SQLiteParameter("@EFFECTIVE_DATE", info.EFFECTIVE_DATE));
            newModelList.Add(new SQLiteParameter("@YXBZ", info.YXBZ));
            newModelList.Add(new SQLiteParameter("@UPDATE_PERSON", info.UPDATE_PERSON));
            newModelList.Add(new SQLiteParameter("@UPDATE_DATE", info.UPDATE_DATE));
            newModelList.Add(new SQLiteParameter("@ISFORCE", info.ISFORCE));
            newModelList.Add(new SQLiteParameter("@CREATE_PERSON", info.CREATE_PERSON));
            newModelList.Add(new SQLiteParameter("@IsRead", info.ReadNotice));
            newModelList.Add(new SQLiteParameter("@INFOTYPE", info.INFOTYPE));
            newModelList.Add(new SQLiteParameter("@taxID", taxID));
            newModelList.Add(new SQLiteParameter("@SUMMARY",info.SUMMARY));
            newModelList.Add(new SQLiteParameter("@ISSHOW", info.ISSHOW));
            newModelList.Add(new SQLiteParameter("@popupType", info.popupType));

            newModelList.Add(new SQLiteParameter("@windowTitle", info.windowTitle));
            newModelList.Add(new SQLiteParameter("@windowUrl", info.windowUrl));
            newModelList.Add(new SQLiteParameter("@windowWay", info.windowWay));
            newModelList.Add(new SQLiteParameter("@summaryHtml", info.summaryHtml));
            string strSql2 = @"insert into [Notice](ID,USERID,TITLE,CONTENT,AREA_CODE,CREATE_DATE,EFFECTIVE_DATE,YXBZ,UPDATE_PERSON,UPDATE_DATE,ISFORCE,CREATE_PERSON,IsRead,INFOTYPE,taxID,SUMMARY,ISSHOW,popupType,windowTitle,windowUrl,windowWay,summaryHtml)  values(@ID,@USERID,@TITLE,@CONTENT,@AREA_CODE,@CREATE_DATE,@EFFECTIVE_DATE,@YXBZ,@UPDATE_PERSON,@UPDATE_DATE,@ISFORCE,@CREATE_PERSON,@IsRead,@INFOTYPE,@taxID,@SUMMARY,@ISSHOW,@popupType,@windowTitle,@windowUrl,@windowWay,@summaryHtml)";
            int v = dal.ExecuteNonQuery(strSql2.ToString(), newModelList.ToArray());
            // v is whatever the DAL's ExecuteNonQuery returns for the insert. It is separate from
            // the -2 returned above when the notice is unchanged.
            return v;

        }

        /// <summary>
        /// 比较类属性，属性值不相等，则返回false
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public bool getProperties<T>(T t1, T t2)
        {
            // Compares the public instance properties that both objects' runtime types share by
            // name, using each value's ToString. Properties found on only one side are ignored.
            // Both values null counts as equal, and exactly one null as unequal. Example: ISREAD
            // true against false compares "True" with "False" and returns false. A null t1 or t2
            // throws at GetType.
            PropertyInfo[] PropertyList1 = t1.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public); //反射获取对象的所有属性
            PropertyInfo[] PropertyList2 = t2.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // The nested loops pair every property of t1 with every property of t2, so the work
            // grows with the product of both property counts.
            foreach (PropertyInfo item1 in PropertyList1)
            {
                foreach (PropertyInfo item2 in PropertyList2)
                {
                    string name1 = item1.Name;
                    string name2 = item2.Name;
                    if (name1 == name2)
                    {
                        // The values are read before the try block. A getter that throws, or an
                        // indexed property (which needs index arguments), propagates its exception
                        // instead of returning false.
                        Object va1 = item1.GetValue(t1, null); //反射获取属性值
                        Object va2 = item2.GetValue(t2, null);
                        try
                        {
                            if (va1 == null && va2 == null) continue;
                            else if (va1 == null && va2 != null) return false;
                            else if (va1 != null && va2 == null) return false;
                            // Only the string forms are compared. Values of different runtime
                            // types with the same text, such as the int 1 and the string "1",
                            // count as equal.
                            if (va1.ToString() == va2.ToString())
                                continue;
                            else if (va1.ToString() != va2.ToString()) return false;

                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

                    /// <summary>
        /// 数据查重方法
        /// </summary>
        /// <param name="NoticeID">公告ID</param>
        /// <param name="nsrsbh">公告企业信用代码</param>
        /// <returns>NoticeModel对象</returns>
        public NoticeModel getNoticeByNoticeID(string NoticeID, string nsrsbh)
        {
            // Finds one effective notice by ID for the logged-in user, or for user "0000" when no
            // login info exists, and for the given taxpayer ID.
            string userID = "";
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                userID = UserAndSoftInfo.loginReturnInfo.USER_ID;
            }
            else
            {
                userID = "0000";
            }
            IDAL dal = GlobalManager.instance.GetLocalDAL(); //数据库交互
            string sSql = @"select * from notice where ID=@ID and USERID =@USERID and taxID=@taxID and EFFECTIVE_DATE>datetime('now')";
            // The ?? "" guards still apply: a null NoticeID or nsrsbh, or a null USER_ID, is bound
            // as an empty string.
            IDataParameter[] parms = { new SQLiteParameter("@ID", NoticeID ?? ""), new SQLiteParameter("@USERID", userID ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = dal.Query(sSql, parms);
            // The model is created before the query result is checked. With no match the caller
            // gets this empty model rather than null.
            NoticeModel notice = new NoticeModel();
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Only the first row is mapped, using the same guards and CREATE_DATE and
                // UPDATE_DATE priority as GetNoticeList. Any further matching rows are ignored.
                notice.ID = ds.Tables[0].Rows[0]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[0]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[0]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[0]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[0]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[0]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[0]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[0]["windowWay"].ToString();
                if (ds.Tables[0].Rows[0]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[0]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[0]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[0]["IsRead"].ToString() == "1" ? true : false;
                if (ds.Tables[0].Rows[0]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[0]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[0]["taxID"].ToString();
                if (ds.Tables[0].Rows[0]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[0]["UPDATE_STATE"].ToString();
                notice.SUMMARY = ds.Tables[0].Rows[0]["SUMMARY"].ToString();
                notice.ISSHOW = ds.Tables[0].Rows[0]["ISSHOW"].ToString();
                notice.popupType = ds.Tables[0].Rows[0]["popupType"].ToString();
                notice.CREATE_DATE = ds.Tables[0].Rows[0]["CreateUser"].ToString();
                notice.TITLE = ds.Tables[0].Rows[0]["TITLE"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[0]["UpdateUser"].ToString();
                if (ds.Tables[0].Rows[0]["CreateTime"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[0]["CreateTime"].ToString();
                if (ds.Tables[0].Rows[0]["UpdateTime"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[0]["UpdateTime"].ToString();
                if (ds.Tables[0].Rows[0]["CONTENT"].ToString() != "")
                {
                    byte[] content = (byte[])ds.Tables[0].Rows[0]["CONTENT"];
                    notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                }
                notice.ISFORCE = ds.Tables[0].Rows[0]["ISFORCE"].ToString();
                notice.YXBZ = ds.Tables[0].Rows[0]["YXBZ"].ToString();
                notice.AREA_CODE = ds.Tables[0].Rows[0]["AREA_CODE"].ToString();
                notice.CREATE_PERSON = ds.Tables[0].Rows[0]["CREATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[0]["CREATE_DATE"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[0]["CREATE_DATE"].ToString();
                if (ds.Tables[0].Rows[0]["UPDATE_DATE"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[0]["UPDATE_DATE"].ToString();
            }
            return notice;
        }


    

        /// <summary>
        /// 获取未读公告信息列表
        /// </summary>
        /// <returns>未读公告信息列表</returns>
        public List<NoticeModel> getNoticeListUnread(string userid,string nsrsbh)
        {
            // Returns effective unread notices of every INFOTYPE for the user and taxpayer, newest
            // first, or an empty list. GetUnreadNotice merges this result with the caller's list.
            List<NoticeModel> noticeList = new List<NoticeModel>();
            // IsRead!=1 leaves out rows whose IsRead is NULL, because a comparison with NULL is
            // never true in SQL. Only rows holding a value other than 1 count as unread here.
            string strSql = "select * from notice where IsRead!=1 and USERID=@USERID and taxID=@taxID and EFFECTIVE_DATE>datetime('now') order by UPDATE_DATE  desc";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms);

           
            if (ds.Tables[0].Rows.Count == 0)
                return noticeList;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                NoticeModel notice = new NoticeModel();
                // The mapping matches GetNoticeList: the same guarded fields, the same column
                // priorities, and the same UTF-8 decoding of the CONTENT blob.
                notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString() == "1" ? true : false;
                if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
                notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();

                notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();
                notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
                notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                {
                    byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                    notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                }
                notice.ISFORCE = ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();

                if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                noticeList.Add(notice);
            }
            return noticeList;
        }

        /// <summary>
        /// 获取未读公告信息列表
        /// </summary>
        /// <returns>未读公告信息列表</returns>
        public List<NoticeModel> getNoticeListUnreadAndisShow(string userid, string nsrsbh)
        {
            List<NoticeModel> noticeList = new List<NoticeModel>();
            // Unlike getNoticeListUnread, this query has no EFFECTIVE_DATE condition, so expired
            // notices are included. It also requires ISSHOW '0' and excludes INFOTYPE 3. Rows with
            // a NULL ISSHOW or INFOTYPE fail these comparisons and are left out.
            string strSql = "select * from notice where IsRead!=1 and USERID=@USERID and ISSHOW='0' and INFOTYPE!='3' and taxID=@taxID order by UPDATE_DATE  desc";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms);

            if (ds.Tables[0].Rows.Count == 0)
                return noticeList;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                NoticeModel notice = new NoticeModel();
                // The mapping is the same as in GetNoticeList.
                notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString() == "1" ? true : false;
                if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
                notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();

                notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();
                notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
                notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                {
                    byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                    notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                }
                notice.ISFORCE = ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();

                if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                noticeList.Add(notice);
            }
            return noticeList;
        }

        /// <summary>
        /// 获取未读时间最近的公告信息
        /// </summary>
        /// <returns>未读公告信息列表</returns>
        public List<NoticeModel> getTopNoticeListUnreadAndisShow(string userid, string nsrsbh)
        {
            List<NoticeModel> noticeList = new List<NoticeModel>();
            // The filter is the same as in getNoticeListUnreadAndisShow, but limit 0,1 (offset 0,
            // one row) keeps only the row with the greatest UPDATE_DATE. The list holds zero or
            // one item.
            string strSql = "select * from notice where IsRead!=1 and USERID=@USERID and ISSHOW='0' and INFOTYPE!='3' and taxID=@taxID order by UPDATE_DATE  desc limit 0,1";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms);

            if (ds.Tables[0].Rows.Count == 0)
                return noticeList;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                NoticeModel notice = new NoticeModel();
                // The mapping is the same as in GetNoticeList, applied to at most one row.
                notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString() == "1" ? true : false;
                if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
                notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();

                notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();
                notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
                notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                {
                    byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                    notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                }
                notice.ISFORCE = ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();

                if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                noticeList.Add(notice);
            }
            return noticeList;
        }


        /// <summary>
        /// 获取未读公告信息列表
        /// （根据INFOTYPE类型筛选）
        /// </summary>
        /// <returns>未读公告信息列表</returns>
        public List<NoticeModel> getGgListUnreadAndisShow(string userid, string nsrsbh)
        {

            // A null nsrsbh is turned into "" here, so the taxID parameter below needs no ??
            // unlike the other readers.
            if (string.IsNullOrEmpty(nsrsbh))
            {
                nsrsbh = "";
            }
         

            List<NoticeModel> noticeList = new List<NoticeModel>();
            // Returns only INFOTYPE 3 notices that are still effective, newest first. There is no
            // IsRead or ISSHOW condition, so read notices of this type are returned as well.
            string strSql = "select * from notice where  USERID=@USERID  and INFOTYPE = '3' and taxID=@taxID and EFFECTIVE_DATE>datetime('now') order by UPDATE_DATE  desc";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh) };
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms);

            if (ds.Tables[0].Rows.Count == 0)
                return noticeList;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                NoticeModel notice = new NoticeModel();
                // The mapping is the same as in GetNoticeList.
                notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString() == "1" ? true : false;
                if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
                notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();

                notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();
                notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
                notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                {
                    byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                    notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                }
                notice.ISFORCE = ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();

                if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                noticeList.Add(notice);
            }
            return noticeList;
        }

        /// <summary>
        /// 获取所有公告信息列表
        /// </summary>
        /// <returns>公告信息列表</returns>
        public List<NoticeModel> getAllNoticeListUnread(string userid, string nsrsbh)
        {
            // Returns every stored notice of the user, read or unread and expired or not, newest
            // UPDATE_DATE first. batchOperation relies on this to find existing IDs whatever their
            // state.
            List<NoticeModel> noticeList = new List<NoticeModel>();
            List<IDataParameter> parms = new List<IDataParameter>();
            parms.Add(new SQLiteParameter("@USERID", userid ?? ""));
            string strSql = "select * from notice where  USERID=@USERID  order by UPDATE_DATE  desc";
            // With a null or empty nsrsbh the taxID condition is left out, so notices under all of
            // the user's taxpayer IDs are returned.
            if (!string.IsNullOrEmpty(nsrsbh))
            {
                strSql = "select * from notice where  USERID=@USERID and taxID=@taxID  order by UPDATE_DATE  desc";
                parms.Add(new SQLiteParameter("@taxID", nsrsbh));
            }
           
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms.ToArray());

            if (ds.Tables[0].Rows.Count == 0)
                return noticeList;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                NoticeModel notice = new NoticeModel();
                // The mapping is the same as in GetNoticeList.
                notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString() == "1" ? true : false;
                if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
                notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();

                notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();
                notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
                notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                {
                    byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                    notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                }
                notice.ISFORCE = ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();

                if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                    notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                noticeList.Add(notice);
            }
            return noticeList;
        }
        #region 修改已读标记
        /// <summary>
        /// Marks one notice as read and shown. With login info the update is limited to that user's
        /// row. Without it, every row with this ID, for any user and taxpayer, is updated.
        /// </summary>
        public void ReadFlag(string id)
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            List<IDataParameter> paramsList = new List<IDataParameter>();
            paramsList.Add(new SQLiteParameter("id", id));
            string strSql = "update notice  set IsRead=1 ,ISSHOW ='1'  where  ID=@id";
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                paramsList.Add(new SQLiteParameter("userid", UserAndSoftInfo.loginReturnInfo.USER_ID));
                strSql = "update notice  set IsRead=1 ,ISSHOW ='1'  where  ID=@id and USERID=@userid";
            }
            dal.ExecuteNonQuery(strSql, paramsList.ToArray());
            // Clears GlobalManager's shared NoticeModelList after the update. ReadedNoticeBath,
            // which marks several notices read at once, does not clear it.
            GlobalManager.instance.NoticeModelList = null;
        }
        #endregion 
        #region 一次性显示所有的用户通告公告
        /// <summary>
        /// Sets ISSHOW to '1' on all of the user's notices whose popupType is '0', across every
        /// taxpayer ID and regardless of read state or expiry. IsRead is left unchanged.
        /// </summary>
        public void SetIsShow(string userid)
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            List<IDataParameter> paramsList = new List<IDataParameter>();
            paramsList.Add(new SQLiteParameter("USERID", userid));
            string strSql = "update notice  set ISSHOW ='1'  where  USERID=@USERID and popupType='0'";
            dal.ExecuteNonQuery(strSql, paramsList.ToArray());
        }
        #endregion
        /// <summary>
        /// 获取指定类型未读公告信息
        /// </summary>
        /// <returns>未读公告信息列表</returns>
        public List<NoticeModel> UnreadNotice(int flagType,string userid,string nsrsbh)
        {
            // Loads every effective notice of the user and taxpayer, then filters in memory: first
            // to INFOTYPE equal to flagType, then to ISREAD false. A row with NULL IsRead keeps
            // the model's default ISREAD and is judged by that value, whereas the SQL IsRead!=1
            // used elsewhere would drop it. The query has no ORDER BY, so the order is whatever
            // SQLite returns.
            List<NoticeModel> noticeList = new List<NoticeModel>();
            string strSql = "select * from notice where  USERID=@USERID and taxID=@taxID and EFFECTIVE_DATE>datetime('now') ";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms);

            if (ds.Tables[0].Rows.Count == 0)
                return noticeList;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                NoticeModel notice = new NoticeModel();
                // The mapping is the same as in GetNoticeList.
                notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                    notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString()=="1"?true:false;
                if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                    notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                if(ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString()!="")notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
             
                   
                    notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                    notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();
                    notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();

                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
            
                    notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                    if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                    {
                        byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                        notice.CONTENT =System.Text.Encoding.UTF8.GetString(content);
                    }
                    notice.ISFORCE =ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                    notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                    notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                    notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();
               
                    if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                    if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                    noticeList.Add(notice);
                }
                // A row whose INFOTYPE was NULL keeps the model's default INFOTYPE, so it passes
                // this filter only when flagType equals that default.
                noticeList = noticeList.Where(o => o.INFOTYPE == flagType).ToList();
            
            if (noticeList != null && noticeList.Count > 0)
                noticeList = noticeList.Where(o => o.ISREAD == false).ToList();
            return noticeList;
        }

        /// <summary>
        /// 返回指定公告中UPDATE_DATE最大值
        /// </summary>
        /// <param name="flagType"></param>
        /// <returns></returns>
        public string GetNoticeMaxTime(int flagType, string userid, string nsrsbh)
        {
            //获取指定公告中UPDATE_DATE最大值
            string strSql = string.Format("select MAX(UPDATE_DATE) from notice where INFOTYPE={0} and USERID=@USERID and taxID=@taxID", flagType);
            // flagType is formatted into the SQL as an int. There is no EFFECTIVE_DATE condition,
            // so expired notices also count toward the maximum. With no matching rows, MAX still
            // returns one row whose value is NULL, which arrives here as DBNull.
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(strSql, parms);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                //object第一个值，检测为数据库空时的是DBNull类型值 
                object o_first = ds.Tables[0].Rows[0][0];
                if (o_first.GetType() != typeof(DBNull))
                {
                    // The stored UPDATE_DATE text is returned as it is, in whatever format it was
                    // saved.
                    string returnday = o_first.ToString();
                    //当数据库表为空时返回昨天时间
                    if (string.IsNullOrEmpty(returnday))
                    {
                        // The stored maximum is an empty string here. The fallback is the local
                        // time one day ago, formatted by DateTime.ToString with the current
                        // culture, so its format can differ from the stored values.
                        DateTime nowDay = DateTime.Now;
                        nowDay = nowDay.AddDays(-1);
                        return nowDay.ToString();
                    }
                    else
                    {
                        return returnday;
                    }
                }
            }
            //当数据库连接不成功的时候返回昨天时间
            DateTime _nowDay = DateTime.Now;
            // This point is also reached when MAX finds no matching rows, because that value is
            // DBNull. Example: a user with no notices of the requested type gets the time one day
            // ago.
            _nowDay = _nowDay.AddDays(-1);

            return _nowDay.ToString();          
        }
        #endregion
        #region 提示信息
        /// <summary>
        /// 获取重要通知
        /// </summary>
        /// <param name="userType"></param>
        /// <param name="userId"></param>
        /// <param name="orgId"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        public NoticeModelResult GetImportantNoticeList(string userType, string userId, string orgId, string ip)
        {
            // Sends the DALMEVIA_iManager sub-software version as clientVersion, together with the
            // other arguments, as a GET query string to the URL keyed doNoticeBusinessUrl.
            string version = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager").subVersion;//客户端版本号，微服务网关用来判断调用那个组件里面的接口
            string param = "userType=" + userType + "&userId=" + userId + "&orgId=" + orgId + "&ip=" + ip + "&clientVersion=" + version;
            // Newtonsoft returns null for an empty reply, so callers may receive a null
            // NoticeModelResult.
            NoticeModelResult noticeModelResult = JsonConvert.DeserializeObject<NoticeModelResult>(NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("doNoticeBusinessUrl"), param));
            return noticeModelResult;
        }

        /// <summary>
        /// 获取系统通告列表
        /// </summary>
        /// <param name="userType">用户类型</param>
        /// <param name="userId">用户Id</param>
        /// <param name="orgId">税局ID</param>
        /// <param name="ip">IP地址</param>
        /// <param name="infoType">消息类型</param>
        /// <returns>列表</returns>
        public List<NoticeInfo> GetNoticeList(string userType, string userId, string orgId, string ip, string infoType, string lastTime, out string msgStr)
        {
            // Requests historical notices through RequestDataHelper's getHisNotice, passing
            // lastTime along. clientVersion is a fixed literal here, while SetReadNew sends the
            // value from AppBLL.GetMainAppVersionNew.
            var param = new
            {
                userType = userType,
                userID = userId,
                orgID = orgId,
                ip = ip,
                clientVersion = "1.4",
                infoType = infoType,
                lastTime = lastTime
            };
            //网络超时时间20s
            ReturnDataModel returnDataModel = RequestDataHelper.RequestData("getHisNotice", param, 20*1000);
            // msgStr is set to "" first so the out parameter always has a value. It is filled only
            // when the return code is not "0000".
            msgStr = "";
            if (returnDataModel.returnCode == "0000")
            {
                // Empty content, content that deserializes to null, and an empty array all lead to
                // the null return below.
                if (!string.IsNullOrEmpty(returnDataModel.content))
                {
                    List<NoticeInfo> noticeInfoList =
                        JsonConvert.DeserializeObject<List<NoticeInfo>>(returnDataModel.content);
                    if (noticeInfoList != null && noticeInfoList.Count > 0)
                    {
                        return noticeInfoList;
                    }
                }
            }
            else
            {
                msgStr = returnDataModel.returnMsg;
            }
            // Null is returned both on failure and on success with no notices. An empty msgStr
            // tells the caller it was the second case.
            return null;
        }
        /// <summary>
        /// 修改阅读状态
        /// </summary>
        /// <param name="userName">用户id</param>
        /// <param name="noticeId">通知id</param>
        /// <param name="userId">用户id</param>
        /// <param name="userType">用户类型</param>
        /// <param name="orgId">机构id</param>
        /// <param name="ip">IP</param>
        /// <returns>成功返回串成功</returns>
        public bool SetRead(string userName, string noticeId,string userId, string userType, string orgId, string ip)
        {
            // Reports a notice as read to the URL keyed UpLoadNotice with a GET query string built
            // from the arguments.
            string param = "userName=" + userName + "&noticeId=" + noticeId + "&userId=" + userId + "&userType=" + userType
                      + "&orgID=" + orgId + "&ip=" + ip;
            NoticeModelResult model = JsonConvert.DeserializeObject<NoticeModelResult>(NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("UpLoadNotice"), param));
            // Returns true only when SUCCESS is exactly the text "成功". Any other text, or a
            // missing SUCCESS field, gives false.
            if (model.SUCCESS != null)
            {
                if (model.SUCCESS.Equals("成功"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 修改阅读状态
        /// </summary>
        /// <param name="noticeId">通知id</param>
        /// <returns>成功返回串成功</returns>
        public bool SetReadNew(string userName, string noticeId, string userId, string userType, string orgId, string ip,string nsrsbh,out string msgStr)
        {
            // Reports the read state through RequestDataHelper's uploadNotice with a 5000 ms
            // timeout. Unlike SetRead, this also sends nsrsbh and the main application version.
            var param = new
            {
                userName = userName,
                noticeId = noticeId,
                nsrsbh = nsrsbh,
                orgID = orgId,
                userId = userId,
                userType = userType,
                ip = ip,
                clientVersion = DALMEVIA.VALMENO.BLL.Common.AppBLL.GetMainAppVersionNew()
            };
            // Returns true only for return code "0000". Any other code returns false and copies
            // the server's returnMsg into msgStr.
            ReturnDataModel returnDataModel = RequestDataHelper.RequestData("uploadNotice", param, 5000);
            msgStr = "";
            if (returnDataModel.returnCode == "0000")
            {
                return true;
            }
            else
            {
                msgStr = returnDataModel.returnMsg;
                return false;
            }
        }
        /// <summary>
        /// 业务消息最近十条
        /// </summary>
        /// <param name="userType"></param>
        /// <param name="userId"></param>
        /// <param name="orgId"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        public NoticeModelResult GetMessgeList(string userType, string userId, string orgId, string ip)
        {
            // Builds the same request as GetImportantNoticeList, but sends it to the URL keyed
            // doMessageNoticeBusinessURL.
            string version = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager").subVersion;//客户端版本号，微服务网关用来判断调用那个组件里面的接口
            string param = "userType=" + userType + "&userId=" + userId + "&orgId=" + orgId + "&ip=" + ip + "&clientVersion=" + version;
            NoticeModelResult noticeModelResult = JsonConvert.DeserializeObject<NoticeModelResult>(NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("doMessageNoticeBusinessURL"), param));
            return noticeModelResult;
        }

        #endregion

        /// <summary>
        /// 将选中的通告
        /// </summary>
        /// <param name="listNotice"></param>
        public void ReadedNoticeBath(List<NoticeEntity> listNotice)

        {



            // Marks each listed notice as read in one ExecuteSqlTran batch. It uses GUID-suffixed
            // keys as batchOperation does, so the SQL text can repeat without a duplicate-key
            // exception.
            Dictionary<string, IDataParameter[]> paramsList = new Dictionary<string, IDataParameter[]>();

            foreach (NoticeEntity item in listNotice)
            {
                List<IDataParameter> newModelList = new List<IDataParameter>();
                // The ID is bound with DbType.Guid, unlike the string-valued ID parameters used by
                // the other queries in this class.
                IDataParameter ID1 = new SQLiteParameter("ID", DbType.Guid);
                ID1.Value = item.ID;
                newModelList.Add(ID1);
                // The update filters on ID alone, not on user or taxpayer, and leaves ISSHOW
                // untouched.
                string keyString = @"update   [Notice] set IsRead=1  where ID=@ID";
                keyString = keyString + Guid.NewGuid();
                paramsList.Add(keyString, newModelList.ToArray());
            }
            // An empty listNotice passes an empty dictionary.
            GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(paramsList);
              
        }

        #region 博闻
        /// <summary>
        /// 系统通告获取最近三条
        /// </summary>
        /// <returns></returns>
        public List<NoticeModel> GetTop10Notice(string userid,string nsrsbh)
        {
            List<NoticeModel> noticeList = new List<NoticeModel>();
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // limit 0,3 means offset 0 and at most three rows. Only effective INFOTYPE 0 notices
            // of the user and taxpayer are considered, newest UPDATE_DATE first.
            string sSql = "select  * from notice where  USERID=@USERID and INFOTYPE=0 and taxID=@taxID and EFFECTIVE_DATE>datetime('now') order by UPDATE_DATE  desc  limit 0,3";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = dal.Query(sSql, parms);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    NoticeModel notice = new NoticeModel();
                    // The mapping is the same as in GetNoticeList.
                    notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                    if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                    if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                    if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                    if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                    if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                        notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString() == "1" ? true : false;
                    if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                        notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                    notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                    if (ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString() != "") notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
             
                   
                    notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                    notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();
                    notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();

                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
            
                    notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                    if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                    {
                        byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                        notice.CONTENT = System.Text.Encoding.UTF8.GetString(content);
                    }
                    notice.ISFORCE = ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                    notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                    notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                    notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();
               
                    if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                    if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                    noticeList.Add(notice);
                }
            }
            return noticeList;
        }

        /// <summary>
        /// 业务消息获取最近三条
        /// </summary>
        /// <returns></returns>
        public List<NoticeModel> GetTop10Message(string userid,string nsrsbh)
        {
            List<NoticeModel> noticeList = new List<NoticeModel>();
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // This query is the same as in GetTop10Notice but selects INFOTYPE 2, again at most
            // three effective rows, newest first.
            string sSql = "select  * from notice where  USERID=@USERID and INFOTYPE=2 and taxID=@taxID and EFFECTIVE_DATE>datetime('now')  order by UPDATE_DATE  desc  limit 0,3";
            IDataParameter[] parms = { new SQLiteParameter("@USERID", userid ?? ""), new SQLiteParameter("@taxID", nsrsbh ?? "") };
            DataSet ds = dal.Query(sSql, parms);
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    NoticeModel notice = new NoticeModel();
                    // The mapping is the same as in GetNoticeList.
                    notice.ID = ds.Tables[0].Rows[i]["ID"].ToString();
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UPDATE_PERSON"].ToString();
                    if (ds.Tables[0].Rows[i]["windowTitle"].ToString() != "") notice.windowTitle = ds.Tables[0].Rows[i]["windowTitle"].ToString();
                    if (ds.Tables[0].Rows[i]["windowUrl"].ToString() != "") notice.windowUrl = ds.Tables[0].Rows[i]["windowUrl"].ToString();
                    if (ds.Tables[0].Rows[i]["windowWay"].ToString() != "") notice.windowWay = ds.Tables[0].Rows[i]["windowWay"].ToString();
                    if (ds.Tables[0].Rows[i]["summaryHtml"].ToString() != "") notice.summaryHtml = ds.Tables[0].Rows[i]["summaryHtml"].ToString();
                    if (ds.Tables[0].Rows[i]["IsRead"].ToString() != "")
                        notice.ISREAD = ds.Tables[0].Rows[i]["IsRead"].ToString()=="1"?true:false;
                    if (ds.Tables[0].Rows[i]["INFOTYPE"].ToString() != "")
                        notice.INFOTYPE = int.Parse(ds.Tables[0].Rows[i]["INFOTYPE"].ToString());
                    notice.TAXID = ds.Tables[0].Rows[i]["taxID"].ToString();
                    if(ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString()!="")notice.UPDATE_STATE = ds.Tables[0].Rows[i]["UPDATE_STATE"].ToString();
             
                    notice.SUMMARY = ds.Tables[0].Rows[i]["SUMMARY"].ToString();
                    notice.ISSHOW = ds.Tables[0].Rows[i]["ISSHOW"].ToString();
                    notice.popupType = ds.Tables[0].Rows[i]["popupType"].ToString();

                    notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateUser"].ToString();
            
                    notice.TITLE = ds.Tables[0].Rows[i]["TITLE"].ToString();
                
                    notice.UPDATE_PERSON = ds.Tables[0].Rows[i]["UpdateUser"].ToString();
                    if (ds.Tables[0].Rows[i]["CreateTime"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CreateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["UpdateTime"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UpdateTime"].ToString();
                    if (ds.Tables[0].Rows[i]["CONTENT"].ToString() != "")
                    {
                        byte[] content = (byte[])ds.Tables[0].Rows[i]["CONTENT"];
                        notice.CONTENT =System.Text.Encoding.UTF8.GetString(content);
                    }
                    notice.ISFORCE =ds.Tables[0].Rows[i]["ISFORCE"].ToString();
                    notice.YXBZ = ds.Tables[0].Rows[i]["YXBZ"].ToString();
                    notice.AREA_CODE = ds.Tables[0].Rows[i]["AREA_CODE"].ToString();
                    notice.CREATE_PERSON = ds.Tables[0].Rows[i]["CREATE_PERSON"].ToString();
               
                    if (ds.Tables[0].Rows[i]["CREATE_DATE"].ToString() != "")
                        notice.CREATE_DATE = ds.Tables[0].Rows[i]["CREATE_DATE"].ToString();
                    if (ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString() != "")
                        notice.UPDATE_DATE = ds.Tables[0].Rows[i]["UPDATE_DATE"].ToString();
                    noticeList.Add(notice);
                }
            }
            return noticeList;
        }
        #endregion
    }
}
