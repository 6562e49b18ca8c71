/*
 * Reads and saves the per-scale default feeding parameters and deletes selected groups of tables.
 * ClearDatabase and ClearRemoteDatabase pass a list of group keys to Clear, which looks up each
 * key's DELETE text in its dictionary and runs it with @m set to the machine id. Both go through
 * the same SqlHelper.Execute call, so only the dictionary differs.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 出厂设置：默认下料参数与数据库清除
    /// </summary>
    public class B_Config
    {
        /// <summary>
        /// 本机数据库各项对应的表
        /// </summary>
        private static readonly Dictionary<string, string> LocalGroups = new Dictionary<string, string>
        {
            { "Other", @"DELETE FROM t_MFG_Formula; DELETE FROM t_MFG_FormulaEntry; DELETE FROM t_MFG_FormulaProcess; DELETE FROM t_MFG_WorkOrder;
                DELETE FROM t_MFG_WorkOrderCompletion; DELETE FROM t_MFG_WeighingRecord; DELETE FROM t_MFG_WeighingRealTime;
                DELETE FROM t_MFG_RubberBarcode; DELETE FROM t_MFG_WeighingRecheckRecord; DELETE FROM t_MFG_PackingList;
                DELETE FROM t_MFG_WorkingStateForMES; DELETE FROM t_MFG_ProcessTypeRecord; DELETE FROM t_MFG_ProcessDataCollection;
                DELETE FROM t_MFG_TRS_StepData; DELETE FROM t_MFG_TRS_DataCollection; DELETE FROM t_MFG_TRS_Parameter; DELETE FROM t_MFG_AlarmRecord" },
            { "WordBank", "DELETE FROM t_SYS_WordBank" },
            { "IOConfig", "DELETE FROM t_SYS_IOConfig" },
            { "ProcessConfig", "DELETE FROM t_MFG_ProcessConfig" },
            { "MachineParameter", "DELETE FROM t_BAS_MachineParameter" },
        };

        /// <summary>
        /// 共用数据库各项对应的表：Other 为整厂的料罐配置与料号，MachineChannelsTemp 为本机的管道配置
        /// </summary>
        private static readonly Dictionary<string, string> RemoteGroups = new Dictionary<string, string>
        {
            { "Other", "DELETE FROM t_BAS_Tanks" },
            { "MachineChannelsTemp", "DELETE FROM t_BAS_Tanks WHERE MachineID = @m" },
        };

        public DataTable GetDefaultParameter()
        {
            DataTable dt = SqlHelper.Table("SELECT id, ScaleNo, Speed1, Speed2, DropDiff, Tolerance, Inch FROM t_BAS_MachineParameter ORDER BY ScaleNo");
            //表名即 XML 中行的元素名
            dt.TableName = "MachineParameter";
            return dt;
        }

        /// <summary>
        /// 保存表格中修改的默认下料参数
        /// </summary>
        public void SaveDefaultParameter(DataTable dt, DataGridView dgv)
        {
            // Commits the grid's pending cell edit into dt first; every row is then written back
            // by id, changed or not.
            dgv.EndEdit();
            foreach (DataRow row in dt.Rows)
            {
                SqlHelper.Execute(@"UPDATE t_BAS_MachineParameter SET ScaleNo = @scale, Speed1 = @speed1, Speed2 = @speed2, DropDiff = @drop,
                    Tolerance = @tolerance, Inch = @inch WHERE id = @id", "@scale", row["ScaleNo"], "@speed1", row["Speed1"], "@speed2", row["Speed2"],
                    "@drop", row["DropDiff"], "@tolerance", row["Tolerance"], "@inch", row["Inch"], "@id", row["id"]);
            }
        }

        /// <summary>
        /// 将表写入 XML 文件（开机时 XmlLoading 从该文件载入数据库）
        /// </summary>
        public void SaveDataTableToXml(DataTable dt, string path)
        {
            dt.WriteXml(path);
        }

        private static void Clear(Dictionary<string, string> groups, List<string> items)
        {
            foreach (string item in items)
            {
                // Keys run in list order; a key missing from the dictionary throws
                // KeyNotFoundException and stops the remaining ones. Every statement receives @m,
                // though only MachineChannelsTemp uses it.
                SqlHelper.Execute(groups[item], "@m", Common.Mtd.MachineID);
            }
        }

        /// <summary>
        /// 清除本机数据库中选中的项
        /// </summary>
        public void ClearDatabase(List<string> items)
        {
            Clear(LocalGroups, items);
        }

        /// <summary>
        /// 清除共用数据中选中的项
        /// </summary>
        public void ClearRemoteDatabase(List<string> items)
        {
            Clear(RemoteGroups, items);
        }
    }
}
