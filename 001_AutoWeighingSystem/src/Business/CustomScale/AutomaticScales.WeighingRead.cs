/*
 * Handles one completed series read of device points for this scale. Each call marks one pending
 * entry in listUpload as weighed, copies speed-time readings into the formula details of the
 * section being metered, and passes conduit-position readings to updateScaleActualValue. Readings
 * are matched to devices by comparing each key of the incoming dictionary with Device.IO_Address,
 * inside two device groups looked up by name from scaleGroupParamModel. Only when no entry in
 * listUpload is left unweighed does the handler set isWeighingComplete, switch the metering
 * section to the discharge state and call UploadWeighingRequest. Otherwise it returns after the
 * updates.
 */
using AutoWeighingSystem.Business.CustomModel;
using Common;
using DeviceService.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;

namespace AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// AutomaticScales.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticScales : UserControl, IDisposable
    {
        /// <summary>
        /// pointValue maps an IO address to the raw reading for that point. Each call marks only
        /// one listUpload entry, so the handler must run once per entry before the completion
        /// branch at the end is reached. With three entries, the first two calls stop at the early
        /// return and the third triggers the switch to discharge.
        /// </summary>
        private void FpUpLoad_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            // Any exception that no inner catch swallows ends the handler and is written to the
            // error log at the bottom. State already changed by then, such as the ISWeighing flag,
            // stays changed.
            try
            {
                //确定没有开启等检查配方是否装罐完毕
                WeighingModel model = listUpload.Where(iw => iw.ISWeighing == false).FirstOrDefault();

                // FirstOrDefault yields null when every entry is already weighed or the list is
                // empty. In that case nothing is marked, and the completion check further down
                // succeeds on this same call.
                if (model != null)
                {
                    model.ISWeighing = true;
                }

                // The group named by SpeedItems holds the speed-time points. The block below runs
                // only when at least one of its devices is titled "01" through "24", the titles
                // the switch handles.
                Group groupSpeeditem = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.SpeedItems).FirstOrDefault();
                //如果小于1说明没有写李氏
                if (groupSpeeditem.listDevices.Where(item => item.Title == "01" || item.Title == "02"
                || item.Title == "03" || item.Title == "04" || item.Title == "05"
                || item.Title == "06" || item.Title == "07" || item.Title == "08"
                || item.Title == "09" || item.Title == "10" || item.Title == "11"
                || item.Title == "12" || item.Title == "13" || item.Title == "14"
                || item.Title == "15" || item.Title == "16" || item.Title == "17"
                || item.Title == "18" || item.Title == "19" || item.Title == "20"
                || item.Title == "21" || item.Title == "22" || item.Title == "23" || item.Title == "24").Count() > 0)
                {
                    try
                    {
                        // Every read address is compared with every device in the group. The break
                        // after a match stops at the first device with that address, so a
                        // duplicated address in the group is used only once.
                        foreach (var read in pointValue.Keys)
                        {
                            string pointAdress = read;
                            foreach (Device device in groupSpeeditem.listDevices)
                            {
                                if (pointAdress == device.IO_Address)
                                {
                                    try
                                    {
                                        //按照 下料口名称 给不同的下料口写入不同的高低速点
                                        var model1 = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParamModel.ScaleType).FirstOrDefault();
                                        // The target is the first scale formula whose FormulaType
                                        // equals this scale's ScaleType. Inside it, the values go
                                        // to the first section still in the Metering state.
                                        if (model1 != null)
                                        {
                                            var model2 = model1.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                                            if (model2 != null)
                                            {
                                                // A non-numeric title makes int.Parse throw, and the
                                                // inner catch then drops that reading without any
                                                // log entry.
                                                var index = int.Parse(device.Title);
                                                // Titles map to a one-based position in the detail
                                                // list. Titles 01 to 12 give positions 1 to 12
                                                // directly, and titles 13 to 24 subtract 12, so
                                                // title "15" becomes position 3.
                                                if (index > 12)
                                                {
                                                    index -= 12;
                                                }
                                                if (index > model2.listFormulaDetails.Count)
                                                {
                                                    // A position past the end of the detail list skips
                                                    // this reading. The break leaves the device loop, so
                                                    // processing continues with the next read address.
                                                    // With four details, title "17" (position 5) is
                                                    // ignored.
                                                    break;
                                                }

                                                // The details are re-sorted by Sequence for every
                                                // access, so position index - 1 counts in Sequence
                                                // order, not list order. Titles 01 to 12 write
                                                // HighSpeedTime and titles 13 to 24 write
                                                // LowSpeedTime, so titles "03" and "15" both target
                                                // the third detail by Sequence.
                                                switch (device.Title)
                                                {
                                                    case "01":
                                                        // The reading goes through Convert16To10, then
                                                        // ToString and int.Parse to fit the int property. A
                                                        // result outside the int range makes int.Parse
                                                        // throw, and the inner catch swallows it.
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "02":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "03":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "04":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "05":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "06":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "07":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "08":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "09":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "10":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "11":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "12":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].HighSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "13":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "14":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "15":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "16":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "17":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "18":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "19":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "20":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "21":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "22":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "23":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    case "24":
                                                        model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].LowSpeedTime = int.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString());
                                                        break;
                                                    default:
                                                        break;
                                                }
                                                // The log records the conduit number of the detail
                                                // at this position together with the converted
                                                // reading. It is also written when a title fell to
                                                // the default case, as long as its position was
                                                // within the detail list.
                                                arrLog = new ArrayList();
                                                arrLog.Add(scaleGroupParamModel.ScaleType + "高低速记录  " + model2.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[index - 1].ConduitNo + " " + Function.GetIns().Convert16To10(pointValue[pointAdress]));
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.FpRobotActionLog, scaleGroupParamModel.ScaleType);
                                            }
                                            else
                                            {
                                                // The scale formula exists but has no section in the
                                                // Metering state, so the reading is dropped and only
                                                // an application-log entry is made.
                                                arrLog = new ArrayList();
                                                arrLog.Add("获取高低速，段配方为空,程序逻辑有问题");
                                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ApplicationLog, scaleGroupParamModel.ScaleType);

                                            }
                                        }
                                        else
                                        {
                                            // No scale formula matches ScaleType, so the reading
                                            // is dropped and only an application-log entry records
                                            // it.
                                            arrLog = new ArrayList();
                                            arrLog.Add("获取高低速，磅秤配方为空,程序逻辑有问题");
                                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ApplicationLog, scaleGroupParamModel.ScaleType);

                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // Scanning of devices stops once the address has matched,
                                    // whether the update succeeded or was swallowed by the catch
                                    // above.
                                    break;


                                }

                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures outside the per-reading try are logged here. Execution then
                        // still moves on to the conduit group below.
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
                    }
                }
                // The group named by ConduitNo carries the current weighing position. Its block
                // runs only when a device titled "01" through "10" exists, but any device in the
                // group whose address matches is then processed.
                Group groupConduitNo = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.ConduitNo).FirstOrDefault();

                //如果小于1说明没有写李氏
                if (groupConduitNo.listDevices.Where(item => item.Title == "01" || item.Title == "02"
                || item.Title == "03" || item.Title == "04" || item.Title == "05"
                || item.Title == "06" || item.Title == "07" || item.Title == "08"
                || item.Title == "09" || item.Title == "10").Count() > 0)
                {

                    try
                    {
                        foreach (var read in pointValue.Keys)
                        {
                            string pointAdress = read;
                            foreach (Device device in groupConduitNo.listDevices)
                            {
                                if (pointAdress == device.IO_Address)
                                {
                                    //更新该磅秤当前称量位置
                                    try
                                    {
                                        // The converted reading is divided by 100 and passed on
                                        // only when the result is positive. A raw value converting
                                        // to 1234 reports 12.34, while zero or negative readings
                                        // are skipped.
                                        if (decimal.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString()) / 100 > 0)
                                        {
                                            // The device title is passed as an int together with
                                            // ScaleType, so "04" becomes 4. A non-numeric title
                                            // throws, and the empty catch drops that reading.
                                            updateScaleActualValue(scaleGroupParamModel.ScaleType, int.Parse(device.Title), decimal.Parse((Function.GetIns().Convert16To10(pointValue[pointAdress])).ToString()) / 100);
                                        }

                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // As in the speed loop, only the first device with a matching
                                    // address is used for each read address.
                                    break;

                                }

                            }


                        }

                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
                    }

                }


                // The completion check runs after the updates, so the final call still stores its
                // readings before the section changes state.
                if (listUpload.Where(iw => !iw.ISWeighing).Count() == 0)
                {
                    isWeighingComplete = true;
                }
                else
                {
                    // Any entry still unweighed ends the handler here. isWeighingComplete is left
                    // as it was, and no upload request is made.
                    return;
                }
                // This start message is logged only once every entry in listUpload has been marked
                // as weighed.
                arrLog = new ArrayList();
                arrLog.Add("PC 开始获取称量数据 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ApplicationLog, scaleGroupParamModel.ScaleType);
                //如果所有盘都计量完毕 就修改段状态为出料阶段.
                var modelScaleFormula1 = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParamModel.ScaleType).FirstOrDefault();
                if (modelScaleFormula1 != null)
                {
                    // This picks the same section that received the speed times: the first one in
                    // the Metering state for this ScaleType. Once it is set to Discharge, later
                    // calls of this handler no longer select it.
                    var model2 = modelScaleFormula1.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();
                    if (model2 != null)
                    {
                        model2.meteringState = MeteringStateEnum.Discharge;
                        arrLog = new ArrayList();
                        arrLog.Add("PC 修改段计量状态为排料状态");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ApplicationLog, scaleGroupParamModel.ScaleType);
                    }
                    else
                    {
                        // Every entry is weighed, but no section is in the Metering state, so the
                        // state change is skipped and only the log entry is written.
                        arrLog = new ArrayList();
                        arrLog.Add("段配方为空,程序逻辑有问题");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ApplicationLog, scaleGroupParamModel.ScaleType);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("磅秤配方为空,程序逻辑有问题");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ApplicationLog, scaleGroupParamModel.ScaleType);
                }

                // The upload request is made even when no section could be switched, because the
                // branches above only log and do not return.
                UploadWeighingRequest();

            }
            catch (Exception ex)
            {
                // Any other exception, including one from UploadWeighingRequest, is logged here
                // instead of leaving the event handler. Changes already made to ISWeighing,
                // isWeighingComplete and the section state are not rolled back.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);

            }

        }
    }

}
