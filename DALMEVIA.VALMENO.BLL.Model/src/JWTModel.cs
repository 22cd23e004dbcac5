/*
 * Defines two pairs of token response shapes that differ in typing. One pair keeps status and user
 * type as strings, the other as ints. Each data part carries an access token, a refresh token and
 * a user id.
 */
using System;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /*用户登录JWT接口*/

    public class JWTModel
    {
        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public JWTDataModel data { get; set; }//消息内容  
    }
    /// <summary>
    /// Only this data class is marked Serializable.
    /// </summary>
    [Serializable]
    public class JWTDataModel 
    {
        public string userType { get; set; }//用户类型   1：企业  2：办税人
        public string userId { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }

    }
    public class JWTRspModel
    {
     
        public int status { get; set; }//状态   200：成功 400：失败 
        public string message { get; set; }//消息内容  
        public JWTRspDataModel data { get; set; }//消息内容  
    }
    public class JWTRspDataModel
    {
        public int userType { get; set; }//用户类型   1：企业  2：办税人
        public string accessToken { get; set; }
        public string userId { get; set; }
        public string refreshToken { get; set; }
    }
}
