// Stand-in for SocketLibrary.ClientSocket (TCP client of SocketLibrary, which NuGet does not serve):
// connects, sends UTF-8 text, receives into socketInfo.buffer and raises the events the callers use.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SocketLibrary.Common;

namespace SocketLibrary
{
    public class ClientSocket
    {
        public delegate void OnReceiveMsgHandler();
        public delegate void OnConnectedHandler();
        public delegate void OnFaildConnectHandler();

        public event OnReceiveMsgHandler OnReceiveMsg;
        public event OnConnectedHandler OnConnected;
        public event OnFaildConnectHandler OnFaildConnect;

        public bool _isConnected;
        public Socket _socket;
        public SocketInfo socketInfo = new SocketInfo();

        private readonly string ip;
        private readonly int port;

        public ClientSocket(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        /// <summary>Connects (blocking) and starts receiving on a background thread.</summary>
        public void Start()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socketInfo.socket = _socket;
            try
            {
                _socket.Connect(IPAddress.Parse(ip), port);
                _isConnected = true;
            }
            catch (SocketException)
            {
                _isConnected = false;
                OnFaildConnect?.Invoke();
                return;
            }
            OnConnected?.Invoke();
            Thread reader = new Thread(ReceiveLoop) { IsBackground = true, Name = "SocketLibrary.ClientSocket" };
            reader.Start();
        }

        /// <summary>Sends the text as UTF-8; throws when the connection is not open.</summary>
        public void SendMsg(string msg)
        {
            if (!_isConnected)
            {
                throw new InvalidOperationException("not connected to " + ip + ":" + port);
            }
            _socket.Send(SocketLibrary.Command.MessageText.Encode(msg));
        }

        private void ReceiveLoop()
        {
            byte[] readBuffer = new byte[SocketInfo.BufferSize];
            try
            {
                while (true)
                {
                    int read = _socket.Receive(readBuffer);
                    if (read <= 0)
                    {
                        break;
                    }
                    byte[] data = new byte[read];
                    Array.Copy(readBuffer, data, read);
                    socketInfo.buffer = data;
                    socketInfo.msgBuffer = data;
                    OnReceiveMsg?.Invoke();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            if (_isConnected)
            {
                _isConnected = false;
                OnFaildConnect?.Invoke();
            }
        }

        /// <summary>True when a TCP connection to ip:port opens within the given seconds.</summary>
        public static bool TestConnection(string ip, int port, int timeoutSeconds)
        {
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                try
                {
                    IAsyncResult ar = s.BeginConnect(IPAddress.Parse(ip), port, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(timeoutSeconds)))
                    {
                        return false;
                    }
                    s.EndConnect(ar);
                    return s.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
