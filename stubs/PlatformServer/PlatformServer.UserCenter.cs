// Stand-in for the platform server: the user-centre calls (005). People and companies are what the
// caller puts in (AddPerson, AddCompany, Relate); the calls read and change them: the profile
// (UserInfoUrl, tirip ZXTFPGL_UPLOAD_PERSONAL), the password (ZXTFPGL_CHANGEPWD), a person's companies
// (GetPersonalOrgList, ZXTFPGL_PERSONAL_CANCEL_RELATION_ENTERPRISE), a company (GetUserOrgUrl,
// ZXTFPGL_SCQYXXJK) and the people linked to it (organizationPersonalUrl).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        class Person
        {
            public string Id, Password;
            public Dictionary<string, string> Profile = new Dictionary<string, string>();
            public List<string> OrgIds = new List<string>();
        }

        readonly Dictionary<string, Person> _people = new Dictionary<string, Person>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Dictionary<string, string>> _companies = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The profile fields ZXTFPGL_UPLOAD_PERSONAL may change (uInfo's elements).</summary>
        static readonly string[] ProfileFields = { "REALNAME", "SEX", "MOBILE", "EMAIL", "POSITION", "FAX", "PHONE", "AREACODE" };
        /// <summary>ZXTFPGL_SCQYXXJK's elements (PostCompanyInfoModel) and the company fields they set.</summary>
        static readonly Dictionary<string, string> CompanyFields = new Dictionary<string, string>
        {
            { "NSRMC", "orgName" }, { "LAWPERSONNAME", "lawPersonName" }, { "ORGTYPE", "orgType" }, { "AREACODE", "areaCode" },
            { "INDUSTRYCATE", "industryCate" }, { "INDUSTRYCODEFIRST", "industryCodeFirst" }, { "INDUSTRYCODESECOND", "industryCodeSecond" },
            { "BUSINESSADDRESS", "businessAddress" }, { "POSTALCODE", "postalCode" }, { "CONTACTNAME", "contactName" },
            { "CONTACTPHONE", "contactPhone" }, { "CONTACTMOBILE", "mobile" }, { "EMAIL", "mail" }, { "FAX", "fax" }, { "CONTACTADDRESS", "contactAddress" },
        };

        public void AddPerson(string userName, string userId, string password, string realName)
        {
            Person p = new Person { Id = userId, Password = password };
            p.Profile["USERNAME"] = userName;
            p.Profile["REALNAME"] = realName;
            lock (_people) _people[userName] = p;
        }

        public void AddCompany(string orgId, string nsrsbh, string orgName)
        {
            lock (_people) _companies[orgId] = new Dictionary<string, string> { { "orgId", orgId }, { "nsrsbh", nsrsbh }, { "orgName", orgName } };
        }

        public void Relate(string userName, string orgId)
        {
            lock (_people) _people[userName].OrgIds.Add(orgId);
        }

        Person PersonOf(string userName)
        {
            Person p;
            return _people.TryGetValue(userName ?? "", out p) ? p : null;
        }

        [Call("UserInfoUrl")]
        Reply UserInfo(Call call)
        {
            lock (_people)
            {
                Person p = PersonOf(call.Value("userName"));
                if (p == null) return Reply.Json(new { ERROR = "用户不存在" });
                Dictionary<string, string> info = new Dictionary<string, string>(p.Profile);
                info["areaCode"] = p.Profile.TryGetValue("AREACODE", out string area) ? area : null;
                info["TAXPAYERID"] = call.Value("nsrsbh");
                info["ORGID"] = call.Value("orgID");
                return Reply.Json(new { SUCCESS = "获取用户信息成功", list = new[] { info } });
            }
        }

        [Call("GetPersonalOrgList")]
        Reply PersonalOrgList(Call call)
        {
            lock (_people)
            {
                Person p = PersonOf(call.Value("userName"));
                if (p == null) return Reply.Json(new { SUCCESS = "失败", ERROR = "用户不存在" });
                return Reply.Json(new { SUCCESS = "成功", list = p.OrgIds.Where(_companies.ContainsKey).Select(id => _companies[id]).ToList() });
            }
        }

        [Call("GetUserOrgUrl")]
        Reply UserOrg(Call call)
        {
            string orgId = call.Value("orgID"), nsrsbh = call.Value("nsrsbh");
            lock (_people)
            {
                Dictionary<string, string> c = CompanyOf(orgId, nsrsbh);
                if (c == null) return Reply.Json(new { SUCCESS = "失败", ERROR = "企业不存在" });
                // yxbz: a company held here is valid; userName: its administrator, once it has a password.
                Dictionary<string, string> org = new Dictionary<string, string>(c) { ["yxbz"] = "1" };
                if (_managerPasswords.ContainsKey(c["orgId"])) org["userName"] = "admin";
                return Reply.Json(new { SUCCESS = "成功", list = new[] { org } });
            }
        }

        [Call("organizationPersonalUrl")]
        Reply OrganizationPersonal(Call call)
        {
            string orgId = call.Value("orgID");
            lock (_people)
            {
                var list = _people.Values.Where(p => p.OrgIds.Contains(orgId)).Select(p => new
                {
                    ID = p.Id,
                    USER_NAME = p.Profile["USERNAME"],
                    USER_SHOW_NAME = p.Profile["REALNAME"],
                    MOBILE = p.Profile.TryGetValue("MOBILE", out string m) ? m : null,
                    MAIL = p.Profile.TryGetValue("EMAIL", out string e) ? e : null,
                }).ToList();
                return Reply.Json(new { ERROR = "0", list });
            }
        }

        [Tirip("ZXTFPGL_UPLOAD_PERSONAL")]
        string UploadPersonal(Call call, XElement content)
        {
            lock (_people)
            {
                Person p = PersonOf((string)content.Element("USERNAME")) ?? throw new BusinessException("10000101", "用户不存在");
                foreach (string f in ProfileFields)
                    if (content.Element(f) != null) p.Profile[f] = (string)content.Element(f);
            }
            return null;
        }

        [Tirip("ZXTFPGL_CHANGEPWD")]
        string ChangePassword(Call call, XElement content)
        {
            lock (_people)
            {
                Person p = PersonOf((string)content.Element("USERNAME")) ?? throw new BusinessException("10000101", "用户不存在");
                if (p.Password != (string)content.Element("USERPWD")) throw new BusinessException("10000102", "当前密码不正确");
                if (string.IsNullOrEmpty((string)content.Element("NEWPWD"))) throw new BusinessException("10000103", "新密码不能为空");
                p.Password = (string)content.Element("NEWPWD");
            }
            return null;
        }

        [Tirip("ZXTFPGL_SCQYXXJK")]
        string SaveCompany(Call call, XElement content)
        {
            lock (_people)
            {
                if (!_companies.TryGetValue((string)content.Element("ORGID") ?? "", out Dictionary<string, string> c))
                    throw new BusinessException("10000201", "企业不存在");
                foreach (KeyValuePair<string, string> f in CompanyFields)
                    if (content.Element(f.Key) != null) c[f.Value] = (string)content.Element(f.Key);
            }
            return null;
        }

        [Tirip("ZXTFPGL_PERSONAL_CANCEL_RELATION_ENTERPRISE")]
        string CancelRelation(Call call, XElement content)
        {
            string personId = (string)content.Element("PERSONALID"), orgId = (string)content.Element("ORGID");
            lock (_people)
            {
                Person p = _people.Values.FirstOrDefault(x => x.Id == personId);
                if (p == null || !p.OrgIds.Remove(orgId)) throw new BusinessException("10000301", "未关联该企业");
            }
            return null;
        }
    }
}
