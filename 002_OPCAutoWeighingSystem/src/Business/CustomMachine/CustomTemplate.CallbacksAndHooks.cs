/*
 * Handles notifications from the scales, the PLC, the measuring flags, the alarms and the OPC
 * server. It turns them into updates of the per-scale real-time values, alarm records and the run
 * button, then passes control to protected virtual hooks that a derived machine can override.
 * OnSystemReset and OnMixerReset dispose or clear the shared state: scales, work orders, queues
 * and handshake objects. OnUpdateCurrentBatchFormula and OnUpdateRubberFormula copy a work order
 * from listWorkOrders into CurrentWorkOrder or CurrentRubberWorkOrder, turning each detail's
 * offsets into absolute values based on SetValue. BatchStartMetering then writes measuring flag 1
 * to each scale that has an AutoDischarge formula ready to download.
 */
using AutoScale.Model;
using Common;
using DataBaseManage;
using DeviceOpcNetEx;
using DeviceService;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.ConfigFile;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.ErrorInfo;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.NotifyIcon;
using OPC.AutoWeighingSystem.Business.CustomDevice;
using OPC.AutoWeighingSystem.Business.CustomModel;
using PlcDeviceNetEx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        #region 磅秤传感器回调

        /// <summary>
        /// 磅秤中部回传吐料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <returns></returns>
        private bool Scale_MiddleDischargeComplete(SystemEnum.ScaleType ScaleType)
        {
            // Clears the middle-discharge flag and the accumulated metering total of the matching
            // scale. It returns true in every case, even after an exception was caught and logged,
            // so callers can't read a failure from the result.
            try
            {
                // Only the host, deputy and liquid scales have real-time values here. Any other
                // ScaleType, such as RubberScale, resets nothing, but the hook below still runs.
                switch (ScaleType)
                {
                    case SystemEnum.ScaleType.HostScale:
                        HostRealTimeValue.isMiddleDischarge = false;
                        HostRealTimeValue.TotalMeteringValue = 0;
                        break;
                    case SystemEnum.ScaleType.DeputyScale:
                        DeputyRealTimeValue.isMiddleDischarge = false;
                        DeputyRealTimeValue.TotalMeteringValue = 0;
                        break;
                    case SystemEnum.ScaleType.LiquidScale:
                        LiquidRealTimeValue.isMiddleDischarge = false;
                        LiquidRealTimeValue.TotalMeteringValue = 0;
                        break;
                }
                // The hook runs after the reset, so an override already sees isMiddleDischarge
                // false and TotalMeteringValue 0 for that scale.
                OnScaleMiddleDischargeComplete(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
            return true;
        }

        #endregion

        #region PLC回调

        private void PLCMDRunning_DeviceActionComplete(object ActionEventArgs)
        {
            // Compares the argument's string form, so only a value printing as "1" starts the
            // OnPLCRunning hook. Every other value is ignored, and this method has no exception
            // handling of its own.
            if (ActionEventArgs.ToString() == "1")//PLC运行
            {
                OnPLCRunning();
            }
        }

        #endregion

        #region 计量旗标回调
        /// <summary>
        /// 计量旗标状态
        /// </summary>
        /// <param name="MeasuringFlag"></param>
        private void MeasuringFlagStateNotify_MeasuringFlagChangeEvent(bool MeasuringFlag, SystemEnum.ScaleType ScaleType,int ChannelNo, object obj)
        {
            try
            {
                // The flag's new value chooses the branch. True starts metering and false ends it,
                // both for the same scale type and channel number.
                if (MeasuringFlag)
                {
                    //计量开始
                    MeasurementON(ScaleType, ChannelNo);
                }
                else
                {
                    //计量结束
                    MeasurementOFF(ScaleType, ChannelNo);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion

        #region 报警回调

        private void AlarmNotify_ScaleStateEvent(SystemEnum.AlarmEnum AlarmType, SystemEnum.AlarmMessageEnum AlarmMessage,int ChannelNo,int ScaleNo,int AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                // arrLog is a shared field that is replaced on each call. Only AlarmFlag is
                // written, to the REALTIMEDATA log under the "ServerState" name.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("ServerState连接状态:{0}", AlarmFlag));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.REALTIMEDATA, "ServerState");
            }
            catch (Exception exErr)
            {
                Log.GetIns().WriteErrorLog(exErr, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 秤磅报警信号
        /// </summary>
        /// <param name="AlarmType"></param>
        /// <param name="ChannelNo"></param>
        /// <param name="ScaleNo"></param>
        /// <param name="AlarmFlag"></param>
        /// <param name="AlarmNo"></param>
        /// <param name="obj"></param>
        private void AlarmNotify_ScaleAlarmEvent(SystemEnum.AlarmEnum AlarmType,int ChannelNo,int ScaleNo,bool AlarmFlag, string AlarmNo, object obj)
        {
            try
            {
                // Scale numbers 1, 2 and 3 select the host, deputy and liquid real-time values.
                // Only a MeasuringSurplus alarm touches ScaleAlarm, and AlarmFlag is copied as it
                // is, so the same path both raises and clears it. Other scale numbers change no
                // real-time value.
                switch (ScaleNo)
                {
                    case 1:
                        if (AlarmType == SystemEnum.AlarmEnum.MeasuringSurplus)
                        {
                            HostRealTimeValue.ScaleAlarm = AlarmFlag;//提示动态设置信号塔
                        }
                        break;
                    case 2:
                        if (AlarmType == SystemEnum.AlarmEnum.MeasuringSurplus)
                        {
                            DeputyRealTimeValue.ScaleAlarm = AlarmFlag;//提示动态设置信号塔
                        }
                        break;
                    case 3:
                        if (AlarmType == SystemEnum.AlarmEnum.MeasuringSurplus)
                        {
                            LiquidRealTimeValue.ScaleAlarm = AlarmFlag;//提示动态设置信号塔
                        }
                        break;
                }
                // An alarm record is only created when the signal turns on. Clearing an alarm
                // (AlarmFlag false) adds no record.
                if (AlarmFlag)
                {
                    //添加报警记录
                    AlarmModel alarmModel = new AlarmModel();
                    // AlarmGroup holds the scale number as text, for example "10" for the process
                    // group.
                    alarmModel.AlarmGroup = ScaleNo.ToString();
                    // Chooses which work order the alarm belongs to. Scales 1 to 3 share the
                    // batching work order, 0 uses the rubber work order, and 10 uses the process
                    // work order. Any other number gets an empty work order number and batch 0.
                    switch (ScaleNo)
                    {
                        case 1://主磅
                        case 2://副磅
                        case 3://液磅
                            alarmModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                            alarmModel.Batch = CurrentWorkOrder.CurrentBatch;
                            break;
                        case 0://胶料磅
                            alarmModel.WorkOrderNo = CurrentRubberWorkOrder.WorkOrderNo;
                            alarmModel.Batch = CurrentRubberWorkOrder.CurrentBatch;
                            break;
                        case 10://工艺
                            alarmModel.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                            alarmModel.Batch = CurrentProcessWorkOrder.CurrentBatch;
                            break;
                        default:
                            alarmModel.WorkOrderNo = "";
                            alarmModel.Batch = 0;
                            break;
                    }
                    // The alarm code comes straight from AlarmNo. AddMachineAlarm receives the
                    // completed model.
                    alarmModel.AlarmCode = AlarmNo;
                    AddMachineAlarm(alarmModel);
                }
            }
            catch (Exception exErr)
            {
                Log.GetIns().WriteErrorLog(exErr, Log.LogType.ERROR);
            }
        }


        /// <summary>
        /// 通讯服务状态
        /// </summary>
        /// <param name="Reason"></param>
        private void OPCServer_OPCServerShutDown(string Reason)
        {
            try
            {
                // The shutdown reason is logged under the same "ServerState" name as the server
                // state callback above, so both show up in one log stream.
                arrLog = new ArrayList();
                arrLog.Add(string.Format("ServerState连接状态:{0}", Reason));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.REALTIMEDATA, "ServerState");
                // Raised only after the reason is logged. If logging throws, the catch below skips
                // this flag.
                AlarmNotify.OPCServerShutDown = true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        #endregion
        #region 重写子类方法

        /// <summary>
        /// Empty hook. The PLC callback above calls it when the device reports "1".
        /// </summary>
        protected virtual void OnPLCRunning()
        {
        }

        /// <summary>
        /// PLC状态状态改变触发
        /// </summary>
        /// <param name="isConnection"></param>
        protected virtual void OnPLCStateChange(bool isConnection)
        {
            try
            {
                // Reconnection only does work when a previous disconnection left runningState at
                // Error. A connection report in any other state changes nothing.
                if (isConnection)
                {
                    if (runningState == SystemEnum.RunningState.Error)//连接PLC成功后恢复到对应状态
                    {
                        // Assigns MState its own current value, which passes it through the MState
                        // setter again. This only happens after the error branch below has set
                        // runningState to Error.
                        MState = MState;
                    }
                }
                else
                {
                    // The guard makes the error display apply once per loss of connection. Setting
                    // runningState to Error last is what the reconnect branch checks for.
                    if (runningState != SystemEnum.RunningState.Error)//PLC通讯失败
                    {
                        // FindResource throws when the resource key is missing. Here that lands in
                        // the catch, and the remaining button settings and the Error state are
                        // then skipped.
                        RunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                        RunButtonAttribute.Background = ErrorBackgroundColor;
                        RunButtonAttribute.Foreground = ErrorForegroundColor;
                        RunButtonAttribute.Enable = false;
                        runningState = SystemEnum.RunningState.Error;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 磅秤计量完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void OnScaleMeteringComplete(SystemEnum.ScaleType ScaleType) { }

        /// <summary>
        /// 磅秤吐料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void OnScaleDischargeComplete(SystemEnum.ScaleType ScaleType) { }

        /// <summary>
        /// 磅秤中间检测完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void OnScaleMiddleCheckComplete(SystemEnum.ScaleType ScaleType) { }

        /// <summary>
        /// 磅秤中部吐料完成
        /// </summary>
        /// <param name="ScaleType"></param>
        protected virtual void OnScaleMiddleDischargeComplete(SystemEnum.ScaleType ScaleType) { }

        /// <summary>
        /// PLC请求计量信号A本地处理方式虚方法
        /// </summary>
        protected virtual void OnLocalCallA() { }

        /// <summary>
        /// PLC请求计量信号A远程处理方式虚方法
        /// </summary>
        protected virtual void OnRemoteCallA() { }

        /// <summary>
        /// PLC请求计量信号B本地处理方式虚方法
        /// </summary>
        protected virtual void OnLocalCallB() { }

        /// <summary>
        /// PLC请求计量信号B远程处理方式虚方法
        /// </summary>
        protected virtual void OnRemoteCallB() { }

        /// <summary>
        /// 双螺杆回传A放料完成
        /// </summary>
        protected virtual void OnADischargeComplete() { }

        /// <summary>
        /// 双螺杆回传B放料完成
        /// </summary>
        protected virtual void OnBDischargeComplete() { }

        /// <summary>
        /// 系统变量重置
        /// </summary>
        protected virtual void OnSystemReset()
        {
            // Tears down runtime state before a restart. The scales are disposed only when they
            // exist, and the machine returns to IDLE in auto mode or MANUAL otherwise.
            try
            {
                if (HostScale != null)
                {
                    HostScale.Dispose();
                }

                if (DeputyScale != null)
                {
                    DeputyScale.Dispose();
                }

                if (LiquidScale != null)
                {
                    LiquidScale.Dispose();
                }

                //PLC状态
                if (MachineParametersNotify.Auto)
                {
                    MState = SystemEnum.RunningState.IDLE;
                }
                else
                {
                    MState = SystemEnum.RunningState.MANUAL;
                }
                //主秤/副秤/液秤称量状态
                HostRealTimeValue.Dispose();
                DeputyRealTimeValue.Dispose();
                LiquidRealTimeValue.Dispose();
                //工艺信息
                TopProcessConfig.Dispose();
                CenterProcessConfig.Dispose();
                BottomProcessConfig.Dispose();
                //工单
                CurrentWorkOrder.Dispose();
                CurrentProcessWorkOrder.Dispose();
                // With the list empty, the formula updates below find no work order for any line
                // until listWorkOrders is filled again.
                listWorkOrders.Clear();
                //请求称量队列
                CallSelectQueue.Clear();
                //加料任务队列
                FeedingSelectQueue.Clear();
                //开机装土制品任务队列
                RubberFeedingQueue.Clear();
                //密炼机工序呼叫握手
                isACallPCHandShake = true;
                // All five control flags below are also set back to true, not false.
                isBCallPCHandShake = true;
                //自动手动
                isAuto_Manual = true;
                //故障
                isLightsSignal = true;
                //电气急停
                isPause = true;
                //PC主控重启
                isPCControlReset = true;
                //PC准备OK
                isPCReady = true;

                //系统PLC握手
                PLCRepuestHandshakeACall.Dispose();
                // Disposes the six PLC/PC handshake objects, then clears the signal-tower point
                // numbers.
                PLCRepuestHandshakeBCall.Dispose();
                PCRequestHandshakeADischargeComplete.Dispose();
                PCRequestHandshakeBDischargeComplete.Dispose();
                PCRequestHandshakeMeteringStop.Dispose();
                PCRequestHandshakeSystemReset.Dispose();
                //信号塔设备点名编号
                dicLightNum.Clear();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// 更具配方号更新工单批次配方
        /// </summary>
        protected virtual bool OnUpdateCurrentBatchFormula(string LineNo)
        {
            bool isUpdateWorkOrder;
            try
            {
                // Builds a fresh CurrentWorkOrder for the next batch of the given line. It returns
                // true only when that order has at least one AutoDischarge scale formula.
                isUpdateWorkOrder = false;
                // Takes the first work order whose LineNo matches, or null when none does.
                WorkOrderModel NewCurrentWorkOrder = listWorkOrders.Where(x => x.LineNo == LineNo).FirstOrDefault();
                // CurrentWorkOrder is reset before the rebuild, whether or not a matching order
                // was found.
                CurrentWorkOrder.Dispose();
                if (NewCurrentWorkOrder != null)
                {
                    // Increments the entry stored in listWorkOrders itself, so every call advances
                    // it by one, e.g. 4 becomes 5. The increment stays even when the method later
                    // returns false.
                    NewCurrentWorkOrder.CurrentBatch += 1;

                    // Each scale formula gets a new copy. Each of its sections is copied with the
                    // new batch and the DownloadFormula state.
                    foreach (var item in NewCurrentWorkOrder.listScaleFormulas)
                    {
                        ScaleFormulaModel queryScaleFormula = new ScaleFormulaModel();
                        queryScaleFormula.listSectionFormulas = new List<SectionFormulaModel>();
                        queryScaleFormula.FormulaType = item.FormulaType;
                        queryScaleFormula.ScaleType = item.ScaleType;
                        queryScaleFormula.ScaleFormulaType = item.ScaleFormulaType;

                        foreach (var query in item.listSectionFormulas)
                        {
                            SectionFormulaModel querySectionFormula = new SectionFormulaModel();
                            querySectionFormula.WorkOrderNo = NewCurrentWorkOrder.WorkOrderNo;
                            querySectionFormula.CurrentBatch = NewCurrentWorkOrder.CurrentBatch;
                            querySectionFormula.Section = query.Section;
                            querySectionFormula.Interval = query.Interval;
                            querySectionFormula.sectionFormulaState = SystemEnum.SectionFormulaEnum.DownloadFormula;
                            querySectionFormula.listFormulaDetails = new List<FormulaDetailModel>();
                            // Only AutoDischarge scale formulas get detail rows. Sections of any
                            // other type are added with an empty detail list.
                            if (queryScaleFormula.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge)
                            {
                                #region AB胶料下发固定的四个管道配方
                                // Creates exactly one detail per entry of strConduitNo, numbered
                                // 1, 2, … in ConduitNoSort. A conduit with no matching source
                                // detail keeps default values apart from ConduitNo, ConduitNoSort
                                // and Sequence.
                                for (int i = 0; i < strConduitNo.Length; i++)
                                {
                                    FormulaDetailModel itemQuery = new FormulaDetailModel();
                                    itemQuery.ConduitNoSort = i + 1;
                                    itemQuery.ConduitNo = strConduitNo[i];
                                    //未找到该管道下发的物料默认序号为13
                                    itemQuery.Sequence = 13;
                                    // The loop doesn't stop at the first match. If several source
                                    // details share a conduit, the last one's values are kept.
                                    foreach (var formullaDetail in query.listFormulaDetails)
                                    {
                                        if (formullaDetail.ConduitNo == strConduitNo[i])
                                        {
                                            itemQuery.AreaNo = formullaDetail.AreaNo;
                                            itemQuery.BarrelNo = formullaDetail.BarrelNo;
                                            itemQuery.Batch = formullaDetail.Batch;
                                            // CurrentBatch takes the new batch from
                                            // NewCurrentWorkOrder, the same one used by the
                                            // section.
                                            itemQuery.CurrentBatch = NewCurrentWorkOrder.CurrentBatch;
                                            itemQuery.FormulaType = formullaDetail.FormulaType;
                                            itemQuery.LineNo = formullaDetail.LineNo;
                                            itemQuery.MaterialNo = formullaDetail.MaterialNo;
                                            itemQuery.SetValue = formullaDetail.SetValue;
                                            // The source holds offsets, and these lines turn them
                                            // into absolute thresholds below SetValue, clamped at
                                            // 0. Example: SetValue 50 and Speed 5 give 45;
                                            // SetValue 50 and Drop 60 give -10, stored as 0.
                                            itemQuery.Speed = (formullaDetail.SetValue - formullaDetail.Speed) > 0 ? formullaDetail.SetValue - formullaDetail.Speed : 0;
                                            itemQuery.Drop = (formullaDetail.SetValue - formullaDetail.Drop) > 0 ? formullaDetail.SetValue - formullaDetail.Drop : 0;
                                            itemQuery.StopValue = (formullaDetail.SetValue - formullaDetail.StopValue) > 0 ? formullaDetail.SetValue - formullaDetail.StopValue : 0;
                                            // The upper tolerance is added rather than subtracted
                                            // and isn't clamped. SetValue 50 with OverproofUp 2
                                            // gives 52.
                                            itemQuery.OverproofUp = formullaDetail.SetValue + formullaDetail.OverproofUp;
                                            itemQuery.OverproofDown = (formullaDetail.SetValue - formullaDetail.OverproofDown) > 0 ? formullaDetail.SetValue - formullaDetail.OverproofDown : 0;
                                            itemQuery.Inch = (formullaDetail.SetValue - formullaDetail.Inch) > 0 ? formullaDetail.SetValue - formullaDetail.Inch : 0;
                                            itemQuery.Section = formullaDetail.Section;
                                            // Replaces the default Sequence whenever a matching
                                            // source detail exists.
                                            itemQuery.Sequence = formullaDetail.Sequence;
                                            itemQuery.WorkOrderNo = formullaDetail.WorkOrderNo;
                                            itemQuery.BucketNo = formullaDetail.BucketNo;
                                            itemQuery.BucketGroupNo = formullaDetail.BucketGroupNo;
                                        }
                                    }
                                    querySectionFormula.listFormulaDetails.Add(itemQuery);
                                }
                                #endregion
                            }
                            // Sections are appended in the order of the source list, without
                            // sorting.
                            queryScaleFormula.listSectionFormulas.Add(querySectionFormula);
                        }
                        CurrentWorkOrder.listScaleFormulas.Add(queryScaleFormula);
                    }
                }
                //当前工单必须有密炼机配方才更新成功，否则不往下执行
                if (CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge).Count() > 0)
                {
                    CurrentWorkOrder.WorkOrderNo = NewCurrentWorkOrder.WorkOrderNo;
                    CurrentWorkOrder.FinishBatch = NewCurrentWorkOrder.FinishBatch;
                    CurrentWorkOrder.Batch = NewCurrentWorkOrder.Batch;
                    CurrentWorkOrder.BU_Code = NewCurrentWorkOrder.BU_Code;
                    CurrentWorkOrder.FormulaNo = NewCurrentWorkOrder.FormulaNo;
                    CurrentWorkOrder.LineNo = NewCurrentWorkOrder.LineNo;
                    CurrentWorkOrder.StartBatch = NewCurrentWorkOrder.StartBatch;
                    // CurrentBatch here is the value already incremented above, so the header and
                    // every section and detail carry the same batch number.
                    CurrentWorkOrder.CurrentBatch = NewCurrentWorkOrder.CurrentBatch;
                    CurrentWorkOrder.isComplete = NewCurrentWorkOrder.isComplete;
                    isUpdateWorkOrder = true;
                }
                return isUpdateWorkOrder;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false, the same as the no-formula case.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                return false;
            }
        }

        /// <summary>
        /// Builds CurrentRubberWorkOrder from the RubberScale formula of the matching line. It
        /// returns true even when no work order or rubber formula matched; only an exception gives
        /// false.
        /// </summary>
        protected virtual bool OnUpdateRubberFormula(string LineNo, int CurrentBatch = 0, int CurrentSection = 0)
        {
            try
            {
                //新配方
                WorkOrderModel NewCurrentWorkOrder = listWorkOrders.Where(x => x.LineNo == LineNo).FirstOrDefault();
                if (NewCurrentWorkOrder != null)
                {
                    ScaleFormulaModel queryScaleFormula = NewCurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == SystemEnum.ScaleType.RubberScale).FirstOrDefault();
                    if (queryScaleFormula != null)
                    {
                        //获取生产工单锁对应批次的配方
                        if (CurrentBatch == 0)//如果是普通投料，页面点击开始则PC递增  胶料批次投料批次
                        {
                            NewCurrentWorkOrder.CurrentRubberBatch += 1;
                        }
                        else
                        {
                            NewCurrentWorkOrder.CurrentRubberBatch = CurrentBatch;
                        }


                        //当前工单配方
                        CurrentRubberWorkOrder.WorkOrderNo = NewCurrentWorkOrder.WorkOrderNo;
                        CurrentRubberWorkOrder.FinishBatch = NewCurrentWorkOrder.FinishBatch;
                        CurrentRubberWorkOrder.Batch = NewCurrentWorkOrder.Batch;
                        CurrentRubberWorkOrder.BU_Code = NewCurrentWorkOrder.BU_Code;
                        CurrentRubberWorkOrder.FormulaNo = NewCurrentWorkOrder.FormulaNo;
                        CurrentRubberWorkOrder.LineNo = NewCurrentWorkOrder.LineNo;
                        CurrentRubberWorkOrder.StartBatch = NewCurrentWorkOrder.StartBatch;
                        CurrentRubberWorkOrder.CurrentBatch = NewCurrentWorkOrder.CurrentRubberBatch;
                        // Sections are taken in ascending Section order, and those below
                        // CurrentSection are skipped. Example: sections 1 to 5 with CurrentSection
                        // 3 add sections 3, 4 and 5; the default 0 keeps all non-negative
                        // sections.
                        foreach (var query in queryScaleFormula.listSectionFormulas.OrderBy(s => s.Section))
                        {
                            if (query.Section >= CurrentSection)
                            {
                                SectionFormulaModel querySectionFormula = new SectionFormulaModel();
                                querySectionFormula.WorkOrderNo = NewCurrentWorkOrder.WorkOrderNo;
                                querySectionFormula.CurrentBatch = NewCurrentWorkOrder.CurrentRubberBatch;
                                querySectionFormula.Section = query.Section;
                                querySectionFormula.Interval = query.Interval;
                                querySectionFormula.sectionFormulaState = SystemEnum.SectionFormulaEnum.DownloadFormula;
                                querySectionFormula.listFormulaDetails = new List<FormulaDetailModel>();

                                //获取工段配方
                                foreach (var formullaDetail in query.listFormulaDetails)
                                {
                                    // Unlike the AutoDischarge path, details are copied one to one
                                    // from the source, keeping their own ConduitNo, ConduitNoSort
                                    // and MaterialType.
                                    FormulaDetailModel itemQuery = new FormulaDetailModel();
                                    itemQuery.ConduitNo = formullaDetail.ConduitNo;
                                    itemQuery.ConduitNoSort = formullaDetail.ConduitNoSort;
                                    itemQuery.AreaNo = formullaDetail.AreaNo;
                                    itemQuery.BarrelNo = formullaDetail.BarrelNo;
                                    itemQuery.Batch = formullaDetail.Batch;
                                    itemQuery.CurrentBatch = querySectionFormula.CurrentBatch;
                                    itemQuery.FormulaType = formullaDetail.FormulaType;
                                    itemQuery.LineNo = formullaDetail.LineNo;
                                    itemQuery.MaterialNo = formullaDetail.MaterialNo;
                                    itemQuery.MaterialType = formullaDetail.MaterialType;
                                    itemQuery.Section = formullaDetail.Section;
                                    itemQuery.Sequence = formullaDetail.Sequence;
                                    itemQuery.SetValue = formullaDetail.SetValue;
                                    // Same offset-to-threshold conversion as in
                                    // OnUpdateCurrentBatchFormula: SetValue minus the offset,
                                    // never below 0, except OverproofUp, which is added.
                                    itemQuery.Speed = (formullaDetail.SetValue - formullaDetail.Speed) > 0 ? (formullaDetail.SetValue - formullaDetail.Speed) : 0;
                                    itemQuery.Drop = (formullaDetail.SetValue - formullaDetail.Drop) > 0 ? (formullaDetail.SetValue - formullaDetail.Drop) : 0;
                                    itemQuery.StopValue = (formullaDetail.SetValue - formullaDetail.StopValue) > 0 ? (formullaDetail.SetValue - formullaDetail.StopValue) : 0;
                                    itemQuery.OverproofUp = formullaDetail.SetValue + formullaDetail.OverproofUp;//向上计算
                                    itemQuery.OverproofDown = (formullaDetail.SetValue - formullaDetail.OverproofDown) > 0 ? formullaDetail.SetValue - formullaDetail.OverproofDown : 0;
                                    itemQuery.Inch = (formullaDetail.SetValue - formullaDetail.Inch) > 0 ? (formullaDetail.SetValue - formullaDetail.Inch) : 0;
                                    itemQuery.WorkOrderNo = formullaDetail.WorkOrderNo;
                                    // Every copied detail starts in the WaitMetering state.
                                    itemQuery.materialMeteringState = SystemEnum.MeteringEnum.WaitMetering;
                                    querySectionFormula.listFormulaDetails.Add(itemQuery);
                                }
                                // Sections are appended to whatever listRubberSectionFormulas
                                // already holds. This method doesn't clear it.
                                CurrentRubberWorkOrder.listRubberSectionFormulas.Add(querySectionFormula);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                return false;
            }
        }
 
        protected virtual void BatchStartMetering()
        {
            // Scans CurrentWorkOrder for AutoDischarge formulas and writes measuring flag 1 to
            // their scales. It has no exception handling, so a failure in MeasurementStart reaches
            // the caller.
            bool isCurrentWorkOrder = false;
            //1.通知PLC下载新的配方
            foreach (var itemScaleFormula in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == SystemEnum.FormulaType.AutoDischarge))
            {
                //如果配方工段存在，并且工段中添加了物料信息才开启计量
                if (itemScaleFormula.listSectionFormulas != null && itemScaleFormula.listSectionFormulas.Where(ms => ms.sectionFormulaState == SystemEnum.SectionFormulaEnum.DownloadFormula).Count() > 0)
                {
                    // Only the host, deputy and liquid scales are started. Other scale types are
                    // passed over, and each start is logged before the flag is written.
                    switch (itemScaleFormula.ScaleType)
                    {
                        case SystemEnum.ScaleType.HostScale:
                            isCurrentWorkOrder = true;
                            arrLog = new ArrayList();
                            arrLog.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                            arrLog.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FORMULAOPERATION, itemScaleFormula.ScaleType.ToString());
                            // The scale object is used without a null check. OnSystemReset
                            // disposes it and leaves the reference in place.
                            HostScale.MeasurementStart(1);
                            break;
                        case SystemEnum.ScaleType.DeputyScale:
                            isCurrentWorkOrder = true;
                            arrLog = new ArrayList();
                            arrLog.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                            arrLog.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FORMULAOPERATION, itemScaleFormula.ScaleType.ToString());
                            DeputyScale.MeasurementStart(1);
                            break;
                        case SystemEnum.ScaleType.LiquidScale:
                            isCurrentWorkOrder = true;
                            arrLog = new ArrayList();
                            arrLog.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                            arrLog.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FORMULAOPERATION, itemScaleFormula.ScaleType.ToString());
                            LiquidScale.MeasurementStart(1);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 密炼机当前胶料工序批次结束
        /// </summary>
        protected virtual void OnProcessBatchEnd()
        {
            try
            {
                // Only writes a PROCESS log entry. Derived machines override this to act at the
                // end of a batch.
                arrLog = new ArrayList();
                arrLog.Add("密炼机当前批次所有工艺完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.PROCESS, "process");
            }
            catch (Exception exErr)
            {
                Log.GetIns().WriteErrorLog(exErr, Log.LogType.ERROR);
            }
        }

   
        /// <summary>
        /// 密炼机放胶工序完成
        /// </summary>
        protected virtual void OnDischargingRubberProcessRunComplete()
        {
        }

 
        /// <summary>
        /// 密炼机下胶工序完成
        /// </summary>
        protected virtual void OnDischargingMainProcessRunComplete()
        {
        }

        /// <summary>
        /// 密炼机复位
        /// </summary>
        public virtual void OnMixerReset()
        {
            //报警信号
            AlarmNotify.MixerHostMotorStop = false;//主马达停转
            // Clears the mixer alarm flags. Unlike OnSystemReset, it keeps the scales, work
            // orders, handshake flags and the call queue.
            AlarmNotify.MixerTopRamUpNoEnough = false;//顶栓上升不到位
            AlarmNotify.MixerFeedingDoorNoOpenEnough = false;//加料门开限位不到位
            AlarmNotify.MixerDischargeDoorNoOPenEnough = false;//出料门开限位不到位
            AlarmNotify.MixerControlMode = false;//控制方式切换
            AlarmNotify.HostCallLocal = false;//主机呼叫本地
            AlarmNotify.MixerAdvanceNotPlace = false;//投料提前未到位
                    //工艺信息
            TopProcessConfig.Dispose();
            // The three process configs are disposed here just as in OnSystemReset. The feeding
            // and rubber queues are then emptied.
            CenterProcessConfig.Dispose();
            BottomProcessConfig.Dispose();

            //加料任务队列
            FeedingSelectQueue.Clear();
            //开机装土制品任务队列
            RubberFeedingQueue.Clear();
        }

        /// <summary>主卸料开始</summary>
        protected virtual void OnMainDischargeStart() { }

        /// <summary>主卸料结束</summary>
        protected virtual void OnMainDischargingCompleteNextProcess() 
        {
            try
            {
                // Moves the process sequence forward once the main discharge ends. An exception is
                // logged, and the next process is then not started from here.
                OnUpdateProcessStateAndNextProcess();
            }
            catch (Exception exErr)
            {
                Log.GetIns().WriteErrorLog(exErr, Log.LogType.ERROR);
            }
        }

        #endregion

        #region 重置用户调用方法
        /// <summary>
        /// 再次下发生产工单
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="Batch"></param>
        /// <param name="CurrentBatch"></param>
        /// <returns></returns>
        public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch,out int CurrentBatch,bool isComplete)
        {
            // The base version ignores its inputs, reports batch 0 and returns true.
            CurrentBatch=0;
            return true;
        }

        public virtual bool OnUpdateFormulaDetail(string strWorkOrderNO)
        {
            try
            {
                // Forwards to UpdateFormulaDetail and turns any exception into a logged false
                // result.
                return UpdateFormulaDetail(strWorkOrderNO);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
                return false;
            }
        }

        /// <summary>
        /// 获取生产工单
        /// </summary>
        /// <param name="strLineNo"></param>
        public virtual void GetWorkOrder(string[] strLineNo)
        {
            // Passes the array of line numbers unchanged to GetWorkOrderFormula.
            GetWorkOrderFormula(strLineNo);
        }
        #endregion
        #region PLC服务寄存器健康度
        /// <summary>
        /// 提升机请求重装土胶料上料
        /// </summary>
        protected virtual bool RubberUploadStart
        {
            // Like every property in this region, it only reads and writes its backing field.
            // Being virtual, a derived machine can override the accessors to act on each change.
            get { return rubberUploadStart; }
            set { rubberUploadStart = value; }
        }
        /// <summary>
        /// 提升机重装土胶料上料申请 true 上料 
        /// </summary>
        protected virtual bool RubberUploadRequest
        {
            get { return rubberUploadRequest; }
            set { rubberUploadRequest = value; }
        }
        /// <summary>
        /// 提升机请求重装土胶料呼叫
        /// </summary>
        protected virtual bool RubberCallStart
        {
            get { return rubberCallStart; }
            set { rubberCallStart = value; }
        }
        /// <summary>
        /// 提升机重装土胶料上料呼叫
        /// </summary>
        protected virtual bool RubberCallRequest
        {
            get { return rubberCallRequest; }
            set { rubberCallRequest = value; }
        }
        /// <summary>
        /// 提升机请求自动运行
        /// </summary>
        protected virtual bool Rubber_AUTO
        {
            get { return rubber_AUTO; }
            set { rubber_AUTO = value; }
        }
        /// <summary>
        /// 提升机请求手动运行
        /// </summary>
        protected virtual bool Rubber_MANUAL
        {
            get { return rubber_MANUAL; }
            set { rubber_MANUAL = value; }
        }
        /// <summary>
        /// 提升机重装土放料激光检测
        /// </summary>
        protected virtual bool RubberLaser
        {
            get { return rubberLaser; }
            set { rubberLaser = value; }
        }
        /// <summary>
        /// 胶料输送激光检测
        /// </summary>
        protected virtual bool RubberDeliverLaser
        {
            get { return rubberDeliverLaser; }
            set { rubberDeliverLaser = value; }
        }
        /// <summary>
        /// 提升机计量皮带机正转 投料 计量
        /// </summary>
        protected virtual bool MeasuringConveyor
        {
            // The two conveyor flags come in a pair: this one for the metering belt, the next for
            // the feeding belt.
            get { return measuringConveyor; }
            set { measuringConveyor = value; }
        }
        /// <summary>
        /// 提升机供料皮带正转 投料 加料
        /// </summary>
        protected virtual bool FeedingConveyor
        {
            get { return feedingConveyor; }
            set { feedingConveyor = value; }
        }

        /// <summary>
        /// 进胶门开到位
        /// </summary>
        protected virtual bool IntoTheRubbeDoorOpenInPlace
        {
            get { return intoTheRubbeDoorOpenInPlace; }
            set { intoTheRubbeDoorOpenInPlace = value; }
        }
        /// <summary>
        /// 进胶门合到位
        /// </summary>
        protected virtual bool IntoTheRubbeDoorLockedInPlace
        {
            get { return intoTheRubbeDoorLockedInPlace; }
            set { intoTheRubbeDoorLockedInPlace = value; }
        }
        /// <summary>
        /// 出胶门上料到位
        /// </summary>
        protected virtual bool HeavyHammerInPlaceOn
        {
            // The two heavy-hammer in-place flags come in a pair: this one for on and the next for
            // off.
            get { return heavyHammerInPlaceOn; }
            set { heavyHammerInPlaceOn = value; }
        }
        /// <summary>
        /// 出胶门下料到位
        /// </summary>
        protected virtual bool HeavyHammerInPlaceOff
        {
            get { return heavyHammerInPlaceOff; }
            set { heavyHammerInPlaceOff = value; }
        }
        /// <summary>
        /// 出胶门开到位
        /// </summary>
        protected virtual bool PlasticDoorOpenInPlace
        {
            // The two plastic door limits come in a pair: this one for open and the next for
            // closed.
            get { return plasticDoorOpenInPlace; }
            set { plasticDoorOpenInPlace = value; }
        }
        /// <summary>
        /// 出胶门合到位
        /// </summary>
        protected virtual bool PlasticDoorCloseInPlace
        {
            get { return plasticDoorCloseInPlace; }
            set { plasticDoorCloseInPlace = value; }
        }
        #endregion
    }
}
