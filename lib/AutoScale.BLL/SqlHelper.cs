using System.Collections.Generic;
using System.Configuration;
using System.Data;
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
            get { return ConfigurationManager.ConnectionStrings[Common.Mtd.ConnectionStringName].ConnectionString; }
        }

        public static MySqlConnection Open()
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            return conn;
        }

        private static MySqlCommand Command(MySqlConnection conn, string sql, object[] args)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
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
                da.Fill(ds);
                return ds;
            }
        }
    }
}
