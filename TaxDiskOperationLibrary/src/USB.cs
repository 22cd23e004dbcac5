/*
 * Finds USB devices through WMI and watches for USB plug and unplug events. AddUSBEventWatcher
 * subscribes creation and deletion watchers on Win32_USBControllerDevice, RemoveUSBEventWatcher
 * stops them, and WhoUSBControllerDevice unpacks one such event. The WhoUsbDevice overloads walk
 * Win32_USBControllerDevice links, pull the VID and PID from each device ID with a regex and query
 * Win32_PnPEntity per device; the WhoPnPEntity overloads query Win32_PnPEntity directly with a
 * LIKE pattern. Only the WhoPnPEntity overloads that take IDs, a class or a device ID tag entries
 * with DiskTtpe 1 to 3. GetSpList, used by TaxDiskOperationHelper, turns their null result into an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace TaxDiskOperationLibrary
    {
        /// <summary>
        /// USB 设备信息
        /// </summary>
        public class USB
        {
       

            #region 删除USB设备监听
            /// <summary>
            /// Instance fields, unlike the static query methods, so each USB object owns its own
            /// pair of watchers and must be kept alive for its handlers to keep firing.
            /// </summary>
            private ManagementEventWatcher insertWatcher;         // USB设备插入监听器
            /// <summary>
            /// Set only when a removal handler was supplied; RemoveUSBEventWatcher stops it and
            /// clears it.
            /// </summary>
            private ManagementEventWatcher removeWatcher;         // USB设备拔出监听器


          


            /// <summary>
            /// 添加USB设备监听
            /// </summary>
            /// <param name="usbInsertHandler">USB设备插入处理事件</param>
            /// <param name="usbRemoveHandler">USB设备拔出处理事件</param>
            /// <param name="withinInterval">USB设备时间检测间隔时间</param>
            /// <returns></returns>
            public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
            {
                try
                {
                    // Both watchers share this scope on the root\CIMV2 namespace with privileges
                    // enabled.
                    ManagementScope scope = new ManagementScope("root\\CIMV2");
                    scope.Options.EnablePrivileges = true;

                    if (usbInsertHandler != null)
                    {
                        // withinInterval becomes the WQL WITHIN polling interval, so an insertion
                        // can be reported up to that long after it happens.
                        WqlEventQuery insertQuery = new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'");
                        insertWatcher = new ManagementEventWatcher(scope, insertQuery);
                        // The caller's handler is attached before Start, so no event arriving
                        // after the start is missed.
                        insertWatcher.EventArrived += new EventArrivedEventHandler(usbInsertHandler);
                        insertWatcher.Start();
                    }
                    // A null handler skips its watcher, so callers may watch only insertions or
                    // only removals.
                    if (usbRemoveHandler != null)
                    {
                        WqlEventQuery removeQuery = new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'");
                        removeWatcher = new ManagementEventWatcher(scope, removeQuery);
                        removeWatcher.EventArrived += new EventArrivedEventHandler(usbRemoveHandler);
                        removeWatcher.Start();
                    }
                    // Returns true even when both handlers were null and no watcher was started.
                    return true;
                }
                catch (Exception)
                {
                    // Stops whichever watcher was already started before the failure, so a failed
                    // call leaves no watcher running.
                    RemoveUSBEventWatcher();
                    return false;
                }
            }

            /// <summary>
            /// 删除已添加USB设备监听
            /// </summary>
            public void RemoveUSBEventWatcher()
            {
                // Each watcher is stopped and released independently; a watcher that was never
                // created is skipped.
                if (insertWatcher != null)
                {
                    insertWatcher.Stop();
                    insertWatcher = null;
                }
                if (removeWatcher != null)
                {
                    removeWatcher.Stop();
                    removeWatcher = null;
                }
            }

            /// <summary>
            /// The entity's ClassGuid; an entity with none is given Guid.Empty.
            /// </summary>
            private static Guid ClassGuidOf(ManagementObject entity)
            {
                // A missing or null ClassGuid yields Guid.Empty; a present but malformed string
                // makes the Guid constructor throw.
                string classGuidText = entity["ClassGuid"] as string;
                return classGuidText == null ? Guid.Empty : new Guid(classGuidText);
            }

            /// <summary>
            /// 从USB设备事件查询USB USBControllerDevice信息
            /// </summary>
            /// <param name="e">USB设备事件参数</param>
            /// <returns></returns>
            public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
            {
                // Returns null for events whose target is of another class or is absent.
                ManagementBaseObject mbo = e.NewEvent["TargetInstance"] as ManagementBaseObject;
                if (mbo != null && mbo.ClassPath.ClassName == "Win32_USBControllerDevice")
                {
                    // Antecedent and Dependent are WMI object paths of the form Class.Key="value";
                    // dropping the quotes and taking the segment after the first '=' leaves the
                    // key, e.g. Win32_PnPEntity.DeviceID="ABC" gives ABC. A value holding another
                    // '=' is cut at it.
                    string antecedent = (mbo["Antecedent"] as string).Replace("\"", string.Empty).Split('=')[1];
                    string dependent = (mbo["Dependent"] as string).Replace("\"", string.Empty).Split('=')[1];
                    // Always a one-element array on a match.
                    return new USBControllerDevice[1] { new USBControllerDevice() { Antecedent = antecedent, Dependent = dependent } };
                }
                return null;
            }
            #endregion

            /// <summary>
            /// 查询税控USB设备
            /// </summary>
            /// <returns></returns>
            public static List<PnPEntityInfo> GetSpList()
            {
                // Returns an empty list rather than null when nothing is found, so callers can
                // test Count.
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();
                // The (0, 0) overload means any VID and PID with no class filter, and only
                // entities matching one of the three recognised VID/PID pairs come back.
                PnPEntityInfo[] list = WhoPnPEntity(0, 0);
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        result.Add(item);
                    }
                }

                return result;
            }

            #region

            /// <summary>
            /// 返回所有USB Device 设备信息
            /// </summary>
            /// <returns></returns>
            public static PnPEntityInfo[] AllUsbDevices
            {
                // Runs a full WMI scan on every read; nothing is cached.
                get { return WhoUsbDevice(0, 0, Guid.Empty); }
            }

            /// <summary>
            /// 查询 USB Device 设备
            /// </summary>
            /// <param name="VendorID">厂商编号</param>
            /// <param name="ProductID">产品编号</param>
            /// <param name="ClassGuid">类别Guid</param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoUsbDevice(UInt16 VendorID, UInt16 ProductID, Guid ClassGuid)
            {
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();//创建一个集合
                // Each returned object is one link between a USB controller and a device attached
                // to it.
                ManagementObjectCollection capacityOfUSBController = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice").Get();//执行WMI查询语句，返回USB集合信息
                if (capacityOfUSBController != null)//判断集合是否为空
                {
                    //循环每个USB
                    foreach (var usbController in capacityOfUSBController)
                    {
                        // Unlike WhoUSBControllerDevice, the quotes are kept here, which lets
                        // deviceID be appended below as a quoted literal in the Win32_PnPEntity
                        // query.
                        string deviceID = (usbController["Dependent"] as string).Split('=')[1];//取USB信息
                        // The pattern accepts only uppercase hexadecimal digits, so a device ID
                        // written in lowercase is skipped.
                        Match match = Regex.Match(deviceID, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");//匹配VID_XXXX&PID_XXXX
                        if (match.Success)
                        {
                            // "VID_" takes four characters, so the vendor digits sit at offsets 4
                            // to 7 and, after "&PID_", the product digits at 13 to 16;
                            // "VID_1A2B&PID_0003" gives vendor 6699 and product 3.
                            UInt16 iVendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USBVID
                            // Zero acts as a wildcard for both IDs, so a device whose real ID is 0
                            // cannot be selected on its own.
                            if (VendorID == 0 || VendorID == iVendorID)
                            {
                                UInt16 iProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB PID
                                if (ProductID == 0 || ProductID == iProductID)
                                {
                                    // Every matching controller link costs one extra WMI query.
                                    ManagementObjectCollection quipIDCol = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID=" + deviceID).Get();//根据USB信息获取设备信息
                                    if (quipIDCol != null)
                                    {
                                        //循环设备集合
                                        foreach (ManagementObject quipID in quipIDCol)
                                        {
                                            Guid iClassGuid = ClassGuidOf(quipID);//获取设备类型
                                            // An empty ClassGuid accepts every class; otherwise
                                            // the entity's class must equal it, and an entity
                                            // without a ClassGuid, read as Guid.Empty, is then
                                            // left out.
                                            if (ClassGuid == Guid.Empty || (ClassGuid != Guid.Empty && ClassGuid == iClassGuid))
                                            {
                                                PnPEntityInfo info;
                                                info.PNPDeviceID = quipID["PNPDeviceID"] as string;//取 PNPDeviceID
                                                info.Name = quipID["Name"] as string;//取设备别名
                                                info.Description = quipID["Description"] as string;//取设备描述
                                                info.Service = quipID["Service"] as string;//取服务名
                                                info.Status = quipID["Status"] as string;//取设备状态

                                                info.VendorID = iVendorID;//取USB VendorID
                                                info.ProductID = iProductID;//取USB ProductID
                                                info.ClassGuid = iClassGuid;//取设备类型
                                                // This overload never classifies devices; only the
                                                // WhoPnPEntity overloads set DiskTtpe to 1, 2 or 3.
                                                info.DiskTtpe = 0;
                                                result.Add(info);//将设备基本信息添加到集合中
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Callers get null, not an empty array, when nothing matched.
                if (result.Count == 0) return null;
                return result.ToArray();
            }
            /// <summary>
            /// 查询USB Device 设备
            /// </summary>
            /// <param name="VendorID">厂商编号</param>
            /// <param name="ProductID">产品编号</param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoUsbDevice(UInt16 VendorID, UInt16 ProductID)
            {
                // Keeps every device class; zero still means any ID.
                return WhoUsbDevice(VendorID, ProductID, Guid.Empty);
            }

            /// <summary>
            /// 查询 USB Device 设备
            /// </summary>
            /// <param name="ClassGuid"></param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoUsbDevice(Guid ClassGuid)
            {
                // Any VID and PID, restricted to the given device class.
                return WhoUsbDevice(0, 0, ClassGuid);
            }


            /// <summary>
            /// 查询 USB Device 设备
            /// </summary>
            /// <param name="PNPDeviceID"></param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoUsbDevice(string PNPDeviceID)
            {
                // Same walk as the three-argument overload, but filtered by a device-ID fragment
                // instead of IDs and class.
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();//创建一个集合
                ManagementObjectCollection datastorageOfUSBController = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice").Get();//执行WMI查询语句，返回USB集合信息
                if (datastorageOfUSBController != null)//判断集合是否为空
                {
                    //循环每个USB
                    foreach (var usbController in datastorageOfUSBController)
                    {
                        // A null or empty PNPDeviceID accepts every link; otherwise the test below
                        // is a case-insensitive substring search inside the quoted ID.
                        string deviceID = (usbController["Dependent"] as string).Split('=')[1];//取USB信息
                        // The search skips the opening and closing quotes of deviceID.
                        if (string.IsNullOrEmpty(PNPDeviceID) || -1 != deviceID.IndexOf(PNPDeviceID, 1, deviceID.Length - 2, StringComparison.OrdinalIgnoreCase))
                        {
                            // Links whose device ID carries no VID/PID pair are skipped even when
                            // the fragment matched.
                            Match match = Regex.Match(deviceID, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");//匹配VID_XXXX&PID_XXXX
                            if (match.Success)
                            {
                                ManagementObjectCollection quipIDCol = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID=" + deviceID).Get();//根据USB信息获取设备信息
                                if (quipIDCol != null)
                                {
                                    //循环设备集合
                                    foreach (ManagementObject quipID in quipIDCol)
                                    {
                                        PnPEntityInfo info;
                                        info.PNPDeviceID = quipID["PNPDeviceID"] as string;//取 PNPDeviceID
                                        info.Name = quipID["Name"] as string;//取设备别名
                                        info.Description = quipID["Description"] as string;//取设备描述
                                        info.Service = quipID["Service"] as string;//取服务名
                                        info.Status = quipID["Status"] as string;//取设备状态

                                        // Both IDs come from the regex match on the controller
                                        // link, not from the PnP entity itself.
                                        info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                        info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                        // The ClassGuid is parsed directly here, so an entity
                                        // without one makes the Guid constructor throw instead of
                                        // yielding Guid.Empty.
                                        info.ClassGuid = new Guid(quipID["ClassGuid"] as string);//取设备类型
                                        info.DiskTtpe = 0;
                                        result.Add(info);//将设备基本信息添加到集合中
                                    }
                                }
                            }
                        }
                    }
                }
                if (result.Count == 0) return null;
                return result.ToArray();
            }

            /// <summary>
            /// 查询 USB Device 设备
            /// </summary>
            /// <param name="ServiceCollection"></param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoUsbDevice(string[] ServiceCollection)
            {
                // A null or empty list returns every USB device rather than none.
                if (ServiceCollection == null || ServiceCollection.Length == 0) return WhoUsbDevice(0, 0, Guid.Empty);
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();//创建一个集合
                ManagementObjectCollection datastorageOfUSBController = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice").Get();//执行WMI查询语句，返回USB集合信息
                if (datastorageOfUSBController != null)//判断集合是否为空
                {
                    //循环每个USB
                    foreach (var usbController in datastorageOfUSBController)
                    {
                        // deviceID keeps its quotes so it can be embedded in the query below as it
                        // stands.
                        string deviceID = (usbController["Dependent"] as string).Split('=')[1];//取USB信息
                        Match match = Regex.Match(deviceID, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");//匹配VID_XXXX&PID_XXXX
                        if (match.Success)
                        {
                            ManagementObjectCollection quipIDCol = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID=" + deviceID).Get();//根据USB信息获取设备信息
                            if (quipIDCol != null)
                            {
                                //循环设备集合
                                foreach (ManagementObject quipID in quipIDCol)
                                {
                                    // Entities without a Service value never match any name.
                                    string srvice = quipID["Service"] as string;
                                    if (!string.IsNullOrEmpty(srvice))
                                    {
                                        //循环判断
                                        foreach (var item in ServiceCollection)
                                        {
                                            // Names are compared case-insensitively, and the break
                                            // adds an entity only once even if its service is
                                            // listed twice.
                                            if (string.Compare(srvice, item, true) == 0)
                                            {
                                                PnPEntityInfo info;
                                                info.PNPDeviceID = quipID["PNPDeviceID"] as string;//取 PNPDeviceID
                                                info.Name = quipID["Name"] as string;//取设备别名
                                                info.Description = quipID["Description"] as string;//取设备描述
                                                info.Service = srvice;//取服务名
                                                info.Status = quipID["Status"] as string;//取设备状态

                                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                                // As in the device-ID overload, a missing ClassGuid
                                                // makes this parse throw.
                                                info.ClassGuid = new Guid(quipID["ClassGuid"] as string);//取设备类型
                                                info.DiskTtpe = 0;
                                                result.Add(info);//将设备基本信息添加到集合中
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (result.Count == 0) return null;
                return result.ToArray();
            }
            #endregion

            #region

            /// <summary>
            /// 返回所有 PnP Entity 设备信息
            /// </summary>
            /// <returns></returns>
            public static PnPEntityInfo[] AllPnPEntities
            {
                // Goes through the type filter, so it returns only the recognised tax devices, not
                // all PnP entities.
                get { return WhoPnPEntity(0, 0, Guid.Empty); }
            }

            /// <summary>
            /// 查询 PnP Entity 设备
            /// </summary>
            /// <param name="VendorID">厂商编号</param>
            /// <param name="ProductID">产品编号</param>
            /// <param name="ClassGuid">类别Guid</param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoPnPEntity(UInt16 VendorID, UInt16 ProductID, Guid ClassGuid)
            {
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();//创建一个集合

                //创建根据VendorID、ProductID、ClassGuid查询的条件语句
                string pnpIDSubsql;
                // Builds the LIKE pattern: "[_]" matches a literal underscore while "_" matches
                // any one character, and X4 gives four uppercase hex digits, so VendorID 0x1A2B
                // with ProductID 0 yields '%VID[_]1A2B&PID[_]____%'.
                if (VendorID == 0)
                {
                    if (ProductID == 0)
                    {
                        pnpIDSubsql = "'%VID[_]____&PID[_]____%'";

                    }
                    else
                    {
                        pnpIDSubsql = "'%VID[_]____&PID[_]" + ProductID.ToString("X4") + "%'";
                    }
                }
                else
                {
                    if (ProductID == 0)
                    {
                        pnpIDSubsql = "'%VID[_]" + VendorID.ToString("X4") + "&PID[_]____%'";
                    }
                    else
                    {
                        pnpIDSubsql = "'%VID[_]" + VendorID.ToString("X4") + "&PID[_]" + ProductID.ToString("X4") + "%'";
                    }
                }

                string wmiQuery;
                if (ClassGuid == Guid.Empty)//如果ClassGuid条件为空
                {
                    wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + pnpIDSubsql;
                }
                else
                {
                    // "B" formats the GUID in braces, the form the ClassGuid property is compared
                    // with here.
                    wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + pnpIDSubsql + " AND ClassGuid='" + ClassGuid.ToString("B") + "'";
                }
                // The LIKE pattern only narrows the WMI result; the VID/PID pairs below still
                // decide which entities are kept.
                ManagementObjectCollection quipIDCol = new ManagementObjectSearcher(wmiQuery).Get();//根据查询条件获取设备集合
                if (quipIDCol != null)
                {
                    //循环设备集合
                    foreach (ManagementObject quipID in quipIDCol)
                    {
                        string pnpDeviceID = quipID["PNPDeviceID"] as string;//取PNP设备ID
                        // Same regex as elsewhere; an entity whose ID is not in uppercase
                        // VID_xxxx&PID_xxxx form is dropped.
                        Match match = Regex.Match(pnpDeviceID, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");//匹配 VID_XXXX&PID_XXXX
                        if (match.Success)
                        {
                            // ary[0] is the "VID_xxxx" half of the match.
                            string[] ary = match.Value.ToString().Split('&');
                            // vendors holds the product ID, not the vendor, as a decimal string,
                            // e.g. PID_0620 gives 1568 and so "1568".
                            string vendors = Convert.ToUInt16(match.Value.Substring(13, 4), 16).ToString();
                            // The three tests are separate ifs, but their VID/PID pairs differ, so
                            // an entity is added at most once; each pair sets its DiskTtpe of 1, 2
                            // or 3. Entities with any other pair are dropped, so asking for other
                            // IDs returns null.
                            if (vendors.Equals("3") && ary[0].Equals("VID_101D"))
                            {
                                //西门子
                                PnPEntityInfo info;
                                info.PNPDeviceID = pnpDeviceID;//取 PNPDeviceID
                                info.Name = quipID["Name"] as string;//取设备别名
                                info.Description = quipID["Description"] as string;//取设备描述
                                info.Service = quipID["Service"] as string;//取服务名
                                info.Status = quipID["Status"] as string;//取设备状态

                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                // ClassGuidOf tolerates an entity without a ClassGuid here, unlike
                                // the string overloads.
                                info.ClassGuid = ClassGuidOf(quipID);//取设备类型
                                info.DiskTtpe = 1;
                                result.Add(info);//将设备基本信息添加到集合中
                            }
                            if (vendors.Equals("2012") && ary[0].Equals("VID_1432"))
                            {
                                //金税
                                PnPEntityInfo info;
                                info.PNPDeviceID = pnpDeviceID;//取 PNPDeviceID
                                info.Name = quipID["Name"] as string;//取设备别名
                                info.Description = quipID["Description"] as string;//取设备描述
                                info.Service = quipID["Service"] as string;//取服务名
                                info.Status = quipID["Status"] as string;//取设备状态

                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                info.ClassGuid = ClassGuidOf(quipID);//取设备类型
                                info.DiskTtpe = 2;
                                result.Add(info);//将设备基本信息添加到集合中
                            }

                            if (vendors.Equals("1568") && ary[0].Equals("VID_163C"))
                            {
                                //文思
                                PnPEntityInfo info;
                                info.PNPDeviceID = pnpDeviceID;//取 PNPDeviceID
                                info.Name = quipID["Name"] as string;//取设备别名
                                info.Description = quipID["Description"] as string;//取设备描述
                                info.Service = quipID["Service"] as string;//取服务名
                                info.Status = quipID["Status"] as string;//取设备状态

                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                info.ClassGuid = ClassGuidOf(quipID);//取设备类型
                                info.DiskTtpe = 3;
                                result.Add(info);//将设备基本信息添加到集合中
                            }

                        }
                    }
                }
                // null rather than an empty array; GetSpList relies on this when it converts the
                // result.
                if (result.Count == 0) return null;
                return result.ToArray();
            }
            /// <summary>
            /// 查询 PnP Entity 设备
            /// </summary>
            /// <param name="VendorID">厂商编号</param>
            /// <param name="ProductID">产品编号</param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoPnPEntity(UInt16 VendorID, UInt16 ProductID)
            {
                // Still subject to the three-pair filter, so only recognised devices are returned.
                return WhoPnPEntity(VendorID, ProductID, Guid.Empty);
            }

            /// <summary>
            /// 查询 PnP Entity 设备
            /// </summary>
            /// <param name="ClassGuid"></param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoPnPEntity(Guid ClassGuid)
            {
                // Any VID and PID within the given class, then the same three-pair filter.
                return WhoPnPEntity(0, 0, ClassGuid);
            }

            /// <summary>
            /// 查询 PnP Entity 设备
            /// </summary>
            /// <param name="PNPDeviceID"></param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoPnPEntity(string PNPDeviceID)
            {
                // Applies the same three recognised VID/PID pairs as the three-argument overload,
                // but after a device-ID search.
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();//创建一个集合
                string wmiQuery;
                if (string.IsNullOrEmpty(PNPDeviceID))
                {
                    wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%VID[_]____&PID[_]____%'";
                }
                else
                {
                    // Backslashes and single quotes become '_', which LIKE treats as any one
                    // character, so the ID can be embedded without escaping; "USB\VID_1A2B"
                    // becomes '%USB_VID_1A2B%'.
                    wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%" + PNPDeviceID.Replace('\\', '_').Replace('\'', '_') + "%'";
                }
                ManagementObjectCollection quipIDCol = new ManagementObjectSearcher(wmiQuery).Get();//根据查询条件获取设备集合
                if (quipIDCol != null)
                {
                    //循环设备集合
                    foreach (ManagementObject quipID in quipIDCol)
                    {
                        // PNPDeviceID is read again for each entity rather than stored once.
                        Match match = Regex.Match(quipID["PNPDeviceID"] as string, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");//匹配 VID_XXXX&PID_XXXX
                        if (match.Success)
                        {
                            // As before, this is the product ID in decimal, compared against the
                            // same three values.
                            string vendors = Convert.ToUInt16(match.Value.Substring(13, 4), 16).ToString();
                            // An else-if chain this time; StartsWith on the match checks the same
                            // VID half as ary[0] does in the three-argument overload.
                            if (vendors.Equals("3") && match.Value.StartsWith("VID_101D", StringComparison.Ordinal))
                            {
                                //西门子
                                PnPEntityInfo info;
                                info.PNPDeviceID = quipID["PNPDeviceID"] as string;//取 PNPDeviceID
                                info.Name = quipID["Name"] as string;//取设备别名
                                info.Description = quipID["Description"] as string;//取设备描述
                                info.Service = quipID["Service"] as string;//取服务名
                                info.Status = quipID["Status"] as string;//取设备状态

                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                // Parsed directly, so a missing ClassGuid throws here.
                                info.ClassGuid = new Guid(quipID["ClassGuid"] as string);//取设备类型
                                info.DiskTtpe = 1;
                                result.Add(info);//将设备基本信息添加到集合中
                            }
                            else if (vendors.Equals("2012") && match.Value.StartsWith("VID_1432", StringComparison.Ordinal))
                            {
                                //金税

                                PnPEntityInfo info;
                                info.PNPDeviceID = quipID["PNPDeviceID"] as string;//取 PNPDeviceID
                                info.Name = quipID["Name"] as string;//取设备别名
                                info.Description = quipID["Description"] as string;//取设备描述
                                info.Service = quipID["Service"] as string;//取服务名
                                info.Status = quipID["Status"] as string;//取设备状态

                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                info.ClassGuid = new Guid(quipID["ClassGuid"] as string);//取设备类型
                                info.DiskTtpe = 2;
                                result.Add(info);//将设备基本信息添加到集合中
                            }
                            else if (vendors.Equals("1568") && match.Value.StartsWith("VID_163C", StringComparison.Ordinal))
                            {
                                //文思

                                PnPEntityInfo info;
                                info.PNPDeviceID = quipID["PNPDeviceID"] as string;//取 PNPDeviceID
                                info.Name = quipID["Name"] as string;//取设备别名
                                info.Description = quipID["Description"] as string;//取设备描述
                                info.Service = quipID["Service"] as string;//取服务名
                                info.Status = quipID["Status"] as string;//取设备状态

                                info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                info.ClassGuid = new Guid(quipID["ClassGuid"] as string);//取设备类型
                                info.DiskTtpe = 3;
                                result.Add(info);//将设备基本信息添加到集合中
                            }
                        }
                    }
                }
                if (result.Count == 0) return null;
                return result.ToArray();
            }

            /// <summary>
            /// 查询 PnP Entity 设备
            /// </summary>
            /// <param name="ServiceCollection"></param>
            /// <returns></returns>
            public static PnPEntityInfo[] WhoPnPEntity(string[] ServiceCollection)
            {
                // A null or empty list falls back to the three-argument overload, which returns
                // only the recognised device types rather than every entity.
                if (ServiceCollection == null || ServiceCollection.Length == 0) return WhoPnPEntity(0, 0, Guid.Empty);
                List<PnPEntityInfo> result = new List<PnPEntityInfo>();//创建一个集合
                string wmiQuery;
                // A fixed pattern selecting every entity with a VID and PID; service filtering
                // happens in the loop.
                wmiQuery = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%VID[_]____&PID[_]____%'";
                ManagementObjectCollection quipIDCol = new ManagementObjectSearcher(wmiQuery).Get();//根据查询条件获取设备集合
                if (quipIDCol != null)
                {
                    //循环设备集合
                    foreach (ManagementObject quipID in quipIDCol)
                    {
                        string pnpDeviceID = quipID["PNPDeviceID"] as string;//取PNP设备ID
                        Match match = Regex.Match(pnpDeviceID, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");//匹配 VID_XXXX&PID_XXXX
                        if (match.Success)
                        {
                            string srvice = quipID["Service"] as string;
                            if (!string.IsNullOrEmpty(srvice))
                            {
                                //循环判断
                                foreach (var item in ServiceCollection)
                                {
                                    // Case-insensitive name match; the break below adds each
                                    // entity at most once.
                                    if (string.Compare(srvice, item, true) == 0)
                                    {
                                        PnPEntityInfo info;
                                        info.PNPDeviceID = pnpDeviceID;//取 PNPDeviceID
                                        info.Name = quipID["Name"] as string;//取设备别名
                                        info.Description = quipID["Description"] as string;//取设备描述
                                        info.Service = srvice;//取服务名
                                        info.Status = quipID["Status"] as string;//取设备状态

                                        info.VendorID = Convert.ToUInt16(match.Value.Substring(4, 4), 16);//取USB VendorID
                                        info.ProductID = Convert.ToUInt16(match.Value.Substring(13, 4), 16);//取USB ProductID
                                        info.ClassGuid = new Guid(quipID["ClassGuid"] as string);//取设备类型
                                        // Service matches are not classified, so DiskTtpe stays 0
                                        // even for a recognised device.
                                        info.DiskTtpe = 0;
                                        result.Add(info);//将设备基本信息添加到集合中
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // null when no entity's service is in the list.
                if (result.Count == 0) return null;
                return result.ToArray();
            }
            #endregion
        }
   
}
