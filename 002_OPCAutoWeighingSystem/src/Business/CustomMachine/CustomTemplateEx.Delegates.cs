/*
 * Declares four delegate types nested in the partial CustomTemplateEx control; only
 * CustomActionEventArgs returns a value (a bool), and the rest return void.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AutoScale.Model;
using AutoScale.Model.XML;
using Common;
using OPC.AutoWeighingSystem.Business.CommonClass;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using AutoScale.BLL;
using OPC.AutoWeighingSystem.Business.RLDictionary;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.COM;
using NetRsDevice;
using OPC.AutoWeighingSystem.Business.CustomUi;
using NetRsDevice.CommunicationStrategy;
using NetRsDevice.DataConvert;
using Microsoft.Win32;
using AutoScale.Model.AWS;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplateEx : Control
    {
        #region define able，Attribute

        #region define able
        /// <summary>
        /// Takes no parameters, so handlers get no batch data through the call itself.
        /// </summary>
        public delegate void WorkBatchEventArgs();
        /// <summary>
        /// Pairs a work order number string with an int order state.
        /// </summary>
        public delegate void WorkOrderChangeEventArgs(string strWorkOrderNo, int OrderState);
        /// <summary>
        /// Weight is a decimal, which avoids binary floating-point rounding; batch is an int.
        /// </summary>
        public delegate void MaterialMeterChangeEventArgs(string MaterialNo, decimal MaterialWeight, int Batch);
        /// <summary>
        /// DataGirdselected cell，pass to main control，handle。
        /// </summary>
        public delegate bool CustomActionEventArgs(object obj);



        #endregion

        #endregion
    }
}
