using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Result of a banner query; every field is a string as received, so success must be checked by
    /// comparing SUCCESS text, and ads may be null.
    /// </summary>
    public class ADInfoResult
    {
        #region 实体属性

        /// <summary>
        /// 返回代码
        /// </summary>
        public String SUCCESS { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        public String message { get; set; }

        /// <summary>
        /// 异常信息
        /// </summary>
        public String ERROR { get; set; }
        /// <summary>
        /// 轮播信息对象集合
        /// </summary>
        public List<ADInfo> ads { get; set; }
        #endregion
    }
}
