namespace DALMEVIA.VALMENO.Plugin.UserCenter
{
    /// <summary>
    /// 消息请求中的用户类型：1 企业，2 办税人
    /// </summary>
    public enum mqUserType
    {
        enterprise = 1,
        person = 2
    }
}
