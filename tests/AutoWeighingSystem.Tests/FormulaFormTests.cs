/*
 * Tests the recipe screen end to end. Each test empties and seeds the recipe tables, opens
 * frm_Formula through FormDriver, runs its menu handlers by reflection, and checks both the grids
 * and the database rows. FormDriver answers the modal windows the handlers open from a timer on
 * the test thread. It records each message box text, so a test can assert exactly which prompts
 * and refusals appeared. The static Mtd settings are set in Database() before the form opens, and
 * a test that needs a different value overrides it after that call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AutoWeighingSystem.Forms;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// Drives a WinForms screen as a user would under Xvfb: shows it (its Load runs), calls its private handlers, reads its
    /// fields. The modal windows the handlers open would wait for a user, so a timer on the test thread answers them as they
    /// appear: message boxes are recorded in <see cref="Messages"/> and answered with <see cref="Answer"/> (Yes/No ones) or OK,
    /// the file dialog opens <see cref="FileName"/>, and the form's own dialogs go to <see cref="Fill"/> (fill in, press OK;
    /// one still open after that, e.g. refused, is closed).
    /// </summary>
    internal sealed class FormDriver : IDisposable
    {
        /// <summary>
        /// Reflection flags used for every member lookup here, because the form's controls, its
        /// handlers and Mono's dialog internals are non-public.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// The reply given to Yes/No message boxes. It defaults to Yes, which confirms deletions.
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;
        public string FileName;
        /// <summary>
        /// Runs on each of the form's own dialogs before OK is pressed; the default leaves the
        /// dialog exactly as it opened.
        /// </summary>
        public Action<Form> Fill = f => { };
        public readonly Form Form;
        /// <summary>
        /// A Windows Forms timer ticks on the thread that pumps messages, which is the test thread.
        /// It keeps ticking inside a modal dialog's own loop, so dialogs get answered while the
        /// handler under test is blocked in ShowDialog.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// Each modal form is handled only once. A form stays open until its queued Handle runs, so
        /// later ticks see it again, and Add then returns false.
        /// </summary>
        private readonly HashSet<Form> handled = new HashSet<Form>();

        public FormDriver(Form form)
        {
            // Mono posts every WindowsFormsSynchronizationContext continuation (frmWaitingBox awaits its work) to one control made
            // on the first thread that used WinForms; they are sent to this test's thread instead, which pumps while the form runs.
            RuntimeHelpers.RunClassConstructor(typeof(WindowsFormsSynchronizationContext).TypeHandle);
            // A Mono-internal static control through which the synchronization context marshals
            // its posts.
            FieldInfo invoke = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
            // The control is replaced only when it belongs to another thread. CreateControl gives
            // the new control a handle, which binds it to the test thread.
            if (((Control)invoke.GetValue(null)).InvokeRequired)
            {
                Control control = new Control();
                control.CreateControl();
                invoke.SetValue(null, control);
            }
            Form = form;
            timer.Tick += (s, e) =>
            {
                // The open forms are copied into a list first because Handle closes forms, which
                // would change the collection during the loop. Waiting boxes are skipped.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (!(f is frmWaitingBox) && f.Modal && f.Visible && handled.Add(f)) f.BeginInvoke(new Action(() => Handle(f)));
            };
            timer.Start();
            // Show is modeless, so the constructor returns. DoEvents lets Load and the first
            // queued messages run before the test reads the grids.
            form.Show();
            Application.DoEvents();
        }

        private void Handle(Form f)
        {
            Type type = f.GetType();
            // Mono's message box form: its text and button set are read from private fields, and
            // setting DialogResult closes the modal form.
            if (type.Name == "MessageBoxForm")
            {
                Messages.Add((string)type.GetField("msgbox_text", Members).GetValue(f));
                f.DialogResult = (MessageBoxButtons)type.GetField("msgbox_buttons", Members).GetValue(f) == MessageBoxButtons.YesNo ? Answer : DialogResult.OK;
            }
            else if (type.GetField("owner", Members)?.GetValue(f) is FileDialog dialog)
            {
                // A Mono file dialog is a form whose owner field points to the FileDialog. Typing
                // the name and clicking its open button accepts the file as a user would.
                Get<ComboBox>(dialog, "fileNameComboBox").Text = FileName;
                Get<Button>(dialog, "openSaveButton").PerformClick();
            }
            else
            {
                // Single requires exactly one btnOK anywhere in the dialog. If the OK handler
                // refuses the input, it shows a message box that a later tick answers.
                // DialogResult then stays None, so the dialog is closed here and the handler under
                // test can go on.
                Fill(f);
                f.Controls.Find("btnOK", true).OfType<Button>().Single().PerformClick();
                if (f.DialogResult == DialogResult.None) f.Close();
            }
        }

        public static T Get<T>(object o, string name)
        {
            // GetField with DeclaredOnly is tried on each class up the hierarchy, because a
            // private field declared in a base class is not found through the derived type.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(o);
            }
            // The exception names the runtime type the search started from, not the class where
            // the search ended.
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public T Get<T>(string name) => Get<T>(Form, name);

        /// <summary>Runs an event handler of the form, e.g. "tsmiDelete_Click".</summary>
        public void Click(string handler)
        {
            // Handlers are called with a null sender, so a handler that reads its sender would
            // fail here. The call returns only after every modal dialog it opened has been closed
            // by the timer; DoEvents then runs whatever those dialogs queued.
            Form.GetType().GetMethod(handler, Members).Invoke(Form, new object[] { null, EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// Finds the control by name anywhere under f; Single throws unless exactly one control
        /// matches.
        /// </summary>
        public static void Set(Form f, string control, string text) => f.Controls.Find(control, true).Single().Text = text;

        public static void WaitFor(Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Pumps messages while waiting, so posted continuations and timer ticks keep running,
            // and fails the test after 15 s.
            while (!done())
            {
                Assert.True(sw.ElapsedMilliseconds < 15000, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // The timer is disposed first so that no tick walks the open forms while the screen is
            // being disposed.
            timer.Dispose();
            Form.Dispose();
        }
    }

    /// <summary>
    /// The database tests run alone: Mono's WinForms hangs when two threads drive windows at once (the form tests here and the
    /// waiting box elsewhere).
    /// </summary>
    [CollectionDefinition("Database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }

    [Collection("Database")]
    public class FormulaFormTests
    {
        /// <summary>
        /// Every table the screen or the seed data touches, handed to TestDb.Tables at the start of
        /// each test.
        /// </summary>
        private static readonly string[] Tables = { "t_MFG_Formula", "t_MFG_FormulaEntry", "t_MFG_FormulaProcess", "t_MFG_ProcessConfig",
            "t_SYS_WordBank", "t_MFG_WorkOrder", "t_BAS_Material", "t_BAS_MachineParameter" };

        /// <summary>Empties the recipe tables, loads the shipped process config and word bank, sets the settings the screen reads.</summary>
        private static IDisposable Database()
        {
            IDisposable tables = TestDb.Tables(Tables);
            foreach (string file in new[] { "ProcessConfig", "WordBank", "MachineParameter" })
            {
                DataSet ds = new DataSet();
                // Seed files are read from the XML folder next to the test binaries, and each file
                // supplies one table.
                ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", file + ".xml"));
                DataTable dt = ds.Tables[0];
                foreach (DataRow row in dt.Rows)
                {
                    // Each row becomes a parameterised INSERT that uses the XML column names both
                    // as the column list and as the parameter names, with the values passed as
                    // flattened name/value pairs. Any file other than WordBank or ProcessConfig
                    // goes to the machine parameter table.
                    TestDb.Execute(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", file == "WordBank" ? "t_SYS_WordBank" : file == "ProcessConfig" ? "t_MFG_ProcessConfig" : "t_BAS_MachineParameter",
                        string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)), string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => "@" + c.ColumnName))),
                        dt.Columns.Cast<DataColumn>().SelectMany(c => new[] { "@" + c.ColumnName, row[c] }).ToArray());
                }
            }
            // These material names are what ends up as PartName for imported and added
            // ingredients, as the import test shows for M3.
            TestDb.Insert("t_BAS_Material", new { MaterialNo = "M1", MaterialName = "碳黑" });
            TestDb.Insert("t_BAS_Material", new { MaterialNo = "M2", MaterialName = "白油" });
            TestDb.Insert("t_BAS_Material", new { MaterialNo = "M3", MaterialName = "硫磺" });
            // The Mtd settings are static, so every test sets all of them again here. A test
            // needing another value changes it after this call and before opening the form.
            Mtd.Language = "zh-CN";
            Mtd.MachineID = "1";
            Mtd.ScaleType = "PL";
            Mtd.MasterScaleType = "P";
            Mtd.AssistantScaleType = "L";
            Mtd.RubberScaleExist = true;
            Mtd.UseAutomaticControl = true;
            Mtd.FormulaNeedVerify = false;
            Mtd.AllowDeleteFormula = false;
            return tables;
        }

        /// <summary>
        /// A recipe: M1 on the master scale and M2 on the deputy scale in discharge step 1, each with its feed step (IN1), then
        /// ram down for 30 s (action 4, closing condition 13 = time) and rubber discharge (action 10).
        /// </summary>
        private static string Recipe(string code)
        {
            string guid = Guid.NewGuid().ToString();
            // MaterialTotalWeight 15 is the sum of the two ingredient weights, 10 + 5; later tests
            // check how edits change it.
            TestDb.Insert("t_MFG_Formula", new { GUID = guid, FormulaCode = code, FormulaName = code + "名", MaterialTotalWeight = 15m });
            TestDb.Insert("t_MFG_FormulaEntry", new { MFormulaGUID = guid, MaterialNo = "M1", PartName = "碳黑", ScaleNo = 1, MaterialWeight = 10m, StepNo = 1,
                Speed1 = 2m, DropDiff = 0.3m, Tolerance = 0.5m, Inch = 0.1m, WeighingSequenceNo = 1 });
            TestDb.Insert("t_MFG_FormulaEntry", new { MFormulaGUID = guid, MaterialNo = "M2", PartName = "白油", ScaleNo = 2, MaterialWeight = 5m, StepNo = 1,
                Speed1 = 1m, DropDiff = 0.1m, Tolerance = 0.2m, Inch = 0.05m, WeighingSequenceNo = 1 });
            // Both feed steps sit in discharge step 1, the first with action 2 and the second with
            // action 3. Steps 3 and 4 have no ConfigCode or StepNo, which Steps shows as empty
            // fields, as in "3:4::".
            TestDb.Insert("t_MFG_FormulaProcess", new { MFormulaGUID = guid, SN = 1, StepNo = 1, ConfigCode = "IN1", ActionID = 2, PlatformID = 17 });
            TestDb.Insert("t_MFG_FormulaProcess", new { MFormulaGUID = guid, SN = 2, StepNo = 1, ConfigCode = "IN1", ActionID = 3, PlatformID = 18 });
            TestDb.Insert("t_MFG_FormulaProcess", new { MFormulaGUID = guid, SN = 3, ActionID = 4, ClosingConditionID = 13, PlatformID = 21, MixingTime = 30m });
            TestDb.Insert("t_MFG_FormulaProcess", new { MFormulaGUID = guid, SN = 4, ActionID = 10, ClosingConditionID = 13, PlatformID = 21, MixingTime = 20m });
            return guid;
        }

        /// <summary>
        /// Each test opens a fresh screen, so its Load reads the data seeded just before.
        /// </summary>
        private static FormDriver Open() => new FormDriver(new frm_Formula());

        private static void Select(FormDriver d, string grid, int row)
        {
            DataGridView dgv = d.Get<DataGridView>(grid);
            // Clearing the selection first leaves exactly one selected row. DoEvents then runs the
            // selection handlers that reload the dependent grids.
            dgv.ClearSelection();
            dgv.Rows[row].Selected = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Convert.ToString turns null cells into empty strings, so a missing value compares as "".
        /// </summary>
        private static string[] Column(FormDriver d, string grid, string column) =>
            d.Get<DataGridView>(grid).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();

        /// <summary>Process steps of a recipe as "SN:action:ConfigCode:StepNo".</summary>
        private static string[] Steps(string guid) => TestDb.Table("SELECT SN, ActionID, ConfigCode, StepNo FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @g ORDER BY SN", "@g", guid)
            .Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray)).ToArray();

        [Fact]
        public void ListsRecipesAndShowsTheSelectedOnesIngredientsAndSteps()
        {
            using (Database())
            {
                Recipe("F001");
                string guid = Recipe("F002");
                // Removing M2 straight from the table leaves its feed step behind, so F002 shows
                // one ingredient but all four steps.
                TestDb.Execute("DELETE FROM t_MFG_FormulaEntry WHERE MFormulaGUID = @g AND MaterialNo = 'M2'", "@g", guid);
                using (FormDriver d = Open())
                {
                    Assert.Equal(new[] { "F001", "F002" }, Column(d, "dgvFormula", "FormulaCode"));
                    // Row 1 is F002, following the order asserted just above.
                    Select(d, "dgvFormula", 1);
                    Assert.Equal(new[] { "M1" }, Column(d, "dgvFormulaEntry", "MaterialNo"));
                    Assert.Equal(new[] { "1", "2", "3", "4" }, Column(d, "dgvProcessEntry", "SN"));
                    Assert.Equal(new[] { "2", "3", "4", "10" }, Column(d, "dgvProcessEntry", "ActionID"));

                    // Setting Text raises TextChanged, which filters the list; "002" matches
                    // within F002's code.
                    d.Get<TextBox>("txtFormulaQuery").Text = "002";
                    Assert.Equal(new[] { "F002" }, Column(d, "dgvFormula", "FormulaCode"));
                    Assert.Empty(d.Messages);
                }
            }
        }

        [Fact]
        public void AddsARecipeAndCopiesOneWithItsIngredientsAndSteps()
        {
            using (Database())
            {
                string guid = Recipe("F001");
                using (FormDriver d = Open())
                {
                    // The driver fills the add dialog when tsmiAdd_Click opens it; the new recipe
                    // is then saved and selected in the grid.
                    d.Fill = f => { FormDriver.Set(f, "txtFormulaCode", "F100"); FormDriver.Set(f, "txtFormulaName", "新配方"); };
                    d.Click("tsmiAdd_Click");
                    Assert.Equal("新配方", TestDb.Scalar("SELECT FormulaName FROM t_MFG_Formula WHERE FormulaCode = 'F100'"));
                    Assert.Equal("F100", d.Get<DataGridView>("dgvFormula").SelectedRows[0].Cells["FormulaCode"].Value);

                    Select(d, "dgvFormula", 0);
                    // Copy works on the selected recipe, F001. The copy takes over its process
                    // steps and its total weight under the code typed into the dialog.
                    d.Fill = f => FormDriver.Set(f, "txtFormulaCode", "F200");
                    d.Click("tsmiCopy_Click");
                    string copy = (string)TestDb.Scalar("SELECT GUID FROM t_MFG_Formula WHERE FormulaCode = 'F200'");
                    Assert.Equal(Steps(guid), Steps(copy));
                    Assert.Equal(15m, TestDb.Scalar("SELECT MaterialTotalWeight FROM t_MFG_Formula WHERE GUID = @g", "@g", copy));
                    Assert.Equal(new[] { "F001", "F100", "F200" }, Column(d, "dgvFormula", "FormulaCode"));
                    Assert.Empty(d.Messages);
                }
            }
        }

        [Theory]
        [InlineData(" ", "配方编号不能为空")]
        [InlineData("F001", "配方编号已存在")]
        public void AddRefusesAnEmptyOrExistingCode(string code, string message)
        {
            using (Database())
            {
                Recipe("F001");
                using (FormDriver d = Open())
                {
                    d.Fill = f => FormDriver.Set(f, "txtFormulaCode", code);
                    d.Click("tsmiAdd_Click");
                    Assert.Equal(new[] { message }, d.Messages);
                    Assert.Equal(1L, TestDb.Scalar("SELECT COUNT(*) FROM t_MFG_Formula"));
                }
            }
        }

        /// <summary>
        /// Three cases. An unused recipe is deleted. A recipe used by a work order is kept while
        /// AllowDeleteFormula is off. With AllowDeleteFormula on, the recipe is deleted despite the
        /// work order.
        /// </summary>
        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, false, false)]
        [InlineData(true, true, true)]
        public void DeletesARecipeUnlessAWorkOrderUsesItOrDeletingIsAllowed(bool used, bool allow, bool deleted)
        {
            using (Database())
            {
                string guid = Recipe("F001");
                if (used) TestDb.Insert("t_MFG_WorkOrder", new { WorkOrderNo = "WO1", FormulaCode = "F001", BatchNum = 3 });
                Mtd.AllowDeleteFormula = allow;
                using (FormDriver d = Open())
                {
                    d.Click("tsmiDelete_Click");
                    // The confirmation always comes first and is answered Yes. A refusal, when
                    // there is one, follows as a second message.
                    Assert.Equal("确定删除配方:F001?", d.Messages[0]);
                    Assert.Equal(deleted ? 0 : 1, d.Get<DataGridView>("dgvFormula").Rows.Count);
                    // Deleting a recipe removes its process steps too; all four remain only when
                    // the recipe is kept.
                    Assert.Equal(deleted ? 0L : 4L, TestDb.Scalar("SELECT COUNT(*) FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @g", "@g", guid));
                    Assert.Equal(deleted ? 1 : 2, d.Messages.Count);
                    if (!deleted) Assert.Equal("该配方已关联生产资料,无法删除!", d.Messages[1]);
                }
            }
        }

        [Fact]
        public void ImportsRecipesFromACsvFileSkippingExistingCodes()
        {
            using (Database())
            {
                Recipe("F001");
                string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
                // The F001 row is skipped because that code already exists. F300 spans two rows
                // and F301 one, which gives two imported recipes.
                File.WriteAllText(csv, "FormulaCode,FormulaName,MaterialNo,ScaleNo,MaterialWeight,StepNo\r\nF001,旧,M1,1,1,1\r\n"
                    + "F300,导入一,M1,1,12.5,1\r\nF300,导入一,M3,1,2,2\r\nF301,导入二,M2,2,4,1\r\n", System.Text.Encoding.Default);
                using (FormDriver d = Open())
                {
                    d.FileName = csv;
                    d.Click("tsmiImport_Click");
                    Assert.Equal(new[] { "2 个配方导入成功" }, d.Messages);
                    Assert.Equal(new[] { "F001", "F300", "F301" }, Column(d, "dgvFormula", "FormulaCode"));
                }
                string guid = (string)TestDb.Scalar("SELECT GUID FROM t_MFG_Formula WHERE FormulaCode = 'F300'");
                // F300's total is the sum of its rows: 12.5 + 2 = 14.5.
                Assert.Equal(14.5m, TestDb.Scalar("SELECT MaterialTotalWeight FROM t_MFG_Formula WHERE GUID = @g", "@g", guid));
                // PartName is not in the file, so it must come from the material table seeded in
                // Database().
                Assert.Equal("硫磺", TestDb.Scalar("SELECT PartName FROM t_MFG_FormulaEntry WHERE MFormulaGUID = @g AND MaterialNo = 'M3'", "@g", guid));
                // each discharge step of a scale gets its feed step, in step order
                Assert.Equal(new[] { "1:2:IN1:1", "2:2:IN1:2" }, Steps(guid));
                File.Delete(csv);
            }
        }

        /// <summary>
        /// Each case varies the last step's action and the first feed step's config. Ending on
        /// action 10 with IN1 passes. Ending on action 4 is refused. IN2 on the first feed is
        /// refused while the master scale type is P, and accepted when it is L.
        /// </summary>
        [Theory]
        [InlineData(10, "IN1", "P", null)]
        [InlineData(4, "IN1", "P", "工艺最后一步必须为排料")]
        [InlineData(10, "IN2", "P", "粉体不可使用浮动入料")]
        [InlineData(10, "IN2", "L", null)]
        public void VerifyChecksTheProcessUnderAutomaticControl(int lastAction, string masterFeed, string masterScaleType, string message)
        {
            using (Database())
            {
                string guid = Recipe("F001");
                TestDb.Execute("UPDATE t_MFG_FormulaProcess SET ActionID = @a WHERE MFormulaGUID = @g AND SN = 4", "@a", lastAction, "@g", guid);
                TestDb.Execute("UPDATE t_MFG_FormulaProcess SET ConfigCode = @c WHERE MFormulaGUID = @g AND SN = 1", "@c", masterFeed, "@g", guid);
                Mtd.MasterScaleType = masterScaleType;
                using (FormDriver d = Open())
                {
                    // The verify item must be available under the settings from Database(), which
                    // turn automatic control on and recipe verification off.
                    Assert.True(d.Get<ToolStripMenuItem>("tsmiVerify").Available);
                    d.Click("tsmiVerify_Click");
                    Assert.Equal(message == null ? new string[0] : new[] { message }, d.Messages);
                    // ReviewState is set in both the table and the grid only when the check
                    // passes.
                    Assert.Equal(message == null, (bool)TestDb.Scalar("SELECT ReviewState FROM t_MFG_Formula"));
                    Assert.Equal(message == null, (bool)d.Get<DataGridView>("dgvFormula").Rows[0].Cells["ReviewState"].Value);
                }
            }
        }

        [Fact]
        public void AddsSavesAndDeletesIngredientsWithTheirFeedSteps()
        {
            using (Database())
            {
                string guid = Recipe("F001");
                using (FormDriver d = Open())
                {
                    // The ingredient dialog adds M3 at 1.5 on scale 1 in discharge step 2.
                    d.Fill = f =>
                    {
                        FormDriver.Set(f, "cbMaterialNo", "M3");
                        FormDriver.Set(f, "txtMaterialWeight", "1.5");
                        ((ComboBox)f.Controls.Find("cbScaleNo", true)[0]).SelectedItem = 1;
                        ((ComboBox)f.Controls.Find("cbStepNo", true)[0]).SelectedValue = "2";
                    };
                    d.Click("tsmiAdd2_Click");
                    // M3 is listed between the other two, after M1, which shares its scale.
                    Assert.Equal(new[] { "M1", "M3", "M2" }, Column(d, "dgvFormulaEntry", "MaterialNo"));
                    // Speed1 comes out as 2 even though the dialog never set it; that is the same
                    // value M1 has on that scale.
                    Assert.Equal(2m, TestDb.Scalar("SELECT Speed1 FROM t_MFG_FormulaEntry WHERE MaterialNo = 'M3'"));
                    // A feed step for discharge step 2 is inserted as SN 3, after the two step-1
                    // feeds. Ram down and rubber discharge are renumbered to 4 and 5.
                    Assert.Equal(new[] { "1:2:IN1:1", "2:3:IN1:1", "3:2:IN1:2", "4:4::", "5:10::" }, Steps(guid));

                    d.Get<DataGridView>("dgvFormulaEntry").Rows[0].Cells["MaterialWeight"].Value = 12m;
                    d.Click("tsmiSave_Click");
                    Assert.Equal(12m, TestDb.Scalar("SELECT MaterialWeight FROM t_MFG_FormulaEntry WHERE MaterialNo = 'M1'"));
                    // The total after saving is 12 + 1.5 + 5 = 18.5.
                    Assert.Equal(18.5m, TestDb.Scalar("SELECT MaterialTotalWeight FROM t_MFG_Formula"));

                    Select(d, "dgvFormulaEntry", 1);
                    d.Click("tsmiDeleteEntry_Click");
                    Assert.Equal(new[] { "确定删除该配方项？" }, d.Messages);
                    Assert.Equal(new[] { "M1", "M2" }, Column(d, "dgvFormulaEntry", "MaterialNo"));
                    // Deleting M3 also removes its feed step, renumbers the steps after it, and
                    // drops the total to 12 + 5 = 17.
                    Assert.Equal(new[] { "1:2:IN1:1", "2:3:IN1:1", "3:4::", "4:10::" }, Steps(guid));
                    Assert.Equal(17m, TestDb.Scalar("SELECT MaterialTotalWeight FROM t_MFG_Formula"));
                }
            }
        }

        [Fact]
        public void DischargeSettingsMoveAnIngredientToAnotherStep()
        {
            using (Database())
            {
                string guid = Recipe("F001");
                using (FormDriver d = Open())
                {
                    // Row 1 of the discharge grid is M2. Moving it to step 2 leaves each discharge
                    // step with a single feed step, and both then carry action 2, where Recipe had
                    // actions 2 and 3.
                    d.Fill = f => ((DataGridView)f.Controls.Find("dgvBlowdown", true)[0]).Rows[1].Cells["StepNo"].Value = "2";
                    d.Click("tsmiBlowdown_Click");
                }
                // These checks run after the driver is disposed, so they read from the table
                // alone.
                Assert.Equal(2, TestDb.Scalar("SELECT StepNo FROM t_MFG_FormulaEntry WHERE MaterialNo = 'M2'"));
                Assert.Equal(new[] { "1:2:IN1:1", "2:2:IN1:2", "3:4::", "4:10::" }, Steps(guid));
            }
        }

        [Fact]
        public void AddsDeletesMovesAndSwitchesProcessSteps()
        {
            using (Database())
            {
                string guid = Recipe("F001");
                using (FormDriver d = Open())
                {
                    // Row 2 is SN 3, ram down. The new step with action 5 goes in right after it
                    // as SN 4 and becomes the selected row.
                    Select(d, "dgvProcessEntry", 2);
                    d.Fill = f => ((ComboBox)f.Controls.Find("cbActionID", true)[0]).SelectedValue = 5;
                    d.Click("tsmiAddProcess_Click");
                    Assert.Equal(new[] { "1:2:IN1:1", "2:3:IN1:1", "3:4::", "4:5::", "5:10::" }, Steps(guid));
                    Assert.Equal("4", d.Get<DataGridView>("dgvProcessEntry").SelectedRows[0].Cells["SN"].Value.ToString());

                    // Up swaps the selected step with the one above it, and Down swaps it back;
                    // only the SN values and the order change.
                    d.Click("tsmiUp_Click");
                    Assert.Equal(new[] { "1:2:IN1:1", "2:3:IN1:1", "3:5::", "4:4::", "5:10::" }, Steps(guid));
                    d.Click("tsmiDown_Click");
                    Assert.Equal(new[] { "1:2:IN1:1", "2:3:IN1:1", "3:4::", "4:5::", "5:10::" }, Steps(guid));

                    Select(d, "dgvProcessEntry", 3);
                    // Row 3 is the added step. Deleting it asks once for confirmation and closes
                    // the gap in the SN numbering.
                    d.Click("tsmiDeleteProcess_Click");
                    Assert.Equal(new[] { "1:2:IN1:1", "2:3:IN1:1", "3:4::", "4:10::" }, Steps(guid));
                    Assert.Equal(new[] { "确定删除该项?" }, d.Messages);
                }
            }
        }

        /// <summary>
        /// IN0, IN1 and IN2 on the first step each mark it as a feed step. The screen refuses to
        /// delete it by hand with one message, and all four steps remain.
        /// </summary>
        [Theory]
        [InlineData("IN0")]
        [InlineData("IN1")]
        [InlineData("IN2")]
        public void FeedStepsAreNotDeletedByHand(string configCode)
        {
            using (Database())
            {
                string guid = Recipe("F001");
                TestDb.Execute("UPDATE t_MFG_FormulaProcess SET ConfigCode = @c WHERE MFormulaGUID = @g AND SN = 1", "@c", configCode, "@g", guid);
                using (FormDriver d = Open())
                {
                    Select(d, "dgvProcessEntry", 0);
                    d.Click("tsmiDeleteProcess_Click");
                    Assert.Equal(new[] { "删除入料动作须先删除配方对应的项次" }, d.Messages);
                    Assert.Equal(4, Steps(guid).Length);
                }
            }
        }

        [Theory]
        [InlineData(0, "P", "IN1", "执行失败")]
        [InlineData(0, "L", "IN2", null)]
        [InlineData(1, "L", "IN2", null)]
        public void SwitchesFeedStepsToFloatingFeedOnLiquidScalesOnly(int row, string masterScaleType, string configCode, string message)
        {
            using (Database())
            {
                string guid = Recipe("F001");
                Mtd.MasterScaleType = masterScaleType;
                using (FormDriver d = Open())
                {
                    Select(d, "dgvProcessEntry", row);
                    d.Click("tsmiSwitchFeedType_Click");
                    Assert.Equal(message == null ? new string[0] : new[] { message }, d.Messages);
                    // The new ConfigCode must show in both the table and the grid.
                    Assert.Equal(configCode, Steps(guid)[row].Split(':')[2]);
                    Assert.Equal(configCode, Column(d, "dgvProcessEntry", "ConfigCode")[row]);
                }
            }
        }

        [Theory]
        [InlineData(null, "步序3:工艺不正确")]
        [InlineData(45, null)]
        public void SavingStepsRefusesAStepMissingTheValueItsClosingConditionNeeds(object mixingTime, string message)
        {
            using (Database())
            {
                string guid = Recipe("F001");
                using (FormDriver d = Open())
                {
                    // InlineData supplies 45 as an int, so the cell gets an int while the table
                    // returns decimal 45m. A null becomes DBNull, which clears the cell.
                    d.Get<DataGridView>("dgvProcessEntry").Rows[2].Cells["MixingTime"].Value = mixingTime ?? DBNull.Value;
                    d.Get<DataGridView>("dgvProcessEntry").Rows[2].Cells["RotateSpeed"].Value = 40m;
                    d.Click("tsmiSaveProcess_Click");
                    Assert.Equal(message == null ? new string[0] : new[] { message }, d.Messages);
                    DataRow step = TestDb.Table("SELECT MixingTime, RotateSpeed FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @g AND SN = 3", "@g", guid).Rows[0];
                    Assert.Equal(message == null ? new object[] { 45m, 40m } : new object[] { 30m, DBNull.Value }, step.ItemArray);
                }
            }
        }
    }
}
