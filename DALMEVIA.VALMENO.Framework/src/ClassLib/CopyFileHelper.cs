/*
 * Wraps one FileCopy instance and passes its error, progress and completion events on as
 * ActivationError, ActivationProgressChanged and ActivationCompleted. The constructor subscribes
 * to the inner copier, so anything done through FileCopyer is reported by this wrapper's events.
 * Error and completion events are raised again with the wrapper as sender. Progress events are
 * passed on with the copier's own sender and arguments. Completion arguments are rebuilt from the
 * inner event's error, cancelled flag and user state.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Threading;
using System.Windows;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    public class CopyFileHelper
    {
        /// <summary>
        /// 当激活完成时才触发的事件
        /// </summary>
        public event EventHandler<ActivationCompletedEventArgs> ActivationCompleted;

        /// <summary>
        /// 用于向下进行传递的激活进度变化事件
        /// </summary>
        public event EventHandler<FileCopyProgressChangedEventArgs> ActivationProgressChanged;

        /// <summary>
        /// 激活过程出现异常时触发的事件
        /// </summary>
        public event EventHandler<FileCopyErrorEventArgs> ActivationError;

        /// <summary>
        /// 复制文件对象
        /// </summary>
        private FileCopy fileCopyer = new FileCopy();
        /// <summary>
        /// Path of a "backup" folder under the application base directory; building the path does
        /// not create the folder.
        /// </summary>
        private string backupFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "backup");

        /// <summary>
        /// 构造函数
        /// </summary>
        public CopyFileHelper()
        {
            // The three handlers are attached once, when the wrapper is built, and stay attached
            // for as long as the wrapper holds the copier.
            fileCopyer.FileCopyError += new EventHandler<FileCopyErrorEventArgs>(fileCopyer_FileCopyError);
            fileCopyer.FileCopyCompleted += new EventHandler<FileCopyCompletedEventArgs>(fileCopyer_FileCopyCompleted);
            fileCopyer.FileCopyProgressChanged += new EventHandler<FileCopyProgressChangedEventArgs>(fileCopyer_FileCopyProgressChanged);
        }

        /// <summary>
        /// 获取激活类的实例，用于更多操作
        /// </summary>
        public FileCopy FileCopyer
        {
            // Returns the same instance the constructor subscribed to, so work done through it is
            // reported by this wrapper's events.
            get { return fileCopyer; }
        }

        /// <summary>
        /// 处理激活过程中出现异常的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileCopyer_FileCopyError(object sender, FileCopyErrorEventArgs e)
        {
            // Passes the copier's error arguments through unchanged.
            OnActivationError(e);
        }

        /// <summary>
        /// 激活进度变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileCopyer_FileCopyProgressChanged(object sender, FileCopyProgressChangedEventArgs e)
        {
            // When no one has subscribed, the progress update is dropped.
            if (ActivationProgressChanged != null)
            {
                // Unlike the error and completion relays, this passes on the inner copier as
                // sender instead of the wrapper.
                ActivationProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// 激活完成后处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileCopyer_FileCopyCompleted(object sender, FileCopyCompletedEventArgs e)
        {
            // The arguments are only built when someone is listening; OnActivationCompleted checks
            // the same condition again.
            if (ActivationCompleted != null)
            {
                // Copies Error, Cancelled and UserState from the copier's completion event into
                // the activation event type.
                ActivationCompletedEventArgs args = new ActivationCompletedEventArgs(e.Error, e.Cancelled, e.UserState);

                OnActivationCompleted(args);
            }
        }

        /// <summary>
        /// 触发客户端激活处理
        /// </summary>
        /// <param name="e"></param>
        private void OnActivationCompleted(ActivationCompletedEventArgs e)
        {
            if (ActivationCompleted != null)
                ActivationCompleted(this, e);
        }

        /// <summary>
        /// 触发客户端激活错误处理
        /// </summary>
        /// <param name="e"></param>
        private void OnActivationError(FileCopyErrorEventArgs e)
        {
            if (ActivationError != null)
            {
                ActivationError(this, e);
            }
        }

        /// <summary>
        /// 触发客户端激活进度变化
        /// </summary>
        /// <param name="e"></param>
        private void OnActivationProgressChanged(FileCopyProgressChangedEventArgs e)
        {
            if (ActivationProgressChanged != null)
            {
                ActivationProgressChanged(this, e);
            }
        }

        /// <summary>
        /// When the base directory path contains "Upgrade", every occurrence of that text is
        /// removed from the path and the "tempFileForce" folder under the result is deleted
        /// recursively. Any exception, such as a missing folder or a locked file, is swallowed.
        /// </summary>
        private void Clear()
        {
            try
            {
                //在升级程序项目复制完升级完存量的内容后，尝试着删除多余的丢弃掉的文件
                if (AppDomain.CurrentDomain.BaseDirectory.Contains("Upgrade"))
                {
                    Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace("Upgrade", ""), "tempFileForce"), true);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
