/*
 * Keeps one shared MQTT connection for the application, remembers the topic arrays it has
 * subscribed, and hands incoming messages to the main window on the UI dispatcher. Callers get the
 * instance through GetInstance and then call MsgSub or Unsubscribe, which put the configured
 * "topic" value in front of the topic names and connect first if no client exists yet. MqttConnect
 * builds a fresh client from app config and wires the receive and closed handlers, so each
 * reconnect replaces client. When the connection closes, the handler retries MqttConnect until ten
 * attempts in a row fail, and subscribes again to everything in topicList. Topics containing
 * "_score" are handled as score messages and acknowledged by publishing back; all others are
 * parsed as notices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using uPLibrary.Networking.M2Mqtt;
using DALMEVIA.VALMENO.Framework;
using uPLibrary.Networking.M2Mqtt.Messages;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Model;
using System.Windows;
using Microsoft.Win32;
using System.Security.Cryptography;
namespace DALMEVIA.VALMENO.MainApp
{
    public class MqttClientUtil
    {
        /// <summary>
        /// Created lazily by GetInstance; the private constructor leaves that as the only way to
        /// get an instance.
        /// </summary>
        private static MqttClientUtil uniqueInstance;
        // MQ连接
        public MqttClient client;
        // 订阅主题列表
        private List<string[]> topicList = new List<string[]>();
        // 重连次数
        private int frequency = 10;
        private string notId = "";
        private string time = "";

        private MqttClientUtil()
        {

        }

        /// <summary>
        /// The first call only constructs the instance, without connecting; every later call
        /// returns that same object.
        /// </summary>
        public static MqttClientUtil GetInstance()
        {
            if (uniqueInstance == null)
            {
                uniqueInstance = new MqttClientUtil();
            }
            return uniqueInstance;
        }

        /// <summary>
        /// 订阅主题
        /// </summary>
        /// <param name="topic"></param>
        public void MsgSub(string[] topic)
        {
            try
            {
                string clientId = GlobalManager.instance.GetAppConfigValue("topic");
                // Only the first element gets the prefix, and it is written back into the caller's
                // array.
                topic[0] = clientId + topic[0];
                if (topicList.Contains(topic))
                {
                    return;
                }
                byte[] qos = { MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE };
                // With no client yet, subscribing connects first; any exception from connecting or
                // from Subscribe is caught and logged below.
                if (client == null)
                {
                    this.MqttConnect();
                }
                client.Subscribe(topic, qos);

                // Stored so the reconnection handler can subscribe it again on a new client.
                topicList.Add(topic);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("MQ消息订阅问题", ex);
            }
        }
        /// <summary>
        /// 取消订阅主题
        /// </summary>
        /// <param name="topic"></param>
        public void Unsubscribe(string[] topic)
        {
            try
            {
                string clientId = GlobalManager.instance.GetAppConfigValue("topic");
                for (int i = 0; i < topic.Length; i++)
                {
                    // Unlike MsgSub, every element gets the prefix here, and the caller's array is
                    // changed in place.
                    topic[i] = clientId + topic[i];
                }
                byte[] qos = { MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE };
                if (client == null)
                {
                    this.MqttConnect();
                }
                client.Unsubscribe(topic);
                // Drops each stored array whose elements all appear in the prefixed list; with
                // prefix "P", unsubscribing ["a","b"] removes stored ["Pa"] and ["Pa","Pb"] but
                // keeps ["Pa","Pc"].
                topicList.RemoveAll(t => t.All(s => topic.Contains(s)));
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("MQ消息取消订阅问题", ex);
            }
        }

        ///<summary>
        ///连接MQ
        /// </summary>
        public bool MqttConnect()
        {
            // A connected client is reused; otherwise a new client replaces the old one, even when
            // the old one exists but is disconnected.
            if (client == null || !client.IsConnected)
            {
                string ip = GlobalManager.instance.GetAppConfigValueEncrypt("NqUServerIP");
                string port = GlobalManager.instance.GetAppConfigValue("NqUServerIport");
                string clientId = GlobalManager.instance.GetAppConfigValue("clientId");
                string tempclientId = clientId;
                // Adds the first five characters of a new GUID, so each connection attempt gives
                // the broker a different client ID.
                clientId = tempclientId + Guid.NewGuid().ToString().Substring(0, 5);
                string userName = GlobalManager.instance.GetAppConfigValue("NqUSerName");
                string password = GlobalManager.instance.GetAppConfigValueEncrypt("NqUSerPwd");
                try
                {
                    client = new MqttClient(ip, Convert.ToInt32(port.ToString()), false, null, null, MqttSslProtocols.None);
                    client.MqttMsgPublishReceived += messageReceive;
                    client.ConnectionClosed += client_ConnectionClosed;
                    // Clean session is true and keep-alive is 20 seconds; with a clean session the
                    // broker keeps no subscriptions between connections, which is why the closed
                    // handler subscribes again.
                    client.Connect(clientId, userName, password, true, 20);
                    return client.IsConnected;
                }
                catch (Exception)
                {
                    // A failure while creating or connecting the client is returned as false
                    // rather than thrown.
                    return false;
                }
            }
            else
            {
                return client.IsConnected;
            }
        }
        /// <summary>
        /// 处理与MQ断开连接后的重连
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void client_ConnectionClosed(object sender, EventArgs e)
        {
            // The retry loop runs on the UI dispatcher, not on the thread that raised the event.
            Application.Current.Dispatcher.BeginInvoke(((Action)(() =>
            {
                try
                {
                    while (!client.IsConnected)
                    {
                        // frequency counts the failed attempts still allowed; each failure lowers
                        // it by one, and after ten failures in a row it is set back to 10 for the
                        // next close event and the loop stops.
                        if (frequency == 0)
                        {
                            LogHelper.WriteLog("MQ重连10次失败！");
                            frequency = 10;
                            client.Disconnect();
                            break;
                        }
                        try
                        {
                            // Each successful MqttConnect builds a new client, so every stored
                            // topic array is subscribed again on it and the counter goes back to
                            // 10.
                            if (this.MqttConnect())
                            {
                                frequency = 10;
                                //重新订阅原先的主题
                                byte[] qos = { MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE };
                                foreach (string[] str in topicList)
                                {
                                    client.Subscribe(str, qos);
                                }

                            }
                            else
                            {
                                LogHelper.WriteLog("MQ重连失败！");
                                frequency--;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("MQ重连失败！" + ex.ToString());
                            frequency--;
                        }

                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("mq重连错误", ex);
                }
            })));
        }
        /// <summary>
        /// 接收消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void messageReceive(object sender, MqttMsgPublishEventArgs e)
        {
            string topic = e.Topic;
            var mqclient = (uPLibrary.Networking.M2Mqtt.MqttClient)sender;
            // Topics containing "_score" carry score messages; every other topic is handled as a
            // notice.
            if (!topic.Contains("_score"))
            {                
                //接收任务消息
                string content = Encoding.UTF8.GetString(e.Message);
                try
                {
                    NoticeInfo noteinfo = JsonConvert.DeserializeObject<NoticeInfo>(content);
                    if (!String.IsNullOrEmpty(content))                   {
                        Application.Current.Dispatcher.BeginInvoke(((Action)(() =>
                        {
                            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                            LogHelper.WriteLogInfo("Mq调用");
                            // The notice's infoType string is parsed as an int and passed to the
                            // main window together with the raw JSON text.
                            mainWindow.GetMQMessage(content, int.Parse(noteinfo.infoType));
                        })));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("MQ消息接收问题", ex);
                }
            }
            else
            {
                //接收积分消息
                try
                {
                    string content = Encoding.UTF8.GetString(e.Message);
                    score_rule_config srinfo = JsonConvert.DeserializeObject<score_rule_config>(content);
                    if (srinfo != null)
                    {

                        string content1 = string.Empty;
                        // content1 is set only when userType is "0" or "1"; any other value leaves
                        // it empty, so nothing is pushed or acknowledged.
                        if (srinfo.userType.Equals(0.ToString()))
                        {
                            content1 = srinfo.score.ToString();
                        }
                        else if (srinfo.userType.Equals(1.ToString()))
                        {
                            content1 = srinfo.score.ToString();
                        }
                        if (!string.IsNullOrEmpty(content1))
                        {
                            Application.Current.Dispatcher.BeginInvoke(((Action)(() =>
                            {
                                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                                // The main window gets the object serialized again, not the
                                // original message text.
                                mainWindow.PushScore(JsonConvert.SerializeObject(srinfo));
                                try
                                {
                                    string clientId = GlobalManager.instance.GetAppConfigValue("topic");
                                    // The acknowledgement goes to the incoming topic with the
                                    // configured prefix in front, sent with exactly-once QoS and
                                    // the retain flag set, carrying a fixed text reply.
                                    topic = clientId + topic;
                                    mqclient.Publish(topic, System.Text.Encoding.UTF8.GetBytes("积分已收"), MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE, true);
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.ErrorLog("MQ消息发送失败", ex);
                                }
                            })));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("MQ积分接收问题", ex);
                }
            }
        }

        #region 关闭MQ
        public void Disconnect()
        {
            try
            {
                // Closing is skipped when there is no client or it is already disconnected.
                if (client != null && client.IsConnected)
                {
                    client.Disconnect();
                }
            }
            catch (Exception e)
            {
                LogHelper.ErrorLog("关闭MQ异常", e);
            }
        }
        #endregion

        #region 是否连接到MQ
        /// <summary>
        /// Returns false when no client has been created; otherwise returns the client's own
        /// connection state.
        /// </summary>
        public bool IsConnect()
        {
            if (client == null)
            {
                return false;
            }
            return client.IsConnected;
        }
        #endregion
    }
}
