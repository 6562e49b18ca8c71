/*
 * Reads live scale weights and status bits from the PLC through deviceService, and runs the system
 * reset, restart and metering-stop handshakes. The read methods collect IO addresses from a named
 * group in deviceService.listGroups and start a task that issues the read. The matching handlers
 * loop over the returned address keys and store parsed values in RealTimeValue or in the Host,
 * Deputy and Liquid measurement flags. SystemResetOFF writes 0 to every address in the
 * "SystemReset" group and then polls isSystemReset for about five seconds. It starts itself again
 * on a background worker until FpSystemReset_WriteMixedDataComplete sets that flag, clears the
 * runtime state and calls RestartRun.
 */
using AutoWeighingSystem.Business.Common.DataCollection;
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.HelperUI;
using AutoWeighingSystem.Business.PropertyUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using System.ComponentModel;


/// <summary>
/// MasterTest.xaml 的互動邏輯
/// </summary>
namespace AutoWeighingSystem.Business.StationUI
{
    public partial class MasterTest : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// (784)获得系统实时数据
        /// </summary>
        private void GetRealTimeWeighing()
        {
            // If no group is named "ScaleRealTimeWeighing", FirstOrDefault gives null and the
            // foreach throws; the catch logs it and no read starts.
            try
            {
                Group Realtimeweighing = deviceService.listGroups.Where(g => g.Name == "ScaleRealTimeWeighing").FirstOrDefault();
                string strReadTimeWeighing = "";
                foreach (Device d in Realtimeweighing.listDevices)
                {
                    // Joins the addresses with commas and no leading comma, so devices with
                    // addresses A, B and C give "A,B,C". An empty device list sends an empty
                    // string to the read.
                    strReadTimeWeighing += (strReadTimeWeighing == "") ? d.IO_Address : "," + d.IO_Address;
                }
                // The read runs on its own task, so this method returns without waiting for it.
                // The catch below covers only building the list and starting the task; anything
                // thrown inside the task, such as a non-numeric Port, stays with the task.
                Task t = new Task(() =>
                {
                    // The port is parsed again on every call. Any return value is ignored; values
                    // are stored by the handler below, whose keys match these addresses.
                    deviceService.fpRealTimeWeighing.ReadMixedData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, strReadTimeWeighing);
                });
                t.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// Fp秤实时重量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRealTimeWeighing_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Each returned key is matched against fixed addresses, and keys that match no case
            // are ignored. A weight is the Convert16To10 result turned into text, parsed as
            // decimal and divided by 100, so a converted value of 12345 becomes 123.45.
            try
            {
                // A parse error on one key leaves this loop through the catch. Keys already
                // handled keep their new values, and later keys in the same dictionary are not
                // applied.
                foreach (var key in pointValue.Keys)
                {
                    switch (key)
                    {
                        #region 00_Host秤台设备重量重量

                        // The Host, Deputy and Liquid scales each get two readings from a pair of
                        // addresses, one for ScaleValue and one for MiddleScaleValue.
                        case "DD02000":
                            RealTimeValue.HostRealTimeValue.ScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                        case "DD02002":
                            RealTimeValue.HostRealTimeValue.MiddleScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                            #endregion 00_Host秤台设备重量重量

                        #region 01_Deputy秤台设备重量重量

                        case "DD02004":
                            RealTimeValue.DeputyRealTimeValue.ScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                        case "DD02006":
                            RealTimeValue.DeputyRealTimeValue.MiddleScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                        #endregion 01_Deputy秤台设备重量重量

                        #region 02_Liquid秤台设备重量重量

                        case "DD02008":
                            RealTimeValue.LiquidRealTimeValue.ScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                        case "DD02010":
                            RealTimeValue.LiquidRealTimeValue.MiddleScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                            #endregion 02_Liquid秤台设备重量重量

                        #region 04_Rubber秤台参数取得

                        // The rubber readings here are the same three keys that
                        // FpRubberRealTimeWeighing_ReadMixedDataComplete handles, with the same
                        // conversion, so either handler updates currentRubberNotify in the same
                        // way.
                        case "DD02012":
                            RealTimeValue.currentRubberNotify.ScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                        case "M1193":    //胶料光电状态
                            // Only the exact text "1" gives true. Any other text, such as "0",
                            // "01" or " 1", gives false.
                            RealTimeValue.currentRubberNotify.RubberLaser = (pointValue[key].ToString() == "1") ? true : false;
                            break;

                        case "M1194":
                            RealTimeValue.currentRubberNotify.DeliverRubberLaser = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                            #endregion 04_Rubber秤台参数取得
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// (784)获得胶料实时重量
        /// </summary>
        private void GetRubberRealTimeWeighing()
        {
            try
            {
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// Fp秤实时重量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRubberRealTimeWeighing_ReadMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Handles only the rubber weight and its two status bits. It uses the same keys and
            // conversion as the rubber cases of FpRealTimeWeighing_ReadMixedDataComplete, and all
            // other keys are ignored.
            try
            {
                foreach (var key in pointValue.Keys)
                {
                    switch (key)
                    {
                        case "DD02012":
                            // Divides by 100 as the other weights do, so a converted value of 500
                            // is stored as 5.00.
                            RealTimeValue.currentRubberNotify.ScaleValue = decimal.Parse(global::Common.Function.GetIns().Convert16To10(pointValue[key]).ToString()) / 100M;
                            break;

                        case "M1193":    //胶料光电状态
                            // Only the exact text "1" sets the flag to true; every other value
                            // clears it.
                            RealTimeValue.currentRubberNotify.RubberLaser = (pointValue[key].ToString() == "1") ? true : false;
                            break;

                        case "M1194":
                            RealTimeValue.currentRubberNotify.DeliverRubberLaser = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// 获得检重秤的实时数据(ok)
        /// </summary>
        /// deviceService.listGroups 里 对应的数据 是连续的，，所以此时是有直接连续出来的
        private void GetRealTimeMeasurement()
        {
            try
            {
                // Takes the first device titled "Measurement" in the "RealTimeWeighing" group. A
                // missing group throws here and is logged. A missing device leaves
                // RealTimeMeasurement null, so the failure happens later inside the task.
                Device RealTimeMeasurement = deviceService.listGroups.Where(g => g.Name == "RealTimeWeighing").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Measurement").FirstOrDefault();
                Task t = new Task(() =>
                {
                    // Passes the device's start address and its Quantity, parsed as an int, as the
                    // read count. A non-numeric Quantity throws inside the task, not in this
                    // method.
                    deviceService.fpRealTimeMeasurement.ReadSeriesData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, RealTimeMeasurement.IO_Address, Int32.Parse(RealTimeMeasurement.Quantity));
                });
                t.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// fp线实时交握状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpRealTimeMeasurement_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Maps three blocks of twelve bits: M0961 to M0972 go to HostMeasurement_NO_1 to
                // 12, M0981 to M0992 go to Deputy, and M1001 to M1012 go to Liquid. A flag whose
                // key is missing from the dictionary keeps its old value.
                foreach (var key in pointValue.Keys)
                {
                    switch (key)
                    {
                        // A flag is true only when its value is exactly "1".
                        case "M0961":
                            HostMeasurement_NO_1 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0962":
                            HostMeasurement_NO_2 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0963":
                            HostMeasurement_NO_3 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0964":
                            HostMeasurement_NO_4 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0965":
                            HostMeasurement_NO_5 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0966":
                            HostMeasurement_NO_6 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0967":
                            HostMeasurement_NO_7 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0968":
                            HostMeasurement_NO_8 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0969":
                            HostMeasurement_NO_9 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0970":
                            HostMeasurement_NO_10 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0971":
                            HostMeasurement_NO_11 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0972":
                            HostMeasurement_NO_12 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        // The Deputy block starts at M0981, so the numbers in M0973 to M0980 have
                        // no case and are ignored.
                        case "M0981":
                            DeputyMeasurement_NO_1 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0982":
                            DeputyMeasurement_NO_2 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0983":
                            DeputyMeasurement_NO_3 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0984":
                            DeputyMeasurement_NO_4 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0985":
                            DeputyMeasurement_NO_5 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0986":
                            DeputyMeasurement_NO_6 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0987":
                            DeputyMeasurement_NO_7 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0988":
                            DeputyMeasurement_NO_8 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0989":
                            DeputyMeasurement_NO_9 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0990":
                            DeputyMeasurement_NO_10 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0991":
                            DeputyMeasurement_NO_11 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M0992":
                            DeputyMeasurement_NO_12 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        // The Liquid block starts at M1001, so the numbers in M0993 to M1000 fall
                        // outside every case.
                        case "M1001":
                            LiquidMeasurement_NO_1 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1002":
                            LiquidMeasurement_NO_2 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1003":
                            LiquidMeasurement_NO_3 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1004":
                            LiquidMeasurement_NO_4 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1005":
                            LiquidMeasurement_NO_5 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1006":
                            LiquidMeasurement_NO_6 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1007":
                            LiquidMeasurement_NO_7 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1008":
                            LiquidMeasurement_NO_8 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1009":
                            LiquidMeasurement_NO_9 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1010":
                            LiquidMeasurement_NO_10 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1011":
                            LiquidMeasurement_NO_11 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                        case "M1012":
                            LiquidMeasurement_NO_12 = (pointValue[key].ToString() == "1") ? true : false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }
        #region ~//复归

        /// <summary>
        /// 复归执行
        /// </summary>
        private void RestartRun()
        {
            // When MNRestart is null, nothing happens at all: no log, no MES update and no device
            // action.
            if (MNRestart != null)
            {
                // arrLog is replaced with a new list for every message, so each log call writes
                // only this one line.
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("复归交握讯号启动");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.H);
                // The MES reset update uses a new, empty WorkOrderModel. A failure is logged under
                // the MES type and does not stop the restart action below, which runs after the
                // update in either case.
                try
                {
                    //mes 上传Reset工单状态
                    b_WorkOrder.UpdateWorkOrderResetState(new AutoScale.Model.WorkOrderModel());
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MES);
                }
                MNRestart.DeviceAction();
            }
        }

        /// <summary>
        /// 复归执行完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNRestart_DeviceActionComplete(string ActionEventArgs)
        {
            // Logs the completion, then makes the button and state changes on the button's
            // dispatcher thread. Invoke waits until that work has finished.
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("复归交握讯号完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.H);
                btnStart.Dispatcher.Invoke(new Action(() =>
                {
                    // In the Error state, the state is kept and the start button shows the W0514
                    // resource text, is disabled and turns red.
                    if (this.runningState == RunningState.Error)
                    {
                        btnStart.Content = System.Windows.Application.Current.FindResource("W0514").ToString();
                        this.runningState = RunningState.Error;
                        this.btnStart.IsEnabled = false;
                        btnStart.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                    }
                    else if (this.runningState == RunningState.MANUAL)
                    {
                        // MANUAL is kept through MState. Every other state, including RUN-like
                        // ones, becomes IDLE.
                        this.MState = RunningState.MANUAL;
                    }
                    else
                    {
                        MState = RunningState.IDLE;
                    }
                }));
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// 系统复归
        /// </summary>
        private void SystemResetOFF()
        {
            try
            {
                // The flag is cleared before the write, so the poll below only ends after a later
                // completion sets it again.
                isSystemReset = false;
                Group SystemReset = deviceService.listGroups.Where(g => g.Name == "SystemReset").FirstOrDefault();
                // Builds one row per device: the device address and the value "0". For example,
                // three devices give a 3x2 array with every second column set to "0". A missing
                // "SystemReset" group throws here and is logged.
                string[,] writeAddressStr = new string[SystemReset.listDevices.Count, 2];
                for (int i = 0; i < SystemReset.listDevices.Count; i++)
                {
                    writeAddressStr[i, 0] = SystemReset.listDevices[i].IO_Address;
                    writeAddressStr[i, 1] = "0";
                }
                ((DeviceService.FatekProtocolYH)FpSystemReset).WriteMixedData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.T, writeAddressStr);
                using (Task t = new Task(() =>
                {
                    // The condition i * 100 < 5000 allows i values from 0 to 49. That gives 50
                    // sleeps of 100 ms, about 5 seconds at most, and the loop stops early once
                    // isSystemReset is true.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isSystemReset)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                }))
                {
                    t.Start();
                    // Wait blocks the calling thread for the whole poll, up to about 5 seconds.
                    t.Wait();
                    t.Dispose(); //Call this when done to free unmanaged resources
                }
                #region~//取消系统复归

                // If no completion arrived, SystemResetOFF runs again on a BackgroundWorker. That
                // run sends the zero write again and polls again, and this repeats until the flag
                // is set. The current call then returns without waiting for the retry.
                if (!isSystemReset)
                {
                    RunWorkerCompletedEventHandler runWorkerCompletedHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        bgw.DoWork += (send, args) =>
                        {
                            SystemResetOFF();
                        };

                        // The completion handler removes itself from the worker after the retry
                        // finishes.
                        runWorkerCompletedHandler = (send, args) =>
                        {
                            bgw.RunWorkerCompleted -= runWorkerCompletedHandler;
                        };
                        bgw.RunWorkerCompleted += runWorkerCompletedHandler;
                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
                #endregion
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// 系统复归返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpSystemReset_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // isSystemReset is set first, so the poll in SystemResetOFF stops before the longer
            // cleanup below. The cleanup then empties the queues and work-order lists, and reloads
            // each handshake device with InitLoad.
            try
            {
                this.isSystemReset = true;
                FeedingSelectQueue.Clear();
                CallSelectQueue.Clear();
                listWorkOrders.Clear();
                listRubberSectionFormulaModels.Clear();
                MNDischargeComplete.InitLoad();
                MNMeteringStop.InitLoad();
                MNRemoteDischargeComplete.InitLoad();
                MNRestart.InitLoad();
                RNCall_ADevice.InitLoad();
                RNCall_BDevice.InitLoad();

                // The runtime notifiers for the three scales, production, rubber and work-order
                // progress are released with Dispose.
                RealTimeValue.HostRealTimeValue.Dispose();
                RealTimeValue.DeputyRealTimeValue.Dispose();
                RealTimeValue.LiquidRealTimeValue.Dispose();

                RealTimeValue.currentProductionNotify.Dispose();
                RealTimeValue.currentRubberNotify.Dispose();
                RealTimeValue.currentRubberNotify.DisposeList();
                // The rubber material list is cleared by BeginInvoke on the application
                // dispatcher. That call is queued and not waited for, so the clear can happen
                // after the rest of this method.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RealTimeValue.listRubberMaterialNotifys.Clear();
                }), null);
                RealTimeValue.workOrderProcessNotify1.Dispose();
                RealTimeValue.workOrderProcessNotify2.Dispose();
                RealTimeValue.workOrderProcessNotify3.Dispose();
                RealTimeValue.processNotify.Dispose();
                // Sets the metering state and the rubber metering alarm flag to false.
                RealTimeValue.currentMeteringNotify.MeteringState = false;
                RealTimeValue.MachineAlarm.RubberMeteringProcess = false;

                HostScale.Dispose();
                DeputyScale.Dispose();
                LiquidScale.Dispose();
                Rubber_Station.Dispose();
                #region ~//批次恢复

                // Batch is set back to CurrentBatch after processNotify was disposed above.
                RealTimeValue.processNotify.Batch = RealTimeValue.processNotify.CurrentBatch;

                // DischargeOkStop is called only when data collection is switched on and masterDc
                // exists.
                if (SystemSetting.DataCollection)
                {
                    if (masterDc != null)
                    {
                        masterDc.DischargeOkStop();
                    }
                }
                #endregion
                // The order matters here: the work order is cleared and the schedule refreshed
                // before RestartRun starts the restart handshake and the MES reset update.
                CurrentWorkOrder.WorkOrderClear();
                #region~//复归程式执行回传，更改系统状态
                refreshSchedule();
                #endregion
                RestartRun();
                #region~//请求上传数据集合
                // This data collection report has its own try, so a failure is logged and nothing
                // is left undone, because it is the last step.
                try
                {
                    RealTimeDataCollection(new AutoScale.Model.AWS.DataCollectionModel()
                    {
                        AttributeValue = "0",
                        LineID = SystemSetting.MachineID,
                        MachineType = 1
                    });
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
                }
                #endregion
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        #endregion

        #region ~//计量终止

        /// <summary>
        /// 计量终止
        /// </summary>
        private void MeteringStopRun()
        {
            try
            {
                // When MNMeteringStop is null, nothing is logged or sent.
                if (MNMeteringStop != null)
                {
                    // Invoke waits for the UI thread to assign MState before the log entry and the
                    // device action run.
                    btnStart.Dispatcher.Invoke(new Action(() =>
                    {
                        MState = MState;
                    }));

                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("计量终止交握讯号启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.H);

                    MNMeteringStop.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }

        /// <summary>
        /// 计量终止执行完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void MNMeteringStop_DeviceActionComplete(string ActionEventArgs)
        {
            // The completion only writes the log line and changes no state.
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("计量终止交握讯号完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.H);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.MyProgram);
            }
        }
        #endregion

    }
}
