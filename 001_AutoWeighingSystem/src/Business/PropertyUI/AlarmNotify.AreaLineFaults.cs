/*
 * Keeps 24 boolean fault flags for the areas, the A/B lines and the dust removal fans, and mirrors
 * each one into the shared SystemClass.RealTimeValue.MachineAlarm state. A setter acts only when
 * its value changes. A rise to true adds the flag's own name to ImportantAlarm, with text looked
 * up from the WPF application resources by a code, and raises AddMachineAlarm("0", code) if that
 * key was new. A fall to false removes the key. On either edge the property name goes into
 * ImportantMassage before the backing field is updated. None of these setters raises
 * PropertyChanged; they only update the shared dictionary and ImportantMassage.
 */
using System.Collections.Generic;
using System.Windows;

using System.ComponentModel;
using AutoWeighingSystem.Business.Common;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// 报警至UI
    /// </summary>
    public partial class AlarmNotify : INotifyPropertyChanged
    {
        #region 主故障

        /// <summary>
        /// 1区电控箱故障
        /// </summary>
        public bool OneAreaControlBoxError
        {
            // Returns the last value the setter accepted, not a fresh check of ImportantAlarm. If
            // the key is removed from the shared dictionary by other code, this still reads true
            // until the flag is set to false.
            get { return _OneAreaControlBoxError; }
            set
            {
                // Writing the same value twice does nothing, so a caller can re-send the current
                // state repeatedly without re-adding keys, re-raising AddMachineAlarm or
                // overwriting ImportantMassage. Example: the writes false, true, true, false run
                // this body only on the second and fourth writes.
                if (_OneAreaControlBoxError != value)
                {
                    if (value == true)
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate key, and this
                        // guard prevents that. When the key is already present, the alarm event is
                        // also skipped, so AddMachineAlarm fires once per key insertion rather
                        // than once per rising edge.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaControlBoxError"))
                        {
                            // The key is the property name and the value is the text of resource
                            // A182. FindResource throws when the resource is missing and needs
                            // Application.Current, so this setter works only inside a running WPF
                            // application.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaControlBoxError", Application.Current.FindResource("A182").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                // The event is raised after the key is already in ImportantAlarm,
                                // so a handler that reads the dictionary sees this fault there.
                                // The null check lets the setter run when nobody has subscribed.
                                AddMachineAlarm("0", "A182");
                            }
                        }
                    }
                    else
                    {
                        // Clearing only removes the dictionary entry and raises no event.
                        // AddMachineAlarm handlers are therefore told when a fault starts but not
                        // when it ends.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaControlBoxError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaControlBoxError");
                    }
                    // ImportantMassage is written on both edges, so it names the flag that changed
                    // most recently, not necessarily an active one. Example: after this fault
                    // clears, ImportantMassage still names it although its key is gone from
                    // ImportantAlarm.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaControlBoxError";
                    // The backing field is stored last, so while AddMachineAlarm runs, the getter
                    // still returns the previous value, false.
                    this._OneAreaControlBoxError = value;
                }
            }
        }

        /// <summary>
        /// 1区振动电机过载
        /// </summary>
        public bool OneAreaVibrationMotorOverload
        {
            // Follows the same change-driven steps as OneAreaControlBoxError, with its own name as
            // key and resource code A183.
            get { return _OneAreaVibrationMotorOverload; }
            set
            {
                if (_OneAreaVibrationMotorOverload != value)
                {
                    if (value == true)
                    {
                        // The key is a string literal repeated in the ContainsKey, Add, Remove and
                        // ImportantMassage lines. Renaming the property without changing all four
                        // literals would split one fault across two keys.
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaVibrationMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaVibrationMotorOverload", Application.Current.FindResource("A183").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                // Trace from false to true with the key absent: the key is added
                                // with the A183 text, AddMachineAlarm("0", "A183") runs,
                                // ImportantMassage becomes this name, and then the field becomes
                                // true.
                                AddMachineAlarm("0", "A183");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaVibrationMotorOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaVibrationMotorOverload");
                    }
                    // When two flags change one after another, the later setter's write to this
                    // shared field wins. Example: setting OneAreaControlBoxError and then this
                    // flag leaves ImportantMassage naming this flag.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaVibrationMotorOverload";
                    this._OneAreaVibrationMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 1区搅拌电机过载
        /// </summary>
        public bool OneAreaStirMotorOverload
        {
            // Stir motor flag of area one, with resource code A184.
            get { return _OneAreaStirMotorOverload; }
            set
            {
                if (_OneAreaStirMotorOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaStirMotorOverload"))
                        {
                            // The resource text is read once, at the rising edge. If the
                            // application resources change later, this entry keeps the old text
                            // until the fault clears and rises again.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaStirMotorOverload", Application.Current.FindResource("A184").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A184");
                            }
                        }
                    }
                    else
                    {
                        // If the key is already absent, for instance because other code removed
                        // it, clearing leaves ImportantAlarm unchanged but still updates
                        // ImportantMassage and the field.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaStirMotorOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaStirMotorOverload");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaStirMotorOverload";
                    this._OneAreaStirMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 1区加油电机过载
        /// </summary>
        public bool OneAreaOilingMotorOverload
        {
            // Oiling motor flag of area one, with resource code A185; its behaviour is the same as
            // the flags above.
            get { return _OneAreaOilingMotorOverload; }
            set
            {
                if (_OneAreaOilingMotorOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaOilingMotorOverload"))
                        {
                            // The stored text is whatever FindResource returns, converted with
                            // ToString. A resource that is not a string would store its type's
                            // ToString output instead of readable text.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaOilingMotorOverload", Application.Current.FindResource("A185").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A185");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaOilingMotorOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaOilingMotorOverload");
                    }
                    // This name is recorded even when the value is going to false, so a reader of
                    // ImportantMassage has to check ImportantAlarm to learn whether the named
                    // fault is still active.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaOilingMotorOverload";
                    this._OneAreaOilingMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 1区收尘电机过载 
        /// </summary>
        public bool DustCollectorMotorOfZoneOneOverload
        {
            // Dust collector motor flag of zone one. Its code, A226, lies outside the A182 to A187
            // run used by the other area-one flags; every setter holds its own literal code, and
            // no code is computed from the flag's position.
            get { return _DustCollectorMotorOfZoneOneOverload; }
            set
            {
                if (_DustCollectorMotorOfZoneOneOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DustCollectorMotorOfZoneOneOverload"))
                        {
                            // Each flag has its own key, so several faults can sit in
                            // ImportantAlarm at once. Example: this flag and
                            // OneAreaControlBoxError both true gives two entries, with texts from
                            // A226 and A182.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DustCollectorMotorOfZoneOneOverload", Application.Current.FindResource("A226").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                // The "0" first argument is the same literal in every setter of
                                // this class, and only the second argument identifies the fault.
                                AddMachineAlarm("0", "A226");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DustCollectorMotorOfZoneOneOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DustCollectorMotorOfZoneOneOverload");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DustCollectorMotorOfZoneOneOverload";
                    this._DustCollectorMotorOfZoneOneOverload = value;
                }
            }
        }

        /// <summary>
        /// 2区收尘电机过载 
        /// </summary>
        public bool DustCollectorMotorOfZoneTwoOverload
        {
            // Dust collector motor flag of zone two, with resource code A227; it pairs with the
            // zone-one flag above.
            get { return _DustCollectorMotorOfZoneTwoOverload; }
            set
            {
                if (_DustCollectorMotorOfZoneTwoOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DustCollectorMotorOfZoneTwoOverload"))
                        {
                            // Raising this flag while the zone-one dust collector flag is active
                            // adds a second, separate entry; neither flag affects the other's key.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DustCollectorMotorOfZoneTwoOverload", Application.Current.FindResource("A227").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A227");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DustCollectorMotorOfZoneTwoOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DustCollectorMotorOfZoneTwoOverload");
                    }
                    // Updated on every change, so in this pair ImportantMassage tells which of the
                    // two changed last.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DustCollectorMotorOfZoneTwoOverload";
                    this._DustCollectorMotorOfZoneTwoOverload = value;
                }
            }
        }


        /// <summary>
        /// 2区电控箱故障
        /// </summary>
        public bool TwoAreaControlBoxError
        {
            // Control box flag of area two. The area-two flags use codes A215 to A218, while the
            // matching area-one flags use A182 to A185.
            get { return _TwoAreaControlBoxError; }
            set
            {
                if (_TwoAreaControlBoxError != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaControlBoxError"))
                        {
                            // The key must be unique across the whole ImportantAlarm dictionary,
                            // not only within this class. A duplicate name used elsewhere would
                            // make this guard skip both the insertion and the event.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaControlBoxError", Application.Current.FindResource("A215").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A215");
                            }
                        }
                    }
                    else
                    {
                        // Falling edge: the entry is removed, so only flags that are currently
                        // true stay as entries written by these setters.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaControlBoxError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaControlBoxError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaControlBoxError";
                    this._TwoAreaControlBoxError = value;
                }
            }
        }

        /// <summary>
        /// 2区振动电机过载
        /// </summary>
        public bool TwoAreaVibrationMotorOverload
        {
            // Vibration motor flag of area two, with resource code A216.
            get { return _TwoAreaVibrationMotorOverload; }
            set
            {
                if (_TwoAreaVibrationMotorOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaVibrationMotorOverload"))
                        {
                            // The text comes from the application's resource dictionaries at the
                            // time of the rising edge, so switching resource sets between faults
                            // changes only the texts of later entries.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaVibrationMotorOverload", Application.Current.FindResource("A216").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A216");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaVibrationMotorOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaVibrationMotorOverload");
                    }
                    // Written before the field is stored, so code that reacts to ImportantMassage
                    // changing reads the old value from this getter.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaVibrationMotorOverload";
                    this._TwoAreaVibrationMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 2区搅拌电机过载
        /// </summary>
        public bool TwoAreaStirMotorOverload
        {
            // Stir motor flag of area two, with resource code A217.
            get { return _TwoAreaStirMotorOverload; }
            set
            {
                if (_TwoAreaStirMotorOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaStirMotorOverload"))
                        {
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaStirMotorOverload", Application.Current.FindResource("A217").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                // The event arguments are the literal code, not the looked-up
                                // text, so handlers get "A217" and must resolve the text
                                // themselves if they need it.
                                AddMachineAlarm("0", "A217");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaStirMotorOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaStirMotorOverload");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaStirMotorOverload";
                    // After this line the flag and the dictionary agree again: true means the key
                    // was present or was just added, and false means the key was just removed or
                    // was absent.
                    this._TwoAreaStirMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 2区加油电机过载
        /// </summary>
        public bool TwoAreaOilingMotorOverload
        {
            // Oiling motor flag of area two, with resource code A218.
            get { return _TwoAreaOilingMotorOverload; }
            set
            {
                if (_TwoAreaOilingMotorOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaOilingMotorOverload"))
                        {
                            // When a resource lookup fails, the exception leaves the setter after
                            // the equality check but before the field is stored. The flag stays
                            // false, so the next write of true tries again.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaOilingMotorOverload", Application.Current.FindResource("A218").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A218");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaOilingMotorOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaOilingMotorOverload");
                    }
                    // Every shown setter writes this same field, so it holds a single name at any
                    // moment, not a list of changes.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaOilingMotorOverload";
                    this._TwoAreaOilingMotorOverload = value;
                }
            }
        }

        /// <summary>
        /// 1区除尘器满
        /// </summary>
        public bool OneAreaPrecipitronFull
        {
            // Dust remover full flag of area one, with resource code A186; it sits next to A185
            // although it is declared after the area-two motor flags.
            get { return _OneAreaPrecipitronFull; }
            set
            {
                if (_OneAreaPrecipitronFull != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaPrecipitronFull"))
                        {
                            // A rising edge while AddMachineAlarm has no subscriber still records
                            // the fault in ImportantAlarm. Only the event is lost, and it is not
                            // replayed when a handler subscribes later.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("OneAreaPrecipitronFull", Application.Current.FindResource("A186").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A186");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("OneAreaPrecipitronFull"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("OneAreaPrecipitronFull");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "OneAreaPrecipitronFull";
                    this._OneAreaPrecipitronFull = value;
                }
            }
        }

        /// <summary>
        /// 2区除尘器满
        /// </summary>
        public bool TwoAreaPrecipitronFull
        {
            // Dust remover full flag of area two, with resource code A187.
            get { return _TwoAreaPrecipitronFull; }
            set
            {
                if (_TwoAreaPrecipitronFull != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaPrecipitronFull")) 
                        {
                            // Uses the same shared dictionary as every other flag in this class,
                            // so consumers of ImportantAlarm cannot tell the regions apart except
                            // by key name.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("TwoAreaPrecipitronFull", Application.Current.FindResource("A187").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A187");
                            }
                        }
                    }
                    else
                    {
                        // Clearing runs only after an earlier true was stored, because the
                        // equality gate ignores a false written while the field is already false.
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("TwoAreaPrecipitronFull")) 
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("TwoAreaPrecipitronFull");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "TwoAreaPrecipitronFull";
                    this._TwoAreaPrecipitronFull = value;
                }
            }
        }

        #endregion

        #region Line报警

        /// <summary>
        /// A秤喂料过载
        /// </summary>
        public bool A_LineFeedOverload
        {
            // Feed overload flag of scale A. The line flags use the same ImportantAlarm dictionary
            // and ImportantMassage field as the area flags.
            get { return _A_LineFeedOverload; }
            set
            {
                if (_A_LineFeedOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("A_LineFeedOverload"))
                        {
                            // Resource code A188. Codes in this region run from A188 to A193, but
                            // not in declaration order; see the powder and liquid flags below.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("A_LineFeedOverload", Application.Current.FindResource("A188").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A188");
                            }
                        }                        
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("A_LineFeedOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("A_LineFeedOverload");
                    }
                    // Records this name on every change, including when the overload clears.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "A_LineFeedOverload";
                    this._A_LineFeedOverload = value;
                }
            }
        }

        /// <summary>
        /// B秤喂料过载
        /// </summary>
        public bool B_LineFeedOverload
        {
            // Feed overload flag of scale B, with resource code A189.
            get { return _B_LineFeedOverload; }
            set
            {
                if (_B_LineFeedOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("B_LineFeedOverload"))
                        {
                            // Trace from true to false: the setter skips the add branch, removes
                            // the B_LineFeedOverload key if present, sets ImportantMassage, and
                            // then stores false; no event is raised.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("B_LineFeedOverload", Application.Current.FindResource("A189").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A189");
                            }
                        }                        
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("B_LineFeedOverload")) 
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("B_LineFeedOverload");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "B_LineFeedOverload";
                    this._B_LineFeedOverload = value;
                }
            }
        }

        /// <summary>
        /// A粉料不下料
        /// </summary>
        public bool A_LinePowderPartialError
        {
            // Powder not discharging flag of line A, with resource code A190.
            get { return _A_LinePowderPartialError; }
            set
            {
                if (_A_LinePowderPartialError != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("A_LinePowderPartialError"))
                        {
                            // The text is cached in the dictionary entry rather than looked up
                            // when read, so the entry shows the text that was current when the
                            // fault appeared.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("A_LinePowderPartialError", Application.Current.FindResource("A190").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A190");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("A_LinePowderPartialError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("A_LinePowderPartialError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "A_LinePowderPartialError";
                    this._A_LinePowderPartialError = value;
                }
            }
        }

        /// <summary>
        /// B粉料不下料
        /// </summary>
        public bool B_LinePowderPartialError
        {
            // Powder not discharging flag of line B.
            get { return _B_LinePowderPartialError; }
            set
            {
                if (_B_LinePowderPartialError != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("B_LinePowderPartialError"))
                        {
                            // Uses resource code A192, while A191 belongs to
                            // A_LineLiquidPartialError below. Codes here follow each setter's own
                            // literal, not the order of declaration.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("B_LinePowderPartialError", Application.Current.FindResource("A192").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A192");
                            }
                        }                        
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("B_LinePowderPartialError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("B_LinePowderPartialError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "B_LinePowderPartialError";
                    this._B_LinePowderPartialError = value;
                }
            }
        }

        /// <summary>
        /// A液料不下料
        /// </summary>
        public bool A_LineLiquidPartialError
        {
            // Liquid not discharging flag of line A, with resource code A191.
            get { return _A_LineLiquidPartialError; }
            set
            {
                if (_A_LineLiquidPartialError != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("A_LineLiquidPartialError"))
                        {
                            // A dictionary entry added here stays until this same setter receives
                            // false, because only this setter's else branch removes this key among
                            // the code shown.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("A_LineLiquidPartialError", Application.Current.FindResource("A191").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A191");
                            }
                        }    
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("A_LineLiquidPartialError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("A_LineLiquidPartialError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "A_LineLiquidPartialError";
                    this._A_LineLiquidPartialError = value;
                }
            }
        }

        /// <summary>
        /// B液料不下料
        /// </summary>
        public bool B_LineLiquidPartialError
        {
            // Liquid not discharging flag of line B, with resource code A193, the last code of the
            // line region.
            get { return _B_LineLiquidPartialError; }
            set
            {
                if (_B_LineLiquidPartialError != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("B_LineLiquidPartialError"))
                        {

                            // Like the others, it adds only when the key is absent, so a second
                            // true edge after a missed clear does not add a duplicate or raise a
                            // second event.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("B_LineLiquidPartialError", Application.Current.FindResource("A193").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A193");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("B_LineLiquidPartialError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("B_LineLiquidPartialError");
                    }
                    // If all six line flags change one after another, ImportantMassage ends up
                    // naming whichever was set last.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "B_LineLiquidPartialError";
                    this._B_LineLiquidPartialError = value;
                }
            }
        }
        #endregion

        #region 除尘报警

        /// <summary>
        /// 主风机过载
        /// </summary>
        public bool HostFanOverload
        {
            // Main fan overload flag, the first of the dust removal flags, which use codes A194 to
            // A199 in declaration order.
            get { return _HostFanOverload; }
            set
            {
                // The gate compares against the stored field, so a value written before the setter
                // first runs is compared with the field's default, false, and a first write of
                // false does nothing.
                if (_HostFanOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostFanOverload"))
                        { 
                            // Resource code A194; the entry is keyed by the property name like
                            // every other flag, not by the code.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostFanOverload", Application.Current.FindResource("A194").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A194");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostFanOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostFanOverload");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostFanOverload";
                    this._HostFanOverload = value;
                }
            }
        }

        /// <summary>
        /// 副风机过载
        /// </summary>
        public bool DeputyFanOverload
        {
            // Secondary fan overload flag, with resource code A195.
            get { return _DeputyFanOverload; }
            set
            {
                if (_DeputyFanOverload != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyFanOverload"))
                        {
                            // The main and secondary fan flags keep separate keys, so both can
                            // appear in ImportantAlarm at the same time.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyFanOverload", Application.Current.FindResource("A195").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A195");
                            }
                        }                    
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyFanOverload"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyFanOverload");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyFanOverload";
                    this._DeputyFanOverload = value;
                }
            }
        }

        /// <summary>
        /// 主风机卸料未完成
        /// </summary>
        public bool HostDischargeError
        {
            // Main fan discharge not finished flag, with resource code A196.
            get { return _HostDischargeError; }
            set
            {
                if (_HostDischargeError != value)
                {
                    if (value == true)
                    {
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostDischargeError"))
                        {
                            // If AddMachineAlarm throws, the key is already in ImportantAlarm but
                            // the field is not updated. A later true write then passes the gate,
                            // finds the key, and raises no event.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostDischargeError", Application.Current.FindResource("A196").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A196");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostDischargeError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostDischargeError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostDischargeError";
                    this._HostDischargeError = value;
                }
            }
        }

        /// <summary>
        /// 主风机中间料斗卸料未完成
        /// </summary>
        public bool HostMiddleBucketDischargeError
        {
            // Main fan middle hopper discharge not finished flag, with resource code A197.
            get { return _HostMiddleBucketDischargeError; }
            set
            {
                if (_HostMiddleBucketDischargeError != value)
                {
                    if (value == true)
                    {                      

                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMiddleBucketDischargeError"))
                        {
                            // This flag sits separately from HostDischargeError, so the main fan's
                            // discharge and its middle hopper discharge can be flagged and cleared
                            // independently.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("HostMiddleBucketDischargeError", Application.Current.FindResource("A197").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A197");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("HostMiddleBucketDischargeError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("HostMiddleBucketDischargeError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "HostMiddleBucketDischargeError";
                    this._HostMiddleBucketDischargeError = value;
                }
            }
        }

        /// <summary>
        /// 副风机卸料未完成
        /// </summary>
        public bool DeputyDischargeError
        {
            // Secondary fan discharge not finished flag, with resource code A198.
            get { return _DeputyDischargeError; }
            set
            {
                if (_DeputyDischargeError != value)
                {
                    if (value == true)
                    {                        

                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyDischargeError"))
                        {
                            // Added with the text current at this moment, under the key
                            // DeputyDischargeError, which must match the literals in the Remove
                            // and ImportantMassage lines below.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyDischargeError", Application.Current.FindResource("A198").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A198");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyDischargeError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyDischargeError");
                    }
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyDischargeError";
                    this._DeputyDischargeError = value;
                }
            }
        }

        /// <summary>
        /// 副风机中间料斗卸料未完成
        /// </summary>
        public bool DeputyMiddleBucketDischargeError
        {
            // Secondary fan middle hopper discharge not finished flag, with resource code A199,
            // the last code in this class.
            get { return _DeputyMiddleBucketDischargeError; }
            set
            {
                if (_DeputyMiddleBucketDischargeError != value)
                {
                    if (value == true)
                    {
                       
                        if (!SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMiddleBucketDischargeError"))
                        {
                            // Rising edge with the key absent: the key is stored with the A199
                            // text, then AddMachineAlarm("0", "A199") is raised if anyone
                            // subscribed.
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Add("DeputyMiddleBucketDischargeError", Application.Current.FindResource("A199").ToString());
                            // Add添加报警事件
                            if (null != AddMachineAlarm)
                            {
                                AddMachineAlarm("0", "A199");
                            }
                        }
                    }
                    else
                    {
                        if (SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.ContainsKey("DeputyMiddleBucketDischargeError"))
                            SystemClass.RealTimeValue.MachineAlarm.ImportantAlarm.Remove("DeputyMiddleBucketDischargeError");
                    }
                    // Written on both edges, as in every setter here, so after this flag clears
                    // ImportantMassage still names it.
                    SystemClass.RealTimeValue.MachineAlarm.ImportantMassage = "DeputyMiddleBucketDischargeError";
                    // Storing the value last closes the change; a repeated write of the same value
                    // is now stopped by the equality gate.
                    this._DeputyMiddleBucketDischargeError = value;
                }
            }
        }

        #endregion
    }
}
