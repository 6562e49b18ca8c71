using System;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// PLC混炼实体类
    /// </summary>
    public class MixerProcessModel
    {
        #region 属性
        /// <summary>
        /// 工单号
        /// </summary>
        private string _WorkOrderNo;
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo
        {
            // The work order number links these mixer steps to a WorkOrderModel and should match
            // that order's WorkOrderNo.
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        /// <summary>
        /// 行号
        /// </summary>
        private int _SN;
        /// <summary>
        /// 行号
        /// </summary>
        public int SN
        {
            // The row number and StepNo are separate ints, so several rows can share one step
            // number.
            get { return _SN; }
            set { _SN = value; }
        }

        /// <summary>
        /// 第几段
        /// </summary>
        private int _StepNo;
        /// <summary>
        /// 第几段
        /// </summary>
        public int StepNo
        {
            get { return _StepNo; }
            set { _StepNo = value; }
        }

        /// <summary>
        /// 配方编号
        /// </summary>
        private string _ConfigCode;
        /// <summary>
        /// 配方编号
        /// </summary>
        public string ConfigCode
        {
            get { return _ConfigCode; }
            set { _ConfigCode = value; }
        }

        /// <summary>
        /// 加料时间类型
        /// </summary>
        private int _Type;
        /// <summary>
        /// 加料时间类型
        /// </summary>
        public int Type
        {
            // The feed-time type is a plain int with no enum here, so the allowed values come from
            // the data source.
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// 混炼时间
        /// </summary>
        private decimal _MixingTime;
        /// <summary>
        /// 混炼时间
        /// </summary>
        public decimal MixingTime
        {
            // The mixing time is a decimal, so fractional values survive; the live display counter
            // in ProcessTimersModel only counts whole seconds.
            get { return _MixingTime; }
            set { _MixingTime = value; }
        }

        /// <summary>
        /// 温度
        /// </summary>
        private decimal _Temperature;
        /// <summary>
        /// 温度
        /// </summary>
        public decimal Temperature
        {
            // Temperature, Speed and Pressure default to 0 when the source leaves them unset,
            // which is indistinguishable from a real zero.
            get { return _Temperature; }
            set { _Temperature = value; }
        }

        /// <summary>
        /// 速度
        /// </summary>
        private decimal _Speed;
        /// <summary>
        /// 速度
        /// </summary>
        public decimal Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        /// <summary>
        /// 压力
        /// </summary>
        private decimal _Pressure;
        /// <summary>
        /// 压力
        /// </summary>
        public decimal Pressure
        {
            get { return _Pressure; }
            set { _Pressure = value; }
        }

        /// <summary>
        /// 条件
        /// </summary>
        private int _Condition;
        /// <summary>
        /// 条件
        /// </summary>
        public int Condition
        {
            // The condition is an int code with no range check here.
            get { return _Condition; }
            set { _Condition = value; }
        }

        /// <summary>
        /// 翻斗时间
        /// </summary>
        private int _TippingBucketTime;
        /// <summary>
        /// 翻斗时间
        /// </summary>
        public int TippingBucketTime
        {
            // The tipping-bucket time is an int, while the door times below are decimals, so
            // mixing them in arithmetic needs a conversion.
            get { return _TippingBucketTime; }
            set { _TippingBucketTime = value; }
        }

        /// <summary>
        /// 下开门时间
        /// </summary>
        private decimal _DownTime;
        /// <summary>
        /// 下开门时间
        /// </summary>
        public decimal DownTime
        {
            // The lower door time and the upper door time are independent fields, and nothing here
            // orders them.
            get { return _DownTime; }
            set { _DownTime = value; }
        }

        /// <summary>
        /// 上闭门时间
        /// </summary>
        private decimal _UpTime;
        /// <summary>
        /// 上闭门时间
        /// </summary>
        public decimal UpTime
        {
            get { return _UpTime; }
            set { _UpTime = value; }
        }

        /// <summary>
        /// 信息
        /// </summary>
        private string _ProcessMassage;
        /// <summary>
        /// 信息
        /// </summary>
        public string ProcessMassage
        {
            // The process message is free text for display or logging.
            get { return _ProcessMassage; }
            set { _ProcessMassage = value; }
        }

        /// <summary>
        /// 配方编码
        /// </summary>
        private string _WordCode;
        /// <summary>
        /// 配方编码
        /// </summary>
        public string WordCode
        {
            // This holds a formula code like ConfigCode, but the two are separate fields and
            // nothing here keeps them equal.
            get { return _WordCode; }
            set { _WordCode = value; }
        }

        /// <summary>
        /// 排料口信息
        /// </summary>
        private string _DischargeScale;
        /// <summary>
        /// 排料口信息
        /// </summary>
        public string DischargeScale
        {
            // DischargeScale is the raw text form of the discharge ports, and ArrDischargeScale
            // holds one char per port.
            get { return _DischargeScale; }
            set { _DischargeScale = value; }
        }

        /// <summary>
        /// 拆分后的排料口信息
        /// </summary>
        private char[] _ArrDischargeScale;
        /// <summary>
        /// 拆分后的排料口信息
        /// </summary>
        public char[] ArrDischargeScale
        {
            // The array is not derived from DischargeScale here. For example, "123" split would
            // give the chars '1', '2' and '3', but the caller must do that split and keep the two
            // fields in step.
            get { return _ArrDischargeScale; }
            set { _ArrDischargeScale = value; }
        }
        #endregion


    }
}
