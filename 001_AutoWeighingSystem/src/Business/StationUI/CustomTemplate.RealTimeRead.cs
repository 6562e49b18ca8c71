/*
 * Decodes a batch of real-time PLC readings into the station's in-memory state. Each batch entry
 * has a title and a map from IO address to raw text. The entry title picks one of four device
 * lists. The device whose IO address equals a key supplies the title that names the field to
 * write. Scale readings are parsed as decimals into the shared RealTimeValue objects, and every
 * other handled signal becomes a boolean that is true for the text "1". Targets are RealTimeValue
 * sub-objects, the call handshakes, the up/download handshakes on the scale objects, the MD
 * wrappers and rubber fields on this control, and failures are logged rather than thrown.
 */
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.Controls;
using AutoWeighingSystem.Business.Controls.Wizards;
using AutoWeighingSystem.Business.PrintControl;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.StationUI.AlarmUI;
using AutoWeighingSystem.Business.StationUI.DataPage;
using AutoWeighingSystem.Business.StationUI.LogUI;
using AutoWeighingSystem.Business.StationUI.MultipleUser;
using AutoWeighingSystem.Business.StationUI.OperationsUI;
using AutoWeighingSystem.Business.StationUI.OrderManage;
using AutoWeighingSystem.Business.StationUI.OutputUI;
using AutoWeighingSystem.Business.StationUI.StatisticsReport;
using Common;
using DeviceService.Device;
using DeviceService.Handshake;
using LEDDeviceService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : Control
    {
        #region 实时读取设备数值

        /// <summary>
        /// 实时通知
        /// </summary>
        private void RealTimeReadValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            // Results are produced purely by assignment, and nothing is reset first. Any field
            // whose address is absent from this batch keeps the value an earlier call gave it.
            // Worked trace: an entry titled "Handshake" whose map is {"M10": "1"}, with a
            // handshake device at IO_Address "M10" titled "CallStartA", sets H_CallA.Start to true
            // and leaves everything else as it was. This outer try catches failures the group
            // handlers do not, for example a null list making the foreach throw.
            try
            {
                // Entries are applied in list order. If two entries in one batch write the same
                // field, for example two ScaleValue entries both carrying the host scale address,
                // the value from the later entry is what remains.
                foreach (MoreDeviceValue item in moreDeviceValue)
                {
                    // A missing map is skipped here without logging. Without this test, reading
                    // Keys below would throw inside the group's try and leave an error entry in
                    // the log for every such reading.
                    if (item.AddressValue == null) continue;
                    // Matching on the entry title is exact and case-sensitive, because C# string
                    // switches compare ordinally. A title outside the four handled here, including
                    // null or "scalevalue" in lower case, reaches the default branch, and the
                    // whole entry is dropped without a trace.
                    switch (item.Title)
                    {
                        // This is the one group whose values are numbers rather than 0/1 flags.
                        // Every case in it parses the raw text into a decimal.
                        case "ScaleValue":
                            // This try wraps the whole key loop, not one key. An exception on one
                            // key abandons the keys of this entry that come after it in map order,
                            // while keys already applied keep their new values. The catch sits
                            // inside the outer foreach, so the next batch entry is still
                            // processed.
                            try
                            {
                                // For each address in the reading, the device list is searched
                                // from the start. The work grows with the number of keys times the
                                // number of devices. A key that no device claims is ignored and
                                // nothing is logged for it.
                                foreach (string key in item.AddressValue.Keys)
                                {
                                    // gScaleValue pairs each scale device's IO_Address with its
                                    // Title. Changing a device's address or title in that list is
                                    // what reroutes a reading, with no change needed here. A null
                                    // gScaleValue or device list throws inside this try and is
                                    // logged.
                                    foreach (Device device in gScaleValue.listDevices)
                                    {
                                        // The string == used here is an ordinal, case-sensitive
                                        // comparison. An address in the reading that differs from
                                        // the device's IO_Address only in letter case or by a
                                        // trailing space finds no device, and its value is
                                        // dropped.
                                        if (device.IO_Address == key)
                                        {
                                            // The device Title, not the address, chooses the
                                            // destination. Host, Deputy and Liquid each have a
                                            // plain value and a middle-scale value on their own
                                            // RealTimeValue sub-object, so six of the seven
                                            // numeric targets come in pairs.
                                            switch (device.Title)
                                            {
                                                case "HostScaleValue":
                                                    // decimal.Parse(string) follows the current
                                                    // culture's number format, so "12.5" gives 12.5m
                                                    // under a culture that uses a point as decimal
                                                    // separator. An empty or non-numeric string throws
                                                    // FormatException and a null value throws
                                                    // ArgumentNullException. Both are caught by this
                                                    // group's catch, which also skips the entry's later
                                                    // keys.
                                                    RealTimeValue.HostRealTimeValue.ScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                case "HostMiddleScaleValue":
                                                    // The middle-scale value is stored apart from the
                                                    // plain value on the same host object. Each is
                                                    // updated only when its own address appears in the
                                                    // entry, so one can be newer than the other.
                                                    RealTimeValue.HostRealTimeValue.MiddleScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                case "DeputyScaleValue":
                                                    // Deputy readings go to DeputyRealTimeValue, so host
                                                    // and deputy values are held in different objects
                                                    // and are routed only by the device title.
                                                    RealTimeValue.DeputyRealTimeValue.ScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                case "DeputyMiddleScaleValue":
                                                    RealTimeValue.DeputyRealTimeValue.MiddleScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                case "LiquidScaleValue":
                                                    // The liquid scale follows the same plain/middle
                                                    // split on LiquidRealTimeValue. A parse error here
                                                    // stops the later keys of the entry just as for the
                                                    // host.
                                                    RealTimeValue.LiquidRealTimeValue.ScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                case "LiquidMiddleScaleValue":
                                                    RealTimeValue.LiquidRealTimeValue.MiddleScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                case "RubberScaleValue":
                                                    // The rubber reading is written to
                                                    // currentRubberNotify rather than to a dedicated
                                                    // scale object like the other three. This switch
                                                    // gives it no middle-scale counterpart.
                                                    RealTimeValue.currentRubberNotify.ScaleValue = decimal.Parse(item.AddressValue[key]);
                                                    break;
                                                // A scale device with any other title still counts
                                                // as the match for this address. Nothing is written,
                                                // and the break below still ends the device search.
                                                default:
                                                    break;
                                            }
                                            // Only the first scale device in list order that
                                            // carries this address is used. A second device with
                                            // the same IO_Address and a different title receives
                                            // nothing.
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception is logged with log type 備注 and not rethrown. The
                                // caller cannot tell that part of this entry was not applied.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.备注);
                            }
                            break;
                        // Handshake entries carry 0/1 bits: the call and up/download handshakes,
                        // operating mode, rubber line states and indicator lights. All are routed
                        // through gHandshake.
                        case "Handshake":
                            // As with the scale group, an exception here stops only the later keys
                            // of this entry. It is logged, and the batch continues with the next
                            // entry.
                            try
                            {
                                // Keys are visited in the map's own enumeration order. That order
                                // only matters when an exception cuts the loop short.
                                foreach (string key in item.AddressValue.Keys)
                                {
                                    // Devices are searched in gHandshake.listDevices by exact,
                                    // case-sensitive IO_Address. The first device with a matching
                                    // address decides the destination.
                                    foreach (Device device in gHandshake.listDevices)
                                    {
                                        if (device.IO_Address == key)
                                        {
                                            // Every handled handshake title turns its text into a
                                            // boolean that is true only for exactly "1". The texts
                                            // "0", "", "true", " 1" and null all give false, and
                                            // none of them throws, because string == accepts null.
                                            switch (device.Title)
                                            {
                                                case "CallStartA":
                                                    // H_CallA holds a Start flag and a Request flag for
                                                    // call line A. Each flag has its own address, so a
                                                    // reading containing only one of them leaves the
                                                    // other unchanged.
                                                    H_CallA.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "CallRequestA":
                                                    H_CallA.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "CallStartB":
                                                    // Line B's call handshake is the same pair of flags
                                                    // on H_CallB, fed from the two B addresses.
                                                    H_CallB.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "CallRequestB":
                                                    H_CallB.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "AUTO":
                                                    // AUTO and MANUAL go to two separate wrappers, and
                                                    // nothing here makes them exclusive. If the PLC
                                                    // reports both bits as "1", both wrappers read true.
                                                    MDPLCAUTO.DeviceValue = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "MANUAL":
                                                    MDPLCManual.DeviceValue = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // One LOCAL reading drives two targets, the system
                                                // parameter flag and the local-call wrapper. Right
                                                // after this case runs, both hold the same value.
                                                case "LOCAL":
                                                    //本地控制
                                                    RealTimeValue.systemParametersNotify.MainLocal = item.AddressValue[key] == "1" ? true : false;
                                                    //本地呼叫
                                                    MDCallLocal.DeviceValue = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // REMOTE works like LOCAL. One reading updates both
                                                // the system parameter and the remote-call wrapper,
                                                // and it does not touch the LOCAL targets.
                                                case "REMOTE":
                                                    //远程控制
                                                    RealTimeValue.systemParametersNotify.MainRemote = item.AddressValue[key] == "1" ? true : false;
                                                    //远程呼叫
                                                    MDCallRemote.DeviceValue= item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The up/download handshakes live on the scale
                                                // objects, which may be null. The guard turns a
                                                // signal for an absent scale into a no-op. Without
                                                // it, a NullReferenceException would be logged and
                                                // the rest of this handshake entry would be lost.
                                                case "HostDownloadStart":
                                                    //PLC开始允许下载配方
                                                    if (HostScale != null) HostScale.H_DownLoadFormula.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostDownloadRequest":
                                                    //PLC请求下载配方
                                                    if (HostScale != null) HostScale.H_DownLoadFormula.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Upload handshakes use a second object on the same
                                                // scale, H_UploadWeighing, separate from
                                                // H_DownLoadFormula. Start and Request for upload
                                                // and download are therefore four independent flags
                                                // per scale.
                                                case "HostUploadStart":
                                                    //PLC开始允许上传称量值
                                                    if (HostScale != null) HostScale.H_UploadWeighing.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostUploadRequest":
                                                    //PLC请求上传称量值
                                                    if (HostScale != null) HostScale.H_UploadWeighing.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The deputy scale repeats the host's four handshake
                                                // flags on DeputyScale, behind the same null guard.
                                                case "DeputyDownloadStart":
                                                    //PLC开始允许下载配方
                                                    if (DeputyScale != null) DeputyScale.H_DownLoadFormula.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyDownloadRequest":
                                                    //PLC请求下载配方
                                                    if (DeputyScale != null) DeputyScale.H_DownLoadFormula.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyUploadStart":
                                                    //PLC开始允许上传称量值
                                                    if (DeputyScale != null) DeputyScale.H_UploadWeighing.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyUploadRequest":
                                                    //PLC请求上传称量值
                                                    if (DeputyScale != null) DeputyScale.H_UploadWeighing.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The liquid scale repeats the same four flags on
                                                // LiquidScale and is skipped while LiquidScale is
                                                // null.
                                                case "LiquidDownloadStart":
                                                    //PLC开始允许下载配方
                                                    if (LiquidScale != null) LiquidScale.H_DownLoadFormula.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidDownloadRequest":
                                                    //PLC请求下载配方
                                                    if (LiquidScale != null) LiquidScale.H_DownLoadFormula.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidUploadStart":
                                                    //PLC开始允许上传称量值
                                                    if (LiquidScale != null) LiquidScale.H_UploadWeighing.Start = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidUploadRequest":
                                                    //PLC请求上传称量值
                                                    if (LiquidScale != null) LiquidScale.H_UploadWeighing.Request = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Rubber line signals are written to fields of this
                                                // control rather than to handshake objects. Those
                                                // fields always exist, so no null guard is needed.
                                                case "RubberUploadStart":
                                                    RubberUploadStart = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberUploadRequest":
                                                    RubberUploadRequest = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberCallStart":
                                                    RubberCallStart = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberCallRequest":
                                                    RubberCallRequest = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Rubber_AUTO and Rubber_MANUAL, like AUTO and
                                                // MANUAL above, are set independently and can both
                                                // be true or both false.
                                                case "Rubber_AUTO":
                                                    Rubber_AUTO = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "Rubber_MANUAL":
                                                    Rubber_MANUAL = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberLaser":
                                                    RubberLaser = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The device title DeliverRubberLaser feeds the
                                                // field RubberDeliverLaser, with the words in a
                                                // different order. A search for one name will not
                                                // find the other.
                                                case "DeliverRubberLaser":
                                                    RubberDeliverLaser = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                //指示灯
                                                case "DischargeAReady":
                                                    // Indicator lamps go to RealTimeValue.lightsNotify.
                                                    // Lines A and B each have ready, calling, metering
                                                    // and discharge lamps, set from eight separate
                                                    // addresses.
                                                    RealTimeValue.lightsNotify.ADischargeReady = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DischargeBReady":
                                                    RealTimeValue.lightsNotify.BDischargeReady = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "CallingA":
                                                    RealTimeValue.lightsNotify.ACall = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "CallingB":
                                                    RealTimeValue.lightsNotify.BCall = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "MeteringA":
                                                    RealTimeValue.lightsNotify.AMetering = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "MeteringB":
                                                    RealTimeValue.lightsNotify.BMetering = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DischargeA":
                                                    RealTimeValue.lightsNotify.ADischarge = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DischargeB":
                                                    RealTimeValue.lightsNotify.BDischarge = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // A handshake device with an unlisted title is
                                                // matched and ignored. The break below still stops
                                                // the device search for this address.
                                                default:
                                                    break;
                                            }
                                            // Only the first handshake device with this address is
                                            // used, which keeps the key-to-field mapping
                                            // one-to-one for this group.
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged and swallowed like the scale group's errors, so a failure
                                // here does not stop the measurement or alarm entries that follow.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.备注);
                            }
                            break;
                        // The measurement group understands a single title, Running. Every other
                        // device in gMeasurement is matched and ignored.
                        case "Measurement":
                            try
                            {
                                foreach (string key in item.AddressValue.Keys)
                                {
                                    foreach (Device device in gMeasurement.listDevices)
                                    {
                                        // The address test is the same exact ordinal comparison as
                                        // in the other groups.
                                        if (device.IO_Address == key)
                                        {
                                            switch (device.Title)
                                            {
                                                case "Running":
                                                    // Any text other than "1", including an empty
                                                    // reading, marks the PLC as not running.
                                                    MDPLCRUNNING.DeviceValue = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            // The search stops at the first measurement device
                                            // with a matching address.
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged and swallowed, so the following entries of the batch
                                // still apply.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.备注);
                            }
                            break;
                        // Each alarm device title maps onto a boolean property of
                        // RealTimeValue.MachineAlarm with exactly the same name, looked up through
                        // gAlarm. Adding an alarm means a device title, a property and a case here
                        // must all agree.
                        case "Alarm":
                            try
                            {
                                foreach (string key in item.AddressValue.Keys)
                                {
                                    foreach (Device device in gAlarm.listDevices)
                                    {
                                        // Unlike the other three groups, this group has no break
                                        // after the switch below. The search runs through the
                                        // whole list, so every alarm device sharing this address
                                        // is set from the same value, and the cost is always the
                                        // full list length per key.
                                        if (device.IO_Address == key)
                                        {
                                            switch (device.Title)
                                            {
                                                // Each alarm is raised on "1" and cleared on any
                                                // other text. A flag therefore clears only when a
                                                // later batch includes its address with a value
                                                // other than "1".
                                                case "HostTimeout":
                                                    RealTimeValue.MachineAlarm.HostTimeout = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostBlowerOverload":
                                                    RealTimeValue.MachineAlarm.HostBlowerOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostVibrationMotorOverload":
                                                    RealTimeValue.MachineAlarm.HostVibrationMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostSaidReadValueOverRange":
                                                    RealTimeValue.MachineAlarm.HostSaidReadValueOverRange = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostCommunicationAnomaly":
                                                    RealTimeValue.MachineAlarm.HostCommunicationAnomaly = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMiddleBucketMotionMotorOverload":
                                                    RealTimeValue.MachineAlarm.HostMiddleBucketMotionMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostScrap":
                                                    RealTimeValue.MachineAlarm.HostScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostmiddleBucketScrap":
                                                    RealTimeValue.MachineAlarm.HostmiddleBucketScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The deputy scale's alarms mirror the host's set of
                                                // eight, under Deputy-prefixed titles.
                                                case "DeputyTimeout":
                                                    RealTimeValue.MachineAlarm.DeputyTimeout = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyBlowerOverload":
                                                    RealTimeValue.MachineAlarm.DeputyBlowerOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyVibrationMotorOverload":
                                                    RealTimeValue.MachineAlarm.DeputyVibrationMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputySaidReadValueOverRange":
                                                    RealTimeValue.MachineAlarm.DeputySaidReadValueOverRange = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyCommunicationAnomaly":
                                                    RealTimeValue.MachineAlarm.DeputyCommunicationAnomaly = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMiddleBucketMotionMotorOverload":
                                                    RealTimeValue.MachineAlarm.DeputyMiddleBucketMotionMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyScrap":
                                                    RealTimeValue.MachineAlarm.DeputyScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputymiddleBucketScrap":
                                                    RealTimeValue.MachineAlarm.DeputymiddleBucketScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The liquid scale has its own set of eight, with
                                                // motor overload, stress shortage and emergency stop
                                                // in place of the blower and vibration motor alarms.
                                                case "LiquidTimeout":
                                                    RealTimeValue.MachineAlarm.LiquidTimeout = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMotorOverload":
                                                    RealTimeValue.MachineAlarm.LiquidMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidStressShortage":
                                                    RealTimeValue.MachineAlarm.LiquidStressShortage = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidSaidReadValueOverRange":
                                                    RealTimeValue.MachineAlarm.LiquidSaidReadValueOverRange = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidCommunicationAnomaly":
                                                    RealTimeValue.MachineAlarm.LiquidCommunicationAnomaly = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidEmergencyStop":
                                                    RealTimeValue.MachineAlarm.LiquidEmergencyStop = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidScrap":
                                                    RealTimeValue.MachineAlarm.LiquidScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidmiddleBucketScrap":
                                                    RealTimeValue.MachineAlarm.LiquidmiddleBucketScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                //称量超差
                                                case "HostMeteringOverproof_NO_1":
                                                    // Overproof flags are numbered 1 to 12 for each of
                                                    // the host, deputy and liquid scales, 36 cases in
                                                    // all. A title such as HostMeteringOverproof_NO_13
                                                    // falls to the default branch and is ignored.
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_2":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_3":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_4":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_5":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_6":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_7":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_8":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_9":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_9 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_10":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_10 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_11":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_11 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMeteringOverproof_NO_12":
                                                    RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_12 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_1":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_2":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_3":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_4":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_5":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_6":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_7":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_8":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_9":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_9 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_10":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_10 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_11":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_11 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMeteringOverproof_NO_12":
                                                    RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_12 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_1":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_2":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_3":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_4":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_5":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_6":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_7":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_8":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_9":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_9 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_10":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_10 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_11":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_11 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMeteringOverproof_NO_12":
                                                    RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_12 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Low-level flags for areas one and two run from 1
                                                // to 12.
                                                case "OneAreaLowDataLevel_NO_1":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_2":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_3":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_4":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_5":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_6":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_7":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_8":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_9":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_9 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_10":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_10 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_11":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_11 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLowDataLevel_NO_12":
                                                    RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_12 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_1":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_2":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_3":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_4":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_5":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_6":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_7":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_8":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_9":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_9 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_10":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_10 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_11":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_11 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLowDataLevel_NO_12":
                                                    RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_12 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // The liquid low-level flags for each area stop at
                                                // 8, unlike the 12 used for the powder flags above.
                                                case "OneAreaLiquidLowDataLevel_NO_1":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_2":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_3":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_4":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_5":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_6":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_7":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaLiquidLowDataLevel_NO_8":
                                                    RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // These are area one's box and motor faults. Area
                                                // two repeats the same four kinds after its liquid
                                                // level flags.
                                                case "OneAreaControlBoxError":
                                                    RealTimeValue.MachineAlarm.OneAreaControlBoxError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaVibrationMotorOverload":
                                                    RealTimeValue.MachineAlarm.OneAreaVibrationMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaStirMotorOverload":
                                                    RealTimeValue.MachineAlarm.OneAreaStirMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaOilingMotorOverload":
                                                    RealTimeValue.MachineAlarm.OneAreaOilingMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_1":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_2":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_3":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_4":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_4 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_5":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_5 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_6":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_6 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_7":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_7 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaLiquidLowDataLevel_NO_8":
                                                    RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_8 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaControlBoxError":
                                                    RealTimeValue.MachineAlarm.TwoAreaControlBoxError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaVibrationMotorOverload":
                                                    RealTimeValue.MachineAlarm.TwoAreaVibrationMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaStirMotorOverload":
                                                    RealTimeValue.MachineAlarm.TwoAreaStirMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaOilingMotorOverload":
                                                    RealTimeValue.MachineAlarm.TwoAreaOilingMotorOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Precipitron and feed line alarms are split by area
                                                // or by line A and B. The partial errors are further
                                                // split into powder and liquid per line.
                                                case "OneAreaPrecipitronFull":
                                                    RealTimeValue.MachineAlarm.OneAreaPrecipitronFull = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaPrecipitronFull":
                                                    RealTimeValue.MachineAlarm.TwoAreaPrecipitronFull = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "A_LineFeedOverload":
                                                    RealTimeValue.MachineAlarm.A_LineFeedOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "B_LineFeedOverload":
                                                    RealTimeValue.MachineAlarm.B_LineFeedOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "A_LinePowderPartialError":
                                                    RealTimeValue.MachineAlarm.A_LinePowderPartialError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "A_LineLiquidPartialError":
                                                    RealTimeValue.MachineAlarm.A_LineLiquidPartialError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "B_LinePowderPartialError":
                                                    RealTimeValue.MachineAlarm.B_LinePowderPartialError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "B_LineLiquidPartialError":
                                                    RealTimeValue.MachineAlarm.B_LineLiquidPartialError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostFanOverload":
                                                    RealTimeValue.MachineAlarm.HostFanOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyFanOverload":
                                                    RealTimeValue.MachineAlarm.DeputyFanOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Discharge errors come in plain and middle-bucket
                                                // pairs for each of the host, deputy and liquid
                                                // scales.
                                                case "HostDischargeError":
                                                    RealTimeValue.MachineAlarm.HostDischargeError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "HostMiddleBucketDischargeError":
                                                    RealTimeValue.MachineAlarm.HostMiddleBucketDischargeError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyDischargeError":
                                                    RealTimeValue.MachineAlarm.DeputyDischargeError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DeputyMiddleBucketDischargeError":
                                                    RealTimeValue.MachineAlarm.DeputyMiddleBucketDischargeError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidDischargeError":
                                                    RealTimeValue.MachineAlarm.LiquidDischargeError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "LiquidMiddleBucketDischargeError":
                                                    RealTimeValue.MachineAlarm.LiquidMiddleBucketDischargeError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Material box and valve box communication errors
                                                // are kept per area, giving four separate flags.
                                                case "OneAreaMaterialBoxCommunicationError":
                                                    RealTimeValue.MachineAlarm.OneAreaMaterialBoxCommunicationError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaMaterialBoxCommunicationError":
                                                    RealTimeValue.MachineAlarm.TwoAreaMaterialBoxCommunicationError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "OneAreaValveBoxCommunicationError":
                                                    RealTimeValue.MachineAlarm.OneAreaValveBoxCommunicationError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "TwoAreaValveBoxCommunicationError":
                                                    RealTimeValue.MachineAlarm.TwoAreaValveBoxCommunicationError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DustCollectorMotorOfZoneOneOverload":
                                                    RealTimeValue.MachineAlarm.DustCollectorMotorOfZoneOneOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "DustCollectorMotorOfZoneTwoOverload":
                                                    RealTimeValue.MachineAlarm.DustCollectorMotorOfZoneTwoOverload = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // Rubber line alarms go into the same MachineAlarm
                                                // object as the scale alarms. The three motor
                                                // overloads have separate titles numbered 1 to 3.
                                                case "RubberCommunicationError":
                                                    RealTimeValue.MachineAlarm.RubberCommunicationError = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberEmergencyStop":
                                                    RealTimeValue.MachineAlarm.RubberEmergencyStop = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberMotorOverload1":
                                                    RealTimeValue.MachineAlarm.RubberMotorOverload1 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberMotorOverload2":
                                                    RealTimeValue.MachineAlarm.RubberMotorOverload2 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberMotorOverload3":
                                                    RealTimeValue.MachineAlarm.RubberMotorOverload3 = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberScrap":
                                                    RealTimeValue.MachineAlarm.RubberScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberDeliveryScrap":
                                                    RealTimeValue.MachineAlarm.RubberDeliveryScrap = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                case "RubberMeasurementTimeout":
                                                    RealTimeValue.MachineAlarm.RubberMeasurementTimeout = item.AddressValue[key] == "1" ? true : false;
                                                    break;
                                                // An alarm device whose title has no case here is
                                                // matched, but nothing is written and nothing is
                                                // logged. Its alarm keeps its previous state.
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged and swallowed. Alarms set before the exception keep their
                                // new values, and the alarms after it in the map keep their old
                                // ones.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.备注);
                            }
                            break;
                        // An entry with any other title is skipped without logging, and processing
                        // moves to the next entry.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch handles failures outside the group handlers. Entries before the
                // failure have already been applied and are not rolled back, and entries after it
                // are not processed.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.备注);
            }
        }
        #endregion

    }
}
