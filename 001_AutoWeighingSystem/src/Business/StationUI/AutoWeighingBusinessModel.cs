/*
 * Plain data holders for the weighing station: FormulaDetail carries one material line of a
 * formula run, with its batch counters, target and measured weights, feeding parameters,
 * tolerances and hopper location. WorkOrderProcess records one step of a work order's progress
 * with a numeric state, and FormulaSetComplete pairs an IO address with a completion flag. Every
 * property reads and writes its field directly with no validation, so ranges and relations between
 * fields are left to the code that fills them. Nothing here loads, saves or computes; the classes
 * only carry values between other layers.
 */
namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// 配方单明细表
    /// </summary>
    public class FormulaDetail
    {
        /// <summary>
        /// 月份若需要多库运行可做为分表的标识
        /// </summary>
        private string bU_Code;
        /// <summary>
        /// Like every property in these classes, the setter stores the value as given, so null,
        /// empty or duplicate codes are all accepted.
        /// </summary>
        public string BU_Code
        {
            get { return bU_Code; }
            set { bU_Code = value; }
        }
        /// <summary>
        /// 生产线序表
        /// </summary>

        private string lineNo;
        /// <summary>
        /// Kept as a string rather than a number, so identifiers keep any leading zeros or letters
        /// they contain.
        /// </summary>
        public string LineNo
        {
            get { return lineNo; }
            set { lineNo = value; }
        }

        /// <summary>
        /// 工单号
        /// </summary>

        private string workOrderNo;
        public string WorkOrderNo
        {
            get { return workOrderNo; }
            set { workOrderNo = value; }
        }

        /// <summary>
        /// 配方号
        /// </summary>
        private string formulaNo;
        public string FormulaNo
        {
            get { return formulaNo; }
            set { formulaNo = value; }
        }

        /// <summary>
        /// 总批数
        /// </summary>

        private int batch;
        /// <summary>
        /// Batch, Section, StartBatch and CurrentBatch are independent ints. Nothing here keeps
        /// CurrentBatch within StartBatch..Batch or Section no greater than Batch, and zero or
        /// negative values are stored as given.
        /// </summary>
        public int Batch
        {
            get { return batch; }
            set { batch = value; }
        }

        /// <summary>
        /// 已进行的批次
        /// </summary>

        private int section;
        public int Section
        {
            get { return section; }
            set { section = value; }
        }

        /// <summary>
        /// 开始批数
        /// </summary>

        private int startBatch;
        public int StartBatch
        {
            get { return startBatch; }
            set { startBatch = value; }
        }

        /// <summary>
        /// 当前运行批次
        /// </summary>

        private int currentBatch;
        public int CurrentBatch
        {
            get { return currentBatch; }
            set { currentBatch = value; }
        }

        /// <summary>
        /// 管道编号
        /// </summary>

        private string conduitNo;
        public string ConduitNo
        {
            get { return conduitNo; }
            set { conduitNo = value; }
        }

        /// <summary>
        /// 管道分拣序号
        /// </summary>

        private int conduitNoSort;
        /// <summary>
        /// An int alongside the string ConduitNo, so it sorts numerically where ConduitNo would
        /// sort as text; as text, "10" comes before "9".
        /// </summary>
        public int ConduitNoSort
        {
            get { return conduitNoSort; }
            set { conduitNoSort = value; }
        }

        /// <summary>
        /// 配方类型
        /// </summary>

        private string formulaType;
        public string FormulaType
        {
            get { return formulaType; }
            set { formulaType = value; }
        }

        /// <summary>
        /// 物料编号
        /// </summary>

        private string materialNo;
        public string MaterialNo
        {
            get { return materialNo; }
            set { materialNo = value; }
        }

        private string materialType;
        /// <summary>
        /// 仓号
        /// </summary>
        public string MaterialType
        {
            get { return materialType; }
            set { materialType = value; }
        }

        /// <summary>
        /// 原始称量值
        /// </summary>

        private decimal originalWeight;
        /// <summary>
        /// OriginalWeight, Weight and ActualValue are decimals, so a value such as 12.35 is held
        /// exactly rather than rounded as a double would be. No unit or scale is applied here, and
        /// no relation between the three is enforced.
        /// </summary>
        public decimal OriginalWeight
        {
            get { return originalWeight; }
            set { originalWeight = value; }
        }

        /// <summary>
        /// 称量值
        /// </summary>

        private decimal weight;
        public decimal Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        /// <summary>
        /// 实际值
        /// </summary>

        private decimal actualValue;
        public decimal ActualValue
        {
            get { return actualValue; }
            set { actualValue = value; }
        }

        /// <summary>
        /// 送料速度
        /// </summary>

        private decimal speed;
        /// <summary>
        /// Speed, Drop, StopValue and Inch are feeding parameters kept on the line itself, so each
        /// material line can carry its own values; this class only stores them.
        /// </summary>
        public decimal Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        /// <summary>
        /// 落差
        /// </summary>

        private decimal drop;
        public decimal Drop
        {
            get { return drop; }
            set { drop = value; }
        }

        /// <summary>
        /// 提前量
        /// </summary>

        private decimal stopValue;
        public decimal StopValue
        {
            get { return stopValue; }
            set { stopValue = value; }
        }

        /// <summary>
        /// 寸动量
        /// </summary>

        private decimal inch;
        public decimal Inch
        {
            get { return inch; }
            set { inch = value; }
        }

        /// <summary>
        /// 允许上差
        /// </summary>

        private decimal overproofUp;
        /// <summary>
        /// OverproofUp and OverproofDown are stored as two separate values, so an asymmetric band
        /// is possible. This class does not decide whether they are absolute or relative amounts.
        /// </summary>
        public decimal OverproofUp
        {
            get { return overproofUp; }
            set { overproofUp = value; }
        }

        /// <summary>
        /// 允许下差
        /// </summary>

        private decimal overproofDown;
        public decimal OverproofDown
        {
            get { return overproofDown; }
            set { overproofDown = value; }
        }

        /// <summary>
        /// 区号
        /// </summary>

        private int areaNo;
        /// <summary>
        /// AreaNo and BarrelNo are ints, while BucketNo and BucketGroupNo are strings, so the
        /// latter may be null and compare as text.
        /// </summary>
        public int AreaNo
        {
            get { return areaNo; }
            set { areaNo = value; }
        }

        /// <summary>
        /// 料斗号
        /// </summary>

        private int barrelNo;
        public int BarrelNo
        {
            get { return barrelNo; }
            set { barrelNo = value; }
        }

        /// <summary>
        /// 称量器
        /// </summary>

        private string bucketNo;
        public string BucketNo
        {
            get { return bucketNo; }
            set { bucketNo = value; }
        }

        /// <summary>
        /// 称量器组
        /// </summary>
        private string bucketGroupNo;
        public string BucketGroupNo
        {
            get { return bucketGroupNo; }
            set { bucketGroupNo = value; }
        }
        /// <summary>
        /// 数据需要插入DCS 的序号
        /// </summary>

        private long sequence;
        /// <summary>
        /// A long rather than an int, so the sequence can pass int.MaxValue (2,147,483,647) without
        /// overflow.
        /// </summary>
        public long Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        /// <summary>
        /// 上称间隔时间
        /// </summary>

        private int interval;
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        /// <summary>
        /// 条码
        /// </summary>
        private string barcode;
        public string Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }

        /// <summary>
        /// 运行此物料是检测扫描条码是否发送成功
        /// </summary>
        /// 
        private AutoWeighingSystem.Business.StationUI.BarcodeScanState barcodeState;
        /// <summary>
        /// The type name is fully qualified, but it resolves to this class's own namespace, so the
        /// short name refers to the same type.
        /// </summary>
        public AutoWeighingSystem.Business.StationUI.BarcodeScanState BarcodeState
        {
            get { return barcodeState; }
            set { barcodeState = value; }
        }
        /// <summary>
        /// 步骤：如果是新上称则为开始，寸动值则为Jog
        /// </summary>
       
        private MaterialMeteringState meteringState;

        /// <summary>
        /// The public property is named materialMeteringState while its field is meteringState, so
        /// serializers or bindings that match by name see the lowercase property name.
        /// </summary>
        public MaterialMeteringState materialMeteringState
        {
            get { return meteringState; }
            set { meteringState = value; }
        }

    }


    /// <summary>
    /// 工单进度表
    /// </summary>
    public class WorkOrderProcess
    {
        /// <summary>
        /// 工单号
        /// </summary>

        private string workOrderNo;
        public string WorkOrderNo
        {
            get { return workOrderNo; }
            set { workOrderNo = value; }
        }

        /// <summary>
        /// 序号
        /// </summary>

        private int sN;
        /// <summary>
        /// SN and StepNo are separate ints; nothing here keeps SN unique or StepNo in sequence.
        /// </summary>
        public int SN
        {
            get { return sN; }
            set { sN = value; }
        }

        /// <summary>
        /// 第几步骤
        /// </summary>

        private int stepNo;
        public int StepNo
        {
            get { return stepNo; }
            set { stepNo = value; }
        }

        /// <summary>
        /// 配方编码
        /// </summary>
        private string configCode;
        public string ConfigCode
        {
            get { return configCode; }
            set { configCode = value; }
        }

        /// <summary>
        /// 始终机设定时间
        /// </summary>

        private int mixingTime;
        public int MixingTime
        {
            get { return mixingTime; }
            set { mixingTime = value; }
        }

        /// <summary>
        /// 过程信息
        /// </summary>

        private string processMassage;
        /// <summary>
        /// A free-text message. The property is spelled ProcessMassage, and code that reads it by
        /// name must use that spelling.
        /// </summary>
        public string ProcessMassage
        {
            get { return processMassage; }
            set { processMassage = value; }
        }

        /// <summary>
        /// 进行状态-1：异常；0：未进行； 1:己称量; 2：混炼时间超时；3：条码扫描中；
        /// </summary>

        private int processState;
        /// <summary>
        /// Stored as a bare int rather than an enum, so values outside -1..3 are accepted without
        /// error and callers compare against the literal numbers.
        /// </summary>
        public int ProcessState
        {
            get { return processState; }
            set { processState = value; }
        }

    }
    /// <summary>
    /// 配方设定完成量
    /// </summary>
    public class FormulaSetComplete
    {
        /// <summary>
        /// IO_Address names the point and isSetComplete flags it; both are auto-properties that
        /// default to null and false until set.
        /// </summary>
        public string IO_Address { get; set; }
        public bool isSetComplete { get; set; }
    }
}
