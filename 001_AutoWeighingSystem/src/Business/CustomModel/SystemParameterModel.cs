/*
 * Holds fifteen weighing parameters as doubles, five for each material class: host, deputy and
 * liquid. Each class has a minimum input weight and an allowed error limit, the same pair for when
 * the material is a middle material, and a separate middle-material tolerance. Every property
 * passes straight through to its backing field with no checks, so any double is stored as given,
 * including negative values or NaN. The fields are independent of each other, and callers read
 * whichever one applies.
 */
namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 系统参数实体类
    /// </summary>
    public class SystemParameterModel
    {
        #region 属性
        /// <summary>
        /// 主料最小投入重量
        /// </summary>
        private double _HostScaleLowLimit;
        /// <summary>
        /// 主料最小投入重量
        /// </summary>
        public double HostScaleLowLimit
        {
            get { return _HostScaleLowLimit; }
            // The setter does not check sign or range, so a value such as -5.0 is stored and
            // returned unchanged.
            set { _HostScaleLowLimit = value; }
        }

        /// <summary>
        /// 主料允许误差上限
        /// </summary>
        private double _HostScaleZero;
        /// <summary>
        /// 主料允许误差上限
        /// </summary>
        public double HostScaleZero
        {
            get { return _HostScaleZero; }
            // This value is stored apart from HostScaleLowLimit, and setting one never changes the
            // other.
            set { _HostScaleZero = value; }
        }

        /// <summary>
        /// 主料为中间料
        /// </summary>
        private double _HostMiddleScaleLowLimit;
        /// <summary>
        /// 主料为中间料
        /// </summary>
        public double HostMiddleScaleLowLimit
        {
            get { return _HostMiddleScaleLowLimit; }
            // This is kept apart from HostScaleLowLimit, so the host class can hold a different
            // minimum when it is a middle material.
            set { _HostMiddleScaleLowLimit = value; }
        }

        /// <summary>
        /// 主料为中间料允许误差上限
        /// </summary>
        private double _HostMiddleScaleZero;
        /// <summary>
        /// 主料为中间料允许误差上限
        /// </summary>
        public double HostMiddleScaleZero
        {
            get { return _HostMiddleScaleZero; }
            // This is distinct from HostMiddleScaleTolerance further down. The host middle case
            // therefore has two error values, and changing one leaves the other as it was.
            set { _HostMiddleScaleZero = value; }
        }

        /// <summary>
        /// 副料最小投入重量
        /// </summary>
        private double _DeputyScaleLowLimit;
        /// <summary>
        /// 副料最小投入重量
        /// </summary>
        public double DeputyScaleLowLimit
        {
            get { return _DeputyScaleLowLimit; }
            // The deputy group repeats the host layout field for field, and each field has its own
            // storage.
            set { _DeputyScaleLowLimit = value; }
        }

        /// <summary>
        /// 副料允许误差上限
        /// </summary>
        private double _DeputyScaleZero;
        /// <summary>
        /// 副料允许误差上限
        /// </summary>
        public double DeputyScaleZero
        {
            get { return _DeputyScaleZero; }
            set { _DeputyScaleZero = value; }
        }

        /// <summary>
        /// 副料为中间料
        /// </summary>
        private double _DeputyMiddleScaleLowLimit;
        /// <summary>
        /// 副料为中间料
        /// </summary>
        public double DeputyMiddleScaleLowLimit
        {
            get { return _DeputyMiddleScaleLowLimit; }
            set { _DeputyMiddleScaleLowLimit = value; }
        }

        /// <summary>
        /// 副料为中间料允许误差上限
        /// </summary>
        private double _DeputyMiddleScaleZero;
        /// <summary>
        /// 副料为中间料允许误差上限
        /// </summary>
        public double DeputyMiddleScaleZero
        {
            get { return _DeputyMiddleScaleZero; }
            // Like its host counterpart, this stays separate from DeputyMiddleScaleTolerance.
            set { _DeputyMiddleScaleZero = value; }
        }

        /// <summary>
        /// 液料最小投入重量
        /// </summary>
        private double _LiquidScaleLowLimit;
        /// <summary>
        /// 液料最小投入重量
        /// </summary>
        public double LiquidScaleLowLimit
        {
            get { return _LiquidScaleLowLimit; }
            // The liquid group follows the same five-field pattern as host and deputy.
            set { _LiquidScaleLowLimit = value; }
        }

        /// <summary>
        /// 液料允许误差上限
        /// </summary>
        private double _LiquidScaleZero;
        /// <summary>
        /// 液料允许误差上限
        /// </summary>
        public double LiquidScaleZero
        {
            get { return _LiquidScaleZero; }
            set { _LiquidScaleZero = value; }
        }

        /// <summary>
        /// 液料为中间料
        /// </summary>
        private double _LiquidMiddleScaleLowLimit;
        /// <summary>
        /// 液料为中间料
        /// </summary>
        public double LiquidMiddleScaleLowLimit
        {
            get { return _LiquidMiddleScaleLowLimit; }
            set { _LiquidMiddleScaleLowLimit = value; }
        }

        /// <summary>
        /// 液料为中间料允许误差
        /// </summary>
        private double _LiquidMiddleScaleZero;
        /// <summary>
        /// 液料为中间料允许误差
        /// </summary>
        public double LiquidMiddleScaleZero
        {
            get { return _LiquidMiddleScaleZero; }
            // Like the other Zero fields, this is a plain double with no bounds.
            set { _LiquidMiddleScaleZero = value; }
        }

        /// <summary>
        /// 主料中间料允许误差
        /// </summary>
        private double _HostMiddleScaleTolerance;
        /// <summary>
        /// 主料中间料允许误差
        /// </summary>
        public double HostMiddleScaleTolerance
        {
            get { return _HostMiddleScaleTolerance; }
            // The three Tolerance properties form their own group after the Zero fields and give
            // each class a second middle-material error value.
            set { _HostMiddleScaleTolerance = value; }
        }

        /// <summary>
        /// 副料中间料允许误差
        /// </summary>
        private double _DeputyMiddleScaleTolerance;
        /// <summary>
        /// 副料中间料允许误差
        /// </summary>
        public double DeputyMiddleScaleTolerance
        {
            get { return _DeputyMiddleScaleTolerance; }
            set { _DeputyMiddleScaleTolerance = value; }
        }

        /// <summary>
        /// 液料中间料允许误差
        /// </summary>
        private double _LiquidMiddleScaleTolerance;
        /// <summary>
        /// 液料中间料允许误差
        /// </summary>
        public double LiquidMiddleScaleTolerance
        {
            get { return _LiquidMiddleScaleTolerance; }
            // Until it is assigned, this property returns 0.0, the default for a double, as does
            // every other property in the class.
            set { _LiquidMiddleScaleTolerance = value; }
        }
        #endregion
    }
}
