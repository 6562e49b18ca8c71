// Stand-in for the OPC driver libraries DeviceService (IOPCServer/IOPCGroup, Dountdown) and DeviceOpcNetEx:
// no OPC server is reached; each server's items live in memory and every request is answered on a
// worker thread like the server's callbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceService;
using DeviceService.Device;
using DeviceService.NetWork.ReceiveEvent;

namespace DeviceService
{
    public interface IOPCServer
    {
        event ServerShutDownArgs ServerShutDown;
        bool ConnectRemoteServer(Server<Channel<Group<Item>>> server);
        void DisConnectRemoteServer();
        IOPCGroup CreateGroup(Channel<Group<Item>> channel, string groupName, DataChangeEventHandler dataChange = null);
        bool ExistGroup(string key);
        bool RemoveGroup(string key);
    }

    public interface IOPCGroup
    {
        event AsyncWriteCompleteEventHandler AsyncWriteComplete;
        event AsyncReadCompleteEventHandler AsyncReadComplete;
        Group<Item> DeviceGroup { get; }
        void AsyncWrite(Item[] items, int transactionID);
        void AsyncRead(object serverHandles, int transactionID);
        Item[] SyncRead(object serverHandles);
        void ResetDeviceGroupValue();
    }

    /// <summary>Counts down a number of seconds on a timer thread, then raises TimeElapsedComplete once; Start restarts it.</summary>
    public class Dountdown
    {
        public event DountdownEventArgs TimeElapsedComplete;
        private readonly Timer timer;
        private readonly int seconds;

        public Dountdown(int seconds)
        {
            this.seconds = seconds;
            timer = new Timer(s => TimeElapsedComplete?.Invoke(new object[0]));
        }

        public void Start()
        {
            timer.Change(seconds * 1000, Timeout.Infinite);
        }
    }

    /// <summary>The items of one OPC server (by IP and server name) and the subscribed groups told of their changes.</summary>
    internal class OpcItemTable
    {
        private static readonly ConcurrentDictionary<string, OpcItemTable> servers = new ConcurrentDictionary<string, OpcItemTable>();
        public readonly ConcurrentDictionary<string, object> Values = new ConcurrentDictionary<string, object>();
        public readonly List<Action<string[]>> Subscribers = new List<Action<string[]>>();

        public static OpcItemTable Of(string ip, string serverName)
        {
            return servers.GetOrAdd(ip + "#" + serverName, k => new OpcItemTable());
        }

        public object Read(string itemID)
        {
            object value;
            return itemID != null && Values.TryGetValue(itemID, out value) ? value : 0;
        }

        public void Write(IEnumerable<KeyValuePair<string, object>> values)
        {
            var ids = new List<string>();
            foreach (var v in values.Where(v => v.Key != null)) { Values[v.Key] = v.Value; ids.Add(v.Key); }
            Action<string[]>[] subscribers;
            lock (Subscribers) subscribers = Subscribers.ToArray();
            foreach (var s in subscribers) s(ids.ToArray());
        }
    }
}

namespace DeviceOpcNetEx
{
    public class Server : IOPCServer
    {
        public event ServerShutDownArgs ServerShutDown;
        private OpcItemTable table;
        private readonly ConcurrentDictionary<string, OpcGroup> groups = new ConcurrentDictionary<string, OpcGroup>();

        public bool ConnectRemoteServer(Server<Channel<Group<Item>>> server)
        {
            if (server == null) return false;
            table = OpcItemTable.Of(server.RemoteIP, server.ServerName);
            return true;
        }

        public void DisConnectRemoteServer()
        {
            foreach (string key in groups.Keys.ToList()) RemoveGroup(key);
            table = null;
        }

        /// <summary>Adds the group named in the channel's settings under the key "channel_group"; null when the channel has no such group.</summary>
        public IOPCGroup CreateGroup(Channel<Group<Item>> channel, string groupName, DataChangeEventHandler dataChange = null)
        {
            Group<Item> config = channel?.ListItems?.FirstOrDefault(g => g.Name == groupName);
            if (table == null || config == null) return null;
            var group = new OpcGroup(table, config, dataChange);
            groups[channel.Name + "_" + groupName] = group;
            return group;
        }

        public bool ExistGroup(string key)
        {
            return groups.ContainsKey(key);
        }

        public bool RemoveGroup(string key)
        {
            OpcGroup group;
            if (!groups.TryRemove(key, out group)) return false;
            group.Unsubscribe();
            return true;
        }
    }

    internal class OpcGroup : IOPCGroup
    {
        public event AsyncWriteCompleteEventHandler AsyncWriteComplete;
        public event AsyncReadCompleteEventHandler AsyncReadComplete;
        public Group<Item> DeviceGroup { get; private set; }
        private readonly OpcItemTable table;
        private readonly Action<string[]> onChange;

        /// <summary>A subscribed group gets its first values at once and later every change of its items, whoever wrote them.</summary>
        public OpcGroup(OpcItemTable table, Group<Item> config, DataChangeEventHandler dataChange)
        {
            this.table = table;
            DeviceGroup = config;
            if (dataChange == null) return;
            onChange = ids =>
            {
                Item[] changed = DeviceGroup.ListItems.Where(i => ids.Contains(i.ItemID)).ToArray();
                if (changed.Length == 0) return;
                foreach (Item item in changed) item.Value = table.Read(item.ItemID);
                Task.Run(() => dataChange(DeviceGroup.TransactionID, DeviceGroup.TransactionID, changed));
            };
            lock (table.Subscribers) table.Subscribers.Add(onChange);
            onChange(DeviceGroup.ListItems.Select(i => i.ItemID).ToArray());
        }

        public void Unsubscribe()
        {
            lock (table.Subscribers) table.Subscribers.Remove(onChange);
        }

        /// <summary>An item written without its ItemID is the group's item of the same client handle.</summary>
        public void AsyncWrite(Item[] items, int transactionID)
        {
            table.Write(items.Select(i => new KeyValuePair<string, object>(i.ItemID ?? DeviceGroup.ListItems.Where(g => g.ClientHandle == i.ClientHandle).Select(g => g.ItemID).FirstOrDefault(), i.Value)));
            Task.Run(() => AsyncWriteComplete?.Invoke(items, transactionID));
        }

        public void AsyncRead(object serverHandles, int transactionID)
        {
            Item[] items = SyncRead(serverHandles);
            Task.Run(() => AsyncReadComplete?.Invoke(items, transactionID));
        }

        public Item[] SyncRead(object serverHandles)
        {
            foreach (Item item in DeviceGroup.ListItems) item.Value = table.Read(item.ItemID);
            return DeviceGroup.ListItems.ToArray();
        }

        public void ResetDeviceGroupValue()
        {
            foreach (Item item in DeviceGroup.ListItems) item.Value = null;
        }
    }
}
