/*
 * Response wrapper for trial records: SUCCESS and ERROR strings plus a list of AppTryLogModel
 * entries. The list is not created by default, so it stays null until set.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppTryLogResponseModel
    {

        private string _SUCCESS;

        public string SUCCESS
        {
            get { return _SUCCESS; }
            set { _SUCCESS = value; }
        }
        private string _ERROR;

        public string ERROR
        {
            get { return _ERROR; }
            set { _ERROR = value; }
        }
        private List<AppTryLogModel> _list;

        public List<AppTryLogModel> list
        {
            get { return _list; }
            set { _list = value; }
        }
    }
}
