/*
 * Turns single alarm bits for a main scale and a deputy scale into entries in a shared alarm list.
 * Each boolean setter acts only when its value really changes. On a rising edge it stores a
 * localized message under the property's own name in
 * SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm, sets that scale's ScaleAlarm and reports
 * a scale code and resource key through AddMachineAlarm. On a falling edge it removes the entry
 * and recomputes ScaleAlarm with HasAlarmWithPrefix. Main properties use HostRealTimeValue and
 * code "1", and deputy ones use DeputyRealTimeValue and code "2".
 */
using System.ComponentModel;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region 不可人工恢复的异常
        /// <summary>
        /// Each property in this region follows the same pattern. A rising edge adds a keyed
        /// message to the shared ImportantAlarm dictionary, raises the owning scale's alarm flag
        /// and calls AddMachineAlarm. A falling edge removes the entry and lowers the flag once no alarm that
        /// raises it is listed. The dictionary key is always the property's own name.
        /// </summary>
        public bool TheDeputyFanPressureOverload_03
        {
            // The getter returns the last value the setter stored, not whether the key is in
            // ImportantAlarm. The two can differ when other code adds or removes the same key.
            get { return this._TheDeputyFanPressureOverload_03; }
            set
            {
                // Only a real change of state does any work, so a polling loop can assign the same
                // bit again and again without touching the alarm list or calling AddMachineAlarm repeatedly.
                if (this._TheDeputyFanPressureOverload_03 != value)
                {
                    if (value)
                    {
                        // The key may already be present if another path added it. In that case
                        // this branch does nothing at all: no flag is set and AddMachineAlarm is not called,
                        // so each key is announced once.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanPressureOverload_03"))
                        {
                            // FindResource is evaluated before Add runs. If the resource key is
                            // missing, WPF throws before anything has changed, so the list, the
                            // scale flag, ImportantMassage and the backing field all keep their
                            // old values, and the next assignment of true tries again.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyFanPressureOverload_03", Application.Current.FindResource("A411").ToString());
                            // On a rising edge the deputy flag is set straight to true and not
                            // recomputed, because this alarm has just been listed.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                            // The null check means that with no handler attached the alarm is
                            // still listed and flagged; only the report is skipped. The handler
                            // receives the resource key A411, not the resolved message text that
                            // went into the dictionary.
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("2", "A411");
                        }
                    }
                    else
                    {
                        // If the key is already gone, for example because other code removed it,
                        // the falling edge changes neither ImportantAlarm nor
                        // DeputyRealTimeValue.ScaleAlarm. Removal goes by key alone, so the entry
                        // is taken out whichever path added it.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyFanPressureOverload_03"))
                        {
                            // The removal must come before the flag is recomputed just below, so
                            // that HasAlarmWithPrefix no longer finds this entry when it decides
                            // the deputy flag.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyFanPressureOverload_03");
                            // On clearing, AddMachineAlarm is not called; only the dictionary entry and the
                            // scale flag change.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }

                    // ImportantMassage is written on both edges, and also when the dictionary
                    // branch did nothing. It therefore names the property that changed last, not
                    // the last alarm raised. For example, raising TheMainSpiralMotorOverload and
                    // then clearing TheDeputyStirMotorOverload leaves it as
                    // "TheDeputyStirMotorOverload".
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyFanPressureOverload_03";
                    // The backing field is stored last. Code run from the AddMachineAlarm handler
                    // that reads this property therefore still sees the previous value.
                    this._TheDeputyFanPressureOverload_03 = value;
                }
            }
        }

        /// <summary>
        /// Main scale spiral motor overload, using resource A412. It flags HostRealTimeValue and
        /// passes "1" to AddMachineAlarm.
        /// </summary>
        public bool TheMainSpiralMotorOverload
        {
            get { return this._TheMainSpiralMotorOverload; }
            set
            {
                // The change test compares against the backing field. While that field holds
                // false, assigning false does nothing at all, so the alarm list and flags are not
                // touched.
                if (this._TheMainSpiralMotorOverload != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainSpiralMotorOverload"))
                        {
                            // The message text is resolved from the application resources at the
                            // moment of the rising edge. The stored string does not follow a later
                            // change of that resource until the alarm is cleared and raised again.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainSpiralMotorOverload", Application.Current.FindResource("A412").ToString());
                            // Only HostRealTimeValue is written here. The main and deputy flags
                            // are kept apart purely by which properties write them, so a main
                            // alarm never raises DeputyRealTimeValue.ScaleAlarm.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A412");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainSpiralMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainSpiralMotorOverload");
                            // The rising edge sets the flag to true unconditionally. The falling
                            // edge instead assigns whatever HasAlarmWithPrefix reports for
                            // HostScaleAlarmPrefixes, so the main flag can remain true after this
                            // entry is gone.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainSpiralMotorOverload";
                    this._TheMainSpiralMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// Main scale stir motor overload, using resource A413 and AddMachineAlarm code "1".
        /// </summary>
        public bool TheMainStirMotorOverload
        {
            get { return this._TheMainStirMotorOverload; }
            set
            {
                // Assigning true twice in a row adds the entry and calls AddMachineAlarm only on
                // the first assignment. The second is stopped here because the field already holds
                // true.
                if (this._TheMainStirMotorOverload != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainStirMotorOverload"))
                        {
                            // The five overload properties each use their own resource key: deputy
                            // fan A411, main spiral A412, main stir A413, deputy spiral A414 and
                            // deputy stir A415. The same key is passed on to AddMachineAlarm.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainStirMotorOverload", Application.Current.FindResource("A413").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A413");
                        }
                    }
                    else
                    {
                        // A false assignment that finds the field true but no key listed still
                        // goes on to update ImportantMassage and the field below.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainStirMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainStirMotorOverload");
                            // Clearing this entry lowers the main scale flag only when no other
                            // main scale key remains in ImportantAlarm.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainStirMotorOverload";
                    this._TheMainStirMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// Deputy scale spiral motor overload, using resource A414. It flags DeputyRealTimeValue
        /// and passes "2" to AddMachineAlarm.
        /// </summary>
        public bool TheDeputySpiralMotorOverload
        {
            get { return this._TheDeputySpiralMotorOverload; }
            set
            {
                if (this._TheDeputySpiralMotorOverload != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputySpiralMotorOverload"))
                        {
                            // Add is reached only after ContainsKey has reported the key absent,
                            // so this setter never adds a key that is already listed.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputySpiralMotorOverload", Application.Current.FindResource("A414").ToString());
                            // This is the second deputy property; like
                            // TheDeputyFanPressureOverload_03, it writes DeputyRealTimeValue and
                            // not HostRealTimeValue.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("2", "A414");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputySpiralMotorOverload"))
                        {
                            // Suppose TheDeputySpiralMotorOverload and TheDeputyStirMotorOverload
                            // are both listed. Clearing the spiral removes only its own key, and
                            // the deputy flag then takes the value HasAlarmWithPrefix gives with
                            // the stir entry still present.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputySpiralMotorOverload");
                            // The deputy flag stays up while another deputy alarm is listed.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputySpiralMotorOverload";
                    this._TheDeputySpiralMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// Deputy scale stir motor overload, using resource A415 and AddMachineAlarm code "2".
        /// </summary>
        public bool TheDeputyStirMotorOverload
        {
            get { return this._TheDeputyStirMotorOverload; }
            set
            {
                if (this._TheDeputyStirMotorOverload != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyStirMotorOverload"))
                        {
                            // This is the last of the deputy properties in this file. It passes
                            // code "2" with A415, so a handler can tell it from the main overloads
                            // by the first argument alone.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyStirMotorOverload", Application.Current.FindResource("A415").ToString());
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("2", "A415");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyStirMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyStirMotorOverload");
                            // As in the other deputy setters, the flag is recomputed only after
                            // this key's Remove has completed.
                            SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }

                    // Even when the key was already listed on the rising edge and nothing was
                    // added, this line still runs, so ImportantMassage changes without any
                    // AddMachineAlarm call.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyStirMotorOverload";
                    this._TheDeputyStirMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// Twelve main helix high-level properties follow, suffixed _01 to _12. Suffix n uses
        /// resource key A(419 + n): _01 gives A420, _05 gives A424 and _12 gives A431. All of them
        /// pass code "1" and set the main scale flag.
        /// </summary>
        public bool TheMainHelixHighLevel_01
        {
            get { return this._TheMainHelixHighLevel_01; }
            set
            {
                if (this._TheMainHelixHighLevel_01 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_01"))
                        {
                            // The two-digit suffix is part of the dictionary key. Each of the
                            // twelve high-level alarms therefore has its own entry, and they can
                            // be listed at the same time without one hiding another.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_01", Application.Current.FindResource("A420").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A420");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_01"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_01");
                            // With several helix levels raised, clearing _01 removes only its key.
                            // The main flag is then decided by HasAlarmWithPrefix over the entries
                            // that remain.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_01";
                    this._TheMainHelixHighLevel_01 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _02 uses A421 (419 + 2), for both the stored message and the AddMachineAlarm
        /// call.
        /// </summary>
        public bool TheMainHelixHighLevel_02
        {
            get { return this._TheMainHelixHighLevel_02; }
            set
            {
                if (this._TheMainHelixHighLevel_02 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_02"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_02", Application.Current.FindResource("A421").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            // The resource key passed to AddMachineAlarm must match the one used
                            // for FindResource two lines above. Otherwise the report and the
                            // listed message would refer to different texts.
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A421");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_02"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_02");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_02";
                    this._TheMainHelixHighLevel_02 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _03 uses A422 (419 + 3).
        /// </summary>
        public bool TheMainHelixHighLevel_03
        {
            get { return this._TheMainHelixHighLevel_03; }
            set
            {
                if (this._TheMainHelixHighLevel_03 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_03"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_03", Application.Current.FindResource("A422").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A422");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_03"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_03");
                            // For example, with _03 and _07 both listed, clearing _03 leaves the
                            // _07 entry in place, and the main flag is recomputed with that entry
                            // still visible to HasAlarmWithPrefix.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_03";
                    this._TheMainHelixHighLevel_03 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _04 uses A423 (419 + 4).
        /// </summary>
        public bool TheMainHelixHighLevel_04
        {
            get { return this._TheMainHelixHighLevel_04; }
            set
            {
                if (this._TheMainHelixHighLevel_04 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_04"))
                        {
                            // Suppose the key was put into the list by other code while this field
                            // was false. Assigning true then skips this Add, the flag and the
                            // AddMachineAlarm call, but still sets the field to true.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_04", Application.Current.FindResource("A423").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A423");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_04"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_04");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_04";
                    this._TheMainHelixHighLevel_04 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _05 uses A424 (419 + 5).
        /// </summary>
        public bool TheMainHelixHighLevel_05
        {
            get { return this._TheMainHelixHighLevel_05; }
            set
            {
                if (this._TheMainHelixHighLevel_05 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_05"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_05", Application.Current.FindResource("A424").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A424");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_05"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_05");
                            // Assigning true, then false, then true adds the key again and calls
                            // AddMachineAlarm a second time, because the falling edge removed the
                            // entry in between.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_05";
                    this._TheMainHelixHighLevel_05 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _06 uses A425 (419 + 6).
        /// </summary>
        public bool TheMainHelixHighLevel_06
        {
            get { return this._TheMainHelixHighLevel_06; }
            set
            {
                if (this._TheMainHelixHighLevel_06 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_06"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_06", Application.Current.FindResource("A425").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A425");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_06"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_06");
                            // If this is the only main entry left, this assignment is what can
                            // turn HostRealTimeValue.ScaleAlarm back off; the rising edges never
                            // lower it.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_06";
                    this._TheMainHelixHighLevel_06 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _07 uses A426 (419 + 7).
        /// </summary>
        public bool TheMainHelixHighLevel_07
        {
            get { return this._TheMainHelixHighLevel_07; }
            set
            {
                if (this._TheMainHelixHighLevel_07 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_07"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_07", Application.Current.FindResource("A426").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A426");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_07"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_07");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_07";
                    this._TheMainHelixHighLevel_07 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _08 uses A427 (419 + 8).
        /// </summary>
        public bool TheMainHelixHighLevel_08
        {
            get { return this._TheMainHelixHighLevel_08; }
            set
            {
                if (this._TheMainHelixHighLevel_08 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_08"))
                        {
                            // The dictionary value is the resolved text, while the key stays the
                            // property name. Lookups and removal go by name, not by the message
                            // shown.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_08", Application.Current.FindResource("A427").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A427");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_08"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_08");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_08";
                    this._TheMainHelixHighLevel_08 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _09 uses A428 (419 + 9).
        /// </summary>
        public bool TheMainHelixHighLevel_09
        {
            get { return this._TheMainHelixHighLevel_09; }
            set
            {
                if (this._TheMainHelixHighLevel_09 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_09"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_09", Application.Current.FindResource("A428").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A428");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_09"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_09");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_09";
                    this._TheMainHelixHighLevel_09 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _10 uses A429 (419 + 10).
        /// </summary>
        public bool TheMainHelixHighLevel_10
        {
            get { return this._TheMainHelixHighLevel_10; }
            set
            {
                if (this._TheMainHelixHighLevel_10 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_10"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_10", Application.Current.FindResource("A429").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A429");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_10"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_10");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_10";
                    this._TheMainHelixHighLevel_10 = value;
                }
            }
        }

        public bool TheMainHelixHighLevel_11
        {
            get { return this._TheMainHelixHighLevel_11; }
            set
            {
                if (this._TheMainHelixHighLevel_11 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_11"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_11", Application.Current.FindResource("A430").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A430");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_11"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_11");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_11";
                    this._TheMainHelixHighLevel_11 = value;
                }
            }
        }

        /// <summary>
        /// Suffix _12 uses A431 (419 + 12), the last of the high-level keys.
        /// </summary>
        public bool TheMainHelixHighLevel_12
        {
            get { return this._TheMainHelixHighLevel_12; }
            set
            {
                if (this._TheMainHelixHighLevel_12 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_12"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixHighLevel_12", Application.Current.FindResource("A431").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A431");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixHighLevel_12"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixHighLevel_12");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    // After this line, ImportantMassage holds "TheMainHelixHighLevel_12" whether
                    // the alarm was just raised or cleared.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixHighLevel_12";
                    this._TheMainHelixHighLevel_12 = value;
                }
            }
        }

        /// <summary>
        /// The two low-level properties continue the numbering after the high-level ones: _01 uses
        /// A432 and _02 uses A433. They raise and clear the same main scale flag through the same
        /// HostScaleAlarmPrefixes check.
        /// </summary>
        public bool TheMainHelixLowLevel_01
        {
            get { return this._TheMainHelixLowLevel_01; }
            set
            {
                if (this._TheMainHelixLowLevel_01 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_01"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_01", Application.Current.FindResource("A432").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A432");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_01"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_01");
                            // Clearing a low-level entry can leave the main flag true while any
                            // high-level or overload entry for the main scale that
                            // HasAlarmWithPrefix recognizes is still listed.
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_01";
                    this._TheMainHelixLowLevel_01 = value;
                }
            }
        }

        /// <summary>
        /// This is the last property in the region. It uses A433 and code "1" and follows the same
        /// rising-edge and falling-edge steps as the properties above it.
        /// </summary>
        public bool TheMainHelixLowLevel_02
        {
            get { return this._TheMainHelixLowLevel_02; }
            set
            {
                if (this._TheMainHelixLowLevel_02 != value)
                {
                    if (value)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_02"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_02", Application.Current.FindResource("A433").ToString());
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                            if (AddMachineAlarm != null)
                                AddMachineAlarm("1", "A433");
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_02"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_02");
                            SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
                        }
                    }

                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_02";
                    // As everywhere in this file, the field is updated only after the list, the
                    // flag and ImportantMassage. An exception thrown by any earlier step leaves
                    // the property at its old value.
                    this._TheMainHelixLowLevel_02 = value;
                }
            }
        }
        #endregion
    }
}
