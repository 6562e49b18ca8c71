/*
 * Maintains mixing formulas in three linked grids: the formula list on the left (filtered by the
 * text box above it), the material entries of the selected formula at top right, and its process
 * steps at bottom right. Selecting a formula is the hub of the form: dgvFormula_SelectionChanged
 * stores the formula's code and GUID in SelectedFormulaNo and selectedFormulaGUID and reloads both
 * detail tables with them. Handlers that change data in the business layer then refresh in one of
 * two ways. BindFormula(SelectedFormulaNo) reloads the whole list and reselects the same formula.
 * Calling dgvFormula_SelectionChanged(null, null) reloads only the detail grids. Saves hand the
 * current DataTable and its grid to B_Formula, and user-visible texts are looked up in dtLang by
 * ControlName with a Chinese fallback.
 */
using System;
using System.Text;
using System.Windows.Forms;
using AutoScale.BLL.AWS;
using System.Data;
using AutoScale.Model.AWS;
using AutoScale.Model;
using Common;
using AutoWeighingSystem.Forms.Frm;
using System.Drawing;

namespace AutoWeighingSystem.Forms
{
    public partial class frm_Formula : AutoWeighingSystem.Forms.frmTemplates.FrmTemp2
    {
        #region 定义变量
        /// <summary>
        /// Business-layer object used by every handler to read and write formulas, entries and
        /// process steps; a single instance lives as long as the form.
        /// </summary>
        private AutoScale.BLL.AWS.B_Formula bfa = new AutoScale.BLL.AWS.B_Formula();
        /// <summary>
        /// Reused scratch model: delete, copy and verify each overwrite only the fields they need
        /// from the selected row before calling the business layer, so fields set by an earlier
        /// action can still hold old values.
        /// </summary>
        private FormulaModel fm = new FormulaModel();
        /// <summary>
        /// Code and GUID of the formula selected in the left grid, written by
        /// dgvFormula_SelectionChanged (the code becomes empty when nothing is selected);
        /// BindFormula uses the code to reselect the same formula after a reload, and the GUID keys
        /// the detail queries, saves and dialogs.
        /// </summary>
        private string SelectedFormulaNo = string.Empty;
        private string selectedFormulaGUID = string.Empty;

        /// <summary>
        /// dtFormula backs the formula list and the text filter; dtFormulaEntry and
        /// dtFormulaProcess are replaced on each formula selection, and these fields are what the
        /// save handlers pass to the business layer.
        /// </summary>
        DataTable dtFormula = new DataTable();
        DataTable dtFormulaEntry = new DataTable();
        DataTable dtFormulaProcess = new DataTable();
        #endregion

        #region 加载
        /// <summary>
        /// Only builds the designer controls; all data loading waits for the Load event.
        /// </summary>
        public frm_Formula()
        {
            InitializeComponent();

        }

