/*
 * Reads and changes tax disc records from two sources. GetTaxDiscByDiscId(discId, narsbh) and
 * DelTaxDiscByDiscNo call the remote server with HTTP GET at URLs resolved through GlobalManager.
 * The other methods use the local database connection obtained when the instance is constructed.
 * Local lookups build SQL text with doubled single quotes and map the first row through
 * EntityOperation. The password update uses SQLite parameters instead.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

using DALMEVIA.DAL;
using DALMEVIA.VALMENO.Framework;

using CertificateDetectionService.Model;
using CertificateDetectionService.Common;

namespace CertificateDetectionService.TaxDiskServiceBLL
{
    public class TaxDiscBLL
    {
        /// <summary>
        /// Fetched once per instance in the constructor and used by the local queries and the
        /// update.
        /// </summary>
        private IDAL dal;
        public TaxDiscBLL()
        {
            dal = GlobalManager.instance.GetLocalDAL();
        }
        /// <summary>
        /// 从线上获取税控信息
        /// </summary>
        /// <param name="discId">税盘Id</param>
        /// <param name="narsbh">纳税人识别号</param>
        /// <returns>TaxdiscModel</returns>
        public TaxdiscModel GetTaxDiscByDiscId(string discId, string narsbh)
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // The two values are appended to the query string as given, with discId sent under the
            // name taxpayerId.
            string reqArgs = @"taxpayerId=" + discId + @"&narsbh=" + narsbh;
            string str = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl(Constant.NET_CONFIG_GET_ONE), reqArgs);
            TaxdiscModelInfoResult taxdiscModelInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<TaxdiscModelInfoResult>(str);
            if (taxdiscModelInfo == null || taxdiscModelInfo.SUCCESS == null) { //如果SUCCESS为空则代表无法连接服务器
                return null;
            }
            // Only the exact lower-case string "true" returns data. "True" or "false" both give
            // null, the same result as a failed connection.
            if (!string.IsNullOrEmpty(taxdiscModelInfo.SUCCESS) && taxdiscModelInfo.SUCCESS.Equals(@"true"))
            {
                return taxdiscModelInfo.data;
            }
            return null;
        }



        /// <summary>
        /// 根据TaxpayerId获取TaxdiscModel
        /// </summary>
        public TaxdiscModel GetTaxDiscByDiscId(string discId)
        {
            // Matches on TaxpayerId even though the parameter is named discId. It returns null
            // when no row matches.
            string sql = string.Format(@"select * from taxdisc where TaxpayerId ='{0}' ", EscapeSqlValue(discId));

            DataSet ds = dal.Query(sql);
            return Common.EntityOperation.DataSetToEntity<TaxdiscModel>(ds, 0);

        }
        /// <summary>
        /// 根据纳税人编号，盘号和盘类型查询税控数据
        /// </summary>
        public TaxdiscModel GetTaxDiscByDiscIdAndDisIdAndDiscType(string taxpayerId, string discId, string discType)
        {
            // Sorting by updatedate desc with limit 1 picks the most recently updated record that
            // matches all three values.
            string sql = string.Format(@"select * from taxdisc where TaxpayerId ='{0}' and identifying = '{1}' 
                            and DiskType='{2}'order by updatedate desc limit 1 ", EscapeSqlValue(taxpayerId), EscapeSqlValue(discId), EscapeSqlValue(discType));

            DataSet ds = dal.Query(sql);
            return Common.EntityOperation.DataSetToEntity<TaxdiscModel>(ds, 0);

        }

        /// <summary>
        /// 更新设备密码
        /// </summary>
        /// <param name="pwd">密码</param>
        /// <param name="taxpayerNo">纳税人识别号</param>
        /// <returns>true更新成功，false失败</returns>
        public bool UpdateTaxdiscPwd(string pwd, string taxpayerNo)
        {
            StringBuilder sb = new StringBuilder();
            // Besides the password, the update stamps updatedate with SQLite's current UTC time
            // and resets isuploaded to 0.
            sb.Append("update taxdisc set pwd = @pwd,updatedate = datetime(),isuploaded = 0 ");
            // The subquery turns the narsbh into a taxpayerid. If no taxpayer matches, it yields
            // NULL, no row compares equal, and the method returns false.
            sb.Append(" where taxpayerid = (select p.taxpayerid from taxpayer p where p.narsbh = @narsbh) ");

            // Declared sizes are 20 for the password and 32 for the narsbh.
            SQLiteParameter[] parms = {
                new SQLiteParameter("@pwd",System.Data.DbType.String,20),
                new SQLiteParameter("@narsbh",System.Data.DbType.String,32),
            };
            parms[0].Value = pwd;
            parms[1].Value = taxpayerNo;

            int n = dal.ExecuteNonQuery(sb.ToString(), parms);
            // Returns true when one or more rows were updated; several discs of the same taxpayer
            // would all be changed.
            if (n > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 根据纳税人识别号删除税盘信息
        /// </summary>
        public bool DelTaxDiscByDiscNo(string discId, string narsbh)
        {
            string reqArgs = @"taxpayerId=" + discId + @"&narsbh=" + narsbh;
            string str = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl(Constant.NET_CONFIG_DELETE_ONE), reqArgs);
            // Any response text containing the substring "true" counts as a successful delete.
            if (str.Contains(@"true"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doubles single quotes so a value cannot end the SQL string literal early; null passes
        /// through unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
