// Stand-in for the platform server: the main app's (007) account calls. LoginUrl takes the tirip key exchange
// (ZXTFPGL_HQGY / ZXTFPGL_JHSS, as on ServerUri) and then the keyed JSON login of LoginBLL.ChekedLogin
// ({userName, securityToken, data: AES(PerLoginModel)}); it checks the person's password (AddPerson) and answers
// a tiripPackage: returnCode "0000" with the LoginSuccessInfo xml AES-encrypted with the session key, or an error.
// On the tirip channel: ModifyPwd (a forgotten password set anew by mobile or e-mail; returnCode "1" is success)
// and USER_REGISTER (a new person, answered with its USER_ID). ManagerServiceUrl: the key exchange, then the manager
// login (tirip ZXTFPGL_QYDDLYZ: a company's administrator by tax number and the password SetManagerPassword gave or
// InvoiceManage/updateAdminPass set; returnCode "7000" is a pass, with the RetrunModelManagerLogin xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        [Call("LoginUrl")]
        Reply Login(Call call)
        {
            if (call.Body.TrimStart('\uFEFF', ' ').StartsWith("<"))
                return Tirip(call);

            JObject body = call.Json as JObject;
            string userName = (string)body?["userName"], token = (string)body?["securityToken"];
            string key;
            lock (_tiripKeys) _tiripKeys.TryGetValue(token ?? "", out key);
            if (key == null)
                return TiripReply("LoginUrl", userName, token, "10000001", "会话密钥无效，请重新获取", null);
            JObject login = JObject.Parse(AesDecrypt((string)body["data"], key.ToLower()));
            lock (_people)
            {
                Person p = PersonOf((string)login["userName"]);
                if (p == null || p.Password != (string)login["password"])
                    return TiripReply("LoginUrl", userName, token, "10000102", "用户名或密码错误", null);
                LoggedIn(call, p);
                XElement info = new XElement("MSGROOT",
                    new XElement("USERYZ_BZ", "Y"),
                    new XElement("TAXPAYERID", (string)login["nsrsbh"]),
                    new XElement("USER_ID", p.Id),
                    new XElement("USER_NAME", p.Profile["USERNAME"]),
                    new XElement("REALNAME", p.Profile.TryGetValue("REALNAME", out string real) ? real : ""),
                    new XElement("AREACODE", p.Profile.TryGetValue("AREACODE", out string area) ? area : ""));
                return TiripReply("LoginUrl", userName, token, "0000", "登录成功", AesEncrypt(info.ToString(), key.ToLower()));
            }
        }

        [Tirip("ModifyPwd")]
        string ModifyPassword(Call call, XElement content)
        {
            string type = (string)content.Element("TYPE");
            string field = type == "01" ? "MOBILE" : "EMAIL";
            string value = (string)content.Element(type == "01" ? "MOBILE" : "MAIL");
            string pwd = (string)content.Element("NEWPASSWORD");
            if (string.IsNullOrEmpty(pwd)) throw new BusinessException("10000103", "新密码不能为空");
            lock (_people)
            {
                Person p = _people.Values.FirstOrDefault(x => !string.IsNullOrEmpty(value) && x.Profile.TryGetValue(field, out string v) && v == value)
                    ?? throw new BusinessException("10000101", "用户不存在");
                p.Password = pwd;
            }
            throw new BusinessException("1", "密码修改成功");
        }

        [Tirip("USER_REGISTER")]
        string RegisterPerson(Call call, XElement content)
        {
            string userName = (string)content.Element("MOBILE") ?? (string)content.Element("EMAIL");
            if (string.IsNullOrEmpty(userName)) throw new BusinessException("10000104", "手机号或邮箱不能为空");
            if (string.IsNullOrEmpty((string)content.Element("USERPWD"))) throw new BusinessException("10000103", "密码不能为空");
            string id;
            lock (_people)
            {
                if (PersonOf(userName) != null) throw new BusinessException("10000105", "该账号已注册");
                id = "id-" + Guid.NewGuid().ToString("N");
                AddPerson(userName, id, (string)content.Element("USERPWD"), (string)content.Element("REALNAME"));
                Person p = PersonOf(userName);
                foreach (string f in new[] { "MOBILE", "EMAIL", "SEX", "POSITION", "AREACODE" })
                    if (!string.IsNullOrEmpty((string)content.Element(f))) p.Profile[f] = (string)content.Element(f);
            }
            return "<MSGROOT><USERYZ_BZ>Y</USERYZ_BZ><USER_ID>" + SecurityElement.Escape(id) + "</USER_ID></MSGROOT>";
        }

        readonly Dictionary<string, string> _managerPasswords = new Dictionary<string, string>();

        /// <summary>The USER_ID a company's manager login gives.</summary>
        static string ManagerId(string orgId) { return "admin-" + orgId; }

        /// <summary>The administrator password of a company (AddCompany).</summary>
        public void SetManagerPassword(string orgId, string password)
        {
            lock (_people) _managerPasswords[orgId] = password;
        }

        [Call("ManagerServiceUrl")]
        Reply ManagerLogin(Call call)
        {
            XElement pkg = ParseXml(call.Body);
            XElement identity = pkg.Element("identity");
            string serviceId = (string)identity?.Element("serviceId");
            if (serviceId == "ZXTFPGL_HQGY" || serviceId == "ZXTFPGL_JHSS")
                return Tirip(call);
            string userName = (string)identity?.Element("USERNAME"), token = (string)identity?.Element("TOKEN");
            string key;
            lock (_tiripKeys) _tiripKeys.TryGetValue(token ?? "", out key);
            if (key == null)
                return TiripReply(serviceId, userName, token, "10000001", "会话密钥无效，请重新获取", null);
            XElement login = ParseXml(AesDecrypt((string)pkg.Element("businessContent"), key.ToLower()));
            string nsrsbh = (string)login.Element("TAXPAYERID");
            lock (_people)
            {
                Dictionary<string, string> company = _companies.Values.FirstOrDefault(c => c["nsrsbh"] == nsrsbh);
                string saved;
                if (company == null || !_managerPasswords.TryGetValue(company["orgId"], out saved) || saved != (string)login.Element("USERPWD"))
                    return TiripReply(serviceId, userName, token, "7001", "纳税人识别号或密码错误", null);
                XElement ret = new XElement("MSGROOT",
                    new XElement("USERID", ManagerId(company["orgId"])), new XElement("USERYZ_BZ", "Y"), new XElement("TAXPAYERID", nsrsbh),
                    new XElement("ORGID", company["orgId"]), new XElement("USER_NAME", userName), new XElement("EXPERIENCE", "0"));
                return TiripReply(serviceId, userName, token, "7000", "验证通过", AesEncrypt(ret.ToString(), key.ToLower()));
            }
        }

        /// <summary>ManageForgotPassword: {ORGID, NEWPASSWORD}; returnCode "0000" is success.</summary>
        [Tirip("InvoiceManage/updateAdminPass")]
        string UpdateAdminPassword(Call call, XElement content)
        {
            string orgId = (string)content.Element("ORGID"), pwd = (string)content.Element("NEWPASSWORD");
            if (string.IsNullOrEmpty(pwd)) throw new BusinessException("10000103", "新密码不能为空");
            lock (_people)
            {
                if (orgId == null || !_companies.ContainsKey(orgId)) throw new BusinessException("10000201", "企业不存在");
                _managerPasswords[orgId] = pwd;
            }
            throw new BusinessException("0000", "密码重置成功");
        }
    }
}
