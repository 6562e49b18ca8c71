/*
 * Runs the PLC handshakes for one automatic scale and records measured weights into the current
 * work order's formula. It drives four sequences: upload OFF, metering flag and metering start,
 * discharge flag and discharge start, and the intermediate barrel check-weigh and discharge. Each
 * flag write goes through a protocol object, then blocks for up to about 10 s polling a boolean
 * that the matching write-complete callback sets under a shared lock; if no confirmation arrives,
 * a background worker reruns the whole write. Confirmation callbacks chain to the next step and
 * raise the scale's events with ScaleType. Every method catches its exceptions and writes them to
 * the error log instead of rethrowing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common;
using DeviceService.Device;
using DeviceService;
using System.Threading;
using System.Threading.Tasks;
using DeviceService.Handshake;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.Common.GroupDevice;
using System.ComponentModel;

namespace AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// AutomaticScales.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticScales : UserControl, IDisposable
    {
        /// <summary>
        /// Shared by the three write-complete callbacks, so the check-and-set of isUpLoadOFF,
        /// isMeteringFlag and isDischargeFlag is atomic and only the first confirmation of a write
        /// goes on to the next step.
        /// </summary>
        private readonly object handshakeConfirmLock = new object();

        #region 变量赋值
        /// <summary>
        /// Stores a measured weight as ActualValue on one detail of the section now in Metering
        /// state. setIndex is 1-based over the details ordered by Sequence. These ActualValue
        /// entries are later summed into the recheck record in MdrCheck_DeviceActionComplete.
        /// </summary>
        private void updateScaleActualValue(string strScaleType, int setIndex, decimal MeteringWeight)
        {
            try
            {
                // Only the first formula whose FormulaType equals the scale type is used.
                ScaleFormulaModel sfm = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == strScaleType).FirstOrDefault();

                if (sfm != null)
                {
                    // Only the first section in Metering state is updated; if none is metering,
                    // the weight is dropped and a note is logged.
                    SectionFormulaModel smf = sfm.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Metering).FirstOrDefault();

                    if (smf != null)
                    {

                        // If setIndex is larger than the detail count, nothing is written or
                        // logged. If setIndex is 0, the check passes, index -1 throws, and the
                        // catch logs it.
                        if (smf.listFormulaDetails.Count >= setIndex)
                        {

                            // Example: details with Sequence 5, 3, 9 are sorted to 3, 5, 9, so
                            // setIndex 2 selects the detail with Sequence 5.
                            smf.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[setIndex - 1].ActualValue = MeteringWeight;

                            // arrLog is a field shared by every method here; each log step
                            // replaces it with a fresh list before writing.
                            arrLog = new ArrayList();
                            // Sorts again the same way, so the logged ConduitNo belongs to the
                            // detail that was just updated.
                            arrLog.Add(strScaleType + "称量记录  " + smf.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[setIndex - 1].ConduitNo + " " + MeteringWeight.ToString());
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.实际数据,scaleGroupParamModel.ScaleType);
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("段配方为空,程序逻辑有问题");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);
                    }
                }
                else
                {
                    // No matching scale formula means the weight is discarded; this is only
                    // written to the usage log.
                    arrLog = new ArrayList();
                    arrLog.Add("磅秤配方为空,程序逻辑有问题");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);
                }


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
            
        }
        #endregion

        #region 数据上传交握
        /// <summary>
        /// Starts the upload handshake by asking H_UploadWeighing for its request-OFF step. When
        /// H_UploadWeighing is null, only the log line is written and the sequence stops here.
        /// </summary>
        private void UploadWeighingRequest()
        {

            try
            {
                   
                arrLog = new ArrayList();
                arrLog.Add("获取数据上传Requst OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);
                #region 交握写入Requst OFF
                if (H_UploadWeighing != null)
                {
                    H_UploadWeighing.GetRequestOFF();
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        //获取数据上传Requst Off 成功执行
        private void UploadWeighing_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                // Continues the upload sequence after the request-OFF step finishes, by writing
                // the OFF values.
                arrLog = new ArrayList();
                arrLog.Add("获取数据上传Requst OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("开始写入数据上传交握 OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                #region 写入数据上传交握OFF值
                // UpLoadOFF blocks this callback's thread for up to about 10 s while it waits for
                // the write confirmation.
                UpLoadOFF();
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        //写入数据上传交握OFF值
        private void UpLoadOFF()
        {
            // Writes two "0" values with the 设置PC位 command to the "Receive" device of the
            // UploadWeighings group. It then waits for FpUpLoadOFF_WriteSeriesDataComplete to set
            // isUpLoadOFF, and keeps retrying until that happens.
            try
            {
                // Cleared before the write so the wait below sees only a new confirmation;
                // clearing also re-arms the callback, which ignores calls while the flag is
                // already true.
                isUpLoadOFF = false;
                #region 根据PLC配置，查询Device
                // If no group or device matches, FirstOrDefault yields null, the chained access
                // throws, and the catch logs it; nothing is written and no retry is scheduled.
                Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.UploadWeighings).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                #endregion

                ((FatekProtocolYH)FpUpLoadOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, DeviceService.CommandCode.设置PC位, device.IO_Address, new string[] { "0", "0" });

                // Polls every 100 ms while iTimeOut * 100 < 10000, so at most 100 checks, about 10
                // s, and returns as soon as the flag is set.
                Task task = new Task(() =>
                {
                    int iTimeOut = 0;


                    while (iTimeOut * 100 < 10000)
                    {
                        if (isUpLoadOFF)
                        {
                            #region 写Off成功
                            return;

                            #endregion
                        }
                        Thread.Sleep(100);
                        iTimeOut++;
                    }
                }

                );
                using (task)
                {
                    // Start followed by Wait blocks the calling thread until the confirmation
                    // arrives or the timeout expires.
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

               

                // On timeout, the write is retried on a background thread and this call returns
                // without waiting. Each retry repeats the write and the 10 s wait, so retries
                // continue until a confirmation arrives.
                if (!isUpLoadOFF)
                {

                    RunWorkerCompletedEventHandler onCompleted = null;

                    using (BackgroundWorker runFill = new BackgroundWorker())
                    {

                        runFill.DoWork += new DoWorkEventHandler(
                        (object send, DoWorkEventArgs args) =>
                        {
                            // The flag is checked again because a late confirmation may land
                            // between the timeout and the moment the worker runs.
                            if (!isUpLoadOFF) UpLoadOFF();
                        }

                        );

                        // The completion handler is empty, so no retry result is reported back to
                        // the caller.
                        runFill.RunWorkerCompleted += onCompleted = (sender, e) =>
                        {
                        };


                        // Kick off the asynchronous call. 
                        runFill.RunWorkerAsync();
                    }




                }
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
            
        }
        // 写入数据上传交握 OFF 成功
        private void FpUpLoadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Check-and-set under the lock: a second confirmation for the same write returns
                // here, so meteringComplete is raised once per armed write.
                lock (handshakeConfirmLock)
                {
                    if (isUpLoadOFF) return;
                    isUpLoadOFF = true;
                }
                arrLog = new ArrayList();

                foreach (string keyName in pointValue.Keys)
                {
                    // Logs every returned point, with its value passed through Convert16To10.
                    arrLog.Add(scaleGroupParamModel.ScaleType + "数据上传  " + keyName + "  OFF 返回值   " + Function.GetIns().Convert16To10(pointValue[keyName]));
                }

                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("开始写入数据上传交握 OFF 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                #region 触发计量完成事件
                if (meteringComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发计量完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                    // Last step of the upload sequence: listeners learn that metering for this
                    // scale is finished.
                    meteringComplete.Invoke(scaleGroupParamModel.ScaleType);
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }
        #endregion

        #region 计量启动交握
        /// <summary>
        /// 写入计量旗标
        /// </summary>
        /// <param name="strValue">1：表示计量启动，0：表示计量结束</param>
        public void MeteringFlag(string strValue)
        {
            // Follows the same write, wait and retry pattern as UpLoadOFF. Here strValue is
            // written with 写入连续寄存器 to the "MeteringFlag" device of the FunctionFlag group, and
            // confirmation comes through isMeteringFlag.
            try
            {
                
                    isMeteringFlag = false;
                    #region 根据PLC配置，查询Device
                    // The FunctionFlag group also holds the "DischargeFlag" device used by
                    // DischargeFlag.
                    Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.FunctionFlag).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "MeteringFlag").FirstOrDefault();
                    #endregion

                    ((FatekProtocolYH)FpMeteringFlag).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, DeviceService.CommandCode.写入连续寄存器, device.IO_Address, new string[] { strValue });

                    Task task = new Task(() =>
                      {
                          int iTimeOut = 0;


                          // Same timing as the upload wait: up to 100 polls of 100 ms.
                          while (iTimeOut * 100 < 10000)
                          {
                              if (isMeteringFlag)
                              {
                                  #region 写Off成功
                                  return;

                                  #endregion
                              }
                              Thread.Sleep(100);
                              iTimeOut++;
                          }
                      }

                      );

                    using (task)
                    {
                        task.Start();
                        task.Wait();
                        task.Dispose();
                    }                  

                    // Not confirmed within about 10 s: the write is retried in the background and
                    // this call returns.
                    if (!isMeteringFlag)
                    {

                        RunWorkerCompletedEventHandler onCompleted = null;

                        using (BackgroundWorker runFill = new BackgroundWorker())
                        {

                            runFill.DoWork += new DoWorkEventHandler(
                            (object send, DoWorkEventArgs args) =>
                            {
                                // The retry sends the same strValue, so a retried end flag stays
                                // "0".
                                if (!isMeteringFlag) MeteringFlag(strValue);
                            }

                            );

                            runFill.RunWorkerCompleted += onCompleted = (sender, e) =>
                            {
                            };


                            // Kick off the asynchronous call. 
                            runFill.RunWorkerAsync();
                        }




                    }   
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
    }
        //计量旗标写入成功
        private void FpMeteringFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Only the first confirmation per armed write passes; duplicates return without
                // starting the metering handshake again.
                lock (handshakeConfirmLock)
                {
                    if (isMeteringFlag) return;
                    isMeteringFlag = true;
                }

                arrLog = new ArrayList();
                arrLog.Add("计量旗标写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("执行计量启动交握");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                #region 执行计量启动交握
                // Runs for any confirmed write, whether strValue was "1" or "0".
                MeteringStartRun();
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        

        //执行计量启动交握
        private void MeteringStartRun()
        {
            // Starts the H_MeteringStart handshake and raises meteringStart. When H_MeteringStart
            // is null, neither happens and nothing is logged.
            try
            {
                #region 执行计量启动交握
                if (H_MeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("开始计量启动交握");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                    #region 执行计量启动交握
                    H_MeteringStart.DeviceAction();
                    #endregion
                    #region 触发计量启动事件
                    if (meteringStart != null)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("触发计量启动事件");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                        // Raised as soon as DeviceAction returns, not when
                        // H_MeteringStart_DeviceActionComplete runs; that handler only writes a
                        // log line.
                        meteringStart.Invoke(scaleGroupParamModel.ScaleType);
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        //计量启动交握完成
        private void H_MeteringStart_DeviceActionComplete(object ActionEventArgs)
        {
            // Only logs; no state changes and no event is raised when the metering start handshake
            // completes.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add(" 计量讯号已启动交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }
        #endregion

        #region 排料启动交握
        /// <summary>
        /// 写入排料旗标
        /// </summary>
        /// <param name="strValue">1：表示排料启动，0：表示排料结束</param>
        public void DischargeFlag(string strValue)
        {
            // Follows the same write, wait and retry pattern as MeteringFlag, using the
            // "DischargeFlag" device and the isDischargeFlag flag.
            try
            {
                isDischargeFlag = false;
                #region 根据PLC配置，查询Device
                Device device = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.FunctionFlag).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "DischargeFlag").FirstOrDefault();
                #endregion

                ((FatekProtocolYH)FpDischargeFlag).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, DeviceService.CommandCode.写入连续寄存器, device.IO_Address, new string[] { strValue });

                Task task = new Task(() =>
                {
                    int iTimeOut = 0;


                    // Up to 100 polls of 100 ms, about 10 s, before a retry is scheduled.
                    while (iTimeOut * 100 < 10000)
                    {
                        if (isDischargeFlag)
                        {
                            #region 写Off成功
                            return;

                            #endregion
                        }
                        Thread.Sleep(100);
                        iTimeOut++;
                    }
                }

                );
                using (task)
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }

               

                if (!isDischargeFlag)
                {
                    RunWorkerCompletedEventHandler onCompleted = null;

                    using (BackgroundWorker runFill = new BackgroundWorker())
                    {

                        runFill.DoWork += new DoWorkEventHandler(
                        (object send, DoWorkEventArgs args) =>
                        {
                            // The retry repeats the write with the same strValue.
                            if (!isDischargeFlag) DischargeFlag(strValue);
                        }

                        );

                        runFill.RunWorkerCompleted += onCompleted = (sender, e) =>
                        {
                        };


                        // Kick off the asynchronous call. 
                        runFill.RunWorkerAsync();
                    }




                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        //排料旗标写入成功
        private void FpDischargeFlag_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (handshakeConfirmLock)
                {
                    // Duplicate confirmations stop here, so dischargeFlagWriteComplete fires once
                    // per armed write.
                    if (isDischargeFlag) return;
                    isDischargeFlag = true;
                }

                arrLog = new ArrayList();
                arrLog.Add("排料旗标写入成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                #region 执行排料旗标写入完成
                if (dischargeFlagWriteComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("执行排料旗标写入完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                    // Unlike the metering flag, this confirmation does not start the discharge
                    // handshake itself; DischargeStartRun is called separately.
                    dischargeFlagWriteComplete.Invoke(scaleGroupParamModel.ScaleType);
                } 
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        //执行排料启动交握
        public void DischargeStartRun()
        {
            // Asks dischargeStart whether discharge may begin; only on true does it mark the scale
            // as discharging and start the H_DischargeStart handshake.
            try
            {
                if (H_DischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("开始排料启动交握");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                    // The initial true is always replaced by the dischargeStart result before it
                    // is tested.
                    bool isErrStart = true;

                    if (H_DischargeStart != null)
                    {
                        #region 排料启动交握联动测试OFF
                        // dischargeStart is called without a null check; a missing handler throws into the
                        // catch and discharge never starts. A false result also skips the
                        // handshake.
                        isErrStart = dischargeStart.Invoke(scaleGroupParamModel.ScaleType);

                        if (isErrStart)
                        {
                            // The discharging state is set before DeviceAction so it already holds
                            // while the handshake runs; H_DischargeStart_DeviceActionComplete
                            // clears it.
                            TheScaleReading(EScaleReading.MeasuringPounds,EMaterialReading.Discharging, true);
                            H_DischargeStart.DeviceAction();
                        }

                        #endregion
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        //排料启动交握成功执行
        private void H_DischargeStart_DeviceActionComplete(object ActionEventArgs)
        {
            // Runs when the discharge start handshake completes; it clears the discharging state
            // and raises dischargeComplete.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("开始排料启动交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                #region 触发排料交握完成事件
                if (dischargeComplete != null)
                {

                    // The discharging state is cleared only when dischargeComplete is set; otherwise it remains
                    // marked as discharging.
                    TheScaleReading(EScaleReading.MeasuringPounds, EMaterialReading.Discharging, false);

                    arrLog = new ArrayList();
                    arrLog.Add("触发排料交握完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                    // Raised after the discharging state has been cleared, so listeners see the
                    // scale as no longer discharging.
                    dischargeComplete.Invoke(scaleGroupParamModel.ScaleType);
                } 
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }
        #endregion

        #region 中间桶检重交握
        public void CheckWeighing()
        {
            // Raises middleCheckStart, then has MdrCheck call Dispose and then GetMoreDeviceValue.
            // When MdrCheck is null, only the event is raised.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("中间桶检重");
                Log.GetIns().WriteReadmeLog(arrLog,
                                        Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                #region 触发检重记录事件
                if (middleCheckStart != null)
                {
                    middleCheckStart.Invoke(scaleGroupParamModel.ScaleType);
                } 
                #endregion

                #region 执行检重交握
                if (MdrCheck != null)
                {
                    MdrCheck.Dispose();
                    MdrCheck.GetMoreDeviceValue();
                } 
                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }

        private void MdrCheck_DeviceActionComplete(List<MoreDeviceValue> moreDeviceValue)
        {
            // Reads the barrel values, moves the section in MiddleChecking state to
            // MiddleDischarge, and raises middleCheckWeighingRecord and then middleCheckComplete.
            try
            {
                Group group = deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.MiddleCheck).FirstOrDefault();

                decimal ID_MiddleValue = 0; // 实际读数
                decimal ID_ToleranceValue = 0; // 应排数

                // Values are matched by Title; if a title appears more than once, the last one
                // wins.
                foreach (MoreDeviceValue mdv in moreDeviceValue)
                {
                    switch (mdv.Title)
                    {
                        case "MiddleValue":
                            // A missing or empty value counts as 0. A non-numeric first value
                            // makes decimal.Parse throw, so the section state is not changed and
                            // neither event is raised.
                            ID_MiddleValue = mdv.Value != null && mdv.Value.Count() != 0 ? decimal.Parse(mdv.Value[0]) : 0;
                            break;
                        case "ToleranceValue":
                            ID_ToleranceValue = mdv.Value != null && mdv.Value.Count() != 0 ? decimal.Parse(mdv.Value[0]) : 0;
                            break;
                        default:
                            break;
                    }

                }

                ScaleFormulaModel sfm = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParamModel.ScaleType).FirstOrDefault();

                if (sfm != null)
                {
                    // Only a section still in MiddleChecking state is handled; if none is found,
                    // no state change or event happens, but "OK" is still logged.
                    SectionFormulaModel smf = sfm.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleChecking).FirstOrDefault();

                    if (smf != null)
                    {
                        #region 修改计量状态为中间桶排料状态
                        arrLog = new ArrayList();
                        arrLog.Add("修改计量状态为中间桶排料状态");
                        Log.GetIns().WriteReadmeLog(arrLog,
                                                Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                        // The state is changed before the events are raised, so handlers already
                        // see MiddleDischarge.
                        smf.meteringState = MeteringStateEnum.MiddleDischarge;
                        #endregion

                        #region 触发复秤记录保存
                        arrLog = new ArrayList();
                        arrLog.Add("触发复秤记录保存");
                        Log.GetIns().WriteReadmeLog(arrLog,
                                                Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                        // ScaleNo comes from int.Parse(ScaleType); a non-numeric type throws after
                        // the state change, so middleCheckComplete is not raised. Example:
                        // SetValue 10 and 5 give SettingValue 15; ActualValue 10.1 and 4.9 give
                        // WeighingValue 15.0; RecheckingValue is the MiddleValue read.
                        if (middleCheckWeighingRecord != null)
                        {
                            middleCheckWeighingRecord.Invoke(scaleGroupParamModel.ScaleType,
                                new AutoScale.Model.AWS.WeighingRecheckRecordModel()
                                {
                                    WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                                    Batch = CurrentWorkOrder.CurrentBatch,
                                    ScaleNo = int.Parse(scaleGroupParamModel.ScaleType),
                                    StepNo = smf.Section,
                                    SettingValue = smf.listFormulaDetails.Sum(w => w.SetValue),
                                    WeighingValue = smf.listFormulaDetails.Sum(w => w.ActualValue),
                                    RecheckingValue = ID_MiddleValue
                                });
                        }

                        #endregion

                        #region 触发中间桶较秤完成事件

                        arrLog = new ArrayList();
                        arrLog.Add("触发中间桶较秤完成事件");
                        Log.GetIns().WriteReadmeLog(arrLog,
                                                Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

                        if (middleCheckComplete != null)
                        {
                            // Raised last, after the recheck record event.
                            middleCheckComplete.Invoke(scaleGroupParamModel.ScaleType);
                        }

                        #endregion
                    }
                    else
                    {

                    }
                }
                else
                {

                }

                // Written whether or not a matching formula or section was found.
                arrLog = new ArrayList();
                arrLog.Add("中间桶检重OK");
                Log.GetIns().WriteReadmeLog(arrLog,
                                        Log.LogType.使用说明, scaleGroupParamModel.ScaleType);

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }
        #endregion

        #region 中间桶排料交换
        public void MiddleDischargeStartRun()
        {
            // Marks the middle barrel as discharging, passing MiddleDischargeTime, then starts the
            // H_MiddleDischargeStart handshake. When H_MiddleDischargeStart is null, nothing
            // happens.
            try
            {
                if (H_MiddleDischargeStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("中间桶排料启动");
                    Log.GetIns().WriteReadmeLog(arrLog,
                                            Log.LogType.使用说明, scaleGroupParamModel.ScaleType);
                    TheScaleReading(EScaleReading.MiddleBarrel,EMaterialReading.Discharging, true,new ReadingParameter { DischargeTime = MiddleDischargeTime});                  


                    // middleDischargeStart is raised only when MiddleDischargeTime equals 1; calls
                    // with any other value skip the event but still run the handshake.
                    if (middleDischargeStart!= null && MiddleDischargeTime == 1)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("触发中间桶排料开始事件");
                        Log.GetIns().WriteReadmeLog(arrLog,
                                                Log.LogType.使用说明, scaleGroupParamModel.ScaleType);
                        middleDischargeStart.Invoke(scaleGroupParamModel.ScaleType);
                    }

                    // Runs after the state update and the optional event, so listeners are
                    // notified before the device action starts.
                    H_MiddleDischargeStart.DeviceAction();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.错误日志);
            }
        }
        #endregion
    }
}
