// Stand-in for the platform server: the tax-disk records (012 CertificateDetectionService, 002 TaxdiscBLL).
// 012 reports a disk it serves with Business/CertificateInformationSBUP.ashx?willConnect?nsrsbh=..&type=..&ip=..
// &pwd=..&sbh=..&port=.. (willDisconnect when it is gone); the server keeps one record per disk number, which
// GetTaxDiscByDiscNoUrl returns ({SUCCESS, ERROR, data}) and DelTaxDiscByDiscNoUrl removes. The disk number and
// tax number come as discNo/nsrsbh (002) or taxpayerId/narsbh (012).
using System.Collections.Generic;
using System.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly Dictionary<string, Dictionary<string, string>> _taxDiscs = new Dictionary<string, Dictionary<string, string>>();

        [Call("CertificateInformationSBUP.ashx")]
        Reply CertificateInformation(Call call)
        {
            string first = call.Query.AllKeys.FirstOrDefault(k => k != null && k.EndsWith("?nsrsbh"));
            if (first == null || string.IsNullOrEmpty(call.Query["sbh"]))
                return Reply.Json(new { SUCCESS = "false", ERROR = "参数错误" });
            string action = first.Substring(0, first.Length - "?nsrsbh".Length);
            lock (_taxDiscs)
            {
                _taxDiscs[call.Query["sbh"]] = new Dictionary<string, string>
                {
                    { "TaxpayerId", call.Query[first] }, { "DiscType", call.Query["type"] }, { "discNo", call.Query["sbh"] },
                    { "IP", call.Query["ip"] }, { "Port", call.Query["port"] }, { "CertificatePwd", call.Query["pwd"] },
                    { "Status", action == "willConnect" ? "1" : "0" },
                };
            }
            return Reply.Json(new { SUCCESS = "true", ERROR = "" });
        }

        Dictionary<string, string> TaxDiscOf(Call call, out string discNo)
        {
            discNo = call.Query["discNo"] ?? call.Query["taxpayerId"];
            string nsrsbh = call.Query["nsrsbh"] ?? call.Query["narsbh"];
            Dictionary<string, string> disc;
            return discNo != null && _taxDiscs.TryGetValue(discNo, out disc) && (string.IsNullOrEmpty(nsrsbh) || disc["TaxpayerId"] == nsrsbh) ? disc : null;
        }

        [Call("GetTaxDiscByDiscNoUrl")]
        Reply GetTaxDiscByDiscNo(Call call)
        {
            string discNo;
            lock (_taxDiscs)
            {
                Dictionary<string, string> disc = TaxDiscOf(call, out discNo);
                return disc == null ? Reply.Json(new { SUCCESS = "false", ERROR = "未找到税控盘信息" }) : Reply.Json(new { SUCCESS = "true", ERROR = "", data = disc });
            }
        }

        [Call("DelTaxDiscByDiscNoUrl")]
        Reply DelTaxDiscByDiscNo(Call call)
        {
            string discNo;
            lock (_taxDiscs)
            {
                if (TaxDiscOf(call, out discNo) == null)
                    return Reply.Json(new { SUCCESS = "false", ERROR = "未找到税控盘信息" });
                _taxDiscs.Remove(discNo);
                return Reply.Json(new { SUCCESS = "true", ERROR = "删除税控盘信息成功" });
            }
        }
    }
}
