// Stand-in for IWshRuntimeLibrary.WshShell, the Windows Script Host COM object, which only Windows has.
// CreateShortcut gives 009's IWshShortcut for a .lnk file, read from the file's Shell Link format
// (target path, arguments, working directory, description, icon, window style). Saving is not supported.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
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
            FullName = path;
            if (File.Exists(path))
            {
                Read(File.ReadAllBytes(path));
            }
        }

        public string FullName { get; private set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            throw new NotSupportedException("Writing shortcuts needs Windows.");
        }

        /// <summary>Header (0x4C bytes; flags at 0x14, show command at 0x3C), ID list, link info, then the strings.</summary>
        void Read(byte[] b)
        {
            int flags = BitConverter.ToInt32(b, 0x14);
            WindowStyle = BitConverter.ToInt32(b, 0x3C);
            int pos = 0x4C;
            if ((flags & 0x1) != 0)
            {
                pos += 2 + BitConverter.ToUInt16(b, pos);
            }
            if ((flags & 0x2) != 0)
            {
                if ((BitConverter.ToInt32(b, pos + 8) & 0x1) != 0)
                {
                    int start = pos + BitConverter.ToInt32(b, pos + 16);
                    int end = Array.IndexOf(b, (byte)0, start);
                    TargetPath = Encoding.Default.GetString(b, start, end - start);
                }
                pos += BitConverter.ToInt32(b, pos);
            }
            bool unicode = (flags & 0x80) != 0;
            string[] strings = new string[5];
            for (int i = 0; i < 5; i++)
            {
                if ((flags & (0x4 << i)) != 0)
                {
                    int n = BitConverter.ToUInt16(b, pos) * (unicode ? 2 : 1);
                    strings[i] = (unicode ? Encoding.Unicode : Encoding.Default).GetString(b, pos + 2, n);
                    pos += 2 + n;
                }
            }
            Description = strings[0];
            WorkingDirectory = strings[2];
            Arguments = strings[3];
            IconLocation = strings[4];
        }
    }
}
