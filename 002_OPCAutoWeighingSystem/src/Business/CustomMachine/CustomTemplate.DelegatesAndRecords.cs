/*
 * Connects the weighing control to the business layer. Most methods here hand their work to a new
 * BackgroundWorker, log any exception from it and dispose the worker in its completion callback,
 * so callers return at once and are never told whether the work succeeded. The completion
 * callbacks carry the follow-up steps: raising the work-order change delegate after a state
 * update, and switching off the previous material and refreshing stock after a real-time record.
 * quickWeighingMaterialMeter builds the record for one metering step from the current work order
 * and queues it on the matching scale; AddRealTimeWeighingRecord later parses that record's
 * ScaleNo string back into a scale type. Workorder_FormularList_ItemLanguage fills display text on
 * process configs from language tables, and the two GetMaterialWeight methods copy bin weight and
 * barcode into each scale's real-time values.
 */
using AutoScale.BLL;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoScale.Model.MES;
using AutoScale.Model.XML;
using OPC.AutoWeighingSystem.Business.Common.AppSettings;
using OPC.AutoWeighingSystem.Business.Common.PlatformMessage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.XMLS;
using OPC.AutoWeighingSystem.Business.CustomModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DeviceService.Business.Business;


namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        /// <summary>
        /// 加料完成事件
        /// </summary>
        /// <param name="MaterialNo"></param>
        /// <param name="MaterialWeight"></param>
        public delegate void MaterialMeterChangeEventArgs(string MaterialNo, decimal MaterialWeight, int Batch);
        /// <summary>
        /// 工单切换完成事件
        /// </summary>
        /// <param name="strWorkOrderNo"></param>
        public delegate void WorkOrderChangeEventArgs(string strWorkOrderNo, int OrderState);
        /// <summary>
        /// 加料开启事件
        /// </summary>
        public delegate void WorkBatchEventArgs();

        /// <summary>
        /// 快速上料开关量投入处理方法
        /// </summary>
        /// <param name="ScaleType"></param>
        /// <param name="MeasurementIndex"></param>
        public void quickWeighingMaterialMeter(SystemEnum.ScaleType ScaleType, int MeasurementIndex)
        {
            // Each call creates a fresh worker, so several metering signals can be processed at
            // the same time. Each worker disposes itself in its completion callback.
            BackgroundWorker backgroundWorkerMaterialMeter = null;
            backgroundWorkerMaterialMeter = new BackgroundWorker();
            backgroundWorkerMaterialMeter.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    FormulaDetailModel bucketNumber = null;
                    // Only the first formula of the requested scale type is used. If there is
                    // none, nothing is queued and the worker ends without logging.
                    ScaleFormulaModel scaleFormula = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleType == ScaleType).FirstOrDefault();
                    if (scaleFormula != null)
                    {
                        // Only the first section currently in the Metering state is used. A scale
                        // with no metering section produces no record.
                        SectionFormulaModel sectionFormula = scaleFormula.listSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.Metering).FirstOrDefault();
                        if (sectionFormula != null)
                        {
                            // MeasurementIndex is 1-based: index n picks the nth detail in
                            // Sequence order, so it must lie between 1 and the detail count. An
                            // index above the count skips the step. An index of 0 or less makes
                            // the list indexer below throw, and that exception is only logged.
                            if (sectionFormula.listFormulaDetails.Count >= MeasurementIndex)
                            {
                                //料斗得到
                                bucketNumber = sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex - 1];

                                WeighingRecordModel writeWeigingRecord = new WeighingRecordModel();

                                // The step is final when it is the last detail in sequence order,
                                // or when the next detail has SetValue 0. Example: four details
                                // with SetValues 5, 3, 0, 2. Index 2 gives true because detail 3
                                // is 0, index 1 gives false, and index 4 gives true because there
                                // is no next detail.
                                if (sectionFormula.listFormulaDetails.Count > MeasurementIndex)
                                {
                                    if (sectionFormula.listFormulaDetails.OrderBy(seq => seq.Sequence).ToList()[MeasurementIndex].SetValue == 0)//标记为最后一投
                                        writeWeigingRecord.isLastMeter = true;
                                    else
                                        writeWeigingRecord.isLastMeter = false;
                                }
                                else
                                    writeWeigingRecord.isLastMeter = true;	//标记为最后一投

                                // ScaleNo stores the enum's integer value as text.
                                // AddRealTimeWeighingRecord parses it back with int.Parse and
                                // casts it to ScaleType, so the two must use the same format.
                                writeWeigingRecord.ScaleNo = ((int)ScaleType).ToString();
                                writeWeigingRecord.WorkOrderNo = CurrentWorkOrder.WorkOrderNo;
                                ////视图区域为了从1开始
                                writeWeigingRecord.AreaNo = bucketNumber.AreaNo + 1;
                                // Batch and WorkOrderNo are read from CurrentWorkOrder when the
                                // worker thread runs, not when the signal was raised.
                                writeWeigingRecord.Batch = CurrentWorkOrder.CurrentBatch;
                                writeWeigingRecord.BucketNo = bucketNumber.BarrelNo;
                                writeWeigingRecord.ChannelNo = bucketNumber.ConduitNoSort;
                                writeWeigingRecord.MaterialNo = bucketNumber.MaterialNo;

                                writeWeigingRecord.StepNo = sectionFormula.Section;
                                writeWeigingRecord.WeighingValue = 0;
                                writeWeigingRecord.MeasurementIndex = MeasurementIndex;
                                writeWeigingRecord.BucketGroupNo = bucketNumber.BucketGroupNo;
                                // Each branch queues the record on its scale's
                                // listWeighingRecordModels and then calls GetConduitWeighing on
                                // that same scale. A null scale, or a scale type outside these
                                // three cases, drops the record without logging.
                                switch (ScaleType)
                                {
                                    case SystemEnum.ScaleType.HostScale:
                                        if (HostScale != null)
                                        {
                                            HostScale.listWeighingRecordModels.Enqueue(writeWeigingRecord);
                                            //如果数据库运行值cnvMeter中没有物料对应地址则重新添加;
                                            HostScale.GetConduitWeighing();
                                        }
                                        break;
                                    case SystemEnum.ScaleType.DeputyScale:
                                        if (DeputyScale != null)
                                        {
                                            DeputyScale.listWeighingRecordModels.Enqueue(writeWeigingRecord);
                                            //如果数据库运行值cnvMeter中没有物料对应地址则重新添加;
                                            DeputyScale.GetConduitWeighing();
                                        }
                                        break;
                                    case SystemEnum.ScaleType.LiquidScale:
                                        if (LiquidScale != null)
                                        {
                                            LiquidScale.listWeighingRecordModels.Enqueue(writeWeigingRecord);
                                            //如果数据库运行值cnvMeter中没有物料对应地址则重新添加;
                                            LiquidScale.GetConduitWeighing();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    // Result is set only when no exception occurred. The completion callback does
                    // not read it; it only disposes the worker.
                    args.Result = 0;
                }
                catch (Exception ex)
                {
                    // Any failure is written to the 生产过程 log category and swallowed, including a
                    // null CurrentWorkOrder or a bad index, so the caller is never told the step
                    // was not queued.
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.生产过程);
                }
            };

            backgroundWorkerMaterialMeter.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                // Completion runs after DoWork whether it succeeded or failed.
                backgroundWorkerMaterialMeter.Dispose();
            };
            backgroundWorkerMaterialMeter.RunWorkerAsync();
        }

        /// <summary>
        /// 工单变更逻辑
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="OrderState"></param>
        public void ExcuteWorkOrderChange(string strWorkOrderNO, int OrderState)
        {
            // Raises the work-order change delegate only when something has subscribed; with no
            // subscriber the call does nothing. UpdateWorkOrderState and WorkOrderStart call this
            // from their completion callbacks, so it runs on the thread those callbacks use.
            if (workOrderChangeEventHanlde != null)
            {
                workOrderChangeEventHanlde(strWorkOrderNO, OrderState);
            }
        }

        /// <summary>
        /// 配方多语言化 
        /// </summary>
        /// <param name="processConfigModelList"></param>
        /// <param name="LanguageCode"></param>
        protected void Workorder_FormularList_ItemLanguage(List<ProcessConfigModel> processConfigModelList, string LanguageCode)
        {
            // Both lookups are loaded once per call and shared by every config in the list.
            List<WordCodeLanguageModel> wordCodeLanguageModelList = XMLsCommon.GetWordCodeLanguage();

            // Only word codes of type 4 are considered, for every config.
            List<WordCodeModel> listWordCodeModel = XMLsCommon.GetWordCode().WordCodeModelCollection.Where(code => code.WordCodeType == 4).ToList();

            // Each config's WordCode holds a comma-separated list of control names. A null
            // WordCode skips that config.
            foreach (var processConfigModel in processConfigModelList)
            {
                if (processConfigModel.WordCode == null || processConfigModel.WordCode.Split(',').Length == 0)
                {
                    continue;
                }
                // Picks the type-4 codes whose ControlName is one of this config's names and whose
                // LanguageCode equals the requested language. When several codes set the same
                // property, later ones in list order overwrite earlier ones.
                List<WordCodeModel> wordCodeModelList = listWordCodeModel.Where(code => processConfigModel.WordCode.Split(',').Contains(code.ControlName) && code.LanguageCode == LanguageCode).ToList();

                foreach (var wordCodeModel in wordCodeModelList)
                {
                    // A language entry is matched on module and control name. When one exists, the
                    // text comes from the language file at its path, indexed by the word code's
                    // Language value; otherwise Language itself is read as "Property:Value".
                    WordCodeLanguageModel wordCodeLanguageModel = wordCodeLanguageModelList.Where(code => code.StrModuleFlag == wordCodeModel.Module && code.StrNameFlag == wordCodeModel.ControlName).FirstOrDefault();

                    if (wordCodeLanguageModel != null)
                    {
                        string propertyName = wordCodeLanguageModel.PropertyName;
                        string projectName = wordCodeLanguageModel.StrProjectFlag;
                        string pathName = wordCodeLanguageModel.path;
                        // The returned collection is indexed with wordCodeModel.Language below. A
                        // PropertyName outside the six handled names sets nothing.
                        var languageCodes = LanguageApp.GetLanguageCode(pathName);
                        switch (propertyName)
                        {
                            case "Content":
                                processConfigModel.Content = languageCodes[wordCodeModel.Language];
                                break;
                            case "Title":
                                processConfigModel.Title = languageCodes[wordCodeModel.Language];
                                break;
                            case "ToolTip":
                                processConfigModel.ToolTip = languageCodes[wordCodeModel.Language];
                                break;
                            case "Header":
                                processConfigModel.Header = languageCodes[wordCodeModel.Language];
                                break;
                            case "BorderBrush":
                                // BorderBrush expects a member name of WorkOrderFormulaEnum, and
                                // FontSize expects an integer string. A value that does not parse
                                // throws, and this method has no catch, so the exception reaches
                                // the caller and the remaining configs are left untranslated.
                                processConfigModel.BorderBrush = (SystemEnum.WorkOrderFormulaEnum)Enum.Parse(typeof(SystemEnum.WorkOrderFormulaEnum), languageCodes[wordCodeModel.Language]);
                                break;
                            case "FontSize":
                                processConfigModel.FontSize = Convert.ToInt32(languageCodes[wordCodeModel.Language]);
                                break;
                        }
                    }
                    else
                    {
                        // Inline form: "Header:Total" sets Header to "Total". The text before the
                        // first colon picks the property and only the next segment is used, so
                        // "Title:a:b" sets Title to "a". A value with no colon makes arry[1] throw
                        // IndexOutOfRangeException.
                        if (wordCodeModel.Language != "")
                        {
                            string[] arry = wordCodeModel.Language.Split(':');
                            switch (arry[0])
                            {
                                case "Content":
                                    processConfigModel.Content = arry[1];
                                    break;
                                case "Title":
                                    processConfigModel.Title = arry[1];
                                    break;
                                case "ToolTip":
                                    processConfigModel.ToolTip = arry[1];
                                    break;
                                case "Header":
                                    processConfigModel.Header = arry[1];
                                    break;
                                case "BorderBrush":
                                    processConfigModel.BorderBrush = (SystemEnum.WorkOrderFormulaEnum)Enum.Parse(typeof(SystemEnum.WorkOrderFormulaEnum), arry[1]);
                                    break;
                                case "FontSize":
                                    processConfigModel.FontSize = Convert.ToInt32(arry[1]);
                                    break;
                            }
                        }
                    }
                }

                // Second pass over the same config object, since itemProcessConfigModel is the
                // same reference, using the same filter. It reapplies only the four text
                // properties, so BorderBrush and FontSize keep the values set by the first pass.
                ProcessConfigModel itemProcessConfigModel = processConfigModel;
                List<WordCodeModel> itemcodeList = listWordCodeModel.Where(code => itemProcessConfigModel.WordCode.Split(',').Contains(code.ControlName) && code.LanguageCode == LanguageCode).ToList();
                foreach (var itemcode in itemcodeList)
                {
                    WordCodeLanguageModel itemwordCodeLanguageModel = wordCodeLanguageModelList.Where(code => code.StrModuleFlag == itemcode.Module && code.StrNameFlag == itemcode.ControlName).FirstOrDefault();

                    if (itemwordCodeLanguageModel != null)
                    {
                        string propertyName = itemwordCodeLanguageModel.PropertyName;
                        string projectName = itemwordCodeLanguageModel.StrProjectFlag;
                        string pathName = itemwordCodeLanguageModel.path;
                        // Same lookup as in the first pass; property names other than the four
                        // text ones are ignored here.
                        var languageCodes = LanguageApp.GetLanguageCode(pathName);
                        switch (propertyName)
                        {
                            case "Content":
                                itemProcessConfigModel.Content = languageCodes[itemcode.Language];
                                break;
                            case "Title":
                                itemProcessConfigModel.Title = languageCodes[itemcode.Language];
                                break;
                            case "ToolTip":
                                itemProcessConfigModel.ToolTip = languageCodes[itemcode.Language];
                                break;
                            case "Header":
                                itemProcessConfigModel.Header = languageCodes[itemcode.Language];
                                break;
                        }
                    }
                    else
                    {
                        // Same "Property:Value" inline form as in the first pass, limited to the
                        // four text properties.
                        if (itemcode.Language != "")
                        {
                            string[] arry = itemcode.Language.Split(':');
                            switch (arry[0])
                            {
                                case "Content":
                                    itemProcessConfigModel.Content = arry[1];
                                    break;
                                case "Title":
                                    itemProcessConfigModel.Title = arry[1];
                                    break;
                                case "ToolTip":
                                    itemProcessConfigModel.ToolTip = arry[1];
                                    break;
                                case "Header":
                                    itemProcessConfigModel.Header = arry[1];
                                    break;
                            }
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// 扫描多套相同编码工单条码
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <returns></returns>
        private List<OPC.AutoWeighingSystem.Business.CustomModel.WorkOrderModel> ScanningMultipleWorkorders(string strWorkOrderNO)
        {
            // Drops entries whose WorkOrderNo is null, empty or whitespace, then keeps exact,
            // case-sensitive matches. Trim is used only for the blank test, so a stored " WO1 "
            // does not match "WO1". When nothing matches, the result is an empty list, not null.
            List<OPC.AutoWeighingSystem.Business.CustomModel.WorkOrderModel> listWorkOrderModel = AutoWeighingSystemData.GetIns().listWorkOrderModel.Where(ft => ft.WorkOrderNo != null && !string.IsNullOrEmpty(ft.WorkOrderNo.Trim())).ToList();
            listWorkOrderModel = listWorkOrderModel.Where(wo => wo.WorkOrderNo == strWorkOrderNO).ToList();
            return listWorkOrderModel;
        }
        /// <summary>
        /// 工单状态操作（完成）
        /// 触发异步状态操作
        /// </summary>
        /// <param name="workOrderModel"></param>
        public void UpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            // The state update runs on a worker thread, and the caller returns before it is saved.
            BackgroundWorker backgroundWorkerUpdateBachInfo = null;
            backgroundWorkerUpdateBachInfo = new BackgroundWorker();
            backgroundWorkerUpdateBachInfo.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    // Any exception here is logged under the 配置信息 category and swallowed.
                    b_WorkOrder.UpdateWorkOrderState(workOrderModel);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerUpdateBachInfo.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                // Subscribers get the order number and the state as an int after the update
                // attempt, whether it succeeded or threw, because DoWork catches its own
                // exceptions. workOrderModel is captured by reference, so the state sent is
                // whatever it holds at completion.
                ExcuteWorkOrderChange(workOrderModel.WorkOrderNo, (int)workOrderModel.OrderState);
                backgroundWorkerUpdateBachInfo.Dispose();
            };
            backgroundWorkerUpdateBachInfo.RunWorkerAsync();
        }

        /// <summary>
        /// 重新开始生产一个工单
        /// </summary>
        public void WorkOrderStart()
        {
            // No DoWork handler is attached, so the worker completes almost at once and its only
            // effect is the completion callback.
            BackgroundWorker backgroundWorkerWorkorderStart = null;
            backgroundWorkerWorkorderStart = new BackgroundWorker();

            backgroundWorkerWorkorderStart.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                // An empty order number and state 0 are passed to the work-order change
                // subscribers.
                ExcuteWorkOrderChange("", 0);
                backgroundWorkerWorkorderStart.Dispose();
            };

            backgroundWorkerWorkorderStart.RunWorkerAsync();
        }

        /// <summary>
        /// 添加称量记录（批量添加）
        /// </summary>
        /// <param name="listWeighingRecordModels"></param>
        public void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            // The whole list is saved in one business-layer call on a worker thread. The lambda
            // captures the list by reference, so changes the caller makes before the save runs are
            // seen by the save.
            BackgroundWorker backgroundWorkerWeighingRecordModels = null;
            backgroundWorkerWeighingRecordModels = new BackgroundWorker();
            backgroundWorkerWeighingRecordModels.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    // Failures are logged and swallowed; the caller gets no result.
                    b_WeighingRecord.AddWeighingRecord(listWeighingRecordModels);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerWeighingRecordModels.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                backgroundWorkerWeighingRecordModels.Dispose();
            };
            backgroundWorkerWeighingRecordModels.RunWorkerAsync();
        }

        /// <summary>
        /// 添加复称称量记录（批量添加）
        /// </summary>
        /// <param name="listWeighingRecheckRecordModels"></param>
        public void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            // Same background save as AddWeighingRecord, applied to recheck records.
            BackgroundWorker backgroundWorkerWeighingRecordModels = null;
            backgroundWorkerWeighingRecordModels = new BackgroundWorker();
            backgroundWorkerWeighingRecordModels.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    b_WeighingRecord.AddWeighingRecheckRecord(listWeighingRecheckRecordModels);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerWeighingRecordModels.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                backgroundWorkerWeighingRecordModels.Dispose();
            };
            backgroundWorkerWeighingRecordModels.RunWorkerAsync();
        }
        /// <summary>
        /// 添加实时称量记录
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        public void AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            // The save runs on a worker thread. The follow-up steps wait for the completion
            // callback, so they happen after the save attempt.
            BackgroundWorker backgroundWorkerWeighingRecordModel = null;
            backgroundWorkerWeighingRecordModel = new BackgroundWorker();
            backgroundWorkerWeighingRecordModel.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    b_WeighingRecord.AddRealTimeWeighingRecord(weighingRecordModel);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerWeighingRecordModel.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                // For any step not marked final (see isLastMeter in quickWeighingMaterialMeter),
                // the previous measurement is switched off. The scale type is parsed back from
                // ScaleNo and passed with the record's MeasurementIndex.
                if (!weighingRecordModel.isLastMeter)
                {
                    //关闭上一个料
                    try
                    {
                        // This has its own try because it runs in the completion callback, outside
                        // DoWork's catch. A ScaleNo that is not an integer makes int.Parse throw,
                        // and that exception is logged under 生产过程.
                        oldMeasurementOFF((SystemEnum.ScaleType)int.Parse(weighingRecordModel.ScaleNo), weighingRecordModel.MeasurementIndex);
                    }
                    catch (Exception ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.生产过程);
                    }
                }

                // Stock is refreshed after every real-time record, final or not, and even when the
                // save failed.
                GetMaterialStock();
                backgroundWorkerWeighingRecordModel.Dispose();
            };
            backgroundWorkerWeighingRecordModel.RunWorkerAsync();
        }

        /// <summary>
        /// 添加胶带称量记录
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        public void AddRubberRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            // Same background save as AddRealTimeWeighingRecord, with no follow-up steps.
            BackgroundWorker backgroundWorkerWeighingRecordModel = null;
            backgroundWorkerWeighingRecordModel = new BackgroundWorker();
            backgroundWorkerWeighingRecordModel.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    b_WeighingRecord.AddRubberRealTimeWeighingRecord(weighingRecordModel);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerWeighingRecordModel.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                backgroundWorkerWeighingRecordModel.Dispose();
            };
            backgroundWorkerWeighingRecordModel.RunWorkerAsync();
        }
        
        /// <summary>
        /// 添加报警记录
        /// </summary>
        /// <param name="AlarmModel"></param>
        public void AddAlarmMsg(AlarmModel AlarmModel)
        {
            // The alarm is saved off the calling thread, so raising an alarm never waits on the
            // database. A failed save is only logged.
            BackgroundWorker backgroundWorkerAlarmMsg = null;
            backgroundWorkerAlarmMsg = new BackgroundWorker();
            backgroundWorkerAlarmMsg.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    b_MainForm.AddAlarmMsg(AlarmModel);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerAlarmMsg.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                backgroundWorkerAlarmMsg.Dispose();
            };
            backgroundWorkerAlarmMsg.RunWorkerAsync();
        }

        /// <summary>
        /// 保存胶带条码
        /// </summary>
        /// <param name="weighingRecordModel"></param>
        public void AddRubberBarcode(WeighingRecordModel weighingRecordModel)
        {
            // The barcode is saved through the weighing-record business object; failures are
            // logged and not reported.
            BackgroundWorker backgroundWorkerBarcode = null;
            backgroundWorkerBarcode = new BackgroundWorker();
            backgroundWorkerBarcode.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    b_WeighingRecord.AddRubberBarcode(weighingRecordModel);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerBarcode.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                backgroundWorkerBarcode.Dispose();
            };
            backgroundWorkerBarcode.RunWorkerAsync();
        }
        /// <summary>
        /// 保存工单完成视图记录
        /// </summary>
        /// <param name="workOrderCompletionModel"></param>
        public void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            // The completion record is saved in the background; the caller cannot tell when or
            // whether it was stored.
            BackgroundWorker backgroundWorkerWorkOrderCompletion = null;
            backgroundWorkerWorkOrderCompletion = new BackgroundWorker();
            backgroundWorkerWorkOrderCompletion.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    b_WeighingRecord.AddWorkOrderCompletion(workOrderCompletionModel);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }
            };
            backgroundWorkerWorkOrderCompletion.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                backgroundWorkerWorkOrderCompletion.Dispose();
            };
            backgroundWorkerWorkOrderCompletion.RunWorkerAsync();
        }

        /// <summary>
        /// 獲取物料實時值集合
        /// </summary>
        private void GetMaterialWeight(SystemEnum.ScaleType ScaleType, BucketsModel bucketsModel)
        {
            // Queries bin weight and barcode for one bucket on a worker thread and writes the
            // result into the real-time value object of the given scale.
            BackgroundWorker worker = null;
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    DataSet resultdataSet = b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                    // Both tables are required: table 0 holds MaterialQty and table 1 holds
                    // Barcode. A null result or fewer than two tables clears both fields for the
                    // scale.
                    if (resultdataSet != null && resultdataSet.Tables.Count > 1)
                    {
                        switch (ScaleType)
                        {
                            case SystemEnum.ScaleType.HostScale:

                                //料槽重量
                                if (resultdataSet.Tables[0].Rows.Count > 0)
                                {
                                    HostRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(resultdataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    // An empty weight table clears the weight instead of keeping
                                    // the value from an earlier query.
                                    HostRealTimeValue.MaterialWeight = "";
                                }
                                //从料仓条码
                                if (resultdataSet.Tables[1].Rows.Count > 0)
                                {
                                    HostRealTimeValue.MaterialBarcode = resultdataSet.Tables[1].Rows[0]["Barcode"].ToString();
                                }
                                else
                                {
                                    HostRealTimeValue.MaterialBarcode = "";
                                }


                                break;
                            // Same handling as the host scale, writing to DeputyRealTimeValue.
                            case SystemEnum.ScaleType.DeputyScale:

                                //料槽重量
                                if (resultdataSet.Tables[0].Rows.Count > 0)
                                {
                                    DeputyRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(resultdataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    DeputyRealTimeValue.MaterialWeight = "";
                                }
                                //从料仓条码
                                if (resultdataSet.Tables[1].Rows.Count > 0)
                                {
                                    DeputyRealTimeValue.MaterialBarcode = resultdataSet.Tables[1].Rows[0]["Barcode"].ToString();
                                }
                                else
                                {
                                    DeputyRealTimeValue.MaterialBarcode = "";
                                }

                                break;
                            // Same handling, writing to LiquidRealTimeValue. Scale types other
                            // than these three change nothing.
                            case SystemEnum.ScaleType.LiquidScale:

                                //料槽重量
                                if (resultdataSet.Tables[0].Rows.Count > 0)
                                {
                                    LiquidRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(resultdataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    LiquidRealTimeValue.MaterialWeight = "";
                                }
                                //从料仓条码
                                if (resultdataSet.Tables[1].Rows.Count > 0)
                                {

                                    LiquidRealTimeValue.MaterialBarcode = resultdataSet.Tables[1].Rows[0]["Barcode"].ToString();
                                }
                                else
                                {
                                    LiquidRealTimeValue.MaterialBarcode = "";
                                }

                                break;
                        }
                    }
                    else
                    {

                        // Missing data clears both weight and barcode for the chosen scale only;
                        // the other scales' values are left as they were.
                        switch (ScaleType)
                        {
                            case SystemEnum.ScaleType.HostScale:

                                //料槽重量
                                HostRealTimeValue.MaterialWeight = "";
                                //从料仓条码
                                HostRealTimeValue.MaterialBarcode = "";


                                break;
                            case SystemEnum.ScaleType.DeputyScale:

                                //料槽重量
                                DeputyRealTimeValue.MaterialWeight = "";
                                //从料仓条码
                                DeputyRealTimeValue.MaterialBarcode = "";


                                break;
                            case SystemEnum.ScaleType.LiquidScale:

                                //料槽重量
                                LiquidRealTimeValue.MaterialWeight = "";
                                //从料仓条码
                                LiquidRealTimeValue.MaterialBarcode = "";
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // When a query or conversion fails, the exception is logged and the remaining
                    // fields keep their previous values. For example, the weight may be updated
                    // while the barcode is not.
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }

            };
            worker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {
                // Runs after DoWork whether it succeeded or failed; it only disposes the worker.
                worker.Dispose();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 獲取物料實時值集合
        /// </summary>
        private void GetMaterialWeightOld(SystemEnum.ScaleType ScaleType, BucketsModel bucketsModel)
        {
            // Same query as GetMaterialWeight, but only the weight is used and it is written to
            // oldMaterialWeight, so a single table is enough.
            BackgroundWorker worker = null;
            worker = new BackgroundWorker();
            worker.DoWork += delegate(object send, DoWorkEventArgs args)
            {
                try
                {
                    DataSet resultdataSet = b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                    // One table suffices here, while GetMaterialWeight needs at least two.
                    if (resultdataSet != null && resultdataSet.Tables.Count > 0)
                    {
                        switch (ScaleType)
                        {
                            case SystemEnum.ScaleType.HostScale:

                                //料槽重量
                                if (resultdataSet.Tables[0].Rows.Count > 0)
                                {
                                    // Rounded down the same way as in GetMaterialWeight: 40.2
                                    // becomes "40".
                                    HostRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(resultdataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    HostRealTimeValue.oldMaterialWeight = "";
                                }
                                break;
                            case SystemEnum.ScaleType.DeputyScale:

                                //料槽重量
                                if (resultdataSet.Tables[0].Rows.Count > 0)
                                {
                                    DeputyRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(resultdataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    DeputyRealTimeValue.oldMaterialWeight = "";
                                }

                                break;
                            case SystemEnum.ScaleType.LiquidScale:

                                //料槽重量
                                if (resultdataSet.Tables[0].Rows.Count > 0)
                                {
                                    LiquidRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(resultdataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                }
                                else
                                {
                                    LiquidRealTimeValue.oldMaterialWeight = "";
                                }

                                break;
                        }
                    }
                    else
                    {

                        // A null or empty result clears only oldMaterialWeight; MaterialWeight and
                        // MaterialBarcode are not touched here.
                        switch (ScaleType)
                        {
                            case SystemEnum.ScaleType.HostScale:

                                //料槽重量
                                HostRealTimeValue.oldMaterialWeight = "";
                                break;
                            case SystemEnum.ScaleType.DeputyScale:

                                //料槽重量
                                DeputyRealTimeValue.oldMaterialWeight = "";
                                break;
                            case SystemEnum.ScaleType.LiquidScale:

                                //料槽重量
                                LiquidRealTimeValue.oldMaterialWeight = "";
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed query or conversion is logged, and oldMaterialWeight keeps its
                    // previous value.
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.配置信息);
                }

            };
            worker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args)
            {

                worker.Dispose();
            };
            worker.RunWorkerAsync();
        }

    }
}
