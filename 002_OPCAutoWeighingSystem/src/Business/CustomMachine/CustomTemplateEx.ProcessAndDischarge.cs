/*
 * Drives the PC-side batching control for the feeding system: it registers a PC-ready signal with
 * an OPC server and retries failed writes, builds the empty bin and line lists, and copies the
 * matching line's work order into CurrentProcessWorkOrder as each batch is processed. The two
 * judge methods scan the AutoDischarge scale formulas of CurrentWorkOrder to find the lowest
 * unfinished section and decide whether every scale has reached discharge for it. The measurement
 * methods run on BackgroundWorker threads and move the section states of CurrentProcessWorkOrder
 * through Weighing and WeighingCompleted. InitLoadPCReady must have created IOPCGroupPCReady
 * before PCReady is called, because PCReady writes through that group.
 */
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;
using Models;
using NetRsDevice;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.BLL;
using OPC.AutoWeighingSystem.Model;
using OPC.AutoWeighingSystem.Model.SysInfo;
using OPC.CustomControl;
using OPCDeviceService;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AutoScale;
using LogType = Common.Log.LogType;


namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自定义控件
    /// 投料系统
    /// </summary>
    public partial class CustomTemplateEx : Control
    {
        /// <summary>
        /// 初始化OPC变量
        /// PC进入就绪
        /// </summary>
        void InitLoadPCReady()
        {
            try
            {
                // Creating the OPC group runs on a worker thread, so this method returns at once
                // and the group field may still be null for a short time after it returns.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {

                            // The group is named "PCReady" and is bound to IDeviceChannel; later
                            // writes from PCReady go through this same object and reference its
                            // DeviceGroup.TransactionID.
                            IOPCGroupPCReady = IOPCServer.CreateGroup(IDeviceChannel, "PCReady", null);
                            // Subscribing here is what routes every completion of a PCReady write
                            // back to IOPCGroupPCReady_AsyncWriteComplete, which logs the result,
                            // sets the running state and retries on failure.
                            IOPCGroupPCReady.AsyncWriteComplete += IOPCGroupPCReady_AsyncWriteComplete;
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                        }

                    };
                    worker.RunWorkerCompleted += (send, args) =>
                    {

                    };
                    // The completed handler is empty, so success or failure of group creation is
                    // visible only through the error log written in DoWork.
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }
        }

        /// <summary>
        /// 写反馈信号
        /// </summary>
        /// <param name="value">反馈信号</param>
        public void PCReady(bool value)
        {
            try
            {
                // A write is sent only while isPCReady is true; otherwise the call is logged as
                // still in progress and dropped. The completion callback is what sets isPCReady to
                // true.
                if (!isPCReady)
                {
                    arrLog = new System.Collections.ArrayList();
                    arrLog.Add(" PCReady写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.LADC);
                    return;
                }
                // The write is started on a separate task so the caller is not held by the OPC
                // call; its result arrives later in the AsyncWriteComplete handler, not here.
                Task task = new Task(() =>
                {
                    Object[] objects1 = new Object[1];
                    objects1[0] = value;
                    // A single value is written to the tag list in
                    // Constant.OPC_WEIGHT_OPCContent.OpcTags; the null second argument is passed
                    // to AsyncWrite as given.
                    IOPCGroupPCReady.AsyncWrite(Constant.OPC_WEIGHT_OPCContent.OpcTags, null,objects1);
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }
        }


        /// <summary>
        /// OPC 异步写  回调
        /// </summary>
        /// <param name="ItemValues">值结合</param>
        /// <param name="requestHandle">标记</param>
        void IOPCGroupPCReady_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // isPCReady is set before any checks, so a later PCReady call is accepted whether
                // this write succeeded or failed.
                isPCReady = true;
                int intRequestHandle;
                // If the handle text is not an integer, TryParse leaves intRequestHandle at 0,
                // which then takes the "False" branches unless TransactionID is also 0.
                int.TryParse(requestHandle.ToString(), out intRequestHandle);
                // The write counts as successful only when ItemValues is present and no item has a
                // false ResultID; a null array is treated as a failure and leads to a rewrite.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    // Which branch runs is decided by comparing the returned handle with the
                    // group's current TransactionID, not by the value that was written; only the
                    // matching case logs "True" and sets MState.
                    if (intRequestHandle == IOPCGroupPCReady.DeviceGroup.TransactionID)
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("PC PCReady True 成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.LADC);
                        // Setting MState to Ready is the only state change this callback makes; it
                        // happens only on a successful write whose handle matches the transaction
                        // ID.
                        MState = SystemEnum.RunningState.Ready;
                    }
                    else
                    {

                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("PC PCReady False 成功");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.LADC);
                    }

                }
                else
                {
                    // On failure the same handle comparison chooses whether true or false is
                    // written again.
                    if (intRequestHandle == IOPCGroupPCReady.DeviceGroup.TransactionID)
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("PC PCReady True 失败，重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.LADC);
                        // Each failed completion starts another write from inside this callback,
                        // so writes repeat until one succeeds; no retry count is kept here.
                        PCReady(true);
                    }
                    else
                    {
                        arrLog = new System.Collections.ArrayList();
                        arrLog.Add("PC PCReady False 失败，重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.LADC);
                        // Rewriting false mirrors the true branch above; because isPCReady was
                        // already set, PCReady does not drop this call.
                        PCReady(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }
        }

        /// <summary>
        /// Starts a background task whose loop only sleeps in one-second steps and never leaves the
        /// loop, so the task keeps running for the life of the process once started.
        /// </summary>
        private void GetOPCServerState()
        {
            try
            {
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        // The loop has no exit condition and no work besides the sleep, so the
                        // catch below is reached only if the sleep itself throws.
                        while (true)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }
        }

        /// <summary>
        /// 初始化一次料仓名称列表
        /// </summary>
        /// <returns></returns>
        private bool InitFunction()
        {
            try
            {
                // The list is cleared first so that calling this again rebuilds the entries
                // instead of appending a second set.
                listEmptyFormulaDetails.Clear();
                // The number of bins comes from the length strConduitNo already has; this method
                // fills it in but does not size it.
                for (int i = 0; i < strConduitNo.Length; i++)
                {
                    // Labels are one-based and two-digit padded: index 0 gives "NO.01", index 11
                    // gives "NO.12", and index 99 gives "NO.100".
                    strConduitNo[i] = "NO." + (i + 1).ToString("00");
                    FormulaDetailModel formulaDetailModel = new FormulaDetailModel();
                    formulaDetailModel.ConduitNo = "NO." + (i + 1).ToString("00");
                    formulaDetailModel.ConduitNoSort = i + 1;
                    // ConduitNoSort is one-based (1, 2, ...) while Sequence keeps the zero-based
                    // array index, so the two always differ by one for each entry.
                    formulaDetailModel.Sequence = i;
                    listEmptyFormulaDetails.Add(formulaDetailModel);
                }

                // Only two production lines, "A" and "B", are set up; DLAW scales later choose
                // their department number by comparing LineNo with "A".
                strLineNo = new string[] { "A", "B" };
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                // A false return means the lists may be partly built, since entries added before
                // the exception stay in place.
                return false;
            }
        }

        /// <summary>
        /// 生产工单监控--投料过程更新
        /// </summary>
        protected void OnUpdateCurrentProcessDetail(string LineNo)
        {
            try
            {
                // The first work order whose LineNo matches is used; if none matches, nothing is
                // updated and CurrentProcessWorkOrder keeps its previous contents.
                WorkOrderModel workOrderModel = listWorkOrders.Where(ln => ln.LineNo == LineNo).FirstOrDefault();
                if (workOrderModel != null)
                {
                    // The batch counter on the shared work order is advanced before copying, so
                    // CurrentBatch below already holds the new number; for example a counter of 2
                    // becomes 3 and CurrentBatch is set to 3.
                    workOrderModel.CurrentProcessBatch += 1;
                    // Dispose is called on the current object before its fields are refilled, so
                    // it is reused for the new batch rather than replaced.
                    CurrentProcessWorkOrder.Dispose();
                    CurrentProcessWorkOrder.WorkOrderNo = workOrderModel.WorkOrderNo;
                    CurrentProcessWorkOrder.FormulaNo = workOrderModel.FormulaNo;
                    CurrentProcessWorkOrder.CurrentBatch = workOrderModel.CurrentProcessBatch;
                    CurrentProcessWorkOrder.Batch = workOrderModel.FinishBatch;
                    CurrentProcessWorkOrder.FinishBatch = workOrderModel.FinishBatch;
                    CurrentProcessWorkOrder.LineNo = workOrderModel.LineNo;
                    //工艺配置
                    foreach (ProcessConfigModel processConfigModelTmp in workOrderModel.listProcessConfigModels)
                    {
                        // Each process step is copied into a new object, so later state changes on
                        // CurrentProcessWorkOrder do not alter the step list held by the source
                        // work order.
                        ProcessConfigModel processConfigModel = new ProcessConfigModel();
                        processConfigModel.ProcessType = processConfigModelTmp.ProcessType;
                        processConfigModel.Condition = processConfigModelTmp.Condition;
                        processConfigModel.ConfigCode = processConfigModelTmp.ConfigCode;
                        processConfigModel.DownTime = processConfigModelTmp.DownTime;
                        processConfigModel.MixingTime = processConfigModelTmp.MixingTime;
                        processConfigModel.Pressure = processConfigModelTmp.Pressure;
                        // Every copied step starts with ProcessContinue and the Default step
                        // state, regardless of the state the source step was in, so the new batch
                        // runs its steps from the beginning.
                        processConfigModel.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                        processConfigModel.ProcessMassage = processConfigModelTmp.ProcessMassage;
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                        processConfigModel.SN = processConfigModelTmp.SN;
                        processConfigModel.Speed = processConfigModelTmp.Speed;
                        processConfigModel.StepNo = processConfigModelTmp.StepNo;
                        processConfigModel.Temperature = processConfigModelTmp.Temperature;
                        processConfigModel.TippingBucketTime = processConfigModelTmp.TippingBucketTime;
                        processConfigModel.Type = processConfigModelTmp.Type;
                        processConfigModel.UpTime = processConfigModelTmp.UpTime;
                        processConfigModel.WordCode = processConfigModelTmp.WordCode;
                        processConfigModel.WorkOrderNo = processConfigModelTmp.WorkOrderNo;
                        // Copied steps are appended in the same order as the source list, which
                        // keeps the StepNo sequence as configured.
                        CurrentProcessWorkOrder.listProcessConfigModels.Add(processConfigModel);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }
        }

        /// <summary>
        ///  生产工单监控--投料过程状态更新
        /// </summary>
        protected void OnUpdateCurrentProcessState()
        {
            try
            {
                // The work order is found by the line stored in CurrentProcessWorkOrder, so
                // OnUpdateCurrentProcessDetail must have filled LineNo first for a match to be
                // found.
                WorkOrderModel workOrderModel = listWorkOrders.Where(ln => ln.LineNo == CurrentProcessWorkOrder.LineNo).FirstOrDefault();
                if (workOrderModel != null)
                {
                    // This copies the batch number back from the processing copy to the shared
                    // work order, the reverse direction of OnUpdateCurrentProcessDetail.
                    workOrderModel.CurrentProcessBatch = CurrentProcessWorkOrder.CurrentBatch;
                }
                // The step reset runs even when no work order matched, so the step states are
                // always cleared for the next pass through the process.
                foreach (ProcessConfigModel processConfigModel in CurrentProcessWorkOrder.listProcessConfigModels)
                {
                    processConfigModel.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                    processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }
        }

        /// <summary>
        /// 单秤投料判断
        /// </summary>
        /// <param name="Step">步序</param>
        /// <returns>返回是否完成投料</returns>
        protected bool SingleDischargeJudge(out int Step)
        {
            // isComplete starts true and is only ever cleared, so it stays true only if no check
            // below rejects the section.
            bool isComplete = true;
            // mSection stays 0 when every section of every AutoDischarge formula is
            // DischargeComplete, and 0 is later treated as not complete.
            int mSection = 0;
            try
            {
                // bSection marks that no unfinished section has been found yet; the first formula
                // with one sets the starting minimum and later formulas can only lower it.
                bool bSection = true;
                // Only AutoDischarge formulas of CurrentWorkOrder are scanned, not
                // CurrentProcessWorkOrder, and formulas whose section list is null are skipped.
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                {
                    ScaleFormulaModel scaleFormulaModel = item;
                    if (scaleFormulaModel.listSectionFormulas != null)
                    {
                        if (bSection)
                        {
                            // A section is unfinished when its state is anything other than
                            // DischargeComplete; the smallest Section number among those becomes
                            // the candidate step.
                            if (scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                            {
                                mSection = scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Min(s => s.Section);
                                bSection = false;
                            }
                        }
                        else
                        {
                            if (scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Count() > 0)
                            {
                                int tempSection;
                                tempSection = scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete).Min(s => s.Section);
                                // Across scales the lowest unfinished section wins. Example: scale
                                // A has sections 1 complete and 2 unfinished, scale B has 1
                                // unfinished, so mSection ends at 1.
                                if (tempSection < mSection)
                                    mSection = tempSection;
                            }
                        }
                    }

                }

                // The second pass runs only when at least one unfinished section was found.
                if (!bSection)
                {

                    foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                    {
                        ScaleFormulaModel scaleFormulaModel = item;
                        if (scaleFormulaModel.listSectionFormulas != null)
                        {
                            // Each scale is checked at the chosen section number; a scale with no
                            // section of that number does not affect the result.
                            SectionFormulaModel sectionFormulaModel = scaleFormulaModel.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                // The step is complete only if every scale that has this section
                                // is in the Discharge state. Example: at section 2, scale A in
                                // Discharge and scale B in Weighing gives false with Step 2.
                                if (sectionFormulaModel.sectionFormulaState != Business.Common.SystemManage.SystemEnum.SectionFormulaEnum.Discharge)
                                {
                                    isComplete = false;
                                }
                            }
                        }

                    }
                }
                // A step of 0 is never reported as complete, which also covers the case where all
                // sections were already DischargeComplete.
                if (mSection == 0)
                    isComplete = false;

                Step = mSection;
                return isComplete;
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                // On an exception Step still returns whatever minimum had been found so far, but
                // the result is always false.
                Step = mSection;
                return false;
            }
        }


        /// <summary>
        /// 单秤完成判断
        /// </summary>
        /// <param name="Step">步序</param>
        /// <returns>返回是否完成投料</returns>
        protected bool MiddleDischargeJudge(out int Step)
        {
            bool isComplete = true;
            int mSection = 0;
            try
            {
                bool bSection = true;
                // Same scan as SingleDischargeJudge, but a section counts as unfinished when its
                // state is anything other than MiddleDischargeComplete.
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                {
                    ScaleFormulaModel scaleFormulaModel = item;
                    if (scaleFormulaModel.listSectionFormulas != null)
                    {
                        if (bSection)
                        {
                            // The lowest such section across all AutoDischarge scales becomes the
                            // step; the first scale sets it and later scales can only lower it.
                            if (scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                mSection = scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Min(s => s.Section);
                                bSection = false;
                            }
                        }
                        else
                        {
                            if (scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                int tempSection;
                                tempSection = scaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState != SystemEnum.SectionFormulaEnum.MiddleDischargeComplete).Min(s => s.Section);
                                if (tempSection < mSection)
                                    mSection = tempSection;
                            }
                        }
                    }

                }

                if (!bSection)
                {

                    foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge))
                    {
                        ScaleFormulaModel scaleFormulaModel = item;
                        if (scaleFormulaModel.listSectionFormulas != null)
                        {
                            SectionFormulaModel sectionFormulaModel = scaleFormulaModel.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                // Completion requires every scale that has the chosen section to
                                // be in MiddleDischarge; Discharge or any other state gives false.
                                if (sectionFormulaModel.sectionFormulaState != Business.Common.SystemManage.SystemEnum.SectionFormulaEnum.MiddleDischarge)
                                {
                                    isComplete = false;
                                }
                            }
                        }

                    }
                }
                // Step is assigned before the zero check, so a caller receives 0 together with
                // false when no unfinished section exists.
                Step = mSection;
                if (mSection == 0)
                    isComplete = false;

                return isComplete;
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// 计量ON
        /// </summary>
        /// <param name="ScaleType">计量称类型</param>
        /// <param name="MeasurementIndex">计量顺序</param>
        private void MeasurementON(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            try
            {
                // The start of measurement is logged to a per-scale file whose name is the scale
                // type followed by "MeasuringSignals", which keeps each scale's signals apart.
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("计量开始");
                arrLog.Add("磅秤：" + ScaleType.ToString());
                arrLog.Add("计量顺序：" + MeasurementIndex);
                Log.GetIns().WriteReadmeLog(arrLog, LogType.ProductionDetail, ScaleType.ToString() + "MeasuringSignals");
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    // The state changes run on a worker thread, so the section states are updated
                    // after this method returns and callers cannot rely on them right away.
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Each entry of CurrentProcessWorkOrder that is AutoDischarge with the
                            // given scale type and measurement index is handled; all others are
                            // skipped.
                            foreach (ScaleFormulaModel item in CurrentProcessWorkOrder.listScaleFormulas)
                            {
                                if (!(item.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge && item.ScaleType == ScaleType && item.MeasurementIndex == MeasurementIndex))
                                {
                                    continue;
                                }
                                ScaleFormulaModel scaleFormulaModel = item;
                                Department department = new Department();
                                string LineNo = scaleFormulaModel.LineNo;
                                // The switch maps each scale type to a department and department
                                // number; a type not listed makes the worker return, which ends
                                // the loop and leaves the remaining entries unchanged.
                                switch (scaleFormulaModel.ScaleType)
                                {
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CX01:
                                        // Formatting with "00" and parsing back gives the same
                                        // number, for example index 3 becomes "03" and then 3, so
                                        // the department equals the measurement index and the
                                        // fallback of 1 applies only if parsing fails.
                                        if (!int.TryParse(scaleFormulaModel.MeasurementIndex.ToString("00"), out department.RsDepartment))
                                            department.RsDepartment = 1;
                                        department.RsDepartNum = 1;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CX02:
                                        // For CX02 an index of 0 gives department 1, while other
                                        // indexes give the index itself as department.
                                        if (scaleFormulaModel.MeasurementIndex == 0)
                                        {
                                            department.RsDepartment = 1;
                                            department.RsDepartNum = 1;
                                        }
                                        else
                                        {
                                            if (!int.TryParse(scaleFormulaModel.MeasurementIndex.ToString("00"), out department.RsDepartment))
                                                department.RsDepartment = 1;
                                            department.RsDepartNum = 1;
                                        }
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CXF1:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;

                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.DLAW:
                                        // DLAW always uses department 2, with department number 1
                                        // for line "A" in any letter case and 2 for any other
                                        // line; a null LineNo would throw and be logged by the
                                        // catch below.
                                        department.RsDepartment = 2;

                                        if (LineNo.ToUpper() == "A")
                                        {
                                            department.RsDepartNum = 1;
                                        }
                                        else
                                        {
                                            department.RsDepartNum = 2;
                                        }
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE1:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE2:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE3:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    default:
                                        return;
                                }
                                // The states changed are not limited to the matched scale: every
                                // AutoDischarge formula except FCS with the same measurement index
                                // is included, whatever its scale type.
                                ScaleFormulaModel[] listScaleFormulModels = CurrentProcessWorkOrder.listScaleFormulas.Where(fts => fts.ScaleType != Business.Common.SystemManage.SystemEnum.ScaleType.FCS && fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge && fts.MeasurementIndex == MeasurementIndex).ToArray();
                                foreach (ScaleFormulaModel itemScaleFormulaModel in listScaleFormulModels)
                                {
                                    foreach (SectionFormulaModel itemSectionFormulaModel in itemScaleFormulaModel.listSectionFormulas)
                                    {
                                        // Sections already DischargeComplete keep that state; all
                                        // others, whatever their current state, become Weighing.
                                        if (itemSectionFormulaModel.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete)
                                        {
                                            itemSectionFormulaModel.sectionFormulaState = SystemEnum.SectionFormulaEnum.Weighing;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                        }

                    };
                    worker.RunWorkerCompleted += (send, args) =>
                    {

                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }

        }


        /// <summary>
        /// 计量OFF
        /// </summary>
        /// <param name="ScaleType">计量称类型</param>
        /// <param name="MeasurementIndex">计量顺序</param>
        private void oldMeasurementOFF(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Only the first AutoDischarge formula matching the scale type and
                            // measurement index is used; if there is none the worker does nothing.
                            ScaleFormulaModel scaleFormulaModel = CurrentProcessWorkOrder.listScaleFormulas.Where(fts => fts.ScaleType == ScaleType && fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge && fts.MeasurementIndex == MeasurementIndex).FirstOrDefault();
                            if (scaleFormulaModel != null)
                            {
                                Department department = new Department();
                                // The department mapping is the same as in MeasurementON; here it
                                // is passed to RsCommon to address the main scale.
                                switch (scaleFormulaModel.ScaleType)
                                {
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CX01:
                                        if (!int.TryParse(scaleFormulaModel.MeasurementIndex.ToString("00"), out department.RsDepartment))
                                            department.RsDepartment = 1;
                                        department.RsDepartNum = 1;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CX02:
                                        if (scaleFormulaModel.MeasurementIndex == 0)
                                        {
                                            department.RsDepartment = 1;
                                            department.RsDepartNum = 1;
                                        }
                                        else
                                        {
                                            if (!int.TryParse(scaleFormulaModel.MeasurementIndex.ToString("00"), out department.RsDepartment))
                                                department.RsDepartment = 1;
                                            department.RsDepartNum = 1;
                                        }
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CXF1:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;

                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.DLAW:
                                        department.RsDepartment = 2;

                                        if (scaleFormulaModel.LineNo.ToUpper() == "A")
                                        {
                                            department.RsDepartNum = 1;
                                        }
                                        else
                                        {
                                            department.RsDepartNum = 2;
                                        }
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE1:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE2:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE3:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2; ;
                                        break;
                                    default:
                                        return;
                                }
                                // The main scale is first asked whether measurement is complete,
                                // with 10 * 1000 = 10000 passed as the last argument.
                                if (RsCommon.MainScaleComplete((int)department.RsDepartment, (int)department.RsDepartNum, 10 * 1000))
                                {
                                    // When the scale reports completion, every non-FCS
                                    // AutoDischarge formula with this measurement index is
                                    // updated, not only the scale that was queried.
                                    ScaleFormulaModel[] listScaleFormulModels = CurrentProcessWorkOrder.listScaleFormulas.Where(fts => fts.ScaleType != Business.Common.SystemManage.SystemEnum.ScaleType.FCS && fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge && fts.MeasurementIndex == MeasurementIndex).ToArray();
                                    foreach (ScaleFormulaModel itemScaleFormulaModel in listScaleFormulModels)
                                    {
                                        foreach (SectionFormulaModel itemSectionFormulaModel in itemScaleFormulaModel.listSectionFormulas)
                                        {
                                            if (itemSectionFormulaModel.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete)
                                            {
                                                // Sections already DischargeComplete are left as
                                                // they are; all other sections become
                                                // WeighingCompleted.
                                                itemSectionFormulaModel.sectionFormulaState = SystemEnum.SectionFormulaEnum.WeighingCompleted;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //请求主秤状态
                                    if (RsCommon.Rs_RMTMsg_RequestState((int)department.RsDepartment))
                                    {
                                        //主秤状态，0(MRMT_RUN)：运行状态、4(MRMT_TA_WAIT)：等待去皮、5(MRMT_MEASURE_WAIT)：等待计量
                                        if (RsCommon.MainScaleState((int)department.RsDepartment, (int)department.RsDepartNum, 10 * 1000))
                                        {
                                            //发送指令下达(计量命令)
                                            if (RsCommon.Rs_RMTMsg_Measure((int)department.RsDepartment, (int)department.RsDepartNum))
                                            {
                                            }
                                        }
                                        else if (RsCommon.MainScaleState((int)department.RsDepartment, (int)department.RsDepartNum, 10 * 1000, 5))
                                        {
                                            //发送指令下达(计量开始)
                                            if (RsCommon.Rs_RMTMsg_MeasureStart((int)department.RsDepartment, (int)department.RsDepartNum))
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // When neither state check passes, no command is sent
                                            // and only a debug line is written, and only if debug
                                            // logging is on.
                                            if (Log.IsDebug)
                                            {
                                                Log.GetIns().WriteDebugLog(Log.Debug_Level.Instruction, "CustomTemplateEx->MeasurementOFF 主秤状态‘运行，5等待计量’");

                                            }
                                        }

                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {

                            Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                        }
                    };
                    worker.RunWorkerCompleted += (send, args) =>
                    {

                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }

        }

        /// <summary>
        /// 计量OFF
        /// </summary>
        /// <param name="ScaleType">计量称类型</param>
        /// <param name="MeasurementIndex">计量顺序</param>
        private void MeasurementOFF(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            try
            {
                // The end of measurement is logged to the same per-scale "MeasuringSignals" file
                // as the start, so each scale's file holds matching start and end entries.
                arrLog = new System.Collections.ArrayList();
                arrLog.Add("计量结束");
                arrLog.Add("磅秤：" + ScaleType.ToString());
                arrLog.Add("计量顺序：" + MeasurementIndex);
                Log.GetIns().WriteReadmeLog(arrLog, LogType.ProductionDetail, ScaleType.ToString() + "MeasuringSignals");
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Unlike oldMeasurementOFF, every matching entry is handled and no
                            // scale status is checked; the sections are marked finished directly.
                            foreach (ScaleFormulaModel item in CurrentProcessWorkOrder.listScaleFormulas)
                            {
                                if (!(item.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge && item.ScaleType == ScaleType && item.MeasurementIndex == MeasurementIndex))
                                {
                                    continue;
                                }
                                ScaleFormulaModel scaleFormulaModel = item;
                                Department department = new Department();
                                string LineNo = scaleFormulaModel.LineNo;
                                // The department mapping matches MeasurementON; an unlisted scale
                                // type makes the worker return at once, so later matching entries
                                // are not processed.
                                switch (scaleFormulaModel.ScaleType)
                                {
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CX01:
                                        if (!int.TryParse(scaleFormulaModel.MeasurementIndex.ToString("00"), out department.RsDepartment))
                                            department.RsDepartment = 1;
                                        department.RsDepartNum = 1;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CX02:
                                        if (scaleFormulaModel.MeasurementIndex == 0)
                                        {
                                            department.RsDepartment = 1;
                                            department.RsDepartNum = 1;
                                        }
                                        else
                                        {
                                            if (!int.TryParse(scaleFormulaModel.MeasurementIndex.ToString("00"), out department.RsDepartment))
                                                department.RsDepartment = 1;
                                            department.RsDepartNum = 1;
                                        }
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.CXF1:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;

                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.DLAW:
                                        department.RsDepartment = 2;

                                        if (LineNo.ToUpper() == "A")
                                        {
                                            department.RsDepartNum = 1;
                                        }
                                        else
                                        {
                                            department.RsDepartNum = 2;
                                        }
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE1:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE2:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2;
                                        break;
                                    case Business.Common.SystemManage.SystemEnum.ScaleType.XXE3:
                                        department.RsDepartment = 1;
                                        department.RsDepartNum = 2; ;
                                        break;
                                    default:
                                        return;
                                }

                                // As in MeasurementON, all non-FCS AutoDischarge formulas with
                                // this measurement index are included, whatever their scale type;
                                // a null section list throws and is logged below.
                                ScaleFormulaModel[] listScaleFormulModels = CurrentProcessWorkOrder.listScaleFormulas.Where(fts => fts.ScaleType != Business.Common.SystemManage.SystemEnum.ScaleType.FCS && fts.ScaleFormulaType == Business.Common.SystemManage.SystemEnum.FormulaType.AutoDischarge && fts.MeasurementIndex == MeasurementIndex).ToArray();
                                foreach (ScaleFormulaModel itemScaleFormulaModel in listScaleFormulModels)
                                {
                                    foreach (SectionFormulaModel itemSectionFormulaModel in itemScaleFormulaModel.listSectionFormulas)
                                    {
                                        // Sections that are DischargeComplete keep that state and
                                        // every other section becomes WeighingCompleted, matching
                                        // the completed branch of oldMeasurementOFF.
                                        if (itemSectionFormulaModel.sectionFormulaState != SystemEnum.SectionFormulaEnum.DischargeComplete)
                                        {
                                            itemSectionFormulaModel.sectionFormulaState = SystemEnum.SectionFormulaEnum.WeighingCompleted;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {

                            Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
                        }
                    };
                    worker.RunWorkerCompleted += (send, args) =>
                    {

                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WinFormShow);
            }

        }
    }
}
