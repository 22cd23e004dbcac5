/*
 * Describes an application in two shapes, an update record and a full catalogue record, and
 * converts the catalogue record into an AppInfoModel. The conversion copies a subset of the text
 * fields and builds a local path from the running program's parent folder, so its result depends
 * on where the host process was started. Most yes-or-no values are strings, while counters and
 * sizes are ints.
 */
using System;
using System.IO;
using DALMEVIA.Common;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Update details for one product; seq is the only numeric property and stays 0 unless it is
    /// set.
    /// </summary>
    public class CEFAppUpdateInfoModel
    {
        public string productId { get; set; }
        public string productVersion { get; set; }
        public string createDate { get; set; }
        public string description { get; set; }
        public string isforce { get; set; }
        public string md5 { get; set; }
        public string platformVersion { get; set; }
        public string productUpgradeUrl { get; set; }
        public string productShowName { get; set; }
        public string productInstallUrl { get; set; }
        public string productInstallPath { get; set; }
        public int seq { get; set; }
    }
    //前端登陆后，最新应用列表返回的应用信息
    public class CEFAppInfoModel
    {
        public String productId { get; set; }
        public String productVersion { get; set; }
        public String imageBaseUrl { get; set; }
        public String chargesFlag { get; set; }
        public String closeProcess { get; set; }
        public String developer { get; set; }
        /// <summary>
        /// getSn, isEnable, isRelation, productSize and recommendation are ints and read 0 when
        /// never set, unlike the string flags around them.
        /// </summary>
        public int getSn { get; set; }
        public String id { get; set; }
        public String installationPath { get; set; }
        public String isDeleteShortcuts { get; set; }
        public int isEnable { get; set; }
        public String isLocalInstalled { get; set; }
        public int isRelation { get; set; }
        public String isTaxDisc { get; set; }
        public String isUpgrading { get; set; }
        public String parameter { get; set; }
        public String personnelAreacode { get; set; }
        public String platformVersion { get; set; }
        public String productDate { get; set; }
        public String productIcon { get; set; }
        public String productImage { get; set; }
        public String productInstallpath { get; set; }
        public String productInstallurl { get; set; }
        public String productMd5 { get; set; }
        public String productName { get; set; }
        public String productPresent { get; set; }
        public String productRecord { get; set; }
        public String productRelation { get; set; }
        public String productShowname { get; set; }
        public int productSize { get; set; }
        public String productType { get; set; }
        public int recommendation { get; set; }
        public String registryName { get; set; }
        public String shortcutName { get; set; }
        public String installWay { get; set; }
        public String downloadSourceType { get; set; }
        public String giveInstallationPath { get; set; }
        public String companyFlag { get; set; }
        public String columnPosition { get; set; }
        public String yxbz { get; set; }
        public String callback { get; set; }
        /// <summary>
        /// Builds an AppInfoModel from the install path, id, name, show name, version, installer
        /// URL and MD5, plus four launch settings; properties such as productSize, developer or
        /// productIcon are not carried over.
        /// </summary>
        public AppInfoModel toAppInfoModel()
        {
            AppInfoModel appInfo = new AppInfoModel();
            appInfo.InstallPath = this.productInstallpath;
            appInfo.AppID = this.productId;
            appInfo.AppName = this.productName;
            appInfo.ShowName = this.productShowname;
            appInfo.LocalVer = this.productVersion;
            DirectoryInfo dInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // BaseDirectory normally ends with a separator, and Parent goes one level up: for
            // C:\App\bin\ it gives C:\App, so appDir becomes C:\App\. The base directory must have
            // a parent, because at a drive root Parent is null and this line throws.
            string appDir = dInfo.Parent.FullName + "\\";
            // With productInstallpath Tools\Calc, LocalPath becomes C:\App\Tools\Calc; a null
            // install path leaves just appDir, since string concatenation treats null as empty.
            appInfo.LocalPath = appDir + appInfo.InstallPath;
            appInfo.AppSetupUrl = this.productInstallurl;
            appInfo.AppSetupMD5 = this.productMd5;

            appInfo.parameter = this.parameter;
            appInfo.productType = this.productType;
            appInfo.isTaxDisc = this.isTaxDisc;
            appInfo.closeProcess = this.closeProcess;
            return appInfo;
        }

    }

}
