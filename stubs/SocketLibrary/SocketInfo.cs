// Stand-in for SocketLibrary (a TCP client/server library that NuGet does not serve). Both ends of
// the link are in this program (009/007 connect to 012's server on port 1113), so it does the real
// TCP work. This file: the per-connection state whose buffers the callers read.
using System.Net.Sockets;

namespace SocketLibrary.Common
{
    public class SocketInfo
    {
        public const int BufferSize = 1024 * 64;

        public Socket socket;

        /// <summary>Receive buffer; after each read it holds exactly the bytes received.</summary>
        public byte[] buffer = new byte[BufferSize];

        /// <summary>The last message received, as raw bytes.</summary>
        public byte[] msgBuffer = new byte[0];

        public string key;
    }
}
