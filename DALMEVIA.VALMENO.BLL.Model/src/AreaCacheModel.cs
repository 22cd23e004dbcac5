/*
 * Plain data holder for one area record; every field, including the validity flag and both times,
 * is a public string that stays null until set.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class AreaCacheModel
    {
        public string areaCode;
        public string areaName;
        public string areaShortName;
        public string areaSuperCode;
        public string createUser;
        public string updateUser;
        public string isValidate;
        public string createTime;
        public string updateTime;
    }
}
