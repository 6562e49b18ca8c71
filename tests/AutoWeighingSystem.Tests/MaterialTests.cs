/*
 * Checks the material barcode and tank lookups of the business layer against the test database.
 * Each test clears its tables with TestDb.Tables in a using block, seeds rows with TestDb.Insert,
 * then calls a new business object and asserts on the result. The "Database" collection groups
 * these tests with the other classes that share that database.
 */
using System;
using System.Data;
using System.Linq;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    [Collection("Database")]
    public class MaterialTests
    {
        /// <summary>
        /// Each row gives the barcode, the material, the ExpirationDate and Rescan switches, and
        /// the expected result. A barcode that is not in the table is refused even with both
        /// switches off. LOT-USED is refused only when Rescan is on, and LOT-OLD only when
        /// ExpirationDate is on.
        /// </summary>
        [Theory]
        [InlineData("LOT-OK", "R1", true, true, true)]
        [InlineData("LOT-OK", "R2", true, true, false)]     // another material's barcode
        [InlineData("LOT-NONE", "R1", false, false, false)] // unknown barcode
        [InlineData("LOT-USED", "R1", false, true, false)]  // already scanned, rescan checked
        [InlineData("LOT-USED", "R1", false, false, true)]
        [InlineData("LOT-OLD", "R1", true, false, false)]   // expired, expiration checked
        [InlineData("LOT-OLD", "R1", false, false, true)]
        public void RubberBarcodeCheck(string barcode, string materialNo, bool expirationDate, bool rescan, bool valid)
        {
            using (TestDb.Tables("t_MFG_MaterialBarcode"))
            {
                // The expiry dates are set one day after and one day before now, so the
                // expectations hold on any run date.
                TestDb.Insert("t_MFG_MaterialBarcode", new { Barcode = "LOT-OK", MaterialNo = "R1", ExpirationDate = DateTime.Now.AddDays(1) });
                TestDb.Insert("t_MFG_MaterialBarcode", new { Barcode = "LOT-USED", MaterialNo = "R1", IsUsed = true });
                TestDb.Insert("t_MFG_MaterialBarcode", new { Barcode = "LOT-OLD", MaterialNo = "R1", ExpirationDate = DateTime.Now.AddDays(-1) });

                Assert.Equal(valid, new B_MaterialBarcode().CheckRubberScaleBarcode(new MaterialBarcodeModel
                {
                    Barcode = barcode, MaterialNo = materialNo, rubberCheckModel = new RubberCheckModel { ExpirationDate = expirationDate, Rescan = rescan }
                }));
            }
        }

        [Fact]
        public void ScannedBarcodeIsRefusedOnRescan()
        {
            using (TestDb.Tables("t_MFG_MaterialBarcode"))
            {
                TestDb.Insert("t_MFG_MaterialBarcode", new { Barcode = "LOT1", MaterialNo = "R1" });
                var model = new MaterialBarcodeModel { Barcode = "LOT1", MaterialNo = "R1", rubberCheckModel = new RubberCheckModel { Rescan = true } };
                B_MaterialBarcode bll = new B_MaterialBarcode();

                // The order matters here. The fresh barcode passes the check,
                // UpdateRubberScaleBarcode marks it as scanned, and with Rescan on the same model
                // is then refused.
                Assert.True(bll.CheckRubberScaleBarcode(model));
                Assert.True(bll.UpdateRubberScaleBarcode(model));
                Assert.False(bll.CheckRubberScaleBarcode(model));
            }
        }

        [Fact]
        public void TankStockIsFoundByTheBucketOfTheFormulaDetail()
        {
            using (TestDb.Tables("t_BAS_Tanks"))
            {
                TestDb.Insert("t_BAS_Tanks", new { MachineID = 1, ChannelType = 1, ChannelNo = 3, AreaNo = 0, BucketGroup = "G", BucketNo = "12", PlcBucketNo = 7, MaterialNo = "M1", MaterialQty = 123.4m, Barcode = "LOT9" });

                // the engine passes the detail's AreaNo + 1
                DataSet ds = new B_MaterialAndTanks().GetMaterialQty(new BucketsModel { AreaNo = 1, PlcBucketNo = 7, BucketGroup = "G", MaterialNo = "M1" });
                // With AreaNo 0 the lookup must return no rows in either table, so the stored area
                // 0 is reached only by passing 1.
                DataSet none = new B_MaterialAndTanks().GetMaterialQty(new BucketsModel { AreaNo = 0, PlcBucketNo = 7, BucketGroup = "G" });

                // The first table carries the quantity and the second carries the barcode. The
                // quantity is rounded to one digit after a round trip through its string form.
                Assert.Equal(123.4, Math.Round(Convert.ToDouble(ds.Tables[0].Rows[0]["MaterialQty"].ToString()), 1));
                Assert.Equal("LOT9", ds.Tables[1].Rows[0]["Barcode"]);
                Assert.Equal(0, none.Tables[0].Rows.Count + none.Tables[1].Rows.Count);
                // The one tank is listed as BucketNo and stock, with the stock shown to three
                // decimals (123.4 becomes 123.400).
                Assert.Equal("12:123.400", new B_MaterialAndTanks().GetMaterialStock().Tables[0].Rows.Cast<DataRow>().Select(r => r["BucketNo"] + ":" + r["MaterialStock"]).Single());
            }
        }

        [Fact]
        public void ManualModeFindsTheBucketOfThisMachinesChannel()
        {
            using (TestDb.Tables("t_BAS_Tanks"))
            {
                TestDb.Insert("t_BAS_Tanks", new { MachineID = 1, ChannelType = 2, ChannelNo = 3, AreaNo = 1, PlcBucketNo = 9 });
                TestDb.Insert("t_BAS_Tanks", new { MachineID = 2, ChannelType = 2, ChannelNo = 3, AreaNo = 0, PlcBucketNo = 4 });
                // Mtd.MachineID is static state read by the lookup. Set to "1", it hides machine
                // 2's tank on the same channel.
                Mtd.MachineID = "1";

                DataTable dt = new B_MainForm().GetBucketNoForManualMode(2, 3);

                Assert.Equal("1:9", dt.Rows.Cast<DataRow>().Select(r => r["AreaNo"] + ":" + r["PlcBucketNo"]).Single());
                // A channel with no tank gives an empty table rather than null.
                Assert.Empty(new B_MainForm().GetBucketNoForManualMode(2, 4).Rows);
            }
        }
    }
}
