/*
 * Turns scale and rubber-station device events inside the MasterTest control into changes of
 * shared RealTimeValue flags and into the next step of the weighing cycle. The host, deputy and
 * liquid scales each get the same set of handlers. Their metering, middle-discharge and discharge
 * events set or clear isSuction, isMiddleDischarge and isDischarge, then pass control to shared
 * helpers such as AMeteringON, MiddleStartDischarge, ScaleDischarge and DischargeComplete. The
 * rubber handlers move entries of listRubberSectionFormulaModels through MeteringState values and
 * start the next MeteringRun. The DischargeBReady pair writes 1 or 0 to a PLC point and waits for
 * a write-complete callback, retrying in the background when none arrives.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.StationUI.ScaleStation;
using AutoWeighingSystem.Entity;
using Common;
using DeviceService;
using LEDDeviceService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

        #region DischargeBReady 发送排料消息
        /// <summary>
        /// Writes "1" to the IO address of the device titled "DischargeBReady" in the "Interaction"
        /// group, then blocks the caller for up to about 5 seconds until
        /// FpDischargeBReadyON_WriteSeriesDataComplete sets isDischargeBReadyON. If no confirmation
        /// arrives, it starts itself again on a BackgroundWorker. Attempts therefore repeat, each
        /// on a worker thread, until one is confirmed or an exception ends the chain.
        /// </summary>
        private void DischargeBReadyON()
        {
            try
            {
                // The flag is reset before the write rather than after it. Resetting it afterwards
                // could wipe out a fast confirmation and force a needless 5 second wait and a
                // retry.
                isDischargeBReadyON = false;
                // If either lookup finds nothing, the member access that follows throws a
                // NullReferenceException. The catch below handles it by logging, and no retry is
                // scheduled.
                Device Device = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeBReady").FirstOrDefault();
                ((FatekProtocolYH)FpDischargeBReadyON).WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteContinuousDiscrete, Device.IO_Address, new string[] { "1" });

                // k runs from 0 to 49 because 49*100 < 5000 but 50*100 is not. That gives at most
                // 50 checks 100 ms apart, roughly 5 seconds, and the loop leaves early as soon as
                // the callback has set the flag.
                Task t = new Task(() =>
                {
                    for (int k = 0; k * 100 < 5000; k++)
                    {
                        if (isDischargeBReadyON) break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                // Wait makes the calling thread block until the polling task finishes, so the
                // method only returns once the write is confirmed or the time has run out.
                t.Wait();
                t.Dispose();
                if (!isDischargeBReadyON)
                {
                    // The retry calls DischargeBReadyON on the worker's thread, so this call
                    // returns at once without waiting for the next attempt.
                    using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                    {
                        backgroundWorker.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        { DischargeBReadyON(); };
                        // The completion handler is empty; nothing observes the result of the
                        // retry.
                        backgroundWorker.RunWorkerCompleted += delegate(object send, System.ComponentModel.RunWorkerCompletedEventArgs args) { };
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are written only to the log file. After an exception no further attempt
                // is made for this write.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }
        /// <summary>
        /// Completion callback for FpDischargeBReadyON. It ignores pointValue and only releases the
        /// polling loop in DischargeBReadyON.
        /// </summary>
        private void FpDischargeBReadyON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isDischargeBReadyON = true;
        }
        #endregion

        #region DischargeBReady 结束排料消息
        /// <summary>
        /// Mirrors DischargeBReadyON but writes "0". It uses its own protocol object
        /// FpDischargeBReadyOFF and its own flag, so a confirmation for the ON write cannot end the
        /// OFF wait, and the reverse.
        /// </summary>
        private void DischargeBReadyOFF()
        {
            try
            {
                // Cleared before the write for the same reason as in DischargeBReadyON: a quick
                // callback must not be overwritten.
                isDischargeBReadyOFF = false;
                Device Device = deviceService.listGroups.Where(g => g.Name == "Interaction").ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeBReady").FirstOrDefault();
                ((FatekProtocolYH)FpDischargeBReadyOFF).WriteSeriesData(deviceService.IP, int.Parse(deviceService.Port), deviceService.StationNo, CommandCode.WriteContinuousDiscrete, Device.IO_Address, new string[] { "0" });

                // Same 50 × 100 ms polling window as the ON path, about 5 seconds at most.
                Task t = new Task(() =>
                {
                    for (int k = 0; k * 100 < 5000; k++)
                    {
                        if (isDischargeBReadyOFF) break;
                        System.Threading.Thread.Sleep(100);
                    }
                });
                t.Start();
                t.Wait();
                t.Dispose();
                // If the write is unconfirmed, a BackgroundWorker calls this method again; that
                // call clears the flag and writes "0" once more.
                if (!isDischargeBReadyOFF)
                {
                    using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
                    {
                        backgroundWorker.DoWork += delegate(object send, System.ComponentModel.DoWorkEventArgs args)
                        { DischargeBReadyOFF(); };
                        backgroundWorker.RunWorkerCompleted += delegate(object send, System.ComponentModel.RunWorkerCompletedEventArgs args) { };
                        backgroundWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }
        /// <summary>
        /// Sets the flag that the polling loop in DischargeBReadyOFF checks; the point values are
        /// not used.
        /// </summary>
        private void FpDischargeBReadyOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            isDischargeBReadyOFF = true;
        }
        #endregion

        #region 主秤
        #region 主秤吸料
        /// <summary>
        /// Marks the host scale's suction as done. For any MachineType other than "1" it then calls
        /// AMeteringON, so on type "1" the metering output is not raised from here.
        /// </summary>
        private void HostScale_MeteringRunComplete(string ScaleType)
        {
            RealTimeValue.HostRealTimeValue.isSuction = true;
            if (SystemSetting.MachineType != "1")
                AMeteringON();
        }
        /// <summary>
        /// Kept as an empty handler; the metering flag event causes no action for the host scale.
        /// </summary>
        private void HostScale_MeteringFlagComplete(string ScaleType)
        {
        }
        #endregion

        #region 主秤带料
        /// <summary>
        /// isMiddleDischarge stays true from this event until HostScale_MiddleDischargeComplete
        /// clears it.
        /// </summary>
        private void HostScale_MiddleDischargeStart(string ScaleType)
        {
            RealTimeValue.HostRealTimeValue.isMiddleDischarge = true;
        }

        private void HostScale_MiddleDischargeComplete(string ScaleType)
        {
            RealTimeValue.HostRealTimeValue.isMiddleDischarge = false;
            // The accumulated metering value is reset to 0 once the middle bucket has been
            // emptied, before the shared completion logic runs.
            RealTimeValue.HostRealTimeValue.TotalMeteringValue = 0;

            MiddleDischargeComplete();
        }

        private void HostScale_MiddleDischargeCheck(string ScaleType)
        {
            // The check event only forwards to the shared MiddleStartDischarge; no host-specific
            // state changes here.
            MiddleStartDischarge();
        }
        #endregion

        #region 主秤排料
        /// <summary>
        /// Works as a test-and-set guard. The first call sets isDischarge and returns true, and
        /// later calls return false until HostScale_DischargeRunComplete clears the flag. Two start
        /// events in a row therefore yield true, then false.
        /// </summary>
        private bool HostScale_DischargeStart(string ScaleType)
        {
            if (!RealTimeValue.HostRealTimeValue.isDischarge)
            {
                RealTimeValue.HostRealTimeValue.isDischarge = true;
                return true;
            }
            else
                return false;
        }

        private void HostScale_DischargeRunComplete(string ScaleType)
        {
            // The scale's real-time message is cleared before isDischarge is reset, so a new
            // discharge can only start after the display is cleared.
            ClearRealTimeMassage(ScaleType);
            RealTimeValue.HostRealTimeValue.isDischarge = false;



        }
        private void HostScale_DischargeFlagComplete(string ScaleType)
        {
        }

        /// <summary>
        /// Forwards the scale type to the shared DischargeComplete, which is also used by the
        /// deputy and liquid scales.
        /// </summary>
        private void HostScale_DischargeComplete(string ScaleType)
        {
            DischargeComplete(ScaleType);
        }

        private void HostScale_DischargeCheck(string ScaleType)
        {
            // Suction is marked as undone before the discharge starts, which ends the state set in
            // HostScale_MeteringRunComplete.
            RealTimeValue.HostRealTimeValue.isSuction = false;
            ScaleDischarge(ScaleType);
        }
        #endregion
        #endregion

        #region 副秤

        #region 副秤吸料
        /// <summary>
        /// Same as the host-scale handler, but it sets DeputyRealTimeValue and only calls
        /// AMeteringON when MachineType is not "1".
        /// </summary>
        private void DeputyScale_MeteringRunComplete(string ScaleType)
        {
            RealTimeValue.DeputyRealTimeValue.isSuction = true;
            if (SystemSetting.MachineType != "1")
                AMeteringON();
        }
        private void DeputyScale_MeteringFlagComplete(string ScaleType)
        {
        }
        #endregion

        #region 副秤带料
        private void DeputyScale_MiddleDischargeStart(string ScaleType)
        {
            RealTimeValue.DeputyRealTimeValue.isMiddleDischarge = true;
        }

        /// <summary>
        /// Resets the deputy scale's middle-discharge flag and total metering value to 0 before the
        /// shared MiddleDischargeComplete.
        /// </summary>
        private void DeputyScale_MiddleDischargeComplete(string ScaleType)
        {
            RealTimeValue.DeputyRealTimeValue.isMiddleDischarge = false;
            RealTimeValue.DeputyRealTimeValue.TotalMeteringValue = 0;

            MiddleDischargeComplete();
        }

        private void DeputyScale_MiddleDischargeCheck(string ScaleType)
        {
            MiddleStartDischarge();
        }
        #endregion

        #region 副秤排料
        /// <summary>
        /// Test-and-set guard on DeputyRealTimeValue.isDischarge. It returns true only when no
        /// deputy discharge is marked as running.
        /// </summary>
        private bool DeputyScale_DischargeStart(string ScaleType)
        {
            if (!RealTimeValue.DeputyRealTimeValue.isDischarge)
            {
                RealTimeValue.DeputyRealTimeValue.isDischarge = true;
                return true;
            }
            else
                return false;
        }

        private void DeputyScale_DischargeRunComplete(string ScaleType)
        {
            // Clears the deputy message, then releases the guard used by
            // DeputyScale_DischargeStart.
            ClearRealTimeMassage(ScaleType);
            RealTimeValue.DeputyRealTimeValue.isDischarge = false;


        }
        private void DeputyScale_DischargeFlagComplete(string ScaleType)
        {
        }

        private void DeputyScale_DischargeComplete(string ScaleType)
        {
            DischargeComplete(ScaleType);
        }

        private void DeputyScale_DischargeCheck(string ScaleType)
        {
            // Ends the deputy suction state before handing the scale type to ScaleDischarge.
            RealTimeValue.DeputyRealTimeValue.isSuction = false;
            ScaleDischarge(ScaleType);
        }
        #endregion
        #endregion

        #region 液体秤
        #region 液体秤吸料
        /// <summary>
        /// Liquid-scale counterpart of the metering handlers: it sets LiquidRealTimeValue.isSuction
        /// and calls AMeteringON unless MachineType is "1".
        /// </summary>
        private void LiquidScale_MeteringRunComplete(string ScaleType)
        {
            RealTimeValue.LiquidRealTimeValue.isSuction = true;
            if (SystemSetting.MachineType != "1")
                AMeteringON();
        }
        private void LiquidScale_MeteringFlagComplete(string ScaleType)
        {
        }
        #endregion


        #region 液体秤带料
        private void LiquidScale_MiddleDischargeStart(string ScaleType)
        {
            RealTimeValue.LiquidRealTimeValue.isMiddleDischarge = true;
        }

        private void LiquidScale_MiddleDischargeComplete(string ScaleType)
        {
            // Same reset as the host and deputy scales, applied to LiquidRealTimeValue.
            RealTimeValue.LiquidRealTimeValue.isMiddleDischarge = false;
            RealTimeValue.LiquidRealTimeValue.TotalMeteringValue = 0;

            MiddleDischargeComplete();
        }

        private void LiquidScale_MiddleDischargeCheck(string ScaleType)
        {
            MiddleStartDischarge();
        }
        #endregion

        #region 液体秤排料
        private void LiquidScale_DischargeRunComplete(string ScaleType)
        {
            ClearRealTimeMassage(ScaleType);
            // Releases the guard that LiquidScale_DischargeStart checks, after the liquid scale's
            // message has been cleared.
            RealTimeValue.LiquidRealTimeValue.isDischarge = false;


        }
        private void LiquidScale_DischargeFlagComplete(string ScaleType)
        {
        }

        /// <summary>
        /// Returns true and sets isDischarge only if the liquid scale is not already discharging;
        /// otherwise it returns false and changes nothing.
        /// </summary>
        private bool LiquidScale_DischargeStart(string ScaleType)
        {
            if (!RealTimeValue.LiquidRealTimeValue.isDischarge)
            {
                RealTimeValue.LiquidRealTimeValue.isDischarge = true;
                return true;
            }
            else
                return false;
        }

        private void LiquidScale_DischargeComplete(string ScaleType)
        {
            DischargeComplete(ScaleType);
        }

        private void LiquidScale_DischargeCheck(string ScaleType)
        {
            // Suction is cleared before ScaleDischarge, in the same order as the other two scales.
            RealTimeValue.LiquidRealTimeValue.isSuction = false;
            ScaleDischarge(ScaleType);
        }
        #endregion
        #endregion

        #region 胶料称
        /// <summary>
        /// 胶料投料绑定投料称编号，主秤请求
        /// </summary>
        private void Rubber_Station_CallComplete()
        {
            try
            {
                // Only the first section in MiddleDischarge state is used. The laser device runs
                // only when ProcessConfirmation accepts that section with "IN0"; otherwise nothing
                // happens.
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                {
                    SectionFormula sfml = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                    if (sfml != null)
                    {
                        if (ProcessConfirmation(sfml.Section, "IN0"))
                        {
                            Rubber_Station.MiddleDischargeLaserDeviceRun();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }

        /// <summary>
        /// 胶料投料绑定投料称编号，投料称吸料完成
        /// </summary>
        private void Rubber_Station_MeteringComplete()
        {
            try
            {
                // Any section still in MiddleDischarge takes precedence. While one exists nothing
                // is started, and only when none is left does a section in Discharge state start
                // DischargeLaserDeviceRun.
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                { }
                else
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                    {
                        Rubber_Station.DischargeLaserDeviceRun();
                    }
                }
                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }

        /// <summary>
        /// 投料完成后再次判断当前工单是否还有未投料的
        /// </summary>
        private void Rubber_Station_DischargeComplete()
        {
            try
            {
                // Nothing happens unless the rubber station is in auto mode.
                if (RealTimeValue.autoRubberNotify.AutoModel)
                {
                        #region 胶料自动生产第一条为发送指令料，已下载
                        // When downloaded sections are waiting, the first one becomes Metering,
                        // but only while no section is in Discharge state. Its section is then
                        // recorded as current and a metering run starts.
                        if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                // Reads the first Metering entry in list order, which is the entry
                                // just promoted unless an earlier entry was already Metering.
                                RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                Rubber_Station.MeteringRun();
                            }
                        }
                        #endregion
                        else
                        {
                            // This branch runs when no downloaded section is waiting. A new batch
                            // formula is loaded only while batches remain; for example, with
                            // CurrentRubberBatch 3 and FinishBatch 5 it reloads, and at 5 it does
                            // nothing.
                            if (RealTimeValue.currentRubberNotify.CurrentRubberBatch < RealTimeValue.currentRubberNotify.FinishBatch)
                            {
                                if (listWorkOrders.Count > 0)
                                    UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                                // The promotion is repeated on whatever the reload added, with the
                                // same condition that no section is in Discharge state.
                                if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                                {
                                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                                    {
                                        listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                        RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                        Rubber_Station.MeteringRun();
                                    }
                                }
                            }
                        }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }

        #region
        /// <summary>
        /// 投料完成后自动触发带料动作
        /// </summary>
        private void Rubber_Station_MiddleDischargeStart(string ScaleType)
        {
            // This flag stays set until Rubber_Station_MiddleDischargeComplete clears it.
            RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
        }
        #endregion

        /// <summary>
        /// 带料完成后再次判断当前工单是否还有未投料的
        /// </summary>
        /// <param name="ScaleType">投料称的称编号</param>
        private void Rubber_Station_MiddleDischargeComplete(string ScaleType)
        {
            try
            {
                RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                // Only the first MiddleDischarge section receives the process confirmations. They
                // run in the order first confirmation, state update, last confirmation, all with
                // "IN0".
                SectionFormula sfml = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                if (sfml != null)
                {
                    FirstProcessConfirmation(sfml.Section, "IN0");
                    UpdateProcessState(sfml.Section, "IN0");
                    LastProcessConfirmation(sfml.Section, "IN0");
                }
                // Every MiddleDischarge entry is removed, including any beyond the first, so the
                // next-discharge check below no longer sees them.
                listRubberSectionFormulaModels.RemoveAll(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge);

                arrLog = new ArrayList();
                arrLog.Add("胶磅中间桶或主磅中间桶排料完成,开始执行判断下一个料是否是主料，显示备妥"); Log.GetIns().WriteReadmeLog(arrLog);
                RubberDischargeCompleteNextDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }

        /// <summary>
        /// 自动处理称量完成动作
        /// </summary>
        private void Rubber_Station_AutoComplete()
        {
            // There are three paths: data collection on with the same work order, data collection
            // on with a new work order, and data collection off. Each clears the section list,
            // sets CurrentRubberBatch, reloads the formula of listWorkOrders[0] if any work order
            // exists, and then promotes the first downloaded section to Metering.
            try
            {
                if (SystemSetting.DataCollection)
                {
                    if (CurrentWorkOrder.WorkOrderNo == RealTimeValue.processNotify.WorkOrderNo)
                    {//无需重新下单
                        // RubberProcessStep is evaluated before the list is cleared. Its result,
                        // 0, -1 or any other value, picks the batch number below.
                        int step = RubberProcessStep();
                        listRubberSectionFormulaModels.Clear();

                        if (step == 0)//胶料称不包含PE小料时才批次减一
                        {
                            // Example: with CurrentBatch 4 and step 0, the rubber batch becomes 3
                            // before the formula is reloaded.
                            RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.CurrentBatch - 1;

                            if (listWorkOrders.Count > 0)
                                UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        else//直接下发包含小料判断
                        {
                            if (step == -1)
                            {
                                // For step -1 the rubber batch equals CurrentBatch, with no minus
                                // one.
                                RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.CurrentBatch;

                                if (listWorkOrders.Count > 0)
                                    UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                            }
                            else
                            {
                                RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.CurrentBatch - 1;

                                if (listWorkOrders.Count > 0)
                                    UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                                // This removal runs after the reload, so it filters the reloaded
                                // sections. IndexOf(...) == 0 means the section code starts with
                                // "0711" or "0708".
                                listRubberSectionFormulaModels.RemoveAll(fMaterialSection => (fMaterialSection.Section.IndexOf("0711") == 0) || (fMaterialSection.Section.IndexOf("0708") == 0));
                            }
                        }
                        #region 胶料自动生产第一条为发送指令料，已下载
                        // Unlike Rubber_Station_DischargeComplete, this promotion is blocked by an
                        // existing Metering entry rather than by a Discharge entry.
                        if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                            {
                                listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                Rubber_Station.MeteringRun();
                            }
                        }
                        #endregion
                    }
                    else
                    {//有新的工单需要重新下排料单
                        // A new work order means the list is cleared and the batch is taken as-is,
                        // so the promotion below only sees entries added by the reload.
                        listRubberSectionFormulaModels.Clear();
                        RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.CurrentBatch;
                        if (listWorkOrders.Count > 0)
                            UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                        #region 胶料自动生产第一条为发送指令料，已下载
                        if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                            {
                                listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                Rubber_Station.MeteringRun();
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // With data collection off, the steps match the new-work-order path: clear the
                    // list, take CurrentBatch, reload the formula, then promote the first
                    // downloaded section.
                    listRubberSectionFormulaModels.Clear();
                    RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.CurrentBatch;
                    if (listWorkOrders.Count > 0)
                        UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                    #region 胶料自动生产第一条为发送指令料，已下载
                    if (listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                    {
                        if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                        {
                            listRubberSectionFormulaModels.Where(wm => wm.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                            RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                            Rubber_Station.MeteringRun();
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }

        /// <summary>
        /// 手动处理称量完成动作
        /// </summary>
        private void Rubber_Station_ManualComplete()
        {
            try
            {
                // Uses the one-argument ProcessConfirmation overload with "IN0" only; no section
                // is passed and the section list is not changed here.
                ProcessConfirmation("IN0");
                arrLog = new ArrayList();
                arrLog.Add("胶料称手动操作,开始执行判断下一个料是否是主料，显示备妥"); Log.GetIns().WriteReadmeLog(arrLog);
                // Both the manual path and middle-discharge completion end in
                // RubberDischargeCompleteNextDischarge.
                RubberDischargeCompleteNextDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FileOnly);
            }
        }
        #endregion

        #region 数据采集
        /// <summary>
        /// Data-upload events are received here but cause no action.
        /// </summary>
        private void Scale_DataUploadRun(string ScaleType)
        {

        }
        #endregion
    }
}
