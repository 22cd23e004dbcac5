/*
 * Names the running Windows version in two ways: the constructor maps Environment's Major.Minor
 * version to a fixed name and prints it, and GetOSystemName builds a name plus bitness from
 * JCS.OSVersionInfo.
 */
using System;

namespace DALMEVIA.VALMENO.Framework
{
    public class GetOSystem
    {
        /// <summary>
        /// Major.Minor strings compared in the constructor's switch; for example, version 6.1
        /// yields "6.1", which selects Windows7.
        /// </summary>
        const string Windows2000 = "5.0";
        const string WindowsXP = "5.1";
        const string Windows2003 = "5.2";
        const string Windows2008 = "6.0";
        const string Windows7 = "6.1";
        const string Windows8 = "6.2";
        const string Windows81 = "6.3";
        const string Windows10 = "10.0";
        private string OSystemName;

        public void setOSystemName(string oSystemName)
        {
            OSystemName = oSystemName;
        }

        /// <summary>
        /// Removes spaces from the reported name and appends the bitness, so "Windows 7" on 64-bit
        /// becomes "Windows7 64位"; an unknown bitness returns the name alone.
        /// </summary>
        public string GetOSystemName()
        {
            string bit = "";
            if(JCS.OSVersionInfo.OSBits == JCS.OSVersionInfo.SoftwareArchitecture.Bit32)
            {
                bit = "32位";
            }
            if (JCS.OSVersionInfo.OSBits == JCS.OSVersionInfo.SoftwareArchitecture.Bit64)
            {
                bit = "64位";
            }
            if (string.IsNullOrEmpty(bit))
            {
                return JCS.OSVersionInfo.Name.Replace(" ", "");
            }
            return JCS.OSVersionInfo.Name.Replace(" ", "")+" "+ bit;
        }

        public GetOSystem()
        {
            string name = (Environment.OSVersion.Version.Major.ToString() + "." + Environment.OSVersion.Version.Minor.ToString());
            switch (name)
            {
                case Windows2000: setOSystemName("Windows2000"); break;
                case WindowsXP: setOSystemName("WindowsXP"); break;
                case Windows2003: setOSystemName("Windows2003"); break;
                case Windows2008: setOSystemName("Windows2008"); break;
                case Windows7: setOSystemName("Windows7"); break;
                case Windows8: setOSystemName("Windows8"); break;
                // Version 6.3 is also stored as "Windows8".
                case Windows81: setOSystemName("Windows8"); break;
                case Windows10: setOSystemName("Windows10"); break;

            }
            // A version matching none of the cases leaves OSystemName null, so an empty line is
            // printed.
            Console.WriteLine(OSystemName);
        }
        


    }
}
