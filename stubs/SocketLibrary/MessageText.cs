// Stand-in for SocketLibrary (see ClientSocket.cs): the text encoding of the messages both ends send.
using System.Text;

namespace SocketLibrary.Command
{
    public static class MessageText
    {
        public static byte[] Encode(string msg)
        {
            return Encoding.UTF8.GetBytes(msg);
        }
    }
}
