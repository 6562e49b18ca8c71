using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using AutoScale.Model.AWS;
using Common;
using DeviceService;
using DeviceService.Device;
using DeviceService.Handshake;
using DeviceService.NetWork.ReceiveEvent;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// 磅秤
    /// </summary>
    public class AutomaticScalesEx : IDisposable
    {
        #region 参数
        private List<FormulaDetailModel> listEmptyFormulaDetails = new List<FormulaDetailModel>();
        /// <summary>
        /// 磅秤参数
        /// </summary>
        private ScaleGroupParamModel ScaleGroupParamModel;

        /// <summary>
        /// OPCServer服务
        /// </summary>
        private IOPCServer IOPCServer;

        /// <summary>
        /// OPCServer设备通道
        /// </summary>
        private DeviceService.Device.Channel<Group<Item>> IDeviceChannel;

        /// <summary>
        /// 系统设置 
        /// </summary>
        private SystemSetting systemSetting;

        /// <summary>
        /// 当前工单
        /// </summary>
        private WorkOrderModel CurrentWorkOrder = new WorkOrderModel();

        /// <summary>
        /// 实时称量
        /// </summary>
        public ScaleRealTimeNotify RealTimeValue;

        /// <summary>
        /// 记录日志
        /// </summary>
        ArrayList arrLog;
        #endregion

        #region 计量启动
        /// <summary>
        /// 计量启动
        /// </summary>
        /// <param name="ScaleType">磅秤号</param>
        /// <returns></returns>
        public delegate Boolean ScaleActionEventArgs(ScaleType ScaleType);
        /// <summary>
        /// Raised from IPCRequestHandshakeMeasurementRun_DeviceActionComplete when the PC
        /// measurement-start handshake completes; the Boolean the delegate returns is not read
        /// there.
        /// </summary>
        public event ScaleActionEventArgs OnMeteringStart;

        /// <summary>
        /// 计量完成事件
        /// </summary>
        public event ScaleActionEventArgs OnMeteringComplete;

        /// <summary>
        /// 写配方下载
        /// </summary>
        public IPLCRepuestHandshake IPLCRepuestHandshakeFormula;

        /// <summary>
        /// 配方PLC点位组
        /// </summary>
        private IOPCGroup IOPCGroupFormula;

        /// <summary>
        /// 写配方计时器
        /// </summary>
        private Dountdown DountdownFormula;

        /// <summary>
        /// 写配方旗标操作执行交握中
        /// </summary>
        private bool isFormulaWrite = true;

        /// <summary>
        /// 读旗标操作执行交握中
        /// </summary>
        private bool isMeasurementFlag = true;

        /// <summary>
        /// 计量交握 开始计量
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMeasurementRun;

        /// <summary>
        /// 计量信号
        /// </summary>
        private IOPCGroup IOPCGroupMeasurementFlag;

        /// <summary>
        /// 计量计时器
        /// </summary>
        private Dountdown DountdownMeasurementFlag;


        /// <summary>
        /// 写配方
        /// </summary>
        private void InitLoadFormula()
        {
            try
            {
                // The group and its timer are built on a BackgroundWorker, so the constructor
                // returns before they exist. IOPCGroupFormula and DountdownFormula stay null until
                // DoWork has run, and a formula step that reaches them earlier throws into its own
                // catch.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The group is looked up on IDeviceChannel by FormulaGroupName, and
                            // its items are the NO.xx slots that FormulaWrite fills. Subscribing
                            // AsyncWriteComplete here is what routes each write issued in
                            // FormulaWrite back to IOPCGroupFormula_AsyncWriteComplete.
                            IOPCGroupFormula = IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.FormulaGroupName, null);
                            IOPCGroupFormula.AsyncWriteComplete += IOPCGroupFormula_AsyncWriteComplete;
                            // The timer is built with 90, and its expiry goes to
                            // DountdownFormula_TimeElapsedComplete, which clears the write guard
                            // and calls FormulaWrite again. FormulaWrite starts the timer right
                            // before each write, and the write completion stops it.
                            DountdownFormula = new Dountdown(90);
                            DountdownFormula.TimeElapsedComplete += DountdownFormula_TimeElapsedComplete;
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) => { worker.Dispose(); };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 执行配方写操作交握
        /// </summary>
        private void FormulaWrite()
        {
            try
            {
                // isFormulaWrite true means no formula write is pending. It is cleared just before
                // AsyncWrite and set back by the write completion or by the timer expiry. A call
                // made in between only logs and returns, so a second ReceiveONComplete cannot
                // start an overlapping write.
                if (!isFormulaWrite)
                {
                    arrLog = new ArrayList
                    {
                        "写入配方过程中........"
                    };
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                    return;
                }

                // Building and sending the formula runs on a Task, so FormulaWrite returns at
                // once. The outcome arrives later through IOPCGroupFormula_AsyncWriteComplete or
                // through the timer.
                Task Task = new Task(() =>
                  {
                      try
                      {
                          var listValue = new Dictionary<int, object>();
                          var listEmptyDetails = listEmptyFormulaDetails;
                          // Only the first scale formula whose ScaleType equals this scale's is
                          // used. With none, the else branch below skips the write and goes
                          // straight to GetRequestOFF, so the PLC exchange can still close.
                          var scaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft =>
                               ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();

                          // The group values are reset before the slots are filled. Only items
                          // matched for this formula go into listWriteItem, so slots beyond the
                          // last detail are not part of the write.
                          IOPCGroupFormula.ResetDeviceGroupValue();

                          List<Item> listWriteItem = new List<Item>();
                          if (scaleFormulaModel != null)
                          {
                              // The section to send is the first one still in DownloadFormula
                              // state. When none is left there is nothing to write, so the method
                              // only requests OFF and the exchange ends without a write; no
                              // section state changes.
                              var sectionFormulaModel = scaleFormulaModel.listSectionFormulas.Where(sms =>
                                  sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).FirstOrDefault();
                              if (sectionFormulaModel == null)
                              {
                                  IPLCRepuestHandshakeFormula.GetRequestOFF();
                                  return;
                              }

                              arrLog = new ArrayList();
                              int index = 1;
                              // Details are sent in ascending Sequence, and index counts 1, 2, 3
                              // over that order. The detail with the smallest Sequence lands in
                              // the NO.01 slots and the next in NO.02, whatever its Sequence
                              // number itself is.
                              foreach (FormulaDetailModel formulaDetailModel in sectionFormulaModel.listFormulaDetails.OrderBy(s => s.Sequence))
                              {
                                  //管道号
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "ConduitNo"))
                                  {
                                      // Slots are matched by item Name: index 1 formats as NO.01,
                                      // 9 as NO.09 and 12 as NO.12. The break takes only the first
                                      // match per Type, and a detail with no matching slot of this
                                      // Type sends nothing for it. ConduitNoSort is written as is,
                                      // without scaling.
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          item.Value = formulaDetailModel.ConduitNoSort;
                                          // Each write item carries only ClientHandle, Byte,
                                          // DecimalDigit and the computed Value, with Byte fixed
                                          // at 1; every field below repeats this pattern.
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  //设定值
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "SetValue"))
                                  {
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          // The decimal set value becomes a whole number in
                                          // fixed-point form: it is multiplied by 10 to the item's
                                          // DecimalDigit and floored. SetValue 12.345 with
                                          // DecimalDigit 2 gives 1234.5, floored to 1234. Unlike
                                          // the fields below, the result stays a decimal and is
                                          // not cast to int.
                                          item.Value = Math.Floor(formulaDetailModel.SetValue * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  //速度 (一段变速) 
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "Speed1"))
                                  {
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          // Speed uses the same scaling as the set value but is
                                          // cast to int after flooring: Speed 3.75 with
                                          // DecimalDigit 1 gives 37.5, which is sent as 37.
                                          item.Value = (int)Math.Floor(formulaDetailModel.Speed * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  //落差  
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "Drop"))
                                  {
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          // Drop uses the same floor-then-int scaling. With
                                          // DecimalDigit 0 the multiplier is 1 and any fraction is
                                          // dropped, so 2.9 is sent as 2.
                                          item.Value = (int)Math.Floor(formulaDetailModel.Drop * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  //停止重量
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "StopValue"))
                                  {
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          // StopValue follows the same floor-then-int scaling, so
                                          // StopValue 4.56 with DecimalDigit 1 gives 45.6 and is
                                          // sent as 45.
                                          item.Value = (int)Math.Floor(formulaDetailModel.StopValue * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  //允差下限
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "OverproofDown"))
                                  {
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          // The lower tolerance is scaled the same way. Math.Floor
                                          // rounds toward negative infinity, so -0.15 with
                                          // DecimalDigit 1 gives -1.5 and is sent as -2.
                                          item.Value = (int)Math.Floor(formulaDetailModel.OverproofDown * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  //允差上限
                                  foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "OverproofUp"))
                                  {
                                      if (string.Format("NO.{0:00}", index) == item.Name)
                                      {
                                          // The upper tolerance follows the same rule, so
                                          // OverproofUp 0.25 with DecimalDigit 1 gives 2.5 and is
                                          // sent as 2.
                                          item.Value = (int)Math.Floor(formulaDetailModel.OverproofUp * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                          listWriteItem.Add(new Item()
                                          {
                                              ClientHandle = item.ClientHandle,
                                              Byte = 1,
                                              DecimalDigit = item.DecimalDigit,
                                              Value = item.Value
                                          });
                                          break;
                                      }
                                  }

                                  // IsHelix chooses the extra fields. When it is false, the area
                                  // and barrel numbers are written unscaled; when it is true, only
                                  // Inch is written. The log line below reports every field either
                                  // way.
                                  if (!ScaleGroupParamModel.IsHelix)
                                  {
                                      //区号
                                      foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "AreaNo"))
                                      {
                                          if (string.Format("NO.{0:00}", index) == item.Name)
                                          {
                                              item.Value = formulaDetailModel.AreaNo;
                                              listWriteItem.Add(new Item()
                                              {
                                                  ClientHandle = item.ClientHandle,
                                                  Byte = 1,
                                                  DecimalDigit = item.DecimalDigit,
                                                  Value = item.Value
                                              });
                                              break;
                                          }
                                      }

                                      //桶号
                                      foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "BarrelNo"))
                                      {
                                          if (string.Format("NO.{0:00}", index) == item.Name)
                                          {
                                              item.Value = formulaDetailModel.BarrelNo;
                                              listWriteItem.Add(new Item()
                                              {
                                                  ClientHandle = item.ClientHandle,
                                                  Byte = 1,
                                                  DecimalDigit = item.DecimalDigit,
                                                  Value = item.Value
                                              });
                                              break;
                                          }
                                      }
                                  }

                                  //双绞机
                                  if (ScaleGroupParamModel.IsHelix)
                                  {
                                      // Inch is scaled like the other numeric fields and is sent
                                      // only for IsHelix scales.
                                      foreach (var item in IOPCGroupFormula.DeviceGroup.ListItems.Where(t => t.Type == "Inch"))
                                      {
                                          if (string.Format("NO.{0:00}", index) == item.Name)
                                          {
                                              item.Value = (int)Math.Floor(formulaDetailModel.Inch * Convert.ToDecimal(Math.Pow(10, item.DecimalDigit)));
                                              listWriteItem.Add(new Item()
                                              {
                                                  ClientHandle = item.ClientHandle,
                                                  Byte = 1,
                                                  DecimalDigit = item.DecimalDigit,
                                                  Value = item.Value
                                              });
                                              break;
                                          }
                                      }
                                  }
                                  // The format puts index in {12} and Inch in {13}, after the work
                                  // order fields, so the argument order differs from the text
                                  // order. Argument {9} joins BucketNo and BarrelNo with the text
                                  // PLC: between them.
                                  arrLog.Add(string.Format("磅秤:{0},下料顺序号：{12},管道号:{1},设置值:{2}，一段变速:{3},落差:{4}，停止重量:{5},允差下限:{6},允差上限:{7},寸动:{13},原料区号:{8},桶号:{9},工单编号:{10},批次:{11} send",
                                      ScaleGroupParamModel.ScaleType,
                                      formulaDetailModel.ConduitNoSort, formulaDetailModel.SetValue, formulaDetailModel.Speed, formulaDetailModel.Drop, formulaDetailModel.StopValue, formulaDetailModel.OverproofDown, formulaDetailModel.OverproofUp, formulaDetailModel.AreaNo,
                                      formulaDetailModel.BucketNo + "PLC:" + formulaDetailModel.BarrelNo, CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.CurrentBatch, index, formulaDetailModel.Inch));

                                  index++;
                              }

                              Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                              arrLog = new ArrayList();
                              arrLog.Add("开始写入配方数据");
                              Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                              // The guard is cleared and the timer started before AsyncWrite, so a
                              // completion or timeout that fires quickly finds them set and can
                              // reset them. Setting them after the call could overwrite that reset
                              // and block later writes.
                              isFormulaWrite = false;
                              DountdownFormula.Start();
                              // The group's TransactionID is passed as the request handle, and the
                              // completion handler does not read it. If no slot matched,
                              // listWriteItem is empty and an empty array is written.
                              IOPCGroupFormula.AsyncWrite(listWriteItem.ToArray(), IOPCGroupFormula.DeviceGroup.TransactionID);
                              arrLog = new ArrayList();
                              arrLog.Add("写入配方数据结束");
                              Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                          }
                          else
                          {
                              IPLCRepuestHandshakeFormula.GetRequestOFF();
                          }
                      }
                      catch (Exception e)
                      {
                          Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                      }

                  });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 配方写操作完成后返回指令
        /// </summary>
        /// <param name="ItemValues">磅点集合</param>
        /// <param name="requestHandle">用户句柄</param>
        private void IOPCGroupFormula_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The guard and timer are reset first, so the retry path below, which calls
                // FormulaWrite, is not turned away as still pending, and no stale timeout repeats
                // the write.
                isFormulaWrite = true;
                DountdownFormula.Stop();
                // A null result only resets the guard and timer: no retry is made and the exchange
                // is not advanced.
                if (ItemValues != null)
                {
                    // Success means no item came back with a false ResultID, and an empty array
                    // also passes this test.
                    if (ItemValues.Where(b => !b.ResultID).Count() == 0)
                    {
                        var scaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft =>
                                 ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();
                        if (scaleFormulaModel != null)
                        {
                            var sectionFormulaModel = scaleFormulaModel.listSectionFormulas.Where(sms =>
                                    sms.sectionFormulaState == SectionFormulaEnum.DownloadFormula).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                // Moving the section from DownloadFormula to Metering lets
                                // UpdateScaleActualValue find it when the weights are read back.
                                // It also stops FormulaWrite from picking the same section again.
                                sectionFormulaModel.sectionFormulaState = SectionFormulaEnum.Metering;
                                arrLog = new ArrayList();
                                arrLog.Add("PC 写入配方详细资料成功,修改段配方状态");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("段配方为空，当前逻辑有问题");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("磅秤配方为空，当前逻辑有问题");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                        }

                        arrLog = new ArrayList();
                        arrLog.Add("配方写入成功,开始获取配方下载 PLC Request OFF");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                        // GetRequestOFF is requested even when the scale or section formula is
                        // missing, so the exchange still moves on to RequestOFFComplete,
                        // ReceiveOFF and GetStartOFF.
                        IPLCRepuestHandshakeFormula.GetRequestOFF();
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入配方详细资料失败,重写写配方");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                        // A failed write starts over through FormulaWrite, which rebuilds the
                        // items from the current work order. The section is still in
                        // DownloadFormula, so the same section is sent again. Nothing in this
                        // class limits these retries.
                        FormulaWrite();
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 写入配方定时器
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void DountdownFormula_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // The timed-out write never reset the guard, so clearing it here is what lets the
                // FormulaWrite call below go through.
                isFormulaWrite = true;
                arrLog = new ArrayList();
                arrLog.Add("PC 写入配方详细资料失败,重写写配方,写入超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                FormulaWrite();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 计量启动事件
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPLCRepuestHandshakeFormula_DeviceActionComplete(object ActionEventArgs)
        {
            // This is the first step of the formula download exchange, reached when the PLC-side
            // handshake reports its request. The PC answers with ReceiveON, and that completion
            // continues in IPLCRepuestHandshakeFormula_ReceiveONComplete.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC 配方下载点位同时ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                arrLog = new ArrayList();
                arrLog.Add("开始写入PC 配方交握 TRUE");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                IPLCRepuestHandshakeFormula.ReceiveON();

            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 开始写入 True 成功
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeFormula_ReceiveONComplete(object ActionEventArgs)
        {
            // Writing starts only after ReceiveON has completed. If this completion arrives again
            // while a write is pending, FormulaWrite's own guard turns it away.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 配方下载信号开始写入 True 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                FormulaWrite();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 获取PLC Request Off Complete
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeFormula_RequestOFFComplete(Object ActionEventArgs)
        {
            // GetRequestOFF is issued after a successful write, or when there is nothing to send.
            // This handler is reached once that call reports the PLC request has gone OFF, and the
            // PC then drops its own acknowledgment with ReceiveOFF.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载 Requst OFF Complete,开始写入PC 配方交握OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                IPLCRepuestHandshakeFormula.ReceiveOFF();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 开始写入 False 成功
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        private void IPLCRepuestHandshakeFormula_ReceiveOFFComplete(object ActionEventArgs)
        {
            // With the PC acknowledgment OFF, GetStartOFF waits for the last PLC signal, and its
            // completion in StartOFFComplete ends the exchange.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 配方下载信号开始写入 False 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                IPLCRepuestHandshakeFormula.GetStartOFF();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// This is the last step of the formula download exchange. It only logs, because the
        /// section state was already moved on in the write completion.
        /// </summary>
        private void IPLCRepuestHandshakeFormula_StartOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 配方下载 Start OFF Complete,交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 初始化PLC交握
        /// </summary>
        private void InitLoadPLCHandShake()
        {
            // Unlike the other Init methods this runs synchronously in the constructor, so both
            // PLC-request handshakes exist once the constructor returns. Each handshake's five
            // events are wired to form a chain: DeviceActionComplete leads to ReceiveON,
            // ReceiveONComplete starts the work, and the work ends with GetRequestOFF.
            // RequestOFFComplete then leads to ReceiveOFF, and ReceiveOFFComplete leads to
            // GetStartOFF and StartOFFComplete.
            try
            {
                //获取 PLC 数据上传交握
                IPLCRepuestHandshakeDataUpload = IOPCServer.CreatePLCRepuestHandshake(IDeviceChannel, ScaleGroupParamModel.WeighingHandShakeGroupName);
                IPLCRepuestHandshakeDataUpload.DeviceActionComplete += IPLCRepuestHandshakeDataUpload_DeviceActionComplete;
                IPLCRepuestHandshakeDataUpload.ReceiveONComplete += IPLCRepuestHandshakeDataUpload_ReceiveONComplete;
                IPLCRepuestHandshakeDataUpload.ReceiveOFFComplete += IPLCRepuestHandshakeDataUpload_ReceiveOFFComplete;
                IPLCRepuestHandshakeDataUpload.StartOFFComplete += IPLCRepuestHandshakeDataUpload_StartOFFComplete;
                IPLCRepuestHandshakeDataUpload.RequestOFFComplete += IPLCRepuestHandshakeDataUpload_RequestOFFComplete;

                //获取 PLC 配方下载 交握
                IPLCRepuestHandshakeFormula = IOPCServer.CreatePLCRepuestHandshake(IDeviceChannel, ScaleGroupParamModel.FormulaHandShakeGroupName);
                // The formula handshake uses the same chain as the data upload one, with
                // FormulaWrite as the work step in place of GetWeighing.
                IPLCRepuestHandshakeFormula.DeviceActionComplete += IPLCRepuestHandshakeFormula_DeviceActionComplete;
                IPLCRepuestHandshakeFormula.ReceiveOFFComplete += IPLCRepuestHandshakeFormula_ReceiveOFFComplete;
                IPLCRepuestHandshakeFormula.ReceiveONComplete += IPLCRepuestHandshakeFormula_ReceiveONComplete;
                IPLCRepuestHandshakeFormula.RequestOFFComplete += IPLCRepuestHandshakeFormula_RequestOFFComplete;
                IPLCRepuestHandshakeFormula.StartOFFComplete += IPLCRepuestHandshakeFormula_StartOFFComplete;

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }
        #endregion

        #region 计量执行
        /// <summary>
        /// 计量执行
        /// </summary>
        /// <param name="ScaleType">磅秤号</param>
        /// <param name="MeasurementIndex">段落</param>
        public delegate void MeasurementActionEventArgs(ScaleType ScaleType, Int32 MeasurementIndex);
        public event MeasurementActionEventArgs OnMeasurementONComplete;
        public event MeasurementActionEventArgs OnMeasurementOFFComplete;
        /// <summary>
        /// 读取计量数据过程中
        /// </summary>
        private bool isWeighingRead = true;


        /// <summary>
        /// 称量上传
        /// </summary>
        public IPLCRepuestHandshake IPLCRepuestHandshakeDataUpload;

        /// <summary>
        /// 称量data组
        /// </summary>
        private IOPCGroup IOPCGroupWeighing;

        /// <summary>
        /// 称量计时器
        /// </summary>
        private Dountdown DountdownWeighing;


        /// <summary>
        /// 计量开始标志
        /// </summary>
        /// <param name="value">启动标志 0 关闭 or 1 开启</param>
        public void MeasurementStart(int value)
        {
            // isMeasurementFlag true means no flag write is in progress. While a write is under
            // way, a call only logs and returns, and the requested value is not queued.
            try
            {
                if (!isMeasurementFlag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入计量旗标过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType.ToString());
                    return;
                }

                // The write runs on a Task, so MeasurementStart returns before the flag is
                // written.
                Task Task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入计量旗标值{0}", value));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType.ToString());
                        // Every item in the flag group is given the same value, so one call sets
                        // all flags of the group to 0 or to 1.
                        IOPCGroupMeasurementFlag.DeviceGroup.ListItems.ForEach(v => v.Value = value);
                        // The timer is armed only around the SyncWrite. If the write blocks past
                        // the timer, DountdownMeasurementFlag_TimeElapsedComplete clears the guard
                        // and calls MeasurementStart(1).
                        isMeasurementFlag = false;
                        DountdownMeasurementFlag.Start();
                        // SyncWrite blocks this Task, so the guard and timer are reset right after
                        // it rather than in a completion handler. MeasurementRun only follows a
                        // write that did not throw.
                        IOPCGroupMeasurementFlag.SyncWrite(IOPCGroupMeasurementFlag.DeviceGroup.ListItems.ToArray());
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 写入计量旗标值{0}结束", value));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType.ToString());
                        isMeasurementFlag = true;
                        DountdownMeasurementFlag.Stop();
                        MeasurementRun();
                    }
                    catch (Exception e)
                    {
                        // On an exception the guard is reset and the timer stopped, but
                        // MeasurementRun is not called, so the measurement-start handshake does
                        // not begin.
                        isMeasurementFlag = true;
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        DountdownMeasurementFlag.Stop();
                    }

                });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// PLC 数据上传点位同时ON
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPLCRepuestHandshakeDataUpload_DeviceActionComplete(object ActionEventArgs)
        {
            // This is the first step of the weight upload exchange: the PLC's request is answered
            // with ReceiveON, and GetWeighing runs once that completes.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PLC 数据上传交握点位同时ON");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                arrLog = new ArrayList();
                arrLog.Add("开始写入PC 数据上传 TRUE");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                IPLCRepuestHandshakeDataUpload.ReceiveON();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 数据上传信号写入 True 成功
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPLCRepuestHandshakeDataUpload_ReceiveONComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传信号开始写入 True 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                // Weights are read only after the PC acknowledgment is ON, and the result of the
                // read reaches IOPCGroupWeighing_AsyncReadComplete.
                GetWeighing();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 获取PLC 数据上传 Request Off Complete
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPLCRepuestHandshakeDataUpload_RequestOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 数据上传 Requst OFF Complete,开始写入PC 数据上传OFF");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                // This is reached after UpdateScaleActualValue has asked for GetRequestOFF, and
                // the PC drops its acknowledgment next.
                IPLCRepuestHandshakeDataUpload.ReceiveOFF();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 数据上传信号写入 False 成功,触发计量完成事件
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPLCRepuestHandshakeDataUpload_ReceiveOFFComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 数据上传信号开始写入 False 成功");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                // OnMeteringComplete fires after the weights were applied to the section and the
                // PC acknowledgment is OFF, but before GetStartOFF. The event call is synchronous,
                // so a subscriber that blocks delays GetStartOFF.
                if (OnMeteringComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发计量完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                    OnMeteringComplete(ScaleGroupParamModel.ScaleType);
                }
                IPLCRepuestHandshakeDataUpload.GetStartOFF();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 获取PLC 数据上传 Start Off Complete,交握完成
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPLCRepuestHandshakeDataUpload_StartOFFComplete(object ActionEventArgs)
        {
            // This ends the upload exchange and only logs.
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("获取PLC 数据上传 Start OFF Complete,交握完成");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 获取保存 称量data 组(最好和旗标组关联，旗标组复位0，称量组读取，称量组复位0，先延时获取信号后，再获取data数据)
        /// </summary>
        private void InitLoadDataUpload()
        {
            try
            {
                // This group is built on a BackgroundWorker like the formula group, so
                // IOPCGroupWeighing and DountdownWeighing are null until DoWork has run.
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            IOPCGroupWeighing = IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.WeighingGroupName, null);
                            // The read completion handler receives the values that GetWeighing
                            // requests. The timer is also built with 90, and its expiry goes to
                            // DountdownWeighing_TimeElapsedComplete, which repeats the read.
                            IOPCGroupWeighing.AsyncReadComplete += IOPCGroupWeighing_AsyncReadComplete;
                            DountdownWeighing = new Dountdown(90);
                            DountdownWeighing.TimeElapsedComplete += DountdownWeighing_TimeElapsedComplete;
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) => { worker.Dispose(); };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 触发读取计量数据操作交握
        /// </summary>
        private void GetWeighing()
        {
            // isWeighingRead true means no read is pending. It is cleared just before AsyncRead
            // and set back by the read completion or by the timer expiry, and a call made in
            // between only logs and returns.
            try
            {
                //如果数据读取操作交握没有完成则返回
                if (!isWeighingRead)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("读取称量数据过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                    return;
                }

                //开始读取数据
                Task Task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始读取称量数据");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                        // The guard and timer are set before AsyncRead for the same reason as in
                        // FormulaWrite: a completion that arrives quickly must find them set so it
                        // can reset them.
                        isWeighingRead = false;
                        DountdownWeighing.Start();
                        // TransactionID is passed as the request handle, and the completion
                        // handler does not look at it.
                        IOPCGroupWeighing.AsyncRead(null, IOPCGroupWeighing.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("读取称量数据结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                    }
                });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 检查读取计量数据操作完成后返回数据
        /// </summary>
        /// <param name="ItemValues">磅点集合</param>
        /// <param name="requestHandle">用户句柄</param>
        private void IOPCGroupWeighing_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The guard and timer are reset first, so the retry in the else branch is not
                // rejected as pending.
                isWeighingRead = true;
                DountdownWeighing.Stop();
                // A null array or any false ResultID counts as failure and leads to GetWeighing
                // again without limit. Unlike the formula write completion, a null result is
                // retried here.
                if (ItemValues != null && ItemValues.Where(b => !b.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("获取重量成功，更新队列中相对应的桶的计量重量"));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);

                    // Three maps collect weight, high-speed and low-speed values for
                    // UpdateScaleActualValue. Each is keyed by detail position 1, 2, 3 and so on,
                    // in Sequence order.
                    Dictionary<int, double> dWeighingValues = new Dictionary<int, double>();
                    Dictionary<int, double> dHighSpeedValues = new Dictionary<int, double>();
                    Dictionary<int, double> dLowSpeedValues = new Dictionary<int, double>();
                    // Type comes from the group's own item list, matched to each returned item by
                    // ClientHandle. The inner break stops at the first returned item with that
                    // handle, and items of any other Type are skipped.
                    foreach (var groupItem in IOPCGroupWeighing.DeviceGroup.ListItems)
                    {
                        foreach (var item in ItemValues)
                        {
                            if (groupItem.ClientHandle == item.ClientHandle)
                            {
                                switch (groupItem.Type)
                                {
                                    case "Weighing":
                                        {
                                            if (!dWeighingValues.ContainsKey(groupItem.ClientHandle))
                                            {
                                                // Raw values are scaled back by 10 to the
                                                // DecimalDigit, so DecimalValue 1234 with
                                                // DecimalDigit 2 becomes 12.34. Weighing items use
                                                // their ClientHandle as the key, and ContainsKey
                                                // keeps the first value if a handle repeats.
                                                dWeighingValues.Add(groupItem.ClientHandle, item.DecimalValue / Math.Pow(10, item.DecimalDigit));
                                            }
                                            break;
                                        }
                                    case "HighSpeed":
                                        {
                                            // HighSpeed keys subtract 12 from the handle, and
                                            // LowSpeed keys subtract 24. A HighSpeed handle of 13
                                            // and a LowSpeed handle of 25 both land on key 1, the
                                            // same key as a Weighing item with handle 1, so all
                                            // three later update the first detail.
                                            if (!dHighSpeedValues.ContainsKey(groupItem.ClientHandle - 12))
                                            {
                                                dHighSpeedValues.Add(groupItem.ClientHandle - 12, item.DecimalValue / Math.Pow(10, item.DecimalDigit));
                                            }
                                            break;
                                        }
                                    case "LowSpeed":
                                        {
                                            if (!dLowSpeedValues.ContainsKey(groupItem.ClientHandle - 24))
                                            {
                                                dLowSpeedValues.Add(groupItem.ClientHandle - 24, item.DecimalValue / Math.Pow(10, item.DecimalDigit));
                                            }
                                            break;
                                        }
                                }
                                break;
                            }
                        }
                    }

                    // This is reached only on full success. The update itself runs on another Task
                    // and ends by asking for GetRequestOFF.
                    UpdateScaleActualValue(dWeighingValues, dHighSpeedValues, dLowSpeedValues);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取重量失败，重新获取");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                    GetWeighing();
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 更新当前磅秤实际值
        /// </summary>
        /// <param name="dWeighingValues">实际重量</param>
        /// <param name="dHighSpeedValues">高速度</param>
        /// <param name="dLowSpeedValues">低速度</param>
        private void UpdateScaleActualValue(Dictionary<int, double> dWeighingValues, Dictionary<int, double> dHighSpeedValues, Dictionary<int, double> dLowSpeedValues)
        {
            try
            {
                // This runs on a Task and works on the first section of this scale in Metering
                // state, which IOPCGroupFormula_AsyncWriteComplete set after the formula was
                // accepted.
                Task Task = new Task(() =>
                {
                    try
                    {
                        //写入称量重量
                        var scaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft =>
                                 ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();

                        if (scaleFormulaModel != null)
                        {
                            var sectionFormulaModel = scaleFormulaModel.listSectionFormulas.Where(sms =>
                                sms.sectionFormulaState == SectionFormulaEnum.Metering).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                var listWeighingRecord = new List<WeighingRecordModel>();

                                // i walks the detail positions in Sequence order, the same order
                                // FormulaWrite used for NO.01, NO.02 and so on. The values read
                                // with key i + 1 therefore go back to the detail that was written
                                // into that slot.
                                for (int i = 0; i < sectionFormulaModel.listFormulaDetails.Count; i++)
                                {
                                    var formulaDetail = sectionFormulaModel.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[i];
                                    // Details with SetValue 0 or less get no record, and their
                                    // ActualValue and times are left as they were.
                                    if (formulaDetail != null && formulaDetail.SetValue > 0)
                                    {
                                        var record = new WeighingRecordModel();
                                        record.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                        // WeighingValue starts from the detail's previous
                                        // ActualValue and is replaced only when a weight with key
                                        // i + 1 was read. If none was read, the record carries the
                                        // old value.
                                        record.WeighingValue = formulaDetail.ActualValue;
                                        // The record stores AreaNo plus one, so a detail whose
                                        // AreaNo is 0 is saved as 1.
                                        record.AreaNo = formulaDetail.AreaNo + 1;
                                        record.Batch = CurrentWorkOrder.CurrentBatch;
                                        record.BucketNo = formulaDetail.BarrelNo;
                                        record.ChannelNo = formulaDetail.ConduitNoSort;
                                        record.MaterialNo = formulaDetail.MaterialNo;
                                        record.ScaleNo = ((int)ScaleGroupParamModel.ScaleType).ToString();
                                        record.StepNo = sectionFormulaModel.Section;
                                        // StartTime is stored as text down to milliseconds, in
                                        // year-month-day hour:minute:second.fff form.
                                        record.StartTime = formulaDetail.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                        foreach (int i1 in dWeighingValues.Keys)
                                        {
                                            if (i1 == i + 1)
                                            {
                                                // The read weight overwrites the detail's
                                                // ActualValue as well as the record's value, so the
                                                // work order in memory keeps it. MiddleCheckStart
                                                // later sums ActualValue across a section's details.
                                                formulaDetail.ActualValue = (decimal)dWeighingValues[i1];
                                                record.WeighingValue = (decimal)dWeighingValues[i1];
                                                break;
                                            }
                                        }
                                        foreach (int i2 in dHighSpeedValues.Keys)
                                        {
                                            if (i2 == i + 1)
                                            {
                                                // Casting to int truncates toward zero, so a read
                                                // value of 3.7 is stored as 3 in both the detail and
                                                // the record.
                                                formulaDetail.HighSpeedTime = (int)dHighSpeedValues[i2];
                                                record.HighSpeedTime = (int)dHighSpeedValues[i2];
                                                break;
                                            }
                                        }

                                        foreach (int i3 in dLowSpeedValues.Keys)
                                        {
                                            if (i3 == i + 1)
                                            {
                                                formulaDetail.LowSpeedTime = (int)dLowSpeedValues[i3];
                                                record.LowSpeedTime = (int)dLowSpeedValues[i3];
                                                break;
                                            }
                                        }
                                        listWeighingRecord.Add(record);

                                        arrLog = new ArrayList();
                                        arrLog.Add(string.Format("称重,工单编号:{0},批次号:{1},段:{2},原料编号:{3},设定重量:{4},计量重量:{5}",
                                            CurrentWorkOrder.WorkOrderNo,
                                            CurrentWorkOrder.CurrentBatch,
                                            sectionFormulaModel.Section,
                                            formulaDetail.MaterialNo,
                                            formulaDetail.SetValue,
                                            formulaDetail.ActualValue));
                                        arrLog.Add(string.Format("{0}称量记录  {1} {2}",
                                            ScaleGroupParamModel.ScaleType,
                                            formulaDetail.ConduitNo,
                                            formulaDetail.ActualValue));
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                                    }
                                }

                                if (listWeighingRecord.Count > 0)
                                {
                                    // The records are handed out only if a subscriber exists;
                                    // otherwise they are dropped, though the section still moves
                                    // to Discharge below.
                                    if (WeighingRecord != null)
                                    {
                                        arrLog = new ArrayList();
                                        arrLog.Add("计量完成，触发保存数据事件");
                                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                                        WeighingRecord(ScaleGroupParamModel.ScaleType, listWeighingRecord);
                                    }
                                }
                                else
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("计量完成，没有需要保存的原料重量");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                                }
                                // The section leaves Metering for Discharge whether or not any
                                // record was produced, so a second weight read will not find this
                                // section again.
                                sectionFormulaModel.sectionFormulaState = SectionFormulaEnum.Discharge;
                                arrLog.Add("PC 修改段计量状态为排料状态");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                            }
                            else
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("段配方为空,程序逻辑有问题");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                            }
                        }
                        else
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("磅秤配方为空,程序逻辑有问题");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.WeighingGroupName);
                        }
                        // GetRequestOFF is requested on every path that does not throw, including
                        // a missing scale or section formula, so the upload exchange proceeds to
                        // its OFF steps. An exception skips it.
                        IPLCRepuestHandshakeDataUpload.GetRequestOFF();
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                    }
                });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        ///  读取计量数据定时器
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void DountdownWeighing_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // The timed-out read never reset the guard, so clearing it here is what lets the
                // GetWeighing call go through.
                isWeighingRead = true;
                arrLog = new ArrayList();
                arrLog.Add("PC 读取称量纪录失败,重写读取称量纪录,读取超时");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + ScaleGroupParamModel.FormulaGroupName);
                GetWeighing();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 计量Run
        /// </summary>
        private void MeasurementRun()
        {
            try
            {
                // A BackgroundWorker in InitLoadMeasurementStart sets
                // IPCRequestHandshakeMeasurementRun, and until it has, this method does nothing.
                if (IPCRequestHandshakeMeasurementRun != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行计量启动交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.MeasurementStartGroupName);
                            // DeviceAction starts the PC-request handshake, and its completion
                            // raises OnMeteringStart through
                            // IPCRequestHandshakeMeasurementRun_DeviceActionComplete.
                            IPCRequestHandshakeMeasurementRun.DeviceAction();
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }

                    });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        private void DountdownMeasurementFlag_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                // This runs when a flag SyncWrite did not finish before the timer expired. The
                // guard is cleared so the MeasurementStart call is accepted, and the repeated
                // write always uses 1.
                isMeasurementFlag = true;
                DountdownMeasurementFlag.Stop();
                MeasurementStart(1);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 初始化计量启动交握
        /// </summary>
        private void InitLoadMeasurementStart()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The PC-request handshake and the flag group are created together.
                            // The flag group has no completion handler because MeasurementStart
                            // writes it with SyncWrite, and the timer, built with 90, only guards
                            // that write.
                            IPCRequestHandshakeMeasurementRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, ScaleGroupParamModel.MeasurementStartGroupName);
                            IPCRequestHandshakeMeasurementRun.DeviceActionComplete += IPCRequestHandshakeMeasurementRun_DeviceActionComplete;
                            IOPCGroupMeasurementFlag = IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.MeasurementFlagGroupName, null);
                            DountdownMeasurementFlag = new Dountdown(90);
                            DountdownMeasurementFlag.TimeElapsedComplete += DountdownMeasurementFlag_TimeElapsedComplete;
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) => { worker.Dispose(); };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 计量执行交握完成事件
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPCRequestHandshakeMeasurementRun_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行计量启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.MeasurementStartGroupName);
                if (OnMeteringStart != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发计量开始事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.MeasurementStartGroupName);
                    OnMeteringStart(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }
        #endregion

        #region 排料
        /// <summary>
        /// 保存称量记录事件
        /// </summary>
        /// <param name="ScaleType">磅秤号</param>
        /// <param name="listWeighingRecordModels">称量记录事件</param>
        public delegate void WeighingRecordEventArgs(ScaleType ScaleType, List<WeighingRecordModel> listWeighingRecordModels);

        /// <summary>
        /// 排料完成事件
        /// </summary>
        /// <param name="ScaleType">磅秤号</param>
        /// <returns></returns>
        public event ScaleActionEventArgs OnDischargeFlagComplete;

        /// <summary>
        /// 排料启动事件
        /// </summary>
        public event ScaleActionEventArgs OnDischargeStart;

        /// <summary>
        /// 排料完成事件
        /// </summary>
        public event ScaleActionEventArgs OnDischargeComplete;

        /// <summary>
        /// 称量记录事件
        /// </summary>
        public event WeighingRecordEventArgs WeighingRecord;

        /// <summary>
        /// 条码称量记录
        /// </summary>
        public event WeighingRecordEventArgs BarcodeWeighingRecord;

        /// <summary>
        /// 写入排料 旗标操作执行交握中
        /// </summary>
        private bool isDischargeFlag = true;

        /// <summary>
        /// 排料交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeDischargeRun;

        /// <summary>
        /// 排料信号
        /// </summary>
        private IOPCGroup IOPCGroupDischargeFlag;

        /// <summary>
        /// 管道称量组
        /// </summary>
        private Group<Item>[] OPCGroupConduitWeighing;

        /// <summary>
        /// 管道称量di
        /// </summary>
        private IOPCGroup[] IOPCGroupConduitWeighing;

        /// <summary>
        /// 排料计时器
        /// </summary>
        private Dountdown DountdownDischargeFlag;

        /// <summary>
        /// 排料开始标志
        /// </summary>
        /// <param name="value">启动标志 0 关闭 or 1 开启</param>
        public void DischargeFlag(int value)
        {
            // isDischargeFlag true means no flag write is pending. During a write, a new call only
            // logs and returns, so a request for a different value is dropped rather than queued.
            try
            {
                if (!isDischargeFlag)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入排料旗标过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                    return;
                }

                Task Task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 开始写入排料旗标值{0}", value));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                        // Every item in the discharge flag group receives the same value.
                        IOPCGroupDischargeFlag.DeviceGroup.ListItems.ForEach(v => v.Value = value);
                        isDischargeFlag = false;
                        // The value is given to Start, and
                        // DountdownDischargeFlag_TimeElapsedComplete parses the first argument it
                        // receives as the value to write again.
                        DountdownDischargeFlag.Start(value);
                        // The request handle encodes the value as TransactionID + value:
                        // TransactionID 5 and value 1 give 6. On a failed write, the completion
                        // subtracts TransactionID to get 1 back and retries with it.
                        IOPCGroupDischargeFlag.AsyncWrite(IOPCGroupDischargeFlag.DeviceGroup.ListItems.ToArray(), IOPCGroupDischargeFlag.DeviceGroup.TransactionID + value);
                        arrLog = new ArrayList();
                        arrLog.Add(string.Format("PC 写入排料旗标值{0}结束", value));
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                    }
                    catch (Exception e)
                    {
                        // On an exception only the guard is reset. If the exception came after
                        // Start, the timer is not stopped here, and its expiry calls DischargeFlag
                        // again.
                        isDischargeFlag = true;
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                    }

                });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 排料旗标
        /// </summary>
        /// <param name="ItemValues">磅点集合</param>
        /// <param name="requestHandle">用户句柄</param>
        private void IOPCGroupDischargeFlag_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The guard and timer are reset first, so the retry below is accepted.
                isDischargeFlag = true;
                DountdownDischargeFlag.Stop();
                if (ItemValues != null)
                {
                    // An empty array counts as success, and a null array leads to nothing at all,
                    // not even a retry.
                    if (ItemValues.Where(b => !b.ResultID).Count() == 0)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入排料旗标 成功");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");

                        // OnDischargeFlagComplete is raised only on success, and its Boolean
                        // return is ignored.
                        if (OnDischargeFlagComplete != null)
                        {
                            OnDischargeFlagComplete(ScaleGroupParamModel.ScaleType);
                        }
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("PC 写入排料旗标 失败,重新写入");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                        int value;
                        int.TryParse(requestHandle.ToString(), out value);
                        DischargeFlag(value - IOPCGroupDischargeFlag.DeviceGroup.TransactionID);
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 排料旗标定时器
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void DountdownDischargeFlag_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                isDischargeFlag = true;
                // Only a timer call with at least one argument repeats the write. With null or
                // empty arguments the guard is just cleared, so the next DischargeFlag call
                // proceeds. An unparsable first argument leaves value at 0, and 0 is written.
                if (ActionEventArgs != null && ActionEventArgs.Count() > 0)
                {
                    int value;
                    int.TryParse(ActionEventArgs[0].ToString(), out value);
                    DischargeFlag(value);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 初始化排料交握
        /// </summary>
        private void InitLoadDischargeStart()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // Discharge uses a PC-request handshake plus a flag group whose async
                            // writes complete in IOPCGroupDischargeFlag_AsyncWriteComplete. Like
                            // the others, these exist only after the BackgroundWorker has run.
                            IPCRequestHandshakeDischargeRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, ScaleGroupParamModel.DischargeStartGroupName);
                            IPCRequestHandshakeDischargeRun.DeviceActionComplete += IPCRequestHandshakeDischargeRun_DeviceActionComplete;
                            IOPCGroupDischargeFlag = IOPCServer.CreateGroup(IDeviceChannel, ScaleGroupParamModel.DischargeFlagGroupName, null);
                            IOPCGroupDischargeFlag.AsyncWriteComplete += IOPCGroupDischargeFlag_AsyncWriteComplete;
                            DountdownDischargeFlag = new Dountdown(90);
                            DountdownDischargeFlag.TimeElapsedComplete += DountdownDischargeFlag_TimeElapsedComplete;
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) => { worker.Dispose(); };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 排料交握执行
        /// </summary>
        public void DischargeRun()
        {
            try
            {
                if (IPCRequestHandshakeDischargeRun != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行排料启动交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                            // result is overwritten by the OnDischargeStart answer, and
                            // DeviceAction runs only when it is true. With several subscribers the
                            // last one's return value decides. With none, the invocation throws
                            // into the catch below and DeviceAction is not reached.
                            bool result = true;
                            arrLog = new ArrayList();
                            arrLog.Add("触发排料交握开始事件");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                            result = OnDischargeStart(ScaleGroupParamModel.ScaleType);
                            if (result)
                            {
                                IPCRequestHandshakeDischargeRun.DeviceAction();
                            }
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }

                    });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 排料执行交握完成事件
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPCRequestHandshakeDischargeRun_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行排料启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                // This is raised when the discharge PC handshake started by DischargeRun
                // completes.
                if (OnDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发排料交握完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                    OnDischargeComplete(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 初始化计算条码重量交握
        /// </summary>
        private void InitLoadConduitWeighing()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The conduit group is found by name among the channel's configured
                            // groups. If none matches, iOPCGroup is null, the exception on the
                            // next line is logged, and both conduit arrays stay unset.
                            List<Group<Item>> listChannel = this.IDeviceChannel.ListItems;
                            Group<Item> iOPCGroup = listChannel.Where(n => n.Name == ScaleGroupParamModel.ConduitWeighingGroupName).FirstOrDefault();

                            // Each item of the configured group becomes its own single-item Group
                            // with the parent's settings copied, so each conduit can be read alone
                            // with its own request handle.
                            OPCGroupConduitWeighing = new Group<Item>[iOPCGroup.ListItems.Count];
                            for (int i = 0; i < iOPCGroup.ListItems.Count; i++)
                            {
                                if (OPCGroupConduitWeighing.Count() > i)
                                {
                                    OPCGroupConduitWeighing[i] = new Group<Item>();
                                    OPCGroupConduitWeighing[i].ListItems = new List<Item>();
                                    // The split group's name is the parent name followed by the
                                    // item's ClientHandle, which keeps the names distinct as long
                                    // as the handles differ.
                                    OPCGroupConduitWeighing[i].Name = iOPCGroup.Name + iOPCGroup.ListItems[i].ClientHandle;
                                    OPCGroupConduitWeighing[i].DataChange = iOPCGroup.DataChange;
                                    OPCGroupConduitWeighing[i].Read = iOPCGroup.Read;
                                    OPCGroupConduitWeighing[i].Sort = iOPCGroup.Sort;
                                    OPCGroupConduitWeighing[i].TransactionID = iOPCGroup.TransactionID;
                                    OPCGroupConduitWeighing[i].UpdateRate = iOPCGroup.UpdateRate;
                                    OPCGroupConduitWeighing[i].Write = iOPCGroup.Write;
                                    var item = new Item();
                                    // The channel name and a dot are placed in front of the
                                    // configured ItemID.
                                    item.ItemID = this.IDeviceChannel.Name + "." + iOPCGroup.ListItems[i].ItemID;
                                    item.ClientHandle = iOPCGroup.ListItems[i].ClientHandle;
                                    item.Name = iOPCGroup.ListItems[i].Name;
                                    item.Byte = iOPCGroup.ListItems[i].Byte;
                                    item.DecimalDigit = iOPCGroup.ListItems[i].DecimalDigit;
                                    OPCGroupConduitWeighing[i].ListItems.Add(item);
                                }
                            }

                            // Array position i maps to the i-th configured item, so a ConduitNo of
                            // n in GetConduitWeighing reads position n - 1. Every split group
                            // reports to ConduitWeighing_AsyncReadComplete.
                            IOPCGroupConduitWeighing = new IOPCGroup[iOPCGroup.ListItems.Count];
                            for (int i = 0; i < IOPCGroupConduitWeighing.Count(); i++)
                            {
                                if (OPCGroupConduitWeighing.Count() > i)
                                {
                                    IOPCGroupConduitWeighing[i] = IOPCServer.CreateGroup(OPCGroupConduitWeighing[i], null);
                                    IOPCGroupConduitWeighing[i].AsyncReadComplete += new AsyncReadCompleteEventHandler(ConduitWeighing_AsyncReadComplete);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) => { worker.Dispose(); };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 计算条码重量
        /// </summary>
        /// <param name="ConduitNo">管道号</param>
        /// <param name="weighingRecordModel">称量记录</param>
        public void GetConduitWeighing(int ConduitNo, WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // This runs on a Task. The result comes back in ConduitWeighing_AsyncReadComplete,
                // with weighingRecordModel passed through as the request handle.
                Task task = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始读取管道称量数据");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + "MeasuringSignals");
                        // ConduitNo has to lie between 1 and the number of split groups. Above
                        // that range nothing is read and no event follows, while 0 or less makes
                        // the index throw into the catch.
                        if (IOPCGroupConduitWeighing.Count() >= ConduitNo)
                        {
                            IOPCGroupConduitWeighing[ConduitNo - 1].AsyncRead(null, weighingRecordModel);
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("读取管道称量数据结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + "MeasuringSignals");
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 检查读取管道称量数据操作完成后返回数据
        /// </summary>
        /// <param name="ItemValues">磅点集合</param>
        /// <param name="requestHandle">用户句柄(称量记录实体)</param>
        private void ConduitWeighing_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // A failure, including a null array, is only logged: no retry is made and
                // BarcodeWeighingRecord is not raised.
                if (ItemValues != null && ItemValues.Where(b => !b.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取管道重量成功，计算条码重量");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + "MeasuringSignals");
                    // The handle is the same WeighingRecordModel object given to
                    // GetConduitWeighing, so its WeighingValue is set in place on the caller's
                    // object.
                    WeighingRecordModel weighingRecordModel = (WeighingRecordModel)requestHandle;
                    // Only the first returned item is used, scaled like the other reads:
                    // DecimalValue 502 with DecimalDigit 1 gives 50.2. The double is turned into
                    // text and then parsed as a decimal.
                    weighingRecordModel.WeighingValue = decimal.Parse((ItemValues.FirstOrDefault().DecimalValue / Math.Pow(10, ItemValues.FirstOrDefault().DecimalDigit)).ToString());
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("开始获取称重,工单编号:{0},批次号:{1},段:{2},原料编号:{3},称量重量:{4}",
                        weighingRecordModel.WorkOrderNo, weighingRecordModel.Batch, weighingRecordModel.StepNo, weighingRecordModel.MaterialNo, weighingRecordModel.WeighingValue));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + "MeasuringSignals");
                    UpdateBarcodeWeighing(weighingRecordModel);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取管道重量失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + "MeasuringSignals");
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 更新买标实际值
        /// </summary>
        /// <param name="weighingRecordModel">称量记录</param>
        private void UpdateBarcodeWeighing(WeighingRecordModel weighingRecordModel)
        {
            try
            {
                // The event is raised on a Task. The single record is wrapped in a one-element
                // list to fit WeighingRecordEventArgs, and with no subscriber nothing happens.
                Task Task = new Task(() =>
                {
                    try
                    {
                        if (BarcodeWeighingRecord != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("触发计算条码事件");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.ScaleLog, ScaleGroupParamModel.ScaleType + "MeasuringSignals");
                            BarcodeWeighingRecord(ScaleGroupParamModel.ScaleType, new List<WeighingRecordModel>() { weighingRecordModel });
                        }
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                    }
                });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }
        #endregion

        #region 中间桶复秤
        /// <summary>
        /// 复秤记录事件
        /// </summary>
        public delegate void MiddleCheckWeighingRecordEventArgs(ScaleType ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel);

        /// <summary>
        ///中间桶复秤称开始事件
        /// </summary>
        public event ScaleActionEventArgs OnMiddleCheckStart;

        /// <summary>
        /// 中间桶复秤完成事件
        /// </summary>
        public event ScaleActionEventArgs OnMiddleCheckComplete;

        /// <summary>
        /// 中间桶排料开始事件
        /// </summary>
        public event ScaleActionEventArgs OnMiddleDischargeStart;

        /// <summary>
        /// 中间桶排料完成事件
        /// </summary>
        public event ScaleActionEventArgs OnMiddleDischargeComplete;

        /// <summary>
        /// 中间桶排料交握
        /// </summary>
        private IPCRequestHandshake IPCRequestHandshakeMiddleDischargeRun;

        /// <summary>
        /// 保存称量记录事件
        /// </summary>
        public event MiddleCheckWeighingRecordEventArgs MiddleCheckWeighingRecord;

        /// <summary>
        /// Raises OnMiddleCheckStart, then looks for this scale's first section in MiddleChecking
        /// state. Only when such a section is found does it move it to MiddleDischarge, raise
        /// MiddleCheckWeighingRecord and raise OnMiddleCheckComplete. All of this runs on a Task,
        /// so the events fire off the caller's thread.
        /// </summary>
        public void MiddleCheckStart()
        {
            try
            {
                Task Task = new Task(() =>
                {
                    try
                    {
                        if (OnMiddleCheckStart != null)
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("触发中间桶较秤开始事件");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                            OnMiddleCheckStart(ScaleGroupParamModel.ScaleType);
                        }

                        var scaleFormulaModel = CurrentWorkOrder.listScaleFormulas.Where(ft =>
                                 ft.ScaleType == ScaleGroupParamModel.ScaleType).FirstOrDefault();
                        if (scaleFormulaModel != null)
                        {
                            var sectionFormulaModel = scaleFormulaModel.listSectionFormulas.Where(sms =>
                                sms.sectionFormulaState == SectionFormulaEnum.MiddleChecking).FirstOrDefault();
                            if (sectionFormulaModel != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("修改计量状态为中间桶排料状态");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");

                                // The state change comes before the record event, so a handler
                                // that reads the section states already sees MiddleDischarge.
                                sectionFormulaModel.sectionFormulaState = SectionFormulaEnum.MiddleDischarge;
                                if (MiddleCheckWeighingRecord != null)
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("触发复秤记录事件");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                                    // SettingValue and WeighingValue are sums over all of the
                                    // section's details, including any with SetValue 0. Details
                                    // set to 10 and 5 and read as 9.8 and 5.1 give 15 and 14.9.
                                    // RecheckingValue is RealTimeValue's MiddleScaleValue at this
                                    // moment.
                                    MiddleCheckWeighingRecord(ScaleGroupParamModel.ScaleType, new WeighingRecheckRecordModel()
                                    {
                                        WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                                        Batch = CurrentWorkOrder.CurrentBatch,
                                        ScaleNo = ((int)ScaleGroupParamModel.ScaleType),
                                        StepNo = sectionFormulaModel.Section,
                                        SettingValue = sectionFormulaModel.listFormulaDetails.Sum(w => w.SetValue),
                                        WeighingValue = sectionFormulaModel.listFormulaDetails.Sum(w => w.ActualValue),
                                        RecheckingValue = RealTimeValue.MiddleScaleValue
                                    });
                                }
                                if (OnMiddleCheckComplete != null)
                                {
                                    arrLog = new ArrayList();
                                    arrLog.Add("触发中间桶较秤完成事件");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                                    OnMiddleCheckComplete(ScaleGroupParamModel.ScaleType);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                    }
                });
                Task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }


        /// <summary>
        /// 初始化中间桶排料交握
        /// </summary>
        private void InitLoadMiddleDischargeStart()
        {
            try
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The middle-bucket discharge handshake is created on a
                            // BackgroundWorker and stays null until then, which
                            // MiddleDischargeStart tests for.
                            IPCRequestHandshakeMiddleDischargeRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, ScaleGroupParamModel.MiddleDischargeStartGroupName);
                            IPCRequestHandshakeMiddleDischargeRun.DeviceActionComplete += IPCRequestHandshakeMiddleDischargeRun_DeviceActionComplete;
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) => { worker.Dispose(); };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// Raises OnMiddleDischargeStart when it has a subscriber, then always calls DeviceAction.
        /// Unlike DischargeRun, no return value gates the handshake. Completion raises
        /// OnMiddleDischargeComplete, and nothing happens while the handshake is still null.
        /// </summary>
        public void MiddleDischargeStart()
        {
            try
            {
                if (IPCRequestHandshakeMiddleDischargeRun != null)
                {
                    Task task = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行中间桶排料交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                            if (OnMiddleDischargeStart != null)
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("触发中间桶排料开始事件");
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                                OnMiddleDischargeStart(ScaleGroupParamModel.ScaleType);
                            }
                            IPCRequestHandshakeMiddleDischargeRun.DeviceAction();
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
                        }

                    });
                    task.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ErrorLog);
            }
        }

        /// <summary>
        /// 排料执行交握完成事件
        /// </summary>
        /// <param name="ActionEventArgs">参数</param>
        private void IPCRequestHandshakeMiddleDischargeRun_DeviceActionComplete(Object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行中间桶排料交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                // This is reached when the handshake begun in MiddleDischargeStart completes.
                if (OnMiddleDischargeComplete != null)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("触发中间桶排料完成事件");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandshakeLog, ScaleGroupParamModel.ScaleType + "Discharge");
                    OnMiddleDischargeComplete(ScaleGroupParamModel.ScaleType);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.ErrorLog);
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ScaleGroupParamModel">磅秤参数</param>
        /// <param name="IOPCServer">OPCServer服务</param>
        /// <param name="IDeviceChannel">OPCServer设备通道</param>
        /// <param name="systemSetting">系统设置</param>
        /// <param name="CurrentWorkOrder">当前工单</param>
        /// <param name="RealTimeValue">实时称量</param>
        public AutomaticScalesEx(ScaleGroupParamModel ScaleGroupParamModel, IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemSetting systemSetting, WorkOrderModel CurrentWorkOrder, ScaleRealTimeNotify RealTimeValue)
        {
            // All fields are assigned before the Init calls, because those methods and their
            // background workers read ScaleGroupParamModel, IOPCServer and IDeviceChannel. Only
            // InitLoadPLCHandShake finishes within the constructor. The other six start
            // BackgroundWorkers whose groups, handshakes and timers appear later and in any order,
            // so the public methods may meet null members right after construction.
            this.ScaleGroupParamModel = ScaleGroupParamModel;
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            this.systemSetting = systemSetting;
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.RealTimeValue = RealTimeValue;

            //PLC 交握
            InitLoadPLCHandShake();

            //下载配方
            InitLoadFormula();

            //上传重量
            InitLoadDataUpload();

            //计量启动
            InitLoadMeasurementStart();

            //排料交握
            InitLoadDischargeStart();

            //中间桶排料 交握
            InitLoadMiddleDischargeStart();

            //计算条码重量交握
            InitLoadConduitWeighing();
        }
        #endregion

        #region 释放资源
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            //称重 交握
            ((IDisposable)this.IPLCRepuestHandshakeDataUpload).Dispose();

            //下载配方交握
            ((IDisposable)this.IPLCRepuestHandshakeFormula).Dispose();

            //排料交握
            ((IDisposable)this.IPCRequestHandshakeDischargeRun).Dispose();

            //计量交握
            ((IDisposable)this.IPCRequestHandshakeMeasurementRun).Dispose();

            //中间桶排料交握
            ((IDisposable)this.IPCRequestHandshakeMiddleDischargeRun).Dispose();

            //旗标
            this.isDischargeFlag = true;

            //配方
            this.isFormulaWrite = true;

            //计量数据
            this.isMeasurementFlag = true;

            //读取称量
            this.isWeighingRead = true;
        }
        #endregion
    }
}
