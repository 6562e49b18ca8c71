/*
 * Plain data holders for weighing stations and work orders, with no logic beyond one reset method.
 * A WorkOrder owns a list of ScaleFormulaType entries, each of those owns a list of SectionFormula
 * entries, and each SectionFormula owns a list of FormulaDetail entries, so an order is navigated
 * top-down from order to scale type to section to detail. DeviceParam gathers a station's
 * handshake and control settings, all as strings, and CallSelect carries just a line number. Every
 * property is a getter and setter over a private field with no validation, so null or malformed
 * values pass straight through.
 */
using System.Collections.Generic;
using WinSoftQuery;
using AutoWeighingSystem.Model;
using AutoScale.BLL;
using Common;
using System.IO.Ports;
using AutoWeighingSystem.Business.PropertyUI;
namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// Holds no state and has only an empty constructor, so creating one does nothing beyond
    /// allocating the object.
    /// </summary>
    public class MasterClass
    {

        public MasterClass()
        {
        }

    } 
    /// <summary>
    /// Carries only a line number as text; until it is set, LineNo reads null.
    /// </summary>
    public class CallSelect
    {
        private string _LineNo;
        public string LineNo
        {
            set { _LineNo = value; }
            get { return _LineNo; }
        }
    }
    /// <summary>
    /// Every member is a string, including ones named as flags, values and tolerances such as
    /// MiddleScaleValue and MiddleTolerance, so any numeric or boolean meaning has to be parsed by
    /// the code that reads them. Unassigned members read null.
    /// </summary>
    public class DeviceParam
    {
        private string _StationName;
        private string _Formula_Type;
        private string _DownloadSignal;
        private string _DownloadHandshake;

        private string _INDownLoad;                 //立即开始配方下载
        private string _DownLoadComplete;           //配方下载完成
        private string _GetWeighing;                //立即开始称量
        private string _UploadSignal;
        private string _UploadHandshake;

        private string _INUpLoad;                   //立即开始称量结果上传
        private string _UpLoadComplete;             //称量结果上传完成
        private string _MeteringStart;              //配料启动
        private string _DischargeStart;             //卸料启动
        private string _MiddleDischargeStart;       //中间斗卸料启动

        private string _ScaleType;                  //称类型
        private string _MiddleScaleValue;           //中间斗称量值
        private string _MiddleTolerance;            //中间斗偏差值

        private string _MeteringFlag;               //计量中标志
        private string _DischargeFlag;              //下料完成标志
        private string _Laser;                      //激光有无料物信号
        private string _DeliverLaser;               //传送激光有无料物信号

        private string _RubberScanBarcodeFlag;             //橡胶的扫描标志
        private string _RubberScanBarcodeStart;            //橡胶的扫描触发


        public string StationName
        {
            set { _StationName = value; }
            get { return _StationName; }
        }

        public string Formula_Type
        {
            set { _Formula_Type = value; }
            get { return _Formula_Type; }
        }
        public string DownloadSignal
        {
            set { _DownloadSignal = value; }
            get { return _DownloadSignal; }
        }
        public string DownloadHandshake
        {
            set { _DownloadHandshake = value; }
            get { return _DownloadHandshake; }
        }
        public string INDownLoad
        {
            set { _INDownLoad = value; }
            get { return _INDownLoad; }
        }
        public string DownLoadComplete
        {
            set { _DownLoadComplete = value; }
            get { return _DownLoadComplete; }
        }
        public string GetWeighing
        {
            set { _GetWeighing = value; }
            get { return _GetWeighing; }
        }
        public string UploadSignal
        {
            set { _UploadSignal = value; }
            get { return _UploadSignal; }
        }
        public string UploadHandshake
        {
            set { _UploadHandshake = value; }
            get { return _UploadHandshake; }
        }
        public string INUpLoad
        {
            set { _INUpLoad = value; }
            get { return _INUpLoad; }
        }
        public string UpLoadComplete
        {
            set { _UpLoadComplete = value; }
            get { return _UpLoadComplete; }
        }
        public string MeteringStart
        {
            set { _MeteringStart = value; }
            get { return _MeteringStart; }
        }
        public string DischargeStart
        {
            set { _DischargeStart = value; }
            get { return _DischargeStart; }
        }
        public string MiddleDischargeStart
        {
            set { _MiddleDischargeStart = value; }
            get { return _MiddleDischargeStart; }
        }
        public string ScaleType
        {
            set { _ScaleType = value; }
            get { return _ScaleType; }
        }
        public string MiddleScaleValue
        {
            set { _MiddleScaleValue = value; }
            get { return _MiddleScaleValue; }
        }
        public string MiddleTolerance
        {
            set { _MiddleTolerance = value; }
            get { return _MiddleTolerance; }
        }

        public string MeteringFlag
        {
            set { _MeteringFlag = value; }
            get { return _MeteringFlag; }
        }
        public string DischargeFlag
        {
            set { _DischargeFlag = value; }
            get { return _DischargeFlag; }
        }
        public string Laser
        {
            set { _Laser = value; }
            get { return _Laser; }
        }
        public string DeliverLaser
        {
            set { _DeliverLaser = value; }
            get { return _DeliverLaser; }
        }

        public string RubberScanBarcodeFlag
        {
            set { _RubberScanBarcodeFlag = value; }
            get { return _RubberScanBarcodeFlag; }
        }

        public string RubberScanBarcodeStart
        {
            set { _RubberScanBarcodeStart = value; }
            get { return _RubberScanBarcodeStart; }
        }
    }
    /// <summary>
    /// One work order's identity, batch counters, and the formula and process lists built for it.
    /// </summary>
    public class WorkOrder
    {
        public WorkOrder()
        {

        }

        private string _BU_Code;
        private string _LineNo;
        private string _WorkOrderNo;
        private string _FormulaNo;
        /// <summary>
        /// The counters start at 0 and _isComplete starts false, so a freshly constructed order
        /// reads as not complete, whereas one reset by WorkOrderClear reads as complete.
        /// </summary>
        private int _Batch = 0;
        private int _FinishBatch = 0;
        private bool _isComplete = false;
        private int _StartBatch = 0;
        private int _CurrentBatch = 0;
        private int _RubberCurrentBatch = 0;


        /// <summary>
        /// Public fields, not properties: callers can replace the lists outright, and
        /// WorkOrderClear does exactly that.
        /// </summary>
        public List<ScaleFormulaType> listScaleFormulas = new List<ScaleFormulaType>();
        public List<WorkOrderProcess> listWorkOrderProcess = new List<WorkOrderProcess>();

        public string BU_Code
        {
            set { _BU_Code = value; }
            get { return _BU_Code; }
        }

        public string LineNo
        {
            set { _LineNo = value; }
            get { return _LineNo; }
        }
        public string WorkOrderNo
        {
            set { _WorkOrderNo = value; }
            get { return _WorkOrderNo; }
        }
        public string FormulaNo
        {
            set { _FormulaNo = value; }
            get { return _FormulaNo; }
        }
        public int Batch
        {
            set { _Batch = value; }
            get { return _Batch; }
        }
        public int FinishBatch
        {
            set { _FinishBatch = value; }
            get { return _FinishBatch; }
        }
        public bool isComplete
        {
            set { _isComplete = value; }
            get { return _isComplete; }
        }
        public int StartBatch
        {
            set { _StartBatch = value; }
            get { return _StartBatch; }
        }

        public int CurrentBatch
        {
            set { _CurrentBatch = value; }
            get { return _CurrentBatch; }
        }
        public int RubberCurrentBatch
        {
            set { _RubberCurrentBatch = value; }
            get { return _RubberCurrentBatch; }
        }

        /// <summary>
        /// Resets the order in place to an empty, completed state: identifiers become null, every
        /// counter 0, isComplete true, and both lists are swapped for new empty ones. BU_Code keeps
        /// its current value.
        /// </summary>
        public void WorkOrderClear()
        {
            LineNo = null;
            WorkOrderNo = null;
            FormulaNo = null;
            Batch =  0;
            FinishBatch = 0;
            CurrentBatch =0;
            RubberCurrentBatch = 0;
            isComplete = true;
            StartBatch = 0;
            // New lists are assigned instead of calling Clear, so code that still holds the old
            // list references keeps seeing the old contents; only this WorkOrder's fields point at
            // the fresh empty lists.
            listScaleFormulas = new List<ScaleFormulaType>();
            listWorkOrderProcess = new List<WorkOrderProcess>();
        }
    }

    /// <summary>
    /// Groups one formula type's section formulas. FormulaType holds the type as text and
    /// FormulaTypeSelection as a FormulaTypes value; the two are set independently, and nothing
    /// here keeps them consistent.
    /// </summary>
    public class ScaleFormulaType
    {
        private string _FormulaType;
        public List<SectionFormula> listSectionFormulas = new List<SectionFormula>();

        private FormulaTypes _FormulaTypeSelection;

        public string FormulaType
        {
            set { _FormulaType = value; }
            get { return _FormulaType; }
        }



        public FormulaTypes FormulaTypeSelection
        {
            set { this._FormulaTypeSelection = value; }
            get { return _FormulaTypeSelection; }
        }
    }

    /// <summary>
    /// One section's share of a formula: its detail lines, batch counter, area number, discharge
    /// outlet, metering states and interval.
    /// </summary>
    public class SectionFormula
    {
        public List<FormulaDetail> listFormulaDetails = new List<FormulaDetail>();
        // formula 单包多盘对应一次称量(某一类的称量批次 种类)
        private int _CurrentBatch; //当前称量批次  formula对应
        private int _Section;   // 区号 formula对应
        private int _DischargeIndex;  //汇流阀的下料口 formula对应
        /// <summary>
        /// Rubber metering has its own state beside the general one, so a section can track the two
        /// independently; both start at the default value of MeteringState.
        /// </summary>
        private MeteringState _meteringState;
        private MeteringState _rubberMeteringState;

        /// <summary>
        /// A plain int; the seconds unit comes only from its comment, and nothing here rejects a
        /// negative value.
        /// </summary>
        private int _Interval;  // s 时间间隔
        public int CurrentBatch
        {
            set { _CurrentBatch = value; }
            get { return _CurrentBatch; }
        }
        public int Section
        {
            set { _Section = value; }
            get { return _Section; }
        }
        public int DischargeIndex
        {
            set { _DischargeIndex = value; }
            get { return _DischargeIndex; }
        }
        public MeteringState meteringState
        {
            set { _meteringState = value; }
            get { return _meteringState; }
        }

        public MeteringState rubberMeteringState
        {
            set { _rubberMeteringState = value; }
            get { return _rubberMeteringState; }
        }
        public int Interval
        {
            set { _Interval = value; }
            get { return _Interval; }
        }
    }
}
