/*
 * Drives the report forms for material consumption, stored material and weighing records against
 * seeded data, checking their grids, messages and CSV exports. xUnit builds a new instance for
 * each test, so the constructor clears five tables and points the export path at a unique
 * temporary folder. It also sets the Mtd statics and seeds two materials, two orders and five
 * weighing records. Dispose undoes all of this. FormDriver opens a form, calls its handlers by
 * method name and collects the message box texts. Exported finds the single CSV a test wrote.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AutoWeighingSystem.Forms;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    [Collection("Database")]
    public class ReportFormTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the tables are cleared before
        /// seeding. They are restored last in Dispose.
        /// </summary>
        private readonly IDisposable tables = TestDb.Tables("t_MFG_WeighingRecord", "t_MFG_WorkOrder", "t_BAS_Material", "t_BAS_Tanks", "t_SYS_WordBank");
        private readonly string exportPath = Path.Combine(Path.GetTempPath(), "aws-export-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The setting is saved so Dispose can put it back. A null value restores its absence.
        /// </summary>
        private readonly string savedPath = ConfigurationManager.AppSettings["WorkOrderCompletionPath"];

        public ReportFormTests()
        {
            // the reports export to {WorkOrderCompletionPath}\Export\<title><yyMMddHHmmss>.csv
            SetExportPath(exportPath);
            Mtd.Language = "zh-CN";
            Mtd.MachineID = "1";
            Mtd.MachineType = 2;
            TestDb.Insert("t_BAS_Material", new { MaterialNo = "M1", MaterialName = "碳黑" });
            TestDb.Insert("t_BAS_Material", new { MaterialNo = "M2", MaterialName = "白油" });
            TestDb.Insert("t_MFG_WorkOrder", new { WorkOrderNo = "WO1", LineNo = "1", FormulaCode = "F001", BatchNum = 2 });
            TestDb.Insert("t_MFG_WorkOrder", new { WorkOrderNo = "WO2", LineNo = "1", FormulaCode = "F002", BatchNum = 1 });
            // WO1 batch 1 falls on 1 May and batch 2 on 2 May; batch 2 includes a scale "0" record
            // of R1. WO2's June record lies outside the two-day queries.
            Record("WO1", 1, "1", "M1", 10m, new DateTime(2024, 5, 1, 8, 0, 0));
            Record("WO1", 1, "2", "M2", 5m, new DateTime(2024, 5, 1, 8, 1, 0));
            Record("WO1", 2, "1", "M1", 11m, new DateTime(2024, 5, 2, 9, 0, 0));
            Record("WO1", 2, "0", "R1", 25m, new DateTime(2024, 5, 2, 9, 5, 0));
            Record("WO2", 1, "1", "M1", 9m, new DateTime(2024, 6, 1, 9, 0, 0));
        }

        private static void Record(string wo, int batch, string scale, string material, decimal value, DateTime time) =>
            TestDb.Insert("t_MFG_WeighingRecord", new { WorkOrderNo = wo, Batch = batch, ScaleNo = scale, MaterialNo = material, WeighingValue = value, WeighTime = time });

        /// <summary>
        /// Mono builds ConfigurationManager.AppSettings anew at each call from the loaded configuration, so the value is set there.
        /// </summary>
        private static void SetExportPath(string path)
        {
            // Reaches the private configSystem and cfg fields. If a runtime lacks them, GetField
            // returns null and the next call throws.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Configuration config = (Configuration)system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
            config.AppSettings.Settings.Remove("WorkOrderCompletionPath");
            // Removing before adding leaves at most one entry. A null path leaves the setting
            // absent.
            if (path != null) config.AppSettings.Settings.Add("WorkOrderCompletionPath", path);
        }

        /// <summary>The lines of the one CSV file the export wrote, and its name.</summary>
        private string[] Exported(string title)
        {
            // Single throws unless exactly one file exists, so each test can check one export.
            string file = Directory.GetFiles(Path.Combine(exportPath, "Export")).Single();
            // The title must be followed by the twelve digits of the yyMMddHHmmss stamp.
            Assert.Matches("^" + title + @"\d{12}\.csv$", Path.GetFileName(file));
            return File.ReadAllLines(file, Encoding.Default);
        }

        /// <summary>
        /// Each grid row becomes one comma-joined line, with empty text for null cells.
        /// </summary>
        private static string[] Rows(DataGridView dgv) =>
            dgv.Rows.Cast<DataGridViewRow>().Select(r => string.Join(",", r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)))).ToArray();

        public void Dispose()
        {
            SetExportPath(savedPath);
            if (Directory.Exists(exportPath)) Directory.Delete(exportPath, true);
            tables.Dispose();
        }

        [Fact]
        public void MaterialConsumptionSumsEachMaterialPerDayAndExports()
        {
            using (FormDriver d = new FormDriver(new frm_Rpt_MaterialConsumption()))
            {
                d.Get<DateTimePicker>("dtpFrom").Value = new DateTime(2024, 5, 1);
                d.Get<DateTimePicker>("dtpTo").Value = new DateTime(2024, 5, 2, 23, 59, 0);
                // Index 2 is the entry that the word bank test shows as "日", and the rows below
                // come one per day.
                Assert.Equal(2, d.Get<ComboBox>("cbType").SelectedIndex);
                d.Click("btnQuery_Click");
                DataGridView dgv = d.Get<DataGridView>("dgvMaterialConsumption");
                Assert.Equal(new[] { "日期", "M1", "M2", "R1", "合计" }, dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                // On 1 May, 10 + 5 = 15; on 2 May, 11 + 25 = 36. The totals are 21, 5 and 25, and
                // 51 overall. Days without a material show 0, and the total row has no decimals.
                Assert.Equal(new[] { "2024-05-01,10.000,5.000,0,15.000", "2024-05-02,11.000,0,25.000,36.000", "合计,21,5,25,51" }, Rows(dgv));

                d.Click("btnExport_Click");
                Assert.Equal(new[] { "执行成功" }, d.Messages);
                Assert.Equal(new[] { "日期,M1,M2,R1,合计", "2024-05-01,10.000,5.000,0,15.000", "2024-05-02,11.000,0,25.000,36.000", "合计,21,5,25,51" },
                    Exported("原料耗用统计"));
            }
        }

        [Fact]
        public void MaterialStoringListsThisMachinesTanksAndExportsFeedInAsYesNo()
        {
            // Machine 2's tank is left out because Mtd.MachineID is "1". The disabled tank is
            // still listed, shown as False and exported as N.
            TestDb.Insert("t_BAS_Tanks", new { MachineID = 1, ChannelType = 1, ChannelNo = 1, BucketNo = "B1", MaterialNo = "M1", MaterialQty = 100m, IsEnabled = true });
            TestDb.Insert("t_BAS_Tanks", new { MachineID = 1, ChannelType = 2, ChannelNo = 1, BucketNo = "B2", MaterialNo = "M2", MaterialQty = 50m, IsEnabled = false });
            TestDb.Insert("t_BAS_Tanks", new { MachineID = 2, ChannelType = 1, ChannelNo = 1, BucketNo = "B9", MaterialNo = "M1", MaterialQty = 7m, IsEnabled = true });
            using (FormDriver d = new FormDriver(new frm_Rpt_MaterialStoring()))
            {
                Assert.Equal(new[] { "M1,碳黑,B1,100.000,True", "M2,白油,B2,50.000,False" }, Rows(d.Get<DataGridView>("dgvMaterialStoring")));
                d.Click("btnExport_Click");
                Assert.Equal(new[] { "Export Success!" }, d.Messages);
                Assert.Equal(new[] { "MaterialNo,MaterialName,BucketNo,Weight,Feed-in", "M1,碳黑,B1,100.000,Y", "M2,白油,B2,50.000,N" }, Exported("Storing Material"));
            }
        }

        [Fact]
        public void WeighingRecordQueriesByOrderAndTimeHidesRubberRecordsPicksShiftsAndExports()
        {
            // Two date ranges of word code type 3 are added, and ControlName "1" (today) comes
            // first.
            TestDb.Insert("t_SYS_WordBank", new { GroupName = "DateRange", ControlName = "1", LanguageCode = "zh-CN", LanguageText = "今天", WordCodeType = 3 });
            TestDb.Insert("t_SYS_WordBank", new { GroupName = "DateRange", ControlName = "7", LanguageCode = "zh-CN", LanguageText = "最近一周", WordCodeType = 3 });
            using (FormDriver d = new FormDriver(new frm_Rpt_WeighingRecord()))
            {
                Button query = d.Get<Button>("btnQuery");
                DataGridView dgv = d.Get<DataGridView>("dgvWeighing");
                DateTimePicker from = d.Get<DateTimePicker>("dtpFrom"), to = d.Get<DateTimePicker>("dtpTo");
                // the first date range (today) is chosen on load and queried at once
                FormDriver.WaitFor(() => query.Enabled && dgv.DataSource != null);
                Assert.Equal(DateTime.Today, from.Value);
                // No record falls on today, so the first query fills an empty grid.
                Assert.Equal(0, dgv.Rows.Count);
                Assert.False(dgv.Columns["LineID"].Visible);

                from.Value = new DateTime(2024, 5, 1);
                to.Value = new DateTime(2024, 5, 2, 23, 59, 0);
                d.Get<TextBox>("txtWorkOrderNo").Text = "WO1";
                d.Click("btnQuery_Click");
                FormDriver.WaitFor(() => query.Enabled);
                // cbNotShowRubber starts checked, so the scale "0" R1 record is hidden and three
                // rows remain. Unchecking it brings the count to four.
                Assert.Equal(new[] { "WO1:1:1:M1", "WO1:1:2:M2", "WO1:2:1:M1" }, dgv.Rows.Cast<DataGridViewRow>()
                    .Select(r => string.Join(":", new[] { "WorkOrderNo", "Batch", "ScaleNo", "MaterialNo" }.Select(c => r.Cells[c].Value))));
                Assert.Equal("F001", dgv.Rows[0].Cells["FormulaCode"].Value);

                d.Get<CheckBox>("cbNotShowRubber").Checked = false;
                d.Click("btnQuery_Click");
                FormDriver.WaitFor(() => query.Enabled);
                Assert.Equal(4, dgv.Rows.Count);

                d.Click("btnExport_Click");
                Assert.Equal(new[] { "执行成功" }, d.Messages);
                string[] csv = Exported("称量记录查询");
                // The header plus the four records makes five lines.
                Assert.Equal(5, csv.Length);
                Assert.Equal("称量时间,工单编号,配方编号,批次,ScaleNo,StepNo,MaterialNo,MaterialName,WeighingValue,Barcode", csv[0]);
                // The last line is the rubber record, with an empty StepNo and Barcode. Its
                // MaterialName is empty because R1 has no row in t_BAS_Material.
                Assert.EndsWith(",WO1,F001,2,0,,R1,,25.000,", csv[4]);

                // the night shift runs from 20:00 of the start day to 08:00 of the next
                d.Get<ComboBox>("cmbShiftEntry").SelectedIndex = 2;
                Assert.Equal(new DateTime(2024, 5, 1, 20, 0, 0), from.Value);
                Assert.Equal(new DateTime(2024, 5, 2, 8, 0, 0), to.Value);

                // a failed query tells why and gives the button back
                using (new ConnectionStringScope(StartupTests.Unreachable))
                {
                    d.Click("btnQuery_Click");
                    FormDriver.WaitFor(() => query.Enabled);
                }
                // Two messages are expected: one from the export and one from the failed query.
                Assert.Equal(2, d.Messages.Count);
            }
        }

        [Fact]
        public void ReportTextsComeFromTheWordBankUnderTheFormsName()
        {
            // Four word bank rows are stored under the form's name as group: the form title, the
            // button text, combo entry H0003 and message W0140.
            foreach (var word in new[] { new[] { "frm_Rpt_MaterialConsumption", "物料耗用" }, new[] { "btnQuery", "检索" }, new[] { "H0003", "日" }, new[] { "W0140", "导出完成" } })
                TestDb.Insert("t_SYS_WordBank", new { GroupName = "frm_Rpt_MaterialConsumption", ControlName = word[0], LanguageCode = "zh-CN", LanguageText = word[1] });
            using (FormDriver d = new FormDriver(new frm_Rpt_MaterialConsumption()))
            {
                Assert.Equal("物料耗用", d.Form.Text);
                Assert.Equal("检索", d.Get<Button>("btnQuery").Text);
                Assert.Equal("日", d.Get<ComboBox>("cbType").Text);
                d.Get<DateTimePicker>("dtpFrom").Value = new DateTime(2024, 5, 1);
                d.Click("btnQuery_Click");
                d.Click("btnExport_Click");
                Assert.Equal(new[] { "导出完成" }, d.Messages);
                // The five lines are the header, the day rows found from 1 May on and the total
                // row.
                Assert.Equal(5, Exported("物料耗用").Length);
            }
        }
    }
}
