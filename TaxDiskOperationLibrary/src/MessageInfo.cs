using System;


namespace TaxDiskOperationLibrary
{
    /// <summary>
    /// Result of a check or device call: code is 0 on success, otherwise a local failure code or
    /// the error code reported by the crypto control.
    /// </summary>
    public class MessageInfo
    {
        /// <summary>
        /// 返回的代码(0 代表成功 -1代表操作符号或检查失败）
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 返回的消息
        /// </summary>
        public String msgData { get; set; }

    }
}
