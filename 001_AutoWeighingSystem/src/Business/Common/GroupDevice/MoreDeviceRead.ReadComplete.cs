/*
 * Handles the completion callback of one protocol object in a multi-device read. The sender's
 * position in FpService picks its slot in moreDeviceValue, which receives the raw and scaled
 * values and is marked complete. When all slots are complete, DeviceActionComplete is raised with
 * the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoWeighingSystem.Business.Common.GroupDevice
{
    public partial class MoreDeviceRead
    {
        /// <summary>
        /// 读取完成：按发出请求的协议对象找到对应项，存入读到的地址值及按小数位换算后的值，全部项完成后通知
        /// </summary>
        private void MoreDeviceRead_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                lock (moreDeviceValue)
                {
                    // The sender is matched by reference against FpService, so slot i belongs to
                    // protocol object i. Unknown senders, or indexes past the list, are ignored.
                    int index = Array.IndexOf(FpService, sender);
                    if (index < 0 || index >= moreDeviceValue.Count)
                        return;
                    moreDeviceValue[index].AddressValue = pointValue;
                    // Each raw value is divided by 10 to the power DecimalDigit, built by padding
                    // "1" with zeros: DecimalDigit 2 gives "100", so "1234" becomes 12.34. A
                    // non-numeric value throws and goes to the PLC log.
                    moreDeviceValue[index].Value = pointValue.Values.Select(v => (decimal.Parse(v) / decimal.Parse("1".PadRight(moreDeviceValue[index].DecimalDigit + 1, '0'))).ToString()).ToArray();
                    moreDeviceValue[index].IsComplete = true;
                    //全部项读取完成且有订阅时通知
                    isComplete = moreDeviceValue.All(ic => ic.IsComplete) && DeviceActionComplete != null;
                    if (isComplete)
                        DeviceActionComplete(moreDeviceValue);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }
    }
}
