/*
 * Reads taxpayer details from one attached tax device and returns them in a Msg. The native
 * GetSKSB library is queried first. The method stops with a message unless that query reports
 * exactly one device. It then picks a provider name from the device type, opens the device through
 * the COM control and reads three certificate fields from it. Any exception is logged and turned
 * into code -1 with a message asking to install the certificate client control.
 */
using Cryp_Ctl;
using System;
using System.Data.SQLite;
using System.Runtime.InteropServices;
using veltelix.Log;
using veltelix.Model;

namespace veltelix.DriverHelper
{
    public class DriveHelper
    {
        public static Msg GetTaxInfo()
        {
            Msg msg = new Msg();
            try
            {
                CryptCtl cryptCtl = null;
                string strA = Marshal.PtrToStringAnsi(NativeMethods.GetSKSBCount());
                // The first two characters are read as digits and added together. For example,
                // "10" gives 1, so execution continues, while "11" gives 2 and returns the
                // several-devices message. A non-digit makes int.Parse throw, which ends in the
                // catch block. A null pointer gives a null string, and its Length also throws.
                if (strA != "" && strA.Length >= 2)
                {
                    string t = strA.Substring(0, 1);
                    string t2 = strA.Substring(1, 1);
                    int num = int.Parse(t) + int.Parse(t2);
                    if (num > 1)
                    {
                        msg.Code = 0;
                        msg.MsgData = "当前机器有多个盘";
                        return msg;
                    }
                    if (num != 1)
                    {
                        msg.Code = 0;
                        msg.MsgData = "未检测到税盘";
                        return msg;
                    }
                }
                else
                {
                    msg.Code = 0;
                    msg.MsgData = "未检测到税盘";
                    return msg;
                }
                int sKSBType = NativeMethods.GetSKSBType();
                msg.Stype = sKSBType;
                // Types 0 and 3 set a message but do not return, so execution still reaches the
                // COM calls below.
                if (sKSBType == 0)
                {
                    msg.Code = sKSBType;
                    msg.MsgData = "请插入税控盘或者金税盘";
                }
                else if (sKSBType == 3)
                {
                    msg.Code = sKSBType;
                    msg.MsgData = "当前机器有多个盘,请拔掉其它的盘,只保留一个";
                }
                cryptCtl = (CryptCtl)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("3C474273-7F8B-4690-8C34-855C4528658D")));
                // Any type other than 1 or 2 leaves the provider name empty, and OpenDevice is
                // still called with that empty name.
                string text = "";
                if (sKSBType == 1)
                {
                    text = "Aisino Cryptographic Service Provider V1.0";
                }
                else if (sKSBType == 2)
                {
                    text = "NISEC CSP V1.0";
                }
                ((_CryptCtl)cryptCtl).OpenDevice(text, "", 0, "");
                string strResult = cryptCtl.strResult;
                // An error code returns before any certificate field is read. Code 185 gets its
                // own message, and any other code is appended to the failure text. For example,
                // code 5 gives "读取失败:5".
                if (cryptCtl.ErrCode != 0)
                {
                    if (cryptCtl.ErrCode == 185)
                    {
                        msg.MsgData = "请安装USB驱动!";
                        return msg;
                    }
                    msg.MsgData = "读取失败:" + cryptCtl.ErrCode;
                    return msg;
                }
                // ErrCode was zero at the check above, so Code is set to 0 on this path.
                msg.Code = cryptCtl.ErrCode;
                if (cryptCtl.ErrCode == 185)
                {
                    msg.Code = -1;
                }
                // Each query passes an empty certificate string and an info number. Its result is
                // copied out of strResult right away, because the next query replaces it.
                string text2 = "";
                cryptCtl.GetCertInfo(text2, 71);
                msg.TaxpayerNo = cryptCtl.strResult;
                cryptCtl.GetCertInfo(text2, 27);
                msg.TaxpayerName = cryptCtl.strResult;
                cryptCtl.GetCertInfo(text2, 70);
                // Drops the first two characters when at least two are present. For example,
                // "AB1234" becomes "1234" and "AB" becomes an empty string. A shorter result is
                // kept whole.
                msg.DeviceNo = ((cryptCtl.strResult.Length >= 2) ? cryptCtl.strResult.Substring(2) : cryptCtl.strResult);
                cryptCtl.CloseDevice();
            }
            catch (Exception ex)
            {
                // Reached by failed parsing, failed native calls, or COM activation failing when
                // the control is not registered.
                LogHelper.ErrorLog("IDC.GetTaxInfo error:", ex);
                msg.Code = -1;
                msg.MsgData = "请安装【证书应用安全客户端控件】后重试";
            }
            return msg;
        }
    }
}
