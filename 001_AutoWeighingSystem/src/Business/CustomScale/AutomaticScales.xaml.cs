/*
 * Runs one scale group's automatic weighing exchange with a PLC, using FatekProtocol read/write
 * objects and handshake objects. The constructor builds several groups of objects and wires each
 * one's completion event to a handler. For formula download and weighing upload, these are a
 * PLC-request handshake plus protocol objects. For metering start, discharge start and middle
 * discharge start, they are PC-request handshakes. A multi-address reader handles middle-check
 * values, and a discharge confirmation window is also created. Formula download is a chain of
 * callbacks: the PLC request triggers DownLoadFormula_DeviceActionComplete, which calls DownloadON
 * to force the Receive signal on and wait for that write to finish.
 * FpDownloadON_WriteSeriesDataComplete then ends the wait through the shared isDownloadON flag and
 * moves to the formula-detail or request step.
 */
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.Common;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.Business.WindowsForm;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork.ReceiveEvent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;

namespace AutoWeighingSystem.Business.CustomScale
{
    public partial class AutomaticScales : UserControl, IDisposable 
    {
        #region 変数定義
        // 作業指示
        WorkOrderModel CurrentWorkOrder = new WorkOrderModel();
        // バーコードトリガー計量記録データ
        private WeighingRecordEventArgs barcodeWeighingRecord;
        /// <summary>
        /// The add and remove accessors forward to the private delegate field, so the class can
        /// invoke barcodeWeighingRecord directly while subscribers only see the event.
        /// </summary>
        public event WeighingRecordEventArgs BarcodeWeighingRecord { add { barcodeWeighingRecord += value; } remove { barcodeWeighingRecord -= value; } }
        private MiddleCheckWeighingRecordEventArgs middleCheckWeighingRecord;
        /// <summary>
        /// Same forwarding pattern as BarcodeWeighingRecord, backed by the
        /// middleCheckWeighingRecord delegate field.
        /// </summary>
        public event MiddleCheckWeighingRecordEventArgs MiddleCheckWeighingRecord { add { middleCheckWeighingRecord += value; } remove { middleCheckWeighingRecord -= value; } }
        // 計量記録キュー
        public Queue<WeighingRecordModel> listWeighingRecordModels = new Queue<WeighingRecordModel>();
        // 空の配方詳細
        private List<FormulaDetailModel> listEmptyFormulaDetails = new List<FormulaDetailModel>();
        // 巻取機械材料番号によって
        private string[] strConduitNo = new string[12];

        // ２１                            No1
        private bool _Measurement_NO_1 = false;

        // ２２                            No2
        private bool _Measurement_NO_2 = false;

        // ２３                            No3
        private bool _Measurement_NO_3 = false;

        // ２４                            No4
        private bool _Measurement_NO_4 = false;

        // ２５                            No5
        private bool _Measurement_NO_5 = false;

        // ２６                            No6
        private bool _Measurement_NO_6 = false;

        // ２７                            No7
        private bool _Measurement_NO_7 = false;

        // ２８                            No8
        private bool _Measurement_NO_8 = false;

        // ２９                            No9
        private bool _Measurement_NO_9 = false;

        // ２A                            No10
        private bool _Measurement_NO_10 = false;

        // ２B                            No11
        private bool _Measurement_NO_11 = false;

