/*
 * Models personal login in three parts. The request carries the user name, registration type and
 * password, plus optional organisation and client details. The response comes in a raw-string form
 * and a typed form, and the typed data holds profile fields, tokens and two IndexButton lists. The
 * two response classes spell their message property differently, message versus msg, so code that
 * maps by name must use each spelling.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    //个人登陆
    //个人端办税人登录接口请求报文
    public class PerLoginModel
    {
        /// 用户名（身份证）
        public string userName { get; set; }
        /// 注册类型（1个人 2企业）
        public string regType { get; set; }
        /// 密码
        public string password { get; set; }
        /// 申报系统的登录页传，公共服务平台的登录页传为空
        public string orgId { get; set; }
        /// 非必填，传值表示为个人用户关联了对应社保编号的该企业
        public string nsrsbh { get; set; }
        /// <summary>
        /// These four client fields also appear on the other login requests, so client details can
        /// be filled the same way for each of them.
        /// </summary>
        public string ip { get; set; }
        public string clientVersion { get; set; }
        public string operatingSystem { get; set; }
        public string deviceId { get; set; }
    }

    /// <summary>
    /// The user type is spelled usertype here but userType in the token models, so code that reads
    /// both must use each spelling.
    /// </summary>
    public class perLoginRspDataModel 
    {
        public string usertype { get; set; }//用户类型   1：企业  2：办税人
        public string userId { get; set; }
        public string userName { get; set; }//账户名
        public string userShowName { get; set; }//用户姓名
        public string systemTime { get; set; }//登陆时间
        public string experience { get; set; }//有效期
        /// <summary>
        /// personalExperience sits beside experience, and both are unparsed strings.
        /// </summary>
        public string personalExperience { get; set; }
        public string orgId { get; set; }
        public string nsrsbh { get; set; }
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string mail { get; set; }
        public string position { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public string orgareaCode { get; set; }
        public string orgName { get; set; }
        public string orgUserId { get; set; }
        public string sex { get; set; }
        //拓展工具栏按钮，包括常用功能、常用工具、研报一览
        public List<IndexButton> configButtons { get; set; }  
        /// <summary>
        /// Neither button list has an initializer, so both stay null until assigned; callers must
        /// check for null before iterating.
        /// </summary>
        public List<IndexButton> noticeButtons { get; set; }

    }

    public class perLoginRspEncModel
    {

        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public string data { get; set; }//消息内容  

    }

    public class perLoginRspModel
    {

        public string status { get; set; }//状态   成功：1 失败：0
        public string msg { get; set; }//消息内容  
        public perLoginRspDataModel data { get; set; }//消息内容  
    }
}
