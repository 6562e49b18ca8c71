/*
 * Maps boolean alarm inputs for a liquid-loss scale, a main (host) scale and a secondary (deputy)
 * scale onto one shared dictionary, SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm. Each
 * entry is keyed by the property's name and holds text looked up in application resources by an
 * alarm code such as A095. Each setter acts only when its value changes: raising adds the entry
 * and calls the AddMachineAlarm callback with a category and the code, and clearing removes the
 * entry. Main and secondary alarms also raise a per-scale ScaleAlarm flag and recompute it through
 * HasAlarmWithPrefix when cleared. Every change writes the key to ImportantMassage before the
 * backing field is stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System.Windows;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 机台报警
    /// </summary>
    public partial class AlarmNotify:INotifyPropertyChanged
    {
        #region 新防腐层
     


        /// <summary>
        /// A156：耗损称测量值远超量程
        /// </summary>
        public bool LiquidSaidReadValueOverRange
        {
            get { return _LiquidSaidReadValueOverRange; }
            // Writing the value the property already holds does nothing. A poller can therefore
            // write the current input state on every cycle without creating duplicate entries or
            // repeated AddMachineAlarm calls. Only a real transition, false to true or true to
            // false, reaches the dictionary work below.
            set
            {
                if (_LiquidSaidReadValueOverRange != value)
                {
                    // On the raising path the entry and the notification go together, and both
                    // happen only when the key is not yet in the dictionary. If some other code
                    // already put this key there, the callback is not called and the existing text
                    // is kept.
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidSaidReadValueOverRange"))
                        {
                            // FindResource throws when the A156 resource is missing. That happens
                            // before Add runs and before the backing field is written, so nothing
                            // changes and the next true write tries again. The dictionary stores
                            // the resource converted with ToString, not the resource object
                            // itself.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidSaidReadValueOverRange", System.Windows.Application.Current.FindResource("A156").ToString());
                            // AddMachineAlarm may have no subscriber. The null check lets the
                            // alarm still land in the dictionary in that case. The first argument
                            // is a category string, "3" here, which most liquid-scale alarms in
                            // this group pass.
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A156");
                            }
                        }

                    }
                    else
                    {
                        // Clearing removes the entry only if it is present. Clearing an alarm that
                        // was never raised, or that was removed elsewhere, therefore changes
                        // nothing in the dictionary. Liquid-scale alarms touch no ScaleAlarm flag
                        // on either path.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidSaidReadValueOverRange"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidSaidReadValueOverRange");
                        }
                    }
                    // ImportantMassage receives the key on raising and on clearing alike. It
                    // therefore names the alarm that changed last, not necessarily one that is
                    // active: after this alarm is cleared, ImportantMassage still equals
                    // "LiquidSaidReadValueOverRange" although its entry is gone.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidSaidReadValueOverRange";
                    // The backing field is written only after the dictionary and callback work
                    // above has run without an exception. If that work throws, the field keeps its
                    // old value, and the next write of the same value is treated as a change
                    // again.
                    _LiquidSaidReadValueOverRange = value;
                }
            }
        }
        /// <summary>
        /// A157:耗损秤称测量值通讯异常
        /// </summary>
        public bool LiquidCommunicationAnomaly
        {
            get { return _LiquidCommunicationAnomaly; }
            // Follows the same flow with resource A157 and category "3". The key appears as three
            // separate string literals, in ContainsKey, Add and Remove, and all three must stay
            // identical. A mismatch would leave an entry that a false write never removes.
            set
            {
                if (_LiquidCommunicationAnomaly != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidCommunicationAnomaly"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidCommunicationAnomaly", System.Windows.Application.Current.FindResource("A157").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A157");
                            }
                        }

                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidCommunicationAnomaly"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidCommunicationAnomaly");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidCommunicationAnomaly";
                    _LiquidCommunicationAnomaly = value;
                }
            }
        }
        /// <summary>
        /// A158:耗损秤手动急停信号
        /// </summary>
        public bool LiquidEmergencyStop
        {
            get { return _LiquidEmergencyStop; }
            set
            {
                if (_LiquidEmergencyStop != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidEmergencyStop"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidEmergencyStop", System.Windows.Application.Current.FindResource("A158").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // This alarm passes category "0" to AddMachineAlarm, while the
                                // other liquid-scale alarms in this group pass "3". The subscriber
                                // receives that distinct first argument for A158.
                                AddMachineAlarm("0", "A158");
                            }
                        }

                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidEmergencyStop"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidEmergencyStop");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidEmergencyStop";
                    _LiquidEmergencyStop = value;
                }
            }
        }
        /// <summary>
        /// A159: 耗损秤前料桶料满料报警
        /// </summary>
        public bool LiquidScrap
        {
            get { return _LiquidScrap; }
            set
            {
                if (_LiquidScrap != value)
                {
                    // Trace: writing true, then true, then false adds the "LiquidScrap" entry with
                    // the A159 text and calls AddMachineAlarm once. The second write is ignored by
                    // the change check, and the third removes the entry. ImportantMassage is set
                    // to "LiquidScrap" after the first and third writes only.
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidScrap", System.Windows.Application.Current.FindResource("A159").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A159");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidScrap");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidScrap";
                    _LiquidScrap = value;
                }
            }
        }

        /// <summary>
        /// A160：耗损秤中锅撒料报警
        /// </summary>
        public bool LiquidmiddleBucketScrap
        {
            get { return _LiquidmiddleBucketScrap; }
            set
            {
                if (_LiquidmiddleBucketScrap != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidmiddleBucketScrap"))
                        {
                            // The key is spelled with a lowercase "middle", exactly as the
                            // property name. ContainsKey and Remove below must use this same
                            // spelling, because dictionary lookup is by exact string.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidmiddleBucketScrap", System.Windows.Application.Current.FindResource("A160").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A160");
                            }
                        }

                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidmiddleBucketScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidmiddleBucketScrap");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidmiddleBucketScrap";
                    _LiquidmiddleBucketScrap = value;
                }
            }
        }
        #endregion






        /// <summary>
        /// A095：超过超重上限值
        /// </summary>
        public bool HostMeteringOverproof_NO_1
        {
            get { return _HostMeteringOverproof_NO_1; }
            // Main-scale alarms keep the same add, notify and remove flow, with category "1" for
            // all twelve of them. In addition, they drive HostRealTimeValue.ScaleAlarm, a single
            // flag shared by every key that HostScaleAlarmPrefixes matches.
            set
            {
                if (_HostMeteringOverproof_NO_1 != value)
                {
                    
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_1"))
                        {
                            
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_1", System.Windows.Application.Current.FindResource("A095").ToString());
                            // This alarm raises the flag before calling AddMachineAlarm, while the
                            // other main-scale alarms raise it after the callback. A subscriber
                            // that reads ScaleAlarm inside the callback sees true here, but may
                            // still see the old value for the others.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A095");
                            }
                        }

                    }
                    else
                    {
                        // When the key is absent on clearing, the flag is left unchanged rather
                        // than recomputed. Only an actual removal triggers HasAlarmWithPrefix.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_1"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_1");
                            // HostRealTimeValue.ScaleAlarm is one flag shared by every main scale
                            // alarm. Clearing this alarm keeps it true while other main scale
                            // keys are still in the dictionary.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_1";
                    _HostMeteringOverproof_NO_1 = value;
                }
            }
        }
        /// <summary>
        /// A096:超过超重下限值
        /// </summary>
        public bool HostMeteringOverproof_NO_2
        {
            get { return _HostMeteringOverproof_NO_2; }
            set
            {
                if (_HostMeteringOverproof_NO_2 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_2"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_2", System.Windows.Application.Current.FindResource("A096").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A096");
                            }
                            // The flag is set only inside the not-yet-present branch. If the key
                            // was already in the dictionary, raising this alarm leaves ScaleAlarm
                            // as it is.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_2"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_2");
                            // This shares the single main scale flag with the other main scale
                            // alarms. It stays true while any of them is still in the dictionary.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_2";
                    _HostMeteringOverproof_NO_2 = value;
                }
            }
        }
        /// <summary>
        /// A097：称重传感器故障
        /// </summary>
        public bool HostMeteringOverproof_NO_3
        {
            get { return _HostMeteringOverproof_NO_3; }
            set
            {
                if (_HostMeteringOverproof_NO_3 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_3"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_3", System.Windows.Application.Current.FindResource("A097").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A097");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_3"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_3");
                            // Example: with HostMeteringOverproof_NO_3 and
                            // HostMeteringOverproof_NO_7 both active, clearing NO_3 leaves the
                            // NO_7 key. That key starts with "HostMeteringOverproof_NO_", so the
                            // flag stays true. Clearing NO_7 afterwards finds no matching key and
                            // sets the flag false, unless a key starting with "TheMain" or
                            // "TheDeputyHelix" is present.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_3";
                    _HostMeteringOverproof_NO_3 = value;
                }
            }
        }
        /// <summary>
        /// A098: 称量传感器通讯故障
        /// </summary>
        public bool HostMeteringOverproof_NO_4
        {
            get { return _HostMeteringOverproof_NO_4; }
            set
            {
                if (_HostMeteringOverproof_NO_4 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_4"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_4", System.Windows.Application.Current.FindResource("A098").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A098");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_4"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_4");
                            // The recompute runs after Remove, so this alarm's own key can no
                            // longer match and keep the flag true. Swapping the two lines would
                            // leave the flag stuck at true after the last main-scale alarm clears.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_4";
                    _HostMeteringOverproof_NO_4 = value;
                }
            }
        }
        /// <summary>
        /// A099：手动急停信号 
        /// </summary>
        public bool HostMeteringOverproof_NO_5
        {
            get { return _HostMeteringOverproof_NO_5; }
            set
            {
                if (_HostMeteringOverproof_NO_5 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_5"))
                        {
                            // The resource codes run one apart through the main-scale alarms, from
                            // A095 for NO_1 to A106 for NO_12. NO_5 therefore uses A099. The key
                            // string and the code are separate literals, so renumbering one does
                            // not change the other.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_5", System.Windows.Application.Current.FindResource("A099").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A099");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }

                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_5"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_5");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_5";
                    _HostMeteringOverproof_NO_5 = value;
                }
            }
        }
        /// <summary>
        /// A100:重大报警 - 液压系统报警
        /// </summary>
        public bool HostMeteringOverproof_NO_6
        {
            get { return _HostMeteringOverproof_NO_6; }
            set
            {
                if (_HostMeteringOverproof_NO_6 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_6"))
                        {
                            // The resource lookup goes through Application.Current, so raising
                            // needs a running WPF application. Outside one, Application.Current is
                            // null and this line throws before the dictionary, the flag or the
                            // backing field change.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_6", System.Windows.Application.Current.FindResource("A100").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A100");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_6"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_6");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_6";
                    _HostMeteringOverproof_NO_6 = value;
                }
            }
        }
        /// <summary>
        /// A101：下包机气压
        /// </summary>
        public bool HostMeteringOverproof_NO_7
        {
            get { return _HostMeteringOverproof_NO_7; }
            set
            {
                if (_HostMeteringOverproof_NO_7 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_7"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_7", System.Windows.Application.Current.FindResource("A101").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A101");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        // Clearing does no resource lookup. A false write therefore succeeds even
                        // where raising would fail.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_7"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_7");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_7";
                    _HostMeteringOverproof_NO_7 = value;
                }
            }
        }
        /// <summary>
        /// A102:下包开限位超时
        /// </summary>
        public bool HostMeteringOverproof_NO_8
        {
            get { return _HostMeteringOverproof_NO_8; }
            set
            {
                if (_HostMeteringOverproof_NO_8 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_8"))
                        {
                            // The ContainsKey guard above keeps Add from ever being called twice
                            // for the same key through this setter.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_8", System.Windows.Application.Current.FindResource("A102").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A102");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_8"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_8");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_8";
                    _HostMeteringOverproof_NO_8 = value;
                }
            }
        }
        /// <summary>
        /// A103:下包关限位超时
        /// </summary>
        public bool HostMeteringOverproof_NO_9
        {
            get { return _HostMeteringOverproof_NO_9; }
            set
            {
                if (_HostMeteringOverproof_NO_9 != value)
                {
                    // The change check compares against the backing field, not the dictionary. If
                    // the entry is removed elsewhere while the field stays true, another true
                    // write is ignored. The entry is not restored until a false write and then a
                    // true write occur.
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_9"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_9", System.Windows.Application.Current.FindResource("A103").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A103");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_9"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_9");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_9";
                    _HostMeteringOverproof_NO_9 = value;
                }
            }
        }
        /// <summary>
        /// A104:下包门灯帘报警
        /// </summary>
        public bool HostMeteringOverproof_NO_10
        {
            get { return _HostMeteringOverproof_NO_10; }
            set
            {
                if (_HostMeteringOverproof_NO_10 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_10"))
                        {
                            // ContainsKey uses the exact key, so "HostMeteringOverproof_NO_1" and
                            // "HostMeteringOverproof_NO_10" never collide here. Both keys do match
                            // the shared prefix in HasAlarmWithPrefix, so either one keeps the
                            // main-scale flag true.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_10", System.Windows.Application.Current.FindResource("A104").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A104");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_10"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_10");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_10";
                    _HostMeteringOverproof_NO_10 = value;
                }
            }
        }
        /// <summary>
        /// A105:主秤撒料急停报警
        /// </summary>
        public bool HostMeteringOverproof_NO_11
        {
            get { return _HostMeteringOverproof_NO_11; }
            set
            {
                if (_HostMeteringOverproof_NO_11 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_11"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_11", System.Windows.Application.Current.FindResource("A105").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // Category "1" marks every main-scale alarm, A095 to A106, in the
                                // callback.
                                AddMachineAlarm("1", "A105");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_11"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_11");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_11";
                    _HostMeteringOverproof_NO_11 = value;
                }
            }
        }
        /// <summary>
        /// A106
        /// </summary>
        public bool HostMeteringOverproof_NO_12
        {
            get { return _HostMeteringOverproof_NO_12; }
            set
            {
                if (_HostMeteringOverproof_NO_12 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_12"))
                        {
                            // The summary gives only the code. The displayed text comes entirely
                            // from the A106 resource.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMeteringOverproof_NO_12", System.Windows.Application.Current.FindResource("A106").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A106");
                            }
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMeteringOverproof_NO_12"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMeteringOverproof_NO_12");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMeteringOverproof_NO_12";
                    _HostMeteringOverproof_NO_12 = value;
                }
            }
        }

        
        /// <summary>
        /// A129:超过超重上限值
        /// </summary>
        public bool DeputyMeteringOverproof_NO_1
        {
            get { return _DeputyMeteringOverproof_NO_1; }
            set
            {
                // Secondary-scale alarms use category "2" and drive DeputyRealTimeValue.ScaleAlarm
                // instead of the main-scale flag. Clearing a secondary alarm never changes the
                // main-scale flag, and clearing a main-scale alarm never changes this one.
                if (_DeputyMeteringOverproof_NO_1 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_1"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_1", System.Windows.Application.Current.FindResource("A129").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A129");
                            }
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_1"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_1");
                            // Clearing one secondary scale alarm keeps the shared secondary
                            // flag true while another secondary alarm is still present.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_1";
                    _DeputyMeteringOverproof_NO_1 = value;
                }
            }
        }
        /// <summary>
        /// A130:超过超重下限值
        /// </summary>
        public bool  DeputyMeteringOverproof_NO_2
        {
            get { return _DeputyMeteringOverproof_NO_2; }
            set
            {
                if (_DeputyMeteringOverproof_NO_2 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_2"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_2", System.Windows.Application.Current.FindResource("A130").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A130");
                            }
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_2"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_2");
                            // The recompute uses the deputy prefix list. Besides the
                            // DeputyMeteringOverproof_NO_ keys, any key beginning with
                            // "TheDeputyFan", "TheDeputySpiral", "TheDeputyStir",
                            // "TheDeputyInverter" or "AbsorptionSystemAbnormal" keeps this flag
                            // true.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_2";
                    _DeputyMeteringOverproof_NO_2 = value;
                }
            }
        }
        /// <summary>
        /// A131：库存不足或无物料报警
        /// </summary>
        public bool DeputyMeteringOverproof_NO_3
        {
            get { return _DeputyMeteringOverproof_NO_3; }
            set
            {
                // Trace: with NO_1 already active, raising NO_3 adds its entry and sets the flag
                // to true, where it already was. Clearing NO_1 then keeps the flag true, because
                // the remaining "DeputyMeteringOverproof_NO_3" key matches
                // "DeputyMeteringOverproof_NO_". Clearing NO_3 last sets the flag false if no
                // other deputy-prefixed key remains.
                if (_DeputyMeteringOverproof_NO_3 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_3"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_3", System.Windows.Application.Current.FindResource("A131").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A131");
                            }
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_3"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_3");
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_3";
                    _DeputyMeteringOverproof_NO_3 = value;
                }
            }
        }

        // Key prefixes of the alarms that raise the host, deputy and liquid ScaleAlarm flags.
        private static readonly string[] HostScaleAlarmPrefixes = { "HostMeteringOverproof_NO_", "TheMain", "TheDeputyHelix" };
        /// <summary>
        /// A key beginning with "TheDeputyHelix" counts toward the main-scale flag through the host
        /// list, not toward this list. Each prefix list feeds exactly one flag, and a key may match
        /// entries in more than one list.
        /// </summary>
        private static readonly string[] DeputyScaleAlarmPrefixes = { "DeputyMeteringOverproof_NO_", "TheDeputyFan", "TheDeputySpiral", "TheDeputyStir", "TheDeputyInverter", "AbsorptionSystemAbnormal" };
        private static readonly string[] LiquidScaleAlarmPrefixes = { "LiquidMeteringOverproof_NO_" };

        /// <summary>
        /// Returns true as soon as any dictionary key starts with any listed prefix. Keys are
        /// scanned in the outer loop and prefixes in the inner loop, so the worst case checks keys
        /// times prefixes. An empty dictionary or an empty prefix array yields false.
        /// </summary>
        private static bool HasAlarmWithPrefix(string[] prefixes)
        {
            // Reads the shared dictionary as it stands at the moment of the call. Callers must
            // therefore remove their own key first for the result to reflect the cleared state.
            foreach (string key in SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Keys)
            {
                foreach (string prefix in prefixes)
                {
                    if (key.StartsWith(prefix))
                    {
                        return true;
                    }
                }
            }
            // False means no remaining key belongs to the scale whose prefixes were passed in, so
            // the caller's ScaleAlarm flag becomes false.
            return false;
        }

    }
}
