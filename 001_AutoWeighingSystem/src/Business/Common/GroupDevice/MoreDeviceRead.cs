/*
 * Reads several blocks of PLC data registers, using one FatekProtocol instance per MoreDeviceValue
 * entry, each wired to MoreDeviceRead_ReadSeriesDataComplete. GetMoreDeviceValue first calls
 * UpdateDevice so the protocol array matches the list size. It then issues a series read for each
 * entry not yet marked IsComplete, pausing 50 ms after every entry. Dispose only resets the
 * completion flags, so the same list can be read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DeviceService;

namespace AutoWeighingSystem.Business.Common.GroupDevice
{
    public partial class MoreDeviceRead : IDisposable
    {
        public event DeviceActionEventArgs DeviceActionComplete;
        public List<MoreDeviceValue> moreDeviceValue;
        private string IP = "";
        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        private int Port = 500;
        private string StationNo = "";
        public bool isComplete { get; set; }

        public MoreDeviceRead(List<MoreDeviceValue> moreDeviceValue, string IP, int Port, string StationNo)
        {
            try
            {
                this.moreDeviceValue = moreDeviceValue;
                this.IP = IP;
                this.Port = Port;
                this.StationNo = StationNo;
                // A null or empty list leaves FpService null, and an empty list then makes reads
                // do nothing.
                if (moreDeviceValue != null && moreDeviceValue.Count > 0)
                {
                    FpService = new FatekProtocol[moreDeviceValue.Count];
                    for (int i = 0; i < moreDeviceValue.Count; i++)
                    {
                        FpService[i] = new FatekProtocol();
                        FpService[i].ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(MoreDeviceRead_ReadSeriesDataComplete);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        private void UpdateDevice()
        {
            try
            {
                if (moreDeviceValue != null && moreDeviceValue.Count > 0)
                {
                    // Rebuilds only when the size differs. For example, if the list grows from 3
                    // to 4 entries, four new instances are created and subscribed, and the old
                    // ones are dropped. A same-sized list with replaced entries reuses the
                    // existing instances by index.
                    if (FpService == null || FpService.Count() != moreDeviceValue.Count)
                    {
                        FpService = new FatekProtocol[moreDeviceValue.Count];
                        for (int i = 0; i < moreDeviceValue.Count; i++)
                        {
                            FpService[i] = new FatekProtocol();
                            FpService[i].ReadSeriesDataComplete += new DeviceService.NetWork.ReceiveEvent.PLCRespondHandler(MoreDeviceRead_ReadSeriesDataComplete);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }
        private FatekProtocol[] FpService;
        public void GetMoreDeviceValue()
        {
            try
            {
                UpdateDevice();
                // Entry i is always paired with FpService[i].
                for (int i = 0; i < moreDeviceValue.Count; i++)
                {
                    if (!moreDeviceValue[i].IsComplete)
                    {
                        // DataType 0 selects D_Register_Value_Read and any other value selects
                        // D_Register_Float_Read. The register count is Length * Step, so Length 5
                        // and Step 2 read 10 registers.
                        FpService[i].ReadSeriesData(IP, Port, StationNo, moreDeviceValue[i].DataType == 0 ? CommandCode.D_Register_Value_Read : CommandCode.D_Register_Float_Read, moreDeviceValue[i].IO_Address, moreDeviceValue[i].Length * moreDeviceValue[i].Step);
                    }
                    // The pause also runs for skipped entries, so four entries block the caller
                    // for at least 200 ms.
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        /// <summary>
        /// It clears only the flags; the FpService instances and their subscriptions stay in place.
        /// </summary>
        public void Dispose()
        {
            isComplete = false;
            moreDeviceValue.ForEach(ic => ic.IsComplete = false);
        }
        public delegate void DeviceActionEventArgs(List<MoreDeviceValue> moreDeviceValue);
    }
    /// <summary>
    /// One register block, shared by the read and write classes.
    /// </summary>
    public class MoreDeviceValue
    {
        /// <summary>
        /// Set by the completion handlers and cleared by Dispose; entries already marked are
        /// skipped on later passes.
        /// </summary>
        public bool IsComplete { get; set; }
        public string Title { get; set; }
        public string IO_Address { get; set; }
        /// <summary>
        /// Sent as the payload by MoreDeviceWrite.WriteMixedValue.
        /// </summary>
        public string[] Value { get; set; }
        public Dictionary<string, string> AddressValue
        {
            get;
            set;
        }
        /// <summary>
        /// Multiplied by Length to give the register count for a read.
        /// </summary>
        public int Step { get; set; }
        public int Length { get; set; }
        /// <summary>
        /// 0 selects the plain-value command, and any other value selects the float command.
        /// </summary>
        public int DataType { get; set; }
        public int Byte { get; set; }
        public int DecimalDigit { get; set; }
    }
}
