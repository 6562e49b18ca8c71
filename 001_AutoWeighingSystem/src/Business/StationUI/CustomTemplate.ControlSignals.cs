/*
 * Handles PLC signals for the weighing station and drives the coil handshakes between the PC and
 * the PLC: run/reset, auto/manual, pause, ready, metering stop and call box A. Device events
 * arrive in the *_DeviceActionComplete handlers. These log the event and then either change MState
 * or start a coil write. Each write method clears its own bool flag, sends a multi-coil write, and
 * blocks for up to 5 s while polling that flag. If the matching *_WriteSeriesDataComplete handler
 * has not set the flag by then, the method runs itself again on a BackgroundWorker. A PLC Running
 * OFF signal starts the reset chain: SystemResetOFF, then SystemResetValue_DeviceActionComplete,
 * then RestartRun, then H_Restart_DeviceActionComplete, which calls ON_Reset.
 */
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.ShiftWork;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.Grading;
using AutoWeighingSystem.Business.Negative;
using AutoWeighingSystem.Business.Print;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.Scales;
using AutoWeighingSystem.Model;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DynamicDataDisplay_AutoWeighingSystem.Types;
using LEDDeviceService;
using OPCServer;
using OPCServer.Opc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Model;
using DataBackupRestore.BLL;
using DataBackupRestore.Entity;
using OPC.AutoWeighingSystem.OpcDa;
using AutoWeighingSystem.Business.ReceiveData;
using AutoScale.Model;
using DBDataClear;
using DBDataClear.Common;
using dog_net_windows_demo;
using AutoScale.BLL;
using AutoScale.Common;
using Log = Common.Log;
namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// DI.6 系统启动按钮 ON  
        /// 启动生产 启动工控机处理过程
        /// </summary>
        private void MDPLCRUNNING_DeviceActionComplete(object ActionEventArgs) 
        {
            // Only the string "1" counts as ON. Any other value, including "0", is treated as OFF
            // and starts the reset chain through SystemResetOFF.
            if (ActionEventArgs.ToString() == "1")
            {
                // A new list is assigned to the arrLog field before each entry, so this message is
                // written on its own and not together with entries left by other handlers.
                arrLog = new ArrayList();
                arrLog.Add("PLC Running ON,PLC 启动");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

                // A confirmed PLC start hands over to the production start handling.
                ON_PLCRunning();
            }
            else
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC Running OFF,PLC 复归");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

                // SystemResetOFF writes the reset values. When that write finishes,
                // SystemResetValue_DeviceActionComplete clears the queues and state and then
                // starts the restart handshake.
                SystemResetOFF();
            }
        }

        private void MDPLCAUTO_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Only "1" has an effect here. An OFF value leaves the mode as it is, so leaving
                // auto mode depends on the manual signal turning ON.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("自动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);
                    // Entering auto mode sets the state to IDLE, not RUNNING. The field and MState
                    // get the same value so they stay in step.
                    runningState = RunningState.IDLE;
                    this.MState = runningState;
                    // The global notify flag mirrors the mode: true here, and false in the manual
                    // handler.
                    AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.autoNotify.AutoModel = true;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        private void MDPLCManual_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // The manual signal follows the same rule: only "1" acts, and OFF is ignored.
                if (ActionEventArgs.ToString() == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

                    // Manual mode uses its own state value, so code that checks MState can tell it
                    // apart from IDLE.
                    runningState = RunningState.MANUAL;
                    this.MState = runningState;
                    AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.autoNotify.AutoModel = false;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        #region 自动  手动讯号写入


        /// <summary>
        /// 启动时写入手动讯号
        /// </summary>
        private void AutoManualWrite(string[] strValue)
        {
            try
            {
                // Writes strValue to consecutive coils starting at the PLCAuto address and then
                // waits for FpAutoManual_WriteSeriesDataComplete to confirm. The flag is cleared
                // first so that an earlier confirmation cannot end this wait.
                isAutoManual = false;
                // Looks up group "OtherParameter" and device "PLCAuto". If either is missing,
                // FirstOrDefault yields null and the next dereference throws. The catch at the end
                // logs it, and no retry is scheduled.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PLCAuto").FirstOrDefault();
                ((FatekProtocolYH)this.FpAutoManual).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, strValue);



                //写入完成
                Action action = () =>
                {
                    // Poll loop: ic runs from 0 to 49, giving up to 50 checks 100 ms apart, about
                    // 5 s in total. It returns as soon as the flag turns true.
                    int ic = 0;
                    while (ic * 100 < 5000)
                    {
                        if (isAutoManual == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // task.Wait blocks the calling thread for the whole poll. The flag can only change
                // during the wait if the completion handler runs on another thread.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isAutoManual == false)
                {
                    // No confirmation within 5 s: the whole method, including the write and a new
                    // 5 s wait, runs again on a BackgroundWorker. The current caller returns, and
                    // attempts repeat every 5 s or so until the flag is set.
                    try
                    {
                        RunWorkerCompletedEventHandler CompletedEventHandler = null;
                        using (BackgroundWorker bgw = new BackgroundWorker())
                        {
                            //要执行任务
                            bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                            {
                                // Each failed attempt starts the next one through the worker, and
                                // every attempt writes the same strValue.
                                AutoManualWrite(strValue);
                            });

                            //执行完成
                            CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                            {

                            });
                            bgw.RunWorkerCompleted += CompletedEventHandler;

                            bgw.RunWorkerAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.SystemError);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        /// <summary>
        /// 自动手动切换成功
        /// </summary>
        private void FpAutoManual_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting this flag ends the poll in AutoManualWrite and stops further retries. It
                // is set on any completion; pointValue is not checked.
                isAutoManual = true;
                arrLog = new ArrayList();
                arrLog.Add("手自动切换完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }


        #endregion


        #region 暂停状态调整

        private void PauseON()
        {
            try
            {
                // Writes "1" to the PCPaused coil, using the same write, 5 s wait and retry scheme
                // as AutoManualWrite, with isPauseON as the confirmation flag.
                isPauseON = false;
                // Uses the same "OtherParameter" group as the auto/manual write. A missing
                // "PCPaused" device ends in the logged exception, and no retry follows.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCPaused").FirstOrDefault();
                ((FatekProtocolYH)this.FpPauseON).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, new string[] { "1" });

                //写入完成
                Action action = () =>
                {
                    int ic = 0;
                    // Up to 50 polls of 100 ms each; the loop stops early once isPauseON is true.
                    while (ic * 100 < 5000)
                    {
                        if (isPauseON == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // Blocks the caller until the poll returns.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isPauseON == false)
                {
                    // Unconfirmed: PauseON is queued again on a worker thread and repeats its own
                    // write and wait.
                    RunWorkerCompletedEventHandler CompletedEventHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        //要执行任务
                        bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                        {
                            PauseON();
                        });

                        //执行完成
                        CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                        {

                        });
                        bgw.RunWorkerCompleted += CompletedEventHandler;

                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        /// <summary>
        /// 暂停状态开始
        /// </summary>
        private void FpPauseON_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                // MState becomes Pause only here, after the PLC confirms the write, not at the
                // moment PauseON is called.
                isPauseON = true;
                MState = RunningState.Pause;
                arrLog = new ArrayList();
                arrLog.Add("PC 暂停 讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        private void PauseOFF()
        {
            try
            {
                // Releases the pause by writing "0" to the same PCPaused coil. isPauseOFF is
                // separate from isPauseON, so a confirmation still pending for the ON write cannot
                // end this wait.
                isPauseOFF = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCPaused").FirstOrDefault();
                ((FatekProtocolYH)this.FpPauseOFF).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, new string[] { "0" });

                //写入完成
                Action action = () =>
                {
                    int ic = 0;
                    // Same 5 s bound: 50 checks of isPauseOFF, 100 ms apart.
                    while (ic * 100 < 5000)
                    {
                        if (isPauseOFF == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // The caller stays blocked here until confirmation or timeout.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isPauseOFF == false)
                {
                    // Unconfirmed: PauseOFF is rerun on a worker, repeating the write of "0".
                    RunWorkerCompletedEventHandler CompletedEventHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        //要执行任务
                        bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                        {
                            PauseOFF();
                        });

                        //执行完成
                        CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                        {

                        });
                        bgw.RunWorkerCompleted += CompletedEventHandler;

                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        /// <summary>
        /// 暂停状态结束
        /// </summary>
        private void FpPauseOFF_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                isPauseOFF = true;
                // A confirmed pause release sets MState to RUNNING, whatever the state was before
                // the pause.
                MState = RunningState.RUNNING;
                arrLog = new ArrayList();
                arrLog.Add("PC 暂停 讯号 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        #endregion

        #region 就绪讯号

        private void SystemReadyON()
        {
            try
            {
                // Sets the PCReady coil to "1". The wait and retry work as in PauseON, with
                // isReadyON as the flag.
                isReadyON = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCReady").FirstOrDefault();
                ((FatekProtocolYH)this.FpSystemReadyON).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, new string[] { "1" });
                //写入完成
                Action action = () =>
                {
                    int ic = 0;
                    // Poll of isReadyON, at most 50 rounds of 100 ms.
                    while (ic * 100 < 5000)
                    {
                        if (isReadyON == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // Blocking wait on the poll task.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isReadyON == false)
                {
                    // Unconfirmed: SystemReadyON is rerun in the background.
                    RunWorkerCompletedEventHandler CompletedEventHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        //要执行任务
                        bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                        {
                            SystemReadyON();
                        });

                        //执行完成
                        CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                        {

                        });
                        bgw.RunWorkerCompleted += CompletedEventHandler;

                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        /// <summary>
        /// 系统就绪状态调整开始
        /// </summary>
        private void FpSystemReadyON_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                isReadyON = true;
                // The Ready state is set only once the PLC confirms the ready coil.
                MState = RunningState.Ready;
                arrLog = new ArrayList();
                arrLog.Add("PC Ready 讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        private void SystemReadyOFF()
        {
            try
            {
                // Clears PCReady with "0". The cleanup that follows runs in
                // FpSystemReadyOFF_WriteSeriesDataComplete once the PLC confirms.
                isReadyOFF = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCReady").FirstOrDefault();
                ((FatekProtocolYH)this.FpSystemReadyOFF).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, new string[] { "0" });
                //写入完成
                Action action = () =>
                {
                    int ic = 0;
                    // Poll of isReadyOFF, bounded to about 5 s.
                    while (ic * 100 < 5000)
                    {
                        if (isReadyOFF == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // Blocking wait on the poll task.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isReadyOFF == false)
                {
                    // Unconfirmed: SystemReadyOFF is rerun in the background. The cleanup still
                    // waits for a confirmed write.
                    RunWorkerCompletedEventHandler CompletedEventHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        //要执行任务
                        bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                        {
                            SystemReadyOFF();
                        });

                        //执行完成
                        CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                        {

                        });
                        bgw.RunWorkerCompleted += CompletedEventHandler;

                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        /// <summary>
        /// 系统就绪状态调整结束
        /// </summary>
        private void FpSystemReadyOFF_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            try
            {
                // Marks the write as confirmed first, so the wait in SystemReadyOFF ends even if a
                // later cleanup step throws.
                isReadyOFF = true;
                arrLog = new ArrayList();
                arrLog.Add("PC Ready 讯号 OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

                // Once ready is off, the current production summary is wiped: the work order and
                // formula numbers become empty, and both batch counts become 0.
                RealTimeValue.currentProductionNotify.WorkOrderNo = "";
                RealTimeValue.currentProductionNotify.FormulaNo = "";
                RealTimeValue.currentProductionNotify.Batch = 0;
                RealTimeValue.currentProductionNotify.CurrentBatch = 0;

                // The active work order is cleared as well.
                CurrentWorkOrder.WorkOrderClear();

                // The three scale objects are disposed here. The reset path in
                // SystemResetValue_DeviceActionComplete disposes the same three.
                HostScale.Dispose();
                DeputyScale.Dispose();
                LiquidScale.Dispose();

                // Turning ready off also starts the H_MeteringStop handshake.
                MeteringStopRun();
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }
        #endregion

        #region 复归写入接口信息
        /// <summary>
        /// 复归系统启动
        /// </summary>
        private void RestartRun()
        {
            //启动复归交握信息
            if (H_Restart != null)
            {
                // Runs only when the restart handshake object exists. Otherwise the reset chain
                // stops after the data clearing, and ON_Reset is not reached.
                arrLog = new ArrayList();
                arrLog.Add("复归交握讯号启动");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);


                // The work order reset state is updated before the handshake is started.
                UpdateWorkOrderResetState();
                // The completion arrives in H_Restart_DeviceActionComplete, which calls ON_Reset.
                H_Restart.DeviceAction();
            }
        }

        /// <summary>
        /// 复归交握 DESTACK_ACK 复归流程完成 DESTACK_REQ F711_PC_MD1.10
        /// </summary>
        private void H_Restart_DeviceActionComplete(object ActionEventArgs) 
        {
            try
            {
                // Final step of the reset chain: once the restart handshake completes, control
                // passes to ON_Reset.
                arrLog = new ArrayList();
                arrLog.Add("复归交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

                //恢复暂停应答，系统准备好应答
                ON_Reset();

            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }


        /// <summary>
        /// 复归系统数据
        /// </summary>
        protected void SystemResetOFF()
        {
            // Skipped when SystemResetValue is null. In that case neither the clearing in
            // SystemResetValue_DeviceActionComplete nor the restart handshake happens.
            if (SystemResetValue != null)
            {
                // The object is disposed and then used again for WriteMixedValue. The clearing
                // runs in its DeviceActionComplete handler.
                SystemResetValue.Dispose();
                SystemResetValue.WriteMixedValue();
            }
        }

        /// <summary>
        /// 系统数据复归完成之后
        /// </summary>
        private void SystemResetValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {

                // Runs after the reset values are written. Pending feeding and call selections and
                // the work order list are emptied, so nothing queued before the reset is handled
                // after it.
                if (FeedingSelectQueue.Count > 0)
                    FeedingSelectQueue.Clear();

                //清空队列
                if (CallSelectQueue.Count > 0)
                    CallSelectQueue.Clear();

                if (listWorkOrders.Count > 0)
                    listWorkOrders.Clear();

                // Every handshake object is disposed, including H_Restart, which RestartRun at the
                // end of this method starts again.
                H_CallA.Dispose();
                H_CallB.Dispose();

                H_DischargeComplete.Dispose();

                H_RemoteDischargeComplete.Dispose();

                H_Restart.Dispose();
                H_MeteringStop.Dispose();

                // The live values for the host, deputy and liquid scales and the current
                // production notify are disposed along with the handshakes.
                RealTimeValue.HostRealTimeValue.Dispose();
                RealTimeValue.DeputyRealTimeValue.Dispose();
                RealTimeValue.LiquidRealTimeValue.Dispose();
                RealTimeValue.currentProductionNotify.Dispose();

                // The scale objects are disposed here too, as in the ready-off path.
                HostScale.Dispose();
                DeputyScale.Dispose();
                LiquidScale.Dispose();

                // The active work order is cleared before the restart.
                CurrentWorkOrder.WorkOrderClear();

                // Must stay last: the restart handshake starts only after the queues, handshakes,
                // live values, scales and work order have all been cleared.
                RestartRun();

            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }
        #endregion

        #region 计量终止

        private void MeteringStopRun()
        {
            try
            {
                //启动交握信息
                if (this.H_MeteringStop != null)
                {

                    this.MState = MState;
                    // Logs and starts the metering-stop handshake when H_MeteringStop exists.
                    // Otherwise nothing happens.
                    arrLog = new ArrayList();
                    arrLog.Add("计量终止交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

                    // The completion arrives in H_MeteringStop_DeviceActionComplete.
                    H_MeteringStop.DeviceAction();

                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }
        /// <summary>
        /// 计量终止
        /// </summary>
        private void H_MeteringStop_DeviceActionComplete(object ActionEventArgs) 
        {
            try
            {
                // The metering-stop completion only logs; no state change follows from it.
                arrLog = new ArrayList();
                arrLog.Add("计量终止交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.SystemCall);

            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }
        #endregion


        #region  呼叫框 远程（把一路信号纳入到队列中） / 本地（增加点击按钮后，立即开始执行任务）
        /// <summary>
        /// Remote and local call-box signals go straight to the virtual hooks below, passing the
        /// raw event value through unchanged.
        /// </summary>
        private void MDCallRemote_DeviceActionComplete(object ActionEventArgs) 
        {
            ON_CallRemote(ActionEventArgs);
        }
        private void MDCallLocal_DeviceActionComplete(object ActionEventArgs) 
        {
            ON_CallLocal(ActionEventArgs);
        }

        /// <summary>
        /// Empty by default, so without an override a local call signal has no effect.
        /// </summary>
        protected virtual void ON_CallLocal(object ActionEventArgs)
        { 
        }

        /// <summary>
        /// Empty by default, so without an override a remote call signal has no effect.
        /// </summary>
        protected virtual void ON_CallRemote(object ActionEventArgs)
        { 
        }
        #endregion 
       
        #region 呼叫完成A ON/OFF 交握，写值，收到应答，写值，当上一次呼叫框被选择，依次执行本地操作任务
       
        /// <summary>
        /// 呼叫完成交握讯号 ON PLC→PC F716_HMI_MD1.4
        /// </summary>
        private void H_CallA_DeviceActionComplete(object ActionEventArgs) 
        {
            // The PLC's call-complete signal for box A starts the acknowledgement write.
            Call_AON();
        }


        private void Call_AON()
        {
            try
            {
                // Writes "1" to two consecutive coils starting at CallA's Receive address, then
                // waits and retries like the other writes, with isCall_AON as the flag.
                isCall_AON = false;
                // Uses the "CallA" group, not "OtherParameter". A missing group or Receive device
                // ends in the logged exception, with no retry.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "CallA").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                ((FatekProtocolYH)this.FpCall_AON).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, new string[] { "1", "1" });

                //写入完成
                Action action = () =>
                {
                    // Up to 50 checks of isCall_AON, 100 ms apart.
                    int ic = 0;
                    while (ic * 100 < 5000)
                    {
                        if (isCall_AON == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // Blocking wait on the poll task.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isCall_AON == false)
                {
                    // Unconfirmed: Call_AON is rerun on a worker, so the acknowledgement is
                    // written again.
                    RunWorkerCompletedEventHandler CompletedEventHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        //要执行任务
                        bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                        {
                            Call_AON();
                        });

                        //执行完成
                        CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                        {

                        });
                        bgw.RunWorkerCompleted += CompletedEventHandler;

                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }


        /// <summary>
        /// 呼叫完成通讯讯号 ON  收到应答，复位请求
        /// </summary>
        private void FpCall_AON_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            // Order matters here. The flag ends Call_AON's wait, ON_CallA then runs the local task
            // for box A, and only after that H_CallA_Request asks the handshake to drop its
            // request. This handler has no try/catch, so if ON_CallA throws, the exception goes to
            // whatever raised the event and the request reset is skipped.
            this.isCall_AON = true;

            //开始本地操作
            ON_CallA();

            //重置
            H_CallA_Request();
        }
        private void H_CallA_Request()
        {
            // The request reset is issued only when H_CallA exists. Its completion arrives in
            // H_CallA_RequestActionComplete.
            if (H_CallA != null)
            {
                H_CallA.GetRequestOFF();
            }
        }
        private void H_CallA_RequestActionComplete(object ActionEventArgs) 
        {
            // Once the request is off, the acknowledgement coils are cleared.
            Call_AOFF();
        }




        /// <summary>
        /// H_CallA_RequestOFF F718_HMI_MD1.5
        /// </summary>
        private void Call_AOFF()
        {
            try
            {
                // Clears both Receive coils with "0","0", using the same 5 s wait and retry,
                // confirmed by isCall_AOFF.
                isCall_AOFF = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "CallA").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                ((FatekProtocolYH)this.FpCall_AOFF).WriteSeriesData(deviceService.IP, deviceService.Port, (ushort)deviceService.StationNo, CommandCode.WRITEMULTICOILS, device.IO_Address, new string[] { "0", "0" });

                //写入完成
                Action action = () =>
                {
                    // Up to 50 checks of isCall_AOFF, 100 ms apart.
                    int ic = 0;
                    while (ic * 100 < 5000)
                    {
                        if (isCall_AOFF == true)
                        {
                            return;
                        }

                        Thread.Sleep(100);
                        ic++;
                    }
                };
                // Blocking wait on the poll task.
                using (Task task = new Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }


                //验证重试
                if (isCall_AOFF == false)
                {
                    // Unconfirmed: Call_AOFF is rerun on a worker until the clearing is confirmed.
                    RunWorkerCompletedEventHandler CompletedEventHandler = null;
                    using (BackgroundWorker bgw = new BackgroundWorker())
                    {
                        //要执行任务
                        bgw.DoWork += new DoWorkEventHandler((object send, DoWorkEventArgs args) =>
                        {
                            Call_AOFF();
                        });

                        //执行完成
                        CompletedEventHandler = new RunWorkerCompletedEventHandler((object send, RunWorkerCompletedEventArgs args) =>
                        {

                        });
                        bgw.RunWorkerCompleted += CompletedEventHandler;

                        bgw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception error)
            {
                Log.GetIns().WriteErrorLog(error, Log.LogType.SystemError);
            }
        }

        private void FpCall_AOFF_WriteSeriesDataComplete(object sender, System.Collections.Generic.Dictionary<string, string> pointValue)
        {
            // Last step of the call A cycle. Only the flag is set, and nothing else runs after the
            // coils are cleared.
            this.isCall_AOFF = true;
        }
        #endregion 

        /// <summary>
        /// J_CallB_CheckComplete F704_HMI_MD1.3
        /// </summary>
        private void H_CallB_DeviceActionComplete(object ActionEventArgs) 
        {
            // Box B's check-complete signal starts its acknowledgement through Call_BON.
            Call_BON();
        }
    }
}
