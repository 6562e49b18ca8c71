using AutoWeighingSystem.Business.Common;
using Common;
using DeviceService;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 称重实体类
    /// </summary>
    public class WeighingModel
    {
        /// <summary>
        /// 称组 
        /// </summary>
        private string _IO_Address;
        /// <summary>
        /// 称组 
        /// </summary>
        public string IO_Address
        {
            // The scale group is identified by its IO address, the same key form used in
            // FormulaSetCompleteModel.
            get { return _IO_Address; }
            set { _IO_Address = value; }
        }

        /// <summary>
        /// 是否采集
        /// </summary>
        private bool _ISWeighing;
        /// <summary>
        /// 是否采集
        /// </summary>
        public bool ISWeighing
        {
            // A reading should only be treated as valid when ISWeighing is true.
            get { return _ISWeighing; }
            set { _ISWeighing = value; }
        }

        /// <summary>
        /// 称值
        /// </summary>
        private string _Weighing;
        /// <summary>
        /// 称值
        /// </summary>
        public string Weighing
        {
            // The scale value is stored as text, so it must be parsed before any tolerance check.
            get { return _Weighing; }
            set { _Weighing = value; }
        }

    }
}
