/*
 * Holds process-wide settings as static properties set from outside this class, together with a
 * few helpers. The helpers are a database connection test whose result is kept in
 * DatabaseConnectionOK, a cleanup of old files under Log.LogPath, and two checks on numeric
 * strings. ClearLogs and the two checks are instance methods but use no instance state. Both
 * TestDBConn and ClearLogs send their failures to Log instead of throwing.
 */
using System;
using System.Configuration;
using System.IO;
using MySqlConnector;

namespace Common
{
    /// <summary>
    /// 全局设置（由 App 从配置文件填入）与通用方法
    /// </summary>
    public class Mtd
    {
        /// <summary>
        /// 数据库连接字符串在配置文件 connectionStrings 中的名称
        /// </summary>
        public const string ConnectionStringName = "AutoScale";

        /// <summary>
        /// 日志保留天数，ClearLogs 删除更早的日志
        /// </summary>
        public const int LogKeepDays = 30;

        public static int MachineType { get; set; }
        /// <summary>
        /// 0 本地控制，1 上位系统控制
        /// </summary>
        public static string CommType { get; set; }
        public static string MachineID { get; set; }
        public static string BU_Code { get; set; }
        public static string Language { get; set; }
        /// <summary>
        /// 每个秤一个字符，长度即秤的个数
        /// </summary>
        public static string ScaleType { get; set; }
        public static string MasterScaleType { get; set; }
        public static string AssistantScaleType { get; set; }
        public static bool PackingScaleExist { get; set; }
        public static bool RubberScaleExist { get; set; }
        public static bool MESExist { get; set; }
        public static bool UseAutomaticControl { get; set; }
        public static bool FormulaNeedVerify { get; set; }
        public static bool UseConstantTempMixing { get; set; }
        public static bool AllowDeleteFormula { get; set; }
        public static bool liquidMSection { get; set; }
        public static bool UseElectValvePosit { get; set; }
        public static bool TransferDataToERP { get; set; }
        public static bool ShowScaleRealtimeValue { get; set; }
        public static int LevelOfRelayTankValue { get; set; }
        public static bool IntegratedDbMode { get; set; }
        public static string ImportPath { get; set; }
        public static bool DataCollectionUseMysql { get; set; }

        /// <summary>
        /// 最近一次数据库连接测试的结果
        /// </summary>
        public static bool DatabaseConnectionOK { get; set; }

        /// <summary>
        /// 测试数据库连接，结果写入 DatabaseConnectionOK
        /// </summary>
        public static void TestDBConn()
        {
            try
            {
                // The connection string is looked up by ConnectionStringName on every call. If
                // that entry is missing, the indexer returns null and reading ConnectionString
                // throws, which the catch records as a failed test.
                using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString))
                {
                    // Opening the connection and disposing it right away is the whole test; no
                    // query runs.
                    conn.Open();
                }
                DatabaseConnectionOK = true;
            }
            catch (Exception ex)
            {
                // A failure overwrites any earlier success, so the flag always reflects only the
                // latest call.
                DatabaseConnectionOK = false;
                // The failure details go to the DataBase log folder.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DataBase);
            }
        }

        /// <summary>
        /// 清除超过保留天数的日志文件，并删除清空后的日志文件夹
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                // If there is no log folder, there is nothing to clean.
                if (!Directory.Exists(Log.LogPath)) return;
                // Age is judged by last write time, so a daily file still being appended to is
                // kept. With 30 days, a file last written 31 days ago is deleted.
                DateTime limit = DateTime.Now.AddDays(-LogKeepDays);
                // Every subfolder is searched, but only .txt files are removed.
                foreach (string file in Directory.GetFiles(Log.LogPath, "*.txt", SearchOption.AllDirectories))
                {
                    if (File.GetLastWriteTime(file) < limit) File.Delete(file);
                }
                // Runs after the file pass, so type folders emptied just now are removed too. Only
                // the direct subfolders of LogPath are checked, and a folder that still holds
                // anything, nested folders included, is kept.
                foreach (string dir in Directory.GetDirectories(Log.LogPath))
                {
                    if (Directory.GetFileSystemEntries(dir).Length == 0) Directory.Delete(dir);
                }
            }
            catch (Exception ex)
            {
                // One failure, such as a file that cannot be deleted, stops the rest of the pass.
                // The error is logged to the System folder.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.System);
            }
        }

        /// <summary>
        /// 是否为大于0的数
        /// </summary>
        public bool isFloatGreaterThanZero(string value)
        {
            decimal d;
            // Parsing uses the current culture: "0.5" passes, while "0", "-1" and non-numeric text
            // fail.
            return decimal.TryParse(value, out d) && d > 0;
        }

        /// <summary>
        /// 是否为正整数（如翻转次数）
        /// </summary>
        public bool isPosNum(string value)
        {
            decimal d;
            // Only whole values pass: "3" and "3.0" pass, "3.5" and "0" fail.
            return decimal.TryParse(value, out d) && d > 0 && d == decimal.Truncate(d);
        }
    }
}
