// Stand-in for the platform server: the main app's (007) account calls. LoginUrl takes the tirip key exchange
// (ZXTFPGL_HQGY / ZXTFPGL_JHSS, as on ServerUri) and then the keyed JSON login of LoginBLL.ChekedLogin
// ({userName, securityToken, data: AES(PerLoginModel)}); it checks the person's password (AddPerson) and answers
// a tiripPackage: returnCode "0000" with the LoginSuccessInfo xml AES-encrypted with the session key, or an error.
// On the tirip channel: ModifyPwd (a forgotten password set anew by mobile or e-mail; returnCode "1" is success)
// and USER_REGISTER (a new person, answered with its USER_ID).
using System;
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
    }
}
