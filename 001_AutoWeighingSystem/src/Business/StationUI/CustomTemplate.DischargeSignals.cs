/*
 * Drives the discharge and discharge-ready output points for two sides, A and B, and keeps
 * metering and discharge flags for three scale types. Each ON/OFF method finds its output's IO
 * address in the device service's "OtherParameter" group and writes 1 or 0 through the matching Fp
 * object cast to FatekProtocolYH. It then blocks for up to about 5 seconds, polling a flag that
 * the matching WriteSeriesDataComplete handler sets, and if the flag stays false it queues the
 * same method again on a BackgroundWorker. The A and B discharge ON methods compare a snapshot of
 * aDischargeRequest or bDischargeRequest, so a later OFF call stops their retries. Completion
 * handlers also switch indicators in SystemClass.RealTimeValue.lightsNotify, and the handshake and
 * Scale_ methods start handshake objects or set isSuction and isDischarge per scale type.
 */
using AutoWeighingSystem.Business.Common;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : Control
    {
        // Incremented by ADischargeOFF so that a pending ON retry does not write the output again.
        private volatile int aDischargeRequest;
        // Incremented by BDischargeOFF in the same way.
        private volatile int bDischargeRequest;

        #region 动作前置讯号
        /// <summary>
        /// Sets side A's discharge output to 1 and waits for the write to be confirmed. It queues
        /// itself again until the write is confirmed or ADischargeOFF changes aDischargeRequest.
        /// Each attempt blocks the calling thread for up to about 5 seconds.
        /// </summary>
        private void ADischargeON()
        {
            try
            {
                // Snapshot of the request counter, taken before the write and compared after the
                // wait and again inside the retry worker. Example: the snapshot is 3,
                // ADischargeOFF runs during the wait and raises the counter to 4, and since 3 != 4
                // no retry is queued.
                int request = aDischargeRequest;
                // Cleared before writing so that a confirmation left from an earlier call cannot
                // end this poll early. FpADischargeON_WriteSeriesDataComplete sets it back to
                // true.
                isADischargeON = false;
                // If the OtherParameter group or the DischargeA device is missing, FirstOrDefault
                // yields null and the next member access throws. The catch below logs that, and no
                // retry is scheduled.
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeA").FirstOrDefault();
                ((FatekProtocolYH)FpADischargeON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "1" });

                // Polls the confirmation flag every 100 ms. i runs from 0 to 49, so there are at
                // most 50 checks and 50 sleeps, about 5000 ms in all, and the loop breaks as soon
                // as the flag is true.
                Action action = () => {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isADischargeON)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                // Wait right after Start makes the poll synchronous, so the retry check below runs
                // only after the flag is seen or the 5 second budget is used up.
                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // Without a confirmation, the same write is sent again from a BackgroundWorker and
                // this call returns. Each retry repeats the 5 second wait, so retries continue
                // until the controller confirms, ADischargeOFF is called, or an exception is logged.
                if (!isADischargeON && request == aDischargeRequest)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        // The counter is checked again on the worker thread because ADischargeOFF
                        // may run between queuing and execution; if it changed, the worker ends
                        // without writing. Each retry runs the whole method, including its 5
                        // second wait, on that worker's thread.
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            if (request == aDischargeRequest)
                            {
                                ADischargeON();
                            }
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, the write or the wait are only logged. An attempt
                // that throws schedules no further retry.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Completion for the A discharge ON write. It turns on the ADischarge indicator and sets
        /// isADischargeON, which ends the poll in ADischargeON and stops it from queuing a retry.
        /// It then writes one readme log entry.
        /// </summary>
        private void FpADischargeON_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.ADischarge = true;

            isADischargeON = true;

            // A new ArrayList replaces the shared arrLog field on every call, overwriting whatever
            // another handler stored there last.
            arrLog = new ArrayList();
            arrLog.Add("A排料中");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
        }
        /// <summary>
        /// Counterpart of ADischargeON that writes 0 to the same DischargeA address. Its retry is
        /// not tied to a request counter, so it repeats until isADischargeOFF becomes true or an
        /// attempt throws, even if ADischargeON is called in the meantime.
        /// </summary>
        private void ADischargeOFF()
        {
            try
            {
                // Incrementing first invalidates the snapshot held by any running or queued
                // ADischargeON, so those attempts stop after their current wait instead of writing
                // 1 again.
                aDischargeRequest++;
                // Cleared before the write so that only the confirmation of this write ends the
                // wait.
                isADischargeOFF = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeA").FirstOrDefault();
                ((FatekProtocolYH)FpADischargeOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "0" });

                // Same poll as the ON path, 50 checks at 100 ms apart, this time watching
                // isADischargeOFF.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isADischargeOFF)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // There is no counter check here, so an unconfirmed OFF always queues another full
                // attempt, and that attempt increments aDischargeRequest again.
                if (!isADischargeOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            ADischargeOFF();
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Completion for the A discharge OFF write. It turns the ADischarge indicator off, sets
        /// isADischargeOFF to end the wait in ADischargeOFF, and logs the end of A discharge.
        /// </summary>
        private void FpADischargeOFF_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.ADischarge = false;

            isADischargeOFF = true;

            arrLog = new ArrayList();
            arrLog.Add("A排料结束");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
        }

        /// <summary>
        /// Side B version of ADischargeON. It targets the DischargeB device and is guarded by
        /// bDischargeRequest in the same way.
        /// </summary>
        private void BDischargeON()
        {
            try
            {
                // BDischargeOFF increments bDischargeRequest, so a change here after the wait
                // means an OFF has been requested since this attempt began.
                int request = bDischargeRequest;
                isBDischargeON = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeB").FirstOrDefault();
                ((FatekProtocolYH)FpBDischargeON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "1" });

                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBDischargeON)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // A retry is queued only when the write is still unconfirmed and no BDischargeOFF
                // has run since the snapshot was taken. Otherwise the method returns.
                if (!isBDischargeON && request == bDischargeRequest)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            // Checked again on the worker thread, so a BDischargeOFF that arrives
                            // after queuing cancels this attempt before it writes.
                            if (request == bDischargeRequest)
                            {
                                BDischargeON();
                            }
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Unlike the A handler, this one writes no readme log. It only turns on the BDischarge
        /// indicator and releases the wait in BDischargeON.
        /// </summary>
        private void FpBDischargeON_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.BDischarge = true;

            isBDischargeON = true;
        }
        /// <summary>
        /// Writes 0 to DischargeB and repeats, with no counter check, until isBDischargeOFF is set
        /// or an attempt throws.
        /// </summary>
        private void BDischargeOFF()
        {
            try
            {
                // Invalidates the snapshot of any pending BDischargeON, so it writes no further 1.
                bDischargeRequest++;
                isBDischargeOFF = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeB").FirstOrDefault();
                ((FatekProtocolYH)FpBDischargeOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "0" });

                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBDischargeOFF)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // An unconfirmed OFF always queues another full attempt, including its own 5
                // second wait and counter increment.
                if (!isBDischargeOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            BDischargeOFF();
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Turns off the BDischarge indicator and sets isBDischargeOFF, which ends the poll in
        /// BDischargeOFF. No log entry is written.
        /// </summary>
        private void FpBDischargeOFF_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.BDischarge = false;

            isBDischargeOFF = true;
        }

        /// <summary>
        /// Writes 1 to the DischargeAReady output with the same write, poll and retry steps. No
        /// request counter is used, so ADischargeReadyOFF does not stop these retries; they
        /// continue until isDischargeReadyON is set or an attempt throws.
        /// </summary>
        private void ADischargeReadyON()
        {
            try
            {
                // Cleared before the write so that only this write's completion ends the wait.
                isDischargeReadyON = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeAReady").FirstOrDefault();
                ((FatekProtocolYH)FpDischargeReadyON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "1" });

                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeReadyON)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // An unconfirmed attempt queues another full attempt on a BackgroundWorker.
                // Nothing else in this class cancels it.
                if (!isDischargeReadyON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            ADischargeReadyON();
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Completion for the A ready ON write. It turns on the ADischargeReady indicator, sets
        /// isDischargeReadyON to end the wait, and logs that A is in the ready state.
        /// </summary>
        private void FpDischargeReadyON_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.ADischargeReady = true;

            isDischargeReadyON = true;

            arrLog = new ArrayList();
            arrLog.Add("A备妥中");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
        }
        /// <summary>
        /// Writes 0 to DischargeAReady and retries until isDischargeReadyOFF is set or an attempt
        /// throws.
        /// </summary>
        private void ADischargeReadyOFF()
        {
            try
            {
                isDischargeReadyOFF = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeAReady").FirstOrDefault();
                ((FatekProtocolYH)FpDischargeReadyOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "0" });

                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeReadyOFF)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // An unconfirmed OFF queues another full attempt, with its own 5 second wait.
                if (!isDischargeReadyOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            ADischargeReadyOFF();
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Turns off the ADischargeReady indicator, sets isDischargeReadyOFF to end the wait, and
        /// logs the end of the A ready state.
        /// </summary>
        private void FpDischargeReadyOFF_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.ADischargeReady = false;

            isDischargeReadyOFF = true;

            arrLog = new ArrayList();
            arrLog.Add("A备妥结束");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
        }

        /// <summary>
        /// Side B ready ON. It writes 1 to DischargeBReady and waits on isDischargeBReadyON, with
        /// no request counter guarding the retry.
        /// </summary>
        private void BDischargeReadyON()
        {
            try
            {
                isDischargeBReadyON = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeBReady").FirstOrDefault();
                ((FatekProtocolYH)FpDischargeBReadyON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "1" });

                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeBReadyON)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // Unconfirmed, so the whole method runs again on a worker thread.
                if (!isDischargeBReadyON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            BDischargeReadyON();
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Turns on the BDischargeReady indicator and releases the wait in BDischargeBReadyON. No
        /// log entry is written.
        /// </summary>
        private void FpDischargeBReadyON_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.BDischargeReady = true;

            isDischargeBReadyON = true;
        }
        /// <summary>
        /// Side B ready OFF. It writes 0 to DischargeBReady and retries until isDischargeBReadyOFF
        /// is set.
        /// </summary>
        private void BDischargeReadyOFF()
        {
            try
            {
                isDischargeBReadyOFF = false;
                Device deviceOut = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeBReady").FirstOrDefault();
                ((FatekProtocolYH)FpDischargeBReadyOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteSingleTransform, deviceOut.IO_Address, new string[1] { "0" });

                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeBReadyOFF)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(100);
                    }
                };

                using (var task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

                // Retries unconditionally while unconfirmed, like the other ready and OFF paths.
                if (!isDischargeBReadyOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler wcompleteHandler = null;
                    using (var bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        {
                            BDischargeReadyOFF();
                        };
                        bw.RunWorkerCompleted += wcompleteHandler;
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Turns off the BDischargeReady indicator and sets isDischargeBReadyOFF, which ends the
        /// poll in BDischargeReadyOFF.
        /// </summary>
        private void FpDischargeBReadyOFF_WriteSeriesDataComplete(Object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.BDischargeReady = false;

            isDischargeBReadyOFF = true;
        }
        #endregion

        #region 动作後置讯号
        /// <summary>
        /// 执行PointI请求交握(本地排料完成交握讯号)
        /// </summary>
        protected virtual void ON_DischargeCompleteRun()
        {
            try
            {
                // A null handshake object makes the call a silent no-op with no log entry. The
                // start is logged before DeviceAction, so it is recorded even if DeviceAction then
                // throws into the catch.
                if ((H_DischargeComplete != null))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("本地排料完成交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
                    // The paired H_DischargeComplete_DeviceActionComplete handler only writes a
                    // log line and changes no state.
                    H_DischargeComplete.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Logs that the local handshake has finished. ActionEventArgs is not read.
        /// </summary>
        private void H_DischargeComplete_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }

        /// <summary>
        /// 执行PointI请求交握(远端排料完成交握讯号)
        /// </summary>
        protected virtual void ON_RemoteDischargeCompleteRun()
        {
            try
            {
                // Same guard as the local handshake: if no remote handshake object exists, nothing
                // runs and nothing is logged.
                if ((H_RemoteDischargeComplete != null))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("远端排料完成交握讯号启动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
                    // The paired H_RemoteDischargeComplete_DeviceActionComplete handler only logs
                    // completion.
                    H_RemoteDischargeComplete.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        /// <summary>
        /// Logs that the remote handshake has finished. The argument is ignored.
        /// </summary>
        private void H_RemoteDischargeComplete_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("远端排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutoWeighingReadme);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.AutoWeighing);
            }
        }
        #endregion
        /// <summary>
        /// 计量开始
        /// </summary>
        private bool Scale_MeteringStart(string ScaleType)//整包秤之开始计量
        {
            // A ScaleType other than "1", "2" or "3" matches no case, so no isSuction flag
            // changes. ON_ScaleMeteringFlag(true) still runs in that case.
            switch (ScaleType)
            {
                case "1"://主秤
                    {
                        SystemClass.RealTimeValue.HostRealTimeValue.isSuction = true;
                    }
                    break;

                case "2"://副秤
                    {
                        SystemClass.RealTimeValue.DeputyRealTimeValue.isSuction = true;
                    }
                    break;

                case "3"://液添
                    {
                        SystemClass.RealTimeValue.LiquidRealTimeValue.isSuction = true;
                    }
                    break;
            }

            ON_ScaleMeteringFlag(true);
            // Always returns true, so callers cannot detect an unknown ScaleType from the result.
            return true;
        }

        /// <summary>
        /// 计量完成
        /// </summary>
        private bool Scale_MeteringComplete(string ScaleType)//整包秤之完成计量
        {
            // Uses the same mapping as Scale_MeteringStart ("1" main, "2" deputy, "3" liquid) to
            // clear isSuction. Any other value changes nothing here.
            switch (ScaleType)
            {
                case "1":
                    {
                        SystemClass.RealTimeValue.HostRealTimeValue.isSuction = false;
                    }
                    break;

                case "2":
                    {
                        SystemClass.RealTimeValue.DeputyRealTimeValue.isSuction = false;
                    }
                    break;

                case "3":
                    {
                        SystemClass.RealTimeValue.LiquidRealTimeValue.isSuction = false;
                    }
                    break;
            }

            // The metering flag is turned off before ON_ScaleMeteringComplete is called with the
            // same ScaleType. Both calls run even for an unrecognized ScaleType.
            ON_ScaleMeteringFlag(false);//关闭计量中旗标
            ON_ScaleMeteringComplete(ScaleType);
            // Always true, like Scale_MeteringStart.
            return true;
        }

        /// <summary>
        /// 排料开始
        /// </summary>
        private bool Scale_DischargeStart(string ScaleType)//整包秤排料开始
        {
            // Works as a test-and-set per scale and returns true only when isDischarge was false
            // and is now set. Example: for ScaleType "2" with DeputyRealTimeValue.isDischarge
            // false, it sets the flag and returns true; a repeat call before the flag is cleared
            // returns false.
            switch (ScaleType)
            {
                case "1"://主秤
                    {
                        // Reading and setting the flag are separate statements, so the result
                        // depends on no other caller setting isDischarge between them.
                        if (!SystemClass.RealTimeValue.HostRealTimeValue.isDischarge)
                        {
                            SystemClass.RealTimeValue.HostRealTimeValue.isDischarge = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                case "2"://副秤
                    {
                        if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isDischarge)
                        {
                            SystemClass.RealTimeValue.DeputyRealTimeValue.isDischarge = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                case "3"://液添
                    {
                        if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isDischarge)
                        {
                            SystemClass.RealTimeValue.LiquidRealTimeValue.isDischarge = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
            }

            // Reached only for a ScaleType other than "1", "2" or "3". No flag changes, and the
            // caller gets false just as when a discharge is already running.
            return false;
        }
    }
}
