/*
 * Runs a multi-section weighing station. Work orders loaded from the database become a
 * remaining-weight section for each automatic scale type "1", "2" and "3", marked TimeFormula with
 * DischargeIndex 0. UpdateEachWeight splits that section into numbered sections for HostScale,
 * DeputyScale or LiquidScale. PLC callbacks move sections through metering, discharge, middle
 * check and middle-bucket discharge, and MiddleStartDischarge releases the lowest pending
 * DischargeIndex once a called line is queued. ALLScaleDischargeComplete records the batch and
 * loads the next one or ends the order. A RubberStation runs formula type "0" sections, and both
 * flows wait on the pending "IN1"/"IN0" process steps in RealTimeValue.processNotify.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common;
using AutoWeighingSystem.Business.MasterProxy;
using System.Data;
using System.ComponentModel;
using System.Threading;
using DeviceService;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoScale.Model;
using AutoScale.BLL;
using AutoWeighingSystem.Business.Scales;
using AutoWeighingSystem.Business.Common;
using AutoScale.Model.AWS;
using AutoScale.Common;
using System.Drawing.Imaging;
using System.Windows.Documents;
using AutoWeighingSystem.Business.PropertyUI;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// Station control built on CustomTemplate. Its overrides react to PLC and scale events and
    /// share these members: CurrentWorkOrder, listWorkOrders, FeedingSelectQueue, AutoScaleStep and
    /// ProcessSection. Handlers read and change per-section meteringState values in
    /// CurrentWorkOrder, and later handlers depend on the states that earlier ones left.
    /// </summary>
    public class MasterTime : CustomTemplate
    {
        /// <summary>
        /// The style key is overridden so that MasterTime uses the default style registered for
        /// CustomTemplate, and does not need its own entry in the theme.
        /// </summary>
        static MasterTime()
        {
            // 使用 CustomTemplate 的默认样式
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MasterTime), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        #region 下载配方
        /// <summary>
        /// Log buffer shared by the whole class. Each logging site replaces it with a new ArrayList
        /// and fills it before WriteReadmeLog. It is also assigned inside the BackgroundWorker
        /// delegates in MiddleStartDischarge, so it is written from worker threads as well as from
        /// the calling thread.
        /// </summary>
        private ArrayList arrLog;
        #endregion

        #region 炭黑磅

        #region 初始化
        /// <summary>
        /// Tag names that RubberStation uses to address its PLC signals; they are filled in once in
        /// ON_ChildConstructors.
        /// </summary>
        private ScaleGroupParam RubberScaleParam;
        /// <summary>
        /// Station object for the rubber scale. Its events are handled by the rubberScale_* methods
        /// below, and its handshake objects are fed by the Rubber* property setters.
        /// </summary>
        private RubberStation rubberScale;
        /// <summary>
        /// Queue of rubber sections for the batches being processed. The same list reference goes
        /// to the base class and to RubberStation, so changes made here and there are seen by both.
        /// Each entry's rubberMeteringState decides which rubber handler acts next.
        /// </summary>
        private List<SectionFormula> listRubberSectionFormulaModels;
        /// <summary>
        /// Runs after the base initialisation. It keeps the shared rubber section list, describes
        /// the rubber scale's PLC tags, builds the RubberStation and wires every station event to a
        /// handler in this class.
        /// </summary>
        protected override void ON_ChildConstructors(DeviceService.Device.DeviceService deviceService,List<SectionFormula> listRubberSectionFormulaModels)
        {
            base.ON_ChildConstructors(deviceService, listRubberSectionFormulaModels);
            // The list is stored before RubberStation is built so that the station and this class
            // work on one list object.
            this.listRubberSectionFormulaModels = listRubberSectionFormulaModels;
            //策略磅称
            this.RubberScaleParam = new ScaleGroupParam()
            {
                ConduitNo = "RubberConduitNo",
                DischargeStart = "RubberDischargeStart",
                DownLoadFormula = "RubberDownLoadFormula",
                Fromula = "Formula_Rubber",
                FunctionFlag = "RubberFunctionFlag",
                GetWeighings = "RubberGetWeighings",
                Measurement = "RubberMeasurement",
                MeasurementConduitNo = "RubberMeasurementConduitNo",
                MeteringStart = "RubberMeteringStart",
                MiddleCheck = "RubberMiddleCheck",
                MiddleDischargeStart = "RubberMiddleDischargeStart",
                RealTime = "",
                ScaleType = "0",
                UploadWeighings = "RubberUploadWeighings"
            };
            // CurrentWorkOrder is passed as it stands at construction time, together with the same
            // section list that the rubber handlers below edit.
            this.rubberScale = new RubberStation(RubberScaleParam, deviceService, CurrentWorkOrder, this.listRubberSectionFormulaModels);
            // From here on the station's events drive the rubber flow: auto, call, metering,
            // discharge, middle discharge and manual completions, plus the two weighing-record
            // events.
            this.rubberScale.AutoComplete += new RubberStation.ScaleEventArgs(rubberScale_AutoComplete);
            this.rubberScale.CallComplete += new RubberStation.ScaleEventArgs(rubberScale_CallComplete);
            this.rubberScale.MeteringComplete += new RubberStation.ScaleEventArgs(rubberScale_MeteringComplete);
            this.rubberScale.DischargeComplete += new RubberStation.ScaleEventArgs(rubberScale_DischargeComplete);
            this.rubberScale.WeighingRecord += new RubberStation.WeighingRecordEventArgs(rubberScale_WeighingRecord);
            this.rubberScale.ScaleWeighingRecordBarcode += new RubberStation.WeighingRecordEventArgs(rubberScale_ScaleWeighingRecordBarcode);
            this.rubberScale.MiddleDischargeComplete += new RubberStation.ScaleEventArgs(rubberScale_MiddleDischargeComplete);
            this.rubberScale.ManualComplete += new RubberStation.ScaleEventArgs(rubberScale_ManualComplete);
        }
        #endregion

        /// <summary>
        /// Starts production when the PLC reports running. Only listWorkOrders[0] is used. Its
        /// batch formula is loaded, the order is marked started, the first split section is sent to
        /// the automatic scales, and if a rubber scale exists its process steps and first rubber
        /// section are prepared. A failed formula load, or an empty order list, turns system ready
        /// off.
        /// </summary>
        protected override void ON_PLCRunning()
        {
            base.ON_PLCRunning();
            //将工单生产线传入方法
            if (listWorkOrders.Count > 0)
            {
                // UpdateCurrentBatchFormula rebuilds CurrentWorkOrder for this line. It returns
                // false when no order matches the line or the copy throws, and that case leads to
                // IDLE below.
                bool isDowloadSuccess = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                if (isDowloadSuccess)
                {
                    //工单状态 开始
                    try
                    {
                        // Order state 2 is written here. A database failure is only logged, so
                        // metering still starts for this batch.
                        ON_UpdateWorkOrderState(new WorkOrderModel() { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBaseLog);
                    }
                    //批次开始计量
                    BatchStartMetering();
                    //20150326 策略计量
                    if (SystemSetting.RubberScaleExist)
                    {
                        //更新工艺步序资料
                        UpdateWorkerProcess(listWorkOrders[0].WorkOrderNo);
                        // UpdateWorkerProcess has just reloaded the process steps for this order,
                        // so the display is refreshed before the rubber gating checks read them.
                        RealTimeValue.processNotify.UpdateShowProcess();
                        //更新炭黑配方
                        if (listWorkOrders.Count > 0)
                        {
                            // Appends the next rubber batch's sections in DownloadFormula state;
                            // nothing is added once CurrentRubberBatch has reached FinishBatch.
                            UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                        }
                        // Rubber metering starts only when a section is waiting to download and no
                        // section is discharging or metering, so that one rubber section at a time
                        // is on the scale.
                        if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                        {
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                            {
                                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                                {
                                    // FirstOrDefault cannot be null here because the check above
                                    // found at least one DownloadFormula section. The first such
                                    // section in list order becomes the one being metered.
                                    listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                    // The section number shown on screen is read back from the
                                    // entry that was just switched to Metering.
                                    RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                    //发送开启Flag
                                    rubberScale.MeteringRun();
                                }
                            }
                        }
                    }
                    // RUNNING is set only when the batch formula loaded; the rubber part does not
                    // affect this state.
                    MState = RunningState.RUNNING;
                }
                else
                {
                    // A failed formula load leaves the station idle and withdraws the ready
                    // signal, so the PLC does not wait on a batch that was never built.
                    MState = RunningState.IDLE;
                    ON_SystemReadyOFF();
                }
            }
            else
            {
                // With no work orders loaded there is nothing to run, so ready is withdrawn at
                // once.
                ON_SystemReadyOFF();
            }
        }

        ///工艺步序
        int ProcessSection = 0;
        #region 呼叫1
        /// <summary>
        /// Handles a call on the first feed line. The line is queued in FeedingSelectQueue once,
        /// and only when ISMoreSectionFeedingSelect confirms that the lowest pending section is
        /// waiting in every middle bucket. A repeat call for a line already queued does nothing.
        /// The queue entry is what lets MiddleStartDischarge start middle-bucket discharge.
        /// </summary>
        protected override void ON_CallA()
        {
            base.ON_CallA();
            // An empty strLineNo array means no feed line is configured, and the call is ignored.
            if (strLineNo.Length > 0)
            {
                //没有列线
                if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                {
                    // This check also updates ProcessSection through MiddleDischargeJudge, and
                    // that value is used again by MiddleStartDischarge right after.
                    if (ISMoreSectionFeedingSelect())
                    {
                        FeedingSelectQueue.Add(new CallSelect()
                        {
                            LineNo = strLineNo[0]
                        });
                        //启动中间桶排料
                        MiddleStartDischarge();
                        
                    }
                }
            }
        }
        #endregion

        #region 呼叫2
        /// <summary>
        /// Call B has no station-specific behaviour; only the base handling runs.
        /// </summary>
        protected override void ON_CallB()
        {
            base.ON_CallB();
        }
        #endregion

        /// <summary>
        /// No extra behaviour for the metering flag beyond the base class.
        /// </summary>
        protected override void ON_ScaleMeteringFlag(bool BMetering)
        {
            base.ON_ScaleMeteringFlag(BMetering);
        }

        #region Reset
        /// <summary>
        /// Clears the production and rubber display state after the base reset.
        /// </summary>
        protected override void ON_Reset()
        {
            base.ON_Reset();
            // The three notify objects are cleared in order: production first, then the rubber
            // header, then the rubber list data.
            RealTimeValue.currentProductionNotify.Dispose();
            RealTimeValue.currentRubberNotify.Dispose();
            RealTimeValue.currentRubberNotify.DisposeList();
            // The material list is cleared through the WPF dispatcher with BeginInvoke. The clear
            // is queued for the UI thread and may run after this method has returned.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RealTimeValue.listRubberMaterialNotifys.Clear();
            }));
        }

        #endregion

        #region 计量完成
        /// <summary>
        /// Handles a scale reporting that metering has finished. If any section of that scale's
        /// formula is in MiddleDischarge, the middle bucket still holds earlier material, so the
        /// section is parked in MoreSectionDischargeWait and ALLScaleDischargeComplete releases it
        /// later. Otherwise DischargeFlag("0") is written at once to the matching scale.
        /// </summary>
        protected override void ON_ScaleMeteringComplete(String ScaleType)
        {
            try
            {
                // The base handler runs inside the try, so an exception there is logged to the
                // station log rather than passed on.
                base.ON_ScaleMeteringComplete(ScaleType);
                // Null when the current order has no formula for this scale type, or when the
                // formula was loaded from another source; in that case nothing is sent to the
                // scale.
                ScaleFormulaType itemFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                //根据磅秤类型找到对应的配方
                if (itemFormulaType != null)
                {
                    // Only the first section in MiddleDischarge is parked, even if more than one
                    // is in that state.
                    SectionFormula itemSf = itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                    //找到自动排料 且是中间桶排料
                    if (itemSf != null)
                    {
                        //计量一段 中间桶有料 等待磅秤 下料
                        itemSf.meteringState = MeteringState.MoreSectionDischargeWait;
                        arrLog = new ArrayList();
                        arrLog.Add(ScaleType+"中间桶有料,磅秤等待下料");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                    }
                    else
                    {
                        // Scale types other than "1", "2" and "3" match no case, so no flag is
                        // written for them.
                        switch (ScaleType)
                        {
                            case "1":
                                #region 排料
                                arrLog = new ArrayList();
                                arrLog.Add("多段主磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                                // Scale type "1" is HostScale, "2" is DeputyScale and "3" is
                                // LiquidScale; the same mapping is used in every switch in this
                                // class.
                                HostScale.DischargeFlag("0");
                                break;
                            #endregion

                            #region 配方下载
                            case "2":
                                arrLog = new ArrayList();
                                arrLog.Add("多段副磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                                DeputyScale.DischargeFlag("0");
                                break;
                            case "3":
                                arrLog = new ArrayList();
                                arrLog.Add("多段液磅开始通知PLC排料旗标");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                                LiquidScale.DischargeFlag("0");
                                break;
                                #endregion
                        }
                    }
                }
                else
                {
                    //配方是从WCS   无数据
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }

        }
        #endregion

        #region 排料完成
        /// <summary>
        /// PLC 下料完成 上报磅秤
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void ON_ScaleDischargeComplete(string ScaleType)
        {
            // The base handler runs before the try, so an exception thrown there is not caught
            // here.
            base.ON_ScaleDischargeComplete(ScaleType);
            try
            {
                // The remaining target weights are recalculated from the actual values before the
                // check. This way the next split in UpdateEachWeight uses what is really left, not
                // what was planned.
                UpdateTargetWeight(ScaleType);
                // A discharge completion from an unknown scale type still recalculates targets but
                // starts no check.
                switch (ScaleType)
                {
                    case "1":
                        arrLog = new ArrayList();
                        arrLog.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                        // After discharge the scale starts CheckWeighing; the log line states it
                        // reads the middle bucket and its tolerance.
                        HostScale.CheckWeighing();
                        break;
                    case "2":
                        arrLog = new ArrayList();
                        arrLog.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                        DeputyScale.CheckWeighing();
                        break;
                    case "3":
                        arrLog = new ArrayList();
                        arrLog.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog, ScaleType);
                        LiquidScale.CheckWeighing();
                        break;

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }
        #endregion

        #region 中间桶允差值
        /// <summary>
        /// Runs when a scale finishes its middle check. It tries to split the next section for that
        /// scale. If one was added, MeteringFlag("1") tells that scale to take the new formula.
        /// Middle-bucket discharge is then tried whether or not a section was added, so the last
        /// section of a batch still gets discharged.
        /// </summary>
        protected override void ON_ScaleMiddleCheckComplete(String ScaleType)
        {
            base.ON_ScaleMiddleCheckComplete(ScaleType);
            try
            {
                // UpdateEachWeight returns false when this scale still has a section downloading,
                // has no weight left or has no ScaleEachWeight entry. In those cases no metering
                // flag is sent.
                if (UpdateEachWeight(ScaleType))
                {
                    switch (ScaleType)
                    {
                        case "1":
                            // Writing MeteringFlag("1") is the same signal that BatchStartMetering
                            // logs as telling the PLC to download a new formula.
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
                // Called on both outcomes. MiddleStartDischarge only acts when every scale's
                // lowest pending section is waiting in the middle bucket.
                MiddleStartDischarge();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }
        #endregion

        #region 中间桶排料完成
        /// <summary>
        /// Runs when one scale finishes emptying its middle bucket. The step counts as done only
        /// when every automatic scale's section at the current AutoScaleStep is
        /// MiddleDischargeComplete. Then the discharge lights are switched off, the called lines
        /// are cleared and the discharge-complete handshake runs. ALLScaleDischargeComplete is
        /// called in every case with the result.
        /// </summary>
        protected override void ON_ScaleMiddleDischargeComplete(string ScaleType)
        {
            base.ON_ScaleMiddleDischargeComplete(ScaleType);
            try
            {
                // Starts as true and is cleared by the first scale that still has a section at
                // this step in any other state.
                bool sectionComplete = true;
                //判断一段排料是否完成
                foreach (ScaleFormulaType fts in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // Example: at AutoScaleStep 2, scale "1"'s section is MiddleDischargeComplete
                    // but scale "2"'s section at index 2 is still MiddleDischarge. The count for
                    // scale "2" is 1, so the step is not done and the lights stay on.
                    if (fts.listSectionFormulas.Where(sds => sds.DischargeIndex == AutoScaleStep && sds.meteringState != MeteringState.MiddleDischargeComplete).Count() > 0)
                    {
                        sectionComplete = false;
                        break;
                    }
                }
                //全部完成
                if (sectionComplete)
                {
                    //一段排料完成 关闭按计量排料灯
                    if (RealTimeValue.lightsNotify.ADischarge)
                    {
                        // Each light is switched off only if it is on, so a repeated completion
                        // does not send a second OFF.
                        ON_ADischargeOFF();
                    }
                    if (RealTimeValue.lightsNotify.ADischargeReady)
                    {
                        //一段排料完成 关闭按计量排料许可灯
                        ON_ADischargeReadyOFF();
                    }
                    // The log lines are written before the queue is cleared and the handshake
                    // runs.
                    arrLog = new ArrayList();
                    arrLog.Add("一段排料完成");
                    arrLog.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                    //清空按计量呼叫列线 正常排料模式
                    FeedingSelectQueue.Clear();
                    // The queue was cleared first, so the next section needs a new call before it
                    // can be released. ALLScaleDischargeComplete runs after this block with the
                    // same sectionComplete value.
                    ON_DischargeCompleteRun();
                }
                //全部磅秤一段排料完成


                ALLScaleDischargeComplete(sectionComplete);
            }
            catch (Exception ex)
            {
                // Any failure in the checks above is logged, and ALLScaleDischargeComplete is
                // skipped if the exception came before it.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }

        #endregion

        /// <summary>
        /// 基类呼叫
        /// </summary>
        protected override void ON_DischargeCompleteRun()
        {
            // Only the base handshake runs; the override gives this class a place to change it.
            base.ON_DischargeCompleteRun();
        }
        protected override void ON_RemoteDischargeCompleteRun()
        {
            // Remote discharge completion uses the base behaviour unchanged.
            base.ON_RemoteDischargeCompleteRun();
        }

        
        protected override void ON_UpdateWorkBatch()
        {
            // Batch updates use the base behaviour; UpdateCurrentBatchFormula calls this once it
            // has finished rebuilding CurrentWorkOrder.
            base.ON_UpdateWorkBatch();
        }

        #region 更新每次称量值
        /// <summary>
        /// 计算每次称量重量
        /// </summary>
        /// <param name="ScaleType">磅秤类型 
        /// 空值 : 所有磅秤</param>
        private bool UpdateEachWeight(String ScaleType)
        {
            // Adds the next split section for one automatic scale, or for all of them when
            // ScaleType is "". A scale is split only if nothing is downloading, its TimeFormula
            // still has weight and SystemSetting.ScaleEachWeight has an entry for it. The
            // per-scale weight is shared evenly over the conduits that have weight left, each
            // conduit is capped at its remainder, and the amount taken is subtracted from
            // TimeFormula. The result is true if at least one section was added.
            bool addComplete = false;
            try
            {
                // The flag is reset inside the try as well. It only turns true when a new section
                // is actually appended.
                addComplete = false;
                // Without formulas (for example after a failed UpdateCurrentBatchFormula) nothing
                // is split and false is returned.
                if (CurrentWorkOrder.listScaleFormulas != null)
                {
                    foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        // An empty ScaleType lets BatchStartMetering split every automatic scale
                        // in one call; a specific type limits the split to the scale that
                        // reported.
                        if (ScaleType == "" || itemFormulaType.FormulaType == ScaleType)
                        {
                            //没有正在下载中的段数
                            if (itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.DownloadFormula).Count() == 0)
                            {
                                // The TimeFormula section holds the weight per conduit still to be
                                // metered in this batch. It is the only section that
                                // UpdateCurrentBatchFormula creates.
                                SectionFormula timeFormula = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.TimeFormula).FirstOrDefault();
                                if (timeFormula != null)
                                {
                                    // Counts conduits that still need weight. Zero means the batch
                                    // is fully split for this scale, and no further section is
                                    // made.
                                    int checkCount = timeFormula.listFormulaDetails.Where(w => w.Weight > 0).Count();
                                    if (checkCount > 0)
                                    {
                                        //最大段数
                                        int maxSection = itemFormulaType.listSectionFormulas.Max(di => di.DischargeIndex);
                                        // A scale with no configured weight per weighing is never
                                        // split and adds nothing, so it cannot take part in the
                                        // middle-bucket flow.
                                        if (SystemSetting.ScaleEachWeight.Keys.Contains(itemFormulaType.FormulaType))
                                        {
                                            //增加每次称量段数
                                            SectionFormula itemSectionFormula = new SectionFormula();
                                            itemSectionFormula.Section = timeFormula.Section;
                                            itemSectionFormula.DischargeIndex = maxSection + 1;
                                            itemSectionFormula.Interval = timeFormula.Interval;
                                            // DownloadFormula is the state that BatchStartMetering
                                            // and the check above look for. It blocks another
                                            // split until the PLC has taken this one.
                                            itemSectionFormula.meteringState = MeteringState.DownloadFormula;
                                            itemSectionFormula.listFormulaDetails = new List<FormulaDetail>();
                                            //每次称量重量
                                            Decimal avgWeight = Math.Round(SystemSetting.ScaleEachWeight[itemFormulaType.FormulaType] / checkCount, 2);
                                            foreach (FormulaDetail ft in timeFormula.listFormulaDetails)
                                            {
                                                FormulaDetail itemFormulaDetail = new FormulaDetail();
                                                itemFormulaDetail.ConduitNoSort = ft.ConduitNoSort;
                                                itemFormulaDetail.ConduitNo = ft.ConduitNo;
                                                itemFormulaDetail.AreaNo = ft.AreaNo;
                                                itemFormulaDetail.BarrelNo = ft.BarrelNo;
                                                itemFormulaDetail.Batch = ft.Batch;
                                                // The section takes the batch number of the current
                                                // work order, not the number stored on the source
                                                // row.
                                                itemFormulaDetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                                itemFormulaDetail.FormulaType = ft.FormulaType;
                                                itemFormulaDetail.LineNo = ft.LineNo;
                                                itemFormulaDetail.MaterialNo = ft.MaterialNo;
                                                // Conduits with no weight left are still added with
                                                // every value zeroed, including BarrelNo, so each
                                                // section has one row per conduit.
                                                if (ft.Weight == 0)
                                                {
                                                    itemFormulaDetail.Weight = 0;
                                                    itemFormulaDetail.Speed = 0;
                                                    itemFormulaDetail.Drop = 0;
                                                    itemFormulaDetail.StopValue = 0;
                                                    itemFormulaDetail.OverproofUp = 0;
                                                    itemFormulaDetail.OverproofDown = 0;
                                                    itemFormulaDetail.BarrelNo = 0;
                                                }
                                                else
                                                {
                                                    // The last part of a conduit: the whole remainder is
                                                    // metered and TimeFormula drops to zero for it.
                                                    if (avgWeight >= ft.Weight)
                                                    {
                                                        itemFormulaDetail.Weight = ft.Weight;
                                                        // Speed, Drop, StopValue and OverproofDown are
                                                        // turned into switch points below the target,
                                                        // floored at 0. OverproofUp becomes target plus
                                                        // tolerance. Example: Weight 30 and Drop 2 give 28;
                                                        // Drop 40 gives 0.
                                                        itemFormulaDetail.Speed = ft.Weight - ft.Speed > 0 ? ft.Weight - ft.Speed : 0;
                                                        itemFormulaDetail.Drop = ft.Weight - ft.Drop > 0 ? ft.Weight - ft.Drop : 0;
                                                        itemFormulaDetail.StopValue = ft.Weight - ft.StopValue > 0 ? ft.Weight - ft.StopValue : 0;
                                                        itemFormulaDetail.OverproofUp = ft.Weight + ft.OverproofUp;
                                                        itemFormulaDetail.OverproofDown = ft.Weight - ft.OverproofDown > 0 ? ft.Weight - ft.OverproofDown : 0;
                                                        // The TimeFormula detail itself is changed; its
                                                        // Weight is the amount still to meter, and
                                                        // UpdateTargetWeight rewrites it from actual values
                                                        // later.
                                                        ft.Weight = 0;
                                                    }
                                                    else
                                                    {
                                                        // A full share: the conduit gets avgWeight and the
                                                        // same switch-point rules, using avgWeight as the
                                                        // target.
                                                        itemFormulaDetail.Weight = avgWeight;
                                                        itemFormulaDetail.Speed = avgWeight - ft.Speed > 0 ? avgWeight - ft.Speed : 0;
                                                        itemFormulaDetail.Drop = avgWeight - ft.Drop > 0 ? avgWeight - ft.Drop : 0;
                                                        itemFormulaDetail.StopValue = avgWeight - ft.StopValue > 0 ? avgWeight - ft.StopValue : 0;
                                                        itemFormulaDetail.OverproofUp = avgWeight + ft.OverproofUp;
                                                        itemFormulaDetail.OverproofDown = avgWeight - ft.OverproofDown > 0 ? avgWeight - ft.OverproofDown : 0;
                                                        // Example: 120 remaining minus 50 leaves 70 for the
                                                        // next split.
                                                        ft.Weight = ft.Weight - avgWeight;
                                                    }
                                                }
                                                // Section is copied from the source detail, while
                                                // the new SectionFormula took its Section from the
                                                // TimeFormula above.
                                                itemFormulaDetail.Section = ft.Section;
                                                itemFormulaDetail.Sequence = ft.Sequence;
                                                itemFormulaDetail.BucketNo = ft.BucketNo;
                                                itemFormulaDetail.WorkOrderNo = ft.WorkOrderNo;
                                                itemFormulaDetail.BucketGroupNo = ft.BucketGroupNo;
                                                //增加时间配方明细
                                                itemSectionFormula.listFormulaDetails.Add(itemFormulaDetail);
                                            }
                                            //增加时间配方
                                            itemFormulaType.listSectionFormulas.Add(itemSectionFormula);
                                            // True once any scale gets a section; later scales in
                                            // the same loop may still add none.
                                            addComplete = true;
                                        }
                                    }
                                    else
                                    {
                                        #region 无数据
                                        //不支持 配方中的时间段 没有值
                                        #endregion
                                    }
                                }
                                else
                                {
                                    #region 无数据
                                    //不支持 配方只有校准配方
                                    #endregion
                                }
                            }
                            else
                            {
                                #region 无数据
                                //不支持 上个配方没下载完成
                                #endregion
                            }
                        }
                        else
                        {
                            #region 无数据
                            //不支持 可能上一次计量 这个磅秤没有配方
                            #endregion
                        }
                    }
                }
                // Returned only after every selected scale has been checked.
                return addComplete;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                // On an exception the result is false, but sections already appended and
                // remainders already reduced stay in CurrentWorkOrder.
                return false;
            }
        }
        #endregion

        #region 更新批次Formula
        /// <summary>
        /// Rebuilds CurrentWorkOrder for the next batch of the first order on the given line.
        /// Header fields and the on-screen production values are copied, and the batch number is
        /// the order's CurrentBatch plus one. For each formula type only the first section is
        /// taken, as a TimeFormula section at DischargeIndex 0. Automatic types get one row per
        /// configured conduit; manual types copy their rows. It returns false when the line has no
        /// order or on an exception.
        /// </summary>
        protected override bool UpdateCurrentBatchFormula(String LineNo)
        {
            try
            {

                // If several orders share this line, the first one in listWorkOrders is used.
                WorkOrder itemWorkOrder = listWorkOrders.Where(ln => ln.LineNo == LineNo).FirstOrDefault();
                //清空当前工单数据
                CurrentWorkOrder.WorkOrderClear();
                if (itemWorkOrder != null)
                {
                    CurrentWorkOrder.LineNo = itemWorkOrder.LineNo;
                    CurrentWorkOrder.WorkOrderNo = itemWorkOrder.WorkOrderNo;
                    CurrentWorkOrder.Batch = itemWorkOrder.Batch;
                    CurrentWorkOrder.isComplete = itemWorkOrder.isComplete;
                    CurrentWorkOrder.FinishBatch = itemWorkOrder.FinishBatch;
                    // Example: an order whose CurrentBatch is 4 is set up as batch 5.
                    // ALLScaleDischargeComplete writes the finished number back to
                    // listWorkOrders[0], so the next call moves on by one.
                    CurrentWorkOrder.CurrentBatch = itemWorkOrder.CurrentBatch + 1;
                    CurrentWorkOrder.StartBatch = itemWorkOrder.StartBatch;
                    RealTimeValue.currentProductionNotify.LineNo = itemWorkOrder.LineNo;
                    RealTimeValue.currentProductionNotify.WorkOrderNo = itemWorkOrder.WorkOrderNo;
                    RealTimeValue.currentProductionNotify.FormulaNo = itemWorkOrder.FormulaNo;
                    // The on-screen Batch field shows the order's FinishBatch, and CurrentBatch
                    // shows the batch being built.
                    RealTimeValue.currentProductionNotify.Batch = itemWorkOrder.FinishBatch;
                    RealTimeValue.currentProductionNotify.CurrentBatch = itemWorkOrder.CurrentBatch + 1;
                    // A new list is built, so formulas from the previous batch are not reused.
                    CurrentWorkOrder.listScaleFormulas = new List<ScaleFormulaType>();
                    foreach (ScaleFormulaType itemFormulaType in itemWorkOrder.listScaleFormulas)
                    {
                        ScaleFormulaType itemScaleFormulaType = new ScaleFormulaType();
                        itemScaleFormulaType.listSectionFormulas = new List<SectionFormula>();
                        itemScaleFormulaType.FormulaType = itemFormulaType.FormulaType;
                        // Only types "1", "2" and "3" use the automatic split and middle-bucket
                        // flow; the rest, including rubber type "0", are marked ManualDischarge
                        // and left out of those loops.
                        switch (itemFormulaType.FormulaType)
                        {
                            //自动下料
                            case "1":
                                itemScaleFormulaType.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            //自动下料
                            case "2":
                                itemScaleFormulaType.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            //自动下料
                            case "3":
                                itemScaleFormulaType.FormulaTypeSelection = FormulaTypes.AutoDischarge;
                                break;
                            //手动下料 综合料使用
                            default:
                                itemScaleFormulaType.FormulaTypeSelection = FormulaTypes.ManualDischarge;
                                break;
                        }

                        foreach (SectionFormula itemSectionFormula in itemFormulaType.listSectionFormulas)
                        {
                            SectionFormula itemSectionFormula1 = new SectionFormula();
                            itemSectionFormula1.Section = itemSectionFormula.Section;
                            //排料形式
                            itemSectionFormula1.DischargeIndex = 0;
                            itemSectionFormula1.Interval = itemSectionFormula.Interval;
                            // TimeFormula keeps this section out of the pending checks in
                            // MiddleDischargeJudge and ALLScaleDischargeComplete, so it is never
                            // discharged itself.
                            itemSectionFormula1.meteringState = MeteringState.TimeFormula;
                            itemSectionFormula1.listFormulaDetails = new List<FormulaDetail>();
                            if (itemScaleFormulaType.FormulaTypeSelection == FormulaTypes.AutoDischarge)
                            {
                                //自动排料 计量配方少于10条时 20150118
                                for (int i = 0; i < strConduitNo.Length; i++)
                                {
                                    FormulaDetail itemFormulaDetail = new FormulaDetail();
                                    // ConduitNoSort follows the position in strConduitNo, starting
                                    // at 1.
                                    itemFormulaDetail.ConduitNoSort = i + 1;
                                    itemFormulaDetail.ConduitNo = strConduitNo[i];
                                    // Default Sequence for a conduit with no formula row; a
                                    // matching row overwrites it.
                                    itemFormulaDetail.Sequence = 13;
                                    // Every formula row is compared with this conduit, so if two
                                    // rows share a ConduitNo the last one wins.
                                    foreach (FormulaDetail item in itemSectionFormula.listFormulaDetails)
                                    {
                                        FormulaDetail FD = item;
                                        if (FD.ConduitNo == strConduitNo[i])
                                        {
                                            itemFormulaDetail.AreaNo = FD.AreaNo;
                                            itemFormulaDetail.BarrelNo = FD.BarrelNo;
                                            itemFormulaDetail.Batch = FD.Batch;
                                            itemFormulaDetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                            itemFormulaDetail.Drop = FD.Drop;
                                            itemFormulaDetail.FormulaType = FD.FormulaType;
                                            itemFormulaDetail.LineNo = FD.LineNo;
                                            itemFormulaDetail.MaterialNo = FD.MaterialNo;
                                            itemFormulaDetail.OverproofDown = FD.OverproofDown;
                                            itemFormulaDetail.OverproofUp = FD.OverproofUp;
                                            itemFormulaDetail.Section = FD.Section;
                                            itemFormulaDetail.Sequence = FD.Sequence;
                                            itemFormulaDetail.Speed = FD.Speed;
                                            itemFormulaDetail.StopValue = FD.StopValue;
                                            itemFormulaDetail.Weight = FD.Weight;
                                            // OriginalWeight keeps the full batch target.
                                            // UpdateTargetWeight recomputes what is left as
                                            // OriginalWeight minus the actual values, so this copy
                                            // must not be changed by the split.
                                            itemFormulaDetail.OriginalWeight = FD.Weight; 
                                            itemFormulaDetail.WorkOrderNo = FD.WorkOrderNo;
                                            itemFormulaDetail.BucketNo = FD.BucketNo;
                                            itemFormulaDetail.BucketGroupNo = FD.BucketGroupNo;
                                        }
                                    }
                                    itemSectionFormula1.listFormulaDetails.Add(itemFormulaDetail);
                                }
                            }
                            else
                            {
                                //手动排料 
                                foreach (FormulaDetail FD in itemSectionFormula.listFormulaDetails)
                                {
                                    FormulaDetail itemFormulaDetail = new FormulaDetail();
                                    itemFormulaDetail.ConduitNoSort = FD.ConduitNoSort;
                                    itemFormulaDetail.ConduitNo = FD.ConduitNo;
                                    itemFormulaDetail.AreaNo = FD.AreaNo;
                                    itemFormulaDetail.BarrelNo = FD.BarrelNo;
                                    itemFormulaDetail.Batch = FD.Batch;
                                    itemFormulaDetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                    itemFormulaDetail.Drop = FD.Drop;
                                    itemFormulaDetail.FormulaType = FD.FormulaType;
                                    itemFormulaDetail.LineNo = FD.LineNo;
                                    itemFormulaDetail.MaterialNo = FD.MaterialNo;
                                    itemFormulaDetail.OverproofDown = FD.OverproofDown;
                                    itemFormulaDetail.OverproofUp = FD.OverproofUp;
                                    itemFormulaDetail.Section = FD.Section;
                                    itemFormulaDetail.Sequence = FD.Sequence;
                                    itemFormulaDetail.Speed = FD.Speed;
                                    itemFormulaDetail.StopValue = FD.StopValue;
                                    itemFormulaDetail.Weight = FD.Weight;
                                    itemFormulaDetail.WorkOrderNo = FD.WorkOrderNo;
                                    itemFormulaDetail.BucketNo = FD.BucketNo;
                                    itemSectionFormula1.listFormulaDetails.Add(itemFormulaDetail);
                                }
                            }
                            itemScaleFormulaType.listSectionFormulas.Add(itemSectionFormula1);
                            // This break ends the section loop after the first section, so later
                            // sections of the same formula type are not loaded into the batch.
                            break;
                        }
                        CurrentWorkOrder.listScaleFormulas.Add(itemScaleFormulaType);
                    }
                    // Batch update runs only after all formula types are in place.
                    ON_UpdateWorkBatch();
                    return true;
                }
                else
                {
                    // No order for this line: the caller treats this as a failed download.
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }
        #endregion

        #region 更新批次炭黑Formula
        /// <summary>
        /// Queues one rubber batch for an order. The order's formula type "0" is looked up, and if
        /// CurrentRubberBatch is still below FinishBatch the counter goes up by one and each source
        /// section is appended as DownloadFormula. Limits become absolute switch points. It returns
        /// false only when the order has no type "0" formula or on an exception; an unknown order
        /// or a finished rubber count still returns true and adds nothing.
        /// </summary>
        protected override bool UpdateCurrentBatchRubberFormula(String WorkOrderNo)
        {
            try
            {
                // The order is found by number, not by line as in UpdateCurrentBatchFormula.
                WorkOrder itemWorkOrder = listWorkOrders.Where(ln => ln.WorkOrderNo == WorkOrderNo).FirstOrDefault();
                if (itemWorkOrder != null)
                {
                    ScaleFormulaType itemFormulaType = itemWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == "0").FirstOrDefault();
                    if (itemFormulaType != null)
                    {
                        //是否有下载配方
                        if (RealTimeValue.currentRubberNotify.CurrentRubberBatch < itemWorkOrder.FinishBatch)
                        {
                            // The counter goes up once per call, so all sections appended in this
                            // call share one batch number.
                            RealTimeValue.currentRubberNotify.CurrentRubberBatch += 1;
                            foreach (SectionFormula itemSectionFormula in itemFormulaType.listSectionFormulas)
                            {
                                SectionFormula itemSectionFormula1 = new SectionFormula();
                                // The header values are written again for each section; they are
                                // the same every time.
                                RealTimeValue.currentRubberNotify.WorkOrderNo = itemWorkOrder.WorkOrderNo;
                                RealTimeValue.currentRubberNotify.Batch = itemWorkOrder.Batch;
                                RealTimeValue.currentRubberNotify.FinishBatch = itemWorkOrder.FinishBatch;
                                RealTimeValue.currentRubberNotify.FormulaNo = itemWorkOrder.FormulaNo;
                                if (itemFormulaType.listSectionFormulas.Count > 0)
                                {
                                    // Shows the highest section number of the rubber formula, so
                                    // the display can tell how many sections a batch has.
                                    RealTimeValue.currentRubberNotify.CurrentRubberMaxSection = itemFormulaType.listSectionFormulas.Max(sm => sm.Section);
                                }
                                // The section carries the rubber batch counter, while its detail
                                // rows below carry CurrentWorkOrder.CurrentBatch.
                                itemSectionFormula1.CurrentBatch = RealTimeValue.currentRubberNotify.CurrentRubberBatch;
                                itemSectionFormula1.Section = itemSectionFormula.Section;
                                itemSectionFormula1.Interval = itemSectionFormula.Interval;
                                //配方自动在这个段数存入
                                itemSectionFormula1.rubberMeteringState = MeteringState.DownloadFormula;
                                itemSectionFormula1.listFormulaDetails = new List<FormulaDetail>();
                                foreach (FormulaDetail FD in itemSectionFormula.listFormulaDetails)
                                {
                                    FormulaDetail itemFormulaDetail = new FormulaDetail();
                                    itemFormulaDetail.ConduitNo = FD.ConduitNo;
                                    itemFormulaDetail.ConduitNoSort = FD.ConduitNoSort;
                                    itemFormulaDetail.AreaNo = FD.AreaNo;
                                    itemFormulaDetail.BarrelNo = FD.BarrelNo;
                                    itemFormulaDetail.Batch = FD.Batch;
                                    itemFormulaDetail.CurrentBatch = CurrentWorkOrder.CurrentBatch;
                                    // Example: Weight 20 with Drop 0.5 gives a switch point of
                                    // 19.5; OverproofDown and StopValue use the same floor-at-zero
                                    // rule, and OverproofUp 0.2 gives 20.2.
                                    itemFormulaDetail.Drop = FD.Weight - FD.Drop > 0 ? FD.Weight - FD.Drop : 0;
                                    itemFormulaDetail.FormulaType = FD.FormulaType;
                                    itemFormulaDetail.LineNo = FD.LineNo;
                                    itemFormulaDetail.MaterialNo = FD.MaterialNo;
                                    itemFormulaDetail.MaterialType = FD.MaterialType;
                                    itemFormulaDetail.OverproofDown = FD.Weight - FD.OverproofDown > 0 ? FD.Weight - FD.OverproofDown : 0;
                                    itemFormulaDetail.OverproofUp = FD.Weight + FD.OverproofUp;
                                    itemFormulaDetail.Section = FD.Section;
                                    itemFormulaDetail.Sequence = FD.Sequence;
                                    // Speed is copied as is, unlike the automatic split where it
                                    // is subtracted from the target.
                                    itemFormulaDetail.Speed = FD.Speed;
                                    itemFormulaDetail.StopValue = FD.Weight - FD.StopValue > 0 ? FD.Weight - FD.StopValue : 0;
                                    itemFormulaDetail.Weight = FD.Weight;
                                    itemFormulaDetail.WorkOrderNo = FD.WorkOrderNo;
                                    // Every material starts as WaitMetering.
                                    itemFormulaDetail.materialMeteringState = MaterialMeteringState.WaitMetering;
                                    itemSectionFormula1.listFormulaDetails.Add(itemFormulaDetail);
                                }
                                // Sections go to the end of the shared list, after any from
                                // earlier batches still being processed.
                                listRubberSectionFormulaModels.Add(itemSectionFormula1);
                            }
                        }
                    }
                    else
                    {
                        //配方不完整
                        return false;
                    }
                }
                // Also reached when the order is not found or the rubber batch count is complete;
                // callers tell whether anything was queued by looking at the list.
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }
        #endregion

        #region 更新工艺步序
        protected override bool UpdateWorkerProcess(string WorkderOrderNo)
        {
            // Loading of the process steps is left to the base class; ON_PLCRunning calls this
            // before it reads processNotify.
            return base.UpdateWorkerProcess(WorkderOrderNo);
        }
        #endregion

        #region 获取工单数据
        /// <summary>
        /// 获取工单数据
        /// </summary>
        /// <param name="strLineNo">投料口</param>
        protected override void GetWorkOrder(String[] strLineNo)
        {
            // Appends work orders for the given feed lines to listWorkOrders. Rows are grouped
            // into one order per line, order, batch, current batch, start batch and formula
            // number. Within an order they are grouped by FormulaType, then by Section and
            // Interval. Process steps are then loaded for all orders and attached by order number.
            // When the process dataset has no tables the whole list is cleared, so no order can
            // start without steps.
            try
            {
                // A null dataset or one with no tables adds nothing and keeps any orders already
                // in the list.
                DataSet ds = b_WorkOrder.GetWorkOrderEach(strLineNo);
                if (ds != null && ds.Tables.Count > 0)
                {
                    List<FormulaDetail> listFormulaDetail = chFormulaModel.ConvertToList(ds.Tables[0]);
                    //获取自动称量配方数据 工单 批次 工单中 投料口 合并1
                    var query = from lw in listFormulaDetail
                                group lw by new { lw.LineNo, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch, lw.StartBatch, lw.FormulaNo } into g
                                select g;
                    foreach (var item in query)
                    {
                        WorkOrder itemWorkOrder = new WorkOrder();
                        itemWorkOrder.listScaleFormulas = new List<ScaleFormulaType>();
                        itemWorkOrder.LineNo = item.Key.LineNo;
                        itemWorkOrder.WorkOrderNo = item.Key.WorkOrderNo;
                        itemWorkOrder.FormulaNo = item.Key.FormulaNo;
                        itemWorkOrder.Batch = item.Key.Batch;
                        // FinishBatch is set to the planned Batch, and ALLScaleDischargeComplete
                        // ends the order when CurrentBatch reaches it. Example: Batch 10 finishes
                        // after batch 10 is recorded.
                        itemWorkOrder.FinishBatch = item.Key.Batch;
                        itemWorkOrder.isComplete = true;
                        itemWorkOrder.CurrentBatch = item.Key.CurrentBatch;
                        itemWorkOrder.RubberCurrentBatch = item.Key.CurrentBatch;
                        itemWorkOrder.StartBatch = item.Key.StartBatch;
                        itemWorkOrder.FormulaNo = item.Key.FormulaNo;
                        // The rubber batch counter is set for each order group, so after the loop
                        // it holds the CurrentBatch of the last group.
                        RealTimeValue.currentRubberNotify.CurrentRubberBatch = item.Key.CurrentBatch;
                        var queryFormulaType = from ft in item.ToList<FormulaDetail>()
                                               group ft by new { ft.FormulaType } into g1
                                               select g1;
                        foreach (var itemFormulaType in queryFormulaType)
                        {
                            ScaleFormulaType itemScaleFormulaType = new ScaleFormulaType();
                            itemScaleFormulaType.FormulaType = itemFormulaType.Key.FormulaType;
                            itemScaleFormulaType.listSectionFormulas = new List<SectionFormula>();
                            // Rows with the same Section but different Interval become separate
                            // SectionFormula entries.
                            var querySectionFormula = from se in itemFormulaType.ToList<FormulaDetail>()
                                                      group se by new { se.Section, se.Interval } into g2
                                                      select g2;
                            foreach (var itemSectionFormula in querySectionFormula)
                            {
                                SectionFormula itemSectionFormula1 = new SectionFormula();
                                itemSectionFormula1.Section = itemSectionFormula.Key.Section;
                                itemSectionFormula1.Interval = itemSectionFormula.Key.Interval;
                                itemSectionFormula1.listFormulaDetails = new List<FormulaDetail>();
                                foreach (FormulaDetail itemFormalDetail in itemSectionFormula.ToList<FormulaDetail>())
                                {
                                    FormulaDetail itemFormulaDetail = new FormulaDetail();
                                    itemFormulaDetail.MaterialNo = itemFormalDetail.MaterialNo;
                                    itemFormulaDetail.MaterialType = itemFormalDetail.MaterialType;
                                    itemFormulaDetail.Weight = itemFormalDetail.Weight;
                                    itemFormulaDetail.AreaNo = itemFormalDetail.AreaNo;
                                    itemFormulaDetail.BarrelNo = itemFormalDetail.BarrelNo;
                                    itemFormulaDetail.Batch = itemFormalDetail.Batch;
                                    itemFormulaDetail.ConduitNo = itemFormalDetail.ConduitNo;
                                    itemFormulaDetail.ConduitNoSort = itemFormalDetail.ConduitNoSort;
                                    itemFormulaDetail.CurrentBatch = itemFormalDetail.CurrentBatch;
                                    itemFormulaDetail.Drop = itemFormalDetail.Drop;
                                    itemFormulaDetail.FormulaType = itemFormalDetail.FormulaType;
                                    itemFormulaDetail.LineNo = itemFormalDetail.LineNo;
                                    itemFormulaDetail.OverproofDown = itemFormalDetail.OverproofDown;
                                    itemFormulaDetail.OverproofUp = itemFormalDetail.OverproofUp;
                                    itemFormulaDetail.Section = itemFormalDetail.Section;
                                    itemFormulaDetail.Speed = itemFormalDetail.Speed;
                                    itemFormulaDetail.StopValue = itemFormalDetail.StopValue;
                                    itemFormulaDetail.WorkOrderNo = itemFormalDetail.WorkOrderNo;
                                    itemFormulaDetail.Sequence = itemFormalDetail.Sequence;
                                    itemFormulaDetail.BucketNo = itemFormalDetail.BucketNo;
                                    itemFormulaDetail.BucketGroupNo = itemFormalDetail.BucketGroupNo;
                                    itemSectionFormula1.listFormulaDetails.Add(itemFormulaDetail);
                                }
                                itemScaleFormulaType.listSectionFormulas.Add(itemSectionFormula1);
                            }
                            itemWorkOrder.listScaleFormulas.Add(itemScaleFormulaType);
                        }
                        // Orders are appended, not replaced, so calling this twice without
                        // clearing adds them twice.
                        listWorkOrders.Add(itemWorkOrder);
                    }
                    if (listWorkOrders.Count > 0)
                    {
                        // Steps are requested for every loaded order in one call, with the "zh-CN"
                        // culture argument.
                        DataSet ds2 = b_Process.GetWorkOrderProcess(listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray(), "zh-CN");
                        if (ds2.Tables.Count > 0)
                        {
                            List<WorkOrderProcess> listWorkOrderProcess = chWorkOrderProcess.ConvertToList(ds2.Tables[0]);
                            var query2 = from lw in listWorkOrderProcess
                                         group lw by new { lw.WorkOrderNo } into g
                                         select g;
                            foreach (var item in query2)
                            {
                                // Step groups for order numbers that are not in the list are
                                // ignored.
                                WorkOrder itemWorkOrder = listWorkOrders.Where(wn => wn.WorkOrderNo == item.Key.WorkOrderNo).FirstOrDefault();
                                if (itemWorkOrder != null)
                                {
                                    // The steps list is rebuilt, so steps from an earlier load of
                                    // the same order are dropped.
                                    itemWorkOrder.listWorkOrderProcess = new List<WorkOrderProcess>();
                                    foreach (WorkOrderProcess item2 in item.ToList<WorkOrderProcess>())
                                    {
                                        WorkOrderProcess itemWorkerOrderProcess = new WorkOrderProcess();
                                        itemWorkerOrderProcess.WorkOrderNo = item2.WorkOrderNo;
                                        itemWorkerOrderProcess.SN = item2.SN;
                                        itemWorkerOrderProcess.StepNo = item2.StepNo;
                                        itemWorkerOrderProcess.ConfigCode = item2.ConfigCode;
                                        itemWorkerOrderProcess.MixingTime = item2.MixingTime;
                                        itemWorkerOrderProcess.ProcessMassage = item2.ProcessMassage;
                                        itemWorkOrder.listWorkOrderProcess.Add(itemWorkerOrderProcess);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An empty process result clears every order, including any loaded
                            // before this call.
                            listWorkOrders.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged as database errors and the list keeps whatever was added
                // before the failure.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBaseLog);
            }
        }
        #endregion

        #region 排料完成 
        /// <summary>
        /// 新增工单完成记录
        /// </summary>
        protected override void AddWorkOrderCompletion(AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel)
        {
            // The completion record is written by the base class; ALLScaleDischargeComplete fills
            // in order number, batch and batch weight.
            base.AddWorkOrderCompletion(workOrderCompletionModel);
        }
        #endregion

        #region 工单配方单独更新
        /// <summary>
        /// 更新单一工单配方
        /// </summary>
        /// <param name="strWorkOrderNO">工单号</param>
        /// <returns></returns>
        public override bool UpdateFormulaDetail(String strWorkOrderNO)
        {
            // Reloads one order's formulas while it is queued. Its listScaleFormulas is rebuilt
            // from the database with the same grouping as GetWorkOrder. UpdateWorkOrderParm then
            // copies the new tolerance and switch values into the running batch. It returns false
            // if the order is not in listWorkOrders or on an exception; an empty dataset returns
            // true and changes nothing.
            try
            {
                DataSet ds = b_WorkOrder.GetUpdateWorkOrderEach(strWorkOrderNO);
                if (ds != null && ds.Tables.Count > 0)
                {
                    List<FormulaDetail> listFormulaDetail = chFormulaModel.ConvertToList(ds.Tables[0]);
                    //获取自动称量配方数据 工单 批次 工单中 投料口 合并1
                    var query = from lw in listFormulaDetail
                                group lw by new { lw.LineNo, lw.WorkOrderNo, lw.Batch, lw.CurrentBatch } into g
                                select g;
                    foreach (var item in query)
                    {
                        // The order is found by the argument, not by the group key. Each group
                        // resets the same order's formulas, so if several groups come back the
                        // last one wins.
                        WorkOrder itemWorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                        if (itemWorkOrder != null)
                        {
                            itemWorkOrder.listScaleFormulas = new List<ScaleFormulaType>();
                            // Only LineNo, WorkOrderNo and Batch are refreshed; CurrentBatch,
                            // FinishBatch and StartBatch stay as loaded.
                            itemWorkOrder.LineNo = item.Key.LineNo;
                            itemWorkOrder.WorkOrderNo = item.Key.WorkOrderNo;
                            itemWorkOrder.Batch = item.Key.Batch;
                            var queryFormulaType = from ft in item.ToList<FormulaDetail>()
                                                   group ft by new { ft.FormulaType } into g1
                                                   select g1;
                            foreach (var itemFormulaType in queryFormulaType)
                            {
                                ScaleFormulaType itemScaleFormulaType = new ScaleFormulaType();
                                itemScaleFormulaType.FormulaType = itemFormulaType.Key.FormulaType;
                                itemScaleFormulaType.listSectionFormulas = new List<SectionFormula>();
                                var querySectionFormula = from se in itemFormulaType.ToList<FormulaDetail>()
                                                          group se by new { se.Section, se.Interval } into g2
                                                          select g2;
                                foreach (var itemSectionFormula in querySectionFormula)
                                {
                                    SectionFormula itemSectionFormula1 = new SectionFormula();
                                    itemSectionFormula1.Section = itemSectionFormula.Key.Section;
                                    itemSectionFormula1.Interval = itemSectionFormula.Key.Interval;
                                    itemSectionFormula1.listFormulaDetails = new List<FormulaDetail>();
                                    foreach (FormulaDetail itemFormalDetail in itemSectionFormula.ToList<FormulaDetail>())
                                    {
                                        FormulaDetail itemFormulaDetail = new FormulaDetail();
                                        itemFormulaDetail.MaterialNo = itemFormalDetail.MaterialNo;
                                        itemFormulaDetail.Weight = itemFormalDetail.Weight;
                                        itemFormulaDetail.AreaNo = itemFormalDetail.AreaNo;
                                        itemFormulaDetail.BarrelNo = itemFormalDetail.BarrelNo;
                                        itemFormulaDetail.Batch = itemFormalDetail.Batch;
                                        itemFormulaDetail.ConduitNo = itemFormalDetail.ConduitNo;
                                        itemFormulaDetail.ConduitNoSort = itemFormalDetail.ConduitNoSort;
                                        itemFormulaDetail.CurrentBatch = itemFormalDetail.CurrentBatch;
                                        itemFormulaDetail.Drop = itemFormalDetail.Drop;
                                        itemFormulaDetail.FormulaType = itemFormalDetail.FormulaType;
                                        itemFormulaDetail.LineNo = itemFormalDetail.LineNo;
                                        itemFormulaDetail.OverproofDown = itemFormalDetail.OverproofDown;
                                        itemFormulaDetail.OverproofUp = itemFormalDetail.OverproofUp;
                                        itemFormulaDetail.Section = itemFormalDetail.Section;
                                        itemFormulaDetail.Speed = itemFormalDetail.Speed;
                                        itemFormulaDetail.StopValue = itemFormalDetail.StopValue;
                                        itemFormulaDetail.WorkOrderNo = itemFormalDetail.WorkOrderNo;
                                        itemFormulaDetail.Sequence = itemFormalDetail.Sequence;
                                        itemFormulaDetail.BucketNo = itemFormalDetail.BucketNo;
                                        itemFormulaDetail.BucketGroupNo = itemFormalDetail.BucketGroupNo;
                                        itemSectionFormula1.listFormulaDetails.Add(itemFormulaDetail);
                                    }
                                    itemScaleFormulaType.listSectionFormulas.Add(itemSectionFormula1);
                                }
                                itemWorkOrder.listScaleFormulas.Add(itemScaleFormulaType);
                            }
                        }
                        else
                        {
                           // 获取单一工单 下工单不在状态中 待执行工单中没有
                            return false;
                        }
                    }
                    // Runs once after the reload, so the running batch picks up the new parameters
                    // without a restart.
                    UpdateWorkOrderParm();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }

        /// <summary>
        /// 更新工单的值 修正系数 过冲值 超差值等
        /// </summary>
        private void UpdateWorkOrderParm()
        {
            // Copies Drop, OverproofDown, OverproofUp, Speed and StopValue from the first section
            // of each reloaded formula into the matching conduit rows of CurrentWorkOrder's
            // TimeFormula section. Weight is not touched, so the remaining amounts and the running
            // split continue. Sections already split keep their old switch points; only later
            // splits use the new values.
            try
            {
                if (CurrentWorkOrder.listScaleFormulas != null)
                {
                    // The order is matched by the current work order number; if it is not in the
                    // list, the lookup below throws and the catch logs it.
                    WorkOrder itemWorkOrder = listWorkOrders.Where(wo => wo.WorkOrderNo == CurrentWorkOrder.WorkOrderNo).FirstOrDefault();
                    foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        // The first section of the reloaded formula is used, as
                        // UpdateCurrentBatchFormula only loads the first one. A missing formula
                        // type throws, and the scales handled before it keep their updates.
                        SectionFormula timeFormula = itemWorkOrder.listScaleFormulas.Where(sno => sno.FormulaType == itemFormulaType.FormulaType).FirstOrDefault().listSectionFormulas.FirstOrDefault();
                        SectionFormula resultFormula = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.TimeFormula).FirstOrDefault();
                        if (resultFormula != null && timeFormula != null)
                        {
                            foreach (FormulaDetail itemFormulaDetail in resultFormula.listFormulaDetails)
                            {
                                foreach (FormulaDetail itemSectionFormulaDetail in timeFormula.listFormulaDetails)
                                {
                                    // Rows are matched by ConduitNo, so conduits missing from the
                                    // new formula keep their old values.
                                    if (itemFormulaDetail.ConduitNo == itemSectionFormulaDetail.ConduitNo)
                                    {
                                        itemFormulaDetail.Drop = itemSectionFormulaDetail.Drop;
                                        itemFormulaDetail.OverproofDown = itemSectionFormulaDetail.OverproofDown;
                                        itemFormulaDetail.OverproofUp = itemSectionFormulaDetail.OverproofUp;
                                        itemFormulaDetail.Speed = itemSectionFormulaDetail.Speed;
                                        itemFormulaDetail.StopValue = itemSectionFormulaDetail.StopValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }
        #endregion

        #region 工单批次单独更新
        /// <summary>
        /// 更新单一工单批次
        /// </summary>
        /// <param name="strWorkOrderNO">工单号</param>
        /// <returns></returns>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            // Batch updates use the base behaviour.
            return base.UpdateWorkOrderBatch(strWorkOrderNO, Batch, isComplete);
        }
        #endregion

        #region 更新目标值
        /// <summary>
        /// Recomputes the remaining target of each conduit in a scale's TimeFormula from measured
        /// values. OriginalWeight minus the ActualValue summed over all split sections is kept if
        /// it is above OverproofUp, otherwise set to 0. Example: Original 120 with 30 and 50
        /// measured leaves 40; with OverproofUp 0.5 a remainder of 0.3 becomes 0 and the conduit is
        /// done.
        /// </summary>
        private void UpdateTargetWeight(string ScaleType)
        {
            try
            {
                if (CurrentWorkOrder.listScaleFormulas != null)
                {
                    // Only this scale's automatic formula is changed; manual formulas are left
                    // alone.
                    ScaleFormulaType itemFormulaType = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge && ft.FormulaType == ScaleType).FirstOrDefault();
                    //时间配方段数
                    if (itemFormulaType != null)
                    {
                        SectionFormula resultSectionFormula = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.TimeFormula).FirstOrDefault();
                        if (resultSectionFormula != null)
                        {
                            foreach (FormulaDetail itemFormulaDetail in resultSectionFormula.listFormulaDetails)
                            {
                                // Conduits already at zero are skipped, so a conduit that is
                                // finished stays finished even if later actual values change.
                                if (itemFormulaDetail.Weight > 0)
                                {
                                    // Sums the actual values of this conduit in every section
                                    // except TimeFormula, including sections still being weighed,
                                    // whose actual values count as they stand.
                                    decimal mActualWeight = itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState != MeteringState.TimeFormula).Sum(ss => ss.listFormulaDetails.Where(cn => cn.ConduitNo == itemFormulaDetail.ConduitNo).Sum(av => av.ActualValue));
                                    // OverproofUp in TimeFormula is the raw tolerance copied from
                                    // the formula, so it works here as a dead band: a remainder
                                    // within tolerance is not weighed again.
                                    itemFormulaDetail.Weight =
                                        itemFormulaDetail.OriginalWeight - mActualWeight > itemFormulaDetail.OverproofUp ?
                                        itemFormulaDetail.OriginalWeight - mActualWeight : 0;
                                }


                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }
        #endregion

        #region 多段开始 是否能够呼叫 判断是否最低段呼叫
        /// <summary>
        /// 多段开始 是否能够呼叫 判断是否最低段呼叫
        /// </summary>
        /// <returns>true:最低段 false不是最低段</returns>
        private bool ISMoreSectionFeedingSelect()
        {
            // Decides whether a feed-line call may be accepted: the lowest pending section must be
            // waiting in every automatic scale's middle bucket, and when a rubber scale exists the
            // next pending process step must be "IN1" for that section.
            try
            {
                bool MoreSectionFeedingSelect = false;
                int mSection = 0;
                // MiddleDischargeJudge also sets ProcessSection, which the process check below
                // reads, so the call order matters.
                if (MiddleDischargeJudge(out mSection))
                {
                    if (SystemSetting.RubberScaleExist)
                    {
                        //PC发送配方时 管控中间桶允许 投料流程 //20151216  中间桶开始排料 工艺步序一致
                        if (ProcessConfirmation(ProcessSection, "IN1"))
                        {
                            MoreSectionFeedingSelect = true;
                        }
                        else
                        {
                            MoreSectionFeedingSelect = false;
                        }
                    }
                    else
                    {
                        // Without a rubber scale, readiness of the middle buckets is enough.
                        MoreSectionFeedingSelect = true;
                    }
                }
                return MoreSectionFeedingSelect;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                // Any failure refuses the call, so the line is not queued.
                return false;
            }
        }
        #endregion

        #region MiddleScaleDischargeComplete
        /// <summary>
        /// 中间桶允差值完成 开始启动中间桶排料 //20150410 修改之前只有 投放 排料标志位 ON 才启动
        /// </summary>
        private void MiddleStartDischarge()
        {
            // Starts middle-bucket discharge when the lowest pending section is waiting in every
            // scale. It sets AutoScaleStep to that index, and with a rubber scale also requires
            // the "IN1" process step. If a line is queued, each automatic scale with a section at
            // that index starts after the section's Interval, and the discharge light turns on.
            // With no queued line it logs and turns the ready light on, waiting for ON_CallA.
            try
            {
                int mSection = 0;
                // When no scale has a pending section the judge returns true with mSection 0.
                if (MiddleDischargeJudge(out mSection))
                {
                    // ON_ScaleMiddleDischargeComplete reads AutoScaleStep to check the same index,
                    // so it must be set before any discharge starts.
                    AutoScaleStep = mSection;
                    //PC排料模式为生产选择排料时 磅秤开始中间桶排料 优先顺序为 生产选择排料>按投放排料>自动投放排料
                    //计量2段时 一次性启动2段的计量供需求  一个磅秤下一个段数的配方下载由于通讯2段数据会受到干扰 计量的时候会出现错误
                    //20150308  根据讨论结果应该一个工艺步序只计量1段 (单独计量最小的段数中间桶即可)
                    if (SystemSetting.RubberScaleExist)
                    {
                        // The process step must match the section being released; if it does not,
                        // nothing starts and the lights are not changed.
                        if (ProcessConfirmation(ProcessSection, "IN1"))
                        {

                            // A queued line from ON_CallA is what allows discharge; the queue is
                            // cleared once the step has fully discharged.
                            if (FeedingSelectQueue.Count > 0)
                            {
                                foreach (ScaleFormulaType fts in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                                {
                                    ScaleFormulaType item = fts;
                                    if (item.listSectionFormulas != null)
                                    {
                                        // The section at this index is used whatever its state; a
                                        // scale with no section at this index is skipped.
                                        SectionFormula itemSf = item.listSectionFormulas.Where(sec => sec.DischargeIndex == AutoScaleStep).FirstOrDefault();
                                        if (itemSf != null)
                                        {
                                            switch (item.FormulaType)
                                            {
                                                case "1":
                                                    #region 后台任务 End
                                                    // Each scale gets its own BackgroundWorker, so the
                                                    // delay runs off the calling thread and the scales
                                                    // wait out their Intervals in parallel.
                                                    using (BackgroundWorker b = new BackgroundWorker())
                                                    {
                                                        b.DoWork += new DoWorkEventHandler(
                                                            delegate(object send, DoWorkEventArgs args)
                                                            {
                                                                // Interval is in seconds; example: Interval 3 waits
                                                                // 3000 ms. itemSf is declared inside the loop, so
                                                                // each delegate keeps its own section and interval.
                                                                Thread.Sleep(itemSf.Interval * 1000);
                                                                arrLog = new ArrayList();
                                                                arrLog.Add("主磅中间桶排料启动");
                                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                                                // The start command is sent from the worker thread
                                                                // once the delay has passed.
                                                                HostScale.MiddleDischargeStartRun();
                                                                args.Result = 0;
                                                            });
                                                        b.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                                            delegate(object send, RunWorkerCompletedEventArgs args)
                                                            {
                                                                b.Dispose();
                                                            });
                                                        // RunWorkerAsync returns at once, so the light below
                                                        // may turn on before any scale has started.
                                                        b.RunWorkerAsync();
                                                    }
                                                    #endregion  
                                                    break;
                                                case "2":
                                                    #region 后台任务 End
                                                    using (BackgroundWorker b2 = new BackgroundWorker())
                                                    {
                                                        b2.DoWork += new DoWorkEventHandler(
                                                            delegate(object send, DoWorkEventArgs args)
                                                            {
                                                                Thread.Sleep(itemSf.Interval * 1000);
                                                                arrLog = new ArrayList();
                                                                arrLog.Add("副磅中间桶排料启动");
                                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                                                DeputyScale.MiddleDischargeStartRun();
                                                                args.Result = 0;
                                                            });
                                                        b2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                                            delegate(object send, RunWorkerCompletedEventArgs args)
                                                            {
                                                                b2.Dispose();
                                                            });
                                                        b2.RunWorkerAsync();
                                                    }
                                                    #endregion  
                                                    break;
                                                case "3":
                                                    #region 后台任务 End
                                                    using (BackgroundWorker b3 = new BackgroundWorker())
                                                    {
                                                        b3.DoWork += new DoWorkEventHandler(
                                                            delegate(object send, DoWorkEventArgs args)
                                                            {
                                                                Thread.Sleep(itemSf.Interval * 1000);
                                                                arrLog = new ArrayList();
                                                                arrLog.Add("液磅中间桶排料启动");
                                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                                                LiquidScale.MiddleDischargeStartRun();
                                                                args.Result = 0;
                                                            });
                                                        b3.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                                            delegate(object send, RunWorkerCompletedEventArgs args)
                                                            {
                                                                b3.Dispose();
                                                            });
                                                        b3.RunWorkerAsync();
                                                    }
                                                    #endregion  
                                                    break;
                                            }

                                        }
                                    }
                                }
                                //满足 投放所有条件
                                if (!RealTimeValue.lightsNotify.ADischarge)
                                {
                                    ON_ADischargeON();
                                }
                            }
                            else
                            {
                                // Without a queued line no scale is started; the log records that
                                // no discharge signal was present.
                                arrLog = new ArrayList();
                                arrLog.Add("没有排料讯号");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                //如果满足 按计量排料  呼叫 和页面进入呼叫不成立 
                                if (!RealTimeValue.lightsNotify.ADischargeReady)
                                {
                                    // The ready light asks for a call; it is turned on only if it
                                    // is off.
                                    ON_ADischargeReadyON();
                                }
                            }
                        }
                        else
                        {
                            //20150308  工艺步序 磅秤布满足条件 显示下一个工艺 暂不打开按计量排料灯？ 目前打开的状态 如果上个订单 投放没准备好 那么会造成一个问题
                        }
                    }
                    else
                    {
                        // Without a rubber scale the same discharge steps run, without the
                        // process-step check.
                        if (FeedingSelectQueue.Count > 0)
                        {
                            foreach (ScaleFormulaType fts in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                            {
                                ScaleFormulaType item = fts;
                                if (item.listSectionFormulas != null)
                                {
                                    SectionFormula itemSf = item.listSectionFormulas.Where(sec => sec.DischargeIndex == AutoScaleStep).FirstOrDefault();
                                    if (itemSf != null)
                                    {
                                        switch (item.FormulaType)
                                        {
                                            case "1":
                                                #region 后台任务 End
                                                using (BackgroundWorker b = new BackgroundWorker())
                                                {
                                                    b.DoWork += new DoWorkEventHandler(
                                                        delegate(object send, DoWorkEventArgs args)
                                                        {
                                                            // Interval in seconds is turned into milliseconds,
                                                            // as in the rubber branch.
                                                            Thread.Sleep(itemSf.Interval * 1000);
                                                            arrLog = new ArrayList();
                                                            arrLog.Add("主磅中间桶排料启动");
                                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                                            HostScale.MiddleDischargeStartRun();
                                                            args.Result = 0;
                                                        });
                                                    b.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                                        delegate(object send, RunWorkerCompletedEventArgs args)
                                                        {
                                                            b.Dispose();
                                                        });
                                                    b.RunWorkerAsync();
                                                }
                                                #endregion  
                                                break;
                                            case "2":
                                                #region 后台任务 End
                                                using (BackgroundWorker b2 = new BackgroundWorker())
                                                {
                                                    b2.DoWork += new DoWorkEventHandler(
                                                        delegate(object send, DoWorkEventArgs args)
                                                        {
                                                            Thread.Sleep(itemSf.Interval * 1000);
                                                            arrLog = new ArrayList();
                                                            arrLog.Add("副磅中间桶排料启动");
                                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                                            DeputyScale.MiddleDischargeStartRun();
                                                            args.Result = 0;
                                                        });
                                                    b2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                                        delegate(object send, RunWorkerCompletedEventArgs args)
                                                        {
                                                            b2.Dispose();
                                                        });
                                                    b2.RunWorkerAsync();
                                                }
                                                #endregion  
                                                break;
                                            case "3":
                                                #region 后台任务 End
                                                using (BackgroundWorker b3 = new BackgroundWorker())
                                                {
                                                    b3.DoWork += new DoWorkEventHandler(
                                                        delegate(object send, DoWorkEventArgs args)
                                                        {
                                                            Thread.Sleep(itemSf.Interval * 1000);
                                                            arrLog = new ArrayList();
                                                            arrLog.Add("液磅中间桶排料启动");
                                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                                            LiquidScale.MiddleDischargeStartRun();
                                                            args.Result = 0;
                                                        });
                                                    b3.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                                                        delegate(object send, RunWorkerCompletedEventArgs args)
                                                        {
                                                            b3.Dispose();
                                                        });
                                                    b3.RunWorkerAsync();
                                                }
                                                #endregion  
                                                break;
                                        }
                                    }
                                }
                            }
                            //满足 投放所有条件
                            if (!RealTimeValue.lightsNotify.ADischarge)
                            {
                                ON_ADischargeON();
                            }
                        }
                        else
                        {
                            // Same wait-for-call path as above when no line is queued.
                            arrLog = new ArrayList();
                            arrLog.Add("没有排料讯号");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                            //如果满足 按计量排料  呼叫 和页面进入呼叫不成立 
                            if (!RealTimeValue.lightsNotify.ADischargeReady)
                            {
                                ON_ADischargeReadyON();
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged; workers already started keep running.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }
        #endregion

        #region 判断中间桶排料
        /// <summary>
        /// 判断当前排料段数
        /// </summary>
        /// <param name="Step"></param>
        /// <returns></returns>
        private bool MiddleDischargeJudge(out int Step)
        {
            //进行下一个排料顺序计算
            bool isMiddle = true;
            // Finds the lowest pending DischargeIndex across automatic scales, counting sections
            // that are neither MiddleDischargeComplete nor TimeFormula, and stores that section's
            // Section in ProcessSection. It returns true only if every scale with a section at
            // that index has it in MiddleDischarge or MoreSectionDischargeWait. Example: scale "1"
            // pending {2,3} and scale "2" pending {2} give Step 2; if scale "2"'s section 2 is
            // still metering, the result is false.
            int mSection = 0;
            try
            {
                // True until the first scale with a pending section sets the starting minimum;
                // later scales can only lower it.
                bool isStart = true;
                foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    if (itemFormulaType != null && itemFormulaType.listSectionFormulas != null)
                    {

                        if (isStart)
                        {
                            //找出磅秤段数最低的单元
                            if (itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete && sms.meteringState != MeteringState.TimeFormula).Count() > 0)
                            {
                                // Minimum among pending sections only; finished sections and the
                                // TimeFormula at index 0 are left out.
                                mSection = itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete && sms.meteringState != MeteringState.TimeFormula).Min(s => s.DischargeIndex);

                                SectionFormula sectionFormula = itemFormulaType.listSectionFormulas.Where(di => di.DischargeIndex == mSection).FirstOrDefault();
                                if (sectionFormula != null)
                                {
                                    // ProcessSection follows the section at the chosen index. On a
                                    // tie the scale seen first keeps its Section, because the
                                    // minimum is replaced only when a lower index is found.
                                    ProcessSection = sectionFormula.Section;
                                }
                                else
                                {
                                    ProcessSection = 0;
                                }
                                isStart = false;
                            }
                        }
                        else
                        {
                            if (itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete && sms.meteringState != MeteringState.TimeFormula).Count() > 0)
                            {
                                int minSection = itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState != MeteringState.MiddleDischargeComplete && sms.meteringState != MeteringState.TimeFormula).Min(s => s.DischargeIndex);
                                // Only a strictly lower index replaces the current minimum and
                                // ProcessSection.
                                if (minSection < mSection)
                                {
                                    mSection = minSection;
                                    SectionFormula sectionFormula = itemFormulaType.listSectionFormulas.Where(di => di.DischargeIndex == mSection).FirstOrDefault();
                                    if (sectionFormula != null)
                                    {
                                        ProcessSection = sectionFormula.Section;
                                    }
                                    else
                                    {
                                        ProcessSection = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                // The readiness check runs only if some scale had a pending section; otherwise the
                // method returns true with Step 0.
                if (!isStart)
                {
                    //否则找取出选择中所有最低段
                    foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        if (itemFormulaType != null && itemFormulaType.listSectionFormulas != null)
                        {
                            SectionFormula minSection = itemFormulaType.listSectionFormulas.Where(di => di.DischargeIndex == mSection).FirstOrDefault();
                            if (minSection != null)
                            {
                                // Any scale whose section at this index is in another state, for
                                // example still downloading or metering, blocks discharge for all
                                // scales at this step.
                                if (minSection.meteringState != MeteringState.MiddleDischarge && minSection.meteringState != MeteringState.MoreSectionDischargeWait)
                                {
                                    isMiddle = false;
                                }
                            }
                        }
                    }
                }
                // The out value is set on both paths so callers always receive the index, even
                // when false is returned.
                Step = mSection;
                return isMiddle;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                // On an exception the index found so far is returned with false, so no discharge
                // starts.
                Step = mSection;
                return false;
            }
        }
        #endregion

        #region 所有磅秤排料完成
        /// <summary>
        /// 所有磅秤排料完成 所有批次判断 更新批次记录
        /// </summary>
        private void ALLScaleDischargeComplete(bool isBatchComplete)
        {
            // Closes a batch once nothing is pending. If every automatic scale's split sections
            // are MiddleDischargeComplete and the caller's flag is true, the process step is
            // marked done, a completion record with the summed actual weight is written, the
            // finished batch is saved, and the order either ends or the next batch starts.
            // Otherwise, scales with nothing in the middle-bucket states but a section in
            // Discharge get DischargeFlag("0") again.
            try
            {
                //如果条件满足  通知服务器投放排料完成
                arrLog = new ArrayList();
                arrLog.Add("本地排料完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                //检索当前需要排料段数   中间桶排料段数
                decimal BatchWeight = 0;
                foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // One pending section in any scale ends the check; BatchWeight is then partial
                    // but not used.
                    if (itemFormulaType.listSectionFormulas.Where(sds => sds.meteringState != MeteringState.MiddleDischargeComplete && sds.meteringState != MeteringState.TimeFormula).Count() > 0)
                    {
                        isBatchComplete = false;
                        break;
                    }
                    else
                    {
                        //计算批次订单
                        foreach (SectionFormula itemSectionFormula in itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState != MeteringState.TimeFormula))
                        {
                            BatchWeight = BatchWeight + itemSectionFormula.listFormulaDetails.Sum(av => av.ActualValue);
                        }
                    }
                }
                // Both the caller's step result and this full check must be true.
                if (isBatchComplete)
                {
                    // The "IN1" step for the last released section is marked done before
                    // LastProcessConfirmation, which clears the process only if this was the final
                    // step.
                    UpdateProcessState(ProcessSection, "IN1");
                    LastProcessConfirmation(ProcessSection, "IN1");
                    //更新生产资料
                    WorkOrderCompletionModel itemWorkOrderCompletionModel = new WorkOrderCompletionModel();
                    itemWorkOrderCompletionModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                    itemWorkOrderCompletionModel.Batch = CurrentWorkOrder.CurrentBatch;
                    itemWorkOrderCompletionModel.BatchWeight = BatchWeight;
                    AddWorkOrderCompletion(itemWorkOrderCompletionModel);
                    // 更新工单完成批次 完成批次+1
                    if (listWorkOrders.Count > 0)
                    {
                        try
                        {
                            // A failure to save the finished batch is only logged; the in-memory
                            // count below is still updated.
                            bool flagup = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel() { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBaseLog);
                        }
                        // Stores the batch just finished so the next UpdateCurrentBatchFormula,
                        // which adds one, builds the following batch. Example: batch 5 stored here
                        // gives batch 6 next.
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }
                    //判断工单是否完成
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        RealTimeValue.processNotify.Dispose();
                        //20150413 工单状态判断 CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch 正常状态 CurrentWorkOrder.FinishBatch < CurrentWorkOrder.Batch && CurrentWorkOrder.isComplete 补出 未知原因
                        try
                        {
                            // State 3 is written when FinishBatch is at least Batch, or when
                            // isComplete is set; otherwise state 1. Exceptions from this update
                            // are dropped, so the reset below still runs.
                            ON_UpdateWorkOrderState(new WorkOrderModel() { OrderState = CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch ? 3 : ( CurrentWorkOrder.isComplete ? 3 : 1), WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception)
                        {
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("PC Ready 讯号 OFF 启动");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                        // Withdraws the ready signal after the order ends, as the log line above
                        // records.
                        SystemResetOFF(); 
                    }
                    else
                    {
                        if (listWorkOrders.Count > 0)
                        {
                            // Loads the next batch for the first order's line and starts its first
                            // split; if loading fails nothing is started here.
                            bool isDowloadSuccess = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            if (isDowloadSuccess)
                            {
                                //每次计量开始
                                BatchStartMetering();
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }
                }
                else
                {
                    // For a batch that is not finished, scales that are neither waiting in the
                    // middle bucket nor checking but still have a Discharge section get their
                    // discharge flag written again.
                    foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                    {
                        // Scales with any section in MoreSectionDischargeWait, MiddleDischarge or
                        // MiddleChecking are skipped.
                        if (itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.MoreSectionDischargeWait || sms.meteringState == MeteringState.MiddleDischarge||sms.meteringState == MeteringState.MiddleChecking).Count() > 0)
                        { }
                        else
                        {
                            if (itemFormulaType.listSectionFormulas.Where(sms => sms.meteringState == MeteringState.Discharge).Count() > 0)
                            {
                                switch (itemFormulaType.FormulaType)
                                {
                                    case "1":
                                        HostScale.DischargeFlag("0");
                                        break;
                                    case "2":
                                        DeputyScale.DischargeFlag("0");
                                        break;
                                    case "3":
                                        LiquidScale.DischargeFlag("0");
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while closing the batch is logged; steps already done, such as the
                // completion record, are not undone.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }
        #endregion

        #region 批次开始 通知磅秤计量
        /// <summary>
        /// 批次开始 通知磅秤计量
        /// </summary>
        private void BatchStartMetering()
        {
            // Starts a batch's metering. UpdateEachWeight("") adds the first split for every
            // automatic scale, and each scale with a section in DownloadFormula gets
            // MeteringFlag("1"). If no split could be made or no scale was flagged, system ready
            // is turned off.
            bool isMetering = false;
            // When no section was added, for example no conduit has weight or no scale has a
            // ScaleEachWeight entry, the loop is skipped and ready goes off.
            if (UpdateEachWeight(""))
            {
                foreach (ScaleFormulaType itemFormulaType in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaTypeSelection == FormulaTypes.AutoDischarge))
                {
                    // Checks for a DownloadFormula section, so a scale that UpdateEachWeight
                    // skipped because it was already downloading is still flagged.
                    if (itemFormulaType.listSectionFormulas != null && itemFormulaType.listSectionFormulas.Where(ms => ms.meteringState == MeteringState.DownloadFormula).Count() > 0)
                    {
                        switch (itemFormulaType.FormulaType)
                        {
                            case "1":
                                isMetering = true;
                                HostScale.MeteringFlag("1");
                                #region 通知Log
                                arrLog = new ArrayList();
                                arrLog.Add("Write 主磅计量旗标 1(通知PLC下载新的配方)");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                #endregion
                                break;
                            case "2":
                                isMetering = true;
                                DeputyScale.MeteringFlag("1");
                                #region 通知Log
                                arrLog = new ArrayList();
                                arrLog.Add("Write 副磅计量旗标 1(通知PLC下载新的配方)");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                #endregion
                                break;
                            case "3":
                                isMetering = true;
                                LiquidScale.MeteringFlag("1");
                                #region 通知Log
                                arrLog = new ArrayList();
                                arrLog.Add("Write 液磅计量旗标 1(通知PLC下载新的配方)");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AppLog);
                                
                                #endregion
                                break;
                        }
                    }
                }
            }
            // No scale received a metering flag, so the station withdraws ready rather than wait
            // on a batch with nothing to weigh.
            if (!isMetering)
            {
                ON_SystemReadyOFF();
            }
            else
            { }
        }
        #endregion

        #region RubberWeighing
        /// <summary>
        /// The setter sends the upload start bit to the rubber station's upload handshake first,
        /// then stores it in the base; the getter reads the base only.
        /// </summary>
        protected override bool RubberUploadStart
        {
            set
            {
                this.rubberScale.H_RubberUpLoad.Start = value;
                base.RubberUploadStart = value;
            }
            get
            {
                return base.RubberUploadStart;
            }
        }

        /// <summary>
        /// Upload request bit, passed to the rubber upload handshake and then stored in the base.
        /// </summary>
        protected override bool RubberUploadRequest
        {
            set
            {
                this.rubberScale.H_RubberUpLoad.Request = value;
                base.RubberUploadRequest = value;
            }
            get
            {
                return base.RubberUploadRequest;
            }
        }

        /// <summary>
        /// Call start bit, passed to the rubber call handshake before the base stores it.
        /// </summary>
        protected override bool RubberCallStart
        {
            set
            {
                this.rubberScale.H_RubberCall.Start = value;
                base.RubberCallStart = value;
            }
            get
            {
                return base.RubberCallStart;
            }
        }

        /// <summary>
        /// Call request bit for the rubber call handshake, set in the same order as above.
        /// </summary>
        protected override bool RubberCallRequest
        {
            set
            {
                this.rubberScale.H_RubberCall.Request = value;
                base.RubberCallRequest = value;
            }
            get
            {
                return base.RubberCallRequest;
            }
        }

        /// <summary>
        /// Auto mode is stored in the base first, then written to the rubber station's auto device
        /// value.
        /// </summary>
        protected override bool Rubber_AUTO
        {
            set
            {
                base.Rubber_AUTO = value;
                rubberScale.rubberAuto.DeviceValue = value;
            }
            get
            {
                return base.Rubber_AUTO;
            }
        }

        /// <summary>
        /// Manual mode is stored in the base first, then written to the rubber station's manual
        /// device value.
        /// </summary>
        protected override bool Rubber_MANUAL
        {
            set
            {
                base.Rubber_MANUAL = value;
                rubberScale.rubberManual.DeviceValue = value;
            }
            get
            {
                return base.Rubber_MANUAL;
            }
        }

        /// <summary>
        /// The laser state is copied to the rubber notify object for display before the base stores
        /// it.
        /// </summary>
        protected override bool RubberLaser
        {
            set
            {
                RealTimeValue.currentRubberNotify.RubberLaser = value;
                base.RubberLaser = value;
            }
            get
            {
                return base.RubberLaser;
            }
        }

        /// <summary>
        /// The deliver laser state is copied to the rubber notify object for display, then stored
        /// in the base.
        /// </summary>
        protected override bool RubberDeliverLaser
        {
            set
            {
                RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;
                base.RubberDeliverLaser = value;
            }
            get
            {
                return base.RubberDeliverLaser;
            }
        }

        #region BaseMountain
        /// <summary>
        /// Handles a rubber call. If a section is in MiddleDischarge and the next pending process
        /// step is "IN0" for that section, the middle discharge starts and the display flag is set.
        /// Otherwise the call is ignored.
        /// </summary>
        void rubberScale_CallComplete(string ScaleType)
        {
            try
            {
                //找到排料的批次
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                {
                    // The first section in MiddleDischarge is released; one that came later waits
                    // for a later call.
                    SectionFormula itemSectionFormula = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                    if (itemSectionFormula != null)
                    {
                        //PC发送配方时 管控中间桶允许 投料流程 //20151216  中间桶开始排料 工艺步序一致
                        if (ProcessConfirmation(itemSectionFormula.Section, "IN0"))
                        {
                            rubberScale.MiddleDischargeRun();
                            // The flag is cleared again by rubberScale_MiddleDischargeComplete.
                            RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                        }
                        //没有称量没有执行单 不允许排料
                    }
                }
                else
                {
                    //不要排料
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }

        /// <summary>
        /// Handles the rubber station's auto completion. The queue is cleared, the rubber batch
        /// counter is set to the running batch, the next rubber batch is queued and metering starts
        /// on its first section. Example: CurrentBatch 5 sets the counter to 5, and the reload
        /// raises it to 6 if FinishBatch is above 5.
        /// </summary>
        void rubberScale_AutoComplete(String ScaleType)
        {
            try
            {
                // Clearing first means every queued section comes from the reload below, so no
                // Discharge check is needed before starting.
                listRubberSectionFormulaModels.Clear();
                RealTimeValue.currentRubberNotify.CurrentRubberBatch = CurrentWorkOrder.CurrentBatch;
                //更新炭黑配方
                if (listWorkOrders.Count > 0)
                {
                    UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                }
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).Count() == 0)
                    {
                        // The first downloaded section moves to Metering; the list was just
                        // rebuilt, so it is the first section of the new batch.
                        listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                        RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                        //发送开启Flag
                        rubberScale.MeteringRun();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }

        }


        /// <summary>
        /// Handles manual completion. It marks the next pending process step done if it is an "IN0"
        /// step; the call waits one second first.
        /// </summary>
        void rubberScale_ManualComplete(String ScaleType)
        {
            ProcessConfirmation("IN0");
        }
        /// <summary>
        /// Handles a rubber discharge completion, in auto mode only. If a downloaded section is
        /// waiting and nothing is discharging, it moves to Metering and starts. If none is waiting
        /// and the rubber batch count is below FinishBatch, the next batch is queued and started
        /// the same way. Once the count reaches FinishBatch nothing more starts.
        /// </summary>
        void rubberScale_DischargeComplete(String ScaleType)
        {
            try
            {
                if (RealTimeValue.autoRubberNotify.AutoModel)
                {
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                    {
                        if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                        {
                            // Unlike the other start paths, this one does not check for a section
                            // already in Metering before promoting the next one.
                            listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                            RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                            //发送开启Flag
                            rubberScale.MeteringRun();
                        }
                    }
                    else
                    {
                        // Both values come from the rubber notify object, set by
                        // UpdateCurrentBatchRubberFormula and GetWorkOrder.
                        if (RealTimeValue.currentRubberNotify.CurrentRubberBatch < RealTimeValue.currentRubberNotify.FinishBatch)
                        {
                            if (listWorkOrders.Count > 0)
                            {
                                //更新炭黑配方
                                UpdateCurrentBatchRubberFormula(listWorkOrders[0].WorkOrderNo);
                            }
                            if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).Count() > 0)
                            {
                                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() == 0)
                                {
                                    listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.DownloadFormula).FirstOrDefault().rubberMeteringState = MeteringState.Metering;
                                    RealTimeValue.currentRubberNotify.CurrentRubberSection = listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Metering).FirstOrDefault().Section;
                                    //发送开启Flag
                                    rubberScale.MeteringRun();
                                }
                            }
                        }
                        else
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }

        /// <summary>
        /// 计量完成 炭黑计量不在需要判断材料计量完成 直接发送排料 (如果管控呼叫 才进行磅秤动作)
        /// 具体使用类 可以重新逻辑  此基类七八成通用模式
        /// </summary>
        void rubberScale_MeteringComplete(String ScaleType)
        {
            // Handles rubber metering completion. A section in MiddleDischarge means the middle
            // bucket must first be released by a call, so the method waits. Otherwise a section in
            // Discharge starts the discharge. In this class rubberMeteringState is only set to
            // DownloadFormula or Metering, so the Discharge and MiddleDischarge states checked
            // here are set through the RubberStation that shares the list.
            try
            {
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.MiddleDischarge).Count() > 0)
                {
                    //必须等待管控呼叫允许中间桶排料
                }
                else
                {
                    //开始排料
                    if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                    {
                        // Discharge starts directly here; no per-material completion check is
                        // made.
                        rubberScale.DischargeRun();
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }

        /// <summary>
        /// 磅秤炭黑称量完成 下料 (更改的话 增加其他磅秤逻辑是否完成 发送开启命令)  策略一般情况就一台磅秤
        /// </summary>
        void rubberScale_MiddleDischargeComplete(String ScaleType)
        {
            // Handles the end of rubber middle discharge. The display flag is cleared, the
            // section's "IN0" process step is marked done (and the process cleared if it was the
            // last), the released sections are removed, and any section waiting in Discharge then
            // starts.
            try
            {
                RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                SectionFormula itemSectionFormula = listRubberSectionFormulaModels.Where(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge).FirstOrDefault();
                if (itemSectionFormula != null)
                {
                    // The step is recorded before LastProcessConfirmation, so the final step is
                    // counted before the process list is cleared.
                    UpdateProcessState(itemSectionFormula.Section, "IN0");
                    LastProcessConfirmation(itemSectionFormula.Section, "IN0");
                }
                // Every section in MiddleDischarge is removed, not only the one whose step was
                // recorded.
                listRubberSectionFormulaModels.RemoveAll(meterState => meterState.rubberMeteringState == MeteringState.MiddleDischarge);
                // A section that finished metering while the bucket was full can discharge now
                // that it is empty.
                if (listRubberSectionFormulaModels.Where(sms => sms.rubberMeteringState == MeteringState.Discharge).Count() > 0)
                {
                    rubberScale.DischargeRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
            }
        }

        void rubberScale_WeighingRecord(String ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Weighing records from the rubber station are saved through the shared
            // AddWeighingRecord.
            AddWeighingRecord(listWeighingRecordModels);
        }
        void rubberScale_ScaleWeighingRecordBarcode(String ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Only the first record goes to the real-time display; an empty list passes null.
            AddWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());
        }
        #endregion
        #endregion

        #region 工艺步序
        /// <summary>
        /// 工艺步序启用
        /// </summary>
        /// <param name="Step"></param>
        /// <param name="ConfigCode"></param>
        /// <returns></returns>
        private bool ProcessConfirmation(int Step, String ConfigCode)
        {
            // Checks whether the next pending process step is the given code and step number,
            // without changing it. If an order is loaded and a running process belongs to another
            // order, the answer is false. The next step is the first "IN1" or "IN0" entry with
            // ProcessState 0. Example: pending [IN0 step 1, IN1 step 2] gives false for (2,"IN1")
            // until step 1 is done.
            try
            {
                // With no current order number the order check is skipped and only the step list
                // is compared.
                if (CurrentWorkOrder.WorkOrderNo == null || CurrentWorkOrder.WorkOrderNo == "")
                {
                }
                else
                {
                    if (RealTimeValue.processNotify.ProcessRun)
                    {
                        if (RealTimeValue.processNotify.WorkOrderNo != CurrentWorkOrder.WorkOrderNo)
                        {
                            return false;
                        }
                    }
                }
                // Only the first pending "IN1"/"IN0" step counts; a match further down the list
                // does not.
                WorkOrderProcessNotify configWorkOrderProcessNotify = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => (configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0") && configcode.ProcessState == 0).FirstOrDefault();

                if (configWorkOrderProcessNotify != null)
                {
                    if (configWorkOrderProcessNotify.ConfigCode == ConfigCode && configWorkOrderProcessNotify.StepNo == Step)
                    {
                        return true;
                    }
                }
                else
                {
                    //没有没有第一个工艺步序
                    //20150413 工艺步序全部完成
                }
                // Also reached when every step is done, so no release is allowed once the process
                // is finished.
                return false;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }

        /// <summary>
        /// 工艺步序启用 炭黑确认使用
        /// </summary>
        /// <param name="ConfigCode"></param>
        /// <returns></returns>
        private bool ProcessConfirmation(String ConfigCode)
        {
            // Used for manual rubber completion. If the next pending "IN1"/"IN0" step has the
            // given code, whatever its step number, it waits one second, marks the step done and
            // refreshes the display. The caller's thread is blocked during the wait.
            try
            {
                WorkOrderProcessNotify configWorkOrderProcessNotify = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => (configcode.ConfigCode == "IN1" || configcode.ConfigCode == "IN0") && configcode.ProcessState == 0).FirstOrDefault();
                if (configWorkOrderProcessNotify != null)
                {
                    if (configWorkOrderProcessNotify.ConfigCode == ConfigCode)
                    {
                        //1秒 炭黑已经传送过去
                        Thread.Sleep(1000);
                        // The step is marked done only after the wait, and the display is
                        // refreshed right after.
                        configWorkOrderProcessNotify.ProcessState = 1;
                        RealTimeValue.processNotify.UpdateShowProcess();
                        return true;
                    }
                }
                else
                {
                    //没有没有第一个工艺步序
                    //20150413 工艺步序全部完成
                }
                // False when the next step has another code or no step is pending; nothing
                // changes.
                return false;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }

        /// <summary>
        /// 工艺步序启用
        /// </summary>
        private bool UpdateProcessState(int Step, String ConfigCode)
        {
            try
            {
                // Matches code, step number and pending state exactly; a step already done is not
                // found, so marking twice returns false.
                WorkOrderProcessNotify configWorkOrderProcessNotify = RealTimeValue.processNotify.listWorkOrderProcessDetails.Where(configcode => configcode.ConfigCode == ConfigCode && configcode.StepNo == Step&&configcode.ProcessState == 0).FirstOrDefault();

                if (configWorkOrderProcessNotify != null)
                {
                    // Setting ProcessState to 1 takes the step out of the pending lookups in
                    // ProcessConfirmation.
                    configWorkOrderProcessNotify.ProcessState = 1;
                    RealTimeValue.processNotify.UpdateShowProcess();
                    arrLog = new ArrayList();
                    // The log records the batch from processNotify together with the code and step
                    // that were closed.
                    arrLog.Add(string.Format("批次 {0}", RealTimeValue.processNotify.CurrentBatch));
                    arrLog.Add(string.Format("工艺歩序 {0} 段数 {1}", ConfigCode, Step));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ProcessLog);
                    return true;
                }
                else
                {
                    // False when no pending step matches, for example it was already closed by
                    // another handler.
                    return false;
                    //没有没有第一个工艺步序
                    //20150413 工艺步序全部完成
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }

        /// <summary>
        /// 第一工艺步序
        /// </summary>
        /// <param name="Step"></param>
        /// <param name="ConfigCode"></param>
        /// <returns></returns>
        private bool FirstProcessConfirmation(int Step, String ConfigCode)
        {
            try
            {
                // Compares with FirstProcess only; a null FirstProcess throws, and the catch turns
                // that into false.
                if (RealTimeValue.processNotify.FirstProcess.ConfigCode == ConfigCode && RealTimeValue.processNotify.FirstProcess.StepNo == Step)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                return false;
            }
        }

        /// <summary>
        /// 最后工艺步序
        /// </summary>
        /// <param name="Step"></param>
        /// <param name="ConfigCode"></param>
        /// <returns></returns>
        private bool LastProcessConfirmation(int Step, String ConfigCode)
        {
            try
            {
                // True only for the final step; then the whole process is cleared, so callers must
                // mark the step done first, as ALLScaleDischargeComplete and
                // rubberScale_MiddleDischargeComplete do.
                if (RealTimeValue.processNotify.LastProcess.ConfigCode == ConfigCode && RealTimeValue.processNotify.LastProcess.StepNo == Step)
                {
                    RealTimeValue.processNotify.ClearProcess();
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.StationLog);
                // A failure, such as a null LastProcess, is logged and leaves the process list as
                // it is.
                return false;
            }
        }
        #endregion
        #endregion
    }
}
