/*
 * Copies a DataGridView into a DataTable of string columns for export, one column per grid column,
 * in grid order.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace AutoScale.BLL
{
    /// <summary>
    /// 共用方法
    /// </summary>
    public class B_Common
    {
        /// <summary>
        /// 表格内容转为表（导出用）：每个表格列一列（列名为表格列的 Name），值为单元格显示的文字
        /// </summary>
        public DataTable GetDgvToTable(DataGridView dgv)
        {
            DataTable dt = new DataTable();
            foreach (DataGridViewColumn column in dgv.Columns)
                dt.Columns.Add(column.Name);
            foreach (DataGridViewRow row in dgv.Rows)
            {
                // Skips the empty row the grid shows for adding entries.
                if (row.IsNewRow) continue;
                DataRow dr = dt.NewRow();
                foreach (DataGridViewColumn column in dgv.Columns)
                    dr[column.Index] = Convert.ToString(row.Cells[column.Index].FormattedValue);
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
