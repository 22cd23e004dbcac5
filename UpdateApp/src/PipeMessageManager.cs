/*
 * Carries messages over local named pipes between this updater and the programs that start it.
 * SendMessageSuccess connects as a client to the launcher's or main program's pipe and writes "1".
 * WaitMessage runs a one-instance pipe server on a pooled thread and waits up to five minutes for
 * a reply. Callers poll IsWaitGetMsg, which moves from Init to Waiting and then to GetMsg, or to
 * OutTime when the pipe can't be created or the timer closes it.
 */
using System;
using System.IO.Pipes;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using DALMEVIA.VALMENO.BLL.Update;

namespace DALMEVIA.VALMENO.UpdateApp
{
    public class PipeMessageManager : IDisposable
    {
        private IntPtr nativeResource = Marshal.AllocHGlobal(100);
        /// <summary>
        /// 导入/下载/解压/执行成功，向主进程所在的管道发送信息
        /// </summary>
        public void SendMessageSuccess(StarterType starter)
        {
            Log.WriteLog("SendMessageSuccess");
            Log.WriteLog("SendMessageSuccess.Action");
            // The launcher's pipe is the default. Only StarterType.MainApp switches to the main
            // program's pipe.
            string pipeName = "startappPipe";
            if (starter == StarterType.MainApp)
            {
                pipeName = "mainappPipe";//向主程序管道输出消息
            }
            Log.WriteLog(string.Format("SendMessageSuccess：{0}", pipeName));
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                Log.WriteLog(string.Format("等待连接{0}管道", pipeName));
                try
                {
                    // The timeout is in milliseconds. On any failure the method returns without
                    // writing, so the other side receives nothing.
                    pipeClient.Connect(2000);
                }
                catch (Exception)
                {
                    Log.WriteLog(("连接管道超时"));
                    return;
                }
                Log.WriteLog(("连接管道成功"));
                using (StreamWriter sw = new StreamWriter(pipeClient))
                {
                    // This writes the character "1". Disposing the writer flushes it and closes
                    // the pipe, which ends the server's ReadToEnd.
                    sw.Write(1);
                    Log.WriteLog(("向管道发送消息成功：1"));
                }
            }
        }

        private string _waitMsg = "";

        public void WaitMessage()
        {
            // The state is set before the background work starts, so a caller polling right after
            // this returns sees Waiting, not Init.
            _waitMsgState = PipeWaitMsgSate.Waiting;//来之前先设定状态
            // BeginInvoke runs the delegate on a thread-pool thread and returns at once. Results
            // come back only through the state fields.
            new Action(() =>
            {
                NamedPipeServerStream pipeServer;
                try
                {
                    // Allowing one instance means this constructor throws while another server
                    // already holds the name. That case ends the wait as OutTime.
                    pipeServer = _pipeServer = new NamedPipeServerStream("updateappPipe", PipeDirection.In, 1);
                }
                catch (Exception)
                {
                    //管道创建失败，不再等待
                    _waitMsgState = PipeWaitMsgSate.OutTime;
                    return;
                }
                try
                {
                    Log.WriteLog("等待主程序回发消息");
                    _waitMsgState = PipeWaitMsgSate.Waiting;
                    _timer = new System.Timers.Timer();
                    // 5 * 60 * 1000 = 300000 ms, so five minutes.
                    _timer.Interval = 5 * 60 * 1000;
                    _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
                    _timer.Enabled = true;
                    _timer.Start();
                    // This blocks until a client connects, or until the timer closes the pipe.
                    _pipeServer.WaitForConnection();
                    Log.WriteLog("收到主程序连接");
                    _waitMsgState = PipeWaitMsgSate.GetMsg;
                    using (var sr = new StreamReader(_pipeServer))
                    {
                        // ReadToEnd returns once the client closes its end, so the whole message
                        // arrives as one string.
                        _waitMsg = sr.ReadToEnd();
                        _waitMsgState = PipeWaitMsgSate.GetMsg;
                        _timer.Stop();
                        Log.WriteLog(string.Format("收到主程序发来消息：{0}", _waitMsg));
                    }
                }
                catch (IOException)
                {
                    //超时关闭管道后，等待会抛出管道断开异常，这里捕获掉，并退出。它模拟了线程阻塞等待的思路。
                }
                finally
                {
                    if (pipeServer != null)
                    {
                        pipeServer.Dispose();
                    }
                }
            }).BeginInvoke(null, null);
        }

        private NamedPipeServerStream _pipeServer;
        private System.Timers.Timer _timer;

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            if (_pipeServer != null)
            {
                // Closing the stream here makes the blocked WaitForConnection or read throw. The
                // IOException handler then ends the background work.
                _pipeServer.Close();
                _pipeServer.Dispose();
                _pipeServer = null;
                _waitMsgState = PipeWaitMsgSate.OutTime;
            }
        }


        private PipeWaitMsgSate _waitMsgState = PipeWaitMsgSate.Init;

        public PipeWaitMsgSate IsWaitGetMsg()
        {
            return _waitMsgState;
        }


        /// <summary>
        /// Lets a caller force the state to GetMsg without a message having arrived.
        /// </summary>
        public void SetWaitGetMsg()
        {
            _waitMsgState = PipeWaitMsgSate.GetMsg;
        }

        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 由Dispose方法调用。
        /// </summary>
        /// <param name="disposing">true表示释放托管资源和非托管资源；false表示仅释放非托管资源。</param>
        protected virtual void Dispose(bool disposing)
        {
            // The timer is a managed object, so it is released only on an explicit Dispose. The
            // unmanaged buffer is freed on both paths and reset to zero, so a second call skips
            // it.
            if (disposing)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
            if (nativeResource != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(nativeResource);
                nativeResource = IntPtr.Zero;
            }
        }

        ~PipeMessageManager()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
