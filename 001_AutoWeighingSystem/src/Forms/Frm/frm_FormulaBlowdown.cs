/*
 * Sets the discharge step of each formula line. On load, the step combo column is filled from the
 * word bank and the grid is bound to the formula's entry table. Save commits the grid edit and
 * passes the whole table with the formula GUID to the formula service.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AutoScale.BLL;
using AutoScale.Model.AWS;

namespace AutoWeighingSystem.Forms.Frm
{
    /// <summary>
    /// 排料设置：设定配方各物料项次的排料段序，保存后入料步骤随之调整
    /// </summary>
    public class frm_FormulaBlowdown : frm_FormulaDialog
    {
        private readonly string formulaGuid;
        private readonly DataGridView dgvBlowdown;
        /// <summary>
        /// The combo both shows and stores WordCode, so each row's StepNo must equal a WordCode
        /// from the BlowdownStep word list.
        /// </summary>
        private readonly DataGridViewComboBoxColumn StepNo = new DataGridViewComboBoxColumn
        {
            Name = "StepNo", DataPropertyName = "StepNo", HeaderText = "排料段序", DisplayMember = "WordCode", ValueMember = "WordCode"
        };
        private DataTable dtEntry;

        public frm_FormulaBlowdown(string formulaGuid)
        {
            this.formulaGuid = formulaGuid;
            Name = "frm_FormulaBlowdown";
            Text = "排料设置";
            ClientSize = new Size(520, 360);
            dgvBlowdown = AddField("dgvBlowdown", "", new DataGridView
            {
                AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                EditMode = DataGridViewEditMode.EditOnEnter
            });
            // Only StepNo is editable; material number, name and scale number are read-only
            // context for choosing it.
            dgvBlowdown.Columns.Add(new DataGridViewTextBoxColumn { Name = "MaterialNo", DataPropertyName = "MaterialNo", HeaderText = "物料编号", ReadOnly = true });
            dgvBlowdown.Columns.Add(new DataGridViewTextBoxColumn { Name = "PartName", DataPropertyName = "PartName", HeaderText = "物料名称", ReadOnly = true });
            dgvBlowdown.Columns.Add(new DataGridViewTextBoxColumn { Name = "ScaleNo", DataPropertyName = "ScaleNo", HeaderText = "磅秤序号", ReadOnly = true });
            dgvBlowdown.Columns.Add(StepNo);
            Load += frm_FormulaBlowdown_Load;
        }

        private void frm_FormulaBlowdown_Load(object sender, EventArgs e)
        {
            try
            {
                // Combo items are set before the grid is bound, so row values find matching items
                // when rows appear; a StepNo missing from the list raises the grid's DataError.
                StepNo.DataSource = new B_WordBank().GetWords("BlowdownStep", 1);
                dtEntry = bfa.GetFormulaEntryParam(new FormulaEntryModel { MFormulaGUID = formulaGuid });
                dgvBlowdown.DataSource = dtEntry;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override bool Save()
        {
            // EndEdit commits the cell being edited into dtEntry; without it, a step just chosen
            // in the current cell would be missing from the saved table.
            dgvBlowdown.EndEdit();
            bfa.SaveFormulaBlowdown(dtEntry, formulaGuid);
            // Always reports success; an exception from the save propagates to the caller.
            return true;
        }
    }
}
