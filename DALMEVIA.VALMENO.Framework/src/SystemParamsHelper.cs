using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.Common
{
    /// <summary>
    /// 系统参数
    /// </summary>
    public static class SystemParamsHelper
    {
        /// <summary>
        /// MQTT 服务地址（MqttClient(string) 的主机名；app.config 的 NqUServerIP，加密保存）
        /// </summary>
        public static string MqttPort
        {
            get { return GlobalManager.instance.GetAppConfigValueEncrypt("NqUServerIP"); }
        }
    }
}
