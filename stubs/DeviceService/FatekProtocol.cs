// Stand-in for the Fatek PLC driver (DeviceService.FatekProtocol): no PLC is reached; every station's
// registers live in memory, and each request is answered on a worker thread like a network reply.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceService.NetWork.ReceiveEvent;

namespace DeviceService
{
    public enum CommandCode
    {
        CRd, D_Register_Float_Read, D_Register_Value_Read, DateReading, ExraBits, FATEK_FP_READ_DATA_REGISTER,
        FATEK_FP_READ_REGISTER, FATEK_FP_WRITE_DATA_REGISTER, FATEK_FP_WRITE_DISCRETE, FATEK_FP_WRITE_REGISTER,
        FatekReadSeries, FatekWriteSeries, ForceOnCoilDataZone, Force_Write_Enable, ForcedSET, LoopBack3,
        M_Register_Float_Write, M_Register_Write, PLC, PcReadDataWord, PcWirteDataByte, R, RR, ReadRegistValue, W,
        WriteDWords, WriteDecimalValue, WriteMultipleRegisters, WriteSignalValue, XW, 写入连续寄存器, 设置PC位
    }

    /// <summary>
    /// The registers of the PLC stations, one table per IP and station number, so every protocol
    /// object that talks to the same station sees the same values. A register never written reads "0".
    /// </summary>
    internal static class PlcStation
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> stations =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();

        internal static ConcurrentDictionary<string, string> Registers(string ip, string stationNo)
        {
            return stations.GetOrAdd(ip + "#" + stationNo, k => new ConcurrentDictionary<string, string>());
        }

        /// <summary>The address <paramref name="offset"/> places after <paramref name="start"/>, same width: M0100 + 2 = M0102.</summary>
        internal static string Address(string start, int offset)
        {
            Match m = Regex.Match(start ?? "", @"^(.*?)(\d+)$");
            if (offset == 0 || !m.Success) return offset == 0 ? start : start + offset;
            return m.Groups[1].Value + (long.Parse(m.Groups[2].Value) + offset).ToString().PadLeft(m.Groups[2].Value.Length, '0');
        }

        /// <summary>Answers after a network round trip, on a worker thread, as the PLC's reply would come.</summary>
        internal static void Reply(System.Action answer)
        {
            Task.Delay(20).ContinueWith(t => answer());
        }

        internal static string Read(ConcurrentDictionary<string, string> registers, string address)
        {
            string value;
            return registers.TryGetValue(address, out value) ? value : "0";
        }
    }

    /// <summary>
    /// The protocol object. Callers create FatekProtocol and cast it to FatekProtocolYH for some
    /// requests, so FatekProtocolYH is the base that holds the requests and their events.
    /// </summary>
    public class FatekProtocolYH
    {
        public event PLCRespondHandler WriteSeriesDataComplete;
        public event PLCRespondHandler ReadSeriesDataComplete;
        public event PLCRespondHandler WriteMixedDataComplete;
        public event PLCRespondHandler ReadMixedDataComplete;
        public event PLCRespondHandler LoopBackComplete;

        /// <summary>Writes values[i] to the i-th register from startAddress; the reply gives each address written the PLC's "0" (no error).</summary>
        public void WriteSeriesData(string ip, int port, string stationNo, CommandCode cmd, string startAddress, string[] values)
        {
            var registers = PlcStation.Registers(ip, stationNo);
            var reply = new Dictionary<string, string>();
            for (int i = 0; i < values.Length; i++)
            {
                registers[PlcStation.Address(startAddress, i)] = values[i];
                reply[PlcStation.Address(startAddress, i)] = "0";
            }
            PlcStation.Reply(() => WriteSeriesDataComplete?.Invoke(this, reply));
        }

        public void ReadSeriesData(string ip, int port, string stationNo, CommandCode cmd, string startAddress, int length)
        {
            var registers = PlcStation.Registers(ip, stationNo);
            var reply = new Dictionary<string, string>();
            for (int i = 0; i < length; i++)
                reply[PlcStation.Address(startAddress, i)] = PlcStation.Read(registers, PlcStation.Address(startAddress, i));
            PlcStation.Reply(() => ReadSeriesDataComplete?.Invoke(this, reply));
        }

        /// <summary>Writes address/value pairs: pairs[i, 0] is the address, pairs[i, 1] the value.</summary>
        public void WriteMixedData(string ip, int port, string stationNo, CommandCode cmd, string[,] pairs)
        {
            var registers = PlcStation.Registers(ip, stationNo);
            var reply = new Dictionary<string, string>();
            for (int i = 0; i < pairs.GetLength(0); i++)
            {
                registers[pairs[i, 0]] = pairs[i, 1];
                reply[pairs[i, 0]] = "0";
            }
            PlcStation.Reply(() => WriteMixedDataComplete?.Invoke(this, reply));
        }

        public void ReadMixedData(string ip, int port, string stationNo, CommandCode cmd, string[] addresses)
        {
            var registers = PlcStation.Registers(ip, stationNo);
            var reply = new Dictionary<string, string>();
            foreach (string address in addresses)
                reply[address] = PlcStation.Read(registers, address);
            PlcStation.Reply(() => ReadMixedDataComplete?.Invoke(this, reply));
        }

        /// <summary>Echoes the text back while the station is configured (IP and station number given); otherwise no reply comes.</summary>
        public void LoopBack(string ip, int port, string stationNo, CommandCode cmd, string text)
        {
            if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(stationNo)) return;
            var reply = new Dictionary<string, string> { { "LoopBack", text } };
            PlcStation.Reply(() => LoopBackComplete?.Invoke(this, reply));
        }
    }

    public class FatekProtocol : FatekProtocolYH
    {
    }
}
