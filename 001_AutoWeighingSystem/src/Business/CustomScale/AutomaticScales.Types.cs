using System;
using System.Collections.Generic;
using System.Windows.Controls;
using AutoScale.Model.AWS;

namespace AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// 自动标电器面板
    /// </summary>
    public partial class AutomaticScales : UserControl
    {
        /// <summary>
        /// 测量记录委托
        /// </summary>
        /// <param name="ScaleType">地磅类型</param>
        /// <param name="listWeighingRecordModels">称重记录的Model列表(需要 List<> 对象)</param>
        public delegate void WeighingRecordEventArgs(string ScaleType, List<WeighingRecordModel> listWeighingRecordModels);

        /// <summary>
        /// 地磅操作事件,值在此为计量数据,如果计量则数据为0,如果卸货则数据为1
        /// </summary>
        /// <param name="ScaleType">地磅类型</param>
        /// <param name="MeasurementIndex">数据过整后的值</param>
        public delegate void MeasurementActionEventArgs(string ScaleType, Int32 MeasurementIndex);

        /// <summary>
        /// 操作地磅
        /// </summary>
        /// <param name="ScaleType">地磅类型</param>
        /// <returns>操作成功标志</returns>
        public delegate Boolean ScaleActionEventArgs(string ScaleType);

        /// <summary>
        /// (中间表)称重记录委托
        /// </summary>
        /// <param name="ScaleType">地磅类型</param>
        /// <param name="weighingRecheckRecordModel">称重重检数据Model</param>
        public delegate void MiddleCheckWeighingRecordEventArgs(string ScaleType, WeighingRecheckRecordModel weighingRecheckRecordModel);

        /// <summary>
        /// 泵料机读数状态枚举
        /// </summary>
        enum EMaterialReading
        {
            /// <summary>
            /// 卸料
            /// </summary>
            Discharging,
            /// <summary>
            /// 计量
            /// </summary>
            Measuring
        }

        /// <summary>
        /// 地磅读数状态枚举
        /// </summary>
        enum EScaleReading
        {
            /// <summary>
            /// 磅斤
            /// </summary>
            MeasuringPounds,
            /// <summary>
            /// 中停
            /// </summary>
            MiddleBarrel
        };

        /// <summary>
        /// 地磅控件读数参数类
        /// </summary>
        class ReadingParameter
        {
            /// <summary>
            /// 卸料时间
            /// </summary>
            public int DischargeTime { get; set; }
        }
    }
}
