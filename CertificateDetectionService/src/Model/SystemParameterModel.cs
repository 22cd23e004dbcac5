/*
 * Holds one row of the SYSTEMPARAMETER table: an ID, a parameter key, its value and a remark. The
 * property names match the table's upper-case column names, so EntityOperation can fill an
 * instance from a query result.
 */
namespace CertificateDetectionService.Model
{
    /// <summary>
    /// 系统参数表
    /// </summary>
    public class SystemParameterModel
    {
        private string _id;
        public string ID
        {
            set { _id = value; }
            get { return _id; }
        }

        private string _P_KEY;
        /// <summary>
        /// 参数名称
        /// </summary>
        public string P_KEY
        {
            set { _P_KEY = value; }
            get { return _P_KEY; }
        }

        private string _P_VALUE;
        /// <summary>
        /// 参数值
        /// </summary>
        public string P_VALUE
        {
            set { _P_VALUE = value; }
            get { return _P_VALUE; }
        }

        private string _BZ;
        /// <summary>
        /// 备注
        /// </summary>
        public string BZ
        {
            set { _BZ = value; }
            get { return _BZ; }
        }
    }
}
