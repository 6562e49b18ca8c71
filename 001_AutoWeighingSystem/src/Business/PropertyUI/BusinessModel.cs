using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 料仓库存数据 UI通知
    /// </summary>
    public class BucketStockNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Subscribers attach here; when none are attached the helper below skips raising, so the
        /// setters behave the same with or without a view.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter in this class calls this helper with a literal name, so renaming a property
        /// without also changing its literal leaves bindings on the new name silent.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// AreaNo has no initializer and starts null, while MaterialNo and MaterialName start
        /// empty. Dispose does not touch AreaNo, so it keeps its last value after a reset.
        /// </summary>
        private string _AreaNo;
        /// <summary>
        /// 区
        /// </summary>
        public string AreaNo
        {
            get { return _AreaNo; }
            // Setters in this class raise PropertyChanged on every write, including a write of the
            // value already held, so assigning the same stock value again still refreshes the
            // view.
            set
            {
                _AreaNo = value;
                this.OnPropertyChanged("AreaNo");
            }
        }

        private string _BucketNo;
        /// <summary>
        /// 料仓编号
        /// </summary>
        public string BucketNo
        {
            get { return _BucketNo; }
            set
            {
                _BucketNo = value;
                this.OnPropertyChanged("BucketNo");
            }
        }

        /// <summary>
        /// Starting from an empty string rather than null means a bound text shows blank before the
        /// first write. A write of "" to a fresh instance still raises the event, because this
        /// class does not compare values.
        /// </summary>
        private string _MaterialNo = "";
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNo
        {
            get { return _MaterialNo; }
            set
            {
                _MaterialNo = value;
                this.OnPropertyChanged("MaterialNo");
            }
        }

        private string _MaterialName = "";
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName
        {
            get { return _MaterialName; }
            set
            {
                _MaterialName = value;
                this.OnPropertyChanged("MaterialName");
            }
        }

        /// <summary>
        /// Stock is kept as a string, so the view shows whatever formatting the caller applied. No
        /// numeric parsing or range check happens here.
        /// </summary>
        private string _MaterialStock;
        /// <summary>
        /// 物料库存
        /// </summary>
        public string MaterialStock
        {
            get { return _MaterialStock; }
            set
            {
                _MaterialStock = value;
                this.OnPropertyChanged("MaterialStock");
            }
        }

        /// <summary>
        /// Only display values are cleared here: BucketNo, MaterialNo, MaterialName and
        /// MaterialStock become empty, and each raises one event. AreaNo and the attached
        /// subscribers stay, so the same instance can be refilled after this call.
        /// </summary>
        public void Dispose()
        {
            BucketNo = "";
            MaterialNo = "";
            MaterialName = "";
            MaterialStock = "";
        }
    }

    /// <summary>
    /// 系统参数 UI通知
    /// </summary>
    public class SystemParametersNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Same always-notify pattern as BucketStockNotify, applied to two mode flags that both
        /// start false.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _MainLocal = false;
        /// <summary>
        /// 本地模式
        /// </summary>
        public bool MainLocal
        {
            get { return _MainLocal; }
            set
            {
                // MainLocal and MainRemote are independent fields. Nothing here stops both from
                // being true, or both false, at the same time, so any exclusivity has to be kept
                // by the code that assigns them.
                _MainLocal = value;
                this.OnPropertyChanged("MainLocal");
            }
        }

        private bool _MainRemote = false;
        /// <summary>
        /// 远程模式
        /// </summary>
        public bool MainRemote
        {
            get { return _MainRemote; }
            set
            {
                _MainRemote = value;
                this.OnPropertyChanged("MainRemote");
            }
        }


    }

    /// <summary>
    /// A single-flag notifier. Its setter raises on every assignment, so writing false twice in a
    /// row produces two notifications.
    /// </summary>
    public class CurrentMeteringNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _MeteringState = false;
        /// <summary>
        /// 手动计量状态
        /// </summary>
        public bool MeteringState
        {
            get { return _MeteringState; }
            set
            {
                _MeteringState = value;
                this.OnPropertyChanged("MeteringState");
            }
        }
    }

    public class AutoNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starts true, so a fresh instance reports the automatic mode before anything is assigned
        /// to it.
        /// </summary>
        private bool _AutoModel = true;
        /// <summary>
        /// 自动模式 ，false 手动模式
        /// </summary>
        public bool AutoModel
        {
            get { return _AutoModel; }
            set
            {
                _AutoModel = value;
                this.OnPropertyChanged("AutoModel");
            }
        }

    }

    

    /// <summary>
    /// 当前生产数据 UI通知
    /// </summary>
    public class CurrentProductionNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Unlike the classes above, every setter here compares the new value with the stored one
        /// and raises only on a real change, so repeated identical writes are silent.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _WorkOrderNo;
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set
            {
                // String != compares content, not reference, and null differs from "". On a fresh
                // instance the field is null, so the first Dispose raises WorkOrderNo when it
                // writes "". A second Dispose then raises nothing, because the field already holds
                // "".
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                    this.OnPropertyChanged("WorkOrderNo");
                }
            }
        }

        private string _FormulaNo;
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                    this.OnPropertyChanged("FormulaNo");
                }
            }
        }

        /// <summary>
        /// Batch and CurrentBatch both default to 0. Because of the change check, writing 0 to a
        /// fresh instance raises no event, and a bound view keeps showing its initial 0.
        /// </summary>
        private int _Batch;
        public int Batch
        {
            get { return _Batch; }
            set
            {
                if (_Batch != value)
                {
                    _Batch = value;
                    this.OnPropertyChanged("Batch");
                }
            }
        }

        private int _CurrentBatch;
        public int CurrentBatch
        {
            get { return _CurrentBatch; }
            set
            {
                if (_CurrentBatch != value)
                {
                    _CurrentBatch = value;
                    this.OnPropertyChanged("CurrentBatch");
                }
            }
        }

        /// <summary>
        /// LineNo starts null like the other string fields of this class, and Dispose moves it to
        /// "".
        /// </summary>
        private string _LineNo;
        public string LineNo
        {
            get { return _LineNo; }
            set
            {
                if (_LineNo != value)
                {
                    _LineNo = value;
                    this.OnPropertyChanged("LineNo");
                }
            }
        }

        private string _FormulaName;
        /// <summary>
        /// 配方名字
        /// </summary>
        public string FormulaName
        {
            get { return _FormulaName; }
            set
            {
                if (_FormulaName != value)
                {
                    _FormulaName = value;
                    this.OnPropertyChanged("FormulaName");
                }
            }
        }

        /// <summary>
        /// 手动料包：配方重量、料仓、偏差
        /// </summary>
        private decimal _FormulaWeight, _DeviationValue;
        private string _BucketNo;
        public decimal FormulaWeight
        {
            get { return _FormulaWeight; }
            // decimal != compares numeric value, not scale, so 1.0M and 1.00M count as equal.
            // Writing 1.00M over a stored 1.0M keeps 1.0M and raises nothing, even though the two
            // values print differently.
            set { if (_FormulaWeight != value) { _FormulaWeight = value; this.OnPropertyChanged("FormulaWeight"); } }
        }
        public string BucketNo
        {
            get { return _BucketNo; }
            set { if (_BucketNo != value) { _BucketNo = value; this.OnPropertyChanged("BucketNo"); } }
        }
        public decimal DeviationValue
        {
            get { return _DeviationValue; }
            set { if (_DeviationValue != value) { _DeviationValue = value; this.OnPropertyChanged("DeviationValue"); } }
        }

        /// <summary>
        /// Resets the work order, formula, line and batch counters to empty or 0. FormulaWeight,
        /// BucketNo and DeviationValue keep their values. Because the setters are change-checked,
        /// only properties that actually differ from the reset value raise PropertyChanged.
        /// </summary>
        public void Dispose()
        {
            Batch = 0;
            CurrentBatch = 0;
            WorkOrderNo = "";
            FormulaNo = "";
            LineNo = "";
            FormulaName = "";
        }
    }

    /// <summary>
    /// 当前生产数据 UI通知
    /// </summary>
    public class CurrentRubberNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Uses the same change-checked setters as CurrentProductionNotify. It holds header values,
        /// counters, three fixed material slots, a scale reading and several status flags, each on
        /// its own field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 属性

        /// <summary>
        /// These WorkOrderNo and FormulaNo properties are separate from the same-named properties
        /// of CurrentProductionNotify: they have their own fields and raise only on this instance.
        /// </summary>
        private string _WorkOrderNo;
        /// <summary>
        /// 工单
        /// </summary>
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set
            {
                if (_WorkOrderNo != value)
                {
                    _WorkOrderNo = value;
                    this.OnPropertyChanged("WorkOrderNo");
                }
            }
        }

        private string _FormulaNo;
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set
            {
                if (_FormulaNo != value)
                {
                    _FormulaNo = value;
                    this.OnPropertyChanged("FormulaNo");
                }
            }
        }

        /// <summary>
        /// RubberBarcode starts null and is set to "" by both DisposeList and Dispose, so the first
        /// clear on a fresh instance raises the event.
        /// </summary>
        private string _RubberBarcode;
        public string RubberBarcode
        {
            get { return _RubberBarcode; }
            set
            {
                if (_RubberBarcode != value)
                {
                    _RubberBarcode = value;
                    this.OnPropertyChanged("RubberBarcode");
                }
            }
        }

        private bool _RubberWindowOpen = false;
        /// <summary>
        /// "胶料信息窗" 打开时通知界面数据 again
        /// </summary>
        public bool RubberWindowOpen
        {
            get { return _RubberWindowOpen; }
            set
            {
                // Only a real change raises the event, so a listener reacts on a false-to-true
                // flip. Setting true while the field is already true stays silent; for a second
                // notification the flag has to go back to false first.
                if (_RubberWindowOpen != value)
                {
                    _RubberWindowOpen = value;
                    this.OnPropertyChanged("RubberWindowOpen");
                }
            }
        }

        /// <summary>
        /// 放馋码数
        /// </summary>
        private int _Batch;
        public int Batch
        {
            get { return _Batch; }
            set
            {
                if (_Batch != value)
                {
                    _Batch = value;
                    this.OnPropertyChanged("Batch");
                }
            }
        }

        /// <summary>
        /// 完成馋数
        /// </summary>
        private int _FinishBatch;
        /// <summary>
        /// FinishBatch is not reset by Dispose, so it keeps its value across a reset unless a
        /// caller writes it.
        /// </summary>
        public int FinishBatch
        {
            get { return _FinishBatch; }
            set
            {
                if (_FinishBatch != value)
                {
                    _FinishBatch = value;
                    this.OnPropertyChanged("FinishBatch");
                }
            }
        }

        /// <summary>
        /// 当前胶料馋数
        /// </summary>
        private int _CurrentRubberBatch;
        public int CurrentRubberBatch
        {
            get { return _CurrentRubberBatch; }
            set
            {
                if (_CurrentRubberBatch != value)
                {
                    _CurrentRubberBatch = value;
                    this.OnPropertyChanged("CurrentRubberBatch");
                }
            }
        }

        /// <summary>
        /// 当前胶料段次
        /// </summary>
        private int _CurrentRubberSection;
        public int CurrentRubberSection
        {
            get { return _CurrentRubberSection; }
            set
            {
                // CurrentRubberSection and CurrentRubberMaxSection are independent ints. Nothing
                // here keeps the section between 0 and the maximum, so callers must keep that
                // range.
                if (_CurrentRubberSection != value)
                {
                    _CurrentRubberSection = value;
                    this.OnPropertyChanged("CurrentRubberSection");
                }
            }
        }

        /// <summary>
        /// 胶料总段次
        /// </summary>
        private int _CurrentRubberMaxSection;
        public int CurrentRubberMaxSection
        {
            get { return _CurrentRubberMaxSection; }
            set
            {
                if (_CurrentRubberMaxSection != value)
                {
                    _CurrentRubberMaxSection = value;
                    this.OnPropertyChanged("CurrentRubberMaxSection");
                }
            }
        }

        #region 计量相关



        /// <summary>
        /// 物料 1 编码
        /// </summary>
        private string _MaterialNo1 = "";
        /// <summary>
        /// Materials are exposed as three fixed numbered slots rather than as a collection. Each
        /// slot has a code, a set value, an actual value and a metering flag, and there is no slot
        /// for a fourth material.
        /// </summary>
        public string MaterialNo1
        {
            get { return _MaterialNo1; }
            set
            {
                if (_MaterialNo1 != value)
                {
                    _MaterialNo1 = value;
                    this.OnPropertyChanged("MaterialNo1");
                }
            }
        }

        /// <summary>
        /// 物料 1 配置值
        /// </summary>
        private string _SetValue1 = "";
        public string SetValue1
        {
            get { return _SetValue1; }
            set
            {
                // Set and actual values are strings initialised to empty, so the view shows blank
                // rather than 0 until a caller writes formatted text. Writing "" again is silent
                // because of the change check.
                if (_SetValue1 != value)
                {
                    _SetValue1 = value;
                    this.OnPropertyChanged("SetValue1");
                }
            }
        }

        /// <summary>
        /// 物料 1 实际值
        /// </summary>
        private string _ActualValue1 = "";
        public string ActualValue1
        {
            get { return _ActualValue1; }
            set
            {
                if (_ActualValue1 != value)
                {
                    _ActualValue1 = value;
                    this.OnPropertyChanged("ActualValue1");
                }
            }
        }

        /// <summary>
        /// 物料 1 是否正在计量
        /// </summary>
        private bool _CurrentMatering1 = false;
        public bool CurrentMatering1
        {
            get { return _CurrentMatering1; }
            set
            {
                // Each slot's metering flag is independent of the others. Nothing here limits how
                // many of them can be true at once.
                if (_CurrentMatering1 != value)
                {
                    _CurrentMatering1 = value;
                    this.OnPropertyChanged("CurrentMatering1");
                }
            }
        }

        /// <summary>
        /// 物料 2 编码
        /// </summary>
        private string _MaterialNo2 = "";
        public string MaterialNo2
        {
            get { return _MaterialNo2; }
            set
            {
                if (_MaterialNo2 != value)
                {
                    _MaterialNo2 = value;
                    this.OnPropertyChanged("MaterialNo2");
                }
            }
        }

        /// <summary>
        /// 物料 2 配置值
        /// </summary>
        private string _SetValue2 = "";
        public string SetValue2
        {
            get { return _SetValue2; }
            set
            {
                if (_SetValue2 != value)
                {
                    _SetValue2 = value;
                    this.OnPropertyChanged("SetValue2");
                }
            }
        }

        /// <summary>
        /// 物料 2 实际值
        /// </summary>
        private string _ActualValue2 = "";
        public string ActualValue2
        {
            get { return _ActualValue2; }
            set
            {
                if (_ActualValue2 != value)
                {
                    _ActualValue2 = value;
                    this.OnPropertyChanged("ActualValue2");
                }
            }
        }

        /// <summary>
        /// 物料 2 是否正在计量
        /// </summary>
        private bool _CurrentMatering2 = false;
        public bool CurrentMatering2
        {
            get { return _CurrentMatering2; }
            set
            {
                if (_CurrentMatering2 != value)
                {
                    _CurrentMatering2 = value;
                    this.OnPropertyChanged("CurrentMatering2");
                }
            }
        }

        /// <summary>
        /// 物料 3 编码
        /// </summary>
        private string _MaterialNo3 = "";
        public string MaterialNo3
        {
            get { return _MaterialNo3; }
            set
            {
                if (_MaterialNo3 != value)
                {
                    _MaterialNo3 = value;
                    this.OnPropertyChanged("MaterialNo3");
                }
            }
        }

        /// <summary>
        /// 物料 3 配置值
        /// </summary>
        private string _SetValue3 = "";
        public string SetValue3
        {
            get { return _SetValue3; }
            set
            {
                if (_SetValue3 != value)
                {
                    _SetValue3 = value;
                    this.OnPropertyChanged("SetValue3");
                }
            }
        }

        /// <summary>
        /// 物料 3 实际值
        /// </summary>
        private string _ActualValue3 = "";
        public string ActualValue3
        {
            get { return _ActualValue3; }
            set
            {
                if (_ActualValue3 != value)
                {
                    _ActualValue3 = value;
                    this.OnPropertyChanged("ActualValue3");
                }
            }
        }

        /// <summary>
        /// 物料 3 是否正在计量
        /// </summary>
        private bool _CurrentMatering3 = false;
        public bool CurrentMatering3
        {
            get { return _CurrentMatering3; }
            set
            {
                if (_CurrentMatering3 != value)
                {
                    _CurrentMatering3 = value;
                    this.OnPropertyChanged("CurrentMatering3");
                }
            }
        }

        #endregion

        /// <summary>
        /// 当前胶料：称重
        /// </summary>
        private decimal _ScaleValue = 0M;
        public decimal ScaleValue
        {
            get { return _ScaleValue; }
            set
            {
                // ScaleValue is a decimal starting at 0M, so the same value-equality rule as
                // FormulaWeight applies: writing 12.50M over a stored 12.5M raises nothing.
                // Dispose does not reset it.
                if (_ScaleValue != value)
                {
                    _ScaleValue = value;
                    this.OnPropertyChanged("ScaleValue");
                }
            }
        }



        /// <summary>
        /// 激光开
        /// </summary>
        private bool _RubberLaser = false;
        public bool RubberLaser
        {
            get { return _RubberLaser; }
            set
            {
                // RubberLaser and DeliverRubberLaser are independent flags. Neither Dispose nor
                // DisposeList resets them.
                if (_RubberLaser != value)
                {
                    _RubberLaser = value;
                    this.OnPropertyChanged("RubberLaser");
                }
            }
        }

        /// <summary>
        /// 激光放料开
        /// </summary>
        private bool _DeliverRubberLaser = false;
        public bool DeliverRubberLaser
        {
            get { return _DeliverRubberLaser; }
            set
            {
                if (_DeliverRubberLaser != value)
                {
                    _DeliverRubberLaser = value;
                    this.OnPropertyChanged("DeliverRubberLaser");
                }
            }
        }

        /// <summary>
        /// 正在中停放料
        /// </summary>
        private bool _isMiddleDischarge = false;
        public bool isMiddleDischarge
        {
            get { return _isMiddleDischarge; }
            set
            {
                // The lower-case-led names isMiddleDischarge, isSuction and isDischarge are also
                // the event strings, so bindings must use exactly that casing.
                if (_isMiddleDischarge != value)
                {
                    _isMiddleDischarge = value;
                    this.OnPropertyChanged("isMiddleDischarge");
                }
            }
        }



        private string _FormulaName;
        /// <summary>
        /// 配方名字
        /// </summary>
        public string FormulaName
        {
            get { return _FormulaName; }
            set
            {
                if (_FormulaName != value)
                {
                    _FormulaName = value;
                    this.OnPropertyChanged("FormulaName");
                }
            }
        }

        /// <summary>
        /// 正在抽屉
        /// </summary>
        private bool _isSuction = false;
        public bool isSuction
        {
            get { return _isSuction; }
            set
            {
                if (_isSuction != value)
                {
                    _isSuction = value;
                    this.OnPropertyChanged("isSuction");
                }
            }
        }

        /// <summary>
        /// "放料开关" :true 放料中  false  放料停止
        /// </summary>
        private bool _isDischarge = false;
        public bool isDischarge
        {
            get { return _isDischarge; }
            set
            {
                // Dispose writes false here. The flag starts false, so on a fresh instance the
                // reset raises nothing.
                if (_isDischarge != value)
                {
                    _isDischarge = value;
                    this.OnPropertyChanged("isDischarge");
                }
            }
        }

        #endregion
        /// <summary>
        /// Clears the three slots' codes, set values and actual values, and RubberBarcode. The
        /// metering flags, work order, formula, counters and status flags survive this call, unlike
        /// with Dispose.
        /// </summary>
        public void DisposeList()
        {
            this.MaterialNo1 = "";
            this.MaterialNo2 = "";
            this.MaterialNo3 = "";
            this.SetValue1 = "";
            this.SetValue2 = "";
            this.SetValue3 = "";
            this.ActualValue1 = "";
            this.ActualValue2 = "";
            this.ActualValue3 = "";
            this.RubberBarcode = "";
        }
        /// <summary>
        /// Resets header fields, material slots, metering flags, counters and the discharge and
        /// suction flags to empty, 0 or false. FinishBatch, ScaleValue, RubberWindowOpen,
        /// RubberLaser and DeliverRubberLaser keep their values. Each reset raises PropertyChanged
        /// only where the value actually changes.
        /// </summary>
        public void Dispose()
        {
            this.MaterialNo1 = "";
            this.MaterialNo2 = "";
            this.MaterialNo3 = "";
            this.SetValue1 = "";
            this.SetValue2 = "";
            this.SetValue3 = "";
            this.ActualValue1 = "";
            this.ActualValue2 = "";
            this.ActualValue3 = "";
            this.CurrentMatering1 = false;
            this.CurrentMatering2 = false;
            this.CurrentMatering3 = false;
            this.WorkOrderNo = "";
            this.FormulaNo = "";
            this.RubberBarcode = "";
            this.Batch = 0;
            this.CurrentRubberBatch = 0;
            this.CurrentRubberSection = 0;
            this.CurrentRubberMaxSection = 0;
            this.isMiddleDischarge = false;
            this.isSuction = false;
            this.isDischarge = false;
            this.FormulaName = "";
            this.CurrentMatering1 = false;
            this.CurrentMatering2 = false;
            this.CurrentMatering3 = false;
        }
    }

    /// <summary>
    /// Pairs A and B flags for call, metering, discharge and discharge-ready. All of them start
    /// false, and each setter raises on every write, so rewriting an unchanged state still fires an
    /// event.
    /// </summary>
    public class LightsNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _ACall = false;
        public bool ACall
        {
            get { return _ACall; }
            set
            {
                _ACall = value;
                this.OnPropertyChanged("ACall");
            }
        }

        /// <summary>
        /// The B flags have their own fields and events. Setting an A flag never changes its B
        /// counterpart.
        /// </summary>
        private bool _BCall = false;

        public bool BCall
        {
            get { return _BCall; }
            set
            {
                _BCall = value;
                this.OnPropertyChanged("BCall");
            }
        }

        private bool _AMetering = false;

        public bool AMetering
        {
            get { return _AMetering; }
            set
            {
                _AMetering = value;
                this.OnPropertyChanged("AMetering");
            }
        }

        private bool _BMetering = false;

        public bool BMetering
        {
            get { return _BMetering; }
            set
            {
                _BMetering = value;
                this.OnPropertyChanged("BMetering");
            }
        }

        private bool _ADischarge = false;
        public bool ADischarge
        {
            get { return _ADischarge; }
            set
            {
                _ADischarge = value;
                this.OnPropertyChanged("ADischarge");
            }
        }

        private bool _BDischarge = false;
        public bool BDischarge
        {
            get { return _BDischarge; }
            set
            {
                _BDischarge = value;
                this.OnPropertyChanged("BDischarge");
            }
        }

        private bool _ADischargeReady = false;
        public bool ADischargeReady
        {
            get { return _ADischargeReady; }
            set
            {
                // ADischargeReady and ADischarge are not linked; each is set independently by
                // callers, and the same holds for the B pair.
                _ADischargeReady = value;
                this.OnPropertyChanged("ADischargeReady");
            }
        }

        private bool _BDischargeReady = false;
        public bool BDischargeReady
        {
            get { return _BDischargeReady; }
            set
            {
                _BDischargeReady = value;
                this.OnPropertyChanged("BDischargeReady");
            }
        }




    }

    /// <summary>
    /// One material line with always-notify setters. Every string starts empty and every number
    /// starts at 0.
    /// </summary>
    public class MaterialNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _MaterialNo = "";
        public string MaterialNo
        {
            get { return _MaterialNo; }
            set
            {
                _MaterialNo = value;
                this.OnPropertyChanged("MaterialNo");
            }
        }

        private string _PlanValue = "";
        public string PlanValue
        {
            get { return _PlanValue; }
            set
            {
                _PlanValue = value;
                this.OnPropertyChanged("PlanValue");
            }
        }

        private string _ActualValue = "";
        public string ActualValue
        {
            get { return _ActualValue; }
            set
            {
                _ActualValue = value;
                this.OnPropertyChanged("ActualValue");
            }
        }

        private int _MeteringState = 0;
        /// <summary>
        /// 配方计量状态
        /// </summary>
        public int MeteringState
        {
            get { return _MeteringState; }
            set
            {
                // MeteringState is an int starting at 0 rather than a bool. The meaning of each
                // number is decided by the code that assigns it; nothing here limits its range.
                _MeteringState = value;
                this.OnPropertyChanged("MeteringState");
            }
        }

        private string _MaterialName = "";
        public string MaterialName
        {
            get { return _MaterialName; }
            set
            {
                _MaterialName = value;
                this.OnPropertyChanged("MaterialName");
            }
        }

        public int _ScaleNo = 0;
        public int ScaleNo {
            // ScaleNo and FeedingStep start at 0. Only writes through the properties raise ScaleNo
            // or FeedingStep; a write straight to the backing field raises nothing.
            get { return _ScaleNo; }
            set
            {
                _ScaleNo = value;
                this.OnPropertyChanged("ScaleNo");
            }
        }

        public int _FeedingStep = 0;
        public int FeedingStep {
            get { return _FeedingStep; }
            set
            {
                _FeedingStep = value;
                this.OnPropertyChanged("FeedingStep");
            }
        }

        /// <summary>
        /// 序号、投料口、料仓、偏差、称量顺序（物料称量清单）
        /// </summary>
        private string _No = "", _ChannelNo = "", _BucketNo = "", _DeviationValue = "";
        /// <summary>
        /// Sequence is a long while No is a string. Compared as strings, "10" orders before "9",
        /// whereas Sequence values compare numerically.
        /// </summary>
        private long _Sequence;
        /// <summary>
        /// These one-line properties follow the same always-notify rule as the rest of the class,
        /// including notification on a write of an unchanged value.
        /// </summary>
        public string No { get { return _No; } set { _No = value; this.OnPropertyChanged("No"); } }
        public string ChannelNo { get { return _ChannelNo; } set { _ChannelNo = value; this.OnPropertyChanged("ChannelNo"); } }
        public string BucketNo { get { return _BucketNo; } set { _BucketNo = value; this.OnPropertyChanged("BucketNo"); } }
        public string DeviationValue { get { return _DeviationValue; } set { _DeviationValue = value; this.OnPropertyChanged("DeviationValue"); } }
        public long Sequence { get { return _Sequence; } set { _Sequence = value; this.OnPropertyChanged("Sequence"); } }
    }
    
    /// <summary>
    /// 手动料包物料种数 UI通知
    /// </summary>
    public class MaterialsNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Defaults to 0 before the first write.
        /// </summary>
        private int _MaterialCount;
        public int MaterialCount
        {
            get { return _MaterialCount; }
            set
            {
                _MaterialCount = value;
                // There is no helper method here: the setter checks for subscribers and raises
                // inline with the literal "MaterialCount", and it raises even when the count is
                // unchanged.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("MaterialCount"));
            }
        }
    }

    /// <summary>
    /// 料仓库存数据 UI通知
    /// </summary>
    public class MaterialStockNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Three fixed bucket and stock pairs numbered 1 to 3, all starting null. The setters raise
        /// on every write.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _BucketNo1;
        /// <summary>
        /// 料仓编号
        /// </summary>
        public string BucketNo1
        {
            get { return _BucketNo1; }
            set
            {
                _BucketNo1 = value;
                this.OnPropertyChanged("BucketNo1");
            }
        }

        private string _MaterialStock1;
        /// <summary>
        /// 物料库存
        /// </summary>
        public string MaterialStock1
        {
            get { return _MaterialStock1; }
            set
            {
                _MaterialStock1 = value;
                this.OnPropertyChanged("MaterialStock1");
            }
        }

        private string _BucketNo2;
        /// <summary>
        /// 料仓编号
        /// </summary>
        public string BucketNo2
        {
            get { return _BucketNo2; }
            set
            {
                _BucketNo2 = value;
                this.OnPropertyChanged("BucketNo2");
            }
        }

        private string _MaterialStock2;
        /// <summary>
        /// 物料库存
        /// </summary>
        public string MaterialStock2
        {
            get { return _MaterialStock2; }
            set
            {
                _MaterialStock2 = value;
                this.OnPropertyChanged("MaterialStock2");
            }
        }

        private string _BucketNo3;
        /// <summary>
        /// 料仓编号
        /// </summary>
        public string BucketNo3
        {
            get { return _BucketNo3; }
            set
            {
                _BucketNo3 = value;
                this.OnPropertyChanged("BucketNo3");
            }
        }

        private string _MaterialStock3;
        /// <summary>
        /// 物料库存
        /// </summary>
        public string MaterialStock3
        {
            get { return _MaterialStock3; }
            set
            {
                _MaterialStock3 = value;
                this.OnPropertyChanged("MaterialStock3");
            }
        }
        /// <summary>
        /// Sets all six bucket and stock values to "", raising one event each even where the value
        /// is already empty. On a fresh instance this moves every field from null to empty.
        /// </summary>
        public void Dispose()
        {
            BucketNo1 = "";
            BucketNo2 = "";
            BucketNo3 = "";
            MaterialStock1 = "";
            MaterialStock2 = "";
            MaterialStock3 = "";
        }
    }
}
