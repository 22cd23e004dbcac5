/*
 * Builds the recent-use list from the local database, ordered by use count, and fills each entry's
 * display name, rank and icon from the locally stored app info. Failures are logged, shown to the
 * user in a message box, and turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALMEVIA.VALMENO.BLL.Model;
using System.Net;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using System.Windows;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class AppRecentUseBLL
    {
        /// <summary>
        /// 获取本地近期使用数据
        /// </summary>
        public static List<LocalUserActionModel> GetLocalRecentUseList()
        {
            List<LocalUserActionModel> localUserActionList = null;
            try
            {
                // The local query always uses the organization value 1, parsed from a constant.
                int _orgId = int.Parse("1");
                localUserActionList = AppBLL.GetUserActionFromLocalDB(_orgId);
                if (localUserActionList != null)
                {
                    // Highest Num first; OrderByDescending is stable, so equal counts keep their
                    // database order. Example: counts 5, 9, 2 become 9, 5, 2 with ranks 1, 2, 3.
                    localUserActionList = localUserActionList.OrderByDescending(item => item.Num).ToList();
                    int rank = 0;
                    localUserActionList.ForEach(item =>
                    {
                        // The counter advances for every entry, even one whose app info is
                        // missing, so ranks can skip: if the second entry has no app info, the
                        // visible ranks are 1 and 3.
                        rank += 1;
                        SetOtherBindingInfo(item, rank);
                    });
                }
                else
                {
                    LogHelper.WriteLog(typeof(AppRecentUseBLL).ToString() + ".GetLocalRecentUseList方法中，获取到的近期使用数据为空！");
                }
                return localUserActionList;
            }
            catch (System.Net.WebException ex)
            {
                LogHelper.ErrorLog(typeof(AppRecentUseBLL).ToString() + ".GetLocalRecentUseList", ex);
                MessageBoxHelper.Show("网络异常,请检查网络！", "提示", MessageBoxButton.OK, 347, 187);
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppRecentUseBLL).ToString() + ".GetLocalRecentUseList", ex);
                MessageBoxHelper.Show("近期使用数据有误！", "提示", MessageBoxButton.OK, 347, 187);
                return null;
            }
        }

        /// <summary>
        /// 设置绑定的其他信息
        /// </summary>
        static void SetOtherBindingInfo(LocalUserActionModel model,int ranking)
        {
            // An app missing from the local database leaves the model untouched, including its
            // Ranking.
            AppInfoModel appInfoModel = AppBLLNew.GetAppInfoFromDB(model.ClientID, "");
            if (appInfoModel != null)
            {
                model.ShowName = appInfoModel.ShowName;
                model.Ranking = ranking;
                if (string.IsNullOrEmpty(appInfoModel.ProductIconUrl))
                {
                    LogHelper.WriteLog("服务端提供的" + model.ClientID + "应用的产品图标为空");
                    model.IconURL = GetAppDefalutLogoPath();
                }
                else
                {
                    // The icon URL joins the image base URL and the relative icon path with one
                    // slash; an empty icon path falls back to the local default file, which may
                    // itself be null.
                    model.IconURL = appInfoModel.IMAGE_BASE_URL + "/" + appInfoModel.ProductIconUrl;
                }
            }
        }

        /// <summary>
        /// 获取应用默认的LOGO
        /// </summary>
        static string GetAppDefalutLogoPath()
        {
            try
            {
                string strPath = AppDomain.CurrentDomain.BaseDirectory + "Resource\\applogo\\default.png";
                if (System.IO.File.Exists(strPath))
                {
                    return strPath;
                }
                else
                {
                    LogHelper.WriteLog(strPath + "，这个路径不存在！");
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppRankingBLL).ToString() + ".GetAppDefalutLogoPath", ex);
                return null;
            }
        }
    }
}
