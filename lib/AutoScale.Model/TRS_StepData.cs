/*
 * Data holders for constant-rate heating control. They cover a per-cycle row of set, current and
 * theoretical temperature and speed values, a collected-data type with the same shape, and the
 * parameter set of one batch. No calculation is done here; every value comes from callers.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 恒速升温控制：每个采样周期的计算数据
    /// </summary>
    public class TRS_StepData
    {
        public int Index { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public decimal SetTime { get; set; }
        public decimal SetTemperature { get; set; }
        public decimal CurrentTime { get; set; }
        public decimal CurrentTemperature { get; set; }
        /// <summary>
        /// The theoretical values and the deviation fields are stored values; nothing here derives
        /// them.
        /// </summary>
        public decimal TheoreticalTemperature { get; set; }
        public decimal TemperatureDeviation { get; set; }
        public decimal CurrentRotateSpeed { get; set; }
        public decimal TheoreticalRotateSpeed { get; set; }
        public decimal TemperatureRiseSpeed { get; set; }
        public decimal TheoreticalTemperatureRiseSpeed { get; set; }
        public decimal TemperatureRiseSpeedDeviation { get; set; }
        public decimal RotateSpeedAdd { get; set; }
        public decimal OutPutRotateSpeed { get; set; }
    }

    /// <summary>
    /// 恒速升温控制：采集数据（与步骤数据同结构）
    /// </summary>
    public class TRS_DataCollection : TRS_StepData
    {
    }

    /// <summary>
    /// 恒速升温控制：本批次使用的控制参数
    /// </summary>
    public class TRS_Parameter
    {
        /// <summary>
        /// These parameter names carry a TRS_ prefix, so a name-based copy from the step data would
        /// not match WorkOrderNo and Batch.
        /// </summary>
        public string TRS_WorkOrderNo { get; set; }
        public int TRS_Batch { get; set; }
        public decimal TRS_LowSpeed { get; set; }
        public decimal TRS_LowTime { get; set; }
        public decimal TRS_HighSpeed { get; set; }
        public decimal TRS_HighTime { get; set; }
        public decimal TRS_IntervalTime { get; set; }
        public decimal TRS_RotateSpeedChangeRange { get; set; }
        public decimal TRS_C { get; set; }
        public decimal TRS_Gn { get; set; }
    }
}
