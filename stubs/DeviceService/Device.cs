// Stand-in for the PLC/OPC driver library DeviceService: its device-point model (PLC stations and their
// point groups of 001, and the OPC server/channel/group/item model of 002).
using System.Collections.Generic;

namespace DeviceService.Device
{
    /// <summary>One PLC station and its point groups (DeviceSettings.xml).</summary>
    public class DeviceService
    {
        private static readonly DeviceService ins = new DeviceService();

        public string IP { get; set; }
        public int Port { get; set; }
        public string StationNo { get; set; }
        public string Name { get; set; }
        public string LineNo { get; set; }
        public List<Group> listGroups { get; set; }

        public static DeviceService GetIns()
        {
            return ins;
        }

        /// <summary>The current value of one point of the station <paramref name="conn"/>, as the PLC sends it (hex text).</summary>
        public string GetIOValue(DeviceService conn, string ioAddress)
        {
            return PlcStation.Read(PlcStation.Registers(conn.IP, conn.StationNo), ioAddress);
        }
    }

    public class Group
    {
        public string Name { get; set; }
        public string Sort { get; set; }
        public List<Device> listDevices { get; set; }
    }

    public class Device
    {
        public string IO_Address { get; set; }
        public string Title { get; set; }
        public int Length { get; set; }
        public int Step { get; set; }
        public int DecimalDigit { get; set; }
        public int DataType { get; set; }
        public int Byte { get; set; }
    }

    /// <summary>An OPC server and its channels (OPCDeviceSettings.xml).</summary>
    public class Server<TChannel>
    {
        public string Name { get; set; }
        public string ServerName { get; set; }
        public string RemoteIP { get; set; }
        public bool DefaultGroupIsActive { get; set; }
        public float DefaultGroupDeadband { get; set; }
        public int DefaultGroupUpdateRate { get; set; }
        public List<TChannel> ListItems { get; set; }
    }

    public class Channel<TGroup>
    {
        public string Name { get; set; }
        public string LineNo { get; set; }
        public List<TGroup> ListItems { get; set; }
    }

    public class Group<TItem>
    {
        public string Name { get; set; }
        public int TransactionID { get; set; }
        public bool DataChange { get; set; }
        public bool Read { get; set; }
        public bool Write { get; set; }
        public bool IsSubscribed { get; set; }
        public int UpdateRate { get; set; }
        public List<TItem> ListItems { get; set; }
    }

    /// <summary>One OPC item; Value holds what was last read from or is to be written to the server.</summary>
    public class Item
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int ClientHandle { get; set; }
        public int ServerHandle { get; set; }
        public int DecimalDigit { get; set; }
        public int Byte { get; set; }
        public object Value { get; set; }
        public string Quality { get; set; } = "good";
        public bool ResultID { get; set; } = true;

        public bool BooleanValue
        {
            get { return Value != null && (Value.ToString() == "1" || Value.ToString().ToLower() == "true"); }
        }

        public int DecimalValue
        {
            get { double d; return Value != null && double.TryParse(Value.ToString(), out d) ? (int)d : 0; }
        }
    }
}
