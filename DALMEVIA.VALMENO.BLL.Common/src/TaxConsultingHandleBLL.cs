/*
 * Unwraps the tax-information and tax-label responses from MainWinBLL into plain lists and a
 * success flag, logging each failure case. The column list comes from the local SQLite copy by
 * default and from the server when ismor is true. The label list is flattened from the per-column
 * labels. When no column carries any labels, it falls back to one label per column. For the list
 * methods, null means no response or no data, while an empty list means the server reported
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class TaxConsultingHandleBLL
    {
        /// <summary>
        /// 获取财税资讯栏目列表
        /// </summary>
        /// <param name="ismor">是否查看更多</param>
        public static List<TaxColumn> GetTaxConsultingColumnList(bool ismor = false)
        {
            List<TaxColumn> results = new List<TaxColumn>();
            try
            {
                // The local copy is always read first; when ismor is true, the online response
                // replaces it.
                TaxConsultingInfoModel taxConsultingInfo = MainWinBLL.GetLocalTaxConsultingInfo();
                if (ismor)
                    taxConsultingInfo = MainWinBLL.GetTaxConsultingInfo();

                // Only the online call can yield null here, because the local read always returns
                // a model.
                if (taxConsultingInfo == null)
                {
                    LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".GetTaxConsultingColumnList方法中：获取的财税资讯信息实体为空，原因可能是服务端返回的数据源格式不正确或数据源为空");                    
                    return null;
                }
                if (!string.IsNullOrEmpty(taxConsultingInfo.SUCCESS))
                {
                    if (taxConsultingInfo.data == null)
                    {
                        LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".GetTaxConsultingColumnList方法中：获取财税资讯的栏目列表实体为空，原因可能是服务端返回的数据源格式不正确或数据源为空");                        
                        return null;
                    }

                    // Columns are returned as delivered, with their information items already
                    // attached.
                    results = taxConsultingInfo.data;

                }
                else
                {
                    LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".GetTaxConsultingColumnList方法中：获取财税资讯信息失败，原因：" + taxConsultingInfo.ERROR);   
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return results;
        }

        /// <summary>
        /// 点击咨询后增加浏览次数
        /// </summary>
        /// <param name="id">咨询信息的Id</param>
        public static void InformationClickAmountById(string id)
        {
            // Delegates to MainWinBLL, which sends the click and ignores the reply.
            MainWinBLL.InformationClickAmountById(id);
        }

        /// <summary>
        /// 获取财税资讯标签列表
        /// </summary>
        public static List<TaxLabel> GetTaxConsultingLabelList()
        {
            // Starts empty, so a reported failure returns an empty list rather than null.
            List<TaxLabel> results = new List<TaxLabel>();
            try
            {
                TaxConsultingLabelModel taxConsultingLabelInfo = MainWinBLL.GetTaxConsultingLabelInfo();
                if (taxConsultingLabelInfo == null)
                {
                    LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".GetTaxConsultingLabelList方法中： 获取的财税资讯标签信息实体为空，原因可能是服务端返回的数据源格式不正确或标签数据源为空。");
                    return null;
                }
                if (!string.IsNullOrEmpty(taxConsultingLabelInfo.SUCCESS))
                {
                    if (taxConsultingLabelInfo.data != null)
                    {
                        // Flattening or fallback happens in GetTaxLabelList.
                        results = GetTaxLabelList(taxConsultingLabelInfo.data);
                    }
                    else
                    {
                        LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".GetTaxConsultingLabelList方法中：获取带有下属标签的栏目列表实体为空，原因可能是服务端返回的数据源格式不正确或栏目数据源为空");
                        return null;
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".GetTaxConsultingLabelList方法中：获取财税资讯标签信息失败，原因：" + taxConsultingLabelInfo.ERROR);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return results;
        }
        /// <summary>
        /// 栏目标签集合展开
        /// </summary>
        private static List<TaxLabel> GetTaxLabelList(List<TaxLableColumn> data)
        {
            // Concatenates each column's data labels in order and skips columns whose data is
            // null; for example, columns holding 2 and 3 labels give 5.
            List<TaxLabel> list = new List<TaxLabel>();
            foreach (var item in data)
            {
                List<TaxLabel> lables = item.data;
                if (lables != null)
                {
                    lables.ForEach(label =>
                    {
                        list.Add(label);
                    });
                }
            }
            // If no column contributed a label, because each data list was null or empty, the
            // columns themselves become the labels.
            if (list.Count <= 0)
            {
                list = TaxLableColumnToTaxLabel(data);
            }
            return list;
        }
        /// <summary>
        /// Maps each column to one TaxLabel, using the column name as label and copying the
        /// column's isChecked flag.
        /// </summary>
        private static List<TaxLabel> TaxLableColumnToTaxLabel(List<TaxLableColumn> data)
        {
            List<TaxLabel> list = new List<TaxLabel>();
            foreach (TaxLableColumn item in data)
            {
                TaxLabel label = new TaxLabel
                {
                    isChecked = item.isChecked,
                    label = item.columnName
                };
                list.Add(label);
            }
            return list;
        }

        /// <summary>
        /// 修改定制的财税资讯信息
        /// </summary>
        public static bool UpdateTaxLabels(string labels)
        {
            try
            {
                // Receives null, with no request sent, when nobody is logged in, so the method
                // returns false in that case.
                JsonResultModel jsonResultInfo = MainWinBLL.CustomTaxLabels(labels);

                if (jsonResultInfo == null)
                {
                    LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".UpdateTaxLabels方法中：定制财税资讯标签的响应结果实体为空，原因可能是服务端返回的数据源格式不正确或响应结果数据源为空。");
                    return false;
                }
                // A non-empty SUCCESS is the only condition for returning true.
                if (!string.IsNullOrEmpty(jsonResultInfo.SUCCESS))
                {                    
                    return true;
                }
                else
                {
                    LogHelper.WriteLog(typeof(TaxConsultingHandleBLL).ToString() + ".UpdateTaxLabels方法中：财税资讯标签定制失败，原因：" + jsonResultInfo.ERROR);   
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
