/*
 * Maintains formulas, their material entries and their ordered process steps directly through SQL.
 * Every change to entries (add, save, delete, blowdown, copy, import) ends in RefreshFormula,
 * which removes feed steps whose step and platform no longer have an entry, inserts feed steps for
 * new pairs, renumbers all steps 1, 2, 3… and recomputes the total weight. Manual step edits go
 * through InsertProcess, DeleteFormulaProcess and SortingFormulaProcess, which shift SN values
 * themselves, and CheckFormulaProcess validates the finished sequence.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AutoScale.Model.AWS;
using Common;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 配方维护：配方表头、配方物料（项次）与密炼工艺步骤。
    /// 物料的每个（秤，排料段序）在工艺中有一个入料步骤：胶料秤（ScaleNo 0）为 IN0，其余秤为 IN1（浮动入料为 IN2），
    /// PlatformID 为该秤的平台，StepNo 为排料段序；入料步骤随物料的新增、删除与排料设置增删
    /// </summary>
    public class B_Formula
    {
        /// <summary>
        /// 排胶动作的代码（机台在该动作结束批次）
        /// </summary>
        private const int DischargeActionSN = 10;

        /// <summary>
        /// 胶料秤平台的代码（主秤、副秤、液体秤的平台代码即秤号 1、2、3）
        /// </summary>
        private const int RubberPlatformSN = 4;

        /// <summary>
        /// Inlined into IN clauses so every query treats IN0, IN1 and IN2 alike as feed steps.
        /// </summary>
        private const string FeedCodes = "('IN0','IN1','IN2')";

        public DataTable GetFormula()
        {
            return SqlHelper.Table(@"SELECT GUID, FormulaCode, FormulaName, ReviewState, FormulaVersion, MaterialTotalWeight, MachineCode,
                CreateTime, UpdateTime, ReviewTime FROM t_MFG_Formula ORDER BY FormulaCode");
        }

        /// <summary>
        /// 工艺配置（动作、完成条件、平台）
        /// </summary>
        public DataTable GetProcessConfig()
        {
            return SqlHelper.Table("SELECT id, ConfigName, ConfigGroup, ConfigCode, SN FROM t_MFG_ProcessConfig ORDER BY SN, id");
        }

        /// <summary>
        /// 物料清单（新增项次时选择）
        /// </summary>
        public DataTable GetMaterial()
        {
            return SqlHelper.Table("SELECT MaterialNo, MaterialName FROM t_BAS_Material ORDER BY MaterialNo");
        }

        /// <summary>
        /// 配方的物料项次；StepNo 以文字返回，与排料段序下拉清单（词库 BlowdownStep 的 WordCode）的值相同
        /// </summary>
        public DataTable GetFormulaEntryParam(FormulaEntryModel formulaEntryModel)
        {
            return SqlHelper.Table(@"SELECT id, MFormulaGUID, MaterialNo, PartName, ScaleNo, MaterialWeight, CAST(StepNo AS CHAR) AS StepNo,
                Speed1, DropDiff, Tolerance, Inch, WeighingSequenceNo, UpdateTime, CreateTime
                FROM t_MFG_FormulaEntry e WHERE MFormulaGUID = @guid ORDER BY e.ScaleNo, e.StepNo, e.WeighingSequenceNo, e.id",
                "@guid", formulaEntryModel.MFormulaGUID);
        }

        /// <summary>
        /// 配方的工艺步骤，按步序
        /// </summary>
        public DataTable GetProcessEntry(string formulaGuid)
        {
            return SqlHelper.Table(@"SELECT id, MFormulaGUID, SN, StepNo, ConfigCode, ActionID, MixingTime, MixingTemp, RotateSpeed, Pressure,
                PlatformID, ClosingConditionID, TurningTimes, RisingTime, FallingTime
                FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @guid ORDER BY SN", "@guid", formulaGuid);
        }

        /// <summary>
        /// 新增配方（GUID 在此产生）；配方编号已存在时不新增，返回 false
        /// </summary>
        public bool AddFormula(FormulaModel formulaModel)
        {
            // On false the model's GUID is left unchanged, so callers must stop there, as
            // CopyFormula and ImportFormula do.
            if (Convert.ToInt32(SqlHelper.Scalar("SELECT COUNT(*) FROM t_MFG_Formula WHERE FormulaCode = @code", "@code", formulaModel.FormulaCode)) > 0)
                return false;
            // The new GUID is stored on the model so callers can add entries and steps under it
            // right after.
            formulaModel.GUID = Guid.NewGuid().ToString();
            SqlHelper.Execute(@"INSERT INTO t_MFG_Formula (GUID, FormulaCode, FormulaName, FormulaVersion, MachineCode, UpdateTime)
                VALUES (@guid, @code, @name, @version, @machine, NOW())", "@guid", formulaModel.GUID, "@code", formulaModel.FormulaCode,
                "@name", formulaModel.FormulaName, "@version", formulaModel.FormulaVersion, "@machine", formulaModel.MachineCode);
            return true;
        }

        /// <summary>
        /// 以 source 的物料与工艺新增配方 formulaModel（未审核）；配方编号已存在时返回 false
        /// </summary>
        public bool CopyFormula(FormulaModel source, FormulaModel formulaModel)
        {
            if (!AddFormula(formulaModel))
                return false;
            // Entries and steps are copied under the new GUID; ReviewState and ReviewTime are not
            // in the column lists, so the copy takes the table defaults.
            SqlHelper.Execute(@"INSERT INTO t_MFG_FormulaEntry (MFormulaGUID, MaterialNo, PartName, ScaleNo, MaterialWeight, StepNo, Speed1, DropDiff,
                    Tolerance, Inch, WeighingSequenceNo, UpdateTime)
                SELECT @guid, MaterialNo, PartName, ScaleNo, MaterialWeight, StepNo, Speed1, DropDiff, Tolerance, Inch, WeighingSequenceNo, NOW()
                FROM t_MFG_FormulaEntry WHERE MFormulaGUID = @source ORDER BY id;
                INSERT INTO t_MFG_FormulaProcess (MFormulaGUID, SN, StepNo, ConfigCode, ActionID, ClosingConditionID, PlatformID, MixingTime,
                    MixingTemp, RotateSpeed, Pressure, TurningTimes, RisingTime, FallingTime)
                SELECT @guid, SN, StepNo, ConfigCode, ActionID, ClosingConditionID, PlatformID, MixingTime, MixingTemp, RotateSpeed, Pressure,
                    TurningTimes, RisingTime, FallingTime
                FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @source ORDER BY SN", "@guid", formulaModel.GUID, "@source", source.GUID);
            // Since feed steps were copied together with their entries, the refresh normally only
            // renumbers steps and sets the total weight.
            RefreshFormula(formulaModel.GUID);
            return true;
        }

        /// <summary>
        /// 配方未被工单使用（无生产资料）时可删除
        /// </summary>
        public bool CanBeDeleteFormula(FormulaModel formulaModel)
        {
            return Convert.ToInt32(SqlHelper.Scalar("SELECT COUNT(*) FROM t_MFG_WorkOrder WHERE FormulaCode = @code",
                "@code", formulaModel.FormulaCode)) == 0;
        }

        public void DeleteFormula(FormulaModel formulaModel)
        {
            // Child rows are deleted before the header row, all for the same GUID.
            SqlHelper.Execute(@"DELETE FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @guid; DELETE FROM t_MFG_FormulaEntry WHERE MFormulaGUID = @guid;
                DELETE FROM t_MFG_Formula WHERE GUID = @guid", "@guid", formulaModel.GUID);
        }

        /// <summary>
        /// 导入配方：每行一个物料（FormulaCode、FormulaName、MaterialNo、ScaleNo、MaterialWeight、StepNo），
        /// 同一配方编号的行为一个配方；已存在的配方编号不导入。返回导入的配方数
        /// </summary>
        public int ImportFormula(DataTable dt)
        {
            int count = 0;
            // Rows are grouped by trimmed code, e.g. rows for A, A and B where B already exists
            // import one formula with two entries and return 1; a blank code is skipped.
            foreach (IGrouping<string, DataRow> rows in dt.Rows.Cast<DataRow>().GroupBy(r => r["FormulaCode"].ToString().Trim()))
            {
                FormulaModel formulaModel = new FormulaModel
                {
                    FormulaCode = rows.Key,
                    FormulaName = rows.First()["FormulaName"].ToString().Trim(),
                    MachineCode = Mtd.MachineID
                };
                if (rows.Key.Length == 0 || !AddFormula(formulaModel))
                    continue;
                foreach (DataRow row in rows)
                {
                    // AddFormulaEntry skips a repeated material on the same scale and step without
                    // error; a value that does not parse throws and leaves the earlier rows and
                    // formulas already written.
                    AddFormulaEntry(formulaModel.GUID, row["MaterialNo"].ToString().Trim(), int.Parse(row["ScaleNo"].ToString()),
                        decimal.Parse(row["MaterialWeight"].ToString()), int.Parse(row["StepNo"].ToString()));
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// 检查配方工艺：0 正确；1 最后一步不是排胶；2 粉料秤的入料步骤使用了浮动入料（IN2）
        /// </summary>
        public int CheckFormulaProcess(FormulaModel formulaModel)
        {
            DataTable dt = SqlHelper.Table(@"SELECT p.ConfigCode, a.SN AS ActionSN, pf.SN AS PlatformSN FROM t_MFG_FormulaProcess p
                LEFT JOIN t_MFG_ProcessConfig a ON a.id = p.ActionID LEFT JOIN t_MFG_ProcessConfig pf ON pf.id = p.PlatformID
                WHERE p.MFormulaGUID = @guid ORDER BY p.SN", "@guid", formulaModel.GUID);
            // The last row by SN must be the discharge action; an empty process, or a last step
            // with no action (the LEFT JOIN gives an empty value), returns 1 before the feed check
            // runs.
            if (dt.Rows.Count == 0 || dt.Rows[dt.Rows.Count - 1]["ActionSN"].ToString() != DischargeActionSN.ToString())
                return 1;
            foreach (DataRow row in dt.Rows)
            {
                if (row["ConfigCode"].ToString() == "IN2" && !IsLiquidPlatform(Convert.ToInt32(row["PlatformSN"])))
                    return 2;
            }
            return 0;
        }

        /// <summary>
        /// 平台的秤是否为液体秤（可浮动入料）：1 主秤，2 副秤，3 两者，5~7 同 1~3，胶料秤可以
        /// </summary>
        private static bool IsLiquidPlatform(int platformSN)
        {
            // Codes 5–8 fold onto 1–4, e.g. 6 becomes 2 and passes only when the assistant scale
            // type is "L"; 3 needs both scales to be "L", and 4 or 8 always passes.
            int sn = platformSN > 4 ? platformSN - 4 : platformSN;
            bool master = Mtd.MasterScaleType == "L", assistant = Mtd.AssistantScaleType == "L";
            return sn == RubberPlatformSN || (sn == 1 && master) || (sn == 2 && assistant) || (sn == 3 && master && assistant);
        }

        /// <summary>
        /// 审核配方
        /// </summary>
        public void VerifyFormula(FormulaModel formulaModel)
        {
            SqlHelper.Execute("UPDATE t_MFG_Formula SET ReviewState = 1, ReviewTime = NOW() WHERE GUID = @guid", "@guid", formulaModel.GUID);
        }

        /// <summary>
        /// 新增物料项次，下料参数取该秤的默认参数（t_BAS_MachineParameter），排在同秤同段的最后；
        /// 同一物料在同一秤已用该排料段序时不新增，返回 false
        /// </summary>
        public bool AddFormulaEntry(string formulaGuid, string materialNo, int scaleNo, decimal materialWeight, int stepNo)
        {
            // Shared tail of both count queries, limited to one formula, scale and step.
            const string where = " FROM t_MFG_FormulaEntry WHERE MFormulaGUID = @guid AND ScaleNo = @scale AND StepNo = @step";
            // @sequence is the current count for that scale and step plus one, e.g. two entries
            // there already give 3, so the new entry goes last; it is computed before the
            // duplicate check.
            object[] args = { "@guid", formulaGuid, "@material", materialNo, "@scale", scaleNo, "@step", stepNo, "@weight", materialWeight,
                "@sequence", SqlHelper.Scalar("SELECT COUNT(*) + 1" + where, "@guid", formulaGuid, "@scale", scaleNo, "@step", stepNo) };
            if (Convert.ToInt32(SqlHelper.Scalar("SELECT COUNT(*)" + where + " AND MaterialNo = @material", args)) > 0)
                return false;
            // The part name and feeding defaults come from subqueries; when no parameter row
            // exists for the scale they are NULL.
            SqlHelper.Execute(@"INSERT INTO t_MFG_FormulaEntry (MFormulaGUID, MaterialNo, PartName, ScaleNo, MaterialWeight, StepNo, Speed1, DropDiff,
                    Tolerance, Inch, WeighingSequenceNo, UpdateTime)
                VALUES (@guid, @material, (SELECT MaterialName FROM t_BAS_Material WHERE MaterialNo = @material), @scale, @weight, @step,
                    (SELECT Speed1 FROM t_BAS_MachineParameter WHERE ScaleNo = @scale LIMIT 1),
                    (SELECT DropDiff FROM t_BAS_MachineParameter WHERE ScaleNo = @scale LIMIT 1),
                    (SELECT Tolerance FROM t_BAS_MachineParameter WHERE ScaleNo = @scale LIMIT 1),
                    (SELECT Inch FROM t_BAS_MachineParameter WHERE ScaleNo = @scale LIMIT 1),
                    @sequence, NOW())", args);
            // Adds a feed step if this scale and step pair is new.
            RefreshFormula(formulaGuid);
            return true;
        }

        /// <summary>
        /// 保存表格中修改的物料项次（重量、下料参数、称量顺序）
        /// </summary>
        public void SaveFormulaEntry(DataTable dt, DataGridView dgv, string formulaGuid)
        {
            // Only rows whose RowState is Modified are written; added or deleted rows are ignored.
            foreach (DataRow row in EndEdit(dt, dgv))
            {
                SqlHelper.Execute(@"UPDATE t_MFG_FormulaEntry SET MaterialWeight = @weight, Speed1 = @speed1, DropDiff = @drop, Tolerance = @tolerance,
                    Inch = @inch, WeighingSequenceNo = @sequence, UpdateTime = NOW() WHERE id = @id", "@weight", row["MaterialWeight"],
                    "@speed1", row["Speed1"], "@drop", row["DropDiff"], "@tolerance", row["Tolerance"], "@inch", row["Inch"],
                    "@sequence", row["WeighingSequenceNo"], "@id", row["id"]);
            }
            RefreshFormula(formulaGuid);
        }

        /// <summary>
        /// 结束表格与表中未完成的编辑，返回修改过的行
        /// </summary>
        private static DataRow[] EndEdit(DataTable dt, DataGridView dgv)
        {
            // The grid commits its pending cell into the bound row, then each row's own edit is
            // closed so RowState shows the change.
            dgv.EndEdit();
            foreach (DataRow row in dt.Rows) row.EndEdit();
            return dt.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Modified).ToArray();
        }

        public void DelFormulaEntry(FormulaEntryModel formulaEntryModel)
        {
            SqlHelper.Execute("DELETE FROM t_MFG_FormulaEntry WHERE id = @id", "@id", formulaEntryModel.id);
            // Deleting the last entry of its scale and step removes that feed step.
            RefreshFormula(formulaEntryModel.MFormulaGUID);
        }

        /// <summary>
        /// 排料设置：保存各物料项次的排料段序（StepNo），入料步骤随之调整
        /// </summary>
        public void SaveFormulaBlowdown(DataTable dt, string formulaGuid)
        {
            // Every row is written, changed or not; the refresh then drops feed steps left empty
            // and inserts ones for new steps.
            foreach (DataRow row in dt.Rows)
            {
                SqlHelper.Execute("UPDATE t_MFG_FormulaEntry SET StepNo = @step, UpdateTime = NOW() WHERE id = @id", "@step", row["StepNo"], "@id", row["id"]);
            }
            RefreshFormula(formulaGuid);
        }

        /// <summary>
        /// 使入料步骤与物料的（秤，排料段序）一致：删除已无物料的入料步骤，为新的（秤，段）加入入料步骤
        /// （排在排料段序不大于它的入料步骤之后），步序重排为 1、2、3…；并重算原料总重
        /// </summary>
        private static void RefreshFormula(string formulaGuid)
        {
            // Links an entry to its platform config row: group C with SN equal to the scale
            // number, or 4 for the rubber scale 0, e.g. an entry on scale 0, step 2 maps to the SN
            // 4 platform.
            string platform = "c.ConfigGroup = 'C' AND c.SN = IF(e.ScaleNo = 0, " + RubberPlatformSN + ", e.ScaleNo)";
            // A feed step is kept while any entry has its StepNo and PlatformID; the code is not
            // compared, so a step switched to IN2 survives.
            SqlHelper.Execute(@"DELETE p FROM t_MFG_FormulaProcess p WHERE p.MFormulaGUID = @guid AND p.ConfigCode IN " + FeedCodes + @"
                AND NOT EXISTS (SELECT 1 FROM t_MFG_FormulaEntry e JOIN t_MFG_ProcessConfig c ON " + platform + @"
                    WHERE e.MFormulaGUID = @guid AND e.StepNo = p.StepNo AND c.id = p.PlatformID)", "@guid", formulaGuid);
            // Missing step and platform pairs get IN0 for the rubber scale and IN1 otherwise, with
            // the lowest-SN group A action of that code; the existence check ignores the code too,
            // so an IN2 step is not duplicated.
            DataTable feeds = SqlHelper.Table(@"SELECT DISTINCT e.StepNo, c.id AS PlatformID, IF(e.ScaleNo = 0, 'IN0', 'IN1') AS ConfigCode,
                    (SELECT a.id FROM t_MFG_ProcessConfig a WHERE a.ConfigGroup = 'A' AND a.ConfigCode = IF(e.ScaleNo = 0, 'IN0', 'IN1')
                        ORDER BY a.SN LIMIT 1) AS ActionID
                FROM t_MFG_FormulaEntry e JOIN t_MFG_ProcessConfig c ON " + platform + @"
                WHERE e.MFormulaGUID = @guid AND NOT EXISTS (SELECT 1 FROM t_MFG_FormulaProcess p WHERE p.MFormulaGUID = @guid
                    AND p.ConfigCode IN " + FeedCodes + @" AND p.StepNo = e.StepNo AND p.PlatformID = c.id)
                ORDER BY e.StepNo, e.ScaleNo", "@guid", formulaGuid);
            // Rows come in StepNo, ScaleNo order, so each insert sees the ones before it.
            foreach (DataRow row in feeds.Rows)
            {
                // The new step goes right after the last feed step whose StepNo is not greater, or
                // at SN 1 when none exists; e.g. feed steps at SN 1 (step 1) and SN 4 (step 2) put
                // a new step-2 feed at SN 5, and InsertProcess moves the old SN 5 onward down one.
                object sn = SqlHelper.Scalar("SELECT COALESCE(MAX(SN), 0) + 1 FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @guid AND ConfigCode IN "
                    + FeedCodes + " AND StepNo <= @step", "@guid", formulaGuid, "@step", row["StepNo"]);
                InsertProcess(formulaGuid, Convert.ToInt32(sn), row["ConfigCode"], row["StepNo"], row["ActionID"], row["PlatformID"], null);
            }
            // ROW_NUMBER over (SN, id) closes gaps left by deletions, giving 1, 2, 3…; the total
            // weight is 0 when no entries remain.
            SqlHelper.Execute(@"UPDATE t_MFG_FormulaProcess p JOIN (SELECT id, ROW_NUMBER() OVER (ORDER BY SN, id) AS n FROM t_MFG_FormulaProcess
                    WHERE MFormulaGUID = @guid) r ON r.id = p.id SET p.SN = r.n;
                UPDATE t_MFG_Formula SET MaterialTotalWeight = (SELECT COALESCE(SUM(MaterialWeight), 0) FROM t_MFG_FormulaEntry WHERE MFormulaGUID = @guid),
                    UpdateTime = NOW() WHERE GUID = @guid", "@guid", formulaGuid);
        }

        /// <summary>
        /// 在步序 sn 插入工艺步骤，其后的步骤后移
        /// </summary>
        private static void InsertProcess(string formulaGuid, int sn, object configCode, object stepNo, object actionId, object platformId, object closingConditionId)
        {
            // The shift runs before the insert so the new row is not moved itself.
            SqlHelper.Execute(@"UPDATE t_MFG_FormulaProcess SET SN = SN + 1 WHERE MFormulaGUID = @guid AND SN >= @sn;
                INSERT INTO t_MFG_FormulaProcess (MFormulaGUID, SN, StepNo, ConfigCode, ActionID, PlatformID, ClosingConditionID)
                VALUES (@guid, @sn, @step, @code, @action, @platform, @closing)", "@guid", formulaGuid, "@sn", sn, "@step", stepNo,
                "@code", configCode, "@action", actionId, "@platform", platformId, "@closing", closingConditionId);
        }

        /// <summary>
        /// 在步序 sn 之后（sn 为空时在最后）加入工艺步骤，返回新步骤的步序
        /// </summary>
        public string AddFormulaProcess(string formulaGuid, string sn, int actionId, int closingConditionId)
        {
            // An empty sn appends at MAX+1 (1 for an empty formula); otherwise the step goes after
            // sn, e.g. sn "3" gives 4 and the old 4 onward move up one.
            int newSN = string.IsNullOrEmpty(sn)
                ? Convert.ToInt32(SqlHelper.Scalar("SELECT COALESCE(MAX(SN), 0) + 1 FROM t_MFG_FormulaProcess WHERE MFormulaGUID = @guid", "@guid", formulaGuid))
                : int.Parse(sn) + 1;
            // ConfigCode, StepNo and PlatformID are NULL, so RefreshFormula never treats the new
            // step as a feed step.
            InsertProcess(formulaGuid, newSN, null, null, actionId, null, closingConditionId);
            return newSN.ToString();
        }

        /// <summary>
        /// 保存表格中修改的工艺参数与完成条件
        /// </summary>
        public void SaveFormulaProcess(DataTable dt, DataGridView dgv)
        {
            // Only modified rows are written; SN, action and platform are not among the saved
            // columns.
            foreach (DataRow row in EndEdit(dt, dgv))
            {
                SqlHelper.Execute(@"UPDATE t_MFG_FormulaProcess SET MixingTime = @time, MixingTemp = @temp, RotateSpeed = @speed, Pressure = @pressure,
                    ClosingConditionID = @closing, TurningTimes = @turning, RisingTime = @rising, FallingTime = @falling WHERE id = @id",
                    "@time", row["MixingTime"], "@temp", row["MixingTemp"], "@speed", row["RotateSpeed"], "@pressure", row["Pressure"],
                    "@closing", row["ClosingConditionID"], "@turning", row["TurningTimes"], "@rising", row["RisingTime"], "@falling", row["FallingTime"],
                    "@id", row["id"]);
            }
        }

        /// <summary>
        /// 删除工艺步骤，其后的步骤前移
        /// </summary>
        public void DeleteFormulaProcess(string id, string sn, string formulaGuid)
        {
            // sn must be the deleted row's own SN, otherwise the shift leaves a gap or a
            // duplicate. A deleted feed step is inserted again by the next RefreshFormula while
            // its entries remain.
            SqlHelper.Execute(@"DELETE FROM t_MFG_FormulaProcess WHERE id = @id;
                UPDATE t_MFG_FormulaProcess SET SN = SN - 1 WHERE MFormulaGUID = @guid AND SN > @sn", "@id", id, "@sn", sn, "@guid", formulaGuid);
        }

        /// <summary>
        /// 两个工艺步骤互换步序
        /// </summary>
        public void SortingFormulaProcess(int id, int sn, int id1, int sn1)
        {
            // Each id receives the other's SN, so callers pass each row's current value.
            SqlHelper.Execute("UPDATE t_MFG_FormulaProcess SET SN = @sn1 WHERE id = @id; UPDATE t_MFG_FormulaProcess SET SN = @sn WHERE id = @id1",
                "@id", id, "@sn", sn, "@id1", id1, "@sn1", sn1);
        }

        /// <summary>
        /// 入料步骤改为 IN1（一般入料）或 IN2（浮动入料）
        /// </summary>
        public void SwitchFeedType(string processEntryId, string configCode)
        {
            // Only the code changes; RefreshFormula matches feed steps by StepNo and PlatformID,
            // so the switched step is kept.
            SqlHelper.Execute("UPDATE t_MFG_FormulaProcess SET ConfigCode = @code WHERE id = @id", "@code", configCode, "@id", processEntryId);
        }

        private static int GetConfigSN(object id)
        {
            object sn = SqlHelper.Scalar("SELECT SN FROM t_MFG_ProcessConfig WHERE id = @id", "@id", id);
            // No matching row and a NULL SN both give 0.
            return sn == null || sn == DBNull.Value ? 0 : Convert.ToInt32(sn);
        }

        /// <summary>
        /// 动作或完成条件的代码（SN），未设定时为 0
        /// </summary>
        public int GetProcessConfigSnByID(string id)
        {
            return GetConfigSN(id);
        }

        /// <summary>
        /// 平台的代码（SN）：1 主秤，2 副秤，3 液体秤，4 胶料秤
        /// </summary>
        public int GetPlatformConfigSN(int platformId)
        {
            return GetConfigSN(platformId);
        }
    }
}
