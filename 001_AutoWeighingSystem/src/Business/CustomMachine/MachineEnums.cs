namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 工单状态，数值与资料库 OrderState 一致（1 等待、2 生产中、3 完成）。机台停下而工单未完成时
    /// 写回等待（下料中），完成时写 3（强制下达）
    /// </summary>
    public enum OrderState
    {
        下料中 = 1,
        计量中 = 2,
        RUNNING = 2,
        强制下达 = 3
    }

    /// <summary>
    /// 批次结束时写回的工单状态：完成为 3，未完成回到等待 1
    /// </summary>
    public enum WorkOrderState
    {
        Error = 1,
        Complete = 3
    }

    /// <summary>
    /// 工艺步骤状态（WorkOrderProcessNotify.ProcessState）：0 待执行、10 执行中、20 完成
    /// </summary>
    public enum ProcessStateEnum
    {
        Ready = 0,
        Current = 10,
        Complete = 20
    }

    /// <summary>
    /// 工艺步骤状态（TRSProcessControl 的写法）：0 排队、10 执行中、20 完成
    /// </summary>
    public enum L_d_State
    {
        Qued = 0,
        Procee_ = 10,
        Procee = 20
    }

    /// <summary>
    /// 工艺动作类型（CurrentProcess.Type）：4～6 开始混炼计时，10 排胶结束计时
    /// </summary>
    public enum ProcessState
    {
        ADDBLACK = 4,
        ADDWHITE = 5,
        ADDMICRO = 6,
        ADDMeterial_ = 6,
        Discharging = 10
    }
}
