/*
 * Turns individual machine fault bits into entries in the shared
 * SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm collection, each keyed by the property's
 * own name and holding text looked up from application resources by an A-numbered key. A setter
 * does nothing unless the value really changes. Raising an alarm adds its entry, sets a per-scale
 * ScaleAlarm flag and calls AddMachineAlarm with a scale identifier and the resource key. Clearing
 * it removes the entry and recomputes that flag through HasAlarmWithPrefix. Sixteen alarms drive
 * HostRealTimeValue.ScaleAlarm and report "1", while the deputy inverter and absorption alarms
 * drive DeputyRealTimeValue.ScaleAlarm and report "2" and "0". Every change writes the property
 * name into ImportantMassage before the backing field is updated.
 */
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 机械报警工单属性
    /// </summary>
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Deputy helix high-level alarm 10, which uses resource A469. The resource keys then rise
        /// by one per property, through HighLevel_12 and LowLevel_01 to LowLevel_12 at A483.
        /// </summary>
        public bool TheDeputyHelixHighLevel_10
        {
            // Returns the last value accepted by the setter. This can differ from whether the key
            // is in ImportantAlarm, because the field is updated even when the collection check
            // below skips the add or remove.
            get { return _TheDeputyHelixHighLevel_10; }
            set
            {
                // Repeated writes of the same value do nothing, so polling can assign the flag
                // every cycle without adding duplicate entries or firing AddMachineAlarm again.
                if (_TheDeputyHelixHighLevel_10 != value)
                {
                    // True raises and false clears. Each branch first checks the collection, so
                    // the entry is not touched when it is already in the wanted state.
                    // ImportantMassage and the backing field below are still written in that case.
                    if (value)
                    {
                        // If the key is already present, the add, the ScaleAlarm write and the
                        // AddMachineAlarm call are all skipped.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_10"))
                        {
                            // FindResource is evaluated before Add runs, so a missing resource key
                            // throws before the collection changes. The backing field is also left
                            // unchanged because it is assigned last, so writing the same value
                            // again retries. The text is resolved once, at raise time, and stored
                            // as a string.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_10", Application.Current.FindResource("A469").ToString());
                            // ScaleAlarm is set on the host scale here. AddMachineAlarm receives the scale
                            // identifier "1" and the resource key rather than the resolved text.
                            // It is only raised when a new entry was actually added.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A469"); };
                        }
                    }
                    else
                    {
                        // When the key is absent (for example, the field was true but the entry
                        // was never added), nothing is removed and HostRealTimeValue.ScaleAlarm
                        // keeps its current value.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_10"))
                        {
                            // Remove runs before the flag is recomputed, so HasAlarmWithPrefix is
                            // called after this alarm's entry is already gone.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_10");
                            // Clearing recomputes the flag instead of writing false, while raising
                            // always writes true without looking at other alarms.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    // This is written on both raise and clear, so ImportantMassage names the alarm
                    // that changed most recently, not the one that is currently active.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_10";
                    // The backing field is assigned last, after all shared state has been updated.
                    // The next comparison at the top of the setter therefore sees the new value
                    // only after a complete pass.
                    _TheDeputyHelixHighLevel_10 = value;
                }
            }
        }

        /// <summary>
        /// Deputy helix high-level alarm 11, using resource A470 and scale identifier "1". It
        /// follows the same raise and clear steps as HighLevel_10.
        /// </summary>
        public bool TheDeputyHelixHighLevel_11
        {
            get { return _TheDeputyHelixHighLevel_11; }
            set
            {
                // A write equal to the stored value returns here without touching
                // ImportantMassage.
                if (_TheDeputyHelixHighLevel_11 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_11"))
                        {
                            // The stored message is the A470 text resolved now. A later change to
                            // the resources does not update an entry that is already listed.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_11", Application.Current.FindResource("A470").ToString());
                            // Without an AddMachineAlarm subscriber the call is skipped, but the
                            // collection entry and the host flag are still set.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A470"); };
                        }
                    }
                    else
                    {
                        // This guard keeps a clear of an entry that is not listed from recomputing
                        // the host flag.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_11"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_11");
                            // The host flag is recomputed from HostScaleAlarmPrefixes after this
                            // entry's removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    // Recorded whether the alarm was raised or cleared.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_11";
                    _TheDeputyHelixHighLevel_11 = value;
                }
            }
        }

        /// <summary>
        /// Deputy helix high-level alarm 12 and the last of the high series, using resource A471.
        /// This file declares high levels 10 to 12 only.
        /// </summary>
        public bool TheDeputyHelixHighLevel_12
        {
            get { return _TheDeputyHelixHighLevel_12; }
            set
            {
                if (_TheDeputyHelixHighLevel_12 != value)
                {
                    if (value)
                    {
                        // Add is only reached when the key is absent, so the same key is never
                        // added twice from this setter.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_12"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_12", Application.Current.FindResource("A471").ToString());
                            // The host scale is reported with identifier "1" and resource key
                            // A471, not the resolved text.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A471"); };
                        }
                    }
                    else
                    {
                        // Clearing mirrors the raise path: the entry is removed only if it is
                        // listed.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_12"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_12");
                            // The host flag is recomputed after removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    // ImportantMassage receives this property's name on every real change.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_12";
                    // The field is updated only after the shared alarm state has been changed.
                    _TheDeputyHelixHighLevel_12 = value;
                }
            }
        }

        /// <summary>
        /// Deputy helix low-level alarm 01, using resource A472, which follows directly after
        /// HighLevel_12's A471.
        /// </summary>
        public bool TheDeputyHelixLowLevel_01
        {
            get { return _TheDeputyHelixLowLevel_01; }
            set
            {
                // The guard against an unchanged value also stops ImportantMassage from being
                // overwritten by a repeated write.
                if (_TheDeputyHelixLowLevel_01 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_01"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_01", Application.Current.FindResource("A472").ToString());
                            // As with the high level alarms, AddMachineAlarm is only raised when the entry is
                            // newly added to the dictionary.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A472"); };
                        }
                    }
                    else
                    {
                        // The low-level alarms clear in the same way as the high-level ones, using
                        // the host flag and HostScaleAlarmPrefixes.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_01"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_01");
                            // The recomputed flag is taken after the removal on the previous line.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    // Records the most recently changed alarm's name.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_01";
                    _TheDeputyHelixLowLevel_01 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 02, using resource A473. The key is LowLevel_01's A472 plus one.
        /// </summary>
        public bool TheDeputyHelixLowLevel_02
        {
            get { return _TheDeputyHelixLowLevel_02; }
            set
            {
                if (_TheDeputyHelixLowLevel_02 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_02"))
                        {
                            // Resource key and dictionary key are paired by hand, so the two
                            // string literals in each property must be changed together.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_02", Application.Current.FindResource("A473").ToString());
                            // Sets the host flag and reports scale "1" with A473.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A473"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_02"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_02");
                            // Host flag recomputed on clear.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_02";
                    _TheDeputyHelixLowLevel_02 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 03, using resource A474.
        /// </summary>
        public bool TheDeputyHelixLowLevel_03
        {
            get { return _TheDeputyHelixLowLevel_03; }
            set
            {
                if (_TheDeputyHelixLowLevel_03 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_03"))
                        {
                            // The add runs only when the key is absent.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_03", Application.Current.FindResource("A474").ToString());
                            // Reports scale "1" with A474 after the entry has been stored.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A474"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_03"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_03");
                            // The host flag is recomputed after removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_03";
                    _TheDeputyHelixLowLevel_03 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 04, using resource A475.
        /// </summary>
        public bool TheDeputyHelixLowLevel_04
        {
            get { return _TheDeputyHelixLowLevel_04; }
            set
            {
                if (_TheDeputyHelixLowLevel_04 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_04"))
                        {
                            // Stores the A475 text as resolved at raise time.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_04", Application.Current.FindResource("A475").ToString());
                            // Host flag set to true, then the optional notification with A475.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A475"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_04"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_04");
                            // Recompute against HostScaleAlarmPrefixes.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_04";
                    _TheDeputyHelixLowLevel_04 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 05. As a worked example, its key is A472 + (5 − 1) = A476, and it
        /// reports scale "1".
        /// </summary>
        public bool TheDeputyHelixLowLevel_05
        {
            get { return _TheDeputyHelixLowLevel_05; }
            set
            {
                if (_TheDeputyHelixLowLevel_05 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_05"))
                        {
                            // A476 is resolved before Add, so a lookup failure leaves the
                            // collection unchanged.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_05", Application.Current.FindResource("A476").ToString());
                            // Raises the host flag and notifies with "1" and A476.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A476"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_05"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_05");
                            // Host flag recomputed after this entry is removed.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_05";
                    _TheDeputyHelixLowLevel_05 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 06, using resource A477.
        /// </summary>
        public bool TheDeputyHelixLowLevel_06
        {
            get { return _TheDeputyHelixLowLevel_06; }
            set
            {
                if (_TheDeputyHelixLowLevel_06 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_06"))
                        {
                            // Add is guarded by ContainsKey on the line above.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_06", Application.Current.FindResource("A477").ToString());
                            // Reports scale "1" with A477.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A477"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_06"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_06");
                            // Recompute after removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_06";
                    _TheDeputyHelixLowLevel_06 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 07, using resource A478.
        /// </summary>
        public bool TheDeputyHelixLowLevel_07
        {
            get { return _TheDeputyHelixLowLevel_07; }
            set
            {
                if (_TheDeputyHelixLowLevel_07 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_07"))
                        {
                            // Stores the A478 text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_07", Application.Current.FindResource("A478").ToString());
                            // Host flag set and notification sent with A478.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A478"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_07"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_07");
                            // Host flag recomputed from HostScaleAlarmPrefixes.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_07";
                    _TheDeputyHelixLowLevel_07 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 08, using resource A479.
        /// </summary>
        public bool TheDeputyHelixLowLevel_08
        {
            get { return _TheDeputyHelixLowLevel_08; }
            set
            {
                if (_TheDeputyHelixLowLevel_08 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_08"))
                        {
                            // The entry is stored under the literal key TheDeputyHelixLowLevel_08.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_08", Application.Current.FindResource("A479").ToString());
                            // Reports scale "1" with A479.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A479"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_08"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_08");
                            // Recompute after removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_08";
                    _TheDeputyHelixLowLevel_08 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 09, using resource A480.
        /// </summary>
        public bool TheDeputyHelixLowLevel_09
        {
            get { return _TheDeputyHelixLowLevel_09; }
            set
            {
                if (_TheDeputyHelixLowLevel_09 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_09"))
                        {
                            // Stores the A480 text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_09", Application.Current.FindResource("A480").ToString());
                            // Host flag set and notification sent with A480.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A480"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_09"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_09");
                            // Host flag recomputed on clear.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_09";
                    _TheDeputyHelixLowLevel_09 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 10, using resource A481.
        /// </summary>
        public bool TheDeputyHelixLowLevel_10
        {
            get { return _TheDeputyHelixLowLevel_10; }
            set
            {
                if (_TheDeputyHelixLowLevel_10 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_10"))
                        {
                            // Stores the A481 text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_10", Application.Current.FindResource("A481").ToString());
                            // Reports scale "1" with A481.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A481"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_10"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_10");
                            // Recompute after removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_10";
                    _TheDeputyHelixLowLevel_10 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 11, using resource A482.
        /// </summary>
        public bool TheDeputyHelixLowLevel_11
        {
            get { return _TheDeputyHelixLowLevel_11; }
            set
            {
                if (_TheDeputyHelixLowLevel_11 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_11"))
                        {
                            // Stores the A482 text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_11", Application.Current.FindResource("A482").ToString());
                            // Reports scale "1" with A482.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A482"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_11"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_11");
                            // Host flag recomputed.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_11";
                    _TheDeputyHelixLowLevel_11 = value;
                }
            }
        }

        /// <summary>
        /// Low-level alarm 12, the last of the helix series, using A483. As a check: A472 + (12 −
        /// 1) = A483.
        /// </summary>
        public bool TheDeputyHelixLowLevel_12
        {
            get { return _TheDeputyHelixLowLevel_12; }
            set
            {
                if (_TheDeputyHelixLowLevel_12 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_12"))
                        {
                            // Stores the A483 text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixLowLevel_12", Application.Current.FindResource("A483").ToString());
                            // Reports scale "1" with A483.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A483"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixLowLevel_12"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixLowLevel_12");
                            // Host flag recomputed after removal.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixLowLevel_12";
                    _TheDeputyHelixLowLevel_12 = value;
                }
            }
        }

        /// <summary>
        /// Main inverter overload. It uses A416, outside the A469–A483 helix run, but it still
        /// drives the host scale flag and reports "1".
        /// </summary>
        public bool TheMainInverterOverload
        {
            get { return _TheMainInverterOverload; }
            set
            {
                if (_TheMainInverterOverload != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainInverterOverload"))
                        {
                            // Stores the A416 text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainInverterOverload", Application.Current.FindResource("A416").ToString());
                            // Sets the host flag and notifies with "1" and A416, the same as the
                            // helix alarms.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("1", "A416"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainInverterOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainInverterOverload");
                            // Recomputed from HostScaleAlarmPrefixes, like the helix alarms.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }
                    // Records this alarm's name as the latest change.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainInverterOverload";
                    _TheMainInverterOverload = value;
                }
            }
        }

        /// <summary>
        /// Deputy inverter overload, using A417. It is one of only two alarms here that write
        /// DeputyRealTimeValue.ScaleAlarm instead of the host flag, and it reports scale "2".
        /// </summary>
        public bool TheDeputyInverterOverload
        {
            get { return _TheDeputyInverterOverload; }
            set
            {
                if (_TheDeputyInverterOverload != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyInverterOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyInverterOverload", Application.Current.FindResource("A417").ToString());
                            // Raising this alarm changes the deputy flag and leaves
                            // HostRealTimeValue.ScaleAlarm untouched.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                            {
                                // Scale identifier "2" together with resource key A417.
                                AddMachineAlarm("2", "A417");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyInverterOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyInverterOverload");
                            // Clearing resets the deputy scale flag unless another alarm that
                            // raises it is still listed.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    // Written on both raise and clear.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyInverterOverload";
                    // Backing field assigned last.
                    _TheDeputyInverterOverload = value;
                }
            }
        }

        /// <summary>
        /// Dust extraction (absorption) system fault, resource key A418. It sets the deputy scale
        /// flag but reports identifier "0" to AddMachineAlarm, so listeners receive a different scale
        /// identifier from the flag that is changed.
        /// </summary>
        public bool AbsorptionSystemAbnormal
        {
            // Returns the last accepted value, which may differ from whether the
            // AbsorptionSystemAbnormal key is listed.
            get { return _AbsorptionSystemAbnormal; }
            set
            {
                // Unchanged writes return without side effects.
                if (_AbsorptionSystemAbnormal != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("AbsorptionSystemAbnormal"))
                        {
                            // Stores the A418 text under the key AbsorptionSystemAbnormal.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("AbsorptionSystemAbnormal", Application.Current.FindResource("A418").ToString());
                            // AddMachineAlarm gets "0" here, unlike the "1" or "2" used by the other alarms.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true; if (AddMachineAlarm != null) { AddMachineAlarm("0", "A418"); };
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("AbsorptionSystemAbnormal"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("AbsorptionSystemAbnormal");
                            // Recomputed with DeputyScaleAlarmPrefixes, the same as the deputy
                            // inverter alarm, so both share one deputy flag.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    // Like every setter here, the name is recorded on both raise and clear.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "AbsorptionSystemAbnormal";
                    // The field is updated after the deputy flag and the collection have been
                    // changed.
                    _AbsorptionSystemAbnormal = value;
                }
            }
        }

    }
}
