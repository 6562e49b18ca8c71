/*
 * Builds the per-material weighing detail of work orders by joining each order to its formula
 * entries, its material data and the line's tanks. It also changes an order's state or finished
 * batch count. Every state or batch change goes through Update, which stamps UpdateTime and then
 * calls B_MainForm.OnRefreshWorkOrder. The detail queries share one SQL template, and the public
 * methods supply its WHERE clause and parameters.
 */
using System.Collections.Generic;
using System.Data;
using AutoScale.Model;
using AutoScale.Model.AWS;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 工单：生产明细（由配方生成）、状态与批次
    /// </summary>
    public class B_WorkOrder
    {
        /// <summary>
        /// 工单的称量明细：工单 × 配方物料 × 料罐（按本线的秤与管道），按生产顺序、秤、段、段内顺序
        /// </summary>
        private const string DetailSql = @"SELECT w.LineNo, w.BU_Code, w.WorkOrderNo, w.FormulaCode AS FormulaNo, w.BatchNum AS Batch,
                w.FinishBatchNum AS CurrentBatch, CAST(e.ScaleNo AS CHAR) AS FormulaType, e.StepNo AS Section, 0 AS `Interval`,
                t.AreaNo, CONCAT('NO.', LPAD(t.ChannelNo, 2, '0')) AS ConduitNo, t.ChannelNo AS ConduitNoSort, t.PlcBucketNo AS BarrelNo,
                t.BucketNo, t.BucketGroup AS BucketGroupNo, e.MaterialNo, m.MaterialName, m.MaterialType,
                e.MaterialWeight AS SetValue, e.MaterialWeight AS OriginalWeight, e.Speed1 AS Speed, e.DropDiff AS `Drop`,
                CAST(0 AS DECIMAL(10,3)) AS StopValue, e.Inch, e.Tolerance AS OverproofUp, e.Tolerance AS OverproofDown,
                ROW_NUMBER() OVER (PARTITION BY w.WorkOrderNo, e.ScaleNo, e.StepNo ORDER BY e.WeighingSequenceNo, e.id) AS `Sequence`
            FROM t_MFG_WorkOrder w
            JOIN t_MFG_Formula f ON f.FormulaCode = w.FormulaCode
            JOIN t_MFG_FormulaEntry e ON e.MFormulaGUID = f.GUID
            LEFT JOIN t_BAS_Material m ON m.MaterialNo = e.MaterialNo
            LEFT JOIN t_BAS_Tanks t ON t.MachineID = w.LineNo AND t.ChannelType = e.ScaleNo AND t.MaterialNo = e.MaterialNo
            WHERE {0}
            ORDER BY w.SortID, e.ScaleNo, e.StepNo, `Sequence`";

        /// <summary>
        /// Formats the WHERE text into the {0} slot of DetailSql, so the template must hold no
        /// other braces. Each row's Sequence restarts at 1 for each order, scale and step.
        /// ConduitNo pads the channel number, so channel 3 gives NO.03. Because of the LEFT JOIN,
        /// an entry with no matching tank keeps its row, with empty tank columns.
        /// </summary>
        private static DataSet GetDetail(string where, List<object> args)
        {
            DataSet ds = SqlHelper.DataSet(string.Format(DetailSql, where), args.ToArray());
            //本次开始的批次为已完成批次的下一批
            ds.Tables[0].Columns.Add("StartBatch", typeof(int), "CurrentBatch + 1");
            return ds;
        }

        /// <summary>
        /// 各线等待及生产中工单的称量明细
        /// </summary>
        public DataSet GetWorkOrderDetail(string[] lineNos)
        {
            List<object> args = new List<object>();
            // InList adds @line0, @line1… and their values to args, and GetDetail passes them on
            // as name/value pairs. Only orders in states 1 and 2 are read.
            return GetDetail("w.OrderState IN (1, 2) AND w.LineNo IN (" + SqlHelper.InList("line", lineNos, args) + ")", args);
        }

        /// <summary>
        /// 一张工单的称量明细（料罐或配方修改后刷新）
        /// </summary>
        public DataSet GetUpdateFormulaDetail(string workOrderNo)
        {
            return GetDetail("w.WorkOrderNo = @wo", new List<object> { "@wo", workOrderNo });
        }

        private static bool Update(string set, string workOrderNo, params object[] args)
        {
            // The caller's parameter pairs come first and @wo is appended, so set may refer to any
            // names the caller passes.
            List<object> list = new List<object>(args) { "@wo", workOrderNo };
            // Returns true when at least one row matched the order number.
            bool updated = SqlHelper.Execute("UPDATE t_MFG_WorkOrder SET " + set + ", UpdateTime = NOW() WHERE WorkOrderNo = @wo", list.ToArray()) > 0;
            // The refresh call runs even when no row matched.
            B_MainForm.OnRefreshWorkOrder();
            return updated;
        }

        /// <summary>
        /// 记录工单已完成的批次，工单存在时返回 true
        /// </summary>
        public bool UpdateWorkOrderFinishBatch(WorkOrderModel workOrderModel)
        {
            return Update("FinishBatchNum = @finish", workOrderModel.WorkOrderNo, "@finish", workOrderModel.FinishBatchNum);
        }

        /// <summary>
        /// 修改工单状态（2 生产中，3 已完成…），工单存在时返回 true
        /// </summary>
        public bool UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            return Update("OrderState = @state", workOrderModel.WorkOrderNo, "@state", workOrderModel.OrderState);
        }

        /// <summary>
        /// 开机时将上次未做完（生产中）的工单恢复为等待生产
        /// </summary>
        public void UpdateWorkOrderResetState(WorkOrderModel workOrderModel)
        {
            // Affects every order in state 2 on any line, and returns nothing.
            SqlHelper.Execute("UPDATE t_MFG_WorkOrder SET OrderState = 1, UpdateTime = NOW() WHERE OrderState = 2");
            B_MainForm.OnRefreshWorkOrder();
        }

        /// <summary>
        /// 结案：工单置为已完成
        /// </summary>
        public void EndWorkOrderMS(string workOrderNo)
        {
            // No extra parameters are passed, so only @wo is bound, and the return value is
            // dropped.
            Update("OrderState = 3", workOrderNo);
        }

        /// <summary>
        /// 保存复秤记录
        /// </summary>
        public void AddWeighingRecheckRecordList(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            SqlHelper.Insert("t_MFG_WeighingRecheckRecord", listWeighingRecheckRecordModels);
        }
    }
}
