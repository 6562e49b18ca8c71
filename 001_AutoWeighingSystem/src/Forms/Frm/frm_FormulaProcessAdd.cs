/*
 * Dialog that adds a process step. Load fills the action and condition lists from one
 * process-config table. Save passes the chosen ids and the anchor sn to AddFormulaProcess, then
 * raises AfterAdd with the step number it returns.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoWeighingSystem.Forms.Frm
{
    /// <summary>
    /// 新增工艺步骤：动作（入料动作由物料项次产生，不在此列）与完成条件，加在所选步序之后（未选时在最后）；
    /// 成功后以新步骤的步序引发 AfterAdd
    /// </summary>
    public class frm_FormulaProcessAdd : frm_FormulaDialog
    {
        private readonly string formulaGuid;
        private readonly string sn;
        private readonly ComboBox cbActionID;
        private readonly ComboBox cbClosingConditionID;

        public event Action<string> AfterAdd;

        public frm_FormulaProcessAdd(string formulaGuid, string sn)
        {
            this.formulaGuid = formulaGuid;
            this.sn = sn;
            Name = "frm_FormulaProcessAdd";
            Text = "新增工艺步骤";
            cbActionID = AddField("cbActionID", "动作", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "ConfigName", ValueMember = "id" });
            cbClosingConditionID = AddField("cbClosingConditionID", "完成条件",
                new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "ConfigName", ValueMember = "id" });
            Load += frm_FormulaProcessAdd_Load;
        }

        private void frm_FormulaProcessAdd_Load(object sender, EventArgs e)
        {
            try
            {
                DataTable dtProcess = bfa.GetProcessConfig();
                // Actions are the group A rows whose ConfigCode is null or empty; IsNull in the
                // filter treats both cases alike.
                cbActionID.DataSource = new DataView(dtProcess, "ConfigGroup='A' AND IsNull(ConfigCode,'')=''", "", DataViewRowState.CurrentRows);
                // Completion conditions are the rows in group B or group R.
                cbClosingConditionID.DataSource = new DataView(dtProcess, "ConfigGroup in ('B','R')", "", DataViewRowState.CurrentRows);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override bool Save()
        {
            // An empty config table leaves both lists without a selection, which is refused here.
            if (cbActionID.SelectedValue == null || cbClosingConditionID.SelectedValue == null)
                return Refuse("动作与完成条件不能为空");
            // SelectedValue is the id column as an object, hence Convert.ToInt32; sn is passed on
            // exactly as the caller gave it.
            string newSN = bfa.AddFormulaProcess(formulaGuid, sn, Convert.ToInt32(cbActionID.SelectedValue), Convert.ToInt32(cbClosingConditionID.SelectedValue));
            AfterAdd?.Invoke(newSN);
            return true;
        }
    }
}
