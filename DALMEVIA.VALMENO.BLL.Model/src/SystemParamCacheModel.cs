/*
 * Holds one system parameter as a pKey and pValue string pair, with a remark, area code, audit
 * fields and validity flag, all strings.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class SystemParamCacheModel
    {
        public string ID;
        public string pKey;
        public string pValue;
        public string remark;
        public string areaCode;
        public string createUser;
        public string updateUser;
        public string isValidate;
        public string createTime;
        public string updateTime;
    }
}
