using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AutoScale.BLL;
using AutoWeighingSystem.XML;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    [Collection("Database")]
    public class XmlLoadingTests
    {
        private static readonly string[] Files = { "MachineParameter", "ProcessConfig", "IOConfig", "WordBank" };
        private static readonly string[] Tables = { "t_BAS_MachineParameter", "t_MFG_ProcessConfig", "t_SYS_IOConfig", "t_SYS_WordBank" };

        private static int Count(string table) => Convert.ToInt32(TestDb.Scalar("SELECT COUNT(*) FROM " + table));

        [Fact]
        public void ShippedXmlFilesLoadIntoTheirTablesAndTheWordBankServesThem()
        {
            // emptied first; afterwards the other three keep what was loaded, the same rows as the schema's seed
            TestDb.Clear(Tables);
            using (TestDb.Tables("t_SYS_IOConfig"))
            {
                // XmlLoading reads XML\*.xml relative to the current directory, as next to the exe
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                int[] rows = Files.Select(f => XDocument.Load(Path.Combine("XML", f + ".xml")).Root.Elements().Count()).ToArray();

                // XmlLoading loads the four files in the background, in this order; the word bank comes last
                new XmlLoading();
                for (int i = 0; i < 100 && Count(Tables[3]) < rows[3]; i++) Thread.Sleep(100);

                Assert.Equal(rows, Tables.Select(Count).ToArray());
                Assert.Equal("配方背景启动", TestDb.Scalar("SELECT ConfigName FROM t_MFG_ProcessConfig WHERE id = 24"));

                B_WordBank bank = new B_WordBank();
                var group = bank.GetWordCodeGroupDetail().Single(g => g.GroupName == "ProcessConfigTable");
                string code = group.ListWordCodeModels.Single(w => w.ControlName == "24").Code;
                Assert.Contains(bank.GetWordCodeDetail(), w => w.Code == code && w.LanguageCode == "zh-CN" && w.LanguageText == "配方背景启动");
                Mtd.Language = "zh-CN";
                Assert.Equal(new[] { "1", "3", "7", "30" }, bank.GetWords("DateRange", 3).Rows.Cast<DataRow>().Select(r => r["WordCode"].ToString()));
            }
        }
    }
}
