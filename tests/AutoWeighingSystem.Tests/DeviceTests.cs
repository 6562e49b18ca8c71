using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoWeighingSystem.Business.Common.GroupDevice;
using DeviceService;
using Xunit;
using PlcStation = DeviceService.Device.DeviceService;
using Settings001 = AutoWeighingSystem.Business.Common.SystemClass.LoadDeviceXml;
using Settings002 = OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass.LoadDeviceXml;

namespace AutoWeighingSystem.Tests
{
    public class DeviceTests
    {
        private const string IP = "127.0.0.1";
        private const int Port = 500;

        private static bool WaitFor(Func<bool> condition, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        private static string Read(string stationNo, string address)
        {
            return PlcStation.GetIns().GetIOValue(new PlcStation { IP = IP, StationNo = stationNo }, address);
        }

        [Fact]
        public void BatchWriteThenBatchReadCompleteWithTheValuesWritten()
        {
            var written = new List<MoreDeviceValue>
            {
                new MoreDeviceValue { IO_Address = "R00010", DataType = 0, Value = new[] { "000A", "000B" } },
                new MoreDeviceValue { IO_Address = "R00020", DataType = 0, Value = new[] { "0001" } },
            };
            var writer = new MoreDeviceWrite(written, IP, Port, "91");
            int writes = 0;
            writer.DeviceActionComplete += v => Interlocked.Increment(ref writes);
            writer.WriteMixedValue();
            Assert.True(WaitFor(() => writer.isComplete));

            var read = new List<MoreDeviceValue>
            {
                new MoreDeviceValue { Title = "Speeds", IO_Address = "R00010", DataType = 0, Length = 2, Step = 1 },
                new MoreDeviceValue { Title = "Flag", IO_Address = "R00020", DataType = 0, Length = 1, Step = 1 },
            };
            var reader = new MoreDeviceRead(read, IP, Port, "91");
            List<MoreDeviceValue> result = null;
            reader.DeviceActionComplete += v => result = v;
            reader.GetMoreDeviceValue();

            Assert.True(WaitFor(() => result != null));
            Assert.Equal(1, writes);
            Assert.Equal(new[] { "000A", "000B" }, result[0].AddressValue.Values);
            Assert.Equal(new[] { "R00010", "R00011" }, result[0].AddressValue.Keys);
            Assert.Equal("0001", result[1].AddressValue["R00020"]);
        }

        [Fact]
        public void PcRequestHandshakeRunsItsSequenceAndReportsCompletionOnce()
        {
            const string station = "92";
            var group = new DeviceService.Device.Group
            {
                Name = "MeteringStart",
                listDevices = new[] { "Start", "Request", "Receive", "Complete" }
                    .Select((t, i) => new DeviceService.Device.Device { Title = t, IO_Address = "M00" + (10 + i), Length = 1, Step = 1 }).ToList()
            };
            var handshake = new PCRequestHandshake(group, "1", IP, Port, station);
            var completions = new List<string>();
            handshake.DeviceActionComplete += a => { lock (completions) completions.Add(a); };

            handshake.DeviceAction();

            // the PLC sees Start and Request ON, answers Receive ON, and Complete stays OFF
            Assert.True(WaitFor(() => Read(station, "M0010") == "1" && Read(station, "M0011") == "1"));
            new FatekProtocol().WriteSeriesData(IP, Port, station, CommandCode.W, "M0012", new[] { "1" });

            Assert.True(WaitFor(() => completions.Count > 0));
            Thread.Sleep(1500);
            Assert.Equal(new[] { "0" }, completions);
            Assert.Equal("0", Read(station, "M0011"));
            Assert.Equal("0", Read(station, "M0010"));
        }
    }

    [Collection("Database")]
    public class DeviceSettingsTests
    {
        [Fact]
        public void PlcSettingsLoadIntoStationsGroupsAndPoints()
        {
            var scale = Settings001.listDeviceServices_1.Single(s => s.Name == "Scale01");
            var packing = Settings001.listDeviceServices.Single(s => s.Name == "DSPackingScale");

            Assert.Equal(new[] { "Scale01", "MixerScale01", "DSPackingScale" }, Settings001.listDeviceServices_1.Select(s => s.Name));
            Assert.Equal(500, scale.Port);
            Assert.Equal(new[] { "Start", "Request", "Receive", "Complete" },
                scale.listGroups.Single(g => g.Name == "HostMeteringStart").listDevices.Select(d => d.Title));
            Assert.Equal("500", packing.Port);
            Assert.Equal(10, packing.listGroups.Single(g => g.Name == "PackingScale").listDevices.Single(d => d.Title == "PackingWorkOrder").Length);
        }

        [Fact]
        public void OpcSettingsLoadIntoServerChannelGroupsAndItems()
        {
            var server = Settings002.listDeviceServicesEx.Single(s => s.Name == "Scale01");
            var channel = server.ListItems.Single(c => c.LineNo == "1");
            var check = channel.ListItems.Single(g => g.Name == "CheckScale");

            Assert.Equal("127.0.0.1", server.RemoteIP);
            Assert.Equal(28, check.ListItems.Count);
            Assert.Equal(0, check.ListItems.Single(i => i.ClientHandle == 13).Byte);
            Assert.True(check.Read && check.Write && check.IsSubscribed);
        }
    }
}
