using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using Xunit;
using Group = DeviceService.Device.Group;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// MixerStation and RubberScales are WPF controls. What they rest on is checked here the way they
    /// use it: one point of a shipped device group is read through MoreDeviceRead, and each address of
    /// the reply is mapped back through another group of the same station.
    /// </summary>
    [Collection("Database")]
    public class MixerTests
    {
        private static Group GroupOf(string station, string group)
        {
            return LoadDeviceXml.listDeviceServices_1.Single(s => s.Name == station).listGroups.Single(g => g.Name == group);
        }

        private static List<string> MappedAddresses(string station, string readGroup, string title, string mappedGroup)
        {
            var ds = LoadDeviceXml.listDeviceServices_1.Single(s => s.Name == station);
            var d = GroupOf(station, readGroup).listDevices.Single(t => t.Title == title);
            var read = new MoreDeviceRead(new List<MoreDeviceValue>
            {
                new MoreDeviceValue { Title = d.Title, IO_Address = d.IO_Address, DataType = d.DataType, Length = d.Length, Step = d.Step }
            }, ds.IP, ds.Port, ds.StationNo);
            List<MoreDeviceValue> result = null;
            read.DeviceActionComplete += v => result = v;
            read.GetMoreDeviceValue();
            for (int i = 0; result == null && i < 500; i++) Thread.Sleep(20);
            var mapped = GroupOf(station, mappedGroup).listDevices.Select(m => m.IO_Address).ToList();
            return result[0].AddressValue.Keys.Where(mapped.Contains).ToList();
        }

        // MixerStation's realtime and upload reads: every alarm, state and parameter point reaches its title.
        [Theory]
        [InlineData("MixerRealTime", "MixerAlarm", "MixerAlarm")]
        [InlineData("MixerRealTime", "MixerState", "MixerState")]
        [InlineData("MixerRealTime", "MixerRealTimeParameter", "MixerRealTimeParameter")]
        [InlineData("UpLoadMixerParameter", "UpLoadMixerProcessParameter", "UpLoadMixerProcessParameter")]
        public void MixerReadCoversEveryPointOfItsGroup(string readGroup, string title, string mappedGroup)
        {
            Assert.Equal(GroupOf("MixerScale01", mappedGroup).listDevices.Count,
                MappedAddresses("MixerScale01", readGroup, title, mappedGroup).Count);
        }

        // RubberScales completes the material in metering once for each conduit address in the weight
        // reply: more than one would end the section after its first material.
        [Fact]
        public void RubberWeightReadReturnsOneConduit()
        {
            Assert.Single(MappedAddresses("Scale01", "RubberGetWeighings", "Weighings", "RubberConduitNo"));
        }
    }
}
