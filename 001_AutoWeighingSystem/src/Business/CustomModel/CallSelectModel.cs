using AutoScale.Model.AWS;

namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 调用查询条件
    /// </summary>
    public class CallSelectModel
    {
        /// <summary>
        /// 线体编号
        /// </summary>
        public string LineNo { get; set; }
    }
}
