/*
 * Writes weighing, recheck, real-time, rubber barcode and batch completion rows through
 * SqlHelper.Insert, which maps each model's scalar properties to columns of the named table.
 * Single models are wrapped in an array because Insert takes a sequence. Adding a rubber barcode
 * can also lower that barcode's remaining quantity in t_MFG_MaterialBarcode.
 */
using System.Collections.Generic;
using AutoScale.Model.AWS;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 称量、复秤、胶料条码及批次完成记录
    /// </summary>
    public class B_WeighingRecord
    {
        /// <summary>
        /// 保存一个段排料后的称量记录
        /// </summary>
        public void AddWeighingRecord(List<WeighingRecordModel> listWeighingRecordModels)
        {
            // Insert commits the list once, after every row in it has been inserted.
            SqlHelper.Insert("t_MFG_WeighingRecord", listWeighingRecordModels);
        }

        public void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            SqlHelper.Insert("t_MFG_WeighingRecheckRecord", listWeighingRecheckRecordModels);
        }

        /// <summary>
        /// 保存每次计量完成的实时称量记录
        /// </summary>
        public void AddRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            SqlHelper.Insert("t_MFG_WeighingRealTime", new[] { weighingRecordModel });
        }

        /// <summary>
        /// 保存胶料秤每次计量完成的实时称量记录
        /// </summary>
        public void AddRubberRealTimeWeighingRecord(WeighingRecordModel weighingRecordModel)
        {
            // Writes to the same table as AddRealTimeWeighingRecord; only the values in the model
            // differ.
            SqlHelper.Insert("t_MFG_WeighingRealTime", new[] { weighingRecordModel });
        }

        /// <summary>
        /// 记录胶料所用的条码；要扣重时从该条码的剩余量中扣除称量值
        /// </summary>
        public void AddRubberBarcode(WeighingRecordModel weighingRecordModel)
        {
            SqlHelper.Insert("t_MFG_RubberBarcode", new[] { weighingRecordModel });
            // The deduction runs only when a check model is present and BuckleWeight is set. For
            // example, Qty 25.0 with WeighingValue 2.5 leaves 22.5. It runs as a separate
            // statement after the insert.
            if (weighingRecordModel.rubberCheckModel != null && weighingRecordModel.rubberCheckModel.BuckleWeight)
            {
                SqlHelper.Execute("UPDATE t_MFG_MaterialBarcode SET Qty = Qty - @weight WHERE Barcode = @barcode",
                    "@weight", weighingRecordModel.WeighingValue, "@barcode", weighingRecordModel.Barcode);
            }
        }

        /// <summary>
        /// 保存批次完成记录
        /// </summary>
        public void AddWorkOrderCompletion(WorkOrderCompletionModel workOrderCompletionModel)
        {
            SqlHelper.Insert("t_MFG_WorkOrderCompletion", new[] { workOrderCompletionModel });
        }
    }
}
