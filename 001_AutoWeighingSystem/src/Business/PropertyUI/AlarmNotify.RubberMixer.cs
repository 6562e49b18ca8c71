/*
 * Keeps a shared alarm list, RealTimeValue.MachineAlarm.ImportantAlarm, in step with a set of
 * boolean fault flags. Each setter acts only when its flag actually changes. Raising a flag adds a
 * key-to-text entry, with the text usually looked up from application resources by an alarm code,
 * and for most flags then reports that code to the AddMachineAlarm listener. Clearing a flag
 * removes its entry. In both cases the setter then writes the flag's key into ImportantMassage and
 * stores the new value last; the first block reports with "0", the mixer block with "10", and
 * three flags are listed but never reported.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoWeighingSystem.Business.Common.SystemClass;
using System.Windows;
using System.Collections.Generic;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 报警信息的设置
    /// </summary>
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// 液体卸料异常
        /// </summary>
        public bool LiquidDischargeError
        {
            get { return _LiquidDischargeError; }
            // Worked case: the flag is false and there is no "LiquidDischargeError" key in the
            // list. Setting true adds the key with the A200 text, calls AddMachineAlarm("0",
            // "A200"), sets ImportantMassage to "LiquidDischargeError" and stores true. Setting
            // true again does nothing; setting false removes the key, sets ImportantMassage to the
            // same name and stores false.
            set
            {
                // Writing an unchanged value leaves the list, the listener and ImportantMassage
                // untouched, so only real transitions do any work in this setter.
                if (_LiquidDischargeError != value)
                {
                    if (value == true)
                    {
                        // If the key is already in the list while the flag is still false, nothing
                        // is added and the listener is not called, yet the flag still becomes true
                        // below. This check also means a duplicate key is never passed to Add.
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidDischargeError"))
                        {
                            // The entry text comes from FindResource on the current WPF
                            // Application, which throws when no resource has the key. The throw
                            // happens before Add, so ImportantMassage and the flag stay unchanged
                            // and a later true write retries the whole raise.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidDischargeError", Application.Current.FindResource("A200").ToString());

                            // The listener is told only when the entry is newly added, so a raise
                            // that finds the key already present stays silent; clearing an alarm
                            // never calls AddMachineAlarm.
                            if (AddMachineAlarm != null)
                            {
                                // The first argument is "0" for this block of flags and "10" for
                                // the mixer flags further down; the second is the same resource
                                // key that supplied the entry text.
                                AddMachineAlarm("0", "A200");
                            }
                        }
                    }
                    else
                    {
                        // Clearing tolerates a missing key: if the entry was never added or is
                        // already gone, nothing is removed and the rest of the setter still runs.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidDischargeError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidDischargeError");
                        }
                    }
                    // This is written on both raise and clear, so ImportantMassage names the flag
                    // that changed most recently, not necessarily one that is active. For example,
                    // raising LiquidDischargeError and then clearing RubberScrap leaves it as
                    // "RubberScrap", even though only the liquid entry is still listed.
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidDischargeError";
                    // The backing field is stored last, after the list and ImportantMassage. The
                    // key strings above are literals, so renaming the property does not rename its
                    // list key. This setter does not raise PropertyChanged.
                    _LiquidDischargeError = value;
                   
                }
            }
        }


        /// <summary>
        /// 液体中间桶
        /// </summary>
        public bool LiquidMiddleBucketDischargeError
        {
            get { return _LiquidMiddleBucketDischargeError; }
            // Follows the same transition logic as LiquidDischargeError, keyed by
            // "LiquidMiddleBucketDischargeError", with resource A201 and listener arguments "0"
            // and "A201".
            set
            {
                if (_LiquidMiddleBucketDischargeError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMiddleBucketDischargeError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMiddleBucketDischargeError", Application.Current.FindResource("A201").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A201");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMiddleBucketDischargeError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMiddleBucketDischargeError");
                        }
                    }
                    // Set even when the middle-bucket flag is being cleared, overwriting whichever
                    // flag name was there before.
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMiddleBucketDischargeError";
                    _LiquidMiddleBucketDischargeError = value;
                }
            }
        }

        /// <summary>
        /// 一段物料柜通讯异常
        /// </summary>
        public bool OneAreaMaterialBoxCommunicationError
        {
            get { return _OneAreaMaterialBoxCommunicationError; }
            set
            {
                // The key for this flag is "OneAreaMaterialBoxCommunicationError" and the resource
                // is A202. A true write with the key absent adds the entry first and reports ("0",
                // "A202") only if a handler is attached. When AddMachineAlarm is null, the entry
                // still stays in the list.
                if (_OneAreaMaterialBoxCommunicationError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaMaterialBoxCommunicationError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaMaterialBoxCommunicationError", Application.Current.FindResource("A202").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A202");
                            }
                        }

                    }
                    else
                    {
                        // The false branch removes only this flag's own key, so entries left by
                        // other flags remain in the shared list.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaMaterialBoxCommunicationError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaMaterialBoxCommunicationError");
                        }

                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaMaterialBoxCommunicationError";
                    _OneAreaMaterialBoxCommunicationError = value;
                }
            }
        }


        /// <summary>
        /// 二段物料柜通讯异常
        /// </summary>
        public bool TwoAreaMaterialBoxCommunicationError
        {
            get { return _TwoAreaMaterialBoxCommunicationError; }
            set
            {
                if (_TwoAreaMaterialBoxCommunicationError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaMaterialBoxCommunicationError"))
                        {
                            // The resource and listener code here is A204. The codes in this block
                            // do not follow property order: the valve box flags use A203 and A205.
                            // Keep the key, the resource and the listener code in step when
                            // editing any one of them.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaMaterialBoxCommunicationError", Application.Current.FindResource("A204").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A204");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaMaterialBoxCommunicationError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaMaterialBoxCommunicationError");
                        }
                    }
                    // The name written here must match the key used in the ContainsKey, Add and
                    // Remove calls above, since nothing links them but the literal text.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaMaterialBoxCommunicationError";
                    _TwoAreaMaterialBoxCommunicationError = value;
                }
            }
        }

        /// <summary>
        /// 一段气阀柜通讯异常
        /// </summary>
        public bool OneAreaValveBoxCommunicationError
        {
            get { return _OneAreaValveBoxCommunicationError; }
            set
            {
                if (_OneAreaValveBoxCommunicationError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaValveBoxCommunicationError"))
                        {
                            // The one-area valve box flag takes its text from resource A203 and
                            // reports ("0", "A203"), but only when its key was newly added.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaValveBoxCommunicationError", Application.Current.FindResource("A203").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A203");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaValveBoxCommunicationError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaValveBoxCommunicationError");
                        }
                    }
                    // ImportantMassage becomes "OneAreaValveBoxCommunicationError" on both
                    // transitions of this flag, not only when it is raised.
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaValveBoxCommunicationError";
                    _OneAreaValveBoxCommunicationError = value;
                }
            }
        }

        /// <summary>
        /// 二段气阀柜通讯异常
        /// </summary>
        public bool TwoAreaValveBoxCommunicationError
        {
            get { return _TwoAreaValveBoxCommunicationError; }
            set
            {
                if (_TwoAreaValveBoxCommunicationError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaValveBoxCommunicationError"))
                        {
                            // The two-area valve box flag uses resource A205 and reports ("0",
                            // "A205") on a fresh raise. A second true write with the key already
                            // listed sends nothing.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaValveBoxCommunicationError", Application.Current.FindResource("A205").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A205");
                            }
                        }

                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaValveBoxCommunicationError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaValveBoxCommunicationError");
                        }

                    }

                    // As in the other setters, the list is updated before ImportantMassage is
                    // assigned.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaValveBoxCommunicationError";
                    _TwoAreaValveBoxCommunicationError = value;
                }
            }
        }

        /// <summary>
        /// 上辅机处于本地状态
        /// </summary>
        public bool HostCallLocal
        {
            // Shows message A228 in the active list but never calls AddMachineAlarm, so this state is
            // displayed without being passed to the listener.
            get { return _HostCallLocal; }
            set
            {
                if (_HostCallLocal != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostCallLocal"))
                        {
                            // The entry text is resource A228. As with every raise in this file,
                            // the key is only added when it is absent.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostCallLocal", Application.Current.FindResource("A228").ToString());
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostCallLocal"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostCallLocal");
                        }
                    }
                    // ImportantMassage is still updated for this flag on both transitions, so
                    // anything reading it sees HostCallLocal changes like any other alarm, even
                    // without a listener call.
                    RealTimeValue.MachineAlarm.ImportantMassage = "HostCallLocal";
                    _HostCallLocal = value;
                }
            }
        }

        /// <summary>
        /// 通用炼胶机紧急停车
        /// </summary>
        public bool RubberEmergencyStop
        {
            get { return _RubberEmergencyStop; }
            set
            {
                // The emergency stop flag follows the shared pattern with key
                // "RubberEmergencyStop".
                if (_RubberEmergencyStop != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberEmergencyStop"))
                        {
                            // The entry text is resource A219; the listener below receives "0" and
                            // "A219", and only when the key was newly added.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberEmergencyStop", Application.Current.FindResource("A219").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A219");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberEmergencyStop"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberEmergencyStop");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberEmergencyStop";
                    _RubberEmergencyStop = value;
                }
            }
        }

        /// <summary>
        /// Three overload flags follow with separate keys and consecutive resources A220, A221 and
        /// A222. Each motor's entry is therefore added and removed on its own. The listener
        /// receives "0" and the matching code.
        /// </summary>
        public bool RubberMotorOverload1
        {
            get { return _RubberMotorOverload1; }
            set
            {
                if (_RubberMotorOverload1 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMotorOverload1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberMotorOverload1", Application.Current.FindResource("A220").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A220");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMotorOverload1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberMotorOverload1");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberMotorOverload1";
                    _RubberMotorOverload1 = value;
                }
            }
        }

        /// <summary>
        /// For the second overload flag, the key is "RubberMotorOverload2" and the resource and
        /// listener code is A221. Clearing it leaves the entries of the other two overload flags in
        /// place.
        /// </summary>
        public bool RubberMotorOverload2
        {
            get { return _RubberMotorOverload2; }
            set
            {
                if (_RubberMotorOverload2 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMotorOverload2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberMotorOverload2", Application.Current.FindResource("A221").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A221");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMotorOverload2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberMotorOverload2");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberMotorOverload2";
                    _RubberMotorOverload2 = value;
                }
            }
        }

        /// <summary>
        /// For the third overload flag, the key is "RubberMotorOverload3" and the code is A222,
        /// reported with "0" when newly raised.
        /// </summary>
        public bool RubberMotorOverload3
        {
            get { return _RubberMotorOverload3; }
            set
            {
                if (_RubberMotorOverload3 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMotorOverload3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberMotorOverload3", Application.Current.FindResource("A222").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A222");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMotorOverload3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberMotorOverload3");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberMotorOverload3";
                    _RubberMotorOverload3 = value;
                }
            }
        }

        /// <summary>
        /// Key "RubberScrap" with text from A223, reported as ("0", "A223") on a fresh raise and
        /// simply removed on clear.
        /// </summary>
        public bool RubberScrap
        {
            get { return _RubberScrap; }
            set
            {
                if (_RubberScrap != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberScrap"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberScrap", Application.Current.FindResource("A223").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A223");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberScrap"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberScrap");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberScrap";
                    _RubberScrap = value;
                }
            }
        }

        /// <summary>
        /// Key "RubberDeliveryScrap" with resource A224; its entry is independent of the
        /// RubberScrap entry above, so both can be listed at once.
        /// </summary>
        public bool RubberDeliveryScrap
        {
            get { return _RubberDeliveryScrap; }
            set
            {
                if (_RubberDeliveryScrap != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberDeliveryScrap"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberDeliveryScrap", Application.Current.FindResource("A224").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A224");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberDeliveryScrap"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberDeliveryScrap");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberDeliveryScrap";
                    _RubberDeliveryScrap = value;
                }
            }
        }

        /// <summary>
        /// Key "RubberMeasurementTimeout" with resource A225, reported with "0" when the key is
        /// newly added.
        /// </summary>
        public bool RubberMeasurementTimeout
        {
            get { return _RubberMeasurementTimeout; }
            set
            {
                if (_RubberMeasurementTimeout != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMeasurementTimeout"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberMeasurementTimeout", Application.Current.FindResource("A225").ToString());

                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A225");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMeasurementTimeout"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberMeasurementTimeout");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberMeasurementTimeout";
                    _RubberMeasurementTimeout = value;
                }
            }
        }

        /// <summary>
        /// 炼胶机通信
        /// </summary>
        public bool RubberCommunicationError
        {
            get { return _RubberCommunicationError; }
            set
            {
                if (_RubberCommunicationError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberCommunicationError"))
                        {
                            // The rubber communication flag uses resource A206, which sits in the
                            // same numbering range as the cabinet communication flags rather than
                            // with A219 to A225.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberCommunicationError", Application.Current.FindResource("A206").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A206");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberCommunicationError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberCommunicationError");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberCommunicationError";
                    _RubberCommunicationError = value;
                }
            }
        }

        /// <summary>
        /// 数据库操作异常
        /// </summary>
        public bool DataBaseError
        {
            // Uses resource DB001 and never calls AddMachineAlarm, so a database fault is shown in the list
            // but not passed to the listener.
            get { return _DataBaseError; }
            set
            {
                if (_DataBaseError != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DataBaseError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DataBaseError", Application.Current.FindResource("DB001").ToString());

                        }

                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DataBaseError"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DataBaseError");
                        }
                    }
                    // Only the "DataBaseError" key is removed on clear; ImportantMassage is still
                    // overwritten with this name on both transitions.
                    RealTimeValue.MachineAlarm.ImportantMassage = "DataBaseError";
                    _DataBaseError = value;
                }
            }
        }

        #region 胶料计量磅秤工艺过程监控
        /// <summary>
        /// 胶料计量磅秤工艺过程监控
        /// </summary>
        public bool RubberMeteringProcess
        {
            get { return _RubberMeteringProcess; }
            set
            {
                if (_RubberMeteringProcess != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMeteringProcess"))
                        {
                            // Unlike the other flags, the entry text here is a fixed Chinese
                            // string rather than a resource lookup. It therefore does not change
                            // with the loaded resource dictionaries and cannot fail in
                            // FindResource. No listener call is made for this flag.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("RubberMeteringProcess", "胶料计量工艺有误，请切换成手动并清空胶料磅秤上的料，再切成自动重新计量");

                        }

                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("RubberMeteringProcess"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("RubberMeteringProcess");
                        }
                    }
                    // Written on clear as well, so after the metering fault is removed
                    // ImportantMassage still names it until another flag changes.
                    RealTimeValue.MachineAlarm.ImportantMassage = "RubberMeteringProcess";
                    _RubberMeteringProcess = value;
                }
            }
        }
        #endregion

        #region 密炼机报警信息

        /// <summary>
        /// 胶料投料门异常
        /// </summary>
        public bool MixerRubberFeedingGateAbnormal
        {
            get { return _MixerRubberFeedingGateAbnormal; }
            set
            {
                if (_MixerRubberFeedingGateAbnormal != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerRubberFeedingGateAbnormal"))
                        {
                            // From this flag on, the listener's first argument is "10" instead of
                            // "0". The entry text and the second argument both use A300.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerRubberFeedingGateAbnormal", Application.Current.FindResource("A300").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A300");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerRubberFeedingGateAbnormal"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerRubberFeedingGateAbnormal");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerRubberFeedingGateAbnormal";
                    _MixerRubberFeedingGateAbnormal = value;
                }
            }
        }

        /// <summary>
        /// 密炼机顶栓异常
        /// </summary>
        public bool MixerTopRamAbnormal
        {
            get { return _MixerTopRamAbnormal; }
            set
            {
                if (_MixerTopRamAbnormal != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerTopRamAbnormal"))
                        {
                            // The top ram flag uses resource A301 and reports ("10", "A301") only
                            // when its key was not already listed.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerTopRamAbnormal", Application.Current.FindResource("A301").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A301");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerTopRamAbnormal"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerTopRamAbnormal");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerTopRamAbnormal";
                    _MixerTopRamAbnormal = value;
                }
            }
        }

        /// <summary>
        /// 卸料门异常
        /// </summary>
        public bool MixerDischargeGateAbnormal
        {
            get { return _MixerDischargeGateAbnormal; }
            set
            {
                if (_MixerDischargeGateAbnormal != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerDischargeGateAbnormal"))
                        {
                            // The discharge gate flag uses resource A302, reported with "10".
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerDischargeGateAbnormal", Application.Current.FindResource("A302").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A302");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerDischargeGateAbnormal"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerDischargeGateAbnormal");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerDischargeGateAbnormal";
                    _MixerDischargeGateAbnormal = value;
                }
            }
        }

        /// <summary>
        /// 密炼机卸料门安全插栓异常
        /// </summary>
        public bool MixerDischargeGateBoltAbnormal
        {
            get { return _MixerDischargeGateBoltAbnormal; }
            set
            {
                if (_MixerDischargeGateBoltAbnormal != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerDischargeGateBoltAbnormal"))
                        {
                            // The discharge gate bolt flag uses resource A303 and has its own key,
                            // so it is listed separately from the discharge gate flag above.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerDischargeGateBoltAbnormal", Application.Current.FindResource("A303").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A303");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerDischargeGateBoltAbnormal"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerDischargeGateBoltAbnormal");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerDischargeGateBoltAbnormal";
                    _MixerDischargeGateBoltAbnormal = value;
                }
            }
        }

        /// <summary>
        /// 密炼机温度超高
        /// </summary>
        public bool MixerTemperatureTooHigh
        {
            get { return _MixerTemperatureTooHigh; }
            set
            {
                if (_MixerTemperatureTooHigh != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerTemperatureTooHigh"))
                        {
                            // The over-temperature flag uses resource A304, reported as ("10",
                            // "A304") on a fresh raise.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerTemperatureTooHigh", Application.Current.FindResource("A304").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A304");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerTemperatureTooHigh"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerTemperatureTooHigh");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerTemperatureTooHigh";
                    _MixerTemperatureTooHigh = value;
                }
            }
        }

        /// <summary>
        /// 密炼机电流超高
        /// </summary>
        public bool MixerCurrentTooHigh
        {
            get { return _MixerCurrentTooHigh; }
            set
            {
                if (_MixerCurrentTooHigh != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerCurrentTooHigh"))
                        {
                            // The over-current flag uses resource A305. Clearing it removes only
                            // "MixerCurrentTooHigh" and leaves the temperature entry alone.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerCurrentTooHigh", Application.Current.FindResource("A305").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A305");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerCurrentTooHigh"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerCurrentTooHigh");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerCurrentTooHigh";
                    _MixerCurrentTooHigh = value;
                }
            }
        }

        /// <summary>
        /// 密炼机通讯异常
        /// </summary>
        public bool MixerCommunicationAbnormal
        {
            get { return _MixerCommunicationAbnormal; }
            set
            {
                if (_MixerCommunicationAbnormal != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerCommunicationAbnormal"))
                        {
                            // The mixer communication flag uses resource A306, reported with "10".
                            // This is the last code in the mixer block.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("MixerCommunicationAbnormal", Application.Current.FindResource("A306").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("10", "A306");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("MixerCommunicationAbnormal"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("MixerCommunicationAbnormal");
                        }
                    }
                    // As in every setter in this file, ImportantMassage and the backing field are
                    // updated after the list. No PropertyChanged event is raised here, so a
                    // binding to this property is not told of the change by this setter.
                    RealTimeValue.MachineAlarm.ImportantMassage = "MixerCommunicationAbnormal";
                    _MixerCommunicationAbnormal = value;
                }
            }
        }
        #endregion

    }
}
