/*
 * Downloads one file over HTTP into the product download folder, reports progress through an event
 * and can check the file's MD5 hash. A constructor sets the identifier, URL and expected hash.
 * StartDownLoad then names the target file, copies the response into it in fixed-size chunks and
 * turns the outcome into a ResultTypeEnum value. The two open streams are kept in fields, so
 * StopDownLoad, called while a download runs, can close them and make the copy loop end in the
 * error result.
 */
using System;
using System.IO;
using System.Net;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 应用下载类
    /// </summary>
    public class AppDownloadBLL
    {
        private string _appid;
        /// <summary>
        /// Chunk size in bytes for each read from the response stream; progress fires once per
        /// chunk.
        /// </summary>
        private readonly int _readBufferSize = 10240;
        private string _appName;
        private bool _isExe;
        private string _url;
        private string _md5;

        /// <summary>
        /// 添加线程委托(下载进度)
        /// </summary>
        /// <param name="curbytes"></param>
        /// <param name="allbytes"></param>
        public delegate void DownLoadProgressDelegate(long curbytes, long allbytes);

        /// <summary>
        /// Raised after each chunk is written, with the bytes written so far and the response
        /// ContentLength. ContentLength is -1 when the server sends no length, so handlers can
        /// receive -1 as the total.
        /// </summary>
        public event DownLoadProgressDelegate DownLoadProgress;

        /// <summary>
        /// appid页面下载
        /// </summary>
        /// <returns></returns>
        public AppDownloadBLL(string appid, string url, string md5)
        {
            // This constructor leaves _isExe false, so the file gets the .exe extension only if
            // StartDownLoad is called with isExe true.
            this._appid = appid;
            this._url = url;
            this._md5 = md5;
        }

        /// <summary>
        /// 应用名称下载
        /// </summary>
        /// <param name="appName">应用名称</param>
        /// <param name="url">下载地址</param>
        public AppDownloadBLL(string appName, string url, string md5, bool isExe = true)
        {
            this._appName = appName;
            // The application name is also used as the file name, because StartDownLoad builds the
            // path from _appid.
            this._appid = appName;
            this._isExe = isExe;
            this._url = url;
            this._md5 = md5;
        }

        /// <summary>
        /// These are fields rather than locals so StopDownLoad can close them from outside
        /// StartDownLoad.
        /// </summary>
        FileStream fs;
        Stream ns;

        /// <summary>
        /// 开始下载应用
        /// </summary>
        /// <returns></returns>
        public ResultTypeEnum StartDownLoad(bool isExe = false)
        {
            // Either flag selects .exe. For example, _appid "abc" with both flags false gives
            // "abc.dl" under ProductDownloadPath.
            string ext = (isExe || _isExe) ? ".exe" : ".dl";
            string filename = Path.Combine(PathModel.ProductDownloadPath, _appid + ext);
            long totalDownloadedByte = 0; //已下载字节大小 
            long allByte = 0; //总字节大小           
            //删除之前下载的文件
            if (File.Exists(filename))
            {
                // An existing file means the folder already exists; otherwise the folder is
                // created before FileStream opens the file.
                File.Delete(filename);
            }
            else
            {
                Directory.CreateDirectory(PathModel.ProductDownloadPath);
            }
            try
            {
                using (fs = new FileStream(filename, FileMode.Create))
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(_url);
                    httpWebRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                    httpWebRequest.Method = "GET";
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                    WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                    if (proxy != null)
                    {
                        httpWebRequest.Proxy = proxy;
                    }
                    HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    allByte = webResponse.ContentLength;
                    totalDownloadedByte = 0;
                    using (ns = httpWebRequest.GetResponse().GetResponseStream())
                    {
                        byte[] by = new byte[_readBufferSize];
                        int osize = 0;
                        osize = ns.Read(by, 0, _readBufferSize);
                        while (osize > 0)
                        {
                            fs.Write(by, 0, osize); //向文件写入osize大小
                            totalDownloadedByte = osize + totalDownloadedByte;
                            if (this.DownLoadProgress != null)
                                this.DownLoadProgress(totalDownloadedByte, allByte);
                            osize = ns.Read(by, 0, _readBufferSize);
                        }
                    }
                }
                // The hash is computed after the using block, so the file is already closed and
                // flushed. A null or empty expected hash skips the check; otherwise the ordinal,
                // case-sensitive comparison needs the expected value in exactly the form MD5File
                // returns.
                string filemd5 = Md5ToString.MD5File(filename);
                if (!string.IsNullOrEmpty(_md5))
                {
                    if (!filemd5.Equals(_md5))
                    {
                        return ResultTypeEnum.MD5Error;
                    }
                    else
                    {
                        return ResultTypeEnum.OK;
                    }
                }
                else
                {
                    return ResultTypeEnum.OK;
                }
            }
            catch(UriFormatException)
            {
                return ResultTypeEnum.UrlError;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(null, ex);
                // Any failure whose message contains "404", such as a not-found WebException, is
                // reported as UrlError. Everything else, including a read or write that fails
                // after StopDownLoad closed the streams, becomes Error.
                if(ex.Message.Contains("404"))
                {
                    return ResultTypeEnum.UrlError;
                }
                else
                {
                    return ResultTypeEnum.Error;
                }
                
            }
        }

        /// <summary>
        /// 停止下载应用
        /// </summary>
        public void StopDownLoad()
        {
            // The null checks cover a call made before any download has started. Streams already
            // disposed by StartDownLoad's using blocks can be closed again without effect.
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
