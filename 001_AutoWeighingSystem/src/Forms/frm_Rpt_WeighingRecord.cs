/*
 * Queries weighing records by work order, formula code, a time range and a hide-rubber-scale flag,
 * shows them in a grid, and exports the visible columns to CSV. On load the date-range combo is
 * filled from a word bank, the language is applied, and shift entries are bound. Picking a date
 * range sets both pickers and runs the query at once. Picking a shift sets the pickers to the day
 * held in dtpFromDate plus that shift's minute offsets. The query runs on a background task, and
 * grid updates are marshalled back through Invoke.
 */
using AutoScale.BLL;
using AutoScale.Model;
using Common;
using CustomControl;
using OPC.AutoWeighingSystem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace AutoWeighingSystem.Forms
{
    public partial class frm_Rpt_WeighingRecord : AutoWeighingSystem.Forms.frmTemplates.FrmTemp2
    {
        /// <summary>
        /// Shift rows with id, ShiftName, StartTimeMinutes and EndTimeMinutes, filled by
        /// BindShiftEntry and read when a shift is selected.
        /// </summary>
        private DataTable dtShiftEntry;
        /// <summary>
        /// Midnight of dtpFrom's date, kept by dtpFrom_ValueChanged; it is the base day that shift
        /// minute offsets are added to.
        /// </summary>
        private DateTime dtpFromDate;
        private DataGridView dgvWeighing;
        private Panel panel1;
        private Button btnExport;
        private ComboBox cbDateRange;
        private Button btnQuery;
        private DateTimePicker dtpTo;
        private DateTimePicker dtpFrom;
        private TextBox txtFormulaCode;
        private TextBox txtWorkOrderNo;
        private Label label3;
        private Label label2;
        private Label label4;
        private Label label1;
        private CheckBox cbNotShowRubber;
        private DataGridViewTextBoxColumn WeighTime;
        private DataGridViewTextBoxColumn WorkOrderNo;
        private DataGridViewTextBoxColumn LineID;
        private DataGridViewTextBoxColumn FormulaCode;
        private DataGridViewTextBoxColumn Batch;
        /// <summary>
        /// Result of the latest query, replaced on each run and bound to the grid.
        /// </summary>
        private DataTable dtRpt = new DataTable();
        /// <summary>
        /// Id of the most recently selected shift.
        /// </summary>
        private int cmbShiftEntryValue = 0;
        private ComboBox cmbShiftEntry;
        private Label lblShiftEntry;
        private System.ComponentModel.IContainer components = null;

        public frm_Rpt_WeighingRecord()
        {
            InitializeComponent();
        }

        private void frm_Rpt_WeighingRecord_Load(object sender, EventArgs e)
        {
            // The LineID column is shown only when MachineType is 1; export drops it under the
            // same rule.
            if (Common.Mtd.MachineType != 1)
                if (dgvWeighing.Columns.Contains("LineID")) dgvWeighing.Columns["LineID"].Visible = false;

            bindCB();
            SetLanguage();
            BindShiftEntry();
        }

        void bindCB()
        {
            try
            {
                B_WordBank bWords = new B_WordBank();

                // Display and value members are set before DataSource, so any selection event
                // raised by binding already reads WordCode as SelectedValue.
                cbDateRange.DisplayMember = "WordName";
                cbDateRange.ValueMember = "WordCode";
                cbDateRange.DataSource = bWords.GetWords("DateRange", 3);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            // The button stays disabled until the task re-enables it, in either the success or the
            // failure path.
            btnQuery.Enabled = false;
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(new Action(() =>
            {
                // Filter values are copied into locals before the report call, so the call gets a
                // fixed set of arguments.
                string sWo = txtWorkOrderNo.Text.Trim();
                DateTime? sDtf = dtpFrom.Value;
                DateTime? sDtt = dtpTo.Value;
                string sFc = txtFormulaCode.Text.Trim();
                bool nsr = cbNotShowRubber.Checked;
                try
                {
                    AutoScale.BLL.AWS.B_Reports br = new AutoScale.BLL.AWS.B_Reports();
                    frmWaitingBox fb = new frmWaitingBox(delegate
                    {
                        dtRpt = br.GetWeighingRecord(sWo, sDtf, sDtt, sFc, nsr);
                    });
                    dgvWeighing.Invoke(new Action(() =>
                    {
                        // Clearing DataSource first makes the grid drop its old binding before the
                        // new table is attached.
                        dgvWeighing.DataSource = null;
                        dgvWeighing.DataSource = dtRpt;
                        SetLanguage();
                        // The button is enabled again here on success, and in the catch block
                        // after an exception.
                        btnQuery.Enabled = true;
                    }));
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    Common.Log.GetIns().WriteErrorLog(exc, Common.Log.LogType.界面日志);
                    // This catch runs on the task's thread, so the button is re-enabled through
                    // Invoke.
                    btnQuery.Invoke(new Action(() => { btnQuery.Enabled = true; }));
                }
            }));
            task.Start();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                // Timestamp of twelve digits, two each for year, month, day, hour, minute and
                // second, which keeps export file names distinct.
                string fileName = DateTime.Now.ToString("yyMMddHHmmss");
                B_Common common = new B_Common();
                DataTable dt = common.GetDgvToTable(this.dgvWeighing);
                if (dt.Rows.Count > 0)
                {
                    if (Common.Mtd.MachineType != 1)
                        if (dt.Columns.Contains("LineID")) dt.Columns.Remove("LineID");

                    // Columns are walked from last to first, so removing one does not shift the
                    // columns still to be visited; with 5 columns, i runs from 5 to 1 over indexes
                    // 4 to 0.
                    int colscount = dt.Columns.Count;
                    for (int i = colscount; i > 0; i--)
                    {
                        DataColumn column = dt.Columns[i - 1];
                        // A column is kept only if the grid has a visible column of the same name,
                        // and it takes that column's header text as its caption.
                        if (dgvWeighing.Columns.Contains(column.ColumnName) && dgvWeighing.Columns[column.ColumnName].Visible)
                        {
                            column.Caption = dgvWeighing.Columns[column.ColumnName].HeaderText;
                        }
                        else
                        {
                            dt.Columns.Remove(column);
                        }
                    }
                    Common.CSVFileHelper help = new Common.CSVFileHelper();
                    // Path is the WorkOrderCompletionPath setting, then \Export\, then the form
                    // title, the timestamp and .csv; if the setting is absent, the ToString call
                    // throws and the catch below shows the message.
                    help.SaveCSV_EncodingDefault(dt, System.Configuration.ConfigurationManager.AppSettings["WorkOrderCompletionPath"].ToString() + @"\Export\" + this.Text + fileName + ".csv");
                    // The success text comes from the language table entry W0140, with a built-in
                    // default when there is none; an empty grid exports nothing and shows nothing.
                    DataRow[] drs = dtLang.Select("ControlName='W0140'");
                    string s = drs.Length > 0 ? drs[0]["ControlText"].ToString() : ("执行成功");
                    MessageBox.Show(s);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void cbDateRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedValue is null while nothing is selected.
            if (cbDateRange.SelectedValue == null) return;
            // The value is a day count: 1 gives today from 00:00, and 7 starts six days back at
            // 00:00; the end is always today at 23:59:59.
            int tmp = int.Parse(cbDateRange.SelectedValue.ToString());
            dtpFrom.Value = DateTime.Now.AddDays(-(tmp - 1)).Date;
            dtpTo.Value = DateTime.Now.AddDays(1).Date.AddSeconds(-1);

            btnQuery_Click(null, null);
        }

        private void dgvWeighing_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // The row header shows a 1-based row number.
            e.Row.HeaderCell.Value = (e.Row.Index + 1).ToString();
        }

        private void cbNotShowRubber_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void frm_Rpt_WeighingRecord_Shown(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        private void dtpFrom_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Formatting to a date string and parsing it back drops the time, so 14:30 on a
                // day becomes 00:00 of that day.
                dtpFromDate = Convert.ToDateTime(dtpFrom.Value.ToString("yyyy-MM-dd"));
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// 班别选择改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbShiftEntry_SelectedValueChanged(object sender, EventArgs e)
        {
            EnumerableRowCollection<DataRow> drs;
            int iMinutes, iMinutes2;
            try
            {
                // The handler is detached so that setting dtpFrom below does not overwrite
                // dtpFromDate, the base day.
                dtpFrom.ValueChanged -= new EventHandler(dtpFrom_ValueChanged);
                // While binding, SelectedValue can be a DataRowView rather than an int, and the
                // type check skips it; an id of 0 is skipped as well.
                if (dtShiftEntry.Rows.Count > 0 && cmbShiftEntry.SelectedValue.GetType() == typeof(int) && cmbShiftEntry.SelectedValue.ToString() != "0")
                {
                    cmbShiftEntryValue = Convert.ToInt32(cmbShiftEntry.SelectedValue.ToString());
                    drs = dtShiftEntry.AsEnumerable().Where(q => q.Field<int>("id") == cmbShiftEntryValue);
                    if (drs != null && drs.ToList().Count > 0)
                    {
                        iMinutes = 0;
                        iMinutes = drs.FirstOrDefault().Field<int>("StartTimeMinutes");

                        iMinutes2 = 0;
                        iMinutes2 = drs.FirstOrDefault().Field<int>("EndTimeMinutes");

                        // StartTimeMinutes 480 and EndTimeMinutes 1200 give 08:00 to 20:00 on the
                        // base day.
                        this.dtpFrom.Value = this.dtpFromDate.AddMinutes(iMinutes);
                        this.dtpTo.Value = this.dtpFromDate.AddMinutes(iMinutes2);
                    }
                }
                dtpFrom.ValueChanged += new EventHandler(dtpFrom_ValueChanged);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// 获取需要班次的信息原数据
        /// </summary>
        public void BindShiftEntry()
        {
            try
            {
                this.dtShiftEntry = new AutoScale.BLL.AWS.B_Shifts().GetShiftEntryByDate();
                // DataSource is assigned before ValueMember, so selection events raised during
                // binding carry a row object, which cmbShiftEntry_SelectedValueChanged ignores.
                this.cmbShiftEntry.DataSource = this.dtShiftEntry;
                this.cmbShiftEntry.DisplayMember = "ShiftName";
                this.cmbShiftEntry.ValueMember = "id";
            }
            catch
            {
                throw;
            }
        }

    }
}
