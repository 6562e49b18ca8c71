/*
 * Turns nineteen boolean alarm signals from the main hopper and the auxiliary hopper into entries
 * in the shared SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm collection. Every setter
 * follows one pattern. When the value turns true, it adds the property name as a key with
 * localized text from application resources, sets HostRealTimeValue.ScaleAlarm and calls the
 * AddMachineAlarm callback. When it turns false, it removes the key and recomputes ScaleAlarm with
 * HasAlarmWithPrefix(HostScaleAlarmPrefixes). Either way ImportantMassage is set to the property
 * name. Writing the value a property already holds only reassigns its backing field, so callers
 * can write sensor states repeatedly without duplicating alarms.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
namespace AutoWeighingSystem.Business.PropertyUI
{
    public partial class AlarmNotify:INotifyPropertyChanged
    {
                     /// <summary>
                     /// 主料仓位高料位报警，传感器编号：3
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在打包气动召唤盘碰头位置，2个安装在主料仓位,用作物料位的上限保护报警，以免主料仓位物料仓位过高，物料填满气动召唤盘碰头，影响召唤盘下料。
                /// </remarks>
        		public bool TheMainHelixLowLevel_03
        		{
        		    // Returns only the cached backing field; it does not check whether the key is
        		    // actually present in ImportantAlarm.
        		    get
        		    {
        				return _TheMainHelixLowLevel_03;
        		    }
        		    // The setter reacts to edges, not levels: the shared collection, the flag and
        		    // the callback are touched only when the new value differs from the stored
        		    // one.
        		    set
        		    {
        				if(_TheMainHelixLowLevel_03 != value)
        				{
        					// A true value means the alarm is active and takes the raise path;
        					// false takes the clear path.
        					if(value)
        					{
        					    // If the key is already listed, the whole raise is skipped: no
        					    // second Add, no ScaleAlarm write and no AddMachineAlarm call, so
        					    // an alarm is never announced twice while its entry stays listed.
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_03")==false)
                                {
                                    // The stored value is the text of resource A434 converted to a
                                    // string. FindResource throws if that key is missing from the
                                    // application resources, which aborts the setter before
                                    // ScaleAlarm, the callback, ImportantMassage and the backing
                                    // field are updated, so the next true write retries the whole
                                    // raise.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_03", Application.Current.FindResource("A434").ToString());
                                    // A raise sets the flag directly to true; only the clear path
                                    // needs HasAlarmWithPrefix to decide the flag's new value.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    // The null check lets the setter run when no handler is
                                    // attached; the alarm is still listed and flagged, only the
                                    // notification is skipped.
                                    if (AddMachineAlarm != null)
                                    {
                                        // The handler receives the literal "1" and the resource
                                        // key A434, not the translated text stored in
                                        // ImportantAlarm.
                                        AddMachineAlarm("1", "A434");
                                    }
                                }
        
        					}
        					else
        					{
        						// Clearing an alarm whose key is not listed leaves both
        						// ImportantAlarm and ScaleAlarm untouched.
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_03"))
        						{
        						    // The entry is removed before ScaleAlarm is recomputed, so the
        						    // recomputation runs on the collection without this key.
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_03");
                                    // This drops the shared scale alarm flag only when no other
                                    // alarm that raises it is still listed in ImportantAlarm.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // Runs on both edges, after the raise or clear work, so
                            // ImportantMassage names whichever signal changed last. It is also set
                            // when the raise path skipped the Add because the key was already
                            // listed.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_03";
        				}
        				// Assigned outside the change check, so a repeated write stores the same
        				// value again with no other effect. Because it comes last, a failed
        				// resource lookup leaves the old value in place.
        				_TheMainHelixLowLevel_03 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓位低料位报警，传感器编号：4
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在主料仓位,用作物料仓位的下限保护报警，一般为物料30%时发生此料位报警，称重机需要及时补充物料，防止主料仓位物料不够。
                /// </remarks>
        		public bool TheMainHelixLowLevel_04
        		{
        		    get
        		    {
        				// The getter reflects the last successful write, which can disagree with
        				// ImportantAlarm if other code adds or removes the key
        				// "TheMainHelixLowLevel_04".
        				return _TheMainHelixLowLevel_04;
        		    }
        		    set
        		    {
        				// Example: writes of false, true, true, false, starting from false, give
        				// one Add, one AddMachineAlarm("1", "A435"), one Remove and two
        				// ImportantMassage updates. The first false and the second true stop at
        				// this comparison.
        				if(_TheMainHelixLowLevel_04 != value)
        				{
        					if(value)
        					{
        					    // The same key string appears in the ContainsKey, Add, Remove and
        					    // ImportantMassage lines of this setter and must stay identical
        					    // across all four, or a clear will not find the entry a raise
        					    // added.
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_04")==false)
                                {
                                    // For the main hopper properties the resource key follows the
                                    // property suffix, from 03 as A434 up to 12 as A443, so 04
                                    // uses A435.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_04", Application.Current.FindResource("A435").ToString());
                                    // The flag is written after the Add, so by the time it is set
                                    // the alarm text is already listed.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // The callback runs last in the raise path, so a handler
                                        // sees both the new entry and ScaleAlarm set to true.
                                        AddMachineAlarm("1", "A435");
                                    }
                                }

        					}
        					else
        					{
        						// If the key was added by other code and this property's stored
        						// value was true, this removes the entry no matter who added it.
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_04"))
        						{
        						    // Only the key is removed; the localized text stored with it
        						    // is dropped along with it.
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_04");
                                    // The flag is cleared only when no other such alarm remains,
                                    // the same as in every property in this class.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // ImportantMassage is one shared value, so the last change wins. For
                            // example, if 04 is raised and then 05 is cleared, it reads
                            // "TheMainHelixLowLevel_05" even though 04 is still active.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_04";
        				}
        				// The stored value tracks the requested state, not the collection, so a
        				// true write that skipped the Add still stores true here.
        				_TheMainHelixLowLevel_04 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓位低料位报警，传感器编号：5
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在主料仓位,用作物料仓位的下限保护报警，当主料仓位物料仓位余下10%之前报此料位报警，称重机需要及时补充物料，防止主料仓位物料不够。
                /// </remarks>
        		public bool TheMainHelixLowLevel_05
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_05;
        		    }
        		    set
        		    {
        				// Same edge rule as the other properties: only a change from the stored
        				// value reaches the collection.
        				if(_TheMainHelixLowLevel_05 != value)
        				{
        					if(value)
        					{
        					    // Entries are keyed by property name, so each property contributes
        					    // at most one entry however often it turns true.
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_05")==false)
                                {
                                    // The text is looked up at the moment the alarm is raised; a
                                    // later language change does not rewrite text already stored
                                    // in ImportantAlarm.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_05", Application.Current.FindResource("A436").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // The callback gets the key A436, matching the resource
                                        // used for this entry's text, so a handler can look up the
                                        // same text itself.
                                        AddMachineAlarm("1", "A436");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_05"))
        						{
        						    // The Remove runs only after ContainsKey confirms the key, so
        						    // the clear path never runs for an entry that is not there.
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_05");
                                    // Assigns the result of
                                    // HasAlarmWithPrefix(HostScaleAlarmPrefixes) instead of false,
                                    // so the flag's value after a clear depends on what that check
                                    // finds in the collection.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // This line sits outside both branches but inside the change check, so
                            // a clear also updates ImportantMassage even when the key was not
                            // listed.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_05";
        				}
        				// The backing field is written on every call, changed or not.
        				_TheMainHelixLowLevel_05 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓位低料位报警，传感器编号：6
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在主料仓位料仓底部下料口处，用作判断主料仓位料仓有无物料信号报警，物料仓位几乎空时发生此料位报警，称重机需要及时补充物料，防止主料仓位物料不够。
                /// </remarks>
        		public bool TheMainHelixLowLevel_06
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_06;
        		    }
        		    set
        		    {
        				// Example: a true write when the stored value is false and
        				// "TheMainHelixLowLevel_06" is not listed adds the A437 text, sets
        				// ScaleAlarm, calls AddMachineAlarm("1", "A437"), sets ImportantMassage
        				// and stores true.
        				if(_TheMainHelixLowLevel_06 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_06")==false)
                                {
                                    // Add runs only after the ContainsKey check for this key, so a
                                    // duplicate key never reaches it.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_06", Application.Current.FindResource("A437").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // A handler receives the same "1" first argument as every
                                        // other property here; only the resource key tells the
                                        // alarms apart.
                                        AddMachineAlarm("1", "A437");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_06"))
        						{
        						    // After this Remove the entry is gone even if the stored value
        						    // and the sensor disagree later; only a new true edge adds it
        						    // back.
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_06");
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // The raise and clear paths both end here, so anything bound to
                            // ImportantMassage sees a change on every edge of every property.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_06";
        				}
        				_TheMainHelixLowLevel_06 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓伸缩落料斗高料位报警，传感器编号：7
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在主料仓伸缩落料斗颈部,用作物料位的上限保护报警，当伸缩落料斗存满物料时会发生此料位报警。
                /// </remarks>
        		public bool TheMainHelixLowLevel_07
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_07;
        		    }
        		    set
        		    {
        				// An alarm on the telescoping chute uses exactly the same raise and clear
        				// path as the hopper level alarms and drives the same ScaleAlarm flag.
        				if(_TheMainHelixLowLevel_07 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_07")==false)
                                {
                                    // Resource A438 supplies this entry's text.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_07", Application.Current.FindResource("A438").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // When no handler is attached the raise still lists the
                                        // alarm and sets ScaleAlarm; only the notification is
                                        // lost.
                                        AddMachineAlarm("1", "A438");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_07"))
        						{
        						    // A clear that finds the key removes it and then recomputes
        						    // the flag; one that does not find it changes nothing but
        						    // ImportantMassage and the stored value.
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_07");
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // When several properties change in a row, ImportantMassage keeps only
                            // the last property name written.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_07";
        				}
        				_TheMainHelixLowLevel_07 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓伸缩落料斗低料位报警，传感器编号：8
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在主料仓伸缩落料斗距离底部10cm的高度内,用作判断伸缩落料斗有无物料信号报警，物料仓位几乎空时发生此料位报警，称重机需要及时补充物料。
                /// </remarks>
        		public bool TheMainHelixLowLevel_08
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_08;
        		    }
        		    set
        		    {
        				// Example: if this property stays true while another property is cleared,
        				// the stored true here is unchanged; whether ScaleAlarm stays set then
        				// depends on HasAlarmWithPrefix.
        				if(_TheMainHelixLowLevel_08 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_08")==false)
                                {
                                    // Resource A439 supplies the text; a missing resource throws
                                    // before the backing field is written, leaving the stored
                                    // value false.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_08", Application.Current.FindResource("A439").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A439");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_08"))
        						{
        						    // Removing this key does not touch any other entry; other
        						    // active alarms remain listed.
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_08");
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_08";
        				}
        				// The stored value is what the getter returns and what the next write is
        				// compared against.
        				_TheMainHelixLowLevel_08 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓伸缩落料斗气控式插板阀超系统时间报警，传感器编号：9
                     /// </summary>
        		/// <remarks>
                /// 本插板阀已开度为主料仓全开度，可以急开急关，作为文丘里真空吸料管到主料仓伸缩落料斗之间的下料阀门，插板阀超时<请查看时间配方><请查看报警种类配方>的时间报警
                /// </remarks>
        		public bool TheMainHelixLowLevel_09
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_09;
        		    }
        		    set
        		    {
        				// A timeout alarm is switched like a level sensor: the caller writes true
        				// when the time is exceeded and false when it clears, and only the edges
        				// act.
        				if(_TheMainHelixLowLevel_09 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_09")==false)
                                {
                                    // Resource A440 supplies the text of this timeout alarm.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_09", Application.Current.FindResource("A440").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // The callback runs with A440 only when the entry was
                                        // newly added, never on a repeated true write.
                                        AddMachineAlarm("1", "A440");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_09"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_09");
                                    // The recomputed flag replaces whatever value ScaleAlarm had,
                                    // including a true set by any earlier raise.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // ImportantMassage is set after the collection work in either branch.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_09";
        				}
        				_TheMainHelixLowLevel_09 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓电动闸板阀高料位报警，传感器编号：10
                     /// </summary>
        		public bool TheMainHelixLowLevel_10
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_10;
        		    }
        		    set
        		    {
        				// Example: writes of true, false, true each pass this check and give two
        				// Adds of A441 text, two AddMachineAlarm calls and one Remove.
        				if(_TheMainHelixLowLevel_10 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_10")==false)
                                {
                                    // Resource A441 supplies the text for sensor 10.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_10", Application.Current.FindResource("A441").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A441");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_10"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_10");
                                    // A clear never sets ScaleAlarm to false directly; the flag
                                    // comes only from HasAlarmWithPrefix.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_10";
        				}
        				_TheMainHelixLowLevel_10 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓电动闸板阀低料位报警，传感器编号：11
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在主料仓位气控式闸板下料阀阀板上遮板挡片处，用作主料仓物料信号报警，闸阀已开度可以准确控制，一般开阀0%为全关 <请查看阀门配方>:电动闸阀的开阀和关阀之间有几秒钟的延时防止电动闸阀电机发生过流损坏电机
                /// </remarks>
        		public bool TheMainHelixLowLevel_11
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_11;
        		    }
        		    set
        		    {
        				// The valve's opening delays described above are handled elsewhere; this
        				// setter only maps the signal's edges to the alarm list.
        				if(_TheMainHelixLowLevel_11 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_11")==false)
                                {
                                    // Resource A442 supplies the text for sensor 11.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_11", Application.Current.FindResource("A442").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A442");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_11"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_11");
                                    // The flag is recomputed only when an entry was actually
                                    // removed.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_11";
        				}
        				_TheMainHelixLowLevel_11 = value;
        			}
        		}
                     /// <summary>
                     /// 主料仓气控闸阀超系统时间报警，传感器编号：12
                     /// </summary>
        		public bool TheMainHelixLowLevel_12
        		{
        		    get
        		    {
        				return _TheMainHelixLowLevel_12;
        		    }
        		    set
        		    {
        				// The last main hopper property follows the same pattern; its resource key
        				// A443 closes the range that starts at A434.
        				if(_TheMainHelixLowLevel_12 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_12")==false)
                                {
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheMainHelixLowLevel_12", Application.Current.FindResource("A443").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // The handler receives A443, the same key used for this
                                        // entry's text.
                                        AddMachineAlarm("1", "A443");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheMainHelixLowLevel_12"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheMainHelixLowLevel_12");
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // The value written is always this property's own name, whichever
                            // branch ran.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheMainHelixLowLevel_12";
        				}
        				// A write that fails in FindResource leaves this field at its old value,
        				// so the next true write is not dropped by the change check.
        				_TheMainHelixLowLevel_12 = value;
        			}
        		}

                     /// <summary>
                     /// 副料斗电动闸阀高料位报警，传感器编号：1
                     /// </summary>
        		public bool TheDeputyHelixHighLevel_01
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_01;
        		    }
        		    set
        		    {
        				// Auxiliary hopper alarms use the same collection, flag and callback as
        				// the main hopper, so both hoppers share one alarm list.
        				if(_TheDeputyHelixHighLevel_01 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_01")==false)
                                {
                                    // Auxiliary hopper keys use their own resource range, with 01
                                    // as A460 through 09 as A468, one step per property suffix.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_01", Application.Current.FindResource("A460").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // The handler receives A460 with the same "1" first
                                        // argument the main hopper alarms pass, so only the
                                        // resource key tells the two hoppers apart.
                                        AddMachineAlarm("1", "A460");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_01"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_01");
                                    // Clearing any auxiliary alarm updates the same shared flag that
                                    // the main hopper alarms raise.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_01";
        				}
        				_TheDeputyHelixHighLevel_01 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗电动闸阀低料位报警，传感器编号：2
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在副料斗电动闸阀阀板上遮板挡片处，用作副料斗物料信号报警，闸阀已开度可以准确控制，一般开阀0%为全关 <请查看阀门配方>:电动闸阀的开阀和关阀之间有几秒钟的延时防止电动闸阀电机发生过流损坏电机
                /// </remarks>
        		public bool TheDeputyHelixHighLevel_02
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_02;
        		    }
        		    set
        		    {
        				// Example: raising 01 and then 02 lists both keys. Clearing 01 removes
        				// only its key, and ScaleAlarm becomes whatever HasAlarmWithPrefix returns
        				// with 02 still listed.
        				if(_TheDeputyHelixHighLevel_02 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_02")==false)
                                {
                                    // Resource A461 supplies the text for auxiliary sensor 2.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_02", Application.Current.FindResource("A461").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A461");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_02"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_02");
                                    // Recomputing rather than clearing keeps the flag's value
                                    // after a clear tied to what remains in ImportantAlarm.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_02";
        				}
        				_TheDeputyHelixHighLevel_02 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗暂停斗高料位报警，传感器编号：3
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装副料斗暂停斗上，用作物料位的上限保护报警，以免副料仓位物料仓位过高
                /// </remarks>
        		public bool TheDeputyHelixHighLevel_03
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_03;
        		    }
        		    set
        		    {
        				// A value equal to the stored one returns at this check without touching
        				// the shared state.
        				if(_TheDeputyHelixHighLevel_03 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_03")==false)
                                {
                                    // Resource A462 supplies the text for auxiliary sensor 3.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_03", Application.Current.FindResource("A462").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A462");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_03"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_03");
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // ImportantMassage reports the last changed signal, not the most
                            // severe or the oldest active one.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_03";
        				}
        				_TheDeputyHelixHighLevel_03 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗暂停斗超时报警，传感器编号：4
                     /// </summary>
        		public bool TheDeputyHelixHighLevel_04
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_04;
        		    }
        		    set
        		    {
        				// The timeout alarm for the holding hopper uses the same edge handling as
        				// the level sensors.
        				if(_TheDeputyHelixHighLevel_04 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_04")==false)
                                {
                                    // Resource A463 supplies the text for this timeout alarm.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_04", Application.Current.FindResource("A463").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A463");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_04"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_04");
                                    // Applies the same flag recomputation as every other clear
                                    // path in this class.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_04";
        				}
        				_TheDeputyHelixHighLevel_04 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗暂停斗低料位报警，传感器编号：5
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在副料斗暂停斗距离底部10cm的高度内,用作判断副料斗无物料信号报警，副料仓位物料仓位几乎空时发生此料位报警，称重机需要及时补充物料。
                /// </remarks>
        		public bool TheDeputyHelixHighLevel_05
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_05;
        		    }
        		    set
        		    {
        				// Example: a false write when the stored value is already false stops at
        				// this check, so ImportantMassage keeps the name of the last property that
        				// changed.
        				if(_TheDeputyHelixHighLevel_05 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_05")==false)
                                {
                                    // Resource A464 supplies the text for auxiliary sensor 5.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_05", Application.Current.FindResource("A464").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A464");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_05"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_05");
                                    // The flag is recomputed only after this key's entry is
                                    // removed.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_05";
        				}
        				_TheDeputyHelixHighLevel_05 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗吸料口高料位报警，传感器编号：6
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在长喉机头上，用作物料位的上限保护报警，以免副料仓位物料仓位过高进入长喉机头进气管，导致机头进气堵塞。
                /// </remarks>
        		public bool TheDeputyHelixHighLevel_06
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_06;
        		    }
        		    set
        		    {
        				// Only a change of this property's stored value gets past this check;
        				// writes to other properties do not affect it.
        				if(_TheDeputyHelixHighLevel_06 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_06")==false)
                                {
                                    // Resource A465 supplies the text for auxiliary sensor 6.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_06", Application.Current.FindResource("A465").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A465");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_06"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_06");
                                    // Recomputes the flag from the collection after the entry is
                                    // removed.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_06";
        				}
        				_TheDeputyHelixHighLevel_06 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗吸料口低料位报警，传感器编号：7
                     /// </summary>
        		/// <remarks>
                /// 本料位传感器安装在长喉机头的底部物料通过处，用作判断副料斗无物料信号报警，副料仓位几乎空时发生此料位报警，称重机需要及时补充物料。
                /// </remarks>
        		public bool TheDeputyHelixHighLevel_07
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_07;
        		    }
        		    set
        		    {
        				// The same edge detection keeps a steady true signal from adding the entry
        				// repeatedly.
        				if(_TheDeputyHelixHighLevel_07 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_07")==false)
                                {
                                    // Resource A466 supplies the text for auxiliary sensor 7.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_07", Application.Current.FindResource("A466").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A466");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_07"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_07");
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // Set on both edges, like every property in this class.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_07";
        				}
        				_TheDeputyHelixHighLevel_07 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗真空气控式插板阀超系统时间报警，传感器编号：8
                     /// </summary>
        		public bool TheDeputyHelixHighLevel_08
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_08;
        		    }
        		    set
        		    {
        				// The valve timeout alarm is switched by the same edge rule as the level
        				// sensors.
        				if(_TheDeputyHelixHighLevel_08 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_08")==false)
                                {
                                    // Resource A467 supplies the text for the valve timeout alarm.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_08", Application.Current.FindResource("A467").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        AddMachineAlarm("1", "A467");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_08"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_08");
                                    // Same flag recomputation as the other clears, after this
                                    // entry is removed.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_08";
        				}
        				_TheDeputyHelixHighLevel_08 = value;
        			}
        		}
                     /// <summary>
                     /// 副料斗文丘里真空吸料管超系统时间报警，传感器编号：9
                     /// </summary>
        		public bool TheDeputyHelixHighLevel_09
        		{
        		    get
        		    {
        				return _TheDeputyHelixHighLevel_09;
        		    }
        		    set
        		    {
        				// The last property in the file; it follows the shared pattern without
        				// changes.
        				if(_TheDeputyHelixHighLevel_09 != value)
        				{
        					if(value)
        					{
        					    if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_09")==false)
                                {
                                    // Resource A468 closes the auxiliary range that begins at
                                    // A460.
                                    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TheDeputyHelixHighLevel_09", Application.Current.FindResource("A468").ToString());
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = true;
                                    if (AddMachineAlarm != null)
                                    {
                                        // Called with A468 only when the entry was newly added.
                                        AddMachineAlarm("1", "A468");
                                    }
                                }

        					}
        					else
        					{
        						if(SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TheDeputyHelixHighLevel_09"))
        						{
        						    SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TheDeputyHelixHighLevel_09");
                                    // The recomputation runs only when the key was found and
                                    // removed.
                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleAlarm = HasAlarmWithPrefix(HostScaleAlarmPrefixes);
        						}                                           
        					}

                            // Records this property's name as the last changed signal.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TheDeputyHelixHighLevel_09";
        				}
        				// Stored last, after the collection, flag and message updates have run.
        				_TheDeputyHelixHighLevel_09 = value;
        			}
        		}
    }
}
