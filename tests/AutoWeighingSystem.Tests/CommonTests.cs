/*
 * Checks helpers from the Common library: hex conversion of PLC register words, packing text into
 * registers, mapping DataTable rows onto objects, CSV export and re-import, where log files land,
 * numeric input checks and the waiting box. The tests do not depend on each other. The CSV test
 * works under a fresh temp folder. The log test writes into the shared log folder after deleting
 * that day's files.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Width is the number of hex digits, and a negative value becomes two's complement cut to
        /// that width. For example, -250 in eight digits gives FFFFFF06, and reading that text back
        /// yields -250 again, so the reverse conversion treats the top bit as a sign.
        /// </summary>
        [Theory]
        [InlineData(11, 4, "000B")]
        [InlineData(123456, 8, "0001E240")]
        [InlineData(-1, 4, "FFFF")]
        [InlineData(-250, 8, "FFFFFF06")]
        public void PlcWordsConvertBothWays(int value, int width, string hex)
        {
            Assert.Equal(hex, Function.GetIns().Convert10To16(value, width));
            Assert.Equal(value, Function.GetIns().Convert16To10(hex));
        }

        [Fact]
        public void ScaleReadingIsUnsigned()
        {
            // Read as unsigned, the same eight digits give 4294967046, which is 2^32 − 250.
            Assert.Equal(4294967046u, Function.GetIns().Convert16to10UInt32("FFFFFF06"));
        }

        [Fact]
        public void WorkOrderTextRoundTripsThroughRegisters()
        {
            string[] regs = Function.GetIns().ConvertStringToASCII(new[] { "WO12345" }, 4, 10);

            // Ten registers come back: the seven characters fill four of them, and the remaining
            // six are zero words.
            Assert.Equal(10, regs.Length);
            // The first character of each pair sits in the low byte, so 'W' (57) and 'O' (4F) read
            // as 4F57, and the lone '5' reads as 0035.
            Assert.Equal("4F57", regs[0]);
            Assert.Equal("0035", regs[3]);
            Assert.Equal("0000", regs[9]);
            // as ucPackingScale reads the registers back
            string wo = string.Join("", regs.Select(r => Function.GetIns().UpSideDown(Function.GetIns().ConvertASCIIToString(r)))).Replace("\0", "").TrimEnd();
            // Reading back therefore swaps the two characters of each register and drops the NUL
            // padding.
            Assert.Equal("WO12345", wo);
        }

        public enum State { Idle, Running }

        /// <summary>
        /// Code starts as "none" so the test can see that a DBNull cell leaves it untouched.
        /// Sequence is a field rather than a property, which checks that fields get filled too.
        /// </summary>
        public class Row
        {
            public string Code { get; set; } = "none";
            public int Batch { get; set; }
            public decimal? Weight { get; set; }
            public State State { get; set; }
            public long Sequence;
        }

        [Fact]
        public void ConvertToListSkipsMissingColumnsAndDbNullAndConvertsTypes()
        {
            // Each column differs from its member. "batch" differs in case, and the column types
            // long, text, int and int meet the member types int, decimal?, enum and long. Unknown
            // matches no member and must be ignored.
            DataTable dt = new DataTable();
            dt.Columns.Add("Code", typeof(string));
            dt.Columns.Add("batch", typeof(long));
            dt.Columns.Add("Weight", typeof(string));
            dt.Columns.Add("State", typeof(int));
            dt.Columns.Add("Sequence", typeof(int));
            dt.Columns.Add("Unknown", typeof(string));
            dt.Rows.Add("F01", 3L, "12.5", 1, 7, "x");
            dt.Rows.Add(DBNull.Value, 4L, DBNull.Value, 0, 8, "y");

            var list = new ConvertHelper<Row>().ConvertToList(dt);

            Assert.Equal(2, list.Count);
            Assert.Equal("F01", list[0].Code);
            Assert.Equal(3, list[0].Batch);
            Assert.Equal(12.5m, list[0].Weight);
            // The value 1 maps to the enum's second member, Running.
            Assert.Equal(State.Running, list[0].State);
            Assert.Equal(7L, list[0].Sequence);
            Assert.Equal("none", list[1].Code);
            Assert.Null(list[1].Weight);
        }

        [Fact]
        public void CsvSaveThenOpenKeepsCaptionsAndSpecialCharacters()
        {
            // Export writes captions as headers, so the reread column is named by its caption. The
            // values carry a comma, quotes and a line break, all of which must survive CSV
            // quoting.
            DataTable dt = new DataTable();
            dt.Columns.Add("FormulaCode").Caption = "配方编号";
            dt.Columns.Add("Remark");
            dt.Rows.Add("F,01", "say \"hi\"");
            dt.Rows.Add("F02", "two\r\nlines");
            string path = Path.Combine(Path.GetTempPath(), "aws-csv-" + Guid.NewGuid().ToString("N"), "Export", "r.csv");

            new CSVFileHelper().SaveCSV_EncodingDefault(dt, path);
            DataTable back = new CSVFileHelper().OpenCSV(path);

            Assert.Equal(new[] { "配方编号", "Remark" }, back.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, back.Rows.Count);
            Assert.Equal("F,01", back.Rows[0][0]);
            Assert.Equal("say \"hi\"", back.Rows[0][1]);
            Assert.Equal("two\r\nlines", back.Rows[1][1]);
        }

        [Fact]
        public void LogsGoToTheFolderOfTheirTypeAndSubName()
        {
            string day = DateTime.Now.ToString("yyyy-MM-dd");
            string readme = Path.Combine(Log.LogPath, "称量", day + "_P.txt");
            string error = Path.Combine(Log.LogPath, "PackingScaleRealTime", day + ".txt");
            // Deleting first ensures the text asserted below was written by this run.
            if (File.Exists(readme)) File.Delete(readme);
            if (File.Exists(error)) File.Delete(error);

            Log.GetIns().WriteReadmeLog(new ArrayList { "开始计量" }, Log.LogType.称量, strAutoScale: "P");
            Log.GetIns().WriteErrorLog(new InvalidOperationException("boom"), (int)Log.LogType.PackingScaleRealTime);

            Assert.Contains("开始计量", File.ReadAllText(readme));
            Assert.Contains("InvalidOperationException: boom", File.ReadAllText(error));
        }

        [Theory]
        [InlineData("0.5", true, false)]
        [InlineData("3", true, true)]
        [InlineData("0", false, false)]
        [InlineData("abc", false, false)]
        public void ProcessValueChecks(string value, bool greaterThanZero, bool positiveWhole)
        {
            // Only numbers above zero pass the first check, and only whole ones pass the second;
            // text that does not parse fails both.
            Assert.Equal(greaterThanZero, new Mtd().isFloatGreaterThanZero(value));
            Assert.Equal(positiveWhole, new Mtd().isPosNum(value));
        }

        [Fact]
        public void WaitingBoxHasRunTheWorkWhenConstructed()
        {
            int result = 0;
            // The work runs before the constructor returns, and an exception thrown by the work
            // escapes from the constructor.
            new frmWaitingBox((s, e) => { result = 42; });
            Assert.Equal(42, result);
            Assert.Throws<InvalidOperationException>(() => new frmWaitingBox(delegate { throw new InvalidOperationException(); }));
        }
    }
}
