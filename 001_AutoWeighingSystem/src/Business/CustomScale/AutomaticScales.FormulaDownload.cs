/*
 * Writes the current work order's formula for this scale to the PLC. It takes the device group
 * named by the scale's formula setting and picks the section waiting to download, or the empty
 * formula. For each device in the group it writes one column of that formula to the device's
 * address, logs it, and records the address in listFormula. It then waits about ten seconds for
 * isDownload to become true; if it does not, the whole download is run again on a background
 * worker and a timeout message follows.
 */
using AutoWeighingSystem.Business.CustomModel;
using Common;
using DeviceService.Device;
using DeviceService;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace AutoWeighingSystem.Business.CustomScale
{
    using Common = global::Common;
    public partial class AutomaticScales: UserControl,IDisposable
    {
        /// <summary>
        /// 下载配方
        /// </summary>
        private void DownloadFormula()
        {
            try
            {
                // Cleared before writing, so the wait below only ends early on a confirmation that
                // arrives after this download starts.
                isDownload = false;
                /*--如果配方设定完成----*/
                //1.根基磅秤配置参数获得分组，根据分组读取这个分组下的所有设备
                DeviceService.Device.Group group = deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.Fromula).FirstOrDefault();

                //2.然后读取当前工单下的磅秤配方，写入到相应的点位中。
                lock (listFormula)
                {
                // Cleared and refilled under its lock, so listFormula holds only the addresses
                // written in this download, each with isSetComplete false.
                listFormula.Clear();
                //当前磅秤的工单配方
                var scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == scaleGroupParamModel.ScaleType).FirstOrDefault();
                //判断如果该磅秤的工单配方存在，并当前加料配方的状态为下载配方中，则查找到状态为"发送配方"的处方，把该处方集合输出
                //如果不存在,则输出空处方
                List<FormulaDetailModel> listFormulaDetails;
                // With no formula for this scale type, or no section in DownloadFormula state,
                // listEmptyFormulaDetails is written instead, so the points are still written.
                if (scaleFormula != null)
                {
                    // Only the first section in DownloadFormula state is used.
                    var sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula).FirstOrDefault();
                    if (sectionFormula != null)
                    {
                        // Sorting by Sequence makes the n-th value of every written array belong
                        // to the same formula line across all points.
                        listFormulaDetails = sectionFormula.listFormulaDetails.OrderBy(Seq => Seq.Sequence).ToList();
                    }
                    else
                    {
                        listFormulaDetails = listEmptyFormulaDetails.OrderBy(Seq => Seq.Sequence).ToList();
                    }
                }
                else
                {
                    listFormulaDetails = listEmptyFormulaDetails.OrderBy(Seq => Seq.Sequence).ToList();
                }
                // Dispatch is on the device's Title; a device whose Title matches no case is not
                // written and gets no listFormula entry.
                foreach (DeviceService.Device.Device device in group.listDevices)
                {
                    switch (device.Title)
                    {
                        #region 落料口编号

                        case "ConduitNo":
                            // Discharge numbers pass through Convert10To16 with the argument 4;
                            // int.Parse throws on a value that is not an integer string.
                            string[] ConduitNo = listFormulaDetails.Select(scaleSet => (scaleSet.ConduitNoSort).ToString()).ToArray();
                            // The whole array goes out in one series write starting at
                            // device.IO_Address, using the service's IP, port and station number.
                            FpDownloadConduitNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, ConduitNo.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                            // A fresh ArrayList per point makes each log entry one line with
                            // scale, point, address, length, values, work order and batch.
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", ConduitNo), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;

                        #endregion 落料口编号

                        #region 设定值

                        case "SetValue":
                            // Weights are multiplied by 100 and floored before conversion, so
                            // 12.345 becomes 1234; a scaled value beyond int range makes int.Parse
                            // throw.
                            string[] SetValue = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.SetValue * 100).ToString()).ToArray();
                            FpDownloadSetValue.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, SetValue.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", SetValue), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;

                        #endregion 设定值

                        #region 高速

                        case "Speed1":
                            // Speed uses the same multiply-by-100 and floor as SetValue, with the
                            // argument 8.
                            string[] Speed1 = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.Speed * 100).ToString()).ToArray();
                            FpDownloadSpeed1.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, Speed1.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", Speed1), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;

                        #endregion 高速

                        #region 提前量

                        case "Drop":
                            // Drop uses the same scaling and argument 8 as the weight points.
                            string[] Drop = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.Drop * 100).ToString()).ToArray();
                            FpDownloadDrop.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, Drop.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", Drop), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });

                            break;

                        #endregion 提前量

                        #region 停止阈值

                        case "StopValue":
                            // StopValue uses the same scaling and argument 8 as the weight points.
                            string[] StopValue = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.StopValue * 100).ToString()).ToArray();
                            FpDownloadStopValue.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, StopValue.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", StopValue), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;

                        #endregion 停止阈值

                        #region 过检上限

                        case "OverproofUp":
                            // The upper tolerance uses the multiply-by-100 floor scaling and the
                            // argument 8, like the weight points.
                            string[] OverproofUp = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.OverproofUp * 100).ToString()).ToArray();
                            FpDownloadOverproofUp.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, OverproofUp.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", OverproofUp), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;


                            #endregion 过检上限

                        #region 过检下限

                        case "OverproofDown":
                            // The lower tolerance uses the same scaling as the upper tolerance.
                            string[] OverproofDown = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.OverproofDown * 100).ToString()).ToArray();
                            FpDownloadOverproofDown.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, OverproofDown.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 8)).ToArray());
                            arrLog = new System.Collections.ArrayList();
                            arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", OverproofDown), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                            listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            break;


                            #endregion 过检下限

                        #region 区域编号

                        case "AreaNo":
                            //如果不是螺旋秤则下发否则不下发，很巧妙的方法
                            if (!scaleGroupParamModel.IsHelix)
                            {
                                // Area numbers are sent only to scales that are not helix scales;
                                // for a helix scale this point is skipped and gets no listFormula
                                // entry.
                                string[] AreaNo = listFormulaDetails.Select(scaleSet => scaleSet.AreaNo.ToString()).ToArray();
                                FpDownloadAreaNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, AreaNo.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                                arrLog = new System.Collections.ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", AreaNo), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                                listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            }
                            break;


                            #endregion 区域编号

                        #region 斗编号

                        case "BarrelNo":
                            //如果不是螺旋秤则下发否则不下发，很巧妙的方法
                            if (!scaleGroupParamModel.IsHelix)
                            {
                                // Barrel numbers follow the same helix rule as area numbers and
                                // use the argument 4, like discharge numbers.
                                string[] BarrelNo = listFormulaDetails.Select(scaleSet => scaleSet.BarrelNo.ToString()).ToArray();
                                FpDownloadBarrelNo.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, BarrelNo.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                                arrLog = new System.Collections.ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", BarrelNo), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                                listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            }
                            break;

                        #endregion 斗编号

                        #region 螺距搅拌转速

                        case "Inch":
                            //只有螺旋秤才下发
                            if (scaleGroupParamModel.IsHelix)
                            {
                                // Inch is written only for helix scales. It is scaled by 100 like
                                // the weights but converted with the argument 4 rather than 8.
                                string[] Inch = listFormulaDetails.Select(scaleSet => Math.Floor(scaleSet.Inch * 100).ToString()).ToArray();
                                FpDownloadInch.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.WriteDWords, device.IO_Address, Inch.Select(v => Common.Function.GetIns().Convert10To16(int.Parse(v), 4)).ToArray());
                                arrLog = new System.Collections.ArrayList();
                                arrLog.Add(string.Format("磅秤:{0},配方属性:{1},点位:{2}，长度:{3},值:{4}，工单:{5},批次:{6} send", scaleGroupParamModel.ScaleType, device.Title, device.IO_Address, device.Length, string.Join(",", Inch), CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.configparam, scaleGroupParamModel.ScaleType);
                                listFormula.Add(new FormulaSetCompleteModel() { IO_Address = device.IO_Address, isSetComplete = false });
                            }
                            break;

                            #endregion 螺距搅拌转速
                    }
                }
                }
                //检测状态，如果PLC写入没有完成动作没有中断则报错
                Task t = new Task(
                      () =>
                      {
                          // 10000 / 100 gives 100 checks spaced 100 ms apart, so the wait lasts
                          // about ten seconds unless isDownload becomes true first.
                          for (int i = 0; i < 10000 / 100; i++)
                          {
                              if (isDownload)
                              {
                                  break;
                              }
                              else
                              {
                                  Thread.Sleep(100);
                              }
                          }
                      }
                        );
                // The polling runs in a separate task, and this thread waits on it.
                t.Start();
                // Wait blocks the calling thread for the whole polling period, so DownloadFormula
                // returns only after the confirmation or the timeout.
                t.Wait();
                t.Dispose();
                // On timeout the download is repeated on a BackgroundWorker. That repeat runs its
                // own wait and may start a further repeat. When it finishes, the timeout message
                // is shown whether or not the repeat was confirmed.
                if (!isDownload)
                {
                    using (BackgroundWorker bw = new BackgroundWorker())
                    {
                        bw.DoWork += (object send, DoWorkEventArgs args) =>
                        {
                            DownloadFormula();
                        };
                        bw.RunWorkerCompleted += (object send, RunWorkerCompletedEventArgs args) =>
                        {
                            MessageBox.Show("下载配方操作超时!");
                        };
                        bw.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the write phase skips the wait and the retry; every exception
                // caught here goes to the error log.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.error);
            }
        }
    }
}
