/*
 * Models a list response of status and error strings plus a list of Problem entries. Each Problem
 * keeps its values in private backing fields behind get/set properties. The setters neither check
 * nor convert anything, so null, empty or badly formed strings are stored exactly as given. Dates
 * are held as strings, so any parsing or format check is left to the code that reads them.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class CommonProblemModel
    {

        public string SUCCESS { get; set; }

        public string ERROR { get; set; }

        /// <summary>
        /// Stays null until assigned, so a response with no list differs from one with an empty
        /// list.
        /// </summary>
        public List<Problem> data { get; set; }
        
    }

    public class Problem
    {
        private string _id;

        private string _areacode;

        private string _title;

        private string _content;

        /// <summary>
        /// Defaults to 0 when never set.
        /// </summary>
        private int _clickamount;

        private string _createDate;

        private string _operators;

        private string _publishDate;

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string AreaCode
        {
            get
            {
                return _areacode;
            }
            set
            {
                _areacode = value;
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
        public int ClickAmount
        {
            get
            {
                return _clickamount;
            }
            set
            {
                _clickamount = value;
            }
        }
        public string CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                _createDate = value;
            }
        }
        public string Operators
        {
            get
            {
                return _operators;
            }
            set
            {
                _operators = value;
            }
        }
        /// <summary>
        /// Unlike the other properties this name starts in lowercase, so any case-sensitive name
        /// matching must use publishDate exactly.
        /// </summary>
        public string publishDate
        {
            get
            {
                return _publishDate;
            }
            set
            {
                _publishDate = value;
            }
        }
    }
}
