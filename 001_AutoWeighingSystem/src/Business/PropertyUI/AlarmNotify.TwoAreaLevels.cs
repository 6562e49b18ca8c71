/*
 * Keeps a shared list of important alarms in step with twenty-one boolean level flags: one
 * single-area flag and two numbered series of two-area flags. Each setter acts only when its flag
 * changes. On a rising edge it adds an entry to RealTimeValue.MachineAlarm.ImportantAlarm, keyed
 * by the property's own name and holding text looked up from an application resource, then calls
 * the optional AddMachineAlarm handler with that resource key. On a falling edge it removes the
 * entry. Either edge then writes the property name into ImportantMassage and only after that
 * stores the new flag, while the getters just return the stored flag.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region 重要报警

        //单体液位低报警
        public bool OneAreaLiquidLowDataLevel_NO_8
        {
            // The getter reads only the backing field, never ImportantAlarm. If other code removes
            // this key while the flag is true, the getter still reports true, and writing true
            // again is dropped by the change check, so the entry comes back only after a false and
            // then a true.
            get
            {
                return _OneAreaLiquidLowDataLevel_NO_8;
            }
            set
            {
                // The whole setter runs only when the flag actually changes. Writing the same
                // value again, as a repeated poll of the same level would, leaves the alarm list,
                // the AddMachineAlarm call and ImportantMassage untouched.
                if (_OneAreaLiquidLowDataLevel_NO_8 != value)
                {
                    // A rising edge adds the alarm and notifies. A falling edge only removes the
                    // entry and raises no AddMachineAlarm call.
                    if (value == true)
                    {
                        // The dictionary key is the property name itself. Removal below has to use
                        // exactly the same text, or a cleared alarm stays in the list. Checking
                        // first also means an entry that other code already added is not added
                        // again, and AddMachineAlarm is not fired a second time for it.
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_8"))
                        {
                            // The text is resolved once, when the alarm rises, and stored as a
                            // string. FindResource throws when the key is not found, and a null
                            // Application.Current throws as well. Either throw happens before the
                            // flag is stored, so the flag keeps its old value.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaLiquidLowDataLevel_NO_8", Application.Current.FindResource("A181").ToString());
                            // AddMachineAlarm is optional. With no handler attached, the alarm is still
                            // listed, and only the notification is skipped.
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A181");
                            }
                        }
                    }
                    else
                    {
                        // A falling edge for a key that is not listed, such as one other code
                        // already removed, passes without error, and the message and flag below
                        // are still updated.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaLiquidLowDataLevel_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaLiquidLowDataLevel_NO_8");
                        }
                    }
                    // This line runs on both edges and after the list has changed, so by the time
                    // ImportantMassage changes, the entry has already been added or removed. It
                    // holds only the name of the latest change: when several flags change in one
                    // pass, the one set last wins.
                    RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaLiquidLowDataLevel_NO_8";
                    // Because the flag is stored last, a throw above leaves it at its old value,
                    // and the next write of the same value runs the whole setter again. For
                    // example, if AddMachineAlarm throws, the entry is already listed but the flag
                    // stays false. The next write of true skips Add and the notification because
                    // the key exists, then sets ImportantMassage and stores true.
                    _OneAreaLiquidLowDataLevel_NO_8 = value;
                }
            }
        }

        //双体液位低报警1
        public bool TwoAreaLowDataLevel_NO_1
        {
            get
            {
                // Returns the stored flag as last written through the setter, whatever
                // ImportantAlarm holds now.
                return _TwoAreaLowDataLevel_NO_1;
            }
            // This setter differs from the others only in its literals. The name
            // "TwoAreaLowDataLevel_NO_1" appears five times (two ContainsKey calls, Add, Remove
            // and ImportantMassage) and the resource key A141 appears twice, so a copied setter
            // must change all seven.
            set
            {
                // A polled sequence of false, true, true, false: the first true adds the entry and
                // notifies with A141, the second true stops here, and the final false removes the
                // entry.
                if (_TwoAreaLowDataLevel_NO_1 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_1"))
                        {
                            // In this series the resource key follows the number: NO_n uses
                            // A(140+n), so NO_1 is A141 and NO_12 is A152.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_1", Application.Current.FindResource("A141").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A141");
                            }
                        }

                    }
                    else
                    {
                        // Only the falling edge reaches here. Removing by the same literal that
                        // Add used keeps the list free of stale entries for this flag.
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_1");
                        }
                    }
                    // A change of ImportantMassage alone doesn't show whether the alarm rose or
                    // cleared. Whether this key is in ImportantAlarm tells the two apart.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_1";
                    _TwoAreaLowDataLevel_NO_1 = value;

                }
            }
        }

        //双体液位低报警2
        public bool TwoAreaLowDataLevel_NO_2
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_2;
            }
            set
            {
                // When NO_2 and NO_3 both rise in one pass, each adds its own entry and makes its
                // own AddMachineAlarm call, with A142 and then A143. The list then holds both
                // names, while ImportantMassage keeps only the later one.
                if (_TwoAreaLowDataLevel_NO_2 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_2"))
                        {
                            // NO_2 maps to A142 under the A(140+n) rule of this series.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_2", Application.Current.FindResource("A142").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A142");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_2");
                        }
                    }
                    // The message names this flag even when the value going in is false.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_2";
                    _TwoAreaLowDataLevel_NO_2 = value;
                }
            }
        }

        //双体液位低报警3
        public bool TwoAreaLowDataLevel_NO_3
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_3;
            }
            set
            {
                // Since a bool has only two values, every call that passes this check is exactly a
                // rising or a falling edge, with no third state to handle.
                if (_TwoAreaLowDataLevel_NO_3 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_3"))
                        {
                            // If other code already listed this key while the flag was false, the
                            // rising edge skips this Add and the A143 notification, yet still sets
                            // ImportantMassage and stores true.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_3", Application.Current.FindResource("A143").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A143");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_3");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_3";
                    // After this store, a repeated write of the same value is ignored until the
                    // value flips.
                    _TwoAreaLowDataLevel_NO_3 = value;
                }
            }
        }

        //双体液位低报警4
        public bool TwoAreaLowDataLevel_NO_4
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_4;
            }
            set
            {
                // A rising NO_4 lists the text for A144 and passes A144 to the handler.
                if (_TwoAreaLowDataLevel_NO_4 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_4", Application.Current.FindResource("A144").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // The first argument is the same "0" for every flag in this file.
                                // Only the resource key, here A144, tells which alarm rose.
                                AddMachineAlarm("0", "A144");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_4");
                        }
                    }
                    // The list is already updated when this runs, on either edge.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_4";
                    _TwoAreaLowDataLevel_NO_4 = value;
                }
            }
        }

        //双体液位低报警5
        public bool TwoAreaLowDataLevel_NO_5
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_5;
            }
            set
            {
                // A falling edge here makes no AddMachineAlarm call. Clearing NO_5 shows up only
                // as the removed entry and the new ImportantMassage value.
                if (_TwoAreaLowDataLevel_NO_5 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_5"))
                        {
                            // NO_5 uses A145.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_5", Application.Current.FindResource("A145").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A145");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_5");
                        }
                    }
                    // As in the other setters, the name is written both when the alarm is raised
                    // and when it clears.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_5";
                    _TwoAreaLowDataLevel_NO_5 = value;
                }
            }
        }

        //双体液位低报警6
        public bool TwoAreaLowDataLevel_NO_6
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_6;
            }
            set
            {
                // Before the first write, the getter returns the backing field's current value.
                // Assigning that same value first does nothing, so neither the list nor
                // ImportantMassage changes.
                if (_TwoAreaLowDataLevel_NO_6 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_6"))
                        {
                            // NO_6 uses A146. The entry's value is the resource text, and its key
                            // is the property name, so a lookup by name gives the text to show.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_6", Application.Current.FindResource("A146").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A146");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_6"))
                        {
                            // After this removal, a later rising edge for NO_6 adds the entry
                            // afresh and calls the handler again.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_6");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_6";
                    _TwoAreaLowDataLevel_NO_6 = value;
                }
            }
        }

        //双体液位低报警7
        public bool TwoAreaLowDataLevel_NO_7
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_7;
            }
            set
            {
                // The same property can cycle true and false many times. Each rising edge that
                // finds the key absent produces one AddMachineAlarm call, so three separate rises
                // give three calls with A147.
                if (_TwoAreaLowDataLevel_NO_7 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_7"))
                        {
                            // ToString is taken on whatever object the resource holds. For a
                            // string resource that is the text itself, and the stored string does
                            // not follow later changes to the resource.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_7", Application.Current.FindResource("A147").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A147");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_7");
                        }
                    }
                    // ImportantMassage is overwritten here without regard to which name it held
                    // before.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_7";
                    _TwoAreaLowDataLevel_NO_7 = value;
                }
            }
        }

        //双体液位低报警8
        public bool TwoAreaLowDataLevel_NO_8
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_8;
            }
            set
            {
                // NO_8 of this series is separate from OneAreaLiquidLowDataLevel_NO_8, so each has
                // its own key and its own entry, A148 here and A181 there.
                if (_TwoAreaLowDataLevel_NO_8 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_8"))
                        {
                            // This Add runs only when the key is absent, which the check just
                            // above guarantees within this setter.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_8", Application.Current.FindResource("A148").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A148");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_8");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_8";
                    // The flag is stored after the message, so throws from the list or handler
                    // above leave it unchanged.
                    _TwoAreaLowDataLevel_NO_8 = value;
                }
            }
        }

        //双体液位低报警9
        public bool TwoAreaLowDataLevel_NO_9
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_9;
            }
            set
            {
                // A write that matches the stored value returns at once, with no lookup in
                // ImportantAlarm.
                if (_TwoAreaLowDataLevel_NO_9 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_9"))
                        {
                            // NO_9 uses A149. The key is looked up only on this rising path, so a
                            // missing resource shows up only when the alarm first rises.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_9", Application.Current.FindResource("A149").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A149");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_9"))
                        {
                            // Removal needs no resource lookup and no handler, so clearing an
                            // alarm doesn't depend on Application.Current or on AddMachineAlarm.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_9");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_9";
                    _TwoAreaLowDataLevel_NO_9 = value;
                }
            }
        }

        //双体液位低报警10
        public bool TwoAreaLowDataLevel_NO_10
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_10;
            }
            set
            {
                // For NO_10 the rule A(140+n) gives A150.
                if (_TwoAreaLowDataLevel_NO_10 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_10", Application.Current.FindResource("A150").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // The handler runs after the entry is listed, so it can already
                                // find this key in ImportantAlarm.
                                AddMachineAlarm("0", "A150");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_10"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_10");
                        }
                    }
                    // The last value of ImportantMassage after a pass depends on the order in
                    // which the setters are called.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_10";
                    _TwoAreaLowDataLevel_NO_10 = value;
                }
            }
        }

        //双体液位低报警11
        public bool TwoAreaLowDataLevel_NO_11
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_11;
            }
            set
            {
                // Same edge handling as the setters above, with key A151.
                if (_TwoAreaLowDataLevel_NO_11 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_11", Application.Current.FindResource("A151").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A151");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_11"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_11");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_11";
                    // Once this store is reached, the list and the flag agree for this key, unless
                    // other code changes the list later.
                    _TwoAreaLowDataLevel_NO_11 = value;
                }
            }
        }

        //双体液位低报警12
        public bool TwoAreaLowDataLevel_NO_12
        {
            get
            {
                return _TwoAreaLowDataLevel_NO_12;
            }
            set
            {
                // NO_12 closes this series with A152. The next series does not continue at A153
                // but starts at A207.
                if (_TwoAreaLowDataLevel_NO_12 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_12"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLowDataLevel_NO_12", Application.Current.FindResource("A152").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // A152 is also the key used for the text just above, so the listed
                                // text and the notification refer to the same resource.
                                AddMachineAlarm("0", "A152");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLowDataLevel_NO_12"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLowDataLevel_NO_12");
                        }
                    }
                    // The message is written on the falling edge too, after the entry has been
                    // removed.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLowDataLevel_NO_12";
                    _TwoAreaLowDataLevel_NO_12 = value;
                }
            }
        }

        //双体液位低报警1
        public bool TwoAreaLiquidLowDataLevel_NO_1
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_1;
            }
            set
            {
                // This series uses NO_n with A(206+n), so NO_1 is A207 and NO_8 is A214. Its keys
                // differ from the TwoAreaLowDataLevel keys, so TwoAreaLowDataLevel_NO_1 and
                // TwoAreaLiquidLowDataLevel_NO_1 can be listed at the same time, under A141 and
                // A207.
                if (_TwoAreaLiquidLowDataLevel_NO_1 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_1"))
                        {
                            // The key literal must match the property name exactly, including
                            // "Liquid", because the remove branch and ImportantMassage use the
                            // same text.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_1", Application.Current.FindResource("A207").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // As in every setter, AddMachineAlarm is given "0" and the same resource key
                                // that was used to look up the text.
                                AddMachineAlarm("0", "A207");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_1"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_1");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_1";
                    // As elsewhere, storing the flag last lets a failed rising edge be retried by
                    // writing true again.
                    _TwoAreaLiquidLowDataLevel_NO_1 = value;
                }
            }
        }

        //双体液位低报警2
        public bool TwoAreaLiquidLowDataLevel_NO_2
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_2;
            }
            set
            {
                // A rising NO_2 lists A208 and notifies with A208.
                if (_TwoAreaLiquidLowDataLevel_NO_2 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_2"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_2", Application.Current.FindResource("A208").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A208");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_2"))
                        {
                            // The entry goes away only through this branch or through other code
                            // that edits ImportantAlarm directly.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_2");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_2";
                    _TwoAreaLiquidLowDataLevel_NO_2 = value;
                }
            }
        }

        //双体液位低报警3
        public bool TwoAreaLiquidLowDataLevel_NO_3
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_3;
            }
            set
            {
                // NO_3 of this series maps to A209.
                if (_TwoAreaLiquidLowDataLevel_NO_3 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_3", Application.Current.FindResource("A209").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A209");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_3"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_3");
                        }
                    }
                    // ImportantMassage holds only names, never the alarm text. The text is read
                    // from ImportantAlarm by that name.
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_3";
                    _TwoAreaLiquidLowDataLevel_NO_3 = value;
                }
            }
        }

        //双体液位低报警4
        public bool TwoAreaLiquidLowDataLevel_NO_4
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_4;
            }
            set
            {
                // NO_4 maps to A210.
                if (_TwoAreaLiquidLowDataLevel_NO_4 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_4", Application.Current.FindResource("A210").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // With no handler attached, the rising edge still lists A210 and
                                // sets the message.
                                AddMachineAlarm("0", "A210");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_4"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_4");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_4";
                    _TwoAreaLiquidLowDataLevel_NO_4 = value;
                }
            }
        }

        //双体液位低报警5
        public bool TwoAreaLiquidLowDataLevel_NO_5
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_5;
            }
            set
            {
                // NO_5 maps to A211. A write of false while already false stops here and leaves
                // any listed entry as it is.
                if (_TwoAreaLiquidLowDataLevel_NO_5 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_5"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_5", Application.Current.FindResource("A211").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A211");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_5"))
                        {
                            // The key check just above makes this Remove run only for a listed
                            // key.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_5");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_5";
                    _TwoAreaLiquidLowDataLevel_NO_5 = value;
                }
            }
        }

        //双体液位低报警6
        public bool TwoAreaLiquidLowDataLevel_NO_6
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_6;
            }
            set
            {
                // NO_6 maps to A212.
                if (_TwoAreaLiquidLowDataLevel_NO_6 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_6", Application.Current.FindResource("A212").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A212");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_6"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_6");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_6";
                    // From here on the getter returns the new value.
                    _TwoAreaLiquidLowDataLevel_NO_6 = value;
                }
            }
        }

        //双体液位低报警7
        public bool TwoAreaLiquidLowDataLevel_NO_7
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_7;
            }
            set
            {
                // NO_7 maps to A213.
                if (_TwoAreaLiquidLowDataLevel_NO_7 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_7"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_7", Application.Current.FindResource("A213").ToString());
                            if (AddMachineAlarm != null)
                            {
                                AddMachineAlarm("0", "A213");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_7"))
                        {
                            // A cleared NO_7 leaves every other listed alarm in place, since each
                            // flag touches only its own key.
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_7");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_7";
                    _TwoAreaLiquidLowDataLevel_NO_7 = value;
                }
            }
        }

        //双体液位低报警8
        public bool TwoAreaLiquidLowDataLevel_NO_8
        {
            get
            {
                return _TwoAreaLiquidLowDataLevel_NO_8;
            }
            set
            {
                // NO_8 maps to A214, the last key in this series.
                if (_TwoAreaLiquidLowDataLevel_NO_8 != value)
                {
                    if (value == true)
                    {
                        if (!RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaLiquidLowDataLevel_NO_8", Application.Current.FindResource("A214").ToString());
                            if (AddMachineAlarm != null)
                            {
                                // This is the last AddMachineAlarm call in the file, with the same
                                // "0" first argument as all the others.
                                AddMachineAlarm("0", "A214");
                            }
                        }
                    }
                    else
                    {
                        if (RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaLiquidLowDataLevel_NO_8"))
                        {
                            RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaLiquidLowDataLevel_NO_8");
                        }
                    }
                    RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaLiquidLowDataLevel_NO_8";
                    // After this store, all twenty-one flags follow the same rule: the flag and
                    // its ImportantAlarm entry change together, unless other code edits the list
                    // directly.
                    _TwoAreaLiquidLowDataLevel_NO_8 = value;
                }
            }
        }

        #endregion
    }
}
