/*
 * Keeps a shared dictionary of active important alarms in step with a set of boolean fault flags
 * for the mixer and for the main and deputy fan and pressure circuits. Each setter does work only
 * when its flag actually changes. On true it adds the flag's name with a text looked up from the
 * application resources and, for most flags, calls AddMachineAlarm; on false it removes the name.
 * Fan and pressure flags also drive ScaleAlarm on HostRealTimeValue or DeputyRealTimeValue: they
 * set it on raise and recompute it through HasAlarmWithPrefix on clear. Every change, raise or
 * clear, writes the flag's name to ImportantMassage before the backing field is stored.
 */
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System.Collections.Generic;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
	/// <summary>
	/// 报警通知类:以自动加载属性值的方式通知机组ui的报警状态
	/// </summary>
	public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region 03号搅拌机重要报警提示属性类
        /// <summary>
        /// 搅拌功率过高
        /// </summary>
        public bool MixerPowerTooHigh
        {
            // Returns only the cached field. The ImportantAlarm dictionary is kept in step by the
            // setter alone, so a write to the field that bypasses the setter would leave the two
            // disagreeing.
            get { return _MixerPowerTooHigh; }
            set
            {
                // A write that repeats the current value does nothing at all. A flag held true
                // across many updates therefore adds its entry and calls AddMachineAlarm once, not
                // on every write.
                if (_MixerPowerTooHigh != value)
                {
                    // True means the fault is present. False means it has cleared, and its entry
                    // should leave the dictionary.
                    if (value)
                    {
                        // The key is the property's own name. It must match the literal used in
                        // the Remove branch and in ImportantMassage, or clearing would leave a
                        // stale entry. If the key is already present, nothing is added and no
                        // callback runs, yet the field still becomes true below.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerPowerTooHigh"))
                        {
							// The stored value is the A307 resource converted to text.
							// FindResource throws when the key is missing. That throw comes before
							// Add and before the field is stored, so the property stays false and
							// the next true write tries again.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerPowerTooHigh", System.Windows.Application.Current.FindResource("A307").ToString());
							// The callback runs only after a fresh Add, with the entry already in
							// the dictionary, so a handler reading ImportantAlarm sees this fault.
							// Mixer flags pass "10" as the first argument and the resource code as
							// the second.
							if (AddMachineAlarm != null)
                            {
                                //触发有故障的事件
                                AddMachineAlarm("10", "A307");
                            }
                        }
                    }
                    else
                    {
                        // The ContainsKey check makes a clear harmless when the entry is already
                        // gone. Mixer flags have no ScaleAlarm to recompute.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerPowerTooHigh"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerPowerTooHigh");
						}
                    }
					// This is written on raise and on clear, even when the dictionary did not
					// change. ImportantMassage therefore names the flag that changed most
					// recently, not necessarily one that is still active.
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerPowerTooHigh";
					// The field is stored last, after the dictionary and ImportantMassage. If an
					// earlier step throws, the old value is kept, and the same write is attempted
					// again next time.
					_MixerPowerTooHigh = value;
                }
            }
        }
        /// <summary>
        /// 条件不满足
        /// </summary>
        public bool ConditionsNotSatisfied
        {
            get { return _ConditionsNotSatisfied; }
            set
            {
                // Same change guard and step order as MixerPowerTooHigh; only the key and the
                // resource code A308 differ.
                if (_ConditionsNotSatisfied != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("ConditionsNotSatisfied"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("ConditionsNotSatisfied", System.Windows.Application.Current.FindResource("A308").ToString());
							if (AddMachineAlarm != null)
                            {
                                //触发有故障的事件
                                AddMachineAlarm("10", "A308");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("ConditionsNotSatisfied"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("ConditionsNotSatisfied");
						}
                    }
					// A clear overwrites ImportantMassage too. After ConditionsNotSatisfied goes
					// false, the message still names it until another flag changes.
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "ConditionsNotSatisfied";
					_ConditionsNotSatisfied = value;
                }
            }
        }
        /// <summary>
        /// 搅拌高速通讯异常
        /// </summary>
        public bool MixerHighCommunicationAbnormal
        {
            get { return _MixerHighCommunicationAbnormal; }
            set
            {
                if (_MixerHighCommunicationAbnormal != value)
                {
                    if (value)
                    {
                        // Example: going from false to true adds the A309 entry and calls
                        // AddMachineAlarm("10", "A309"). A second true is stopped by the change
                        // guard, and a later false removes the entry.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerHighCommunicationAbnormal"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerHighCommunicationAbnormal", System.Windows.Application.Current.FindResource("A309").ToString());
							if (AddMachineAlarm != null)
                            {
                                //触发有故障的事件
                                AddMachineAlarm("10", "A309");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerHighCommunicationAbnormal"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerHighCommunicationAbnormal");
						}
                    }
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerHighCommunicationAbnormal";
					_MixerHighCommunicationAbnormal = value;
                }
            }
        }
        /// <summary>
        /// 搅拌主机电机停机异常
        /// </summary>
        public bool MixerHostMotorShutdownAbnormally
        {
            get { return _MixerHostMotorShutdownAbnormally; }
            set
            {
                if (_MixerHostMotorShutdownAbnormally != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerHostMotorShutdownAbnormally"))
                        {
							// This flag pairs with resource A316, while MixerHostMotorStop uses
							// A315. The codes belong to each property, not to the order of
							// declaration, so keep each key and code pair together when editing.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerHostMotorShutdownAbnormally", System.Windows.Application.Current.FindResource("A316").ToString());
							if (AddMachineAlarm != null)
                            {
                                //触发有故障的事件
                                AddMachineAlarm("10", "A316");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerHostMotorShutdownAbnormally"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerHostMotorShutdownAbnormally");
						}
                    }
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerHostMotorShutdownAbnormally";
					_MixerHostMotorShutdownAbnormally = value;
                }
            }
        }
        /// <summary>
        /// 搅拌主机电机停机
        /// </summary>
        public bool MixerHostMotorStop
        {
            get { return _MixerHostMotorStop; }
            set
            {
                // Clearing this flag removes only its own key. An entry from
                // MixerHostMotorShutdownAbnormally stays listed until that property is cleared.
                if (_MixerHostMotorStop != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerHostMotorStop"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerHostMotorStop", System.Windows.Application.Current.FindResource("A315").ToString());
							if (AddMachineAlarm != null)
                            {
                                //触发有故障的事件
                                AddMachineAlarm("10", "A315");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerHostMotorStop"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerHostMotorStop");
						}
                    }
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerHostMotorStop";
					_MixerHostMotorStop = value;
                }
            }
        }
        /// <summary>
        /// 搅拌上顶不到位
        /// </summary>
        public bool MixerTopRamUpNoEnough
        {
            get { return _MixerTopRamUpNoEnough; }
            set
            {
                if (_MixerTopRamUpNoEnough != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerTopRamUpNoEnough"))
                        {
							// The key string, the resource code A312 and the ImportantMassage
							// value must stay together. Copying this block for a new flag without
							// changing all three would make two properties share one entry.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerTopRamUpNoEnough", System.Windows.Application.Current.FindResource("A312").ToString());
							if (AddMachineAlarm != null)
                            {
                                //触发有故障的事件
                                AddMachineAlarm("10", "A312");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerTopRamUpNoEnough"))
                        {
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerTopRamUpNoEnough");
						}
                    }
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerTopRamUpNoEnough";
					_MixerTopRamUpNoEnough = value;
                }
            }
        }
		/// <summary>
		/// 搅拌加料口门没有打开到位 
		/// </summary>
		public bool MixerFeedingDoorNoOpenEnough
		{
			get { return _MixerFeedingDoorNoOpenEnough; }
			set
			{
				if (_MixerFeedingDoorNoOpenEnough != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerFeedingDoorNoOpenEnough"))
						{
							// For this flag the resource code is A311. A true write when the key
							// is already present skips both the Add and the callback.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerFeedingDoorNoOpenEnough", System.Windows.Application.Current.FindResource("A311").ToString());
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("10", "A311");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerFeedingDoorNoOpenEnough"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerFeedingDoorNoOpenEnough");
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerFeedingDoorNoOpenEnough";
					_MixerFeedingDoorNoOpenEnough = value;
				}
			}
		}
		/// <summary>
		/// 搅拌卸料口门没有打开到位
		/// </summary>
		public bool MixerDischargeDoorNoOPenEnough
		{
			get { return _MixerDischargeDoorNoOPenEnough; }
			set
			{
				if (_MixerDischargeDoorNoOPenEnough != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerDischargeDoorNoOPenEnough"))
						{
							// The key repeats this property's name exactly, including the capital
							// P in "OPen", in all three places. A spelling that differs in only
							// one place would stop the clear from finding the entry.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerDischargeDoorNoOPenEnough", System.Windows.Application.Current.FindResource("A313").ToString());
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("10", "A313");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerDischargeDoorNoOPenEnough"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerDischargeDoorNoOPenEnough");
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerDischargeDoorNoOPenEnough";
					_MixerDischargeDoorNoOPenEnough = value;
				}
			}
		}
		/// <summary>
		/// 搅拌前进不到位
		/// </summary>
		public bool MixerAdvanceNotPlace
		{
			get { return _MixerAdvanceNotPlace; }
			set
			{
				if (_MixerAdvanceNotPlace != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerAdvanceNotPlace"))
						{
							// Unlike most flags here, raising this one only adds the A314 entry.
							// AddMachineAlarm is not called, so handlers of that event are not
							// told about it.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerAdvanceNotPlace", System.Windows.Application.Current.FindResource("A314").ToString());
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerAdvanceNotPlace"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerAdvanceNotPlace");
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerAdvanceNotPlace";
					_MixerAdvanceNotPlace = value;
				}
			}
		}
		/// <summary>
		/// 搅拌控制模式反馈
		/// </summary>
		public bool MixerControlMode
		{
			get { return _MixerControlMode; }
			set
			{
				if (_MixerControlMode != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerControlMode"))
						{
							// No AddMachineAlarm call here either. True puts the A310 entry into
							// ImportantAlarm and notifies nothing else; false takes it out.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerControlMode", System.Windows.Application.Current.FindResource("A310").ToString());
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerControlMode"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerControlMode");
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "MixerControlMode";
					_MixerControlMode = value;
				}
			}
		}
		#endregion
		#region 02号搅拌机重要报警提示属性类
		#region 主机风机


		/// <summary>
		/// 主机风机过负荷01
		/// </summary>
		public bool TheMainFanMotorOverload_01
		{
			get { return _TheMainFanMotorOverload_01; }
			set
			{
				// This is the first host-side flag. Beyond the mixer pattern, it also writes
				// HostRealTimeValue.ScaleAlarm.
				if (_TheMainFanMotorOverload_01 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanMotorOverload_01"))
						{
							// Host fan flags use resource codes A400 to A402, and host pressure
							// flags use A406 to A408.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainFanMotorOverload_01", System.Windows.Application.Current.FindResource("A400").ToString());
							// ScaleAlarm is set only when the entry is newly added, and only after
							// the Add. If the key was already present, this write is skipped and
							// ScaleAlarm keeps whatever value it had.
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
							// Host flags pass "1" as the first argument, where mixer flags pass
							// "10".
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("1", "A400");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanMotorOverload_01"))
						{
							// The Remove comes before the recompute, so HasAlarmWithPrefix runs on
							// a list that no longer holds this key.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainFanMotorOverload_01");
							// This stays true while any other main-side flag that shares
							// ScaleAlarm is still in the list.
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainFanMotorOverload_01";
					_TheMainFanMotorOverload_01 = value;
				}
			}
		}
		/// <summary>
		/// 主机风机过负荷02
		/// </summary>
		public bool TheMainFanMotorOverload_02
		{
			get { return _TheMainFanMotorOverload_02; }
			set
			{
				if (_TheMainFanMotorOverload_02 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanMotorOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainFanMotorOverload_02", System.Windows.Application.Current.FindResource("A401").ToString());
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("1", "A401");
							}
						}
					}
					else
					{
						// Updates the shared main-scale alarm only when this entry existed.
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanMotorOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainFanMotorOverload_02");
							// Example: raise _01, raise _02, then clear _02. The Remove leaves
							// _01's key listed when ScaleAlarm is recomputed. Clearing _01 later
							// recomputes again with neither key present.
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainFanMotorOverload_02";
					_TheMainFanMotorOverload_02 = value;
				}
			}
		}
		/// <summary>
		/// 主机风机过负荷03 
		/// </summary>
		public bool TheMainFanMotorOverload_03
		{
			get { return _TheMainFanMotorOverload_03; }
			set
			{
				if (_TheMainFanMotorOverload_03 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanMotorOverload_03"))
						{
							// A402 is the last host fan code. The raise sets the same
							// HostRealTimeValue.ScaleAlarm that _01 and _02 set.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainFanMotorOverload_03", System.Windows.Application.Current.FindResource("A402").ToString());
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("1", "A402");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanMotorOverload_03"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainFanMotorOverload_03");
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainFanMotorOverload_03";
					_TheMainFanMotorOverload_03 = value;
				}
			}
		}
		#endregion
		#region 副机风机

		/// <summary>
		/// 副机风机过负荷01
		/// </summary>
		public bool TheDeputyFanMotorOverload_01
		{
			get { return _TheDeputyFanMotorOverload_01; }
			set
			{
				if (_TheDeputyFanMotorOverload_01 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanMotorOverload_01"))
						{
							// Deputy flags mirror the host ones, but they write
							// DeputyRealTimeValue.ScaleAlarm and pass "2" as the first argument of
							// AddMachineAlarm.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyFanMotorOverload_01", System.Windows.Application.Current.FindResource("A403").ToString());
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("2", "A403");
							}
						}
					}
					else
					{
						// Updates the shared deputy-scale alarm only when this entry existed. It
						// stays set while other deputy flags remain in the list.
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanMotorOverload_01"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyFanMotorOverload_01");
							// Each deputy clear passes DeputyScaleAlarmPrefixes, and each host
							// clear passes HostScaleAlarmPrefixes. A new flag must use the set
							// that matches the ScaleAlarm it writes.
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyFanMotorOverload_01";
					_TheDeputyFanMotorOverload_01 = value;
				}
			}
		}

		/// <summary>
		/// 副机风机过负荷02 
		/// </summary>
		public bool TheDeputyFanMotorOverload_02
		{
			get { return _TheDeputyFanMotorOverload_02; }
			set
			{
				if (_TheDeputyFanMotorOverload_02 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanMotorOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyFanMotorOverload_02", System.Windows.Application.Current.FindResource("A404").ToString());
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("2", "A404");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanMotorOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyFanMotorOverload_02");
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyFanMotorOverload_02";
					_TheDeputyFanMotorOverload_02 = value;
				}
			}
		}
		/// <summary>
		/// 副机风机过负荷03
		/// </summary>
		public bool TheDeputyFanMotorOverload_03
		{
			get { return _TheDeputyFanMotorOverload_03; }
			set
			{
				if (_TheDeputyFanMotorOverload_03 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanMotorOverload_03"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyFanMotorOverload_03", System.Windows.Application.Current.FindResource("A405").ToString());
							// As with the other deputy raises, a true write when the key already
							// exists changes neither ScaleAlarm nor calls the callback. Only
							// ImportantMassage and the field are updated.
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("2", "A405");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanMotorOverload_03"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyFanMotorOverload_03");
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyFanMotorOverload_03";
					_TheDeputyFanMotorOverload_03 = value;
				}
			}
		}
		#endregion
		#region 主机压力

		/// <summary>
		/// 主机压力过负荷01
		/// </summary>
		public bool TheMainFanPressureOverload_01
		{
			get { return _TheMainFanPressureOverload_01; }
			set
			{
				if (_TheMainFanPressureOverload_01 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanPressureOverload_01"))
						{
							// Pressure flags follow the fan pattern and share the host ScaleAlarm
							// with the host fans. Raising either kind sets the same
							// HostRealTimeValue.ScaleAlarm.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainFanPressureOverload_01", System.Windows.Application.Current.FindResource("A406").ToString());
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("1", "A406");
							}
						}
					}
					else
					{
						// Updates the shared main-scale alarm only when this entry existed.
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanPressureOverload_01"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainFanPressureOverload_01");
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainFanPressureOverload_01";
					_TheMainFanPressureOverload_01 = value;
				}
			}
		}
		/// <summary>
		/// 主机压力过负荷02
		/// </summary>
		public bool TheMainFanPressureOverload_02
		{
			get { return _TheMainFanPressureOverload_02; }
			set
			{
				// Same change guard as the fans. A false write while the field is already false
				// skips the Remove, the recompute and the ImportantMassage write.
				if (_TheMainFanPressureOverload_02 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanPressureOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainFanPressureOverload_02", System.Windows.Application.Current.FindResource("A407").ToString());
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("1", "A407");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanPressureOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainFanPressureOverload_02");
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainFanPressureOverload_02";
					_TheMainFanPressureOverload_02 = value;
				}
			}
		}
		/// <summary>
		/// 主机压力过负荷03 
		/// </summary>
		public bool TheMainFanPressureOverload_03
		{
			get { return _TheMainFanPressureOverload_03; }
			set
			{
				if (_TheMainFanPressureOverload_03 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanPressureOverload_03"))
						{
							// A408 closes the host pressure group. Both the raise and the clear
							// here affect only HostRealTimeValue, never the deputy side.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainFanPressureOverload_03", System.Windows.Application.Current.FindResource("A408").ToString());
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("1", "A408");
							}
						}
					}
					else
					{
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainFanPressureOverload_03"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainFanPressureOverload_03");
							SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainFanPressureOverload_03";
					_TheMainFanPressureOverload_03 = value;
				}
			}
		}
		/// <summary>
		/// 副机压力过负荷01
		/// </summary>
		public bool TheDeputyFanPressureOverload_01
		{
			get { return _TheDeputyFanPressureOverload_01; }
			set
			{
				if (_TheDeputyFanPressureOverload_01 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanPressureOverload_01"))
						{
							// This flag sits in the host-pressure region but writes
							// DeputyRealTimeValue.ScaleAlarm and reports "2", like the deputy
							// fans.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyFanPressureOverload_01", System.Windows.Application.Current.FindResource("A409").ToString());
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("2", "A409");
							}
						}
					}
					else
					{
						// Updates the shared deputy-scale alarm only when this entry existed.
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanPressureOverload_01"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyFanPressureOverload_01");
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyFanPressureOverload_01";
					_TheDeputyFanPressureOverload_01 = value;
				}
			}
		}
		/// <summary>
		/// 副机压力过负荷02
		/// </summary>
		public bool TheDeputyFanPressureOverload_02
		{
			get { return _TheDeputyFanPressureOverload_02; }
			set
			{
				if (_TheDeputyFanPressureOverload_02 != value)
				{
					if (value)
					{
						if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanPressureOverload_02"))
						{
							// For A410, the Add, then ScaleAlarm, then the callback run in that
							// order. A handler therefore sees both the entry and the raised deputy
							// ScaleAlarm.
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyFanPressureOverload_02", System.Windows.Application.Current.FindResource("A410").ToString());
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
							if (AddMachineAlarm != null)
							{
								//触发有故障的事件
								AddMachineAlarm("2", "A410");
							}
						}
					}
					else
					{
						// Clearing writes false to the deputy-scale alarm only if no other deputy
						// flag is still raised.
						if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanPressureOverload_02"))
						{
							SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyFanPressureOverload_02");
							SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
						}
					}
					SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyFanPressureOverload_02";
					// As everywhere in this class, the field is written after ImportantMassage.
					// Code that reacts to ImportantMassage and reads this property at that moment
					// would still get the old value.
					_TheDeputyFanPressureOverload_02 = value;
				}
			}
		}
		#endregion
		#endregion
	}
}
