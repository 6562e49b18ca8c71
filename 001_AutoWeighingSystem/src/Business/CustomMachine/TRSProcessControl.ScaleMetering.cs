/*
 * Drives up to three scales, picked by the codes "1", "2" and "3" (HostScale, DeputyScale,
 * LiquidScale), through metering, discharge, checking and a delayed middle-bucket discharge.
 * BatchStartMetering raises the metering flag for each auto-discharge formula that still has a
 * section in DownloadFormula state. Each later stage is an override called back when a scale
 * reports completion; it moves a section's meteringState on and signals that scale's next step.
 * After a check, MiddleStartDischarge picks the step and MainSacleMiddleDischarge schedules
 * per-scale timers that start the middle bucket. State passes through CurrentWorkOrder,
 * SystemClass.RealTimeValue and the shared arrayList log buffer.
 */
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using CustomControl;
using OPC.AutoWeighingSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LogType = Common.Log.LogType;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomMachine
{
	/// <summary>
	/// 锥形双螺旋控件制程
	/// </summary>
	public partial class TRSProcessControl : CustomTemplate
	{
        /// <summary>
        /// 流程日志内容
        /// </summary>
        private ArrayList arrayList;

        /// <summary>
        /// 更新工艺信息至全局
        /// </summary>
        private void UpdateWorkProcessDetail()
        {
            // Any exception, including an index error when listWorkOrders is empty, is only
            // logged, and the global list keeps whatever it held when the exception was thrown.
            try
            {
                // Only the first work order is used. When its step list is null, the global detail
                // list is left as it was, not cleared.
                if (listWorkOrders[0].listMixerProcessModels != null)
                {
                    // Looked up once before the loop. If the ProcessConfigTable group is absent,
                    // FirstOrDefault gives null and ProcessMassage is left unset for every step.
                    WordCodeGroupModel wordCodeGroupModel = SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                    // A new list replaces the shared one rather than clearing it, so any holder of
                    // the old list reference keeps the previous steps.
                    SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();
                    foreach (var item in listWorkOrders[0].listMixerProcessModels)
                    {
                        WorkOrderProcessNotify workOrderNotify = new WorkOrderProcessNotify();
                        workOrderNotify.Condition = item.Condition;
                        workOrderNotify.ConfigCode = item.ConfigCode;
                        workOrderNotify.DownTime = item.DownTime;
                        workOrderNotify.MixingTime = item.MixingTime;
                        workOrderNotify.Pressure = item.Pressure;
                        // Every copied step starts as ProcessContinue with ProcessState 0,
                        // whatever state the source model had.
                        workOrderNotify.processExecute = ProcessExecute.ProcessContinue;
                        if (wordCodeGroupModel != null)
                        {
                            // Joins the LanguageText of each entry whose Code equals the step's
                            // ConfigCode and whose SpareField equals the speed as text. For
                            // example, two matches with texts A and B give "A/B", and no match
                            // gives an empty string.
                            workOrderNotify.ProcessMassage = string.Join("/", wordCodeGroupModel.ListWordCodeModels.Where(groupCode => groupCode.Code == item.ConfigCode && groupCode.SpareField == item.Speed.ToString()).Select(code => code.LanguageText));
                        }
                        workOrderNotify.ProcessState = 0;
                        workOrderNotify.SN = item.SN;
                        workOrderNotify.Speed = item.Speed;
                        workOrderNotify.StepNo = item.StepNo;
                        workOrderNotify.Temperature = item.Temperature;
                        workOrderNotify.TippingBucketTime = item.TippingBucketTime;
                        workOrderNotify.Type = item.Type;
                        workOrderNotify.UpTime = item.UpTime;
                        workOrderNotify.WorkOrderNo = item.WorkOrderNo;
                        SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(workOrderNotify);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 启动所有配方开始计量
        /// </summary>
        private void BatchStartMetering()
        {
            bool boolIsOn = false;
            // Only AutoDischarge formulas take part; FormulaType then picks the scale to signal.
            foreach (var FormulaItem in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
            {
                // A formula is signalled only if at least one of its sections is still in
                // DownloadFormula state. A null section list is skipped.
                if (FormulaItem.listSectionFormulas != null && FormulaItem.listSectionFormulas.Where(ms => ms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    // boolIsOn is set only when a flag is written, so a FormulaType other than 1
                    // to 3 writes nothing and does not count.
                    switch (FormulaItem.FormulaType)
                    {
                        case "1":
                            boolIsOn = true;
                            arrayList = new ArrayList();
                            arrayList.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                            arrayList.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, "1");
                            // Writing "1" to the metering flag asks the scale to take the new
                            // formula, as the log entry above records.
                            HostScale.MeteringFlag("1");
                            break;
                        case "2":
                            boolIsOn = true;
                            arrayList = new ArrayList();
                            arrayList.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                            arrayList.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, "2");
                            DeputyScale.MeteringFlag("1");
                            break;
                        case "3":
                            boolIsOn = true;
                            arrayList = new ArrayList();
                            arrayList.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                            arrayList.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, "3");
                            LiquidScale.MeteringFlag("1");
                            break;
                    }
                }

            }

            // OnAMeteringON runs once after the loop, however many scales were flagged, and not at
            // all when none was.
            if (boolIsOn)
            {
                OnAMeteringON();
            }
        }
        /// <summary>
        /// 重载界面称量执行完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            try
            {
                // The base handler runs first; this override then decides between waiting and
                // discharging.
                base.OnScaleMeteringComplete(ScaleType);
                // Only the first AutoDischarge formula is examined, whichever scale reported
                // completion.
                var itemSf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge).FirstOrDefault();
                if (itemSf != null)
                {
                    var sItemSf = itemSf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                    if (sItemSf != null)
                    {
                        // A section still in MiddleDischarge means the middle bucket is busy. That
                        // section is parked in MoreSectionDischargeWait, and no discharge flag is
                        // sent now.
                        sItemSf.meteringState = MeteringStateEnum.MoreSectionDischargeWait;
                        arrayList = new ArrayList();
                        arrayList.Add(ScaleType + "中间桶有料,磅秤等待下料");
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                    }
                    else
                    {
                        // Otherwise the reporting scale gets DischargeFlag("0") to start its
                        // discharge. Codes other than 1 to 3 do nothing.
                        switch (ScaleType)
                        {
                            case "1":
                                arrayList = new ArrayList();
                                arrayList.Add("多段主磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                                HostScale.DischargeFlag("0");
                                break;
                            case "2":
                                arrayList = new ArrayList();
                                arrayList.Add("多段副磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                                DeputyScale.DischargeFlag("0");
                                break;
                            case "3":
                                arrayList = new ArrayList();
                                arrayList.Add("多段液磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                                LiquidScale.DischargeFlag("0");
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 重载磅秤排料执行完成
        /// </summary>
        /// <param name="ScaleType">磅秤类型</param>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            // The base call sits outside the try, so its exceptions reach the caller and the rest
            // of this method is skipped.
            base.OnScaleDischargeComplete(ScaleType);
            // Records are saved and the section is moved to MiddleChecking before the check
            // starts. That state is therefore set by the time OnScaleMiddleCheckComplete is called
            // back.
            ScaleDischargeComplete(ScaleType);
            try
            {
                switch (ScaleType)
                {
                    case "1":
                        arrayList = new ArrayList();
                        arrayList.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                        // CheckWeighing starts the middle-bucket check; its completion arrives in
                        // OnScaleMiddleCheckComplete.
                        HostScale.CheckWeighing();
                        break;
                    case "2":
                        arrayList = new ArrayList();
                        arrayList.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                        DeputyScale.CheckWeighing();
                        break;
                    case "3":
                        arrayList = new ArrayList();
                        arrayList.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                        LiquidScale.CheckWeighing();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }

        }
        /// <summary>
        /// 排料完成后保存称量记录
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                // As in OnScaleMeteringComplete, only the first AutoDischarge formula is looked
                // at, not one chosen by ScaleType.
                var itemSf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge).FirstOrDefault();
                if (itemSf != null)
                {
                    // Only the first section in Discharge state is handled. With none, no record
                    // is saved, but the completion log below is still written.
                    var sItemSf = itemSf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (sItemSf != null)
                    {
                        arrayList = new ArrayList();
                        arrayList.Add("多段中间桶开始较磅");
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                        // Once moved out of Discharge, this section is not matched again by a
                        // later discharge completion, so its records are not collected a second
                        // time.
                        sItemSf.meteringState = MeteringStateEnum.MiddleChecking;
                        List<WeighingRecordModel> listWr = new List<WeighingRecordModel>();
                        foreach (var item in sItemSf.listFormulaDetails)
                        {
                            // Details with ActualValue zero or below are skipped, so an unweighed
                            // material writes no record.
                            if (item.ActualValue > 0)
                            {
                                WeighingRecordModel wrModel = new WeighingRecordModel();
                                wrModel.WorkOrderNo = item.WorkOrderNo;
                                wrModel.WeighingValue = item.ActualValue;
                                // The record's area number is one above the detail's: AreaNo 0 is
                                // stored as 1.
                                wrModel.AreaNo = item.AreaNo + 1;
                                wrModel.Batch = CurrentWorkOrder.CurrentBatch;
                                wrModel.BucketNo = item.BarrelNo;
                                wrModel.ChannelNo = item.ConduitNoSort;
                                wrModel.MaterialNo = item.MaterialNo;
                                wrModel.ScaleNo = ScaleType;
                                // StepNo comes from the section number, not from the detail.
                                wrModel.StepNo = sItemSf.Section;
                                wrModel.StartTime = item.StartTime;
                                wrModel.HighSpeedTime = item.HighSpeedTime;
                                wrModel.LowSpeedTime = item.LowSpeedTime;
                                listWr.Add(wrModel);
                                arrayList = new ArrayList();
                                arrayList.Add(string.Format("准备保存称量记录，料号：{0}开始时间：{1}高速：{2}低速：{3}",
                                item.MaterialNo, item.StartTime, item.HighSpeedTime, item.LowSpeedTime));
                                Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                            }
                        }
                        // AddWeighingRecord is called even when listWr is empty, for example when
                        // every detail has ActualValue 0.
                        AddWeighingRecord(listWr);
                    }
                }
                // Logged whether or not a Discharge section was found.
                arrayList = new ArrayList();
                arrayList.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 中间桶较磅结束后处理
        /// </summary>
        protected override void OnScaleMiddleCheckComplete(string ScaleType)
        {
            // The base call sits outside the try, so its exceptions skip both the re-flagging and
            // MiddleStartDischarge.
            base.OnScaleMiddleCheckComplete(ScaleType);
            try
            {
                var itemSf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge).FirstOrDefault();

                if (itemSf != null)
                {
                    // If any section still waits in DownloadFormula, the scale that finished its
                    // check is flagged to meter again. Its next metering then overlaps with the
                    // middle discharge started below.
                    if (itemSf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                    {
                        switch (ScaleType)
                        {
                            case "1":
                                HostScale.MeteringFlag("1");
                                break;
                            case "2":
                                DeputyScale.MeteringFlag("1");
                                break;
                            case "3":
                                LiquidScale.MeteringFlag("1");
                                break;
                        }
                    }
                }
                // Runs whether or not a section was flagged, and also when no AutoDischarge
                // formula exists.
                MiddleStartDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 启动配料间排料
        /// </summary>
        private void MiddleStartDischarge()
        {
            try
            {
                int numb = 0;
                // MiddleDischargeJudge decides whether a middle discharge may start and returns
                // the step through numb. When it returns false, nothing else happens here.
                if (MiddleDischargeJudge(out numb))
                {
                    // AutoScaleStep keeps the chosen step for the batch and step comparison below.
                    AutoScaleStep = numb;
                    // An empty FeedingSelectQueue is treated as having no discharge request, so
                    // only the ready light is raised.
                    if (FeedingSelectQueue.Count > 0)
                    {
                        arrayList = new ArrayList();
                        arrayList.Add(string.Format("主磅当前批次:{0},工艺当前批次：{1}", CurrentWorkOrder.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                        arrayList.Add(string.Format("主磅当前段:{0},工艺当前段：{1}", AutoScaleStep, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, "process");

                        // With MainRemote set, discharge waits until the scale's batch and step
                        // equal the process's current batch and step. For example, batch 3 step 2
                        // against process batch 3 step 1 does nothing now. On a match,
                        // FirstFeedingStartJudge also runs, which the other branch does not call.
                        if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {
                            if (CurrentWorkOrder.CurrentBatch == SystemClass.RealTimeValue.processNotify.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == AutoScaleStep)
                            {
                                MainSacleMiddleDischarge(AutoScaleStep);
                                FirstFeedingStartJudge();
                            }
                        }
                        else
                        {
                            // Without MainRemote, the step is discharged with no comparison to the
                            // process state.
                            MainSacleMiddleDischarge(AutoScaleStep);
                        }
                    }
                    else
                    {
                        arrayList = new ArrayList();
                        arrayList.Add("没有排料讯号");
                        Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl);
                        // The ready light is turned on only when it is off, so repeated calls do
                        // not fire OnADischargeReadyON again.
                        if (!SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            OnADischargeReadyON();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 主磅排料 仅仅适用于配料间排料
        /// </summary>
        /// <param name="Step">排料段</param>
        private void MainSacleMiddleDischarge(int Step)
        {
            try
            {
                // The mixer discharge start time is recorded before any timer is scheduled.
                OnMixerDischargingStartTime();
                // Each AutoDischarge formula with FormulaType 1 to 3 that has a section numbered
                // Step gets its own timer, with its FormulaType passed on as the scale code.
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas != null)
                    {
                        var itemSf = item.listSectionFormulas.Where(sms => sms.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            switch (item.FormulaType)
                            {
                                case "1":
                                    // Disposing the BackgroundWorker at the end of the using block
                                    // does not cancel work it has already queued. The DoWork
                                    // delegate still runs and marshals onto the control's Dispatcher,
                                    // which is why the three cases can be identical.
                                    using (BackgroundWorker worker = new BackgroundWorker())
                                    {
                                        worker.DoWork += (sender, e) =>
                                        {
                                            // A WPF DispatcherTimer is bound to the Dispatcher of
                                            // the thread that creates it. CreateInstance is
                                            // therefore reached through Dispatcher.Invoke so that
                                            // the timer ticks on the control's thread.
                                            Dispatcher.Invoke((ThreadStart)(() =>
                                            {
                                                CreateInstance(itemSf, item.FormulaType);
                                            }));
                                        };
                                        worker.RunWorkerAsync();
                                    }
                                    break;
                                case "2":
                                    using (BackgroundWorker worker = new BackgroundWorker())
                                    {
                                        worker.DoWork += (sender, e) =>
                                        {
                                            Dispatcher.Invoke((ThreadStart)(() =>
                                            {
                                                CreateInstance(itemSf, item.FormulaType);
                                            }));
                                        };
                                        worker.RunWorkerAsync();
                                    }
                                    break;
                                case "3":
                                    using (BackgroundWorker worker = new BackgroundWorker())
                                    {
                                        worker.DoWork += (sender, e) =>
                                        {
                                            Dispatcher.Invoke((ThreadStart)(() =>
                                            {
                                                CreateInstance(itemSf, item.FormulaType);
                                            }));
                                        };
                                        worker.RunWorkerAsync();
                                    }
                                    break;
                            }
                        }
                    }
                }
                // The discharge light goes on right away, before any timer fires, and only when it
                // is off.
                if (!SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Error);
            }
        }
        /// <summary>
        /// 建立该秤中间桶排料的延时计时器，段间隔时间到后启动中间桶排料
        /// </summary>
        /// <param name="itemSf">排料段</param>
        /// <param name="ScaleType">磅秤类型</param>
        private void CreateInstance(SectionFormulaModel itemSf, string ScaleType)
        {
            // Interval is read in seconds: a section with Interval 5 starts its middle bucket
            // about 5 s after scheduling.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(itemSf.Interval) };
            timer.Tick += (sender, e) =>
            {
                // Stopping on the first tick makes the timer one-shot; without this, the start
                // would repeat every Interval.
                timer.Stop();
                arrayList = new ArrayList();
                arrayList.Add(ScaleType + "中间桶排料启动");
                Log.GetIns().WriteReadmeLog(arrayList, LogType.BatchControl, ScaleType);
                // A bucket that is already discharging is not started a second time.
                switch (ScaleType)
                {
                    case "1":
                        // isMiddleDischarge is read when the timer ticks, not when the timer was
                        // created.
                        if (!SystemClass.RealTimeValue.HostRealTimeValue.isMiddleDischarge) HostScale.MiddleDischargeStartRun();
                        break;
                    case "2":
                        if (!SystemClass.RealTimeValue.DeputyRealTimeValue.isMiddleDischarge) DeputyScale.MiddleDischargeStartRun();
                        break;
                    case "3":
                        if (!SystemClass.RealTimeValue.LiquidRealTimeValue.isMiddleDischarge) LiquidScale.MiddleDischargeStartRun();
                        break;
                }
            };
            timer.Start();
        }

    }
}
