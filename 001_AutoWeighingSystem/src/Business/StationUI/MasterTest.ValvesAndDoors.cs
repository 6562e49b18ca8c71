/*
 * Switches the station's metering valves, discharge doors and discharge-ready output by forcing
 * single coils on the device reached through deviceService, and keeps resending each write until
 * it is confirmed. Each action clears its own flag, finds its device by title in the Interaction
 * group, writes "1" or "0" through its own Fp writer, then blocks up to about 5 seconds polling
 * that flag. The matching WriteSeriesDataComplete handler sets the flag. If the flag is not set in
 * time, the action reruns itself on a BackgroundWorker, with no attempt limit. Closing a discharge
 * door bumps a counter that ends a pending open retry chain.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.CustomControl.CustomMessageBox;
using AutoWeighingSystem.Business.CustomControl.Custom_ExceptionCode_MsgBox;
using AutoWeighingSystem.Business.ViewModel;
using AutoWeighingSystem.Common;
using AutoWeighingSystem.Model;
using Common;
using DeviceService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        #region 设备操作类

        #region 计量A阀关闭
        /// <summary>
        /// Forces the MeteringA coil to "0" and does not return until the write is confirmed or
        /// about 5 seconds pass. An unconfirmed write starts another full attempt in the
        /// background.
        /// </summary>
        private void AMeteringOFF()
        {
            try
            {
                // The flag is cleared before the write. The poll below must only see a
                // confirmation for this attempt. If the flag were still true from an earlier
                // success, the loop would return at once and no retry would ever be scheduled.
                isAMeteringOFF = false;
                // FirstOrDefault yields null when the Interaction group or the MeteringA device is
                // absent. Reading listDevices or IO_Address then throws NullReferenceException,
                // which the catch logs. No retry follows, so the chain stops there.
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.MeteringA.ToString()).FirstOrDefault();
                // Port is parsed on every attempt. A non-numeric value throws FormatException
                // before any write is sent, and that is also logged and ends the chain.
                FpAMeteringOFF.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "0");
                Task taskAMeteringOFF = new Task(() =>
                {
                    // The condition i * 100 < 5000 allows i from 0 to 49. That is 50 checks, each
                    // followed by a 100 ms sleep, so the wait lasts at most about 5000 ms.
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isAMeteringOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskAMeteringOFF.Start();
                // Wait blocks whichever thread called this method for the whole polling period.
                // Starting a Task and then waiting on it gives the same timing as polling inline.
                taskAMeteringOFF.Wait();
                taskAMeteringOFF.Dispose();
                // The flag is read again here, so a confirmation that lands during the final 100
                // ms sleep still counts as success.
                if (!isAMeteringOFF)
                {
                    // The retry calls this same method on a worker thread. That new attempt clears
                    // the flag, rewrites the coil and waits again. An unanswered device therefore
                    // gets a fresh write about every 5 seconds for as long as it stays silent.
                    BackgroundWorker backgroundWorkerAMeteringOFF = new BackgroundWorker();
                    backgroundWorkerAMeteringOFF.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        AMeteringOFF();
                    });

                    // The completion handler is empty. Nothing is reported back when a retry
                    // attempt finishes or throws inside its own catch.
                    backgroundWorkerAMeteringOFF.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerAMeteringOFF.RunWorkerAsync();
                    // Disposing the BackgroundWorker right after RunWorkerAsync does not cancel
                    // the queued DoWork. The retry still runs.
                    backgroundWorkerAMeteringOFF.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Every failure in an attempt is logged under Log.LogType.IO设备异常 and swallowed.
                // That includes the lookup, the port parse and the write call. Callers never see
                // an exception.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 计量A阀关闭
        /// </summary>
        void FpAMeteringOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Setting this flag is the only way the polling loop in AMeteringOFF ends early. While
            // it stays false, each wait runs its full 5 seconds and retries keep being scheduled.
            isAMeteringOFF = true;
        }
        #endregion

        #region 计量B阀开启
        /// <summary>
        /// Forces the MeteringB coil to "1", using the same write, wait and background-retry cycle
        /// as AMeteringOFF.
        /// </summary>
        private void BMeteringON()
        {
            try
            {
                isBMeteringON = false;
                // Uses the same device title as BMeteringOFF, so the ON and OFF calls write the
                // same coil address and differ only in the value sent.
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.MeteringB.ToString()).FirstOrDefault();
                // The value "1" switches the coil on. Nothing in an OFF retry chain stops this
                // chain, so interleaved ON and OFF calls can keep rewriting the coil with opposite
                // values.
                FpBMeteringON.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "1");
                Task taskBMeteringON = new Task(() =>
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
                taskBMeteringON.Start();
                taskBMeteringON.Wait();
                taskBMeteringON.Dispose();
                // Only isBMeteringON is checked. A confirmation of a BMeteringOFF write sets a
                // different flag and does not end this chain.
                if (!isBMeteringON)
                {
                    BackgroundWorker backgroundWorkerBMeteringON = new BackgroundWorker();
                    backgroundWorkerBMeteringON.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        // Each retry runs the whole method again, including its catch. A lookup or
                        // parse failure on a later attempt ends the chain silently.
                        BMeteringON();
                    });

                    backgroundWorkerBMeteringON.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerBMeteringON.RunWorkerAsync();
                    backgroundWorkerBMeteringON.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 计量B阀开启
        /// </summary>
        void FpBMeteringON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the BMeteringON write as confirmed, letting the current wait in BMeteringON
            // return early and skip the retry.
            isBMeteringON = true;
        }
        #endregion

        #region 计量B阀关闭
        /// <summary>
        /// Forces the MeteringB coil to "0", following the same cycle as BMeteringON.
        /// </summary>
        private void BMeteringOFF()
        {
            try
            {
                isBMeteringOFF = false;
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.MeteringB.ToString()).FirstOrDefault();
                // Writes "0" to the same address that BMeteringON sets to "1".
                FpBMeteringOFF.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "0");
                Task taskBMeteringOFF = new Task(() =>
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
                taskBMeteringOFF.Start();
                taskBMeteringOFF.Wait();
                taskBMeteringOFF.Dispose();
                // Retries without limit until isBMeteringOFF is set. This path has no counter
                // guard like the discharge-door open path.
                if (!isBMeteringOFF)
                {
                    BackgroundWorker backgroundWorkerBMeteringOFF = new BackgroundWorker();
                    backgroundWorkerBMeteringOFF.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        BMeteringOFF();
                    });

                    backgroundWorkerBMeteringOFF.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerBMeteringOFF.RunWorkerAsync();
                    backgroundWorkerBMeteringOFF.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 计量B阀关闭
        /// </summary>
        void FpBMeteringOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the BMeteringOFF write as confirmed for the polling loop in BMeteringOFF.
            isBMeteringOFF = true;
        }
        #endregion

        #region 出料门A开启
        /// <summary>
        /// Counts close commands for DischargeA, so an open retry chain ends once a close is issued.
        /// </summary>
        private int aDischargeRequest;
        /// <summary>
        /// Forces the DischargeA coil to "1". Unlike the metering actions, it retries only while no
        /// ADischargeOFF call has happened since this attempt began.
        /// </summary>
        private void ADischargeON()
        {
            try
            {
                // Cleared per attempt, for the same reason as in the metering actions.
                isADischargeON = false;
                // CompareExchange with 0 and 0 leaves the counter unchanged and returns its
                // current value, so this is an atomic read. Example: the counter reads 3 here.
                // ADischargeOFF runs during the wait and raises it to 4. The comparison after the
                // wait then sees 3 ≠ 4, and no retry is started.
                int request = Interlocked.CompareExchange(ref aDischargeRequest, 0, 0);
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.DischargeA.ToString()).FirstOrDefault();
                // The snapshot is taken before the write. A close issued at any point after this,
                // even before the write call returns, still ends the chain.
                FpADischargeON.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "1");
                Task taskADischargeON = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isADischargeON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskADischargeON.Start();
                taskADischargeON.Wait();
                taskADischargeON.Dispose();
                // An unconfirmed write is resent in the background until confirmed or a close is issued.
                if (!isADischargeON && request == Interlocked.CompareExchange(ref aDischargeRequest, 0, 0))
                {
                    // Each retry takes a fresh snapshot at its start. A close stops the chain only
                    // at the end of the attempt that was waiting when the close was issued.
                    BackgroundWorker backgroundWorkerADischargeON = new BackgroundWorker();
                    backgroundWorkerADischargeON.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        ADischargeON();
                    });

                    backgroundWorkerADischargeON.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerADischargeON.RunWorkerAsync();
                    backgroundWorkerADischargeON.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 出料门A开启
        /// </summary>
        void FpADischargeON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the DischargeA open write as confirmed. When this flag is set, the counter
            // check after the wait is not needed, because the first condition already fails.
            isADischargeON = true;
        }
        #endregion

        #region 出料门A关闭
        /// <summary>
        /// Forces the DischargeA coil to "0" and retries until confirmed. Along the way it ends any
        /// open retry chain running for the same door.
        /// </summary>
        private void ADischargeOFF()
        {
            try
            {
                isADischargeOFF = false;
                // The counter is incremented before the write so any ADischargeON attempt already
                // waiting will see the change when its wait ends. Interlocked.Increment wraps from
                // int.MaxValue to int.MinValue without throwing. Only equality is tested, so the
                // wrap does not matter.
                Interlocked.Increment(ref aDischargeRequest);
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.DischargeA.ToString()).FirstOrDefault();
                // Writes "0" to the same DischargeA address that ADischargeON sets to "1".
                FpADischargeOFF.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "0");
                Task taskADischargeOFF = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isADischargeOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskADischargeOFF.Start();
                taskADischargeOFF.Wait();
                taskADischargeOFF.Dispose();
                // This close chain has no guard. An ADischargeON call does not stop it, so an
                // unconfirmed close keeps rewriting "0" even after a later open.
                if (!isADischargeOFF)
                {
                    BackgroundWorker backgroundWorkerADischargeOFF = new BackgroundWorker();
                    backgroundWorkerADischargeOFF.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        // Every retry of the close increments aDischargeRequest again. Each
                        // increment invalidates the snapshot of any open attempt that started
                        // before it.
                        ADischargeOFF();
                    });

                    backgroundWorkerADischargeOFF.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerADischargeOFF.RunWorkerAsync();
                    backgroundWorkerADischargeOFF.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 出料门A关闭
        /// </summary>
        void FpADischargeOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the DischargeA close write as confirmed for the polling loop in ADischargeOFF.
            isADischargeOFF = true;
        }
        #endregion

        #region 出料门B开启
        /// <summary>
        /// Counts close commands for DischargeB, so an open retry chain ends once a close is issued.
        /// </summary>
        private int bDischargeRequest;
        /// <summary>
        /// Forces the DischargeB coil to "1", guarded by bDischargeRequest in the same way that
        /// ADischargeON is guarded by aDischargeRequest.
        /// </summary>
        private void BDischargeON()
        {
            try
            {
                isBDischargeON = false;
                // Atomic read of the close counter, taken before the write. Example: the snapshot
                // is 0 and no BDischargeOFF runs during the wait. The counter still reads 0, so an
                // unconfirmed write is retried.
                int request = Interlocked.CompareExchange(ref bDischargeRequest, 0, 0);
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.DischargeB.ToString()).FirstOrDefault();
                FpBDischargeON.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "1");
                Task taskBDischargeON = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBDischargeON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskBDischargeON.Start();
                taskBDischargeON.Wait();
                taskBDischargeON.Dispose();
                // An unconfirmed write is resent in the background until confirmed or a close is issued.
                if (!isBDischargeON && request == Interlocked.CompareExchange(ref bDischargeRequest, 0, 0))
                {
                    // The retry clears isBDischargeON and snapshots the counter again. A close
                    // issued after this point ends the chain at the next attempt's check.
                    BackgroundWorker backgroundWorkerBDischargeON = new BackgroundWorker();
                    backgroundWorkerBDischargeON.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        BDischargeON();
                    });

                    backgroundWorkerBDischargeON.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerBDischargeON.RunWorkerAsync();
                    backgroundWorkerBDischargeON.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 出料门B开启
        /// </summary>
        void FpBDischargeON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the DischargeB open write as confirmed, letting the current wait in
            // BDischargeON return early.
            isBDischargeON = true;
        }
        #endregion

        #region 出料门B关闭
        /// <summary>
        /// Forces the DischargeB coil to "0" with unbounded retries. It also ends any pending
        /// BDischargeON chain.
        /// </summary>
        private void BDischargeOFF()
        {
            try
            {
                isBDischargeOFF = false;
                // The increment comes before the write and the wait, so a BDischargeON attempt in
                // progress sees the change even if this close is never confirmed.
                Interlocked.Increment(ref bDischargeRequest);
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.DischargeB.ToString()).FirstOrDefault();
                FpBDischargeOFF.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "0");
                Task taskBDischargeOFF = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBDischargeOFF)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskBDischargeOFF.Start();
                taskBDischargeOFF.Wait();
                taskBDischargeOFF.Dispose();
                // Like ADischargeOFF, this chain is not stopped by later open calls.
                if (!isBDischargeOFF)
                {
                    BackgroundWorker backgroundWorkerBDischargeOFF = new BackgroundWorker();
                    backgroundWorkerBDischargeOFF.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        BDischargeOFF();
                    });

                    backgroundWorkerBDischargeOFF.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerBDischargeOFF.RunWorkerAsync();
                    backgroundWorkerBDischargeOFF.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 出料门B关闭
        /// </summary>
        void FpBDischargeOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the DischargeB close write as confirmed for the polling loop in BDischargeOFF.
            isBDischargeOFF = true;
        }
        #endregion

        #region 出料控制就绪开启
        /// <summary>
        /// Forces the DischargeReady coil to "1" with the same unguarded write, wait and retry
        /// cycle used by the metering actions.
        /// </summary>
        private void DischargeReadyON()
        {
            try
            {
                isDischargeReadyON = false;
                // Uses the same device title as DischargeReadyOFF, so both methods target one
                // address.
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.DischargeReady.ToString()).FirstOrDefault();
                FpDischargeReadyON.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "1");
                Task taskDischargeReadyON = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isDischargeReadyON)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskDischargeReadyON.Start();
                taskDischargeReadyON.Wait();
                taskDischargeReadyON.Dispose();
                // There is no counter here. A DischargeReadyOFF call does not end this chain, and
                // both chains can run at once, each rewriting its own value.
                if (!isDischargeReadyON)
                {
                    BackgroundWorker backgroundWorkerDischargeReadyON = new BackgroundWorker();
                    backgroundWorkerDischargeReadyON.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        DischargeReadyON();
                    });

                    backgroundWorkerDischargeReadyON.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerDischargeReadyON.RunWorkerAsync();
                    backgroundWorkerDischargeReadyON.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 出料控制就绪开启
        /// </summary>
        void FpDischargeReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the DischargeReady on write as confirmed for the polling loop in
            // DischargeReadyON.
            isDischargeReadyON = true;
        }
        #endregion

        #region 出料控制就绪关闭
        /// <summary>
        /// Forces the DischargeReady coil to "0", following the same cycle as DischargeReadyON.
        /// </summary>
        private void DischargeReadyOFF()
        {
            try
            {
                isDischargeReadyOFF = false;
                var device = deviceService.listGroups.Where(g => g.Name == GroupName.Interaction.ToString()).ToList().FirstOrDefault().listDevices.Where(t => t.Title == SimpleEnum.DischargeReady.ToString()).FirstOrDefault();
                FpDischargeReadyOFF.WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.强制单线圈, device.IO_Address, "0");
                Task taskDischargeReadyOFF = new Task(() =>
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
                taskDischargeReadyOFF.Start();
                taskDischargeReadyOFF.Wait();
                taskDischargeReadyOFF.Dispose();
                // Retries until isDischargeReadyOFF is set. A failure inside any retry is logged
                // and ends the chain.
                if (!isDischargeReadyOFF)
                {
                    BackgroundWorker backgroundWorkerDischargeReadyOFF = new BackgroundWorker();
                    backgroundWorkerDischargeReadyOFF.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        DischargeReadyOFF();
                    });

                    backgroundWorkerDischargeReadyOFF.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                    });
                    backgroundWorkerDischargeReadyOFF.RunWorkerAsync();
                    backgroundWorkerDischargeReadyOFF.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IO设备异常);
            }
        }
        /// <summary>
        /// 出料控制就绪关闭
        /// </summary>
        void FpDischargeReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Marks the DischargeReady off write as confirmed, letting the current wait in
            // DischargeReadyOFF return early and skip the retry.
            isDischargeReadyOFF = true;
        }
        #endregion

        #endregion

    }
}
