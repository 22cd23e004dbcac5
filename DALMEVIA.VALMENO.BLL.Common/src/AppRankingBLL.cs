/*
 * Fetches the organization's download and recommendation rankings from AppBLL and prepares each
 * entry for display. Both public methods pass the logged-in user's ORGID and return null after
 * logging on any exception or null result. Otherwise they walk the returned list in place: a
 * product with no icon gets the local default logo path, and every product gets IsSetuped from a
 * lookup among the installed apps held in memory. Null entries are logged and left in the list.
 */
using System;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 应用排行榜业务处理类
    /// </summary>
    public class AppRankingBLL
    {
        /// <summary>
        /// 设置产品安装状态
        /// </summary>
        static void SetAppSetupStatus(Product product)
        {
            try
            {
                // IsSetuped is only written when the installed-app cache AppBLL.MyAppInfoList is
                // loaded; otherwise the product keeps its current value, so a missing cache never
                // marks an installed app as uninstalled.
                if (AppBLL.MyAppInfoList != null)
                {
                    if (AppBLLNew.GetMyAppFullInfo_Memory(product.productId) != null)
                    {
                        product.IsSetuped = true;
                    }
                    else
                    {
                        product.IsSetuped = false;
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(AppRankingBLL).ToString() + ".SetAppSetupStatus中，AppBLL.MyAppInfoList缓存值为空！");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one bad product does not stop the callers'
                // loops.
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".SetAppSetupStatus", ex);
            }
        }

        /// <summary>
        /// 获取应用默认的LOGO
        /// </summary>
        static string GetAppDefalutLogoPath()
        {
            try
            {
                // Resolved against the application base directory, so the result does not depend
                // on the process's working directory.
                string strPath = AppDomain.CurrentDomain.BaseDirectory + "Resource\\applogo\\default.png";
                if (System.IO.File.Exists(strPath))
                {
                    return strPath;
                }
                else
                {
                    LogHelper.WriteLog(strPath + "，这个路径不存在！");
                    // Callers store this null as the icon, so an entry can still end up without an
                    // icon when the default file is missing.
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".GetAppDefalutLogoPath", ex);
                return null;
            }
        }

        /// <summary>
        /// 下载量排行榜
        /// </summary>
        public static AppDownloadRankingModel GetAppDownloadRankingInfo()
        {
            AppDownloadRankingModel retInfo = null;
            try
            {
                // A null loginReturnInfo throws here and falls into the general catch, giving null
                // just like a network failure.
                retInfo = AppBLL.GetAppDownloadRankingInfo(UserAndSoftInfo.loginReturnInfo.ORGID);
            }
            catch (System.Net.WebException ex)
            {
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".GetAppDownloadRankingInfo", ex);
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".GetAppDownloadRankingInfo", ex);
                return null;
            }

            if (retInfo == null)
            {
                LogHelper.WriteLog(typeof(AppRankingBLL).ToString() + ".GetAppDownloadRankingInfo方法中，获取到的产品下载排名信息为空！"); 
            }
            else
            {
                // A result whose list is null is returned unchanged, without logging.
                if (retInfo.list != null)
                {
                    // The icon fallback runs before the install status is set, and a failure on
                    // one product does not affect the others.
                    retInfo.list.ForEach((item) =>
                    {
                        if (item != null && item.product != null)
                        {
                            if (string.IsNullOrEmpty(item.product.productIcon))
                            {
                                LogHelper.WriteLog("服务端提供的" + item.product + "应用的WEB图标路径为空");
                                item.product.productIcon = GetAppDefalutLogoPath();
                            }
                            SetAppSetupStatus(item.product);
                        }
                        else
                        {
                            LogHelper.WriteLog(typeof(AppRankingBLL).ToString() + ".GetAppDownloadRankingInfo方法中,item的值或item.product的值为空");
                        }
                    });
                }
            }
            return retInfo;
        }

        /// <summary>
        /// 推荐量排行榜
        /// </summary>
        public static AppRecommendRankingModel GetAppRecommendRankingInfo()
        {
            AppRecommendRankingModel retInfo = null;
            try
            {
                // Same flow as GetAppDownloadRankingInfo, differing only in the AppBLL call and
                // the model type; changes to the entry handling belong in both.
                retInfo = AppBLL.GetAppRecommendRankingInfo(UserAndSoftInfo.loginReturnInfo.ORGID);
            }
            catch (System.Net.WebException ex)
            {
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".GetAppRecommendRankingInfo", ex);
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".GetAppRecommendRankingInfo", ex);
                return null;
            }

            if (retInfo == null)
            {
                LogHelper.WriteLog(typeof(AppRankingBLL).ToString() + ".GetAppRecommendRankingInfo方法中，获取到的产品推荐排名信息为空！"); 
            }
            else
            {
                if (retInfo.list != null)
                {
                    retInfo.list.ForEach((item) =>
                    {
                        if (item != null && item.product != null)
                        {
                            if (string.IsNullOrEmpty(item.product.productIcon))
                            {
                                LogHelper.WriteLog("服务端提供的" + item.product + "应用的WEB图标路径为空");
                                item.product.productIcon = GetAppDefalutLogoPath();
                            }
                            SetAppSetupStatus(item.product);
                        }
                        else
                        {
                            LogHelper.WriteLog(typeof(AppRankingBLL).ToString() + ".GetAppDownloadRankingInfo方法中,item的值或item.product的值为空");
                        }
                    });
                }
            }
            return retInfo;
        }
    }
}
