/*
 * Manages the PLC side of the MasterTest control. A background heartbeat sends a loopback probe
 * every few seconds and reports when the PLC connects or disconnects. Device-change handlers
 * switch the control between auto and manual mode, and helper methods write the mode and PC-pause
 * values to the PLC. Each writer clears its own flag, sends the write, then polls that flag for up
 * to 5 s; the matching completion callback sets the flag. Without that acknowledgement the writer
 * retries on a background thread. The flags, runningState, MState and arrLog are shared fields
 * that both the background threads and the UI-thread actions touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.Device.DeviceUI;
using AutoWeighingSystem.Business.PropertyUI; 
using DAQControllerLib;
using System.Collections;
using System.Data.OleDb;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using AutoWeighingSystem.Custom;
using Common;
using dog_net_windows;
namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        #region 相关事件
        /// <summary>
        /// Passes the material number, weight and batch on, unchanged, to the rubberMaterialChange
        /// delegate. With no subscriber the event is dropped silently.
        /// </summary>
        private void Rubber_Station_RubberMaterialChange(string MaterialNo, decimal MaterialWeight, int Batch)
        {
            if (null != rubberMaterialChange)
            {
                rubberMaterialChange(MaterialNo, MaterialWeight, Batch);
            }
        }
        /// <summary>
        /// Starts one heartbeat loop on a thread-pool task. Calling this again would start a second
        /// loop that shares isState and sleepTime with the first. In each pass, only
        /// FpConnectionStatus_LoopBackComplete can set isState to end the wait early.
        /// </summary>
        private void TestPLCState()
        {
            try
            {
                //该部分代码使用线程任务来模拟定时器不停的测试PLC连通状态
                Task task = new Task(() => {

                    // Runs for the life of the process with no exit condition. An exception in
                    // one pass is logged, and the next probe follows after 5 s.
                    while (true)
                    {
                        try
                        {
                        //为了让内存尽快回收,睡眠时间至少5s

                        Thread.Sleep(sleepTime);
                        // isState is cleared before the probe is sent, so only a reply to this
                        // probe can set it to true. If it were cleared after sending, a fast reply
                        // could be wiped out and counted as a timeout.
                        isState = false;
                        GC.Collect();
                        // The port is parsed from the device settings on every pass. A non-numeric
                        // port throws FormatException, which the inner catch logs before the loop
                        // tries again.
                        FpConnectionStatus.LoopBack(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.X50, "ABC");
                        //启动线程测试通讯状态 超过5秒就认为PLC没有连接
                        sleepTime = 5000;
                        // Polls in 100 ms steps up to 50 times, giving a reply window of 50 × 100
                        // = 5000 ms. For example, a reply arriving after 1.2 s ends the wait after
                        // about 12 checks.
                        for (int i = 0; i < 50; i++)
                        {
                            if (isState)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                        // A reply skips the disconnect report and starts the next pass, which
                        // first sleeps the 5000 ms set above.
                        if (isState)
                        {
                            continue;
                        }
                        // No reply within the 5 s window reports a disconnect. isPLCStateChange
                        // ignores the report if the state is already Error.
                        isPLCStateChange(false);
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                            sleepTime = 5000;
                        }
                    }
                });
                // The outer catch only sees errors from creating or starting the task. Errors
                // inside the loop are handled by the loop's own catch.
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 通信回调事件
        /// </summary>
        private void FpConnectionStatus_LoopBackComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty reply dictionary counts as no answer, so isState stays false and the
                // heartbeat times out. A null dictionary throws and is logged.
                if (pointValue.Count > 0)
                {
                    // Sets the flag that TestPLCState polls, before the connection change is
                    // reported.
                    isState = true;
                    //如果原来为Error  左边变为连通
                    isPLCStateChange(true);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// PLC断开或连接的事件
        /// </summary>
        /// <param name="isConnection"></param>
        private void isPLCStateChange(bool isConnection)
        {
            try
            {
                // Only real transitions do anything: a connect matters only from Error, and a
                // disconnect only from a state other than Error. Repeated reports from every
                // heartbeat pass therefore cost little.
                if (isConnection)
                {
                    if (runningState == RunningState.Error)
                    {
                        // Invoke blocks this background thread until the UI thread has run the
                        // action, because the button and MState belong to the UI thread.
                        btnStart.Dispatcher.Invoke(new Action(() => {
                            // Assigns MState its own value so its setter runs again with the last
                            // state it held. runningState is not changed here, so it keeps the
                            // value Error.
                            MState = MState;
                        }));
                    }
                }
                else
                {
                    if (runningState != RunningState.Error)
                    {
                        // runningState becomes Error inside the synchronous UI action. Once Invoke
                        // returns, later heartbeat passes see Error and skip this block.
                        btnStart.Dispatcher.Invoke(new Action(() => {
                            // The button text comes from the application resource W0514. A missing
                            // key makes FindResource throw, and the catch below logs it.
                            btnStart.Content = Application.Current.FindResource("W0514").ToString();
                            runningState = RunningState.Error;
                            btnStart.IsEnabled = false;
                            btnStart.Background = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 查询PLC的变化 当自动信号开启的时候将运行状态设置为待命
        /// </summary>
        /// <param name="PointAddress"></param>
        /// <param name="PointValue"></param>
        private void RMPLCAuto_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {
              
                // Only the value "1" acts. "0" or any other string leaves the mode unchanged, so
                // turning the auto signal off does not change state by itself.
                if (PointValue == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("自动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Running);
                    // runningState is set on the caller's thread first and then copied into MState
                    // on the UI thread.
                    runningState = RunningState.IDLE;
                    btnStart.Dispatcher.Invoke(new Action(() => {
                        MState = runningState;
                    }));
                    // Marks the shared notification object as being in automatic mode. The manual
                    // handler sets it back to false.
                    RealTimeValue.autoNotify.AutoModel = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// 查询PLC的变化 当手动信号开启的时候将运行状态设置为手动
        /// </summary>
        /// <param name="PointAddress"></param>
        /// <param name="PointValue"></param>
        private void RMPLCManual_DeviceChange(string PointAddress, string PointValue)
        {
            try
            {

                // Mirrors the auto handler: "1" selects MANUAL and clears AutoModel, and other
                // values are ignored.
                if (PointValue == "1")
                {
                    arrLog = new ArrayList();
                    arrLog.Add("手动信号 ON");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Running);
                    runningState = RunningState.MANUAL;
                    btnStart.Dispatcher.Invoke(new Action(() => {
                        MState = runningState;
                    }));
                    RealTimeValue.autoNotify.AutoModel = false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }


        /// <summary>
        /// 向PLC写入自动手动值
        /// </summary>
        /// <param name="strValue"></param>
        private void AutoManualWrite(string[] strValue)
        {
            try
            {
                // The flag is cleared before the write, so only an acknowledgement from
                // FpAutoManual_WriteSeriesDataComplete that arrives during the wait below counts.
                isAutoManual = false;
                // The target is the device titled PLCAuto in the group Interaction. If either is
                // missing, FirstOrDefault gives null, the dereference throws, and the outer catch
                // logs it without writing anything.
                Common.SystemClass.Device auto = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PLCAuto").FirstOrDefault();
                // Uses command R45 to write the strValue entries starting at that device's IO
                // address.
                FpAutoManual.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.R45, auto.IO_Address, strValue);
                // Wait blocks the calling thread for up to 50 × 100 ms = 5 s while this task polls
                // the acknowledgement flag.
                Task task = new Task(() =>
                    {
                        for (int i = 0; i < 50; i++)
                        {
                            if (isAutoManual)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                    });
                task.Start();
                task.Wait();
                task.Dispose();
                // Without an acknowledgement, the same values are written again on a
                // BackgroundWorker. That retry also waits up to 5 s, and this repeats with no
                // limit until an acknowledgement arrives.
                if (!isAutoManual)
                {
                    //检测回传结果
                    //超时没有回传结果 启动后台线程重新写入
                    try
                    {
                        // worker_complete is null, so subscribing it adds no completion handler.
                        RunWorkerCompletedEventHandler worker_complete = null;
                        using (BackgroundWorker worker = new BackgroundWorker())
                        {
                            worker.DoWork += (sender, args) =>
                            {
                                AutoManualWrite(strValue);
                            };
                            worker.RunWorkerCompleted += worker_complete;
                            worker.RunWorkerAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                    }

                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void FpAutoManual_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting the flag ends the polling wait in AutoManualWrite and stops further
                // retries.
                isAutoManual = true;
                arrLog = new ArrayList();
                arrLog.Add("手自动切换完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Running);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        /// <summary>
        /// PC软件暂停信号 ON
        /// </summary>
        private void PauseON()
        {
            try
            {
                // Same write, wait and retry pattern as AutoManualWrite, but it writes "1" to the
                // device titled PCPaused and uses its own flag.
                isPauseON = false;
                Common.SystemClass.Device auto = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCPaused").FirstOrDefault();
                FpPauseON.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.R45, auto.IO_Address, new string[] { "1" });
                Task task = new Task(() =>
                {
                    for (int i = 0; i < 50; i++)
                    {
                        if (isPauseON)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();
                // A missing acknowledgement repeats PauseON on a background thread, with no retry
                // limit.
                if (!isPauseON)
                {
                    //检测回传结果
                    //超时没有回传结果 启动后台线程重新写入
                    try
                    {
                        RunWorkerCompletedEventHandler worker_complete = null;
                        using (BackgroundWorker worker = new BackgroundWorker())
                        {
                            worker.DoWork += (sender, args) =>
                            {
                                PauseON();
                            };
                            worker.RunWorkerCompleted += worker_complete;
                            worker.RunWorkerAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                    }

                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void FpPauseON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // MState changes to Pause only after the PLC acknowledges the write, not when
                // PauseON is called.
                isPauseON = true;
                btnStart.Dispatcher.Invoke(new Action(() =>
                    {
                        MState = RunningState.Pause;
                    }));
                arrLog = new ArrayList();
                arrLog.Add("PC 暂停 讯号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Running);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// PC软件暂停信号 OFF
        /// </summary>
        private void PauseOFF()
        {
            try
            {
                // Writes "0" to the same PCPaused address. It has its own flag, so a late pause-on
                // acknowledgement cannot end this wait.
                isPauseOFF = false;
                Common.SystemClass.Device auto = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "PCPaused").FirstOrDefault();
                FpPauseOFF.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, DeviceService.CommandCode.R45, auto.IO_Address, new string[] { "0" });
                Task task = new Task(() =>
                {
                    for (int i = 0; i < 50; i++)
                    {
                        if (isPauseOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();
                // As in PauseON, a timeout repeats the whole call on a BackgroundWorker until an
                // acknowledgement sets the flag.
                if (!isPauseOFF)
                {
                    //检测回传结果
                    //超时没有回传结果 启动后台线程重新写入
                    try
                    {
                        RunWorkerCompletedEventHandler worker_complete = null;
                        using (BackgroundWorker worker = new BackgroundWorker())
                        {
                            worker.DoWork += (sender, args) =>
                            {
                                PauseOFF();
                            };
                            worker.RunWorkerCompleted += worker_complete;
                            worker.RunWorkerAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                    }

                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// PC软件暂停信号 OFF
        /// </summary>
        private void FpPauseOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // After the acknowledgement, MState becomes RUNNING whatever state it held before
                // the pause.
                isPauseOFF = true;
                btnStart.Dispatcher.Invoke(new Action(() =>
                    {
                        MState = RunningState.RUNNING;
                    }));
                arrLog = new ArrayList();
                arrLog.Add("PC 暂停 讯号 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Running);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void GetRealTimeAlarm()
        {
            try
            {
                // Looks up the device titled TotalAlarm in the group PLCAlarm. If either is
                // missing, the resulting NullReferenceException is logged and no task is started.
                Common.SystemClass.Device RealTimeAlarm = deviceService.listGroups.Where(g => g.Name == "PLCAlarm").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "TotalAlarm").FirstOrDefault();
                // The task loops with no exit, sleeping 57 ms on each pass.
                Task task = new Task(() =>
                {
                    while (true)
                    {
                        Thread.Sleep(57);          
                    }

                });
                task.Start();



            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
    }
}
