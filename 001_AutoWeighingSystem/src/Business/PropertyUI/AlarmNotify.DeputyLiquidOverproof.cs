/*
 * Turns boolean overproof signals for deputy stations 4 to 12 and liquid stations 1 to 10 into
 * entries of the shared RealTimeValue.MachineAlarm.ImportantAlarm collection. Each entry is keyed
 * by the property's own name and holds text looked up in WPF application resources. A setter acts
 * only when its value changes: a rising edge lists the entry and notifies AddMachineAlarm
 * subscribers with a group and a resource key, and a falling edge removes it. Each group then
 * updates its own ScaleAlarm flag, on DeputyRealTimeValue or LiquidRealTimeValue, by a direct
 * write or through HasAlarmWithPrefix. Every change records its key in ImportantMassage, and the
 * backing field is written last.
 */
using System.Collections.Generic;
using System.ComponentModel;
using AutoWeighingSystem.Business.Common.SystemClass;
using System.Windows;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 通知分媒体机报警
    /// </summary>
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region 分媒体报警

        #region 误差分媒体
        /// <summary>
        /// Deputy stations NO_4 to NO_12 follow one pattern: a rising edge adds the entry keyed by
        /// the property name with the text of resources A132 to A140 in order, raises AddMachineAlarm with
        /// group "2" and sets the deputy ScaleAlarm. A falling edge removes the entry and clears
        /// ScaleAlarm unless another deputy station is still listed. Keep key, resource and group
        /// in step when adding a station.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_4
        {
            // The getter reports the last value the setter accepted, not whether the key is
            // currently in ImportantAlarm, so the two can disagree if the collection is changed by
            // any other code path.
            get { return _DeputyMeteringOverproof_NO_4; }
            set
            {
                // Writing the value already held does nothing at all, not even the
                // ImportantMassage write below. For example, a second write of true leaves the
                // collection, AddMachineAlarm subscribers, ScaleAlarm and ImportantMassage
                // untouched, so the same signal can be written repeatedly without repeating the
                // alarm.
                if (_DeputyMeteringOverproof_NO_4 != value)
                {

                    // Because equal values were filtered out above, this branch is always the
                    // false-to-true transition and the else branch is always the true-to-false
                    // transition.
                    if (value == true)
                    {
                        // Add is reached only when the key is absent. A second rising edge for a
                        // key already present therefore neither adds a duplicate nor raises AddMachineAlarm
                        // again.
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_4"))
                        {
                            // The text is looked up before Add runs. If the resource key is
                            // missing (Application.FindResource throws then) or
                            // Application.Current is null, ImportantAlarm stays unchanged, the
                            // backing field stays false, and the next write of true tries again.
                            // The stored value is a string taken now, so a later change to the
                            // A132 resource does not alter an entry already listed.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_4", Application.Current.FindResource("A132").ToString());
                            // With no subscriber attached the call is skipped, but the entry is
                            // still listed and ScaleAlarm is still set, so the alarm is recorded
                            // even when nobody is notified.
                            if (AddMachineAlarm != null)
                            {
                                // Subscribers get the group "2" and the resource key "A132"
                                // itself, not the resolved text stored in ImportantAlarm. The key
                                // passed here must stay identical to the one given to FindResource
                                // above.
                                AddMachineAlarm("2", "A132");
                            }
                            // ScaleAlarm is one flag shared by all deputy stations. It stays set
                            // while any deputy station is still listed.
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        // A falling edge whose key is not listed leaves ImportantAlarm and
                        // ScaleAlarm as they were; only ImportantMassage and the backing field
                        // change.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_4"))
                        {
                            // The key removed here must match the key added on the rising edge
                            // character for character; a mismatch would leave the rising-edge
                            // entry listed after the signal clears.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_4");
                            // ScaleAlarm is recomputed only when this station's entry was actually
                            // removed, and stays set while another deputy station is listed.
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    // ImportantMassage is written on both edges, even when the collection did not
                    // change, so it names the station whose signal changed most recently rather
                    // than one that is still alarming. After NO_4 goes false it still reads
                    // "DeputyMeteringOverproof_NO_4" although that entry is gone.
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_4";
                    // The backing field is written last, so an exception in any earlier step
                    // leaves the old value, and the change check above lets the same write through
                    // again.
                    _DeputyMeteringOverproof_NO_4 = value;
                  
                }
            }
        }



        /// <summary>
        /// Deputy station 5 uses resource A133, following the numbering A(128 + station): 128 + 5 =
        /// 133. Trace with NO_4 already listed: a rising edge here adds a second entry, raises
        /// AddMachineAlarm("2", "A133") and writes ScaleAlarm true again although it already was
        /// true.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_5
        {
            get { return _DeputyMeteringOverproof_NO_5; }
            set
            {
                if (_DeputyMeteringOverproof_NO_5 != value)
                {
                    if (value == true)
                    {
                        // Deputy stations touch the collection, the notification and ScaleAlarm
                        // only inside this guard. A rising edge for a key that is already listed
                        // therefore changes nothing but ImportantMassage and the backing field.
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_5", Application.Current.FindResource("A133").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A133");
                            }
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_5");
                             // The flag is recomputed after Remove, so HasAlarmWithPrefix sees the
                             // collection without this entry. It gets whatever that check returns
                             // for DeputyScaleAlarmPrefixes over the remaining entries, for
                             // instance the NO_4 entry when NO_5 clears while both are listed.
                             RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_5";
                    _DeputyMeteringOverproof_NO_5 = value;
                  
                }
            }
        }


        /// <summary>
        /// Deputy station 6 uses key DeputyMeteringOverproof_NO_6, resource A134 (128 + 6) and
        /// group "2". The steps run in the same order as for NO_4, and that order matters: text
        /// lookup, Add, notification, flag, ImportantMassage, then the backing field.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_6
        {
            get { return _DeputyMeteringOverproof_NO_6; }
            set
            {
                if (_DeputyMeteringOverproof_NO_6 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_6", Application.Current.FindResource("A134").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A134");
                            }
                            // This write sits inside the ContainsKey guard, so it happens only
                            // together with a successful Add. A rising edge on an already listed
                            // key leaves the deputy ScaleAlarm at whatever value it had.
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_6");
                             // Recomputing here instead of writing false matters when several
                             // deputy stations alarm at once. Clearing NO_6 while NO_7 is listed
                             // leaves the shared flag to HasAlarmWithPrefix rather than setting it
                             // to false directly.
                             RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    // As for every station, the key recorded here is the property name; it is
                    // written whether this transition added, removed or left the entry alone.
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_6";
                    _DeputyMeteringOverproof_NO_6 = value;
                  
                }
            }
        }



        /// <summary>
        /// Deputy station 7 maps to resource A135 (128 + 7) with group "2". The key literal appears
        /// five times below, and all five must equal the property name.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_7
        {
            get { return _DeputyMeteringOverproof_NO_7; }
            set
            {
                if (_DeputyMeteringOverproof_NO_7 != value)
                {


                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_7"))
                        {
                            // Because ContainsKey, Add and Remove use the same key, toggling NO_7
                            // true, false, true never produces a second entry. The false step
                            // removes the entry, and the second true adds it again and notifies
                            // subscribers again.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_7", Application.Current.FindResource("A135").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A135");
                            }
                             RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_7");
                             RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_7";
                    _DeputyMeteringOverproof_NO_7 = value;
                  
                }
            }
        }



        /// <summary>
        /// Deputy station 8 maps to resource A136 (128 + 8) with group "2".
        /// </summary>
        public bool DeputyMeteringOverproof_NO_8
        {
            get { return _DeputyMeteringOverproof_NO_8; }
            set
            {
                if (_DeputyMeteringOverproof_NO_8 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_8", Application.Current.FindResource("A136").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // If a subscriber throws here, the entry stays listed but
                                // ScaleAlarm is not yet set and the backing field is still false.
                                // A retried write of true then finds the key present and skips
                                // both the notification and the flag.
                                AddMachineAlarm("2", "A136");
                            }
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_8");
                            // The recompute runs only when this entry was actually listed, so
                            // clearing NO_8 after its key was removed elsewhere leaves the deputy
                            // flag as it was.
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_8";
                    _DeputyMeteringOverproof_NO_8 = value;
                 
                }
            }
        }



        /// <summary>
        /// Deputy station 9 maps to resource A137 (128 + 9) with group "2" and follows the same
        /// rising and falling steps as NO_4.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_9
        {
            get { return _DeputyMeteringOverproof_NO_9; }
            set
            {
                if (_DeputyMeteringOverproof_NO_9 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_9"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_9", Application.Current.FindResource("A137").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A137");
                            }
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        // The presence check keeps Remove and the flag recompute tied together, so
                        // the flag is recomputed only when a deputy entry really left the
                        // collection.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_9"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_9");
                           RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_9";
                    _DeputyMeteringOverproof_NO_9 = value;
                 
                }
            }
        }



        /// <summary>
        /// Deputy station 10 maps to resource A138 (128 + 10) with group "2". If only NO_10 is
        /// listed, clearing it removes the entry, and ScaleAlarm becomes the result of
        /// HasAlarmWithPrefix over a collection with none of this file's deputy keys.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_10
        {
            get { return _DeputyMeteringOverproof_NO_10; }
            set
            {
                if (_DeputyMeteringOverproof_NO_10 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_10", Application.Current.FindResource("A138").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A138");
                            }
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_10");
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }

                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_10";
                    _DeputyMeteringOverproof_NO_10 = value;
                  
                }
            }
        }



        /// <summary>
        /// Deputy station 11 maps to resource A139 (128 + 11) with group "2".
        /// </summary>
        public bool DeputyMeteringOverproof_NO_11
        {
            get { return _DeputyMeteringOverproof_NO_11; }
            set
            {
                if (_DeputyMeteringOverproof_NO_11 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_11", Application.Current.FindResource("A139").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A139");
                            }
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_11");
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_11";
                    _DeputyMeteringOverproof_NO_11 = value;

                }
            }
        }

        /// <summary>
        /// Deputy station 12 is the last of this group and maps to resource A140 (128 + 12) with
        /// group "2". A further deputy station would need its own backing field, key literal,
        /// resource key and group in the same pattern.
        /// </summary>
        public bool DeputyMeteringOverproof_NO_12
        {
            get { return _DeputyMeteringOverproof_NO_12; }
            set
            {
                if (_DeputyMeteringOverproof_NO_12 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_12"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMeteringOverproof_NO_12", Application.Current.FindResource("A140").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("2", "A140");
                            }
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = true;
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMeteringOverproof_NO_12"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMeteringOverproof_NO_12");
                            RealTimeValue.DeputyRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(DeputyScaleAlarmPrefixes);
                        }

                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMeteringOverproof_NO_12";
                    _DeputyMeteringOverproof_NO_12 = value;

                }
            }
        }
        #endregion

        #region  液体称重误差
        /// <summary>
        /// Liquid stations NO_1 to NO_10 use resources A162 to A171 in order and raise AddMachineAlarm with
        /// group "3". Unlike the deputy stations, they write the liquid ScaleAlarm on every
        /// transition, whether or not the list changed.
        /// </summary>
        public bool LiquidMeteringOverproof_NO_1
        {
            // Liquid station 1 pairs key LiquidMeteringOverproof_NO_1 with resource A162,
            // following the numbering A(161 + station): 161 + 1 = 162, up to 161 + 10 = 171 for
            // NO_10.
            get { return _LiquidMeteringOverproof_NO_1; }
            set
            {
                // As with the deputy stations, a repeated write of the same value is ignored,
                // including the ScaleAlarm recompute, so these setters refresh the liquid flag
                // only on an actual change of one of the ten properties.
                if (_LiquidMeteringOverproof_NO_1 != value)
                {
                    if (value == true)
                    {
                        // The guard stops a rising edge for an already listed key from adding or
                        // notifying a second time. Unlike the deputy stations, it does not skip
                        // the flag update, which runs after the branch either way.
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_1", Application.Current.FindResource("A162").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // Liquid stations notify with group "3" and pass the resource key,
                                // here "A162", rather than the text stored in the collection.
                                AddMachineAlarm("3", "A162");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_1"))
                        {
                            // A falling edge on an unlisted key removes nothing, but the flag
                            // below is still recomputed from the current collection.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_1");
                        }
                    }
                    // The shared liquid flag stays set while any liquid station is listed.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    // ImportantMassage gets the key on both edges, after ScaleAlarm has been
                    // recomputed.
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_1";
                    // Written last, so a failed lookup or a subscriber exception earlier leaves
                    // the old value, and the next identical write is not filtered out.
                    _LiquidMeteringOverproof_NO_1 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 2 maps to resource A163 (161 + 2) with group "3". Trace with NO_1 already
        /// listed: a rising edge here adds a second entry and notifies with ("3", "A163"), and the
        /// recompute then runs over both entries.
        /// </summary>
        public bool LiquidMeteringOverproof_NO_2
        {
            get { return _LiquidMeteringOverproof_NO_2; }
            set
            {
                if (_LiquidMeteringOverproof_NO_2 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_2", Application.Current.FindResource("A163").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A163");
                            }
                        }

                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_2");
                        }
                    }
                    // The recompute must follow the Add or Remove above. If it ran first, the flag
                    // would reflect the collection as it was before this transition, for example
                    // still counting NO_2 right after its removal.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_2";
                    _LiquidMeteringOverproof_NO_2 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 3 maps to resource A164 (161 + 3) with group "3".
        /// </summary>
        public bool LiquidMeteringOverproof_NO_3
        {
            get { return _LiquidMeteringOverproof_NO_3; }
            set
            {
                if (_LiquidMeteringOverproof_NO_3 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_3"))
                        {
                            // The text is resolved before Add, so a lookup failure adds nothing.
                            // The exception also skips the flag recompute and the backing-field
                            // write, which leaves ScaleAlarm and the field unchanged.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_3", Application.Current.FindResource("A164").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A164");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_3");
                        }
                    }
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_3";
                    _LiquidMeteringOverproof_NO_3 = value;
                  
                }
            }
        }



        /// <summary>
        /// Liquid station 4 maps to resource A165 (161 + 4) with group "3". Deputy and liquid
        /// entries share one ImportantAlarm collection, and each group passes HasAlarmWithPrefix
        /// its own prefix list.
        /// </summary>
        public bool LiquidMeteringOverproof_NO_4
        {
            get { return _LiquidMeteringOverproof_NO_4; }
            set
            {
                if (_LiquidMeteringOverproof_NO_4 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_4", Application.Current.FindResource("A165").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A165");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_4");
                        }
                    }
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_4";
                    _LiquidMeteringOverproof_NO_4 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 5 maps to resource A166 (161 + 5) with group "3". Toggling true, false,
        /// true adds, removes and re-adds the entry, notifies subscribers on both rising edges and
        /// recomputes the flag three times.
        /// </summary>
        public bool LiquidMeteringOverproof_NO_5
        {
            get { return _LiquidMeteringOverproof_NO_5; }
            set
            {
                if (_LiquidMeteringOverproof_NO_5 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_5", Application.Current.FindResource("A166").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A166");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_5");
                        }
                    }
                    // Here the recompute also runs on a rising edge whose key was already listed,
                    // so the liquid flag is refreshed even though the collection did not change.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_5";
                    _LiquidMeteringOverproof_NO_5 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 6 maps to resource A167 (161 + 6) with group "3".
        /// </summary>
        public bool LiquidMeteringOverproof_NO_6
        {
            get { return _LiquidMeteringOverproof_NO_6; }
            set
            {
                if (_LiquidMeteringOverproof_NO_6 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_6", Application.Current.FindResource("A167").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A167");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_6");
                        }
                    }
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_6";
                    _LiquidMeteringOverproof_NO_6 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 7 maps to resource A168 (161 + 7) with group "3".
        /// </summary>
        public bool LiquidMeteringOverproof_NO_7
        {
            get { return _LiquidMeteringOverproof_NO_7; }
            set
            {
                if (_LiquidMeteringOverproof_NO_7 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_7", Application.Current.FindResource("A168").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A168");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_7");
                        }
                    }
                    // The flag is written before ImportantMassage and the backing field, so by the
                    // time the key is recorded, the liquid ScaleAlarm already reflects this
                    // transition.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_7";
                    _LiquidMeteringOverproof_NO_7 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 8 maps to resource A169 (161 + 8) with group "3". Its key literal appears
        /// five times below and must match the property name in each.
        /// </summary>
        public bool LiquidMeteringOverproof_NO_8
        {
            get { return _LiquidMeteringOverproof_NO_8; }
            set
            {
                if (_LiquidMeteringOverproof_NO_8 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_8", Application.Current.FindResource("A169").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A169");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_8");
                        }
                    }
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_8";
                    _LiquidMeteringOverproof_NO_8 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 9 maps to resource A170 (161 + 9) with group "3".
        /// </summary>
        public bool LiquidMeteringOverproof_NO_9
        {
            get { return _LiquidMeteringOverproof_NO_9; }
            set
            {
                if (_LiquidMeteringOverproof_NO_9 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_9"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_9", Application.Current.FindResource("A170").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A170");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_9"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_9");
                        }
                    }
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_9";
                    _LiquidMeteringOverproof_NO_9 = value;
                  
                 
                }
            }
        }



        /// <summary>
        /// Liquid station 10, the last of this group, maps to resource A171 (161 + 10) with group
        /// "3".
        /// </summary>
        public bool LiquidMeteringOverproof_NO_10
        {
            get { return _LiquidMeteringOverproof_NO_10; }
            set
            {
                if (_LiquidMeteringOverproof_NO_10 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_10", Application.Current.FindResource("A171").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A171");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_10"))
                        {
                            // Even when NO_10 is the only liquid entry, removing it does not write
                            // false directly; the flag takes whatever the recompute that follows
                            // returns.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_10");
                        }
                    }
                    // As with the other liquid stations, ScaleAlarm here stays set while any
                    // liquid station is listed.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    // As in every setter here, ImportantMassage keeps naming this station after
                    // its entry has been cleared.
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_10";
                    _LiquidMeteringOverproof_NO_10 = value;
                  
                }
            }
        }
        #endregion

        #endregion
    }
}
