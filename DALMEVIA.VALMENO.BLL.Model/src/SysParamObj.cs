/*
 * Wraps one system parameter value in a public string field.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class SysParamObj
    {
        /// <summary>
        /// 参数值
        /// </summary>
        public string value;
    }
}
