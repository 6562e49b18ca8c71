using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoWeighingSystem.Business.Common.GroupDevice;
using AutoWeighingSystem.Business.Common.SystemClass;
using DeviceService;
using Xunit;
using PlcStation = DeviceService.Device.DeviceService;

namespace AutoWeighingSystem.Tests
{
    public class DeviceTests
    {
        private const string IP = "127.0.0.1";
        private const int Port = 500;

        /// <summary>
        /// Polls every 20 ms and returns false once the deadline passes instead of throwing, so
        /// callers wrap it in Assert.True.
        /// </summary>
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

        /// <summary>
        /// Reads one address through the shared DeviceService instance, naming the station by IP
        /// and station number only.
        /// </summary>
        private static string Read(string stationNo, string address)
        {
            return PlcStation.GetIns().GetIOValue(new PlcStation { IP = IP, StationNo = stationNo }, address);
        }

        // The recheck read, with its points taken from the loaded device settings as AutomaticScales takes them:
        // each point's reply is scaled by its own decimal digits.
        [Fact]
        public void RecheckReadFillsEachPointsValueScaledByItsDecimalDigits()
        {
            var station = LoadDeviceXml.listDeviceServices_1.Single(s => s.Name == "Scale01");
            var points = station.listGroups.Single(g => g.Name == "HostMiddleCheck").listDevices;
            // The expected strings below pair raw 1234 with "12.34" and raw 50 with "0.5": a shift
            // of two places, with trailing zeros dropped.
            new FatekProtocol().WriteSeriesData(station.IP, station.Port, station.StationNo, CommandCode.W, points[0].IO_Address, new[] { "1234" });
            new FatekProtocol().WriteSeriesData(station.IP, station.Port, station.StationNo, CommandCode.W, points[1].IO_Address, new[] { "50" });
            var reader = new MoreDeviceRead(points.Select(d => new MoreDeviceValue
            {
                DataType = d.DataType, DecimalDigit = d.DecimalDigit, IO_Address = d.IO_Address, Length = d.Length, Step = d.Step, Title = d.Title
            }).ToList(), station.IP, station.Port, station.StationNo);
            List<MoreDeviceValue> result = null;
            // The event fires once the read completes, so result stays null until then and WaitFor
            // polls for it.
            reader.DeviceActionComplete += v => result = v;
            reader.GetMoreDeviceValue();

            Assert.True(WaitFor(() => result != null));
            Assert.Equal(new[] { "12.34" }, result[0].Value);
            Assert.Equal(new[] { "0.5" }, result[1].Value);
        }

        [Fact]
        public void PcRequestHandshakeRunsItsSequenceAndReportsCompletionOnce()
        {
            const string station = "92";
            // The titles map to consecutive coils: Start is M0010, Request M0011, Receive M0012
            // and Complete M0013.
            var group = new DeviceService.Device.Group
            {
                Name = "MeteringStart",
                listDevices = new[] { "Start", "Request", "Receive", "Complete" }
                    .Select((t, i) => new DeviceService.Device.Device { Title = t, IO_Address = "M00" + (10 + i), Length = 1, Step = 1 }).ToList()
            };
            var handshake = new PCRequestHandshake(group, "1", IP, Port, station);
            var completions = new List<string>();
            // Completions may arrive on another thread, so the handler adds under a lock.
            handshake.DeviceActionComplete += a => { lock (completions) completions.Add(a); };

            handshake.DeviceAction();

            // the PLC sees Start and Request ON, answers Receive ON, and Complete stays OFF
            Assert.True(WaitFor(() => Read(station, "M0010") == "1" && Read(station, "M0011") == "1"));
            // Plays the PLC's part by turning Receive on.
            new FatekProtocol().WriteSeriesData(IP, Port, station, CommandCode.W, "M0012", new[] { "1" });

            Assert.True(WaitFor(() => completions.Count > 0));
            // The pause leaves room for a second completion report, which the next assertion rules
            // out. After that, Request and Start must both be back at 0.
            Thread.Sleep(1500);
            Assert.Equal(new[] { "0" }, completions);
            Assert.Equal("0", Read(station, "M0011"));
            Assert.Equal("0", Read(station, "M0010"));
        }
    }
}
