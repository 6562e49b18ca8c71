namespace AutoScale.Model
{
    /// <summary>
    /// 工单（更新工单状态、完成批次、目标批次时使用）
    /// </summary>
    public class WorkOrderModel
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 工单状态：1 已下达（等待生产），2 生产中，3 已完成
        /// </summary>
        public int OrderState { get; set; }

        /// <summary>
        /// 已完成批次
        /// </summary>
        public int FinishBatchNum { get; set; }

        /// <summary>
        /// 目标批次
        /// </summary>
        public int? TargetBatchNum { get; set; }
    }
}
