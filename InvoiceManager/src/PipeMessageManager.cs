/*
 * Starts a one-shot wait on a pool thread for a text message on the local pipe 'mainappPipe', and
 * reports progress through a state that callers poll. WaitMessage returns at once, and callers
 * then read IsWaitGetMsg until it leaves Waiting. A five-minute timer closes the pipe and reports
 * OutTime if no message arrives first; otherwise the text read from the stream is kept in _waitMsg
 * and the state becomes GetMsg.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Timers;

namespace DALMEVIA.VALMENO.MainApp
{
    public class PipeMessageManager
    {
        /// <summary>
        /// 管道
        /// </summary>
        private NamedPipeServerStream _pipeServer;

        /// <summary>
        /// 计时器
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// 标题当前状态
        /// </summary>
        private PipeWaitMsgSate _waitMsgState;

        #region WaitMessage
        /// <summary>
        /// 等待消息，专用于等待窗口
        /// 注意：NamedPipe特性NamedPipeServerStream
        /// 只允许接收1个消息，第2次接收此方法会报错
        /// </summary>
        /// <returns></returns>
        public void WaitMessage()
        {
            this._waitMsgState = PipeWaitMsgSate.Waiting;

            System.Action action = () =>
            {
                NamedPipeServerStream createdServer;
                try
                {
                    // With at most one server instance, creating the pipe fails while another
                    // instance already exists, and the wait ends at once as OutTime.
                    createdServer = new NamedPipeServerStream("mainappPipe", PipeDirection.In, 1);
                }
                catch (Exception)
                {
                    //管道创建失败，不再等待
                    this._waitMsgState = PipeWaitMsgSate.OutTime;
                    return;
                }
                using (NamedPipeServerStream pipeServer =
                   this._pipeServer = createdServer)
                {
                    try
                    {
                        this._waitMsgState = PipeWaitMsgSate.Waiting;

                        this._timer = new Timer();
                        // 5 * 60 * 1000 = 300000 ms, i.e. five minutes.
                        this._timer.Interval = 5 * 60 * 1000;
                        this._timer.Elapsed += this._timer_Elapsed;//到达时间的时候执行事件；   
                        this._timer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；   
                        this._timer.Start();

                        // Blocks until a client connects; on timeout it is the timer's Close of
                        // the pipe that ends this wait.
                        this._pipeServer.WaitForConnection();
                        using (StreamReader reader = new StreamReader(this._pipeServer))
                        {
                            // ReadToEnd returns only after the client closes its end, so one
                            // message is the whole stream.
                            this._waitMsg = reader.ReadToEnd();
                            this._waitMsgState = PipeWaitMsgSate.GetMsg;
                            this._timer.Stop();
                        }
                    }
                    catch (IOException e)
                    {
                        throw e;
                    }
                }
            };
            action.BeginInvoke(null, null);
        }
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //木有获取到主程序消息
            this._timer.Stop();
            // The null check keeps a second Elapsed from closing the pipe twice, and the state
            // becomes OutTime only while the pipe was still open.
            if (this._pipeServer != null)
            {
                this._pipeServer.Close();
                this._pipeServer.Dispose();
                this._pipeServer = null;
                this._waitMsgState = PipeWaitMsgSate.OutTime;
            }
        }

        /// <summary>
        /// 管道等待消息内容
        /// </summary>
        private string _waitMsg = "";

        /// <summary>
        /// 是否等待到消息
        /// </summary>
        /// <returns></returns>
        public PipeWaitMsgSate IsWaitGetMsg()
        {
            // Written from both the pool thread and the timer thread; callers poll it until it
            // changes from Waiting.
            return this._waitMsgState;
        }
        #endregion
    }
}
