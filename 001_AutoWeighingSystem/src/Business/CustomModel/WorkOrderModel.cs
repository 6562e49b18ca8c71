using AutoWeighingSystem.Business.Common;
using System;
using System.Collections.Generic;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 工单实体类
    /// </summary>
    public class WorkOrderModel:IDisposable
    {
        #region 属性
        /// <summary>
        /// 称重系统编码
        /// </summary>
        private string _BU_Code;
        /// <summary>
        /// 称重系统编码
        /// </summary>
        public string BU_Code
        {
            get { return _BU_Code; }
            set { _BU_Code = value; }
        }

        /// <summary>
        /// 生产线编码，全厂唯一
        /// </summary>
        private string _LineNo;
        /// <summary>
        /// 生产线编码，全厂唯一
        /// </summary>
        public string LineNo
        {
            get { return _LineNo; }
            set { _LineNo = value; }
        }

        /// <summary>
        /// 工单号   系统最大长度设置为40
        /// </summary>
        private string _WorkOrderNo;
        /// <summary>
        /// 工单号   系统最大长度设置为40
        /// </summary>
        public string WorkOrderNo
        {
            // The system caps the work order number at 40 characters, and this setter does not
            // enforce that limit.
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        /// <summary>
        /// 配方编码  系统最大长度设置为40
        /// </summary>
        private string _FormulaNo;
        /// <summary>
        /// 配方编码  系统最大长度设置为40
        /// </summary>
        public string FormulaNo
        {
            // The formula code is also capped at 40 characters by the system, and this setter does
            // not check it.
            get { return _FormulaNo; }
            set { _FormulaNo = value; }
        }

        /// <summary>
        /// 配方计划车数
        /// </summary>
        private int _Batch;
        /// <summary>
        /// 配方计划车数
        /// </summary>
        public int Batch
        {
            get { return _Batch; }
            set { _Batch = value; }
        }

        /// <summary>
        /// 工单当前测试车数
        /// </summary>
        private int _CurrentBatch;
        /// <summary>
        /// 工单当前测试车数
        /// </summary>
        public int CurrentBatch
        {
            // CurrentBatch counts test batches, CurrentRubberBatch counts weighed batches and
            // CurrentProcessBatch counts mixed batches. These are three separate counters.
            get { return _CurrentBatch; }
            set { _CurrentBatch = value; }
        }

        /// <summary>
        /// 工单当前已称料车数
        /// </summary>
        private int _CurrentRubberBatch;
        /// <summary>
        /// 工单当前已称料车数
        /// </summary>
        public int CurrentRubberBatch
        {
            get { return _CurrentRubberBatch; }
            set { _CurrentRubberBatch = value; }
        }

        /// <summary>
        /// 当前混炼车数
        /// </summary>
        private int _CurrentProcessBatch;
        /// <summary>
        /// 当前混炼车数
        /// </summary>
        public int CurrentProcessBatch
        {
            get { return _CurrentProcessBatch; }
            set { _CurrentProcessBatch = value; }
        }

        /// <summary>
        /// 开始车次
        /// </summary>
        private int _StartBatch;
        /// <summary>
        /// 开始车次
        /// </summary>
        public int StartBatch
        {
            // StartBatch and FinishBatch bound the batch range, and nothing here checks that start
            // is at most finish or at most Batch.
            get { return _StartBatch; }
            set { _StartBatch = value; }
        }

        /// <summary>
        /// 结束车次
        /// </summary>
        private int _FinishBatch;
        /// <summary>
        /// 结束车次
        /// </summary>
        public int FinishBatch
        {
            get { return _FinishBatch; }
            set { _FinishBatch = value; }
        }

        /// <summary>
        /// 工单是否完成
        /// </summary>
        private bool _isComplete;
        /// <summary>
        /// 工单是否完成
        /// </summary>
        public bool isComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }

        /// <summary>
        /// 称量配方类型  ,下配方时确定，下完为整个工单  
        /// </summary>
        public List<ScaleFormulaModel> listScaleFormulas = new List<ScaleFormulaModel>();

        /// <summary>
        /// 密炼过程明细  ,下配方时确定，下完为整个工单  
        /// </summary>
        public List<MixerProcessModel> listMixerProcessModels = new List<MixerProcessModel>();

        /// <summary>
        /// 某个配方下所有段的明细-胶料 未拆分
        /// </summary>
        public List<SectionFormulaModel> listRubberSectionFormulas = new List<SectionFormulaModel>();
        #endregion
        /// <summary>
        /// Dispose 释放
        /// </summary>
        public void Dispose()
        {
            // Dispose does not free any unmanaged resources. It resets the instance to empty
            // values so the same object can be reused.
            this.WorkOrderNo = "";
            this.Batch = 0;
            this.BU_Code = "";
            this.CurrentBatch = 0;
            this.CurrentProcessBatch = 0;
            this.CurrentRubberBatch = 0;
            this.FinishBatch = 0;
            this.FormulaNo = "";
            this.isComplete = false;
            this.LineNo = "";
            // The lists are replaced rather than cleared, so any outside reference to an old list
            // keeps its contents.
            listMixerProcessModels = new List<MixerProcessModel>();
            listScaleFormulas = new List<ScaleFormulaModel>();
            listRubberSectionFormulas = new List<SectionFormulaModel>();
            this.StartBatch = 0;
        }
    }
}
