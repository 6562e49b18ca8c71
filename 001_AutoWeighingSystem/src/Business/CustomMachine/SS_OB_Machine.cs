/*
 * Drives one batching machine through its production cycle by overriding the CustomTemplate event
 * hooks: system ready, PLC running, call signals, scale metering and discharge completion, and
 * mixer process run and end. Each batch's CurrentWorkOrder holds scale formulas whose numbered
 * sections move from DownloadFormula through Discharge to DischargeComplete. The code writes
 * metering flag "1" to start weighing and discharge flag "0" to release a section, picking
 * HostScale, DeputyScale or LiquidScale by FormulaType "1", "2" or "3". DischargeJudge stores the
 * lowest open section in the shared AutoScaleStep, which later completion checks read.
 * FeedingSelectQueue records which lines have called for material.
 */
using AutoScale.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Production logic acts on listWorkOrders[0] and CurrentWorkOrder. Other queued orders are
    /// touched in two places only: the process query in OnGetWorkOrder, and UpdateWorkOrderBatch,
    /// which rejects any order that is not current.
    /// </summary>
    public class SS_OB_Machine : CustomTemplate
    {
        /// <summary>
        /// Runs once, before the type is first used. It overrides the default style key metadata
        /// registered for the SSMachine type, so style lookups for it resolve to the CustomTemplate
        /// style.
        /// </summary>
        static SS_OB_Machine()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SSMachine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }
        /// <summary>
        /// Prepares production when the system ready signal comes on, using only the first work
        /// order. UpdateCurrentBatchFormula loads its batch formula with false as second argument,
        /// where OnPLCRunning passes true. The result decides between state OK and state IDLE plus
        /// OnSystemReadyOFF. With no work orders at all, the ready signal is dropped and MState is
        /// left unchanged.
        /// </summary>
        public override void OnSystemReadyONPre()
        {
            if (listWorkOrders.Count > 0)
            {
                bool isUpdate = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo, false);
                if (isUpdate)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("有主磅要生产的配方，准备生产");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                    MState = PropertyUI.RunningState.OK;
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("没有主磅要生产的配方");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                    // An order with no formula for the main scale is not started here: state goes
                    // IDLE and the ready signal is switched off, yet the material display below is
                    // still refreshed.
                    MState = PropertyUI.RunningState.IDLE;
                    OnSystemReadyOFF();
                }
                // Runs for both outcomes, so the material lists are rebuilt from CurrentWorkOrder
                // as UpdateCurrentBatchFormula left it.
                UpdateMaterialWeightDisplay();
            }
            else
            {
                arrLog = new ArrayList();
                arrLog.Add("没有要生产的工单");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                OnSystemReadyOFF();
            }
        }
        /// <summary>
        /// Starts a batch once the PLC reports running. The base handler runs first, then the first
        /// order's batch formula is reloaded with argument true. A successful load writes the
        /// metering flags through BatchStartMetering, marks the machine RUNNING, sets order state 2
        /// and starts the mixer process. A failed load still lets a manual-only order run; any
        /// other order ends. Exceptions go to ExceptionLog, except those of the inner block, which
        /// go to AnomalyLog.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                base.OnPLCRunning();
                if (listWorkOrders.Count > 0)
                {
                    // isRuning only mirrors isUpdate, and BatchStartMetering runs before the
                    // RUNNING state and the process start below.
                    bool isRuning = false;
                    bool isUpdate = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo, true);
                    if (isUpdate)
                    {
                        isRuning = true;
                        BatchStartMetering();
                    }
                    if (isRuning)
                    {
                        // A failure in the state update or process start is logged to AnomalyLog
                        // and does not skip the display refresh further down.
                        try
                        {
                            MState = PropertyUI.RunningState.RUNNING;
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });//计量中
                            OnMixerProcessRun();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.AnomalyLog);
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有主磅要生产的配方");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                        // Reads CurrentWorkOrder as the failed load left it. A manual start needs
                        // zero AutoDischarge formulas and at least one ManualDischarge formula.
                        // With formulas {ManualDischarge} the order starts: state 2 and RUNNING,
                        // but no metering flags and no mixer process run. With {AutoDischarge,
                        // ManualDischarge}, or with no formulas at all, it goes IDLE and turns the
                        // ready signal off.
                        if (CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge).Count() <= 0
                            && CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.ManualDischarge).Count() > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("手工磅工单启动");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                            MState = PropertyUI.RunningState.RUNNING;
                            OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });//计量中
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("工单计量结束");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                            MState = PropertyUI.RunningState.IDLE;
                            OnSystemReadyOFF();
                        }
                    }

                    UpdateMaterialWeightDisplay();
                }
                else
                {
                    // With no work order left, only the ready signal is dropped; MState and the
                    // displays are not touched.
                    OnSystemReadyOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// Loads mixer process steps after the base work order fetch. The query receives every
        /// WorkOrderNo in listWorkOrders, but only the first returned table is converted, and only
        /// onto listWorkOrders[0]. UpdateWorkProcessDetail then publishes those steps. A DataSet
        /// without tables leaves the previous steps in place.
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                base.OnGetWorkOrder(strLineNo);
                if (listWorkOrders.Count > 0)
                {
                    DataSet dsListProcess = b_Process.GetWorkOrderMixerProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (dsListProcess.Tables.Count > 0)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            listWorkOrders[0].listMixerProcessModels = chMixerProcessModel.ConvertToList(dsListProcess.Tables[0]);
                            //工艺排料段写进PLC
                            UpdateWorkProcessDetail();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 工艺排料段写进PLC
        /// </summary>
        protected virtual void UpdateWorkProcessDetail()
        {
            // Publishes the first order's header into processNotify: number, current process
            // batch, batch, finish batch and formula. It then builds listWorkOrderProcessDetails
            // in the order of listMixerProcessModels, and each entry starts with ProcessState 0
            // and ProcessContinue. If listMixerProcessModels is null, nothing is published and the
            // old values stay. An empty listWorkOrders throws on index 0, which is only logged.
            try
            {
                if (listWorkOrders[0].listMixerProcessModels != null)
                {
                    // Word code texts come from the device XML group named ProcessConfigTable.
                    // When that group is absent, ProcessMassage stays unset for every step.
                    var wordCodeGroup = Common.SystemClass.LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                    Common.SystemClass.RealTimeValue.processNotify.WorkOrderNo = listWorkOrders[0].WorkOrderNo;
                    Common.SystemClass.RealTimeValue.processNotify.CurrentBatch = listWorkOrders[0].CurrentProcessBatch;
                    Common.SystemClass.RealTimeValue.processNotify.Batch = listWorkOrders[0].Batch;
                    Common.SystemClass.RealTimeValue.processNotify.FinishBatch = listWorkOrders[0].FinishBatch;
                    Common.SystemClass.RealTimeValue.processNotify.FormulaNo = listWorkOrders[0].FormulaNo;
                    // A new list object is assigned instead of clearing the old one, so the steps
                    // are rebuilt from scratch on each call.
                    Common.SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails = new List<PropertyUI.WorkOrderProcessNotify>();
                    foreach (CustomModel.MixerProcessModel processModel in listWorkOrders[0].listMixerProcessModels)
                    {
                        PropertyUI.WorkOrderProcessNotify item = new PropertyUI.WorkOrderProcessNotify();
                        item.Condition = processModel.Condition;
                        item.ConfigCode = processModel.ConfigCode;
                        item.DownTime = processModel.DownTime;
                        item.MixingTime = processModel.MixingTime;
                        item.Pressure = processModel.Pressure;
                        item.processExecute = PropertyUI.ProcessExecute.ProcessContinue;
                        // ProcessMassage joins with "/" the LanguageText of each code whose
                        // ControlName is one of the comma-separated parts of WordCode and whose
                        // LanguageCode equals the current UI culture name. Example: WordCode
                        // "P1,P2" with entries for both codes in the current culture gives
                        // "textP1/textP2". The order follows ListWordCodeModels, not WordCode.
                        // Parts are not trimmed, so in "P1, P2" the part " P2" finds no match and
                        // is dropped silently.
                        if (wordCodeGroup != null)
                            item.ProcessMassage = string.Join("/",
                                wordCodeGroup.ListWordCodeModels.Where(code => (processModel.WordCode.Split(',')).Contains(code.ControlName) && code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText));
                        item.ProcessState = 0;
                        item.SN = processModel.SN;
                        item.Speed = processModel.Speed;
                        item.StepNo = processModel.StepNo;
                        item.Temperature = processModel.Temperature;
                        item.TippingBucketTime = processModel.TippingBucketTime;
                        item.Type = processModel.Type;
                        item.UpTime = processModel.UpTime;
                        item.WorkOrderNo = processModel.WorkOrderNo;
                        Common.SystemClass.RealTimeValue.processNotify.listWorkOrderProcessDetails.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// Handles a call for material on the main scale. The base handler runs first; while the
        /// ADischarge light is on, the call is only logged. Only strLineNo[0] is used, and
        /// FeedingSelectQueue holds at most one entry per line number. In local mode the line is
        /// queued only when a discharge actually starts. In remote mode it is queued at once, and a
        /// discharge is tried only while the current process is of type 2 or 3.
        /// </summary>
        protected override void OnCallA()
        {
            base.OnCallA();
            try
            {
                if (Common.SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {//排料中
                    arrLog = new ArrayList();
                    arrLog.Add("启动主磅叫料讯号时，主磅正在排料中");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                    return;
                }

                int Step;
                if (Common.SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {//主磅本地控制
                    if (strLineNo.Length > 0)
                    {
                        // In local mode a line already in the queue is ignored. A new line is
                        // added only if DischargeJudge allows, so a call that is rejected now can
                        // be repeated later. A call is rejected, for example, while the lowest
                        // open section is not yet in Discharge state.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            Step = 0;
                            if (DischargeJudge(out Step))
                            {
                                // AutoScaleStep must be set before MainSacleDischarge, because
                                // ScaleDischargeCompleteJudge later checks sections against it.
                                AutoScaleStep = Step;
                                FeedingSelectQueue.Add(new CustomModel.CallSelectModel { LineNo = strLineNo[0] });
                                MainSacleDischarge(AutoScaleStep);
                            }
                        }
                    }
                }
                else if (Common.SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //主磅远程控制
                    if (strLineNo.Length > 0)
                    {
                        // Remote mode queues the line even if the process is not yet at a main
                        // scale step. MeteringCompleteDischargeJudge later finds the entry and can
                        // discharge once metering finishes and the judge passes.
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            FeedingSelectQueue.Add(new CustomModel.CallSelectModel { LineNo = strLineNo[0] });
                        }
                        // Types 2 and 3 are the main scale steps handled in
                        // OnMixerProcessRunComplete. A repeated call from a line that is already
                        // queued still reaches this check and may start a discharge.
                        if (Common.SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 2 || Common.SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 3)
                        {
                            Step = 0;
                            if (DischargeJudge(out Step))
                            {
                                AutoScaleStep = Step;
                                MainSacleDischarge(AutoScaleStep);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// Only defers to the base handler; this machine adds no handling of its own for the second
        /// call signal.
        /// </summary>
        protected override void OnCallB()
        {
            base.OnCallB();
        }
        /// <summary>
        /// 计量完成
        /// </summary>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            try
            {
                // ScaleType is only passed to the base handler. The discharge check below always
                // looks at all AutoDischarge scales.
                base.OnScaleMeteringComplete(ScaleType);
                //检查排料优先级
                MeteringCompleteDischargeJudge();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 计量完成排料判断
        /// </summary>
        protected virtual void MeteringCompleteDischargeJudge()
        {
            // Runs when a scale finishes weighing and when a main scale process step completes;
            // outside process types 2 and 3 it returns at once. If DischargeJudge passes,
            // AutoScaleStep is set. The discharge starts only if some line has already called;
            // otherwise the ADischargeReady light is turned on, if off, so a later OnCallA starts
            // it. A failing judge does nothing, and a later completion tries again.
            try
            {
                if (Common.SystemClass.RealTimeValue.processNotify.CurrentProcess.Type != 2 && Common.SystemClass.RealTimeValue.processNotify.CurrentProcess.Type != 3)
                    return;
                int Step;
                if (DischargeJudge(out Step))
                {
                    AutoScaleStep = Step;
                    if (FeedingSelectQueue.Count > 0)
                    {
                        MainSacleDischarge(AutoScaleStep);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("没有排料讯号");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                        if (!Common.SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                        {
                            OnADischargeReadyON();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 主磅排料
        /// </summary>
        protected virtual void MainSacleDischarge(int Step)
        {
            // Releases section Step on every AutoDischarge scale that has one. For each scale a
            // BackgroundWorker waits the section's Interval in seconds, then writes discharge flag
            // "0" to the scale matching FormulaType; Interval 3 gives Thread.Sleep(3000). Scales
            // run in parallel, each with its own delay. FormulaType values other than "1", "2" and
            // "3" get no flag. After the workers start, the ADischarge light is switched on if
            // off, and OnCallA ignores calls while it is on.
            try
            {
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas != null)
                    {
                        // A scale without a section numbered Step is skipped, so one step can
                        // involve only some of the scales.
                        var itemSf = item.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            switch (item.FormulaType)
                            {
                                case "1":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            // itemSf is captured by the lambda, so each worker's
                                            // delay uses the Interval of the section found for its
                                            // own scale.
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("主磅排料启动,开始写入排料旗标");
                                            HostScale.DischargeFlag("0");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "1");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "2":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("副磅排料启动,开始写入排料旗标");
                                            DeputyScale.DischargeFlag("0");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "2");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "3":
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            System.Threading.Thread.Sleep(itemSf.Interval * 1000);
                                            arrLog = new ArrayList();
                                            arrLog.Add("液磅排料启动,开始写入排料旗标");
                                            LiquidScale.DischargeFlag("0");
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "3");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                            }
                        }
                    }
                }
                //最好在完成写排料可以排料旗标后，排料讯号亮
                if (!Common.SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 执行排料判断
        /// </summary>
        /// <param name="Step">排料步序</param>
        /// <returns></returns>
        protected virtual bool DischargeJudge(out int Step)
        {
            // Decides whether the next section may be discharged and returns its number in Step.
            // The first pass finds the lowest Section on any AutoDischarge scale that is not
            // DischargeComplete. The second requires each scale holding that section to have it in
            // Discharge state. Example: scale 1 {1 complete, 2 Discharge} and scale 2 {1 complete,
            // 2 DownloadFormula} give Step 2 and false; once scale 2's section 2 reaches
            // Discharge, the result is true.
            bool isDis = true;
            int mSection = 0;
            try
            {
                // isMinSecton stays true until some scale contributes an open section. Scales with
                // a null section list are skipped in both passes.
                bool isMinSecton = true;
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas != null)
                    {
                        if (isMinSecton)
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                mSection = item.listSectionFormulas.Where(sms => sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                isMinSecton = false;
                            }
                        }
                        else
                        {
                            if (item.listSectionFormulas.Where(sms => sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                int Min = item.listSectionFormulas.Where(sms => sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                // Keeps the smallest open section across scales: open minima 3 on
                                // one scale and 2 on another give 2.
                                if (Min < mSection)
                                {
                                    mSection = Min;
                                }
                            }
                        }
                    }
                }
                //工单计量完成
                if (!isMinSecton)
                {
                    // Skipped when no section is open. mSection then stays 0, and the check below
                    // turns the result false.
                    foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        if (item.listSectionFormulas != null)
                        {
                            var itemSf = item.listSectionFormulas.Where(sec => sec.Section == mSection).FirstOrDefault();
                            //下载配方完成才能排料
                            if (itemSf != null)
                            {
                                if (itemSf.meteringState != CustomModel.MeteringStateEnum.Discharge)
                                {
                                    isDis = false;
                                }
                            }
                        }
                    }
                }

                Step = mSection;
                // When every section is complete, Step comes out as 0. A section actually numbered
                // 0 is treated the same way.
                if (mSection == 0)
                {//表示只有手工磅
                    isDis = false;
                }
                return isDis;
            }
            catch (Exception ex)
            {
                // On an exception, Step carries whatever section was found so far, but the result
                // is false, so no discharge starts.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
                Step = mSection;
                return false;
            }
        }
        /// <summary>
        /// 排料完成
        /// </summary>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            try
            {
                // The base handler runs first, then the bookkeeping for the scale named by
                // ScaleType.
                base.OnScaleDischargeComplete(ScaleType);
                ScaleDischargeComplete(ScaleType);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 单段排料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        private void ScaleDischargeComplete(string ScaleType)
        {
            // Closes the section that ScaleType was discharging and stores its weights. It takes
            // the first formula whose FormulaType equals ScaleType, of either discharge kind, and
            // sets its first section in Discharge state to DischargeComplete. Each detail with
            // ActualValue above 0 yields a weighing record: AreaNo shifted by one (0 becomes 1),
            // current batch, scale number, and the section as step. If no section is in Discharge,
            // nothing is recorded, yet the completion judge below still runs.
            try
            {
                CustomModel.ScaleFormulaModel itemSc = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (itemSc != null)
                {

                    CustomModel.SectionFormulaModel itemSf = itemSc.listSectionFormulas.Where(sms => sms.meteringState == CustomModel.MeteringStateEnum.Discharge).FirstOrDefault();
                    if (itemSf != null)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("单段排料完成");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, ScaleType);
                        // The state changes before the records are built. If building or saving
                        // them throws, the section stays complete and the catch ends the call
                        // before ScaleDischargeCompleteJudge runs.
                        itemSf.meteringState = CustomModel.MeteringStateEnum.DischargeComplete;
                        List<AutoScale.Model.AWS.WeighingRecordModel> listWeighingRecord = new List<AutoScale.Model.AWS.WeighingRecordModel>();
                        foreach (var item in itemSf.listFormulaDetails)
                        {
                            if (item.ActualValue > 0)
                            {
                                AutoScale.Model.AWS.WeighingRecordModel weighingRecord = new AutoScale.Model.AWS.WeighingRecordModel();
                                weighingRecord.WorkOrderNo = item.WorkOrderNo;
                                weighingRecord.WeighingValue = item.ActualValue;
                                weighingRecord.AreaNo = item.AreaNo + 1;
                                weighingRecord.Batch = CurrentWorkOrder.CurrentBatch;
                                weighingRecord.BucketNo = item.BarrelNo;
                                weighingRecord.ChannelNo = item.ConduitNoSort;
                                weighingRecord.MaterialNo = item.MaterialNo;
                                weighingRecord.ScaleNo = ScaleType;
                                weighingRecord.StepNo = itemSf.Section;
                                weighingRecord.StartTime = item.StartTime;
                                weighingRecord.HighSpeedTime = item.HighSpeedTime;
                                weighingRecord.LowSpeedTime = item.LowSpeedTime;
                                listWeighingRecord.Add(weighingRecord);
                            }
                        }
                        AddWeighingRecord(listWeighingRecord);
                    }
                }
                arrLog = new ArrayList();
                arrLog.Add("排料讯号执行完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, ScaleType);
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 排料完成判断(用于最高步骤排料完成，后写计量开始讯号)
        /// </summary>
        private void ScaleDischargeCompleteJudge(string ScaleType)
        {
            // First lets this scale start weighing its next section, then checks whether step
            // AutoScaleStep is finished on all AutoDischarge scales. Example: with AutoScaleStep 1
            // on scales 1 and 2, completion on scale 1 leaves scale 2's section 1 open, so nothing
            // more happens. Completion on scale 2 then finds none open and calls
            // OnDischargeCompleteRun. A scale with no section numbered AutoScaleStep does not hold
            // the step back.
            bool isComplete = true;
            try
            {
                // Called before the step check, so an emptied scale resumes metering without
                // waiting for slower scales to finish the step.
                ScaleDischargeCompleteNextMetering(ScaleType);
                //完成判断
                foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (item.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        isComplete = false;
                        break;
                    }
                }
                if (isComplete)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                    OnDischargeCompleteRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 排料完成下载数据MetingFlat 写1
        /// </summary>
        private void ScaleDischargeCompleteNextMetering(string ScaleType)
        {
            // Writes metering flag "1" to the scale named by ScaleType when its formula still has
            // a section in DownloadFormula state. Nothing is written when no formula matches, when
            // all its sections are past that state, or when ScaleType is outside "1" to "3".
            try
            {
                CustomModel.ScaleFormulaModel itemSc = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (itemSc != null)
                {
                    if (itemSc.listSectionFormulas.Where(sms => sms.meteringState == CustomModel.MeteringStateEnum.DownloadFormula).Count() > 0)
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
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 所有称排料完成
        /// </summary>
        protected virtual void ALLScaleDischargeComplete(bool disChargeComplete)
        {
            // Closes a batch once every AutoDischarge section is DischargeComplete; while any
            // section is open it only logs. It stores a completion record with BatchWeight summed
            // over all ActualValue, saves CurrentBatch as the finished batch and copies it to
            // listWorkOrders[0]. If FinishBatch is reached it sets the final order state;
            // otherwise it loads and starts the next batch. disChargeComplete decides whether
            // OnUpdateProcessStateAndNextProcess is called.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                //工单完成判断
                decimal mBatchWeight = 0;
                bool isWorkOrderComplete = true;
                // The loop stops at the first scale with an open section. The partial weight is
                // then not used, because isWorkOrderComplete is false.
                foreach (var itemC in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (itemC.listSectionFormulas.Where(sms => sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        isWorkOrderComplete = false;
                        break;
                    }
                    foreach (var item in itemC.listSectionFormulas)
                    {

                        mBatchWeight += item.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }
                if (isWorkOrderComplete)
                {
                    AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletion = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                    workOrderCompletion.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    workOrderCompletion.Batch = CurrentWorkOrder.CurrentBatch;
                    workOrderCompletion.BatchWeight = mBatchWeight;
                    AddWorkOrderCompletion(workOrderCompletion);

                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            bool isUpdateFinishBatch = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.AnomalyLog);
                        }
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }

                    // FinishBatch is the batch limit set by UpdateWorkOrderBatch. With FinishBatch
                    // 5, CurrentBatch 5 ends the order and CurrentBatch 4 starts another batch.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        try//更新工单状态(PC)
                        {
                            // State is 3 when FinishBatch reaches the planned Batch or the order
                            // is flagged complete, otherwise 1. FinishBatch 5 with Batch 5 gives
                            // 3; FinishBatch 3 with Batch 5 and isComplete false gives 1.
                            OnUpdateWorkOrderState(new WorkOrderModel { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });//完成(正常生产，结束，最后一次查表)
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.AnomalyLog);
                        }
                        if (disChargeComplete)
                        {
                            OnUpdateProcessStateAndNextProcess();
                        }
                    }
                    else
                    {
                        if (disChargeComplete)
                        {
                            OnUpdateProcessStateAndNextProcess();
                        }
                        if (listWorkOrders.Count > 0)
                        {
                            // Same reload as in OnPLCRunning. If no formula is found for the next
                            // batch, metering is simply not started.
                            bool isUpdate = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo, true);
                            if (isUpdate)
                            {
                                BatchStartMetering();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        //下个工艺完成，所有秤料都排空刷新物料显示和删除领料信息
        protected virtual void OnALLScaleDischargeComplete()
        {
            // Runs after the discharge handshake for a step. It clears the material weight list,
            // then repeats the batch completion check without setting the final order state, which
            // OnMixerProcessEnd handles. OnUpdateProcessStateAndNextProcess is called once on
            // either path. The next batch starts only while FinishBatch exceeds CurrentBatch.
            // Finally both discharge lights go off and FeedingSelectQueue is emptied.
            try
            {
                // BeginInvoke does not wait. UpdateMaterialWeightDisplay further down clears the
                // same list again on the UI thread before refilling it.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Common.SystemClass.RealTimeValue.listMaterialWeightNotifys.Clear();
                }));

                //工单完成判断
                decimal mBatchWeight = 0;
                bool isWorkOrderComplete = true;
                foreach (var itemC in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                {
                    if (itemC.listSectionFormulas.Where(sms => sms.meteringState != CustomModel.MeteringStateEnum.DischargeComplete).Count() > 0)
                    {
                        isWorkOrderComplete = false;
                        break;
                    }
                    foreach (var item in itemC.listSectionFormulas)
                    {
                        mBatchWeight += item.listFormulaDetails.Sum(av => av.ActualValue);
                    }
                }
                if (isWorkOrderComplete)
                {
                    AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletion = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                    workOrderCompletion.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    workOrderCompletion.Batch = CurrentWorkOrder.CurrentBatch;
                    workOrderCompletion.BatchWeight = mBatchWeight;
                    AddWorkOrderCompletion(workOrderCompletion);
                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            bool isUpdateFinishBatch = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.AnomalyLog);
                        }
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }

                    // The process advances before the next batch is loaded.
                    OnUpdateProcessStateAndNextProcess();


                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            bool isUpdate = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo, true);
                            if (isUpdate)
                            {
                                BatchStartMetering();
                            }
                            // The display is refreshed even when no formula was found for the next
                            // batch.
                            UpdateMaterialWeightDisplay();
                        }
                    }
                }
                else
                {
                    OnUpdateProcessStateAndNextProcess();
                }
                if (Common.SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {//排料中
                    OnADischargeOFF();
                }
                if (Common.SystemClass.RealTimeValue.lightsNotify.ADischargeReady)
                {
                    OnADischargeReadyOFF();
                }
                // With the queue empty, MeteringCompleteDischargeJudge only raises ADischargeReady
                // for the next step until OnCallA queues a line again.
                FeedingSelectQueue.Clear();

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 排料执行完成（公共委托函数同CallA,CallB）
        /// </summary>
        protected override void OnDischargeComplete()
        {
            try
            {
                // Handles the end of the discharge handshake: the base handler, a log line, then
                // OnALLScaleDischargeComplete, which advances the process and possibly the batch.
                base.OnDischargeComplete();
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成交握讯号完成，执行下一个工艺");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                OnALLScaleDischargeComplete();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 系统初始化
        /// </summary>
        protected override void OnSystemReset()
        {
            // Clears production state on reset. The base handler runs outside the try, so its
            // exceptions reach the caller. The queue is emptied, and the three scales' real-time
            // values, the current production notice and CurrentWorkOrder are disposed. The
            // UI-bound lists and the manual batch header are cleared on the dispatcher from a
            // thread pool item, so this method can return before they are cleared.
            base.OnSystemReset();
            try
            {
                FeedingSelectQueue.Clear();
                Common.SystemClass.RealTimeValue.HostRealTimeValue.Dispose();
                Common.SystemClass.RealTimeValue.DeputyRealTimeValue.Dispose();
                Common.SystemClass.RealTimeValue.LiquidRealTimeValue.Dispose();
                Common.SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                CurrentWorkOrder.Dispose();
                ThreadPool.QueueUserWorkItem(param =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Common.SystemClass.RealTimeValue.listMaterialWeightNotifys.Clear();
                        Common.SystemClass.RealTimeValue.listMSCurMaterialNotifys.Clear();
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.WorkOrderNo = "";
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.FormulaNo = "";
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.FormulaWeight = 0;
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.CurrentBatch = 0;
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.Batch = 0;
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.BucketNo = "";
                        Common.SystemClass.RealTimeValue.MSCurBatchNotify.DeviationValue = 0;
                    }));
                });

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            // Sets a new finished-batch limit and completion flag for the current order. It
            // returns false if the order number is not in listWorkOrders, is not CurrentWorkOrder,
            // or anything throws. The list entry and CurrentWorkOrder both get Batch as
            // FinishBatch, which completion checks compare with CurrentBatch; with Batch 8 the
            // order ends at batch 8. processNotify is updated only when it shows the same order,
            // and MSCurBatchNotify asynchronously.
            try
            {
                CustomModel.WorkOrderModel workOrderModel = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (workOrderModel != null)
                {
                    if (CurrentWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        return false;
                    }
                    workOrderModel.FinishBatch = Batch;
                    workOrderModel.isComplete = isComplete;
                    CurrentWorkOrder.isComplete = isComplete;
                    CurrentWorkOrder.FinishBatch = Batch;

                    //实时显示
                    Common.SystemClass.RealTimeValue.currentProductionNotify.Batch = Batch;
                    if (Common.SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                    {
                        Common.SystemClass.RealTimeValue.processNotify.Batch = Batch;
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { Common.SystemClass.RealTimeValue.MSCurBatchNotify.Batch = Batch; }));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 批次计量开始
        /// </summary>
        protected virtual void BatchStartMetering()
        {
            // Writes metering flag "1" to each AutoDischarge scale that still has a section in
            // DownloadFormula, picking the scale by FormulaType. OnAMeteringON runs only if at
            // least one flag was written. Example: type "1" with a DownloadFormula section plus
            // type "3" without one writes the host flag only, then turns metering on. No try here,
            // so exceptions go to the caller's handler.
            bool isWrite = false;
            foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
            {
                //配方的第一段下载完成才启动计量
                if (item.listSectionFormulas != null && item.listSectionFormulas.Where(ms => ms.meteringState == CustomModel.MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    switch (item.FormulaType)
                    {
                        case "1":
                            isWrite = true;
                            arrLog = new ArrayList();
                            arrLog.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                            arrLog.Add("开始写入计量旗标");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "1");
                            HostScale.MeteringFlag("1");
                            break;
                        case "2":
                            isWrite = true;
                            arrLog = new ArrayList();
                            arrLog.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                            arrLog.Add("开始写入计量旗标");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "2");
                            DeputyScale.MeteringFlag("1");
                            break;
                        case "3":
                            isWrite = true;
                            arrLog = new ArrayList();
                            arrLog.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                            arrLog.Add("开始写入计量旗标");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "3");
                            LiquidScale.MeteringFlag("1");
                            break;
                    }
                }
            }
            // With no matching scale, or only unknown FormulaType values, nothing was written and
            // metering stays off.
            if (!isWrite) return;
            OnAMeteringON();
        }

        /// <summary>
        /// Pure pass-through to the base process start.
        /// </summary>
        protected override void OnMixerProcessRun()
        {
            base.OnMixerProcessRun();
        }

        protected override void OnMixerProcessRunComplete()
        {
            // Routes the end of a mixer process step by its type. Type 1 is only logged here.
            // Types 2 and 3 try to discharge the main scale through MeteringCompleteDischargeJudge
            // in either remote or local mode, and do nothing if neither mode is set. Those steps
            // advance only after the discharge handshake reaches OnALLScaleDischargeComplete.
            // Types 4 to 10 advance at once, and any other type is ignored.
            try
            {
                switch (Common.SystemClass.RealTimeValue.processNotify.CurrentProcess.Type)
                {
                    case 1://胶料
                        arrLog = new ArrayList();
                        arrLog.Add("胶料工艺执行中，开始执行胶料排料动作,SS");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "process");
                        break;
                    case 2://主磅
                    case 3://主磅人工
                        arrLog = new ArrayList();
                        arrLog.Add("主磅工艺执行中，开始执行主磅排料动作");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog, "process");
                        if (Common.SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                        {//主磅远程控制
                            MeteringCompleteDischargeJudge();
                        }
                        else if (Common.SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                        {//主磅本地控制
                            MeteringCompleteDischargeJudge();
                        }
                        break;
                    case 4://矿油
                    case 5://副资材
                    case 6://焦用油
                    case 7://炭黑
                    case 8://手工资材
                    case 9://色粉
                    case 10://自动返回
                        OnUpdateProcessStateAndNextProcess();
                        break;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        /// <summary>
        /// 工艺执行完成（工艺结束，工艺步骤结束）
        /// </summary>
        protected override void OnMixerProcessEnd()
        {
            try
            {
                // Decides after a process ends whether the order is finished. With FinishBatch at
                // or below CurrentBatch, the final order state is written by the same 3-or-1 rule
                // as in ALLScaleDischargeComplete, processNotify is disposed and the ready signal
                // goes off. Otherwise the process steps are cleared and the mixer process runs
                // again; FinishBatch 5 with CurrentBatch 3 starts another run.
                base.OnMixerProcessEnd();
                bool isOrderComplete = false;
                if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                {
                    isOrderComplete = true;
                }
                if (isOrderComplete)
                {
                    try//更新工单状态(PC)
                    {
                        OnUpdateWorkOrderState(new WorkOrderModel { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : CurrentWorkOrder.isComplete ? 3 : 1, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });//完成(正常生产，结束，最后一次查表)
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.AnomalyLog);
                    }
                    arrLog = new ArrayList();
                    arrLog.Add("PC Ready 讯号 OFF 启动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ProductionTecordLog);
                    Common.SystemClass.RealTimeValue.processNotify.Dispose();
                    OnSystemReadyOFF();
                }
                else
                {
                    Common.SystemClass.RealTimeValue.processNotify.ClearProcess();
                    OnMixerProcessRun();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }
        }
        protected override void OnUpdateProcessStateAndNextProcess()
        {
            // Pass-through to the base step update, which the completion paths above call to
            // advance the process.
            base.OnUpdateProcessStateAndNextProcess();
        }
        //********************************  批量称  *************************************
        /// <summary>
        /// 更新批量称物料称量值显示
        /// </summary>
        public void UpdateMaterialWeightDisplay()
        {
            // Rebuilds both material lists from CurrentWorkOrder. The work is queued to the thread
            // pool, which calls Dispatcher.Invoke, so the caller does not wait while the UI-bound
            // collections are changed on the UI thread.
            try
            {
                ThreadPool.QueueUserWorkItem(param1 =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Common.SystemClass.RealTimeValue.listMaterialWeightNotifys.Clear();
                        Common.SystemClass.RealTimeValue.listMSCurMaterialNotifys.Clear();
                        PropertyUI.MaterialNotify material;
                        // The automatic list shows only sections still in DownloadFormula, the
                        // ones about to be weighed. Entries are ordered by Sequence, limited to
                        // details with SetValue above 0, and start with deviation "0" and
                        // MeteringState 2.
                        if (CurrentWorkOrder.listScaleFormulas.Where(ft=>ft.ScaleFormulaType==CustomModel.ScaleFormulaTypeEnum.AutoDischarge).Count()>0)
                        {


                            foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.AutoDischarge))
                            {
                                foreach (var itemSf in item.listSectionFormulas)
                                {
                                    if (itemSf.meteringState == CustomModel.MeteringStateEnum.DownloadFormula)
                                    {
                                        foreach (var itemd in itemSf.listFormulaDetails.ToList().OrderBy(se => se.Sequence))
                                        {
                                            if (itemd.SetValue > 0)
                                            {
                                                material = new PropertyUI.MaterialNotify();
                                                material.MaterialNo = itemd.MaterialNo;
                                                material.MaterialName = itemd.MaterialName;
                                                material.ChannelNo = itemd.ConduitNo;
                                                material.BucketNo = itemd.BucketNo;
                                                material.PlanValue = itemd.SetValue.ToString();
                                                material.DeviationValue = "0";
                                                material.MeteringState = 2;
                                                material.Sequence = itemd.Sequence;
                                                Common.SystemClass.RealTimeValue.listMaterialWeightNotifys.Add(material);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //手动料包显示
                        decimal formulaWeight = 0;
                        // The manual list covers every section. rowNoSort counts every detail, so
                        // skipped details leave gaps: SetValues 5, 0, 3 give No "1" and "3" and a
                        // formulaWeight of 8.
                        if (CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.ManualDischarge).Count() > 0)
                        {
                            foreach (var item in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == CustomModel.ScaleFormulaTypeEnum.ManualDischarge))
                            {
                                foreach (var itemSf in item.listSectionFormulas)
                                {
                                    int rowNoSort = 0;
                                    foreach (var itemd in itemSf.listFormulaDetails)
                                    {
                                        rowNoSort++;
                                        if (itemd.SetValue > 0)
                                        {
                                            material = new PropertyUI.MaterialNotify();
                                            material.No = rowNoSort.ToString();
                                            material.MaterialNo = itemd.MaterialNo;
                                            material.MaterialName = itemd.MaterialName;
                                            material.PlanValue = itemd.SetValue.ToString();
                                            formulaWeight += itemd.SetValue;
                                            Common.SystemClass.RealTimeValue.listMSCurMaterialNotifys.Add(material);
                                        }
                                    }
                                }
                            }
                        		// The manual batch header is refreshed only when a ManualDischarge
                        		// formula exists. Batch shows FinishBatch, the current limit, not
                        		// the planned Batch, and MaterialCount is the number of manual
                        		// entries just added.
                        		Common.SystemClass.RealTimeValue.MSCurBatchNotify.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
						Common.SystemClass.RealTimeValue.MSCurBatchNotify.FormulaNo = CurrentWorkOrder.FormulaNo;
						Common.SystemClass.RealTimeValue.MSCurBatchNotify.CurrentBatch = CurrentWorkOrder.CurrentBatch;
						Common.SystemClass.RealTimeValue.MSCurBatchNotify.Batch = CurrentWorkOrder.FinishBatch;
						Common.SystemClass.RealTimeValue.MSCurBatchNotify.FormulaWeight = formulaWeight;
						Common.SystemClass.RealTimeValue.MSCurBatchNotify.BucketNo = "";
						Common.SystemClass.RealTimeValue.MSCurBatchNotify.DeviationValue = 0;
                        Common.SystemClass.RealTimeValue.msMaterialsNotify.MaterialCount = Common.SystemClass.RealTimeValue.listMSCurMaterialNotifys.Count; //总共有多少种料

                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.ExceptionLog);
            }

        }
    }
}
