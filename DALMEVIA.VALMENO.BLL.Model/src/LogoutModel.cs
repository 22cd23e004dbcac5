namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Logout reply in which data is a bare string.
    /// </summary>
    public class LogoutModel
    {
        public string status { get; set; }//状态   成功：1 失败：0
        public string message { get; set; }//消息内容  
        public string data { get; set; }//消息内容  
    }
}
