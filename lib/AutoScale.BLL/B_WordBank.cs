/*
 * Reads the word bank table in three shapes. It returns every word's text in each language as a
 * model list, the words grouped by GroupName, and control texts or drop-down items filtered by
 * group and by the current Mtd.Language, which is read at each call.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoScale.Model.XML;
using Common;

namespace AutoScale.BLL
{
    /// <summary>
    /// 词库（多语言文字），语言为 Mtd.Language
    /// </summary>
    public class B_WordBank
    {
        /// <summary>
        /// 所有词在各语言下的文字（Code、LanguageCode、LanguageText）
        /// </summary>
        public List<WordCodeModel> GetWordCodeDetail()
        {
            // DISTINCT drops repeated rows, and DBNull columns turn into empty strings through
            // ToString.
            return SqlHelper.Table("SELECT DISTINCT Code, LanguageCode, LanguageText, SpareField FROM t_SYS_WordBank").Rows.Cast<DataRow>()
                .Select(r => new WordCodeModel
                {
                    Code = r["Code"].ToString(),
                    LanguageCode = r["LanguageCode"].ToString(),
                    LanguageText = r["LanguageText"].ToString(),
                    SpareField = r["SpareField"].ToString()
                }).ToList();
        }

        /// <summary>
        /// 各分组及其中的词（Code、ControlName）
        /// </summary>
        public List<WordCodeGroupModel> GetWordCodeGroupDetail()
        {
            // GroupBy keeps the order in which keys first appear, so the groups stay sorted by
            // GroupName. Each group holds only Code and ControlName, and DISTINCT collapses the
            // same pair in many languages into one.
            return SqlHelper.Table("SELECT DISTINCT GroupName, Code, ControlName FROM t_SYS_WordBank ORDER BY GroupName").Rows.Cast<DataRow>()
                .GroupBy(r => r["GroupName"].ToString())
                .Select(g => new WordCodeGroupModel
                {
                    GroupName = g.Key,
                    ListWordCodeModels = g.Select(r => new WordCodeModel { Code = r["Code"].ToString(), ControlName = r["ControlName"].ToString() }).ToList()
                }).ToList();
        }

        /// <summary>
        /// 窗体各控件的文字（ControlName、ControlText）
        /// </summary>
        public DataTable GetMultiLanguageWords(string formName)
        {
            // Words with no row for the current language are absent from the result.
            return SqlHelper.Table("SELECT ControlName, LanguageText AS ControlText FROM t_SYS_WordBank WHERE GroupName = @form AND LanguageCode = @lang",
                "@form", formName, "@lang", Mtd.Language);
        }

        /// <summary>
        /// 下拉清单：一个分组中某类别的词（WordCode 为值，WordName 为显示文字）
        /// </summary>
        public DataTable GetWords(string groupName, int wordCodeType)
        {
            // ControlName serves as the item value, and the rows keep the word bank's ID order.
            return SqlHelper.Table(@"SELECT ControlName AS WordCode, LanguageText AS WordName FROM t_SYS_WordBank
                WHERE GroupName = @group AND WordCodeType = @type AND LanguageCode = @lang ORDER BY ID",
                "@group", groupName, "@type", wordCodeType, "@lang", Mtd.Language);
        }
    }
}
