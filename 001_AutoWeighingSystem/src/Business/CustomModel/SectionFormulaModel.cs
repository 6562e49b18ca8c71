using System.Collections.Generic;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 段配方实体类
    /// </summary>
    public class SectionFormulaModel
    {
        #region 属性
        /// <summary>
        /// 工单号
        /// </summary>
        private string _WorkOrderNo;
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo
        {
            // The work order number should match that of the owning WorkOrderModel.
            get { return _WorkOrderNo; }
            set { _WorkOrderNo = value; }
        }

        /// <summary>
        /// 配方编码
        /// </summary>
        private string _FormulaNo;
        /// <summary>
        /// 配方编码
        /// </summary>
        public string FormulaNo
        {
            get { return _FormulaNo; }
            set { _FormulaNo = value; }
        }

        /// <summary>
        /// 当前配方基准车标识：非基准车为0；称重系统测试用。
        /// </summary>
        private int _CurrentBatch;
        /// <summary>
        /// 当前配方基准车标识：非基准车为0；称重系统测试用。
        /// </summary>
        public int CurrentBatch
        {
            // CurrentBatch is 0 for a non-reference batch, and any other value marks the reference
            // batch used for weighing-system testing.
            get { return _CurrentBatch; }
            set { _CurrentBatch = value; }
        }

        /// <summary>
        /// 第几段
        /// </summary>
        private int _Section;
        /// <summary>
        /// 第几段
        /// </summary>
        public int Section
        {
            // Section is the section index within the formula, and DischargeIndex chooses the
            // discharge port for that section.
            get { return _Section; }
            set { _Section = value; }
        }

        /// <summary>
        /// 排料口号
        /// </summary>
        private int _DischargeIndex;
        /// <summary>
        /// 排料口号
        /// </summary>
        public int DischargeIndex
        {
            get { return _DischargeIndex; }
            set { _DischargeIndex = value; }
        }

        /// <summary>
        /// 未加/已加/混炼段完成
        /// </summary>
        private MeteringStateEnum _meteringState;
        /// <summary>
        /// 未加/已加/混炼段完成
        /// </summary>
        public MeteringStateEnum meteringState
        {
            // The state moves through not added, added and mixing section complete. Its default is
            // the enum's zero value.
            get { return _meteringState; }
            set { _meteringState = value; }
        }

        /// <summary>
        /// 延迟时间
        /// </summary>
        private int _Interval;
        /// <summary>
        /// 延迟时间
        /// </summary>
        public int Interval
        {
            // The delay is an int, and its unit is set by whoever consumes it.
            get { return _Interval; }
            set { _Interval = value; }
        }

        /// <summary>
        /// 配方明细
        /// </summary>
        public List<FormulaDetailModel> listFormulaDetails = new List<FormulaDetailModel>();
        #endregion
    }
}
