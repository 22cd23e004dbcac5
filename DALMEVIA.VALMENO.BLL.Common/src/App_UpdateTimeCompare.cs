namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 应用软件信息更新时间
    /// </summary>
    public class AppInfoUpdateTime
    {
        /// <summary>
        /// Field names follow the local T_AppInfo/T_OrgApp columns; the "S" counterpart below
        /// carries the same values under the names the server request uses.
        /// </summary>
        public string AppID;
        public string AppVer;
        /// <summary>
        /// 更新时间,格式：1990-01-01 12:00:00
        /// </summary>
        public string UpdateTime;
    }
    /// <summary>
    /// 应用软件信息更新时间-S
    /// </summary>
    public class AppInfoUpdateTimeS
    {
        /// <summary>
        /// Lower-case names are kept as they are because this type is serialized directly as the
        /// "getProduct" request body.
        /// </summary>
        public string productId;
        public string productVersion;
        /// <summary>
        /// 更新时间,格式：1990-01-01 12:00:00
        /// </summary>
        public string productDate;
    }
    /// <summary>
    /// 应用版本
    /// </summary>
    public class AppVerInfo
    {
        public string AppID;
        public string AppVer;
    }
    /// <summary>
    /// 应用版本-S
    /// </summary>
    public class AppVerInfoS
    {
        /// <summary>
        /// Server-side names for AppID and AppVer; renaming them changes the serialized payload.
        /// </summary>
        public string clientId;
        public string clientVersion;
    }

    /// <summary>
    /// 组织机构应用信息
    /// </summary>
    public class OrgAppInfo
    {
        public string AppID;
        public string AppVer;
        public string LocalState;
    }
}
