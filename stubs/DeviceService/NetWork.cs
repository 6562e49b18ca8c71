// Stand-in for the PLC/OPC driver library DeviceService: the event delegates its callers hook.
using System.Collections.Generic;

namespace DeviceService.NetWork.ReceiveEvent
{
    /// <summary>Reply of a PLC request: IO address -> value (hex text, as the PLC sends it).</summary>
    public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);
    public delegate void DountdownEventArgs(object[] ActionEventArgs);
    public delegate void ServerShutDownArgs(string Reason);
    public delegate void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Device.Item[] values);
    public delegate void AsyncWriteCompleteEventHandler(Device.Item[] ItemValues, object requestHandle);
    public delegate void AsyncReadCompleteEventHandler(Device.Item[] ItemValues, object requestHandle);
}
