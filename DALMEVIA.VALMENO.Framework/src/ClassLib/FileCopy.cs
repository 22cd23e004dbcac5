/*
 * Declares a copy object that exposes error, progress and completion events, together with the
 * argument types those events carry. The progress and completion arguments reuse the standard
 * ComponentModel shapes: a percentage with user state, and an error, cancelled flag and user
 * state. ActivationCompletedEventArgs has the same completion shape and serves the activation
 * result that CopyFileHelper forwards.
 */
using System;
using System.ComponentModel;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    /// <summary>
    /// 复制文件对象：复制过程中的出错、进度和完成事件（CopyFileHelper 订阅后以激活事件转发）
    /// </summary>
    public class FileCopy
    {
        /// <summary>
        /// Carries only the exception that stopped the copy.
        /// </summary>
        public event EventHandler<FileCopyErrorEventArgs> FileCopyError;

        /// <summary>
        /// Reports the end of the copy; the Error and Cancelled values on the arguments show how it
        /// ended.
        /// </summary>
        public event EventHandler<FileCopyCompletedEventArgs> FileCopyCompleted;

        /// <summary>
        /// Reports progress as a percentage, plus any state object the raiser attaches.
        /// </summary>
        public event EventHandler<FileCopyProgressChangedEventArgs> FileCopyProgressChanged;
    }

    /// <summary>
    /// 复制出错事件参数
    /// </summary>
    public class FileCopyErrorEventArgs : EventArgs
    {
        public FileCopyErrorEventArgs(Exception error)
        {
            Error = error;
        }

        /// <summary>
        /// The private setter fixes the error at construction.
        /// </summary>
        public Exception Error { get; private set; }
    }

    /// <summary>
    /// 复制进度事件参数
    /// </summary>
    public class FileCopyProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public FileCopyProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }
    }

    /// <summary>
    /// 复制完成事件参数
    /// </summary>
    public class FileCopyCompletedEventArgs : AsyncCompletedEventArgs
    {
        public FileCopyCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// 激活完成事件参数
    /// </summary>
    public class ActivationCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ActivationCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }
}
