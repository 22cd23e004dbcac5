using DALMEVIA.VALMENO.Common.Library;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Product entry bound to the UI. Only IsSetuped raises change notifications; changing any
    /// other property after binding will not refresh the view.
    /// </summary>
    public class Product : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// Backing field for IsSetuped; starts false, so a new product shows as not installed.
        /// </summary>
        private bool _isSetuped;

        #endregion
        #region 属性
        /// <summary>
        /// 大小
        /// </summary>
        public string productSize { get; set; }
        /// <summary>
        /// 是否需要试用
        /// </summary>
        public string isTry { get; set; }
        /// <summary>
        /// 产品是否可用 0不可用1可用
        /// </summary>
        public string isEnable { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string productVersion { get; set; }
        /// <summary>
        /// 试用总数量
        /// </summary>
        public string tryNumberTotal { get; set; }
        /// <summary>
        /// 应用图标
        /// </summary>
        public string productIcon { get; set; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string productInstallUrl { get; set; }
        /// <summary>
        /// 试用分值
        /// </summary>
        public string tryScore { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public string productId { get; set; }
        /// <summary>
        /// 是否已经与手机关联了
        /// </summary>
        public string isRelation { get; set; }
        /// <summary>
        /// 应用的发布日期
        /// </summary>
        public string productDate { get; set; }
        /// <summary>
        /// 试用时间
        /// </summary>
        public string tryDate { get; set; }
        /// <summary>
        /// 手机安装路径
        /// </summary>
        public string productInstallPath { get; set; }
        /// <summary>
        /// 产品的md5值
        /// </summary>
        public string productMd5 { get; set; }
        /// <summary>
        /// 产品显示名称
        /// </summary>
        public string productShowName { get; set; }
        /// <summary>
        /// 是否被安装
        /// </summary>
        public bool IsSetuped    
        {    
            get    
            {    
                return _isSetuped;    
            }    
            set    
            {    
                // Equality guard keeps repeated assignments of the same value from raising
                // PropertyChanged, avoiding redundant UI updates.
                if (_isSetuped != value)    
                {
                    // The field is stored before the event is raised so handlers reading IsSetuped
                    // see the new value.
                    _isSetuped = value;
                    // The lambda form names the property without a string literal, so renaming
                    // IsSetuped keeps the notification in step.
                    RaisePropertyChanged(() => IsSetuped);    
                }    
            }    
        }  


        #endregion
    }
}
