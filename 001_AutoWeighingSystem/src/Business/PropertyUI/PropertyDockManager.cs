using AutoScale.BLL;
using AutoScale.Model;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// Numbered by position, 0 to 2; reordering changes the meaning of any stored integer.
    /// </summary>
    public enum ProcessExecute
    {
        /// <summary>
        /// 进行中
        /// </summary>
        ProcessContinue,
        /// <summary>
        /// 步骤跳过
        /// </summary>
        ProcessSkip,
        /// <summary>
        /// 步骤取消
        /// </summary>
        ProcessCancel
    }

    /// <summary>
    /// 上辅机状态
    /// </summary>
    public enum RunningState
    {
        /// <summary>
        /// 空闲中
        /// </summary>
        IDLE,
        /// <summary>
        /// 进入
        /// </summary>
        Ready,
        /// <summary>
        /// 运行中
        /// </summary>
        RUNNING,
        /// <summary>
        /// 暂停中
        /// </summary>
        Pause,
        /// <summary>
        /// 手动
        /// </summary>
        MANUAL,
        /// <summary>异常</summary>
        Error =10,
        /// <summary>
        /// 可生产
        /// </summary>
        OK,
        /// <summary>
        /// 批次结束
        /// </summary>
        BATCH_END
    }
}
