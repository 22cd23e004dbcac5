/*
 * Holds the single parameter key, set by the constructor, for a request that asks the server for a
 * parameter value by its key.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 按参数键查询服务器端参数（getPsystemValueByKey）的请求
    /// </summary>
    public class SysParamModel
    {
        public SysParamModel(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// 参数键
        /// </summary>
        public string key;
    }
}
