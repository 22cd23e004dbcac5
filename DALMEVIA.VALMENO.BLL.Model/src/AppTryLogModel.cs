/*
 * One trial-period record: an int index plus a start date, end date and day count held as text.
 * The accessors only pass values through their backing fields.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AppTryLogModel
    {

        private int _idx;

        public int idx
        {
            get { return _idx; }
            set { _idx = value; }
        }
        private string _endDate;

        public string endDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
        private string _days;

        public string days
        {
            get { return _days; }
            set { _days = value; }
        }
        private string _startDate;

        public string startDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }
    }
}
