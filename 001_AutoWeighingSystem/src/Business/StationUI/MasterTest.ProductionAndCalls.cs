/*
 * Runs a weighing station's production cycle. To confirm feeding, the code finds the lowest
 * unfinished section across all auto-discharge formulas and checks that each formula holding that
 * section is in a discharge state. It then confirms feeding and, when no feeding call is waiting,
 * signals the next discharge ready. Production starts for the line at the head of CallSelectQueue
 * by updating the batch formula, setting scale metering flags and switching that line's call and
 * metering coils. Each coil method clears a flag, writes one PLC coil, and polls up to about 5 s
 * for its completion handler to set the flag, retrying on a new background worker if it never
 * does.
 */
namespace AutoWeighingSystem.Business.StationUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using AutoScale.BLL;
    using AutoScale.BLL.AWS;
    using AutoScale.Common;
    using AutoScale.Model;
    using AutoWeighingSystem.Business.Common.ExceptionClass;
    using AutoWeighingSystem.Business.Common.LoaderOnOffClass;
    using AutoWeighingSystem.Business.Common.StationClass;
    using AutoWeighingSystem.Business.Common.SystemClass;
    using AutoWeighingSystem.Business.StationUI.ScaleStation;
    using DeviceService;
    using Log = global::Common.Log;
    using LogType = global::Common.Log.LogType;
    using RealTimeValue = Common.SystemClass.RealTimeValue;
    using StaticMethod = AutoWeighingSystem.Business.Common.SystemClass.StaticMethod;

    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        /// <summary>
        /// 等待投料
        /// </summary>
        private Boolean ISWaitFeeding(out int Step)
        {
            // Starts true. It becomes false if a formula's entry at the chosen section is in a
            // non-discharge state, if ProcessConfirmation fails, or if an exception is thrown.
            bool result = true;
            // Stays 0 when no auto-discharge formula has an unfinished section, and that 0 is then
            // passed to ProcessConfirmation and returned through Step.
            int mSection = 0;
            try
            {
                //中段放料
                #region 中段放料

                bool FormulaEq = true;
                // Finds the smallest Section number not yet MiddleDischargeComplete across all
                // auto-discharge formulas. Example: formula X has unfinished sections 2 and 3,
                // formula Y has 1 and 4; X seeds mSection = 2, then Y lowers it to 1.
                foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    #region 配方
                    var Fs = ft;
                    // Formulas with a null section list are skipped in both passes.
                    if (Fs.listSectionFormulas != null)
                    {
                        if (FormulaEq)
                        {
                            // FormulaEq still true means no minimum has been found yet, so the
                            // first formula with any unfinished entry seeds mSection and clears
                            // the flag.
                            if (Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                mSection = Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                FormulaEq = false;
                            }
                        }
                        else
                        {
                            // Once seeded, later formulas can only lower mSection, never raise it.
                            if (Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Count() > 0)
                            {
                                int mTempSection = Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                if (mTempSection < mSection)
                                    mSection = mTempSection;
                            }
                        }
                    }
                    #endregion
                }

                // The state check runs only if some unfinished section was found; if every entry
                // is complete, result stays true and processing continues with section 0.
                if (!FormulaEq)
                {
                    foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        #region 配方
                        var Fs = ft;
                        if (Fs.listSectionFormulas != null)
                        {

                            // If a formula has several entries with the same Section, only the
                            // first is checked. Formulas without that section are not checked at
                            // all.
                            SectionFormula sf = Fs.listSectionFormulas.Where((sfs) => sfs.Section == mSection).FirstOrDefault();
                            if (sf != null)
                            {
                                // Only MiddleDischarge and MoreSectionDischargeWait let a formula
                                // pass. Any other state in any formula sets result false, and the
                                // loop still visits the remaining formulas.
                                switch (sf.meteringState)
                                {
                                    case AutoScale.Common.MeteringState.MiddleDischarge:
                                    case AutoScale.Common.MeteringState.MoreSectionDischargeWait:
                                        break;
                                    default:
                                        result = false;
                                        break;
                                }
                            }
                        }
                        #endregion
                    }

                }

                // The out parameter is assigned here on the normal path and again in the catch, so
                // the caller always receives the section that was found.
                Step = mSection;

                #endregion
                // The suction test, the feeding confirmation and the discharge-ready signal all
                // run only when the section check passed.
                if (result)
                {
                    #region 判断吸料状态，关投料
                    // While any of the host, deputy or liquid scales reports suction, the A-line
                    // metering coil is left as it is; AMeteringOFF is called only when all three
                    // are idle.
                    if (RealTimeValue.HostRealTimeValue.isSuction || RealTimeValue.DeputyRealTimeValue.isSuction
                     || RealTimeValue.LiquidRealTimeValue.isSuction)
                    {
                    }
                    else
                    {
                        AMeteringOFF();
                    }
                    #endregion

                    // The confirmation result for the chosen section replaces result and becomes
                    // the method's return value.
                    result = ProcessConfirmation(mSection, "IN1");
                    if (result)
                    {
                        #region 投料确认成功

                        // If feeding calls are already queued, nothing more is sent here;
                        // DischargeReadyON is sent only when the feeding queue is empty.
                        if (FeedingSelectQueue.Count > 0)
                        {
                            #region 投料确认成功,等待投料叫料列队有叫料
                            #endregion
                        }
                        else
                        {
                            #region 投料确认成功,等待投料叫料列队没有叫料,发送下一次投料准备
                            DischargeReadyON();
                            #endregion
                        }

                        #endregion
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged at ERROR level and reported as a failed wait, with Step
                // holding whatever section had been found before the failure.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
                Step = mSection;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 出发生产
        /// </summary>
        private void RunningProduction()
        {
            try
            {
                // Becomes true if any work order on the same line as the head call still has
                // batches left. Example: CurrentBatch 3 with FinishBatch 5 opens production, while
                // 5 of 5 does not.
                bool IsOpenProduction = false;
                #region 判断生产状态
                foreach (var item in listWorkOrders.Where(ln => ln.LineNo == CallSelectQueue[0].LineNo))
                {
                    if (item.CurrentBatch < item.FinishBatch)//如果工单的当前批次小于生产批次
                    {
                        IsOpenProduction = true;
                    }
                }
                #endregion
                // Production also requires that no metering is in progress. The flag is set true
                // at the end of this method, so later calls do nothing until other code clears it.
                if (IsOpenProduction && !RealTimeValue.currentMeteringNotify.MeteringState)
                {
                    if (CallSelectQueue.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // Every PLC write and flag below depends on UpdateCurrentBatchFormula
                            // succeeding for the head call's line.
                            if (UpdateCurrentBatchFormula(CallSelectQueue[0].LineNo))
                            {
                                try
                                {
                                    // With more than one configured line, a head call on the first
                                    // line is treated as line A and any other line as line B. With
                                    // a single line, no call-off is sent.
                                    if (strLineNo.Length > 1)
                                    {
                                        if (CallSelectQueue[0].LineNo == strLineNo[0])
                                        {
                                            // ACallOFF blocks this thread for up to about 5 s
                                            // while it waits for the PLC write reply.
                                            ACallOFF();
                                        }
                                        else
                                        {
                                            BCallOFF();
                                        }
                                    }
                                    // Only on the first batch of an order (StartBatch equals
                                    // CurrentBatch) is the order's state written as 2 and the
                                    // schedule refresh callback invoked.
                                    if (CurrentWorkOrder.StartBatch == CurrentWorkOrder.CurrentBatch)//如果开始批次等于当前批次
                                    {
                                        //启动工单修改启动状态
                                        bool fa = b_WorkOrder.UpdateWorkOrderState(new WorkOrderModel()
                                        {
                                            OrderState = 2,
                                            WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                        });
                                        if (refreshSchedule != null)
                                        {
                                            refreshSchedule();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure in the call-off or state update is logged at RUN
                                    // level and does not stop the metering start below.
                                    Log.GetIns().WriteErrorLog(ex, LogType.RUN);

                                }

                                // Records whether any auto-discharge formula matched a scale,
                                // because metering starts only if at least one did.
                                bool ser = false;
                                //修改中段标识
                                foreach (var t in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                                {
                                    var Fs = t.FormulaType;
                                    // FormulaType "1", "2" and "3" select the host, deputy and
                                    // liquid scale respectively, and each selected scale receives
                                    // MeteringFlag("1"); other values are ignored.
                                    switch (Fs)
                                    {
                                        case "1":
                                            ser = true;
                                            HostScale.MeteringFlag("1");
                                            break;
                                        case "2":
                                            ser = true;
                                            DeputyScale.MeteringFlag("1");
                                            break;
                                        case "3":
                                            ser = true;
                                            LiquidScale.MeteringFlag("1");
                                            break;
                                    }
                                }
                                // Returning here skips both the metering coil and the
                                // MeteringState flag, so a later call can try again.
                                if (!ser)
                                {
                                    return;
                                }
                                // The same line-A/line-B choice as the call-off above, now used to
                                // switch that line's metering coil on.
                                if (strLineNo.Length > 1)
                                {
                                    if (CallSelectQueue[0].LineNo == strLineNo[0])
                                    {
                                        AMeteringON();
                                    }
                                    else
                                    {
                                        BMeteringON();
                                    }
                                }
                                // Marks metering as in progress, which blocks this method from
                                // starting again through the check on MeteringState.
                                RealTimeValue.currentMeteringNotify.MeteringState = true;
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                // An error anywhere else in the method, including reading the head of
                // CallSelectQueue, is logged at ERROR level and the method returns without
                // signalling.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
            }
        }

        /// <summary>
        /// 胶囊放料完成继续放料
        /// </summary>
        private void RubberDischargeCompleteNextDischarge()
        {
            // Repeats the section check and feeding confirmation of ISWaitFeeding on a
            // BackgroundWorker, so the caller is not blocked by ProcessConfirmation or the PLC
            // writes. The outcome is not reported back to the caller.
            BackgroundWorker bgWorker = new BackgroundWorker();
            try
            {
                //投料
                #region 投料
                bgWorker.DoWork += (object send, DoWorkEventArgs args) =>
                {
                    // Local to each worker run. As in ISWaitFeeding, it gates the suction check
                    // and the feeding confirmation.
                    bool result = true;
                    try
                    {
                        //中段放料
                        #region 中段放料

                        bool FormulaEq = true;
                        // The section found here is used only inside this worker and is not
                        // exposed to the caller.
                        int mSection = 0;
                        // Same minimum search as ISWaitFeeding: the first formula with unfinished
                        // entries seeds mSection, and later formulas may only lower it.
                        foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                        {
                            #region 配方
                            var Fs = ft;
                            if (Fs.listSectionFormulas != null)
                            {
                                if (FormulaEq)
                                {
                                    if (Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Count() > 0)
                                    {
                                        mSection = Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                        FormulaEq = false;
                                    }
                                }
                                else
                                {
                                    if (Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Count() > 0)
                                    {
                                        int mTempSection = Fs.listSectionFormulas.Where(sms => sms.meteringState != AutoScale.Common.MeteringState.MiddleDischargeComplete).Min(s => s.Section);
                                        if (mTempSection < mSection)
                                            mSection = mTempSection;
                                    }
                                }
                            }
                            #endregion
                        }

                        // Skipped when every entry is MiddleDischargeComplete, leaving result true
                        // and mSection 0.
                        if (!FormulaEq)
                        {
                            foreach (var ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                            {
                                #region 配方
                                var Fs = ft;
                                if (Fs.listSectionFormulas != null)
                                {

                                    SectionFormula sf = Fs.listSectionFormulas.Where((sfs) => sfs.Section == mSection).FirstOrDefault();
                                    if (sf != null)
                                    {
                                        // Any formula whose entry at mSection is not
                                        // MiddleDischarge or MoreSectionDischargeWait stops the
                                        // confirmation.
                                        switch (sf.meteringState)
                                        {
                                            case AutoScale.Common.MeteringState.MiddleDischarge:
                                            case AutoScale.Common.MeteringState.MoreSectionDischargeWait:
                                                break;
                                            default:
                                                result = false;
                                                break;
                                        }
                                    }
                                }
                                #endregion
                            }

                        }
                        #endregion

                        if (result)
                        {
                            #region 判断吸料状态，关投料
                            // A-line metering is called off only when none of the three scales is
                            // suctioning.
                            if (RealTimeValue.HostRealTimeValue.isSuction || RealTimeValue.DeputyRealTimeValue.isSuction
                             || RealTimeValue.LiquidRealTimeValue.isSuction)
                            {

                            }
                            else
                            {
                                AMeteringOFF();
                            }
                            #endregion

                            // Confirmation uses the same section and "IN1" argument as
                            // ISWaitFeeding.
                            result = ProcessConfirmation(mSection, "IN1");
                            if (result)
                            {
                                #region 投料确认成功

                                // DischargeReadyON is sent only when no feeding call is waiting.
                                if (FeedingSelectQueue.Count > 0)
                                {
                                    #region 投料确认成功,等待投料叫料列队有叫料

                                    #endregion
                                }
                                else
                                {
                                    #region 投料确认成功,等待投料叫料列队没有叫料,发送下一次投料准备
                                    DischargeReadyON();
                                    #endregion
                                }

                                #endregion
                            }
                            else
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are caught and logged inside DoWork. Otherwise
                        // BackgroundWorker would hand them to RunWorkerCompletedEventArgs.Error,
                        // which the empty completed handler never reads.
                        Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
                    }
                };

                bgWorker.RunWorkerCompleted += delegate (object send, RunWorkerCompletedEventArgs args) { };
                // RunWorkerAsync queues DoWork on a thread-pool thread and returns at once, so the
                // method returns before the check finishes.
                bgWorker.RunWorkerAsync();
                #endregion
            }
            finally
            {
                if (bgWorker != null)
                {
                    bgWorker.Dispose();
                }
            }
        }

        /// <summary>
        /// A线插股器请求开
        /// </summary>
        private void ACallON()
        {
            try
            {
                // The flag is cleared before the write, so only a completion raised after this
                // write can end the wait; FpACallON_WriteSeriesDataComplete sets it.
                isACallON = false;
                // Looks up the device titled CallingA in the Interaction group; its IO_Address is
                // the coil that receives "1".
                Common.SystemClass.Device srv = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingA").FirstOrDefault();
                ((FatekProtocolYH)FpACallON).WriteSeriesData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteSingleCoil, srv.IO_Address, new string[] { "1" });
                // Polls the flag every 100 ms. The loop runs for i = 0 to 49 (i * 100 < 5000), so
                // the wait is at most 50 checks, about 5 s.
                Task waitTask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isACallON)
                        {
                            break;
                        }
                        else
                            Thread.Sleep(100);
                    }
                });
                // Start followed by Wait blocks the calling thread until the reply flag is seen or
                // the 5 s poll runs out.
                waitTask.Start();
                waitTask.Wait();
                waitTask.Dispose();

                // On timeout, a new BackgroundWorker calls ACallON again, repeating the write and
                // the wait until a reply arrives, while this call returns at once.
                if (isACallON == false)
                {
                    using (BackgroundWorker bgWorker = new BackgroundWorker())
                    {
                        bgWorker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            ACallON();
                        };
                        bgWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                // A failed device lookup, an unparsable port or a write error is logged at ERROR
                // level, and no retry is started.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
            }
        }

        /// <summary>
        /// A线请求开Plc协议回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpACallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Completion handler for the call-on write. It ignores pointValue and only sets the
            // flag that ACallON polls.
            isACallON = true;
        }

        /// <summary>
        /// A线插股器请求停止
        /// </summary>
        private void ACallOFF()
        {
            try
            {
                // Reset before writing, so the poll below waits only for a reply to this write.
                isACallOFF = false;
                // Uses the same CallingA coil as ACallON but writes "0" to it.
                Common.SystemClass.Device srv = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingA").FirstOrDefault();
                ((FatekProtocolYH)FpACallOFF).WriteSeriesData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteSingleCoil, srv.IO_Address, new string[] { "0" });
                // Same 50 × 100 ms poll as ACallON, waiting for FpACallOFF_WriteSeriesDataComplete
                // to set the flag.
                Task waitTask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isACallOFF)
                        {
                            break;
                        }
                        else
                            Thread.Sleep(100);
                    }
                });
                waitTask.Start();
                waitTask.Wait();
                waitTask.Dispose();

                // Without a reply, ACallOFF is run again on a new worker. Callers such as
                // RunningProduction therefore continue after the first 5 s wait, whether or not
                // the coil was confirmed.
                if (isACallOFF == false)
                {
                    using (BackgroundWorker bgWorker = new BackgroundWorker())
                    {
                        bgWorker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            ACallOFF();
                        };
                        bgWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged at ERROR level and are not retried.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
            }
        }

        /// <summary>
        /// A线请求停止Plc协议回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpACallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Sets the flag that ends ACallOFF's poll; the point values are not used.
            isACallOFF = true;
        }

        /// <summary>
        /// B线插股器请求开
        /// </summary>
        private void BCallON()
        {
            try
            {
                // Cleared before the write, so an earlier completion cannot end this wait.
                isBCallON = false;
                // Writes "1" to the IO_Address of the CallingB device in the Interaction group.
                Common.SystemClass.Device srv = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingB").FirstOrDefault();
                ((FatekProtocolYH)FpBCallON).WriteSeriesData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteSingleCoil, srv.IO_Address, new string[] { "1" });
                // Polls isBCallON at 100 ms intervals for up to about 5 s.
                Task waitTask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBCallON)
                        {
                            break;
                        }
                        else
                            Thread.Sleep(100);
                    }
                });
                waitTask.Start();
                waitTask.Wait();
                waitTask.Dispose();

                // If no reply arrives, BCallON repeats on a background worker until one does.
                if (isBCallON == false)
                {
                    using (BackgroundWorker bgWorker = new BackgroundWorker())
                    {
                        bgWorker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            BCallON();
                        };
                        bgWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a missing CallingB device, are logged at ERROR level with
                // no retry.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
            }

        }

        /// <summary>
        /// B线请求开Plc协议回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBCallON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Completion of the CallingB "1" write; it only sets the flag that BCallON polls.
            isBCallON = true;
        }

        /// <summary>
        /// B线插股器请求停止
        /// </summary>
        private void BCallOFF()
        {
            try
            {
                // Reset before the write so the poll below waits for this write's reply.
                isBCallOFF = false;
                // Writes "0" to the same CallingB coil that BCallON sets to "1".
                Common.SystemClass.Device srv = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "CallingB").FirstOrDefault();
                ((FatekProtocolYH)FpBCallOFF).WriteSeriesData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteSingleCoil, srv.IO_Address, new string[] { "0" });
                // Up to 50 polls, 100 ms apart, for FpBCallOFF_WriteSeriesDataComplete.
                Task waitTask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isBCallOFF)
                        {
                            break;
                        }
                        else
                            Thread.Sleep(100);
                    }
                });
                waitTask.Start();
                waitTask.Wait();
                waitTask.Dispose();
                // A timeout triggers another BCallOFF on a new worker instead of reporting
                // failure.
                if (isBCallOFF == false)
                {
                    using (BackgroundWorker bgWorker = new BackgroundWorker())
                    {
                        bgWorker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            BCallOFF();
                        };
                        bgWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at ERROR level only.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
            }
        }

        /// <summary>
        /// B线请求停止Plc协议回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpBCallOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Completion of the CallingB "0" write, which ends BCallOFF's poll.
            isBCallOFF = true;
        }

        /// <summary>
        /// A线开始投料
        /// </summary>
        private void AMeteringON()
        {
            try
            {
                // Cleared so that only the reply to this metering write is counted.
                isAMeteringON = false;
                // Writes "1" to the IO_Address of the MeteringA device in the Interaction group,
                // the coil that line-A production switches on in RunningProduction.
                Common.SystemClass.Device srv = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringA").FirstOrDefault();
                ((FatekProtocolYH)FpAMeteringON).WriteSeriesData(deviceService.IP, Int32.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteSingleCoil, srv.IO_Address, new string[] { "1" });
                // Waits up to about 5 s, checking every 100 ms, for
                // FpAMeteringON_WriteSeriesDataComplete.
                Task waitTask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 5000; i++)
                    {
                        if (isAMeteringON)
                        {
                            break;
                        }
                        else
                            Thread.Sleep(100);
                    }
                });
                waitTask.Start();
                waitTask.Wait();
                waitTask.Dispose();
                // With no reply, the write and the wait are repeated on a background worker until
                // a reply is seen.
                if (isAMeteringON == false)
                {
                    using (BackgroundWorker bgWorker = new BackgroundWorker())
                    {
                        bgWorker.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            AMeteringON();
                        };
                        bgWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at ERROR level and no retry is started.
                Log.GetIns().WriteErrorLog(ex, LogType.ERROR);
            }

        }

        /// <summary>
        /// A线开始投料Plc协议回复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpAMeteringON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Sets the flag that ends AMeteringON's poll; the sender and the point values are
            // ignored.
            isAMeteringON = true;
        }

    }
}
