/*
 * Result of reading a tax device; per its summary, an empty MsgData means success, whatever Code
 * holds.
 */
namespace veltelix.Model
{
    /// <summary>
    /// 读取税盘的结果：MsgData 为空表示读取成功
    /// </summary>
    public class Msg
    {
        public int Code { get; set; }
        public string MsgData { get; set; }
        public int Stype { get; set; }
        public string DeviceNo { get; set; }
        public string TaxpayerNo { get; set; }
        public string TaxpayerName { get; set; }
    }
}
