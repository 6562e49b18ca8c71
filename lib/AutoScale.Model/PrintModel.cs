/*
 * Text fields for one small package-scale label. Every field is a string, weights included, and
 * the class is declared in namespace Model rather than AutoScale.Model.
 */
namespace Model
{
    /// <summary>
    /// 包装秤小标签打印内容
    /// </summary>
    public class PrintModel
    {
        public string WorkOrderNo { get; set; }
        public string BatchNo { get; set; }
        public string Barcode { get; set; }
        public string Factory { get; set; }
        public string FormulaNo { get; set; }
        public string FormulaName { get; set; }
        public string MasterbatchWeight { get; set; }
        public string PackingWeight { get; set; }
    }
}
