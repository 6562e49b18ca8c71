/*
 * Carries one alarm's group and code, along with the work order and batch it belongs to; it has no
 * behaviour.
 */
namespace AutoScale.Model
{
    /// <summary>
    /// 报警记录
    /// </summary>
    public class AlarmModel
    {
        public string AlarmGroup { get; set; }
        public string AlarmCode { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
    }
}
