/*
 * Copies a formula through the inherited add-formula dialog. Add copies the source's materials and
 * process into the new formula, and OnEnd passes the new formula code to EndCopyFormula.
 */
using System;
using AutoScale.Model.AWS;

namespace AutoWeighingSystem.Forms.Frm
{
    /// <summary>
    /// 复制配方：以所选配方的物料与工艺新增一个配方，成功后以新配方编号引发 EndCopyFormula
    /// </summary>
    public class frm_FormulaCopy : frm_FormulaAdd
    {
        private readonly FormulaModel source;

        public event Action<string> EndCopyFormula;

        public frm_FormulaCopy(FormulaModel fm)
        {
            Name = "frm_FormulaCopy";
            Text = "复制配方 " + fm.FormulaCode;
            source = fm;
            txtFormulaName.Text = fm.FormulaName;
        }

        protected override bool Add(FormulaModel fm)
        {
            // The machine always comes from the source formula, whatever the dialog entered.
            fm.MachineCode = source.MachineCode;
            return bfa.CopyFormula(source, fm);
        }

        protected override void OnEnd(string formulaCode)
        {
            EndCopyFormula?.Invoke(formulaCode);
        }
    }
}
