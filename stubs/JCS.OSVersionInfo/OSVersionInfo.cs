// Stand-in for JCS.OSVersionInfo (an OS-name/bitness helper library that NuGet does not serve):
// only the members the project calls (Name, OSBits, SoftwareArchitecture), read from Environment.
using System;

namespace JCS
{
    public static class OSVersionInfo
    {
        public enum SoftwareArchitecture
        {
            Unknown = 0,
            Bit32 = 1,
            Bit64 = 2
        }

        /// <summary>The OS name, e.g. "Windows 7"; other systems give their platform name.</summary>
        public static string Name
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                if (os.Platform != PlatformID.Win32NT)
                {
                    return os.Platform.ToString();
                }
                Version v = os.Version;
                switch (v.Major + "." + v.Minor)
                {
                    case "5.0": return "Windows 2000";
                    case "5.1": return "Windows XP";
                    case "5.2": return "Windows Server 2003";
                    case "6.0": return "Windows Vista";
                    case "6.1": return "Windows 7";
                    case "6.2": return "Windows 8";
                    case "6.3": return "Windows 8.1";
                    case "10.0": return "Windows 10";
                    default: return "Windows NT " + v.Major + "." + v.Minor;
                }
            }
        }

        public static SoftwareArchitecture OSBits
        {
            get { return Environment.Is64BitOperatingSystem ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; }
        }
    }
}
