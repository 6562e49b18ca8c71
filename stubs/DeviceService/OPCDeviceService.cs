// Stand-in for the older OPC driver library OPCDeviceService: no OPC server is reached; each server object
// keeps its items in memory and answers with the OPC Automation callback shapes (1-based arrays, quality 192).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OPCDeviceService.Device
{
    public class Server
    {
        public string Name { get; set; }
        public string ServerName { get; set; }
        public string ServerIP { get; set; }
        public string ChannelName { get; set; }
        public bool DefaultGroupIsActive { get; set; }
        public float DefaultGroupDeadband { get; set; }
        public int DefaultGroupUpdateRate { get; set; }
        public List<Group> listGroups { get; set; }
    }

    public class Group
    {
        public string Name { get; set; }
        public int TransactionID { get; set; }
        public bool IsSubscribed { get; set; }
        public bool Read { get; set; }
        public bool Write { get; set; }
        public bool DataChange { get; set; }
        public int UpdateRate { get; set; }
        public List<Item> listItems { get; set; }
    }

    public class Item
    {
        public string Name { get; set; }
        public string ItemID { get; set; }
        public string Type { get; set; }
        public int ServerHandle { get; set; }
        public int ClientHandle { get; set; }
        public int DecimalDigit { get; set; }
        public int Byte { get; set; }
    }
}

namespace OPCDeviceService
{
    /// <summary>A connected OPC server: its groups and the values of their items.</summary>
    public class Server
    {
        public List<Group> ListOPCGroups { get; } = new List<Group>();
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal int LastServerHandle;
    }

    public class Group
    {
        public delegate void DataChangeEventHandler(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps);
        public delegate void AsyncReadCompleteEventHandler(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps, ref Array Errors);
        public event DataChangeEventHandler DataChange;
        public event AsyncReadCompleteEventHandler AsyncReadComplete;

        private readonly Server server;
        /// <summary>The group's settings; opcGroup.Name is the group name.</summary>
        public Device.Group opcGroup { get; private set; }
        public Device.Item[] DeviceItem { get; private set; }

        public Group(Server server, Device.Group config)
        {
            this.server = server;
            opcGroup = config;
            DeviceItem = config.listItems.ToArray();
            lock (server) server.ListOPCGroups.Add(this);
        }

        /// <summary>Adds the items to the server (each gets its server handle); a subscribed group then gets its first values.</summary>
        public void InitLoad()
        {
            lock (server) foreach (Device.Item item in DeviceItem) item.ServerHandle = ++server.LastServerHandle;
            if (opcGroup.IsSubscribed) Changed(DeviceItem);
        }

        /// <summary>Writes server handle -> value; every subscribed group holding a written item is told of the change.</summary>
        public void AsyncWrite(Dictionary<int, object> values, int transactionID)
        {
            var written = new List<string>();
            lock (server)
                foreach (var v in values)
                {
                    Device.Item item = DeviceItem.FirstOrDefault(i => i.ServerHandle == v.Key);
                    if (item != null) { server.Values[item.ItemID ?? ""] = v.Value; written.Add(item.ItemID); }
                }
            foreach (Group group in server.ListOPCGroups.ToArray().Where(g => g.opcGroup.IsSubscribed))
                group.Changed(group.DeviceItem.Where(i => written.Contains(i.ItemID)).ToArray());
        }

        public void AsyncRead(int[] serverHandles, int transactionID)
        {
            Device.Item[] items = DeviceItem.Where(i => serverHandles.Contains(i.ServerHandle)).ToArray();
            Array handles = Handles(items), values = ValuesOf(items), qualities = Qualities(items), stamps = Stamps(items), errors = Errors(items);
            Task.Run(() => AsyncReadComplete?.Invoke(transactionID, items.Length, ref handles, ref values, ref qualities, ref stamps, ref errors));
        }

        private void Changed(Device.Item[] items)
        {
            if (items.Length == 0) return;
            Array handles = Handles(items), values = ValuesOf(items), qualities = Qualities(items), stamps = Stamps(items);
            Task.Run(() => DataChange?.Invoke(opcGroup.TransactionID, items.Length, ref handles, ref values, ref qualities, ref stamps));
        }

        private static Array OneBased<T>(Device.Item[] items, Func<Device.Item, T> value)
        {
            Array array = Array.CreateInstance(typeof(T), new[] { items.Length }, new[] { 1 });
            for (int i = 0; i < items.Length; i++) array.SetValue(value(items[i]), i + 1);
            return array;
        }

        private Array Handles(Device.Item[] items) { return OneBased(items, i => i.ClientHandle); }
        private Array Qualities(Device.Item[] items) { return OneBased(items, i => 192); }
        private Array Stamps(Device.Item[] items) { return OneBased(items, i => DateTime.Now); }
        private Array Errors(Device.Item[] items) { return OneBased(items, i => 0); }

        /// <summary>A value never written reads as 0, or false for an on/off item (Byte 0).</summary>
        private Array ValuesOf(Device.Item[] items)
        {
            lock (server)
                return OneBased<object>(items, i => server.Values.ContainsKey(i.ItemID ?? "") ? server.Values[i.ItemID ?? ""] : i.Byte == 0 ? (object)false : 0);
        }
    }
}
