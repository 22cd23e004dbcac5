using System;

namespace TaxDiskOperationLibrary
{
    /// <summary>
    /// PnP 设备信息（USB 查询结果；DiskTtpe 税盘类型 {0 其他 1 西门子 2 航天金税 3 文思盘}）
    /// </summary>
    public struct PnPEntityInfo
    {
        public String PNPDeviceID;
        public String Name;
        public String Description;
        public String Service;
        public String Status;
        public UInt16 VendorID;
        public UInt16 ProductID;
        public Guid ClassGuid;
        public int DiskTtpe;
    }

    /// <summary>
    /// USB 控制器与设备的关联（Win32_USBControllerDevice）
    /// </summary>
    public struct USBControllerDevice
    {
        public String Antecedent;
        public String Dependent;
    }
}
