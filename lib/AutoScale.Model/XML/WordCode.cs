/*
 * Word bank shapes: one word, and a named group of words. GetWordCodeDetail fills Code,
 * LanguageCode, LanguageText and SpareField, while GetWordCodeGroupDetail fills only Code and
 * ControlName inside each group.
 */
using System.Collections.Generic;

namespace AutoScale.Model.XML
{
    /// <summary>
    /// 词库中的一个词（编码、控件名、语言及文字）
    /// </summary>
    public class WordCodeModel
    {
        public string Code { get; set; }
        public string ControlName { get; set; }
        public string LanguageCode { get; set; }
        public string LanguageText { get; set; }
        /// <summary>
        /// 备用字段
        /// </summary>
        public string SpareField { get; set; }
    }

    /// <summary>
    /// 词库分组（如 ProcessConfigTable）及其中的词
    /// </summary>
    public class WordCodeGroupModel
    {
        public string GroupName { get; set; }
        public List<WordCodeModel> ListWordCodeModels { get; set; }
    }
}
