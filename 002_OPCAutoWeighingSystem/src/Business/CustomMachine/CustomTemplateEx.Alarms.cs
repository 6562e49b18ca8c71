/*
 * Takes batches of changed OPC items and copies each usable boolean reading into a named flag on
 * AlarmNotify, picking the flag by the item's ClientHandle. For each item the handle selects at
 * most one case. That case checks that ResultID is true and that Quality reads "good" in any
 * letter case, and only then stores BooleanValue; otherwise the flag keeps whatever it held
 * before. Handles with no case have no effect. Any exception raised while walking a batch is
 * written to the error log and the rest of that batch is dropped, so the method returns normally
 * to its caller in every case.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using OPC.AutoWeighingSystem.Model;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using DeviceService.Device.OpcDa;
using DeviceService.Device.OpcDa.OpcBean;
using DeviceService.Device;
using Common.Model;
using Common.Property;
using Common;
using NetRsDevice;
using NetRsDevice.KxyRs485;
using DeviceService.Device.ModBus;
using DeviceService.Device.ModBus.Model;
using OPC.AutoWeighingSystem.Model.Model;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplateEx : Control
    {
        #region 告警列表数值变化通知

        /// <summary>
        /// Handles one batch of changed values. Routing uses only each item's ClientHandle, so the
        /// numbers in the cases below must agree with the ClientHandle values the incoming items
        /// carry. An item given a different number lands on a different flag, or on none. The three
        /// parameters arrive as a subscription handle, a request handle and the array of changed
        /// items.
        /// </summary>
        private void AlarmDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            // The try wraps the whole loop, so a failure on one item ends processing of every
            // later item in the same batch. Flags already set before the failure keep their new
            // values, so a batch can be applied only in part.
            try
            {
                // A null batch is skipped without logging. An empty array runs the loop zero
                // times. Either way no flag changes.
                if (values != null)
                {
                    // Items are applied in array order. If one batch holds two usable items with
                    // the same ClientHandle, the later one wins: handle 5 with true and then false
                    // leaves HostCommunicationAnomaly false.
                    foreach (var item in values)
                    {
                        // The switch matches on the handle value alone, and the order of the case
                        // labels does not change which case runs. A handle with no case, such as
                        // 0, 9, 43, 77, 78, 124, anything from 154 to 160 or anything above 179,
                        // passes through the switch and changes nothing.
                        switch (item.ClientHandle)
                        {
                            // Handles 1 to 8 form the Host block, in this order: timeout, blower
                            // overload, vibration motor overload, read value over range,
                            // communication anomaly, middle bucket motion motor overload, scrap,
                            // and middle bucket scrap. The Deputy block at 35 to 42 repeats this
                            // order 34 higher.
                            case 1:
                                // The same gate is used by every case. ResultID must be true
                                // first, and only then is Quality lowered and compared, so "Good"
                                // and "GOOD" pass while any other text does not. Because &&
                                // short-circuits, Quality is not read at all when ResultID is
                                // false.
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    // The flag is overwritten only on a usable reading. With
                                    // ResultID false or a quality other than good, HostTimeout
                                    // stays at its previous value instead of being reset to false,
                                    // so a bad-quality update cannot clear an alarm.
                                    AlarmNotify.HostTimeout = item.BooleanValue;
                                }
                                // Each case ends with break, as C# requires for a non-empty
                                // section, so one item touches at most one flag.
                                break;
                            // Trace: ClientHandle 2 with ResultID true and Quality "Good" lowers
                            // to "good", so HostBlowerOverload takes BooleanValue. The same item
                            // with Quality "Bad" leaves the flag unchanged. The Deputy counterpart
                            // is handle 36, which is 2 + 34.
                            case 2:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostBlowerOverload = item.BooleanValue;
                                }
                                break;
                            // Handle 3 sets the Host vibration motor overload. Its Deputy
                            // counterpart is handle 37, which is 3 + 34.
                            case 3:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostVibrationMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handle 4 sets HostSaidReadValueOverRange. The matching Deputy flag
                            // is at 38 (4 + 34) and the Liquid one at 72 (4 + 68).
                            case 4:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostSaidReadValueOverRange = item.BooleanValue;
                                }
                                break;
                            // Handle 5 sets HostCommunicationAnomaly. The matching Deputy and
                            // Liquid flags sit at 39 and 73, which are 34 and 68 higher.
                            case 5:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostCommunicationAnomaly = item.BooleanValue;
                                }
                                break;
                            // Handle 6 sets the Host middle bucket motion motor overload. Handle
                            // 40 carries the Deputy one, while 74 in the Liquid block is
                            // EmergencyStop rather than a motor flag.
                            case 6:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMiddleBucketMotionMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handle 7 sets HostScrap. The Deputy and Liquid scrap flags follow
                            // the same offsets at 41 and 75.
                            case 7:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostScrap = item.BooleanValue;
                                }
                                break;
                            // Handle 8 sets HostmiddleBucketScrap, which closes the Host block.
                            // The next case is 10, so an item carrying handle 9 is ignored.
                            case 8:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostmiddleBucketScrap = item.BooleanValue;
                                }
                                break;
                            // Handle 10 sets the zone-one dust collector motor overload. The
                            // zone-two flag is handle 44, keeping the 34 offset between the two
                            // halves.
                            case 10:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DustCollectorMotorOfZoneOneOverload = item.BooleanValue;
                                }
                                break;
                            // Handles 11 to 22 set HostMeteringOverproof_NO_1 through _NO_12. The
                            // number after NO_ is the handle minus 10, so handle 11 gives NO_1 and
                            // handle 22 gives NO_12.
                            case 11:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 12:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_2 = item.BooleanValue;
                                }
                                break;
                            // Trace: handle 13 minus 10 is 3, so this sets
                            // HostMeteringOverproof_NO_3. The Deputy counterpart is 47.
                            case 13:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 14:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_4 = item.BooleanValue;
                                }
                                break;
                            case 15:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_5 = item.BooleanValue;
                                }
                                break;
                            // Handle 16 minus 10 is 6, giving HostMeteringOverproof_NO_6. The
                            // Deputy counterpart is 50 (16 + 34) and the Liquid one is 84 (16 +
                            // 68).
                            case 16:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 17:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_7 = item.BooleanValue;
                                }
                                break;
                            case 18:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_8 = item.BooleanValue;
                                }
                                break;
                            case 19:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_9 = item.BooleanValue;
                                }
                                break;
                            // Handle 20 minus 10 is 10, giving HostMeteringOverproof_NO_10. The
                            // Liquid counterpart is 88 (20 + 68).
                            case 20:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_10 = item.BooleanValue;
                                }
                                break;
                            case 21:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_11 = item.BooleanValue;
                                }
                                break;
                            // Handle 22 is the last Host metering flag (NO_12). The low-level run
                            // for area one starts at the very next handle.
                            case 22:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMeteringOverproof_NO_12 = item.BooleanValue;
                                }
                                break;
                            // Handles 23 to 34 set OneAreaLowDataLevel_NO_1 through _NO_12. The
                            // number is the handle minus 22, so 23 gives NO_1 and 34 gives NO_12.
                            case 23:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 24:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_2 = item.BooleanValue;
                                }
                                break;
                            case 25:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 26:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_4 = item.BooleanValue;
                                }
                                break;
                            // Trace: 27 minus 22 is 5, so this sets OneAreaLowDataLevel_NO_5. The
                            // area-two flag with the same number is handle 61, which is 27 + 34.
                            case 27:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_5 = item.BooleanValue;
                                }
                                break;
                            case 28:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 29:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_7 = item.BooleanValue;
                                }
                                break;
                            case 30:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_8 = item.BooleanValue;
                                }
                                break;
                            // Handle 31 minus 22 is 9, giving NO_9. The area-two counterpart is
                            // 65.
                            case 31:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_9 = item.BooleanValue;
                                }
                                break;
                            case 32:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_10 = item.BooleanValue;
                                }
                                break;
                            case 33:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_11 = item.BooleanValue;
                                }
                                break;
                            case 34:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLowDataLevel_NO_12 = item.BooleanValue;
                                }
                                break;
                            // Handles 35 to 42 repeat the Host block for Deputy at 34 higher.
                            // Handle 35 for timeout mirrors handle 1, and handle 42 for middle
                            // bucket scrap mirrors handle 8.
                            case 35:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyTimeout = item.BooleanValue;
                                }
                                break;
                            case 36:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyBlowerOverload = item.BooleanValue;
                                }
                                break;
                            case 37:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyVibrationMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handle 38 is 4 + 34, so it carries the Deputy read value over range
                            // flag in the same position the Host block uses.
                            case 38:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputySaidReadValueOverRange = item.BooleanValue;
                                }
                                break;
                            case 39:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyCommunicationAnomaly = item.BooleanValue;
                                }
                                break;
                            case 40:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMiddleBucketMotionMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 41:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyScrap = item.BooleanValue;
                                }
                                break;
                            // Handle 42 closes the Deputy block. Handle 43 has no case, matching
                            // the unhandled 9 in the Host half.
                            case 42:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputymiddleBucketScrap = item.BooleanValue;
                                }
                                break;
                            // Handle 44 is 10 + 34 and sets the zone-two dust collector motor
                            // overload, the counterpart of handle 10.
                            case 44:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DustCollectorMotorOfZoneTwoOverload = item.BooleanValue;
                                }
                                break;
                            // Handles 45 to 56 set DeputyMeteringOverproof_NO_1 through _NO_12,
                            // numbered as the handle minus 44. So 45 gives NO_1 and 56 gives
                            // NO_12.
                            case 45:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 46:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_2 = item.BooleanValue;
                                }
                                break;
                            case 47:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 48:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_4 = item.BooleanValue;
                                }
                                break;
                            case 49:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_5 = item.BooleanValue;
                                }
                                break;
                            // Trace: 50 minus 44 is 6, so this sets DeputyMeteringOverproof_NO_6,
                            // the mirror of handle 16.
                            case 50:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 51:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_7 = item.BooleanValue;
                                }
                                break;
                            case 52:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_8 = item.BooleanValue;
                                }
                                break;
                            case 53:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_9 = item.BooleanValue;
                                }
                                break;
                            case 54:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_10 = item.BooleanValue;
                                }
                                break;
                            case 55:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_11 = item.BooleanValue;
                                }
                                break;
                            // Handle 56 minus 44 is 12, the last Deputy metering flag.
                            case 56:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMeteringOverproof_NO_12 = item.BooleanValue;
                                }
                                break;
                            // Handles 57 to 68 set TwoAreaLowDataLevel_NO_1 through _NO_12,
                            // numbered as the handle minus 56. So 57 gives NO_1, mirroring 23.
                            case 57:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 58:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_2 = item.BooleanValue;
                                }
                                break;
                            case 59:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 60:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_4 = item.BooleanValue;
                                }
                                break;
                            // Trace: 61 minus 56 is 5, giving TwoAreaLowDataLevel_NO_5. This is
                            // the same number that handle 27 sets for area one.
                            case 61:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_5 = item.BooleanValue;
                                }
                                break;
                            case 62:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 63:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_7 = item.BooleanValue;
                                }
                                break;
                            case 64:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_8 = item.BooleanValue;
                                }
                                break;
                            case 65:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_9 = item.BooleanValue;
                                }
                                break;
                            case 66:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_10 = item.BooleanValue;
                                }
                                break;
                            case 67:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_11 = item.BooleanValue;
                                }
                                break;
                            // Handle 68 minus 56 is 12, the last area-two low-level flag.
                            case 68:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLowDataLevel_NO_12 = item.BooleanValue;
                                }
                                break;
                            // Handles 69 to 76 form the Liquid block, 68 above the Host block. The
                            // timeout, read value over range, communication, scrap and middle
                            // bucket scrap positions line up (69, 72, 73, 75, 76). Handles 70, 71
                            // and 74 instead carry LiquidMotorOverload, StressShortage and
                            // EmergencyStop.
                            case 69:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidTimeout = item.BooleanValue;
                                }
                                break;
                            case 70:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handle 71 sets StressShortage. It has no Liquid prefix but is fed
                            // from this handle in the Liquid block like any other flag.
                            case 71:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.StressShortage = item.BooleanValue;
                                }
                                break;
                            case 72:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidSaidReadValueOverRange = item.BooleanValue;
                                }
                                break;
                            case 73:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidCommunicationAnomaly = item.BooleanValue;
                                }
                                break;
                            // Handle 74 sets EmergencyStop. It is a different flag from
                            // RubberEmergencyStop at handle 137, and each is written only by its
                            // own handle.
                            case 74:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.EmergencyStop = item.BooleanValue;
                                }
                                break;
                            case 75:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidScrap = item.BooleanValue;
                                }
                                break;
                            // Handle 76 closes the Liquid block. Handles 77 and 78 have no case
                            // and are ignored.
                            case 76:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidmiddleBucketScrap = item.BooleanValue;
                                }
                                break;
                            // Handles 79 to 90 set LiquidMeteringOverproof_NO_1 through _NO_12,
                            // numbered as the handle minus 78. So 79 gives NO_1 and 90 gives
                            // NO_12.
                            case 79:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 80:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_2 = item.BooleanValue;
                                }
                                break;
                            case 81:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 82:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_4 = item.BooleanValue;
                                }
                                break;
                            case 83:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_5 = item.BooleanValue;
                                }
                                break;
                            // Trace: 84 minus 78 is 6, so this sets LiquidMeteringOverproof_NO_6,
                            // the Liquid match for Host handle 16.
                            case 84:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 85:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_7 = item.BooleanValue;
                                }
                                break;
                            case 86:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_8 = item.BooleanValue;
                                }
                                break;
                            case 87:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_9 = item.BooleanValue;
                                }
                                break;
                            case 88:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_10 = item.BooleanValue;
                                }
                                break;
                            case 89:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_11 = item.BooleanValue;
                                }
                                break;
                            // Handle 90 minus 78 is 12, the last Liquid metering flag.
                            case 90:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMeteringOverproof_NO_12 = item.BooleanValue;
                                }
                                break;
                            // Handles 91 to 98 set OneAreaLiquidLowDataLevel_NO_1 through _NO_8,
                            // numbered as the handle minus 90. This run has eight flags where the
                            // powder low-level runs have twelve.
                            case 91:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 92:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_2 = item.BooleanValue;
                                }
                                break;
                            case 93:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 94:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_4 = item.BooleanValue;
                                }
                                break;
                            case 95:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_5 = item.BooleanValue;
                                }
                                break;
                            // Trace: 96 minus 90 is 6, giving OneAreaLiquidLowDataLevel_NO_6. The
                            // area-two counterpart is 130.
                            case 96:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 97:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_7 = item.BooleanValue;
                                }
                                break;
                            // Handle 98 minus 90 is 8, the last area-one liquid low-level flag.
                            case 98:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaLiquidLowDataLevel_NO_8 = item.BooleanValue;
                                }
                                break;
                            // Handles 99 to 102 cover area one's control box error and its
                            // vibration, stir and oiling motor overloads. Area two repeats them at
                            // 133 to 136, which is 34 higher.
                            case 99:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaControlBoxError = item.BooleanValue;
                                }
                                break;
                            case 100:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaVibrationMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 101:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaStirMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 102:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaOilingMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handles 103 and 104 are the precipitron full flags for area one and
                            // area two. They sit next to each other rather than 34 apart.
                            case 103:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaPrecipitronFull = item.BooleanValue;
                                }
                                break;
                            case 104:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaPrecipitronFull = item.BooleanValue;
                                }
                                break;
                            // Handles 105 to 110 cover the A and B lines. 105 and 106 are feed
                            // overloads, 107 and 109 are powder partial errors for A and B, and
                            // 108 and 110 are liquid partial errors for A and B.
                            case 105:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.A_LineFeedOverload = item.BooleanValue;
                                }
                                break;
                            case 106:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.B_LineFeedOverload = item.BooleanValue;
                                }
                                break;
                            case 107:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.A_LinePowderPartialError = item.BooleanValue;
                                }
                                break;
                            // This case is written before 108, but matching is by value. Handle
                            // 109 sets B_LinePowderPartialError while 108 sets
                            // A_LineLiquidPartialError.
                            case 109:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.B_LinePowderPartialError = item.BooleanValue;
                                }
                                break;
                            // Handle 108 is the A line liquid partial error. Its B line
                            // counterpart is 110, two higher, just as powder goes 107 to 109.
                            case 108:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.A_LineLiquidPartialError = item.BooleanValue;
                                }
                                break;
                            case 110:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.B_LineLiquidPartialError = item.BooleanValue;
                                }
                                break;
                            // Handles 111 and 112 set HostFanOverload and DeputyFanOverload. These
                            // are separate flags from the numbered fan motor overloads at 161 to
                            // 166.
                            case 111:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostFanOverload = item.BooleanValue;
                                }
                                break;
                            case 112:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyFanOverload = item.BooleanValue;
                                }
                                break;
                            // Handles 113 to 118 are discharge errors in pairs, each pair giving
                            // the main flag and then the middle bucket flag: Host 113/114, Deputy
                            // 115/116, Liquid 117/118.
                            case 113:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostDischargeError = item.BooleanValue;
                                }
                                break;
                            case 114:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.HostMiddleBucketDischargeError = item.BooleanValue;
                                }
                                break;
                            case 115:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyDischargeError = item.BooleanValue;
                                }
                                break;
                            case 116:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.DeputyMiddleBucketDischargeError = item.BooleanValue;
                                }
                                break;
                            case 117:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidDischargeError = item.BooleanValue;
                                }
                                break;
                            case 118:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.LiquidMiddleBucketDischargeError = item.BooleanValue;
                                }
                                break;
                            // Handles 119 to 122 are communication errors: 119 for the area-one
                            // material box, 120 for the area-one valve box, 121 for the area-two
                            // material box and 122 for the area-two valve box.
                            case 119:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaMaterialBoxCommunicationError = item.BooleanValue;
                                }
                                break;
                            // Handle 121 is written before 120 here, but matching is by value, so
                            // it still sets only the area-two material box flag.
                            case 121:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaMaterialBoxCommunicationError = item.BooleanValue;
                                }
                                break;
                            // Handle 120 sets the area-one valve box flag. Its area-two
                            // counterpart is 122.
                            case 120:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.OneAreaValveBoxCommunicationError = item.BooleanValue;
                                }
                                break;
                            case 122:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaValveBoxCommunicationError = item.BooleanValue;
                                }
                                break;
                            // Handle 123 sets the rubber communication error. Handle 124 has no
                            // case.
                            case 123:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberCommunicationError = item.BooleanValue;
                                }
                                break;
                            // Handles 125 to 132 set TwoAreaLiquidLowDataLevel_NO_1 through _NO_8,
                            // numbered as the handle minus 124. So 125 gives NO_1.
                            case 125:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_1 = item.BooleanValue;
                                }
                                break;
                            case 126:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_2 = item.BooleanValue;
                                }
                                break;
                            case 127:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_3 = item.BooleanValue;
                                }
                                break;
                            case 128:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_4 = item.BooleanValue;
                                }
                                break;
                            case 129:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_5 = item.BooleanValue;
                                }
                                break;
                            // Trace: 130 minus 124 is 6, giving TwoAreaLiquidLowDataLevel_NO_6,
                            // the area-two match for handle 96.
                            case 130:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_6 = item.BooleanValue;
                                }
                                break;
                            case 131:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_7 = item.BooleanValue;
                                }
                                break;
                            // Handle 132 minus 124 is 8, the last area-two liquid low-level flag.
                            case 132:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaLiquidLowDataLevel_NO_8 = item.BooleanValue;
                                }
                                break;
                            // Handles 133 to 136 are the area-two counterparts of 99 to 102:
                            // control box error, then vibration, stir and oiling motor overloads.
                            case 133:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaControlBoxError = item.BooleanValue;
                                }
                                break;
                            case 134:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaVibrationMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 135:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaStirMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 136:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TwoAreaOilingMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handles 137 to 143 cover rubber: emergency stop, motor overloads 1
                            // to 3 at 138 to 140 (the handle minus 137), scrap, delivery scrap and
                            // measurement timeout.
                            case 137:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberEmergencyStop = item.BooleanValue;
                                }
                                break;
                            case 138:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberMotorOverload1 = item.BooleanValue;
                                }
                                break;
                            case 139:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberMotorOverload2 = item.BooleanValue;
                                }
                                break;
                            // Trace: 140 minus 137 is 3, so this sets RubberMotorOverload3.
                            case 140:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberMotorOverload3 = item.BooleanValue;
                                }
                                break;
                            case 141:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberScrap = item.BooleanValue;
                                }
                                break;
                            case 142:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberDeliveryScrap = item.BooleanValue;
                                }
                                break;
                            // Handle 143 sets the rubber measurement timeout, which closes the
                            // rubber run.
                            case 143:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.RubberMeasurementTimeout = item.BooleanValue;
                                }
                                break;
                            // Handles 144 to 151 cover the mixer: feeding gate, top ram, discharge
                            // gate, discharge gate bolt, temperature, current, communication and
                            // power.
                            case 144:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerRubberFeedingGateAbnormal = item.BooleanValue;
                                }
                                break;
                            case 145:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerTopRamAbnormal = item.BooleanValue;
                                }
                                break;
                            case 146:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerDischargeGateAbnormal = item.BooleanValue;
                                }
                                break;
                            case 147:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerDischargeGateBoltAbnormal = item.BooleanValue;
                                }
                                break;
                            case 148:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerTemperatureTooHigh = item.BooleanValue;
                                }
                                break;
                            case 149:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerCurrentTooHigh = item.BooleanValue;
                                }
                                break;
                            case 150:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerCommunicationAbnormal = item.BooleanValue;
                                }
                                break;
                            case 151:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerPowerTooHigh = item.BooleanValue;
                                }
                                break;
                            // Handle 152 sets ConditionsNotSatisfied. It has no Mixer prefix but
                            // sits between the mixer flags.
                            case 152:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.ConditionsNotSatisfied = item.BooleanValue;
                                }
                                break;
                            // Handle 153 sets MixerHighCommunicationAbnormal, separate from
                            // MixerCommunicationAbnormal at 150; each is written only by its own
                            // handle. No case exists from 154 to 160.
                            case 153:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.MixerHighCommunicationAbnormal = item.BooleanValue;
                                }
                                break;
                            // Handles 161 to 166 are fan motor overloads. 161 to 163 set main _01
                            // to _03 (the handle minus 160), and 164 to 166 set deputy _01 to _03
                            // (the handle minus 163).
                            case 161:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainFanMotorOverload_01 = item.BooleanValue;
                                }
                                break;
                            case 162:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainFanMotorOverload_02 = item.BooleanValue;
                                }
                                break;
                            case 163:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainFanMotorOverload_03 = item.BooleanValue;
                                }
                                break;
                            // Trace: 164 minus 163 is 1, so this sets
                            // TheDeputyFanMotorOverload_01.
                            case 164:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyFanMotorOverload_01 = item.BooleanValue;
                                }
                                break;
                            case 165:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyFanMotorOverload_02 = item.BooleanValue;
                                }
                                break;
                            case 166:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyFanMotorOverload_03 = item.BooleanValue;
                                }
                                break;
                            // Handles 167 to 172 are fan pressure overloads. 167 to 169 set main
                            // _01 to _03 (the handle minus 166), and 170 to 172 set deputy _01 to
                            // _03 (the handle minus 169).
                            case 167:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainFanPressureOverload_01 = item.BooleanValue;
                                }
                                break;
                            case 168:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainFanPressureOverload_02 = item.BooleanValue;
                                }
                                break;
                            case 169:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainFanPressureOverload_03 = item.BooleanValue;
                                }
                                break;
                            // Trace: 170 minus 169 is 1, giving TheDeputyFanPressureOverload_01.
                            case 170:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyFanPressureOverload_01 = item.BooleanValue;
                                }
                                break;
                            case 171:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyFanPressureOverload_02 = item.BooleanValue;
                                }
                                break;
                            case 172:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyFanPressureOverload_03 = item.BooleanValue;
                                }
                                break;
                            // Handles 173 to 176 are the main spiral and main stir motors, then
                            // the deputy spiral and deputy stir motors.
                            case 173:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainSpiralMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 174:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainStirMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 175:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputySpiralMotorOverload = item.BooleanValue;
                                }
                                break;
                            case 176:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyStirMotorOverload = item.BooleanValue;
                                }
                                break;
                            // Handles 177 and 178 set the main and deputy inverter overloads.
                            case 177:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheMainInverterOverload = item.BooleanValue;
                                }
                                break;
                            case 178:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.TheDeputyInverterOverload = item.BooleanValue;
                                }
                                break;
                            // Handle 179 is the highest one handled. Any larger ClientHandle
                            // passes through the switch without effect.
                            case 179:
                                if (item.ResultID && item.Quality.ToLower() == "good")
                                {
                                    AlarmNotify.AbsorptionSystemAbnormal = item.BooleanValue;
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged through the shared logger under LogType 信息提示记录 instead
                // of being rethrown, so the caller sees a normal return. The global:: prefix
                // resolves Common from the root namespace, so a nested name cannot shadow it.
                // Items after the failing one in this batch are not applied here and change only
                // when a later batch carries them.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.信息提示记录);
            }
        }

        #endregion
    }
}
