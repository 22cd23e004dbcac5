// Stand-in for the platform server: the main app's (007) account and settings calls.
// updateExp: the experience of the person whose access token logged in (LoginUrl), or of the person or manager getJwt
// issued it for, grows by one a call (the points
// call getScoreRecordListUrl answers it). The change of a mobile or e-mail (CheckoutVerificationCode) and the
// forgotten password (ForgotPassword): findIsPersonalUrl ("true" when no person holds the number or address),
// VerificationCodeUrl (a new code for it, kept here: SentCode is what the user would read; "2" when a person holds
// the number or address, "true" when it is free), checkoutVerificationCodeUrl
// ("1" when the code is the one sent) and UpdateMobileAndEmaileUrl (the person's number or address set anew with the code).
// The company registration (EnterpriseReg) on the tirip channel: REGISTER (a company and its administrator's password,
// answered with its ORGID) and ZXTFPGL_PERSONAL_RELATION_ENTERPRISE (a person linked to a company). The settings' tax-disk
// tab: getTaxDiscByNsrsbh (the disks connected for a tax number) and delTaxDisk, on the records of PlatformServer.TaxDisc.cs.
// System parameters getPsystemValueByKey answers when no SetSystemParam gave them: the upload address SaleCollectionURL
// (the invoice web service stand-in, EtimWebService, on the machine the client reached, port EtimPort), 006's upload
// interval in minutes and switch, the experience interval, the mobile number pattern, and 017's feedback pages
// servicesName and myworldurl and 007's popup sizes PopupWindowSize with its notice page URL (the stand-in's page,
// PlatformServer.Feedback.cs, on that machine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        /// <summary>The port of the invoice web service stand-in that SaleCollectionURL names (EtimWebService.exe's port).</summary>
        public int EtimPort { get; set; } = 8093;

        static readonly Dictionary<string, string> DefaultSystemParams = new Dictionary<string, string>
        {
            { "UoloadInoiceInfoTime", "10" }, { "UoloadInoiceInfoSwitch", "1" }, { "ExperienceInterval", "3600" },
            { "mobile", @"^1\d{10}$" }, { "MobilePartten", @"^1\d{10}$" },
        };

        /// <summary>A system parameter nobody set: SaleCollectionURL, servicesName, myworldurl and PopupWindowSize's URL point
        /// at this machine as the client reached it (myworldurl's {0}..{5}: user name, tax number, user kind, version, search text, state).</summary>
        string DefaultSystemParam(string key, Call call)
        {
            if (key == "SaleCollectionURL")
                return "http://" + new Uri(call.BaseUrl).Host + ":" + EtimPort + "/etim/webservice/EtimWebService";
            if (key == "servicesName")
                return call.BaseUrl;
            if (key == "myworldurl")
                return call.BaseUrl + "myworld/index.aspx?username={0}&nsrsbh={1}&usertype={2}&version={3}&question={4}&state={5}";
            if (key == "PopupWindowSize")
                return JsonConvert.SerializeObject(new { CWindowH = "500", CWindowWidth = "700", RDWindowH = "300", RDWindowWidth = "400", URL = call.BaseUrl + "notice/middle.html" });
            string value;
            return DefaultSystemParams.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Access token -> the id of the person who logged in with it (LoginUrl) or whose pair it is (getJwt).</summary>
        readonly Dictionary<string, string> _tokenPeople = new Dictionary<string, string>();

        void LoggedIn(Call call, Person p)
        {
            lock (_tokenPeople) _tokenPeople[call.Header("accessToken") ?? ""] = p.Id;
        }

        [Call("updateExp", Auth = true)]
        Reply UpdateExperience(Call call)
        {
            string userId;
            lock (_tokenPeople) _tokenPeople.TryGetValue(call.Header("accessToken"), out userId);
            if (userId == null)
                return Reply.Status143("0", "用户未登录", null);
            lock (_lotteryUsers)
            {
                LotteryUser u = LotteryUserOf(userId);
                u.Experience++;
                return Reply.Status143("200", "成功", new { SUCCESS = "成功", experience = u.Experience.ToString() });
            }
        }

        readonly Dictionary<string, string> _sentCodes = new Dictionary<string, string>();
        readonly Random _codeRandom = new Random();

        /// <summary>The verification code last sent to a mobile number or e-mail address (null if none).</summary>
        public string SentCode(string contact)
        {
            string code;
            lock (_sentCodes) return _sentCodes.TryGetValue(contact ?? "", out code) ? code : null;
        }

        /// <summary>The mobile number or e-mail address of the query (type 1 mobile, 0 e-mail) and the profile field it is.</summary>
        static string Contact(Call call, out string field)
        {
            field = call.Value("type") == "1" ? "MOBILE" : "EMAIL";
            return field == "MOBILE" ? call.Value("mobile") : call.Value("mail") ?? call.Value("email");
        }

        Person HolderOf(string field, string contact)
        {
            return _people.Values.FirstOrDefault(x => x.Profile.TryGetValue(field, out string v) && v == contact);
        }

        [Call("findIsPersonalUrl")]
        Reply FindIsPersonal(Call call)
        {
            string field, contact = Contact(call, out field);
            if (string.IsNullOrEmpty(contact)) return Reply.Json(new { ERROR = "手机号或邮箱不能为空" });
            lock (_people)
                return HolderOf(field, contact) == null ? Reply.Json(new { SUCCESS = "true" })
                    : Reply.Json(new { ERROR = field == "MOBILE" ? "该手机号已被使用" : "该邮箱已被使用" });
        }

        [Call("VerificationCodeUrl")]
        Reply SendVerificationCode(Call call)
        {
            string field, contact = Contact(call, out field);
            if (string.IsNullOrEmpty(contact)) return Reply.Json(new { ERROR = "手机号或邮箱不能为空" });
            lock (_sentCodes) _sentCodes[contact] = _codeRandom.Next(100000, 1000000).ToString();
            // ForgotPassword reads "2" for a code sent to a person's own number or address, CheckoutVerificationCode
            // "true" for one sent to a free one (the new number).
            lock (_people) return Reply.Json(new { message = HolderOf(field, contact) != null ? "2" : "true" });
        }

        [Call("checkoutVerificationCodeUrl")]
        Reply CheckVerificationCode(Call call)
        {
            string field, contact = Contact(call, out field);
            string code = SentCode(contact);
            return code != null && code == call.Value("verifyCode") ? Reply.Json(new { SUCCESS = "1" }) : Reply.Json(new { ERROR = "验证码错误" });
        }

        [Call("UpdateMobileAndEmaileUrl")]
        Reply UpdateMobileAndEmail(Call call)
        {
            string field, contact = Contact(call, out field);
            string code = SentCode(contact);
            if (code == null || code != call.Value("verifyCode")) return Reply.Json(new { ERROR = "验证码错误" });
            lock (_people)
            {
                Person p = PersonOf(call.Value("userName"));
                if (p == null) return Reply.Json(new { ERROR = "用户不存在" });
                Person holder = HolderOf(field, contact);
                if (holder != null && holder != p) return Reply.Json(new { ERROR = field == "MOBILE" ? "该手机号已被使用" : "该邮箱已被使用" });
                p.Profile[field] = contact;
            }
            lock (_sentCodes) _sentCodes.Remove(contact);
            return Reply.Json(new { SUCCESS = "修改成功" });
        }

        Dictionary<string, string> CompanyOf(string orgId, string nsrsbh)
        {
            return _companies.Values.FirstOrDefault(c => string.IsNullOrEmpty(orgId) ? c["nsrsbh"] == nsrsbh : c["orgId"] == orgId);
        }

        /// <summary>A new company from the registration's fields (EnterpriseReg: UserRegInfo or EnterpriseAssociation).</summary>
        Dictionary<string, string> NewCompany(string nsrsbh, string orgName, string areaCode, string orgType)
        {
            if (string.IsNullOrEmpty(nsrsbh)) throw new BusinessException("10000202", "纳税人识别号不能为空");
            string orgId = "org-" + Guid.NewGuid().ToString("N");
            AddCompany(orgId, nsrsbh, orgName);
            _companies[orgId]["areaCode"] = areaCode;
            _companies[orgId]["orgType"] = orgType;
            return _companies[orgId];
        }

        /// <summary>EnterpriseReg.Register: a company by tax number (new, or the one held) and its administrator's password
        /// (ADMINPWD, kept when it has one); the reply is the ManageUserRegInfo xml with its ORGID.</summary>
        [Tirip("REGISTER")]
        string RegisterCompany(Call call, XElement content)
        {
            string nsrsbh = (string)content.Element("TAXPAYERID"), pwd = (string)content.Element("ADMINPWD");
            lock (_people)
            {
                Dictionary<string, string> c = CompanyOf(null, nsrsbh);
                if ((c == null || !_managerPasswords.ContainsKey(c["orgId"])) && string.IsNullOrEmpty(pwd))
                    throw new BusinessException("10000103", "管理员密码不能为空");
                c = c ?? NewCompany(nsrsbh, (string)content.Element("ORGNAME"), (string)content.Element("AREACODE"), (string)content.Element("ORG_TYPE"));
                if (!_managerPasswords.ContainsKey(c["orgId"])) _managerPasswords[c["orgId"]] = pwd;
                return "<MSGROOT><USERYZ_BZ>Y</USERYZ_BZ><TAXPAYERID>" + SecurityElement.Escape(nsrsbh) + "</TAXPAYERID><ORGID>"
                    + SecurityElement.Escape(c["orgId"]) + "</ORGID><USER_NAME>admin</USER_NAME></MSGROOT>";
            }
        }

        /// <summary>EnterpriseReg's association (TaxDiscBLL.AddAssociation): the person PERSONALID linked to the company
        /// ORGID (else by NSRSBH; a new one when none), whose administrator's password PASSWORD sets if it has none.</summary>
        [Tirip("ZXTFPGL_PERSONAL_RELATION_ENTERPRISE")]
        string RelateEnterprise(Call call, XElement content)
        {
            string personId = (string)content.Element("PERSONALID"), pwd = (string)content.Element("PASSWORD");
            lock (_people)
            {
                Person p = _people.Values.FirstOrDefault(x => x.Id == personId) ?? throw new BusinessException("10000101", "用户不存在");
                Dictionary<string, string> c = CompanyOf((string)content.Element("ORGID"), (string)content.Element("NSRSBH"))
                    ?? NewCompany((string)content.Element("NSRSBH"), (string)content.Element("ORGNAME"), (string)content.Element("AREACODE"), (string)content.Element("ORG_TYPE"));
                if (p.OrgIds.Contains(c["orgId"])) throw new BusinessException("10000302", "已关联该企业");
                if (!string.IsNullOrEmpty(pwd) && !_managerPasswords.ContainsKey(c["orgId"])) _managerPasswords[c["orgId"]] = pwd;
                p.OrgIds.Add(c["orgId"]);
            }
            return null;
        }

        /// <summary>TaxDiscBLL.GetTaxDiscByDiscId(nsrsbh): {nsrsbh}; data is the list of the tax number's connected disks.</summary>
        [Call("getTaxDiscByNsrsbh", Auth = true)]
        Reply GetTaxDiscByNsrsbh(Call call)
        {
            string nsrsbh = call.Value("nsrsbh");
            lock (_taxDiscs)
                return Reply.Status143("200", "成功", _taxDiscs.Values.Where(d => d["TaxpayerId"] == nsrsbh && d["Status"] == "1")
                    .Select(d => new Dictionary<string, string>(d)).ToList());
        }

        /// <summary>TaxDiscBLL.DelTaxDisk: {taxpayerId, discNo}; removes the disk's record.</summary>
        [Call("delTaxDisk", Auth = true)]
        Reply DelTaxDisk(Call call)
        {
            string discNo = call.Value("discNo") ?? "";
            lock (_taxDiscs)
            {
                Dictionary<string, string> disc;
                if (!_taxDiscs.TryGetValue(discNo, out disc) || disc["TaxpayerId"] != call.Value("taxpayerId"))
                    return Reply.Status143("0", "未找到税控盘信息", null);
                _taxDiscs.Remove(discNo);
            }
            return Reply.Status143("200", "删除成功", null);
        }
    }
}
