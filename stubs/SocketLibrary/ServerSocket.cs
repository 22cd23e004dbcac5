// Stand-in for SocketLibrary.ServerSocket (TCP server of SocketLibrary, which NuGet does not serve):
// listens, keeps one SocketInfo per client under "ip:port" in _listSocketInfo, stores each message
// in msgBuffer and raises OnConnected / OnReceiveMsg / OnDisConnected with that key.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SocketLibrary.Common;

namespace SocketLibrary
{
    public class ServerSocket
    {
        public delegate void OnReceiveMsgHandler(string key);
        public delegate void OnConnectedHandler(string key);

        public event OnReceiveMsgHandler OnReceiveMsg;
        public event OnConnectedHandler OnConnected;
        public event OnReceiveMsgHandler OnDisConnected;

        public Dictionary<string, SocketInfo> _listSocketInfo = new Dictionary<string, SocketInfo>();

        private readonly string ip;
        private readonly int port;
        private Socket listener;
        private volatile bool running;

        public ServerSocket(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        public void Start()
        {
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Bind(new IPEndPoint(IPAddress.Parse(ip), port));
            listener.Listen(100);
            running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "SocketLibrary.ServerSocket" }.Start();
        }

        public void Stop()
        {
            running = false;
            try
            {
                listener?.Close();
            }
            catch (SocketException)
            {
            }
            lock (_listSocketInfo)
            {
                foreach (SocketInfo info in _listSocketInfo.Values)
                {
                    try
                    {
                        info.socket.Close();
                    }
                    catch (SocketException)
                    {
                    }
                }
                _listSocketInfo.Clear();
            }
        }

        /// <summary>Sends the text as UTF-8 to the client stored under key.</summary>
        public void SendMsg(string msg, string key)
        {
            SocketInfo info;
            lock (_listSocketInfo)
            {
                if (!_listSocketInfo.TryGetValue(key, out info))
                {
                    return;
                }
            }
            info.socket.Send(SocketLibrary.Command.MessageText.Encode(msg));
        }

        private void AcceptLoop()
        {
            while (running)
            {
                Socket client;
                try
                {
                    client = listener.Accept();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                SocketInfo info = new SocketInfo { socket = client, key = client.RemoteEndPoint.ToString() };
                lock (_listSocketInfo)
                {
                    _listSocketInfo[info.key] = info;
                }
                OnConnected?.Invoke(info.key);
                new Thread(() => ReceiveLoop(info)) { IsBackground = true }.Start();
            }
        }

        private void ReceiveLoop(SocketInfo info)
        {
            try
            {
                while (true)
                {
                    int read = info.socket.Receive(info.buffer);
                    if (read <= 0)
                    {
                        break;
                    }
                    byte[] data = new byte[read];
                    Array.Copy(info.buffer, data, read);
                    info.msgBuffer = data;
                    OnReceiveMsg?.Invoke(info.key);
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (_listSocketInfo)
            {
                _listSocketInfo.Remove(info.key);
            }
            try
            {
                info.socket.Close();
            }
            catch (SocketException)
            {
            }
            OnDisConnected?.Invoke(info.key);
        }
    }
}
