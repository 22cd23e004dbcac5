/*
 * Detects a USB tax-control device and drives it through one CryptCtl instance kept in a static
 * field, reporting results as MessageInfo or TaxDiskInfo. TaxDiskCheck counts devices through
 * GetTaxDiskType and maps the detected type to a provider name. It then calls Cryp, which creates
 * or reuses the instance and opens the device, and DriveCheck, which opens it again. DriveCheck,
 * GetTaxDiskInfo, GetClientHello, GetClientAuth and CheckPwd use crtyTool without a null test, so
 * Cryp must have assigned it first. Each closes any open device and reopens it before its own
 * call, then reads ErrCode, ErrMsg and strResult.
 */
using System;
using System.Collections.Generic;
using Cryp_Ctl;

namespace TaxDiskOperationLibrary
{
    public class TaxDiskOperationHelper
    {
        /// <summary>
        /// The only device handle in this class, shared by every static method; Cryp creates it on
        /// first use, and only CloseDevice sets it back to null, and only when a device was open at
        /// that moment.
        /// </summary>
        static Cryp_Ctl.CryptCtl crtyTool;

        /// <summary>
        /// 检测系统是否正常可用
        /// </summary>
        /// <returns>是否可用</returns>
        public static MessageInfo TaxDiskCheck()
        {
            // Starts with code 0 and the "environment normal" text; only the failure branches
            // below overwrite it, so a fully successful check returns this default.
            MessageInfo messageInfo = new MessageInfo();
            messageInfo.code = 0; messageInfo.msgData = "环境正常";

            // GetTaxDiskType returns 0 when no recognised device is found, -2 when there are
            // several, and otherwise the single device's type 1, 2 or 3.
            int diskType = GetTaxDiskType();//验证是否存在税控设备
            string strProvider = "";
            // With no device the method returns -1 at once, before Cryp, so crtyTool is neither
            // created nor closed on this path.
            if (diskType == 0)
            {
                messageInfo.code = -1;
                messageInfo.msgData =  "系统读取税控设备信息失败，可能的原因：\r\n" +
                                    "1. 未插入税控设备；\r\n" +
                                    "2. 其他类型的证书设备（如：银行证书）可能影响了系统读取税控设备信息，请移除。\r\n";
                return messageInfo;
            }
            // Each known type selects the provider name handed to OpenDevice; when the name stays
            // empty, Cryp and DriveCheck call OpenDeviceEx instead.
            if (diskType == 1)
            {
                strProvider = "Aisino Cryptographic Service Provider V1.0";
            }//西门子
            if (diskType == 2)
            {
                strProvider = "NISEC CSP V1.0";
            }//金税
            if (diskType == 3)
            {
                strProvider = "Watchdata CSP v4.0";
            }//文思
            if (diskType == 4)
            {
                strProvider = "";
            }
            // Several devices are reported as -2 before any device access, so nothing is opened in
            // that case.
            if (diskType == -2)
            {
                messageInfo.code = -2;
                messageInfo.msgData = "检测到电脑上插有多个税控设备或证书KEY，可能会影响系统读取税盘信息，请您移除其它，仅保留一个税控设备即可。";
                return messageInfo;
            }

            // Cryp yields 0 when the open succeeded, 187 when creating or first using the CryptCtl
            // threw, or the library's own ErrCode otherwise.
            MessageInfo check = Cryp(strProvider);
            if (check.code == 0)
            {
                // A second open through DriveCheck with an empty password; any nonzero result
                // becomes -3 and returns without reaching CloseDevice.
                MessageInfo driveCheck = DriveCheck(strProvider);
                if (driveCheck.code != 0)
                {
                    messageInfo.code = -3;
                    messageInfo.msgData = "税盘驱动未安装";
                    return messageInfo;
                }

            }
            else if (check.code == 187)
            {
                // The 187 sentinel from Cryp is reported with the same -3 code and text as a
                // DriveCheck failure.
                messageInfo.code = -3;
                messageInfo.msgData = "税盘驱动未安装";
            }
            else
            {
                // Any other Cryp failure passes the library's error code and message through
                // unchanged.
                messageInfo.code = check.code;
                messageInfo.msgData = check.msgData;
            }


            // Reached on success and on Cryp failures; if a device is open it is closed and
            // crtyTool cleared, so the next Cryp builds a new instance.
            CloseDevice();
            return messageInfo;
        }

