/*
 * Writes a DataTable to CSV and reads CSV back into a DataTable of string columns, both with
 * Encoding.Default, so a file round-trips on the same system. Writing quotes fields through Quote.
 * Reading runs Parse, a single pass that splits the text into rows of fields while tracking
 * whether it is inside quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Common
{
    /// <summary>
    /// CSV 文件导出导入（系统默认编码）；含逗号、引号、换行的值加双引号，引号写两次
    /// </summary>
    public class CSVFileHelper
    {
        /// <summary>
        /// 保存 DataTable 为 CSV，首行为列标题（Caption），目录不存在时创建
        /// </summary>
        public void SaveCSV_EncodingDefault(DataTable dt, string fullPath)
        {
            string dir = Path.GetDirectoryName(fullPath);
            // Skipped for a bare file name, whose directory part is empty; an existing directory
            // is left as it is.
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => Quote(c.Caption))));
            foreach (DataRow dr in dt.Rows)
            {
                // DBNull cells are written as empty fields.
                sb.AppendLine(string.Join(",", dr.ItemArray.Select(v => Quote(Convert.ToString(v)))));
            }
            File.WriteAllText(fullPath, sb.ToString(), Encoding.Default);
        }

        /// <summary>
        /// 读取 CSV 为 DataTable，首行为列名，各列为字符串
        /// </summary>
        public DataTable OpenCSV(string filePath)
        {
            DataTable dt = new DataTable();
            List<List<string>> rows = Parse(File.ReadAllText(filePath, Encoding.Default));
            if (rows.Count == 0) return dt;
            // A blank header gets a default name such as Column1, and a repeated header makes Add
            // throw.
            foreach (string name in rows[0]) dt.Columns.Add(name);
            for (int i = 1; i < rows.Count; i++)
            {
                DataRow dr = dt.NewRow();
                // A short row leaves the rest of its columns DBNull, and fields beyond the header
                // count are dropped.
                for (int j = 0; j < rows[i].Count && j < dt.Columns.Count; j++) dr[j] = rows[i][j];
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private static string Quote(string value)
        {
            // For example, a"b becomes "a""b", and text with none of these characters is left
            // bare.
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote gives one quote and a single quote ends
                    // quoting, so "a""b" reads back as a"b.
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF counts as one line break.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString());
                    field.Clear();
                    // A line holding a single empty field is a blank line and is not kept.
                    if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(c);
            }
            // Keeps the last row when the text does not end with a line break.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
