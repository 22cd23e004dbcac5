/*
 * Holds the string constants for the update process: file and folder names, executable names, pipe
 * names, script file names and a function name. Because every member is const, C# compiles each
 * value into any assembly that references it, so changing one needs those assemblies rebuilt.
 */
using DALMEVIA.VALMENO.BLL.Common;

namespace DALMEVIA.VALMENO.BLL.Update
{
    public class UpdateDefine
    {
        ///<summary>
        ///文件列表名称
        ///</summary>
        public const string AppFileListFileName = "AppFileList.xml";
        public const string AppUpdateRecordFileName = "UpdateRecord.xml";
        public const string FaxServiceName = "税控证书服务";
        /// <summary>
        /// 更新包中的备份文件夹
        /// </summary>
        public const string AppUpdateBakFolderName = "Bak";
        /// <summary>
        /// These folder and zip names contain no path separators, so callers must combine them with
        /// a base directory.
        /// </summary>
        public const string AppUpdateUnZipTmpFolderName = "UnZipTmp";
        public const string AppUpdateZipFileName = "Setup.zip";

        /// <summary>
        /// MainAppID用于定位打开文档程序，硬编码写死，不改。
        /// </summary>
        public const string MainAppID = "DALMEVIA_iManager";

        /// <summary>
        /// UpdateAppID用于定位快递单更新程序，硬编码写死，不改。
        /// </summary>
        public const string UpdateAppID = "DALMEVIA_Update";

        public const string StartAppName = "StartApp.exe";
        public const string MainAppName = "InvoiceManager.exe";
        /// <summary>
        /// UpdateAppName用于定位快递单更新程序
        /// </summary>
        public const string UpdateAppName = "UpdateApp.exe";

        /// <summary>
        /// Two processes can only meet through one of these names if both use the exact same
        /// string.
        /// </summary>
        public const string StartAppPipeName = "startappPipe";
        public const string UpdateAppPipeName = "updateappPipe";
        public const string MainAppPipeName = "mainappPipe";

        public const string UpdateSqlFileName = "update.sql";
        public const string RollbackSqlFileName = "rollback.sql";
        public const string UpdateDLLFileName = "Upgrade.dll";
        /// <summary>
        /// This is a function name held as text, so renaming the matching function elsewhere is not
        /// caught at compile time.
        /// </summary>
        public const string AfterAppUpdate_APIFuncName = "UpgradeBizDatabase";
    }
}
