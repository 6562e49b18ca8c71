namespace AutoWeighingSystem.Business.Scales
{
    /// <summary>
    /// 系统参数
    /// </summary>
    public class ScaleGroupParam
    {
        /// <summary>
        /// 秤类型
        /// </summary>
        public string ScaleType { get; set; }
        /// <summary>
		/// 当前在使用的公式
		/// </summary>
		public string Fromula { get; set; }
        /// <summary>
		/// 获取称重数据
		/// </summary>
		public string GetWeighings { get; set; }
        /// <summary>
		/// 通道号
		/// </summary>
		public string ConduitNo { get; set; }
        /// <summary>
		/// 可计量
		/// </summary>
		public string Measurement { get; set; }
        /// <summary>
		/// 可计量通道
		/// </summary>
		public string MeasurementConduitNo { get; set; }
        /// <summary>
		/// 实时称重订阅标志
		/// </summary>
		public string RealTime { get; set; }
         /// <summary>
		/// 秤功能标志
		/// </summary>
		public string FunctionFlag { get; set; }
        
         /// <summary>
         /// 中控功能开启
         /// </summary>
		public string MiddleCheck { get; set; }

        /// <summary>
		/// 允许称量标志
		/// </summary>
		public string MeteringStart { get; set; }

        /// <summary>
		/// 允许投放标识
		/// </summary>
		public string DischargeStart { get; set; }

        /// <summary>
		/// 中控启动投放标识
		/// </summary>
		public string MiddleDischargeStart { get; set; }
        /// <summary>
		/// 扫码启动清理标识
		/// </summary>
		public string ScanBarcodeStart { get; set; }     

        /// <summary>
		/// 下载生产投料配方
		/// </summary>
		public string DownLoadFormula { get; set; }
        
        /// <summary>
		/// 上传称量记录
		/// </summary>
		public string UploadWeighings { get; set; }

    }
}
