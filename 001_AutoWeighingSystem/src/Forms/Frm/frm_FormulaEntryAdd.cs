/*
 * Dialog that adds one material entry to a formula. Load fills the material, scale and step lists.
 * Save validates the input, passes it to AddFormulaEntry with the formula's GUID, and raises
 * AfterAdd only on success. Every failure goes through Refuse, so the dialog stays open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AutoScale.BLL;
using AutoScale.Model.AWS;
using Common;

namespace AutoWeighingSystem.Forms.Frm
{
    /// <summary>
    /// 新增配方物料项次：物料、磅秤（0 胶料秤，1 起为各秤）、重量、排料段序；成功后引发 AfterAdd
    /// </summary>
    public class frm_FormulaEntryAdd : frm_FormulaDialog
    {
        private readonly FormulaModel formula;
        private readonly ComboBox cbMaterialNo;
        private readonly ComboBox cbScaleNo;
        private readonly TextBox txtMaterialWeight;
        private readonly ComboBox cbStepNo;

        public event Action AfterAdd;

        public frm_FormulaEntryAdd(FormulaModel fm)
        {
            formula = fm;
            Name = "frm_FormulaEntryAdd";
            Text = "新增配方项次 " + fm.FormulaCode;
            cbMaterialNo = AddField("cbMaterialNo", "物料编号", new ComboBox { DisplayMember = "MaterialNo", ValueMember = "MaterialNo" });
            cbScaleNo = AddField("cbScaleNo", "磅秤序号", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            txtMaterialWeight = AddField("txtMaterialWeight", "重量(kg)", new TextBox());
            cbStepNo = AddField("cbStepNo", "排料段序", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "WordCode", ValueMember = "WordCode" });
            Load += frm_FormulaEntryAdd_Load;
        }

        private void frm_FormulaEntryAdd_Load(object sender, EventArgs e)
        {
            try
            {
                cbMaterialNo.DataSource = bfa.GetMaterial();
                // 胶料秤存在时可选 0，其余为 1 至秤的个数
                int first = Mtd.RubberScaleExist ? 0 : 1;
                // The count is the length of ScaleType plus one, minus first. With a ScaleType of
                // length 3, a rubber scale gives 0 to 3 and no rubber scale gives 1 to 3. A null
                // ScaleType counts as length 0, which gives just 0 or an empty list.
                cbScaleNo.Items.AddRange(Enumerable.Range(first, (Mtd.ScaleType ?? "").Length + 1 - first).Cast<object>().ToArray());
                // The first scale is preselected; with an empty list nothing is selected, and Save
                // refuses.
                if (cbScaleNo.Items.Count > 0) cbScaleNo.SelectedIndex = 0;
                cbStepNo.DataSource = new B_WordBank().GetWords("BlowdownStep", 1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override bool Save()
        {
            string materialNo = cbMaterialNo.Text.Trim();
            if (materialNo.Length == 0 || cbScaleNo.SelectedItem == null || cbStepNo.SelectedValue == null)
                return Refuse("物料编号、磅秤序号与排料段序不能为空");
            // The weight passes isFloatGreaterThanZero before decimal.Parse below ever sees it.
            if (!new Mtd().isFloatGreaterThanZero(txtMaterialWeight.Text))
                return Refuse("重量须大于0");
            // SelectedItem is unboxed to int because the items were added as ints, and the step
            // comes from the WordCode column. A false return is reported as the same material
            // already using that step.
            if (!bfa.AddFormulaEntry(formula.GUID, materialNo, (int)cbScaleNo.SelectedItem, decimal.Parse(txtMaterialWeight.Text),
                int.Parse(cbStepNo.SelectedValue.ToString())))
                return Refuse("修改失败:相同物料的排料段序相同");
            AfterAdd?.Invoke();
            return true;
        }
    }
}
