/*
 * Builds report tables: tank stock for this machine, material consumption pivoted by period, and
 * filtered weighing records. Consumption is summed in SQL per period and material, then pivoted in
 * memory into one row per period and one column per material.
 */
using System;
using System.Data;
using System.Linq;
using Common;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 报表：物料库存、物料消耗统计、称量记录
    /// </summary>
    public class B_Reports
    {
        /// <summary>
        /// 本机各料罐的物料库存：Weight 为料罐存量，Feedin 为料罐是否启用进料
        /// </summary>
        public DataTable GetMaterialStoring()
        {
            return SqlHelper.Table(@"SELECT t.MaterialNo, m.MaterialName, t.BucketNo, t.MaterialQty AS Weight, t.IsEnabled AS Feedin
                FROM t_BAS_Tanks t LEFT JOIN t_BAS_Material m ON m.MaterialNo = t.MaterialNo
                WHERE t.MachineID = @machine ORDER BY t.ChannelType, t.ChannelNo", "@machine", Mtd.MachineID);
        }

        /// <summary>
        /// 物料消耗统计：称量记录的称量值按年（type 0）、月（1）或日（2）汇总；
        /// 每个期间一行（ConsumptionTime），每种物料一列，Total 为该期间的合计
        /// </summary>
        public DataTable GetMainMaterialRecord(DateTime from, DateTime to, int type, string materialNo)
        {
            // The type value indexes this array, so anything outside 0 to 2 throws
            // IndexOutOfRangeException.
            string[] formats = { "%Y", "%Y-%m", "%Y-%m-%d" };
            // BETWEEN includes both ends, and an empty material filter matches every material. A
            // null materialNo throws at Trim.
            DataTable records = SqlHelper.Table(@"SELECT DATE_FORMAT(WeighTime, @format) AS ConsumptionTime, MaterialNo, SUM(WeighingValue) AS Weight
                FROM t_MFG_WeighingRecord WHERE WeighTime BETWEEN @from AND @to AND MaterialNo LIKE CONCAT('%', @material, '%')
                GROUP BY ConsumptionTime, MaterialNo ORDER BY ConsumptionTime, MaterialNo",
                "@format", formats[type], "@from", from, "@to", to, "@material", materialNo.Trim());

            DataTable dt = new DataTable();
            dt.Columns.Add("ConsumptionTime");
            // Material columns are added in sorted order, and each appears once even when it
            // occurs in several periods.
            foreach (string material in records.Rows.Cast<DataRow>().Select(r => r["MaterialNo"].ToString()).Distinct().OrderBy(m => m))
                dt.Columns.Add(material, typeof(decimal));
            dt.Columns.Add("Total", typeof(decimal));
            // GroupBy keeps the order in which periods first appear, so rows stay in the SQL sort
            // by period.
            foreach (IGrouping<string, DataRow> period in records.Rows.Cast<DataRow>().GroupBy(r => r["ConsumptionTime"].ToString()))
            {
                DataRow dr = dt.NewRow();
                // Starting at index 1 skips ConsumptionTime; zero-filling means a material with no
                // record in the period shows 0 rather than DBNull.
                for (int i = 1; i < dt.Columns.Count; i++) dr[i] = 0m;
                dr["ConsumptionTime"] = period.Key;
                foreach (DataRow record in period) dr[record["MaterialNo"].ToString()] = record["Weight"];
                // A period with A at 10 and B at 5 gets a Total of 15.
                dr["Total"] = period.Sum(r => Convert.ToDecimal(r["Weight"]));
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 称量记录：工单号、配方编号为空时不限（否则包含该文字），时间为空时不限；notShowRubber 时不含胶料秤（ScaleNo 0）的记录
        /// </summary>
        public DataTable GetWeighingRecord(string workOrderNo, DateTime? from, DateTime? to, string formulaCode, bool notShowRubber)
        {
            // An empty work order or formula text matches everything, and a null bound skips that
            // time limit. The formula comes from the work order, falling back to the record's
            // FormulaNo. ScaleNo is compared as the text 0.
            return SqlHelper.Table(@"SELECT r.WeighTime, r.WorkOrderNo, w.LineNo AS LineID, COALESCE(w.FormulaCode, r.FormulaNo) AS FormulaCode, r.Batch,
                    r.ScaleNo, r.StepNo, r.MaterialNo, m.MaterialName, r.WeighingValue, r.Barcode
                FROM t_MFG_WeighingRecord r
                LEFT JOIN t_MFG_WorkOrder w ON w.WorkOrderNo = r.WorkOrderNo
                LEFT JOIN t_BAS_Material m ON m.MaterialNo = r.MaterialNo
                WHERE r.WorkOrderNo LIKE CONCAT('%', @wo, '%') AND COALESCE(w.FormulaCode, r.FormulaNo, '') LIKE CONCAT('%', @formula, '%')
                    AND (@from IS NULL OR r.WeighTime >= @from) AND (@to IS NULL OR r.WeighTime <= @to)
                    AND NOT (@notShowRubber AND COALESCE(r.ScaleNo, '') = '0')
                ORDER BY r.WeighTime, r.ID", "@wo", workOrderNo, "@formula", formulaCode, "@from", from, "@to", to, "@notShowRubber", notShowRubber);
        }
    }
}
