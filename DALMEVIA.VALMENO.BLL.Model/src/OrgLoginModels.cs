/*
 * Represents an organisation login response in two forms: one keeps data as a raw string, and the
 * other holds data as a model of identifiers, tokens and time fields. No conversion between the
 * two forms exists in these classes.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    //企业登陆
    public class orgLoginRspEncModel
        
    {

        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public string data { get; set; }//消息内容  

    }
    public class orgLoginRspDataModel 

    {

        public string areaCode { get; set; }//登陆地址
        public string nsrsbh { get; set; }//纳税人识别号
        public string userName { get; set; }//账号id
        public string experience { get; set; }//有效日期
        public string accessToken { get; set; }
        public string userId { get; set; }
        /// <summary>
        /// systemTime and experience are strings, and nothing here parses or validates them.
        /// </summary>
        public string systemTime { get; set; }
        public string orgId { get; set; }//登陆ID
        public string refreshToken { get; set; }

    }
    public class orgLoginRspModel
    {

        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public orgLoginRspDataModel data { get; set; }//消息内容  
    }
}
