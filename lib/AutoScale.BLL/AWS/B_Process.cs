/*
 * Loads the mixing process steps of work orders and stores per-batch process records and collected
 * data. DeletePossibleProcessRemains clears everything a batch already has in both record tables,
 * so records written again for that batch are not duplicated. The Add methods then hand model
 * lists to SqlHelper.Insert, one table each.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoScale.Model;
using AutoScale.Model.AWS;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 密炼工艺：工单工艺步骤与工艺记录
    /// </summary>
    public class B_Process
    {
        /// <summary>
        /// 工单配方的密炼工艺步骤。Type 为动作的代码，Condition 为完成条件的代码，
        /// WordCode 为动作与完成条件在词库 ProcessConfigTable 组中的键。每张工单一张表，按传入的顺序
        /// </summary>
        public DataSet GetWorkOrderMixerProcess(string[] workOrderNos)
        {
            List<object> args = new List<object>();
            SqlHelper.InList("wo", workOrderNos, args);
            // Builds one SELECT per order number, joined by semicolons, with statement i using
            // @wo{i}; the values InList adds to args must follow that naming. For example, two
            // orders give SELECT … @wo0 …;SELECT … @wo1 …. CONCAT_WS skips NULLs, so ActionID 3
            // with no closing condition yields WordCode 3.
            return SqlHelper.DataSet(string.Join(";", workOrderNos.Select((wo, i) => @"SELECT w.WorkOrderNo, p.SN, p.StepNo, p.ConfigCode, a.SN AS Type, p.MixingTime,
                    p.MixingTemp AS Temperature, p.RotateSpeed AS Speed, p.Pressure, c.SN AS `Condition`,
                    p.TurningTimes AS TippingBucketTime, p.FallingTime AS DownTime, p.RisingTime AS UpTime,
                    CONCAT_WS(',', p.ActionID, p.ClosingConditionID) AS WordCode, CAST(pf.SN AS CHAR) AS DischargeScale
                FROM t_MFG_WorkOrder w
                JOIN t_MFG_Formula f ON f.FormulaCode = w.FormulaCode
                JOIN t_MFG_FormulaProcess p ON p.MFormulaGUID = f.GUID
                LEFT JOIN t_MFG_ProcessConfig a ON a.id = p.ActionID
                LEFT JOIN t_MFG_ProcessConfig c ON c.id = p.ClosingConditionID
                LEFT JOIN t_MFG_ProcessConfig pf ON pf.id = p.PlatformID
                WHERE w.WorkOrderNo = @wo" + i + @"
                ORDER BY p.SN")), args.ToArray());
        }

        /// <summary>
        /// 删除一个批次已写入的工艺记录（PLC 交握讯号还原时可能重复写入）
        /// </summary>
        public void DeletePossibleProcessRemains(string workOrderNo, int batch)
        {
            // Both deletes go in one call, and they cover the same two tables that
            // AddProcessTypeRecord and AddProcessDataCollection write.
            SqlHelper.Execute(@"DELETE FROM t_MFG_ProcessTypeRecord WHERE WorkOrderNo = @wo AND Batch = @batch;
                DELETE FROM t_MFG_ProcessDataCollection WHERE WorkOrderNo = @wo AND Batch = @batch",
                "@wo", workOrderNo, "@batch", batch);
        }

        /// <summary>
        /// 保存工艺记录。useMysql：写入 MySQL 采集库；本系统只有一个 MariaDB 库，两者相同
        /// </summary>
        public void AddProcessTypeRecord(List<ProcessTypeRecordModel> listProcessTypeRecordModels, bool useMysql = false)
        {
            // The whole list goes to t_MFG_ProcessTypeRecord in one Insert call.
            SqlHelper.Insert("t_MFG_ProcessTypeRecord", listProcessTypeRecordModels);
        }

        /// <summary>
        /// 保存工艺过程采集数据。useMysql：写入 MySQL 采集库；本系统只有一个 MariaDB 库，两者相同
        /// </summary>
        public void AddProcessDataCollection(List<ProcessDataCollectionModel> listProcessDataCollectionModels, bool useMysql = false)
        {
            SqlHelper.Insert("t_MFG_ProcessDataCollection", listProcessDataCollectionModels);
        }

        /// <summary>
        /// This and the next two TRS methods each wrap one model in an array so it can use the
        /// collection-based Insert.
        /// </summary>
        public void AddTRS_DataCollection(TRS_DataCollection trsDataCollection)
        {
            SqlHelper.Insert("t_MFG_TRS_DataCollection", new[] { trsDataCollection });
        }

        public void AddTRS_StepData(TRS_StepData trsStepData)
        {
            SqlHelper.Insert("t_MFG_TRS_StepData", new[] { trsStepData });
        }

        public void AddTRS_Parameter(TRS_Parameter trsParameter)
        {
            SqlHelper.Insert("t_MFG_TRS_Parameter", new[] { trsParameter });
        }
    }
}
