/*
 * Downloads a setup file for one app id over HTTP into the product download folder, resuming from
 * a byte offset kept in an XML sidecar (.dlcfg) next to the .dl file. The constructor reads or
 * creates that sidecar. StartDownLoad then reopens the partial file, requests the remaining byte
 * range, appends chunks while rewriting the sidecar after each one and raising progress, and
 * finally compares the file's MD5 with the expected one. The two streams are kept in fields so
 * StopDownLoad can close them while a download runs. On an MD5 mismatch or any exception, both the
 * sidecar and the partial file are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using DALMEVIA.VALMENO.Framework;
using System.Xml;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class AppSetupDownload
    {
        private readonly string _appid;
        private readonly string _url;
        private readonly string _md5;

        /// <summary>
        /// Offset to resume from; it is set from the sidecar only when the stored md5 matches and
        /// the download is not marked complete.
        /// </summary>
        private long _lastPos = 0;

        /// <summary>
        /// "1" means the sidecar reports a finished download for the same md5, so StartDownLoad
        /// returns OK without touching the network or the file.
        /// </summary>
        private string _lastIsComplete = "0";

        private FileStream fs;
        private Stream ns;
        /// <summary>
        /// Size of each read in bytes; the sidecar is rewritten after every read.
        /// </summary>
        private readonly int _readBufferSize = 25600;

        /// <summary>
        /// curbytes includes the resumed offset; allbytes is the offset plus the Content-Length of
        /// the ranged response.
        /// </summary>
        public delegate void DownLoadProgressDelegate(long curbytes, long allbytes);

        public event DownLoadProgressDelegate DownLoadProgress;

        public AppSetupDownload(string appid, string url, string md5)
        {
            _appid = appid;
            _url = url;
            _md5 = md5;
            LoadConfig();
        }

        /// <summary>
        /// The sidecar holds md5, curpos and complete under a Config root. Any failure, such as a
        /// missing element or an unreadable file, is swallowed and leaves _lastPos at 0 and the
        /// download not complete.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                string cfgfile = Path.Combine(PathModel.ProductDownloadPath, _appid + ".dlcfg");
                if (File.Exists(cfgfile))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(cfgfile);

                    string xmd5 = xml.DocumentElement["md5"].InnerText;
                    string xcurpos = xml.DocumentElement["curpos"].InnerText;
                    string xcomplete = xml.DocumentElement["complete"].InnerText;

                    // A different md5 means a different file, so the sidecar is reset and the
                    // download restarts from zero.
                    if (xmd5 != _md5)
                    {
                        _lastPos = 0;
                        xml.DocumentElement["md5"].InnerText = _md5;
                        xml.DocumentElement["curpos"].InnerText = "0";
                        xml.DocumentElement["complete"].InnerText = "0";
                        xml.Save(cfgfile);
                        return;
                    }

                    if (xcomplete == "1")
                    {
                        _lastIsComplete = "1";
                        return;
                    }

                    long cpos = 0;
                    // An unparsable curpos leaves _lastPos at 0.
                    if (long.TryParse(xcurpos, out cpos))
                    {
                        _lastPos = cpos;
                    }
                }
                else
                {
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(string.Format("<Config><md5>{0}</md5><curpos>0</curpos><complete>0</complete></Config>", _md5));
                    xml.Save(cfgfile);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overwrites only curpos and complete in the existing sidecar, keeping md5; if the sidecar
        /// cannot be loaded, nothing is saved.
        /// </summary>
        private void SaveConfig(long curpos, string iscomplete = "0")
        {
            try
            {
                string cfgfile = Path.Combine(PathModel.ProductDownloadPath, _appid + ".dlcfg");

                XmlDocument xml = new XmlDocument();
                xml.Load(cfgfile);

                xml.DocumentElement["curpos"].InnerText = curpos.ToString();
                xml.DocumentElement["complete"].InnerText = iscomplete;
                xml.Save(cfgfile);
            }
            catch (Exception )
            {
            }
        }

        public ResultTypeEnum StartDownLoad()
        {
            // 如果已经下载完
            if (_lastIsComplete == "1")
            {
                return ResultTypeEnum.OK;
            }

            string filepath = Path.Combine(PathModel.ProductDownloadPath, _appid + ".dl");
            long count = _lastPos;
            if (File.Exists(filepath))
            {
                // 如果继续下载则索引移动
                fs = File.OpenWrite(filepath);
                // OpenWrite starts at position 0, so seeking by count from Current lands at count;
                // for example, with count 51200, writing resumes at byte 51200.
                if (count > 0)
                {
                    fs.Seek(count, SeekOrigin.Current);
                }
                else
                {
                    // With no saved offset, stale bytes are truncated so that a fresh download
                    // leaves no old tail.
                    fs.SetLength(0);
                }
            }
            else
            {
                // The sidecar offset is ignored here because the partial file no longer exists, so
                // no Range header is sent.
                Directory.CreateDirectory(PathModel.ProductDownloadPath);
                fs = new FileStream(filepath, FileMode.Create);
                count = 0;
                _lastPos = 0;
            }


            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_url);
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    req.Proxy = proxy;
                }
                if (_lastPos > 0)
                {
                    req.AddRange(_lastPos);
                }

                long contentLength = ((HttpWebResponse)req.GetResponse()).ContentLength;

                // For example, an offset of 1000 and a ranged Content-Length of 9000 give 10000.
                long allbytes = _lastPos + contentLength;

                ns = req.GetResponse().GetResponseStream();

                Byte[] bs = new Byte[_readBufferSize];
                int readCount = 0; // 每次实际读到的字节数
                readCount = ns.Read(bs, 0, _readBufferSize);
                while (readCount > 0)
                {
                    // Each chunk is written before its offset is saved, so an interruption resumes
                    // after the last persisted chunk.
                    fs.Write(bs, 0, readCount);
                    count = count + readCount;

                    // 保存下载的信息
                    SaveConfig(count);

                    // 进度
                    if (DownLoadProgress != null)
                    {
                        DownLoadProgress(count, allbytes);
                    }

                    readCount = ns.Read(bs, 0, _readBufferSize);
                }

                fs.Close();
                ns.Close();

                // The hash is taken after both streams are closed, so the whole file on disk is
                // checked.
                if (Md5ToString.MD5File(filepath).Equals(_md5))
                {
                    // Marking the download complete makes later instances skip it entirely.
                    SaveConfig(count, "1");
                    return ResultTypeEnum.OK;
                }
                else
                {
                    // MD5验证失败，删除下载的文件
                    File.Delete(Path.Combine(PathModel.ProductDownloadPath, _appid + ".dlcfg"));
                    File.Delete(filepath);
                    return ResultTypeEnum.MD5Error;
                }
            }
            catch (UriFormatException)
            {
                // WebRequest.Create throws this for a malformed URL, and it is reported as a
                // network error.
                if (fs != null)
                {
                    fs.Close();
                }
                if (ns != null)
                {
                    ns.Close();
                }

                File.Delete(Path.Combine(PathModel.ProductDownloadPath, _appid + ".dlcfg"));
                File.Delete(filepath);
                return ResultTypeEnum.NetError;
            }
            catch (Exception ex)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                if (ns != null)
                {
                    ns.Close();
                }

                // Both files are removed, so the next attempt starts from zero.
                File.Delete(Path.Combine(PathModel.ProductDownloadPath, _appid + ".dlcfg"));
                File.Delete(filepath);
                LogHelper.ErrorLog(null, ex);
                // An exception is reported as NetError only when no internet connection is
                // detected; otherwise it is Error.
                if (!NetWorkHelper.IsConnectedInternet())
                {
                    return ResultTypeEnum.NetError;
                }
                return ResultTypeEnum.Error;
            }
        }

        /// <summary>
        /// Closes the streams that StartDownLoad is using; both are null before StartDownLoad has
        /// opened them.
        /// </summary>
        public void StopDownLoad()
        {
            if (ns != null)
            {
                ns.Close();

            }

            if (fs != null)
            {
                fs.Close();
            }
        }
    }
}
