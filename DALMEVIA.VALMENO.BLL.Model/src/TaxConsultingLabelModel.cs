using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Result wrapper for consulting labels grouped by label type.
    /// </summary>
    public class TaxConsultingLabelModel
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public string SUCCESS { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ERROR { get; set; }

        /// <summary>
        /// 涉税咨询标签实体
        /// </summary>
        public List<TaxLableColumn> data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// isChecked is a string flag at both column and label level. Nothing here keeps the two levels
    /// consistent.
    /// </summary>
    public class TaxLableColumn
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public string isChecked
        {
            get;
            set;
        }

        /// <summary>
        /// 标签类型
        /// </summary>
        public string columnName
        {
            get;
            set;
        }

        /// <summary>
        /// 标签集合
        /// </summary>
        public List<TaxLabel> data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Despite the name, label holds the label id per its own comment.
    /// </summary>
    public class TaxLabel
    {
        /// <summary>
        /// 标签id
        /// </summary>
        public string label
        {
            get;
            set;
        }

        /// <summary>
        /// 是否被选中
        /// </summary>
        public string isChecked
        {
            get;
            set;
        }
    }
}
