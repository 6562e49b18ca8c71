namespace AutoScale.Model.AWS
{
    /// <summary>
    /// 胶料条码的检查项
    /// </summary>
    public class RubberCheckModel
    {
        /// <summary>
        /// 是否扣重
        /// </summary>
        public bool BuckleWeight { get; set; }
        /// <summary>
        /// 是否检查有效期
        /// </summary>
        public bool ExpirationDate { get; set; }
        /// <summary>
        /// 是否检查重复扫描
        /// </summary>
        public bool Rescan { get; set; }
    }

    /// <summary>
    /// 扫描的物料条码
    /// </summary>
    public class MaterialBarcodeModel
    {
        public string Barcode { get; set; }
        public string MaterialNo { get; set; }
        public RubberCheckModel rubberCheckModel { get; set; }
    }

    /// <summary>
    /// 料仓（料罐）
    /// </summary>
    public class BucketsModel
    {
        public int AreaNo { get; set; }
        public int PlcBucketNo { get; set; }
        public string BucketGroup { get; set; }
        public string MaterialNo { get; set; }
    }
}
