/*
 * Runs the work order business classes against the test database. Each test empties OrderTables
 * before and after, then seeds orders with AddOrder and recipe F1 with AddRecipe. It calls one
 * business method and reads the result back directly or through another business query. Order
 * states 1, 2 and 3 are used as waiting, running and finished, and SortID sets the production
 * order.
 */
using System;
using System.Data;
using System.Linq;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    [Collection("Database")]
    public class WorkOrderTests
    {
        /// <summary>
        /// Lists every table the seeds touch, so each test starts and ends with them empty.
        /// </summary>
        internal static readonly string[] OrderTables = { "t_MFG_WorkOrder", "t_MFG_Formula", "t_MFG_FormulaEntry", "t_MFG_FormulaProcess",
            "t_BAS_Material", "t_BAS_Tanks", "t_MFG_PackingList" };

        internal static void AddOrder(string wo, int state, int sortId, int batchNum = 5, int finish = 0, string line = "1")
        {
            TestDb.Insert("t_MFG_WorkOrder", new { WorkOrderNo = wo, LineNo = line, FormulaCode = "F1", BatchNum = batchNum, FinishBatchNum = finish, OrderState = state, SortID = sortId });
        }

        /// <summary>Recipe F1: two host-scale materials in step 1 (M2 weighed first) and one rubber material; tanks of line 1.</summary>
        internal static void AddRecipe()
        {
            // The total of 65 is the sum of the three entry weights: 10 + 5 + 50.
            TestDb.Insert("t_MFG_Formula", new { GUID = "G1", FormulaCode = "F1", FormulaName = "Recipe 1", MaterialTotalWeight = 65m });
            TestDb.Insert("t_MFG_FormulaEntry", new { MFormulaGUID = "G1", MaterialNo = "M1", ScaleNo = 1, MaterialWeight = 10m, StepNo = 1, Speed1 = 2m, DropDiff = 0.3m, Tolerance = 0.5m, Inch = 0.1m, WeighingSequenceNo = 2 });
            TestDb.Insert("t_MFG_FormulaEntry", new { MFormulaGUID = "G1", MaterialNo = "M2", ScaleNo = 1, MaterialWeight = 5m, StepNo = 1, WeighingSequenceNo = 1 });
            // R1 is the only ScaleNo 0 entry; in the detail it is the single FormulaType 0 row and
            // has no tank.
            TestDb.Insert("t_MFG_FormulaEntry", new { MFormulaGUID = "G1", MaterialNo = "R1", ScaleNo = 0, MaterialWeight = 50m, StepNo = 1, WeighingSequenceNo = 1 });
            TestDb.Insert("t_BAS_Material", new { MaterialNo = "M1", MaterialName = "Carbon", MaterialType = "Powder" });
            TestDb.Insert("t_BAS_Tanks", new { MachineID = 1, ChannelType = 1, ChannelNo = 3, AreaNo = 0, BucketGroup = "G", BucketNo = "12", PlcBucketNo = 7, MaterialNo = "M1" });
            TestDb.Insert("t_BAS_Tanks", new { MachineID = 1, ChannelType = 1, ChannelNo = 4, AreaNo = 0, BucketGroup = "G", BucketNo = "13", PlcBucketNo = 8, MaterialNo = "M2" });
            // A machine-2 tank also holds M1, with a different channel, area and bucket, so the
            // detail test can tell that the line-1 tank was picked.
            TestDb.Insert("t_BAS_Tanks", new { MachineID = 2, ChannelType = 1, ChannelNo = 5, AreaNo = 1, BucketGroup = "H", BucketNo = "21", PlcBucketNo = 1, MaterialNo = "M1" });
        }

        private static DataTable Order(string wo) => TestDb.Table("SELECT * FROM t_MFG_WorkOrder WHERE WorkOrderNo = @wo", "@wo", wo);

        [Fact]
        public void ScheduleListsOpenOrdersAndTodaysFinishedOnesInProductionOrder()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddOrder("WO-DONE", 3, 1);
                AddOrder("WO-RUN", 2, 2);
                AddOrder("WO-WAIT", 1, 3);
                AddOrder("WO-OLD", 3, 0);
                // WO-OLD finished two days ago, so it drops out even though its SortID of 0 would
                // put it first.
                TestDb.Execute("UPDATE t_MFG_WorkOrder SET UpdateTime = NOW() - INTERVAL 2 DAY WHERE WorkOrderNo = 'WO-OLD'");

                DataTable dt = new B_MainForm().GetWorkOrderList();

                Assert.Equal(new[] { "WO-DONE:3", "WO-RUN:2", "WO-WAIT:1" }, dt.Rows.Cast<DataRow>().Select(r => r["WorkOrderNo"] + ":" + r["OrderState"]));
                Assert.Equal("5", dt.Rows[0]["BatchNum"].ToString());
                Assert.Equal("F1", dt.Rows[0]["FormulaCode"]);
            }
        }

        [Fact]
        public void ChaDanMovesTheNextWaitingOrderAheadOfTheCurrentOne()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddRecipe();
                AddOrder("WO1", 2, 1);
                AddOrder("WO2", 1, 2);
                AddOrder("WO3", 1, 3);
                B_MainForm bll = new B_MainForm();

                // WO1 is running, so the next waiting order by SortID is WO2.
                DataTable next = bll.GetNextWorkOrder();
                // Passes the current order, the order to move and that order's SortID. Afterwards
                // WO2 runs before WO1, and WO3 keeps its place.
                bll.UpdateSortIDForChaDan("WO1", next.Rows[0]["WorkOrderNo"].ToString(), int.Parse(next.Rows[0]["SortID"].ToString()));

                Assert.Equal("WO2", next.Rows[0]["WorkOrderNo"]);
                Assert.Equal(new[] { "WO2", "WO1", "WO3" }, bll.GetWorkOrderList().Rows.Cast<DataRow>().Select(r => (string)r["WorkOrderNo"]));
                // The line-1 detail follows the new order, so WO2 now comes first.
                Assert.Equal("WO2", new B_WorkOrder().GetWorkOrderDetail(new[] { "1" }).Tables[0].Rows[0]["WorkOrderNo"]);
            }
        }

        [Theory]
        [InlineData("chadan")]
        [InlineData("target")]
        [InlineData("end")]
        [InlineData("reset")]
        public void EveryScheduleChangeRaisesRefreshWorkOrder(string change)
        {
            using (TestDb.Tables(OrderTables))
            {
                AddOrder("WO1", 2, 1);
                AddOrder("WO2", 1, 2);
                int raised = 0;
                // RefreshWorkOrder is static, so the handler is removed in finally; left attached,
                // it would keep counting during later tests.
                B_MainForm.ParamEventArgs refresh = () => raised++;
                B_MainForm.RefreshWorkOrder += refresh;
                try
                {
                    B_WorkOrder wo = new B_WorkOrder();
                    switch (change)
                    {
                        case "chadan": new B_MainForm().UpdateSortIDForChaDan("WO1", "WO2", 2); break;
                        case "target": new B_MainForm().UpdateTargetBatchNum("WO1", "3"); break;
                        case "end": wo.EndWorkOrderMS("WO1"); break;
                        case "reset": wo.UpdateWorkOrderResetState(new WorkOrderModel()); break;
                    }
                }
                finally
                {
                    B_MainForm.RefreshWorkOrder -= refresh;
                }
                // Expects exactly one raise per change, not zero and not two.
                Assert.Equal(1, raised);
            }
        }

        [Fact]
        public void TargetBatchChangeBecomesTheOrdersBatchCount()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddRecipe();
                // The target is 10 with 2 done; the new target of 3 replaces BatchNum rather than
                // being added to it.
                AddOrder("WO1", 2, 1, batchNum: 10, finish: 2);

                new B_MainForm().UpdateTargetBatchNum("WO1", "3");

                Assert.Equal(3, Order("WO1").Rows[0]["BatchNum"]);
                // The formula detail reads the same stored value back as Batch.
                Assert.Equal(3, new B_WorkOrder().GetUpdateFormulaDetail("WO1").Tables[0].Rows[0]["Batch"]);
            }
        }

        [Fact]
        public void FinishedBatchIsStoredAndStateThreeEndsTheOrder()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddRecipe();
                AddOrder("WO1", 2, 1);
                B_WorkOrder bll = new B_WorkOrder();

                // Returns true when the order exists; the third call, on an unknown order, returns
                // false.
                Assert.True(bll.UpdateWorkOrderFinishBatch(new WorkOrderModel { WorkOrderNo = "WO1", FinishBatchNum = 5 }));
                Assert.True(bll.UpdateWorkOrderState(new WorkOrderModel { WorkOrderNo = "WO1", OrderState = 3 }));
                Assert.False(bll.UpdateWorkOrderFinishBatch(new WorkOrderModel { WorkOrderNo = "NONE", FinishBatchNum = 1 }));

                Assert.Equal(5, Order("WO1").Rows[0]["FinishBatchNum"]);
                Assert.True(new B_PackingScale().IsWorkOrderCompleted("WO1"));
                Assert.Empty(bll.GetWorkOrderDetail(new[] { "1" }).Tables[0].Rows);
            }
        }

        [Fact]
        public void ResetReturnsRunningOrdersToWaitingAndLeavesFinishedOnes()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddOrder("WO1", 2, 1);
                AddOrder("WO2", 3, 2);

                // An empty model is enough: every running order goes back to 1, while the finished
                // WO2 keeps 3.
                new B_WorkOrder().UpdateWorkOrderResetState(new WorkOrderModel());

                Assert.Equal(1, Order("WO1").Rows[0]["OrderState"]);
                Assert.Equal(3, Order("WO2").Rows[0]["OrderState"]);
            }
        }

        [Fact]
        public void OrderDetailIsBuiltFromTheRecipeAndTheTanksOfItsLine()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddRecipe();
                AddOrder("WO1", 2, 1, batchNum: 5, finish: 2);

                DataTable dt = new B_WorkOrder().GetWorkOrderDetail(new[] { "1" }).Tables[0];
                // The FormulaType 1 rows are the two scale-1 materials, M1 and M2.
                var host = dt.Select("FormulaType = '1'");

                // in weighing order, with the tank of line 1 (not of machine 2)
                Assert.Equal(new[] { "M2", "M1" }, host.Select(r => (string)r["MaterialNo"]));
                // M1 comes second because its WeighingSequenceNo is 2 against M2's 1; Sequence
                // carries that 2 as a long.
                DataRow m1 = host[1];
                Assert.Equal(2L, m1["Sequence"]);
                // Tank channel 3 shows as NO.03 and as ConduitNoSort 3. AreaNo 0, barrel 7 and
                // bucket 12 are the line-1 tank's values; the machine-2 tank would give area 1,
                // barrel 1 and bucket 21.
                Assert.Equal("NO.03", m1["ConduitNo"]);
                Assert.Equal(3, m1["ConduitNoSort"]);
                Assert.Equal(0, m1["AreaNo"]);
                Assert.Equal(7, m1["BarrelNo"]);
                Assert.Equal("12", m1["BucketNo"]);
                Assert.Equal(new[] { "Carbon", "Powder" }, new[] { m1["MaterialName"], m1["MaterialType"] });
                // SetValue is the entry's MaterialWeight, and Section is its StepNo.
                Assert.Equal(10m, m1["SetValue"]);
                Assert.Equal(1, m1["Section"]);
                // batch counters: target 5, 2 done, this run starts at batch 3
                Assert.Equal(new object[] { 5, 2, 3 }, new[] { m1["Batch"], m1["CurrentBatch"], m1["StartBatch"] });
                // the rubber-scale material has no tank
                Assert.Equal(DBNull.Value, dt.Select("FormulaType = '0'").Single()["AreaNo"]);
            }
        }

        [Fact]
        public void MixerStepsCarryTheCodesOfTheirActionAndClosingCondition()
        {
            using (TestDb.Tables(OrderTables))
            {
                AddRecipe();
                AddOrder("WO1", 2, 1);
                AddOrder("WO2", 1, 2);
                // seeded process config: action 2 投小料 (code 2), closing condition 15 时间或温度 (code 3)
                TestDb.Insert("t_MFG_FormulaProcess", new { MFormulaGUID = "G1", SN = 2, StepNo = 1, ConfigCode = "IN1", ActionID = 2, ClosingConditionID = 15, MixingTime = 30m, MixingTemp = 90m });

                // Both orders use recipe F1, yet only one row comes back, under WO1.
                DataRow step = new B_Process().GetWorkOrderMixerProcess(new[] { "WO1", "WO2" }).Tables[0].Rows.Cast<DataRow>().Single();

                // WordCode joins ActionID and ClosingConditionID as 2,15, and Temperature is
                // MixingTemp as a two-place decimal, 90.00.
                Assert.Equal(new object[] { "WO1", 2, 2, 3, "2,15", 90.00m }, new[] { step["WorkOrderNo"], step["SN"], step["Type"], step["Condition"], step["WordCode"], step["Temperature"] });
            }
        }
    }
}
