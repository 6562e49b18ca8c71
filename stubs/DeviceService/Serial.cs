// Stand-in for the serial-port and LED-board drivers (DeviceService.NetRs232, LEDDeviceService.LEDProtocol):
// no port or board is opened; what is sent is accepted, and nothing arrives unless a device sends it.
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;

namespace DeviceService
{
    /// <summary>A serial barcode scanner; DataReceived brings each scanned text.</summary>
    public class NetRs232
    {
        public event NetWork.ReceiveEvent.StringDataReceivedHandler DataReceived;

        public NetRs232(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
        }

        public void Open()
        {
        }
    }
}

namespace DeviceService.NetWork.ReceiveEvent
{
    public delegate void StringDataReceivedHandler(object sender, string data);
}

namespace LEDDeviceService
{
    public enum CommandCode { LED_WRITE_CONTENT, LED_WRITE_TITLE }

    /// <summary>An LED board: each text sent is accepted and the board answers "OK" for its row on a worker thread.</summary>
    public class LEDProtocol
    {
        public event NetWork.ReceiveEvent.PLCRespondHandler WriteDataComplete;

        public void WriteData(string ip, int port, string text, CommandCode cmd, string row)
        {
            var reply = new Dictionary<string, string> { { row, "OK" } };
            Task.Run(() => WriteDataComplete?.Invoke(this, reply));
        }
    }
}

namespace LEDDeviceService.NetWork.ReceiveEvent
{
    public delegate void PLCRespondHandler(object sender, Dictionary<string, string> pointValue);
}
