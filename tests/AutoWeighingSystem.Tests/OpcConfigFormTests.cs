/*
 * Drives the OPC screens for I/O configuration, discharge configuration, factory settings and
 * calibration through their controls. Each test opens a form with Ui, which pumps the message loop
 * and answers message boxes. The tests seed or read PLC items from outside the forms through Plc,
 * addressing each item by group name and client handle. OPC reads and writes arrive
 * asynchronously, so every check on a shown or written value polls with WaitFor. Machine builds
 * the SystemSetting that decides which scales and items a form offers. Control and Field reach
 * controls by name and private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common;
using DeviceService;
using DeviceService.Device;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;
using Xunit;
using ScaleRealTimeNotify = AutoWeighingSystem.Business.PropertyUI.ScaleRealTimeNotify;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// The OPC part's WinForms screens (I/O configuration, discharge configuration, factory settings, calibration)
    /// on the OPC stand-in (OPCDeviceSettings.xml, channel LineNo 1) and the test database.
    /// </summary>
    [Collection("Database")]
    public class OpcConfigFormTests
    {
        public OpcConfigFormTests()
        {
            // The forms choose word bank texts by this code, and the inserted rows use zh-CN.
            Mtd.Language = "zh-CN";
        }

        /// <summary>
        /// The defaults are scale type "PPL", machine type "2" and BlankingWay "N". ScaleType and
        /// BlankingWay are char arrays, so the strings are split. The manualCheck argument is what
        /// sets liquidMSection.
        /// </summary>
        private static SystemSetting Machine(string scaleType = "PPL", string machineType = "2", string blankingWay = "N", bool manualCheck = true)
        {
            return new SystemSetting { MachineID = 1, ScaleType = scaleType.ToCharArray(), MachineType = machineType, BlankingWay = blankingWay.ToCharArray(), liquidMSection = manualCheck };
        }

        private static T Control<T>(Form form, string name) where T : class
        {
            // Find searches nested containers such as tabs and group boxes. Indexing [0] throws if
            // no control has the name, and as T gives null for a control of another type.
            return form.Controls.Find(name, true)[0] as T;
        }

        private static T Field<T>(Form form, string name)
        {
            // Reads a private instance field of the form. The tests use it for menu items, which
            // ToolStrip holds and which are not in the Controls collection.
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static List<string> Column(DataGridView grid, string column)
        {
            // Convert.ToString turns a null cell into an empty string, so cells are compared as
            // text.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToList();
        }

        /// <summary>
        /// Each row gives the scale type, machine type and BlankingWay, then the item names
        /// expected in the main scale grid. The expected OPC item name is built from the item's
        /// last digit, so Main_01 becomes "...IOConfig_Main.M01".
        /// </summary>
        [Theory]
        [InlineData("P", "2", "Y", new[] { "Main_01", "Main_02" })] // mixer, manual discharge: the "W" item shows
        [InlineData("P", "2", "N", new[] { "Main_01" })]
        [InlineData("L", "1", "N", new[] { "Main_03" })]            // liquid main scale: only items of a type ending in "L"
        public void IoConfigLoadsTheMainScaleItemsOfThisMachineWithTheirPlcValues(string scaleType, string machineType, string blankingWay, string[] items)
        {
            using (TestDb.Tables("t_SYS_WordBank"))
            using (var ui = new Ui())
            {
                TestDb.Insert("t_SYS_WordBank", new { GroupName = "frm_SystemConfig", ControlName = "Main_01", LanguageCode = "zh-CN", LanguageText = "主秤速度" });
                // Handle 1 belongs to Main_01 and handle 3 to Main_03. Handle 1 is written as 125
                // so its one-digit scaling can be seen.
                Plc.Write("IOConfig_Main", 1, 125);
                Plc.Write("IOConfig_Main", 3, 7);
                var form = ui.Open(new frm_SystemConfig(Machine(scaleType, machineType, blankingWay)));
                DataGridView grid = Control<DataGridView>(form, "dgvM");

                // The grid rows appear before their PLC values arrive. The wait therefore also
                // needs one non-zero value.
                Assert.True(ui.WaitFor(() => grid.Rows.Count == items.Length && Column(grid, "IOValueM").Any(v => v != "0")));
                Assert.Equal(items.Select(i => "Channel1.PLC.IOConfig_Main.M0" + i.Last()), Column(grid, "ItemNameM"));
                // For the liquid case the first row is Main_03, whose raw 7 is shown unchanged.
                Assert.Equal(items.Contains("Main_01") ? "12.5" : "7", Column(grid, "IOValueM")[0]);  // DecimalDigit 1: raw 125 is 12.5
                // Only Main_01 has a word bank row, so only its name is checked.
                if (items.Contains("Main_01")) Assert.Equal("主秤速度", Column(grid, "IONameM")[0]);
            }
        }

        [Fact]
        public void IoConfigSaveWritesTheEditedValueScaledToThePlc()
        {
            using (var ui = new Ui())
            {
                // PLC values persist in the shared server between tests, so the item is set to a
                // known 0 first.
                Plc.Write("IOConfig_Main", 1, 0);
                var form = ui.Open(new frm_SystemConfig(Machine("P")));
                DataGridView grid = Control<DataGridView>(form, "dgvM");
                Assert.True(ui.WaitFor(() => grid.Rows.Count == 1));

                // The value 3.5 is expected at the PLC as 35, the inverse of showing a raw 125 as
                // 12.5.
                grid.Rows[0].Cells["IOValueM"].Value = 3.5m;
                Field<ToolStripMenuItem>(form, "tsmiSave").PerformClick();

                Assert.True(ui.WaitFor(() => Convert.ToDouble(Plc.Read("IOConfig_Main", 1)) == 35));
                Assert.True(ui.WaitFor(() => Column(grid, "IOValueM")[0] == "3.5"));  // read back after the write
            }
        }

        [Fact]
        public void IoConfigSaveWritesNothingWhenAValueIsNoNumber()
        {
            using (var ui = new Ui())
            {
                // A raw 80 is shown as "8" under the same one-digit scaling.
                Plc.Write("IOConfig_Main", 1, 80);
                var form = ui.Open(new frm_SystemConfig(Machine("P")));
                DataGridView grid = Control<DataGridView>(form, "dgvM");
                Assert.True(ui.WaitFor(() => Column(grid, "IOValueM").SequenceEqual(new[] { "8" })));

                grid.Rows[0].Cells["IOValueM"].Value = "abc";
                Field<ToolStripMenuItem>(form, "tsmiSave").PerformClick();
                // This condition never holds, so the call just pumps messages for one second. That
                // gives any write time to land before the test checks that none did.
                ui.WaitFor(() => false, 1);

                Assert.Equal(80, Convert.ToInt32(Plc.Read("IOConfig_Main", 1)));
            }
        }

        /// <summary>
        /// Both forms use the grid name dgvConfig and the column name IOValue, so the group name
        /// alone picks which form to open.
        /// </summary>
        [Theory]
        [InlineData("IOConfig_Discharge")]   // frm_SystemConfig2
        [InlineData("IOConfig_Factory")]     // frm_FactoryConfig, first tab
        public void SwitchConfigShowsThePlcSwitchesAndWritesTheEditedOnes(string group)
        {
            using (var ui = new Ui())
            {
                // A raw 1 shows as the checkbox value True. Clearing it and saving is expected to
                // write 0.
                Plc.Write(group, 1, 1);
                Form form = ui.Open(group == "IOConfig_Discharge" ? (Form)new frm_SystemConfig2(Machine()) : new frm_FactoryConfig(Machine()));
                DataGridView grid = Control<DataGridView>(form, "dgvConfig");
                Assert.True(ui.WaitFor(() => Column(grid, "IOValue").SequenceEqual(new[] { "True" })));

                grid.Rows[0].Cells["IOValue"].Value = false;
                Field<ToolStripMenuItem>(form, "tsmiSave").PerformClick();

                Assert.True(ui.WaitFor(() => Plc.Read(group, 1).ToString() == "0"));
            }
        }

        [Fact]
        public void DischargeConfigTellsWhenTheWordBankCannotBeRead()
        {
            using (var ui = new Ui())
            using (new ConnectionStringScope(StartupTests.Unreachable))
            {
                var form = ui.Open(new frm_SystemConfig2(Machine()));

                Assert.True(ui.WaitFor(() => ui.Messages.Count == 1));
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void FactoryConfigSavesTheEditedDefaultParametersToTheDatabaseAndXml()
        {
            // The form writes XML/MachineParameter.xml relative to the current directory, so it
            // runs in a unique temporary folder. The finally block restores the directory and
            // deletes the folder even when an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "opc-factory-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "XML"));
            string cwd = Environment.CurrentDirectory;
            using (TestDb.Tables("t_BAS_MachineParameter"))
            using (var ui = new Ui())
            {
                try
                {
                    Environment.CurrentDirectory = dir;
                    TestDb.Insert("t_BAS_MachineParameter", new { ScaleNo = 1, Speed1 = 10, Speed2 = 5, DropDiff = 0.2, Tolerance = 0.1, Inch = 0 });
                    TestDb.Insert("t_BAS_MachineParameter", new { ScaleNo = 2, Speed1 = 12, Speed2 = 6, DropDiff = 0.3, Tolerance = 0.1, Inch = 0 });
                    var form = ui.Open(new frm_FactoryConfig(Machine()));
                    DataGridView grid = Control<DataGridView>(form, "dgvPara");
                    // There is one row per ScaleNo in order, with Speed1 shown to three decimals.
                    Assert.Equal(new[] { "10.000", "12.000" }, Column(grid, "Speed1"));

                    Control<TabControl>(form, "tabControl1").SelectedTab = Control<TabPage>(form, "tabPage3");
                    grid.Rows[1].Cells["Speed1"].Value = 15m;
                    Field<ToolStripMenuItem>(form, "tsmiSave").PerformClick();

                    Assert.Equal(15m, TestDb.Scalar("SELECT Speed1 FROM t_BAS_MachineParameter WHERE ScaleNo = 2"));
                    // The XML stores 15 without decimals, while the database column returns 15 as
                    // a decimal.
                    Assert.Contains("<Speed1>15</Speed1>", File.ReadAllText(Path.Combine(dir, "XML", "MachineParameter.xml")));
                    Assert.Equal(new[] { "执行成功" }, ui.Messages);
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// Answering Yes empties the word bank, and answering No keeps its one row. Process config
        /// is never cleared because its box is left unchecked.
        /// </summary>
        [Theory]
        [InlineData(DialogResult.Yes, 0)]
        [InlineData(DialogResult.No, 1)]   // the warning is answered No: nothing is cleared
        public void FactoryResetClearsTheCheckedTablesOnly(DialogResult answer, int wordsLeft)
        {
            using (TestDb.Tables("t_SYS_WordBank", "t_MFG_ProcessConfig"))
            using (var ui = new Ui { Answer = answer })
            {
                TestDb.Insert("t_SYS_WordBank", new { GroupName = "frm_Main", ControlName = "btnStart", LanguageCode = "zh-CN", LanguageText = "启动" });
                TestDb.Insert("t_MFG_ProcessConfig", new { id = 1, ConfigCode = "C1" });
                var form = ui.Open(new frm_FactoryConfig(Machine()));

                Control<TabControl>(form, "tabControl1").SelectedTab = Control<TabPage>(form, "tabPage2");
                Control<CheckBox>(form, "cbWordBank").Checked = true;
                Control<Button>(form, "btnClearDatabase").PerformClick();

                Assert.Equal(wordsLeft, Convert.ToInt32(TestDb.Scalar("SELECT COUNT(*) FROM t_SYS_WordBank")));
                Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("SELECT COUNT(*) FROM t_MFG_ProcessConfig")));
            }
        }

        [Fact]
        public void CalibrationWritesTheCommandAndTestWeightOfTheChosenScaleThenResetsTheCommand()
        {
            using (var ui = new Ui())
            {
                // The command item starts at 0, so the wait below sees only the form's own write.
                Plc.Write("CheckScale", 19, 0);
                var form = ui.Open(new frm_CalibrationForMitsubishi(Machine(), true, new ScaleRealTimeNotify(), new ScaleRealTimeNotify(), new ScaleRealTimeNotify()));
                Control<NumericUpDown>(form, "nudWeight2").Value = 25;

                Control<Button>(form, "btnCalibrate2").PerformClick();   // AS_Calibrate

                Assert.True(ui.WaitFor(() => Plc.Read("CheckScale", 19).ToString() == "1"));
                // The 25 entered in nudWeight2 is expected at handle 4 as 2500.
                Assert.Equal(2500, Convert.ToInt32(Plc.Read("CheckScale", 4)));   // DecimalDigit 2
                Assert.Equal("0", Plc.Read("CheckScale", 15).ToString());          // the main scale's command is not sent
                // The reset must arrive within WaitFor's default ten seconds.
                Assert.True(ui.WaitFor(() => Plc.Read("CheckScale", 19).ToString() == "0"));   // reset 3 s later
            }
        }

        [Fact]
        public void ZeroSettingOfTheLiquidScaleWritesTheLiquidScalesCommand()
        {
            using (var ui = new Ui())
            {
                Plc.Write("CheckScale", 24, 0);
                var form = ui.Open(new frm_CalibrationForMitsubishi(Machine(), true, new ScaleRealTimeNotify(), new ScaleRealTimeNotify(), new ScaleRealTimeNotify()));

                Control<Button>(form, "btnZeroSetting3").PerformClick();   // LS_ZeroSetting

                // LS_ZeroSetting lands on handle 24, and the test allows only three seconds for
                // it.
                Assert.True(ui.WaitFor(() => Plc.Read("CheckScale", 24).ToString() == "1", 3));
            }
        }

        [Fact]
        public void CalibrationShowsTheZeroAndTestValuesThePlcReports()
        {
            using (var ui = new Ui())
            {
                var deputy = new ScaleRealTimeNotify();
                var form = ui.Open(new frm_CalibrationForMitsubishi(Machine(), true, new ScaleRealTimeNotify(), deputy, new ScaleRealTimeNotify()));

                // Handles 5 and 4 carry the zero and test values with two decimals. 1234 is
                // expected as 12.34 and 2000 as 20, both on the label and on the second notify
                // object passed to the form.
                Plc.Write("CheckScale", 5, 1234);
                Plc.Write("CheckScale", 4, 2000);

                Assert.True(ui.WaitFor(() => Control<System.Windows.Forms.Label>(form, "lblZeroValue2").Text == "12.34"));
                Assert.True(ui.WaitFor(() => deputy.Check_Value == 20m && deputy.Zero_AQ == 12.34m));
            }
        }

        /// <summary>
        /// Each row gives manual mode, the calibration section, scale type and machine type. The
        /// last three values are the expected Enabled states of groupBox1 to groupBox3.
        /// </summary>
        [Theory]
        [InlineData(true, true, "PPL", "2", true, true, true)]
        [InlineData(true, true, "PP", "1", false, false, false)]   // one powder scale on a belt machine, no liquid scale
        [InlineData(true, true, "LP", "3", true, true, false)]
        [InlineData(false, true, "PPL", "2", false, false, false)] // automatic mode (no calibration section takes the same branch)
        public void CalibrationEnablesTheScalesThatCanBeCalibrated(bool manualMode, bool section, string scaleType, string machineType, bool main, bool deputy, bool liquid)
        {
            using (var ui = new Ui())
            {
                var form = ui.Open(new frm_CalibrationForMitsubishi(Machine(scaleType, machineType, "N", section), manualMode, new ScaleRealTimeNotify(), new ScaleRealTimeNotify(), new ScaleRealTimeNotify()));

                Assert.Equal(new[] { main, deputy, liquid }, new[] { "groupBox1", "groupBox2", "groupBox3" }.Select(g => Control<GroupBox>(form, g).Enabled));
            }
        }
    }

    /// <summary>
    /// The OPC stand-in's items of this machine's channel, read and written from outside the forms as the PLC would.
    /// </summary>
    internal static class Plc
    {
        /// <summary>
        /// The static initializer connects once, on first use of Plc, and every later call shares
        /// that server.
        /// </summary>
        private static readonly DeviceOpcNetEx.Server Server = Connect();

        private static DeviceOpcNetEx.Server Connect()
        {
            var server = new DeviceOpcNetEx.Server();
            server.ConnectRemoteServer(OPCSystemSetting.IDeviceService);
            return server;
        }

        private static IOPCGroup Group(string name)
        {
            // Each call creates a new group with the given name on the channel whose LineNo is
            // "1".
            return Server.CreateGroup(OPCSystemSetting.IDeviceService.ListItems.First(c => c.LineNo == "1"), name);
        }

        public static object Read(string group, int clientHandle)
        {
            // SyncRead(null) reads the whole group. First throws when no item has the client
            // handle.
            return Group(group).SyncRead(null).First(i => i.ClientHandle == clientHandle).Value;
        }

        public static void Write(string group, int clientHandle, object value)
        {
            IOPCGroup g = Group(group);
            // The item ID is looked up by client handle in the group's device definition. The
            // write is asynchronous, so tests that check a written value poll for it.
            g.AsyncWrite(new[] { new Item { ItemID = g.DeviceGroup.ListItems.First(i => i.ClientHandle == clientHandle).ItemID, Value = value } }, 0);
        }
    }

    /// <summary>
    /// Shows forms and runs their message loop for a test; message boxes are answered (Answer) and their texts kept,
    /// since under Xvfb no one would close them. Dispose hides the forms; the next opening of a form removes the group it left.
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        /// <summary>
        /// This answer applies to every message box while this Ui is alive.
        /// </summary>
        public DialogResult Answer = DialogResult.OK;
        public readonly List<string> Messages = new List<string>();
        private readonly List<Form> forms = new List<Form>();
        /// <summary>
        /// A WinForms timer ticks on the UI thread only while messages are pumped. A modal message
        /// box runs its own loop, so the timer still ticks while the box blocks a click handler.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Ui()
        {
            timer.Tick += (s, e) =>
            {
                // Message boxes are found by window type name. The ToList copy is needed because
                // answering a box closes it and changes OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    // The private text field is read when the type has it; otherwise the window
                    // caption is kept.
                    Messages.Add(text == null ? box.Text : (string)text.GetValue(box));
                    // Setting DialogResult on a modal form closes it and hands that result back to
                    // the caller that showed it.
                    box.DialogResult = Answer;
                }
            };
            timer.Start();
        }

        public T Open<T>(T form) where T : Form
        {
            forms.Add(form);
            form.Show();
            // Pumping once lets Load and the first layout run before the test touches the
            // controls.
            Application.DoEvents();
            return form;
        }

        public bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            // The condition is checked before the deadline, so a true condition returns at once. A
            // false one is retried every 10 ms until the time runs out, and then false is
            // returned.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose()
        {
            // not closed: closing destroys a form's windows while its OPC callbacks still come (FormClosing writes), and
            // Mono's Invoke then makes the window anew on the callback's thread (.NET throws), where a later Invoke waits for ever
            foreach (Form form in forms) form.Hide();
            // Disposing the timer stops message boxes from being answered after the test ends.
            timer.Dispose();
        }
    }
}
