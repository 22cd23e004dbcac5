namespace veltelix.Model
{
    /// <summary>
    /// 系统参数（veltelix.db syspara 表）
    /// </summary>
    public class Syspara
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
