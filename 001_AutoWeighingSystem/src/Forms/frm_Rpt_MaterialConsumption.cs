/*
 * Shows a material consumption report grouped by year, month or day. Load fills the grouping combo
 * with localized labels; the query and export steps look up UI text in dtLang by ControlName and
 * fall back to built-in text when no row matches. Shown runs one query right away. The query binds
 * the result to the grid and adds a total row. Export writes the grid's visible columns to a CSV
 * file.
 */
using AutoScale.BLL;
using AutoScale.BLL.AWS;
using Common;
using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace AutoWeighingSystem.Forms
{
    public partial class frm_Rpt_MaterialConsumption : frmTemplates.FrmTemp2
    {
        public frm_Rpt_MaterialConsumption()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order of items is the index passed to the query as the grouping type: 0 year, 1
        /// month, 2 day.
        /// </summary>
        private void frm_Rpt_MaterialConsumption_Load(object sender, EventArgs e)
        {
            SetLanguage();

            DataRow[] drs = dtLang.Select("ControlName='H0001'");
            string strTypeYear = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "年";
            drs = dtLang.Select("ControlName='H0002'");
            string strTypeMonth = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "月";
            drs = dtLang.Select("ControlName='H0003'");
            string strTypeDay = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "天";

            cbType.Items.Add(strTypeYear);
            cbType.Items.Add(strTypeMonth);
            cbType.Items.Add(strTypeDay);
            // Index 2 makes day grouping the default.
            cbType.SelectedIndex = 2;
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            DateTime dtFrom = this.dtpFrom.Value;
            DateTime dtTo = this.dtpTo.Value;

            B_Reports bReport = new AutoScale.BLL.AWS.B_Reports();
            DataTable dt = null;
            // The query runs inside the frmWaitingBox delegate. Invoke moves it onto the UI thread
            // because it reads the pickers, combo and text box. dt stays null unless that delegate
            // has run before the code below checks it.
            frmWaitingBox fwb = new frmWaitingBox(
                (e1, e2) =>
                {
                    this.Invoke(new Action(() => { dt = bReport.GetMainMaterialRecord(dtpFrom.Value, dtpTo.Value, cbType.SelectedIndex, txtMaterialNo.Text); }));
                });
            // Unbinding first leaves the grid empty when a query returns no rows.
            this.dgvMaterialConsumption.DataSource = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow[] drs = dtLang.Select("ControlName='H0004'");
                string strConsumptionTime = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "日期";
                drs = dtLang.Select("ControlName='H0005'");
                string strTotal = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "合计";

                if (dt.Columns.Contains("ConsumptionTime"))
                {
                    dt.Columns["ConsumptionTime"].Caption = strConsumptionTime;
                    dt.Columns["ConsumptionTime"].ColumnName = strConsumptionTime;
                }
                if (dt.Columns.Contains("Total"))
                {
                    dt.Columns["Total"].Caption = strTotal;
                    dt.Columns["Total"].ColumnName = strTotal;
                }
            
                // The total row is added after binding and still appears through the binding. It
                // is also picked up by export.
                dgvMaterialConsumption.DataSource = dt;
                
                // Column 0 holds the label. Every other column sums all data rows as float. For
                // example, values 1.5 and 2 in column 1 give 3.5. Any cell that does not parse as
                // a number makes float.Parse throw.
                DataRow drTotal = dt.NewRow();

                drTotal[0] = strTotal;
                for (int i = 1; i < dt.Columns.Count; i++)
                {
                    drTotal[i] = 0;
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        // The running sum is kept in the DataRow, so it is converted to a string
                        // and parsed again on each step.
                        drTotal[i] = float.Parse(drTotal[i].ToString()) + float.Parse(dt.Rows[j][i].ToString());
                    }
                }

                dt.Rows.Add(drTotal);
            }
        }

        /// <summary>
        /// Catching here covers query errors on first display only. A later click of the query
        /// button has no such handler.
        /// </summary>
        private void frm_Rpt_MaterialConsumption_Shown(object sender, EventArgs e)
        {
            try
            {
                btnQuery_Click(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            string strDate = DateTime.Now.ToString("yyMMddHHmmss");
            B_Common common = new B_Common();
            // The table is copied from the grid, so export follows whatever the grid shows,
            // including the total row.
            DataTable dt = common.GetDgvToTable(this.dgvMaterialConsumption);
            if (dt.Rows.Count > 0)
            {
                int columnsCount = dt.Columns.Count;
                // The loop goes from the last column to the first so that removing a column does
                // not shift the columns still to be visited. Columns missing from the grid or
                // hidden are dropped. Kept columns take the grid header as their caption.
                for (int i = columnsCount; i > 0; i--)
                {
                    DataColumn dc = dt.Columns[i - 1];
                    if (dgvMaterialConsumption.Columns.Contains(dc.ColumnName) && dgvMaterialConsumption.Columns[dc.ColumnName].Visible == true)
                    {
                        dc.Caption = dgvMaterialConsumption.Columns[dc.ColumnName].HeaderText;
                    }
                    else
                    {
                        dt.Columns.Remove(dc);
                    }
                }

                CSVFileHelper csv = new CSVFileHelper();

                // The file name is the form title plus a yyMMddHHmmss timestamp, placed in the
                // Export folder under the WorkOrderCompletionPath setting.
                csv.SaveCSV_EncodingDefault(dt, ConfigurationManager.AppSettings["WorkOrderCompletionPath"].ToString()
                    + "\\Export\\" + this.Text + strDate + ".csv");

                DataRow[] drs = dtLang.Select("ControlName='W0140'");
                string strMsg = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "执行成功";
                MessageBox.Show(strMsg);
            }
        }
    }
}