        // ２C                            No12
        private bool _Measurement_NO_12 = false;
        // 中間チェック値
        private List<MoreDeviceValue> listCheckValue = new List<MoreDeviceValue>();
        /// <summary>
        /// DownloadON clears this flag before writing the Receive signal, and only
        /// FpDownloadON_WriteSeriesDataComplete sets it back to true. While it stays false,
        /// DownloadON keeps polling and then retries.
        /// </summary>
        private bool isDownloadON = true;
        private bool isDownload = true;
        private bool isDownloadOFF = true;
        private bool isUpLoadON = true;
        private List<WeighingModel> listUpload = new List<WeighingModel>();
        private bool isWeighingComplete = true;
        private bool isUpLoadOFF = true;
        private bool isMeteringFlag = true;
        private bool isDischargeFlag = true;
        private int MiddleDischargeTime = 1;
        private bool isConduitWeighing = true;
        #endregion
        /// <summary>
        /// Every protocol and handshake object gets its completion handler attached here, before
        /// any request can run. That way no completion raised by the PLC exchange is missed.
        /// </summary>
        public AutomaticScales(ScaleGroupParamModel scaleGroupParamModel, DeviceService.Device.DeviceService deviceService, WorkOrderModel CurrentWorkOrder, SystemParameterModel systemParameterModel)
        {
            InitializeComponent();
            this.scaleGroupParamModel = scaleGroupParamModel;
            this.deviceService = deviceService;
            this.CurrentWorkOrder = CurrentWorkOrder;
            #region 作成の配方のダウンロードテープ機械材料要求
            // 配方のダウンロードテープ機械材料要求
            H_DownLoadFormula = new PLCRepuestHandshake(scaleGroupParamModel.ScaleType);
            // StartName and RequestName carry the scale type as a prefix, so scale type "2" gives
            // "2-DownLoadFormula". This keeps each scale group's handshake names distinct.
            H_DownLoadFormula.StartName = $"{scaleGroupParamModel.ScaleType}-{"DownLoadFormula"}";
            H_DownLoadFormula.RequestName = $"{scaleGroupParamModel.ScaleType}-{"DownLoadFormula"}";
            // DeviceActionComplete starts the download chain through
            // DownLoadFormula_DeviceActionComplete.
            H_DownLoadFormula.DeviceActionComplete += DownLoadFormula_DeviceActionComplete;
            H_DownLoadFormula.RequestActionComplete += DownLoadFormula_RequestActionComplete;

            //ダウンロード配方交信信号 ON
            FpDownloadON = new FatekProtocol();
            // The ON and OFF signal writes each have their own completion handler because they
            // drive the steps of the chain.
            FpDownloadON.WriteSeriesDataComplete += FpDownloadON_WriteSeriesDataComplete;
            //ダウンロード配方交信信号 OFF
            FpDownloadOFF = new FatekProtocol();
            FpDownloadOFF.WriteSeriesDataComplete += FpDownloadOFF_WriteSeriesDataComplete;
            //FpDownloadConduitNo
            FpDownloadConduitNo = new FatekProtocol();
            // All the formula-parameter writes from here down to FpDownloadInch share
            // FpDownload_WriteSeriesDataComplete as their one completion handler.
            FpDownloadConduitNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            //目標バレル重量
            FpDownloadSetValue = new FatekProtocol();
            FpDownloadSetValue.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //速度
            FpDownloadSpeed1 = new FatekProtocol();
            FpDownloadSpeed1.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            
            //落差
            FpDownloadDrop = new FatekProtocol();
            FpDownloadDrop.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //停止バレル重量
            FpDownloadStopValue = new FatekProtocol();
            FpDownloadStopValue.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //上限オーバーフロー重量 
            FpDownloadOverproofUp = new FatekProtocol();
            FpDownloadOverproofUp.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //下限オーバーフロー重量 
            FpDownloadOverproofDown = new FatekProtocol();
            FpDownloadOverproofDown.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //エリア番号
            FpDownloadAreaNo = new FatekProtocol();
            FpDownloadAreaNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //バレル番号
            FpDownloadBarrelNo = new FatekProtocol();
            FpDownloadBarrelNo.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;

            //寸法
            FpDownloadInch = new FatekProtocol();
            FpDownloadInch.WriteSeriesDataComplete += FpDownload_WriteSeriesDataComplete;
            // ダウンロード用の配方辞書
            listFormula = new List<FormulaSetCompleteModel>();
            #endregion

            #region 計量値アップロードの作成
            // 計量値アップロードのテープ機械材料要求
            H_UploadWeighing = new PLCRepuestHandshake(scaleGroupParamModel.ScaleType);
            H_UploadWeighing.StartName = $"{scaleGroupParamModel.ScaleType}-{"UploadWeighing"}";
            H_UploadWeighing.RequestName = $"{scaleGroupParamModel.ScaleType}-{"UploadWeighing"}";
            // Upload mirrors the download setup: the PLC request arrives through
            // UploadWeighing_DeviceActionComplete.
            H_UploadWeighing.DeviceActionComplete += UploadWeighing_DeviceActionComplete;
            H_UploadWeighing.RequestActionComplete += UploadWeighing_RequestActionComplete;

            //ON 計量値アップロード
            FpUpLoadON = new FatekProtocol();
            FpUpLoadON.WriteSeriesDataComplete += FpUpLoadON_WriteSeriesDataComplete;
            //アップロードする計量値交信信号 
            FpUpLoadSpeed = new FatekProtocol();
            // FpUpLoadSpeed and FpUpLoad both report their reads to the same
            // FpUpLoad_ReadSeriesDataComplete handler.
            FpUpLoadSpeed.ReadSeriesDataComplete += FpUpLoad_ReadSeriesDataComplete;
            //バレル数量
            FpUpLoad = new FatekProtocol();
            FpUpLoad.ReadSeriesDataComplete += FpUpLoad_ReadSeriesDataComplete;
            //計量値アップロード交信信号 OFF
            FpUpLoadOFF = new FatekProtocol();
            FpUpLoadOFF.WriteSeriesDataComplete += FpUpLoadOFF_WriteSeriesDataComplete;
            #endregion

            #region 開始計量の通信信号の変化を作成
            //開始計量の通信信号の変化
            FpMeteringFlag = new FatekProtocol();
            FpMeteringFlag.WriteSeriesDataComplete += FpMeteringFlag_WriteSeriesDataComplete;
            //開始計量信号のグループを取得して
            MeteringStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.MeteringStart).FirstOrDefault();
            //開始計量のハンドシェイク信号を新規作成する
            H_MeteringStart = new PCRequestHandshake(MeteringStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            // If no group has the MeteringStart name, FirstOrDefault gives null and that null is
            // passed into the handshake.
            H_MeteringStart.DeviceActionComplete += H_MeteringStart_DeviceActionComplete;
            #endregion
            #region  放出開始の通信信号の変化を作成
            //放出開始の通信信号の変化
            FpDischargeFlag = new FatekProtocol();
            FpDischargeFlag.WriteSeriesDataComplete += FpDischargeFlag_WriteSeriesDataComplete;
            //放出開始信号のグループを取得して
            DischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.DischargeStart).FirstOrDefault();
            //放出開始のハンドシェイク信号を新規作成する
            H_DischargeStart = new PCRequestHandshake(DischargeStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            // Discharge start uses the same lookup as metering start, so a missing DischargeStart
            // group also passes null into the handshake.
            H_DischargeStart.DeviceActionComplete += H_DischargeStart_DeviceActionComplete;

            //中間チェック信号のグループを取得して
            foreach (DeviceService.Device.Device item in deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.MiddleCheck).FirstOrDefault().listDevices)
            {
                // Each device's address, type, length, step and decimal settings are copied into a
                // new MoreDeviceValue with IsComplete false. This way every check value starts out
                // unread.
                listCheckValue.Add(new MoreDeviceValue()
                {
                    DataType = item.DataType,//タイプ
                    DecimalDigit = item.DecimalDigit,//小数点
                    IO_Address = item.IO_Address,//ＩＯのアドレス
                    IsComplete = false,//実行完了
                    Length = item.Length,//長さ
                    Step = item.Step,//ステップ
                    Title = item.Title,//タイトル
                });
            }
            // MdrCheck reads every address collected in listCheckValue and reports through
            // MdrCheck_DeviceActionComplete.
            MdrCheck = new MoreDeviceRead(listCheckValue, deviceService.IP, deviceService.Port, deviceService.StationNo);
            MdrCheck.DeviceActionComplete += MdrCheck_DeviceActionComplete;
            #endregion
            #region 中間放出開始の通信信号の変化を作成
            //中間放出開始信号のグループを取得して
            MiddleDischargeStartGroup = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.MiddleDischargeStart).FirstOrDefault();
            //中間放出開始のハンドシェイク信号を新規作成する
            H_MiddleDischargeStart = new PCRequestHandshake(MiddleDischargeStartGroup, this.scaleGroupParamModel.ScaleType, deviceService.IP, deviceService.Port, deviceService.StationNo);
            H_MiddleDischargeStart.DeviceActionComplete += H_MiddleDischargeStart_DeviceActionComplete;
            #endregion
            #region  中間検査結果が正確
            //中間検査結果が正確
            FpMeasurement = new FatekProtocol();
            // FpMeasurement and FpConduitWeighingValue are read-only objects, so only
            // ReadSeriesDataComplete is wired for them.
            FpMeasurement.ReadSeriesDataComplete += FpMeasurement_ReadSeriesDataComplete;
            #endregion
            #region 中間集中計量値
            //中間集中計量値
            FpConduitWeighingValue = new FatekProtocol();
            FpConduitWeighingValue.ReadSeriesDataComplete += FpConduitWeighingValue_ReadSeriesDataComplete;
            #endregion
            this.systemParameterModel = systemParameterModel;
            //出口確定インターフェース
            dischargeAffirm = new DischargeAffirm(scaleGroupParamModel);
            dischargeAffirm.DischargeContinue += dischargeAffirm_DischargeContinue;
            dischargeAffirm.DischargeSkip += dischargeAffirm_DischargeSkip;
            dischargeAffirm.DischargeCancel += dischargeAffirm_DischargeCancel;
            // Making the main window the owner ties the confirmation dialog to it. This needs
            // Application.Current to be non-null when the control is built.
            dischargeAffirm.Owner = Application.Current.MainWindow;
            // Only scale types "1", "2" and "3" pick a real-time value source. Any other value
            // leaves RealTimeValue unassigned by this constructor.
            switch (scaleGroupParamModel.ScaleType)
            {
                case "1":
                    RealTimeValue = SystemClass.RealTimeValue.HostRealTimeValue;
                    break;
                case "2":
                    RealTimeValue = SystemClass.RealTimeValue.DeputyRealTimeValue;
                    break;
                case "3":
                    RealTimeValue = SystemClass.RealTimeValue.LiquidRealTimeValue;
                    break;
            }
        }
        #region 開始配方ダウンロード
        /// <summary>
        /// 配方ダウンロード PC応答 交握信号完了
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        void DownLoadFormula_DeviceActionComplete(object ActionEventArgs)
        {
            // Exceptions are caught and logged here, so a failure in this handler or in DownloadON
            // does not reach the handshake that raised the event.
            try
            {
                // arrLog is a shared field that is rebuilt before each log write, so each entry
                // holds only the messages added since then.
                arrLog = new ArrayList();
                arrLog.Add("PC接收到 PLC 配方下载请求");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutomaticScale, (scaleGroupParamModel.ScaleType));

                arrLog = new ArrayList();
                arrLog.Add("配方下载 PC 交握信号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutomaticScale, (scaleGroupParamModel.ScaleType));
                // DownloadON blocks this handler's thread for up to about ten seconds while it
                // waits for the ON write to complete.
                DownloadON();
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// ダウンロード配方交信信号 ON
        /// </summary>
        void DownloadON()
        {
            try
            {
                // The flag is cleared before the write is sent, so a completion that arrives
                // quickly still sets it back to true and ends the wait.
                isDownloadON = false;
                // This needs a group named by DownLoadFormula that contains a device titled
                // "Receive". If either is missing, a NullReferenceException is caught below and no
                // retry happens.
                Device onFlag = deviceService.listGroups.Where(g => g.Name == this.scaleGroupParamModel.DownLoadFormula).ToList().FirstOrDefault().listDevices.Where(t => t.Title == "Receive").FirstOrDefault();
                // The write uses Force_Write_Enable on the Receive address with two values of "1".
                // Its completion raises FpDownloadON_WriteSeriesDataComplete.
                FpDownloadON.WriteSeriesData(deviceService.IP, deviceService.Port, deviceService.StationNo, CommandCode.Force_Write_Enable, onFlag.IO_Address, new string[] { "1", "1" });
                Task task = new Task(() =>
                {
                    // The condition i * 100 < 10000 allows i from 0 to 99, so there are at most
                    // 100 checks 100 ms apart, roughly ten seconds. The loop ends early once
                    // isDownloadON turns true.
                    for (int i = 0; i * 100 < 100 * 100; i++)
                    {
                        if (isDownloadON)
                            break;
                        Thread.Sleep(100);
                    }
                });
                task.Start();
                // Wait makes this polling synchronous: the calling thread does not continue until
                // the completion arrives or the ten seconds pass.
                task.Wait();
                task.Dispose();
                // Still false after the wait means no completion arrived. In that case DownloadON
                // runs again on a BackgroundWorker thread, clearing the flag, rewriting the signal
                // and waiting again. This repeats until a completion is received.
                if (!isDownloadON)
                {
                    System.ComponentModel.RunWorkerCompletedEventHandler RWCEventHandle = null;
                    using (System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker())
                    {
                        bw.DoWork += (send, args) =>
                        {
                            DownloadON();
                        };
                        // The completion handler only returns. The result of the retry is carried
                        // by isDownloadON, not by this handler.
                        bw.RunWorkerCompleted += RWCEventHandle = (send, args) =>
                        {
                            return;
                        };
                        bw.RunWorkerAsync();
                    }
                }
                else
                {
                    // The flag was set within the wait period, so the write completed and nothing
                    // more is needed here.
                    return;
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        /// <summary>
        /// ダウンロード配方交信信号 ON完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointValue"></param>
        void FpDownloadON_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // Setting the flag first ends DownloadON's polling loop at its next 100 ms check,
                // which lets the waiting thread continue.
                isDownloadON = true;

                arrLog = new ArrayList();
                foreach (var key in pointValue.Keys)
                {
                    // Each returned point is logged with its key and its value passed through
                    // Convert16To10, one line per key.
                    arrLog.Add($"{scaleGroupParamModel.ScaleType}  {key}  ON 返回值   {Function.GetIns().Convert16To10(pointValue[key])}");
                }
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutomaticScale, (scaleGroupParamModel.ScaleType));
                arrLog = new ArrayList();
                arrLog.Add("配方下载 PC 交握信号 ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutomaticScale, (scaleGroupParamModel.ScaleType));
                // Any running state other than MANUAL goes on to write the formula details. MANUAL
                // skips that step and goes straight to DownLoadFormulaRequest.
                if (!(SystemClass.RealTimeValue.runningState == RunningState.MANUAL))
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC 开始写入配方详细资料");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutomaticScale, (scaleGroupParamModel.ScaleType));
                    DownloadFormula();
                }
                else
                {
                    // arrLog is not recreated on this path, so this entry is written together with
                    // the earlier ON message.
                    arrLog.Add("当前状态为手动");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.AutomaticScale, (scaleGroupParamModel.ScaleType));
                    DownLoadFormulaRequest();
                }
            }
            catch (Exception err)
            {
                Log.GetIns().WriteErrorLog(err, Log.LogType.Error);
            }
        }
        #endregion
    }
}
