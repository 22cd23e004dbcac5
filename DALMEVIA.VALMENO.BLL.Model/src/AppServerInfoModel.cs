/*
 * Groups upgrade data into two containers: one holds refresh settings plus a list of
 * AppServerInfoModel entries, the other wraps a status, a message and a list of silent-upgrade
 * configurations.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppServerInfoModels
    {
        /// <summary>
        /// The refresh flag and the refresh interval are both strings, so a caller must parse the
        /// interval before using it as a number.
        /// </summary>
        public string forceRefreshFlag { get; set; }
        public string forceRefreshInterval { get; set; }
        //应用列表
        public List<AppServerInfoModel> productUpgradelist { get; set; }
    }

    public class silentUpgradeConfigModel
    {
        //静默更新配置
        public string status { get; set; }
        public string message { get; set; }
        public List<UpgradeConfigModel> data { get; set; }
    }

    public class UpgradeConfigModel
    {
        public string mainProductVersion { get; set; }
        public string slientUpgradePath { get; set; }
        public string slientUpgradeVersion { get; set; }
        public string md5 { get; set; }
    }
}
