using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 主界面：数据库检查、工单列表、报警、基础数据导入
    /// </summary>
    public class B_MainForm
    {
        /// <summary>
        /// 测试数据库连接，连接不上时抛出异常
        /// </summary>
        public void TestDBConn()
        {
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
                new MySqlCommand("DELETE FROM `" + tableName + "`", conn, tran).ExecuteNonQuery();
                List<string> cols = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                string sql = string.Format("INSERT INTO `{0}` ({1}) VALUES ({2})", tableName,
                    string.Join(",", cols.Select(c => "`" + c + "`")), string.Join(",", cols.Select((c, i) => "@p" + i)));
                foreach (DataRow row in dt.Rows)
                {
                    MySqlCommand cmd = new MySqlCommand(sql, conn, tran);
                    for (int i = 0; i < cols.Count; i++) cmd.Parameters.AddWithValue("@p" + i, row[i]);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
        }
    }
}
