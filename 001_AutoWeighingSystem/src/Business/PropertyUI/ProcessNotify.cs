/*
 * Holds the running state of one work order for a view. Notifying properties carry order and
 * formula identity, batch counters and times. Plain public fields carry run and section flags, the
 * first, last and current process, the full process list and the collected process data.
 * UpdateShowProcess copies the messages of up to three processes whose state is 0 or 10 into three
 * fixed display slots. ClearProcess resets every process to state 0 and refreshes those slots.
 * Dispose blanks the order for reuse, but leaves several counters and fields as they were.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AutoWeighingSystem.Business.PropertyUI
{
    public class ProcessNotify : INotifyPropertyChanged, IDisposable
    {
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Subscriptions go to the private delegate, and handlers run synchronously on the thread
        /// that sets a property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Fires only with a handler attached. The name literals in the setters must match the
        /// property names for bindings to update.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts as an empty string, but Dispose sets it to null, so readers after Dispose must
        /// handle null.
        /// </summary>
        private string _WorkOrderNo = "";     
        /// <summary>
        /// 工单唯一码
        /// </summary>
        public string WorkOrderNo
        {
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; OnPropertyChanged("WorkOrderNo"); }
        }

        private string _FormulaNo = "";
        /// <summary>
        /// 配方编码
        /// </summary>
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set { _FormulaNo = value; OnPropertyChanged("FormulaNo"); }
        }
        /// <summary>
        /// Unlike the properties around it, this is a plain public field, so changing it raises no
        /// PropertyChanged; the same holds for every bool field and process field below.
        /// </summary>
        public bool ProcessRun = false;
        /// <summary>
        /// 配方名称
        /// </summary>
        private string _FormulaName = "";
        public string FormulaName
        {
            get { return _FormulaName; }
            set { _FormulaName = value; OnPropertyChanged("FormulaName"); }
        }

        /// <summary>
        /// Setters here raise PropertyChanged on every write, even when the value does not change.
        /// </summary>
        private int _CurrentBatch = 0;
        /// <summary>
        /// 当前批次(当炼数+1)
        /// </summary>
        public int CurrentBatch
        {
            get { return _CurrentBatch; }
            set { _CurrentBatch = value; OnPropertyChanged("CurrentBatch"); }
        }

        private int _Batch = 0;
        /// <summary>
        /// 生产批次
        /// </summary>
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; OnPropertyChanged("Batch"); }

        }

        /// <summary>
        /// Dispose does not reset this counter, nor BatchTime or MixedTime, so they keep their
        /// values across a Dispose.
        /// </summary>
        private int _FinishBatch = 0;
        /// <summary>
        /// 完成批次
        /// </summary>
        public int FinishBatch
        {
            get { return _FinishBatch; }
            set { _FinishBatch = value; OnPropertyChanged("FinishBatch"); }

        }

        private int _BatchTime = 0;
        /// <summary>
        ///出料时间
        /// </summary>
        public int BatchTime
        {
            get { return _BatchTime; }
            set { _BatchTime = value; OnPropertyChanged("BatchTime"); }
        }

        private int _MixedTime = 0;
        /// <summary>
        /// 出料时间
        /// </summary>
        public int MixedTime
        {
            get { return _MixedTime; }
            set { _MixedTime = value; OnPropertyChanged("MixedTime"); }
        }

        /// <summary>
        /// 是否冷却完成
        /// </summary>
        public bool isComplete { get; set; }

        /// <summary>
        /// 冷却背板二维码值
        /// </summary>
        public string BU_Code { get; set; }

        /// <summary>
        /// Not touched by Dispose or ClearProcess; it keeps its value until someone writes it.
        /// </summary>
        public bool isProcessEnd = false;

        /// <summary>
        /// Starts true, but Dispose sets it to false, so a disposed instance does not match a
        /// freshly constructed one for this flag.
        /// </summary>
        public bool isDischargeProcessEnd = true;

        //判断为出料工序
        public bool isLastProcess = false;

        //以下工序完成以后才开始(区域）
        public bool isSectionProcesRun = false;
        public bool isSectionMixingProcesRun = false;
        public bool isSectionMixingSliceProcesRun = false;
        public bool isSectionCoolingProcesRun = false;

        //首次投料开始
        public bool isFirstFeedingStart=false;
        /// <summary>
        /// 首次上顶杆上压开始
        /// </summary>
        public bool isFirstPressStart=false;

        /// <summary>
        /// 配方的第一个工序
        /// </summary>
        public WorkOrderProcessNotify FirstProcess = new WorkOrderProcessNotify();

        /// <summary>
        /// 配方的最后一个工序
        /// </summary>
        public WorkOrderProcessNotify LastProcess = new WorkOrderProcessNotify();

        /// <summary>
        /// 当前工序
        /// </summary>
        public WorkOrderProcessNotify CurrentProcess = new WorkOrderProcessNotify();

        /// <summary>
        /// 工序明细集合
        /// </summary>
        public List<WorkOrderProcessNotify> listWorkOrderProcessDetails = new List<WorkOrderProcessNotify>();

        /// <summary>
        /// 工艺参数采集集合
        /// </summary>
        public List<AutoScale.Model.AWS.ProcessDataCollectionModel> listProcessDataCollectionModel = new List<AutoScale.Model.AWS.ProcessDataCollectionModel>();

        ////工序1
        public WorkOrderProcessNotify workOrderProcessNotify1 = new WorkOrderProcessNotify();
        ////工序2
        public WorkOrderProcessNotify workOrderProcessNotify2 = new WorkOrderProcessNotify();
        ////工序3
        public WorkOrderProcessNotify workOrderProcessNotify3 = new WorkOrderProcessNotify();

        /// <summary>
        /// 根据最新的步骤执行情况更新页面显示
        /// </summary>
        public void UpdateShowProcess()
        {
            // One-based position among the matching processes; it picks which of the three display
            // slots receives the next message.
            int sign = 1;
            // The slots are disposed first, so a slot that gets no match this time keeps whatever
            // its Dispose left, instead of an older message.
            workOrderProcessNotify1.Dispose();
            workOrderProcessNotify2.Dispose();
            workOrderProcessNotify3.Dispose();
            // Keeps list order. With five processes in states 10, 5, 0, 0, 10, the matches are the
            // 1st, 3rd, 4th and 5th, which fill slots 1, 2 and 3 in that order. The 5th is not
            // shown.
            foreach (var ps in listWorkOrderProcessDetails.Where(ps => ps.ProcessState == 0 || ps.ProcessState == 10))
            {
                switch (sign)
                {
                    case 1:
                        workOrderProcessNotify1.Sort = 1;
                        workOrderProcessNotify1.ProcessMassage = ps.ProcessMassage;
                        break;
                    case 2:
                        workOrderProcessNotify2.Sort = 2;
                        workOrderProcessNotify2.ProcessMassage = ps.ProcessMassage;
                        break;
                    case 3:
                        workOrderProcessNotify3.Sort = 3;
                        workOrderProcessNotify3.ProcessMassage = ps.ProcessMassage;
                        break;
                }
                // Keeps counting past 3, but no case matches beyond it, so later matches are
                // skipped without any error.
                sign++;
            }
        }

        public void ClearProcess()
        {
            // Puts every process back to state 0 and ProcessContinue, in place, on the shared
            // list.
            listWorkOrderProcessDetails.ForEach(ps =>
            {
                ps.ProcessState = 0;
                ps.processExecute = ProcessExecute.ProcessContinue;
            });
            // Must come after the reset. Every process is now state 0, so the first three in list
            // order fill the slots; a list of two leaves slot 3 as its Dispose left it.
            UpdateShowProcess();
            // These two flags are cleared here, but the section and last-process flags are not.
            isFirstFeedingStart = false;
            isFirstPressStart = false;
        }

        public void Dispose()
        {
            // Assigning through the properties raises PropertyChanged for each of these, while the
            // plain fields change silently.
            WorkOrderNo = null;
            CurrentBatch = 0;
            Batch = 0;
            ProcessRun = false;
            FormulaNo = "";
            FormulaName = "";
            isLastProcess = false;
            isDischargeProcessEnd = false;
            isFirstFeedingStart = false;
            isFirstPressStart = false;
            // Empties the process list but not listProcessDataCollectionModel. FirstProcess and
            // LastProcess are neither disposed nor replaced.
            listWorkOrderProcessDetails.Clear();
            workOrderProcessNotify1.Dispose();
            workOrderProcessNotify2.Dispose();
            workOrderProcessNotify3.Dispose();
            // CurrentProcess is disposed but still referenced, so the same object is reused by the
            // next order.
            CurrentProcess.Dispose();
        }
    }
}
