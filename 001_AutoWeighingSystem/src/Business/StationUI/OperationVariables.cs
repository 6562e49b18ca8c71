/*
 * Declares the station screen's state enums for rubber metering mode, weighing progress, discharge
 * type, barcode scanning and the metering stage.
 */
using AutoWeighingSystem.Business.StationUI;

namespace AutoWeighingSystem.Business.StationUI
{
    #region 枚举数据体
    /// <summary>
    /// 胶料物料称量
    /// </summary>
    public enum RubberMeteringState { Auto, Manual }
    /// <summary>
    /// 称量状态
    /// </summary>
    public enum MaterialMeteringState { WaitMetering, Metering, MeteringComplete }
    /// <summary>
    /// 配方状态
    /// </summary>
    public enum FormulaTypes { AutoDischarge, ManualDischarge }
    /// <summary>
    /// 二维码的扫描状态
    /// </summary>
    public enum BarcodeScanState { NotScanning, ScanComplete, WaitScanning }
    /// <summary>
    /// 胶料状态
    /// </summary>
    public enum MeteringState
    {
        /// <summary>
        /// Unnumbered members count up from 0, so DownloadFormula is 0 and MoreSectionDischargeWait
        /// is 7, the same numbers MeteringStateEnum gives its like-named members.
        /// </summary>
        DownloadFormula, Metering, Discharge, DischargeComplete, MiddleChecking, MiddleDischarge, MiddleDischargeComplete, MoreSectionDischargeWait,
        /// <summary>
        /// TimeFormula is set to 100, which leaves 8 to 99 unused.
        /// </summary>
        TimeFormula = 100
    }
    #endregion
}
