/*
 * Handles the weighing side of one scale group: it checks the middle bucket after a discharge,
 * polls the live scale reading, decodes pipe-channel status bits, reads a pipe weight for queued
 * weighing records, and logs scale readings at the start and end of metering and discharge. Device
 * addresses come from deviceService.listGroups, found by group names held in scaleGroupParamModel.
 * Results leave through the delegates middleDischargeComplete, measurementONComplete,
 * measurementOFFComplete and barcodeWeighingRecord, each given the scale type.
 * GetConduitWeighingValue and FpConduitWeighingValue_ReadSeriesDataComplete share the
 * isConduitWeighing flag and the listWeighingRecordModels queue: the first issues a read and
 * waits, and the second dequeues a record and stamps its weight. A failed middle discharge opens
 * dischargeAffirm, whose retry, skip and cancel handlers rerun the discharge, report completion or
 * ask for confirmation.
 */
using AutoWeighingSystem.Business.CustomModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace AutoWeighingSystem.Business.CustomScale
{
    using Common = global::Common;
    /// <summary>
    /// AutomaticScales.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticScales : UserControl, IDisposable
    {
        /// <summary>
        /// 中间桶排料到位后
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void H_MiddleDischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            // Logs the completion and then records the middle-bucket reading with the current
            // attempt number. It then compares the live middle reading with the zero threshold for
            // this material type, and either raises middleDischargeComplete or opens the operator
            // dialog.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料完成");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DataBase, scaleGroupParamModel.ScaleType);
                // isStart is false, so the reading is logged as the end of the discharge, and the
                // attempt number is taken from MiddleDischargeTime.
                TheScaleReading(EScaleReading.MiddleBarrel, EMaterialReading.Discharging, false, new ReadingParameter() { DischargeTime = MiddleDischargeTime });
                // Picks the threshold by ScaleType "1", "2" or "3". Any other ScaleType leaves it
                // at 0, so any positive middle reading then counts as abnormal.
                double MiddleScaleZero = 0;
                switch (scaleGroupParamModel.ScaleType)
                {
                    case "1"://主料
                        MiddleScaleZero = systemParameterModel.HostMiddleScaleZero;
                        break;
                    case "2"://辅料
                        MiddleScaleZero = systemParameterModel.DeputyMiddleScaleZero;
                        break;
                    case "3"://液体
                        MiddleScaleZero = systemParameterModel.LiquidMiddleScaleZero;
                        break;
                }
                arrLog = new ArrayList();
                arrLog.Add(string.Format("中间桶读数:{0},中间桶零点设定值为:{1}", RealTimeValue.MiddleScaleValue, MiddleScaleZero));
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                // The comparison is strict, so a reading equal to the threshold is normal. For
                // example, with ScaleType "2", DeputyMiddleScaleZero 0.5 and a reading of 0.8, the
                // discharge is abnormal; with a reading of 0.5 it is normal.
                if (RealTimeValue.MiddleScaleValue > (decimal)MiddleScaleZero)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("中间桶排料异常，中间桶读数大于中间桶零点");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                    // The counter grows with each abnormal result, so the next log shows the next
                    // attempt number. It goes back to 1 only when completion is raised, either on
                    // a normal reading or on skip.
                    MiddleDischargeTime++;
                    // Show runs on the dialog's own dispatcher thread, and Invoke waits until that
                    // call has run.
                    dischargeAffirm.Dispatcher.Invoke((Action)(() =>
                    {
                        dischargeAffirm.Show();
                    }));

                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("中间桶排料正常，中间桶读数大于中间桶零点");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                    // With no subscriber, the counter is not reset and no completion is raised.
                    if (middleDischargeComplete != null)
                    {
                        MiddleDischargeTime = 1;
                        arrLog = new ArrayList();
                        arrLog.Add("触发中间桶排料完成事件");
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DataBase, scaleGroupParamModel.ScaleType);
                        middleDischargeComplete(this.scaleGroupParamModel.ScaleType);
                    }
                }


            }
            catch (Exception ex)
            {
                // Any exception, such as a missing model, is logged and swallowed, and no
                // completion event is raised.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }

        }
       
        /// <summary>
        /// 获取秤读数
        /// </summary>
        public void GetRealTimeMeasurement()
        {
            try
            {
                // Uses the group named by scaleGroupParamModel.Measurement and the device in it
                // titled "Measurement". If the group is missing, FirstOrDefault gives null and
                // reading listDevices throws, so the catch logs it and no polling starts.
                DeviceService.Device.Device RealTimeMeasurement = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.Measurement).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Measurement").FirstOrDefault();
                // The loop has no exit condition. Every 100 ms it reads the device's IO value as a
                // string and stores the result of Convert16to10UInt32 in RealTimeValue.ScaleValue,
                // which the reading logs below show.
                Task 过程数据上传任务 = new Task(()=>
                {
                    while (true)
                    {
                        string ioValue = DeviceService.Device.DeviceService.GetIns().GetIOValue(deviceService, RealTimeMeasurement.IO_Address);
                        RealTimeValue.ScaleValue = Common.Function.GetIns().Convert16to10UInt32(ioValue);
                        System.Threading.Thread.Sleep(100);
                    }
                });
                // Start returns at once; this method does not wait for any reading.
                过程数据上传任务.Start();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
        }
        /// <summary>
        /// Handles a read of the pipe-channel status points. Each returned address is matched to
        /// the device with the same IO_Address in the MeasurementConduitNo group, and that device's
        /// Title, "01" to "12", picks which Measurement_NO flag to set.
        /// </summary>
        private void FpMeasurement_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                DeviceService.Device.Group StationNoInfo = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.MeasurementConduitNo).FirstOrDefault();
                // A reply whose point count differs from the group's device count is ignored as a
                // whole, and all flags keep their old values. A missing group gives a null
                // StationNoInfo, and the exception is logged by the catch.
                if (pointValue.Count == StationNoInfo.listDevices.Count)
                {
                    foreach (var item in pointValue.Keys)
                    {
                        foreach (var iTem2 in StationNoInfo.listDevices)
                        {
                            // Only the first device with a matching address is applied, because
                            // the inner loop breaks after it. Titles outside "01" to "12" fall to
                            // the default case and change nothing.
                            if (item == iTem2.IO_Address)
                            {
                                switch (iTem2.Title)
                                {
                                    case "01":
                                        // This is a plain string comparison: "1" gives true, and
                                        // "0", "01" or any other text gives false.
                                        Measurement_NO_1 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "02":
                                        Measurement_NO_2 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "03":
                                        Measurement_NO_3 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "04":
                                        Measurement_NO_4 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "05":
                                        Measurement_NO_5 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "06":
                                        Measurement_NO_6 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "07":
                                        Measurement_NO_7 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "08":
                                        Measurement_NO_8 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "09":
                                        Measurement_NO_9 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "10":
                                        Measurement_NO_10 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "11":
                                        Measurement_NO_11 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    case "12":
                                        Measurement_NO_12 = pointValue[item].ToString() == "1" ? true : false;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
        }
        /// <summary>
        /// 1.获取UI下发管道称读数OPC点位
        /// 2.读取该管道称读数
        /// </summary>
        public void GetConduitWeighingValue()
        {
            try
            {
                // A read is issued only while weighing records are queued. An empty queue skips
                // the read and the wait entirely.
                if (listWeighingRecordModels.Count > 0)
                {
                    // The flag is cleared before the read so that the completion handler can set
                    // it and end the wait below.
                    isConduitWeighing = false;
                    //1.获取配置文件管道组对象信息(02-XXX组)
                    var list = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.ConduitNo).ToList().FirstOrDefault().listDevices;
                    //2.获取管道组下指定管道点(管道编号由UI下发指定-listWeighingRecordModels.Peek().MeasurementIndex)
                    var ConduitDevice = list.Where(t => t.Title == listWeighingRecordModels.Peek().MeasurementIndex.ToString("00")).FirstOrDefault();
                    // The device is chosen by the head record's MeasurementIndex formatted as two
                    // digits, so 3 selects the title "03". If no device matches, the flag is set,
                    // the wait ends at once and the record stays in the queue.
                    if (ConduitDevice != null)
                    {
                        //3.用Mb协议读取该点数据
                        this.FpConduitWeighingValue.ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                            DeviceService.CommandCode.CRd, ConduitDevice.IO_Address, 1);
                    }
                    else
                    {                       
                        // Nothing to wait for, so the wait loop below ends on its first check.
                        isConduitWeighing = true;
                    }
                }
                else
                {
                    // An empty queue means there is no read to wait for.
                    isConduitWeighing = true;
                }
                // Waits up to 100 checks of 100 ms each, about 10 s, because i runs from 0 to 99
                // while i*100 stays below 10000. It stops early when the completion handler sets
                // the flag. Start followed by Wait blocks the calling thread for that time.
                using (Task delayTask = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isConduitWeighing)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                }))
                {
                    delayTask.Start();
                    delayTask.Wait();
                    delayTask.Dispose();
                }
                // If no reply came in time, a BackgroundWorker calls this method again on a worker
                // thread and this call returns without waiting. The head record was not dequeued,
                // so the retry reads the same address again.
                if (!isConduitWeighing)
                {
                    using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker())
                    {
                        worker.DoWork += (send, args) =>
                        {
                            GetConduitWeighingValue();
                        };
                        worker.RunWorkerCompleted += (o, i) =>
                        {
                        };
                        worker.RunWorkerAsync();
                    }
                }
                else
                {
                    // The read either completed or was not needed, so there is nothing more to do.
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
        }

        /// <summary>
        /// Completes a pipe read that GetConduitWeighingValue issued.
        /// </summary>
        private void FpConduitWeighingValue_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // The flag is set first, so the waiting loop ends even when the reply is empty or
                // parsing throws.
                isConduitWeighing = true;
                if (pointValue.Keys.Count > 0)
                {
                    if (listWeighingRecordModels.Count > 0)
                    {
                        // Takes the head record, which is the one whose MeasurementIndex chose the
                        // address that was read.
                        var weighingRecordModel = listWeighingRecordModels.Dequeue();
                        // Uses only the first key's value: it is converted by Convert16To10,
                        // parsed as decimal and divided by 100. For example, a converted value of
                        // 1234 gives a weight of 12.34.
                        weighingRecordModel.WeighingValue = decimal.Parse(Common.Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / 100;
                        // The record goes out as a one-item list. With no subscriber, it is
                        // already dequeued and only the log below keeps its value.
                        if (barcodeWeighingRecord != null)
                        {
                            barcodeWeighingRecord(scaleGroupParamModel.ScaleType, new List<AutoScale.Model.AWS.WeighingRecordModel>() { weighingRecordModel });
                        }
                        arrLog = new ArrayList();
                        // Converts and scales the same raw value again just for the log.
                        arrLog.Add("管道获取值:" + decimal.Parse(Common.Function.GetIns().Convert16To10(pointValue[pointValue.Keys.FirstOrDefault()]).ToString()) / 100);
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
        }
        /// <summary>
        /// 称重开始动作
        /// </summary>
        /// <returns></returns>
        private void MeasurementON(int MeasurementIndex)
        {
            // With no subscriber, nothing happens, not even the log. Otherwise the start reading
            // is logged before the event is raised with the scale type and index.
            if (measurementONComplete != null)
            {
                //记录读数
                TheScaleReading(EScaleReading.MeasuringPounds, EMaterialReading.Measuring, true, null, MeasurementIndex);
                measurementONComplete(scaleGroupParamModel.ScaleType, MeasurementIndex);
            }
        }
        /// <summary>
        /// 结束计量动作
        /// </summary>
        /// <param name="MeasurementIndex"></param>
        public void MeasurementOFF(int MeasurementIndex)
        {
            // Mirrors the start path: the end reading is logged first, and only when a subscriber
            // exists.
            if (measurementOFFComplete != null)
            {
                TheScaleReading(EScaleReading.MeasuringPounds, EMaterialReading.Measuring, false, null, MeasurementIndex);
                measurementOFFComplete(scaleGroupParamModel.ScaleType, MeasurementIndex);
            }

        }

        /// <summary>
        /// 记录秤读数
        /// </summary>
        /// <param name="eScaleReading">磅桶/中间桶</param>
        /// <param name="eMaterialReading">计量/排料</param>
        /// <param name="isStart">开始/结束</param>
        /// <param name="readParameter">异常情况记录参数</param>
        /// <param name="MeasurementIndex">计量物料顺序</param>
        private void TheScaleReading(EScaleReading eScaleReading, EMaterialReading eMaterialReading, bool isStart, ReadingParameter readParameter = null, int MeasurementIndex = 0)
        {
            // Only writes logs. It uses the first AutoDischarge formula of CurrentWorkOrder whose
            // FormulaType matches this scale type. A null CurrentWorkOrder or other failure is
            // logged by the catch.
            try
            {
                var currentScaleFormula = CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == AutoWeighingSystem.Business.CustomModel.ScaleFormulaTypeEnum.AutoDischarge && fts.FormulaType == this.scaleGroupParamModel.ScaleType).FirstOrDefault();
                switch (eScaleReading)
                {
                    case EScaleReading.MeasuringPounds:
                        switch (eMaterialReading)
                        {
                            case EMaterialReading.Discharging:
                                arrLog = new ArrayList();
                                // The work order, batch and section line is added only when a
                                // section is in the Discharge state. The reading line after it is
                                // always logged.
                                if (currentScaleFormula != null && currentScaleFormula.listSectionFormulas != null)
                                {
                                    var currentSectionFormula = currentScaleFormula.listSectionFormulas.Where(sf => sf.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                                    if (currentSectionFormula != null)
                                    {
                                        arrLog.Add(string.Format("工单号{0},批次号{1},段{2}", CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch, currentSectionFormula.Section));
                                    }
                                }
                                arrLog.Add(string.Format("磅桶排料{0},磅秤读数{1}", isStart ? "开始" : "结束", RealTimeValue.ScaleValue));
                                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                                break;
                            case EMaterialReading.Measuring:
                                FormulaDetailModel currentFormulaDetail = null;
                                if (currentScaleFormula != null)
                                {
                                    var currentsection = currentScaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                                    if (currentsection != null)
                                    {
                                        // MeasurementIndex counts from 1 over the details sorted
                                        // by Sequence. With 3 details and index 3, the item at
                                        // position [2] is chosen, the one with the highest
                                        // Sequence.
                                        if (currentsection.listFormulaDetails.Count >= MeasurementIndex)
                                        {
                                            currentFormulaDetail = currentsection.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];
                                            if (currentFormulaDetail != null)
                                            {
                                                // Unlike the discharge branch, nothing at all is
                                                // logged when the formula, the metering section or
                                                // the detail cannot be found.
                                                arrLog = new ArrayList();
                                                arrLog.Add(string.Format("工单号{0},批次号{1},段{2}", CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch, currentsection.Section));
                                                arrLog.Add(string.Format("磅秤计量{0},原料编号{1},设定重量{2},磅秤读数{3}", isStart ? "开始" : "结束", currentFormulaDetail.MaterialNo, currentFormulaDetail.SetValue, RealTimeValue.ScaleValue));
                                                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                                            }
                                        }

                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case EScaleReading.MiddleBarrel:
                        arrLog = new ArrayList();
                        if (currentScaleFormula != null && currentScaleFormula.listSectionFormulas != null)
                        {
                            // The middle bucket's section is the first one in either the
                            // MiddleDischarge or the MoreSectionDischargeWait state.
                            var currentSectionFormula = currentScaleFormula.listSectionFormulas.Where(sf => sf.meteringState == MeteringStateEnum.MiddleDischarge || sf.meteringState == MeteringStateEnum.MoreSectionDischargeWait).FirstOrDefault();
                            if (currentSectionFormula != null)
                            {
                                arrLog.Add(string.Format("工单号{0},批次号{1},段{2}", CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch, currentSectionFormula.Section));
                            }
                        }
                        // The attempt number comes from readParameter.DischargeTime and defaults
                        // to 1 when no parameter is given.
                        arrLog.Add(string.Format("中间桶排料{0},磅秤读数{1},第{2}次排料", isStart ? "开始" : "结束", RealTimeValue.MiddleScaleValue, readParameter == null ? 1 : readParameter.DischargeTime));
                        Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
        }
        /// <summary>
        /// 异常回复再排料
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool dischargeAffirm_DischargeContinue(object EventArgs)
        {
            // Retry after an abnormal middle reading: logs the choice and calls
            // MiddleDischargeStartRun. MiddleDischargeTime was already raised when the abnormal
            // reading was found, so the next completion logs the next attempt.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料异常,点击再一次排料");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                MiddleDischargeStartRun();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
            // Returns true whether or not the restart threw.
            return true;
        }
        /// <summary>
        /// 异常回复 跳过
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool dischargeAffirm_DischargeSkip(object EventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶排料异常,点击跳过");
                Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.Debug, this.scaleGroupParamModel.ScaleType + "ScaleReading");
                // Skip takes the same steps as a normal reading: the counter is reset to 1 and
                // completion is raised, so the next stage goes ahead even though the bucket was
                // not seen as empty.
                if (middleDischargeComplete != null)
                {
                    MiddleDischargeTime = 1;
                    arrLog = new ArrayList();
                    arrLog.Add("触发中间桶排料完成事件");
                    Common.Log.GetIns().WriteReadmeLog(arrLog, Common.Log.LogType.DataBase, scaleGroupParamModel.ScaleType);
                    middleDischargeComplete(this.scaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.System);
            }
            return true;
        }
        /// <summary>
        /// 异常回复 取消
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        private bool dischargeAffirm_DischargeCancel(object EventArgs)
        {
            // Cancel asks a Yes/No question built from two application resource strings found by
            // key. It returns true only on Yes, and does nothing else here.
            if (System.Windows.MessageBox.Show(System.Windows.Application.Current.FindResource("W003").ToString() + "?", System.Windows.Application.Current.FindResource("W006").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        //资源释放
        public void Dispose()
        {
            // All eight state flags are set to true before the five device action objects are
            // disposed.
            this.isDownload = true;
            this.isDownloadOFF = true;
            this.isDischargeFlag = true;
            this.isDownloadON = true;
            this.isMeteringFlag = true;
            this.isUpLoadOFF = true;
            this.isUpLoadON = true;
            this.isWeighingComplete = true;
            H_DischargeStart.Dispose();
            H_DownLoadFormula.Dispose();
            H_MeteringStart.Dispose();
            H_MiddleDischargeStart.Dispose();
            H_UploadWeighing.Dispose();
            // Close is marshalled to the dialog's dispatcher thread, and Invoke waits for it, so
            // the dialog is closed by the time Dispose returns.
            this.dischargeAffirm.Dispatcher.Invoke(new Action(() =>
            {
                this.dischargeAffirm.Close();
            }));
        }
    }
}
