namespace CertificateDetectionService.Common
{
    /// <summary>
    /// 服务器地址配置项（GlobalManager.GetServerUrl 的 appSettings 键）
    /// </summary>
    public class Constant
    {
        /// <summary>按税盘号查询税盘信息</summary>
        public const string NET_CONFIG_GET_ONE = "GetTaxDiscByDiscNoUrl";
        /// <summary>按税盘号删除税盘信息</summary>
        public const string NET_CONFIG_DELETE_ONE = "DelTaxDiscByDiscNoUrl";
    }
}
