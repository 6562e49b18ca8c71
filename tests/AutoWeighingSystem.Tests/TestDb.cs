using System;
using System.Configuration;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// The test database (connection string "AutoScale" of App.config): runs SQL, inserts rows, and empties the tables
    /// a test uses before and after it (<c>using (TestDb.Tables("t_MFG_WorkOrder", ...)) { ... }</c>).
    /// </summary>
    internal static class TestDb
    {
        private static MySqlCommand Command(MySqlConnection conn, string sql, object[] args)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i + 1 < args.Length; i += 2) cmd.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            return cmd;
        }

        private static T Run<T>(string sql, object[] args, Func<MySqlCommand, T> run)
        {
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings[Common.Mtd.ConnectionStringName].ConnectionString))
            {
                conn.Open();
                using (MySqlCommand cmd = Command(conn, sql, args)) return run(cmd);
            }
        }

        /// <summary>SQL with parameters given as name, value, name, value …</summary>
        public static int Execute(string sql, params object[] args) => Run(sql, args, c => c.ExecuteNonQuery());

        public static object Scalar(string sql, params object[] args) => Run(sql, args, c => c.ExecuteScalar());

        public static DataTable Table(string sql, params object[] args) => Run(sql, args, c =>
        {
            DataTable dt = new DataTable();
            using (MySqlDataReader r = c.ExecuteReader()) dt.Load(r);
            return dt;
        });

        /// <summary>Inserts one row whose columns are the properties of <paramref name="row"/> (e.g. an anonymous object).</summary>
        public static void Insert(string table, object row)
        {
            var props = row.GetType().GetProperties();
            Execute(string.Format("INSERT INTO `{0}` ({1}) VALUES ({2})", table, string.Join(",", props.Select(p => "`" + p.Name + "`")),
                string.Join(",", props.Select(p => "@" + p.Name))), props.SelectMany(p => new[] { "@" + p.Name, p.GetValue(row) }).ToArray());
        }

        public static void Clear(params string[] tables)
        {
            foreach (string t in tables) Execute("DELETE FROM `" + t + "`");
        }

        /// <summary>Empties the tables now and again on Dispose.</summary>
        public static IDisposable Tables(params string[] tables)
        {
            Clear(tables);
            return new Cleanup(tables);
        }

        private sealed class Cleanup : IDisposable
        {
            private readonly string[] tables;
            public Cleanup(string[] tables) { this.tables = tables; }
            public void Dispose() { Clear(tables); }
        }
    }
}
