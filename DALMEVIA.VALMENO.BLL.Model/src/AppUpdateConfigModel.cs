/*
 * Tracks the state of one update run. It holds the target version, the package MD5 and the
 * download url. It also has a bool for each step (backup, download, unzip, the stop step,
 * installing files and deleting the temporary unzip output), plus a download offset and an overall
 * completion flag. Every bool defaults to false and DownloadPos defaults to 0, so a new instance
 * describes a run in which no step has happened. All members are pass-through properties with no
 * checks between them.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppUpdateConfigModel
    {
        private string _Ver;

        public string Ver
        {
            get { return _Ver; }
            set { _Ver = value; }
        }
        private string _MD5;

        public string MD5
        {
            get { return _MD5; }
            set { _MD5 = value; }
        }
        private string _Url;

        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        private bool _IsBak;

        /// <summary>
        /// 是否备份
        /// </summary>
        public bool IsBak
        {
            get { return _IsBak; }
            set { _IsBak = value; }
        }


        private bool _IsDownload;

        /// <summary>
        /// 是否下载
        /// </summary>
        public bool IsDownload
        {
            get { return _IsDownload; }
            set { _IsDownload = value; }
        }

        /// <summary>
        /// This is a long rather than an int, so values above int.MaxValue (2,147,483,647) still
        /// fit; 0 is also the value when nothing has been recorded.
        /// </summary>
        private long _DownloadPos;

        /// <summary>
        /// 下载位置
        /// </summary>
        public long DownloadPos
        {
            get { return _DownloadPos; }
            set { _DownloadPos = value; }
        }

        private bool _IsUnZip;

        /// <summary>
        /// 是否已解压
        /// </summary>
        public bool IsUnZip
        {
            get { return _IsUnZip; }
            set { _IsUnZip = value; }
        }

        private bool _IsStopFaxService;

        /// <summary>
        /// 是否停止进销存
        /// </summary>
        public bool IsStopFaxService
        {
            get { return _IsStopFaxService; }
            set { _IsStopFaxService = value; }
        }

        private bool _IsSetupUpdateFiles;

        /// <summary>
        /// 是否更新文件
        /// </summary>
        public bool IsSetupUpdateFiles
        {
            get { return _IsSetupUpdateFiles; }
            set { _IsSetupUpdateFiles = value; }
        }

        private bool _IsDelUnzipTmp;

        /// <summary>
        /// 是否删除临时文件
        /// </summary>
        public bool IsDelUnzipTmp
        {
            get { return _IsDelUnzipTmp; }
            set { _IsDelUnzipTmp = value; }
        }

        /// <summary>
        /// Set only after all the flags above are done; until then the run counts as unfinished.
        /// </summary>
        /// <summary>
        /// 静默升级的小版本号
        /// </summary>
        public string silentver { get; set; }

        /// <summary>
        /// Nothing in this class derives this value from the step flags, so code that updates the
        /// flags must set it separately, or it stays false.
        /// </summary>
        private bool _IsAllComplete;

        /// <summary>
        /// 是否全部步骤已执行完毕
        /// </summary>
        public bool IsAllComplete
        {
            get { return _IsAllComplete; }
            set { _IsAllComplete = value; }
        }


    }
}
