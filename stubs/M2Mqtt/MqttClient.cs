// Stand-in for M2Mqtt's MqttClient (uPLibrary.Networking.M2Mqtt; no MQTT client served by NuGet runs
// on net48): a plain MQTT 3.1/3.1.1 client over TCP with the members the project calls: Connect,
// IsConnected, Disconnect, Publish, Subscribe, Unsubscribe and the two events. No TLS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        public delegate void ConnectionClosedEventHandler(object sender, EventArgs e);
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        public event ConnectionClosedEventHandler ConnectionClosed;
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        public const int DefaultPort = 1883;

        private readonly string host;
        private readonly int port;
        private readonly object writeLock = new object();
        private TcpClient tcp;
        private Stream stream;
        private Timer pingTimer;
        private int nextId;

        public MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.Version_3_1_1;

        public bool IsConnected { get; private set; }

        public MqttClient(string brokerHostName)
            : this(brokerHostName, DefaultPort, false, null, null, MqttSslProtocols.None)
        {
        }

        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert, X509Certificate clientCert, MqttSslProtocols sslProtocol)
        {
            // Real M2Mqtt opens an SSL stream when secure is true; this stub throws instead, so
            // only plain TCP brokers can be reached.
            if (secure)
            {
                throw new NotSupportedException("TLS is not supported by this MQTT stand-in");
            }
            host = brokerHostName;
            port = brokerPort;
        }

        public byte Connect(string clientId, string username, string password)
        {
            return Connect(clientId, username, password, true, 60);
        }

        /// <summary>Opens the link and sends CONNECT; returns the broker's CONNACK code (0 = accepted).</summary>
        public byte Connect(string clientId, string username, string password, bool cleanSession, ushort keepAlivePeriod)
        {
            // A failed connection surfaces here as the SocketException from TcpClient, where real
            // M2Mqtt wraps it in MqttConnectionException.
            tcp = new TcpClient(host, port);
            stream = tcp.GetStream();
            MemoryStream body = new MemoryStream();
            if (ProtocolVersion == MqttProtocolVersion.Version_3_1)
            {
                WriteString(body, "MQIsdp");
            }
            else
            {
                WriteString(body, "MQTT");
            }
            body.WriteByte((byte)ProtocolVersion);
            byte flags = (byte)(cleanSession ? 0x02 : 0x00);
            if (username != null)
            {
                flags |= 0x80;
            }
            if (password != null)
            {
                flags |= 0x40;
            }
            body.WriteByte(flags);
            body.WriteByte((byte)(keepAlivePeriod >> 8));
            body.WriteByte((byte)keepAlivePeriod);
            WriteString(body, clientId);
            if (username != null)
            {
                WriteString(body, username);
            }
            if (password != null)
            {
                WriteString(body, password);
            }
            Send(0x10, body.ToArray());

            // Real M2Mqtt waits for CONNACK with a timeout and throws MqttCommunicationException
            // when none comes; this read blocks until the broker answers or closes.
            int type = ReadPacket(out byte[] reply);
            byte code = (type == 0x20 && reply.Length >= 2) ? reply[1] : (byte)0xFF;
            if (code != 0)
            {
                tcp.Close();
                return code;
            }
            IsConnected = true;
            new Thread(ReadLoop) { IsBackground = true, Name = "M2Mqtt.MqttClient" }.Start();
            if (keepAlivePeriod > 0)
            {
                // Unlike real M2Mqtt, which pings only after an idle keep-alive period and closes
                // the link when no PINGRESP comes, this timer sends PINGREQ at a fixed interval
                // and never checks the reply.
                pingTimer = new Timer(_ => SafeSend(0xC0, new byte[0]), null, keepAlivePeriod * 1000, keepAlivePeriod * 1000);
            }
            return code;
        }

        public void Disconnect()
        {
            SafeSend(0xE0, new byte[0]);
            Close();
        }

        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            // Real M2Mqtt queues QoS 1 and 2 messages and resends them until acknowledged; here
            // the packet is written once and any PUBACK or PUBCOMP is ignored.
            ushort id = NextId();
            MemoryStream body = new MemoryStream();
            WriteString(body, topic);
            if (qosLevel > 0)
            {
                WriteId(body, id);
            }
            body.Write(message, 0, message.Length);
            Send((byte)(0x30 | (qosLevel << 1) | (retain ? 1 : 0)), body.ToArray());
            return id;
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            ushort id = NextId();
            MemoryStream body = new MemoryStream();
            WriteId(body, id);
            for (int i = 0; i < topics.Length; i++)
            {
                WriteString(body, topics[i]);
                body.WriteByte(qosLevels[i]);
            }
            Send(0x82, body.ToArray());
            return id;
        }

        public ushort Unsubscribe(string[] topics)
        {
            ushort id = NextId();
            MemoryStream body = new MemoryStream();
            WriteId(body, id);
            foreach (string topic in topics)
            {
                WriteString(body, topic);
            }
            Send(0xA2, body.ToArray());
            return id;
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    int header = ReadPacket(out byte[] body);
                    if (header < 0)
                    {
                        break;
                    }
                    int type = header & 0xF0;
                    if (type == 0x30)
                    {
                        OnPublish(header, body);
                    }
                    else if (type == 0x50)
                    {
                        // PUBREC for an outgoing QoS 2 message: release it.
                        SafeSend(0x62, new byte[] { body[0], body[1] });
                    }
                    else if (type == 0x60)
                    {
                        // PUBREL for an incoming QoS 2 message: complete it.
                        SafeSend(0x70, new byte[] { body[0], body[1] });
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            bool wasConnected = IsConnected;
            Close();
            if (wasConnected)
            {
                ConnectionClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnPublish(int header, byte[] body)
        {
            int qos = (header >> 1) & 0x03;
            int topicLength = (body[0] << 8) | body[1];
            string topic = Encoding.UTF8.GetString(body, 2, topicLength);
            int pos = 2 + topicLength;
            if (qos > 0)
            {
                byte[] id = { body[pos], body[pos + 1] };
                pos += 2;
                SafeSend(qos == 1 ? (byte)0x40 : (byte)0x50, id);
            }
            byte[] message = new byte[body.Length - pos];
            Array.Copy(body, pos, message, 0, message.Length);
            // Real M2Mqtt raises this event from a separate dispatch thread, and for QoS 2 only
            // after PUBREL; here it runs on the reading thread as soon as PUBLISH arrives, so a
            // blocking handler holds up all incoming packets.
            MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(topic, message, (byte)qos, (header & 0x01) == 1));
        }

        private void Close()
        {
            IsConnected = false;
            pingTimer?.Dispose();
            pingTimer = null;
            tcp?.Close();
        }

        private ushort NextId()
        {
            int id = Interlocked.Increment(ref nextId) & 0xFFFF;
            return (ushort)(id == 0 ? 1 : id);
        }

        private void SafeSend(byte header, byte[] body)
        {
            try
            {
                Send(header, body);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void Send(byte header, byte[] body)
        {
            if (stream == null)
            {
                throw new InvalidOperationException("not connected");
            }
            MemoryStream packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                if (length > 0)
                {
                    digit |= 0x80;
                }
                packet.WriteByte(digit);
            }
            while (length > 0);
            packet.Write(body, 0, body.Length);
            lock (writeLock)
            {
                stream.Write(packet.ToArray(), 0, (int)packet.Length);
            }
        }

        /// <summary>Reads one packet; returns its first header byte, or -1 when the link closed.</summary>
        private int ReadPacket(out byte[] body)
        {
            body = null;
            int header = stream.ReadByte();
            if (header < 0)
            {
                return -1;
            }
            int length = 0;
            int multiplier = 1;
            int digit;
            do
            {
                digit = stream.ReadByte();
                if (digit < 0)
                {
                    return -1;
                }
                length += (digit & 0x7F) * multiplier;
                multiplier *= 128;
            }
            while ((digit & 0x80) != 0);
            body = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(body, read, length - read);
                if (n <= 0)
                {
                    return -1;
                }
                read += n;
            }
            return header;
        }

        private static void WriteString(Stream s, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            s.WriteByte((byte)(bytes.Length >> 8));
            s.WriteByte((byte)bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }

        private static void WriteId(Stream s, ushort id)
        {
            s.WriteByte((byte)(id >> 8));
            s.WriteByte((byte)id);
        }
    }
}
