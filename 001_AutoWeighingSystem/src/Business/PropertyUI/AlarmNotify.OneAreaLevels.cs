/*
 * Mirrors twenty-one boolean alarm flags into the shared alarm state in
 * RealTimeValue.MachineAlarm: two LiquidMeteringOverproof flags, twelve OneAreaLowDataLevel flags
 * and seven OneAreaLiquidLowDataLevel flags. Each setter acts only when the value changes. On a
 * rise it adds an ImportantAlarm entry keyed by the property's own name, with text looked up from
 * a WPF resource by an A-numbered key, and calls AddMachineAlarm with a category and that same
 * resource key. On a fall it removes the entry. Either way it then writes the property name into
 * ImportantMassage and stores the new value last. The two metering flags also recompute
 * LiquidRealTimeValue.ScaleAlarm with HasAlarmWithPrefix, and that call has to come after the Add
 * or Remove so it sees the updated table.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region //液体计量超差
        /// <summary>
        /// The ImportantAlarm key and the ImportantMassage value for this flag are both the literal
        /// "LiquidMeteringOverproof_NO_11", and its text comes from resource A172. The ContainsKey,
        /// Add, Remove and ImportantMassage literals must stay identical. Otherwise Remove would
        /// miss the entry that Add created, and the alarm would stay listed after the flag falls.
        /// </summary>
        public bool LiquidMeteringOverproof_NO_11
        {
            get
            {
                return _LiquidMeteringOverproof_NO_11;
            }
            set
            {

                // Assigning the value the field already holds does nothing at all: no lookup, no
                // notification and no ImportantMassage update. A caller that sets this repeatedly
                // with the same value only causes work on a true/false edge.
                if (_LiquidMeteringOverproof_NO_11 != value)
                {
                    if (value)
                    {
                        // The guard keeps Add from meeting a key that is already present. It also
                        // means AddMachineAlarm fires only when this setter newly creates the
                        // entry. If the key is already in the table when the flag rises, the rise
                        // stores true but sends no notification and leaves the existing text in
                        // place.
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_11"))
                        {
                            // The argument is evaluated before Add runs, and WPF's FindResource
                            // throws when the key is missing. In that case nothing is added and
                            // the setter exits before the backing field is written, so a later
                            // true tries the whole rise again.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_11", System.Windows.Application.Current.FindResource("A172").ToString());
                            // The null check skips the notification when no handler is attached.
                            // The table entry is added either way, so the alarm is still listed
                            // even when nobody was told about it.
                            if (AddMachineAlarm != null)
                            {
                                // The liquid metering overruns pass "3" as the first argument, and
                                // the low-level switches below pass "0". Whatever consumes AddMachineAlarm can
                                // tell the two groups apart by this value.
                                AddMachineAlarm("3", "A172");
                            }
                        }
                    }
                    else
                    {
                        // Removal is guarded, so a false with no matching entry is harmless. A
                        // fall sends nothing through AddMachineAlarm; the only outward effects are
                        // the table, ScaleAlarm and ImportantMassage.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_11");
                        }
                    }
                    // All liquid metering overruns write this same ScaleAlarm flag, so it stays
                    // true while any of them is listed.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);
                    // ImportantMassage receives the key on both edges, so it names the flag that
                    // changed most recently, not one that is currently active. After this flag
                    // falls, it still reads "LiquidMeteringOverproof_NO_11" until some other flag
                    // changes.
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_11";
                    // The backing field is written last. Handlers reached through AddMachineAlarm
                    // therefore still read the old value through the getter. If any earlier step
                    // throws, the field keeps its old value, so assigning the same value again
                    // repeats the attempt.
                    _LiquidMeteringOverproof_NO_11 = value;
                }
            }
        }
        #endregion

        //液体计量超差
        public bool LiquidMeteringOverproof_NO_12
        {
            get
            {
                return _LiquidMeteringOverproof_NO_12;
            }
            set
            {

                // Same edge-only logic as NO_11, but keyed "LiquidMeteringOverproof_NO_12" with
                // resource A173. Both metering flags pass "3", so a receiver of AddMachineAlarm
                // can tell them apart only by the resource key.
                if (_LiquidMeteringOverproof_NO_12 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_12"))
                        {
                            // If NO_11 is already listed when this flag rises, both entries
                            // coexist because their keys differ. Each flag adds and removes only
                            // its own key.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("LiquidMeteringOverproof_NO_12", System.Windows.Application.Current.FindResource("A173").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("3", "A173");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("LiquidMeteringOverproof_NO_12"))
                        {
                            // Example: NO_11 and NO_12 are both true, then NO_12 goes false. Only
                            // the NO_12 entry leaves the table. ScaleAlarm is then recomputed from
                            // the table as it stands after the removal, rather than simply being
                            // set to false.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("LiquidMeteringOverproof_NO_12");
                        }
                    }
                    // Shares ScaleAlarm with NO_11 and the others, so the flag stays true while any
                    // of them is listed.
                    RealTimeValue.LiquidRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(LiquidScaleAlarmPrefixes);

                    // Unlike ScaleAlarm, ImportantMassage is overwritten rather than derived from
                    // the table. With both metering flags active, it names whichever one changed
                    // last.
                    RealTimeValue.MachineAlarm.ImportantMassage = "LiquidMeteringOverproof_NO_12";
                    _LiquidMeteringOverproof_NO_12 = value;
                }
            }
        }

        #region //1#计量区低料位开关

        /// <summary>
        /// First of twelve OneAreaLowDataLevel flags whose resource keys run in sequence: NO_n uses
        /// A(106+n), so NO_1 is A107 and NO_12 is A118. This group passes "0" to AddMachineAlarm
        /// and never touches ScaleAlarm.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_1
        {
            get
            {
                return _OneAreaLowDataLevel_NO_1;
            }
            set
            {

                // No ScaleAlarm update follows in this group. A rise or fall here changes only the
                // ImportantAlarm table, ImportantMassage and the backing field.
                if (_OneAreaLowDataLevel_NO_1 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_1"))
                        {
                            // The table keeps the resource text as it was at the moment of the
                            // rise. Entries already listed are not rewritten if the application's
                            // resources change later.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_1", System.Windows.Application.Current.FindResource("A107").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                // The second argument is the resource key, not the text stored in
                                // the table, so the receiver gets "A107" itself.
                                AddMachineAlarm("0", "A107");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_1");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_1";
                    _OneAreaLowDataLevel_NO_1 = value;
                }
            }
        }

        #endregion

        #region //2#计量区低料位开关
        /// <summary>
        /// Resource A108 (106+2). Assigning true twice in a row reaches the table only once,
        /// because the second assignment equals the field and stops at the first check.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_2
        {
            get
            {
                return _OneAreaLowDataLevel_NO_2;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_2 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_2", System.Windows.Application.Current.FindResource("A108").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A108");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_2");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_2";
                    _OneAreaLowDataLevel_NO_2 = value;
                }
            }
        }
        #endregion

        #region //3#计量区低料位开关
        /// <summary>
        /// Resource A109. The setter keeps no count or history. The sequence true, false, true adds
        /// the entry, removes it and adds it again, with two notifications.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_3
        {
            get
            {
                return _OneAreaLowDataLevel_NO_3;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_3 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_3", System.Windows.Application.Current.FindResource("A109").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A109");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_3");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_3";
                    _OneAreaLowDataLevel_NO_3 = value;
                }
            }
        }

        #endregion

        #region //4#计量区低料位开关
        /// <summary>
        /// Resource A110. Trace of a rise and a fall: true adds "OneAreaLowDataLevel_NO_4" with
        /// A110's text, calls AddMachineAlarm("0", "A110") and sets ImportantMassage. A later false
        /// removes the entry and writes the same key into ImportantMassage again.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_4
        {
            get
            {
                return _OneAreaLowDataLevel_NO_4;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_4 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_4", System.Windows.Application.Current.FindResource("A110").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A110");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_4");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_4";
                    _OneAreaLowDataLevel_NO_4 = value;
                }
            }
        }
        #endregion

        #region //5#计量区低料位开关
        /// <summary>
        /// Resource A111. ImportantMassage and the field are written whether or not the table
        /// actually changed, for example on a fall when the entry has already been removed.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_5
        {
            get
            {
                return _OneAreaLowDataLevel_NO_5;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_5 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_5", System.Windows.Application.Current.FindResource("A111").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A111");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_5");
                        }
                    }
                    // This runs after both branches. It is what makes ImportantMassage follow
                    // every edge of this flag, not just rises.
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_5";
                    _OneAreaLowDataLevel_NO_5 = value;
                }
            }
        }
        #endregion

        #region //6#计量区低料位开关
        /// <summary>
        /// Resource A112. Like the others, this flag writes only its own key, so clearing it never
        /// removes entries that belong to other flags.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_6
        {
            get
            {
                return _OneAreaLowDataLevel_NO_6;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_6 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_6", System.Windows.Application.Current.FindResource("A112").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A112");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_6");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_6";
                    _OneAreaLowDataLevel_NO_6 = value;
                }
            }
        }
        #endregion

        #region //7#计量区低料位开关
        /// <summary>
        /// Resource A113. If AddMachineAlarm throws, the entry has already been added but the field
        /// has not been set. The next true then finds the key listed, stores the value and does not
        /// notify again.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_7
        {
            get
            {
                return _OneAreaLowDataLevel_NO_7;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_7 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_7", System.Windows.Application.Current.FindResource("A113").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A113");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_7");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_7";
                    _OneAreaLowDataLevel_NO_7 = value;
                }
            }
        }

        #endregion

        #region //8#计量区低料位开关
        /// <summary>
        /// Resource A114. ImportantAlarm is one table shared by every flag here. While nothing else
        /// edits it, its entries are exactly the flags whose last change was to true.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_8
        {
            get
            {
                return _OneAreaLowDataLevel_NO_8;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_8 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_8", System.Windows.Application.Current.FindResource("A114").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A114");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_8");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_8";
                    _OneAreaLowDataLevel_NO_8 = value;
                }
            }
        }

        #endregion

        #region //9#计量区低料位开关
        /// <summary>
        /// Resource A115. The text comes from System.Windows.Application.Current, so this lookup
        /// needs a running WPF application whose resources include A115.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_9
        {
            get
            {
                return _OneAreaLowDataLevel_NO_9;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_9 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_9"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_9", System.Windows.Application.Current.FindResource("A115").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A115");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_9"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_9");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_9";
                    _OneAreaLowDataLevel_NO_9 = value;
                }
            }
        }
        #endregion

        #region //10#计量区低料位开关
        /// <summary>
        /// Resource A116 (106+10). Assigning false while the field is already false returns at the
        /// first check, so clearing a flag that never rose leaves ImportantMassage unchanged.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_10
        {
            get
            {
                return _OneAreaLowDataLevel_NO_10;
            }
            set
            {
                if (_OneAreaLowDataLevel_NO_10 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_10", System.Windows.Application.Current.FindResource("A116").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A116");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_10");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_10";
                    _OneAreaLowDataLevel_NO_10 = value;
                }
            }
        }

        #endregion

        #region //11#计量区低料位开关
        /// <summary>
        /// Resource A117. The key "OneAreaLowDataLevel_NO_11" differs from
        /// "LiquidMeteringOverproof_NO_11", so the two number-11 flags keep separate entries and
        /// never clear each other.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_11
        {
            get
            {
                return _OneAreaLowDataLevel_NO_11;
            }
            set
            {
                if (_OneAreaLowDataLevel_NO_11 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_11", System.Windows.Application.Current.FindResource("A117").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A117");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_11");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_11";
                    _OneAreaLowDataLevel_NO_11 = value;
                }
            }
        }
        #endregion

        #region //12#计量区低料位开关
        /// <summary>
        /// Last of the OneAreaLowDataLevel group, using resource A118. The group below restarts its
        /// numbering at NO_1, but its resource keys continue from A174, right after the A172 and
        /// A173 used by the metering flags.
        /// </summary>
        public bool OneAreaLowDataLevel_NO_12
        {
            get
            {
                return _OneAreaLowDataLevel_NO_12;
            }
            set
            {

                if (_OneAreaLowDataLevel_NO_12 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_12"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLowDataLevel_NO_12", System.Windows.Application.Current.FindResource("A118").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A118");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLowDataLevel_NO_12"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLowDataLevel_NO_12");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLowDataLevel_NO_12";
                    _OneAreaLowDataLevel_NO_12 = value;
                }
            }
        }
        #endregion

        #region //1#液料区低料位开关
        /// <summary>
        /// First of seven OneAreaLiquidLowDataLevel flags: NO_n uses A(173+n), so NO_1 is A174 and
        /// NO_7 is A180. Like the OneAreaLowDataLevel flags, they pass "0" and do not recompute
        /// ScaleAlarm.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_1
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_1;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_1 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_1", System.Windows.Application.Current.FindResource("A174").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                // Category "0" puts this flag in the same group as the
                                // OneAreaLowDataLevel switches. The resource key A174 is what
                                // tells it apart from them.
                                AddMachineAlarm("0", "A174");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_1");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_1";
                    _OneAreaLiquidLowDataLevel_NO_1 = value;
                }
            }
        }

        #endregion

        #region //2#液料区低料位开关
        /// <summary>
        /// Resource A175 (173+2). "OneAreaLiquidLowDataLevel_NO_2" and "OneAreaLowDataLevel_NO_2"
        /// are distinct keys, so both can be listed at the same time.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_2
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_2;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_2 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_2", System.Windows.Application.Current.FindResource("A175").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A175");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_2");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_2";
                    _OneAreaLiquidLowDataLevel_NO_2 = value;
                }
            }
        }
        #endregion

        #region //3#液料区低料位开关
        /// <summary>
        /// Resource A176. A rise whose key is already present still sets the field to true, so a
        /// later false will run the removal branch and clear that entry.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_3
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_3;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_3 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_3", System.Windows.Application.Current.FindResource("A176").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A176");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_3");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_3";
                    _OneAreaLiquidLowDataLevel_NO_3 = value;
                }
            }
        }
        #endregion

        #region //4#液料区低料位开关
        /// <summary>
        /// Resource A177. The lookup, the Add and the notification all happen inside the rise
        /// branch, so a fall never calls FindResource.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_4
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_4;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_4 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_4", System.Windows.Application.Current.FindResource("A177").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A177");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_4");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_4";
                    _OneAreaLiquidLowDataLevel_NO_4 = value;
                }
            }
        }
        #endregion

        #region //5#液料区低料位开关
        /// <summary>
        /// Resource A178. The ContainsKey check and the Add run one after the other with nothing in
        /// between, and the notification follows only once the Add has succeeded.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_5
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_5;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_5 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_5", System.Windows.Application.Current.FindResource("A178").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A178");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_5");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_5";
                    _OneAreaLiquidLowDataLevel_NO_5 = value;
                }
            }
        }
        #endregion

        #region //6#液料区低料位开关
        /// <summary>
        /// Resource A179. As in every setter here, ImportantMassage is set before the field, so
        /// code that reacts to ImportantMassage during this call would still read the old flag
        /// value.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_6
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_6;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_6 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_6", System.Windows.Application.Current.FindResource("A179").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A179");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_6");
                        }
                    }

                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_6";
                    _OneAreaLiquidLowDataLevel_NO_6 = value;
                }
            }
        }
        #endregion

        #region //7#液料区低料位开关
        /// <summary>
        /// Resource A180, the highest A-number used in this file. Adding an eighth flag in this
        /// pattern needs its own backing field, a key literal matching the property name in all
        /// four places, and its own resource entry.
        /// </summary>
        public bool OneAreaLiquidLowDataLevel_NO_7
        {
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_7;
            }
            set
            {

                if (_OneAreaLiquidLowDataLevel_NO_7 != value)
                {
                    if (value)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_7", System.Windows.Application.Current.FindResource("A180").ToString());
                            //弹出通知界面
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A180");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_7");
                        }
                    }

                    // Reached on both edges, so after this flag falls ImportantMassage still names
                    // it until another flag changes.
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_7";
                    _OneAreaLiquidLowDataLevel_NO_7 = value;
                }
            }
        }
        #endregion
    }
}
