/*
 * Two plain data shapes for software records returned by a server: AppServerInfoModel for a single
 * software entry and AppUpdateInfoModel for a client update. Nearly every value, including dates,
 * sizes, flags and counts, is a public string field, so any parsing happens outside these classes.
 * The only computed member is ProductIconUrl, which joins IMAGE_BASE_URL and productIcon.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 查找单个软件信息，返回的数据转对象
    /// </summary>
    public class AppServerInfoModel
    {
        /// <summary>
        /// 记录ID标识
        /// </summary>
        public string id;
        /// <summary>
        /// 软件ID标识
        /// </summary>
        public string productId;
        /// <summary>
        /// 软件名称
        /// </summary>
        public string productName;
        /// <summary>
        /// 软件显示名称
        /// </summary>
        public string productShowName;
        /// <summary>
        /// 软件图标
        /// </summary>
        public string productIcon;
        /// <summary>
        /// This is rebuilt on every read from two fields, so IMAGE_BASE_URL and productIcon must
        /// both be set first. For example, base "img" and icon "a.png" give "img/a.png". A null
        /// part joins as empty text, so a null icon gives the base followed by a slash. A base that
        /// already ends in a slash gives a doubled slash.
        /// </summary>
        public string ProductIconUrl
        {
            get
            {
                return IMAGE_BASE_URL + "/" + productIcon;
            }
        }
        /// <summary>
        /// 软件简介
        /// </summary>
        public string productPresent;
        /// <summary>
        /// 软件版本
        /// </summary>
        public string productVersion;
        /// <summary>
        /// 软件MD5
        /// </summary>
        public string productMd5;
        /// <summary>
        /// 软件大小
        /// </summary>
        public string productSize;
        /// <summary>
        /// 软件发布时间
        /// </summary>
        public string productDate;
        /// <summary>
        /// 软件备注
        /// </summary>
        public string productRecord;
        /// <summary>
        /// 软件升级URL
        /// </summary>
        public string productUpgradeUrl;
        /// <summary>
        /// 软件安装URL
        /// </summary>
        public string productInstallUrl;
        /// <summary>
        /// 软件安装路径
        /// </summary>
        public string productInstallPath;
        /// <summary>
        /// 图片服务器URL
        /// </summary>
        public string IMAGE_BASE_URL;
        public string productImage;
        public string updateWay;
        public string tryRuleStartDate;
        public string tryRuleEndDate;
        public string getSN;
        public string productUpgrade;
        /// <summary>
        /// This is a second MD5 field alongside productMd5; the two are independent, and nothing
        /// here keeps them equal.
        /// </summary>
        public string md5;
        public string description;
        public string error;
        public string message;
        public string isTry;
        public string tryDate;
        public string tryEndDate;
        public string tryScore;
        /// <summary>
        /// Both counts are held as text, and nothing here checks that tryNumberSurplus stays within
        /// tryNumberTotal.
        /// </summary>
        public string tryNumberTotal;
        public string tryNumberSurplus;
        public string isForce;
        public string AuthEndDate;
        public string productIsfree;
        public string developer;
        public string isPurchase;
        public string isRelation;
        public string productRelation;
        public string isEnable;
        public string currentTime;
        public string parameter;
        public string closeProcess;
        public string platformVersion;
        public string isPay;
        public string payButton;
        public string payUrl;
        public string isPayHistory;
        public string payHistoryButton;
        public string payHistoryUrl;
        public string yxbz;
        /// <summary>
        /// This is the only int field in the class, and it is 0 if it is never assigned.
        /// </summary>
        public int remindDay;
        public string authorizeDateButton;
        public string isStartSoftware;
        public string productReminder;
        public string isAdventRemind;
        public string productTryReminderMessage;
        public string appStartVer;
        public string url;
        public string chargesFlag;
        public string productType;
        public string isUpgrading;
        public string shortcutName;
        public string installationPath;
        public string registryName;
        public string isLocalInstalled;
        public string isDeleteShortcuts;
        public string updateDate;
        public string clientVersion;
    }

    /// <summary>
    /// Update record for one client: its version, target platform version, download url, force flag
    /// and an MD5 for the package. Every field is a string, and isforce is lowercase here, unlike
    /// isForce in AppServerInfoModel.
    /// </summary>
    public class AppUpdateInfoModel
    {
        public string clientId;

        public string clientVersion;

        public string description;

        public string platformVersion;

        public string isforce;

        public string url;

        public string createDate;

        /// <summary>
        /// 软件MD5
        /// </summary>
        public string md5;
    }
}
