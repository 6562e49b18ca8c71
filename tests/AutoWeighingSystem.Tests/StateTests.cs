/*
 * Covers settings and alarm state that live in static classes. The settings test writes four
 * appSettings keys into a temporary copy of the test config and starts a new AppDomain on it. It
 * reads SystemSetting's parsed values back through SettingsProbe, so each row gets a fresh static
 * initialisation. The alarm tests flip properties of the shared RealTimeValue.MachineAlarm, whose
 * setters write to t_MFG_AlarmRecord and update each scale's ScaleAlarm flag. They lower every
 * flag in finally blocks so that later tests start with no alarms raised.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AutoWeighingSystem.Business.Common.SystemClass;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    public class StateTests
    {
        /// <summary>
        /// Each row loads SystemSetting from its own App.config (the test one with the four keys
        /// replaced; null leaves the key out) in a fresh AppDomain, so its static constructor runs
        /// as the program runs it.
        /// </summary>
        [Theory]
        [InlineData("A:Y:N:Y:Y,B:N:Y:N:N", "A:12.5,B:8", "PPL", "YN", "A=YNYY;B=NYNN", "A=12.5;B=8", "PPL", "YN")]
        // a piece with too few parts is skipped; a repeated name or a bad number ends the list there
        [InlineData("A:Y:N,B:N:Y:N:N,B:Y:Y:Y:Y,C:Y:Y:Y:Y", "A:12.5,B,C:x,D:1", "P", "", "B=NYNN", "A=12.5", "P", "")]
        // a missing key stops the loader: the keys read after it stay unset
        [InlineData("A:Y:N:Y:Y", "A:1", null, "Y", null, null, null, null)]
        public void SystemSettingParsesItsCompositeKeys(string rubberCheck, string eachWeight, string scaleType, string blankingWay,
            string checks, string weights, string scales, string blanking)
        {
            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            XElement appSettings = config.Root.Element("appSettings");
            foreach (var key in new[] { Tuple.Create("RubberCheck", rubberCheck), Tuple.Create("EachWeight", eachWeight), Tuple.Create("ScaleType", scaleType), Tuple.Create("BlankingWay", blankingWay) })
            {
                // Drops any existing entry for the key first, so the key appears once with the
                // row's value, or not at all when the value is null.
                appSettings.Elements("add").Where(e => (string)e.Attribute("key") == key.Item1).Remove();
                if (key.Item2 != null) appSettings.Add(new XElement("add", new XAttribute("key", key.Item1), new XAttribute("value", key.Item2)));
            }
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            config.Save(file);
            // Uses the same base directory so the new domain finds the test and program
            // assemblies; only the configuration file differs.
            AppDomain domain = AppDomain.CreateDomain("SystemSetting", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file });
            try
            {
                // SettingsProbe derives from MarshalByRefObject, so the instance lives in the new
                // domain and Read runs there; its string array comes back by value.
                var probe = (SettingsProbe)domain.CreateInstanceAndUnwrap(typeof(SettingsProbe).Assembly.FullName, typeof(SettingsProbe).FullName);
                // In the first row, A:Y:N:Y:Y becomes A=YNYY and A:12.5,B:8 becomes A=12.5;B=8. In
                // the third row all four values come back null, although only ScaleType is left
                // out.
                Assert.Equal(new[] { checks, weights, scales, blanking }, probe.Read());
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(file);
            }
        }
    }

    [Collection("Database")]
    public class AlarmStoreTests
    {

        [Fact]
        public void AlarmRaisedOnMachineAlarmIsStoredWithTheCurrentOrderAndBatch()
        {
            using (TestDb.Tables("t_MFG_AlarmRecord"))
            {
                RealTimeValue.currentProductionNotify.WorkOrderNo = "WO-ALARM";
                RealTimeValue.currentProductionNotify.CurrentBatch = 3;
                try
                {
                    // Raising the flag is what stores the record, and the order number and batch
                    // set above are copied into it.
                    RealTimeValue.MachineAlarm.HostTimeout = true;
                }
                finally
                {
                    RealTimeValue.MachineAlarm.HostTimeout = false;
                    RealTimeValue.currentProductionNotify.Dispose();
                }
                // Single also shows that lowering the flag in the finally block added no second
                // record.
                DataRow row = TestDb.Table("SELECT AlarmGroup, AlarmCode, WorkOrderNo, Batch FROM t_MFG_AlarmRecord").Rows.Cast<DataRow>().Single();
                Assert.Equal(new object[] { "1", "A085", "WO-ALARM", 3 }, row.ItemArray);
            }
        }
    }

    [Collection("Database")]
    public class ScaleAlarmTests
    {
        /// <summary>
        /// A scale's alarm flag stays up while another alarm of that scale is listed, and falls with its last one.
        /// </summary>
        [Fact]
        public void ScaleAlarmFlagFallsWithTheLastAlarmOfItsScale()
        {
            var alarm = RealTimeValue.MachineAlarm;
            using (TestDb.Tables("t_MFG_AlarmRecord"))
            {
                try
                {
                    alarm.HostMeteringOverproof_NO_1 = alarm.TheMainFanMotorOverload_01 = true;
                    alarm.LiquidMeteringOverproof_NO_1 = alarm.LiquidMeteringOverproof_NO_11 = true;
                    // Each scale still has one alarm raised: the fan overload on the host side and
                    // NO_1 on the liquid side, so both flags stay up.
                    alarm.HostMeteringOverproof_NO_1 = alarm.LiquidMeteringOverproof_NO_11 = false;
                    Assert.True(RealTimeValue.HostRealTimeValue.ScaleAlarm);
                    Assert.True(RealTimeValue.LiquidRealTimeValue.ScaleAlarm);

                    alarm.TheMainFanMotorOverload_01 = alarm.LiquidMeteringOverproof_NO_1 = false;
                    Assert.False(RealTimeValue.HostRealTimeValue.ScaleAlarm);
                    Assert.False(RealTimeValue.LiquidRealTimeValue.ScaleAlarm);
                }
                finally
                {
                    // Lowers all four flags whatever the assertions did, since MachineAlarm is
                    // shared by every test.
                    alarm.HostMeteringOverproof_NO_1 = alarm.TheMainFanMotorOverload_01 = false;
                    alarm.LiquidMeteringOverproof_NO_1 = alarm.LiquidMeteringOverproof_NO_11 = false;
                }
            }
        }
    }

    public class SettingsProbe : MarshalByRefObject
    {
        public string[] Read()
        {
            // Assembly resolve handlers belong to one AppDomain, so the new domain needs its own;
            // SystemSetting's loader names MessageBox.
            WpfOnMono.Install();
            Func<bool, string> yn = b => b ? "Y" : "N";
            // A null value stays null, so a setting that was never set can be told apart from an
            // empty list. Each rubber entry reads as key=four Y/N letters, in the order
            // ExpirationDate, Rescan, BuckleWeight, IsCheck.
            return new[]
            {
                SystemSetting.rubberCheckModel == null ? null : string.Join(";", SystemSetting.rubberCheckModel.Select(p =>
                    p.Key + "=" + yn(p.Value.ExpirationDate) + yn(p.Value.Rescan) + yn(p.Value.BuckleWeight) + yn(p.Value.IsCheck))),
                SystemSetting.ScaleEachWeight == null ? null : string.Join(";", SystemSetting.ScaleEachWeight.Select(p => p.Key + "=" + p.Value)),
                SystemSetting.ScaleType == null ? null : new string(SystemSetting.ScaleType),
                SystemSetting.BlankingWay == null ? null : new string(SystemSetting.BlankingWay)
            };
        }
    }
}
