/*
 * Adds a formula. Save trims the code and name and tags the formula with the current machine. It
 * refuses an empty code, or one that Add rejects. Only after a successful add does OnEnd pass the
 * new code on to EndAddFormula subscribers.
 */
using System;
using System.Windows.Forms;
using AutoScale.Model.AWS;
using Common;

namespace AutoWeighingSystem.Forms.Frm
{
    /// <summary>
    /// 新增配方：输入配方编号与名称，成功后以新配方编号引发 EndAddFormula
    /// </summary>
    public class frm_FormulaAdd : frm_FormulaDialog
    {
        protected readonly TextBox txtFormulaCode;
        protected readonly TextBox txtFormulaName;

        public event Action<string> EndAddFormula;

        public frm_FormulaAdd()
        {
            Name = "frm_FormulaAdd";
            Text = "新增配方";
            txtFormulaCode = AddField("txtFormulaCode", "配方编号", new TextBox { MaxLength = 50 });
            txtFormulaName = AddField("txtFormulaName", "配方名称", new TextBox { MaxLength = 100 });
        }

        protected override bool Save()
        {
            FormulaModel fm = new FormulaModel { FormulaCode = txtFormulaCode.Text.Trim(), FormulaName = txtFormulaName.Text.Trim(), MachineCode = Mtd.MachineID };
            // The code is checked after trimming, so a code of only spaces counts as empty.
            if (fm.FormulaCode.Length == 0)
                return Refuse("配方编号不能为空");
            if (!Add(fm))
                return Refuse("配方编号已存在");
            OnEnd(fm.FormulaCode);
            return true;
        }

        /// <summary>
        /// Overridable storage step; a false result is shown as the already-exists message.
        /// </summary>
        protected virtual bool Add(FormulaModel fm)
        {
            return bfa.AddFormula(fm);
        }

        /// <summary>
        /// Overridable notification step; with no subscribers, nothing is raised.
        /// </summary>
        protected virtual void OnEnd(string formulaCode)
        {
            EndAddFormula?.Invoke(formulaCode);
        }
    }
}
