namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 用于记录应用信息
    /// </summary>
    public class AppInfoModel
    {
        /// <summary>
        /// Every value here is held as a string, including flags and versions, so any comparison or
        /// test is done on text and null stays possible wherever a member was never set.
        /// </summary>
        public string AppID { get; set; }
        public string ShowName { get; set; }
        public string AppName { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// These lower-case members are public fields, not properties, so serializers or binders
        /// that only read properties may skip them.
        /// </summary>
        public string chargesFlag;
        public string productType;
        public string isUpgrading;
        public string shortcutName;
        public string installationPath;
        public string registryName;
        public string isLocalInstalled;
        public string isDeleteShortcuts;
        /// <summary>
        /// 本地版本
        /// </summary>
        public string LocalVer { get; set; }
        /// <summary>
        /// 服务器端应用版本号(最新版本)
        /// </summary>
        public string NewVer { get; set; }

        /// <summary>
        /// 应用的初始包大小 
        /// </summary>
        public string AppSize { get; set; }

        /// <summary>
        /// 安装路径
        /// </summary>
        public string InstallPath { get; set; }
        /// <summary>
        /// Properties from here down to the next commented member carry no description, so their
        /// meaning rests on the callers that fill them.
        /// </summary>
        public string ProductIconUrl { get; set; }
        public string ShowVer { get; set; }
        public string isRelation { get; set; }
        public string productRelation { get; set; }
        /// <summary>
        /// 是否允许使用
        /// </summary>
        public string isEnable { get; set; }
        public string parameter { get; set; }
        public string isTaxDisc { get; set; }
        /// <summary>
        /// 需要关闭的程序
        /// </summary>
        public string closeProcess { get; set; }

        /// <summary>
        /// The name is kept exactly as written, since it may have to match a key used elsewhere.
        /// </summary>
        public string ShouquanXinxi { get; set; }
        /// <summary>
        /// 当前机构是否可安装[当需要取得当前机构是否可安装时请用此参数]
        /// </summary>
        public bool CurOrgIsSetup { get; set; }
        /// <summary>
        /// 应用安装程序下载地址
        /// </summary>
        public string AppSetupUrl { get; set; }
        /// <summary>
        /// 安装程序的MD5特征码
        /// </summary>
        public string AppSetupMD5 { get; set; }
        /// <summary>
        /// 发布日期
        /// </summary>
        public string AppVerReleaseDate { get; set; }
        /// <summary>
        /// 开发商
        /// </summary>
        public string AppDeveloper { get; set; }
        /// <summary>
        /// 应用需要的平台的最低版本号
        /// </summary>
        public string AppNeedPlatformMinVer { get; set; }
        /// <summary>
        /// 应用本版的更新日志
        /// </summary>
        public string AppUpdateLog { get; set; }
        /// <summary>
        /// 应用的缩略图 
        /// </summary>
        public string AppThumbnails { get; set; }

        /// <summary>
        /// 文件下载地址
        /// </summary>
        public string IMAGE_BASE_URL { get; set; }

        /// <summary>
        /// 本地状态
        /// </summary>
        public string LocalState;
        /// <summary>
        /// LocalPath is a field alongside InstallPath, which is a property; both exist, and which
        /// one a caller fills is not decided in this class.
        /// </summary>
        public string LocalPath;

        /// <summary>
        /// 纳税人识别号与设备序列号（启动应用时传给应用）
        /// </summary>
        public System.Collections.Generic.List<SN> sn { get; set; }
    }
}
