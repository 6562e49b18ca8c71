/*
 * Writes several blocks of values to the PLC, one FatekProtocol instance per MoreDeviceValue
 * entry, and raises DeviceActionComplete once every entry is confirmed. WriteMixedValue sends each
 * unfinished entry's Value array to its IO_Address, 50 ms apart. Each write reply is matched back
 * to an entry by address and marks it complete. The event carries the whole list once none is left
 * incomplete. Dispose resets the flags for another pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceService;

namespace AutoWeighingSystem.Business.Common.GroupDevice
{
    public class MoreDeviceWrite : IDisposable
    {
        public event DeviceActionEventArgs DeviceActionComplete;
        public List<MoreDeviceValue> moreDeviceValue;
        private string IP = "";
        private int Port = 500;
        private string StationNo = "";
        public bool isComplete { get; set; }

        public MoreDeviceWrite(List<MoreDeviceValue> moreDeviceValue, string IP, int Port, string StationNo)
        {
            try
            {
                this.moreDeviceValue = moreDeviceValue;
                this.IP = IP;
                this.Port = Port;
                this.StationNo = StationNo;
                // FpService is sized only here, so the list must keep this count. A null or empty
                // list leaves FpService null.
                if (moreDeviceValue != null && moreDeviceValue.Count > 0)
                {
                    FpService = new FatekProtocol[moreDeviceValue.Count];
                    for (int i = 0; i < moreDeviceValue.Count; i++)
                    {
                        FpService[i] = new FatekProtocol();
                        FpService[i].WriteSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(MoreDeviceWrite_WriteSeriesDataComplete);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }
        private FatekProtocol[] FpService;
        public void WriteMixedValue()
        {
            try
            {
                for (int i = 0; i < moreDeviceValue.Count; i++)
                {
                    if (!moreDeviceValue[i].IsComplete)
                    {
                        // DataType 0 uses M_Register_Write and any other value uses
                        // M_Register_Float_Write.
                        FpService[i].WriteSeriesData(IP, Port, StationNo, moreDeviceValue[i].DataType == 0 ? CommandCode.M_Register_Write : CommandCode.M_Register_Float_Write, moreDeviceValue[i].IO_Address, moreDeviceValue[i].Value);
                    }
                    // The pause also runs for entries that are already complete.
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        private void MoreDeviceWrite_WriteSeriesDataComplete(object sender, Dictionary<string, string> pointValue)
        {
            try
            {
                // An empty reply is ignored and leaves every flag unchanged.
                if (pointValue.Count > 0)
                {
                    // Only the reply's first key is used. If two entries share an IO_Address, only
                    // the first is ever marked, so the event never fires.
                    MoreDeviceValue ioaddAttrib = moreDeviceValue.Where(ioa => ioa.IO_Address == pointValue.Keys.FirstOrDefault()).FirstOrDefault();
                    if (ioaddAttrib != null)
                    {
                        ioaddAttrib.IsComplete = true;
                        if (moreDeviceValue.Where(ic => ic.IsComplete == false).Count() == 0) //判斷当前任务是否完成
                        {
                            // With no subscriber, isComplete stays false even after every entry is
                            // done.
                            if (DeviceActionComplete != null)
                            {
                                isComplete = true;
                                DeviceActionComplete(moreDeviceValue);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        /// <summary>
        /// It clears only the flags; the protocol instances stay subscribed.
        /// </summary>
        public void Dispose()
        {
            isComplete = false;
            moreDeviceValue.ForEach(ic => ic.IsComplete = false);
        }
        /// <summary>
        /// Handlers receive the same list object held in moreDeviceValue.
        /// </summary>
        public delegate void DeviceActionEventArgs(List<MoreDeviceValue> moreDeviceValue);

    }
}
