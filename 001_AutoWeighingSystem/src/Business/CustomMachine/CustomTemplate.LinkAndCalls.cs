/*
 * Keeps a background check on the PLC link and runs the PLC handshake writes for auto/manual
 * switching and for material calls A and B. A looping task sends a loopback probe and waits for
 * FpConnectionStatus_LoopBackComplete to set isState; if no reply comes in time,
 * isPLCStateChange(false) puts the control into its Error look. Each write routine clears its own
 * flag, sends a register write through its Fp object, blocks up to 5 s while the matching
 * *_WriteSeriesDataComplete handler may set the flag, and runs itself again on a BackgroundWorker
 * if the flag is still false. For call A and B, the ON completion asks the H_Call object to report
 * its request as off, and that device's completion then starts the matching OFF write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common;
using Common;
using System.Threading.Tasks;
using System.Collections;
using DeviceService;
using DeviceService.Device;
using System.Windows.Media;
using DeviceService.Handshake;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        #region 连接状态跳转

        /// <summary>
        /// 开始连接状态定时查询
        /// </summary>
        private void TestPLCState()
        {
            // Creating and starting the task is guarded here; an exception in one pass of the loop
            // is logged inside it, and the next probe follows after 5 s.
            try
            {
                // The loop never ends, so this task lives for the whole life of the control and
                // shares isState and sleepTime with the reply handler.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        try
                        {
                        // The first pass sleeps for whatever sleepTime holds at start-up; from
                        // then on it is 5000, so each pass waits 5 s before probing.
                        System.Threading.Thread.Sleep(sleepTime);
                        // Cleared before the probe so the wait below only sees a reply that
                        // arrives after this point, not the one from the last pass.
                        isState = false;
                        GC.Collect();
                        //连接检测
                        FpConnectionStatus.LoopBack(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.LoopBack3, "ABC");
                        // Doubles as the reply timeout: 5000 / 100 = 50 checks of 100 ms, so a
                        // reply is awaited for up to about 5 s.
                        sleepTime = 5000;
                        // Polls instead of sleeping the whole 5 s so a quick reply ends the wait
                        // early.
                        for (int i = 0; i < sleepTime / 100; i++)
                        {
                            if (isState)
                                break;
                            System.Threading.Thread.Sleep(100);
                        }
                        // The connected case is handled by the reply handler itself, so only a
                        // missing reply needs action here.
                        if (isState)
                        {
                        }
                        else
                        {
                            // Called on every pass without a reply; isPLCStateChange skips the
                            // work once runningState is already Error.
                            isPLCStateChange(false);
                        }
                        }
                        catch (Exception ex)
                        {
                            // Resetting the delay means the next probe after a failed pass waits
                            // the normal 5 s.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
                            sleepTime = 5000;
                        }
                    }
                });
                task.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.System);
            }
        }

        /// <summary>
        /// 检测回复
        /// </summary>
        private void FpConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            //状态检测---PLC通讯状态
            try
            {
                // An empty reply dictionary counts as no answer, so the probe loop's timeout still
                // applies.
                if (pointValue.Count > 0)
                {
                    // Read by the probe loop, which stops waiting as soon as it sees true.
                    isState = true;
                    // Runs on each reply; it has an effect only when the control is in Error.
                    isPLCStateChange(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 连接状态跳转
        /// </summary>
        /// <param name="isConnection"></param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // Only two cases: a reply (true) or a timed-out probe (false).
                if (isConnection) //说明连接未断开
                {
                    // A reply while not in Error leaves everything unchanged; only recovery from
                    // Error touches MState.
                    if (runningState == PropertyUI.RunningState.Error)
                        MState = MState;
                }
                else //说明已断开---> 设备状态为异常
                {
                    // Guards against repeating the UI change on every failed probe once Error is
                    // set.
                    if (runningState != PropertyUI.RunningState.Error)
                    {
                        //PLC报警
                        if (btnStart != null)
                        {
                            // Brush and button changes go through the button's dispatcher because
                            // this is reached from the probe task, not the UI thread. If btnStart
                            // is null, nothing changes, runningState stays as it was, and the next
                            // failed probe tries again.
                            btnStart.Dispatcher.Invoke(new Action(() =>
                            {
                                // Sets the button caption from a resource key, so the text follows
                                // the loaded language dictionary.
                                btnStart.SetResourceReference(Button.ContentProperty, "W0514");
                                // Setting Error here is what stops the block from running again on
                                // later failed probes and lets a later reply take the recovery
                                // branch.
                                this.runningState = PropertyUI.RunningState.Error;
                                btnEnable = false;
                                // Red background with white text marks the alarm state; btnEnable
                                // is cleared so the operator cannot start from this state.
                                b_Color = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                                f_Color = new SolidColorBrush(Colors.White);
                            }));
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 自动PLC
        /// </summary>
        private void MDPLCAUTO_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Only the value "1" acts; any other value is ignored, and a null argument throws
                // and is logged below.
                if (ActionEventArgs.ToString().Equals("1"))
                {
                    // A new list each time so the log call gets only this one line.
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("自动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.PLCExceptionLog);
                    // Auto mode lands in IDLE, ready to run, and MState is given the same value so
                    // both stay in step.
                    this.runningState = PropertyUI.RunningState.IDLE;
                    MState = this.runningState;
                    // Shared flag that other parts of the program read to know the line is in auto
                    // mode; the manual handler sets it back to false.
                    AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.autoNotify.AutoModel = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 手动PLC
        /// </summary>
        private void MDPLCManual_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                // Same "1" rule as the auto handler; other values leave the mode unchanged.
                if (ActionEventArgs.ToString().Equals("1"))
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("手动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.PLCExceptionLog);
                    // MANUAL replaces whatever state was set before, including Error.
                    this.runningState = PropertyUI.RunningState.MANUAL;
                    MState = this.runningState;
                    AutoWeighingSystem.Business.Common.SystemClass.RealTimeValue.autoNotify.AutoModel = false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Writes the auto/manual values in strValue to the registers of the PLCAuto device and
        /// retries until the write is confirmed.
        /// </summary>
        private void AutoManualWrite(string[] strValue)
        {
            try
            {
                // Cleared before the write so the wait below only counts a confirmation for this
                // write.
                isAutoManual = false;
                // Takes the first group named OtherParameter and its first device titled PLCAuto;
                // if either is missing, the chain throws and the outer catch logs it with no write
                // and no retry.
                DeviceService.Device.Device IO_DevAutoManual = deviceService.listGroups
                    .Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "PLCAuto").FirstOrDefault();

                //发送手自动切换命令
                FpAutoManual.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevAutoManual.IO_Address, strValue);

                // The wait runs in a task but Wait() below blocks the caller anyway, so the caller
                // is held for up to 50 × 100 ms = 5 s.
                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isAutoManual)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                // No confirmation within 5 s: the same values are written again on a worker
                // thread, and this repeats every 5 s until FpAutoManual_WriteSeriesDataComplete
                // sets the flag.
                if (!isAutoManual)
                {
                    try
                    {
                        // RunWorkerAsync returns at once, so this call ends while the retry goes
                        // on in the background.
                        using (BackgroundWorker mWorker = new BackgroundWorker())
                        {
                            mWorker.DoWork += (send, args) =>
                            {
                                AutoManualWrite(strValue);
                            };
                            mWorker.RunWorkerAsync();
                        }
                    }
                    catch (Exception ex1)
                    {
                        Log.GetIns().WriteErrorLog(ex1, Log.LogType.System);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Completion of the auto/manual write; the flag it sets ends the wait in AutoManualWrite
        /// and stops further retries.
        /// </summary>
        private void FpAutoManual_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set before logging so a logging failure cannot block the confirmation.
                isAutoManual = true;
                arrLogLines = new ArrayList();
                arrLogLines.Add("手自动切换完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.PLCExceptionLog);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Passes the PLC value through unchanged; OnCallRemote decides what to do with it.
        /// </summary>
        private void MDCallRemote_DeviceActionComplete(object ActionEventArgs)
        {
            OnCallRemote(ActionEventArgs);
        }

        /// <summary>
        /// Same pass-through as above, to OnCallLocal.
        /// </summary>
        private void MDCallLocal_DeviceActionComplete(object ActionEventArgs)
        {
            OnCallLocal(ActionEventArgs);
        }

        /// <summary>
        /// The argument is ignored, so any action from H_CallA starts a new call-A ON write.
        /// </summary>
        private void H_CallA_DeviceActionComplete(object ActionEventArgs)
        {
            Call_AON();
        }

        //写叫料指令到电气 LLC_OK_PC1_ON_SND 水泥A
        private void Call_AON()
        {
            try
            {
                // Reset so the wait below only counts a completion for this ON write.
                isCall_AON = false;
                // Looks up the Receive device in the CallA group; a missing group or device throws
                // and is logged, with no write and no retry.
                DeviceService.Device.Device IO_DevCall_AON = deviceService.listGroups
                    .Where(g => g.Name == "CallA")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Writes "1" to two registers starting at the Receive address; Call_AOFF writes
                // "0" to the same two.
                FpCall_AON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_AON.IO_Address, new string[] { "1", "1" });

                // Waits up to 50 × 100 ms = 5 s for FpCall_AON_WriteSeriesDataComplete, blocking
                // the caller until then.
                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isCall_AON)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                // Without a confirmation the write repeats on a worker thread every 5 s until it
                // succeeds.
                if (!isCall_AON)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            Call_AON();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Runs once the ON write is confirmed: ends the retry loop, raises the call-A notice, then
        /// asks H_CallA to drop its request, which in turn leads to the OFF write.
        /// </summary>
        private void FpCall_AON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_AON = true;
            // Raised only after the PLC has confirmed the write, not when the call was first
            // requested.
            OnCallA();
            H_CallA_Request(); //回写叫料请求
        }

        /// <summary>
        /// Asks the H_CallA device to report its request as off; its completion goes to
        /// H_CallA_RequestActionComplete. Does nothing if H_CallA is null.
        /// </summary>
        private void H_CallA_Request()
        {
            if (H_CallA != null)
                H_CallA.GetRequestOFF();
        }

        /// <summary>
        /// The argument is ignored; any completion from the request-off step clears the call-A
        /// registers.
        /// </summary>
        private void H_CallA_RequestActionComplete(object ActionEventArgs)
        {
            Call_AOFF();
        }

        //写叫料指令到电气 LLC_OK_PC1_ON_SND 水泥A
        private void Call_AOFF()
        {
            try
            {
                // Uses its own flag, separate from the ON write, so the two retry loops do not end
                // each other.
                isCall_AOFF = false;
                // Same CallA/Receive lookup as Call_AON, so the OFF write clears exactly the
                // registers the ON write set.
                DeviceService.Device.Device IO_DevCall_AON = deviceService.listGroups
                    .Where(g => g.Name == "CallA")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Two "0" values reset both registers set by Call_AON. The same 5 s wait and
                // background retry follow.
                FpCall_AOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_AON.IO_Address, new string[] { "0", "0" });

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isCall_AOFF)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                if (!isCall_AOFF)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            Call_AOFF();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Confirms the call-A OFF write and ends its retries; unlike the ON handler it starts no
        /// further step.
        /// </summary>
        private void FpCall_AOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_AOFF = true;
        }

        /// <summary>
        /// Starts call B the same way as call A; the argument is ignored.
        /// </summary>
        private void H_CallB_DeviceActionComplete(object ActionEventArgs)
        {
            Call_BON();
        }

        //写叫料指令到电气 LLC_PC2_ON_SND 水泥B
        private void Call_BON()
        {
            try
            {
                // Reset so only a confirmation of this write ends the wait below.
                isCall_BON = false;
                DeviceService.Device.Device IO_DevCall_BON = deviceService.listGroups
                    .Where(g => g.Name == "CallB")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Writes "1" to two registers at the Receive device of the CallB group; a missing
                // group or device throws and is logged with no retry.
                FpCall_BON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_BON.IO_Address, new string[] { "1", "1" });

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isCall_BON)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                // An unconfirmed write is repeated on a worker thread every 5 s until
                // FpCall_BON_WriteSeriesDataComplete sets the flag.
                if (!isCall_BON)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            Call_BON();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Ends the call-B ON retries, raises the call-B notice and asks H_CallB to drop its
        /// request, which leads to Call_BOFF.
        /// </summary>
        private void FpCall_BON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_BON = true;
            OnCallB();
            H_CallB_Request(); //回写叫料请求
        }

        /// <summary>
        /// Asks H_CallB to report its request as off; skipped if H_CallB is null.
        /// </summary>
        private void H_CallB_Request()
        {
            if (H_CallB != null)
                H_CallB.GetRequestOFF();
        }

        /// <summary>
        /// Any completion of the request-off step clears the call-B registers; the argument is not
        /// read.
        /// </summary>
        private void H_CallB_RequestActionComplete(object ActionEventArgs)
        {
            Call_BOFF();
        }

        //写叫料指令到电气 LLC_PC2_ON_SND 水泥B
        private void Call_BOFF()
        {
            try
            {
                // Own flag, so confirmations of the ON write cannot end this wait.
                isCall_BOFF = false;
                DeviceService.Device.Device IO_DevCall_BON = deviceService.listGroups
                    .Where(g => g.Name == "CallB")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "Receive").FirstOrDefault();

                // Resets the same two CallB/Receive registers that Call_BON set to "1".
                FpCall_BOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_BON.IO_Address, new string[] { "0", "0" });

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isCall_BOFF)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                if (!isCall_BOFF)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            Call_BOFF();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Confirms the call-B OFF write and ends its retries; no further step follows.
        /// </summary>
        private void FpCall_BOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_BOFF = true;
        }

        //水泥A传送2输入信号
        private void ACallON()
        {
            try
            {
                // Reset so the wait below only counts a confirmation for this write.
                isACallON = false;
                // Takes the CallingA device from the OtherParameter group, not from the CallA
                // group used by Call_AON.
                DeviceService.Device.Device IO_DevCall_AON = deviceService.listGroups
                    .Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "CallingA").FirstOrDefault();

                // A single "1" goes to one register here, unlike the two-value writes of Call_AON.
                FpACallON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_AON.IO_Address, new string[] { "1"});

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isACallON)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                // No confirmation within 5 s means the write repeats on a worker thread until
                // FpACallON_WriteSeriesDataComplete sets the flag.
                if (!isACallON)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            ACallON();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Sets the flag that ends ACallON's wait and stops its retries.
        /// </summary>
        private void FpACallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isACallON = true;
        }

        //水泥A传送2输入信号 OFF
        private void ACallOFF()
        {
            try
            {
                // Separate flag from ACallON so the ON and OFF retry loops stay independent.
                isACallOFF = false;
                DeviceService.Device.Device IO_DevCall_AON = deviceService.listGroups
                    .Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "CallingA").FirstOrDefault();

                // Writes a single "0" to the CallingA register that ACallON set to "1", with the
                // same 5 s wait and retry.
                FpACallOFF.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_AON.IO_Address, new string[] { "0" });

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isACallOFF)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                if (!isACallOFF)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            ACallOFF();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Ends ACallOFF's wait and retries.
        /// </summary>
        private void FpACallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isACallOFF = true;
        }

        /// <summary>
        /// Sets the CallingB register in the OtherParameter group to "1", waits up to 5 s for
        /// FpBCallON_WriteSeriesDataComplete and retries on a worker thread until it comes.
        /// </summary>
        private void BCallON()
        {
            try
            {
                // Reset so only a confirmation of this write counts.
                isBCallON = false;
                // A missing group or CallingB device makes this throw; the catch logs it and no
                // retry is started.
                DeviceService.Device.Device IO_DevCall_AON = deviceService.listGroups
                    .Where(g => g.Name == "OtherParameter")
                    .ToList().FirstOrDefault().listDevices
                    .Where(t => t.Title == "CallingB").FirstOrDefault();

                FpBCallON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteMultipleRegisters, IO_DevCall_AON.IO_Address, new string[] { "1" });

                Task t = new Task(() =>
                {
                    for (int i = 0; i < 5000 / 100; i++)
                    {
                        if (isBCallON)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                // Repeats every 5 s while unconfirmed; the caller is blocked only for the first 5
                // s wait.
                if (!isBCallON)
                {
                    using (BackgroundWorker mWorker = new BackgroundWorker())
                    {
                        mWorker.DoWork += (send, args) =>
                        {
                            BCallON();
                        };
                        mWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// Ends BCallON's wait and retries.
        /// </summary>
        private void FpBCallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isBCallON = true;
        }

        #endregion
    }
}
