/*
 * Keeps a machine alarm display up to date: three bindable text properties plus boolean alarm
 * flags, grouped under three machine sections. A flag setter acts only when its value changes.
 * Turning a flag on adds a localized message to the shared ImportantAlarm collection of
 * SystemClass.RealTimeValue.MachineAlarm, under the flag's own name, and raises AddMachineAlarm
 * with a machine code and a resource key. Turning it off removes that entry. Every change then
 * assigns ImportantMassage, whose setter ignores the value and rebuilds ErrorMassage and
 * AlarmMassage from whatever ImportantAlarm now holds. Only the text properties raise
 * PropertyChanged; the flags raise none.
 */
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 机器报警提示
    /// </summary>
    public partial class AlarmNotify : INotifyPropertyChanged
    {

        /// <summary>
        /// 报警;
        /// 参1;
        /// 报警号
        /// </summary>
        public event AddMachineAlarmEventArgs AddMachineAlarm;

        /// <summary>
        /// 屬性綁定通知事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. ErrorMassage, AlarmMassage and AlarmTime call
        /// it, but none of the alarm flag setters do, so views bound directly to a flag get no
        /// change notice.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means the null test and the call use the same
            // subscriber list. A handler removed on another thread between the two steps therefore
            // cannot cause a call through null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                // Listeners get the name exactly as passed, so it must match the property's own
                // spelling, including Massage, for a binding to refresh.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 机器报警信息
        /// </summary>
        public string ErrorMassage
        {
            get
            {
                return _ErrorMassage;
            }
            set
            {
                // The setter stores and notifies on every assignment, even when the text is
                // unchanged. Because ImportantMassage reassigns this on each flag change, bound
                // views refresh on every alarm change.
                _ErrorMassage = value;
                OnPropertyChanged("ErrorMassage");
            }
        }

        /// <summary>
        /// 机器报警信息
        /// </summary>
        public string AlarmMassage
        {
            get
            {
                return _AlarmMassage;
            }
            set
            {
                // ImportantMassage sets this to the message under the last key of ImportantAlarm.
                // It is not cleared when ImportantAlarm becomes empty, so it keeps its last text
                // until something assigns it again.
                _AlarmMassage = value;
                OnPropertyChanged("AlarmMassage");
            }
        }

        /// <summary>
        /// 机器最后报警信息发生时间
        /// </summary>
        public string AlarmTime
        {
            get
            {
                return _AlarmTime;
            }
            set
            {
                // The value is stored as given, so the time format is whatever the caller writes;
                // assigning it also raises a change notice for AlarmTime.
                _AlarmTime = value;
                OnPropertyChanged("AlarmTime");
            }
        }

        /// <summary>
        /// 重要报警信息
        /// </summary>
        public string ImportantMassage
        {
            // Write-only: the assigned value is never read, and each flag setter passes its own
            // name only to trigger this rebuild. The result depends solely on the current contents
            // of ImportantAlarm.
            set
            {
                // Joins every active alarm message with commas, in the order ImportantAlarm
                // enumerates its values. Example: with HostTimeout and HostScrap active, the
                // result is the A085 text, a comma, then the A092 text. An empty ImportantAlarm
                // gives an empty string.
                _ImportantMassage = string.Join(",", ImportantAlarm.Values);

                // The join reads this instance's ImportantAlarm, but the result is written to the
                // shared SystemClass.RealTimeValue.MachineAlarm. Every flag setter assigns
                // ImportantMassage on that shared instance, so on those paths both sides are the
                // same object.
                SystemClass.RealTimeValue.MachineAlarm.ErrorMassage = string.Join(",", ImportantAlarm.Values);
                // Any exception while picking the latest message is swallowed. A failure here
                // leaves AlarmMassage at its previous text and never stops the flag setter that
                // triggered the rebuild.
                try
                {
                    // The count check skips the update when no alarms remain, because Last() on an
                    // empty key set would throw. In that case ErrorMassage has already become
                    // empty while AlarmMassage keeps its old text.
                    if (ImportantAlarm.Keys.Count > 0)
                        SystemClass.RealTimeValue.MachineAlarm.AlarmMassage = ImportantAlarm[ImportantAlarm.Keys.Last()];
                }
                catch { }
            }
        }


        #region 大斗机器报警
        #region 主机

        /// <summary>
        /// （URGENT）主机转弯超时
        /// </summary>
        public bool HostTimeout
        {
            set
            {
                // Every flag below follows this pattern: nothing happens unless the value actually
                // changes. Repeated assignments of the same value, for example from polling,
                // neither duplicate entries nor raise AddMachineAlarm again.
                if (!(_HostTimeout == value))
                {
                    if (value == true)
                    {
                        // The ContainsKey guard keeps Add from throwing on a duplicate key when
                        // the entry is already present. In that case no event is raised either, so
                        // subscribers hear about each key at most once while it stays in the
                        // collection.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostTimeout"))
                        {
                            // FindResource looks the message up by key A085 in the application's
                            // resources, and WPF throws if the key is missing. The exception
                            // leaves the collection, ErrorMassage and the backing field unchanged,
                            // and it propagates to the caller.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostTimeout", Application.Current.FindResource("A085").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // The first argument groups alarms by machine. This section sends
                                // 1, the second section sends 2, and the Liquid section sends 3,
                                // except LiquidStressShortage, which sends 0. The second argument
                                // is the resource key, not the translated text.
                                AddMachineAlarm("1", "A085");
                            }
                        }
                    }
                    else
                    {
                        // Clearing removes the entry but raises no event; only the rising edge
                        // notifies AddMachineAlarm subscribers.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostTimeout"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostTimeout");
                        }
                    }
                    // The rebuild runs on both rising and falling edges and before the backing
                    // field changes, so ErrorMassage always reflects the collection after this
                    // change.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostTimeout";
                    // The field is stored last. If anything above throws, such as a missing
                    // resource, the field keeps its old value, and the next assignment of the same
                    // value tries the whole sequence again.
                    _HostTimeout = value;
                }
            }
            get { return _HostTimeout; }
        }

        /// <summary>
        /// （URGENT）主机风机过负荷
        /// </summary>
        public bool HostBlowerOverload
        {
            set
            {
                // Same change-driven pattern as HostTimeout. Example: going from false to true
                // adds HostBlowerOverload with the A086 text, fires AddMachineAlarm("1", "A086"),
                // rebuilds ErrorMassage, then stores true. A second true is ignored by this check.
                if (!(_HostBlowerOverload == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostBlowerOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostBlowerOverload", Application.Current.FindResource("A086").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A086");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostBlowerOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostBlowerOverload");
                        }
                    }
                    // ImportantMassage is assigned even though only one flag changed, because
                    // ErrorMassage is rebuilt from the whole collection rather than edited in
                    // place.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostBlowerOverload";
                    _HostBlowerOverload = value;
                }
            }
            get { return _HostBlowerOverload; }
        }

        /// <summary>
        /// （URGENT）主机振动电机过负荷
        /// </summary>
        public bool HostVibrationMotorOverload
        {
            set
            {
                if (!(_HostVibrationMotorOverload == value))
                {
                    if (value == true)
                    {
                        // The key is the property name as a string literal, and the same literal
                        // is used for the test, the add and the remove. All three must stay
                        // identical, and no two flags may share a literal, or the second one would
                        // be skipped silently by this test.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostVibrationMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostVibrationMotorOverload", Application.Current.FindResource("A087").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A087");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostVibrationMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostVibrationMotorOverload");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostVibrationMotorOverload";
                    _HostVibrationMotorOverload = value;
                }
            }
            get { return _HostVibrationMotorOverload; }
        }

        /// <summary>
        /// （URGENT）主机售饭读值超出
        /// </summary>
        public bool HostSaidReadValueOverRange
        {
            set
            {
                // The comparison is against the stored field, not the collection. Setting false
                // while the field is already false does nothing, even if an entry under this key
                // is still present in ImportantAlarm.
                if (!(_HostSaidReadValueOverRange == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostSaidReadValueOverRange"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostSaidReadValueOverRange", Application.Current.FindResource("A088").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A088");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostSaidReadValueOverRange"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostSaidReadValueOverRange");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostSaidReadValueOverRange";
                    _HostSaidReadValueOverRange = value;
                }
            }
            get { return _HostSaidReadValueOverRange; }
        }

        /// <summary>
        /// （URGENT）主机通讯异常
        /// </summary>
        public bool HostCommunicationAnomaly
        {
            set
            {
                if (!(_HostCommunicationAnomaly == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostCommunicationAnomaly"))
                        {
                            // The A089 text is captured at the moment the alarm rises. If the
                            // application's resources change later, this entry keeps the earlier
                            // text until the flag is cleared and raised again.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostCommunicationAnomaly", Application.Current.FindResource("A089").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A089");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostCommunicationAnomaly"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostCommunicationAnomaly");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostCommunicationAnomaly";
                    _HostCommunicationAnomaly = value;
                }
            }
            get { return _HostCommunicationAnomaly; }
        }

        /// <summary>
        /// （URGENT）主机倒饭电机过负荷
        /// </summary>
        public bool HostMiddleBucketMotionMotorOverload
        {
            set
            {
                if (!(_HostMiddleBucketMotionMotorOverload == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMiddleBucketMotionMotorOverload"))
                        {
                            // The message depends on the first ScaleType element: P selects A090
                            // and L selects A091. A null or empty ScaleType skips the choice and
                            // falls back to A090 below.
                            if (SystemClass.SystemSetting.ScaleType != null && SystemClass.SystemSetting.ScaleType.Count() > 0)
                            {
                                // Example: if the first element gives "L", the entry gets the A091
                                // text and the event carries A091. A value that is neither P nor L
                                // adds nothing and raises nothing, yet the field still becomes
                                // true below, so later true assignments are ignored until the flag
                                // is set false.
                                if (SystemClass.SystemSetting.ScaleType[0].ToString() == "P")
                                {
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMiddleBucketMotionMotorOverload", Application.Current.FindResource("A090").ToString());
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A090");
                                    }
                                }
                                else if (SystemClass.SystemSetting.ScaleType[0].ToString() == "L")
                                {
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMiddleBucketMotionMotorOverload", Application.Current.FindResource("A091").ToString());
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A091");
                                    }
                                }
                            }
                            else
                            {
                                // Fallback when ScaleType is null or has no elements: the same
                                // A090 message and event as the P case.
                                SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMiddleBucketMotionMotorOverload", Application.Current.FindResource("A090").ToString());
                                if (AddMachineAlarm != null)
                                {
                                    AddMachineAlarm("1", "A090");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMiddleBucketMotionMotorOverload"))
                        {
                            // Removal is by key only, so whichever message was stored, A090 or
                            // A091, is cleared the same way.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMiddleBucketMotionMotorOverload");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMiddleBucketMotionMotorOverload";
                    _HostMiddleBucketMotionMotorOverload = value;
                }
            }
            get { return _HostMiddleBucketMotionMotorOverload; }
        }

        /// <summary>
        /// （URGENT）主机废料
        /// </summary>
        public bool HostScrap
        {
            set
            {
                // Same pattern with key HostScrap, resource A092 and machine code 1.
                if (!(_HostScrap == value))
                {

                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostScrap", Application.Current.FindResource("A092").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A092");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostScrap");
                        }
                    }
                    // This rebuild also runs when clearing the last active alarm, which turns
                    // ErrorMassage into an empty string.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostScrap";
                    _HostScrap = value;
                }
            }
            get { return _HostScrap; }
        }

        /// <summary>
        /// （URGENT）主机中斗残渣
        /// </summary>
        public bool HostmiddleBucketScrap
        {
            set
            {
                // The key and the property name both use a lowercase m in middleBucket. The
                // literal below must match that exactly in all three places it appears, or the
                // entry would never be removed.
                if (!(_HostmiddleBucketScrap == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostmiddleBucketScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostmiddleBucketScrap", Application.Current.FindResource("A093").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("1", "A093");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostmiddleBucketScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostmiddleBucketScrap");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostmiddleBucketScrap";
                    _HostmiddleBucketScrap = value;
                }
            }
            get { return _HostmiddleBucketScrap; }
        }
        #endregion

        #region 副机

        /// <summary>
        /// （URGENT）副机转弯超时
        /// </summary>
        public bool DeputyTimeout
        {
            set
            {
                // The Deputy flags mirror the host ones. They differ in their keys, in resources
                // A119 to A127 and in passing machine code 2 to AddMachineAlarm.
                if (!(_DeputyTimeout == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyTimeout"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyTimeout", Application.Current.FindResource("A119").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // Example: DeputyTimeout going true adds the A119 text and fires
                                // AddMachineAlarm("2", "A119"), so subscribers can tell it from
                                // HostTimeout's ("1", "A085").
                                AddMachineAlarm("2", "A119");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyTimeout"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyTimeout");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyTimeout";
                    _DeputyTimeout = value;
                }
            }
            get { return _DeputyTimeout; }
        }

        /// <summary>
        /// （URGENT）副机风机过负荷
        /// </summary>
        public bool DeputyBlowerOverload
        {
            set
            {
                if (!(_DeputyBlowerOverload == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyBlowerOverload"))
                        {
                            // The A120 message is added only when no DeputyBlowerOverload entry
                            // exists, which keeps Add from meeting a duplicate key.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyBlowerOverload", Application.Current.FindResource("A120").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A120");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyBlowerOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyBlowerOverload");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyBlowerOverload";
                    _DeputyBlowerOverload = value;
                }
            }
            get { return _DeputyBlowerOverload; }
        }

        /// <summary>
        /// （URGENT）副机振动电机过负荷
        /// </summary>
        public bool DeputyVibrationMotorOverload
        {
            set
            {
                if (!(_DeputyVibrationMotorOverload == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyVibrationMotorOverload"))
                        {
                            // Resource A121 with machine code 2. The event fires only on this add
                            // path, never when the entry already existed.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyVibrationMotorOverload", Application.Current.FindResource("A121").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A121");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyVibrationMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyVibrationMotorOverload");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyVibrationMotorOverload";
                    _DeputyVibrationMotorOverload = value;
                }
            }
            get { return _DeputyVibrationMotorOverload; }
        }

        /// <summary>
        /// （URGENT）副机售饭读值超出
        /// </summary>
        public bool DeputySaidReadValueOverRange
        {
            set
            {
                if (!(_DeputySaidReadValueOverRange == value))
                {
                    // The value check covers both directions; a rising edge adds and notifies, and
                    // a falling edge only removes the entry.
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputySaidReadValueOverRange"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputySaidReadValueOverRange", Application.Current.FindResource("A122").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A122");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputySaidReadValueOverRange"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputySaidReadValueOverRange");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputySaidReadValueOverRange";
                    _DeputySaidReadValueOverRange = value;
                }
            }
            get { return _DeputySaidReadValueOverRange; }
        }

        /// <summary>
        /// （URGENT）副机通讯异常
        /// </summary>
        public bool DeputyCommunicationAnomaly
        {
            set
            {
                if (!(_DeputyCommunicationAnomaly == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyCommunicationAnomaly"))
                        {
                            // If the A123 lookup throws, the flag stays false, so the next true
                            // assignment retries the add and the event.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyCommunicationAnomaly", Application.Current.FindResource("A123").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A123");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyCommunicationAnomaly"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyCommunicationAnomaly");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyCommunicationAnomaly";
                    _DeputyCommunicationAnomaly = value;
                }
            }
            get { return _DeputyCommunicationAnomaly; }
        }

        /// <summary>
        /// （URGENT）副机倒饭电机过负荷
        /// </summary>
        public bool DeputyMiddleBucketMotionMotorOverload
        {
            set
            {
                if (!(_DeputyMiddleBucketMotionMotorOverload == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMiddleBucketMotionMotorOverload"))
                        {
                            // Reads the second ScaleType element, so the guard needs at least two
                            // elements. With only one element, the deputy falls back to A124 even
                            // if that element is L.
                            if (SystemClass.SystemSetting.ScaleType != null && SystemClass.SystemSetting.ScaleType.Count() > 1)
                            {
                                // Example: a second element of P gives A124 and L gives A125. Any
                                // other value adds nothing and raises no event, while the field
                                // below still turns true.
                                if (SystemClass.SystemSetting.ScaleType[1].ToString() == "P")
                                {
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMiddleBucketMotionMotorOverload", Application.Current.FindResource("A124").ToString());
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("2", "A124");
                                    }
                                }
                                else if (SystemClass.SystemSetting.ScaleType[1].ToString() == "L")
                                {
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMiddleBucketMotionMotorOverload", Application.Current.FindResource("A125").ToString());
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("2", "A125");
                                    }
                                }
                            }
                            else
                            {
                                // Fallback when ScaleType is null or shorter than two elements:
                                // the same A124 message and event as the P case.
                                SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMiddleBucketMotionMotorOverload", Application.Current.FindResource("A124").ToString());
                                if (AddMachineAlarm != null)
                                {
                                    AddMachineAlarm("2", "A124");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMiddleBucketMotionMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMiddleBucketMotionMotorOverload");
                        }
                    }
                    // The rebuild runs even when nothing was added because ScaleType matched
                    // neither letter; ErrorMassage then stays as it was.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMiddleBucketMotionMotorOverload";
                    _DeputyMiddleBucketMotionMotorOverload = value;
                }
            }
            get { return _DeputyMiddleBucketMotionMotorOverload; }
        }

        /// <summary>
        /// （URGENT）副机废料
        /// </summary>
        public bool DeputyScrap
        {
            set
            {
                if (!(_DeputyScrap == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyScrap"))
                        {
                            // Resource A126 with machine code 2; the entry stays in ImportantAlarm
                            // until this flag is set back to false.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyScrap", Application.Current.FindResource("A126").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A126");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyScrap");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyScrap";
                    _DeputyScrap = value;
                }
            }
            get { return _DeputyScrap; }
        }

        /// <summary>
        /// （URGENT）副机中斗残渣
        /// </summary>
        public bool DeputymiddleBucketScrap
        {
            set
            {
                // Like HostmiddleBucketScrap, the lowercase m literal must match exactly in the
                // add, test and remove below.
                if (!(_DeputymiddleBucketScrap == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputymiddleBucketScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputymiddleBucketScrap", Application.Current.FindResource("A127").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A127");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputymiddleBucketScrap"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputymiddleBucketScrap");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputymiddleBucketScrap";
                    _DeputymiddleBucketScrap = value;
                }
            }
            get { return _DeputymiddleBucketScrap; }
        }
        #endregion

        #region 汤机

        /// <summary>
        /// （URGENT）汤机转弯超时
        /// </summary>
        public bool LiquidTimeout
        {
            set
            {
                // The Liquid flags use resources A153 to A155. LiquidTimeout and
                // LiquidMotorOverload pass machine code 3 to AddMachineAlarm.
                if (!(_LiquidTimeout == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidTimeout"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidTimeout", Application.Current.FindResource("A153").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A153");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidTimeout"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidTimeout");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidTimeout";
                    _LiquidTimeout = value;
                }
            }
            get { return _LiquidTimeout; }
        }

        /// <summary>
        /// （URGENT）汤机电机过负荷
        /// </summary>
        public bool LiquidMotorOverload
        {
            set
            {
                if (!(_LiquidMotorOverload == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMotorOverload"))
                        {
                            // The A154 text is fetched only on the rising edge; clearing removes
                            // the entry by key without reading any resource.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMotorOverload", Application.Current.FindResource("A154").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A154");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMotorOverload");
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMotorOverload";
                    _LiquidMotorOverload = value;
                }
            }
            get { return _LiquidMotorOverload; }
        }

        /// <summary>
        /// （URGENT）汤机盛汤不足提醒
        /// </summary>
        public bool LiquidStressShortage
        {
            set
            {
                if (!(_LiquidStressShortage == value))
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidStressShortage"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidStressShortage", Application.Current.FindResource("A155").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // Unlike the other Liquid flags, this one sends code 0 rather than
                                // 3 for its event, while its message is stored in ImportantAlarm
                                // and shown in ErrorMassage like every other alarm.
                                AddMachineAlarm("0", "A155");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidStressShortage"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidStressShortage");
                        }
                    }
                    // The rebuild makes this alarm's text appear in ErrorMassage or disappear from
                    // it, alongside any host or deputy alarms still active.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "LiquidStressShortage";
                    // Storing the field after the rebuild means the getter turns true only once
                    // the alarm has been added, or has been found already present.
                    _LiquidStressShortage = value;
                }
            }
            get { return _LiquidStressShortage; }
        }
        #endregion
        #endregion

    }
}
