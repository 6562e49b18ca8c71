/*
 * Sets and clears PLC ready signals and runs handshakes for this template. Each ...ReadyON/OFF
 * method finds a device by title in the "OtherParameter" group, writes "1" or "0" to its IO
 * address through a FatekProtocolYH writer, then blocks for up to about five seconds while it
 * polls a flag that the matching ..._WriteSeriesDataComplete handler sets. If the flag is still
 * false, the same method runs again on a BackgroundWorker, and an error is logged and shown when
 * that run returns. The completion handlers update indicator lights, the run state and the readme
 * log, and the system-ready OFF handler goes on into reset and the metering-stop handshake. The
 * other methods start handshake objects with DeviceAction and answer in completion handlers
 * through virtual hooks, while the Scale_ methods set per-scale suction and discharge flags chosen
 * by ScaleType "1", "2" or "3".
 */
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Model;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AutoWeighingSystem.Business.Common.GroupDevice;
using Common;


namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// A备妥讯号ON
        /// </summary>
        private void ADischargeReadyON()
        {
            // Any exception in the lookup, the write or the wait is caught at the bottom and
            // logged. For example, a missing "OtherParameter" group or "DischargeAReady" device
            // throws before the write, so no wait and no retry happen.
            try
            {
                // The flag is cleared before the write so that the poll below waits for this
                // write's completion. A true value left over from an earlier call would otherwise
                // end the wait at once.
                isDischargeReadyON = false;

                // The target address is resolved on every call from the device list, so a changed
                // IO_Address in the configuration is used on the next call. The write sends a
                // single value "1" to that address with CommandCode.ExraBits.
                DeviceService.Device.Device dev =
                    deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                        .ToList()
                        .FirstOrDefault()
                        .listDevices.Where(t => t.Title == "DischargeAReady")
                        .FirstOrDefault();
                ((global::DeviceService.FatekProtocolYH) (FpDischargeReadyON)).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ExraBits, dev.IO_Address, new string[] {"1"});

                // The wait runs on a separate task, but task.Wait blocks the calling thread
                // anyway, so this method returns only after the poll ends.
                Task task = new Task(() =>
                {
                    // The condition i * 100 < 5000 allows i = 0 to 49. That is 50 checks with 100
                    // ms sleeps, so the wait is about 5 seconds at most before the method gives
                    // up.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        // FpDischargeReadyON_WriteSeriesDataComplete sets this flag to true, which
                        // ends the wait early.
                        if ((isDischargeReadyON))
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                // Start, Wait and Dispose must stay in this order, because a task can be disposed
                // only after it has finished.
                task.Start();
                task.Wait();
                task.Dispose();


                // On a timeout the whole method, including the flag reset and the write, is run
                // again on a worker thread. A retry that also times out schedules another retry in
                // the same way.
                if (!(isDischargeReadyON))
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        // DoWork runs the retry on a thread-pool thread, so the UI thread that
                        // made the first call is not blocked a second time.
                        bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                        {
                            ADischargeReadyON();
                        });
                        // RunWorkerCompleted fires when the retry call returns. It logs the error
                        // and shows a message box without checking whether the retry's write
                        // completed.
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send,
                            RunWorkerCompletedEventArgs args)
                        {
                            Log.GetIns().WriteErrorLog("第一次A备妥讯号ON超时请职员重新启动", Log.LogType.异常错误);
                            MessageBox.Show("第一次A备妾讯号超时", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                // Logged with the error log type, and the exception is not rethrown, so callers
                // see a normal return.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }

        }

        /// <summary>
        /// Completion handler for the ON write of the A ready signal. It turns on the A ready
        /// indicator and then sets the flag that ADischargeReadyON polls. It replaces the shared
        /// arrLogLines field with a fresh list before it writes the readme entry, so each log call
        /// carries one line only.
        /// </summary>
        private void FpDischargeReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            RealTimeValue.lightsNotify.ADischargeReady = true;
            isDischargeReadyON = true;
            arrLogLines = new ArrayList();
            arrLogLines.Add("A备妥中");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.A备妥中);
        }

        /// <summary>
        /// A备妥讯号OFF
        /// </summary>
        private void ADischargeReadyOFF()
        {
            // Mirrors ADischargeReadyON for the same "DischargeAReady" device, but writes "0". It
            // waits on isDischargeReadyOFF, which FpDischargeReadyOFF_WriteSeriesDataComplete
            // sets.
            try
            {
                // The OFF flag is separate from the ON flag, so an ON and an OFF cycle can each
                // track their own completion.
                isDischargeReadyOFF = false;

                DeviceService.Device.Device dev =
                    deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                        .ToList()
                        .FirstOrDefault()
                        .listDevices.Where(t => t.Title == "DischargeAReady")
                        .FirstOrDefault();
                ((global::DeviceService.FatekProtocolYH) (FpDischargeReadyOFF)).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ExraBits, dev.IO_Address, new string[] { "0" });

                // The same bounded poll as the ON path: 50 checks of 100 ms, about 5 seconds in
                // all.
                Task task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeReadyOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();


                // A timeout reruns the OFF write on a BackgroundWorker. When that run returns, the
                // completed handler logs and shows the OFF timeout.
                if (!(isDischargeReadyOFF))
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                        {
                            ADischargeReadyOFF();
                        });
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send,
                            RunWorkerCompletedEventArgs args)
                        {
                            Log.GetIns().WriteErrorLog("A备妥讯号OFF超时请职员重新启动", Log.LogType.异常错误);
                            MessageBox.Show("A备妾讯号OFF超时", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// Turns off the A ready indicator, marks the OFF write complete for the poll, and writes
        /// the "A ready finished" readme entry.
        /// </summary>
        private void FpDischargeReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            RealTimeValue.lightsNotify.ADischargeReady = false;
            isDischargeReadyOFF = true;
            arrLogLines = new ArrayList();
            arrLogLines.Add("A备妥结束");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.A备妥完成);
        }

        /// <summary>
        /// B备妥讯号ON
        /// </summary>
        private void BDischargeReadyON()
        {
            // Same pattern as the A side, but it targets the "DischargeBReady" device and the
            // isDischargeBReadyON flag.
            try
            {
                // Cleared first so that only this call's write completion can end the wait below.
                isDischargeBReadyON = false;
                DeviceService.Device.Device dev =
                    deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                        .ToList()
                        .FirstOrDefault()
                        .listDevices.Where(t => t.Title == "DischargeBReady")
                        .FirstOrDefault();
               ((global::DeviceService.FatekProtocolYH) (FpDischargeBReadyON)).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ExraBits, dev.IO_Address, new string[] { "1" });
                // Polls up to 50 times at 100 ms for FpDischargeBReadyON_WriteSeriesDataComplete
                // to set the flag.
                Task task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeBReadyON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();


                // A timeout reruns this method on a worker thread, and the error is reported when
                // that run returns.
                if (!(isDischargeBReadyON))
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                        {
                            BDischargeReadyON();
                        });
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send,
                            RunWorkerCompletedEventArgs args)
                        {
                            Log.GetIns().WriteErrorLog("B备妥讯号ON超时请职员重新启动", Log.LogType.异常错误);
                            MessageBox.Show("B备妾讯号ON超时", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }

        }

        /// <summary>
        /// Unlike the A side handlers, this one writes no readme log entry. It only turns on the B
        /// ready indicator and releases the poll.
        /// </summary>
        private void FpDischargeBReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            RealTimeValue.lightsNotify.BDischargeReady = true;
            isDischargeBReadyON = true;
        }

        /// <summary>
        /// B备妥讯号OFF
        /// </summary>
        private void BDischargeReadyOFF()
        {
            // Writes "0" to the "DischargeBReady" address and waits on isDischargeBReadyOFF, using
            // the same timeout and retry scheme as the other ready methods.
            try
            {
                isDischargeBReadyOFF = false;

                DeviceService.Device.Device dev =
                    deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                        .ToList()
                        .FirstOrDefault()
                        .listDevices.Where(t => t.Title == "DischargeBReady")
                        .FirstOrDefault();
                ((global::DeviceService.FatekProtocolYH) (FpDischargeBReadyOFF)).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ExraBits, dev.IO_Address, new string[] { "0" });

                // Bounded wait of about 5 seconds. FpDischargeBReadyOFF_WriteSeriesDataComplete
                // ends it early.
                Task task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeBReadyOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();


                // Retries on a BackgroundWorker when the OFF completion was not seen in time.
                if (!(isDischargeBReadyOFF))
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                        {
                            BDischargeReadyOFF();
                        });
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send,
                            RunWorkerCompletedEventArgs args)
                        {
                            Log.GetIns().WriteErrorLog("B备妥讯号ON超时请职员重新启动", Log.LogType.异常错误);
                            MessageBox.Show("B备妾讯号OFF超时", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }

        }

        /// <summary>
        /// Turns off the B ready indicator and sets the flag that BDischargeReadyOFF polls. No log
        /// entry is written.
        /// </summary>
        private void FpDischargeBReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            RealTimeValue.lightsNotify.BDischargeReady = false;
            isDischargeBReadyOFF = true;
        }


        /// <summary>
        /// 系统备妥讯号ON
        /// </summary>
        private void SystemReadyON()
        {
            // Raises the "PCReady" bit. Its completion handler moves the machine to the Ready
            // running state, so the Ready state follows a confirmed write rather than the call
            // itself.
            try
            {
                isReadyON = false;
                DeviceService.Device.Device dev =
                deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                    .ToList()
                    .FirstOrDefault()
                    .listDevices.Where(t => t.Title == "PCReady")
                    .FirstOrDefault();
                ((global::DeviceService.FatekProtocolYH)(FpSystemReadyON)).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ExraBits, dev.IO_Address, new string[] { "1" });
                // Polls up to 50 times at 100 ms for FpSystemReadyON_WriteSeriesDataComplete to
                // set isReadyON.
                Task task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isReadyON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();


                // On a timeout the PCReady ON write is retried on a worker thread.
                if (!(isReadyON))
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                        {
                            SystemReadyON();
                        });
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send,
                            RunWorkerCompletedEventArgs args)
                        {
                            Log.GetIns().WriteErrorLog("备妥讯号ON超时请职员重新启动", Log.LogType.异常错误);
                            MessageBox.Show("备妾讯号ON超时", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }

        }

        /// <summary>
        /// Runs after the PCReady ON write completes. It sets the poll flag, then MState to Ready,
        /// then logs, and finally calls the OnSystemReadyONPre hook, so that hook sees the Ready
        /// state already set.
        /// </summary>
        private void FpSystemReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first, so the polling loop is released even if a later step in this handler
                // throws.
                isReadyON = true;
                MState = PropertyUI.RunningState.Ready;
                arrLogLines = new ArrayList();
                arrLogLines.Add("PC Ready 讯号 ON 成功");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.开机备妥ON);
                OnSystemReadyONPre();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// 系统备妥讯号OFF
        /// </summary>
        private void SystemReadyOFF()
        {
            // Clears the "PCReady" bit. On completion the handler resets the system and starts the
            // metering-stop handshake.
            try
            {
                isReadyOFF = false;

                DeviceService.Device.Device dev =
                    deviceService.listGroups.Where(g => g.Name == "OtherParameter")
                        .ToList()
                        .FirstOrDefault()
                        .listDevices.Where(t => t.Title == "PCReady")
                        .FirstOrDefault();
                ((global::DeviceService.FatekProtocolYH) (FpSystemReadyOFF)).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.ExraBits, dev.IO_Address, new string[] { "0" });
                // The same wait of about 5 seconds, ended by
                // FpSystemReadyOFF_WriteSeriesDataComplete.
                Task task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isReadyOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                task.Wait();
                task.Dispose();


                // On a timeout the PCReady OFF write is retried on a worker thread.
                if (!(isReadyOFF))
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                        {
                            SystemReadyOFF();
                        });
                        bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send,
                            RunWorkerCompletedEventArgs args)
                        {
                            Log.GetIns().WriteErrorLog("备妥讯号OFF超时请职员重新启动", Log.LogType.异常错误);
                            MessageBox.Show("备妾讯号OFF超时", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }

        }

        /// <summary>
        /// Runs after the PCReady OFF write completes. It releases the poll, logs the event, calls
        /// OnSystemReset, and then starts the metering-stop handshake, so the reset runs before the
        /// handshake begins.
        /// </summary>
        private void FpSystemReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Set first, so the polling loop ends even if OnSystemReset or MeteringStopRun
                // throws afterwards.
                isReadyOFF = true;
                arrLogLines = new ArrayList();
                arrLogLines.Add("PC Ready 讯号 OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.开机备妥OFF);
                OnSystemReset();
                MeteringStopRun();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

      

        /// <summary>
        /// 计量终止交握讯号触发
        /// </summary>
        private void MeteringStopRun()

        {
            // Does nothing when no H_MeteringStop handshake object exists. Otherwise it logs and
            // calls DeviceAction, and the result comes back through
            // H_MeteringStop_DeviceActionComplete.
            try
            {
                if (H_MeteringStop != null)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("计量终止交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.寻求计量开始交握启动);
                    H_MeteringStop.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// Completion callback for the metering-stop handshake. It only writes a readme log entry.
        /// </summary>
        private void H_MeteringStop_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("计量终止交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.寻求计量开始交握完成);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// 复归
        /// </summary>
        private void RestartRun()
        {
            // This method has no try/catch, so an exception from DeviceAction reaches the caller.
            // SystemResetValue_DeviceActionComplete, the caller shown here, catches and logs it.
            if (H_Restart != null)
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("复归交握讯号启动");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.寻求复归交握启动);
                H_Restart.DeviceAction();
            }
        }

        /// <summary>
        /// Completion callback for the restart handshake. It only writes a readme log entry.
        /// </summary>
        private void H_Restart_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("复归交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.寻求复归交握完成);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }
        /// <summary>
        /// 寻求系统复归
        /// </summary>
        private void SystemResetOFF()
        {
             // Runs only when a SystemResetValue object exists. Its result comes back through
             // SystemResetValue_DeviceActionComplete.
             if (SystemResetValue != null)
                {
                    SystemResetValue.Dispose();
                    SystemResetValue.WriteMixedValue();
                }
        }

        /// <summary>
        /// After the mixed-value write finishes, OnSystemReset runs first and then the restart
        /// handshake is started. An exception from either step is logged here.
        /// </summary>
        private void SystemResetValue_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            try
            {
                OnSystemReset();
                RestartRun();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }


        /// <summary>
        /// 本地排料完成交握讯号启动
        /// </summary>
        protected virtual void OnDischargeCompleteRun()
        {
            // Starts the local discharge-complete handshake when its object exists. Subclasses can
            // override this to change how it is started.
            try
            {
                if (H_DischargeComplete != null)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("本地排料完成交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.本地排料完成);
                    H_DischargeComplete.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// Empty hook that H_DischargeComplete_DeviceActionComplete calls after the handshake
        /// finishes. Subclasses override it to act on local discharge completion.
        /// </summary>
        protected virtual void OnDischargeComplete()
        {

        }

        /// <summary>
        /// Logs the finished handshake and then calls the OnDischargeComplete hook. An exception
        /// thrown by an override is caught and logged here.
        /// </summary>
        private void H_DischargeComplete_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("本地排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.本地排料完成);
                OnDischargeComplete();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }


        /// <summary>
        /// 寻求远端排料完成交握讯号启动
        /// </summary>
        protected virtual void OnRemoteDischargeCompleteRun()
        {
            // Starts the remote discharge-complete handshake when H_RemoteDischargeComplete
            // exists. Its completion handler calls OnBDischargeComplete.
            try
            {
                if (H_RemoteDischargeComplete != null)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("远端排料完成交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.远端排料完成);
                    H_RemoteDischargeComplete.DeviceAction();
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// Empty hook that runs after the remote discharge-complete handshake finishes.
        /// </summary>
        protected virtual void OnBDischargeComplete()
        {

        }

        /// <summary>
        /// Logs completion of the remote handshake and then calls OnBDischargeComplete. Exceptions
        /// from the hook are logged rather than passed on.
        /// </summary>
        private void H_RemoteDischargeComplete_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("远端排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.远端排料完成);
                OnBDischargeComplete();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
        }

        /// <summary>
        /// These virtual properties only read and write their backing fields. Subclasses can
        /// override any of them to add side effects or to read live device state.
        /// </summary>
        protected virtual bool RubberUploadStart { get { return rubberUploadStart; } set { rubberUploadStart = value; } }
        protected virtual bool RubberUploadRequest { get { return rubberUploadRequest; } set { rubberUploadRequest = value; } }
        protected virtual bool RubberCallStart { get { return rubberCallStart; } set { rubberCallStart = value; } }
        protected virtual bool RubberCallRequest { get { return rubberCallRequest; } set { rubberCallRequest = value; } }
        protected virtual bool Rubber_AUTO { get { return rubber_AUTO; } set { rubber_AUTO = value; } }
        protected virtual bool Rubber_MANUAL { get { return rubber_MANUAL; } set { rubber_MANUAL = value; } }
        protected virtual bool RubberLaser { get { return rubberLaser; } set { rubberLaser = value; } }
        protected virtual bool RubberDeliverLaser { get { return rubberDeliverLaser; } set { rubberDeliverLaser = value; } }
        protected virtual bool MeasuringConveyor { get { return measuringConveyor; } set { measuringConveyor = value; } }
        protected virtual bool FeedingConveyor { get { return feedingConveyor; } set { feedingConveyor = value; } }

        #region 秤(主/副/液态)开始事件

        /// <summary>
        /// 秤动作开始事件
        /// </summary>
        protected virtual bool Scale_MeteringStart(string ScaleType)
        {
            // ScaleType "1", "2" and "3" choose the host, deputy and liquid scale values. Any
            // other string changes no suction flag, but OnScaleMeteringFlag(true) is still called.
            try
            {
                switch (ScaleType)
                {
                    case "1":
                        RealTimeValue.HostRealTimeValue.isSuction = true;
                        break;
                    case "2":
                        RealTimeValue.DeputyRealTimeValue.isSuction = true;
                        break;
                    case "3":
                        RealTimeValue.LiquidRealTimeValue.isSuction = true;
                        break;
                }

                // Called after the per-scale flag is set, so the handler can read the updated
                // suction state.
                OnScaleMeteringFlag(true);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
            // The result is true even after a caught exception, so callers cannot use it to detect
            // failure.
            return true;
        }

        /// <summary>
        /// 秤动作结束事件
        /// </summary>
        protected virtual bool Scale_MeteringComplete(string ScaleType)
        {
            // Reverses Scale_MeteringStart: it clears the chosen scale's suction flag, then
            // signals the metering flag off, then passes ScaleType to OnScaleMeteringComplete.
            try
            {
                switch (ScaleType)
                {
                    case "1":
                        RealTimeValue.HostRealTimeValue.isSuction = false;
                        break;
                    case "2":
                        RealTimeValue.DeputyRealTimeValue.isSuction = false;
                        break;
                    case "3":
                        RealTimeValue.LiquidRealTimeValue.isSuction = false;
                        break;
                }
                OnScaleMeteringFlag(false);
                OnScaleMeteringComplete(ScaleType);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.异常错误);
            }
            // The result is always true, including when an exception was caught and logged.
            return true;
        }
        /// <summary>
        /// 秤开始排料
        /// </summary>
        /// <returns></returns>
        private bool Scale_DischargeStart(string ScaleType)
        {
            // This is a test-and-set on each scale's isDischarge flag. For "1", the first call
            // sets the flag and returns true, and a second call before something clears it returns
            // false. An unknown ScaleType returns false and changes nothing.
            bool flag = false;
            switch (ScaleType)
            {
                case "1":
                    if (!RealTimeValue.HostRealTimeValue.isDischarge)
                    {
                        RealTimeValue.HostRealTimeValue.isDischarge = true;
                        flag = true;
                    }
                    break;
                case "2":
                    if (!RealTimeValue.DeputyRealTimeValue.isDischarge)
                    {
                        RealTimeValue.DeputyRealTimeValue.isDischarge = true;
                        flag = true;
                    }
                    break;
                case "3":
                    if (!RealTimeValue.LiquidRealTimeValue.isDischarge)
                    {
                        RealTimeValue.LiquidRealTimeValue.isDischarge = true;
                        flag = true;
                    }
                    break;
            }
            return flag;
        }
        #endregion
    }
}
