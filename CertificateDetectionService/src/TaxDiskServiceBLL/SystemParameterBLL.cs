/*
 * Looks up a system parameter in the local database by key, using the same query-and-map path as
 * the other business classes here.
 */
using System;
using System.Data;
using System.Linq;

using DALMEVIA.DAL;
using DALMEVIA.VALMENO.Framework;

namespace CertificateDetectionService.TaxDiskServiceBLL
{
    /// <summary>
    /// 系统参数表
    /// </summary>
    public class SystemParameterBLL
    {
        public Model.SystemParameterModel GetSystemParameterByKey(string key)
        {
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // CREATEDATE desc puts the newest row first, and DataSetToEntity maps only the first
            // row, so the latest entry for a repeated key wins. It returns null when the key is
            // absent.
            string sql = string.Format(@"select * from SYSTEMPARAMETER where P_KEY='{0}' order by CREATEDATE desc", EscapeSqlValue(key));
            DataSet ds = dal.Query(sql);
            return Common.EntityOperation.DataSetToEntity<Model.SystemParameterModel>(ds, 0);
        }

        private static string EscapeSqlValue(string value)
        {
            // A key such as O'Brien becomes O''Brien and stays inside the quoted literal. A null
            // key passes through, and string.Format renders it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
