/*
 * Lists stored materials with their bucket, weight and feed-in flag, and exports them to CSV. Load
 * fetches the data once into the dt field and binds it to the grid; export reads from that same
 * table rather than from the grid. Export builds a fixed five-column table and turns the feed-in
 * flag into Y or N. It then keeps only the columns the grid shows and saves with the grid headers
 * as captions.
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
    public partial class frm_Rpt_MaterialStoring : frmTemplates.FrmTemp2
    {
        /// <summary>
        /// Loaded once on Load. Export reads it, so a refresh needs a reopened form.
        /// </summary>
        DataTable dt = new DataTable();

        public frm_Rpt_MaterialStoring()
        {
            InitializeComponent();
        }

        private void frm_Rpt_MaterialStoring_Load(object sender, EventArgs e)
        {
            B_Reports bReport = new AutoScale.BLL.AWS.B_Reports();
            dt = bReport.GetMaterialStoring();
            this.dgvMaterialStoring.DataSource = dt;
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                string strDate = DateTime.Now.ToString("yyMMddHHmmss");
                // With no rows, export does nothing and shows no message.
                if (dt.Rows.Count > 0)
                {
                    // Weight is typed Decimal. The other columns are strings, so the boolean
                    // Feedin becomes text.
                    DataTable dtExport = new DataTable();
                    dtExport.Columns.Add("MaterialNo", System.Type.GetType("System.String"));
                    dtExport.Columns.Add("MaterialName", System.Type.GetType("System.String"));
                    dtExport.Columns.Add("BucketNo", System.Type.GetType("System.String"));
                    dtExport.Columns.Add("Weight", System.Type.GetType("System.Decimal"));
                    dtExport.Columns.Add("Feedin", System.Type.GetType("System.String"));

                    foreach (DataRow dr in dt.Rows)
                    {
                        DataRow drNew = dtExport.NewRow();

                        drNew["MaterialNo"] = dr["MaterialNo"];
                        drNew["MaterialName"] = dr["MaterialName"];
                        drNew["BucketNo"] = dr["BucketNo"];
                        drNew["Weight"] = dr["Weight"];
                        // Only the strings "True" and "False" are mapped. Any other value, such as
                        // an empty cell, leaves Feedin null in the export.
                        if (dr["Feedin"].ToString() == "False")
                        {
                            drNew["Feedin"] = "N";
                        }
                        else if (dr["Feedin"].ToString() == "True")
                        {
                            drNew["Feedin"] = "Y";
                        }
                        dtExport.Rows.Add(drNew);
                    }
                    int columnsCount = dtExport.Columns.Count;
                    // Going backwards keeps indices valid while columns are removed. Only columns
                    // present and visible in the grid survive, captioned with the grid header
                    // text.
                    for (int i = columnsCount; i > 0; i--)
                    {
                        DataColumn dc = dtExport.Columns[i - 1];
                        if (dgvMaterialStoring.Columns.Contains(dc.ColumnName) && dgvMaterialStoring.Columns[dc.ColumnName].Visible == true)
                        {
                            dc.Caption = dgvMaterialStoring.Columns[dc.ColumnName].HeaderText;
                        }
                        else
                        {
                            dtExport.Columns.Remove(dc);
                        }
                    }

                    CSVFileHelper csv = new CSVFileHelper();

                    // The name is built from the Export folder under WorkOrderCompletionPath, the
                    // form title and a yyMMddHHmmss timestamp.
                    csv.SaveCSV_EncodingDefault(dtExport, ConfigurationManager.AppSettings["WorkOrderCompletionPath"].ToString()
                        + "\\Export\\" + this.Text + strDate + ".csv");

                    DataRow[] drs = dtLang.Select("ControlName='W0140'");
                    string strMsg = (drs.Length > 0) ? drs[0]["ControlText"].ToString() : "Export Success!";
                    MessageBox.Show(strMsg);
                }
            }
            catch(Exception err)
            {
                // Any failure in building or saving the file ends here, and only the exception
                // message is shown.
                MessageBox.Show(err.Message);
            }
        }
    }
}
