/*
 * Methods exposed to pages as messageApp, which read the logged-in user from
 * UserAndSoftInfo.loginReturnInfo and return query results as JSON strings. The three unread
 * queries differ only in the type they pass to NoticeControlBll.UnreadNotice: 0, 1 and 2. Each
 * returns an empty string when nobody is logged in or the list is empty, so callers must treat ""
 * as no data rather than parse it. getGGList always returns JSON, and getAd returns an empty
 * string on every path.
 */
using System;
using System.Collections.Generic;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class MessageEventHandler : JSEventHandler
    {
        /// <summary>
        /// 获得消息通知
        /// </summary>
        /// <returns></returns>
        public String getUnreadNotice()
        {
            // Each call creates a new NoticeControlBll. The user and tax IDs come from the login
            // record, read fresh each time.
            String user_id = "0"; int type = 0;
            //查询未读的消息通知
            String tax = String.Empty;
            NoticeControlBll ncbl = new NoticeControlBll();
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                user_id = UserAndSoftInfo.loginReturnInfo.USER_ID;
                tax = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                List<NoticeModel> myNoticeModelList = ncbl.UnreadNotice(type, user_id, tax);
                // A non-empty list is serialized as a JSON array of NoticeModel; two unread items
                // give a two-element array.
                if (myNoticeModelList.Count > 0)
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(myNoticeModelList);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 获得事件提醒
        /// </summary>
        /// <returns></returns>
        public String getUnreadEvent()
        {
            // Same flow as getUnreadNotice, with type 1.
            String user_id = "0"; int type = 1;
            //查询未读的消息通知
            String tax = String.Empty;
            NoticeControlBll ncbl = new NoticeControlBll();
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                user_id = UserAndSoftInfo.loginReturnInfo.USER_ID;
                tax = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                List<NoticeModel> myNoticeModelList = ncbl.UnreadNotice(type, user_id, tax);
                if (myNoticeModelList.Count > 0)
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(myNoticeModelList);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 获得消息列表
        /// </summary>
        /// <returns></returns>
        public String getUnreadMessage()
        {
            // Same flow as getUnreadNotice, with type 2.
            String user_id = "0"; int type = 2;
            //查询未读的消息通知
            String tax = String.Empty;
            NoticeControlBll ncbl = new NoticeControlBll();
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                user_id = UserAndSoftInfo.loginReturnInfo.USER_ID;
                tax = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                List<NoticeModel> myNoticeModelList = ncbl.UnreadNotice(type, user_id, tax);
                if (myNoticeModelList.Count > 0)
                {

                    return Newtonsoft.Json.JsonConvert.SerializeObject(myNoticeModelList);
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }



        /// <summary>
        /// 公告的列表
        /// </summary>
        /// <returns></returns>
        public String getGGList()
        {
            // Unlike the unread queries, this one runs even with no login, passing user_id "0" and
            // an empty tax ID. It serializes whatever the BLL returns, including an empty list.
            String user_id = "0";
            String tax = String.Empty;
            NoticeControlBll ncbl = new NoticeControlBll();
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                user_id = UserAndSoftInfo.loginReturnInfo.USER_ID;
                tax = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(ncbl.getGgListUnreadAndisShow(user_id, tax));

        }

        /// <summary>
        /// 获得广告内容
        /// </summary>
        /// <returns></returns>
        public String getAd()
        {
            // Returns an empty string whether or not a user is logged in.
            AdBLL abll = new AdBLL();
            string userId = "";
            string orgid = "";
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
                if (!String.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                {
                    orgid = UserAndSoftInfo.loginReturnInfo.ORGID;
                }
                return "";


            }
            else
            {
                return "";
            }
        }
    }
}
