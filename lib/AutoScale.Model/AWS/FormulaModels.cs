/*
 * Holds a formula header and its entry rows. An entry belongs to a header when its MFormulaGUID
 * equals the header's GUID, which is the same link the work order detail query joins on.
 */
namespace AutoScale.Model.AWS
{
    /// <summary>
    /// 配方（表头）
    /// </summary>
    public class FormulaModel
    {
        public string GUID { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        public string FormulaVersion { get; set; }
        public string MachineCode { get; set; }
    }

    /// <summary>
    /// 配方物料明细
    /// </summary>
    public class FormulaEntryModel
    {
        public int id { get; set; }
        public string MFormulaGUID { get; set; }
        public decimal MaterialWeight { get; set; }
    }
}
