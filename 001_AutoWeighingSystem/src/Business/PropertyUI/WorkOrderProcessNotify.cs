/*
 * Holds the state of one work-order process step as a bindable object that views can observe
 * through INotifyPropertyChanged. Most property setters store the value and then raise
 * PropertyChanged with a hard-coded name. Setting ProcessState to 10 also raises a static event
 * that is shared by every instance. Dispose does not release resources. It puts the fields back to
 * their defaults so the same object can be filled again.
 */
using System;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public class WorkOrderProcessNotify:INotifyPropertyChanged,System.IDisposable
    {
        #region 实现INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing when there are no
        /// subscribers. Each name is passed as a literal string, so a renamed property must have
        /// its literal updated too, or bound views will stop getting updates.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {

            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion 

        #region 属性
        /// <summary>
        /// The setters below do not compare the new value with the old one. Assigning the same
        /// value again still raises PropertyChanged.
        /// </summary>
        string _WorkOrderNo;
        int _Sort = 0;
        public string WorkOrderNo
        {
            get
            {
                return this._WorkOrderNo;
            }
            set
            {
                this._WorkOrderNo = value;
                OnPropertyChanged("WorkOrderNo");
            }
        }
       
        
        public int Sort
        {
            get
            {
                return this._Sort;
            }
            set
            {
                this._Sort = value;
                OnPropertyChanged("Sort");
            }
        }
        int _SN = 0;
        public int SN
        {
            get
            {
                return this._SN;
            }
            set
            {
                this._SN = value;
                OnPropertyChanged("SN");
            }
        }
        int _StepNo = 0;
        public int StepNo
        {
            get
            {
                return this._StepNo;
            }
            set
            {
                this._StepNo = value;
                OnPropertyChanged("StepNo");
            }
        }

        string _ConfigCode;
        public string ConfigCode
        {
            get
            {
                return this._ConfigCode;
            }
            set
            {
                this._ConfigCode = value;
                OnPropertyChanged("ConfigCode");
            }
        }

        decimal _MixingTime = 0;
        public decimal MixingTime
        {
            get
            {
                return this._MixingTime;
            }
            set
            {
                this._MixingTime = value;
                OnPropertyChanged("MixingTime");
            }
        }


        int _ProcessState = 0;
        public delegate void ProcessStateArgs();
        /// <summary>
        /// The event is static, so a handler subscribed here hears from every instance. The
        /// delegate carries no arguments, so the handler cannot tell which object reached the
        /// state.
        /// </summary>
        public static event ProcessStateArgs ProcessStateChange;
        public int ProcessState
        {
            get
            {
                return this._ProcessState;
            }
            set
            {
                this._ProcessState = value;
                OnPropertyChanged("ProcessState");
                // The event fires after PropertyChanged, and only when the assigned value is
                // exactly 10. It fires on every such assignment, even if the state was already 10.
                // Assigning any other value, such as the 0 set in Dispose, never fires it.
                if (value == 10)
                {
                    if (ProcessStateChange != null)
                    {
                        ProcessStateChange();

                    }
                }
                
            }
        }

        string _ProcessMassage = "";
        public string ProcessMassage
        {
            get
            {
                return this._ProcessMassage;
            }
            set
            {
                this._ProcessMassage = value;
                OnPropertyChanged("ProcessMassage");
            }
        }
        /// <summary>
        /// Type and the plain auto-properties further down raise no PropertyChanged, so bound views
        /// will not see changes made to them.
        /// </summary>
        public int Type { get; set; }
        decimal _Temperature = 0;
        public decimal Temperature
        {
            get
            {
                return this._Temperature;
            }
            set
            {
                this._Temperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        decimal _Speed = 0;
        public decimal Speed
        {
            get
            {
                return this._Speed;
            }
            set
            {
                this._Speed = value;
                OnPropertyChanged("Speed");
            }
        }
        decimal _Pressure = 0;
        public decimal Pressure
        {
            get
            {
                return this._Pressure;
            }
            set
            {
                this._Pressure = value;
                OnPropertyChanged("Pressure");
            }
        }
        public int Condition { get; set; }
        public string ClosingCondition { get; set; }
        public int TippingBucketTime { get; set; }
        public decimal DownTime { get; set; }
        public decimal UpTime { get; set; }
        /// <summary>
        /// 工艺状态：继续、跳过、返回
        /// </summary>
        private ProcessExecute _processExecute = ProcessExecute.ProcessContinue;
        /// <summary>
        /// Raises no change notification and starts as ProcessContinue.
        /// </summary>
        public ProcessExecute processExecute
        {
            get { return _processExecute; }
            set { _processExecute = value; }
        }
        #endregion 
        #region
        /// <summary>
        /// Each notifying property set here raises PropertyChanged again, so bound views refresh to
        /// the reset values. Strings become empty rather than null. processExecute keeps whatever
        /// value it had, and ProcessState returning to 0 does not raise ProcessStateChange.
        /// </summary>
        public void Dispose()
        {
            Condition = 0;
            DownTime = 0;
            Pressure = 0;
            Speed = 0;
            StepNo = 0;
            Temperature = 0;
            Type = 0;
            UpTime = 0;
            ConfigCode = "";
            MixingTime = 0;
            ProcessState = 0;
            SN = 0;
            StepNo = 0;
            WorkOrderNo = "";
            ProcessMassage = "";
            Sort = 0;
            ClosingCondition = "";
        }
        #endregion 
    }
}
