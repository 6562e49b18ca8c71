/*
 * One weighing row, which SqlHelper.Insert saves into the weighing, real-time and rubber barcode
 * tables. Only its scalar properties become columns. Insert skips bucketsModel and
 * rubberCheckModel, and AddRubberBarcode uses rubberCheckModel to decide whether to deduct weight.
 */
namespace AutoScale.Model.AWS
{
    /// <summary>
    /// 称量记录
    /// </summary>
    public class WeighingRecordModel
    {
        /// <summary>
        /// Non-null string properties and every value-type property are written, so each needs a
        /// same-named column in every table this model is inserted into.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public string FormulaNo { get; set; }
        public int Batch { get; set; }
        /// <summary>
        /// 段号
        /// </summary>
        public int StepNo { get; set; }
        /// <summary>
        /// 秤号："1" 主秤，"2" 副秤，"3" 液体秤，胶料秤为其秤类型
        /// </summary>
        public string ScaleNo { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public int AreaNo { get; set; }
        public int BucketNo { get; set; }
        public string BucketGroupNo { get; set; }
        public int ChannelNo { get; set; }
        public int BarrelNo { get; set; }
        public string ConduitNo { get; set; }
        /// <summary>
        /// This barcode is also the key whose remaining Qty is reduced when a barcode is recorded
        /// with weight deduction.
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 称量值
        /// </summary>
        public decimal WeighingValue { get; set; }
        /// <summary>
        /// Kept apart from WeighingValue; only WeighingValue is used in the deduction.
        /// </summary>
        public decimal ActualValue { get; set; }
        public decimal Inch { get; set; }
        public int MeasurementIndex { get; set; }
        public string StartTime { get; set; }
        public string WeighTime { get; set; }
        public int HighSpeedTime { get; set; }
        public int LowSpeedTime { get; set; }
        /// <summary>
        /// 是否为本段最后一次计量
        /// </summary>
        public bool isLastMeter { get; set; }
        /// <summary>
        /// 投料点
        /// </summary>
        public string WeighingPointType { get; set; }
        /// <summary>
        /// 工序
        /// </summary>
        public string ProcessPointType { get; set; }
        /// <summary>
        /// 料仓（查询存量用）
        /// </summary>
        public BucketsModel bucketsModel { get; set; }
        /// <summary>
        /// 胶料条码检查项
        /// </summary>
        public RubberCheckModel rubberCheckModel { get; set; }
    }
}
