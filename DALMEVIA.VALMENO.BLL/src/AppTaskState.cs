namespace DALMEVIA.VALMENO.BLL
{
  /// <summary>
  /// 程序更新任务任务状态
  /// </summary>
  public enum AppTaskState
  {
      /// <summary>
      /// 正常（没有待完成任务）
      /// </summary>
    Normal=0,
      /// <summary>
      /// 准备安装（以便安装所有操作完成）
      /// </summary>
    Setuping = 1,
      /// <summary>
      /// 安装暂停
      /// </summary>
    SetupPause=2,
      /// <summary>
      /// 安装取消
      /// </summary>
    SetupCancel=3,
      /// <summary>
      /// 正在更新
      /// </summary>
    Updateing=4,
      /// <summary>
      /// 更新暂停
      /// </summary>
    UpdatePause=5,
      /// <summary>
      /// 更新取消
      /// </summary>
    UpdateCancel=6,
      /// <summary>
      /// 正在卸载（以便触发MSI的卸载操作）
      /// </summary>
      UnSetuping = 7
  }
}