        /// <summary>
        /// 设备软架到进程
        /// </summary>
        /// <param name="strProvider"></param>
        public static MessageInfo Cryp(string strProvider)
        {
            // The default text is replaced below on both paths that complete without an exception,
            // since both copy ErrMsg.
            MessageInfo messageInfo = new MessageInfo();
            messageInfo.code = 0; messageInfo.msgData = "Cryp_Ctl正常";
            // Reuse path: an existing instance first closes any device it has open, then opens
            // again, by provider name when one is given or through OpenDeviceEx otherwise.
            if (crtyTool != null)
            {
                crtyTool.IsDeviceOpened();
                if (crtyTool.IsDeviceOpened() != 0)
                {
                    crtyTool.CloseDevice();
                }

                if (!string.IsNullOrEmpty(strProvider))
                {
                    crtyTool.OpenDevice(strProvider, "", 0, "");
                }
                else
                {
                    crtyTool.OpenDeviceEx("");
                }
                // Both branches copy ErrCode and ErrMsg, so on success code is 0 and msgData holds
                // the library's message rather than the default text.
                if (crtyTool.ErrCode != 0)
                {
                    messageInfo.code = crtyTool.ErrCode;
                    messageInfo.msgData = crtyTool.ErrMsg;
                }

                else
                {
                    messageInfo.code = crtyTool.ErrCode;
                    messageInfo.msgData = crtyTool.ErrMsg;
                }
            }
            else
            {
                // Creating the instance sits inside the try so that a failure to load the library
                // comes back as code 187 instead of reaching the caller as an exception.
                try
                {
                    //加载Cryp_Ctl错误，可能是：1.未安装驱动程序 2位数不匹配

                    crtyTool = new CryptCtl();
                    if (!string.IsNullOrEmpty(strProvider))
                    {
                        // The status and close calls run on the fresh instance before the open; if
                        // any of them throws, the catch tries OpenDevice once more, and an
                        // exception from that retry falls through to the outer catch.
                        try
                        {
                            crtyTool.IsDeviceOpened();
                            crtyTool.GetDeviceStatus();
                            crtyTool.CloseDevice();
                            crtyTool.GetDeviceStatus();
                            crtyTool.IsDeviceOpened();
                            crtyTool.OpenDevice(strProvider, "", 0, "");
                        }
                        catch (Exception)
                        {
                            crtyTool.OpenDevice(strProvider, "", 0, "");
                        }
                    }
                    else
                    {
                        crtyTool.OpenDeviceEx("");
                    }

                    // Same result mapping as the reuse path: ErrCode and ErrMsg are copied whether
                    // or not the open failed.
                    if (crtyTool.ErrCode != 0)
                    {
                        messageInfo.code = crtyTool.ErrCode;
                        messageInfo.msgData = crtyTool.ErrMsg;
                    }

                    else
                    {
                        messageInfo.code = crtyTool.ErrCode;
                        messageInfo.msgData = crtyTool.ErrMsg;
                    }
                       
                }
                catch (Exception ex)
                {
                    // 187 is the value TaxDiskCheck turns into "driver not installed". If the
                    // constructor threw, crtyTool is still null; if a later call threw, the new
                    // instance stays in the field.
                    messageInfo.code = 187;
                    messageInfo.msgData = "安全驱动未安装" + ex.Message;
                }
            }
            return messageInfo;
        }

        /// <summary>
        /// 检查税盘驱动
        /// </summary>
        /// <param name="strProvider">设备厂商</param>
        public static MessageInfo DriveCheck(string strProvider, string pwd="")
        {
            MessageInfo messageInfo = new MessageInfo();
            messageInfo.code = 0; messageInfo.msgData = "驱动正常";
            // Requires crtyTool from an earlier Cryp; the password goes to OpenDevice or
            // OpenDeviceEx, so a rejected one shows up as a nonzero ErrCode.
            if (crtyTool.IsDeviceOpened() != 0)
            {
                crtyTool.CloseDevice();
            }

            if (!string.IsNullOrEmpty(strProvider))
            {
                crtyTool.OpenDevice(strProvider, "", 0, pwd);
            }
            else
            {
                crtyTool.OpenDeviceEx(pwd);
            }
            // The result only mirrors ErrCode and ErrMsg of the open; no further device call is
            // made.
            if (crtyTool.ErrCode != 0)
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = crtyTool.ErrMsg;
            }

