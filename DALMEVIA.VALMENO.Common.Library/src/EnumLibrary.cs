/*
 * Defines three lookup types: positions, tax types and industry categories. Each has an ID and a
 * name property, plus a static builder that returns a fixed list of entries. The lists are
 * hard-coded rather than loaded, so adding an entry means editing the matching builder method.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.Common.Library {
    #region Post 岗位
    /// <summary>
    /// Position entry. In each built entry, the number in parentheses at the start of PostName
    /// equals PostID.
    /// </summary>
    public class Post {
        /// <summary>
        /// 岗位编号
        /// </summary>
        private int _PostiD;
        public int PostID {
            get { return _PostiD; }
            set { _PostiD = value; }
        }

        /// <summary>
        /// 岗位名称
        /// </summary>
        private string _PostName;
        public string PostName {
            get { return _PostName; }
            set { _PostName = value; }
        }

        /// <summary>
        /// 获取岗位
        /// </summary>
        public static List<Post> GetPost() {
            // Builds a new list on every call, so a caller can change the list without affecting
            // later calls. The list holds IDs 1 to 5 in order.
            List<Post> lst = new List<Post>();


            lst.Add(new Post { PostID = 1, PostName = "(1)主任会计师" });
            lst.Add(new Post { PostID = 2, PostName = "(2)专职复核员" });
            lst.Add(new Post { PostID = 3, PostName = "(3)一般经办人" });
            lst.Add(new Post { PostID = 4, PostName = "(4)业务主管部门" });
            lst.Add(new Post { PostID = 5, PostName = "(5)相关部门财务人员" });

            return lst;
        }
    }

    #endregion

    #region TaxType 税种
    /// <summary>
    /// Tax-type entry. Its ID is a string, not an int like the other two lookup types, so
    /// comparisons must use text such as "6".
    /// </summary>
    public class TaxType {
        /// 税种ID
        /// </summary>
        private string _TypeID;

        public string TypeID {
            get { return _TypeID; }
            set { _TypeID = value; }
        }
        /// 税种名称
        /// </summary>
        private string _TaxTypeName;
        public string TaxTypeName {
            get { return _TaxTypeName; }
            set { _TaxTypeName = value; }
        }


        /// <summary>
        /// 获取税种
        /// </summary>
        public static List<TaxType> GetTaxType() {
            // Only two entries are built, with IDs "6" and "81", so the IDs are not a consecutive
            // range and cannot serve as list indexes.
            List<TaxType> lst = new List<TaxType>();

            lst.Add(new TaxType { TypeID = "6", TaxTypeName = "税网共享认证" });
            lst.Add(new TaxType { TypeID = "81", TaxTypeName = "汇总开具代账客户发票用途确认信息" });

            return lst;

        }
    }
    #endregion

    #region IndustryCategory 行业类型
    public class IndustryCategory {
        /// <summary>
        /// 行业类型编号
        /// </summary>
        private int _industryCategoryID;
        /// <summary>
        /// The property names start in lower case, unlike those of Post and TaxType, so binding
        /// paths must use this exact casing.
        /// </summary>
        public int industryCategoryID {
            get { return _industryCategoryID; }
            set { _industryCategoryID = value; }
        }
        /// <summary>
        /// 行业类型名称
        /// </summary>
        private string _industryCategoryName;
        public string industryCategoryName {
            get { return _industryCategoryName; }
            set { _industryCategoryName = value; }
        }

        /// <summary>
        /// 获取行业类型
        /// </summary>
        public static List<IndustryCategory> GetIndustryCategory() {
            // Builds six entries with IDs 1 to 6 in list order. Like the other builders, it
            // creates a fresh list on each call.
            List<IndustryCategory> lst = new List<IndustryCategory>();

            lst.Add(new IndustryCategory { industryCategoryID = 1, industryCategoryName = "道路运输" });
            lst.Add(new IndustryCategory { industryCategoryID = 2, industryCategoryName = "建筑安装" });
            lst.Add(new IndustryCategory { industryCategoryID = 3, industryCategoryName = "建材" });
            lst.Add(new IndustryCategory { industryCategoryID = 4, industryCategoryName = "医药" });
            lst.Add(new IndustryCategory { industryCategoryID = 5, industryCategoryName = "化妆品" });
            lst.Add(new IndustryCategory { industryCategoryID = 6, industryCategoryName = "农林牧副渔" });

            return lst;
        }
    }

    #endregion
}
