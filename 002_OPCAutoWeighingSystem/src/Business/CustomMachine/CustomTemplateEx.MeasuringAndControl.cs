/*
 * Connects a weighing control to an OPC server through four kinds of point group: real-time scale
 * weights, measuring status flags, a PC-side system reset, and the pause and automatic/manual
 * switches. Each InitLoad method creates its group on a background worker and wires a handler, so
 * the group fields are unset until that worker finishes. Incoming readings are mapped by client
 * handle onto shared notify objects. Each write path sits behind a boolean gate that is closed for
 * the write and reopened by the write-complete callback or a caught exception, and for reset also
 * by a countdown. A successful reset write starts a system-reset or metering-stop handshake.
 */
using DeviceService.Device;
using DeviceService.NetWork.Connect;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemModel.Config;
using OPC.AutoWeighingSystem.Business.Common.SystemModel.Target;
using OPCDeviceService;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// OPC服务一些特式的操作
    /// </summary>
    public partial class CustomTemplateEx : Control
    {
         #region 实时重量

       /// <summary>
       /// 加载当前实时重量
       /// </summary>
       private void InitLoadScaleValue()
       {
           // This catch only sees failures in wiring and starting the worker. Errors from
           // CreateGroup happen on the worker thread and are logged by the inner catch instead.
           try
           {
               // Leaving the using block disposes the worker object, but the DoWork already queued
               // by RunWorkerAsync still runs, so the group is created after this method has
               // returned.
               using (BackgroundWorker bgw = new BackgroundWorker())
               {
                   bgw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                   {
                       try
                       {
                           // Subscribes the ScaleRealValue group, and from then on server data
                           // changes arrive in RealScaleValueDataChangeEventHandler. The field is
                           // assigned on the worker thread, so code that reads IOPCGroupScaleValue
                           // before CreateGroup returns finds it unset.
                           IOPCGroupScaleValue = IOPCServer.CreateGroup(IDeviceChannel, EnumerateGroupName.ScaleRealValue.ToString(), RealScaleValueDataChangeEventHandler);
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                       }
                   });
                   // Nothing is done on completion; the only result of the worker is the field
                   // assigned in DoWork.
                   bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send, RunWorkerCompletedEventArgs args)
                   {

                   });
                   // Returns at once without waiting for the group to exist.
                   bgw.RunWorkerAsync();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// 实时重量返回值
       /// </summary>
       /// <param name="subscriptionHandle"></param>
       /// <param name="requestHandle"></param>
       /// <param name="values"></param>
       private void RealScaleValueDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
       {
           // The catch sits outside the loop, so an exception on one item leaves the rest of that
           // batch unapplied, while items already processed keep their new values.
           try
           {
               // A null batch is ignored, and an empty one changes nothing.
               if (values != null)
               {
                   foreach (Item val in values)
                   {
                       // The client handle picks the target. Handles 1 to 7 set live weights for
                       // the host, deputy and liquid scales (large and middle each) and the rubber
                       // machine; 8 to 10 set the reweighing values of host, deputy and liquid in
                       // that order. Any other handle is skipped.
                       switch (val.ClientHandle)
                       {
                           case 1://主称斗大称实时重量
                               // The raw reading is divided by 10 to the power of its digit count
                               // and turned into decimal through its string form. For DecimalValue
                               // 12345 and DecimalDigit 2 the division gives 123.45, so ScaleValue
                               // becomes 123.45; with DecimalDigit 0 the value passes unchanged.
                               HostRealTimeValue.ScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());                              
                               break;
                           case 2://主称斗中称实时重量
                               HostRealTimeValue.MiddleScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 3://副称斗大称实时重量
                               DeputyRealTimeValue.ScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 4://副称斗中称实时重量
                               // Every case uses the same scaling; only the notify object and
                               // property differ, so a new point needs only a new case with its
                               // handle and target.
                               DeputyRealTimeValue.MiddleScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 5://液体称大称实时重量
                               LiquidRealTimeValue.ScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 6://液体称中称实时重量
                               LiquidRealTimeValue.MiddleScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 7://橡胶机称实时重量
                               // Handle 7 is the only point for the rubber machine and sets just
                               // its ScaleValue; none of its other properties is fed from this
                               // group.
                               RubberMachineParameterNotify.ScaleValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 8://主称斗复称重量值
                              HostRealTimeValue.ReweighingValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 9:
                              // Handles 9 and 10 carry no inline note but follow handle 8: they
                              // set the reweighing values of the deputy and liquid scales with the
                              // same scaling.
                              DeputyRealTimeValue.ReweighingValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           case 10:
                              LiquidRealTimeValue.ReweighingValue = decimal.Parse((val.DecimalValue / Math.Pow(10, val.DecimalDigit)).ToString());
                               break;
                           // Unknown handles are dropped without logging, so a point added to the
                           // server group has no effect until it gets a case here.
                           default:
                               break;
                       }
                   }
               }
           }
           catch (Exception ex)
           {
               // Errors are only logged; the notify objects keep whatever values were applied
               // before the failure.
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }
#endregion

       #region 状态指示灯读取

       /// <summary>
       /// 设备运行状态、测量状态位
       /// </summary>
       private void InitLoadOPCMeasuringFlag()
       {
           try
           {
               // Same background pattern as the scale group, here for the MeasuringSignals group.
               using (BackgroundWorker bgw = new BackgroundWorker())
               {
                   bgw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                   {
                       try
                       {
                           // Data changes of the MeasuringSignals group are routed to
                           // MeasuringSignalsDataChangeEventHandler once this call returns on the
                           // worker thread.
                           IOPCGroupMeasuringFlag = IOPCServer.CreateGroup(IDeviceChannel, EnumerateGroupName.MeasuringSignals.ToString(), MeasuringSignalsDataChangeEventHandler);
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                       }
                   });
                   bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send, RunWorkerCompletedEventArgs args)
                   {

                   });
                   // Returns before the subscription exists; flags stay at their previous values
                   // until the first data change arrives.
                   bgw.RunWorkerAsync();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// 测量状态返回值
       /// </summary>
       /// <param name="subscriptionHandle"></param>
       /// <param name="requestHandle"></param>
       /// <param name="values"></param>
       private void MeasuringSignalsDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
       {
           // As with weights, an exception on one item stops the rest of the batch, and earlier
           // items in it keep their new flags.
           try
           {
               if (values != null)
               {
                   foreach (Item val in values)
                   {
                       // Handles come in blocks with gaps: 1 is the device-running flag, 2 to 13
                       // the host scale's twelve recipe flags, 22 to 33 the deputy scale's and 42
                       // to 53 the liquid scale's. For example handle 25 sets
                       // DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_04, since 25 - 22 + 1 =
                       // 4.
                       switch (val.ClientHandle)
                       {
                           case 1://设备运行中延时
                               // A flag is applied only when the read succeeded and the quality
                               // text, lower-cased, equals the name of EnumerateQuality.good.
                               // Otherwise nothing is assigned, so a bad-quality read leaves the
                               // previous flag in place rather than clearing it.
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   IMonitorDeviceRunning.DeviceValue = val.BooleanValue;//设备运行中
                               }
                               break;
                           case 2://主称斗1#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   // In the host block slot n comes from handle n + 1, so handle 2
                                   // is slot 01 and handle 13 is slot 12.
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_01 = val.BooleanValue;    
                               }
                               break;
                           case 3://主称斗2#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_02 = val.BooleanValue;
                               }
                               break;
                           case 4://主称斗3#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_03 = val.BooleanValue;
                               }
                               break;
                           case 5://主称斗4#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_04 = val.BooleanValue;
                               }
                               break;
                           case 6://主称斗5#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_05 = val.BooleanValue;
                               }
                               break;
                           case 7://主称斗6#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_06 = val.BooleanValue;
                               }
                               break;
                           case 8://主称斗7#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_07 = val.BooleanValue;
                               }
                               break;
                           case 9://主称斗8#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_08 = val.BooleanValue;
                               }
                               break;
                           case 10://主称斗9#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_09 = val.BooleanValue;
                               }
                               break;
                           case 11://主称斗10#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_10 = val.BooleanValue;
                               }
                               break;
                           case 12://主称斗11#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_11 = val.BooleanValue;
                               }
                               break;
                           case 13://主称斗12#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   HostMeasuringFlagStateNotify.MeasuringFlag_NO_12 = val.BooleanValue;
                               }
                               break;
                           case 22://副称斗1#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   // The deputy block starts at handle 22, so slot n comes from
                                   // handle 21 + n; handles 14 to 21 match no case.
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_01 = val.BooleanValue;
                               }
                               break;
                           case 23://副称斗2#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_02 = val.BooleanValue;
                               }
                               break;
                           case 24://副称斗3#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_03 = val.BooleanValue;
                               }
                               break;
                           case 25://副称斗4#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_04 = val.BooleanValue;
                               }
                               break;
                           case 26://副称斗5#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_05 = val.BooleanValue;
                               }
                               break;
                           case 27://副称斗6#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_06 = val.BooleanValue;
                               }
                               break;
                           case 28://副称斗7#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_07 = val.BooleanValue;
                               }
                               break;
                           case 29://副称斗8#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_08 = val.BooleanValue;
                               }
                               break;
                           case 30://副称斗9#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_09 = val.BooleanValue;
                               }
                               break;
                           case 31://副称斗10#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_10 = val.BooleanValue;
                               }
                               break;
                           case 32://副称斗11#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_11 = val.BooleanValue;
                               }
                               break;
                           case 33://副称斗12#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   DeputyMeasuringFlagStateNotify.MeasuringFlag_NO_12 = val.BooleanValue;
                               }
                               break;
                           case 42://液体称1#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   // The liquid block starts at handle 42, so slot n comes from
                                   // handle 41 + n; handles 34 to 41 match no case.
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_01 = val.BooleanValue;
                               }
                               break;
                           case 43://液体称2#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_02 = val.BooleanValue;
                               }
                               break;
                           case 44://液体称3#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_03 = val.BooleanValue;
                               }
                               break;
                           case 45://液体称4#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_04 = val.BooleanValue;
                               }
                               break;
                           case 46://液体称5#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_05 = val.BooleanValue;
                               }
                               break;
                           case 47://液体称6#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_06 = val.BooleanValue;
                               }
                               break;
                           case 48://液体称7#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_07 = val.BooleanValue;
                               }
                               break;
                           case 49://液体称8#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_08 = val.BooleanValue;
                               }
                               break;
                           case 50://液体称9#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_09 = val.BooleanValue;
                               }
                               break;
                           case 51://液体称10#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_10 = val.BooleanValue;
                               }
                               break;
                           case 52://液体称11#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_11 = val.BooleanValue;
                               }
                               break;
                           case 53://液体称12#配方正在称量中
                               if (val.ResultID && val.Quality.ToLower() == EnumerateQuality.good.ToString())
                               {
                                   LiquidMeasuringFlagStateNotify.MeasuringFlag_NO_12 = val.BooleanValue;
                               }
                               break;
                           // Handles in the gaps or above 53 are ignored without logging.
                           default:
                               break;
                       }
                   }
               }
           }
           catch (Exception ex)
           {
               // Errors are only logged; flags set earlier in the batch stay.
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }
       #endregion 

       #region PC控制系统复归

       /// <summary>
       /// PC 复归点位
       /// </summary>
       private void InitLoadPCControlReset()
       {
           try
           {
               // Same background pattern, but this worker also wires the countdown and both
               // handshakes and then issues the first reset write.
               using (BackgroundWorker bgw = new BackgroundWorker())
               {
                   bgw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                   {
                       try
                       {
                           // The reset group is created without a data-change handler; it is only
                           // written to, and results come back through AsyncWriteComplete.
                           IOPCGroupPCControlReset = IOPCServer.CreateGroup(IDeviceChannel, EnumerateGroupName.PCControlReset.ToString());
                           IOPCGroupPCControlReset.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(IOPCGroupPCControlReset_AsyncWriteComplete);
                           // The countdown is created with 90 and wired to the timeout handler;
                           // PCControlReset overwrites its TimeoutInterval with ITimeoutInterval
                           // before each start.
                           DountdownPCControlReset = new Dountdown(90);
                           DountdownPCControlReset.TimeElapsedComplete += new DountdownEventArgs(DountdownPCControlReset_TimeElapsedComplete);


                           // Both handshakes are created before the first reset write, so the
                           // write-complete handler finds them ready when it starts SystemReset or
                           // MeteringStop.
                           IPCRequestHandshakeSystemReset = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, EnumerateRequestHandshakeName.SystemReset.ToString());
                           IPCRequestHandshakeSystemReset.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeSystemReset_DeviceActionComplete);


                           IPCRequestHandshakeMeteringStop = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, EnumerateRequestHandshakeName.MeteringStop.ToString());
                           IPCRequestHandshakeMeteringStop.DeviceActionComplete += new DeviceActionEventArgs(IPCRequestHandshakeMeteringStop_DeviceActionComplete);

                           // The first reset runs only after group, countdown and handshakes
                           // exist. Called earlier, the task would dereference an unset countdown
                           // or group, and its catch would only reopen the gate and log.
                           PCControlReset(true);
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                       }
                   });
                   bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send, RunWorkerCompletedEventArgs args)
                   {

                   });
                   bgw.RunWorkerAsync();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// PC控制系统复归
       /// </summary>
       /// <param name="value"></param>
       public void PCControlReset(bool value)
       {
           try
           {
               // Queues, the work-order list and the current process config are cleared on every
               // call, before the gate check, so a call made while a reset write is outstanding
               // still empties them.
               CallSelectQueue.Clear();
               FeedingSelectQueue.Clear();
               RubberFeedingQueue.Clear();
               listWorkOrders.Clear();
               MixerRealTimeValueNotify.CurrentProcessConfig.Dispose();
                // isPCControlReset true means no reset write is outstanding. It is set back to
                // true by the write completion, by the timeout, or by an exception while the task
                // is being started or run.
                if (isPCControlReset == false)
               {
                   arrLog = new ArrayList();
                   arrLog.Add("复归过程中........");
                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                   return;
               }              

               // The caller returns once the task is started; the outcome arrives later in
               // IOPCGroupPCControlReset_AsyncWriteComplete or in the countdown's timeout handler.
               Task task = new Task(delegate()
               {
                   try
                   {
                   isPCControlReset = false;

                   // Only value true arms the countdown and stores value so the timeout handler
                   // can repeat the same call. A false call has no timeout, so only the
                   // write-complete callback or an exception reopens the gate.
                   if (value == true)
                   {
                       DountdownPCControlReset.TimeoutInterval = ITimeoutInterval;
                       DountdownPCControlReset.ActionEventArgs = new object[] { value };
                       DountdownPCControlReset.Start();
                   }

                   // If the owner connection is not a Connect the cast throws, and the task's
                   // catch reopens the gate and logs.
                   Connect system_connect = (Connect)IOPCGroupPCControlReset.DeviceGroup.OwnerConnect;
                   if (system_connect.ConnectState == EnumerateConnectState.Disconnected)
                   {
                       // While disconnected the group's TransactionID is set to CompleteWrite;
                       // when connected it keeps its current value. The write-complete handler
                       // compares the returned request handle with this stored ID.
                       IOPCGroupPCControlReset.DeviceGroup.TransactionID = EnumerateTransactionID.CompleteWrite;
                   }

                   // The write is one item carrying the server's TimeoutInterval; its completion
                   // decides whether the system-reset or metering-stop handshake follows.
                   Item timeouInterval = IOPCGroupPCControlReset.ItemCollection[EnumerateItemName.PCControlReset_TimeoutInterval.ToString()];
                   timeouInterval.Writable = true;
                   timeouInterval.DecimalValue = IOPCServer.TimeoutInterval;
                   timeouInterval.WriteValue();
                   }
                   catch (Exception ex)
                   {
                       // A failure inside the task reopens the gate so a later call can run. If
                       // the countdown was already started it keeps running and will call
                       // PCControlReset again when it elapses.
                       isPCControlReset = true;
                       Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                   }
               });
               task.Start();
           }
           catch (Exception ex)
           {
               // Covers exceptions before the task starts, such as from clearing the queues or
               // disposing the config.
               isPCControlReset = true;
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// 异步写入返回委托事件
       /// </summary>
       /// <param name="ItemValues"></param>
       /// <param name="requestHandle"></param>
       private void IOPCGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
       {
           try
           {
               // The countdown is stopped and the gate reopened before anything else, so the
               // follow-up PCControlReset calls below are not rejected as still in progress.
               DountdownPCControlReset.Stop();
               isPCControlReset = true;
               int transactionID;
               // A handle that is not an integer string leaves transactionID at 0. A null handle
               // throws here, after the gate is already reopened, so the exception is only logged
               // and no follow-up runs.
               int.TryParse(requestHandle.ToString(), out transactionID);

               // Success means no item reported a false ResultID. An empty array counts as success
               // and a null one as failure.
               if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
               {
                   // A handle equal to the group's stored TransactionID leads to the system-reset
                   // handshake; any other handle leads to metering stop.
                   if (transactionID == IOPCGroupPCControlReset.DeviceGroup.TransactionID)
                   {
                       arrLog = new ArrayList();
                       arrLog.Add("启动系统复归");
                       Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                       SystemReset();
                   }
                   else
                   {
                       arrLog = new ArrayList();
                       arrLog.Add("启动计量停止");
                       Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                       MeteringStop();
                   }
               }
               else
               {
                   arrLog = new ArrayList();
                   arrLog.Add("PC复归初始化所有点位 失败");
                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);

                   // A failed write is retried at once: with true when the handle matched, which
                   // arms the countdown again, and with false otherwise, which does not.
                   if (transactionID == IOPCGroupPCControlReset.DeviceGroup.TransactionID)
                   {
                       PCControlReset(true);
                   }
                   else
                   {
                       PCControlReset(false);
                   }
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// 超时返回
       /// </summary>
       /// <param name="ActionEventArgs"></param>
       void DountdownPCControlReset_TimeElapsedComplete(object[] ActionEventArgs)
       {
           try
           {
               // The gate is reopened before retrying; otherwise the retry would be turned away as
               // still in progress.
               isPCControlReset = true;
               arrLog = new ArrayList();
               arrLog.Add("PC复归初始化所有点位 失败,超时");
               Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
               // The arguments are the { value } array stored by PCControlReset. The countdown is
               // only started for value true, so the retry here is PCControlReset(true). With no
               // arguments the timeout only logs.
               if (ActionEventArgs != null && ActionEventArgs.Count() > 0)
               {
                   bool value = (bool)ActionEventArgs[0];
                   PCControlReset(value);
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }




       /// <summary>
       /// 系统复归控制
       /// </summary>
       void SystemReset()
       {
           try
           {
               // With no handshake created yet nothing happens and nothing is logged.
               if (IPCRequestHandshakeSystemReset != null)
               {
                   Task task = new Task(delegate()
                  {
                      try
                      {
                          arrLog = new ArrayList();
                          arrLog.Add("PC 启动复归");
                          Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                          // DeviceAction runs on its own task so the write-complete callback
                          // returns without waiting; completion arrives in
                          // IPCRequestHandshakeSystemReset_DeviceActionComplete.
                          IPCRequestHandshakeSystemReset.DeviceAction();
                      }
                      catch (Exception ex)
                      {
                          Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                      }

                  });
                   task.Start();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// DeviceActions 处理复归完成事件
       /// </summary>
       /// <param name="ActionEventArgs"></param>
       protected void IPCRequestHandshakeSystemReset_DeviceActionComplete(object ActionEventArgs)
       {
           try
           {
               arrLog = new ArrayList();
               arrLog.Add("PC 复归完成 Complete");
               Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
               // Work-order reset state is updated before OnSystemReset is called, so whatever
               // OnSystemReset does sees the updated orders.
               UpdateWorkOrderResetState();
               OnSystemReset();
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }

       }

       /// <summary>
       /// 计量停止
       /// </summary>
       private void MeteringStop()
       {
           try
           {
               // Mirrors SystemReset for the metering-stop handshake; with no handshake created
               // nothing happens.
               if (IPCRequestHandshakeMeteringStop != null)
               {
                   Task task = new Task(delegate()
                   {

                       try
                       {
                           arrLog = new ArrayList();
                           arrLog.Add("PC 交握停止交握开始");
                           Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                           // Completion arrives in
                           // IPCRequestHandshakeMeteringStop_DeviceActionComplete.
                           IPCRequestHandshakeMeteringStop.DeviceAction();
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                       }
                   });
                   task.Start();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// Ends the metering-stop handshake like a completed system reset, except that
       /// UpdateWorkOrderResetState is not called first.
       /// </summary>
       void IPCRequestHandshakeMeteringStop_DeviceActionComplete(object ActionEventArgs)
       {
           try
           {
               arrLog = new ArrayList();
               arrLog.Add("PC 交握停止交握 Complete");
               Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
               OnSystemReset();
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }
       #endregion

       #region 写入暂停
       /// <summary>
       ///  加载暂停点位
       /// </summary>
       private void InitLoadPause()
       {
           try
           {
               // Same background pattern for the pause group. Until this worker assigns
               // IOPCGroupPause, a Pause call throws inside its task, and that task's catch
               // reopens the gate and logs.
               using (BackgroundWorker bgw = new BackgroundWorker())
               {
                   bgw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                   {
                       try
                       {
                           // Like the reset group, the pause group has no data-change handler;
                           // only write results come back.
                           IOPCGroupPause = IOPCServer.CreateGroup(IDeviceChannel, EnumerateGroupName.PCControlPause.ToString());
                           IOPCGroupPause.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(IOPCGroupPause_AsyncWriteComplete);
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                       }
                   });
                   bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send, RunWorkerCompletedEventArgs args)
                   {

                   });
                   bgw.RunWorkerAsync();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// 暂停
       /// </summary>
       /// <param name="value"></param>
       public void Pause(bool value)
       {
           try
           {
               // isPause is the pause gate: false while a pause write is outstanding. It is
               // reopened by the write-complete handler or by an exception inside the task.
               if (isPause == false)
               {
                   arrLog = new ArrayList();
                   arrLog.Add("暂停值写入过程中........");
                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                   return;
               }
               Task task = new Task(delegate()
               {
                   try
                   {
                   isPause = false;
                   Connect system_connect = (Connect)IOPCGroupPause.DeviceGroup.OwnerConnect;
                   // Writing true while disconnected uses CompleteWrite. Otherwise true selects
                   // PauseWrite and false selects PauseReset, so a false write while disconnected
                   // still uses PauseReset.
                   if (value == true && system_connect.ConnectState == EnumerateConnectState.Disconnected)
                   {
                       IOPCGroupPause.DeviceGroup.TransactionID = EnumerateTransactionID.CompleteWrite;
                   }
                   else
                   {
                       if (value == true)//暂停置位
                       {
                           IOPCGroupPause.DeviceGroup.TransactionID = EnumerateTransactionID.PauseWrite;
                       }
                       else//运行复位
                       {
                           IOPCGroupPause.DeviceGroup.TransactionID = EnumerateTransactionID.PauseReset;
                       }
                   }
                   // The chosen transaction ID is stored on the group and also written as the
                   // item's value; the completion handler compares the request handle with the
                   // stored one.
                   Item transactionId = IOPCGroupPause.ItemCollection[EnumerateItemName.PCControlPause_TransactionID.ToString()];
                   transactionId.DecimalValue = IOPCGroupPause.DeviceGroup.TransactionID;
                   transactionId.Writable = true;
                   transactionId.WriteValue();
                   }
                   catch (Exception ex)
                   {
                       // There is no countdown on the pause path, so this catch is the only way
                       // besides the write-complete callback to reopen the gate.
                       isPause = true;
                       Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                   }
               });
               task.Start();
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// Reopens the pause gate, then either sets MState from the outcome or repeats the write.
       /// </summary>
       private void IOPCGroupPause_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
       {
           try
           {
               isPause = true;
               int transactionID;
               int.TryParse(requestHandle.ToString(), out transactionID);
               // Same success test as the reset write: every item's ResultID must be true, an
               // empty array passes and null fails.
               if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
               {
                   // A handle matching the stored TransactionID sets MState to Pause; any other
                   // handle sets RUNNING.
                   if (transactionID == IOPCGroupPause.DeviceGroup.TransactionID)
                   {
                       arrLog = new ArrayList();
                       arrLog.Add("PC 暂停 True 成功");
                       Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                       MState = SystemEnum.RunningState.Pause;
                   }
                   else
                   {
                       arrLog = new ArrayList();
                       arrLog.Add("PC 暂停 False 成功");
                       Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                       MState = SystemEnum.RunningState.RUNNING;
                   }
               }
               else
               {
                   // A failed write is repeated with true for a matching handle and false
                   // otherwise. Each failed completion starts another attempt, with no limit on
                   // the count.
                   if (transactionID == IOPCGroupPause.DeviceGroup.TransactionID)
                   {
                       arrLog = new ArrayList();
                       arrLog.Add("PC 暂停 True 失败,重新写入");
                       Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                       Pause(true);
                   }
                   else
                   {
                       arrLog = new ArrayList();
                       arrLog.Add("PC 暂停 False 失败,重新写入");
                       Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                       Pause(false);
                   }
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }

       }
       #endregion

       #region 自动||手动 

       /// <summary>
       /// 加载自动点位
       /// </summary>
       private void InitLoadAuto_Maual()
       {
           try
           {
               // Same background pattern for the automatic/manual group.
               using (BackgroundWorker bgw = new BackgroundWorker())
               {
                   bgw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                   {
                       try
                       {
                           // Only write results are handled for this group; it has no data-change
                           // handler.
                           IOPCGroupAuto_Manual = IOPCServer.CreateGroup(IDeviceChannel, EnumerateGroupName.PCControlAuto_Manual.ToString());
                           IOPCGroupAuto_Manual.AsyncWriteComplete += new AsyncWriteCompleteEventHandler(IOPCGroupAuto_Manual_AsyncWriteComplete);
                       }
                       catch (Exception ex)
                       {
                           Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                       }
                   });
                   bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object send, RunWorkerCompletedEventArgs args)
                   {

                   });
                   bgw.RunWorkerAsync();
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// 自动
       /// </summary>
       /// <param name="value"></param>
       void Auto_Maunal(bool value)
       {
           try
           {
               // isAuto_Manual is the automatic/manual gate: false while a write is outstanding,
               // so a second call is only logged and dropped.
               if (isAuto_Manual == false)
               {
                   arrLog = new ArrayList();
                   arrLog.Add("自动信号写入过程中........");
                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
                   return;
               }

               Task task = new Task(delegate()
               {
                   try
                   {
                   isAuto_Manual = false;
                   Connect system_connect = (Connect)IOPCGroupAuto_Manual.DeviceGroup.OwnerConnect;
                   // Writing true while disconnected uses CompleteWrite; otherwise true selects
                   // Automatic and false selects Manual.
                   if (value == true && system_connect.ConnectState == EnumerateConnectState.Disconnected)
                   {
                       IOPCGroupAuto_Manual.DeviceGroup.TransactionID = EnumerateTransactionID.CompleteWrite;
                   }
                   else
                   {
                       IOPCGroupAuto_Manual.DeviceGroup.TransactionID = value == true
                           ? EnumerateTransactionID.Automatic : EnumerateTransactionID.Manual;
                   }
                   // The chosen transaction ID is stored on the group and written as the item
                   // value, in the same way as the pause write.
                   Item transactionId = IOPCGroupAuto_Manual.ItemCollection[EnumerateItemName.PCControlAuto_Manual_TransactionID.ToString()];
                   transactionId.DecimalValue = IOPCGroupAuto_Manual.DeviceGroup.TransactionID;
                   transactionId.Writable = true;
                   transactionId.WriteValue();
                   }
                   catch (Exception ex)
                   {
                       // A failure inside the task reopens the gate and logs, since no completion
                       // will follow.
                       isAuto_Manual = true;
                       Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
                   }
               });
               task.Start();
           }
           catch (Exception ex)
           {
               // Reopens the gate when starting the task throws. Exceptions inside the task are
               // caught in the task, which reopens it too.
               isAuto_Manual = true;
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }

       /// <summary>
       /// Reopens the automatic/manual gate and logs the outcome; nothing else changes here.
       /// </summary>
       private void IOPCGroupAuto_Manual_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
       {
           try
           {
               isAuto_Manual = true;
               int transactionID;
               int.TryParse(requestHandle.ToString(), out transactionID);
               // Same success test as the other writes: all ResultIDs true, empty passes, null
               // fails.
               if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
               {
                   arrLog = new ArrayList();
                   arrLog.Add("PC手自动切换 成功");
                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
               }
               else
               {
                   arrLog = new ArrayList();
                   arrLog.Add("PC手自动切换 失败,重写写入");
                   Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.OPCWeightingRunning);
               }
           }
           catch (Exception ex)
           {
               Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCTemplateEvents);
           }
       }
        #endregion

    }
}
