/*
 * Sets up a WPF control for the weighing station named Scale01. The constructor looks up that
 * station's PLC connection settings and, if they exist and InitFunction succeeds, creates the PLC
 * readers, writers, monitors and handshake objects it uses, and wires each completion event to a
 * handler of this partial class. Three AutomaticStation scales (host, deputy, liquid) are built
 * from parameter sets that name their device groups, and all three report to one shared set of
 * Scale_* handlers. The control then shows an error state and starts a background task that resets
 * the system signal, reads real-time values and stock, and starts measurement polling for as many
 * scales as the configured scale-type string has characters. TestPLCState runs a separate endless
 * loop-back check that reports a silent PLC through isPLCStateChange(false).
 */
using AutoScale.BLL.AWS;
using AutoScale.BLL.BOB;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using Common;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        /// <summary>
        /// 运行状态
        /// </summary>
        public RunningState runningState = RunningState.Error;
        /// <summary>
        /// 机台状态
        /// </summary>
        private RunningState _MState = RunningState.IDLE;

        /// <summary>
        /// Order matters here: the early returns leave every protocol object, handshake and scale
        /// null, and they also skip the error display setup and the background task, so later code
        /// must tolerate a control built without a station.
        /// </summary>
        public CustomTemplate()
        {
            // The station name is fixed, and the lookup compares Name exactly; if several device
            // services share the name, FirstOrDefault takes the first one.
            StationName = "Scale01";
            deviceService = SystemClass.LoadDeviceXml.listDeviceServices_1.Where(N => N.Name == StationName).FirstOrDefault();

            // With no matching device service, construction stops with only the field initializers
            // applied.
            if (deviceService == null)
                return;
            // A false result from InitFunction also stops construction here, after deviceService
            // is set but before any event is wired.
            bool Flag = InitFunction();
            if (!Flag)
                return;

            // The hook runs before any of the objects below exist, so an override sees
            // FpConnectionStatus, the handshakes and the scales still null; the list it receives
            // is non-null because of its field initializer.
            ON_ChildConstructors(deviceService, listRubberSectionFormulaModels);

            //PLC状态
            FpConnectionStatus = new FatekProtocol();
            // TestPLCState sends its loop-back through FpConnectionStatus, so a reply is reported
            // through this handler.
            FpConnectionStatus.LoopBackComplete += new PLCRespondHandler(FpConnectionStatus_LoopBackComplete);

            #region  Real Time
            // The station configuration must contain a group named RealTime: FirstOrDefault
            // returns null otherwise, and the foreach below throws, which aborts the constructor.
            Group temp3 = deviceService.listGroups.Where(g => g.Name == "RealTime").ToList().FirstOrDefault();
            List<MoreDeviceValue> Device3Addresss = new List<MoreDeviceValue>();
            foreach (var device in temp3.listDevices)
            {
                Device tempDevice = device;
                // Each device is copied field by field into a read descriptor, and every
                // descriptor starts with IsComplete false.
                MoreDeviceValue value = new MoreDeviceValue();
                value.IO_Address = tempDevice.IO_Address;
                value.DataType = tempDevice.DataType;
                value.Byte = tempDevice.Byte;
                value.DecimalDigit = tempDevice.DecimalDigit;
                value.IsComplete = false;
                value.Length = tempDevice.Length;
                value.Step = tempDevice.Step;
                value.Title = tempDevice.Title;
                Device3Addresss.Add(value);
            }
            // One multi-address reader covers the whole RealTime group and uses the station's IP,
            // port and station number.
            RealTimeReadValue = new MoreDeviceRead(Device3Addresss, deviceService.IP, deviceService.Port, deviceService.StationNo);
            RealTimeReadValue.DeviceActionComplete += new MoreDeviceRead.DeviceActionEventArgs(RealTimeReadValue_DeviceActionComplete);
            #endregion

            #region 机台状态
            // The three state monitors are all created with an empty string and told apart only by
            // MonitorName; each one has its own completion handler.
            MDPLCRUNNING = new MonitorDevice("");
            MDPLCRUNNING.MonitorName = "PLC RUNNING";
            MDPLCRUNNING.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDPLCRUNNING_DeviceActionComplete);

            MDPLCAUTO = new MonitorDevice("");
            MDPLCAUTO.MonitorName = "AUTO";
            MDPLCAUTO.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDPLCAUTO_DeviceActionComplete);

            MDPLCManual = new MonitorDevice("");
            MDPLCManual.MonitorName = "Manual";
            MDPLCManual.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDPLCManual_DeviceActionComplete);


            #endregion

            #region 
            //有人/无人
            FpAutoManual = new FatekProtocol();
            // Each write object gets its own completion handler, so a finished write can be traced
            // to the signal it set.
            FpAutoManual.WriteSeriesDataComplete += new PLCRespondHandler(FpAutoManual_WriteSeriesDataComplete);
            MDCallLocal = new MonitorDevice("");
            MDCallLocal.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDCallLocal_DeviceActionComplete);

            MDCallRemote = new MonitorDevice("");
            MDCallRemote.DeviceActionComplete += new MonitorDevice.DeviceActionEventArgs(MDCallRemote_DeviceActionComplete);

            // Pause ON and Pause OFF use separate FatekProtocol instances, so the completion of an
            // ON write reaches a different handler from the completion of an OFF write. The System
            // Ready, call, metering and discharge pairs below follow the same pattern.
            FpPauseON = new FatekProtocol();
            FpPauseON.WriteSeriesDataComplete += new PLCRespondHandler(FpPauseON_WriteSeriesDataComplete);
            FpPauseOFF = new FatekProtocol();
            FpPauseOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpPauseOFF_WriteSeriesDataComplete);

            FpSystemReadyON = new FatekProtocol();
            FpSystemReadyON.WriteSeriesDataComplete += new PLCRespondHandler(FpSystemReadyON_WriteSeriesDataComplete);
            FpSystemReadyOFF = new FatekProtocol();
            FpSystemReadyOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpSystemReadyOFF_WriteSeriesDataComplete);

            #endregion

            #region  Restart 
            // Handshake groups are looked up with FirstOrDefault, so a missing Restart group
            // passes null into the handshake instead of failing here.
            RestartGroup = deviceService.listGroups.Where(g => g.Name == "Restart").FirstOrDefault();
            H_Restart = new PCRequestHandshake(RestartGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_Restart.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_Restart_DeviceActionComplete);
            #endregion

            #region  System Reset
            // Like RealTime, the SystemReset group must exist, because its device list is
            // enumerated directly.
            SystemResetGroup = deviceService.listGroups.Where(g => g.Name == "SystemReset").FirstOrDefault();
            List<MoreDeviceValue> Device4Addresss = new List<MoreDeviceValue>();
            foreach (var device in SystemResetGroup.listDevices)
            {
                Device tempDevice = device;
                MoreDeviceValue value = new MoreDeviceValue();
                value.IO_Address = tempDevice.IO_Address;
                value.DataType = tempDevice.DataType;
                // Every address of the device is prepared as "0"; for a device with Length 3 the
                // value array becomes {"0","0","0"}.
                value.Value = new string[tempDevice.Length];
                for (int i = 0; i < tempDevice.Length; i++)
                {
                    value.Value[i] = "0";
                }
                Device4Addresss.Add(value);
            }
            // The zero-filled write set is built once here, so any later SystemReset write sends
            // these same prepared values.
            SystemResetValue = new MoreDeviceWrite(Device4Addresss, deviceService.IP, deviceService.Port, deviceService.StationNo);
            SystemResetValue.DeviceActionComplete += new MoreDeviceWrite.DeviceActionEventArgs(SystemResetValue_DeviceActionComplete);
            #endregion

            #region  称量结束
            MeteringStopGroup = deviceService.listGroups.Where(g => g.Name == "MeteringStop").FirstOrDefault();
            H_MeteringStop = new PCRequestHandshake(MeteringStopGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_MeteringStop.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_MeteringStop_DeviceActionComplete);
            #endregion

            #region  A Call
            
            // The A call is a PLC-side handshake whose start name and request name are both
            // "CallA"; its two events, device completion and request completion, go to separate
            // handlers.
            H_CallA = new PLCRepuestHandshake("");
            H_CallA.StartName = "CallA";
            H_CallA.RequestName = "CallA";
            H_CallA.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallA_DeviceActionComplete);
            H_CallA.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallA_RequestActionComplete);

            // Call A has its own ON/OFF writers, separate from the ACall pair created further
            // down.
            FpCall_AON = new FatekProtocol();
            FpCall_AON.WriteSeriesDataComplete += new PLCRespondHandler(FpCall_AON_WriteSeriesDataComplete);
            FpCall_AOFF = new FatekProtocol();
            FpCall_AOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpCall_AOFF_WriteSeriesDataComplete);

            #endregion

            #region  B Call
            
            H_CallB = new PLCRepuestHandshake("");
            H_CallB.StartName = "CallB";
            H_CallB.RequestName = "CallB";
            H_CallB.DeviceActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallB_DeviceActionComplete);
            H_CallB.RequestActionComplete += new PLCRepuestHandshake.DeviceActionEventArgs(H_CallB_RequestActionComplete);

            FpCall_BON = new FatekProtocol();
            FpCall_BON.WriteSeriesDataComplete += new PLCRespondHandler(FpCall_BON_WriteSeriesDataComplete);
            FpCall_BOFF = new FatekProtocol();
            FpCall_BOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpCall_BOFF_WriteSeriesDataComplete);

            // From here on, each A or B signal (call, metering, discharge, discharge ready) gets
            // an ON writer and an OFF writer, each with a dedicated completion handler.
            FpACallON = new FatekProtocol();
            FpACallON.WriteSeriesDataComplete += new PLCRespondHandler(FpACallON_WriteSeriesDataComplete);
            FpACallOFF = new FatekProtocol();
            FpACallOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpACallOFF_WriteSeriesDataComplete);

            FpBCallON = new FatekProtocol();
            FpBCallON.WriteSeriesDataComplete += new PLCRespondHandler(FpBCallON_WriteSeriesDataComplete);
            FpBCallOFF = new FatekProtocol();
            FpBCallOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpBCallOFF_WriteSeriesDataComplete);

            FpAMeteringON = new FatekProtocol();
            FpAMeteringON.WriteSeriesDataComplete += new PLCRespondHandler(FpAMeteringON_WriteSeriesDataComplete);
            FpAMeteringOFF = new FatekProtocol();
            FpAMeteringOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpAMeteringOFF_WriteSeriesDataComplete);

            FpBMeteringON = new FatekProtocol();
            FpBMeteringON.WriteSeriesDataComplete += new PLCRespondHandler(FpBMeteringON_WriteSeriesDataComplete);
            FpBMeteringOFF = new FatekProtocol();
            FpBMeteringOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpBMeteringOFF_WriteSeriesDataComplete);

            FpADischargeON = new FatekProtocol();
            FpADischargeON.WriteSeriesDataComplete += new PLCRespondHandler(FpADischargeON_WriteSeriesDataComplete);
            FpADischargeOFF = new FatekProtocol();
            FpADischargeOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpADischargeOFF_WriteSeriesDataComplete);

            FpBDischargeON = new FatekProtocol();
            FpBDischargeON.WriteSeriesDataComplete += new PLCRespondHandler(FpBDischargeON_WriteSeriesDataComplete);
            FpBDischargeOFF = new FatekProtocol();
            FpBDischargeOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpBDischargeOFF_WriteSeriesDataComplete);


            FpDischargeReadyON = new FatekProtocol();
            FpDischargeReadyON.WriteSeriesDataComplete += new PLCRespondHandler(FpDischargeReadyON_WriteSeriesDataComplete);
            FpDischargeReadyOFF = new FatekProtocol();
            FpDischargeReadyOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpDischargeReadyOFF_WriteSeriesDataComplete);
            FpDischargeBReadyON = new FatekProtocol();
            FpDischargeBReadyON.WriteSeriesDataComplete += new PLCRespondHandler(FpDischargeBReadyON_WriteSeriesDataComplete);
            FpDischargeBReadyOFF = new FatekProtocol();
            FpDischargeBReadyOFF.WriteSeriesDataComplete += new PLCRespondHandler(FpDischargeBReadyOFF_WriteSeriesDataComplete);

            #endregion

            #region 出料完成
            // The DischargeComplete group is resolved by name in the same way as Restart and
            // MeteringStop.
            DischargeCompleteGroup = deviceService.listGroups.Where(g => g.Name == "DischargeComplete").FirstOrDefault();
            H_DischargeComplete = new PCRequestHandshake(DischargeCompleteGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_DischargeComplete.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_DischargeComplete_DeviceActionComplete);

            // Remote discharge completion has its own group and handshake, independent of the
            // local DischargeComplete handshake above.
            RemoteDischargeCompleteGroup = deviceService.listGroups.Where(g => g.Name == "RemoteDischargeComplete").FirstOrDefault();
            H_RemoteDischargeComplete = new PCRequestHandshake(RemoteDischargeCompleteGroup, "", deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_RemoteDischargeComplete.DeviceActionComplete += new PCRequestHandshake.DeviceActionEventArgs(H_RemoteDischargeComplete_DeviceActionComplete);

            #endregion

            #region  Scale
            // Every ScaleGroupParam value is a name that AutomaticStation resolves against the
            // device service. The host set uses the Host prefix, the Formula_Host formula,
            // ScaleType "1" and an empty RealTime name.
            HostScaleParam = new ScaleGroupParam() { ConduitNo = "HostConduitNo", DischargeStart = "HostDischargeStart", DownLoadFormula = "HostDownLoadFormula", Fromula = "Formula_Host", FunctionFlag = "HostFunctionFlag", GetWeighings = "HostGetWeighings", Measurement = "HostMeasurement", MeasurementConduitNo = "HostMeasurementConduitNo", MeteringStart = "HostMeteringStart", MiddleCheck = "HostMiddleCheck", MiddleDischargeStart = "HostMiddleDischargeStart", RealTime = "", ScaleType = "1", UploadWeighings = "HostUploadWeighings" };
            // The scale receives the WorkOrder object held in CurrentWorkOrder at this moment;
            // assigning a new WorkOrder to the field later does not change the reference passed
            // here.
            HostScale = new AutomaticStation(HostScaleParam, deviceService, CurrentWorkOrder);
            // The host, deputy and liquid scales all attach to the same Scale_* handlers, so each
            // handler serves all three scales.
            HostScale.MeteringStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MeteringStart);
            HostScale.MeteringComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MeteringComplete);
            HostScale.DischargeStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_DischargeStart);
            HostScale.DischargeComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_DischargeComplete);
            HostScale.MiddleDischargeStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MiddleDischargeStart);
            HostScale.MiddleDischargeComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
            HostScale.MiddleCheckComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.MiddleCheckEventArgs(Scale_MiddleCheckComplete);
            HostScale.WeighingRecord += new AutoWeighingSystem.Business.Scales.AutomaticStation.WeighingEventArgs(Scale_WeighingRecord);
            HostScale.BarcodeWeighingRecord += new AutoWeighingSystem.Business.Scales.AutomaticStation.WeighingEventArgs(Scale_BarcodeWeighingRecord);
            HostScale.MeasurementONComplete += new AutomaticStation.MeasurementActionEventArgs(Scale_MeasurementONComplete);
            HostScale.MeasurementOFFComplete += new AutomaticStation.MeasurementActionEventArgs(Scale_MeasurementOFFComplete);
            

            // The deputy set has the same shape as the host set, with the Deputy prefix, the
            // Formula_Deputy formula and ScaleType "2".
            DeputyScaleParam = new ScaleGroupParam() { ConduitNo = "DeputyConduitNo", DischargeStart = "DeputyDischargeStart", DownLoadFormula = "DeputyDownLoadFormula", Fromula = "Formula_Deputy", FunctionFlag = "DeputyFunctionFlag", GetWeighings = "DeputyGetWeighings", Measurement = "DeputyMeasurement", MeasurementConduitNo = "DeputyMeasurementConduitNo", MeteringStart = "DeputyMeteringStart", MiddleCheck = "DeputyMiddleCheck", MiddleDischargeStart = "DeputyMiddleDischargeStart", RealTime = "", ScaleType = "2", UploadWeighings = "DeputyUploadWeighings" };
            DeputyScale = new AutomaticStation(DeputyScaleParam, deviceService, CurrentWorkOrder);

            DeputyScale.MeteringStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MeteringStart);
            DeputyScale.MeteringComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MeteringComplete);
            DeputyScale.DischargeStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_DischargeStart);
            DeputyScale.DischargeComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_DischargeComplete);
            DeputyScale.MiddleDischargeStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MiddleDischargeStart);
            DeputyScale.MiddleDischargeComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
            DeputyScale.MiddleCheckComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.MiddleCheckEventArgs(Scale_MiddleCheckComplete);
            DeputyScale.WeighingRecord += new AutoWeighingSystem.Business.Scales.AutomaticStation.WeighingEventArgs(Scale_WeighingRecord);
            DeputyScale.BarcodeWeighingRecord += new AutoWeighingSystem.Business.Scales.AutomaticStation.WeighingEventArgs(Scale_BarcodeWeighingRecord);
            DeputyScale.MeasurementONComplete += new AutomaticStation.MeasurementActionEventArgs(Scale_MeasurementONComplete);
            DeputyScale.MeasurementOFFComplete += new AutomaticStation.MeasurementActionEventArgs(Scale_MeasurementOFFComplete);


            // The liquid set uses the Liquid prefix, the Formula_Liquid formula and ScaleType "3".
            LiquidScaleParam = new ScaleGroupParam() { ConduitNo = "LiquidConduitNo", DischargeStart = "LiquidDischargeStart", DownLoadFormula = "LiquidDownLoadFormula", Fromula = "Formula_Liquid", FunctionFlag = "LiquidFunctionFlag", GetWeighings = "LiquidGetWeighings", Measurement = "LiquidMeasurement", MeasurementConduitNo = "LiquidMeasurementConduitNo", MeteringStart = "LiquidMeteringStart", MiddleCheck = "LiquidMiddleCheck", MiddleDischargeStart = "LiquidMiddleDischargeStart", RealTime = "", ScaleType = "3", UploadWeighings = "LiquidUploadWeighings" };
            LiquidScale = new AutomaticStation(LiquidScaleParam, deviceService, CurrentWorkOrder);
            LiquidScale.MeteringStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MeteringStart);
            LiquidScale.MeteringComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MeteringComplete);
            LiquidScale.DischargeStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_DischargeStart);
            LiquidScale.DischargeComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_DischargeComplete);
            LiquidScale.MiddleDischargeStart += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MiddleDischargeStart);
            LiquidScale.MiddleDischargeComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.ScaleActionEventArgs(Scale_MiddleDischargeComplete);
            LiquidScale.MiddleCheckComplete += new AutoWeighingSystem.Business.Scales.AutomaticStation.MiddleCheckEventArgs(Scale_MiddleCheckComplete);
            LiquidScale.WeighingRecord += new AutoWeighingSystem.Business.Scales.AutomaticStation.WeighingEventArgs(Scale_WeighingRecord);
            LiquidScale.BarcodeWeighingRecord += new AutoWeighingSystem.Business.Scales.AutomaticStation.WeighingEventArgs(Scale_BarcodeWeighingRecord);
            LiquidScale.MeasurementONComplete += new AutomaticStation.MeasurementActionEventArgs(Scale_MeasurementONComplete);
            LiquidScale.MeasurementOFFComplete += new AutomaticStation.MeasurementActionEventArgs(Scale_MeasurementOFFComplete);
           
            #endregion

            // The control starts in the error state: title ERROR, buttons disabled, white text on
            // a red (255,0,0) background.
            TitleName = "ERROR";
            runningState = RunningState.Error;
            btnEnable = false;
            b_Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            f_Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            // The task is created here and started explicitly below, so the constructor returns
            // without waiting and the steps inside run off the UI thread.
            Task t = new Task(() =>
            {
                SystemResetOFF();
                GetRealTimeReadValue();
                GetMaterialStock();
                // When the ScaleType setting is null, measurement polling is skipped but the
                // reset, real-time read and stock read above have already run.
                if (SystemClass.SystemSetting.ScaleType != null)
                {
                    // The switch uses only the length of the string, and the cases add scales
                    // cumulatively. A two-character value starts host and deputy polling; an empty
                    // string or one longer than three characters matches no case and starts none.
                    switch (SystemClass.SystemSetting.ScaleType.Length)
                    {
                        case 1:
                            if (HostScale != null)
                            {
                                HostScale.GetRealTimeMeasurement();
                            }

                            break;
                        case 2:
                            if (HostScale != null)
                            {
                                HostScale.GetRealTimeMeasurement();
                            }
                            if (DeputyScale != null)
                            {
                                DeputyScale.GetRealTimeMeasurement();
                            }

                            break;
                        case 3:
                            if (HostScale != null)
                            {
                                HostScale.GetRealTimeMeasurement();
                            }
                            if (DeputyScale != null)
                            {
                                DeputyScale.GetRealTimeMeasurement();
                            }
                            if (LiquidScale != null)
                            {
                                LiquidScale.GetRealTimeMeasurement();
                            }
                            break;
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// This initializer runs before the constructor body, which then overwrites the value with
        /// "Scale01".
        /// </summary>
        private string StationName = "";

        /// <summary>
        /// The base version does nothing; a derived station overrides it to run its own setup
        /// between InitFunction and the creation of the PLC objects.
        /// </summary>
        protected virtual void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService, List<SectionFormula> listRubberSectionFormulaModels) { }
        /// <summary>
        /// 判断PLC通讯是否正常
        /// </summary>
        private void TestPLCState()
        {
            // Each call to TestPLCState starts another independent polling task.
            try
            {
                // The try/catch covers creating and starting the task; an exception in one pass of
                // the loop is logged inside it, and the next check follows after 5 s.
                Task PLCTask = new Task(() =>
                {
                    // The loop has no exit condition, so the task keeps checking until the process
                    // ends.
                    while (true)
                    {
                        try
                        {
                        // sleepTime starts at 0, so the first check runs at once; after that it is
                        // set to 5000 ms.
                        System.Threading.Thread.Sleep(sleepTime);
                        // The flag is cleared before the loop-back is sent, so only a reply that
                        // arrives during this pass can end the wait below.
                        isState = false;
                        GC.Collect();
                        // The loop-back uses the TestPLCState command code with "ABC" as its
                        // payload.
                        FpConnectionStatus.LoopBack(deviceService.IP, deviceService.Port, deviceService.StationNo, global::DeviceService.CommandCode.TestPLCState, "ABC");


                        int i = 0;
                        sleepTime = 5000;
                        // The condition i*100 < 5000 allows i from 0 to 49, so the wait is at most
                        // 50 sleeps of 100 ms, about 5 s, and a reply ends it early. With a silent
                        // PLC each pass takes about 5 s of sleep plus 5 s of waiting, so a failure
                        // is reported roughly every 10 s.
                        while (i * 100 < 5000)
                        {
                            if (isState)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(100);
                            }
                            i++;
                        }
                        if (isState)
                        {
                        }
                        else
                        {
                            // Only a missing reply is reported here; a successful pass changes
                            // nothing in this loop.
                            isPLCStateChange(false);
                        }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Exception);
                            // After an exception the next pass also waits 5 s, so a repeating
                            // error cannot spin the loop.
                            sleepTime = 5000;
                        }

                    }




                });
                PLCTask.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Exception);
            }
        }

        /// <summary>
        /// The list starts empty, and nothing in this constructor fills it.
        /// </summary>
        private List<FormulaDetail> listEmptyFormulaDetails = new List<FormulaDetail>();
        /// <summary>
        /// 通道序号
        /// </summary>
        protected string[] strConduitNo = new string[12];


        /// <summary>
        /// 当前工单
        /// </summary>
        protected WorkOrder CurrentWorkOrder = new WorkOrder();

        /// <summary>
        /// 段次
        /// </summary>
        private List<SectionFormula> listRubberSectionFormulaModels = new List<SectionFormula>();

        /// <summary>
        /// Work orders held by the station; the list starts empty.
        /// </summary>
        protected List<WorkOrder> listWorkOrders = new List<WorkOrder>();
        
        /// <summary>
        /// 供料步骤 0:初始化，1:判断有没有工单可执行，若有就等待物料挂接，2：判断物料是否挂接好
        /// 若没有物料挂接就给安灯信号，若物料订阅就步骤计数器设成0，不定时到步骤1段中查询物料挂接
        /// </summary>
        protected int AutoScaleStep = 0;
        /// <summary>
        /// isInitLoad starts true.
        /// </summary>
        private bool isInitLoad = true;


        /// <summary>
        /// The call and feeding queues both start empty.
        /// </summary>
        protected List<CallSelect> CallSelectQueue = new List<CallSelect>();
        protected List<CallSelect> FeedingSelectQueue = new List<CallSelect>();
        /// <summary>
        /// These business-layer and conversion helpers are created once for each control instance.
        /// </summary>
        protected B_WorkOrder b_WorkOrder = new B_WorkOrder();
        protected B_Process b_Process = new B_Process();
        protected ConvertHelper<FormulaDetail> chFormulaModel = new ConvertHelper<FormulaDetail>();
        protected ConvertHelper<WorkOrderProcess> chWorkOrderProcess = new ConvertHelper<WorkOrderProcess>();
        protected ConvertHelper<WorkOrderProcessNotify> chWorkOrderProcessNotify = new ConvertHelper<WorkOrderProcessNotify>();

        private B_MaterialAndTanks b_MaterialAndTanks = new B_MaterialAndTanks();
        private B_WeighingRecord b_WeighingRecord = new B_WeighingRecord();


       
        #region Property
        /// <summary>
        /// PLC连接状态
        /// </summary>
        private bool isState = false;
        /// <summary>
        /// sleepTime is the delay before the next loop-back in TestPLCState: 0 before the first
        /// check, then 5000 ms.
        /// </summary>
        private int sleepTime = 0;

        /// <summary>
        /// All of these per-signal flags start true; the handlers of the matching writers are the
        /// code that works with them.
        /// </summary>
        private bool isAutoManual = true;
        private bool isPauseON = true;
        private bool isPauseOFF = true;
        private bool isReadyON = true;
        private bool isReadyOFF = true;

        /// <summary>
        /// These four flags belong to the Call A and Call B writers.
        /// </summary>
        private bool isCall_AON = true;
        private bool isCall_AOFF = true;
        private bool isCall_BON = true;
        private bool isCall_BOFF = true;

        /// <summary>
        /// These flags belong to the ACall and BCall writers, which are separate from the Call_A
        /// and Call_B pairs.
        /// </summary>
        private bool isACallON = true;
        private bool isACallOFF = true;
        private bool isBCallON = true;
        private bool isBCallOFF = true;

        /// <summary>
        /// Metering ON/OFF flags for the A and B sides.
        /// </summary>
        private bool isAMeteringON = true;
        private bool isAMeteringOFF = true;
        private bool isBMeteringON = true;
        private bool isBMeteringOFF = true;

        /// <summary>
        /// Discharge and discharge-ready flags for the A and B sides, one for each writer created
        /// in the constructor.
        /// </summary>
        private bool isADischargeON = true;
        private bool isADischargeOFF = true;
        private bool isBDischargeON = true;
        private bool isBDischargeOFF = true;
        private bool isDischargeReadyON = true;
        private bool isDischargeReadyOFF = true;
        private bool isDischargeBReadyON = true;
        private bool isDischargeBReadyOFF = true;

        #endregion
      
    }
}
