/*
 * Base form that replaces texts from the word bank. SetLanguage loads this form's entries by the
 * form's Name, sets the title, then walks all controls recursively. GetText falls back to the
 * existing text for any name that has no entry.
 */
using System.Data;
using System.Windows.Forms;
using AutoScale.BLL;

namespace AutoWeighingSystem.Forms.frmTemplates
{
    /// <summary>
    /// 窗体模板：多语言。dtLang 为本窗体在词库中的文字（ControlName、ControlText），
    /// 窗体用它取提示文字；SetLanguage 载入 dtLang 并套用到窗体标题、控件、表格列标题与右键菜单
    /// </summary>
    public class FrmTemp2 : Form
    {
        /// <summary>
        /// The table starts empty but with both columns, so lookups made before SetLanguage find
        /// nothing and keep the default texts.
        /// </summary>
        protected DataTable dtLang = new DataTable { Columns = { "ControlName", "ControlText" } };

        protected void SetLanguage()
        {
            dtLang = new B_WordBank().GetMultiLanguageWords(Name);
            Text = GetText(Name, Text);
            SetLanguage(Controls);
        }

        private void SetLanguage(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                // Text boxes and combo boxes keep their text, so user input is not overwritten.
                if (!(control is TextBoxBase) && !(control is ComboBox))
                    control.Text = GetText(control.Name, control.Text);
                if (control is DataGridView)
                {
                    foreach (DataGridViewColumn column in ((DataGridView)control).Columns)
                        column.HeaderText = GetText(column.Name, column.HeaderText);
                }
                if (control.ContextMenuStrip != null)
                {
                    foreach (ToolStripItem item in control.ContextMenuStrip.Items)
                        item.Text = GetText(item.Name, item.Text);
                }
                SetLanguage(control.Controls);
            }
        }

        /// <summary>
        /// 词库中 name 的文字，没有时为 text
        /// </summary>
        private string GetText(string name, string text)
        {
            // Single quotes are doubled for the filter syntax; when several rows match, the first
            // one wins.
            DataRow[] rs = dtLang.Select("ControlName='" + name.Replace("'", "''") + "'");
            return rs.Length > 0 ? rs[0]["ControlText"].ToString() : text;
        }
    }
}
