namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 机台设备数据采集模型
    /// </summary>
    public class DataCollectionModel
    {
        /// <summary>
        /// 机台进料口开启
        /// </summary>
        public bool MixerFeedingOpening { get; set; }

        /// <summary>
        /// 机台落料
        /// </summary>
        public bool MixerFallDown { get; set; }

        /// <summary>
        /// 机台设备运行停止
        /// </summary>
        public bool MixerRunStop { get; set; }

        /// <summary>
        /// 机台下料排料完成
        /// </summary>
        public bool MixerDischargeOk { get; set; }

        /// <summary>
        /// 机台设备异常
        /// </summary>
        public bool MixerError { get; set; }

        /// <summary>
        /// 混炼设备运行停止
        /// </summary>
        public bool MixingRunStop { get; set; }

        /// <summary>
        /// 混炼设备异常
        /// </summary>
        public bool MixingError { get; set; }

        /// <summary>
        /// 混炼设备电源零厚度
        /// </summary>
        public bool MixingZeroThickness { get; set; }

        /// <summary>
        /// 混炼设备电源备用1
        /// </summary>
        public bool MixingSpare1 { get; set; }

        /// <summary>
        /// 混炼设备出片顺利
        /// </summary>
        public bool MixingPromoteOk { get; set; }

        /// <summary>
        /// 冷却设备运行停止
        /// </summary>
        public bool CoolingRunStop { get; set; }

        /// <summary>
        /// 冷却设备异常
        /// </summary>
        public bool CoolingError { get; set; }

        /// <summary>
        /// 冷却设备温度过高
        /// </summary>
        public bool CoolingTemperatureTooHigh { get; set; }

        /// <summary>
        /// 冷却设备接料过程中温度过高
        /// </summary>
        public bool CoolingMaterialReceivingTemperatureTooHigh { get; set; }

        /// <summary>
        /// 机台生产工单
        /// </summary>
        public string MixerWorkOrderNo { get; set; }

        /// <summary>
        /// 机台批次
        /// </summary>
        public int MixerBatch { get; set; }

        /// <summary>
        /// 机台主机电流
        /// </summary>
        public decimal MixerHostCurrent { get; set; }

        /// <summary>
        /// 机台转速
        /// </summary>
        public decimal MixerSpeed { get; set; }

        /// <summary>
        /// 机台温度
        /// </summary>
        public decimal MixerTemperature { get; set; }

        /// <summary>
        /// 机台出水温度
        /// </summary>
        public decimal MixerWaterTemperature { get; set; }

        /// <summary>
        /// 进水温度
        /// </summary>
        public decimal MixerOutletTemperature { get; set; }

        /// <summary>
        /// 输入电源状态
        /// </summary>
        public decimal MixerInputState { get; set; }

        /// <summary>
        /// 备用1
        /// </summary>
        public decimal Spare01 { get; set; }

        /// <summary>
        /// 备用2
        /// </summary>
        public decimal Spare02 { get; set; }

        /// <summary>
        /// 备用3
        /// </summary>
        public decimal Spare03 { get; set; }

        /// <summary>
        /// 混炼工单
        /// </summary>
        public string MixingWorkOrderNo { get; set; }

        /// <summary>
        /// 混炼批次
        /// </summary>
        public int MixingBatch { get; set; }

        /// <summary>
        /// 混炼主机电流
        /// </summary>
        public decimal MixingHostCurrent { get; set; }

        /// <summary>
        /// 混炼转速
        /// </summary>
        public decimal MixingSpeed { get; set; }

        /// <summary>
        /// 混炼温度
        /// </summary>
        public decimal MixingTemperature { get; set; }

        /// <summary>
        /// 混炼右测薄膜厚度
        /// </summary>
        public decimal MixingFilmThicknessR { get; set; }

        /// <summary>
        /// 混炼左侧薄膜厚度
        /// </summary>
        public decimal MixingFilmThicknessL { get; set; }

        /// <summary>
        /// 混炼出水温度
        /// </summary>
        public decimal MixingWaterTemperature { get; set; }

        /// <summary>
        /// 混炼进水温度
        /// </summary>
        public decimal MixingOutletTemperature { get; set; }

        /// <summary>
        /// 混炼输入电源状态
        /// </summary>
        public decimal MixingInputState { get; set; }

        /// <summary>
        /// 备用4
        /// </summary>
        public decimal Spare04 { get; set; }

        /// <summary>
        /// 冷却工单
        /// </summary>
        public string CoolingWorkOrderNo { get; set; }

        /// <summary>
        /// 冷却批次
        /// </summary>
        public int CoolingBatch { get; set; }

        /// <summary>
        /// 冷却出水温度
        /// </summary>
        public decimal CoolingWaterTemperature { get; set; }

        /// <summary>
        /// 冷却进水温度
        /// </summary>
        public decimal CoolingOutletTemperature { get; set; }

        /// <summary>
        /// 冷却输入电源状态
        /// </summary>
        public decimal CoolingInputState { get; set; }

        /// <summary>
        /// 备用5
        /// </summary>
        public decimal Spare05 { get; set; }

        /// <summary>
        /// 备用6
        /// </summary>
        public decimal Spare06 { get; set; }

        /// <summary>
        /// 备用7
        /// </summary>
        public decimal Spare07 { get; set; }

        /// <summary>
        /// 备用8
        /// </summary>
        public decimal Spare08 { get; set; }

        /// <summary>
        /// 备用9
        /// </summary>
        public decimal Spare09 { get; set; }

        /// <summary>
        /// 备用10
        /// </summary>
        public decimal Spare10 { get; set; }
    }
}
