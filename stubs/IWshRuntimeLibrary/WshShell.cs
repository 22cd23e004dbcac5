// Stand-in for IWshRuntimeLibrary (the Windows Script Host COM library), which only Windows has.
// WshShell.CreateShortcut gives an IWshShortcut whose TargetPath is read from the .lnk file's
// Shell Link format (header, optional ID list, then the link info's local base path).
// 009 keeps its own embedded copy of IWshShortcut for its COM calls; that copy can't be used from here.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    class WshShortcut : IWshShortcut
    {
        public WshShortcut(string path)
        {
            if (File.Exists(path))
            {
                TargetPath = Read(File.ReadAllBytes(path));
            }
        }

        public string TargetPath { get; private set; }

        /// <summary>Link flags at 0x14: 0x1 an ID list follows the 0x4C-byte header, 0x2 a link info follows.</summary>
        static string Read(byte[] b)
        {
            int flags = BitConverter.ToInt32(b, 0x14);
            int pos = 0x4C;
            if ((flags & 0x1) != 0)
            {
                pos += 2 + BitConverter.ToUInt16(b, pos);
            }
            if ((flags & 0x2) == 0 || (BitConverter.ToInt32(b, pos + 8) & 0x1) == 0)
            {
                return "";
            }
            int start = pos + BitConverter.ToInt32(b, pos + 16);
            int end = Array.IndexOf(b, (byte)0, start);
            return Encoding.Default.GetString(b, start, end - start);
        }
    }
}
