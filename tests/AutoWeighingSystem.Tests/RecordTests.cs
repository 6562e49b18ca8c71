/*
 * Checks the business methods that store weighing, recheck, rubber barcode, process and packing
 * records. Each test clears its tables, calls a business object, reads the rows back with
 * TestDb.Table or TestDb.Scalar, and compares them column by column. Expected decimals carry three
 * places because the database returns them at that scale, as with 10.25 read back as 10.250.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    [Collection("Database")]
    public class RecordTests
    {
        [Fact]
        public void WeighingRecordsAreStoredWithTheirValues()
        {
            using (TestDb.Tables("t_MFG_WeighingRecord"))
            {
                // The second record leaves the optional fields unset and counts only toward the
                // row total.
                new B_WeighingRecord().AddWeighingRecord(new List<WeighingRecordModel>
                {
                    new WeighingRecordModel { WorkOrderNo = "WO1", Batch = 3, StepNo = 1, ScaleNo = "1", MaterialNo = "M1", AreaNo = 1, BucketNo = 7,
                        ChannelNo = 3, WeighingValue = 10.25m, StartTime = "2024-05-01 08:00:00.000", HighSpeedTime = 12, LowSpeedTime = 4 },
                    new WeighingRecordModel { WorkOrderNo = "WO1", Batch = 3, StepNo = 1, ScaleNo = "1", MaterialNo = "M2", WeighingValue = 4.5m },
                });

                DataTable dt = TestDb.Table("SELECT * FROM t_MFG_WeighingRecord ORDER BY ID");
                DataRow r = dt.Rows[0];
                Assert.Equal(2, dt.Rows.Count);
                // StartTime is given as a string and must come back as the same text.
                Assert.Equal(new object[] { "WO1", 3, 1, "1", "M1", 1, 7, 3, 10.250m, "2024-05-01 08:00:00.000", 12, 4 },
                    new[] { r["WorkOrderNo"], r["Batch"], r["StepNo"], r["ScaleNo"], r["MaterialNo"], r["AreaNo"], r["BucketNo"], r["ChannelNo"],
                        r["WeighingValue"], r["StartTime"], r["HighSpeedTime"], r["LowSpeedTime"] });
                // the weighing time is the time of storing
                Assert.True(DateTime.Now - (DateTime)r["WeighTime"] < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void RecheckRecordsAreStoredWithTheirValues()
        {
            using (TestDb.Tables("t_MFG_WeighingRecheckRecord"))
            {
                var list = new List<WeighingRecheckRecordModel>
                {
                    new WeighingRecheckRecordModel { WorkOrderNo = "WO1", Batch = 2, ScaleNo = 1, StepNo = 1, SettingValue = 15m, WeighingValue = 15.1m, RecheckingValue = 15.05m }
                };
                new B_WeighingRecord().AddWeighingRecheckRecord(list);

                DataRow r = TestDb.Table("SELECT * FROM t_MFG_WeighingRecheckRecord").Rows.Cast<DataRow>().Single();
                // The values 15, 15.1 and 15.05 come back as 15.000, 15.100 and 15.050, each in
                // its own column.
                Assert.Equal(new object[] { "WO1", 2, 1, 1, 15.000m, 15.100m, 15.050m },
                    new[] { r["WorkOrderNo"], r["Batch"], r["ScaleNo"], r["StepNo"], r["SettingValue"], r["WeighingValue"], r["RecheckingValue"] });
            }
        }

        /// <summary>
        /// The barcode holds 50 and the weighing uses 12.5. With BuckleWeight on, 50 - 12.5 = 37.5
        /// remains; with it off, the quantity stays at 50.
        /// </summary>
        [Theory]
        [InlineData(true, 37.5)]
        [InlineData(false, 50)]
        public void RubberBarcodeUseDeductsTheWeightOnlyWhenBuckleWeightIsChecked(bool buckleWeight, double left)
        {
            using (TestDb.Tables("t_MFG_RubberBarcode", "t_MFG_MaterialBarcode"))
            {
                TestDb.Insert("t_MFG_MaterialBarcode", new { Barcode = "LOT1", MaterialNo = "R1", Qty = 50m });

                new B_WeighingRecord().AddRubberBarcode(new WeighingRecordModel
                {
                    WorkOrderNo = "WO1", Batch = 1, ScaleNo = "4", MaterialNo = "R1", Barcode = "LOT1", WeighingValue = 12.5m,
                    rubberCheckModel = new RubberCheckModel { BuckleWeight = buckleWeight }
                });

                Assert.Equal((decimal)left, (decimal)TestDb.Scalar("SELECT Qty FROM t_MFG_MaterialBarcode"));
                // The rubber record is stored in both cases; only the deduction depends on the
                // switch.
                Assert.Equal("LOT1", TestDb.Scalar("SELECT Barcode FROM t_MFG_RubberBarcode WHERE WorkOrderNo = 'WO1'"));
            }
        }

        [Fact]
        public void ProcessRecordsOfARestoredBatchAreDeleted()
        {
            using (TestDb.Tables("t_MFG_ProcessTypeRecord", "t_MFG_ProcessDataCollection"))
            {
                B_Process bll = new B_Process();
                // Batches 1 and 2 of the same order are stored, so the delete can be seen to touch
                // only one batch.
                bll.AddProcessTypeRecord(new List<ProcessTypeRecordModel>
                {
                    new ProcessTypeRecordModel { WorkOrderNo = "WO1", Batch = 1, ProcessType = 4, ProcessSN = 1, AttributeID = "Condition", AttributeValue = "3" },
                    new ProcessTypeRecordModel { WorkOrderNo = "WO1", Batch = 2, ProcessType = 4, ProcessSN = 1, AttributeID = "Condition", AttributeValue = "3" },
                }, false);
                bll.AddProcessDataCollection(new List<ProcessDataCollectionModel>
                {
                    new ProcessDataCollectionModel { WorkOrderNo = "WO1", Batch = 1, AttributeID = "Temperature", AttributeValue = "95.5" }
                });

                // Only batch 1 of WO1 is removed, from both record tables.
                bll.DeletePossibleProcessRemains("WO1", 1);

                // Scalar returns the first row's value, and batch 2 must be the only row left.
                Assert.Equal(2, TestDb.Scalar("SELECT Batch FROM t_MFG_ProcessTypeRecord"));
                // COUNT(*) comes back as a long here, hence 0L.
                Assert.Equal(0L, TestDb.Scalar("SELECT COUNT(*) FROM t_MFG_ProcessDataCollection"));
            }
        }

        [Fact]
        public void PackedBagsAreNumberedPerOrderAndTheirWeightIsSummed()
        {
            using (TestDb.Tables(WorkOrderTests.OrderTables))
            {
                WorkOrderTests.AddRecipe();
                WorkOrderTests.AddOrder("WO1", 2, 1, batchNum: 4, finish: 2);
                B_PackingScale bll = new B_PackingScale();

                // Two bags of 30 and 25 are packed. The second call's row shows PackingNo 2,
                // barcode WO1002, weight 25, and an achieved weight of 30 + 25 = 55.
                bll.AddPackingList("WO1", 30m);
                DataRow r = bll.AddPackingList("WO1", 25m).Rows[0];

                Assert.Equal(new object[] { "2", "4", "F1", "Recipe 1", "260.000", "55.000", "WO1002", "2", "25.000" },
                    new[] { "Batch", "TargetBatchNum", "FormulaCode", "FormulaName", "PlanWT", "AchieveWT", "Barcode", "PackingNo", "PackingWeight" }
                        .Select(c => r[c].ToString()));
                // The order list reports the same summed weight.
                Assert.Equal("55.000", bll.GetPackingWorkOrder3().Rows[0]["AchieveWT"].ToString());
            }
        }
    }
}