        private void frm_Formula_Load(object sender, EventArgs e)
        {
            try
            {
                // Combo sources are bound before the formula list because BindFormula selects a
                // row, which loads the entry and process grids whose StepNo, ActionID,
                // ClosingConditionID and PlatformID cells resolve their values against these
                // sources.
                bindProcessCombo();
                bindStepNo();
                BindFormula(SelectedFormulaNo);
                SetLanguage();

                // The review column, review time column and verify menu item are shown when either
                // formula verification or automatic control is on; automatic control also adds the
                // process check in tsmiVerify_Click.
                if (Mtd.FormulaNeedVerify || Mtd.UseAutomaticControl)
                {
                    ReviewState.Visible = true;
                    ReviewTime.Visible = true;
                    tsmiVerify.Visible = true;
                }
                else
                {
                    ReviewState.Visible = false;
                    ReviewTime.Visible = false;
                    tsmiVerify.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions rethrown by bindStepNo and bindProcessCombo end here as a message
                // box, and any binding done before the failure stays in place.
                MessageBox.Show(ex.Message);
                return;
            }
        }


        private void UpdateFormuladgvColumnsName()
        {
            try
            {
                foreach (DataGridViewColumn col in dgvFormulaEntry.Columns)
                {
                    if (col.Name == "MaterialWeight" || col.Name == "Speed1" || col.Name == "DropDiff" || col.Name == "Tolerance")
                    {
                        if (col.HeaderText.Contains("(g)"))
                        {
                            col.HeaderText = col.HeaderText.Replace("(g)", "(kg)");
                        }
                        else
                        {
                            if (!col.HeaderText.Contains("(kg)"))
                                col.HeaderText = col.HeaderText + "(kg)";
                        }
                    }
                }

                foreach (DataGridViewColumn col in dgvFormula.Columns)
                {
                    if (col.Name == "MaterialTotalWeight")
                    {
                        if (col.HeaderText.Contains("(g)"))
                        {
                            col.HeaderText = col.HeaderText.Replace("(g)", "(kg)");
                        }
                        else
                        {
                            if (!col.HeaderText.Contains("(kg)"))
                                col.HeaderText = col.HeaderText + "(kg)";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Fills the StepNo combo column of the entries grid from the word bank group BlowdownStep;
        /// display and stored value are both WordCode, so a cell shows exactly the code that is
        /// saved.
        /// </summary>
        private void bindStepNo()
        {
            try
            {
                AutoScale.BLL.B_WordBank bll = new AutoScale.BLL.B_WordBank();
                StepNo.DisplayMember = "WordCode";
                StepNo.ValueMember = "WordCode";
                DataTable dt = bll.GetWords("BlowdownStep", 1);
                StepNo.DataSource = dt;
            }
            catch
            {
                // Rethrown unchanged so frm_Formula_Load reports it.
                throw;
            }
        }

        /// <summary>
        /// One process config table feeds three combo columns through three separate DataViews, so
        /// each column keeps its own RowFilter; rows of group R appear in both the
        /// closing-condition and the scale lists, and every column shows ConfigName while storing
        /// the config id.
        /// </summary>
        private void bindProcessCombo()
        {
            try
            {
                DataTable dtProcess = bfa.GetProcessConfig();
                DataView dv = new DataView(dtProcess);
                dv.RowFilter = "ConfigGroup='A'";

                ActionID.DisplayMember = "ConfigName";
                ActionID.ValueMember = "id";
                ActionID.DataSource = dv;

                dv = new DataView(dtProcess);
                dv.RowFilter = "ConfigGroup in ('B','R')";

                ClosingConditionID.DisplayMember = "ConfigName";
                ClosingConditionID.ValueMember = "id";
                ClosingConditionID.DataSource = dv;

                dv = new DataView(dtProcess);
                dv.RowFilter = "ConfigGroup in ('C','R')";                

                PlatformID.DisplayMember = "ConfigName";
                PlatformID.ValueMember = "id";
                PlatformID.DataSource = dv;    
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Reloads every formula from the business layer and selects the row whose FormulaCode
        /// equals s. An empty or unknown code selects nothing by code, and the grid then keeps
        /// whatever selection binding gave it.
        /// </summary>
        private void BindFormula(string s)
        {
            try
            {
                // Columns come only from the designer, matched by DataPropertyName, so extra
                // columns returned by GetFormula are not shown.
                dgvFormula.AutoGenerateColumns = false;
                dtFormula = bfa.GetFormula();
                dgvFormula.DataSource = dtFormula;
                foreach (DataGridViewRow row in dgvFormula.Rows)
                {
                    // The grid allows a single selection, so marking this row replaces the old
                    // selection and raises dgvFormula_SelectionChanged, which updates
                    // SelectedFormulaNo and reloads entries and process steps.
                    if (row.Cells["FormulaCode"].Value.ToString() == s)
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
           
            }
        }
        #endregion

        #region 配方事件
        private void dgvFormula_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {

            try
            {
                // Right-click moves the selection to the clicked row before the menu opens, so the
                // menu handlers can read SelectedRows[0] as the row under the cursor; header cells
                // (index -1) are ignored.
                if (e.Button == MouseButtons.Right)
                {

                    if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    {
                        if (!dgvFormula.Rows[e.RowIndex].Selected)
                        {
                            dgvFormula.ClearSelection();

                            dgvFormula.Rows[e.RowIndex].Selected = true;
                        }

                        if (dgvFormula.SelectedRows.Count == 1)
                        {
                            // Moves the current-cell marker onto the clicked cell so it stays on
                            // the same row as the selection.
                            dgvFormula.CurrentCell = dgvFormula.Rows[e.RowIndex].Cells[e.ColumnIndex];

                        }

                        // Control.MousePosition is in screen coordinates, which is what Show
                        // expects here.
                        cms_Formula.Show(Control.MousePosition.X, Control.MousePosition.Y);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void tsmiAdd_Click(object sender, EventArgs e)
        {

            try
            {
                // The add dialog reports the new formula code through EndAddFormula, and passing
                // it to BindFormula reloads the list with that formula selected.
                frm_FormulaAdd fadd=new frm_FormulaAdd();
                fadd.EndAddFormula += (s) => { BindFormula(s); };
                fadd.ShowDialog();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }

        }

        /// <summary>
        /// Deletes the selected formula after a Yes/No prompt; like the other handlers, the prompt
        /// text comes from dtLang by ControlName, falling back to the built-in Chinese text when no
        /// row matches.
        /// </summary>
        private void tsmiDelete_Click(object sender, EventArgs e)
        {
            if (dgvFormula.SelectedRows.Count <= 0)
                return;
            try
            {
                fm.GUID = dgvFormula.SelectedRows[0].Cells["FGUID"].Value.ToString();
                fm.FormulaCode = dgvFormula.SelectedRows[0].Cells["FormulaCode"].Value.ToString();
                fm.FormulaName = dgvFormula.SelectedRows[0].Cells["FormulaName"].Value.ToString();
                fm.FormulaVersion = dgvFormula.SelectedRows[0].Cells["FormulaVersion"].Value.ToString();

                DataRow[] rs;
                string str;

                rs = dtLang.Select("ControlName='W0044'");
                str = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "确定删除配方:";

                if (MessageBox.Show(str + fm.FormulaCode + "?", "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                // Deletion goes ahead when the business layer reports the formula free of
                // production links, or when the AllowDeleteFormula setting overrides that check;
                // otherwise the W0045 message is shown and nothing is deleted.
                if (bfa.CanBeDeleteFormula(fm)||Mtd.AllowDeleteFormula)
                {
                    bfa.DeleteFormula(fm);
                    // SelectedFormulaNo still holds the deleted code, so after the reload no row
                    // matches it and none is selected by code.
                    BindFormula(SelectedFormulaNo);
                }
                else
                {
                    rs = dtLang.Select("ControlName='W0045'");
                    str = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "该配方已关联生产资料,无法删除!";
                    MessageBox.Show(str);
                    return;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void tsmiCopy_Click(object sender, EventArgs e)
        {
            if (dgvFormula.SelectedRows.Count <= 0)
                return;

            try
            {
                // MachineCode is a hidden column but still bound, so its value can be read and
                // handed to the copy dialog together with GUID, code and name.
                fm.GUID = dgvFormula.SelectedRows[0].Cells["FGUID"].Value.ToString();
                fm.FormulaCode = dgvFormula.SelectedRows[0].Cells["FormulaCode"].Value.ToString();
                fm.FormulaName = dgvFormula.SelectedRows[0].Cells["FormulaName"].Value.ToString();
                fm.MachineCode = dgvFormula.SelectedRows[0].Cells["MachineCode"].Value.ToString();

                frm_FormulaCopy fc = new frm_FormulaCopy(fm);
                // The copy dialog returns the code of the new formula, which BindFormula then
                // reselects.
                fc.EndCopyFormula += (s) => { BindFormula(s); };
                fc.ShowDialog();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void tsmiImport_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();

                ofd.Filter = "(*.csv)|*.csv";
                ofd.Multiselect = false;

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The chosen CSV becomes a DataTable and ImportFormula returns how many
                    // formulas it took in; with 3 and the fallback text, the message reads "3
                    // 个配方导入成功".
                    DataTable dt = new CSVFileHelper().OpenCSV(ofd.FileName);
                    AutoScale.BLL.AWS.B_Formula b = new AutoScale.BLL.AWS.B_Formula();
                    int count = b.ImportFormula(dt);
                    DataRow[] rs = dtLang.Select("ControlName='W0177'");
                    string str = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "个配方导入成功";
                    MessageBox.Show(count + " " + str);
                    BindFormula(SelectedFormulaNo);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        private void tsmiSaveFormula_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Central refresh for the two detail grids. It reads GUID and code of the selected
        /// formula, stores them in selectedFormulaGUID and SelectedFormulaNo, then reloads entries
        /// and process steps. Other handlers call it with null arguments after changing process
        /// data; sender and e are never read.
        /// </summary>
        private void dgvFormula_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (selectedFormulaGUID == null)
                    selectedFormulaGUID = "";
                // With no selected row, fem.MFormulaGUID is not assigned here and str stays empty,
                // so SelectedFormulaNo becomes empty and the entry-add and blowdown menus return
                // early.
                FormulaEntryModel fem = new FormulaEntryModel();
                string str=string.Empty;

                if (dgvFormula.SelectedRows.Count > 0)
                {
                    fem.MFormulaGUID = dgvFormula.SelectedRows[0].Cells["FGUID"].Value.ToString();
                    str = dgvFormula.SelectedRows[0].Cells["FormulaCode"].Value.ToString();

                    // For a reviewed formula (ReviewState reads "True"), the entry menu, the
                    // process menu and formula deletion are disabled. Without the verification
                    // setting, this handler leaves those Enabled flags as they are.
                    if (Mtd.FormulaNeedVerify)
                    {
                        //已审核后不可编辑
                        cms_FormulaEntry.Enabled = dgvFormula.SelectedRows[0].Cells["ReviewState"].Value.ToString().ToUpper() == "TRUE" ? false : true;
                        cmsFormulaProcess.Enabled = dgvFormula.SelectedRows[0].Cells["ReviewState"].Value.ToString().ToUpper() == "TRUE" ? false : true;
                        tsmiDelete.Enabled = dgvFormula.SelectedRows[0].Cells["ReviewState"].Value.ToString().ToUpper() == "TRUE" ? false : true;
                    }
                }
                selectedFormulaGUID = fem.MFormulaGUID;
                SelectedFormulaNo = str;

                // Each call replaces the DataTable fields, and tsmiSave_Click and
                // tsmiSaveProcess_Click pass whatever these fields hold when they run.
                dtFormulaEntry = bfa.GetFormulaEntryParam(fem);
                dgvFormulaEntry.AutoGenerateColumns = false;
                dgvFormulaEntry.DataSource = dtFormulaEntry;

                dtFormulaProcess = bfa.GetProcessEntry(selectedFormulaGUID);
                dgvProcessEntry.AutoGenerateColumns = false;
                dgvProcessEntry.DataSource = dtFormulaProcess;

                // Rows with action id 24 get a read-only closing-condition cell. The flag lives on
                // the grid cell and is lost when the next reload rebuilds the rows, so it is set
                // again on every selection change.
                foreach (DataGridViewRow row in dgvProcessEntry.Rows)
                {
                    if (row.Cells["ActionID"].Value.ToString() == "24")      //配方背景启动
                    {
                        row.Cells["ClosingConditionID"].ReadOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Marks the selected formula as reviewed. Under automatic control CheckFormulaProcess must
        /// pass first: results 1 and 2 each stop with their own message, and any other result
        /// continues to VerifyFormula.
        /// </summary>
        private void tsmiVerify_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvFormula.SelectedRows.Count <= 0)
                    return;
                fm.GUID = dgvFormula.SelectedRows[0].Cells["FGUID"].Value.ToString();

                if (Mtd.UseAutomaticControl)
                {
                    int iCheck = bfa.CheckFormulaProcess(fm);
                    switch (iCheck)
                    {
                        case 1:
                            DataRow[] rs = dtLang.Select("ControlName='W0630'");
                            string msg = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "工艺最后一步必须为排料";
                            MessageBox.Show(msg);
                            return;
                        case 2:
                            rs = dtLang.Select("ControlName='W0631'");
                            msg = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "粉体不可使用浮动入料";
                            MessageBox.Show(msg);
                            return;
                    }
                }
                bfa.VerifyFormula(fm);
                // The code is reread from the row so that BindFormula reselects the verified
                // formula, and SelectionChanged then applies the ReviewState-based menu locking to
                // it.
                SelectedFormulaNo = dgvFormula.SelectedRows[0].Cells["FormulaCode"].Value.ToString();
                BindFormula(SelectedFormulaNo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Filters the formula list by a substring of FormulaCode. An empty or blank box rebinds
        /// the full dtFormula; otherwise a new DataView over dtFormula is bound. A later
        /// BindFormula binds the full table again even while text remains in the box.
        /// </summary>
        private void txtFormulaQuery_TextChanged(object sender, EventArgs e)
        {
            string keyword = txtFormulaQuery.Text.Trim().ToString();

            if (string.IsNullOrEmpty(keyword))
            {
                dgvFormula.DataSource = dtFormula;
            }
            else
            {
                DataView dv = new DataView(dtFormula);
                // Example: typing A%1 gives the filter FormulaCode like '%A[%]1%', so the typed %
                // matches only itself and only the outer % signs act as wildcards.
                dv.RowFilter = "FormulaCode like '%" + EscapeLikeValue(keyword) + "%'";
                dgvFormula.DataSource = dv;
            }
        }

        /// <summary>
        /// Makes user text literal inside a DataView LIKE pattern. The wildcard characters * and %
        /// and the bracket characters are each wrapped in brackets, and a single quote is doubled
        /// so it stays inside the quoted string. Example: O'K* becomes O''K[*].
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                    sb.Append('[').Append(ch).Append(']');
                else if (ch == '\'')
                    sb.Append("''");
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
        #endregion

        #region 配方项次

        /// <summary>
        /// Opens the entry-add dialog for the selected formula, passing its code and GUID; it does
        /// nothing while no formula code is selected.
        /// </summary>
        private void tsmiAdd2_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(SelectedFormulaNo))
                    return;

                frm_FormulaEntryAdd f = new frm_FormulaEntryAdd(new FormulaModel{ FormulaCode = SelectedFormulaNo, GUID = selectedFormulaGUID });
                // After an add, BindFormula reselects the formula, which reloads dgvProcessEntry;
                // only then can VerifyFeedinTypeMatchScaleOrNot scan the fresh process rows. Any
                // IN2 step it finds may be written back to IN1, and the second reload shows that
                // change.
                f.AfterAdd += () =>
                {
                    BindFormula(SelectedFormulaNo);

                    if (VerifyFeedinTypeMatchScaleOrNot())//未修改过入料类型则不刷新
                        BindFormula(SelectedFormulaNo);
                };
                f.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Same right-click pattern as dgvFormula_CellMouseDown, applied to the entries grid and
        /// its own menu.
        /// </summary>
        private void dgvFormulaEntry_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {

                    if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    {
                        if (!dgvFormulaEntry.Rows[e.RowIndex].Selected)
                        {
                            dgvFormulaEntry.ClearSelection();

                            dgvFormulaEntry.Rows[e.RowIndex].Selected = true;
                        }

                        if (dgvFormulaEntry.SelectedRows.Count == 1)
                        {
                            dgvFormulaEntry.CurrentCell = dgvFormulaEntry.Rows[e.RowIndex].Cells[e.ColumnIndex];

                        }

                        cms_FormulaEntry.Show(Control.MousePosition.X, Control.MousePosition.Y);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the grid's default data-error dialog with the exception message, for example
        /// when a typed value cannot be converted to the column's type.
        /// </summary>
        private void dgvFormulaEntry_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validating the active control lets the grid finish a pending cell edit, so typed
                // values reach dtFormulaEntry before the table and grid go to SaveFormulaEntry.
                Validate();
               bfa.SaveFormulaEntry(dtFormulaEntry, dgvFormulaEntry, selectedFormulaGUID);
               // The process save runs its own step checks. If they fail it shows a message and
               // returns, and the entries saved just above stay saved. It ends with BindFormula
               // too, so the list reloads twice on success.
               tsmiSaveProcess_Click(null,null);
               BindFormula(SelectedFormulaNo);
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the selected entry after a Yes/No prompt. The id and MaterialWeight are parsed
        /// from the row and passed with the formula GUID to DelFormulaEntry; an empty or
        /// non-numeric cell makes Parse throw, which ends in the catch.
        /// </summary>
        private void tsmiDeleteEntry_Click(object sender, EventArgs e)
        {
            if (dgvFormulaEntry.SelectedRows.Count <= 0)
                return;

            try
            {
                FormulaEntryModel fem = new FormulaEntryModel();
                fem.id = int.Parse(dgvFormulaEntry.SelectedRows[0].Cells["id"].Value.ToString());
                fem.MFormulaGUID = selectedFormulaGUID;
                fem.MaterialWeight = decimal.Parse(dgvFormulaEntry.SelectedRows[0].Cells["MaterialWeight"].Value.ToString());
                
                DataRow[] ds;
                string str;

                ds = dtLang.Select("ControlName='W0046'");
                str = (ds.Length > 0) ? ds[0]["ControlText"].ToString() : "确定删除该配方项？";

                if (MessageBox.Show(str, "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                bfa.DelFormulaEntry(fem);

                BindFormula(SelectedFormulaNo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs after any cell edit in the entries grid. It stamps the row's update time, then
        /// keeps DropDiff no greater than Speed1 by correcting whichever of the two was just
        /// edited.
        /// </summary>
        private void dgvFormulaEntry_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                dgvFormulaEntry.Rows[e.RowIndex].Cells["UpdateTime2"].Value=DateTime.Now;

                // Both cells must hold numbers; an empty cell makes decimal.Parse throw, so the
                // message appears while the update stamp set above stays in the row.
                decimal Speed1 = decimal.Parse(dgvFormulaEntry.Rows[e.RowIndex].Cells["Speed1"].Value.ToString());//一段速
                decimal DropDiff = decimal.Parse(dgvFormulaEntry.Rows[e.RowIndex].Cells["DropDiff"].Value.ToString());//一段落差

                // Example: with Speed1 5, typing 8 into DropDiff sets it back to 5; with DropDiff
                // 4, typing 3 into Speed1 raises it to 4. When another column was edited while
                // DropDiff exceeds Speed1, neither value changes.
                if (DropDiff <= Speed1)
                    return;

                if (dgvFormulaEntry.Columns[e.ColumnIndex].Name == "DropDiff")//落差要小于等于一段速
                {
                    dgvFormulaEntry.Rows[e.RowIndex].Cells["DropDiff"].Value = Speed1;
                }
                else if (dgvFormulaEntry.Columns[e.ColumnIndex].Name == "Speed1")//一段速小于落差时，一段速等于落差
                {
                    dgvFormulaEntry.Rows[e.RowIndex].Cells["Speed1"].Value = DropDiff;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }

        private void dgvFormulaEntry_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                if (dgvFormulaEntry.Columns[e.ColumnIndex].Name != "StepNo")          
                    return;
                DataRow[] ws;
                string msg;

                string materialno = dgvFormulaEntry.Rows[e.RowIndex].Cells["MaterialNo"].Value.ToString();
                string scaleno = dgvFormulaEntry.Rows[e.RowIndex].Cells["ScaleNo"].Value.ToString();

                //是否有相同的物料用了相同的排料段序
                foreach (DataGridViewRow row in dgvFormulaEntry.Rows)
                {
                    if (row.Index != e.RowIndex && row.Cells["MaterialNo"].Value.ToString() == materialno
                        && row.Cells["ScaleNo"].Value.ToString() == scaleno)
                    {
                        if (row.Cells["StepNo"].Value.ToString() == e.FormattedValue.ToString())
                        {
                            e.Cancel = true;
                            dgvFormulaEntry.CancelEdit();
                            ws = dtLang.Select("ControlName='W0231'");
                            msg = (ws.Length > 0) ? ws[0]["ControlText"].ToString() : "修改失败:相同物料的排料段序相同";
                            MessageBox.Show(msg);
                            break;
                        }
                    }
                }
                int LagestStepNo = 0;//最大排料段序   
                foreach (DataGridViewRow row in dgvFormulaEntry.Rows)
                {
                    if (scaleno == "0")//定磅方式为ScaleNo=0的手动物料
                    {
                        if (int.Parse(row.Cells["StepNo"].Value.ToString()) > LagestStepNo && row.Cells["ScaleNo"].Value.ToString() == "0")
                            LagestStepNo = int.Parse(row.Cells["StepNo"].Value.ToString());
                    }
                    else
                    {
                        if (int.Parse(row.Cells["StepNo"].Value.ToString()) > LagestStepNo && int.Parse(row.Cells["ScaleNo"].Value.ToString())>0)
                            LagestStepNo = int.Parse(row.Cells["StepNo"].Value.ToString());
                    }
                }
                int currentstepno = int.Parse(dgvFormulaEntry.Rows[e.RowIndex].Cells["StepNo"].Value.ToString());
                if (currentstepno == int.Parse(e.FormattedValue.ToString()))
                    return;
                int firstnum = 0;

                if (currentstepno != LagestStepNo || int.Parse(e.FormattedValue.ToString()) >= LagestStepNo) 
                {
                    foreach (DataGridViewRow row in dgvFormulaEntry.Rows)
                    {
                        if (scaleno == "0")//定磅方式为ScaleNo=0的手动物料
                        {
                            if (int.Parse(row.Cells["StepNo"].Value.ToString()) == currentstepno && row.Cells["ScaleNo"].Value.ToString() == "0")
                                firstnum++;
                        }
                        else
                        {
                            if (int.Parse(row.Cells["StepNo"].Value.ToString()) == currentstepno && int.Parse(row.Cells["ScaleNo"].Value.ToString())>0)
                                firstnum++;
                        }
                    }
                    if (firstnum == 1)
                    {
                        e.Cancel = true;
                        dgvFormulaEntry.CancelEdit();
                        ws = dtLang.Select("ControlName='W0275'");
                        msg = (ws.Length > 0) ? ws[0]["ControlText"].ToString() : "修改失败:排料段序不连续";
                        MessageBox.Show(msg);

                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Opens the blowdown dialog for the selected formula GUID; nothing is reloaded after it
        /// closes.
        /// </summary>
        private void tsmiBlowdown_Click(object sender, EventArgs e)
        {
            try
            {
                  if (string.IsNullOrWhiteSpace(SelectedFormulaNo))
                    return;

                  frm_FormulaBlowdown f = new frm_FormulaBlowdown(selectedFormulaGUID);
                   f.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        #endregion

        #region 配方工艺



        /// <summary>
        /// Opens the process-add dialog with the selected formula GUID and the SN of the selected
        /// step, or an empty string when no step is selected.
        /// </summary>
        private void tsmiAddProcess_Click(object sender, EventArgs e)
        {
            if (dgvFormula.SelectedRows.Count <= 0)
                return;

            try
            {
                string SN = dgvProcessEntry.SelectedRows.Count > 0 ? dgvProcessEntry.SelectedRows[0].Cells["SN"].Value.ToString() : string.Empty;
                frm_FormulaProcessAdd f = new frm_FormulaProcessAdd(selectedFormulaGUID, SN);
                // The dialog hands back a value that, after the refresh, is compared with each
                // row's SN, and the matching step is selected.
                f.AfterAdd += (id) => 
                                    {
                                        dgvFormula_SelectionChanged(null, null);                                        
                                        foreach (DataGridViewRow row in dgvProcessEntry.Rows)
                                        {
                                            if (row.Cells["SN"].Value.ToString() == id)
                                            {
                                                row.Selected = true;
                                                break;
                                            }
                                        }
                                    };
                f.ShowDialog();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the selected process step after a prompt. Steps whose ConfigCode is IN0, IN1 or
        /// IN2 are refused with the W0232 message. Other steps are deleted by id, SN and formula
        /// GUID, and the detail grids are reloaded.
        /// </summary>
        private void tsmiDeleteProcess_Click(object sender, EventArgs e)
        {
            if (dgvProcessEntry.SelectedRows.Count <= 0)
                return;

            try
            {
                DataRow[] ds;
                string str;

                //物料、料号、称量顺序项次
                if (dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString() == "IN1"
                    || dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString() == "IN0"
                    || dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString() == "IN2"
                    )
                {
                    ds = dtLang.Select("ControlName='W0232'");
                    str = (ds.Length > 0) ? ds[0]["ControlText"].ToString() : "删除入料动作须先删除配方对应的项次";

                    MessageBox.Show(str);
                    return;

                }
                ds = dtLang.Select("ControlName='W0046'");
                str = (ds.Length > 0) ? ds[0]["ControlText"].ToString() : "确定删除该项?";

                if (MessageBox.Show(str, "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                bfa.DeleteFormulaProcess(dgvProcessEntry.SelectedRows[0].Cells["id2"].Value.ToString(),
                    dgvProcessEntry.SelectedRows[0].Cells["SN"].Value.ToString(),
                    dgvProcessEntry.SelectedRows[0].Cells["MFormulaGUID"].Value.ToString());
                dgvFormula_SelectionChanged(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Checks every step whose ConfigCode is empty, then saves dtFormulaProcess with the grid
        /// and reloads; steps that have a ConfigCode are not checked here. Any failure shows the
        /// W0737 text with the offending SN in place of {0} and saves nothing.
        /// </summary>
        private void tsmiSaveProcess_Click(object sender, EventArgs e)
        {
            try
            {
                Validate();
                int ActionNo = 0;
                int ClosingConditionNo = 0;      
                bool flag = false;
                string stepno = string.Empty;
                // The Mtd instance supplies the numeric checks isFloatGreaterThanZero and isPosNum
                // used below.
                Mtd mtd = new Mtd();
                DataRow[] rs;
                string str = string.Empty;

                //先验证项次
                foreach (DataGridViewRow row in dgvProcessEntry.Rows)
                {
                    if (string.IsNullOrEmpty(row.Cells["ConfigCode"].Value.ToString()) )
                    {
                        //完成条件为空:异常
                        if (row.Cells["ClosingConditionID"].Value.ToString() == "0")
                        {
                            flag = true;
                            stepno = row.Cells["SN"].Value.ToString();
                            break;
                        }
                        // Action and closing-condition ids are mapped to their config SN, and
                        // every check below works on those SN values, not on the ids stored in the
                        // cells.
                        ActionNo = bfa.GetProcessConfigSnByID(row.Cells["ActionID"].Value.ToString());
                        ClosingConditionNo = bfa.GetProcessConfigSnByID(row.Cells["ClosingConditionID"].Value.ToString());

                        // SN 1 needs MixingTime above zero, 2 needs MixingTemp above zero, 3 needs
                        // at least one of them, and 4 needs both. Example: time 0 with temp 80
                        // passes under 3 and fails under 4. These failures set flag and stepno
                        // without leaving the loop, so a later failing row replaces the reported
                        // SN.
                        switch (ClosingConditionNo)//根据完成条件的不同必须存在相应的值
                        {
                            case 1:
                                if (!mtd.isFloatGreaterThanZero(row.Cells["MixingTime"].Value.ToString()))                              
                                {
                                    flag = true;
                                    stepno = row.Cells["SN"].Value.ToString();
                                }
                                break;
                            case 2:
                                if (!mtd.isFloatGreaterThanZero(row.Cells["MixingTemp"].Value.ToString()))  
                                {
                                    flag = true;
                                    stepno = row.Cells["SN"].Value.ToString();
                                }
                                break;
                            case 3:
                                if (!mtd.isFloatGreaterThanZero(row.Cells["MixingTime"].Value.ToString())
                                    && !mtd.isFloatGreaterThanZero(row.Cells["MixingTemp"].Value.ToString()))
                                {
                                    flag = true;
                                    stepno = row.Cells["SN"].Value.ToString();
                                }
                                break;
                            case 4:
                                if (!mtd.isFloatGreaterThanZero(row.Cells["MixingTime"].Value.ToString())
                                    || !mtd.isFloatGreaterThanZero(row.Cells["MixingTemp"].Value.ToString()))
                                {
                                    flag = true;
                                    stepno = row.Cells["SN"].Value.ToString();
                                }
                                break;
                        }
                        //翻斗
                        if (ActionNo == 6)
                        {
                            if (!mtd.isFloatGreaterThanZero(row.Cells["RisingTime"].Value.ToString())
                                || !mtd.isFloatGreaterThanZero(row.Cells["FallingTime"].Value.ToString())
                                || !mtd.isPosNum(row.Cells["TurningTimes"].Value.ToString()))
                            {
                                flag = true;
                                stepno = row.Cells["SN"].Value.ToString(); 
                                break;
                            }
                        }
                        //机器启动、搅拌排料、除尘开、除尘关
                        if (ActionNo > 6 && ActionNo <= 10 )
                        {
                            if (ClosingConditionNo!=1
                                && ClosingConditionNo!=4)
                            {
                                flag = true;
                                stepno = row.Cells["SN"].Value.ToString(); 
                                break;
                            }
                        }
                    }
                }
                if (flag)
                {
                    rs = dtLang.Select("ControlName='W0737'");
                    str = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "步序{0}:工艺不正确";

                    MessageBox.Show(string.Format(str, stepno));
                    return;
                }
                bfa.SaveFormulaProcess(dtFormulaProcess, dgvProcessEntry);
                BindFormula(SelectedFormulaNo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Swaps the selected step with the one above through SortingFormulaProcess, then reloads
        /// and reselects the moved step by its id. The first row cannot move up.
        /// </summary>
        private void tsmiUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvProcessEntry.SelectedRows.Count <= 0)
                    return;
                if (dgvProcessEntry.SelectedRows[0].Index == 0)
                    return;

                int id = int.Parse(dgvProcessEntry.SelectedRows[0].Cells["id2"].Value.ToString());
                int sn = int.Parse(dgvProcessEntry.SelectedRows[0].Cells["SN"].Value.ToString());

                int stepno = string.IsNullOrEmpty(dgvProcessEntry.SelectedRows[0].Cells["StepNo2"].Value.ToString()) ? 0 :
                                        int.Parse(dgvProcessEntry.SelectedRows[0].Cells["StepNo2"].Value.ToString());
                string sconfigcode = string.IsNullOrEmpty(dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString()) ? "" :
                                                                        dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString();

                int id1 = int.Parse(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index - 1].Cells["id2"].Value.ToString());
                int sn1 = int.Parse(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index - 1].Cells["SN"].Value.ToString());
                int stepno1 = string.IsNullOrEmpty(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index - 1].Cells["StepNo2"].Value.ToString()) ? 0 :
                                        int.Parse(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index - 1].Cells["StepNo2"].Value.ToString());
                string sconfigcode1 = string.IsNullOrEmpty(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index - 1].Cells["ConfigCode"].Value.ToString()) ? "" :
                                                                        dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index - 1].Cells["ConfigCode"].Value.ToString();

                // IN2 is treated as IN1 so both feed types count as one kind. The move is refused
                // when both steps share a kind and the selected one has the higher StepNo.
                // Example: IN1 with StepNo 2 under IN2 with StepNo 1 stays put, but StepNo 1 under
                // StepNo 2 swaps. Empty StepNo counts as 0.
                sconfigcode = sconfigcode == "IN2" ? "IN1" : sconfigcode;
                sconfigcode1 = sconfigcode1 == "IN2" ? "IN1" : sconfigcode1;
                //1步序是入料且跟2步序的入料方式不同时可以移动，不可与同一物料的入料排料步骤交换
                if (sconfigcode == sconfigcode1 && stepno > stepno1)
                    return;
                
                bfa.SortingFormulaProcess(id, sn, id1, sn1);
                dgvFormula_SelectionChanged(null, null);

                // The selection is cleared and set again by id because the reload put the step at
                // a new index.
                dgvProcessEntry.ClearSelection();
                foreach (DataGridViewRow row in dgvProcessEntry.Rows)
                {
                    if (row.Cells["id2"].Value.ToString() == id.ToString())
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Mirror of tsmiUp_Click using the row below. The last row cannot move down, and the swap
        /// is refused when both steps share a feed kind and the selected one has the lower StepNo.
        /// </summary>
        private void tsmiDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (dgvProcessEntry.SelectedRows.Count <= 0)
                    return;
                if (dgvProcessEntry.SelectedRows[0].Index == (dgvProcessEntry.Rows.Count - 1))
                    return;

                int id = int.Parse(dgvProcessEntry.SelectedRows[0].Cells["id2"].Value.ToString());
                int sn = int.Parse(dgvProcessEntry.SelectedRows[0].Cells["SN"].Value.ToString());
                int stepno = string.IsNullOrEmpty(dgvProcessEntry.SelectedRows[0].Cells["StepNo2"].Value.ToString()) ? 0 :
                                        int.Parse(dgvProcessEntry.SelectedRows[0].Cells["StepNo2"].Value.ToString());
                string sconfigcode = string.IsNullOrEmpty(dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString()) ? "" :
                                                                        dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString();

                int id1 = int.Parse(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index + 1].Cells["id2"].Value.ToString());
                int sn1 = int.Parse(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index + 1].Cells["SN"].Value.ToString());
                int stepno1 = string.IsNullOrEmpty(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index + 1].Cells["StepNo2"].Value.ToString()) ? 0 :
                                        int.Parse(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index + 1].Cells["StepNo2"].Value.ToString());
                string sconfigcode1 = string.IsNullOrEmpty(dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index + 1].Cells["ConfigCode"].Value.ToString()) ? "" :
                                                                        dgvProcessEntry.Rows[dgvProcessEntry.SelectedRows[0].Index + 1].Cells["ConfigCode"].Value.ToString();

                sconfigcode = sconfigcode == "IN2" ? "IN1" : sconfigcode;
                sconfigcode1 = sconfigcode1 == "IN2" ? "IN1" : sconfigcode1;

                //1步序是入料且跟2步序的入料方式不同时可以移动，不可与同一物料的入料排料步骤交换
                if (sconfigcode == sconfigcode1 && stepno < stepno1)
                    return;

                bfa.SortingFormulaProcess(id, sn, id1, sn1);
                dgvFormula_SelectionChanged(null, null);
                dgvProcessEntry.ClearSelection();
                foreach (DataGridViewRow row in dgvProcessEntry.Rows)
                {
                    if (row.Cells["id2"].Value.ToString() == id.ToString())
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Replaces the default data-error dialog for the process grid with the exception message.
        /// </summary>
        private void dgvProcessEntry_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        /// <summary>
        /// Same right-click pattern as the other two grids, opening the process menu.
        /// </summary>
        private void dgvProcessEntry_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {

            try
            {
                if (e.Button == MouseButtons.Right)
                {

                    if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    {
                        if (!dgvProcessEntry.Rows[e.RowIndex].Selected)
                        {
                            dgvProcessEntry.ClearSelection();

                            dgvProcessEntry.Rows[e.RowIndex].Selected = true;
                        }

                        if (dgvProcessEntry.SelectedRows.Count == 1)
                        {
                            dgvProcessEntry.CurrentCell = dgvProcessEntry.Rows[e.RowIndex].Cells[e.ColumnIndex];

                        }

                        cmsFormulaProcess.Show(Control.MousePosition.X, Control.MousePosition.Y);

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // On failure the selection is cleared, so the process menu handlers find no
                // selected step and return early.
                dgvProcessEntry.ClearSelection();
            }
        }

        /// <summary>
        /// Toggles the selected feed step between IN1 and IN2 once VerifySwitchFeedType accepts its
        /// current code and scale; steps with any other ConfigCode are ignored.
        /// </summary>
        private void tsmiSwitchFeedType_Click(object sender, EventArgs e)
        {
            try
            {

                if (dgvProcessEntry.SelectedRows.Count <= 0)
                    return;

                string sconfigcode = dgvProcessEntry.SelectedRows[0].Cells["ConfigCode"].Value.ToString();

                if (sconfigcode != "IN1" && sconfigcode != "IN2")
                    return;

                // When the check fails for an IN2 step, VerifySwitchFeedType has already written
                // IN1 to the database; this branch shows the message and returns without reloading
                // the grid.
                if (!VerifySwitchFeedType(sconfigcode, int.Parse(dgvProcessEntry.SelectedRows[0].Cells["PlatformID"].Value.ToString()), dgvProcessEntry.SelectedRows[0].Cells["id2"].Value.ToString()))
                {
                    DataRow[] rs = dtLang.Select("ControlName='W0172'");
                    string msg = (rs.Length > 0) ? rs[0]["ControlText"].ToString() : "执行失败";
                    
                    MessageBox.Show(msg);                      
                    return;
                }

                sconfigcode = sconfigcode == "IN1" ? "IN2" : "IN1";

                bfa.SwitchFeedType(dgvProcessEntry.SelectedRows[0].Cells["id2"].Value.ToString(), sconfigcode);
                dgvFormula_SelectionChanged(null, null);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Runs VerifySwitchFeedType for every IN2 step in dgvProcessEntry, which writes IN1 back
        /// for each step whose scale does not allow IN2; the check's own result is not used.
        /// Returns true once any IN2 step was reached, whether or not anything changed, and false
        /// otherwise.
        /// </summary>
        private bool VerifyFeedinTypeMatchScaleOrNot()
        {
            bool result = false;

            try
            {
                string ConfigCode = string.Empty;
                foreach (DataGridViewRow row in dgvProcessEntry.Rows)
                {
                    ConfigCode = row.Cells["ConfigCode"].Value.ToString();
                    if (ConfigCode == "IN2")
                    {
                        VerifySwitchFeedType(ConfigCode, int.Parse(row.Cells["PlatformID"].Value.ToString()), row.Cells["id2"].Value.ToString());                
                        result = true;
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Decides whether a feed step on the given scale config may use IN2. As a side effect, an
        /// IN2 step is switched to IN1 in the database when it may not.
        /// </summary>
        private bool VerifySwitchFeedType(string ConfigCode,int PlatformID,string ProcessEntryID)
        {
            bool result = false;
            try
            {


                int platformno = bfa.GetPlatformConfigSN(PlatformID);

                // Config SN 5, 6 and 7 are folded onto 1, 2 and 3, so they follow the same rules.
                switch (platformno)
                {
                    case 5: platformno = 1; break;
                    case 6: platformno = 2; break;
                    case 7: platformno = 3; break;
                }
                // Rules by SN: 1 needs MasterScaleType L, 2 needs AssistantScaleType L, 3 needs
                // both, and 4 is always allowed. Any other SN returns false without touching the
                // step. Example: SN 6 becomes 2; with AssistantScaleType not L the result is false
                // and an IN2 step is set to IN1.
                switch (platformno)
                {
                    case 1:

                        if (Mtd.MasterScaleType == "L")
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            if (ConfigCode == "IN2")
                            {
                                bfa.SwitchFeedType(ProcessEntryID, "IN1");
                            }
                        }

                        break;
                    case 2:

                        if (Mtd.AssistantScaleType == "L")
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            if (ConfigCode == "IN2")
                            {
                                bfa.SwitchFeedType(ProcessEntryID, "IN1");
                            }
                        }
                        break;
                    case 3:
                        if (Mtd.MasterScaleType == "L" && Mtd.AssistantScaleType == "L")
                        {
                            result = true;
                        }

                        else
                        {
                            result = false;
                            if (ConfigCode == "IN2")
                            {
                                bfa.SwitchFeedType(ProcessEntryID, "IN1");
                            }
                        }

                        break;
                    case 4:
                        result = true;
                        break;
                    default:
                        break;
                }

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }
        #endregion





        #region 可拖动改变称量顺序项次
        /// <summary>
        /// Any drag over the process grid is accepted as a move; the drop handler decides what
        /// actually happens.
        /// </summary>
        private void dgvProcessEntry_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// A left-button drag that starts on a row header (ColumnIndex -1) starts drag-and-drop
        /// with that row; drags inside cells are left to normal editing.
        /// </summary>
        private void dgvProcessEntry_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Clicks < 2 && e.Button == MouseButtons.Left)
            {
               if (e.ColumnIndex == -1 && e.RowIndex > -1 ) //判断当前鼠标指向的区域是否能够拖动调整顺序的行
                    dgvProcessEntry.DoDragDrop(dgvProcessEntry.Rows[e.RowIndex], DragDropEffects.Move);
            }

        }

        /// <summary>
        /// Moves the selected step to the drop row by repeating the one-step up or down handlers,
        /// each of which swaps in the database and reloads. Pressing on a row header selects that
        /// row before the drag starts. Example: dragging from row 5 to row 2 runs tsmiUp_Click
        /// three times. If one swap is refused, each later call meets the same refusal, so the step
        /// stops there.
        /// </summary>
        private void dgvProcessEntry_DragDrop(object sender, DragEventArgs e)
        {
            //获得拖动的终点位置并且转换为DataGridView坐标系的点
            int targetRowIdx = GetRowFromPoint(e.X, e.Y);
            if (targetRowIdx < 0)                        //如果目标位置不存在行对象，则忽略此次拖动行为
                return;

            int sourceRowIdx = dgvProcessEntry.SelectedRows[0].Index;
            if (sourceRowIdx == targetRowIdx) //如果没有拖放到不同的行位置，则忽略此次拖动
                return;

            if (sourceRowIdx > targetRowIdx)//目标位置在起始行之上
            {
                while (sourceRowIdx > targetRowIdx)
                {
                    tsmiUp_Click(null, null);
                    sourceRowIdx--;
                }
            }
            else//目标位置在起始行之下
            {
                while (sourceRowIdx < targetRowIdx)
                {
                    tsmiDown_Click(null, null);
                    sourceRowIdx++;
                }
            }

        }
        /// <summary>
        /// Finds the displayed row that contains a screen point. DragEventArgs gives screen
        /// coordinates, so each row's display rectangle is converted to screen space first. Rows
        /// scrolled out of view have an empty rectangle and never match; -1 means no row was hit.
        /// </summary>
        private int GetRowFromPoint(int x, int y)
        {
            for (int i = 0; i < dgvProcessEntry.RowCount; i++)
            {
                //从DataGridView的左顶部线坐标系rectangle获得当前点在该坐标系的值
                Rectangle rect = dgvProcessEntry.GetRowDisplayRectangle(i, false);
                if (dgvProcessEntry.RectangleToScreen(rect).Contains(x, y))
                    return i;
            }
            return -1;
        }
        #endregion

        /// <summary>
        /// Checks numeric process parameters as they are edited: TurningTimes must be an integer or
        /// empty, and the other six columns a decimal or empty. Invalid text cancels the edit,
        /// restores the old value and sends Ctrl+A to select the text in the editor.
        /// </summary>
        private void dgvProcessEntry_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                //工艺参数加小数点后1位
                if (dgvProcessEntry.Columns[e.ColumnIndex].Name == "MixingTime"
                    || dgvProcessEntry.Columns[e.ColumnIndex].Name == "MixingTemp"
                    || dgvProcessEntry.Columns[e.ColumnIndex].Name == "RotateSpeed"
                    || dgvProcessEntry.Columns[e.ColumnIndex].Name == "Pressure"
                    || dgvProcessEntry.Columns[e.ColumnIndex].Name == "TurningTimes"
                    || dgvProcessEntry.Columns[e.ColumnIndex].Name == "RisingTime"
                    || dgvProcessEntry.Columns[e.ColumnIndex].Name == "FallingTime")
                {
                    if (dgvProcessEntry.Columns[e.ColumnIndex].Name == "TurningTimes")
                    {
                        int i = 0;
                        if (!int.TryParse(e.FormattedValue.ToString(), out i)
                        && !string.IsNullOrEmpty(e.FormattedValue.ToString()))
                        {
                            e.Cancel = true;
                            dgvProcessEntry.CancelEdit();
                            dgvProcessEntry.ClearSelection();
                            SendKeys.Send("^a");
                        }
                    }
                    else
                    {
                        decimal dresult = 0;
                        if (!decimal.TryParse(e.FormattedValue.ToString(), out dresult)
                        && !string.IsNullOrEmpty(e.FormattedValue.ToString()))
                        {
                            e.Cancel = true;
                            dgvProcessEntry.CancelEdit();
                            dgvProcessEntry.ClearSelection();
                            SendKeys.Send("^a");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(e.FormattedValue.ToString()))
                            {
                                // A valid value is rounded to one decimal with Math.Round's
                                // default to-even rule, so 12.36 becomes 12.4 and 12.25 becomes
                                // 12.2.
                                dgvProcessEntry.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Math.Round(decimal.Parse(e.FormattedValue.ToString()), 1);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


    }
}
