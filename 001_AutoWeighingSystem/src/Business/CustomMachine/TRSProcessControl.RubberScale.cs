/*
 * Drives the rubber scale side of the process controller and keeps it in step with the main scale
 * and the mixer process. The property overrides push each flag to the rubberScale device objects
 * or to the shared SystemClass.RealTimeValue notify object, then store it in the base class. The
 * scale callbacks move work through CurrentRubberWorkOrder.listRubberSectionFormulas: sections in
 * DownloadFormula start metering, sections in Discharge start a discharge into the middle bucket,
 * and sections in MiddleDischarge are released to the mixer by RubberDischargeRun. The handlers
 * share RubberFeedingQueue, which holds a single "Rubber" entry while a middle-bucket release is
 * pending. When the main scale is local, LocalWorkOrderEnd can close the work order and turn PC
 * Ready off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls; 
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoScale.BLL;
using Common;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.CustomMachine;
using AutoWeighingSystem.Business.CustomScale;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
using WorkOrderModel = AutoScale.Model.WorkOrderModel;

namespace AutoWeighingSystem.Business.CustomMachine
{
    public partial class TRSProcessControl : CustomTemplate
    {
        #region 本地发车修改
        /// <summary>
        /// 本地发车时 
        /// </summary>
        /// <param name="isHostOrRubber">主磅还是胶磅 true:胶磅 false:主磅</param>
        private void LocalWorkOrderEnd(bool isHostOrRubber)
        {
            // Any exception is logged and dropped. The inner try blocks around
            // OnUpdateWorkOrderState let OnSystemReadyOFF still run if the state update throws.
            try
            {
                // The sides are crossed. When the flag is true, the rubber order's progress gates
                // the step and the state written belongs to CurrentWorkOrder. When it is false,
                // the main order's progress gates it and CurrentRubberWorkOrder's state is
                // written.
                if (isHostOrRubber)
                {
                    // The rubber side counts as finished once its current batch has reached
                    // FinishBatch. For example, with FinishBatch 5, a CurrentRubberBatch of 5 or 6
                    // passes and 4 does not. Its section list must also be empty.
                    if (CurrentRubberWorkOrder.FinishBatch <= CurrentRubberWorkOrder.CurrentRubberBatch)
                    {
                        //判断存不存在没结束的下料段数
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0)
                        {
                            ArrayList arrPLC = new ArrayList();
                            arrPLC.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号);
                            try
                            {
                                // The order is reported as state 3 when FinishBatch >= Batch or
                                // isComplete is set, otherwise as 1. For example, FinishBatch 8,
                                // Batch 10 and not complete gives 1, while FinishBatch 10 gives 3.
                                OnUpdateWorkOrderState(new WorkOrderModel()
                                {
                                    OrderState = (CurrentWorkOrder.FinishBatch >= CurrentWorkOrder.Batch || CurrentWorkOrder.isComplete) ? 3 : 1,
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo
                                });
                            }
                            catch (Exception exp)
                            {
                            }

                            // Reached only after the batch check and the empty-section check both
                            // pass, whether or not the state update succeeded.
                            OnSystemReadyOFF();
                        }
                    }
                }
                else
                {
                    // The main side mirrors the rubber branch: the current batch must have reached
                    // FinishBatch before the discharge sections are inspected.
                    if (CurrentWorkOrder.FinishBatch <= CurrentWorkOrder.CurrentBatch)
                    {
                        // The flag stays true only if every AutoDischarge scale formula has all of
                        // its sections at MiddleDischargeComplete. A formula with no sections, or
                        // an order with no AutoDischarge formulas, leaves it true.
                        bool flag = true;
                        foreach (ScaleFormulaModel sf in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                        {
                            // The first section found in any other state ends the scan, and the
                            // order is left open.
                            if (sf.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                flag = false;
                                break;
                            }
                        }

                        if (flag)
                        {
                            ArrayList arrPLC = new ArrayList();
                            arrPLC.Add("主磅计量和胶磅计量同时结束，PC Ready OFF");
                            Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号);
                            try
                            {
                                // Same 3-or-1 rule as above, applied to the rubber order's
                                // FinishBatch, Batch and isComplete.
                                OnUpdateWorkOrderState(new WorkOrderModel()
                                {
                                    OrderState = (CurrentRubberWorkOrder.FinishBatch >= CurrentRubberWorkOrder.Batch || CurrentRubberWorkOrder.isComplete) ? 3 : 1,
                                    WorkOrderNo = CurrentRubberWorkOrder.WorkOrderNo
                                });
                            }
                            catch (Exception exp)
                            {
                            }

                            OnSystemReadyOFF();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors here are logged under the category used by every handler in this class;
                // the caller gets no signal of failure.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
                return;
            }
        }
        #endregion

        /// <summary>
        /// 上采料完成
        /// </summary>
        protected override bool RubberUploadStart
        {
            get
            {
                // Getters return only the cached base value, never the device state.
                return base.RubberUploadStart;
            }
            set
            {
                // The device's upload Start signal is written before the base copy, so both hold
                // the same value once the setter returns.
                rubberScale.H_RubberUpLoad.Start = value;
                base.RubberUploadStart = value;
            }
        }

        /// <summary>
        /// 上采料请求
        /// </summary>
        protected override bool RubberUploadRequest
        {
            get
            {
                return base.RubberUploadRequest;
            }
            set
            {
                // Same order as RubberUploadStart: the device's upload Request is written first,
                // then the base value.
                rubberScale.H_RubberUpLoad.Request = value;
                base.RubberUploadRequest = value;
            }
        }

        /// <summary>
        /// 远端叫料完成
        /// </summary>
        protected override bool RubberCallStart
        {
            get
            {
                return base.RubberCallStart;
            }
            set
            {
                // Writes the remote-call Start signal on the H_RubberCall device object before
                // caching it in the base.
                rubberScale.H_RubberCall.Start = value;
                base.RubberCallStart = value;
            }
        }

        /// <summary>
        ///远端叫料请求
        /// </summary>
        protected override bool RubberCallRequest
        {
            get
            {
                return base.RubberCallRequest;
            }
            set
            {
                // Writes the remote-call Request signal on H_RubberCall, then caches it in the
                // base.
                rubberScale.H_RubberCall.Request = value;
                base.RubberCallRequest = value;
            }
        }

        /// <summary>
        /// 胶磅自动置值
        /// </summary>
        protected override bool Rubber_AUTO
        {
            get
            {
                return base.Rubber_AUTO;
            }
            set
            {
                // The auto flag goes to the rubberAuto device value. Setting it does not clear
                // Rubber_MANUAL; each property writes only its own device.
                rubberScale.rubberAuto.DeviceValue = value;
                base.Rubber_AUTO = value;
            }
        }

        /// <summary>
        /// 胶磅手动置值
        /// </summary>
        protected override bool Rubber_MANUAL
        {
            get
            {
                return base.Rubber_MANUAL;
            }
            set
            {
                // The manual flag goes to the rubberManual device value, independent of
                // Rubber_AUTO.
                rubberScale.rubberManual.DeviceValue = value;
                base.Rubber_MANUAL = value;
            }
        }
        
        /// <summary>
        /// 发送预卸激光
        /// </summary>
        /// <returns></returns>
        protected override bool RubberLaser
        {
            get
            {
                return base.RubberLaser;
            }
            set
            {
                // Unlike the settings above, this one is published through the shared real-time
                // notify object rather than a rubberScale device, so anything reading
                // currentRubberNotify sees it.
                SystemClass.RealTimeValue.currentRubberNotify.RubberLaser = value;
                base.RubberLaser = value;
            }
        }

        /// <summary>
        /// 输送带预卸激光
        /// </summary>
        /// <returns></returns>
        protected override bool RubberDeliverLaser
        {
            get
            {
                return base.RubberDeliverLaser;
            }
            set
            {
                // Published as DeliverRubberLaser on the same shared notify object.
                SystemClass.RealTimeValue.currentRubberNotify.DeliverRubberLaser = value;
                base.RubberDeliverLaser = value;
            }
        }

        /// <summary>
        /// 开始胶料排料
        /// </summary>
        private void RubberDischargeRun()
        {
            // Does nothing unless RubberFeedingQueue holds an entry, which
            // rubberScale_CallComplete adds. The first MiddleDischarge section in list order is
            // the one matched against the process. If no release happens, the queue entry is kept,
            // so a later call, for example from rubberScale_DischargeComplete, can try again.
            try
            {
                //判断密炼机排料队列中是否存在数据
                if (RubberFeedingQueue.Count > 0)
                {
                    //判断是否存在中间排料的计量段数
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        //找到第一条中间排料的计量段数
                        SectionFormulaModel selectSF = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();  //排料后开始合听段数
                        // Given the count check just above, a section is normally found here; the
                        // null guard covers a list that changed in between.
                        if (selectSF != null)
                        {
                            ArrayList arrPLC = new ArrayList();
                            // Logs the section's batch and section next to the process's current
                            // batch and step, so a refused release can be traced.
                            arrPLC.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", selectSF.CurrentBatch, SystemClass.RealTimeValue.processNotify.CurrentBatch));
                            arrPLC.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", selectSF.Section, SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo));
                            Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "process");

                            //主磅是远端叫料
                            if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                            {
                                arrPLC = new ArrayList();
                                arrPLC.Add("主磅当前为远端叫料");
                                // In remote mode the release is tied to the mixer process step,
                                // not to the call request alone.
                                Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                                //判断下一个胶料的批次和段数是否和工艺一致
                                if (SystemClass.RealTimeValue.processNotify.CurrentBatch == selectSF.CurrentBatch && SystemClass.RealTimeValue.processNotify.CurrentProcess.StepNo == selectSF.Section)
                                {
                                    arrPLC = new ArrayList();
                                    arrPLC.Add("当前的胶料批次、段数和工艺的批次、段数相同，可以执行排料");
                                    Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                                    // Reached only when both numbers match. For example, process
                                    // batch 3 at step 2 matches a section with CurrentBatch 3 and
                                    // Section 2. The start time is recorded before the release,
                                    // and the process feeding check runs after it.
                                    OnMixerDischargingStartTime();

                                    rubberScale.MiddleDischargeRun();

                                    //工艺线程启动
                                    FirstFeedingStartJudge();
                                }
                                else
                                {
                                    // On a mismatch nothing is released and the queue entry stays,
                                    // so the same section is checked again on the next call.
                                    arrPLC = new ArrayList();
                                    arrPLC.Add("当前的胶料批次、段数和工艺的批次、段数不相同，不可以执行排料");
                                    Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");
                                }
                            }
                            //主磅是本地叫料
                            else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                            {
                                arrPLC = new ArrayList();
                                arrPLC.Add("主磅当前为本地端叫料");
                                Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                                //胶料可以排料
                                rubberScale.MiddleDischargeRun();
                                // The local path releases without any batch or step check and
                                // marks isMiddleDischarge; rubberScale_MiddleDischargeComplete
                                // clears that mark. The remote path never sets it.
                                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = true;
                            }
                        }
                    }
                    else
                    {
                        // Nothing is waiting in the middle bucket. The queue entry is still kept.
                        ArrayList arrPLC = new ArrayList();
                        arrPLC.Add("胶料中间桶没有可排的胶料");
                        Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are logged only; the queue and section states stay as they were.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料排料请求
        /// </summary>
        private void rubberScale_CallComplete(string ScaleType)
        {
            // Calls are accepted only when MixerControlMode is false and the main scale is local.
            // Any other combination ignores the request.
            try
            {
                //手动模式不接受远程叫料   //判断是否中间排料
                if (!SystemClass.RealTimeValue.mixerStateNotify.MixerControlMode && SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    //判断是否存在中间排料的计量段数
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() > 0)
                    {
                        //找到第一条中间排料的计量段数
                        SectionFormulaModel selectSF = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();  //排料后开始合听段数
                        // Only one "Rubber" entry may be in the queue. A repeated call while a
                        // release is pending neither adds another entry nor re-runs
                        // RubberDischargeRun.
                        if (selectSF != null)
                        {
                            //判断密炼机排料队列中是否存在该LineNo的密炼机排料履历
                            if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                            {
                                //增加密炼机排料履历集合
                                RubberFeedingQueue.Add(new CallSelectModel()
                                {
                                    LineNo = "Rubber",
                                });

                                //开始排料
                                RubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Logged only; a call request that fails here is not retried by this handler.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料称量完成请求
        /// </summary>
        private void rubberScale_AutoComplete(string ScaleType)
        {
            // While sections are waiting in DownloadFormula, metering restarts only if no section
            // sits in Discharge. A weighed load must leave the scale before the next one is
            // weighed.
            try
            {
                //判断是否存在下料的胶料段数
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    //判断是否存在下料段数
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        // Starts weighing the next DownloadFormula section on the rubber scale.
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    // With nothing left to download, the next batch's formula is loaded while
                    // batches remain. For example, CurrentRubberBatch 3 < FinishBatch 5 reloads; 5
                    // < 5 does not. The reload uses the first entry of listWorkOrders. If that
                    // list is empty, the same check runs again on the unchanged sections.
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);

                        // Re-checks after the reload with the same Discharge gate as above.
                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料称量完成人工请求
        /// </summary>
        private void rubberScale_ManualComplete(string ScaleType)
        {
            // Clears pending rubber work after a manual completion. In remote mode this happens
            // only while the current process step has Type 1 and a release is queued; in local
            // mode it happens unconditionally.
            try
            {
                //判断是远控还是本地控制
                if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                {
                    //是否正在称量
                    if (SystemClass.RealTimeValue.processNotify.CurrentProcess.Type == 1)
                    {
                        //判断是否为没有中间排料就拍下急停按钮
                        if (RubberFeedingQueue.Count > 0)
                        {
                            //清空队列
                            RubberFeedingQueue.Clear();

                            //设置所有的胶料段数状态为完成 
                            CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);
                            // Every section not in DownloadFormula is dropped, including Discharge
                            // and MiddleDischarge ones. The process then moves to its next step,
                            // so the mixer does not wait for a release that will not come.
                            UpdateProcessStateAndNextProcess();
                        }
                    }
                }
                else if (SystemClass.RealTimeValue.systemParametersNotify.MainLocal)
                {
                    //清空队列
                    RubberFeedingQueue.Clear();

                    //设置所有的胶料段数状态为完成 
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(meterState => meterState.meteringState != MeteringStateEnum.DownloadFormula);

                    //判断是否将主磅和胶磅同时制单结束(将下料结束信号修改为中间排料结束信号)
                    LocalWorkOrderEnd(false);
                }
            }
            catch (Exception exp)
            {
                // Logged only. If the exception comes after the queue was cleared, the section
                // list may be left unchanged.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料称量完成
        /// </summary>
        private void rubberScale_MeteringComplete(string ScaleType)
        {
            // The scale may discharge only while fewer than RubberSNum sections occupy the middle
            // bucket. For example, with RubberSNum 2, one waiting section allows it and two block
            // it.
            try
            {
                //判断中间桶是否有6槽密炼机可以下料
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                {
                    // A section must also be waiting in Discharge. Without one, metering has
                    // produced nothing to discharge.
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                    {
                        //开始下料
                        rubberScale.DischargeRun();
                    }
                }
            }
            catch (Exception exp)
            {
                // Logged only; the discharge is then started later by
                // rubberScale_MiddleDischargeComplete.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料称量完成下料完成
        /// </summary>
        private void rubberScale_DischargeComplete(string ScaleType)
        {
            // The middle bucket is offered to the mixer first; this does nothing when no call is
            // queued. Then metering is restarted with the same DownloadFormula, Discharge and
            // batch-reload rules as rubberScale_AutoComplete.
            try
            {
                //判断中间桶是否有6槽密炼机可以下料
                RubberDischargeRun();

                //判断当前是否存在计量的料
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(wm => wm.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                {
                    //判断是否存在下料段数
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                    {
                        rubberScale.MeteringRun();
                    }
                }
                else
                {
                    // Same next-batch reload as in rubberScale_AutoComplete, e.g. batch 3 of 5
                    // loads the formula of listWorkOrders[0].
                    if (CurrentRubberWorkOrder.CurrentRubberBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        if (listWorkOrders.Count > 0)
                            UpdateRubberFormula(listWorkOrders[0].WorkOrderNo);

                        if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).Count() > 0)
                        {
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() == 0)
                            {
                                rubberScale.MeteringRun();
                            }
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                // Logged only; a missed metering restart waits for the next scale callback.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料称量完成中间排料
        /// </summary>
        private void rubberScale_MiddleDischargeComplete(string ScaleType)
        {
            // Clearing the queue lets the next rubberScale_CallComplete queue a new release. The
            // isMiddleDischarge mark set on the local path is reset as well.
            try
            {
                //清空队列
                RubberFeedingQueue.Clear();

                SystemClass.RealTimeValue.currentRubberNotify.isMiddleDischarge = false;
                //判断是否存在中间排料的计量段数
                //找到第一条中间排料的计量段数
                SectionFormulaModel selectSF = CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();  //排料后开始合听段数
                // The head of the list is removed. selectSF only decides whether a removal happens
                // at all.
                if (selectSF != null)
                {
                    //从计量队列中移除
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAt(0);
                    
                    //主磅是远端叫料
                    if (SystemClass.RealTimeValue.systemParametersNotify.MainRemote)
                    {
                        ArrayList arrPLC = new ArrayList();
                        arrPLC.Add("中间桶排料完成，主磅当前为远端叫料，执行下一工艺步序");
                        Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                        // In remote mode, the end time is recorded and the mixer process advances
                        // once the bucket is empty.
                        OnMixerDischargingEndTime();
                        //执行下一工艺
                        UpdateProcessStateAndNextProcess();
                    }
                    else
                    {
                        // In local mode, the main order's discharge state decides whether the work
                        // order closes and PC Ready goes off.
                        ArrayList arrPLC = new ArrayList();
                        arrPLC.Add("中间桶排料完成，主磅当前为本地端叫料");
                        Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                        //判断是否将主磅和胶磅同时制单结束(将下料结束信号修改为中间排料结束信号)
                        LocalWorkOrderEnd(false);
                    }
                }

                //排料结束，判断计量桶里面是否有料可以下料
                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).Count() > 0)
                {
                    ArrayList arrPLC = new ArrayList();
                    arrPLC.Add(string.Format("存在下料段数为：{0}", CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count()));
                    Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                    //判断中间桶是否有6槽密炼机可以下料
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).Count() < SystemClass.SystemSetting.RubberSNum)
                    {
                        arrPLC = new ArrayList();
                        arrPLC.Add("中间桶排料完成，计量磅需要排料，执行排料动作");
                        Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");

                        // Uses the same RubberSNum gate as rubberScale_MeteringComplete. With one
                        // section just removed from the bucket, a load that was blocked earlier
                        // can now discharge.
                        rubberScale.DischargeRun();
                    }
                    else
                    {
                        arrPLC = new ArrayList();
                        // The bucket is still at RubberSNum, so the load stays on the scale until
                        // a later middle discharge frees room.
                        arrPLC.Add("中间桶排料完成，计量磅需要排料，中间桶有料");
                        Log.GetIns().WriteReadmeLog(arrPLC, Log.LogType.PLC内部信号, "0");
                    }
                }
            }
            catch (Exception exp)
            {
                // Logged only. If the exception comes after the head section was removed, that
                // removal is not undone.
                Log.GetIns().WriteErrorLog(exp, Log.LogType.阻止程序继续执行运行处理);
            }
        }

        /// <summary>
        /// 胶料称量完成称量记录
        /// </summary>
        private void rubberScale_WeighingRecord(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Forwards the rubber scale's records unchanged to the shared AddWeighingRecord path.
            AddWeighingRecord(listWeighingRecordModels);
        }

        /// <summary>
        /// 胶料称量完成称量记录BarCode
        /// </summary>
        private void rubberScale_ScaleWeighingRecordBarcode(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels)
        {
            //将原材料的实时值添加到解释层
            AddRubberWeighingRealTimeValue(listWeighingRecordModels.FirstOrDefault());

            //添加投入胶料实绩
            AddRubberValue(listWeighingRecordModels.FirstOrDefault());
        }
    }
}
