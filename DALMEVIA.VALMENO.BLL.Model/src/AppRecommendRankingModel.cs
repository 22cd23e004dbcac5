/*
 * This is the response shape for a ranked list of recommended products. It holds a status string,
 * a message string and a list that pairs each Product with an integer ranking. Every member is a
 * plain get/set wrapper over a backing field, with no checks.
 */
using System.Collections.Generic;
using DALMEVIA.VALMENO.Common.Library;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppRecommendRankingModel
    {
        private string _STATUS;

        public string STATUS
        {
            get { return _STATUS; }
            set { _STATUS = value; }
        }

        private List<ProductRecommendInfo> _list;

        /// <summary>
        /// The getter does not create the list, so it stays null until it is assigned.
        /// </summary>
        public List<ProductRecommendInfo> list
        {
            get { return _list; }
            set { _list = value; }
        }
        private string _MESSAGE;

        public string MESSAGE
        {
            get { return _MESSAGE; }
            set { _MESSAGE = value; }
        }
    }
    /// <summary>
    /// Derives from ViewModelBase and gets whatever that base provides; this class adds only the
    /// product and its ranking.
    /// </summary>
    public class ProductRecommendInfo : ViewModelBase
    {
        private Product _product;

        public Product product
        {
            get { return _product; }
            set { _product = value; }
        }
        private int _ranking;

        /// <summary>
        /// There is no range check, and the value is 0 if it is never set.
        /// </summary>
        public int ranking
        {
            get { return _ranking; }
            set { _ranking = value; }
        }

    }
}
