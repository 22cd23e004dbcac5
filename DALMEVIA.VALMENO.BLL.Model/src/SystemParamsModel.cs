/*
 * Carries the result of a system parameter query: a success flag string, a list of parameter rows
 * and a single data object for lookups by key. Each SystemParamInfo row pairs a key with its
 * value, alongside flags, timestamps and popup-window size fields.
 */
using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class SystemParamsModel
    {
        /// <summary>
        /// 成功标识
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 系统参数实体集合
        /// </summary>
        public List<SystemParamInfo> LIST { get; set; }
        /// <summary>
        /// 按键查询的参数（getPsystemValueByKey 的 data）
        /// </summary>
        public SysParamObj data { get; set; }
    }

    public class SystemParamInfo{
            public int ISCZ { get; set; }

            public string ID { get; set; }

            public string PVALUE { get; set; }

            public string BZ { get; set; }

            public string PKEY { get; set; }

            /// <summary>
            /// Despite the Str suffix, both timestamps are DateTime values, not strings.
            /// </summary>
            public DateTime UpdateDateStr { get; set; }

            public DateTime CreateDateStr { get; set; }

            /// <summary>
            /// 弹窗尺寸参数（PopupWindowSize）：居中、右下角弹窗的高宽，消息中间页地址
            /// </summary>
            public string CWindowH { get; set; }
            /// <summary>
            /// Sizes are kept as strings and nothing here parses them as numbers.
            /// </summary>
            public string CWindowWidth { get; set; }
            public string RDWindowH { get; set; }
            public string RDWindowWidth { get; set; }
            public string URL { get; set; }
    }
}
