/*
 * Connects this control to the OPC server through three data groups and turns their updates into
 * control state. InitLoadLightsSignal, InitLoadPLCControlPoint and InitLoadPLCAlarm each create
 * one group on a BackgroundWorker, so the calling thread never waits on the OPC server.
 * InitLoadLightsSignal also builds sixteen LightsSignalEx writers, one ON and one OFF for each of
 * the A and B lamps, and LightsSignal later picks one of them by enum and flag.
 * RealTimeLightsSignalDataChangeEventHandler and RealTimeDataChangeEventHandler decode updates by
 * ClientHandle. They copy good-quality boolean values into LightsNotify, the scale handshakes,
 * MachineParametersNotify and members of the control. IOPCServer and IDeviceChannel must be set
 * before any Init method runs, and InitLoadLightsSignal must finish before LightsSignal can write.
 */
using OPC.AutoWeighingSystem.Business.Common.EntityClass;
using OPC.AutoWeighingSystem.Business.Common.Helper;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using Common;
using static OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自定义模板扩展控件
    /// </summary>
    public partial class CustomTemplateEx : Control
    {
        #region 灯号

        /// <summary>
        /// 初始化加载灯号写入
        /// </summary>
        private void InitLoadLightsSignal()
        {
            // This try only covers building and starting the worker. Exceptions from CreateGroup
            // or from the LightsSignalEx constructors are raised later on the worker thread, and
            // the catch inside DoWork handles them, not the catch at the end of this method.
            try
            {
                // The using block disposes the worker as soon as RunWorkerAsync returns, while
                // DoWork may still be queued or running. Disposing a BackgroundWorker does not
                // cancel its work, so the setup still completes. It also means this method returns
                // before the group and writer fields are assigned, and callers cannot assume they
                // are ready.
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    // All group and writer assignments run in this one lambda, in source order. If
                    // CreateGroup or any constructor throws, that field and every field after it
                    // keep whatever value they had before. For example, a failure while building
                    // LSADischargeOFF also leaves all eight B writers unassigned.
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            #region 灯号控制
                            // The group is created first under the name "PCLightsSignal", with
                            // RealTimeLightsSignalDataChangeEventHandler as its change callback.
                            // The callback mirrors lamp states back into LightsNotify, and the
                            // group is stored in IOPCGroupLightsSignal. Because the group is
                            // created first, a failure here skips all sixteen writer objects
                            // below.
                            IOPCGroupLightsSignal = IOPCServer.CreateGroup(IDeviceChannel, "PCLightsSignal",
                                RealTimeLightsSignalDataChangeEventHandler);


                            //A呼唤物料
                            LSACalledMaterialON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.ACalledMaterial, true);

                            //A电子称计量中
                            LSAMeasurementlON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.AMeasurement, true);

                            //A卸料口合料准备就绪
                            LSADischargeReadyON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.ADischargeReady, true);

                            //A卸料口开始放料
                            LSADischargeON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.ADischarge, true);

                            //A呼唤物料
                            LSACalledMaterialOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.ACalledMaterial, false);

                            //A电子称计量中
                            LSAMeasurementlOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.AMeasurement, false);

                            //A卸料口合料准备就绪
                            LSADischargeReadyOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.ADischargeReady, false);

                            //A卸料口开始放料
                            LSADischargeOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.ADischarge, false);

                            //B呼唤物料
                            LSBCalledMaterialON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BCalledMaterial, true);

                            //B电子称计量中
                            LSBMeasurementlON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BMeasurement, true);

                            //B卸料口合料准备就绪
                            LSBDischargeReadyON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BDischargeReady, true);

                            //B卸料口开始放料
                            LSBDischargeON = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BDischarge, true);

                            //B呼唤物料
                            LSBCalledMaterialOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BCalledMaterial, false);

                            //B电子称计量中
                            LSBMeasurementlOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BMeasurement, false);

                            //B卸料口合料准备就绪
                            LSBDischargeReadyOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BDischargeReady, false);

                            //B卸料口开始放料
                            LSBDischargeOFF = new LightsSignalEx(IOPCServer, IDeviceChannel,
                                LightsSignalEnum.BDischarge, false);
                            #endregion
                        }
                        catch (Exception e)
                        {
                            // Failures in the worker end here and are only logged. Nothing
                            // retries, so until this method is called again, LightsSignal calls
                            // that reach a writer that was never built will throw, and that
                            // method's own catch will log them.
                            Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
                        }
                    });

                    // The completion handler is empty. Success or failure of the setup is not
                    // reported back to the control, and the only record of a failure is the error
                    // log entry written inside DoWork.
                    backgroundWorker.RunWorkerCompleted +=
                        new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                        });

                    // RunWorkerAsync queues DoWork on a thread-pool thread and returns at once.
                    // The fields above are filled in some time after this call, not before it
                    // returns.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                // Reached only if wiring or starting the worker throws synchronously. This path is
                // separate from OPC failures, which are logged by the catch inside DoWork.
                Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
            }
        }

        /// <summary>
        /// 写入灯号
        /// </summary>
        /// <param name="lightEnum"></param>
        public void LightsSignal(LightsSignalEnum lightEnum, bool value)
        {
            // Any exception is caught below and only logged, and the method returns normally. That
            // includes a NullReferenceException when the selected writer was not yet built by
            // InitLoadLightsSignal. Callers therefore get no signal that a write did not reach the
            // device.
            try
            {

                // arrLog is a field of the control, not a local. Each call replaces it with a
                // fresh list before passing it to the execute log, so the list only ever holds
                // this call's entry.
                arrLog = new ArrayList();
                // The entry records the requested enum name and flag, for example "PC
                // 写入灯号值ADischarge,True" for LightsSignal(LightsSignalEnum.ADischarge, true).
                arrLog.Add(string.Format("PC 写入灯号值{0},{1}", lightEnum, value));
                // The log is written before the switch runs. An entry therefore appears even when
                // the write later throws, or when the enum value has no case and nothing is
                // written.
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Execute);
                #region 灯号

                // Each of the eight enum values handled here selects one of two writers prepared
                // in InitLoadLightsSignal: the ON instance when value is true, the OFF instance
                // when false. For example, LightsSignal(LightsSignalEnum.BMeasurement, false)
                // calls LSBMeasurementlOFF.LightsSignalWrite(). Any other enum value matches no
                // case, and the switch writes nothing.
                switch (lightEnum)
                {
                    // Both the ON and OFF writers for a signal were built with the same enum
                    // value. They differ only in the true or false constructor argument, so the
                    // flag alone decides which one is invoked.
                    case LightsSignalEnum.ACalledMaterial:
                        // The current lamp state in LightsNotify is never consulted here. Asking
                        // for ON while the lamp is already reported on still performs a write.
                        if (value)
                        {
                            LSACalledMaterialON.LightsSignalWrite();
                        }
                        else
                        {
                            LSACalledMaterialOFF.LightsSignalWrite();
                        }


                        break;
                    // The cases alternate A and B, while the writers were created all A first,
                    // then all B. Case order has no effect, because each enum value matches
                    // exactly one case.
                    case LightsSignalEnum.BCalledMaterial:
                        if (value)
                        {
                            LSBCalledMaterialON.LightsSignalWrite();
                        }
                        else
                        {
                            LSBCalledMaterialOFF.LightsSignalWrite();
                        }


                        break;
                    // The measurement writers keep the field spelling LSAMeasurementlON,
                    // LSAMeasurementlOFF, LSBMeasurementlON and LSBMeasurementlOFF, which must
                    // match the assignments in InitLoadLightsSignal.
                    case LightsSignalEnum.AMeasurement:
                        if (value)
                        {
                            LSAMeasurementlON.LightsSignalWrite();
                        }
                        else
                        {
                            LSAMeasurementlOFF.LightsSignalWrite();
                        }


                        break;
                    case LightsSignalEnum.BMeasurement:
                        if (value)
                        {
                            LSBMeasurementlON.LightsSignalWrite();
                        }
                        else
                        {
                            LSBMeasurementlOFF.LightsSignalWrite();
                        }


                        break;
                    // The discharge-ready pair follows the same rule: true selects the ON writer
                    // and false the OFF writer, with no check of the reported state first.
                    case LightsSignalEnum.ADischargeReady:
                        if (value)
                        {
                            LSADischargeReadyON.LightsSignalWrite();
                        }
                        else
                        {
                            LSADischargeReadyOFF.LightsSignalWrite();
                        }


                        break;
                    case LightsSignalEnum.BDischargeReady:
                        if (value)
                        {
                            LSBDischargeReadyON.LightsSignalWrite();
                        }
                        else
                        {
                            LSBDischargeReadyOFF.LightsSignalWrite();
                        }


                        break;
                    // The discharge pair is the last A signal in the switch. Like the others, it
                    // depends only on value and on the writer object having been assigned.
                    case LightsSignalEnum.ADischarge:
                        if (value)
                        {
                            LSADischargeON.LightsSignalWrite();
                        }
                        else
                        {
                            LSADischargeOFF.LightsSignalWrite();
                        }


                        break;
                    // The B discharge case ends the switch. Because there is no default branch, an
                    // unlisted enum value leaves both the writers and the lamp untouched.
                    case LightsSignalEnum.BDischarge:
                        if (value)
                        {
                            LSBDischargeON.LightsSignalWrite();
                        }
                        else
                        {
                            LSBDischargeOFF.LightsSignalWrite();
                        }


                        break;
                }
                #endregion

            }
            catch (Exception e)
            {
                // The exception is logged under PublicUse and swallowed. The execute log entry
                // written earlier is not corrected, so that log alone can show a write that never
                // happened.
                Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
            }
        }

        /// <summary>
        /// 灯号返回
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void RealTimeLightsSignalDataChangeEventHandler(object subscriptionHandle, object requestHandle,
Item[] values)
        {
            // The catch at the end wraps the whole loop. An exception on any item stops processing
            // of the remaining items in that batch.
            try
            {
                // A null batch is ignored. An empty array runs the loop zero times, so
                // LightsNotify stays as it was in both cases.
                if (values != null)
                {
                    // Items are applied in array order. If one batch carries two good items with
                    // the same handle, the later one determines the final LightsNotify value.
                    foreach (Item item in values)
                    {
                        #region 数值解析
                        // Handles 1 to 8 map to LightsNotify in A/B pairs: 1 ACall, 2 BCall, 3
                        // AMetering, 4 BMetering, 5 ADischargeReady, 6 BDischargeReady, 7
                        // ADischarge, 8 BDischarge. Any other handle matches no case and is
                        // dropped. The ClientHandle values given to the items of the
                        // "PCLightsSignal" group have to follow this numbering.
                        switch (item.ClientHandle)
                        {
                            case 1:
                                // An update is applied only when ResultID is true and Quality,
                                // lowercased, equals "good", so "Good" and "GOOD" also pass.
                                // Otherwise the previous LightsNotify value is kept. A null
                                // Quality makes ToLower throw, which ends the batch through the
                                // catch below.
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // BooleanValue is copied without comparing it to the current
                                    // value, so every good item results in an assignment to
                                    // LightsNotify.
                                    LightsNotify.ACall = item.BooleanValue;
                                }
                                break;
                            case 2:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.BCall = item.BooleanValue;
                                }
                                break;
                            // Handles 3 and 4 fill AMetering and BMetering. These report the same
                            // lamps that LightsSignal writes through the AMeasurement and
                            // BMeasurement enum values.
                            case 3:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.AMetering = item.BooleanValue;
                                }
                                break;
                            case 4:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.BMetering = item.BooleanValue;
                                }
                                break;
                            // Handles 5 and 6 carry the discharge-ready lamps and use the same
                            // quality gate as the call lamps above.
                            case 5:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.ADischargeReady = item.BooleanValue;
                                }
                                break;
                            case 6:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.BDischargeReady = item.BooleanValue;
                                }
                                break;
                            // Handles 7 and 8 carry the discharge lamps. They are the highest
                            // handles this callback recognises.
                            case 7:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.ADischarge = item.BooleanValue;
                                }
                                break;
                            case 8:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    LightsNotify.BDischarge = item.BooleanValue;
                                }
                                break;
                        }
                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                // One failing item ends the whole batch here. Items after it in the same array are
                // not applied during this call.
                Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
            }
        }

        #endregion

        #region PLC读写

        /// <summary>
        /// 创建组方法
        /// </summary>
        private void InitLoadPLCControlPoint()
        {
            // This try covers only building and starting the worker. OPC failures are logged by
            // the catch inside DoWork.
            try
            {
                // This is the same fire-and-forget pattern as InitLoadLightsSignal. The method
                // returns before IOPCGroupPLCControlPoint is assigned, and disposing the worker
                // does not stop the queued work.
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    // Only the group is created here, with no writer objects. All data from this
                    // group reaches the control through RealTimeDataChangeEventHandler.
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            #region 实时数据
                            // The group is named "PLCControlRealTime" and stored in
                            // IOPCGroupPLCControlPoint. The switch in
                            // RealTimeDataChangeEventHandler decodes handles 1 to 140 from this
                            // group and drops any others.
                            IOPCGroupPLCControlPoint = IOPCServer.CreateGroup(IDeviceChannel, "PLCControlRealTime",
                                RealTimeDataChangeEventHandler);
                            #endregion
                        }
                        catch (Exception e)
                        {
                            // A failed group creation is only logged. No updates will arrive for
                            // the scale handshakes, the rubber flags or the machine mode until
                            // this method runs again.
                            Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
                        }
                    });

                    // The completion handler is empty, so the control is never told whether the
                    // group was created.
                    backgroundWorker.RunWorkerCompleted +=
                        new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                        });

                    // RunWorkerAsync returns at once, and the group is created later on a
                    // thread-pool thread.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                // Reached only if starting the worker itself throws.
                Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
            }
        }

        /// <summary>
        /// 实时返回数据
        /// </summary>
        /// <param name="subscriptionHandle"></param>
        /// <param name="requestHandle"></param>
        /// <param name="values"></param>
        private void RealTimeDataChangeEventHandler(object subscriptionHandle, object requestHandle,
Item[] values)
        {
            // The catch at the end wraps the whole loop. An exception on any item abandons the
            // rest of the batch.
            try
            {
                // A null batch is ignored, and an empty batch changes nothing.
                if (values != null)
                {
                    // Items are applied in array order. Within one batch, the last good item for a
                    // handle decides the stored value, and for handles 83 and 84 the order also
                    // decides MState.
                    foreach (Item item in values)
                    {
                        #region 数值解析

                        #region
                        // Each handle has a fixed target. Many handles only name a tag in a
                        // comment and then break, so their values are received but have no effect
                        // here. The handles that do write reach scale handshakes (1–6, 9–14),
                        // rubber flags (15, 16, 55, 56, 91, 92, 94, 95) and the A/B call
                        // handshakes (41–44). Others reach the machine mode (83–86), door, hammer,
                        // motor and conveyor members (97–110, 119–126) and MixerStateNotify (137).
                        // Every write requires ResultID true and Quality equal to "good" in any
                        // letter case.
                        switch (item.ClientHandle)
                        {
                            #region 配方握手
                            // Handles 1 to 6 feed the formula handshake of the three scales as
                            // Start/Request pairs: HostScale 1 and 2, DeputyScale 3 and 4,
                            // LiquidScale 5 and 6.
                            case 1:
                                //DeviceChannel.PLCControlRealTime.YDS3ToStart
                                //主料放料开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // If HostScale is still null, a good value for this handle is
                                    // dropped, not stored. This handler does not replay it later.
                                    if (HostScale != null)
                                        HostScale.IPLCRepuestHandshakeFormula.Start = item.BooleanValue;
                                }
                                break;
                            case 2:
                                //DeviceChannel.PLCControlRealTime.YDS3ToRequest
                                //主料放料请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // Start and Request arrive as separate items, possibly in
                                    // different batches. The handshake object may therefore
                                    // briefly hold a new Start with an old Request, or the
                                    // reverse.
                                    if (HostScale != null)
                                        HostScale.IPLCRepuestHandshakeFormula.Request = item.BooleanValue;
                                }
                                break;
                            case 3:
                                //DeviceChannel.PLCControlRealTime.FDS3ToStart
                                //辅料放料开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // DeputyScale uses the same null guard, so values arriving
                                    // before that scale exists are discarded.
                                    if (DeputyScale != null)
                                        DeputyScale.IPLCRepuestHandshakeFormula.Start = item.BooleanValue;
                                }
                                break;
                            case 4:
                                //DeviceChannel.PLCControlRealTime.FDS3ToRequest
                                //辅料放料请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // DeputyScale's Request is handled the same way as its Start.
                                    if (DeputyScale != null)
                                        DeputyScale.IPLCRepuestHandshakeFormula.Request = item.BooleanValue;
                                }
                                break;
                            case 5:
                                //DeviceChannel.PLCControlRealTime.YYDS3ToStart
                                //液料放料开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // LiquidScale follows the same pattern as the host and deputy
                                    // scales.
                                    if (LiquidScale != null)
                                        LiquidScale.IPLCRepuestHandshakeFormula.Start = item.BooleanValue;
                                }
                                break;
                            case 6:
                                //DeviceChannel.PLCControlRealTime.YYDS3ToRequest
                                //液料放料请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // LiquidScale's Request is handled the same way as its Start.
                                    if (LiquidScale != null)
                                        LiquidScale.IPLCRepuestHandshakeFormula.Request = item.BooleanValue;
                                }
                                break;
                            // Handles 7 and 8 have empty cases. Their values are dropped just like
                            // those of an unknown handle.
                            case 7:

                                break;
                            case 8:

                                break;
                            // Handles 9 to 14 repeat the layout of handles 1 to 6, but target
                            // IPLCRepuestHandshakeDataUpload instead of
                            // IPLCRepuestHandshakeFormula: host 9 and 10, deputy 11 and 12, liquid
                            // 13 and 14, with Start before Request in each pair.
                            case 9:
                                //DeviceChannel.PLCControlRealTime.YDS3BeginUploaded
                                //主料称配方上传开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // The null guard on HostScale also applies to the upload
                                    // handshake. Values that arrive before the scale exists are
                                    // lost.
                                    if (HostScale != null)
                                        HostScale.IPLCRepuestHandshakeDataUpload.Start = item.BooleanValue;
                                }
                                break;
                            case 10:
                                //DeviceChannel.PLCControlRealTime.YDS3ToUploaded
                                //主料称配方上传请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    if (HostScale != null)
                                        HostScale.IPLCRepuestHandshakeDataUpload.Request = item.BooleanValue;
                                }
                                break;
                            case 11:
                                //DeviceChannel.PLCControlRealTime.FDS3BeginUploaded
                                //辅料称配方上传开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // The deputy upload pair uses DeputyScale's
                                    // IPLCRepuestHandshakeDataUpload with the same guard.
                                    if (DeputyScale != null)
                                        DeputyScale.IPLCRepuestHandshakeDataUpload.Start = item.BooleanValue;
                                }
                                break;
                            case 12:
                                //DeviceChannel.PLCControlRealTime.FDS3ToUploaded
                                //辅料称配方上传请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    if (DeputyScale != null)
                                        DeputyScale.IPLCRepuestHandshakeDataUpload.Request = item.BooleanValue;
                                }
                                break;
                            case 13:
                                //DeviceChannel.PLCControlRealTime.YYDS3BeginUploaded
                                //液料称配方上传开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // The liquid upload pair uses LiquidScale's
                                    // IPLCRepuestHandshakeDataUpload with the same guard.
                                    if (LiquidScale != null)
                                        LiquidScale.IPLCRepuestHandshakeDataUpload.Start = item.BooleanValue;
                                }
                                break;
                            case 14:
                                //DeviceChannel.PLCControlRealTime.YYDS3ToUploaded
                                //液料称配方上传请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    if (LiquidScale != null)
                                        LiquidScale.IPLCRepuestHandshakeDataUpload.Request = item.BooleanValue;
                                }
                                break;
                            // Handles 15 and 16 set RubberUploadStart and RubberUploadRequest
                            // directly on this control. No scale has to exist first.
                            case 15:
                                //HarmPLCControl.RubberUploadStart
                                //静音胶上传开始
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RubberUploadStart = item.BooleanValue;
                                }
                                break;
                            case 16:
                                //HarmPLCControl.RubberUploadRequest
                                //静音胶上传请求
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RubberUploadRequest = item.BooleanValue;
                                }
                                break;
                            // Handles 17 through 40 only carry the tag name in a comment and
                            // break, so none of their values change anything in this handler.
                            case 17:
                                //DeviceChannel.PLCControlRealTime.RubberState
                                break;
                            case 18:
                                //DeviceChannel.PLCControlRealTime.FormulaCode
                                break;
                            case 19:
                                //DeviceChannel.PLCControlRealTime.InputStart
                                break;
                            case 20:
                                //DeviceChannel.PLCControlRealTime.InputRequest
                                break;
                            case 21:
                                //DeviceChannel.PLCControlRealTime.OutStart
                                break;
                            case 22:
                                //DeviceChannel.PLCControlRealTime.OutRequest
                                break;
                            case 23:
                                //DeviceChannel.PLCControlRealTime.AddMaterialTray
                                break;
                            case 24:
                                //DeviceChannel.PLCControlRealTime.OverMaterialReceivingTray
                                break;
                            case 25:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayInPlace
                                break;
                            case 26:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayCloseInPlace
                                break;
                            case 27:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayLock
                                break;
                            case 28:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayUnLock
                                break;
                            case 29:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayLockInPlace
                                break;
                            case 30:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayUnLockInPlace
                                break;
                            case 31:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayOrigin
                                break;
                            case 32:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayRunning
                                break;
                            case 33:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingTrayToStop
                                break;
                            case 34:
                                //DeviceChannel.PLCControlRealTime.InputDoorCloseInPlace
                                break;
                            case 35:
                                //DeviceChannel.PLCControlRealTime.InputDoorLockedInPlace
                                break;
                            // Handles 36 and 37 are commented with the HeavyHammerInPlaceOn/Off
                            // tag names but do nothing. The HeavyHammerInPlaceOn and
                            // HeavyHammerInPlaceOff members are updated only by handles 101 and
                            // 102.
                            case 36:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerInPlaceOn
                                break;
                            case 37:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerInPlaceOff
                                break;
                            case 38:
                                //DeviceChannel.PLCControlRealTime.OutDoorCloseInPlace
                                break;
                            case 39:
                                //DeviceChannel.PLCControlRealTime.OutDoorLockedInPlace
                                break;
                            case 40:
                                //DeviceChannel.PLCControlRealTime.InputDoorOpenInPlace
                                break;
                            // Handles 41 to 44 set Start and Request on IPLCRepuestHandshakeACall
                            // (41, 42) and IPLCRepuestHandshakeBCall (43, 44). These targets have
                            // no null guard, so both objects must be assigned before this group
                            // starts delivering values.
                            case 41:
                                //DeviceChannel.PLCControlRealTime.ACallStart
                                //A液料呼唤开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IPLCRepuestHandshakeACall.Start = item.BooleanValue;
                                }
                                break;
                            case 42:
                                //DeviceChannel.PLCControlRealTime.ACallRequest
                                //A液料呼唤请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IPLCRepuestHandshakeACall.Request = item.BooleanValue;
                                }
                                break;
                            // The B call pair mirrors the A pair. Each of Start and Request is
                            // updated independently as its own item arrives.
                            case 43:
                                //DeviceChannel.PLCControlRealTime.BCallStart
                                //B液料呼唤开始检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IPLCRepuestHandshakeBCall.Start = item.BooleanValue;
                                }
                                break;
                            case 44:
                                //DeviceChannel.PLCControlRealTime.BCallRequest
                                //B液料呼唤请求检测
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IPLCRepuestHandshakeBCall.Request = item.BooleanValue;
                                }
                                break;
                            // Handles 45 through 54 are named in comments only, and their values
                            // are ignored here.
                            case 45:
                                //DeviceChannel.PLCControlRealTime.VanetTankAddCode
                                break;
                            case 46:
                                //DeviceChannel.PLCControlRealTime.VanetTankOvercodeFlag
                                break;
                            case 47:
                                //DeviceChannel.PLCControlRealTime.LiquidMaterialReceivingTrayInPlace
                                break;
                            case 48:
                                //DeviceChannel.PLCControlRealTime.DischargeNozzleDropInPlace
                                break;
                            case 49:
                                //DeviceChannel.PLCControlRealTime.DischargeNozzleRiseInPlace
                                break;
                            case 50:
                                //DeviceChannel.PLCControlRealTime.InPlacePointOfPlasticDoorOpen
                                break;
                            case 51:
                                //DeviceChannel.PLCControlRealTime.InPlacePointOfPlasticDoorClose
                                break;
                            case 52:
                                //DeviceChannel.PLCControlRealTime.InPlacePointOfPlasticDoorLocked
                                break;
                            case 53:
                                //DeviceChannel.PLCControlRealTime.VacuumLock
                                break;
                            case 54:
                                //DeviceChannel.PLCControlRealTime.VacuumUnLock
                                break;
                            // Handles 55 and 56 set RubberCallStart and RubberCallRequest, pairing
                            // Start with Request the same way as handles 15 and 16.
                            case 55:
                                //DeviceChannel.PLCControlRealTime.CallUploadStart
                                //静音胶回呼开始
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RubberCallStart = item.BooleanValue;
                                }
                                break;
                            case 56:
                                //DeviceChannel.PLCControlRealTime.CallUploadRequest
                                //静音胶回呼请求
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RubberCallRequest = item.BooleanValue;
                                }
                                break;
                            // Handles 57 through 82 are ignored. This includes 60 (Rubber_Type), a
                            // tag name that appears again at handle 93, which is also ignored.
                            case 57:
                                //DeviceChannel.PLCControlRealTime.Rubber_ChildMother
                                break;
                            case 58:
                                //DeviceChannel.PLCControlRealTime.VanetTankFormulaCoding
                                break;
                            case 59:
                                //DeviceChannel.PLCControlRealTime.RubberSuccessCoding
                                break;
                            case 60:
                                //DeviceChannel.PLCControlRealTime.Rubber_Type
                                break;
                            case 61:
                                //DeviceChannel.PLCControlRealTime.AutomaticGumFeedCode
                                break;
                            case 62:
                                //DeviceChannel.PLCControlRealTime.ManualInputCode
                                break;
                            case 63:
                                //DeviceChannel.PLCControlRealTime.FeedingPhaseSwitchStart
                                break;
                            case 64:
                                //DeviceChannel.PLCControlRealTime.FeedingPhaseSwitchRequest
                                break;
                            case 65:
                                //DeviceChannel.PLCControlRealTime.ReceiveMaterialTraySwitchStart
                                break;
                            case 66:
                                //DeviceChannel.PLCControlRealTime.ReceiveMaterialTraySwitchRequest
                                break;
                            case 67:
                                //DeviceChannel.PLCControlRealTime.DataCollectionSwitchStart
                                break;
                            case 68:
                                //DeviceChannel.PLCControlRealTime.DataCollectionSwitchRequest
                                break;
                            case 69:
                                //DeviceChannel.PLCControlRealTime.OutTheGluStart
                                break;
                            case 70:
                                //DeviceChannel.PLCControlRealTime.OutTheGluRequest
                                break;
                            case 71:
                                //DeviceChannel.PLCControlRealTime.InDoorSwitchStart
                                break;
                            case 72:
                                //DeviceChannel.PLCControlRealTime.InDoorSwitchRequest
                                break;
                            case 73:
                                //DeviceChannel.PLCControlRealTime.OutDoorSwitchStart
                                break;
                            case 74:
                                //DeviceChannel.PLCControlRealTime.OutDoorSwitchRequest
                                break;
                            case 75:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerSwitchStart
                                break;
                            case 76:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerSwitchRequest
                                break;
                            case 77:
                                //DeviceChannel.PLCControlRealTime.TheMotorSwitchStart
                                break;
                            case 78:
                                //DeviceChannel.PLCControlRealTime.TheMotorSwitchRequest
                                break;
                            case 79:
                                //DeviceChannel.PLCControlRealTime.MixerFJhongjingSwitchStart
                                break;
                            case 80:
                                //DeviceChannel.PLCControlRealTime.MixerFJhongjingSwitchRequest
                                break;
                            case 81:
                                //DeviceChannel.PLCControlRealTime.MixerWheelFJhongjingSwitchStart
                                break;
                            case 82:
                                //DeviceChannel.PLCControlRealTime.MixerWheelFJhongjingSwitchRequest
                                break;
                            // Handle 83 stores the Auto flag. When that flag is true and MState is
                            // MANUAL, MState becomes IDLE. For example, MState MANUAL plus a good
                            // true item gives Auto true and MState IDLE. With MState in any other
                            // state, only the flag changes. A false value never touches MState.
                            case 83:
                                //DeviceChannel.PLCControlRealTime.AutoInDoorSwitchStart
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MachineParametersNotify.Auto = item.BooleanValue;
                                    // The MState change depends on the flag just stored, so a
                                    // repeated true while already IDLE does nothing more.
                                    if(MachineParametersNotify.Auto)
                                    {
                                        // Only MANUAL is moved. A machine in any state other than
                                        // MANUAL keeps that state when Auto turns on.
                                        if(MState== RunningState.MANUAL)
                                        {
                                            MState = RunningState.IDLE;
                                        }
                                    }
                                }
                                break;
                            case 84:
                                //DeviceChannel.PLCControlRealTime.AutoInDoorSwitchRequest
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // Handle 84 mirrors handle 83: Manual is stored, and only a
                                    // true value with MState IDLE switches MState to MANUAL. If
                                    // handles 83 and 84 both arrive true in one batch with MState
                                    // MANUAL, 83 sets IDLE and then 84 sets MANUAL again, so the
                                    // outcome depends on item order.
                                    MachineParametersNotify.Manual = item.BooleanValue;
                                    if (MachineParametersNotify.Manual)
                                    {
                                        // Only IDLE is moved. A running or other non-idle state
                                        // stays as it is even when Manual is reported true.
                                        if (MState == RunningState.IDLE)
                                        {
                                            MState = RunningState.MANUAL;
                                        }
                                    }
                                }
                                break;
                            case 85:
                                //DeviceChannel.PLCControlRealTime.Loacl
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // Handles 85 and 86 copy the Loacl and Remote flags without
                                    // touching MState. This handler does not require the two flags
                                    // to differ.
                                    MachineParametersNotify.Loacl = item.BooleanValue;
                                }
                                break;
                            case 86:
                                //DeviceChannel.PLCControlRealTime.Remote
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MachineParametersNotify.Remote = item.BooleanValue;
                                }
                                break;
                            // Handles 87 through 90 are ignored here.
                            case 87:
                                //DeviceChannel.PLCControlRealTime.Alarm
                                break;
                            case 88:
                                //DeviceChannel.PLCControlRealTime.Flow
                                break;
                            case 89:
                                //DeviceChannel.PLCControlRealTime.Temperature
                                break;
                            case 90:
                                //DeviceChannel.PLCControlRealTime.Speed
                                break;
                            // Handles 91 and 92 copy Rubber_AUTO and Rubber_MANUAL. Unlike handles
                            // 83 and 84, they have no effect on MState.
                            case 91:
                                //DeviceChannel.PLCControlRealTime.Rubber_AUTO
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    Rubber_AUTO = item.BooleanValue;
                                }
                                break;
                            case 92:
                                //DeviceChannel.PLCControlRealTime.Rubber_MANUAL
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    Rubber_MANUAL = item.BooleanValue;
                                }
                                break;
                            case 93:
                                //DeviceChannel.PLCControlRealTime.Rubber_Type
                                break;
                            // Handle 93 is ignored. Handles 94 and 95 store the two laser flags as
                            // plain booleans.
                            case 94:
                                //DeviceChannel.PLCControlRealTime.Rubber_Laser
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RubberLaser = item.BooleanValue;
                                }
                                break;
                            case 95:
                                //DeviceChannel.PLCControlRealTime.Rubber_DeliverLaser
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RubberDeliverLaser = item.BooleanValue;
                                }
                                break;
                            // Handle 96 is ignored, while 97 and 98 store MeasuringConveyor and
                            // FeedingConveyor.
                            case 96:
                                //DeviceChannel.PLCControlRealTime.MeasuringConveyorIsJam
                                break;
                            case 97:
                                //DeviceChannel.PLCControlRealTime.MeasuringConveyor
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MeasuringConveyor = item.BooleanValue;
                                }
                                break;
                            case 98:
                                //DeviceChannel.PLCControlRealTime.FeedingConveyor
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    FeedingConveyor = item.BooleanValue;
                                }
                                break;
                            // Handles 99 through 110 copy door, hammer, plastic-door and motor
                            // signals into members of the same names, each behind the usual
                            // quality gate.
                            case 99:
                                //DeviceChannel.PLCControlRealTime.IntoTheRubbeDoorOpenInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IntoTheRubbeDoorOpenInPlace = item.BooleanValue;
                                }
                                break;
                            case 100:
                                //DeviceChannel.PLCControlRealTime.IntoTheRubbeDoorLockedInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IntoTheRubbeDoorLockedInPlace = item.BooleanValue;
                                }
                                break;
                            // Handles 101 and 102 are the only ones that update
                            // HeavyHammerInPlaceOn and HeavyHammerInPlaceOff.
                            case 101:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerInPlaceOn
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    HeavyHammerInPlaceOn = item.BooleanValue;
                                }
                                break;
                            case 102:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerInPlaceOff
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    HeavyHammerInPlaceOff = item.BooleanValue;
                                }
                                break;
                            case 103:
                                //DeviceChannel.PLCControlRealTime.PlasticDoorOpenInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    PlasticDoorOpenInPlace = item.BooleanValue;
                                }
                                break;
                            case 104:
                                //DeviceChannel.PLCControlRealTime.PlasticDoorCloseInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    PlasticDoorCloseInPlace = item.BooleanValue;
                                }
                                break;
                            case 105:
                                //DeviceChannel.PLCControlRealTime.PlasticDoorLockedInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    PlasticDoorLockedInPlace = item.BooleanValue;
                                }
                                break;
                            case 106:
                                //DeviceChannel.PLCControlRealTime.PlasticDoorLockInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    PlasticDoorLockInPlace = item.BooleanValue;
                                }
                                break;
                            // PlasticDoorLockInPlace (106) and PlasticDoorUnLockInPlace (107) are
                            // separate members. Each one holds its last good value, and this
                            // handler does not force them to be opposites.
                            case 107:
                                //DeviceChannel.PLCControlRealTime.PlasticDoorUnLockInPlace
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    PlasticDoorUnLockInPlace = item.BooleanValue;
                                }
                                break;
                            case 108:
                                //DeviceChannel.PLCControlRealTime.TheMotorStop
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    TheMotorStop = item.BooleanValue;
                                }
                                break;
                            // TheMotorStop (108) and TheMotorRunning (109) are likewise stored
                            // independently, so both can read true or both false, depending on
                            // what the items carry.
                            case 109:
                                //DeviceChannel.PLCControlRealTime.TheMotorRunning
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    TheMotorRunning = item.BooleanValue;
                                }
                                break;
                            case 110:
                                //DeviceChannel.PLCControlRealTime.MixerToSuspend
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerToSuspend = item.BooleanValue;
                                }
                                break;
                            // Handles 111 through 118 are ignored.
                            case 111:
                                //DeviceChannel.PLCControlRealTime.Rista_01
                                break;
                            case 112:
                                //DeviceChannel.PLCControlRealTime.Rista_02
                                break;
                            case 113:
                                //DeviceChannel.PLCControlRealTime.Rista_03
                                break;
                            case 114:
                                //DeviceChannel.PLCControlRealTime.Rista_04
                                break;
                            case 115:
                                //DeviceChannel.PLCControlRealTime.Rista_05
                                break;
                            case 116:
                                //DeviceChannel.PLCControlRealTime.Rista_06
                                break;
                            case 117:
                                //DeviceChannel.PLCControlRealTime.Rista_07
                                break;
                            case 118:
                                //DeviceChannel.PLCControlRealTime.Rista_08
                                break;
                            // Handles 119 through 126 copy the open, close, rise, down, lock and
                            // unlock signals into members of the same names.
                            case 119:
                                //DeviceChannel.PLCControlRealTime.IntoTheRubberDoorOpen
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IntoTheRubberDoorOpen = item.BooleanValue;
                                }
                                break;
                            case 120:
                                //DeviceChannel.PLCControlRealTime.IntoTheRubberDoorClose
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    IntoTheRubberDoorClose = item.BooleanValue;
                                }
                                break;
                            case 121:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerRise
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    HeavyHammerRise = item.BooleanValue;
                                }
                                break;
                            case 122:
                                //DeviceChannel.PLCControlRealTime.HeavyHammerDown
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    HeavyHammerDown = item.BooleanValue;
                                }
                                break;
                            case 123:
                                //DeviceChannel.PLCControlRealTime.ThePlasticDoorOpens
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    ThePlasticDoorOpens = item.BooleanValue;
                                }
                                break;
                            case 124:
                                //DeviceChannel.PLCControlRealTime.ThePlasticDoorClose
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    ThePlasticDoorClose = item.BooleanValue;
                                }
                                break;
                            case 125:
                                //DeviceChannel.PLCControlRealTime.RowOfPlasticDoorLock
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RowOfPlasticDoorLock = item.BooleanValue;
                                }
                                break;
                            case 126:
                                //DeviceChannel.PLCControlRealTime.RowOfPlasticDoorUnLock
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    RowOfPlasticDoorUnLock = item.BooleanValue;
                                }
                                break;
                            // Handles 127 through 136 are ignored.
                            case 127:
                                //DeviceChannel.PLCControlRealTime.OutDoorCarBefore
                                break;
                            case 128:
                                //DeviceChannel.PLCControlRealTime.OutDoorBehindTheTrolley
                                break;
                            case 129:
                                //DeviceChannel.PLCControlRealTime.OutDoorCarBeforeInPlace
                                break;
                            case 130:
                                //DeviceChannel.PLCControlRealTime.OutDoorBehindTheTrolleyInPlace
                                break;
                            case 131:
                                //DeviceChannel.PLCControlRealTime.OutDoorCarBeforeLimitIn
                                break;
                            case 132:
                                //DeviceChannel.PLCControlRealTime.OutDoorCarBeforeLimitOut
                                break;
                            case 133:
                                //DeviceChannel.PLCControlRealTime.OutDoorBehindTheTrolleyLimitUp
                                break;
                            case 134:
                                //DeviceChannel.PLCControlRealTime.OutDoorBehindTheTrolleyLimitAbove
                                break;
                            case 135:
                                //DeviceChannel.PLCControlRealTime.ColloidDeliveryCarInPlace
                                break;
                            case 136:
                                //DeviceChannel.PLCControlRealTime.MaterialReceivingCarInPlace
                                break;
                            // Handle 137 has no tag comment. A good value is stored in
                            // MixerStateNotify.ReverseOrFallen.
                            case 137:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    MixerStateNotify.ReverseOrFallen = item.BooleanValue;
                                }
                                break;
                            // Handles 138 through 140 are ignored.
                            case 138:
                                //DeviceChannel.PLCControlRealTime.MixerLobbyFJhongjing
                                break;
                            case 139:
                                //DeviceChannel.PLCControlRealTime.MixerWheelFJhongjing
                                break;
                            case 140:
                                //DeviceChannel.PLCControlRealTime.LightingDown
                                break;
                            // Any handle not listed, including anything above 140, is dropped
                            // without a log entry.
                            default:
                                break;
                            #endregion
                        }
                        #endregion
                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                // An exception on one item stops the whole batch here, and items after it in the
                // same array are not applied.
                Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
            }
        }

        #endregion

        #region PLC报警

        /// <summary>
        /// 创建组方法
        /// </summary>
        private void InitLoadPLCAlarm()
        {
            // This try covers only building and starting the worker.
            try
            {
                // This is the same fire-and-forget worker as the other Init methods.
                // IOPCGroupAlarm is assigned some time after this method returns.
                using (BackgroundWorker backgroundWorker = new BackgroundWorker())
                {
                    // Only the alarm group is created in this lambda.
                    backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            #region 报警
                            // The group is named "Alarm", uses AlarmDataChangeEventHandler as its
                            // change callback, and is stored in IOPCGroupAlarm.
                            IOPCGroupAlarm = IOPCServer.CreateGroup(IDeviceChannel, "Alarm",
                                AlarmDataChangeEventHandler);
                            #endregion
                        }
                        catch (Exception e)
                        {
                            // A failure here is only logged, and no alarm updates will reach
                            // AlarmDataChangeEventHandler until this method runs again.
                            Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
                        }
                    });

                    // The completion handler is empty, so the control is not told whether the
                    // alarm group was created.
                    backgroundWorker.RunWorkerCompleted +=
                        new System.ComponentModel.RunWorkerCompletedEventHandler((send, args) =>
                        {
                        });

                    // RunWorkerAsync returns at once, and the alarm group is created afterwards on
                    // a thread-pool thread.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                // Reached only if starting the worker throws synchronously.
                Log.GetIns().WriteErrorLog(e, Log.LogType.PublicUse);
            }
        }

        #endregion
    }
}
