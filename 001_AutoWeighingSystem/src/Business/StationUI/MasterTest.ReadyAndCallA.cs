/*
 * Drives the PLC handshakes for the PC ready signal, the PLC running signal and material call A,
 * reacting to device-change and write-complete events. Each of the three signal writes clears a
 * flag, writes to an address looked up in the Interaction device group, then blocks for up to 5
 * seconds polling that flag every 100 ms. The matching write-complete handler sets the flag; if it
 * is still clear after the wait, a BackgroundWorker repeats the whole write. Ready ON moves the
 * control to Ready, Ready OFF stops metering and resets the shared production, work-order and
 * scale state, and PLC running loads the next batch formula and raises scale metering flags
 * according to SystemSetting.MachineType. Call A is a chain: when every watched address reads 1,
 * the receive bits are written, their completion may queue the first line by machine type, then
 * the call-A device action runs and its completion calls Call_AOFF.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.StationUI.OffLineStation;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using UserManagement;
using AutoScale.BLL.AWS;
using Common;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        /// <summary>
        /// 系统READY ON
        /// </summary>
        private void SystemReadyON()
        {
            // Any failure here is only logged, including a NullReferenceException when the
            // Interaction group or its PCReady device is missing, because FirstOrDefault returns
            // null and its members are then read.
            try
            {
                // The flag must be cleared before the write is sent, because
                // FpSystemReadyON_WriteSeriesDataComplete sets it and the wait below treats a set
                // flag as success.
                isReadyON = false;
                // PCReady is the device whose IO_Address receives the ready bit; the same address
                // is written with "1" here and with "0" in SystemReadyOFF.
                Business.Common.SystemClass.Device CompoundingReady = deviceService.listGroups
                                                                       .Where(g => g.Name == "Interaction")
                                                                       .ToList().FirstOrDefault()
                                                                       .listDevices.Where(t => t.Title == "PCReady")
                                                                       .FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpSystemReadyON).WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.WR, CompoundingReady.IO_Address, new string[] { "1" });

                // Polls for at most 50 rounds: i runs from 0 to 49 because 50 * 100 is not below
                // 5000. With 100 ms sleeps this gives a 5 second timeout, and it returns early as
                // soon as the completion handler sets the flag.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isReadyON)
                        {
                            return;
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                };
                // Start followed by Wait makes the calling thread block until the flag is seen or
                // the 5 seconds run out, so callers on the UI thread stall for up to that long.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // A flag still false means no completion arrived in time, so the write is retried.
                // The retry calls SystemReadyON again on a worker thread, which clears the flag,
                // rewrites and waits again, repeating until a completion arrives within a wait.
                if (!isReadyON)
                {
                    RunWorkerCompletedEventHandler RWC = null;
                    using (BackgroundWorker b = new BackgroundWorker())
                    {              
                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            SystemReadyON();
                        };

                        // The completed handler disposes the worker and detaches itself, so each
                        // retry worker removes its own subscription once its run of SystemReadyON
                        // ends.
                        RWC = (send, args) =>
                        {
                            if (b != null)
                            {
                                b.Dispose();
                                b.RunWorkerCompleted -= RWC;
                            }
                        };
                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RWC);
                        b.RunWorkerAsync();
                    }         
                }
                else { return; }  
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a failed ready write leaves the
                // control in its previous state with no retry scheduled.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }
        /// <summary>
        /// 系統正常動作FateK執行完成事件
        /// </summary>
        /// <param name="sender">觸發對象</param>        
        /// <param name="pointValue">PLC位址Ｖalue清單</param>
        private void FpSystemReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting this flag ends the 5 second polling loop in SystemReadyON, which then
                // skips its retry.
                isReadyON = true;
                // MState is set through the button's Dispatcher because write completions can
                // arrive off the UI thread.
                btnStart.Dispatcher.Invoke(new Action(() =>
                {
                    MState = RunningState.Ready;
                }));
                //字串集合(arrLog)新增(系統正常動作Action執行完成)
                arrLog = new ArrayList();
                arrLog.Add("PC Ready 讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);
                // The report of the ready value "1" for this machine has its own try, so a failure
                // in the data collection call is logged on its own.
                try
                {
                    RealTimeDataCollection(new DataCollectionModel()
                    {
                        AttributeValue = "1",
                        LineID = SystemSetting.MachineID,
                        MachineType = 1,
                    });
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }

        /// <summary>
        /// 系統READY OFF
        /// </summary>
        private void SystemReadyOFF()
        {
            try
            {
                // Mirrors SystemReadyON, but writes "0" to the same PCReady address and uses
                // isReadyOFF and FpSystemReadyOFF. The 5 second wait and the worker retry behave
                // the same way.
                isReadyOFF = false;
                Business.Common.SystemClass.Device CompoundingReady = deviceService.listGroups
                                                                       .Where(g => g.Name == "Interaction")
                                                                       .ToList().FirstOrDefault()
                                                                       .listDevices.Where(t => t.Title == "PCReady")
                                                                       .FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpSystemReadyOFF).WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.WR, CompoundingReady.IO_Address, new string[] { "0" });

                // Same 50 × 100 ms poll as the ON path, ending early once
                // FpSystemReadyOFF_WriteSeriesDataComplete sets isReadyOFF.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isReadyOFF)
                        {
                            return;
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                };
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // Without a completion inside the wait, SystemReadyOFF is rerun on a
                // BackgroundWorker, which repeats the write and the wait until a completion is
                // seen in time.
                if (!isReadyOFF)
                {
                    RunWorkerCompletedEventHandler RWC = null;
                    using (BackgroundWorker b = new BackgroundWorker())
                    {                    
                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            SystemReadyOFF();
                        };

                        RWC = (send, args) =>
                        {
                            if (b != null)
                            {
                                b.Dispose();
                                b.RunWorkerCompleted -= RWC;
                            }
                        };
                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RWC);
                        b.RunWorkerAsync();
                    }               
                }
                else { return; }  
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }
        /// <summary>
        /// 系統正常動作FateK執行完成事件
        /// </summary>
        /// <param name="sender">觸發對象</param>        
        /// <param name="pointValue">PLC位址Ｖalue清單</param>
        private void FpSystemReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Releases the waiting SystemReadyOFF. Unlike the ON handler, MState is not
                // changed here.
                isReadyOFF = true;
                //字串集合(arrLog)新增(系統正常動作Action執行完成)
                arrLog = new ArrayList();
                arrLog.Add("PC Ready 讯号 OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);
                // After metering stops, the shared production state is reset: work order and
                // formula numbers become empty, batch counters go to 0 and the rubber metering
                // alarm flag is cleared.
                MeteringStopRun();
                RealTimeValue.currentProductionNotify.WorkOrderNo = "";
                RealTimeValue.currentProductionNotify.FormulaNo = "";
                RealTimeValue.currentProductionNotify.Batch = 0;
                RealTimeValue.currentProductionNotify.CurrentBatch = 0;
                RealTimeValue.MachineAlarm.RubberMeteringProcess = false;
                // The rubber notification is disposed and its list cleared, and then the current
                // work order is cleared, so the next ready cycle starts with no active order.
                RealTimeValue.currentRubberNotify.Dispose();
                RealTimeValue.currentRubberNotify.DisposeList();
                CurrentWorkOrder.WorkOrderClear();

                // All three scales and the rubber station are disposed once the ready signal has
                // gone off.
                HostScale.Dispose();
                DeputyScale.Dispose();
                LiquidScale.Dispose();
                Rubber_Station.Dispose();

                // Reports ready value "0" for this machine in its own try, so a reporting error is
                // logged separately from the reset above.
                try
                {
                    RealTimeDataCollection(new DataCollectionModel()
                    {
                        AttributeValue = "0",
                        LineID = SystemSetting.MachineID,
                        MachineType = 1,
                    });
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }

        /// <summary>
        /// PLC_RUNNING设备值变化事件
        /// </summary>
        /// <param name="PointAddress">回传PLC位址</param>
        /// <param name="PointValue">回传PLC状态</param>
        void RMPLCRUNNING_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {
                // Only the exact string "1" counts as running. Any other value, including null or
                // "0", takes the else branch and sets IDLE.
                if (PointValue == "1")
                {
                    //字串集合(arrLog)新增(PLC_RUNNING讯号 ON)
                    arrLog = new ArrayList();
                    arrLog.Add("PLC RUNNING 讯号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);

                    bool result;
                    // MachineType "0" and "2" load the next batch from the first queued work
                    // order, and "1" does nothing here. Any other value skips the switch, but
                    // RUNNING is still set below.
                    switch (SystemSetting.MachineType)
                    {
                        case "0":
                            // With an empty listWorkOrders nothing is loaded, yet the state still
                            // becomes RUNNING.
                            if (listWorkOrders.Count > 0)
                            {
                                // A false result from UpdateCurrentBatchFormula leaves the work
                                // order state, the schedule and the metering flags untouched.
                                result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                                if (result)
                                {
                                    try
                                    {
                                        // Marks the first work order with OrderState 2. A database
                                        // error is logged as DATABASEERROR and the flags are still
                                        // raised.
                                        b_WorkOrder.UpdateWorkOrderState(new WorkOrderModel()
                                        {
                                            OrderState = 2,
                                            WorkOrderNo = listWorkOrders[0].WorkOrderNo
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASEERROR);
                                    }
                                    // refreshSchedule is only invoked when something has assigned
                                    // it.
                                    if (refreshSchedule != null)
                                    {
                                        refreshSchedule();
                                    }
                                    // Only formulas set to AutoDischarge raise a metering flag.
                                    // FormulaType "1", "2" and "3" pick the host, deputy and
                                    // liquid scale, and any other type is skipped.
                                    foreach (ScaleFormulaType formulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                                    {
                                        switch (formulaType.FormulaType)
                                        {
                                            case "1":
                                                HostScale.MeteringFlag("1");
                                                break;
                                            case "2":
                                                DeputyScale.MeteringFlag("1");
                                                break;
                                            case "3":
                                                LiquidScale.MeteringFlag("1");
                                                break;
                                        }
                                    }
                                }
                            }
                            break;
                        // For MachineType "1" the running signal only changes the state and the
                        // log.
                        case "1":
                            break;
                        case "2":
                            // Same batch load and AutoDischarge flags as type "0", with each flag
                            // write also logged, followed by the rubber section start and worker
                            // process setup.
                            if (listWorkOrders.Count > 0)
                            {
                                result = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                                if (result)
                                {
                                    try
                                    {
                                        b_WorkOrder.UpdateWorkOrderState(new WorkOrderModel()
                                        {
                                            OrderState = 2,
                                            WorkOrderNo = listWorkOrders[0].WorkOrderNo
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DATABASEERROR);
                                    }
                                    if (refreshSchedule != null)
                                    {
                                        refreshSchedule();
                                    }
                                    foreach (ScaleFormulaType formulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                                    {
                                        switch (formulaType.FormulaType)
                                        {
                                            case "1":
                                                HostScale.MeteringFlag("1");
                                                arrLog = new ArrayList();
                                                arrLog.Add("Write 主磅计量旗标 1(通知PLC下载新的配方)");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);
                                                break;
                                            case "2":
                                                DeputyScale.MeteringFlag("1");
                                                arrLog = new ArrayList();
                                                arrLog.Add("Write 副磅计量旗标 1(通知PLC下载新的配方)");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);
                                                break;
                                            case "3":
                                                LiquidScale.MeteringFlag("1");
                                                arrLog = new ArrayList();
                                                arrLog.Add("Write 液磅计量旗标 1(通知PLC下载新的配方)");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);
                                                break;
                                        }
                                    }

                                    // The rubber section list is rebuilt from the first work order
                                    // before any section is started. The inner count check repeats
                                    // the outer one, which already holds here.
                                    listRubberSectionFormulaModels.Clear();
                                    if (listWorkOrders.Count > 0)
                                    {
                                        UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                                    }
                                    // A section is started only when at least one waits in
                                    // DownloadFormula and none is in Discharge or Metering. For
                                    // example, with sections in DownloadFormula, DownloadFormula
                                    // and Metering, nothing starts; with two in DownloadFormula
                                    // and nothing else, the first becomes Metering and its Section
                                    // becomes CurrentRubberSection.
                                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                                    {
                                        if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                                        {
                                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                                            {
                                                // The promotion must happen before the next line,
                                                // which finds the section by its new Metering state
                                                // and would get null otherwise.
                                                listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                                RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                                Rubber_Station.MeteringRun();
                                            }
                                        }
                                    }
                                    // AMeteringON is called whether or not a rubber section was
                                    // started.
                                    AMeteringON();
                                    // The worker process display is only set up when no process
                                    // work order is recorded yet, so later batches of the same run
                                    // keep the existing one.
                                    if (RealTimeValue.processNotify.WorkOrderNo == null || RealTimeValue.processNotify.WorkOrderNo == "")
                                    {
                                        UpdateWorkerProcess(listWorkOrders[0].WorkOrderNo);
                                        RealTimeValue.processNotify.UpdateShowProcess();
                                    }
                                }
                            }
                            break;
                    }
                    // RUNNING is set after the switch for every machine type, whether or not a
                    // batch was loaded.
                    btnStart.Dispatcher.Invoke(new Action(() =>
                    {
                        MState = RunningState.RUNNING;
                    }));
                }
                else
                {
                    // Any value other than "1" returns the control to IDLE, marshalled to the UI
                    // thread as in the ON branch.
                    btnStart.Dispatcher.Invoke(new Action(() =>
                    {
                        MState = RunningState.IDLE;
                    }));
                    //字串集合(arrLog)新增(PLC_RUNNING讯号 OFF)
                    arrLog = new ArrayList();
                    arrLog.Add("PLC RUNNING 讯号 OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }

        /// <summary>
        /// 设备值变化处理[叫料讯号A]
        /// </summary>
        /// <param name="DeviceValue">变化设备清单</param>
        void RMMCall_A_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            try
            {
                // Each changed address and value is logged with StationName before the values are
                // checked.
                arrLog = new ArrayList();
                foreach (string addr in DeviceValue.Keys)
                {
                    arrLog.Add(StationName + "  " + addr + " " + DeviceValue[addr]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BRACKETNUMBERCHANGE);

                // Each value has its first character dropped and the rest parsed as hexadecimal.
                // For example "01" becomes "1", parses to 1 and matches, while "00" parses to 0
                // and does not. A value with no characters makes Remove throw, which is caught
                // below.
                IEnumerable<KeyValuePair<string, string>> result =
                    DeviceValue.Where(r =>
                        Convert.ToInt32(r.Value.Remove(0, 1), 16).ToString() == "1"
                    );
                // Call_AON runs only when every changed address reads 1. An empty dictionary also
                // passes, because 0 equals 0. The query is lazy, so any parse error surfaces at
                // this Count().
                if (result.Count() == DeviceValue.Count())
                {
                    Call_AON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }

        /// <summary>
        /// 叫料讯号A ON事件
        /// </summary>
        private void Call_AON()
        {
            try
            {
                // Cleared before the write so that only a completion from this write, through
                // FpCall_AON_WriteMixedDataComplete, ends the wait below.
                isCall_AON = false;
                // Both CallRecive_A and CallReciveComplete_A come from the Interaction group. A
                // missing group or device gives null and a NullReferenceException, which is
                // logged. The write sets both addresses to "1" in one mixed-data command.
                Business.Common.SystemClass.Device Call_A = deviceService.listGroups
                                                                         .Where(g => g.Name == "Interaction")
                                                                         .ToList().FirstOrDefault()
                                                                         .listDevices.Where(t => t.Title == "CallRecive_A")
                                                                         .FirstOrDefault();
                Business.Common.SystemClass.Device CallComplete_A = deviceService.listGroups
                                                                           .Where(g => g.Name == "Interaction")
                                                                           .ToList().FirstOrDefault()
                                                                           .listDevices.Where(t => t.Title == "CallReciveComplete_A")
                                                                           .FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpCall_AON).WriteMixedData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.WM, new string[2, 2]
                                            {
                                                {Call_A.IO_Address, "1"}, 
                                                {CallComplete_A.IO_Address, "1"}
                                            });
                // The same 5 second wait in 100 ms steps as the ready signals, ending as soon as
                // isCall_AON is set.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isCall_AON)
                        {
                            return;
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                };
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // On timeout the write is retried by rerunning Call_AON on a BackgroundWorker,
                // which disposes and unsubscribes itself on completion, as in SystemReadyON.
                if (!isCall_AON)
                {
                    RunWorkerCompletedEventHandler RWC = null;
                    using (BackgroundWorker b = new BackgroundWorker())
                    {                    
                        b.DoWork += delegate(object send, DoWorkEventArgs args)
                        {
                            Call_AON();
                        };

                        RWC = (send, args) =>
                        {
                            if (b != null)
                            {
                                b.Dispose();
                                b.RunWorkerCompleted -= RWC;
                            }
                        };
                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RWC);
                        b.RunWorkerAsync();
                    }               
                }
                else { return; }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }
        /// <summary>
        /// 叫料讯号 A ON  FateK执行完成事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="pointValue">PLC位址Ｖalue清單</param>
        private void FpCall_AON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Setting the flag releases the wait in Call_AON. Call_A then runs on this
            // completion's thread, so the queueing and the handshake continue from here and not
            // from Call_AON.
            isCall_AON = true;
            // Call_A catches and logs its own errors, which is why this handler has no try.
            Call_A();
        }
        /// <summary>
        /// 叫料讯号A
        /// </summary>
        private void Call_A()
        {
            try
            {
                // Lines are queued only while the control is RUNNING. In any other state the
                // queueing is skipped, but Call_ADeviceRun at the end still runs.
                if (runningState == RunningState.RUNNING)
                {
                    switch (SystemSetting.MachineType)
                    {
                        #region Type 0
                        // Type "0" handles one line: strLineNo[0] is queued for feeding only when
                        // ISSectionFeedingSelect allows it and the line is not already in
                        // FeedingSelectQueue, so a repeated call cannot enqueue it twice.
                        case "0":
                            if (strLineNo.Length > 0)
                            {                                
                                if (ISSectionFeedingSelect())
                                {
                                    if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                                    {
                                        FeedingSelectQueue.Add(new CallSelect()
                                        {
                                            LineNo = strLineNo[0]
                                        });
                                        SectionDischarge();
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region Type 1
                        case "1":
                            // Type "1" needs at least two entries in strLineNo but works only on
                            // strLineNo[0]. With a single entry nothing is queued.
                            if (strLineNo.Length > 1)
                            {
                                // The first call for a line puts it in CallSelectQueue, if
                                // ISMoreLineCallSelect agrees, and then starts the call and the
                                // production run. A later call for the same line goes to the else
                                // branch.
                                if (!CallSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                                {
                                    if (ISMoreLineCallSelect(strLineNo[0]))
                                    {
                                        CallSelectQueue.Add(new CallSelect()
                                        {
                                            LineNo = strLineNo[0]
                                        });
                                        ACallON();
                                        RunningProduction();
                                    }
                                }
                                else
                                {
                                    // A line already in CallSelectQueue moves on to feeding only
                                    // when it is at the head of that queue, ISMoreLineFeedingelect
                                    // agrees and it is not yet in FeedingSelectQueue.
                                    // DischargeReadyOFF is issued before SectionMoreLineDischarge.
                                    if (CallSelectQueue.Count > 0)
                                    {
                                        if (CallSelectQueue[0].LineNo == strLineNo[0])
                                        {
                                            if (ISMoreLineFeedingelect(strLineNo[0]))
                                            {
                                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                                                {
                                                    FeedingSelectQueue.Add(new CallSelect()
                                                    {
                                                        LineNo = strLineNo[0]
                                                    });
                                                    DischargeReadyOFF();
                                                    SectionMoreLineDischarge();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region Type 2
                        case "2":
                            //自动PALLET系统
                            if (strLineNo.Length > 0)
                            {
                                // Type "2" checks the feeding queue before
                                // ISMoreSectionFeedingSelect, the reverse of type "0". A new line
                                // is queued and MiddleStartDischarge starts it.
                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                                {
                                    if (ISMoreSectionFeedingSelect())
                                    {
                                        FeedingSelectQueue.Add(new CallSelect()
                                        {
                                            LineNo = strLineNo[0]
                                        });
                                        MiddleStartDischarge();
                                    }
                                }
                            }
                            break;
                        #endregion
                    }
                }
                //实际开料Call_A执行线程中起动送出叫料讯号线程
                Call_ADeviceRun();   
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }
        /// <summary>
        /// 叫料讯号A PLC 交握 OFF
        /// </summary>
        void Call_ADeviceRun()
        {
            try
            {
                // When RNCall_ADevice is null nothing is written or logged, and
                // RNCall_ADevice_DeviceActionComplete never fires, so Call_AOFF is not reached.
                if (RNCall_ADevice != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("叫料讯号A PLC 交握 OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);

                    // DeviceAction performs the call-A handshake OFF; its completion arrives in
                    // RNCall_ADevice_DeviceActionComplete.
                    RNCall_ADevice.DeviceAction();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }
        /// <summary>
        /// 叫料讯号 A OFF
        /// </summary>
        /// <param name="ActionEventArgs">执行完成事件参数</param>
        void RNCall_ADevice_DeviceActionComplete(string ActionEventArgs)
        {
            // Completion of the handshake OFF action. It logs completion and then calls Call_AOFF
            // to end the call-A cycle begun in RMMCall_A_DeviceChange.
            try
            {
                //字串集合(arrLog)新增(叫料讯号A PLC 交握 OFF ComPlete)
                arrLog = new ArrayList();
                arrLog.Add("叫料讯号A PLC 交握 OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEVICEINDEX);

                //实际开料Call_A执行线程中起动送出叫料讯号线程
                Call_AOFF();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.SYSTEMERROR);
            }
        }
    }
}
