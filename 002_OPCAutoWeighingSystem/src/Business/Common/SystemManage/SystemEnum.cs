/*
 * Groups the enums used by the OPC weighing code. Their numeric values matter where documented:
 * ScaleType matches recipe types and ProcessTypeEnum matches configured process type numbers.
 */
namespace OPC.AutoWeighingSystem.Business.Common.SystemManage
{
    /// <summary>
    /// 系统枚举
    /// </summary>
    public static class SystemEnum
    {
        /// <summary>
        /// 秤类型，数值与配方类型（0胶料、1主秤、2副秤、3液体秤）一致
        /// </summary>
        public enum ScaleType
        {
            /// <summary>
            /// Explicit values fix the mapping, so recipe type 2 casts to DeputyScale; any
            /// reordering must keep these numbers.
            /// </summary>
            RubberScale = 0,
            HostScale = 1,
            DeputyScale = 2,
            LiquidScale = 3
        }

        /// <summary>
        /// 段配方状态
        /// </summary>
        public enum SectionFormulaEnum
        {
            /// <summary>
            /// Values are implicit: 0 to 4 in declaration order.
            /// </summary>
            DownloadFormula,
            Discharge,
            MiddleChecking,
            MiddleDischarge,
            MiddleDischargeComplete
        }

        /// <summary>
        /// 配方放料方式
        /// </summary>
        public enum FormulaType
        {
            /// <summary>
            /// AutoDischarge is the only member, so its value is 0.
            /// </summary>
            AutoDischarge
        }

        /// <summary>
        /// 密炼工艺类型，数值与工艺配置中的类型号一致
        /// </summary>
        public enum ProcessTypeEnum
        {
            /// <summary>
            /// Values are implicit: Default is 0, Mixing 1, and so on up to CleanUp 10. Inserting a
            /// member shifts every later number and breaks the match with configured type numbers.
            /// </summary>
            Default,
            Mixing,
            Plastication,
            TurningOverAndMixing,
            TopRamUp,
            TopRamFloat,
            Discharge,
            Discharging_Main,
            Discharging_Float,
            DischargingRubber,
            CleanUp
        }

        /// <summary>
        /// 工艺步骤状态
        /// </summary>
        public enum ProcessStepStateEnum
        {
            /// <summary>
            /// Default is the only member, with value 0.
            /// </summary>
            Default
        }
    }
}
