/*
 * Drives handshake outputs on a controller reached through deviceService. Each ON/OFF method looks
 * up one device address by group name and title, writes "1" or "0" through its own Fp writer, then
 * blocks for up to about five seconds, polling a flag that the matching WriteSeriesDataComplete
 * handler sets. If the flag stays false, a BackgroundWorker reruns the same method, so the write
 * repeats until it is acknowledged. The CallB pair is chained: the ON acknowledgement asks H_CallB
 * for a request-off reply, and the completion of that reply triggers Call_BOFF. The metering
 * handlers also update RealTimeValue.lightsNotify, and the A ones write a log entry.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Model.Business;
using DeviceService;
using DeviceService.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common;
using AutoWeighingSystem.Business.Bills;
using AutoWeighingSystem.Business.Bills.Interface;
using System.Windows.Threading;
using AutoWeighingSystem.Common.TimerSynchronization;
using Common.UserManager;
using WeighingTypeOut;

namespace AutoWeighingSystem.Business.StationUI
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// 发送主机呼叫B机的信号，打开
        /// </summary>
        private void Call_BON()
        {
            try
            {
                // The flag is cleared before the write so that an acknowledgement left over from
                // an earlier round cannot end this round's wait at once. Only
                // FpCall_BON_WriteSeriesDataComplete sets it back to true.
                isCall_BON = false;
                // Takes the first group named "CallB" and the first device in it titled "Receive".
                // If either is missing, the chained call throws, the catch below logs it, and no
                // write or retry takes place.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "CallB").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                // Writes the two values "1","1" at the device's IO_Address on the controller given
                // by IP, Port and StationNo. The outcome is reported through the completion
                // handler that sets isCall_BON, not through a return value.
                FpCall_BON.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "1", "1" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    // Polls every 100 ms. The index i runs from 0 to 49, and i = 50 stops the loop
                    // because 50 × 100 = 5000 is not below 5000. That makes 50 sleeps, roughly
                    // five seconds plus scheduling delay.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        // Ends the wait as soon as the acknowledgement flag is seen, so a fast
                        // reply adds at most about 100 ms of delay.
                        if (isCall_BON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                // Wait holds the calling thread until the poll finishes, so Call_BON itself does
                // not return for up to about five seconds. Whatever thread calls it is occupied
                // for that time.
                t.Wait();
                // The task has already completed by this point, which is the state in which
                // Dispose is allowed.
                t.Dispose();

                //如果到这步，说明信号没有接收到，重发
                if (!isCall_BON)
                {
                    // No acknowledgement arrived within the window. A new BackgroundWorker reruns
                    // Call_BON on a pool thread, which clears the flag, writes again and waits
                    // again. Retries continue in five-second rounds with no count limit until one
                    // round is acknowledged or an exception is thrown.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        Call_BON();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    // RunWorkerAsync returns at once, so this call ends while the retry runs on
                    // its own thread. Each round is a fresh worker, not a deeper call stack.
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed lookup or a failed write, is logged as a
                // hardware error. Nothing here schedules another attempt, so the exception also
                // ends the retry chain.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }
        /// <summary>
        /// 接收到主机呼叫B机的信息（Receive _Data）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpCall_BON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // The flag is set first so that the polling loop in Call_BON can finish before the
            // follow-up steps below run.
            isCall_BON = true;
            ON_CallB();
            // This is the next step of the CallB chain. After ON_CallB, H_CallB is asked for its
            // request-off reply, and H_CallB_RequestActionComplete then sends the OFF write
            // through Call_BOFF.
            H_CallB_Request();
        }
        /// <summary>
        /// 主机呼叫B机完成后，要B机反馈回复Request为关的信息
        /// </summary>
        private void H_CallB_Request()
        {
            // When H_CallB is null, no request is made. In that case this path does not lead to
            // H_CallB_RequestActionComplete, and Call_BOFF is not sent from here.
            if (H_CallB != null)
            {
                H_CallB.GetRequestOFF();
            }
        }
        /// <summary>
        /// 接受到B机反馈的Request为关的信息
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_CallB_RequestActionComplete(object ActionEventArgs)
        {
            //断开B机的连接
            Call_BOFF();
        }
        /// <summary>
        /// 发送主机呼叫B机的信号，关闭
        /// </summary>
        private void Call_BOFF()
        {
            try
            {
                // Uses its own flag and its own writer, FpCall_BOFF, so the acknowledgement of the
                // earlier ON write cannot satisfy this OFF wait.
                isCall_BOFF = false;
                // Uses the same "CallB"/"Receive" lookup as Call_BON, so the OFF write goes to the
                // same address that the ON write set.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "CallB").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                // Writes "0","0" to reset both values that Call_BON wrote as "1","1".
                FpCall_BOFF.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "0", "0" }
                   );
                //等待信号指定时间
                Task t = new Task(() =>
                {
                    // The same 50 × 100 ms poll as Call_BON, about five seconds in total.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isCall_BOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                //如果到这步，说明信号没有接收到，重发
                if (!isCall_BOFF)
                {
                    // An unacknowledged OFF write is retried the same way as the ON write, with
                    // one new worker per five-second round and no retry limit.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        Call_BOFF();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged, and it stops further OFF retries.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }

        /// <summary>
        /// 接收到主机呼叫B机关闭的信息（Receive _Data）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpCall_BOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Only releases the Call_BOFF wait. Unlike the ON handler, it calls no further step,
            // so the CallB sequence ends here.
            isCall_BOFF = true;           
        }
        /// <summary>
        /// A地方开始
        /// </summary>
        private void ACallON()
        {
            try
            {
                isACallON = false;
                // Looks up the "CallingA" device in the "OtherParameter" group. The A and B call
                // and metering methods below all read this group, each with a different title.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingA").FirstOrDefault();
                // A single value "1" is written here, unlike the two-value write used for CallB.
                FpACallON.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "1" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    // Waits up to about five seconds, as 50 polls of 100 ms, for
                    // FpACallON_WriteSeriesDataComplete to set isACallON.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isACallON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                //如果到这步，说明信号没有接收到，重发
                if (!isACallON)
                {
                    // When unacknowledged, ACallON is rerun on a new worker thread, which resends
                    // "1" and waits another round.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        ACallON();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }

        /// <summary>
        /// A地方开始Response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpACallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Only the flag is set. No light state and no log entry change for the A call signal.
            isACallON = true;           
        }
        /// <summary>
        /// A地方结束
        /// </summary>
        private void ACallOFF()
        {
            try
            {
                // Cleared before "0" is written, so the wait ends only on this OFF write's own
                // acknowledgement.
                isACallOFF = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingA").FirstOrDefault();
                // Writes "0" to the same CallingA address that ACallON set to "1".
                FpACallOFF.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "0" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isACallOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                //如果到这步，说明信号没有接收到，重发
                if (!isACallOFF)
                {
                    // Retries ACallOFF in the same unlimited five-second rounds as the ON side.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        ACallOFF();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }

        /// <summary>
        /// A地方结束Response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpACallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Releases the ACallOFF wait and does nothing else.
            isACallOFF = true;
        }


        /// <summary>
        /// B地方开始
        /// </summary>
        private void BCallON()
        {
            try
            {
                isBCallON = false;
                // Uses the same group as the A call but the "CallingB" title, so the A and B call
                // signals have separate addresses, writers and flags.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingB").FirstOrDefault();
                FpBCallON.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "1" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    // The same five-second wait, here for isBCallON.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBCallON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                //如果到这步，说明信号没有接收到，重发
                if (!isBCallON)
                {
                    // Reruns BCallON on a worker until one round sees its acknowledgement.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        BCallON();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }

        /// <summary>
        /// B地方开始Response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBCallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Releases the BCallON wait. No other state changes.
            isBCallON = true;
        }
        /// <summary>
        /// B地方结束
        /// </summary>
        private void BCallOFF()
        {
            try
            {
                isBCallOFF = false;
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingB").FirstOrDefault();
                // Writes "0" to the CallingB address, undoing BCallON.
                FpBCallOFF.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "0" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBCallOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                //如果到这步，说明信号没有接收到，重发
                if (!isBCallOFF)
                {
                    // An unacknowledged write is retried by rerunning BCallOFF on a new worker.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        BCallOFF();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }

        /// <summary>
        /// B地方结束Response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBCallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Releases the BCallOFF wait only.
            isBCallOFF = true;
        }

        /// <summary>
        /// A地方计量
        /// </summary>
        private void AMeteringON()
        {
            try
            {
                isAMeteringON = false;
                // Looks up the "MeteringA" device in "OtherParameter". AMeteringON writes "1"
                // here, and AMeteringOFF later writes "0" to the same address.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringA").FirstOrDefault();
                FpAMeteringON.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "1" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    // Polls for up to about five seconds for isAMeteringON, which is set by the
                    // handler that also turns the A metering light state on.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isAMeteringON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                //如果到这步，说明信号没有接收到，重发
                if (!isAMeteringON)
                {
                    // An unacknowledged write is retried by rerunning AMeteringON on a new worker.
                    // The light state and the log stay unchanged until a round is acknowledged.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        AMeteringON();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }
        /// <summary>
        /// A地方计量启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpAMeteringON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // The A metering light state is set only when the write is acknowledged, not when
            // AMeteringON sends it. A write that never completes therefore leaves the light state
            // as it was.
            RealTimeValue.lightsNotify.AMetering = true;

            // Setting the flag after the light update means the waiting AMeteringON loop can only
            // see success once the light state is already true.
            isAMeteringON = true;
            // arrLog is a shared field that is replaced with a new list on each change, so this
            // message is not appended to an earlier one.
            arrLog = new ArrayList();
            arrLog.Add("A计量中");
            // Records the start of A metering under the A meter light-change log type.
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.LightsChange_AMeter);
        }
        /// <summary>
        /// A地方计量结束
        /// </summary>
        private void AMeteringOFF()
        {
            try
            {
                isAMeteringOFF = false;
                // Uses the same MeteringA address as AMeteringON, so this write clears what that
                // one set.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringA").FirstOrDefault();
                FpAMeteringOFF.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "0" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isAMeteringOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                //如果到这步，说明信号没有接收到，重发
                if (!isAMeteringOFF)
                {
                    // Retries AMeteringOFF until acknowledged. Until then, the light state still
                    // shows A metering as active.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        AMeteringOFF();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }
        /// <summary>
        /// A地方计量结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpAMeteringOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // The A metering light state is cleared only after the OFF write is acknowledged,
            // mirroring the ON handler.
            RealTimeValue.lightsNotify.AMetering = false;

            isAMeteringOFF = true;
            arrLog = new ArrayList();
            // Logs the end of A metering under the same log type as its start, so both changes
            // appear in one log.
            arrLog.Add("A计量结束");
            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.LightsChange_AMeter);
        }
        /// <summary>
        /// B地方计量
        /// </summary>
        private void BMeteringON()
        {
            try
            {
                isBMeteringON = false;
                // Looks up the "MeteringB" device. B metering works like A metering, except that
                // its handlers write no log entry.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringB").FirstOrDefault();
                FpBMeteringON.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "1" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBMeteringON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();

                //如果到这步，说明信号没有接收到，重发
                if (!isBMeteringON)
                {
                    // An unacknowledged write is retried by rerunning BMeteringON on a new worker
                    // in five-second rounds.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        BMeteringON();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }
        /// <summary>
        /// B地方计量启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBMeteringON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Sets the B metering light state when the write is acknowledged. Unlike the A
            // handler, no log entry is written.
            RealTimeValue.lightsNotify.BMetering = true;            
            isBMeteringON = true;
        }
        /// <summary>
        /// B地方计量结束
        /// </summary>
        private void BMeteringOFF()
        {
            try
            {
                isBMeteringOFF = false;
                // Uses the same MeteringB address as BMeteringON, and "0" is written to it.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringB").FirstOrDefault();
                FpBMeteringOFF.WriteSeriesData(
                   deviceService.IP,
                   deviceService.Port,
                   deviceService.StationNo,
                   DeviceService.CommandCode.写入单一字符串,
                   device.IO_Address,
                   new string[] { "0" }
                   );

                //等待信号指定时间
                Task t = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBMeteringOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                //如果到这步，说明信号没有接收到，重发
                if (!isBMeteringOFF)
                {
                    // Retries BMeteringOFF until acknowledged. The B light state stays on until
                    // then.
                    BackgroundWorker b = new BackgroundWorker();
                    b.DoWork += (object send, DoWorkEventArgs args) =>
                    {
                        BMeteringOFF();
                    };
                    b.RunWorkerCompleted += (object sendObject, RunWorkerCompletedEventArgs arg) =>
                    {
                    };
                    b.RunWorkerAsync();
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.HardwareRead);
            }
        }
        /// <summary>
        /// B地方计量结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBMeteringOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Clears the B metering light state, then releases the BMeteringOFF wait.
            RealTimeValue.lightsNotify.BMetering = false;          
            isBMeteringOFF = true;
        }
    }
}
