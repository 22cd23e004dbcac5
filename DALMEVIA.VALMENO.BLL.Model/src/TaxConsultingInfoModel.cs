/*
 * Carries tax-consulting articles grouped by column: data holds the columns, and each column holds
 * its list of articles. The other properties are stored values, except TaxColumn.informationTop
 * and Consulting's urlstr and clickAmountstr, which are read-only and rebuilt from stored values
 * on every read for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class TaxConsultingInfoModel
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
        /// 税务咨询实体
        /// </summary>
        public List<TaxColumn> data
        {
            get;
            set;
        }
    }

    public class TaxColumn
    {
        /// <summary>
        /// 栏目
        /// </summary>
        public string columnName
        {
            get;
            set;
        }

        /// <summary>
        /// 栏目下文章集合
        /// </summary>
        public List<Consulting> information
        {
            get;
            set;
        }
        /// <summary>
        /// 栏目下文章集合(显示前6个)
        /// </summary>
        public List<Consulting> informationTop
        {
            // Builds a new list on each read from the first six articles in list order; for
            // example, 10 articles give the first 6, 4 give all 4, and an empty list gives an
            // empty one. If information is null, Enumerable.Take throws ArgumentNullException.
            get
            {
                //返回前6条数据
                return information.Take(6).ToList();
            }
        }
    }

    public class Consulting
    {
        /// <summary>
        /// 文章id
        /// </summary>
        public string id
        {
            get;
            set;
        }


        /// <summary>
        /// 文章标题
        /// </summary>
        public string title
        {
            get;
            set;
        }

        /// <summary>
        /// 标题URL
        /// </summary>
        public string url
        {
            get;
            set;
        }

        /// <summary>
        /// 标题URL显示参数，为跳转做准备
        /// </summary>
        public string urlstr
        {
            get
            {
                // Appends the id as an extra query parameter with an ampersand rather than a
                // question mark, so url must already carry a query string; for example url
                // "page?x=1" and id "7" give "page?x=1&inforid=7". A null url or id is
                // concatenated as empty text.
                return url + "&inforid="+id;
            }
        }


        /// <summary>
        /// 文章序号
        /// </summary>
        public string sort
        {
            get;
            set;
        }

        public string clickAmount
        {
            get;
            set;
        }
        public string clickAmountstr
        {
            get
            {
                // Wraps the count text; for example clickAmount "12" gives "(12次浏览)", and null
                // gives "(次浏览)".
                return "(" +clickAmount + "次浏览)";
            }
        }
        public string operatorName
        {
            get;
            set;
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateDate
        {
            get;
            set;
        }
    }
}