            else
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = crtyTool.ErrMsg;                

            }          
            return messageInfo;
        }


        /// <summary>
        /// 获取税盘
        /// </summary>
        /// <param name="strProvider"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public static TaxDiskInfo GetTaxDiskInfo(ref string msg,string strProvider="", string pwd="")
        {
            // msg is reset and then overwritten by each failing query below, so after several
            // failures only the last error text remains, while fields from successful queries stay
            // set.
            msg = "";
            TaxDiskInfo message = new TaxDiskInfo();
            if (crtyTool.IsDeviceOpened() != 0)
            {
                crtyTool.CloseDevice();
            }
            // The type comes from the USB scan, not from the open device, and decides below how
            // the serial is trimmed.
            int diskType = GetTaxDiskType();
            message.stype = diskType;
            if (!string.IsNullOrEmpty(strProvider))
            {
                crtyTool.OpenDevice(strProvider, "", 0, pwd);
            }
            else
            {
                // Without a provider, OpenDeviceEx gets an empty string; pwd is used only on the
                // provider path.
                crtyTool.OpenDeviceEx("");
            }
            string value = "";
            // The answer arrives in strResult, not in value; each selector (71, 70, 27) fills one
            // field, and a field whose query fails stays null.
            crtyTool.GetCertInfo(value, 71);
            if (crtyTool.ErrCode == 0)
            {
                message.TaxpayerId = crtyTool.strResult;
            }
            else
            {
                msg = crtyTool.ErrMsg;
            }

            value = "";
            crtyTool.GetCertInfo(value, 70);
            if (crtyTool.ErrCode == 0)
            {
                // For types 1 and 2 a 14-character serial keeps its last 12 characters and a
                // 12-character one its last 10, e.g. "AB123456789012" becomes "123456789012";
                // other lengths and other types keep the whole string.
                if (diskType == 1 || diskType == 2)
                {
                    if (crtyTool.strResult.Length == 14)
                    {
                        string strDEVSN = crtyTool.strResult;
                        message.discId = strDEVSN.Substring(strDEVSN.Length - 12);
                    }
                    else if (crtyTool.strResult.Length == 12)
                    {
                        string strDEVSN = crtyTool.strResult;
                        message.discId = strDEVSN.Substring(strDEVSN.Length - 10);
                    }
                    else
                    {
                        message.discId = crtyTool.strResult;
                    }
                }
                else
                {
                    message.discId = crtyTool.strResult;
                }
            }
            else
            {
                msg = crtyTool.ErrMsg;
            }

            value = "";
            crtyTool.GetCertInfo(value, 27);
            if (crtyTool.ErrCode == 0)
            {
                message.OrgName = crtyTool.strResult;
            }
            else
            {
                msg = crtyTool.ErrMsg;
            }

            return message;
        }

        /// <summary>
        /// 协商ClientHello数据
        /// </summary>
        /// <param name="strProvider">设备厂商</param>
        /// <param name="pwd">口令</param>
        public static MessageInfo GetClientHello( string strProvider = "", string pwd = "")
        {

            // code stays at its default 0 until one of the branches below assigns it.
            MessageInfo messageInfo = new MessageInfo();
            if (crtyTool.IsDeviceOpened() != 0)
            {
                crtyTool.CloseDevice();
            }
            if (!string.IsNullOrEmpty(strProvider))
            {
                crtyTool.OpenDevice(strProvider, "", 0, pwd);
            }
            else
            {
                crtyTool.OpenDeviceEx(pwd);
            }
            // strResult is read right after ClientHello; on success msgData carries that data
            // rather than a message text.
            crtyTool.ClientHello(0);
            String clientHello = crtyTool.strResult;
            if (crtyTool.ErrCode != 0)
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = crtyTool.ErrMsg;
            }
            else
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = clientHello;
            }
            return messageInfo;

        }

        /// <summary>
        /// 协商ClientAuth数据
        /// </summary>
        /// <param name="strServerHello">服务端ServerHello数据</param>
        /// <param name="pwd">口令</param>
        /// <param name="strProvider">设备厂商（"Aisino Cryptographic Service Provider V1.0"-“西门子”；"NISEC CSP V1.0"-“航天金税”；“Watchdata CSP v4.0”-“文思”;""默认）</param>
        /// <returns></returns>

        public static MessageInfo GetClientAuth(string strServerHello, string pwd = "", string strProvider = "")
        {
            // Opens the device afresh instead of relying on the open done by GetClientHello, so
            // the two calls need not share an open session.
            MessageInfo messageInfo = new MessageInfo();
            if (crtyTool.IsDeviceOpened() != 0)
            {
                crtyTool.CloseDevice();
            }
            if (!string.IsNullOrEmpty(strProvider))
            {
                crtyTool.OpenDevice(strProvider, "", 0, pwd);
            }
            else
            {
                crtyTool.OpenDeviceEx(pwd);
            }
            // strServerHello is passed to ClientAuth as received; on success msgData holds the
            // resulting strResult.
            crtyTool.ClientAuth(strServerHello);
            String clientAuth = crtyTool.strResult;
            if (crtyTool.ErrCode != 0)
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = crtyTool.ErrMsg;
            }
            else
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = clientAuth;
            }
            return messageInfo;
        }

        /// <summary>
        /// 验证口令
        /// </summary>
        /// <param name="strProvider">厂商</param>
        /// <param name="pwd">口令</param>
        /// <returns></returns>
        public static MessageInfo CheckPwd(string strProvider, string pwd) {

            // Success is judged only by the ErrCode of the open itself; no device operation
            // follows it.
            MessageInfo messageInfo = new MessageInfo();
            if (crtyTool.IsDeviceOpened() != 0)
            {
                crtyTool.CloseDevice();
            }
            if (!string.IsNullOrEmpty(strProvider))
            {
                crtyTool.OpenDevice(strProvider, "", 0, pwd);
            }
            else
            {
                crtyTool.OpenDeviceEx(pwd);
            }
            // No call after the open sets strResult, so on success msgData holds whatever the
            // instance last left there.
            String clientHello = crtyTool.strResult;
            if (crtyTool.ErrCode != 0)
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = crtyTool.ErrMsg;
            }
            else
            {
                messageInfo.code = crtyTool.ErrCode;
                messageInfo.msgData = clientHello;
            }
            // The device is opened once more with the same arguments after the result is fixed;
            // the returned MessageInfo does not reflect this second open.
            crtyTool.OpenDevice(strProvider, "", 0, pwd);
            return messageInfo;
        }
        /// <summary>
        /// 判断税盘类型
        /// </summary>
        /// <returns></returns>
        public static int GetTaxDiskType()
        {
            // 0 stays the answer when the scan finds nothing.
            int errNumber = 0;
            // GetSpList keeps only entities tagged with types 1 to 3, so a single entry always
            // carries one of these values.
            List<PnPEntityInfo> devList = USB.GetSpList();
            if (devList.Count == 0)
                errNumber = 0;
            else if (devList.Count > 1)
                errNumber = -2;
            else if (devList[0].DiskTtpe == 1) errNumber = 1;
            else if (devList[0].DiskTtpe == 2) errNumber = 2;
            else if (devList[0].DiskTtpe == 3) errNumber = 3;
            return errNumber;
        }

        /// <summary>
        /// Does nothing when there is no instance or no device open; only in the open case is
        /// crtyTool cleared, so a closed instance is kept for reuse by Cryp.
        /// </summary>
        public static void CloseDevice() {
            if (crtyTool != null)
            {
                if (crtyTool.IsDeviceOpened() != 0)
                {
                    crtyTool.CloseDevice();
                    crtyTool = null;
                } 
            }
            
        }

    }
}
