/*
 * Turns the server's common-problem responses into plain results for callers. Each public method
 * asks MainPageBLL for the wrapped response model and then unwraps its data. A missing response,
 * or a successful response without data, is logged and yields null. A response with an empty
 * SUCCESS is logged with its ERROR text and yields the default value the method created at its
 * start. Nothing is cached between calls, and every call goes through MainPageBLL's network
 * request.
 */
using System;
using System.Collections.Generic;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class CommonProblemHandleBLL
    {
        /// <summary>
        /// 获取常见问题列表
        /// 参数：keyWords 关键字（为空或null则获取所有）
        /// </summary>
        public static List<Problem> GetCommonProblemList(string keyWords)
        {
            // Starts as an empty list, so a reported failure (empty SUCCESS) returns an empty list
            // rather than null; callers must handle both null and empty.
            List<Problem> results = new List<Problem>();
            try
            {
                // keyWords goes into the request URL as given; the area code is chosen inside
                // MainPageBLL from the login state.
                CommonProblemModel commonProblemInfo = MainPageBLL.GetCommonProblemInfo(keyWords);
                if (commonProblemInfo == null)
                {
                    LogHelper.WriteLog(typeof(CommonProblemHandleBLL).ToString()  + ".GetCommonProblemList方法中：获取的常见问题信息实体为空，原因可能是服务端返回的数据源格式不正确或数据源为空");                    
                    return null;
                }
                // A non-empty SUCCESS string marks success; its text is not otherwise inspected.
                if (!string.IsNullOrEmpty(commonProblemInfo.SUCCESS))
                {
                    if (commonProblemInfo.data == null)
                    {
                        LogHelper.WriteLog(typeof(CommonProblemHandleBLL).ToString() + ".GetCommonProblemList方法中：获取的常见问题列表为空，原因可能是服务端返回的数据源格式不正确或数据源为空");                        
                        return null;
                    }

                    results = commonProblemInfo.data;

                }
                else
                {
                    LogHelper.WriteLog(typeof(CommonProblemHandleBLL).ToString() + ".GetCommonProblemList方法中：获取常见问题信息失败，原因：" + commonProblemInfo.ERROR);   
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return results;
        } 

        /// <summary>
        /// 获取常见问题详情信息
        /// 参数：id 常见问题ID
        /// </summary>
        public static ProblemDetail GetCommonProblemDetail(string id)
        {
            // A blank ProblemDetail is what the caller gets when the server reports failure, as
            // opposed to null for a missing response or missing data.
            ProblemDetail data = new ProblemDetail();
            try
            {
                // The id is passed to MainPageBLL, which sends it as a form-urlencoded parameter.
                CommonProblemDetailModel commonProblemDetailInfo = MainPageBLL.GetCommonProblemDetailInfo(id);
                if (commonProblemDetailInfo == null)
                {
                    LogHelper.WriteLog(typeof(CommonProblemHandleBLL).ToString() + ".GetCommonProblemDetail方法中：获取的常见问题详情信息实体为空，原因可能是服务端返回的数据源格式不正确或数据源为空");                    
                    return null;
                }
                if (!string.IsNullOrEmpty(commonProblemDetailInfo.SUCCESS))
                {
                    if (commonProblemDetailInfo.data == null)
                    {
                        LogHelper.WriteLog(typeof(CommonProblemHandleBLL).ToString() + ".GetCommonProblemDetail方法中：获取的常见问题详情实体为空，原因可能是服务端返回的数据源格式不正确或数据源为空"); 
                        return null;
                    }
                    data = commonProblemDetailInfo.data;
                }
                else
                {
                    LogHelper.WriteLog(typeof(CommonProblemHandleBLL).ToString() + ".GetCommonProblemDetail方法中：获取常见问题详情信息失败，原因：" + commonProblemDetailInfo.ERROR);   
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return data;
        } 
    }
}
