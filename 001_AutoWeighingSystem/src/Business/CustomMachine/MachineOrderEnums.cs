namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 工单状态（SSMachine），数值与资料库 OrderState 一致（1 等待、2 生产中、3 完成）
    /// </summary>
    public enum WorkOrder
    {
        Suspend = 1,
        Running = 2,
        NormalComplete = 3
    }

    /// <summary>
    /// 工单状态（SSRMachine、SP_ML_Machine），中断的工单回到等待 1
    /// </summary>
    public enum WorkOrderStateEnum
    {
        Interrupt = 1,
        Running = 2,
        Producing = 2,
        Finish = 3,
        Successful = 3
    }

    /// <summary>
    /// 工艺步骤状态（WorkOrderProcessNotify.ProcessState）：0 待执行
    /// </summary>
    public enum WorkOrderProcessState
    {
        Pending = 0
    }

    /// <summary>
    /// 工艺动作类型（MixerProcessModel.Type）：1 投胶料，2/3 主磅排料，4-10 无磅秤排料的动作
    /// </summary>
    public enum Process
    {
        RubberBatching = 1,
        MainBatching = 2,
        MainWeigh = 3,
        RubberBatching_Decrease = 4,
        GiveAid = 5,
        Cleaner = 6,
        Jog = 7,
        DryMixing = 8,
        RubberCutting = 9,
        WetMixing = 10
    }
}
