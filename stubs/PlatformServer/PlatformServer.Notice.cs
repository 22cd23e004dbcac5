// Stand-in for the platform server: the notice window's (018 ShowNotice) report that a user has read
// a notice (RequestData business uploadNotice, from NoticeControlBll.SetReadNew). The server remembers
// who read which notice; a report without a notice id or user is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        readonly List<KeyValuePair<string, string>> _noticeReads = new List<KeyValuePair<string, string>>();

        /// <summary>The ids of the notices userId has reported read, in the order of the reports.</summary>
        public List<string> NoticesReadBy(string userId)
        {
            lock (_noticeReads) return _noticeReads.Where(r => r.Key == userId).Select(r => r.Value).ToList();
        }

        [Business("uploadNotice")]
        object UploadNotice(Call call, JToken content)
        {
            string noticeId = (string)content?["noticeId"], userId = (string)content?["userId"];
            if (string.IsNullOrEmpty(noticeId) || string.IsNullOrEmpty(userId))
                throw new BusinessException("9001", "缺少通知或用户");
            lock (_noticeReads) _noticeReads.Add(new KeyValuePair<string, string>(userId, noticeId));
            return null;
        }
    }
}
