/*
 * A plain data holder for one record of mixer process data: the work order, batch and line, the
 * process and step numbers, and a long set of measured values. It has no behaviour. Numeric fields
 * start at 0 and string fields at null until a caller fills them.
 */
namespace AutoScale.Model.AWS
{
    /// <summary>
    /// 密炼工艺过程数据采集
    /// </summary>
    public class ProcessDataCollectionModel
    {
        /// <summary>
        /// Named like the WorkOrderNo and Batch fields of the other record models, so the same
        /// order and batch values can link them.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int LineID { get; set; }
        public int MachineType { get; set; }
        public int ProcessType { get; set; }
        public int ProcessParameterID { get; set; }
        public int StepNo { get; set; }
        public string ConfigCode { get; set; }
        public int Type { get; set; }
        public int Condition { get; set; }
        public decimal SetValue { get; set; }
        public decimal ActualValue { get; set; }
        /// <summary>
        /// AttributeID, AttributeName and AttributeValue have the same names as in
        /// ProcessTypeRecordModel; AttributeValue is text, not a number.
        /// </summary>
        public string AttributeID { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
        public int CurrentState { get; set; }
        public int IdleProcess { get; set; }
        public int QuickStop { get; set; }
        public decimal Temperature { get; set; }
        public decimal DischargeTemperature { get; set; }
        public decimal RiseTemperature { get; set; }
        public decimal Pressure { get; set; }
        public decimal FPressure { get; set; }
        public decimal UpPressure { get; set; }
        public decimal DownPressure { get; set; }
        public decimal DownPressureRate { get; set; }
        public decimal AbsorbPressure { get; set; }
        public decimal LowerNitrogenPressure { get; set; }
        public decimal Speed { get; set; }
        public decimal RiseSpeed { get; set; }
        public decimal RiseSpeedRate { get; set; }
        public decimal MaxRollSpeed { get; set; }
        public decimal MinRollSpeed { get; set; }
        public decimal RotationNumber { get; set; }
        public decimal DriveMotorRotatSpeed { get; set; }
        public decimal DriveMotorTorsion { get; set; }
        public decimal DriveFBMotorElePower { get; set; }
        public decimal ApparentCurrent { get; set; }
        public decimal ScrewCurrent { get; set; }
        public decimal TippingBucketCurrent { get; set; }
        public decimal PowerConsumption { get; set; }
        public decimal ThermalPower { get; set; }
        public decimal ConsumeRate { get; set; }
        public int MassBalance { get; set; }
        public int MaterialVolume { get; set; }
        public decimal Compress { get; set; }
        public decimal MixerTime { get; set; }
        public decimal RunningTime { get; set; }
        /// <summary>
        /// Some time values come in pairs, with a string form beside the decimal. Nothing here
        /// keeps the two in step, so whoever sets one must set the other.
        /// </summary>
        public string RunningTimeStr { get; set; }
        public decimal ActExcuteTime { get; set; }
        public string ActExcuteTimeStr { get; set; }
        public decimal RiseTime { get; set; }
        public decimal UpTime { get; set; }
        /// <summary>
        /// UpTime, DownTime and TippingBucketTime each have an Add counterpart, held as a separate
        /// decimal.
        /// </summary>
        public decimal UpTimeAdd { get; set; }
        public decimal DownTime { get; set; }
        public decimal DownTimeAdd { get; set; }
        public decimal TippingBucketTime { get; set; }
        public decimal TippingBucketTimeAdd { get; set; }
    }
}
