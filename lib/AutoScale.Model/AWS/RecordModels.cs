/*
 * Row shapes for batch completion, recheck and process type records. SqlHelper.Insert saves the
 * completion and recheck models and takes its column list from these property names.
 */
namespace AutoScale.Model.AWS
{
    /// <summary>
    /// 批次完成记录
    /// </summary>
    public class WorkOrderCompletionModel
    {
        /// <summary>
        /// Every property here is written to a same-named column of t_MFG_WorkOrderCompletion, so
        /// renaming a property changes the column it targets.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        /// <summary>
        /// 批次重量
        /// </summary>
        public decimal BatchWeight { get; set; }
    }

    /// <summary>
    /// 复秤记录
    /// </summary>
    public class WeighingRecheckRecordModel
    {
        /// <summary>
        /// ScaleNo is an int here, while WeighingRecordModel stores the scale number as a string.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int ScaleNo { get; set; }
        public int StepNo { get; set; }
        /// <summary>
        /// 设定值
        /// </summary>
        public decimal SettingValue { get; set; }
        /// <summary>
        /// 复秤值
        /// </summary>
        public decimal RecheckingValue { get; set; }
        /// <summary>
        /// 称量值
        /// </summary>
        public decimal WeighingValue { get; set; }
    }

    /// <summary>
    /// 工艺类型记录（密炼工艺每步的属性值）
    /// </summary>
    public class ProcessTypeRecordModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int ProcessType { get; set; }
        public int ProcessSN { get; set; }
        public string AttributeGroup { get; set; }
        public string AttributeID { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
    }
}
