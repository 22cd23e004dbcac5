/*
 * Fetches and submits company data on the server: company details by taxpayer number, a user's
 * company list, industry categories, finance staff, and upload of new company info. Each method
 * builds a query string or payload, calls NetRequestHelper, deserializes the reply and turns the
 * expected error replies into a null or empty result. The three company-detail lookups follow one
 * pattern. They read the client version from SystemBLL's sub-software record, call the
 * GetUserOrgUrl endpoint and return the first list entry when SUCCESS equals "成功". The class holds
 * no state of its own.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Library;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class EnterpriseBLL
    {
        /// <summary>
        /// 获取企业信息
        /// </summary>
        /// <param name="nsrsbh"></param>
        /// <returns></returns>
        public CompanyInfoModel GetUserOrg(string nsrsbh, string orgID)
        {
            // With no connectivity the method returns null before it touches SystemBLL or the
            // network.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                return null;
            }
            subSoftInfo subSoftInfo = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager");
            string clientVersion = subSoftInfo.subVersion;
            // The values are joined into the query string as given, with no encoding.
            string parData = "nsrsbh=" + nsrsbh + "&orgID=" + orgID + "&clientVersion=" + clientVersion;
            ReturnCompanyInfoModel returnCompanyInfoModel = JsonConvert.DeserializeObject<ReturnCompanyInfoModel>
                (NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetUserOrgUrl"), parData));
            if (returnCompanyInfoModel != null)
            {
                // A non-empty ERROR is checked before SUCCESS; any SUCCESS text other than "成功"
                // also yields null.
                if (!string.IsNullOrEmpty(returnCompanyInfoModel.ERROR))
                {
                    return null;
                }
                if (returnCompanyInfoModel.SUCCESS.Equals("成功"))
                {
                    // Only the first company in the returned list is passed back.
                    return returnCompanyInfoModel.list[0];
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取行业类别
        /// </summary>
        /// <returns></returns>
        public List<IndustryCategory> GetIndustryCategories(string FatherID = "000000")
        {
            RequestPost post = new RequestPost();
            string URL = GlobalManager.instance.get143APIUrl("getIndustryList");
            string timestramp = SystemHelper.GetTimestamp();
            // The JSON payload is built by joining strings, so FatherID goes in verbatim, and
            // "000000" is used when no parent code is given. The string returned by
            // SystemHelper.getSign is what gets sent, with 10000 passed as the timeout argument.
            string data = "{\"pIndustryCode\":\"" + FatherID + "\",\"type\":\"1\"}";
            string result = SystemHelper.getSign(data);
            string respose = NetRequestHelper.SendAutoJsonRequest(URL, result,10000);
            // SendAutoJsonRequest reports a network failure with this sentinel string instead of
            // throwing, so the string must be checked before deserialization.
            if (respose == "网络连接失败")
            {
                return null;
            }
            try
            {
                IndustryCategoryRspModel obj = Newtonsoft.Json.JsonConvert.DeserializeObject<IndustryCategoryRspModel>(respose);
                // status is compared as a string; any other value falls through to the final null.
                if(obj.status == "200")
                {
                    return obj.data;
                }
            }
            catch (Exception ex)
            {
                // Deserialization errors are logged and then reported as null, the same as other
                // failures.
                LogHelper.ErrorLog("获取行业列表失败", ex);
                return null;
            }           
            return null;
        }

        /// <summary>
        /// 根据纳税人识别号和企业ID获取企业信息
        /// </summary>
        /// <param name="nsrsbh">纳税人识别号</param>
        /// <returns></returns>
        public CompanyInfoModel GetUserOrg(string nsrsbh)
        {
            // Works like the two-argument overload but sends no orgID and does no connectivity
            // check first.
            subSoftInfo subSoftInfo = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager");
            string clientVersion = subSoftInfo.subVersion;
            string parData = "nsrsbh=" + nsrsbh + "&clientVersion=" + clientVersion;
            ReturnCompanyInfoModel returnCompanyInfoModel = JsonConvert.DeserializeObject<ReturnCompanyInfoModel>
                (NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetUserOrgUrl"), parData));
            if (returnCompanyInfoModel != null)
            {
                if (!string.IsNullOrEmpty(returnCompanyInfoModel.ERROR))
                {
                    return null;
                }
                if (returnCompanyInfoModel.SUCCESS.Equals("成功"))
                {
                    return returnCompanyInfoModel.list[0];
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 根据纳税人识别号和企业ID获取企业信息
        /// </summary>
        /// <param name="nsrsbh"></param>
        /// <param name="msgstr"></param>
        /// <returns></returns>
        public CompanyInfoModel NewGetUserOrg(string nsrsbh,out string msgstr)
        {
            // msgstr stays empty for every null return except a server ERROR, which lets callers
            // show the server's own message when there is one.
            msgstr = "";
            subSoftInfo subSoftInfo = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager");
            string clientVersion = subSoftInfo.subVersion;
            string parData = "nsrsbh=" + nsrsbh + "&clientVersion=" + clientVersion;
            ReturnCompanyInfoModel returnCompanyInfoModel = JsonConvert.DeserializeObject<ReturnCompanyInfoModel>
                (NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetUserOrgUrl"), parData));
            if (returnCompanyInfoModel != null)
            {
                if (!string.IsNullOrEmpty(returnCompanyInfoModel.ERROR))
                {
                    msgstr = returnCompanyInfoModel.ERROR;
                    return null;
                }
                if (returnCompanyInfoModel.SUCCESS.Equals("成功"))
                {
                    return returnCompanyInfoModel.list[0];
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取企业列表
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="isLogin"></param>
        /// <returns></returns>
        public EnterpriseListInfoResult GetUserOrgList(string userName, string isLogin)
        {
            if (!NetWorkHelper.IsConnectedInternet())
            {
                return null;
            }
            string parData = "userName=" + userName + "&isLogin=" + isLogin;
            string result = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetPersonalOrgList"), parData);
            // HttpGet's network-failure sentinel yields an empty result object, while no
            // connectivity or a null deserialization yields null.
            if (result.Equals("网络异常"))
            {
                return new EnterpriseListInfoResult();
            }
            EnterpriseListInfoResult enterpriseListInfoResult = JsonConvert.DeserializeObject<EnterpriseListInfoResult>(result);
            if (enterpriseListInfoResult != null)
            {
                return enterpriseListInfoResult;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 增加企业的信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public tiripPackage AddCompanyInfoModel(PostCompanyInfoModel info)
        {
            string xmlstr = XmlHelper.Serializer<PostCompanyInfoModel>(info);
            string outstr = "";
            // The company info is posted as XML under this interface code. The text returned
            // through outstr is discarded, and the tiripPackage reply is returned unchanged.
            return CommonBLL.PostData(xmlstr, "ZXTFPGL_SCQYXXJK", ref outstr);
        }

        /// <summary>
        /// E融资服务需求=》 业务逻辑
        /// 获取财务人员信息
        /// </summary>
        /// <param name="nsrsbh"></param>
        /// <param name="orgID"></param>
        /// <returns></returns>
        public List<uInfoList> GetOrganizationPersonal(string nsrsbh, string orgID)
        {
            // For this endpoint the taxpayer number is sent under the TaxID parameter name.
            string parData = "TaxID=" + nsrsbh + "&orgID=" + orgID;
            UserInfoListResult userInfoListResult = JsonConvert.DeserializeObject<UserInfoListResult>
                (NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("organizationPersonalUrl"), parData));
            if (userInfoListResult != null)
            {
                // Here an ERROR of "0" means success, unlike the lookups above where any ERROR
                // text means failure; every other outcome returns null.
                if (userInfoListResult.ERROR.Equals("0"))
                {
                    return userInfoListResult.list;
                }
            }
            return null;
        }
    }
}
