/*
 * Drives one scale's handshakes with a PLC through OPC groups: formula download, upload of metered
 * weights, measurement and discharge flags, the middle-bucket check and discharge, and per-conduit
 * weighing for barcode records. The constructor looks up named device-service groups from
 * ScaleGroupParamModel and attaches each OPC group's async-complete handler, mostly on background
 * workers, so those groups may not exist yet when the constructor returns. Each job is a chain in
 * which one async write or read completes and its handler starts the next step. A boolean busy
 * flag per job is cleared while a request is pending and set again in its completion handler, and
 * calls made in between are logged and dropped. Section states in CurrentWorkOrder advance
 * DownloadFormula → Metering → Discharge and MiddleChecking → MiddleDischarge as these chains
 * succeed, and callers learn of progress through the events.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ComponentModel;
using System.Collections;
using OPC.AutoWeighingSystem.Business.Common.NetRsDevice;
using NetRsDevice;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPCDeviceService.Device;
using System.Threading.Tasks;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using System.Collections.Concurrent;
using Common;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPCDeviceService.Handshake;
using AutoScale.Model.AWS;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    public class AutomaticScales : IDisposable
    {
        #region Private Define
        /// <summary>
        /// Gives the scale type used in every log name and event argument, and the group names that
        /// each InitLoad method searches for in DeviceSeviceServer.listGroups.
        /// </summary>
        private ScaleGroupParamModel ScaleGroupParamModel;
        /// <summary>
        /// OPC server on which every OPCDeviceService.Group and PCRequestHandshake in this class is
        /// built.
        /// </summary>
        private OPCDeviceService.Server OPCServer;
        /// <summary>
        /// Holds listGroups, the device-service groups that the InitLoad methods find by name with
        /// FirstOrDefault; a name with no match yields null.
        /// </summary>
        private OPCDeviceService.Device.Server DeviceSeviceServer;
        private SystemSetting systemSetting;
        /// <summary>
        /// One log buffer shared by every handler and task in the class; each step assigns a fresh
        /// ArrayList, adds its lines, and passes it to WriteReadmeLog.
        /// </summary>
        private ArrayList arrLog;
        /// <summary>
        /// Read by MiddleCheckStart at the moment it runs, to take MiddleScaleValue as the recheck
        /// weight.
        /// </summary>
        public ScaleRealTimeNotify RealTimeValue;
        #endregion 

        #region Scale Measurement
        #region Var 
        /// <summary>
        /// Device-service group that holds the measurement flag items; MeasurementStart writes the
        /// same integer to all of them.
        /// </summary>
        private Group DeviceServiceMeasurement;
        /// <summary>
        /// OPC group over DeviceServiceMeasurement; its AsyncWriteComplete goes to
        /// OPCGroupMeasurement_AsyncWriteComplete, which starts MeasurementRun on success.
        /// </summary>
        private OPCDeviceService.Group OPCGroupMeasurement;
        /// <summary>
        /// Group that PCRequestHandshakeMeasurementRun is built on; it is looked up by
        /// MeasurementStartGroupName.
        /// </summary>
        private Group DeviceServiceMeasurementRun;
        /// <summary>
        /// Runs the measurement-start handshake when DeviceAction is called; its
        /// DeviceActionComplete raises OnMeteringStart.
        /// </summary>
        private PCRequestHandshake PCRequestHandshakeMeasurementRun;
        #endregion
        #endregion

        #region Scale Discharge
        #region Var 
        /// <summary>
        /// Discharge flag group, written by DischargeStart with the same integer on every item.
        /// </summary>
        private Group DeviceServiceDischarge;
        private OPCDeviceService.Group OPCGroupDischarge;
        /// <summary>
        /// Group behind PCRequestHandshakeDischargeRun, found by DischargeStartGroupName.
        /// </summary>
        private Group DeviceServiceDischargeRun;
        private PCRequestHandshake PCRequestHandshakeDischargeRun;
        #endregion 
        #endregion

        #region Scale Formula
        #region Var
        /// <summary>
        /// The PLC side of the formula download: its DeviceActionComplete starts the chain, and
        /// after GetRequestOFF its RequestActionComplete closes it by writing false.
        /// </summary>
        public PLCRepuestHandshake PLCRepuestHandshakeFormula;
        /// <summary>
        /// Formula parameter items; each item is matched by its Type (ConduitNo, SetValue, …) and
        /// by a Name of the form NO.01, NO.02 and so on.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceFormula;
        private OPCDeviceService.Group OPCGroupFormula;
        /// <summary>
        /// PC handshake items for formula download; FormulaPCHandShake writes the same bool to
        /// every item.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServicePCHandShakeFormula;
        private OPCDeviceService.Group OPCGroupPCHandShakeFormula;
        #endregion
        #endregion 

        #region Scale DataUpload
        /// <summary>
        /// The PLC side of the weight upload, used in the same way as PLCRepuestHandshakeFormula
        /// but driving DataUploadPCHandShake and GetWeighing.
        /// </summary>
        public PLCRepuestHandshake PLCRepuestHandshakeDataUpload;
        #region Var 
        /// <summary>
        /// Items read by GetWeighing; each item's ClientHandle is also used by
        /// UpdateScaleActualValue as a 1-based position into the section's formula details.
        /// </summary>
        private Group DeviceServiceWeighing;
        private OPCDeviceService.Group OPCGroupWeighing;
        private OPCDeviceService.Group OPCGroupConduitWeighing;
        /// <summary>
        /// Items read one at a time by GetConduitWeighing, each chosen by matching its ClientHandle
        /// to a queued record's MeasurementIndex.
        /// </summary>
        private OPCDeviceService.Device.Group DeviceServiceConduitWeighing;
        private Group DeviceServicePCHandShakeDataUpload;
        private OPCDeviceService.Group OPCGroupPCHandShakeDataUpload;
        #endregion 
        private List<FormulaDetailModel> listEmptyFormulaDetails = new List<FormulaDetailModel>();
        /// <summary>
        /// Replaced in the constructor by the caller's order; the section states and ActualValue
        /// changes made here are applied to that object.
        /// </summary>
        private WorkOrderModel CurrentWorkOrder = new WorkOrderModel();
        /// <summary>
        /// Records waiting for a conduit weight; GetConduitWeighing peeks at the head, the read
        /// completion dequeues it, and UpdateBarcodeWeighing then clears whatever is left.
        /// </summary>
        public Queue<WeighingRecordModel> listWeighingRecordModels = new Queue<WeighingRecordModel>();
        #endregion 

        #region Scale Middle Discharge
        #region Var 
        /// <summary>
        /// Group behind PCRequestHandshakeMiddleDischargeRun, found by
        /// MiddleDischargeStartGroupName.
        /// </summary>
        private Group DeviceServiceMiddleDischargeRun;
        private PCRequestHandshake PCRequestHandshakeMiddleDischargeRun;
        #endregion 
        #endregion 

        #region Configuration
        /// <summary>
        /// Busy flags: true means idle. Each one is set false just before its AsyncWrite or
        /// AsyncRead and set true at the start of the matching completion handler, and Dispose sets
        /// all of them back to true.
        /// </summary>
        private bool isFormulaWrite = true;
        private bool isFormulaPCHandshake = true;
        private bool isDataUploadPCHandshake = true;
        private bool isWeighingRead = true;
        private bool isMeasurementFlag = true;
        private bool isDischargeFlag = true;
        private bool isConduitWeighingRead = true;
        #endregion


        #region Event 
        /// <summary>
        /// Raised at points in the chains below with the scale type; of these eight bool-returning
        /// events, only OnDischargeStart's return value is used, and it gates the discharge
        /// handshake.
        /// </summary>
        public event ScaleActionEventArgs OnMeteringStart;
        public event ScaleActionEventArgs OnMeteringComplete;
        public event ScaleActionEventArgs OnDischargeStart;
        public event ScaleActionEventArgs OnDischargeComplete;
        public event ScaleActionEventArgs OnMiddleCheckStart;
        public event ScaleActionEventArgs OnMiddleCheckComplete;
        public event ScaleActionEventArgs OnMiddleDischargeStart;
        public event ScaleActionEventArgs OnMiddleDischargeComplete;
        /// <summary>
        /// Returns bool so a subscriber can veto a step; with several subscribers, the caller sees
        /// the value of the last one invoked.
        /// </summary>
        public delegate bool ScaleActionEventArgs(Common.SystemManage.SystemEnum.ScaleType ScaleType);

        public event MeasurementActionEventArgs OnMeasurementONComplete;
        public event MeasurementActionEventArgs OnMeasurementOFFComplete;
        public delegate void MeasurementActionEventArgs(Common.SystemManage.SystemEnum.ScaleType ScaleType, int MeasurementIndex);

        /// <summary>
        /// Raised by UpdateScaleActualValue with one record for each formula detail whose SetValue
        /// is above zero.
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;
        /// <summary>
        /// Raised by UpdateBarcodeWeighing with a one-element list holding the dequeued record and
        /// its conduit weight.
        /// </summary>
        public event WeighingRecordEventArgs BarcodeWeighingRecord;
        public delegate void WeighingRecordEventArgs(Common.SystemManage.SystemEnum.ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels);

        /// <summary>
        /// Raised by MiddleCheckStart with totals of set and actual weight for the section and the
        /// current middle-scale reading.
        /// </summary>
        public event MiddleCheckWeighingRecordEventArgs MiddleCheckWeighingRecord;
        public delegate void MiddleCheckWeighingRecordEventArgs(Common.SystemManage.SystemEnum.ScaleType ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel);
        #endregion
        /// <summary>
        /// Stores the shared objects and then runs the seven InitLoad methods in turn; all except
        /// InitLoadPLCHandShake do their group lookups on a BackgroundWorker, so their fields fill
        /// in later on other threads.
        /// </summary>
        public AutomaticScales(ScaleGroupParamModel ScaleGroupParamModel, OPCDeviceService.Server OPCServer, OPCDeviceService.Device.Server DeviceSeviceServer, SystemSetting systemSetting, WorkOrderModel CurrentWorkOrder, ScaleRealTimeNotify RealTimeValue)
        {
            this.ScaleGroupParamModel = ScaleGroupParamModel;
            this.OPCServer = OPCServer;
            this.DeviceSeviceServer = DeviceSeviceServer;
            this.systemSetting = systemSetting;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.RealTimeValue = RealTimeValue;
            // Runs synchronously, so both PLC handshake objects and their handlers exist before
            // the constructor returns.
            InitLoadPLCHandShake();
            InitLoadFormula();
            InitLoadDataUpload();
            InitLoadMeasurementStart();
            InitLoadDischargeStart();
            InitLoadMiddleDischargeStart();
            InitLoadConduitWeighing();
        }

        #region Load Scale PLCHandShake Configuration
        /// <summary>
        /// 加载PLC交握
        /// </summary>
        private void InitLoadPLCHandShake()
        {
            try
            {
                // Both PLC handshake objects use the same StartName and RequestName values; they
                // differ in the string passed to the constructor and in which handlers are
                // attached.
                PLCRepuestHandshakeDataUpload = new PLCRepuestHandshake("Upload");
                PLCRepuestHandshakeDataUpload.DeviceActionComplete += PLCRepuestHandshakeDataUpload_DeviceActionComplete;
                PLCRepuestHandshakeDataUpload.RequestActionComplete += PLCRepuestHandshakeDataUpload_RequestActionComplete;
                PLCRepuestHandshakeDataUpload.StartName = "PLCStart";
                PLCRepuestHandshakeDataUpload.RequestName = "PLCRequest";


                // The formula handshake's DeviceActionComplete starts FormulaPCHandShake(true),
                // and its RequestActionComplete ends the exchange with FormulaPCHandShake(false).
                PLCRepuestHandshakeFormula = new PLCRepuestHandshake("Formula");
                PLCRepuestHandshakeFormula.DeviceActionComplete += PLCRepuestHandshakeFormula_DeviceActionComplete;
                PLCRepuestHandshakeFormula.RequestActionComplete += PLCRepuestHandshakeFormula_RequestActionComplete;
                PLCRepuestHandshakeFormula.StartName = "PLCStart";
                PLCRepuestHandshakeFormula.RequestName = "PLCRequest";
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        #endregion

        #region Formula
        #region Load Scale Formula Configuration
        /// <summary>
        /// 加载配方
        /// </summary>
        private void InitLoadFormula()
        {

            try
            {
                // Lookup and InitLoad run in DoWork on a worker thread, so the constructor does
                // not wait for them; any exception there is caught and logged inside DoWork and
                // the remaining fields stay unassigned.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // FirstOrDefault returns null when no group has the configured name,
                            // and that null is what the OPCDeviceService.Group constructor then
                            // receives.
                            DeviceServiceFormula = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.FormulaGroupName).FirstOrDefault();
                            OPCGroupFormula = new OPCDeviceService.Group(OPCServer, DeviceServiceFormula);
                            // The write-complete handler is attached before InitLoad; its success
                            // branch is what moves the current section from DownloadFormula to
                            // Metering.
                            OPCGroupFormula.AsyncWriteComplete += OPCGroupFormula_AsyncWriteComplete;
                            OPCGroupFormula.InitLoad();
                            // The PC formula handshake group is a separate group, so its writes
                            // complete through their own handler and do not mix with the formula
                            // value writes.
                            DeviceServicePCHandShakeFormula = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.FormulaHandShakeGroupName).FirstOrDefault();
                            OPCGroupPCHandShakeFormula = new OPCDeviceService.Group(OPCServer, DeviceServicePCHandShakeFormula);
                            OPCGroupPCHandShakeFormula.AsyncWriteComplete += OPCGroupPCHandShakeFormula_AsyncWriteComplete;
                            OPCGroupPCHandShakeFormula.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 加载PLC配方下载时触发交握动作完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeFormula_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC 配方下载点位同时ON");
                // Log names combine the scale type and the formula group's Name, so
                // DeviceServiceFormula must already be set; if it is null the exception is caught
                // below and the handshake does not start.
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                arrLog = new ArrayList();
                arrLog.Add("开始写入PC 配方交握 TRUE");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                // First link of the formula chain: a successful write of true on the handshake
                // group leads to OPCGroupPCHandShakeFormula_AsyncWriteComplete, which calls
                // FormulaWrite.
                FormulaPCHandShake(true);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 获取配方PLC的交握位结束
        /// </summary>
        private void GetFormulaPLCRepuest()
        {
            try
            {
                // Null only if InitLoadPLCHandShake failed; then the PLC request is never watched
                // and RequestActionComplete never fires.
                if (PLCRepuestHandshakeFormula != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC 配方下载 Requst OFF");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                    // Asks the handshake object to watch for the PLC request turning off; when it
                    // does, PLCRepuestHandshakeFormula_RequestActionComplete writes false to the
                    // PC handshake.
                    PLCRepuestHandshakeFormula.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// Last link of the formula chain, raised once the PLC request is seen off; it writes false
        /// to every PC handshake item, and the write completion for false only logs.
        /// </summary>
        private void PLCRepuestHandshakeFormula_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载 Requst OFF Complete,开始写入PC 配方交握OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                FormulaPCHandShake(false);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入配方
        /// </summary>
        private void FormulaWrite()
        {
            try
            {
                // A second call while a formula write is pending is logged and dropped, not
                // queued; the flag comes back to true in OPCGroupFormula_AsyncWriteComplete.
                if (isFormulaWrite == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入配方过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                    return;
                }
                // The work runs in a thread-pool task so that the caller, usually an OPC
                // completion handler, returns at once; errors inside are caught and logged in the
                // task.
                Task TFormula = new Task(() =>
                {
                    try
                    {
                        Dictionary<int, object> dItemValues = new Dictionary<int, object>();
                        List<FormulaDetailModel> listEmptyFormulaDetails = this.listEmptyFormulaDetails;
                        // Takes the first formula whose ScaleType equals this scale's; if none
                        // exists, the else branch releases the PLC request and nothing is written.
                        ScaleFormulaModel ScaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();
                        if (ScaleFormulaModel != null)
                        {
                            // This takes the first section still waiting for download. If no
                            // section is in that state, nothing is written and the PLC request
                            // is released so the handshake can finish.
                            SectionFormulaModel SectionFormulaModel = ScaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).FirstOrDefault();
                            if (SectionFormulaModel == null)
                            {
                                GetFormulaPLCRepuest();
                                return;
                            }
                            arrLog = new ArrayList();
                            // Count is the 1-based slot number: the k-th detail in Sequence order
                            // goes to items named NO.0k. For example the third detail has Count 3
                            // and goes to the items named NO.03, and Count 12 to NO.12.
                            int Count = 1;
                            foreach (FormulaDetailModel item in SectionFormulaModel.listFormulaDetails.OrderBy(s => s.Sequence))
                            {
                                // For each item type only the first item whose Name matches the
                                // slot is used; a slot with no matching item of a type is simply
                                // not written for that field.
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "ConduitNo"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        // Keys are server handles, so a handle that appears twice
                                        // across types makes Dictionary.Add throw; the catch then
                                        // logs the error and nothing is written.
                                        dItemValues.Add(item1.ServerHandle, item.ConduitNoSort);
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "SetValue"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        // Scaled to an integer count of the item's decimal places
                                        // and rounded down: SetValue 12.345 with DecimalDigit 2
                                        // gives 1234.5, floored to 1234. This field stays a
                                        // decimal, while the scaled fields after it are cast to
                                        // int.
                                        dItemValues.Add(item1.ServerHandle, Math.Floor((decimal)item.SetValue * (decimal)Math.Pow(10, item1.DecimalDigit)));
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "Speed1"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        // Same scaling for speed: Speed 1.57 with DecimalDigit 1
                                        // gives 15.7, floored and cast to 15. With DecimalDigit 0
                                        // the value is just floored.
                                        dItemValues.Add(item1.ServerHandle, (int)Math.Floor((decimal)item.Speed * (decimal)Math.Pow(10, item1.DecimalDigit)));
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "Drop"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        // Drop uses the same floor-and-cast: Drop 0.25 with
                                        // DecimalDigit 2 gives 25; a negative value floors toward
                                        // the lower integer, so −0.255 gives −26.
                                        dItemValues.Add(item1.ServerHandle, (int)Math.Floor((decimal)item.Drop * (decimal)Math.Pow(10, item1.DecimalDigit)));
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "StopValue"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        dItemValues.Add(item1.ServerHandle, (int)Math.Floor((decimal)item.StopValue * (decimal)Math.Pow(10, item1.DecimalDigit)));
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "OverproofDown"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        dItemValues.Add(item1.ServerHandle, (int)Math.Floor((decimal)item.OverproofDown * (decimal)Math.Pow(10, item1.DecimalDigit)));
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "OverproofUp"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        dItemValues.Add(item1.ServerHandle, (int)Math.Floor((decimal)item.OverproofUp * (decimal)Math.Pow(10, item1.DecimalDigit)));
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "AreaNo"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        // AreaNo and BarrelNo are written as they are, with no
                                        // scaling; UpdateScaleActualValue later records AreaNo
                                        // plus one.
                                        dItemValues.Add(item1.ServerHandle, item.AreaNo);
                                        break;
                                    }
                                }
                                foreach (var item1 in OPCGroupFormula.DeviceItem.Where(t => t.Type == "BarrelNo"))
                                {
                                    if (string.Format("NO.{0:00}", Count) == item1.Name)
                                    {
                                        dItemValues.Add(item1.ServerHandle, item.BarrelNo);
                                        break;
                                    }
                                }

                                // One log line per detail is gathered in arrLog and written once
                                // after the loop, listing both BucketNo and the BarrelNo value
                                // sent to the PLC.
                                arrLog.Add(string.Format("磅秤:{0},下料顺序号：{12},管道号:{1},设置值:{2}，一段变速:{3},落差:{4}，" +
                                    "停止重量:{5},允差下限:{6},允差上限:{7},原料区号:{8},桶号:{9},工单编号:{10},批次:{11} send", ScaleGroupParamModel.ScaleType.ToString(),
                                    item.ConduitNoSort, item.SetValue, item.Speed, item.Drop, item.StopValue, item.OverproofDown, item.OverproofUp, item.AreaNo,
                                    item.BucketNo + "PLC:" + item.BarrelNo, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch, Count));
                                Count++;
                            }
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            arrLog = new ArrayList();
                            arrLog.Add("开始写入配方数据");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            // The flag is cleared only after the whole dictionary is built, so an
                            // exception while building leaves it true and a later call can try
                            // again.
                            isFormulaWrite = false;
                            // The group's fixed TransactionID is used;
                            // OPCGroupFormula_AsyncWriteComplete does not check it and reacts only
                            // to the Errors array.
                            OPCGroupFormula.AsyncWrite(dItemValues, DeviceServiceFormula.TransactionID);
                            arrLog = new ArrayList();
                            arrLog.Add("写入配方数据结束");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                        }
                        else
                        {
                            // With no formula for this scale there is nothing to write, so the PLC
                            // request is released as in the no-pending-section case, letting the
                            // handshake finish.
                            GetFormulaPLCRepuest();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }


                }
                );
                TFormula.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入结果
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupFormula_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Reset first so that the retry FormulaWrite call below is not turned away by its
                // own busy check.
                isFormulaWrite = true;
                // An empty Errors array does nothing more: the section state is not changed, the
                // write is not retried and the PLC request is not released.
                if (Errors.Length > 0)
                {
                    int[] WriteStatus = new int[Errors.Length];
                    Array.Copy(Errors, WriteStatus, Errors.Length);
                    // Success means every error code is zero. For example {0,0,0} advances the
                    // section, while {0,5,0} makes the whole formula be written again.
                    if (WriteStatus.Where(b => !(b == 0)).Count() == 0)
                    {
                        ScaleFormulaModel ScaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();
                        if (ScaleFormulaModel != null)
                        {
                            // Looks up again the first section in DownloadFormula, which is the
                            // one FormulaWrite picked as long as no state changed in between, and
                            // marks it Metering so UpdateScaleActualValue can find it.
                            SectionFormulaModel SectionFormulaModel = ScaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).FirstOrDefault();
                            if (SectionFormulaModel != null)
                            {
                                SectionFormulaModel.sectionFormulaState = SectionFormulaEnum.Metering;
                                arrLog = new ArrayList();
                                arrLog.Add("PC 写入配方详细资料成功,修改段配方状态");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("段配方为空，当前逻辑有问题");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("磅秤配方为空，当前逻辑有问题");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("配方写入成功,开始获取配方下载 PLC Request OFF");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                        // The PLC request is released after any successful write, even if no
                        // formula or section was found to update.
                        GetFormulaPLCRepuest();
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入配方详细资料失败,重写写配方");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                        // Each failed completion starts another full write of all slots; this code
                        // puts no limit on the number of retries.
                        FormulaWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入磅秤配方下载PC交握
        /// </summary>
        /// <param name="value"></param>
        private void FormulaPCHandShake(bool value)
        {
            try
            {
                // Drops the call while a handshake write is pending, so a false write that arrives
                // during a pending true write is lost rather than queued.
                if (isFormulaPCHandshake == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 配方下载信号写入中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                    return;
                }
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // If the handshake group is not subscribed, nothing is written and the
                            // busy flag stays true, so the chain stops without logging.
                            if (DeviceServicePCHandShakeFormula.IsSubscribed)
                            {
                                Dictionary<int, object> dItemValues = new Dictionary<int, object>();
                                // Every item in the handshake group gets the same bool.
                                for (int i = 0; i < this.OPCGroupPCHandShakeFormula.DeviceItem.Length; i++)
                                {
                                    dItemValues.Add(OPCGroupPCHandShakeFormula.DeviceItem[i].ServerHandle, value);
                                }
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 配方下载信号开始写入{0}", value));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                                isFormulaPCHandshake = false;
                                // The transaction ID carries the value: the group's TransactionID
                                // for true, TransactionID + 1 for false. With a base of 10, true
                                // is written as 10 and false as 11, and the completion handler
                                // compares against 10 to tell them apart.
                                OPCGroupPCHandShakeFormula.AsyncWrite(dItemValues, value ? DeviceServicePCHandShakeFormula.TransactionID : DeviceServicePCHandShakeFormula.TransactionID + 1);
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 配方下载信号写入{0}结束", value));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            }
                            else
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入磅秤配方下载PC交握结果
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupPCHandShakeFormula_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Cleared pending state first so the retry calls below can pass the busy check.
                isFormulaPCHandshake = true;
                if (Errors.Length > 0)
                {
                    int[] WriteStatus = new int[Errors.Length];
                    Array.Copy(Errors, WriteStatus, Errors.Length);
                    if (WriteStatus.Where(b => !(b == 0)).Count() == 0)
                    {
                        // A successful completion with no client handles neither starts
                        // FormulaWrite nor logs.
                        if (ClientHandles.Length > 0)
                        {
                            int[] itemhandles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, itemhandles, ClientHandles.Length);
                            // Matching the base ID means true was written, so the PLC is now told
                            // the PC is ready and the formula values are written; any other ID
                            // means false was written, which ends the chain.
                            if (TransactionID == DeviceServicePCHandShakeFormula.TransactionID)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 配方下载信号开始写入 True 成功");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                                FormulaWrite();
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PC 配方下载信号开始写入 False 成功");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            }
                        }
                    }
                    else
                    {
                        // On failure the same value is retried, recovered from the transaction ID:
                        // the base ID means true, anything else false.
                        if (TransactionID == DeviceServicePCHandShakeFormula.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 配方下载信号开始写入 True 失败，重新写入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            FormulaPCHandShake(true);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 配方下载信号开始写入 False 失败，重新写入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceFormula.Name);
                            FormulaPCHandShake(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion
        #endregion

        #region Data Upload
        #region Load Scale Data Upload Configuration
        /// <summary>
        /// 加载上传数据
        /// </summary>
        private void InitLoadDataUpload()
        {

            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Same background lookup pattern as the formula groups: the weighing
                            // group is read asynchronously and its results go to
                            // OPCGroupWeighing_AsyncReadComplete.
                            DeviceServiceWeighing = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.WeighingGroupName).FirstOrDefault();
                            OPCGroupWeighing = new OPCDeviceService.Group(OPCServer, DeviceServiceWeighing);
                            OPCGroupWeighing.AsyncReadComplete += OPCGroupWeighing_AsyncReadComplete;
                            OPCGroupWeighing.InitLoad();
                            // The PC upload handshake group's write completion decides between
                            // reading weights (true) and raising OnMeteringComplete (false).
                            DeviceServicePCHandShakeDataUpload = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.WeighingHandShakeGroupName).FirstOrDefault();
                            OPCGroupPCHandShakeDataUpload = new OPCDeviceService.Group(OPCServer, DeviceServicePCHandShakeDataUpload);
                            OPCGroupPCHandShakeDataUpload.AsyncWriteComplete += OPCGroupPCHandShakeDataUpload_AsyncWriteComplete;
                            OPCGroupPCHandShakeDataUpload.InitLoad();

                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 加载PLC数据完成时触发交握动作完成
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeDataUpload_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC 数据上传交握点位同时ON");
                // DeviceServiceWeighing supplies the log name, so this handler depends on
                // InitLoadDataUpload having finished.
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                arrLog = new ArrayList();
                arrLog.Add("开始写入PC 数据上传 TRUE");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                // First link of the upload chain: a successful true write leads to GetWeighing,
                // whose read result updates the section and then releases the PLC request.
                DataUploadPCHandShake(true);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 获取数据上传PLC的交握位结束
        /// </summary>
        private void GetDataUploadPLCRepuest()
        {
            try
            {
                // Null only if InitLoadPLCHandShake failed; then RequestActionComplete never fires
                // and OnMeteringComplete is not raised.
                if (PLCRepuestHandshakeDataUpload != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取PLC 数据上传 Requst OFF");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                    // When the PLC request is seen off,
                    // PLCRepuestHandshakeDataUpload_RequestActionComplete writes false, and that
                    // write's success raises OnMeteringComplete.
                    PLCRepuestHandshakeDataUpload.GetRequestOFF();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 请求PLC交握结束
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PLCRepuestHandshakeDataUpload_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 数据上传 Requst OFF Complete,开始写入PC 数据上传OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                // Closes the upload exchange; OnMeteringComplete is raised only after this false
                // write succeeds.
                DataUploadPCHandShake(false);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入磅秤数据上传PC交握
        /// </summary>
        /// <param name="value"></param>
        private void DataUploadPCHandShake(bool value)
        {
            try
            {
                // Calls made while an upload handshake write is pending are logged and dropped.
                if (isDataUploadPCHandshake == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("数据上传信号写入过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                    return;
                }
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Not subscribed: nothing is written and the flag stays true, so the
                            // upload chain stops here without a log line.
                            if (DeviceServicePCHandShakeDataUpload.IsSubscribed)
                            {
                                Dictionary<int, object> dItemValues = new Dictionary<int, object>();
                                for (int i = 0; i < this.OPCGroupPCHandShakeDataUpload.DeviceItem.Length; i++)
                                {
                                    dItemValues.Add(OPCGroupPCHandShakeDataUpload.DeviceItem[i].ServerHandle, value);
                                }
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 数据上传信号开始写入{0}", value));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                isDataUploadPCHandshake = false;
                                // Same encoding as the formula handshake: base TransactionID for
                                // true and base + 1 for false.
                                OPCGroupPCHandShakeDataUpload.AsyncWrite(dItemValues, value ? DeviceServicePCHandShakeDataUpload.TransactionID : DeviceServicePCHandShakeDataUpload.TransactionID + 1);
                                arrLog = new ArrayList();
                                arrLog.Add(string.Format("PC 数据上传信号写入{0}结束", value));
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            }
                            else
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入磅秤数据上传PC交握结果
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupPCHandShakeDataUpload_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Reset before branching so that the retries below are not blocked.
                isDataUploadPCHandshake = true;
                if (Errors.Length > 0)
                {
                    int[] WriteStatus = new int[Errors.Length];
                    Array.Copy(Errors, WriteStatus, Errors.Length);
                    // Success requires every error code to be zero; unlike the formula handshake,
                    // no check on ClientHandles is made here.
                    if (WriteStatus.Where(b => !(b == 0)).Count() == 0)
                    {
                        // A true write reads the weights next; a false write means the exchange is
                        // finished, so metering is reported complete.
                        if (TransactionID == DeviceServicePCHandShakeDataUpload.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 True 成功");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            GetWeighing();
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 False 成功");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            // The bool returned by OnMeteringComplete is not used.
                            if (OnMeteringComplete != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("触发计量完成事件");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                OnMeteringComplete(ScaleGroupParamModel.ScaleType);
                            }
                        }
                    }
                    else
                    {
                        // The failed value is read from the transaction ID and written again, with
                        // no limit on retries.
                        if (TransactionID == DeviceServicePCHandShakeDataUpload.TransactionID)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 True 失败,重新写入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            DataUploadPCHandShake(true);
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 数据上传信号开始写入 False 失败,重新写入");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            DataUploadPCHandShake(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 读取重量
        /// </summary>
        private void GetWeighing()
        {
            try
            {
                // A read already pending makes this call a logged no-op; the flag is set back in
                // OPCGroupWeighing_AsyncReadComplete.
                if (isWeighingRead == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取称量数据过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                    return;
                }
                Task TWeighing = new Task(() =>
               {
                   try
                   {
                       // Every item in the weighing group is read in one AsyncRead, identified by
                       // server handle.
                       int[] ClientIDs = new int[OPCGroupWeighing.DeviceItem.Count()];
                       for (int i = 0; i < OPCGroupWeighing.DeviceItem.Count(); i++)
                       {
                           ClientIDs[i] = OPCGroupWeighing.DeviceItem[i].ServerHandle;
                       }
                       arrLog = new ArrayList();
                       arrLog.Add("开始读取称量数据");
                       global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                       // Cleared just before the read so a second GetWeighing in between is turned
                       // away.
                       isWeighingRead = false;
                       OPCGroupWeighing.AsyncRead(ClientIDs, DeviceServiceWeighing.TransactionID);
                       arrLog = new ArrayList();
                       arrLog.Add("读取称量数据结束");
                       global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                   }
                   catch (Exception ex)
                   {
                       global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                   }
               }
               );
                TWeighing.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 读取重量结束
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="ItemValues"></param>
        /// <param name="Qualities"></param>
        /// <param name="TimeStamps"></param>
        /// <param name="Errors"></param>
        private void OPCGroupWeighing_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            try
            {
                // Cleared-pending state first, so the retry GetWeighing below can start a new
                // read.
                isWeighingRead = true;
                // An empty Qualities array ends the handler: no retry, no section update and no
                // PLC release.
                if (Qualities.Length > 0)
                {
                    int[] Quality = new int[Qualities.Length];
                    Array.Copy(Qualities, Quality, Qualities.Length);
                    // Every quality must equal 192; if any differs, the whole read is repeated.
                    if (Quality.Where(b => !(b == 192)).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("获取重量成功，更新队列中相对应的桶的计量重量"));
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                        // Values and returned client handles are copied into int arrays so they
                        // can be matched by index.
                        int[] itemvalues = new int[ItemValues.Length];
                        Array.Copy(ItemValues, itemvalues, ItemValues.Length);
                        int[] itemhandles = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, itemhandles, ClientHandles.Length);
                        Dictionary<int, double> dItemValues = new Dictionary<int, double>();
                        // Each configured item is matched to the returned handle with the same
                        // ClientHandle; the value at that index is scaled down by DecimalDigit, so
                        // raw 12345 with DecimalDigit 2 gives 123.45.
                        foreach (Item item in OPCGroupWeighing.DeviceItem)
                        {
                            for (int i = 0; i < itemhandles.Length; i++)
                            {
                                if (item.ClientHandle == itemhandles[i])
                                {
                                    // A handle whose index has no value in ItemValues is left out
                                    // instead of reading past the end.
                                    if (itemvalues.Length > i)
                                    {
                                        dItemValues.Add(itemhandles[i], itemvalues[i] / Math.Pow(10, item.DecimalDigit));
                                    }
                                    break;
                                }
                            }
                        }
                        // The dictionary is keyed by client handle, and UpdateScaleActualValue
                        // treats those keys as 1-based detail positions.
                        UpdateScaleActualValue(dItemValues);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取重量失败，重新获取");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                        GetWeighing();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 更新磅秤实际重量数值
        /// </summary>
        /// <param name="dItemValues"></param>
        private void UpdateScaleActualValue(Dictionary<int, double> dItemValues)
        {
            try
            {
                // Runs in its own task; whatever happens inside, it ends by releasing the PLC
                // upload request unless an exception is thrown first.
                Task TUpdateScaleActualValue = new Task(() =>
                {
                    try
                    {
                        ScaleFormulaModel ScaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();
                        if (ScaleFormulaModel != null)
                        {
                            // Works on the first section in Metering, the state set by a
                            // successful formula write.
                            SectionFormulaModel SectionFormulaModel = ScaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();
                            if (SectionFormulaModel != null)
                            {
                                List<WeighingRecordModel> listWeighingRecordModel = new List<WeighingRecordModel>();
                                foreach (int item in dItemValues.Keys)
                                {
                                    // Each key is a 1-based position among the section's details
                                    // in Sequence order: with 4 details, key 2 is the second
                                    // detail and key 5 is skipped because 4 < 5.
                                    if (SectionFormulaModel.listFormulaDetails.Count < item)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // The details are sorted again for each key, so the
                                        // position always refers to Sequence order, not list
                                        // order.
                                        FormulaDetailModel FormulaDetailModel = SectionFormulaModel.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[item - 1];
                                        if (FormulaDetailModel != null)
                                        {
                                            // ActualValue is stored on every matched detail, but
                                            // only details with SetValue above zero produce a
                                            // weighing record.
                                            FormulaDetailModel.ActualValue = (decimal)dItemValues[item];
                                            if (FormulaDetailModel.SetValue > 0)
                                            {
                                                WeighingRecordModel WeighingRecordModel = new WeighingRecordModel();
                                                WeighingRecordModel.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                                WeighingRecordModel.WeighingValue = FormulaDetailModel.ActualValue;
                                                // The record's area number is one more than the
                                                // detail's AreaNo, the value written raw to the PLC;
                                                // AreaNo 0 is recorded as 1.
                                                WeighingRecordModel.AreaNo = FormulaDetailModel.AreaNo + 1;
                                                WeighingRecordModel.Batch = CurrentWorkOrder.CurrentBatch;
                                                WeighingRecordModel.BucketNo = FormulaDetailModel.BarrelNo;
                                                WeighingRecordModel.ChannelNo = FormulaDetailModel.ConduitNoSort;
                                                WeighingRecordModel.MaterialNo = FormulaDetailModel.MaterialNo;
                                                // ScaleNo is the integer value of the scale type
                                                // enum as text, for example "2" for a member whose
                                                // value is 2.
                                                WeighingRecordModel.ScaleNo = ((int)ScaleGroupParamModel.ScaleType).ToString();
                                                WeighingRecordModel.StepNo = SectionFormulaModel.Section;
                                                // StartTime is kept as text with milliseconds, in
                                                // the form year-month-day hour:minute:second.fff.
                                                WeighingRecordModel.StartTime = FormulaDetailModel.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                                listWeighingRecordModel.Add(WeighingRecordModel);
                                                arrLog = new ArrayList();
                                                arrLog.Add(string.Format("称重,工单编号:{0},批次号:{1},段:{2},原料编号:{3},设定重量:{4},计量重量:{5}", CurrentWorkOrder.WorkOrderNo,
                                                    CurrentWorkOrder.CurrentBatch, SectionFormulaModel.Section, FormulaDetailModel.MaterialNo, FormulaDetailModel.SetValue, FormulaDetailModel.ActualValue));
                                                arrLog.Add(ScaleGroupParamModel.ScaleType.ToString() + "称量记录" + "  " + FormulaDetailModel.ConduitNo + "  " + dItemValues[item]);
                                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                            }
                                        }
                                    }
                                }
                                // Records are handed over in one list only when at least one
                                // exists and a subscriber is attached; otherwise they are dropped
                                // after logging.
                                if (listWeighingRecordModel.Count > 0)
                                {
                                    if (this.WeighingRecord != null)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量完成，触发保存数据事件");
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                        this.WeighingRecord(ScaleGroupParamModel.ScaleType, listWeighingRecordModel);
                                    }
                                }
                                else
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("计量完成，没有需要保存的原料重量");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                                }
                                // The section moves to Discharge whether or not any record was
                                // saved, so a later upload no longer finds it in Metering.
                                SectionFormulaModel.sectionFormulaState = SectionFormulaEnum.Discharge;
                                arrLog.Add("PC 修改段计量状态为排料状态");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("段配方为空,程序逻辑有问题");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("磅秤配方为空,程序逻辑有问题");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + DeviceServiceWeighing.Name);
                        }
                        // The PLC request is released on every path that reaches here, including a
                        // missing formula or section, so the handshake can close and
                        // OnMeteringComplete can follow.
                        GetDataUploadPLCRepuest();
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }
                }
                );
                TUpdateScaleActualValue.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion
        #endregion

        #region Measurement
        #region Load Scale Measurement Configuration
        /// <summary>
        /// 加载开始计量标志
        /// </summary>
        private void InitLoadMeasurementStart()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The flag group is written through OPCGroupMeasurement; the start
                            // handshake uses a separate group wrapped in PCRequestHandshake.
                            DeviceServiceMeasurement = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.MeasurementFlagGroupName).FirstOrDefault();
                            OPCGroupMeasurement = new OPCDeviceService.Group(OPCServer, DeviceServiceMeasurement);
                            OPCGroupMeasurement.AsyncWriteComplete += OPCGroupMeasurement_AsyncWriteComplete;
                            OPCGroupMeasurement.InitLoad();
                            DeviceServiceMeasurementRun = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.MeasurementStartGroupName).FirstOrDefault();
                            // PCRequestHandshake is built directly on the OPC server and the
                            // group, not on an OPCDeviceService.Group.
                            PCRequestHandshakeMeasurementRun = new PCRequestHandshake(OPCServer, DeviceServiceMeasurementRun);
                            PCRequestHandshakeMeasurementRun.DeviceActionComplete += PCRequestHandshakeMeasurementRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入计量旗标
        /// </summary>
        /// <param name="value"></param>
        public void MeasurementStart(int value)
        {
            try
            {
                // A call while a flag write is pending is dropped, so the value it carried is lost
                // rather than written later.
                if (isMeasurementFlag == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入计量旗标过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }
                Task TMeasurementStart = new Task(() =>
                {
                    try
                    {
                        // Not subscribed: nothing is written, the flag stays true and
                        // MeasurementRun never starts.
                        if (DeviceServiceMeasurement.IsSubscribed)
                        {
                            Dictionary<int, object> dItemValues = new Dictionary<int, object>();
                            for (int i = 0; i < this.OPCGroupMeasurement.DeviceItem.Length; i++)
                            {
                                // Every item in the flag group receives the same integer value.
                                dItemValues.Add(OPCGroupMeasurement.DeviceItem[i].ServerHandle, value);
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 开始写入计量旗标值{0}", value));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                            isMeasurementFlag = false;
                            // The transaction ID is the base plus the written value, so the
                            // completion can recover the value: base 20 with value 3 gives ID 23.
                            OPCGroupMeasurement.AsyncWrite(dItemValues, DeviceServiceMeasurement.TransactionID + value);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 写入计量旗标值{0}结束", value));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                        }
                        else
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }
                }
                );
                TMeasurementStart.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入计量启动
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupMeasurement_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Reset before the retry below so MeasurementStart is not turned away.
                isMeasurementFlag = true;
                if (Errors.Length > 0)
                {
                    int[] WriteStatus = new int[Errors.Length];
                    Array.Copy(Errors, WriteStatus, Errors.Length);
                    if (WriteStatus.Where(b => !(b == 0)).Count() == 0)
                    {
                        // Success with at least one client handle moves on to the start handshake;
                        // success with none stops silently.
                        if (ClientHandles.Length > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 计量旗标 成功");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                            MeasurementRun();
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 计量旗标 失败,重新写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                        // Recovers the value by subtraction, 23 − 20 = 3 in the example above, and
                        // writes it again with no retry limit.
                        MeasurementStart(TransactionID - DeviceServiceMeasurement.TransactionID);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 执行计量启动交握
        /// </summary>
        private void MeasurementRun()
        {
            try
            {
                // Null if InitLoadMeasurementStart has not finished or failed, in which case the
                // handshake is skipped without logging.
                if (PCRequestHandshakeMeasurementRun != null)
                {
                    Task TMeasurementRun = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行计量启动交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                            // Runs the start handshake; when it finishes,
                            // PCRequestHandshakeMeasurementRun_DeviceActionComplete raises
                            // OnMeteringStart.
                            PCRequestHandshakeMeasurementRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    }
                    );
                    TMeasurementRun.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 计量启动交握结果
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeMeasurementRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行计量启动交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                // The bool returned by OnMeteringStart is not used.
                if (this.OnMeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发计量开始事件");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString());
                    this.OnMeteringStart(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion
        #endregion

        #region Discharge
        #region Load Scale Discharge Configuration
        /// <summary>
        /// 加载开始排料标志
        /// </summary>
        private void InitLoadDischargeStart()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Same setup as measurement: a flag group written through
                            // OPCGroupDischarge and a start handshake on a separate group.
                            DeviceServiceDischarge = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.DischargeFlagGroupName).FirstOrDefault();
                            OPCGroupDischarge = new OPCDeviceService.Group(OPCServer, DeviceServiceDischarge);
                            OPCGroupDischarge.AsyncWriteComplete += OPCGroupDischarge_AsyncWriteComplete;
                            OPCGroupDischarge.InitLoad();
                            DeviceServiceDischargeRun = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.DischargeStartGroupName).FirstOrDefault();
                            PCRequestHandshakeDischargeRun = new PCRequestHandshake(OPCServer, DeviceServiceDischargeRun);
                            PCRequestHandshakeDischargeRun.DeviceActionComplete += PCRequestHandshakeDischargeRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入排料旗标
        /// </summary>
        /// <param name="value"></param>
        public void DischargeStart(int value)
        {
            try
            {
                // Concurrent calls are dropped while a discharge flag write is pending.
                if (isDischargeFlag == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入排料旗标过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                    return;
                }
                Task TDischargeStart = new Task(() =>
                {
                    try
                    {
                        // Not subscribed: no write, the flag stays true, and DischargeRun is never
                        // reached.
                        if (DeviceServiceDischarge.IsSubscribed)
                        {
                            Dictionary<int, object> dItemValues = new Dictionary<int, object>();
                            for (int i = 0; i < this.OPCGroupDischarge.DeviceItem.Length; i++)
                            {
                                dItemValues.Add(OPCGroupDischarge.DeviceItem[i].ServerHandle, value);
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 开始写入排料旗标值{0}", value));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                            isDischargeFlag = false;
                            // Same ID scheme as the measurement flag: base TransactionID plus the
                            // written value, decoded again in the completion handler.
                            OPCGroupDischarge.AsyncWrite(dItemValues, DeviceServiceDischarge.TransactionID + value);
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("PC 写入排料旗标值{0}结束", value));
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");

                        }
                        else
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }
                }
                );
                TDischargeStart.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 写入排料启动
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="Errors"></param>
        private void OPCGroupDischarge_AsyncWriteComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array Errors)
        {
            try
            {
                // Reset first so that the DischargeStart retry below can run.
                isDischargeFlag = true;
                if (Errors.Length > 0)
                {
                    int[] WriteStatus = new int[Errors.Length];
                    Array.Copy(Errors, WriteStatus, Errors.Length);
                    if (WriteStatus.Where(b => !(b == 0)).Count() == 0)
                    {
                        // Only a successful write with client handles starts DischargeRun.
                        if (ClientHandles.Length > 0)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 写入排料旗标 成功");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                            DischargeRun();
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入排料旗标 失败,重新写入");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                        // The failed value is recovered as TransactionID − base and written again.
                        DischargeStart(TransactionID - DeviceServiceDischarge.TransactionID);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 执行排料启动交握
        /// </summary>
        private void DischargeRun()
        {
            try
            {
                if (PCRequestHandshakeDischargeRun != null)
                {
                    Task TDischargeRun = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行排料启动交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                            // Defaults to true, but is always replaced by the return value of
                            // OnDischargeStart.
                            bool isDischarge = true;
                            if (this.PCRequestHandshakeDischargeRun != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("触发排料交握开始事件");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                                // A subscriber must be attached: with none, invoking the event
                                // throws, the catch logs it, and the discharge handshake does not
                                // run. A false return skips the handshake, so OnDischargeComplete
                                // is not raised either.
                                isDischarge = this.OnDischargeStart(ScaleGroupParamModel.ScaleType);
                                if (isDischarge)
                                {
                                    // When the handshake completes,
                                    // PCRequestHandshakeDischargeRun_DeviceActionComplete raises
                                    // OnDischargeComplete.
                                    PCRequestHandshakeDischargeRun.DeviceAction();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    }
                    );
                    TDischargeRun.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 排料启动交握结果
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeDischargeRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行排料启动交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                if (this.OnDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发排料交握完成事件");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                    // The bool returned by OnDischargeComplete is not used.
                    this.OnDischargeComplete(ScaleGroupParamModel.ScaleType);
                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion
        #endregion

        #region Middle Check
        /// <summary>
        /// 中间桶校秤
        /// </summary>
        public void MiddleCheckStart()
        {
            try
            {
                // Has no busy flag, so overlapping calls each run their own task and each looks
                // for a section in MiddleChecking.
                Task TMiddleCheckStart = new Task(() =>
                {
                    try
                    {
                        if (this.OnMiddleCheckStart != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("触发中间桶较秤开始事件");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                            // OnMiddleCheckStart is raised before any state check, so it fires
                            // even when no section is waiting for the check.
                            this.OnMiddleCheckStart(ScaleGroupParamModel.ScaleType);
                        }
                        ScaleFormulaModel ScaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();

                        if (ScaleFormulaModel != null)
                        {
                            // Takes the first section in MiddleChecking; if there is none, nothing
                            // more happens and OnMiddleCheckComplete is not raised.
                            SectionFormulaModel SectionFormulaModel = ScaleFormulaModel.listSectionFormulas.Where(sms => sms.sectionFormulaState == SectionFormulaEnum.MiddleChecking).FirstOrDefault();
                            if (SectionFormulaModel != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("修改计量状态为中间桶排料状态");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                                // The state changes before the events are raised, so a second call
                                // finds no MiddleChecking section and does nothing.
                                SectionFormulaModel.sectionFormulaState = SectionFormulaEnum.MiddleDischarge;
                                if (this.MiddleCheckWeighingRecord != null)
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("触发复秤记录事件");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                                    // Totals cover all details in the section, including those
                                    // with SetValue 0: set values 10 and 20 with actual 9.9 and
                                    // 20.1 give SettingValue 30 and WeighingValue 30.0, while
                                    // RecheckingValue is the middle scale reading right now.
                                    this.MiddleCheckWeighingRecord(ScaleGroupParamModel.ScaleType, new WeighingRecheckRecordModel()
                                    {
                                        WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                                        Batch = CurrentWorkOrder.CurrentBatch,
                                        ScaleNo = (int)ScaleGroupParamModel.ScaleType,
                                        StepNo = SectionFormulaModel.Section,
                                        SettingValue = SectionFormulaModel.listFormulaDetails.Sum(w => w.SetValue),
                                        WeighingValue = SectionFormulaModel.listFormulaDetails.Sum(w => w.ActualValue),
                                        RecheckingValue = RealTimeValue.MiddleScaleValue
                                    });
                                }
                                // Raised only after a section was found and its record was handed
                                // out.
                                if (this.OnMiddleCheckComplete != null)
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("触发中间桶较秤完成事件");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                                    this.OnMiddleCheckComplete(ScaleGroupParamModel.ScaleType);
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
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }
                }
                );
                TMiddleCheckStart.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion

        #region MiddleDischarge
        #region Load Scale MiddleDischarge Configuration
        /// <summary>
        /// 加载开始中间桶排料标志
        /// </summary>
        private void InitLoadMiddleDischargeStart()
        {
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Only a start handshake is set up for the middle discharge; it has no
                            // flag group or busy flag.
                            DeviceServiceMiddleDischargeRun = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.MiddleDischargeStartGroupName).FirstOrDefault();
                            PCRequestHandshakeMiddleDischargeRun = new PCRequestHandshake(OPCServer, DeviceServiceMiddleDischargeRun);
                            PCRequestHandshakeMiddleDischargeRun.DeviceActionComplete += PCRequestHandshakeMiddleDischargeRun_DeviceActionComplete;
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 执行中间桶排料交握
        /// </summary>
        public void MiddleDischargeStart()
        {
            try
            {
                // Null until InitLoadMiddleDischargeStart has finished; calls before that return
                // without doing anything.
                if (PCRequestHandshakeMiddleDischargeRun != null)
                {
                    Task TMiddleDischargeStart = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行中间桶排料交握 Start");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                            // The start event is raised before the handshake, and unlike
                            // DischargeRun its return value does not stop the handshake.
                            if (OnMiddleDischargeStart != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("触发中间桶排料开始事件");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                                OnMiddleDischargeStart(ScaleGroupParamModel.ScaleType);
                            }
                            // When the handshake finishes,
                            // PCRequestHandshakeMiddleDischargeRun_DeviceActionComplete raises
                            // OnMiddleDischargeComplete.
                            PCRequestHandshakeMiddleDischargeRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    });
                    TMiddleDischargeStart.Start();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 中间桶排料交握结果
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void PCRequestHandshakeMiddleDischargeRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行中间桶排料交握 Complete");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                if (this.OnMiddleDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发中间桶排料完成事件");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleMeasurementDischargeFlag, ScaleGroupParamModel.ScaleType.ToString() + "Discharge");
                    OnMiddleDischargeComplete(ScaleGroupParamModel.ScaleType);
                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion
        #endregion

        #region ConduitWeighing
        #region Load Scale ConduitWeighing Configuration
        /// <summary>
        /// 加载管道称量
        /// </summary>
        private void InitLoadConduitWeighing()
        {

            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Conduit weights are read through their own OPC group, so their
                            // completions arrive at OPCGroupConduitWeighing_AsyncReadComplete and
                            // not at the weighing handler.
                            DeviceServiceConduitWeighing = DeviceSeviceServer.listGroups.Where(n => n.Name == ScaleGroupParamModel.ConduitWeighingGroupName).FirstOrDefault();
                            OPCGroupConduitWeighing = new OPCDeviceService.Group(OPCServer, DeviceServiceConduitWeighing);
                            OPCGroupConduitWeighing.AsyncReadComplete += OPCGroupConduitWeighing_AsyncReadComplete;
                            OPCGroupConduitWeighing.InitLoad();
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                        }
                    };
                    bw.RunWorkerCompleted += (send, args) =>
                    {
                        bw.Dispose();
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// Reads the conduit weight for the record at the head of listWeighingRecordModels without
        /// removing it; the read completion dequeues that record and passes it on for the barcode
        /// event.
        /// </summary>
        public void GetConduitWeighing()
        {
            try
            {
                // Calls made while a conduit read is pending are logged and dropped.
                if (isConduitWeighingRead == false)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取管道称量数据过程中........");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                    return;
                }
                Task TGetConduitWeighing = new Task(() =>
                {
                    try
                    {
                        // An empty queue means nothing to weigh; the flag is set to true and no
                        // read is made.
                        if (listWeighingRecordModels.Count > 0)
                        {
                            int[] ClientIDs = new int[1];
                            for (int i = 0; i < OPCGroupConduitWeighing.DeviceItem.Count(); i++)
                            {
                                // The item whose ClientHandle equals the head record's
                                // MeasurementIndex supplies the server handle to read; only the
                                // first match is used.
                                if (OPCGroupConduitWeighing.DeviceItem[i].ClientHandle == listWeighingRecordModels.Peek().MeasurementIndex)
                                {
                                    ClientIDs[0] = OPCGroupConduitWeighing.DeviceItem[i].ServerHandle;
                                    break;
                                }
                            }
                            // ClientIDs[0] starts at zero, so zero means no item matched; a server
                            // handle of zero is treated the same way and nothing is read.
                            if (ClientIDs[0] > 0)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("开始读取管道称量数据");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                                isConduitWeighingRead = false;
                                // Only one item is read, identified by the matched server handle.
                                OPCGroupConduitWeighing.AsyncRead(ClientIDs, DeviceServiceConduitWeighing.TransactionID);
                                arrLog = new ArrayList();
                                arrLog.Add("读取管道称量数据结束");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                            }
                            else
                            {
                                isConduitWeighingRead = true;
                            }
                        }
                        else
                        {
                            isConduitWeighingRead = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }
                }
                );
                TGetConduitWeighing.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 读取重量结束
        /// </summary>
        /// <param name="TransactionID"></param>
        /// <param name="NumItems"></param>
        /// <param name="ClientHandles"></param>
        /// <param name="ItemValues"></param>
        /// <param name="Qualities"></param>
        /// <param name="TimeStamps"></param>
        /// <param name="Errors"></param>
        private void OPCGroupConduitWeighing_AsyncReadComplete(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors)
        {
            try
            {
                // Reset first so the retry GetConduitWeighing below can start a new read.
                isConduitWeighingRead = true;
                if (Qualities.Length > 0)
                {
                    int[] Quality = new int[Qualities.Length];
                    Array.Copy(Qualities, Quality, Qualities.Length);
                    // Every quality must equal 192; otherwise the read is repeated and, because
                    // nothing was dequeued, it targets the same head record.
                    if (Quality.Where(b => !(b == 192)).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取管道重量成功，计算条码重量");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                        int[] itemvalues = new int[ItemValues.Length];
                        Array.Copy(ItemValues, itemvalues, ItemValues.Length);
                        int[] itemhandles = new int[ClientHandles.Length];
                        Array.Copy(ClientHandles, itemhandles, ClientHandles.Length);
                        if (listWeighingRecordModels.Count > 0)
                        {
                            // The head record is removed before the match is checked, so if no
                            // item matches it, the record is dropped without raising the barcode
                            // event.
                            WeighingRecordModel WeighingRecordModel = listWeighingRecordModels.Dequeue();
                            // This search runs over the conduit group's items, the group that was
                            // read. The handle and DecimalDigit therefore come from that group.
                            foreach (Item item in OPCGroupConduitWeighing.DeviceItem)
                            {
                                for (int i = 0; i < itemhandles.Length; i++)
                                {
                                    // The returned handle and the record's MeasurementIndex must
                                    // both equal the item's ClientHandle, so a read answered for
                                    // another item is not used.
                                    if (item.ClientHandle == itemhandles[i] && item.ClientHandle == WeighingRecordModel.MeasurementIndex)
                                    {
                                        if (itemvalues.Length > i)
                                        {
                                            // Raw value scaled down by DecimalDigit: 2500 with
                                            // DecimalDigit 1 gives 250, which goes through text
                                            // into the decimal WeighingValue.
                                            double ConduitWeighing = itemvalues[i] / Math.Pow(10, item.DecimalDigit);
                                            WeighingRecordModel.WeighingValue = decimal.Parse(ConduitWeighing.ToString());
                                            arrLog = new ArrayList();
                                            arrLog.Add(string.Format("开始获取称重,工单编号:{0},批次号:{1},段:{2},原料编号:{3},称量重量:{4}", WeighingRecordModel.WorkOrderNo,
                                                WeighingRecordModel.Batch, WeighingRecordModel.StepNo, WeighingRecordModel.MaterialNo, WeighingRecordModel.WeighingValue));
                                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                                            // The weight replaces any WeighingValue the record
                                            // carried before it is handed on.
                                            UpdateBarcodeWeighing(WeighingRecordModel);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("获取管道重量失败，重新获取");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                        // Bad quality triggers a new read for the same head record, with no limit
                        // on retries.
                        GetConduitWeighing();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 触发条码称量记录
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        private void UpdateBarcodeWeighing(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                Task TUpdateBarcodeWeighing = new Task(() =>
                {
                    try
                    {
                        // The whole queue is emptied before the event, so records queued behind
                        // the one just weighed are discarded: with three queued, the first is
                        // weighed and the other two are removed here.
                        listWeighingRecordModels.Clear();
                        if (BarcodeWeighingRecord != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("触发计算条码事件");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.ScaleReadWrite, ScaleGroupParamModel.ScaleType.ToString() + "MeasuringSignals");
                            // The event receives a new one-element list holding only the weighed
                            // record.
                            BarcodeWeighingRecord(ScaleGroupParamModel.ScaleType, new List<WeighingRecordModel>() { weighingRecordModel });
                        }
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
                    }
                }
                );
                TUpdateBarcodeWeighing.Start();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Scale);
            }
        }
        #endregion
        #endregion


        #region Dispose
        public void Dispose()
        {
            // Disposes the five handshake objects; each field must be set, since a null here
            // throws before the flags and the queue are reset.
            this.PLCRepuestHandshakeDataUpload.Dispose();
            this.PLCRepuestHandshakeFormula.Dispose();
            this.PCRequestHandshakeDischargeRun.Dispose();
            this.PCRequestHandshakeMeasurementRun.Dispose();
            this.PCRequestHandshakeMiddleDischargeRun.Dispose();
            // All busy flags go back to idle and the conduit queue is emptied, so no pending
            // request state remains.
            isConduitWeighingRead = true;
            isDataUploadPCHandshake = true;
            isDischargeFlag = true;
            isFormulaPCHandshake = true;
            isFormulaWrite = true;
            isMeasurementFlag = true;
            isWeighingRead = true;
            this.listWeighingRecordModels.Clear();
        }
        #endregion
    }
}
