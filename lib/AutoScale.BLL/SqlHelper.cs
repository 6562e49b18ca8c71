/*
 * Wraps MySqlConnector for the business classes. Each call opens its own connection from the
 * configured connection string, runs one command and disposes the connection. Query parameters are
 * passed as a flat array of alternating names and values. Insert builds INSERT statements from
 * model properties by reflection and puts all rows of one call in one transaction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using MySqlConnector;

namespace AutoScale.BLL
{
    /// <summary>
    /// 数据库访问：MariaDB/MySQL，连接字符串取配置文件 connectionStrings["AutoScale"]
    /// </summary>
    internal static class SqlHelper
    {
        public static string ConnectionString
        {
            // Looked up again on every access, using the entry name held in
            // Common.Mtd.ConnectionStringName.
            get { return ConfigurationManager.ConnectionStrings[Common.Mtd.ConnectionStringName].ConnectionString; }
        }

        public static MySqlConnection Open()
        {
            // Returned open; the caller owns the connection and must dispose it.
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            return conn;
        }

        private static MySqlCommand Command(MySqlConnection conn, string sql, object[] args)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            // Reads args in pairs of name and value; a trailing name without a value is ignored,
            // so {"@a", 1, "@b"} binds only @a.
            for (int i = 0; args != null && i + 1 < args.Length; i += 2)
                cmd.Parameters.AddWithValue((string)args[i], args[i + 1] ?? System.DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// 执行SQL，参数按 名称,值,名称,值 … 传入
        /// </summary>
        public static int Execute(string sql, params object[] args)
        {
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = Command(conn, sql, args))
                return cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = Command(conn, sql, args))
                return cmd.ExecuteScalar();
        }

        public static DataTable Table(string sql, params object[] args)
        {
            return DataSet(sql, args).Tables[0];
        }

        public static DataSet DataSet(string sql, params object[] args)
        {
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = Command(conn, sql, args))
            using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // Fill adds one table for each result set the SQL returns; Table keeps only the
                // first.
                da.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 将每个模型的属性（值类型与字符串，空值跳过以取列默认值）按同名列插入表
        /// </summary>
        public static void Insert(string table, IEnumerable models)
        {
            using (MySqlConnection conn = Open())
            using (MySqlTransaction tran = conn.BeginTransaction())
            {
                foreach (object model in models)
                {
                    // Only value-type and string properties with a non-null value become columns.
                    // Nested model objects are never written, and a nullable int holding null is
                    // left out so the column default applies.
                    List<PropertyInfo> props = model.GetType().GetProperties()
                        .Where(p => (p.PropertyType.IsValueType || p.PropertyType == typeof(string)) && p.GetValue(model) != null).ToList();
                    string sql = string.Format("INSERT INTO `{0}` ({1}) VALUES ({2})", table,
                        string.Join(",", props.Select(p => "`" + p.Name + "`")), string.Join(",", props.Select(p => "@" + p.Name)));
                    using (MySqlCommand cmd = new MySqlCommand(sql, conn, tran))
                    {
                        foreach (PropertyInfo p in props) cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(model));
                        cmd.ExecuteNonQuery();
                    }
                }
                // Commit happens once, after every model in the sequence has been inserted.
                tran.Commit();
            }
        }

        /// <summary>
        /// IN 列表的参数名（@name0,@name1,…），参数加入 args
        /// </summary>
        public static string InList(string name, string[] values, List<object> args)
        {
            for (int i = 0; i < values.Length; i++)
            {
                args.Add("@" + name + i);
                args.Add(values[i]);
            }
            // With name "line" and values {"A","B"}, args gains "@line0","A","@line1","B" and the
            // method returns "@line0,@line1".
            return string.Join(",", values.Select((v, i) => "@" + name + i));
        }
    }
}
