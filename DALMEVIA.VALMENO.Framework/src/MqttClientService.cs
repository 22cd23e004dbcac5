/*
 * Wraps an M2Mqtt client as a shared instance that connects to a broker, publishes retained
 * messages and reconnects after the connection closes. CreateInstance hands out one instance
 * guarded by a lock. The constructor wires the client's close and publish events, and Connect must
 * succeed before PublishInfo can deliver anything. When the connection closes, the handler moves
 * onto the WPF dispatcher and starts a background thread that retries Connect every three seconds
 * until it succeeds, restoring this instance as the shared one if SetInstanceNull had cleared it.
 */
namespace DALMEVIA.VALMENO.Framework
{
    using System;
    using System.Text;
    using System.Windows;
    using uPLibrary.Networking.M2Mqtt;
    using uPLibrary.Networking.M2Mqtt.Messages;
    using DALMEVIA.VALMENO.BLL.Model;
    using DALMEVIA.VALMENO.Common.Common;

    public class MqttClientService
    {
        private static volatile MqttClientService _instance = null;
        private static readonly object LockHelper = new object();

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once an instance exists, and the
        /// inner check stops two threads that both saw null from each building one. An instance
        /// whose client failed to construct is also replaced.
        /// </summary>
        public static MqttClientService CreateInstance()
        {
            if (_instance == null || _instance.SubscribeClient == null)
            {
                lock (LockHelper)
                {
                    if (_instance == null || _instance.SubscribeClient == null)
                    {
                        _instance = new MqttClientService();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Clears the shared reference before disconnecting, so the next CreateInstance builds a
        /// fresh service while callers still holding this one keep a working object.
        /// </summary>
        public void SetInstanceNull()
        {
            _instance = null;
            if (SubscribeClient != null && SubscribeClient.IsConnected)
            {
                SubscribeClient.Disconnect();
            }
        }

        public MqttClient SubscribeClient { get; set; }

        /// <summary>
        /// If building the client throws, the error is only logged and SubscribeClient stays null,
        /// which CreateInstance treats as a reason to rebuild.
        /// </summary>
        public MqttClientService()
        {
            try
            {
                this.SubscribeClient = new MqttClient(SystemParamsHelper.MqttPort)
                {
                    ProtocolVersion = MqttProtocolVersion.Version_3_1
                };
                this.SubscribeClient.ConnectionClosed += new MqttClient.ConnectionClosedEventHandler(this.SubscribeClient_ConnectionClosed);
                this.SubscribeClient.MqttMsgPublishReceived += new MqttClient.MqttMsgPublishEventHandler(this.SubscribeClient_MqttMsgPublishReceived);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + "构造函数异常", ex);
            }
        }

        public bool Connect()
        {
            bool flag = false;
            try
            {
                // Returns true without calling Connect again when a session is already live.
                if (this.SubscribeClient.IsConnected)
                {
                    return true;
                }
                this.SubscribeClient.Connect("DALMEVIA.VALMENO.PC.SITE.MQTT", "<MQTT_USERNAME>", "<MQTT_PASSWORD>");
                if (this.SubscribeClient.IsConnected)
                {
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + "在连接服务时异常", ex);
            }
            // False covers both a connect that ended without a session and any exception,
            // including one from a null client.
            return flag;
        }

        public bool PublishInfo(string topic, object msg)
        { 
            bool flag = false;
            try
            {
                string content = string.Empty;
                // Sent at QoS 1 with the retain flag set, so the broker keeps this payload as the
                // topic's last value and delivers it to later subscribers.
                SubscribeClient.Publish(topic, Encoding.UTF8.GetBytes(content), MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE, true);
                flag = true;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + "在消息推送时异常", ex);
            }
            return flag;
        }

        private void SubscribeClient_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
        }

        private void SubscribeClient_ConnectionClosed(object sender, EventArgs e)
        {
            // 在主线程中执行操作
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Invoke blocks the client's thread until the dispatcher runs this check. The
                // reconnect loop runs on its own thread so it never occupies the UI thread, and
                // IsBackground keeps that thread from holding the process open.
                if (!SubscribeClient.IsConnected)
                {
                    //服务断开则重连
                    System.Threading.Thread worker = new System.Threading.Thread(ReconnectMqtt);
                    worker.IsBackground = true;
                    worker.Name = "SubscribeMqttReconnect";
                    worker.Start();
                }
            }));
        }

        private void ReconnectMqtt()
        {
            while (true)
            {
                if (NetWorkHelper.IsConnectedInternet())
                {
                    try
                    {
                        LogHelper.WriteLog(string.Concat(new object[] { base.GetType(), "订阅服务断开开始重新连接" }));
                        // Keeps the shared instance on this service, whose client Connect below
                        // reopens.
                        lock (LockHelper)
                        {
                            if (_instance == null)
                            {
                                _instance = this;
                            }
                        }
                        if (Connect())
                        {
                            LogHelper.WriteLog(string.Concat(new object[] { base.GetType(), "订阅服务断开重新连接成功" }));
                            break;
                        }
                        LogHelper.WriteLog(string.Concat(new object[] { base.GetType(), "订阅服务断开重新连接失败" }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.ErrorLog(base.GetType() + "订阅服务重连异常", ex);
                    }
                }
                else
                {
                    LogHelper.WriteLog(string.Concat(new object[] { base.GetType(), "订阅服务重连网络未连同" }));
                }
                // Waits three seconds after every failed pass, whether the network check, the
                // connect or an exception ended it; only a successful Connect leaves the loop.
                System.Threading.Thread.Sleep(3000);
            }
        }
    }
}
