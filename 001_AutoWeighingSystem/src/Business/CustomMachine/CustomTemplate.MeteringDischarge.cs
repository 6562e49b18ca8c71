/*
 * Drives the A and B calling, metering and discharge outputs by forcing single I/O points on or
 * off and confirming each write before going on. Each command method clears its confirmation flag,
 * finds a device by title in the "OtherParameter" group, and asks the field named after the
 * action, cast to FatekProtocolYH, to ForcedSET "1" or "0" at that device's IO_Address. It then
 * polls the flag for about five seconds. The corresponding WriteSeriesDataComplete handler here
 * sets that flag, updates the lamp state in SystemClass.RealTimeValue.lightsNotify and, for side
 * A, writes a line to the stock detail log. An unconfirmed write is repeated by calling the same
 * method again on a BackgroundWorker, and the discharge ON paths stop repeating once the matching
 * OFF method has bumped a request counter.
 */
using AutoWeighingSystem.Business.Common;
using Common;
using DeviceService;
using DeviceService.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        // Incremented by ADischargeOFF so that a pending ON retry does not write the output again.
        private volatile int aDischargeRequest;
        // Incremented by BDischargeOFF in the same way.
        private volatile int bDischargeRequest;

        #region 界面按钮事件
        /// <summary>
        /// B呼叫
        /// </summary>
        private void BCallOFF()
        {
            // Any exception is caught and logged below, and that attempt then ends without
            // scheduling a retry. This includes the NullReferenceException raised when
            // FirstOrDefault finds no "OtherParameter" group or no "CallingB" device.
            try
            {
                // The flag is cleared before the write, not after it, so a fast confirmation for
                // this write cannot be wiped out, and a confirmation left from an earlier call
                // cannot end the wait below early.
                isBCallOFF = false;

                // Takes the first group named "OtherParameter" and the first device in it titled
                // "CallingB"; any later entries with the same names are ignored.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingB").FirstOrDefault();

                ((FatekProtocolYH)FpBCallOFF).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "0" });
                // The loop runs for i = 0 to 49 and checks the flag before each 100 ms sleep. It
                // ends as soon as FpBCallOFF_WriteSeriesDataComplete has set the flag, or after 50
                // sleeps, about 5000 ms.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBCallOFF)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                // The task is started and then waited on at once, so the calling thread is held
                // for the whole poll just as if the loop ran inline.
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // With no confirmation in time, the whole method runs again on a BackgroundWorker
                // thread: it clears the flag, writes "0" again and waits again. An output that
                // never confirms is therefore retried roughly every five seconds with no limit,
                // while this call returns right after starting the worker.
                if (!isBCallOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        // The retry is a fresh call of BCallOFF, not a loop here, so each attempt
                        // does its own device lookup and has its own exception handling.
                        worker.DoWork += (send, args) => { BCallOFF(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    // The write was confirmed, so no retry is needed.
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        /// <summary>
        /// Releases the wait in BCallOFF and nothing else: there is no lamp or log update for the B
        /// call, and pointValue is not read.
        /// </summary>
        private void FpBCallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isBCallOFF = true;
        }

        /// <summary>
        /// A计量
        /// </summary>
        private void AMeteringON()
        {
            // As in BCallOFF, a missing group or "MeteringA" device throws inside this try, is
            // logged, and ends the attempt without a retry.
            try
            {
                // Cleared before the write so that only a confirmation arriving after this point
                // ends the wait.
                isAMeteringON = false;

                // "MeteringA" is the same point AMeteringOFF writes; the two methods differ only
                // in the value forced, "1" here and "0" there.
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringA").FirstOrDefault();

                ((FatekProtocolYH)FpAMeteringON).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "1" });
                // Same 50 × 100 ms poll, ended early by FpAMeteringON_WriteSeriesDataComplete.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isAMeteringON)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // No request counter guards this retry, so it repeats until a write of "1" is
                // confirmed, whatever AMeteringOFF does in the meantime.
                if (!isAMeteringON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) => { AMeteringON(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        /// <summary>
        /// Confirmation of A metering on: it lights the A metering lamp, releases the wait, and
        /// logs "A计量中" to the stock detail log. arrLogLines is a shared field and is replaced here, not
        /// appended to.
        /// </summary>
        private void FpAMeteringON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // The lamp is set before the flag, so by the time the waiting AMeteringON sees the
            // confirmation, the lamp state already reads true.
            SystemClass.RealTimeValue.lightsNotify.AMetering = true;
            isAMeteringON = true;
            arrLogLines = new ArrayList();
            arrLogLines.Add("A计量中");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.StockDetailLog);
        }

        /// <summary>
        /// Forces "0" on the "MeteringA" point using the same steps as AMeteringON: clear, write,
        /// five-second poll, then unlimited background retry.
        /// FpAMeteringOFF_WriteSeriesDataComplete confirms it.
        /// </summary>
        private void AMeteringOFF()
        {
            try
            {
                // isAMeteringOFF is kept apart from isAMeteringON, so an ON confirmation never
                // ends this OFF wait, and the reverse holds too.
                isAMeteringOFF = false;

                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringA").FirstOrDefault();

                ((FatekProtocolYH)FpAMeteringOFF).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "0" });
                // Polls up to about 5000 ms for the OFF confirmation.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isAMeteringOFF)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // Repeats the OFF write on a worker thread until it is confirmed; no counter stops
                // it.
                if (!isAMeteringOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) => { AMeteringOFF(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        /// <summary>
        /// Turns the A metering lamp off, releases the AMeteringOFF wait and logs "A计量结束"; like the
        /// ON handler, it replaces arrLogLines with a new one-line list.
        /// </summary>
        private void FpAMeteringOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.AMetering = false;
            isAMeteringOFF = true;
            arrLogLines = new ArrayList();
            arrLogLines.Add("A计量结束");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.StockDetailLog);
        }

        /// <summary>
        /// B计量
        /// </summary>
        private void BMeteringON()
        {
            // A missing "OtherParameter" group or "MeteringB" device is logged in the catch, and
            // no retry follows.
            try
            {
                // Reset before the write so that only this write's confirmation counts.
                isBMeteringON = false;

                // "MeteringB" is shared with BMeteringOFF, which forces "0" where this forces "1".
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringB").FirstOrDefault();

                ((FatekProtocolYH)FpBMeteringON).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "1" });
                // Up to 50 checks, 100 ms apart, for FpBMeteringON_WriteSeriesDataComplete to set
                // the flag.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBMeteringON)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // Unlimited background retry of the "1" write, with no counter guard.
                if (!isBMeteringON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) => { BMeteringON(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        /// <summary>
        /// Unlike the A side, only the lamp state and the flag are updated; nothing is written to
        /// the stock detail log.
        /// </summary>
        private void FpBMeteringON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.BMetering = true;
            isBMeteringON = true;
        }

        /// <summary>
        /// Forces "0" on "MeteringB" and confirms it the same way;
        /// FpBMeteringOFF_WriteSeriesDataComplete ends the wait.
        /// </summary>
        private void BMeteringOFF()
        {
            try
            {
                isBMeteringOFF = false;

                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringB").FirstOrDefault();

                ((FatekProtocolYH)FpBMeteringOFF).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "0" });
                // Same five-second poll, here on isBMeteringOFF.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBMeteringOFF)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // Repeats the whole OFF call on a worker thread until the write is confirmed.
                if (!isBMeteringOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) => { BMeteringOFF(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        /// <summary>
        /// Lamp off and wait released; no log line is written for side B.
        /// </summary>
        private void FpBMeteringOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            SystemClass.RealTimeValue.lightsNotify.BMetering = false;
            isBMeteringOFF = true;
        }

        /// <summary>
        /// A排料
        /// </summary>
        private void ADischargeON()
        {
            try
            {
                // Takes a snapshot of the counter before the write. For example, if this call
                // reads 3 and ADischargeOFF runs during the wait, the counter becomes 4, the check
                // 3 == 4 below fails, and no retry starts.
                int request = aDischargeRequest;
                // Cleared before the write so that only this write's confirmation ends the poll.
                isADischargeON = false;

                // "DischargeA" is the point ADischargeOFF forces back to "0".
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeA").FirstOrDefault();

                ((FatekProtocolYH)FpADischargeON).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "1" });
                // Polls isADischargeON for up to about five seconds.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isADischargeON)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // Background retry with no attempt limit, the same as for metering, until
                // ADischargeOFF is called.
                if (!isADischargeON && request == aDischargeRequest)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        // The counter is checked again when DoWork actually runs, because
                        // ADischargeOFF may be called between RunWorkerAsync and the worker
                        // starting. The retry call then takes a new snapshot, which equals the old
                        // value when nothing has changed.
                        worker.DoWork += (send, args) => { if (request == aDischargeRequest) { ADischargeON(); } };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    // Reached either when the write was confirmed or when ADischargeOFF has been
                    // called since the snapshot; both cases end the ON attempt here.
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        private void FpADischargeON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Lamp first, then the flag, then the log line "A排料中", with arrLogLines replaced by a
            // new list.
            SystemClass.RealTimeValue.lightsNotify.ADischarge = true;
            isADischargeON = true;
            arrLogLines = new ArrayList();
            arrLogLines.Add("A排料中");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.StockDetailLog);
        }

        /// <summary>
        /// Forces "0" on "DischargeA" and confirms it through
        /// FpADischargeOFF_WriteSeriesDataComplete, using the same poll and unlimited retry as the
        /// other methods.
        /// </summary>
        private void ADischargeOFF()
        {
            try
            {
                // Done first, before the write and the wait, so an ON retry checking the counter
                // during this call's five-second wait already sees the change. Each OFF retry
                // increments it again, which is harmless because ON only compares its snapshot for
                // equality.
                aDischargeRequest++;
                // Reset before the write so that a confirmation of an earlier OFF cannot end this
                // wait.
                isADischargeOFF = false;

                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeA").FirstOrDefault();

                ((FatekProtocolYH)FpADischargeOFF).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "0" });
                // Polls isADischargeOFF for up to about 5000 ms.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isADischargeOFF)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // This retry has no counter check, so the OFF write repeats until it is confirmed.
                if (!isADischargeOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) => { ADischargeOFF(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        private void FpADischargeOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Turns the A discharge lamp off before releasing the wait, then logs "A排料结束" through
            // a freshly replaced arrLogLines.
            SystemClass.RealTimeValue.lightsNotify.ADischarge = false;
            isADischargeOFF = true;
            arrLogLines = new ArrayList();
            arrLogLines.Add("A排料结束");
            Log.GetIns().WriteReadmeLog(arrLogLines, Log.LogType.StockDetailLog);
        }

        /// <summary>
        /// B排料
        /// </summary>
        private void BDischargeON()
        {
            try
            {
                // Counter snapshot, compared after the wait and again in the worker, as in
                // ADischargeON; BDischargeOFF increments it.
                int request = bDischargeRequest;
                // Reset before the write so that only this write's confirmation counts.
                isBDischargeON = false;

                // "DischargeB" is the point BDischargeOFF forces to "0".
                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeB").FirstOrDefault();

                ((FatekProtocolYH)FpBDischargeON).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "1" });
                // 50 checks, 100 ms apart, for FpBDischargeON_WriteSeriesDataComplete to set the
                // flag.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBDischargeON)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // Background retry with no attempt limit if the five-second window passes
                // unconfirmed, until BDischargeOFF is called.
                if (!isBDischargeON && request == bDischargeRequest)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        // Rechecked at the moment the worker runs, so a BDischargeOFF call made
                        // after RunWorkerAsync still stops this retry.
                        worker.DoWork += (send, args) => { if (request == bDischargeRequest) { BDischargeON(); } };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    // Confirmed, or BDischargeOFF has been called since the snapshot; either way
                    // no retry is started.
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        private void FpBDischargeON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Only the lamp and the flag are updated; side B writes no stock detail log line.
            SystemClass.RealTimeValue.lightsNotify.BDischarge = true;
            isBDischargeON = true;
        }

        /// <summary>
        /// Forces "0" on "DischargeB" and stops pending BDischargeON retries through the counter.
        /// </summary>
        private void BDischargeOFF()
        {
            try
            {
                // Incremented before the write so that an ON retry deciding during this call's
                // wait already sees the new value.
                bDischargeRequest++;
                isBDischargeOFF = false;

                DeviceService.Device.Device device = deviceService.listGroups.Where(g => g.Name == "OtherParameter").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeB").FirstOrDefault();

                ((FatekProtocolYH)FpBDischargeOFF).WriteSeriesData(deviceService.IP,
                    deviceService.Port,
                    deviceService.StationNo,
                    CommandCode.ForcedSET,
                    device.IO_Address,
                    new string[] { "0" });
                // Polls isBDischargeOFF for up to about five seconds.
                Action action = () =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBDischargeOFF)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                };
                using (System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(action))
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                // Repeats the OFF write on a worker thread with no limit until it is confirmed.
                if (!isBDischargeOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler completed = null;
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) => { BDischargeOFF(); };
                        worker.RunWorkerCompleted += completed = (sendd, ar) =>
                        {
                            if (ar.Cancelled)
                            {

                            }
                            else
                            {

                            }
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DiskLogGroup);
            }
        }
        private void FpBDischargeOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Lamp off, then the flag that ends the BDischargeOFF wait.
            SystemClass.RealTimeValue.lightsNotify.BDischarge = false;
            isBDischargeOFF = true;
        }
        #endregion
    }
}
