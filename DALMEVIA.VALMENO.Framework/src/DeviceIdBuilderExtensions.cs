using System;
using System.Management;
using DeviceId;
using DeviceId.Components;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// The processor and motherboard components of the device ID (SystemHelper.GetDeviceID). DeviceId 6
    /// moved them to a Windows-only package that is not available, so they are read from WMI here.
    /// Where WMI is not available the component is empty.
    /// </summary>
    public static class DeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new DeviceIdComponent(() => ReadWmi("Win32_Processor", "ProcessorId")));
        }

        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new DeviceIdComponent(() => ReadWmi("Win32_BaseBoard", "SerialNumber")));
        }

        private static string ReadWmi(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        object value = item[property];
                        if (value != null)
                        {
                            return value.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
