/*
 * Serves the main screen's database work: a connection check, a full-table replace from a
 * DataTable inside one transaction, work-order schedule queries and edits, a manual-mode tank
 * lookup and alarm inserts. The two methods that change work orders raise the static
 * RefreshWorkOrder event after their SQL runs, so every subscribed schedule view reloads. Because
 * the event is static, subscribers hear changes made through any instance.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoScale.Model;
using MySqlConnector;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 主界面：数据库检查、工单列表、报警、基础数据导入
    /// </summary>
    public class B_MainForm
    {
        /// <summary>
        /// The delegate carries no arguments, so a handler learns nothing about which order changed
        /// and has to query the list again.
        /// </summary>
        public delegate void ParamEventArgs();

        /// <summary>
        /// 生产排程（工单列表）改变时触发，排程窗口据此刷新
        /// </summary>
        public static event ParamEventArgs RefreshWorkOrder;

        internal static void OnRefreshWorkOrder()
        {
            // Invoking an event that has no subscribers would throw NullReferenceException, so it
            // is raised only when a handler is attached.
            if (RefreshWorkOrder != null)
            {
                RefreshWorkOrder();
            }
        }

        /// <summary>
        /// 测试数据库连接，连接不上时抛出异常
        /// </summary>
        public void TestDBConn()
        {
            // Opening the connection and disposing it straight away is the whole test; any
            // exception from SqlHelper.Open reaches the caller.
            using (MySqlConnection conn = SqlHelper.Open())
            {
            }
        }

        /// <summary>
        /// 将DataTable整表写入同名列的数据库表（先清空该表）
        /// </summary>
        public void SaveDataTableToDB(string tableName, DataTable dt)
        {
            using (MySqlConnection conn = SqlHelper.Open())
            using (MySqlTransaction tran = conn.BeginTransaction())
            {
                // The delete shares the transaction with the inserts, so if any insert throws
                // before Commit, disposing the uncommitted transaction rolls back and the old rows
                // stay.
                new MySqlCommand("DELETE FROM `" + tableName + "`", conn, tran).ExecuteNonQuery();
                List<string> cols = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                // For columns A and B into table t this yields INSERT INTO `t` (`A`,`B`) VALUES
                // (@p0,@p1).
                string sql = string.Format("INSERT INTO `{0}` ({1}) VALUES ({2})", tableName,
                    string.Join(",", cols.Select(c => "`" + c + "`")), string.Join(",", cols.Select((c, i) => "@p" + i)));
                foreach (DataRow row in dt.Rows)
                {
                    MySqlCommand cmd = new MySqlCommand(sql, conn, tran);
                    // Values are bound by position, so row[i] always fills @p{i}; an empty
                    // DataTable leaves the target table empty once committed.
                    for (int i = 0; i < cols.Count; i++) cmd.Parameters.AddWithValue("@p" + i, row[i]);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// 生产排程：等待及生产中的工单与今天完成的工单，按生产顺序
        /// </summary>
        public DataTable GetWorkOrderList()
        {
            // States 1 and 2 always appear, but state 3 appears only when UpdateTime falls on or
            // after today's midnight (CURDATE).
            return SqlHelper.Table(@"SELECT WorkOrderNo, BatchNum, OrderState, FormulaCode, SortID FROM t_MFG_WorkOrder
                WHERE OrderState IN (1, 2) OR (OrderState = 3 AND UpdateTime >= CURDATE()) ORDER BY SortID");
        }

        /// <summary>
        /// 下一张等待生产的工单（插单用）
        /// </summary>
        public DataTable GetNextWorkOrder()
        {
            // Returns an empty table when no order has state 1.
            return SqlHelper.Table("SELECT WorkOrderNo, SortID FROM t_MFG_WorkOrder WHERE OrderState = 1 ORDER BY SortID LIMIT 1");
        }

        /// <summary>
        /// 插单：下一张工单取当前工单的顺序号，当前工单改为下一张工单原来的顺序号
        /// </summary>
        public void UpdateSortIDForChaDan(string currentWorkOrderNo, string nextWorkOrderNo, int nextSortID)
        {
            // The statements run in this order so that the first reads the current order's SortID
            // before the second overwrites it. For example, current 5 and next 8 with nextSortID
            // 8: next becomes 5 and current becomes 8.
            SqlHelper.Execute(@"UPDATE t_MFG_WorkOrder w JOIN t_MFG_WorkOrder c ON c.WorkOrderNo = @cur SET w.SortID = c.SortID WHERE w.WorkOrderNo = @next;
                UPDATE t_MFG_WorkOrder SET SortID = @sort WHERE WorkOrderNo = @cur",
                "@cur", currentWorkOrderNo, "@next", nextWorkOrderNo, "@sort", nextSortID);
            OnRefreshWorkOrder();
        }

        /// <summary>
        /// 修改工单的目标批次
        /// </summary>
        public void UpdateTargetBatchNum(string workOrderNo, string batchNum)
        {
            // Updating UpdateTime also decides whether a completed order still passes the today
            // filter in GetWorkOrderList.
            SqlHelper.Execute("UPDATE t_MFG_WorkOrder SET BatchNum = @batch, UpdateTime = NOW() WHERE WorkOrderNo = @wo",
                "@batch", batchNum, "@wo", workOrderNo);
            OnRefreshWorkOrder();
        }

        /// <summary>
        /// 手动模式：本机某秤某管道对应的料仓（AreaNo、PlcBucketNo）
        /// </summary>
        public DataTable GetBucketNoForManualMode(int scaleNo, int channelNo)
        {
            // The scale number is matched against the ChannelType column, and the machine is taken
            // from Common.Mtd.MachineID.
            return SqlHelper.Table("SELECT AreaNo, PlcBucketNo FROM t_BAS_Tanks WHERE MachineID = @m AND ChannelType = @scale AND ChannelNo = @channel",
                "@m", Common.Mtd.MachineID, "@scale", scaleNo, "@channel", channelNo);
        }

        /// <summary>
        /// 记录报警
        /// </summary>
        public void AddAlarmMsg(AlarmModel alarmModel)
        {
            // Wrapped in a one-element array because Insert takes a collection of models.
            SqlHelper.Insert("t_MFG_AlarmRecord", new[] { alarmModel });
        }
    }
}
