/*
 * Runs the PC side of a Fatek PLC handshake for one scale group, covering formula download
 * completion, clearing the download handshake, and the weighing upload that follows. When a
 * formula write completes, its entry in listFormula is marked. Once every entry is marked, the
 * scale type's section formula moves from DownloadFormula to Metering and H_DownLoadFormula is
 * asked to turn the request off, and its completion leads to DownloadOFF writing 0,0. A weighing
 * request leads to UpLoadON writing 1,1, and its completion starts GetWeighing, which reads the
 * weighing and speed registers. Each write or read method clears a flag, sends the command, blocks
 * for up to about ten seconds until a completion handler sets that flag, and otherwise runs itself
 * again on a BackgroundWorker. Every method replaces the shared arrLog field before logging, so
 * messages from overlapping callbacks can mix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.CustomModel;
using DeviceService.Handshake;
using System.Data;
using AutoWeighingSystem.Business.PropertyUI;
using System.Windows.Threading;
using System.ComponentModel;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// AutomaticScales.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticScales : UserControl
    {
        /// <summary>
        /// FpDownload 下载配方
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownload_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {

                // A new list is built for each batch of log lines, because arrLog is a field that
                // the other handlers here also replace.
                arrLog = new ArrayList();
                foreach (var key in pointValue.Keys)
                {
                    // One log line is written per address that was written, for example
                    // "<ScaleType> 下载配方  D100 5" for the pair D100/5.
                    arrLog.Add(scaleGroupParamModel.ScaleType + " 下载配方  " + key + " " + pointValue[key]);

                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);


                bool allSet;
                // The lock keeps marking an entry and checking whether all entries are set as one
                // step, so completion callbacks that arrive together cannot both miss or both skip
                // the final state.
                lock (listFormula)
                {
                // Only the first key of pointValue is matched against IO_Address. If a callback
                // carries several addresses, only the entry for the first enumerated key is
                // marked. If no entry matches, nothing is marked and allSet depends only on the
                // earlier callbacks.
                var isc = listFormula.Where(p => p.IO_Address == pointValue.Keys.FirstOrDefault()).FirstOrDefault();
                if (isc != null)
                {
                    isc.isSetComplete = true;
                }


                // allSet is true when no entry is still unset. For example, with three formula
                // entries and two marked it is false, and the callback for the third makes it
                // true. An empty listFormula also gives true.
                allSet = listFormula.Where(p => !p.isSetComplete).Count() == 0;
                }
                // Any callback that finds every entry set runs this branch. A repeated callback
                // for an address that is already set therefore runs the state change and the
                // request-off step again.
                if (allSet)
                {
                    isDownload = true;

                    //配方设置完了成，修改详细资料对应状态
                    try
                    {
                        // Only the first scale formula of the current work order whose FormulaType
                        // equals this group's ScaleType is used.
                        var scaleFormula =
                            CurrentWorkOrder.listScaleFormulas
                            .Where(ft => ft.FormulaType == scaleGroupParamModel.ScaleType)
                            .FirstOrDefault();

                        if (scaleFormula != null)
                        {

                            // The first section still in DownloadFormula is taken as the section
                            // that was just downloaded, and moving it to Metering takes it out of
                            // this search the next time.
                            var sectionFormula =
                            scaleFormula.listSectionFormulas
                            .Where(sms => sms.meteringState == MeteringStateEnum.DownloadFormula)
                            .FirstOrDefault();

                            if (sectionFormula != null)
                            {
                                sectionFormula.meteringState = MeteringStateEnum.Metering;
                                arrLog = new ArrayList();
                                arrLog.Add("PC 写入配方详细资料成功,修改段配方状态");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);
                            }
                            else
                            {
                                // A missing section or scale formula is only logged. The success
                                // message below and the request-off call still follow.
                                arrLog = new ArrayList();
                                arrLog.Add("段配方为空，当前逻辑有问题");
                                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("磅秤配方为空，当前逻辑有问题");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                        }

                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入配方详细资料成功");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                        //通信 FLAG OFF
                        DownLoadFormulaRequest();

                    }
                    catch (Exception ex)
                    {
                        // Failures while updating the work order are logged here, so they do not
                        // reach the outer catch, and the download log above is already written by
                        // then.
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
                    }


                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }


        }


        /// <summary>
        /// 获取PLC 配方下载请求 Request讯号 OFF
        /// </summary>
        private void DownLoadFormulaRequest()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载请求 Request讯号 OFF ");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);
                // When H_DownLoadFormula is null, only the log line is written.
                // DownLoadFormula_RequestActionComplete is then never reached, so the 0,0
                // handshake write does not happen.
                if (H_DownLoadFormula != null)
                {
                    H_DownLoadFormula.GetRequestOFF();

                }

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        /// <summary>
        /// DownLoadFormula_RequestActionComplete 获取到PLC 配方下载请求 Request讯号 OFF
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void DownLoadFormula_RequestActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载请求 Request讯号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 OFF");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);
                // DownloadOFF blocks this callback's thread for up to about ten seconds while it
                // waits for the write confirmation.
                DownloadOFF();

            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }


        /// <summary>
        /// 写入配方交握 OFF 讯号 0 0
        /// </summary>
        private void DownloadOFF()
        {

            try
            {
                // The flag is cleared before the write so that a true value left from an earlier
                // cycle cannot end the wait below at once.
                isDownloadOFF = false;
                // This looks up the group named by DownLoadFormula and its device titled
                // "Receive", then writes two "0" values starting at that device's address. A
                // missing group or device throws NullReferenceException, which the catch below
                // logs, so no write and no retry take place.
                var deviceModel =
                     deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.DownLoadFormula).ToList()
                       .FirstOrDefault()
                    .listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpDownloadOFF).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, DeviceService.CommandCode.FatekWriteSeries, deviceModel.IO_Address, new string[] {"0","0" });





                // The loop runs with i from 0 to 99 and sleeps 100 ms each time, so the wait lasts
                // at most about 10 s. It returns at the first check after
                // FpDownloadOFF_WriteSeriesDataComplete sets isDownloadOFF.
                var task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isDownloadOFF)
                            return;
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start();
                    // Wait blocks the calling thread until the polling task ends, so the flag
                    // check below always sees the final result of the wait.
                    task.Wait();
                    task.Dispose();
                }
                finally
                {
                    // The finally block disposes the task even when Start or Wait throws.
                    if (task != null)
                        ((IDisposable)task).Dispose();
                }

                // If there is still no confirmation after the wait, DownloadOFF is called again on
                // a BackgroundWorker, which repeats the write and the 10 s wait. Retries continue
                // until the flag is set or a lookup throws.
                if (!isDownloadOFF)
                {
                    // The completion handler attached below is empty, so nothing runs after a
                    // retry finishes.
                    RunWorkerCompletedEventHandler macTask = null;

                    using (BackgroundWorker MyBackgroundWorker = new BackgroundWorker())
                    {
                        MyBackgroundWorker.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            DownloadOFF();
                        });
                        MyBackgroundWorker.RunWorkerCompleted += macTask = (send, args) =>
                        {

                        };

                        // RunWorkerAsync returns at once, so this call ends while the retry runs
                        // on another thread.
                        MyBackgroundWorker.RunWorkerAsync();

                    }

                }
                else
                    return;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }

        }


        /// <summary>
        /// FpDownloadOFF 获取回来的OFF讯号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpDownloadOFF_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting this flag ends the polling loop in DownloadOFF, and a retry that is
                // already waiting also sees it.
                isDownloadOFF = true;
                arrLog = new ArrayList();
                foreach (var key in pointValue.Keys)
                {
                    // Each returned address is logged together with its value passed through
                    // Convert16To10.
                    arrLog.Add(
                        scaleGroupParamModel.ScaleType + " PC 启动写入配方 交握信号 OFF   " 
                        +
                        key 
                        + 
                        "  OFF 返回值   " 
                        + 
                        global::Common.Function.GetIns().Convert16To10(pointValue[key]));

                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 启动写入配方 交握信号 OFF 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);


            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }




        /// <summary>
        /// UploadWeighing_DeviceActionComplete 接收到PLC 获取称量
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void UploadWeighing_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC接收到PLC 获取称量请求");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 写入称量数据 交握信号 ON");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);
                // UpLoadON blocks this thread for up to about ten seconds while it waits for its
                // write confirmation.
                UpLoadON();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }



        /// <summary>
        /// 获取 ON
        /// </summary>
        private void UpLoadON()
        {
            try
            {
                // The flag is cleared before the write so that an earlier confirmation cannot end
                // this wait early.
                isUpLoadON = false;
                // The "Receive" device of the group named by UploadWeighings receives two "1"
                // values. A missing group or device throws, and the catch below logs it without
                // any retry.
                var deviceModel =
                     deviceService.listGroups.Where(g => g.Name == scaleGroupParamModel.UploadWeighings).ToList()
                       .FirstOrDefault()
                    .listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpUpLoadON).WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, DeviceService.CommandCode.FatekWriteSeries, deviceModel.IO_Address,new string[] { "1" ,"1"} );


                // This is the same 100 × 100 ms wait as in DownloadOFF, and here it is ended by
                // FpUpLoadON_WriteSeriesDataComplete setting isUpLoadON.
                var task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isUpLoadON)
                            return;
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                finally
                {
                    if (task != null)
                        ((IDisposable)task).Dispose();
                }

                // Without confirmation, the write and wait are repeated on a BackgroundWorker
                // until isUpLoadON becomes true.
                if (!isUpLoadON)
                {
                    RunWorkerCompletedEventHandler macTask = null;

                    using (BackgroundWorker MyBackgroundWorker = new BackgroundWorker())
                    {
                        MyBackgroundWorker.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            UpLoadON();
                        });
                        MyBackgroundWorker.RunWorkerCompleted += macTask = (send, args) =>
                        {

                        };

                        MyBackgroundWorker.RunWorkerAsync();

                    }

                }
                else
                    return;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        /// <summary>
        /// FpUpLoadON 写入ON成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        private void FpUpLoadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting isUpLoadON ends the wait in UpLoadON. The weighing read below runs on
                // this callback's thread.
                isUpLoadON = true;
                arrLog = new ArrayList();
                foreach (var key in pointValue.Keys)
                {
                    arrLog.Add(
                        scaleGroupParamModel.ScaleType +
                        "称量数据  " +
                        key
                        +
                        "  ON 返回值   "
                        +
                        global::Common.Function.GetIns().Convert16To10(pointValue[key]));

                }
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                arrLog = new ArrayList();
                arrLog.Add("PC 写入称量数据 交握信号 ON 成功");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                // In any running state other than MANUAL, the weighing read starts right after the
                // ON confirmation. In MANUAL, only a log entry is written.
                if (SystemClass.RealTimeValue.runningState != RunningState.MANUAL)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 开始获取称量数据");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                    GetWeighing();
                }
                else
                {
                    // arrLog is not replaced here, so the manual note is added to the list that
                    // already holds the ON success message, and that message is logged a second
                    // time with it.
                    arrLog.Add("当前状态为手动");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.SERIAL, scaleGroupParamModel.ScaleType);

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }

        }




        /// <summary>
        /// 获取回来的 称量数据
        /// </summary>
        private void GetWeighing()
        {
            try
            {


                // The completion flag is cleared, and listUpload is emptied so that it only tracks
                // the reads issued by this call.
                isWeighingComplete = false;
                listUpload.Clear();
                // The read covers deviceModel.Length registers starting at the address of the
                // "Weighings" device in the GetWeighings group. A missing group or device throws
                // before anything is recorded in listUpload.
                var deviceModel =
                   deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.GetWeighings)
                   .FirstOrDefault()
                   .listDevices.Where(t => t.Title == "Weighings").FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpUpLoad).ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, DeviceService.CommandCode.FatekReadSeries, deviceModel.IO_Address, deviceModel.Length);
                // The weighing address is recorded with ISWeighing false, so it counts as not yet
                // received.
                listUpload.Add(new WeighingModel()
                {
                    IO_Address = deviceModel.IO_Address,
                    ISWeighing = false
                });

                //速度校正
                var deviceSpeedModel =
                  deviceService.listGroups.Where(n => n.Name == scaleGroupParamModel.GetSpeeds)
                  .FirstOrDefault()
                  .listDevices.Where(t => t.Title == "SpeedTimes").FirstOrDefault();
                ((DeviceService.FatekProtocolYH)FpUpLoadSpeed).ReadSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo,
                    DeviceService.CommandCode.FatekReadSeries, deviceSpeedModel.IO_Address, deviceSpeedModel.Length);
                // The speed-correction read is recorded the same way, so listUpload holds two
                // pending entries after both reads are sent.
                listUpload.Add(new WeighingModel()
                {
                    IO_Address = deviceSpeedModel.IO_Address,
                    ISWeighing = false
                });


                // The wait ends as soon as isWeighingComplete becomes true, or after about 10 s of
                // 100 ms checks.
                var task = new Task(() =>
                {
                    for (int i = 0; i * 100 < 10000; i++)
                    {
                        if (isWeighingComplete)
                            return;
                        Thread.Sleep(100);
                    }
                });
                try
                {
                    task.Start();
                    task.Wait();
                    task.Dispose();
                }
                finally
                {
                    if (task != null)
                        ((IDisposable)task).Dispose();
                }

                // Without completion, GetWeighing runs again on a BackgroundWorker. It clears
                // listUpload and issues both reads again, then waits once more.
                if (!isWeighingComplete)
                {
                    RunWorkerCompletedEventHandler macTask = null;

                    using (BackgroundWorker MyBackgroundWorker = new BackgroundWorker())
                    {
                        MyBackgroundWorker.DoWork += new DoWorkEventHandler((send, args) =>
                        {
                            GetWeighing();
                        });
                        MyBackgroundWorker.RunWorkerCompleted += macTask = (send, args) =>
                        {

                        };

                        MyBackgroundWorker.RunWorkerAsync();

                    }
                }
                else
                    return;

            }
            catch (Exception ex)
            {
                // Failures from the lookups or reads are logged under the PLC type, and such a
                // failure stops the retry chain.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }

        }
    }
}
