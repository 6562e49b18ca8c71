/*
 * Turns one batch of device readings into the live state the rest of the program reads. The
 * handler walks each entry, uses its Title to pick a configured device list, finds the device
 * whose IO_Address equals each returned address, and lets that device's Title choose the target.
 * Weights go to SystemClass.RealTimeValue; handshake, mode and light flags go to this control, its
 * scale objects and shared notify objects; alarms go to MachineAlarm; tuning numbers go to
 * systemParameterModel. Numbers go through decimal.Parse or double.Parse, and every flag is true
 * only for the exact text "1". Each group has its own try/catch logging under Log.LogType.Host, so
 * one failing group does not stop the other entries.
 */
using AutoWeighingSystem.Business.Common;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using OPC.AutoWeighingSystem;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using GroupDevice = AutoWeighingSystem.Business.Common.GroupDevice;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine {
    /// <summary>
    /// 自定义的模板类，类名必须是CustomTemplate
    /// </summary>
    public partial class CustomTemplate : Control {
        #region 处理用户控件数据

        /// <summary>
        /// 读取设备返回值实时值委托
        /// </summary>
        /// <param name="moreDeviceValue"></param>
        private void RealTimeReadValue_DeviceActionComplete(List<GroupDevice.MoreDeviceValue> moreDeviceValue) {

            // The outer try catches only what the per-group blocks cannot reach. That means a null
            // list passed in, or a null entry in it, which throws when its AddressValue is read.
            // Such an exception is logged and ends the whole call, so entries after a null entry
            // in the same batch are not processed. Errors inside a group are caught one level
            // lower, and the loop then goes on to the next entry.
            try {
                // Entries are handled in list order and each one stands alone. If the same group
                // Title appears twice in a batch, the later entry overwrites any target the
                // earlier one set. Nothing is reset between entries or between calls, so a target
                // keeps its last written value until some later batch carries its address again.
                foreach (var tempDeviceValue in moreDeviceValue) {
                    // A null AddressValue means the entry carries no readings, and skipping it
                    // keeps the group loops below from throwing on a null collection. An empty
                    // AddressValue is not skipped, but it runs no iterations below. Either way no
                    // target changes for that entry.
                    if (tempDeviceValue.AddressValue == null) {
                        continue;
                    }

                    // The entry's Title names a group and picks which configured list resolves its
                    // addresses: gScaleValue, gHandshake, gMeasurement, gAlarm, gHelixFanAlarm,
                    // gHelixMaterialLevelAlarm or gSystemDoubleParameter. A Title that matches no
                    // case, including a null Title, reaches default and is ignored without a log
                    // entry. A new group therefore needs both a case here and a device list to
                    // search.
                    switch (tempDeviceValue.Title) {
                        // Weight readings arrive as text and are parsed to decimal before being
                        // stored. decimal.Parse follows the current culture's number format, so
                        // the separator in the returned text must match that culture.
                        case "ScaleValue":

                            // This try covers only the ScaleValue group. Text that decimal.Parse
                            // rejects throws: null, empty, non-numeric or outside the decimal
                            // range. The exception is logged and the remaining addresses of this
                            // entry are abandoned. Weights already written earlier in the same
                            // entry stay written, and entries for other groups are still
                            // processed.
                            try {
                                // Each returned address is resolved on its own, and the writes
                                // happen in the enumeration order of AddressValue.Keys. If two
                                // addresses resolve to the same Title, the one enumerated later
                                // wins.
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    // Lookup is a linear scan of the configured devices for every
                                    // address, so the cost grows as addresses times devices. For
                                    // example, 7 addresses against 7 scale devices can take up to
                                    // 49 comparisons. A null gScaleValue or listDevices throws
                                    // here and is caught by this group's catch.
                                    foreach (var tempDevice in gScaleValue.listDevices) {
                                        // An address is used only if some configured device has
                                        // exactly the same IO_Address. An address with no match is
                                        // skipped silently, so an address changed in configuration
                                        // but not on the device leaves its target at the old value
                                        // and writes nothing to the log.
                                        if (tempDevice.IO_Address == tempDictionaryKey) {
                                            // The device's Title, not its address, decides the
                                            // target, so an address can change in configuration
                                            // without code changes as long as the Title stays the
                                            // same. This switch has no default: a Title with no
                                            // case here falls out with no effect.
                                            switch (tempDevice.Title) {
                                                // Host, Deputy and Liquid each have two weights,
                                                // ScaleValue and MiddleScaleValue, kept on their own
                                                // real-time object. Example: the text "250.3" on the
                                                // address configured as HostScaleValue sets
                                                // HostRealTimeValue.ScaleValue to 250.3m under a
                                                // culture that uses a dot as the decimal separator.
                                                case "HostScaleValue":
                                                    SystemClass.RealTimeValue.HostRealTimeValue.ScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                // The middle weight lands on the same
                                                // HostRealTimeValue object as the main weight, so
                                                // both Host values can be read from one place. The
                                                // Title prefix must match the object it writes when
                                                // a case is added.
                                                case "HostMiddleScaleValue":
                                                    SystemClass.RealTimeValue.HostRealTimeValue.MiddleScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                // The Deputy pair mirrors the Host pair, writing
                                                // DeputyRealTimeValue.
                                                case "DeputyScaleValue":
                                                    SystemClass.RealTimeValue.DeputyRealTimeValue.ScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "DeputyMiddleScaleValue":
                                                    SystemClass.RealTimeValue.DeputyRealTimeValue.MiddleScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                // The Liquid pair mirrors the Host pair, writing
                                                // LiquidRealTimeValue.
                                                case "LiquidScaleValue":
                                                    SystemClass.RealTimeValue.LiquidRealTimeValue.ScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "LiquidMiddleScaleValue":
                                                    SystemClass.RealTimeValue.LiquidRealTimeValue.MiddleScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                // RubberScaleValue goes to currentRubberNotify
                                                // instead of a …RealTimeValue object, and it is the
                                                // only rubber weight in this switch; there is no
                                                // rubber middle value.
                                                case "RubberScaleValue":
                                                    SystemClass.RealTimeValue.currentRubberNotify.ScaleValue = decimal.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                            }
                                            // Leaving the device scan after the first match means
                                            // only the first configured device with this
                                            // IO_Address is applied. A second device sharing that
                                            // address is never looked at for this key.
                                            break;
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // Every group logs with Log.LogType.Host, whichever scale the
                                // failing value belonged to.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }

                            break;
                        // Every handshake value is a flag that is true only when the text is
                        // exactly "1". "0", "", " 1", "true" and "True" all give false. Unlike the
                        // numeric groups, the comparison itself cannot throw.
                        case "Handshake":

                            // Failures in this group come from things such as a null gHandshake
                            // list or a null target object like H_CallA or MDPLCAUTO. Such a
                            // failure is logged, and the remaining handshake addresses of this
                            // entry are skipped while earlier ones stay applied.
                            try {
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    foreach (var tempDevice in gHandshake.listDevices) {
                                        // This is the same exact-address match as the weight
                                        // group. The indexer on AddressValue below cannot miss,
                                        // because the key was taken from AddressValue.Keys itself.
                                        if (tempDevice.IO_Address == tempDictionaryKey) {
                                            // Handshake Titles cover call, mode, transfer, rubber
                                            // and line-light signals. Titles without a case reach
                                            // the default at the end and are ignored.
                                            switch (tempDevice.Title) {
                                                // Line A's call is split into two flags on H_CallA,
                                                // Start and Request, read from separate addresses.
                                                // Each is overwritten in every batch that carries
                                                // its address. Example: "1" sets Start true, a later
                                                // "0" sets it false, and a batch without the address
                                                // leaves it true.
                                                case "CallStartA":
                                                    //上位机呼叫启动A请求
                                                    H_CallA.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Request is set independently of Start, so the two
                                                // can change in different batches and briefly
                                                // disagree. Code that reads H_CallA must handle any
                                                // combination of the two.
                                                case "CallRequestA":
                                                    //上位机呼叫请求A
                                                    H_CallA.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Line B mirrors line A on H_CallB. When a signal is
                                                // added to one line, the other needs the same
                                                // change.
                                                case "CallStartB":
                                                    //上位机呼叫启动B请求
                                                    H_CallB.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "CallRequestB":
                                                    //上位机呼叫请求B
                                                    H_CallB.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // AUTO and MANUAL arrive as separate addresses and
                                                // are stored separately. Nothing here stops both
                                                // from being true, or both false, at the same time,
                                                // so any check that they exclude each other has to
                                                // happen where MDPLCAUTO and MDPLCManual are read.
                                                case "AUTO":
                                                    //主机PLC自动请求
                                                    MDPLCAUTO.DeviceValue = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MANUAL":
                                                    //主机PLC手动请求
                                                    MDPLCManual.DeviceValue = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // LOCAL writes one comparison result to two places:
                                                // the shared systemParametersNotify.MainLocal and
                                                // this control's MDCallLocal. After this case runs
                                                // they hold the same value.
                                                case "LOCAL":
                                                    SystemClass.RealTimeValue.systemParametersNotify.MainLocal = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    //该通信信号操作系统实际并无实际作用，无需上发与订阅。
                                                    MDCallLocal.DeviceValue = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // REMOTE follows the LOCAL pattern, writing
                                                // MainRemote and MDCallRemote.
                                                case "REMOTE":
                                                    SystemClass.RealTimeValue.systemParametersNotify.MainRemote = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    //该通信信号操作系统实际并无实际作用，无需上发与订阅。
                                                    MDCallRemote.DeviceValue = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                #region 主机配方文件传输握手（上传、下载）
                                                // These writes are guarded by a null check on
                                                // HostScale. When HostScale is null the value is
                                                // dropped rather than kept for later, so only the
                                                // next batch that carries this address can set the
                                                // flag once HostScale exists.
                                                case "HostDownloadStart":
                                                    //主机配方文件传入请求
                                                    if (HostScale != null) {
                                                        // H_DownLoadFormula is reached through HostScale, so
                                                        // the flag belongs to that scale object and not to
                                                        // this control.
                                                        HostScale.H_DownLoadFormula.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // The Request half of the download pair comes from
                                                // its own address and is guarded the same way as
                                                // Start.
                                                case "HostDownloadRequest":
                                                    //主机配方文件传出请求
                                                    if (HostScale != null) {
                                                        HostScale.H_DownLoadFormula.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // The upload pair uses H_UploadWeighing, while the
                                                // download pair above uses H_DownLoadFormula. Start
                                                // and Request of each pair come from separate
                                                // addresses and may change in different batches.
                                                case "HostUploadStart":
                                                    //主机称量完成启动
                                                    if (HostScale != null) {
                                                        HostScale.H_UploadWeighing.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // This is the last Host transfer signal. All four
                                                // are skipped together while HostScale is null, and
                                                // no error is logged.
                                                case "HostUploadRequest":
                                                    //主机称量完成请求
                                                    if (HostScale != null) {
                                                        HostScale.H_UploadWeighing.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }

                                                    break;
                                                #endregion
                                                #region 副机配方文件传输握手（上传、下载）
                                                // The Deputy transfer handshake has the same shape
                                                // as the Host block but is guarded by DeputyScale,
                                                // so a missing Deputy scale object drops these four
                                                // signals without error.
                                                case "DeputyDownloadStart":
                                                    //副机配方文件传入请求
                                                    if (DeputyScale != null) {
                                                        DeputyScale.H_DownLoadFormula.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // Download Request for Deputy, guarded like Start.
                                                case "DeputyDownloadRequest":
                                                    //副机配方文件传出请求
                                                    if (DeputyScale != null) {
                                                        DeputyScale.H_DownLoadFormula.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // The Deputy upload pair writes
                                                // DeputyScale.H_UploadWeighing.
                                                case "DeputyUploadStart":
                                                    //副机称量完成启动
                                                    if (DeputyScale != null) {
                                                        DeputyScale.H_UploadWeighing.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                case "DeputyUploadRequest":
                                                    //副机称量完成请求
                                                    if (DeputyScale != null) {
                                                        DeputyScale.H_UploadWeighing.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                #endregion
                                                #region 液体配方文件传输握手（上传、下载）
                                                // The Liquid transfer handshake is guarded by
                                                // LiquidScale in the same way, and its four signals
                                                // are dropped while LiquidScale is null.
                                                case "LiquidDownloadStart":
                                                    //液体配方文件传入请求
                                                    if (LiquidScale != null) {
                                                        LiquidScale.H_DownLoadFormula.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // Download Request for Liquid, guarded like Start.
                                                case "LiquidDownloadRequest":
                                                    //液体配方文件传出请求
                                                    if (LiquidScale != null) {
                                                        LiquidScale.H_DownLoadFormula.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                // The Liquid upload pair writes
                                                // LiquidScale.H_UploadWeighing.
                                                case "LiquidUploadStart":
                                                    //液体称量完成启动
                                                    if (LiquidScale != null) {
                                                        LiquidScale.H_UploadWeighing.Start = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                case "LiquidUploadRequest":
                                                    //液体称量完成请求
                                                    if (LiquidScale != null) {
                                                        LiquidScale.H_UploadWeighing.Request = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    }
                                                    break;
                                                #endregion
                                                // Rubber signals are assigned straight to members of
                                                // this control. There is no owning object that could
                                                // be null, so no guard is needed.
                                                case "RubberUploadStart":        //胶块配方上传启动
                                                    RubberUploadStart = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberUploadRequest":      //胶块配方上传请求
                                                    RubberUploadRequest = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberCallStart":          //胶块称量启动
                                                    RubberCallStart = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberCallRequest":        //胶块称量请求
                                                    RubberCallRequest = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Rubber_AUTO and Rubber_MANUAL are independent
                                                // flags, like the main AUTO and MANUAL above, and
                                                // nothing here keeps them exclusive.
                                                case "Rubber_AUTO":              //胶块PLC自动请求
                                                    Rubber_AUTO = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "Rubber_MANUAL":            //胶块PLC手动请求
                                                    Rubber_MANUAL = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberLaser":              //胶块供料激光
                                                    RubberLaser = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The device Title DeliverRubberLaser sets the
                                                // member RubberDeliverLaser. The two names differ in
                                                // word order, so searching the code for one will not
                                                // find the other.
                                                case "DeliverRubberLaser":       //胶块输送激光
                                                    RubberDeliverLaser = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Both conveyor flags are true only for the text
                                                // "1". An empty or missing-digit reading in a batch
                                                // stores false rather than leaving the old value.
                                                case "MeasuringConveyor":        //胶块计量输送带动作
                                                    MeasuringConveyor = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "FeedingConveyor":          //胶块加料输送带动作
                                                    FeedingConveyor = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The ready, calling, metering and discharging
                                                // signals for lines A and B all go to
                                                // SystemClass.RealTimeValue.lightsNotify. That is
                                                // shared state rather than a field of this control,
                                                // so other code can read these values without going
                                                // through this control.
                                                case "DischargeAReady":          //A线放行准备好信号
                                                    SystemClass.RealTimeValue.lightsNotify.ADischargeReady = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DischargeBReady":          //B线放行准备好信号
                                                    SystemClass.RealTimeValue.lightsNotify.BDischargeReady = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Calling, metering and discharging each have an A
                                                // and a B Title writing the matching A or B property
                                                // on lightsNotify. The line letter sits at the end
                                                // of the Title but at the start of the property
                                                // name, for example CallingA writes ACall.
                                                case "CallingA":                 //A线称量呼叫中信号
                                                    SystemClass.RealTimeValue.lightsNotify.ACall = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "CallingB":                 //B线称量呼叫中信号
                                                    SystemClass.RealTimeValue.lightsNotify.BCall = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MeteringA":                //A线称量中信号
                                                    SystemClass.RealTimeValue.lightsNotify.AMetering = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MeteringB":                //B线称量中信号
                                                    SystemClass.RealTimeValue.lightsNotify.BMetering = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DischargeA":               //A线卸料中信号
                                                    SystemClass.RealTimeValue.lightsNotify.ADischarge = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DischargeB":               //B线卸料中信号
                                                    SystemClass.RealTimeValue.lightsNotify.BDischarge = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;

                                                // Handshake devices configured in gHandshake without
                                                // a case here are matched and then ignored.
                                                default:
                                                    break;
                                            }
                                            // As in the weight group, the scan stops at the first
                                            // device with this address.
                                            break;
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // A logged handshake failure leaves the flags written before it in
                                // place. There is no rollback, so a batch can be applied only in
                                // part.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }

                            break;
                        // Measurement has a single known Title, Running, which sets MDPLCRUNNING.
                        // Every other device in gMeasurement is matched and ignored.
                        case "Measurement":

                            try {
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    foreach (var tempDevice in gMeasurement.listDevices) {
                                        // Same exact IO_Address match as above, and here too only
                                        // the first matching device is used, because of the break
                                        // after the switch.
                                        if (tempDevice.IO_Address == tempDictionaryKey) {

                                            switch (tempDevice.Title) {
                                                // Running is true only for "1". A batch that carries
                                                // "0" for it, or any other text, stores false.
                                                case "Running":
                                                    //主控机运行信号
                                                    MDPLCRUNNING.DeviceValue = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // A failure here, such as a null gMeasurement, skips only the
                                // Measurement entry.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }

                            break;
                        // Each alarm Title maps to the MachineAlarm property of the same name and
                        // is true only for "1". An alarm goes false only when a batch carries some
                        // other text for its address. An alarm whose address is missing from a
                        // batch keeps its previous value, so nothing here clears alarms on its
                        // own.
                        case "Alarm":

                            try {
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    foreach (var tempDevice in gAlarm.listDevices) {
                                        // Unlike the weight, handshake, measurement and parameter
                                        // groups, there is no break after this switch. The scan
                                        // continues, so every configured device whose IO_Address
                                        // equals the key is applied, and two alarm devices sharing
                                        // one address both receive the same value.
                                        if (tempDevice.IO_Address == tempDictionaryKey) {
                                            switch (tempDevice.Title) {
                                                case "HostTimeout":

                                                    //解除锁定之后并不自动解除以下报警，需等待下一次反馈
                                                    //如果PLC此时依然未开机，系统依然会以为主机成功开启，需要注意。
                                                    SystemClass.RealTimeValue.MachineAlarm.HostTimeout = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Host alarms cover blower and vibration motor
                                                // overload, read value out of range, communication,
                                                // middle bucket motion motor overload, scrap, fan
                                                // overload and discharge errors. Each is a separate
                                                // flag with no link to the others.
                                                case "HostBlowerOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostBlowerOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostVibrationMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostVibrationMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostSaidReadValueOverRange":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostSaidReadValueOverRange = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostCommunicationAnomaly":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostCommunicationAnomaly = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMiddleBucketMotionMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMiddleBucketMotionMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Scrap alarms exist for the main and the middle
                                                // bucket of each scale. The middle-bucket Titles use
                                                // a lowercase m (HostmiddleBucketScrap,
                                                // DeputymiddleBucketScrap, LiquidmiddleBucketScrap),
                                                // and the switch on strings is case-sensitive, so
                                                // configuration must spell them exactly this way.
                                                case "HostScrap"://主秤报废报警
                                                    SystemClass.RealTimeValue.MachineAlarm.HostScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostmiddleBucketScrap"://主秤中间斗报废报警
                                                    SystemClass.RealTimeValue.MachineAlarm.HostmiddleBucketScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Deputy alarms repeat the Host set under the Deputy
                                                // prefix, with the same flag-per-Title rule.
                                                case "DeputyTimeout":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyTimeout = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyBlowerOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyBlowerOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyVibrationMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyVibrationMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputySaidReadValueOverRange":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputySaidReadValueOverRange = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyCommunicationAnomaly":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyCommunicationAnomaly = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMiddleBucketMotionMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMiddleBucketMotionMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyScrap"://副秤报废报警
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputymiddleBucketScrap"://副秤中间斗报废报警
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputymiddleBucketScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Liquid alarms share timeout, range, communication
                                                // and scrap with the other scales. In place of the
                                                // blower and vibration flags they have
                                                // LiquidMotorOverload, LiquidStressShortage and
                                                // LiquidEmergencyStop.
                                                case "LiquidTimeout":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidTimeout = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidStressShortage":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidStressShortage = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidSaidReadValueOverRange":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidSaidReadValueOverRange = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidCommunicationAnomaly":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidCommunicationAnomaly = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidEmergencyStop":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidEmergencyStop = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidScrap"://液体报废报警
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidmiddleBucketScrap"://液体中间斗报废报警
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidmiddleBucketScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The numbered metering alarms run from NO_1 to
                                                // NO_12 for each of Host, Deputy and Liquid, and the
                                                // number in the Title is the number in the property.
                                                // Example: HostMeteringOverproof_NO_7 reading "1"
                                                // sets MachineAlarm.HostMeteringOverproof_NO_7 true.
                                                // A NO_13 Title would fall to default.
                                                case "HostMeteringOverproof_NO_1":
                                                    //主秤投料超次报警
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_9":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_9 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_10":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_10 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_11":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_11 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_12":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_12 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The Deputy numbered alarms follow the same 1-to-12
                                                // pattern.
                                                case "DeputyMeteringOverproof_NO_1":
                                                    //副秤投料超次报警
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_9":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_9 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_10":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_10 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_11":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_11 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_12":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_12 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The Liquid numbered alarms follow the same 1-to-12
                                                // pattern.
                                                case "LiquidMeteringOverproof_NO_1":
                                                    //液体秤投料超次报警
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_9":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_9 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_10":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_10 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_11":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_11 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_12":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_12 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // OneAreaLowDataLevel runs from NO_1 to NO_12, and
                                                // TwoAreaLowDataLevel below has the same range. The
                                                // number in the Title carries over unchanged into
                                                // the property name.
                                                case "OneAreaLowDataLevel_NO_1":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_9":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_9 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_10":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_10 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_11":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_11 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_12":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_12 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The area two set mirrors area one, twelve flags.
                                                case "TwoAreaLowDataLevel_NO_1":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_9":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_9 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_10":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_10 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_11":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_11 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_12":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_12 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The liquid sets have only eight numbered entries
                                                // per area, NO_1 to NO_8, against twelve for
                                                // OneAreaLowDataLevel and TwoAreaLowDataLevel. A
                                                // configured Title such as
                                                // OneAreaLiquidLowDataLevel_NO_9 would match its
                                                // address and then fall to default.
                                                case "OneAreaLiquidLowDataLevel_NO_1":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The area one equipment alarms are control box
                                                // error plus vibration, stir and oiling motor
                                                // overloads. Area two repeats them under TwoArea
                                                // below.
                                                case "OneAreaControlBoxError":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaControlBoxError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaVibrationMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaVibrationMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaStirMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaStirMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaOilingMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaOilingMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // TwoAreaLiquidLowDataLevel also stops at NO_8.
                                                case "TwoAreaLiquidLowDataLevel_NO_1":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_2":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_3":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_4":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_4 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_5":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_5 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_6":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_6 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_7":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_7 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_8":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_8 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaControlBoxError":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaControlBoxError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaVibrationMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaVibrationMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaStirMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaStirMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaOilingMotorOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaOilingMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Precipitron-full alarms come as one flag per area.
                                                case "OneAreaPrecipitronFull":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaPrecipitronFull = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaPrecipitronFull":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaPrecipitronFull = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The line alarms are feed overload, powder partial
                                                // error and liquid partial error for line A, with
                                                // the same set for line B.
                                                case "A_LineFeedOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.A_LineFeedOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "B_LineFeedOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.B_LineFeedOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "A_LinePowderPartialError":
                                                    SystemClass.RealTimeValue.MachineAlarm.A_LinePowderPartialError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "A_LineLiquidPartialError":
                                                    SystemClass.RealTimeValue.MachineAlarm.A_LineLiquidPartialError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "B_LinePowderPartialError":
                                                    SystemClass.RealTimeValue.MachineAlarm.B_LinePowderPartialError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "B_LineLiquidPartialError":
                                                    SystemClass.RealTimeValue.MachineAlarm.B_LineLiquidPartialError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostFanOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostFanOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyFanOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyFanOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Discharge errors exist for the main and middle
                                                // bucket of Host, Deputy and Liquid, six flags in
                                                // all.
                                                case "HostDischargeError":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostDischargeError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "HostMiddleBucketDischargeError":
                                                    SystemClass.RealTimeValue.MachineAlarm.HostMiddleBucketDischargeError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyDischargeError":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyDischargeError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DeputyMiddleBucketDischargeError":
                                                    SystemClass.RealTimeValue.MachineAlarm.DeputyMiddleBucketDischargeError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidDischargeError":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidDischargeError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "LiquidMiddleBucketDischargeError":
                                                    SystemClass.RealTimeValue.MachineAlarm.LiquidMiddleBucketDischargeError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Material-box and valve-box communication errors
                                                // come as area one and area two pairs, four flags
                                                // set in the same way as every other alarm.
                                                case "OneAreaMaterialBoxCommunicationError":
                                                    //重点关注功能报警联锁
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaMaterialBoxCommunicationError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaMaterialBoxCommunicationError":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaMaterialBoxCommunicationError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "OneAreaValveBoxCommunicationError":
                                                    SystemClass.RealTimeValue.MachineAlarm.OneAreaValveBoxCommunicationError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaValveBoxCommunicationError":
                                                    SystemClass.RealTimeValue.MachineAlarm.TwoAreaValveBoxCommunicationError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The dust collector motor overloads use ZoneOne and
                                                // ZoneTwo wording rather than the OneArea and
                                                // TwoArea prefixes used above, so Titles must follow
                                                // each spelling exactly.
                                                case "DustCollectorMotorOfZoneOneOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.DustCollectorMotorOfZoneOneOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "DustCollectorMotorOfZoneTwoOverload":
                                                    SystemClass.RealTimeValue.MachineAlarm.DustCollectorMotorOfZoneTwoOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The rubber alarms are communication, emergency
                                                // stop, three numbered motor overloads, two scrap
                                                // flags and a measurement timeout. All of them are
                                                // stored on MachineAlarm, not on the rubber members
                                                // of this control.
                                                case "RubberCommunicationError":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberCommunicationError = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberEmergencyStop":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberEmergencyStop = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberMotorOverload1":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberMotorOverload1 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberMotorOverload2":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberMotorOverload2 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberMotorOverload3":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberMotorOverload3 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberScrap":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberDeliveryScrap":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberDeliveryScrap = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "RubberMeasurementTimeout":
                                                    SystemClass.RealTimeValue.MachineAlarm.RubberMeasurementTimeout = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Any other Title in gAlarm is ignored. Because the
                                                // scan does not stop at a match, a device with an
                                                // unknown Title does not block a later device with
                                                // the same address.
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // An alarm failure ends only this entry. Alarms written before the
                                // failing key keep their new values while later ones keep their
                                // old values.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }

                            break;
                        // HelixFanAlarm holds fan, pressure, spiral, stir and inverter alarms for
                        // the Main and Deputy units plus AbsorptionSystemAbnormal. Every Title
                        // here equals the MachineAlarm property it sets.
                        case "HelixFanAlarm":

                            #region 系统状态

                            try {
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    foreach (var tempDevice in gHelixFanAlarm.listDevices) {
                                        // There is no break after this switch either, so every
                                        // device with a matching address is applied.
                                        if (tempDevice.IO_Address == tempDictionaryKey) {

                                            switch (tempDevice.Title) {
                                                // Fan motor and fan pressure alarms share the
                                                // suffixes _01 to _03, so TheMainFanMotorOverload_02
                                                // and TheMainFanPressureOverload_02 sit at the same
                                                // numbered position.
                                                case "TheMainFanMotorOverload_01":
                                                    //总风机主机风机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainFanMotorOverload_01 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainFanMotorOverload_02":
                                                    //总风机主机引风机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainFanMotorOverload_02 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainFanMotorOverload_03":
                                                    //总风机主机清灰风机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainFanMotorOverload_03 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainFanPressureOverload_01":
                                                    //总风机主机风机风压过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainFanPressureOverload_01 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainFanPressureOverload_02":
                                                    //总风机主机引风机风压过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainFanPressureOverload_02 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainFanPressureOverload_03":
                                                    //总风机主机清灰风机风压过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainFanPressureOverload_03 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainSpiralMotorOverload":
                                                    //总风机主机螺旋电机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainSpiralMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainStirMotorOverload":
                                                    //总风机主机搅龙电机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainStirMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheMainInverterOverload":
                                                    //总风机主机风机锁气器变频电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainInverterOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // The Deputy unit mirrors the Main unit: three
                                                // motor, three pressure, then spiral, stir and
                                                // inverter.
                                                case "TheDeputyFanMotorOverload_01":
                                                    //总风机副机风机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyFanMotorOverload_01 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyFanMotorOverload_02":
                                                    //总风机副机引风机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyFanMotorOverload_02 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyFanMotorOverload_03":
                                                    //总风机副机清灰风机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyFanMotorOverload_03 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyFanPressureOverload_01":
                                                    //总风机副机风机风压过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyFanPressureOverload_01 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyFanPressureOverload_02":
                                                    //总风机副机引风机风压过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyFanPressureOverload_02 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyFanPressureOverload_03":
                                                    //总风机副机清灰风机风压过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyFanPressureOverload_03 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputySpiralMotorOverload":
                                                    //总风机副机螺旋电机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputySpiralMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyStirMotorOverload":
                                                    //总风机副机搅龙电机电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyStirMotorOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "TheDeputyInverterOverload":
                                                    //总风机副机风机锁气器变频电机过载
                                                    SystemClass.RealTimeValue.MachineAlarm.TheDeputyInverterOverload = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // AbsorptionSystemAbnormal has no Main or Deputy
                                                // prefix; there is one flag for the whole system.
                                                case "AbsorptionSystemAbnormal":
                                                    //总风机吸风系统异常
                                                    SystemClass.RealTimeValue.MachineAlarm.AbsorptionSystemAbnormal = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Unknown Titles in gHelixFanAlarm are ignored.
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // A logged fan-alarm failure leaves the flags already set in this
                                // entry in place.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }


                            #endregion

                            break;
                        // Here the device Titles are short codes that differ from the property
                        // names. MSH1 to MSH8 set TheMainHelixHighLevel_01 to _08, and MSL1 to
                        // MSL8 set TheMainHelixLowLevel_01 to _08, so the digit after MSH or MSL
                        // becomes the two-digit suffix. Example: MSL3 reading "1" sets
                        // TheMainHelixLowLevel_03 true.
                        case "HelixMaterialLevelAlarm":

                            #region 系统状态

                            try {
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    foreach (var tempDevice in gHelixMaterialLevelAlarm.listDevices) {
                                        // This group also has no break after its switch, so every
                                        // device with a matching address is applied.
                                        if (tempDevice.IO_Address == tempDictionaryKey) {
                                            switch (tempDevice.Title) {
                                                case "MSH1":
                                                    // 螺旋高料位1
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_01 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH2":
                                                    // 螺旋高料位2
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_02 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH3":
                                                    // 螺旋高料位3
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_03 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH4":
                                                    // 螺旋高料位4
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_04 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH5":
                                                    // 螺旋高料位5
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_05 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH6":
                                                    // 螺旋高料位6
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_06 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH7":
                                                    // 螺旋高料位7
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_07 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSH8":
                                                    // 螺旋高料位8
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixHighLevel_08 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Low codes begin here. There are eight high and
                                                // eight low codes, and a ninth code such as MSH9
                                                // would fall to default.
                                                case "MSL1":
                                                    // 螺旋低料位1
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_01 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL2":
                                                    // 螺旋低料位2
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_02 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL3":
                                                    // 螺旋低料位3
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_03 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL4":
                                                    // 螺旋低料位4
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_04 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL5":
                                                    // 螺旋低料位5
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_05 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL6":
                                                    // 螺旋低料位6
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_06 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL7":
                                                    // 螺旋低料位7
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_07 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                case "MSL8":
                                                    // 螺旋低料位8
                                                    SystemClass.RealTimeValue.MachineAlarm.TheMainHelixLowLevel_08 = tempDeviceValue.AddressValue[tempDictionaryKey] == "1" ? true : false;
                                                    break;
                                                // Unknown codes in gHelixMaterialLevelAlarm are
                                                // ignored.
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // A failure here ends only this entry and is logged.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }


                            #endregion

                            break;
                        // Readings are parsed with double.Parse into systemParameterModel, not
                        // into SystemClass.RealTimeValue. They therefore replace whatever values
                        // the parameter model held before this batch.
                        case "SystemDoubleParameter":

                            // double.Parse throws on null, empty or non-numeric text. The
                            // exception is logged and the rest of this entry's parameters are
                            // skipped, while parameters earlier in the same entry stay applied.
                            try {
                                foreach (var tempDictionaryKey in tempDeviceValue.AddressValue.Keys) {
                                    foreach (var tempDevice in gSystemDoubleParameter.listDevices) {
                                        if (tempDevice.IO_Address == tempDictionaryKey) {

                                            switch (tempDevice.Title) {
                                                //HostScaleLowLimit主秤计量小值，HostScaleZero主秤归零校正值，
                                                //HostMiddleScaleLowLimit主秤称料斗计量小值，HostMiddleScaleZero主秤称料斗归零校正值，
                                                //HostMiddleScaleTolerance主秤称料斗自动补偿范围，
                                                //DeputyScaleLowLimit副秤计量小值，DeputyScaleZero副秤归零校正值，
                                                //DeputyMiddleScaleLowLimit副秤称料斗计量小值，DeputyMiddleScaleZero副秤称料斗归零校正值，
                                                //DeputyMiddleScaleTolerance副秤称料斗自动补偿范围，
                                                //LiquidScaleLowLimit液体秤计量小值，LiquidScaleZero液体秤归零校正值，
                                                //LiquidMiddleScaleLowLimit液体秤称料斗计量小值，LiquidMiddleScaleZero液体秤称料斗归零校正值，
                                                //LiquidMiddleScaleTolerance液体秤称料斗自动补偿范围
                                                case "HostScaleLowLimit":
                                                    // Each of the three scales has five parameters:
                                                    // LowLimit and Zero for the scale, and LowLimit,
                                                    // Zero and Tolerance for its middle scale, fifteen
                                                    // in all. Example: "0.05" becomes 0.05 under a
                                                    // culture that uses a dot as the decimal separator.
                                                    systemParameterModel.HostScaleLowLimit = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "HostScaleZero":
                                                    systemParameterModel.HostScaleZero = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "HostMiddleScaleLowLimit":
                                                    systemParameterModel.HostMiddleScaleLowLimit = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "HostMiddleScaleZero":
                                                    systemParameterModel.HostMiddleScaleZero = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "HostMiddleScaleTolerance":
                                                    systemParameterModel.HostMiddleScaleTolerance = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "DeputyScaleLowLimit":
                                                    systemParameterModel.DeputyScaleLowLimit = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "DeputyScaleZero":
                                                    systemParameterModel.DeputyScaleZero = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "DeputyMiddleScaleLowLimit":
                                                    systemParameterModel.DeputyMiddleScaleLowLimit = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "DeputyMiddleScaleZero":
                                                    systemParameterModel.DeputyMiddleScaleZero = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "DeputyMiddleScaleTolerance":
                                                    systemParameterModel.DeputyMiddleScaleTolerance = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "LiquidScaleLowLimit":
                                                    systemParameterModel.LiquidScaleLowLimit = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "LiquidScaleZero":
                                                    systemParameterModel.LiquidScaleZero = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "LiquidMiddleScaleLowLimit":
                                                    systemParameterModel.LiquidMiddleScaleLowLimit = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                case "LiquidMiddleScaleZero":
                                                    systemParameterModel.LiquidMiddleScaleZero = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                                // LiquidMiddleScaleTolerance is the last of the
                                                // fifteen parameters. A Title outside these cases
                                                // falls out of the switch with no effect, since
                                                // there is no default.
                                                case "LiquidMiddleScaleTolerance":
                                                    systemParameterModel.LiquidMiddleScaleTolerance = double.Parse(tempDeviceValue.AddressValue[tempDictionaryKey]);
                                                    break;
                                            }
                                            // The scan stops at the first device with this
                                            // address, as in the weight and handshake groups.
                                            break;
                                        }
                                    }
                                }
                            } catch (Exception ex) {
                                // A parse failure here is logged under Log.LogType.Host like every
                                // other group.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
                            }

                            break;
                        // Entries for any other group Title are skipped without logging, for
                        // example a group added to the device configuration but not here.
                        default:
                            break;
                    }
                }
            } catch (Exception ex) {
                // Reached only for failures outside the group blocks. After logging, the method
                // returns with every write it already made kept, since nothing is rolled back.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Host);
            }
        }

        #endregion
    }
}
