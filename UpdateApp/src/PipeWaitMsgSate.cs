/*
 * Lists the stages of waiting for a pipe message: not started, waiting, timed out and received.
 */
namespace DALMEVIA.VALMENO.UpdateApp
{
    /// <summary>
    /// 等待主程序回发管道消息的状态（PipeMessageManager.IsWaitGetMsg）
    /// </summary>
    public enum PipeWaitMsgSate
    {
        Init,
        Waiting,
        OutTime,
        GetMsg,
    }
}
