namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 配方明细模型类
    /// </summary>
    public class FormulaDetailModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public long DenseRank { get; set; }

        /// <summary>
        /// 厂区代码
        /// </summary>
        public string BU_Code { get; set; }

        /// <summary>
        /// 线体代码
        /// </summary>
        public string LineNo { get; set; }

        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 配方号
        /// </summary>
        public string FormulaNo { get; set; }

        /// <summary>
        /// 批次
        /// </summary>
        public int Batch { get; set; }

        /// <summary>
        /// 当前批次
        /// </summary>
        public int CurrentBatch { get; set; }

        /// <summary>
        /// 起始批次
        /// </summary>
        public int StartBatch { get; set; }

        /// <summary>
        /// 配方类型
        /// </summary>
        public string FormulaType { get; set; }

        /// <summary>
        /// 配方区域
        /// </summary>
        public int AreaNo { get; set; }

        /// <summary>
        /// 配方通道号（根据配方区域划分）
        /// </summary>
        public string ConduitNo { get; set; }

        /// <summary>
        /// 配方通道序号用于排序
        /// </summary>
        public int ConduitNoSort { get; set; }

        /// <summary>
        /// 料斗号
        /// </summary>
        public int BarrelNo { get; set; }

        /// <summary>
        /// 料桶号
        /// </summary>
        public string BucketNo { get; set; }

        /// <summary>
        /// 料桶组号
        /// </summary>
        public string BucketGroupNo { get; set; }

        /// <summary>
        /// 组号
        /// </summary>
        public int Section { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNo { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 物料类型
        /// </summary>
        public string MaterialType { get; set; }

        /// <summary>
        /// 重量设定值
        /// </summary>
        public decimal SetValue { get; set; }

        /// <summary>
        /// 物料原始重量
        /// </summary>
        public decimal OriginalWeight { get; set; }

        /// <summary>
        /// 速度(Hz/r·min)
        /// </summary>
        public decimal Speed { get; set; }

        /// <summary>
        /// 缓慢加料阀
        /// </summary>
        public decimal Drop { get; set; }

        /// <summary>
        /// 停机阀位置
        /// </summary>
        public decimal StopValue { get; set; }

        /// <summary>
        /// 超差比率+
        /// </summary>
        public decimal OverproofUp { get; set; }

        /// <summary>
        /// 超差比率-
        /// </summary>
        public decimal OverproofDown { get; set; }

        /// <summary>
        /// 配方点动
        /// </summary>
        public decimal Inch { get; set; }

        /// <summary>
        /// 配方等待
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// 称量条码
        /// </summary>
        public string WeighingSequenceNo { get; set; }

        /// <summary>
        /// 配方序号
        /// </summary>
        public long Sequence { get; set; }

        /// <summary>
        /// 物料实际重量
        /// </summary>
        public decimal ActualValue { get; set; }

        /// <summary>
        /// 配方执行开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 配方物料高速加料时间
        /// </summary>
        public int HighSpeedTime { get; set; }

        /// <summary>
        /// 配方物料低速加料时间
        /// </summary>
        public int LowSpeedTime { get; set; }

        /// <summary>
        /// 物料条码
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 条码扫描状态
        /// </summary>
        public BarcodeScanStateEnum BarcodeState { get; set; }

        /// <summary>
        /// 称量状态
        /// </summary>
        public MaterialMeteringStateEnum materialMeteringState { get; set; }
    }
}
