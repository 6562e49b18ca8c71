/*
 * Carries one weighing scale's live state for a view to bind to. It holds bin and material
 * identity (a current set and an "old" set), the set and accumulated values, instant weights of
 * the scale and its middle hopper, alarm flags, valve and blower state, and calibration readings.
 * Unlike the other notifiers, every setter compares before storing and raises PropertyChanged only
 * when the value actually changes, so a poller can rewrite all fields each cycle without flooding
 * the view. Dispose resets most identity and process fields to empty, false or zero. The instant
 * weights, oldMaterialName and the calibration values keep their values.
 */
using System;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public class ScaleRealTimeNotify : INotifyPropertyChanged, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Handlers live in the private delegate and run synchronously on the thread that calls a
        /// setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Fires only with a handler attached. The literal names must match the property names, or
        /// bindings miss the change.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary> 
        /// 料仓号 
        /// </summary>
        private string _oldBucketNo;
        /// <summary>
        /// String != compares by content, so writing "A1" over an equal "A1" raises nothing, while
        /// changing null to "" does raise, since the two are not equal.
        /// </summary>
        public string oldBucketNo
        {
            get { return _oldBucketNo; }
            set
            {
                if (_oldBucketNo != value)
                {
                    _oldBucketNo = value; 
                    OnPropertyChanged("oldBucketNo"); 
                }
            }
        }

        /// <summary>
        /// 料号
        /// </summary>
        private string _oldMaterialNo;
        public string oldMaterialNo
        {
            get { return _oldMaterialNo; }
            set
            {
                if (_oldMaterialNo != value)
                {
                    _oldMaterialNo = value;
                    OnPropertyChanged("oldMaterialNo");
                }
            }
        }

        /// <summary>
        /// 物料名
        /// </summary>
        private string _oldMaterialName;
        public string oldMaterialName
        {
            get { return _oldMaterialName; }
            set
            {
                if (_oldMaterialName != value)
                {
                    _oldMaterialName = value;
                    OnPropertyChanged("oldMaterialName");
                }
            }
        }

        /// <summary>
        /// This starts as "" while the other old-set strings start as null, so a first write of ""
        /// here raises nothing, but the same write to the other old-set strings does raise.
        /// </summary>
        private string _oldMaterialWeight="";
        /// <summary>
        /// 物料脉冲配比
        /// </summary>
        public string oldMaterialWeight
        {
            get { return _oldMaterialWeight; }
            set
            {
                if (_oldMaterialWeight != value)
                {
                    _oldMaterialWeight = value;
                    OnPropertyChanged("oldMaterialWeight");
                }
            }
        }

        /// <summary>
        /// The current set mirrors the old set field for field, with the same change guard; this
        /// class never copies one set into the other.
        /// </summary>
        private string _BucketNo;
        /// <summary> 
        /// 料仓号 
        /// </summary>
        public string BucketNo
        {
            get { return _BucketNo; }
            set
            {
                if (_BucketNo != value)
                {
                    _BucketNo = value;
                    OnPropertyChanged("BucketNo");
                }
            }
        }
        private string _MaterialNo;

        /// <summary>
        /// 料号
        /// </summary>
        public string MaterialNo
        {
            get { return _MaterialNo; }
            set
            {
                if (_MaterialNo != value)
                {
                    _MaterialNo = value;
                    OnPropertyChanged("MaterialNo");
                }
            }
        }

        /// <summary>
        /// 物料配比
        /// </summary>
        private string _MaterialWeight = "";
        /// <summary>
        /// Held as a string, so comparison is textual: "1.0" replacing "1" counts as a change and
        /// notifies.
        /// </summary>
        public string MaterialWeight
        {
            get { return _MaterialWeight; }
            set
            {
                if (_MaterialWeight != value)
                {
                    _MaterialWeight = value;
                    OnPropertyChanged("MaterialWeight");
                }
            }
        }

        /// <summary>
        /// 物料条码
        /// </summary>
        private string _MaterialBarcode;
        /// <summary>
        /// Starts null; the first Dispose sets it to "", which counts as a change and raises
        /// PropertyChanged.
        /// </summary>
        public string MaterialBarcode
        {
            get { return _MaterialBarcode; }
            set
            {
                if (_MaterialBarcode != value)
                {
                    _MaterialBarcode = value;
                    OnPropertyChanged("MaterialBarcode");
                }
            }
        }

        /// <summary>
        /// 本段设置称量的值
        /// </summary>
        private decimal _SetValue = 0;
        /// <summary>
        /// Decimal equality ignores scale, so writing 1.00M over 1.0M is no change and raises
        /// nothing, although the stored scale stays at one decimal place.
        /// </summary>
        public decimal SetValue
        {
            get { return _SetValue; }
            set
            {
                if (_SetValue != value)
                {
                    _SetValue = value; OnPropertyChanged("SetValue");
                }
            }
        }

        /// <summary>
        /// 累计料仓瞬时值
        /// </summary>
        private decimal _TotalMeteringValue = 0;
        /// <summary>
        /// Uses the same numeric guard as SetValue; repeated equal readings raise nothing.
        /// </summary>
        public decimal TotalMeteringValue
        {
            get { return _TotalMeteringValue; }
            set
            {
                if (_TotalMeteringValue != value)
                {
                    _TotalMeteringValue = value; OnPropertyChanged("TotalMeteringValue");
                }

            }
        }

        /// <summary>
        /// 是否吸料
        /// </summary>
        private bool _isSuction = false;
        /// <summary>
        /// Each of these bool setters raises only on a false-to-true or true-to-false edge.
        /// </summary>
        public bool isSuction
        {
            get
            {
                return _isSuction;
            }
            set
            {
                if (_isSuction != value)
                {
                    _isSuction = value;
                    OnPropertyChanged("isSuction");
                }
            }
        }

        /// <summary>
        /// 料仓卸料
        /// </summary>
        private bool _isDischarge = false;
        public bool isDischarge
        {
            get { return _isDischarge; }
            set
            {
                if (_isDischarge != value)
                {
                    _isDischarge = value;
                    OnPropertyChanged("isDischarge");
                }
            }
        }

        /// <summary>
        /// 中间料仓卸料
        /// </summary>
        private bool _isMiddleDischarge = false;
        public bool isMiddleDischarge
        {
            get { return _isMiddleDischarge; }
            set
            {
                if (_isMiddleDischarge != value)
                {
                    _isMiddleDischarge = value;
                    OnPropertyChanged("isMiddleDischarge");
                }
            }
        }

        /// <summary>
        /// 仓秤瞬时值
        /// </summary>
        private decimal _ScaleValue = 0;
        /// <summary>
        /// Instant values change often. The guard means a steady reading raises one event at the
        /// change and none while it holds.
        /// </summary>
        public decimal ScaleValue
        {
            get { return _ScaleValue; }
            set { if (_ScaleValue != value) { _ScaleValue = value; OnPropertyChanged("ScaleValue"); } }
        }

        /// <summary>
        /// 中间斗瞬时值
        /// </summary>
        private decimal _MiddleScaleValue = 0;
        /// <summary>
        /// Dispose leaves this and ScaleValue untouched, so a view keeps the last weights after a
        /// reset.
        /// </summary>
        public decimal MiddleScaleValue
        {
            get { return _MiddleScaleValue; }
            set { if (_MiddleScaleValue != value) { _MiddleScaleValue = value; OnPropertyChanged("MiddleScaleValue"); } }
        }

        /// <summary>
        /// 仓秤报警
        /// </summary>
        private bool _ScaleAlarm = false;
        /// <summary>
        /// Raised only when the alarm flips, so a handler sees each edge once.
        /// </summary>
        public bool ScaleAlarm
        {
            get { return _ScaleAlarm; }
            set { if (_ScaleAlarm != value) { _ScaleAlarm = value; OnPropertyChanged("ScaleAlarm"); } }
        }

        /// <summary>
        /// 中间斗报警
        /// </summary>
        private bool _MiddleScaleAlarm = false;
        public bool MiddleScaleAlarm
        {
            get { return _MiddleScaleAlarm; }
            set { if (_MiddleScaleAlarm != value) { _MiddleScaleAlarm = value; OnPropertyChanged("MiddleScaleAlarm"); } }
        }

        /// <summary>
        /// 气阀状态
        /// </summary>
        private bool _ValveState = false;
        public bool ValveState
        {
            get { return _ValveState; }
            set { if (_ValveState != value) { _ValveState = value; OnPropertyChanged("ValveState"); } }
        }

        /// <summary>
        /// 风机状态
        /// </summary>
        private bool _BlowerState = false;
        public bool BlowerState
        {
            get { return _BlowerState; }
            set
            {
                if (_BlowerState != value)
                {
                    _BlowerState = value; OnPropertyChanged("BlowerState");
                }
            }
        }

        /// <summary>
        /// 校秤实时值、零点AQ值、校秤AQ值（标定界面）
        /// </summary>
        private decimal _Check_Value = 0, _Zero_AQ = 0, _Check_AQ = 0;
        public decimal Check_Value
        {
            get { return _Check_Value; }
            set { if (_Check_Value != value) { _Check_Value = value; OnPropertyChanged("Check_Value"); } }
        }
        public decimal Zero_AQ
        {
            get { return _Zero_AQ; }
            set { if (_Zero_AQ != value) { _Zero_AQ = value; OnPropertyChanged("Zero_AQ"); } }
        }
        public decimal Check_AQ
        {
            get { return _Check_AQ; }
            set { if (_Check_AQ != value) { _Check_AQ = value; OnPropertyChanged("Check_AQ"); } }
        }

        /// <summary>
        /// Each assignment goes through the guarded setter, so an event fires only for fields not
        /// already at their reset value. Calling Dispose twice in a row raises nothing the second
        /// time.
        /// </summary>
        public void Dispose()
        {
            // Strings reset to "" rather than null. Fields that were still null therefore notify
            // here even if they were never set.
            oldBucketNo = "";
            oldMaterialNo = "";
            oldMaterialWeight = "";
            BucketNo = "";
            isDischarge = false;
            isMiddleDischarge = false;
            isSuction = false;
            MaterialBarcode = "";
            MaterialNo = "";
            MaterialWeight = "";
            MiddleScaleAlarm = false;
            ScaleAlarm = false;
            // Zero with the M suffix compares equal to any zero decimal, so a field already at
            // 0.00M stays silent.
            SetValue = 0M;
            TotalMeteringValue = 0M;
            ValveState = false;
            BlowerState = false;
        }
    }
}
