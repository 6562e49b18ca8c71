namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// Values are set explicitly, so the numeric code stays 0, 1 or 2 even if members are
    /// reordered.
    /// </summary>
    public enum BarcodeScanStateEnum
    {
        /// <summary>
        /// 未扫描状态
        /// </summary>
        NotScanning = 0,

        /// <summary>
        /// 扫描完成状态
        /// </summary>
        ScanComplete = 1,

        /// <summary>
        /// 等待扫描状态
        /// </summary>
        WaitScanning = 2
    }

    /// <summary>
    /// No explicit values, so each member's number is its position; inserting or reordering members
    /// changes what stored or passed integers mean.
    /// </summary>
    public enum FormulaTypeEnum
    {
        /// <summary>
        /// 正常配方
        /// </summary>
        rubberFormulaType,

        /// <summary>
        /// 主机称量配方
        /// </summary>
        hostFormulaType,

        /// <summary>
        /// 材料子步配方
        /// </summary>
        deputyFormulaType,
        /// <summary>
        /// 液体材料配方
        /// </summary>
        liquidFormulaType,
    }

    /// <summary>
    /// Mirrors MaterialMeteringState in the station UI namespace member for member; keep the two
    /// orders matching if values are cast between them.
    /// </summary>
    public enum MaterialMeteringStateEnum
    {
        /// <summary>
        /// 称量准备状态
        /// </summary>
        WaitMetering,

        /// <summary>
        /// 称量中状态
        /// </summary>
        Metering,

        /// <summary>
        /// 称量完成状态
        /// </summary>
        MeteringComplete,
    }

    /// <summary>
    /// Members up to MoreSectionDischargeWait take 0 to 7 by position; MeteringState in the station
    /// UI namespace uses the same numbers.
    /// </summary>
    public enum MeteringStateEnum
    {
        /// <summary>
        /// 下发配方状态
        /// </summary>
        DownloadFormula,
        /// <summary>
        /// 称量状态
        /// </summary>
        Metering,
        /// <summary>
        /// 下料状态
        /// </summary>
        Discharge,
        /// <summary>
        /// 完成下料状态
        /// </summary>
        DischargeComplete,
        /// <summary>
        /// 中途核对状态
        /// </summary>
        MiddleChecking,
        /// <summary>
        /// 中途下料状态
        /// </summary>
        MiddleDischarge,
        /// <summary>
        /// 中途下料完成状态
        /// </summary>
        MiddleDischargeComplete,
        /// <summary>
        /// 多段下料等待状态
        /// </summary>
        MoreSectionDischargeWait,

        /// <summary>
        /// Fixed at 100, so it stays clear of the positional stage values even if more stages are
        /// added.
        /// </summary>
        TimeFormula  = 100
    }

    public enum ScaleFormulaTypeEnum
    {
        /// <summary>
        /// 自动称量
        /// </summary>
        AutoDischarge,

        /// <summary>
        /// 手动称量
        /// </summary>
        ManualDischarge
    }
}
