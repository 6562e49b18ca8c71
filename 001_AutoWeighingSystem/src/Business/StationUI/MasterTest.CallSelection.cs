/*
 * Drives the PLC call-signal handshakes for a weighing station and decides which production line's
 * request enters the call and feeding queues. On the B side, a device-change callback fires
 * Call_BON once every reported point reads "1". Call_BON writes 1 to the CallRecive_B and
 * CallReciveComplete_B outputs; once that write completes, Call_B queues the line by machine type,
 * Call_BDeviceRun triggers RNCall_BDevice, and that device's completion runs Call_BOFF to write
 * both outputs back to 0. Call_AOFF performs the same reset for the A outputs. Each write method
 * clears a shared flag, blocks while polling it for up to five seconds, and relaunches itself on a
 * BackgroundWorker if the matching completion handler has not set it. The IS... predicates read
 * the current work order, the loaded work orders and section metering states to gate the queueing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AutoWeighingSystem.Business.Common.Debug;
using AutoWeighingSystem.Model;
using AutoWeighingSystem.Business.Common.Device;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using AutoWeighingSystem.Business.PropertyUI;
using System.Threading;
using System.Threading.Tasks;
using AutoWeighingSystem.Business.Common.Channel;
using DeviceService;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        #region Call AOFF函数
        /// <summary>
        /// Writes 0 to the CallRecive_A and CallReciveComplete_A outputs, then blocks the calling
        /// thread for up to five seconds waiting for FpCall_AOFF_WriteMixedDataComplete to report
        /// the write; if no report arrives it retries on a background worker.
        /// </summary>
        private void Call_AOFF()
        {
            try
            {
                // Cleared before the write so the poll below waits for a completion raised after
                // this point; in this code only FpCall_AOFF_WriteMixedDataComplete sets it back to
                // true.
                isCall_AOFF = false;
                // Both points are looked up by title in the first group named Interaction; if that
                // group or either title is missing, the null from FirstOrDefault makes a later
                // dereference throw NullReferenceException, which the catch logs, and no retry is
                // started.
                Device tiDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallRecive_A").FirstOrDefault();
                Device tibDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallReciveComplete_A").FirstOrDefault();

                // Port is parsed here, so a non-numeric port throws FormatException into the catch
                // block; the two-row array pairs each IO address with the value to write.
                FpCall_AOFF.WriteMixedData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.AX2Y, new string[,] { { tiDevice.IO_Address, "0" }, { tibDevice.IO_Address, "0" } });
                Task actionTask = new Task(() =>
                {
                    int iIndex = 0;

                    // Polls every 100 ms while iIndex*100 < 5000, so at most 50 sleeps (iIndex 0
                    // to 49), about five seconds, before giving up.
                    while (iIndex * 100 < 5000)
                    {
                        if (isCall_AOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        iIndex++;
                    }
                });
                actionTask.Start();
                // Wait holds the calling thread for the whole poll, until the flag is set or the
                // five seconds pass.
                actionTask.Wait();
                actionTask.Dispose();

                // Timeout path: the same method runs again on a BackgroundWorker thread, so the
                // write repeats roughly every five seconds until a completion sets the flag or an
                // exception ends the chain.
                if (!isCall_AOFF)
                {
                    // No handler is attached for completion of the retried worker; success is
                    // observed only through the flag.
                    System.ComponentModel.RunWorkerCompletedEventHandler bwCallAOFF_RunWorkerCompleted = null;

                    using (var bwCallAOFF = new System.ComponentModel.BackgroundWorker())
                    {
                        bwCallAOFF.DoWork += (send, args) => { Call_AOFF(); };
                        bwCallAOFF.RunWorkerCompleted += bwCallAOFF_RunWorkerCompleted;
                        bwCallAOFF.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }

        /// <summary>
        /// Completion callback for the A-side reset write; setting the flag ends the poll in
        /// Call_AOFF and stops further retries.
        /// </summary>
        private void FpCall_AOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_AOFF = true;
        }
        #endregion

        #region Call B函数
        /// <summary>
        /// Handles a change of the B-side call inputs: logs every point as station name, key and
        /// value, then starts the B handshake only when all values equal "1".
        /// </summary>
        private void RMMCall_B_DeviceChange(Dictionary<string, string> DeviceValue)
        {
            try
            {
                #region 生成需生成的LOG讯息字串
                arrLog = new System.Collections.ArrayList();
                foreach (string key in DeviceValue.Keys)
                {
                    arrLog.Add(StationName + "  " + key + " " + DeviceValue[key]);
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.BasicRunningLog);
                #endregion
                // Counts values equal to "1" and compares with the total; {X1:"1", X2:"0"} gives 1
                // vs 2, so nothing happens, while {X1:"1", X2:"1"} gives 2 vs 2 and Call_BON runs.
                // An empty dictionary gives 0 vs 0 and also calls Call_BON.
                if (DeviceValue.Where(dv => dv.Value == "1").Count() == DeviceValue.Count)
                {
                    Call_BON();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }

        /// <summary>
        /// Writes 1 to CallRecive_B and CallReciveComplete_B with the same clear-flag, five-second
        /// poll and BackgroundWorker retry as Call_AOFF; the queueing step runs from the completion
        /// handler, not from here.
        /// </summary>
        private void Call_BON()
        {
            try
            {
                isCall_BON = false;
                Device tiDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallRecive_B").FirstOrDefault();
                Device tibDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallReciveComplete_B").FirstOrDefault();
                FpCall_BON.WriteMixedData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.AX2Y, new string[,] { { tiDevice.IO_Address, "1" }, { tibDevice.IO_Address, "1" } });
                Task actionTask = new Task(() =>
                {
                    int iIndex = 0;

                    while (iIndex * 100 < 5000)
                    {
                        if (isCall_BON)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        iIndex++;
                    }
                });
                actionTask.Start();
                actionTask.Wait();
                actionTask.Dispose();

                // Not acknowledged within about five seconds: rerun on a worker thread, so the ON
                // write repeats until FpCall_BON_WriteMixedDataComplete sets isCall_BON.
                if (!isCall_BON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler bwCallBON_RunWorkerCompleted = null;

                    using (var bwCallBON = new System.ComponentModel.BackgroundWorker())
                    {
                        bwCallBON.DoWork += (send, args) => { Call_BON(); };
                        bwCallBON.RunWorkerCompleted += bwCallBON_RunWorkerCompleted;
                        bwCallBON.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }

        /// <summary>
        /// Completion of the ON write both ends the poll in Call_BON and starts the selection step,
        /// so Call_B runs on whatever thread raises this callback, once per acknowledged write.
        /// </summary>
        private void FpCall_BON_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_BON = true;
            Call_B();
        }

        /// <summary>
        /// Queues the line held in strLineNo[1] according to SystemSetting.MachineType, then
        /// continues the handshake through Call_BDeviceRun; an exception before that point is
        /// logged and Call_BDeviceRun is skipped for this cycle.
        /// </summary>
        private void Call_B()
        {
            try
            {
                // Queueing only happens while running; in any other state the switch is skipped
                // but the handshake still proceeds to Call_BDeviceRun.
                if (runningState == RunningState.RUNNING)
                {
                    //机台类型
                    switch (SystemSetting.MachineType)
                    {
                        case "0":
                            // Index 1 is read, so the array needs at least two entries; a shorter
                            // array skips queueing for this machine type.
                            if (strLineNo.Length > 1)
                            {
                                // The Contains check keeps a line from being queued twice; a
                                // repeated call for a line already in FeedingSelectQueue does
                                // nothing.
                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[1]))
                                {
                                    FeedingSelectQueue.Add(new CallSelect { LineNo = strLineNo[1] });
                                    SectionDischarge();
                                }
                            }
                            break;
                        case "1":
                            // Two-stage case: a line not yet in CallSelectQueue is added there if
                            // ISMoreLineCallSelect allows it; a line already queued moves to
                            // FeedingSelectQueue only when it heads CallSelectQueue and
                            // ISMoreLineFeedingelect approves.
                            if (strLineNo.Length > 1)
                            {
                                if (!CallSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[1]))
                                {
                                    if (ISMoreLineCallSelect(strLineNo[1]))
                                    {
                                        // The entry is added before BCallON and RunningProduction,
                                        // so those calls already see this line in CallSelectQueue.
                                        CallSelectQueue.Add(new CallSelect { LineNo = strLineNo[1] });
                                        BCallON();
                                        RunningProduction();
                                    }
                                }
                                else
                                {
                                    if (CallSelectQueue.Count > 0)
                                    {
                                        // Only the first queued line may advance; calls from lines
                                        // behind it are ignored while it stays at the head.
                                        if (CallSelectQueue[0].LineNo == strLineNo[1])
                                        {
                                            if (ISMoreLineFeedingelect(strLineNo[1]))
                                            {
                                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[1]))
                                                {
                                                    FeedingSelectQueue.Add(new CallSelect { LineNo = strLineNo[1] });
                                                    DischargeBReadyOFF();
                                                    SectionMoreLineDischarge();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "2":
                            // Machine type 2 adds the line to FeedingSelectQueue and starts middle
                            // discharge only when ISMoreSectionFeedingSelect passes; values other
                            // than "0", "1" and "2" fall to default and queue nothing.
                            if (strLineNo.Length > 1)
                            {
                                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[1]))
                                {
                                    if (ISMoreSectionFeedingSelect())
                                    {
                                        FeedingSelectQueue.Add(new CallSelect { LineNo = strLineNo[1] });
                                        MiddleStartDischarge();
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                Call_BDeviceRun();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }

        /// <summary>
        /// Starts the OFF side of the B handshake by running RNCall_BDevice; when that device is
        /// null nothing is logged or run, so Call_BOFF is not reached for this cycle.
        /// </summary>
        private void Call_BDeviceRun()
        {
            try
            {
                if (RNCall_BDevice != null)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add("叫料讯号B PLC 交握 OFF");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ChannelDeviceLog);
                    RNCall_BDevice.DeviceAction();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }
        /// <summary>
        /// Completion of RNCall_BDevice: logs, then resets the B outputs through Call_BOFF, closing
        /// the cycle started by Call_BON.
        /// </summary>
        private void RNCall_BDevice_DeviceActionComplete(string ActionEventArgs)
        {
            try
            {
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("叫料讯号B PLC 交握 OFF Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ChannelDeviceLog);
                Call_BOFF();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }
        #endregion

        #region Call BOFF函数
        /// <summary>
        /// Writes 0 to both B outputs, waits up to five seconds for
        /// FpCall_BOFF_WriteMixedDataComplete, and reruns itself on a BackgroundWorker if that has
        /// not arrived.
        /// </summary>
        private void Call_BOFF()
        {
            try
            {
                // Cleared before each attempt so the poll below waits for a completion raised
                // after this point.
                isCall_BOFF = false;
                Device tiDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallRecive_B").FirstOrDefault();
                Device tibDevice = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallReciveComplete_B").FirstOrDefault();
                FpCall_BOFF.WriteMixedData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.AX2Y, new string[,] { { tiDevice.IO_Address, "0" }, { tibDevice.IO_Address, "0" } });
                Task actionTask = new Task(() =>
                {
                    int iIndex = 0;

                    while (iIndex * 100 < 5000)
                    {
                        if (isCall_BOFF)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                        iIndex++;
                    }
                });
                actionTask.Start();
                actionTask.Wait();
                actionTask.Dispose();

                // Same retry rule as the A and B ON writes: about every five seconds until the
                // flag is set or an exception is logged.
                if (!isCall_BOFF)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler bwCallBOFF_RunWorkerCompleted = null;

                    using (var bwCallBOFF = new System.ComponentModel.BackgroundWorker())
                    {
                        bwCallBOFF.DoWork += (send, args) => { Call_BOFF(); };
                        bwCallBOFF.RunWorkerCompleted += bwCallBOFF_RunWorkerCompleted;
                        bwCallBOFF.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
            }
        }

        /// <summary>
        /// Sets the flag polled by Call_BOFF, which stops its retry loop.
        /// </summary>
        private void FpCall_BOFF_WriteMixedDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isCall_BOFF = true;
        }
        #endregion

        /// <summary>
        /// 判定工单是否存在段次进料
        /// </summary>
        /// <returns></returns>
        private bool ISSectionFeedingSelect()
        {
            // Returns true when any section of any AutoDischarge scale formula in the current work
            // order is Metering or Discharge; the loop does not stop early, but the result is the
            // same. No such formulas or sections gives false, and an exception is logged and also
            // gives false.
            bool isSection = false;
            try
            {
                foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    foreach (SectionFormula sf in sft.listSectionFormulas)
                    {
                        if (sf.meteringState == MeteringState.Metering || sf.meteringState == MeteringState.Discharge)
                        {
                            isSection = true;
                        }
                    }
                }
                return isSection;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
                return false;
            }
        }

        #region 多线多对一对多处理
        /// <summary>
        /// 多个料线进入叫料处理 判定是否满足条件（将MES 产的工单进行自动多线进料）
        /// </summary>
        /// <param name="strLineNo">产线别</param>
        /// <returns></returns>
        private bool ISMoreLineCallSelect(string strLineNo)
        {
            // Decides whether a line's call may enter CallSelectQueue, using already loaded orders
            // first and loading the line's orders only when none are present.
            try
            {
                bool isSelect = false;
                if (listWorkOrders.Count((wo) => wo.LineNo == strLineNo) > 0)
                {
                    // A null current line accepts the call without a batch check; an empty string
                    // is not null here, so it is compared below as a different line.
                    if (CurrentWorkOrder.LineNo != null)
                    {
                        if (strLineNo != CurrentWorkOrder.LineNo)
                        {
                            // Only the first order for the line is tested; CurrentBatch 3 with
                            // FinishBatch 5 gives 3 < 5 and selects, while 5 with 5 does not.
                            if (listWorkOrders.Where(wo => wo.LineNo == strLineNo).FirstOrDefault().CurrentBatch < listWorkOrders.Where(wo => wo.LineNo == strLineNo).FirstOrDefault().FinishBatch)
                            {
                                isSelect = true;
                            }
                            else
                            {
                                isSelect = false;
                            }
                        }
                        else
                        {
                            // Same line as the current order: refused while RealTimeValue reports
                            // metering in progress, otherwise the same batch test applies.
                            if (RealTimeValue.currentMeteringNotify.MeteringState)
                            {
                                isSelect = false;
                            }
                            else
                            {
                                if (listWorkOrders.Where(wo => wo.LineNo == strLineNo).FirstOrDefault().CurrentBatch < listWorkOrders.Where(wo => wo.LineNo == strLineNo).FirstOrDefault().FinishBatch)
                                {
                                    isSelect = true;
                                }
                                else
                                {
                                    isSelect = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        isSelect = true;
                    }
                }
                else
                {
                    // No order for the line is loaded: GetWorkOrder is called for it and
                    // listWorkOrders is searched again, now accepting only if one of the line's
                    // orders is in HandleInAbnormal.
                    GetWorkOrder(new string[] { strLineNo });
                    if (listWorkOrders.Where((wo) => wo.LineNo == strLineNo && wo.OrderState == OrderStates.HandleInAbnormal).Count() > 0)
                    {
                        // Here both null and empty current line count as no running order and
                        // accept the line.
                        if (CurrentWorkOrder.LineNo != null && CurrentWorkOrder.LineNo != "")
                        {
                            if (strLineNo != CurrentWorkOrder.LineNo)
                            {
                                if (listWorkOrders.Where(wo => wo.LineNo == strLineNo).FirstOrDefault().CurrentBatch < listWorkOrders.Where(wo => wo.LineNo == strLineNo).FirstOrDefault().FinishBatch)
                                {
                                    isSelect = true;
                                }
                                else
                                {
                                    isSelect = false;
                                }
                            }
                            else
                            {
                                // An abnormal-handling order on the line that is already current
                                // is refused.
                                isSelect = false;
                            }
                        }
                        else
                        {
                            isSelect = true;
                        }
                    }
                    else
                    {
                        isSelect = false;
                    }
                }
                return isSelect;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
                return false;
            }
        }
        /// <summary>
        /// 多个料线进入进料处理 判定是否满足条件
        /// </summary>
        /// <param name="strLineNo">产线别</param>
        /// <returns></returns>
        private bool ISMoreLineFeedingelect(string strLineNo)
        {
            try
            {
                // True only when strLineNo equals the current order's line and at least one
                // AutoDischarge section of that order is Metering or Discharge; a null current
                // line, a different line or no such section gives false.
                bool isSelect = false;
                if (CurrentWorkOrder.LineNo != null)
                {
                    if (strLineNo != CurrentWorkOrder.LineNo)
                    {
                        isSelect = false;
                    }
                    else
                    {
                        foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                        {
                            foreach (SectionFormula sf in sft.listSectionFormulas)
                            {
                                if (sf.meteringState == MeteringState.Metering || sf.meteringState == MeteringState.Discharge)
                                {
                                    isSelect = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    isSelect = false;
                }
                return isSelect;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
                return false;
            }
        }

        /// <summary>
        /// 具体段次的进料判定（将MES 产的工单进行自动进料）
        /// </summary>
        /// <returns></returns>
        private bool ISMoreSectionFeedingSelect()
        {
            // With WaitFeeding on, finds the lowest pending section and asks ProcessConfirmation
            // about it with "IN1"; with it off, defers to ISWaitFeeding, which also assigns the
            // AutoScaleStep field through its out parameter.
            try
            {
                bool isSection = false;
                if (SystemSetting.WaitFeeding)
                {
                    // MinSection is a shared field reset on each call; with no AutoDischarge
                    // formulas it stays int.MaxValue and isSection stays false, so
                    // ProcessConfirmation is not called.
                    MinSection = int.MaxValue;
                    foreach (ScaleFormulaType sft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        foreach (SectionFormula sf in sft.listSectionFormulas)
                        {
                            // A section counts as pending unless it is MiddleDischargeComplete or
                            // DownloadFormula.
                            if ((sf.meteringState != MeteringState.MiddleDischargeComplete && sf.meteringState != MeteringState.DownloadFormula))
                            {
                                isSection = true;
                            }
                        }
                        // Only MiddleDischargeComplete is excluded here, so a DownloadFormula
                        // section can still set the minimum; if every section of a formula is
                        // MiddleDischargeComplete, Min on the empty sequence throws
                        // InvalidOperationException and the catch returns false.
                        int iFeedingMinSection = sft.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                        if (iFeedingMinSection < MinSection)
                        {
                            MinSection = iFeedingMinSection;
                        }
                    }

                    // Example: formula A has section 1 MiddleDischargeComplete and section 2
                    // Metering, formula B has section 1 DownloadFormula; their minima are 2 and 1,
                    // so MinSection is 1 and isSection is true from A's section 2.
                    if (isSection)
                    {
                        // The confirmation result replaces isSection, so pending sections alone do
                        // not select the line.
                        isSection = ProcessConfirmation(MinSection, "IN1");
                    }
                }
                else
                {
                    isSection = ISWaitFeeding(out AutoScaleStep);
                }
                return isSection;
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.CustomLog);
                return false;
            }
        }
        #endregion
    }
}
