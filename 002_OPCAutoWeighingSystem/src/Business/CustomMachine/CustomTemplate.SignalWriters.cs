/*
 * Writes control signals to the PLC through OPC DA groups, and sets up the scale measuring state
 * for the current work order. Each signal writer follows the same path: it starts a
 * BackgroundWorker, checks that the matching device service is subscribed, and maps item server
 * handles to the value to write. It then logs, clears a pending flag, calls AsyncWrite with a
 * transaction id chosen by the value, logs again and disposes the worker. StartMateiral selects
 * the work order for a production line and counts the materials of one section. The two
 * measuring-signal methods pick a formula detail by its 1-based position and push it into the
 * per-scale real-time display values and bucket queries.
 */
#region
using AutoScale.Model.AWS;
using OPC.AutoWeighingSystem.Business.Common.DeviceService;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomProductionViews;
using OPC.AutoWeighingSystem.Business.Properties;
using Opc.Da;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
#endregion
namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    #region 
    public partial class CustomTemplate : System.Windows.Controls.Control
    {
        #region PCACall
        /// <summary>
        /// Writes value to every item of the A handshake-call group on a worker thread, so the
        /// calling thread never waits on the OPC server.
        /// </summary>
        private void ControlPCACallStart(bool value)
        {
            // Each call gets its own worker, so two quick calls run side by side and each issues
            // its own write.
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    // When the service is not subscribed the method does nothing at all: it writes
                    // no log and leaves the flag untouched.
                    if (DeviceServicePCHandShakeACall.IsSubscribed)
                    {
                        // Keys are item server handles, and every item receives the same value; a
                        // duplicate handle makes Add throw, which the catch below logs, and no
                        // write is sent.
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, Object>();
                        for (int i = 0; i < OPCGroupPCHandShakeACall.DeviceItem.Length; i++)
                        {
                            dictionary.Add(OPCGroupPCHandShakeACall.DeviceItem[i].ServerHandle, value);
                        }

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC A叫料信号开始写入{0}", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name + "Call");

                        // The pending flag is cleared before the write is issued; this method
                        // never sets it back.
                        isACallPCHandShake = false;
                        // The transaction id tells the two values apart: true is sent with
                        // TransactionID and false with TransactionID + 1, so with TransactionID
                        // 100 the ids are 100 and 101.
                        OPCGroupPCHandShakeACall.AsyncWrite(dictionary, value ? DeviceServicePCHandShakeACall.TransactionID : DeviceServicePCHandShakeACall.TransactionID + 1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC A叫料信号写入{0}结束", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name + "Call");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a duplicate handle or an AsyncWrite error, is only
                    // logged, and nothing is reported back to the caller.
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            // The worker is disposed once DoWork has returned, whether the write was issued or an
            // exception was logged.
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion

        #region PCBCall
        /// <summary>
        /// Same sequence as the A handshake call, for the B call group, its subscription, its
        /// pending flag and its transaction ids.
        /// </summary>
        private void ControlPCBCallStart(bool value)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    if (DeviceServicePCHandShakeBCall.IsSubscribed)
                    {
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, Object>();
                        for (int i = 0; i < OPCGroupPCHandShakeBCall.DeviceItem.Length; i++)
                        {
                            dictionary.Add(OPCGroupPCHandShakeBCall.DeviceItem[i].ServerHandle, value);
                        }

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC B叫料信号开始写入{0}", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name + "Call");

                        isBCallPCHandShake = false;
                        // True is sent with TransactionID and false with TransactionID + 1, as for
                        // the A call.
                        OPCGroupPCHandShakeBCall.AsyncWrite(dictionary, value ? DeviceServicePCHandShakeBCall.TransactionID : DeviceServicePCHandShakeBCall.TransactionID + 1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC B叫料信号写入{0}结束", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name + "Call");
                    }

                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }

        #endregion

        #region LightsSignal
        /// <summary>
        /// Unlike the other writers, this one writes a single item: the one lamp whose client
        /// handle equals the numeric value of lightEnum.
        /// </summary>
        private void ControlLightsSignalStart(SystemEnum.LightsSignalEnum lightEnum, bool value)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    if (DeviceServiceLightsSignal.IsSubscribed)
                    {
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, Object>();
                        // The loop stops at the first match; if no item matches, the dictionary
                        // stays empty and is still passed to AsyncWrite.
                        for (int i = 0; i < OPCGroupLightsSignal.DeviceItem.Length; i++)
                        {
                            // The client handle must have been set to the lamp's enum value when
                            // the group was built, or the lamp is never found.
                            if (OPCGroupLightsSignal.DeviceItem[i].ClientHandle == (int)lightEnum)
                            {
                                dictionary.Add(OPCGroupLightsSignal.DeviceItem[i].ServerHandle, value);
                                break;
                            }
                        }
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 开始写入灯号值{0},{1}", lightEnum, value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name + this.DeviceServiceLightsSignal.Name);

                        isLightsSignal = false;
                        // The id carries both the lamp and the value: true uses TransactionID +
                        // lamp and false uses TransactionID + 10 + lamp. With TransactionID 100
                        // and lamp value 2 the ids are 102 and 112, and lamp values 0 to 9 keep
                        // every true id apart from every false id.
                        OPCGroupLightsSignal.AsyncWrite(dictionary, value ? DeviceServiceLightsSignal.TransactionID + (int)lightEnum : DeviceServiceLightsSignal.TransactionID + 10 + (int)lightEnum);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 写入灯号值{0},{1}结束", lightEnum, value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name + this.DeviceServiceLightsSignal.Name);
                    }
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion

        #region PCControlReset
        /// <summary>
        /// Resets all points of the reset group to false; value does not change what is written and
        /// only chooses the transaction id.
        /// </summary>
        private void ControlPCControlResetStart(bool value)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    if (DeviceServicePCControlReset.IsSubscribed)
                    {
                        // False is written to every item whatever value holds.
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, object>();
                        for (int i = 0; i < OPCGroupPCControlReset.DeviceItem.Length; i++)
                        {
                            dictionary.Add(OPCGroupPCControlReset.DeviceItem[i].ServerHandle, false);
                        }

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("开始复归初始化所有点位"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);

                        // A server handle of 0 is treated as a sign that the points were never set
                        // up, so the write is skipped and the pending flag is set back to true.
                        if (dictionary.Where(b => b.Key == 0).Count() == 0)
                        {
                            isPCControlReset = false;
                            // The flag is cleared only on the path that actually writes, with
                            // TransactionID for true and TransactionID + 1 for false.
                            OPCGroupPCControlReset.AsyncWrite(dictionary, value ? DeviceServicePCControlReset.TransactionID : DeviceServicePCControlReset.TransactionID + 1);
                        }
                        else
                        {
                            isPCControlReset = true;
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("复归点位初始化有误"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);
                        }
                        // This closing log line is written on both branches, including when the
                        // write was skipped.
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("复归初始化所有点位结束"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);
                    }
                    else
                    {
                        // When the service is not subscribed the flag is set to true without a
                        // write, just as on an error.
                        isPCControlReset = true;
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other writers, a failure here also sets the flag to true, so a
                    // caller checking isPCControlReset never waits on a write that was not sent.
                    isPCControlReset = true;
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion

        #region Pause
        /// <summary>
        /// Writes value to every item of the pause group, following the same sequence as the
        /// handshake calls.
        /// </summary>
        private void ControlPauseStart(bool value)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    if (DeviceServicePause.IsSubscribed)
                    {
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, object>();
                        for (int i = 0; i < OPCGroupPause.DeviceItem.Length; i++)
                        {
                            dictionary.Add(OPCGroupPause.DeviceItem[i].ServerHandle, value);
                        }

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 开始写入暂停值{0}", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);

                        isPause = false;
                        // True is sent with TransactionID and false with TransactionID + 1 of the
                        // pause service.
                        OPCGroupPause.AsyncWrite(dictionary, value ? DeviceServicePause.TransactionID : DeviceServicePause.TransactionID + 1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 写入暂停值{0}结束", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);
                    }
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion

        #region Auto_Manual
        /// <summary>
        /// Drives two complementary items in one write: the item named Auto gets value and the item
        /// named Manual gets its inverse.
        /// </summary>
        private void ControlAuto_ManualStart(bool value)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    if (DeviceServicePause.IsSubscribed)
                    {
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, object>();
                        for (int i = 0; i < OPCGroupAuto_Manual.DeviceItem.Length; i++)
                        {
                            // Items are matched by their exact name; any other item is left out of
                            // the write. With value true, Auto gets true and Manual gets false.
                            switch (OPCGroupAuto_Manual.DeviceItem[i].Name)
                            {
                                case "Auto":
                                    dictionary.Add(OPCGroupAuto_Manual.DeviceItem[i].ServerHandle, value);
                                    break;
                                case "Manual":
                                    dictionary.Add(OPCGroupAuto_Manual.DeviceItem[i].ServerHandle, !value);
                                    break;
                                default:
                                    break;
                            }

                        }

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 开始自动信号{0}", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);

                        isAuto_Manual = false;
                        // The transaction id comes from the auto/manual service: TransactionID for
                        // true and TransactionID + 1 for false.
                        OPCGroupAuto_Manual.AsyncWrite(dictionary, value ? DeviceServiceAuto_Manual.TransactionID : DeviceServiceAuto_Manual.TransactionID + 1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 自动信号{0}结束", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);
                    }
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion

        #region PCReady
        /// <summary>
        /// Writes value to every item of the PC-ready group, following the same sequence as the
        /// handshake calls.
        /// </summary>
        private void ControlPCReadyStart(bool value)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    if (DeviceServicePCReady.IsSubscribed)
                    {
                        Dictionary<Int32, Object> dictionary = new Dictionary<Int32, Object>();
                        for (int i = 0; i < OPCGroupPCReady.DeviceItem.Length; i++)
                        {
                            dictionary.Add(OPCGroupPCReady.DeviceItem[i].ServerHandle, value);
                        }

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 开始写入PCReady值{0}", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);

                        isPCReady = false;
                        // True is sent with TransactionID and false with TransactionID + 1 of the
                        // PC-ready service.
                        OPCGroupPCReady.AsyncWrite(dictionary, value ? DeviceServicePCReady.TransactionID : DeviceServicePCReady.TransactionID + 1);

                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("PC 写入PCReady值{0}结束", value));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, this.DeviceSeviceServer.Name);
                    }

                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion

        #region 生产线
        /// <summary>
        /// Runs synchronously on the calling thread and returns a map from material type to how
        /// many formula details of section mSection use it. The map is empty when there is no
        /// device service, no work order for the line, no such section, or an error.
        /// </summary>
        public Dictionary<string, int> StartMateiral(int mSection, string LineNo)
        {
            Dictionary<string, int> materialCountList = new Dictionary<string, int>();
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("启动执行生产线:{0},段:{1}", LineNo, mSection));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.ROGER, LineNo);

                // The title changes before any lookup, so it shows the line even when no work
                // order is found.
                this.Tittle = string.Format("{0}工单执行界面", LineNo);
                if (m_deviceService != null)
                {
                    // The first work order whose LineNo matches is stored both on the device
                    // service and in CurrentWorkOrder; when none matches, both are set to null.
                    m_deviceService.m_currentWorkOrder = m_deviceService.m_workOrders.Where(ln => ln.LineNo == LineNo).FirstOrDefault();
                    CurrentWorkOrder = m_deviceService.m_currentWorkOrder;
                    if (m_deviceService.m_currentWorkOrder != null)
                    {
                        // The batch counter goes up as soon as a work order is found, even when
                        // the section turns out to be missing or the counting throws.
                        m_deviceService.m_currentWorkOrder.CurrentBatch += 1;
                        // Only the first section formula with the given section number is used.
                        SectionFormulaModel sectionFormula = m_deviceService.m_currentWorkOrder.listSectionFormula.Where(sec => sec.Section == mSection).FirstOrDefault();
                        if (sectionFormula == null)
                        {
                            sectionFormula = m_deviceService.m_currentWorkOrder.listSectionFormula.Where(sec => sec.Section == mSection).FirstOrDefault();
                        }
                        if (sectionFormula != null)
                        {
                            // The details are sorted by descending Sequence; the counts come out
                            // the same in any order, and the sorted copy is used only for this
                            // loop.
                            List<FormulaDetailModel> lstModel = sectionFormula.listFormulaDetails.OrderByDescending(de => de.Sequence).ToList();
                            //生产线一段可能执行多种原料。
                            foreach (FormulaDetailModel detailFormula in lstModel)
                            {
                                // Each counted detail is changed in place to scale type 3, so the
                                // change shows in the shared work order model.
                                detailFormula.ScaleType = 3;

                                // Counting example: details with material types A, A and B give A
                                // = 2 and B = 1. A null material type makes the dictionary throw,
                                // and the counts gathered so far are returned from the catch.
                                if (!materialCountList.ContainsKey(detailFormula.MaterialType))
                                {
                                    materialCountList.Add(detailFormula.MaterialType, 1);
                                }
                                else
                                {
                                    materialCountList[detailFormula.MaterialType] = materialCountList[detailFormula.MaterialType] + 1;

                                }
                            }
                            return materialCountList;
                        }
                        return materialCountList;
                    }
                    else
                    {
                        return materialCountList;
                    }
                }
                return materialCountList;

            }
            catch (Exception ex)
            {
                // Errors are logged, and the partly filled map is returned rather than rethrown.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                return materialCountList;
            }

        }
        #endregion

        #region 主称
        /// <summary>
        /// On a worker thread, selects the formula detail at 1-based position MeasurementIndex in
        /// the section now being metered for ScaleType. It queries material stock for that bucket
        /// and copies the target into the scale's real-time display values. CurrentWorkOrder must
        /// be set first, or the null access is caught and only logged.
        /// </summary>
        public void ControlHostScaleMeasuringSignalsStart(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    FormulaDetailModel mFormulaDetailModel = null;
                    // Only the first scale formula for this scale type, and within it the first
                    // section in the Metering state, is used.
                    ScaleFormulaModel scaleFormula = this.CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                    if (scaleFormula != null)
                    {
                        SectionFormulaModel sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.Metering).FirstOrDefault();
                        if (sectionFormula != null)
                        {
                            // MeasurementIndex is 1-based: the check allows Count >= index, and
                            // index 0 or below passes the check but fails at index - 1, where the
                            // catch logs it.
                            if (sectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                            {
                                // Details are ordered by ascending Sequence before indexing; with
                                // sequences 10, 20 and 30 and index 2, the detail with sequence 20
                                // is chosen.
                                mFormulaDetailModel = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                BucketsModel modelBucket = new BucketsModel();
                                // The bucket's area number is the detail's AreaNo plus one, so
                                // AreaNo 0 becomes area 1.
                                modelBucket.AreaNo = (int)mFormulaDetailModel.AreaNo + 1;
                                modelBucket.MaterialNo = mFormulaDetailModel.MaterialNo;
                                // The bucket query takes BarrelNo as the PLC bucket number, while
                                // the display below shows the detail's BucketNo.
                                modelBucket.PlcBucketNo = mFormulaDetailModel.BarrelNo;
                                modelBucket.BucketGroup = mFormulaDetailModel.BucketGroupNo;
                                // The start time is stamped only here, for the new measurement.
                                mFormulaDetailModel.StartTime = DateTime.Now;

                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format("开始计量,工单编号:{0},批次号:{1},段:{2},原料编号:{3},设定重量:{4}", CurrentWorkOrder.WorkOrderNo,
                                    CurrentWorkOrder.CurrentBatch, sectionFormula.Section, mFormulaDetailModel.MaterialNo, mFormulaDetailModel.SetValue));
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.SIGNAL, ScaleType.ToString() + "MeasuringSignals");

                                // The stock query runs before the display values are updated.
                                GetMaterialQty(ScaleType, modelBucket);
                            }
                        }
                    }

                    // The display is updated even when no detail was found, in which case it is
                    // cleared to a set value of 0 and empty bucket and material numbers. Scale
                    // types without a case are left alone.
                    switch (ScaleType)
                    {
                        case SystemEnum.ScaleType.HostScale:
                            this.HostRealTimeValue.SetValue = mFormulaDetailModel != null ? (decimal)mFormulaDetailModel.SetValue : 0;
                            this.HostRealTimeValue.BucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                            this.HostRealTimeValue.MaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            break;
                        case SystemEnum.ScaleType.DeputyScale:
                            this.DeputyRealTimeValue.SetValue = mFormulaDetailModel != null ? (decimal)mFormulaDetailModel.SetValue : 0;
                            this.DeputyRealTimeValue.BucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                            this.DeputyRealTimeValue.MaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            break;
                        case SystemEnum.ScaleType.LiquidScale:
                            this.LiquidRealTimeValue.SetValue = mFormulaDetailModel != null ? (decimal)mFormulaDetailModel.SetValue : 0;
                            this.LiquidRealTimeValue.BucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                            this.LiquidRealTimeValue.MaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            break;
                        case SystemEnum.ScaleType.OilScale:
                            this.OilRealTimeValue.SetValue = mFormulaDetailModel != null ? (decimal)mFormulaDetailModel.SetValue : 0;
                            this.OilRealTimeValue.BucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                            this.OilRealTimeValue.MaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            break;
                        default:
                            break;
                    }
                    // The result is set but the completion handler only disposes the worker, so
                    // nothing reads it.
                    args.Result = 0;

                    // The hostMaterialChange callback is raised only when a detail was found, after the display
                    // values are set, and runs on the worker thread rather than the UI thread.
                    if (hostMaterialChange != null && mFormulaDetailModel != null)
                    {
                        hostMaterialChange(mFormulaDetailModel.MaterialNo, (double)mFormulaDetailModel.SetValue, this.CurrentWorkOrder.CurrentBatch);
                    }
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
                }

            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();

        }

        /// <summary>
        /// Same lookup as ControlHostScaleMeasuringSignalsStart, but for the previous-material
        /// display fields. It only acts for the first measurement: it does not stamp a start time,
        /// log, set the target value or raise the material-change callback.
        /// </summary>
        public void ControlHostScaleOldMeasuringSignalsStart(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            BackgroundWorker bWork = new BackgroundWorker();
            bWork.DoWork += (send, args) =>
            {
                try
                {
                    FormulaDetailModel mFormulaDetailModel = null;
                    ScaleFormulaModel scaleFormula = this.CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                    if (scaleFormula != null)
                    {
                        SectionFormulaModel sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.Metering).FirstOrDefault();
                        if (sectionFormula != null)
                        {
                            // The same 1-based index rules apply; an index of 0 or below ends in a
                            // logged exception.
                            if (sectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                            {
                                mFormulaDetailModel = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                BucketsModel modelBucket = new BucketsModel();
                                modelBucket.AreaNo = (int)mFormulaDetailModel.AreaNo + 1;
                                modelBucket.MaterialNo = mFormulaDetailModel.MaterialNo;
                                modelBucket.PlcBucketNo = mFormulaDetailModel.BarrelNo;
                                modelBucket.BucketGroup = mFormulaDetailModel.BucketGroupNo;
                                // The stock query for the previous material runs only for the
                                // first measurement of the section.
                                if (MeasurementIndex == 1)
                                {
                                    GetOldMaterialQty(ScaleType, modelBucket);
                                }

                            }
                        }
                    }
                    // The old bucket and material numbers change only when MeasurementIndex is 1,
                    // and are cleared to empty strings if no detail was found; other indexes leave
                    // them as they were.
                    switch (ScaleType)
                    {
                        case SystemEnum.ScaleType.HostScale:
                            if (MeasurementIndex == 1)
                            {
                                HostRealTimeValue.oldBucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                                HostRealTimeValue.oldMaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            }
                            break;
                        case SystemEnum.ScaleType.DeputyScale:
                            if (MeasurementIndex == 1)
                            {
                                DeputyRealTimeValue.oldBucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                                DeputyRealTimeValue.oldMaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            }
                            break;
                        case SystemEnum.ScaleType.LiquidScale:
                            if (MeasurementIndex == 1)
                            {
                                LiquidRealTimeValue.oldBucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                                LiquidRealTimeValue.oldMaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            }
                            break;
                        case SystemEnum.ScaleType.OilScale:
                            if (MeasurementIndex == 1)
                            {
                                OilRealTimeValue.oldBucketNo = mFormulaDetailModel != null ? mFormulaDetailModel.BucketNo : "";
                                OilRealTimeValue.oldMaterialNo = mFormulaDetailModel != null ? mFormulaDetailModel.MaterialNo : "";
                            }
                            break;
                        default:
                            break;
                    }
                    args.Result = 0;

                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);

                }
            };
            bWork.RunWorkerCompleted += (send, args) =>
            {
                bWork.Dispose();
            };
            bWork.RunWorkerAsync();
        }
        #endregion
    }
    #endregion
}
