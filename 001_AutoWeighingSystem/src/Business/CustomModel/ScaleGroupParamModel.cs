using AutoWeighingSystem.Business.Common;
using Common;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 称组参数实体类
    /// </summary>
    public class ScaleGroupParamModel
    {
        #region 属性
        /// <summary>
        /// 称类型
        /// </summary>
        private string _ScaleType;
        /// <summary>
        /// 称类型
        /// </summary>
        public string ScaleType
        {
            // The scale type is a string, and the IsHelix flag marks the screw-scale case
            // separately.
            get { return _ScaleType; }
            set { _ScaleType = value; }
        }

        /// <summary>
        /// 下配方
        /// </summary>
        private string _Fromula;
        /// <summary>
        /// 下配方
        /// </summary>
        public string Fromula
        {
            // Every signal field here is an address string that is not parsed or validated in this
            // class.
            get { return _Fromula; }
            set { _Fromula = value; }
        }

        /// <summary>
        /// 获取称读值
        /// </summary>
        private string _GetWeighings;
        /// <summary>
        /// 获取称读值
        /// </summary>
        public string GetWeighings
        {
            // This is the address for reading the scale values, while RealTime is the address for
            // the live amount.
            get { return _GetWeighings; }
            set { _GetWeighings = value; }
        }

        /// <summary>
        /// 放料信号
        /// </summary>
        private string _ConduitNo;
        /// <summary>
        /// 放料信号
        /// </summary>
        public string ConduitNo
        {
            // ConduitNo is the discharge signal, while MeasurementConduitNo is the measuring
            // channel. These are two different addresses, so they must not be swapped.
            get { return _ConduitNo; }
            set { _ConduitNo = value; }
        }

        /// <summary>
        /// 测量信号
        /// </summary>
        private string _Measurement;
        /// <summary>
        /// 测量信号
        /// </summary>
        public string Measurement
        {
            // The measurement signal and its channel are separate fields and must be kept
            // together.
            get { return _Measurement; }
            set { _Measurement = value; }
        }

        /// <summary>
        /// 测量通道
        /// </summary>
        private string _MeasurementConduitNo;
        /// <summary>
        /// 测量通道
        /// </summary>
        public string MeasurementConduitNo
        {
            get { return _MeasurementConduitNo; }
            set { _MeasurementConduitNo = value; }
        }

        /// <summary>
        /// 实时量读取
        /// </summary>
        private string _RealTime;
        /// <summary>
        /// 实时量读取
        /// </summary>
        public string RealTime
        {
            get { return _RealTime; }
            set { _RealTime = value; }
        }

        /// <summary>
        /// 称功能标识
        /// </summary>
        private string _FunctionFlag;
        /// <summary>
        /// 称功能标识
        /// </summary>
        public string FunctionFlag
        {
            // The function flag and the start flags below are stored as strings, so callers decide
            // what counts as set.
            get { return _FunctionFlag; }
            set { _FunctionFlag = value; }
        }

        /// <summary>
        /// 允许称中检标识
        /// </summary>
        private string _MiddleCheck;
        /// <summary>
        /// 允许称中检标识
        /// </summary>
        public string MiddleCheck
        {
            // The middle-check flag allows a mid-weighing check, and MiddleDischargeStart is its
            // discharge trigger.
            get { return _MiddleCheck; }
            set { _MiddleCheck = value; }
        }

        /// <summary>
        /// 下配方开始标识
        /// </summary>
        private string _MeteringStart;
        /// <summary>
        /// 下配方开始标识
        /// </summary>
        public string MeteringStart
        {
            // The metering start flag starts the formula download, and DischargeStart starts the
            // normal discharge.
            get { return _MeteringStart; }
            set { _MeteringStart = value; }
        }

        /// <summary>
        /// 卸料开始标识
        /// </summary>
        private string _DischargeStart;
        /// <summary>
        /// 卸料开始标识
        /// </summary>
        public string DischargeStart
        {
            get { return _DischargeStart; }
            set { _DischargeStart = value; }
        }

        /// <summary>
        /// 中检卸料开始标识
        /// </summary>
        private string _MiddleDischargeStart;
        /// <summary>
        /// 中检卸料开始标识
        /// </summary>
        public string MiddleDischargeStart
        {
            get { return _MiddleDischargeStart; }
            set { _MiddleDischargeStart = value; }
        }

        /// <summary>
        /// 扫描枪下配标识
        /// </summary>
        private string _ScanBarcodeStart;
        /// <summary>
        /// 扫描枪下配标识
        /// </summary>
        public string ScanBarcodeStart
        {
            // This is a separate start flag for downloads triggered by the barcode scanner.
            get { return _ScanBarcodeStart; }
            set { _ScanBarcodeStart = value; }
        }

        /// <summary>
        /// 已下载配方确认
        /// </summary>
        private string _DownLoadFormula;
        /// <summary>
        /// 已下载配方确认
        /// </summary>
        public string DownLoadFormula
        {
            // The downloaded-formula confirmation is the acknowledgement address that pairs with
            // the formula address.
            get { return _DownLoadFormula; }
            set { _DownLoadFormula = value; }
        }

        /// <summary>
        /// 称值发送
        /// </summary>
        private string _UploadWeighings;
        /// <summary>
        /// 称值发送
        /// </summary>
        public string UploadWeighings
        {
            // The upload address for scale values is separate from the read address in
            // GetWeighings.
            get { return _UploadWeighings; }
            set { _UploadWeighings = value; }
        }

        /// <summary>
        /// 获取速度
        /// </summary>
        private string _GetSpeeds;
        /// <summary>
        /// 获取速度
        /// </summary>
        public string GetSpeeds
        {
            // The speed read address and the speed item list are held as raw strings.
            get { return _GetSpeeds; }
            set { _GetSpeeds = value; }
        }

        /// <summary>
        /// 速度项目
        /// </summary>
        private string _SpeedItems;
        /// <summary>
        /// 速度项目
        /// </summary>
        public string SpeedItems
        {
            get { return _SpeedItems; }
            set { _SpeedItems = value; }
        }

        /// <summary>
        /// 当前称组是否为螺杆称 002版本新增属性
        /// </summary>
        private bool _IsHelix;
        /// <summary>
        /// 当前称组是否为螺杆称 002版本新增属性
        /// </summary>
        public bool IsHelix
        {
            // IsHelix defaults to false, so a scale group counts as a normal scale unless this is
            // set.
            get { return _IsHelix; }
            set { _IsHelix = value; }
        }
        #endregion
    }
}
