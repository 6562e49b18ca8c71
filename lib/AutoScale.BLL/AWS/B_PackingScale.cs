/*
 * Feeds the packing scale and MES: it records each pack and returns its label data, chooses which
 * work order to pack against, flags packs as uploaded, and publishes mixer schedule and working
 * state. The three GetPackingWorkOrder methods append different WHERE clauses to the shared
 * PackingWorkOrderSql: a named order, the first started order after a given one, or the first
 * order in production.
 */
using System.Data;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 包装秤：包装记录与包装工单
    /// </summary>
    public class B_PackingScale
    {
        /// <summary>
        /// 包装工单：批次为密炼机已完成批次，计划量为目标批次 × 配方总重，完成量为已包装重量
        /// </summary>
        private const string PackingWorkOrderSql = @"SELECT w.WorkOrderNo, w.FormulaCode, w.FinishBatchNum AS BatchNo, w.BatchNum AS TargetBatchNum,
                w.BatchNum * f.MaterialTotalWeight AS PlanWT,
                (SELECT IFNULL(SUM(p.PackingWeight), 0) FROM t_MFG_PackingList p WHERE p.WorkOrderNo = w.WorkOrderNo) AS AchieveWT
            FROM t_MFG_WorkOrder w LEFT JOIN t_MFG_Formula f ON f.FormulaCode = w.FormulaCode ";

        /// <summary>
        /// 记录一包（包号为该工单的下一个，条码为工单号加三位包号），返回标签与 PLC 所需的内容
        /// </summary>
        public DataTable AddPackingList(string workOrderNo, decimal packingWeight)
        {
            // The pack number is the existing count plus 1; with 4 packs for WO123, the new row
            // gets PackingNo 5 and Barcode WO123005. The second statement finds that row through
            // LAST_INSERT_ID(), which relies on both statements running on the same connection.
            return SqlHelper.Table(@"INSERT INTO t_MFG_PackingList (WorkOrderNo, PackingNo, PackingWeight, Barcode)
                    SELECT @wo, COUNT(*) + 1, @weight, CONCAT(@wo, LPAD(COUNT(*) + 1, 3, '0')) FROM t_MFG_PackingList WHERE WorkOrderNo = @wo;
                SELECT w.FinishBatchNum AS Batch, w.BatchNum AS TargetBatchNum, w.FormulaCode, f.FormulaName,
                    w.BatchNum * f.MaterialTotalWeight AS PlanWT,
                    (SELECT SUM(a.PackingWeight) FROM t_MFG_PackingList a WHERE a.WorkOrderNo = w.WorkOrderNo) AS AchieveWT,
                    p.Barcode, p.PackingNo, f.MaterialTotalWeight, p.PackingWeight
                FROM t_MFG_PackingList p JOIN t_MFG_WorkOrder w ON w.WorkOrderNo = p.WorkOrderNo
                LEFT JOIN t_MFG_Formula f ON f.FormulaCode = w.FormulaCode
                WHERE p.ID = LAST_INSERT_ID()", "@wo", workOrderNo, "@weight", packingWeight);
        }

        /// <summary>
        /// 将未上传的包装记录交给 MES（标记为已上传）
        /// </summary>
        public void UploadPackingList()
        {
            // Sets the flag on every pending row of every order; the method itself sends nothing.
            SqlHelper.Execute("UPDATE t_MFG_PackingList SET Uploaded = 1 WHERE Uploaded = 0");
        }

        /// <summary>
        /// 指定的包装工单
        /// </summary>
        public DataTable GetPackingWorkOrder1(string workOrderNo)
        {
            // Returns an empty table when the work order number does not exist.
            return SqlHelper.Table(PackingWorkOrderSql + "WHERE w.WorkOrderNo = @wo", "@wo", workOrderNo);
        }

        /// <summary>
        /// 工单完工后接着包装的工单：生产顺序在其后、已开始生产的第一张
        /// </summary>
        public DataTable GetPackingWorkOrder2(string workOrderNo)
        {
            // OrderState > 1 admits both states 2 and 3. If the given order does not exist, the
            // subquery yields NULL and no row matches.
            return SqlHelper.Table(PackingWorkOrderSql + @"WHERE w.OrderState > 1
                AND w.SortID > (SELECT c.SortID FROM t_MFG_WorkOrder c WHERE c.WorkOrderNo = @wo) ORDER BY w.SortID LIMIT 1", "@wo", workOrderNo);
        }

        /// <summary>
        /// 正在生产的工单
        /// </summary>
        public DataTable GetPackingWorkOrder3()
        {
            // When several orders have state 2, the lowest SortID wins.
            return SqlHelper.Table(PackingWorkOrderSql + "WHERE w.OrderState = 2 ORDER BY w.SortID LIMIT 1");
        }

        /// <summary>
        /// 密炼机排程：最近完成的、正在生产的与下一张等待的工单
        /// </summary>
        public DataTable GetMixerWorkOrderSchedule()
        {
            const string select = @"SELECT w.WorkOrderNo, w.FormulaCode, w.FinishBatchNum, w.BatchNum AS TargetBatchNum, f.MaterialTotalWeight, w.OrderState
                FROM t_MFG_WorkOrder w LEFT JOIN t_MFG_Formula f ON f.FormulaCode = w.FormulaCode WHERE w.OrderState = ";
            // Each branch is in parentheses so its own ORDER BY and LIMIT apply. The result has at
            // most three rows, in state order 3, 2, 1, and a missing state leaves fewer rows, so
            // only the OrderState column identifies which row is which.
            return SqlHelper.Table("(" + select + "3 ORDER BY w.UpdateTime DESC LIMIT 1) UNION ALL (" + select + "2 ORDER BY w.SortID LIMIT 1) UNION ALL ("
                + select + "1 ORDER BY w.SortID LIMIT 1)");
        }

        /// <summary>
        /// 工单在上辅机是否已生产完成
        /// </summary>
        public bool IsWorkOrderCompleted(string workOrderNo)
        {
            // A work order number that does not exist also gives false.
            return System.Convert.ToInt32(SqlHelper.Scalar("SELECT COUNT(*) FROM t_MFG_WorkOrder WHERE WorkOrderNo = @wo AND OrderState = 3",
                "@wo", workOrderNo)) > 0;
        }

        /// <summary>
        /// 交给 MES 的图控画面生产资料（每张工单一行）
        /// </summary>
        public void UpdateWorkingStateForMES(string workOrderNo, string productNo, string batches, string plan, string achieve)
        {
            // REPLACE INTO overwrites any existing row that has the same primary or unique key
            // instead of failing. All values arrive as strings.
            SqlHelper.Execute(@"REPLACE INTO t_MFG_WorkingStateForMES (WorkOrderNo, ProductNo, Batches, PlanWT, AchieveWT)
                VALUES (@wo, @product, @batches, @plan, @achieve)",
                "@wo", workOrderNo, "@product", productNo, "@batches", batches, "@plan", plan, "@achieve", achieve);
        }
    }
}
