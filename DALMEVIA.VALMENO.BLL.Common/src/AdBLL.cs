/*
 * Fetches advertisement records from the server, keeps a per-user copy in a local SQLite table,
 * reads that copy back and switches which home-page ad grid is visible. GetAd returns the server's
 * list or null. AddAdInfo replaces a user's stored rows with a given list by passing a delete and
 * the inserts together to ExecuteSqlTran. GetLocalAd reads those rows ordered by SORT. The public
 * fields hold state for the rotating home-page display, and ShowPageAd reads only the grid list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework.ClassLib;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Data;
using System.Data.SQLite;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class AdBLL
    {
        //首页广告的图片列表
        public List<Grid> homePageAdList = new List<Grid>();
        //轮播间隔时间（单位：秒）
        public int intervalTime = 4;

        //当前广告索引
        public int curPageIndex = 0;
        /// <summary>
        /// 获取广告
        /// </summary>
        /// <param name="orgID">单位ID</param>
        /// <param name="uid">用户ID</param>
        /// <returns></returns>
        public List<ADInfo> GetAd(string orgID, string uid)
        {
            string paramData = "orgId=" + orgID + "&userId=" + uid;
            string json = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("getAdUrl"), paramData);
            // A null or empty response gives a null result, which is treated as a failure below.
            ADInfoResult adInfoResult = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ADInfoResult>(json);
            // Only a response whose SUCCESS field equals "成功" yields the ads list; a missing or
            // different status gives null.
            if (adInfoResult != null && adInfoResult.SUCCESS != null && adInfoResult.SUCCESS.Equals("成功"))
            {
                return adInfoResult.ads;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 添加广告信息
        /// </summary>
        /// <param name="adList"></param>
        public void AddAdInfo(string userid, List<ADInfo> adList)
        {
            // Each key is a SQL statement and each value holds its parameters, all handed over in
            // one call at the end.
            Dictionary<string, IDataParameter[]> dicSql = new Dictionary<string, IDataParameter[]>();

            //删除广告
            try
            {
                List<IDataParameter> lstParam = new List<IDataParameter>();

                IDataParameter param1 = new SQLiteParameter("USERID", System.Data.DbType.String);
                param1.Value = userid;
                lstParam.Add(param1);

                string deleteSql = @"DELETE from [Advertisement] where USERID=@USERID";
                // The SQL text is used as a dictionary key, so a fresh GUID keeps every key
                // distinct; Add would throw on a repeated insert statement.
                deleteSql += Guid.NewGuid();
                dicSql.Add(deleteSql, lstParam.ToArray());

                // A null or empty list still runs the delete, leaving the user with no stored ads.
                if (adList != null && adList.Count > 0)
                {
                    foreach (ADInfo itr in adList)
                    {
                        List<SQLiteParameter> lstPa = new List<SQLiteParameter>();

                        lstPa.Add(new SQLiteParameter("@ID", itr.id));
                        lstPa.Add(new SQLiteParameter("@USERID", userid));
                        lstPa.Add(new SQLiteParameter("@TITLE", itr.title));
                        // The ad type column is always stored as an empty string, whatever the
                        // server sent.
                        lstPa.Add(new SQLiteParameter("@ADTYPE", ""));
                        lstPa.Add(new SQLiteParameter("@YXBZ", itr.yxbz));//有效标志
                        lstPa.Add(new SQLiteParameter("@SORT", itr.sort));
                        lstPa.Add(new SQLiteParameter("@JUMPTYPE", itr.JUMPTYPE));//跳转类型
                        lstPa.Add(new SQLiteParameter("@JUMPADDRESS", itr.JUMPADDRESS));
                        lstPa.Add(new SQLiteParameter("@NOTE", itr.NOTE));//备注
                        lstPa.Add(new SQLiteParameter("@JUMPPARAM", itr.JUMPPARAM));//跳转参数
                        lstPa.Add(new SQLiteParameter("@IMGURL", itr.IMGURL));

                        string sql = @"INSERT INTO Advertisement ( USERID ,ID ,TITLE ,ADTYPE ,YXBZ ,SORT ,JUMPTYPE ,JUMPADDRESS,NOTE,JUMPPARAM,IMGURL) VALUES (@USERID,@ID,@TITLE,@ADTYPE,@YXBZ,@SORT,@JUMPTYPE,@JUMPADDRESS,@NOTE,@JUMPPARAM,@IMGURL)";
                        sql += Guid.NewGuid();
                        dicSql.Add(sql, lstPa.ToArray());
                    }

                }

                // The delete was added first, so it comes before the inserts in the batch.
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(dicSql);
            }
            catch (Exception ex)
            {
                // Any failure, including a duplicate key, is logged and swallowed, so callers get
                // no signal.
                LogHelper.ErrorLog("添加广告信息", ex);
            }
        }

        /// <summary>
        /// 获取本地广告信息
        /// </summary>
        public List<ADInfo> GetLocalAd(string uid)
        {
            List<ADInfo> list = new List<ADInfo>();
            // Null becomes an empty string, and each single quote is doubled so the value stays
            // inside the quoted literal.
            string safeUid = (uid ?? string.Empty).Replace("'", "''");
            list = EntityOperationHelper.PutAll<ADInfo>(GlobalManager.instance.GetLocalDAL().Query(string.Format("select * from Advertisement where USERID='{0}' order by SORT", safeUid))).ToList();
            return list;
        }


        /// <summary>
        /// 显示广告
        /// </summary>
        public void ShowPageAd(int index)
        {
            // Exactly the grid at index is shown. With three grids and index 1, grids 0 and 2
            // become Hidden and grid 1 Visible. An out-of-range index hides all of them. Hidden
            // still reserves layout space.
            for (int i = 0; i < homePageAdList.Count; i++)
            {
                if (i != index)
                {
                    homePageAdList[i].Visibility = Visibility.Hidden;
                }
                else
                {
                    homePageAdList[i].Visibility = Visibility.Visible;
                }
            }
        }
    }
}
