/*
 * Result wrapper that carries success and error strings and a message alongside a list of notice
 * models for the caller.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 消息返回model
    /// </summary>
    public class NoticeModelResult
    {

        public string SUCCESS { get; set; }
        public string ERROR { get; set; }
        public string message { get; set; }
        public List<NoticeModel> array { get; set; }
    }
}
