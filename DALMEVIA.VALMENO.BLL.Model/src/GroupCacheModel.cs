/*
 * Plain data holder for a group record: id, number, name, type, short name, parent, area code,
 * audit users and times, all stored as strings, including the validity flag.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class GroupCacheModel
    {
        public string groupId;
        public string groupNum;
        public string groupName;
        public string groupType;
        public string groupShort;
        public string groupParent;
        public string areaCode;
        public string createUser;
        public string updateUser;
        public string isValidate;
        public string createTime;
        public string updateTime;
    }
}
