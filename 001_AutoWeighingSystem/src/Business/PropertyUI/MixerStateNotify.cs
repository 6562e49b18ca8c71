/*
 * Mirrors a mixer's on/off signals as bool properties, all false at start, for a view to bind to.
 * Judging by their names, the flags come in two families. One is the door, ram and lock flags
 * ending in "Enough". The other is same-named flags without that suffix, plus the host motor,
 * pause, control-mode, pin-switch and ReverseOrFallen flags. Every setter stores its value and
 * raises PropertyChanged unconditionally, so writers decide how often views are told. The class
 * holds no logic tying one flag to another.
 */
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public class MixerStateNotify : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Handlers are kept in the private delegate below and are called synchronously on the
        /// thread that sets a flag.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Raises only when a handler is attached. Each setter passes its own name as a literal, so
        /// a renamed property must have its string renamed too, or bound views stop refreshing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 初始化投料门开到位
        /// </summary>
        private bool _FeedingDoorOpenEnough = false;
        /// <summary>
        /// Unlike the scale notifier, these setters have no equality check. Writing false to a flag
        /// that is already false still raises PropertyChanged, so a loop that rewrites every flag
        /// on each poll notifies for every flag each time.
        /// </summary>
        public bool FeedingDoorOpenEnough
        {
            get { return _FeedingDoorOpenEnough; }
            set { _FeedingDoorOpenEnough = value; OnPropertyChanged("FeedingDoorOpenEnough"); }
        }
         /// <summary>
         /// 销插开关
         /// </summary>
        private bool _PinSwitch = false;
        /// <summary>
        /// A standalone flag; nothing in this class links it to the door or ram flags.
        /// </summary>
        public bool PinSwitch
        {
            get { return _PinSwitch; }
            set { _PinSwitch = value; OnPropertyChanged("PinSwitch"); }
        }
        /// <summary>
        /// 初始化投料门关到位
        /// </summary>
        private bool _FeedingDoorCloseEnough = false;
        public bool FeedingDoorCloseEnough
        {
            get { return _FeedingDoorCloseEnough; }
            set { _FeedingDoorCloseEnough = value; OnPropertyChanged("FeedingDoorCloseEnough"); }
        }
        /// <summary>
        /// 初始化上顶杆上到位
        /// </summary>
        private bool _TopRamUpEnough = false;
        /// <summary>
        /// The ram's up and middle flags are separate bools, so both can be true, or both false, at
        /// the same moment. Nothing here keeps them exclusive.
        /// </summary>
        public bool TopRamUpEnough
        {
            get { return _TopRamUpEnough; }
            set { _TopRamUpEnough = value; OnPropertyChanged("TopRamUpEnough"); }
        }
        /// <summary>
        /// 初始化上顶杆中到位
        /// </summary>
        private bool _TopRamMiddleEnough = false;
        public bool TopRamMiddleEnough
        {
            get { return _TopRamMiddleEnough; }
            set { _TopRamMiddleEnough = value; OnPropertyChanged("TopRamMiddleEnough"); }
        }
        /// <summary>
        /// 初始化卸料门开到位
        /// </summary>
        private bool _OpenDischargeDoorEnough = false;
        /// <summary>
        /// The discharge door's open and closed flags are independent bools. Their combination is
        /// whatever the writer last set.
        /// </summary>
        public bool OpenDischargeDoorEnough
        {
            get { return _OpenDischargeDoorEnough; }
            set { _OpenDischargeDoorEnough = value; OnPropertyChanged("OpenDischargeDoorEnough"); }
        }
        /// <summary>
        /// 初始化卸料门关到位
        /// </summary>
        private bool _CloseDischargeDoorEnough = false;
        public bool CloseDischargeDoorEnough
        {
            get { return _CloseDischargeDoorEnough; }
            set { _CloseDischargeDoorEnough = value; OnPropertyChanged("CloseDischargeDoorEnough"); }
        }

        //模拟量控制or数字量控制初始状态
        private bool _MixerControlMode = false;
        /// <summary>
        /// The two-way choice named in the comment above is held as one bool that starts false.
        /// Nothing in this class maps true or false to either mode.
        /// </summary>
        public bool MixerControlMode
        {
            get { return _MixerControlMode; }
            set { _MixerControlMode = value; OnPropertyChanged("MixerControlMode"); }
        }

        private bool _DischargeDoorLockEnough = false;
        /// <summary>
        /// Lock and unlock positions are two independent bools rather than one value, so readers
        /// must handle both being true or both being false.
        /// </summary>
        public bool DischargeDoorLockEnough
        {
            get { return _DischargeDoorLockEnough; }
            set { _DischargeDoorLockEnough = value; OnPropertyChanged("DischargeDoorLockEnough"); }
        }

        private bool _DischargeDoorUnLockEnough = false;
        public bool DischargeDoorUnLockEnough
        {
            get { return _DischargeDoorUnLockEnough; }
            set { _DischargeDoorUnLockEnough = value; OnPropertyChanged("DischargeDoorUnLockEnough"); }
        }

        private bool _HostMotorStop = false;
        /// <summary>
        /// Stop and run are separate flags. Setting one does not clear the other.
        /// </summary>
        public bool HostMotorStop
        {
            get { return _HostMotorStop; }
            set { _HostMotorStop = value; OnPropertyChanged("HostMotorStop"); }
        }

        private bool _HostMotorRun = false;
        public bool HostMotorRun
        {
            get { return _HostMotorRun; }
            set { _HostMotorRun = value; OnPropertyChanged("HostMotorRun"); }
        }

        /// <summary>
        /// 停机
        /// </summary>
        private bool _MixerPause = false;
        /// <summary>
        /// Held apart from HostMotorStop and HostMotorRun; this class never derives one from the
        /// others.
        /// </summary>
        public bool MixerPause
        {
            get { return _MixerPause; }
            set { _MixerPause = value; OnPropertyChanged("MixerPause"); }
        }
        /// <summary>
        /// 投料门打开
        /// </summary>
        private bool _FeedingDoorOpen = false;
        /// <summary>
        /// From here the flags repeat the door, ram and lock names without the "Enough" suffix.
        /// Like the rest, they are plain stored values.
        /// </summary>
        public bool FeedingDoorOpen
        {
            get { return _FeedingDoorOpen; }
            set { _FeedingDoorOpen = value; OnPropertyChanged("FeedingDoorOpen"); }
        }
        /// <summary>
        /// 投料门关闭
        /// </summary>
        private bool _FeedingDoorClose = false;
        public bool FeedingDoorClose
        {
            get { return _FeedingDoorClose; }
            set { _FeedingDoorClose = value; OnPropertyChanged("FeedingDoorClose"); }
        }
        /// <summary>
        /// 上压杆上升 
        /// </summary>
        private bool _TopRamUp = false;
        public bool TopRamUp
        {
            get { return _TopRamUp; }
            set { _TopRamUp = value; OnPropertyChanged("TopRamUp"); }
        }
        /// <summary>
        /// 上压杆下降 
        /// </summary>
        private bool _TopRamDown = false;
        public bool TopRamDown
        {
            get { return _TopRamDown; }
            set { _TopRamDown = value; OnPropertyChanged("TopRamDown"); }
        }
        /// <summary>
        /// 打开卸料门 
        /// </summary>
        private bool _OpenDischargeDoor = false;
        public bool OpenDischargeDoor
        {
            get { return _OpenDischargeDoor; }
            set { _OpenDischargeDoor = value; OnPropertyChanged("OpenDischargeDoor"); }
        }
        /// <summary>
        /// 关闭卸料门 
        /// </summary>
        private bool _CloseDischargeDoor = false;
        public bool CloseDischargeDoor
        {
            get { return _CloseDischargeDoor; }
            set { _CloseDischargeDoor = value; OnPropertyChanged("CloseDischargeDoor"); }
        }

        private bool _DischargeDoorLock = false;
        /// <summary>
        /// Shares the lock/unlock pairing of DischargeDoorLockEnough, with the same lack of
        /// exclusivity between the two flags.
        /// </summary>
        public bool DischargeDoorLock
        {
            get { return _DischargeDoorLock; }
            set { _DischargeDoorLock = value; OnPropertyChanged("DischargeDoorLock"); }
        }

        private bool _DischargeDoorUnLock = false;
        public bool DischargeDoorUnLock
        {
            get { return _DischargeDoorUnLock; }
            set { _DischargeDoorUnLock = value; OnPropertyChanged("DischargeDoorUnLock"); }
        }

        /// <summary>
        /// 正反转或故障
        /// </summary>
        private bool _ReverseOrFallen = false;
        /// <summary>
        /// One bool covers both conditions named in its comment, so a true value alone does not
        /// tell which one occurred.
        /// </summary>
        public bool ReverseOrFallen
        {
            get { return _ReverseOrFallen; }
            set { _ReverseOrFallen = value; OnPropertyChanged("ReverseOrFallen"); }
        }

    }
}
