using System.Collections.Generic;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 配方拆分实体类
    /// </summary>
    public class ScaleFormulaModel
    {
        #region 属性
        /// <summary>
        /// 配方段类型
        /// </summary>
		private string _FormulaType;
		/// <summary>
		/// 配方段类型
		/// </summary>
		public string FormulaType
		{
			// The section type is free text, while ScaleFormulaType holds the typed enum.
			get { return _FormulaType; }
			set { _FormulaType = value; }
		}



        /// <summary>
        /// 称量类型
        /// </summary>
        private ScaleFormulaTypeEnum _ScaleFormulaType;
        /// <summary>
        /// 称量类型
        /// </summary>
        public ScaleFormulaTypeEnum ScaleFormulaType
        {
            // Each ScaleFormulaModel groups the sections for one scale type.
            get { return _ScaleFormulaType; }
            set { _ScaleFormulaType = value; }
        }

        /// <summary>
        /// 段配方
        /// </summary>
        public List<SectionFormulaModel> listSectionFormulas = new List<SectionFormulaModel>();
        #endregion
    }
}
