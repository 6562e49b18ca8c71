/*
 * Subscribes this control to two OPC data groups and turns their change notifications into state
 * on its notify objects. One group carries boolean alarm flags and the other carries integer
 * weighing readings. Each InitLoad method runs on a BackgroundWorker: it looks up a group by name
 * in DeviceSeviceServer.listGroups, wraps it in an OPCDeviceService.Group bound to OPCServer,
 * attaches the matching DataChange handler and only then calls InitLoad. Both handlers drop a
 * whole notification unless every quality code equals 192, copy the OPC arrays into typed
 * zero-based arrays, and pair each client handle with the value at the same position. The alarm
 * handler maps handle numbers straight to AlarmNotify flags, while the scale handler first finds
 * the device item for the handle and scales the raw integer by that item's DecimalDigit before
 * storing it. Exceptions raised in these methods are caught and written to the custom error log.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using OPC.AutoWeighingSystem.Model.Custom;
using OPC.AutoWeighingSystem.BLL.Custom;
using OPC.AutoWeighingSystem.Resource;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using System.Windows.Threading;
using CustomControl;
using System.Windows.Controls.DataVisualization.Charting;
using OPC.AutoWeighingSystem.Business.HelpUtility;
using OPCDeviceService;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    public partial class CustomTemplate : Control
    {
        #region opc事件
        /// <summary>
        /// 加载PLC告警状态
        /// </summary>
        private void InitLoadPLCAlarm()
        {
            // This outer try only sees failures while the worker is created, wired and started.
            // Code inside DoWork runs on another thread, so its exceptions never reach this catch,
            // which is why DoWork has its own try.
            try
            {
                  // The using block disposes the worker as soon as the block ends. RunWorkerAsync
                  // returns at once, so the block is left while DoWork may still be running.
                  using (BackgroundWorker loadWorker = new BackgroundWorker())
                  {
                    // DoWork runs on a thread-pool thread. The group lookup, the event
                    // subscription and InitLoad therefore happen off the calling thread, and the
                    // caller goes on without waiting for any of them.
                    loadWorker.DoWork += (send, args) =>
                        {
                            // This try is needed because BackgroundWorker catches an exception
                            // thrown from DoWork and hands it to RunWorkerCompleted as Error. The
                            // completed handler here is empty, so without this catch a failure
                            // would disappear without any log entry.
                            try
                            {
                                // String == compares ordinally and case-sensitively, so only a
                                // group named exactly "Alarm" matches, and if several share the
                                // name only the first is used. When none matches, FirstOrDefault
                                // yields null and that null is passed to the Group constructor;
                                // any exception that follows is logged below.
                                DeviceServiceAlarm = DeviceSeviceServer.listGroups.Where(n => n.Name == "Alarm").FirstOrDefault();
                                // The group wrapper is kept in a field, and each call to this
                                // method replaces it with a new one. The alarm handler reads
                                // nothing from this field, only from its own arguments.
                                OPCGroupAlarm = new OPCDeviceService.Group(OPCServer, DeviceServiceAlarm);
                                // The handler is attached before InitLoad is called, so it is
                                // already in place when loading begins rather than being added
                                // afterwards.
                                OPCGroupAlarm.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupAlarm_DataChange);
                                // InitLoad comes last, after the group has been built and the
                                // handler attached.
                                OPCGroupAlarm.InitLoad();
                            }
                            catch (Exception ex)
                            {
                                // A failure here leaves OPCGroupAlarm either unassigned or only
                                // partly set up, and no alarm flag is updated from this group.
                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Custom);
                            }
                        };
                    // Nothing runs on completion. Because DoWork catches its own exceptions, Error
                    // in these arguments stays null, so an empty handler loses no information that
                    // was not already logged.
                    loadWorker.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    // RunWorkerAsync returns before DoWork finishes. When this method returns,
                    // callers cannot assume that OPCGroupAlarm is set or that InitLoad has run.
                    loadWorker.RunWorkerAsync();                    
                  }
            }
            catch (Exception ex)
            {
                // Only setup errors from this thread are logged here; errors inside the background
                // work are logged by the inner catch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Custom);
            }
        }
        /// <summary>
        /// ClientHandles, ItemValues and Qualities are parallel arrays: position i in each
        /// describes the same item. The handler only reads them, even though they arrive by ref.
        /// </summary>
        void OPCGroupAlarm_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            // Any exception in the steps below, such as a value that cannot be copied into the
            // typed arrays, ends processing of this notification. Flags already assigned earlier
            // in the loop keep their new values.
            try
            {
                // An empty Qualities array means nothing is processed at all, and every flag keeps
                // its previous value.
                if (Qualities.Length > 0)
                {
                    // The qualities are copied into an int[] so that LINQ can scan them.
                    // Array.Copy with a length copies from the first element of each array,
                    // whatever the source's lower bound, so the copy is always indexed from zero.
                    int[] qolitylist = new int[Qualities.Length];
                    Array.Copy(Qualities, qolitylist, Qualities.Length);
                    // This is an all-or-nothing rule. With Qualities [192, 192] every item is
                    // applied, but with [192, 0] neither item is applied, even the one whose
                    // quality is 192. The flags then stay as they were until a later notification
                    // arrives with all qualities equal to 192.
                    if (qolitylist.Where(b => b != 192).Count() == 0)
                    {
                        // Both arrays must be non-empty. Even so, their lengths need not match,
                        // which is why each case below checks the value index again.
                        if (ClientHandles.Length > 0 && ItemValues.Length > 0)
                        {
                            // The handles are copied into a zero-based int[] so that the loop
                            // index lines up with the value array built next.
                            int[] clientHandles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, clientHandles, ClientHandles.Length);
                            // Values are copied into a bool[]. If an element cannot be stored as a
                            // bool, Array.Copy throws, and the catch below logs it before any flag
                            // changes.
                            bool[] itemvalues = new bool[ItemValues.Length];
                            Array.Copy(ItemValues, itemvalues, ItemValues.Length);
                            // ClientHandles sets the loop bound, and values are matched by
                            // position. For example, handles [3, 74] with values [true, false] set
                            // HostVibrationMotorOverload to true and EmergencyStop to false in one
                            // pass.
                            for (int index = 0; index < clientHandles.Length; index++)
                            {
                                // The switch matches by value, so the order of the cases does not
                                // matter. There is no default, so any handle without a case is
                                // skipped without error.
                                switch (clientHandles[index])
                                {
                                    // Handles 1 to 8 are the host scale's alarms. The deputy block
                                    // assigns the same-named Deputy flags at the host handle plus
                                    // 34, so 1 gives HostTimeout and 35 gives DeputyTimeout.
                                    case 1:
                                        // Every case repeats this length guard. When ItemValues is
                                        // shorter than ClientHandles, for example handles [5, 6]
                                        // with values [true], handle 6 at index 1 is skipped and
                                        // HostMiddleBucketMotionMotorOverload keeps its old value
                                        // instead of causing an IndexOutOfRangeException.
                                        if (itemvalues.Length > index)
                                        {
                                            // The flag takes the raw boolean, so a false clears an
                                            // alarm just as a true raises one. The handler changes
                                            // a flag only when its handle appears in a
                                            // notification that passes the quality check.
                                            AlarmNotify.HostTimeout = itemvalues[index];
                                        }
                                        break;
                                    case 2:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostBlowerOverload = itemvalues[index];
                                        }
                                        break;
                                    case 3:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostVibrationMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 4:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostSaidReadValueOverRange = itemvalues[index];
                                        }
                                        break;
                                    case 5:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostCommunicationAnomaly = itemvalues[index];
                                        }
                                        break;
                                    case 6:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMiddleBucketMotionMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 7:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostScrap = itemvalues[index];
                                        }
                                        break;
                                    case 8:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostmiddleBucketScrap = itemvalues[index];
                                        }
                                        break;
                                    // Handle 9 has no case. It and every other handle without a
                                    // case, such as 43, 77, 78, 124, zero, negative numbers or
                                    // anything above 153, pass through without changing a flag.
                                    // Handle 10 is the zone-one dust collector, and its zone-two
                                    // counterpart is 44.
                                    case 10:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DustCollectorMotorOfZoneOneOverload = itemvalues[index];
                                        }
                                        break;
                                    // Handles 11 to 22 map in order to HostMeteringOverproof_NO_1
                                    // through _NO_12, so the suffix is the handle minus 10; for
                                    // example, handle 15 sets _NO_5.
                                    case 11:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 12:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 13:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 14:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 15:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 16:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 17:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 18:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    case 19:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_9 = itemvalues[index];
                                        }
                                        break;
                                    case 20:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_10 = itemvalues[index];
                                        }
                                        break;
                                    case 21:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_11 = itemvalues[index];
                                        }
                                        break;
                                    case 22:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMeteringOverproof_NO_12 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 23 to 34 set OneAreaLowDataLevel_NO_1 through
                                    // _NO_12, with the suffix equal to the handle minus 22. Adding
                                    // 34 gives the TwoAreaLowDataLevel block at 57 to 68.
                                    case 23:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 24:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 25:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 26:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 27:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 28:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 29:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 30:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    case 31:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_9 = itemvalues[index];
                                        }
                                        break;
                                    case 32:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_10 = itemvalues[index];
                                        }
                                        break;
                                    case 33:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_11 = itemvalues[index];
                                        }
                                        break;
                                    case 34:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLowDataLevel_NO_12 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 35 to 42 repeat the meanings of host handles 1 to 8
                                    // for the deputy scale, each at the host handle plus 34; for
                                    // example, 41 sets DeputyScrap just as 7 sets HostScrap.
                                    case 35:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyTimeout = itemvalues[index];
                                        }
                                        break;
                                    case 36:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyBlowerOverload = itemvalues[index];
                                        }
                                        break;
                                    case 37:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyVibrationMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 38:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputySaidReadValueOverRange = itemvalues[index];
                                        }
                                        break;
                                    case 39:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyCommunicationAnomaly = itemvalues[index];
                                        }
                                        break;
                                    case 40:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMiddleBucketMotionMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 41:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyScrap = itemvalues[index];
                                        }
                                        break;
                                    case 42:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputymiddleBucketScrap = itemvalues[index];
                                        }
                                        break;
                                    // Handle 43 has no case, just as 9 has none on the host side.
                                    // Handle 44 is the zone-two dust collector, 34 above the
                                    // zone-one handle 10.
                                    case 44:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DustCollectorMotorOfZoneTwoOverload = itemvalues[index];
                                        }
                                        break;
                                    // Handles 45 to 56 set DeputyMeteringOverproof_NO_1 through
                                    // _NO_12, with the suffix equal to the handle minus 44. Each
                                    // sits 34 above the host metering handle with the same suffix.
                                    case 45:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 46:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 47:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 48:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 49:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 50:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 51:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 52:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    case 53:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_9 = itemvalues[index];
                                        }
                                        break;
                                    case 54:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_10 = itemvalues[index];
                                        }
                                        break;
                                    case 55:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_11 = itemvalues[index];
                                        }
                                        break;
                                    case 56:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMeteringOverproof_NO_12 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 57 to 68 set TwoAreaLowDataLevel_NO_1 through
                                    // _NO_12, with the suffix equal to the handle minus 56. They
                                    // mirror the zone-one block at 23 to 34.
                                    case 57:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 58:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 59:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 60:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 61:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 62:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 63:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 64:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    case 65:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_9 = itemvalues[index];
                                        }
                                        break;
                                    case 66:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_10 = itemvalues[index];
                                        }
                                        break;
                                    case 67:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_11 = itemvalues[index];
                                        }
                                        break;
                                    case 68:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLowDataLevel_NO_12 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 69 to 76 belong to the liquid scale. They follow the
                                    // host block at the host handle plus 68 only in part: 71 sets
                                    // StressShortage and 74 sets EmergencyStop, where host handles
                                    // 3 and 6 set motor overloads.
                                    case 69:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidTimeout = itemvalues[index];
                                        }
                                        break;
                                    case 70:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 71:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.StressShortage = itemvalues[index];
                                        }
                                        break;
                                    case 72:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidSaidReadValueOverRange = itemvalues[index];
                                        }
                                        break;
                                    case 73:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidCommunicationAnomaly = itemvalues[index];
                                        }
                                        break;
                                    case 74:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.EmergencyStop = itemvalues[index];
                                        }
                                        break;
                                    case 75:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidScrap = itemvalues[index];
                                        }
                                        break;
                                    case 76:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidmiddleBucketScrap = itemvalues[index];
                                        }
                                        break;
                                    // Handles 77 and 78 have no case. Handles 79 to 90 set
                                    // LiquidMeteringOverproof_NO_1 through _NO_12, with the suffix
                                    // equal to the handle minus 78, each 68 above the host
                                    // metering handle with the same suffix.
                                    case 79:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 80:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 81:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 82:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 83:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 84:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 85:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 86:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    case 87:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_9 = itemvalues[index];
                                        }
                                        break;
                                    case 88:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_10 = itemvalues[index];
                                        }
                                        break;
                                    case 89:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_11 = itemvalues[index];
                                        }
                                        break;
                                    case 90:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMeteringOverproof_NO_12 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 91 to 98 set only eight zone-one liquid level flags,
                                    // OneAreaLiquidLowDataLevel_NO_1 through _NO_8, with the
                                    // suffix equal to the handle minus 90. Their zone-two partners
                                    // sit at 125 to 132, 34 higher.
                                    case 91:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 92:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 93:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 94:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 95:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 96:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 97:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 98:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaLiquidLowDataLevel_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 99 to 102 are zone-one control box and motor alarms.
                                    // Handles 133 to 136 set the zone-two flags of the same names,
                                    // again 34 higher.
                                    case 99:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaControlBoxError = itemvalues[index];
                                        }
                                        break;
                                    case 100:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaVibrationMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 101:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaStirMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 102:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaOilingMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    // Handles 103 and 104 are the zone-one and zone-two
                                    // precipitron flags. They sit next to each other rather than
                                    // 34 apart.
                                    case 103:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaPrecipitronFull = itemvalues[index];
                                        }
                                        break;
                                    case 104:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaPrecipitronFull = itemvalues[index];
                                        }
                                        break;
                                    // Handles 105 to 110 are the A and B line alarms. They are
                                    // listed out of numeric order, which has no effect in a
                                    // switch: 107 and 109 are the powder flags for A and B, and
                                    // 108 and 110 are the liquid flags.
                                    case 105:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.A_LineFeedOverload = itemvalues[index];
                                        }
                                        break;
                                    case 106:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.B_LineFeedOverload = itemvalues[index];
                                        }
                                        break;
                                    case 107:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.A_LinePowderPartialError = itemvalues[index];
                                        }
                                        break;
                                    case 109:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.B_LinePowderPartialError = itemvalues[index];
                                        }
                                        break;
                                    case 108:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.A_LineLiquidPartialError = itemvalues[index];
                                        }
                                        break;
                                    case 110:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.B_LineLiquidPartialError = itemvalues[index];
                                        }
                                        break;
                                    // Handles 111 and 112 are the host and deputy fan overloads.
                                    // They are separate from the blower overloads at handles 2 and
                                    // 36.
                                    case 111:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostFanOverload = itemvalues[index];
                                        }
                                        break;
                                    case 112:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyFanOverload = itemvalues[index];
                                        }
                                        break;
                                    // Handles 113 to 118 pair each scale's discharge error with
                                    // its middle-bucket discharge error: 113 and 114 for the host,
                                    // 115 and 116 for the deputy, and 117 and 118 for the liquid
                                    // scale.
                                    case 113:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostDischargeError = itemvalues[index];
                                        }
                                        break;
                                    case 114:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.HostMiddleBucketDischargeError = itemvalues[index];
                                        }
                                        break;
                                    case 115:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyDischargeError = itemvalues[index];
                                        }
                                        break;
                                    case 116:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.DeputyMiddleBucketDischargeError = itemvalues[index];
                                        }
                                        break;
                                    case 117:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidDischargeError = itemvalues[index];
                                        }
                                        break;
                                    case 118:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.LiquidMiddleBucketDischargeError = itemvalues[index];
                                        }
                                        break;
                                    // Handles 119 to 122 are box communication errors, again
                                    // listed out of order. Handles 119 and 121 are the zone-one
                                    // and zone-two material boxes, and 120 and 122 are the
                                    // zone-one and zone-two valve boxes.
                                    case 119:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaMaterialBoxCommunicationError = itemvalues[index];
                                        }
                                        break;
                                    case 121:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaMaterialBoxCommunicationError = itemvalues[index];
                                        }
                                        break;
                                    case 120:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.OneAreaValveBoxCommunicationError = itemvalues[index];
                                        }
                                        break;
                                    case 122:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaValveBoxCommunicationError = itemvalues[index];
                                        }
                                        break;
                                    // Handle 123 is the rubber communication error. The next
                                    // handle, 124, has no case and leaves every flag unchanged.
                                    case 123:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberCommunicationError = itemvalues[index];
                                        }
                                        break;
                                    // Handles 125 to 132 set TwoAreaLiquidLowDataLevel_NO_1
                                    // through _NO_8, with the suffix equal to the handle minus
                                    // 124.
                                    case 125:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_1 = itemvalues[index];
                                        }
                                        break;
                                    case 126:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_2 = itemvalues[index];
                                        }
                                        break;
                                    case 127:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_3 = itemvalues[index];
                                        }
                                        break;
                                    case 128:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_4 = itemvalues[index];
                                        }
                                        break;
                                    case 129:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_5 = itemvalues[index];
                                        }
                                        break;
                                    case 130:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_6 = itemvalues[index];
                                        }
                                        break;
                                    case 131:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_7 = itemvalues[index];
                                        }
                                        break;
                                    case 132:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaLiquidLowDataLevel_NO_8 = itemvalues[index];
                                        }
                                        break;
                                    // Handles 133 to 136 are the zone-two counterparts of the
                                    // control box and motor flags at 99 to 102.
                                    case 133:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaControlBoxError = itemvalues[index];
                                        }
                                        break;
                                    case 134:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaVibrationMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 135:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaStirMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    case 136:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.TwoAreaOilingMotorOverload = itemvalues[index];
                                        }
                                        break;
                                    // Handles 137 to 143 are the rubber machine's alarms. The
                                    // three motor overloads at 138 to 140 are numbered 1 to 3 in
                                    // handle order.
                                    case 137:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberEmergencyStop = itemvalues[index];
                                        }
                                        break;
                                    case 138:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberMotorOverload1 = itemvalues[index];
                                        }
                                        break;
                                    case 139:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberMotorOverload2 = itemvalues[index];
                                        }
                                        break;
                                    case 140:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberMotorOverload3 = itemvalues[index];
                                        }
                                        break;
                                    case 141:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberScrap = itemvalues[index];
                                        }
                                        break;
                                    case 142:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberDeliveryScrap = itemvalues[index];
                                        }
                                        break;
                                    case 143:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.RubberMeasurementTimeout = itemvalues[index];
                                        }
                                        break;
                                    case 144:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerRubberFeedingGateAbnormal = itemvalues[index];
                                        }
                                        break;
                                    // Handles 144 to 151 are mixer alarms, one flag per handle,
                                    // with no paired block elsewhere in this switch.
                                    case 145:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerTopRamAbnormal = itemvalues[index];
                                        }
                                        break;
                                    case 146:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerDischargeGateAbnormal = itemvalues[index];
                                        }
                                        break;
                                    case 147:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerDischargeGateBoltAbnormal = itemvalues[index];
                                        }
                                        break;
                                    case 148:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerTemperatureTooHigh = itemvalues[index];
                                        }
                                        break;
                                    case 149:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerCurrentTooHigh = itemvalues[index];
                                        }
                                        break;
                                    case 150:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerCommunicationAbnormal = itemvalues[index];
                                        }
                                        break;
                                    case 151:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerPowerTooHigh = itemvalues[index];
                                        }
                                        break;
                                    // Handle 152 sets ConditionsNotSatisfied, which does not
                                    // belong to any scale or zone block.
                                    case 152:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.ConditionsNotSatisfied = itemvalues[index];
                                        }
                                        break;
                                    // Handle 153 is the highest handle with a case; anything
                                    // larger passes through the switch without effect.
                                    case 153:
                                        if (itemvalues.Length > index)
                                        {
                                            AlarmNotify.MixerHighCommunicationAbnormal = itemvalues[index];
                                        }
                                        break;

                                }
                            }
                        }
                    }
                }
             
            }
            catch (Exception ex)
            {
                // Logging here ends processing of this notification only. The next DataChange
                // event is handled from scratch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Custom);
            }
        }
        /// <summary>
        /// 加载实时称量值
        /// </summary>
        private void InitLoadScaleValue()
        {
            // This follows the same pattern as the alarm loader, with the same split between this
            // setup catch and the catch inside DoWork.
            try
            {
                // As with the alarm worker, the using block ends right after the start call
                // returns, while the loading may still be in progress.
                using (BackgroundWorker loadWorker = new BackgroundWorker())
                {
                    // The lookup, subscription and InitLoad run on a thread-pool thread, so this
                    // method returns before any scale reading can arrive.
                    loadWorker.DoWork += (send, args) =>
                        {
                            // This catch is what makes DoWork failures visible; the empty
                            // completed handler would otherwise drop the exception passed to it as
                            // Error.
                            try
                            {
                                // This matches only a group named exactly "ScaleRealValue", and
                                // the first one wins if there are several. If none exists, null is
                                // passed on and any resulting exception is logged below.
                                DeviceServiceScaleValue = DeviceSeviceServer.listGroups.Where(n => n.Name == "ScaleRealValue").FirstOrDefault();
                                // The scale handler reads DeviceItem from this field. Assigning it
                                // before the handler is attached means the handler sees this
                                // group's item list once it starts running.
                                OPCGroupScaleValue = new OPCDeviceService.Group(OPCServer, DeviceServiceScaleValue);
                                // The handler is attached before InitLoad is called, so it is
                                // already in place when loading begins.
                                OPCGroupScaleValue.DataChange += new OPCDeviceService.Group.DataChangeEventHandler(OPCGroupScaleValue_DataChange);
                                // InitLoad is the last step, once the field and the handler are
                                // both set.
                                OPCGroupScaleValue.InitLoad();
                            }
                            catch (Exception ex)
                            {
                                // A failure here means no scale reading is updated from this
                                // group.
                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Custom);
                            }
                        };
                    // The completion handler is empty, so nothing marks the end of loading.
                    // Callers cannot tell from this method when the group is ready.
                    loadWorker.RunWorkerCompleted += (send, args) =>
                    {
                    };
                    // This returns immediately. OPCGroupScaleValue may still be unassigned when
                    // the method ends.
                    loadWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Only setup failures on the calling thread reach this catch.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Custom);
            }
        }
         /// <summary>
         /// Handle numbers here belong to the ScaleRealValue group. The same number means something
         /// different in the alarm group, so the two switches must not be merged. Values are
         /// integers that carry a per-item number of decimal places.
         /// </summary>
         void OPCGroupScaleValue_DataChange(int TransactionID, int NumItems, ref Array ClientHandles, ref Array ItemValues, ref Array Qualities, ref Array TimeStamps)
        {
            // An exception at any step, such as a value that cannot be copied into an int[] or
            // text that decimal.Parse rejects, ends this notification. Readings stored earlier in
            // the loop keep their new values.
            try
            {
                // An empty Qualities array leaves every reading unchanged.
                if (Qualities.Length > 0)
                {
                    // Copying into an int[] allows the LINQ check below and gives a zero-based
                    // array whatever the source's lower bound.
                    int[] qolitylist = new int[Qualities.Length];
                    Array.Copy(Qualities, qolitylist, Qualities.Length);
                    // Because this check covers the whole batch, a single item with a different
                    // quality holds back every other reading in the same notification, and all
                    // readings keep their last stored values.
                    if (qolitylist.Where(b => b != 192).Count() == 0)
                    {
                        // Both arrays must be non-empty before any reading is stored.
                        if (ClientHandles.Length > 0 && ItemValues.Length > 0)
                        {
                            // Handles are copied so that the index used for them matches the index
                            // into the value array.
                            int[] clientHandles = new int[ClientHandles.Length];
                            Array.Copy(ClientHandles, clientHandles, ClientHandles.Length);
                            // Raw readings are copied as whole numbers, and the decimal scaling is
                            // applied per item below. A value that cannot be stored as an int
                            // makes Array.Copy throw into the catch.
                            int[] itemvalues = new int[ItemValues.Length];
                            Array.Copy(ItemValues, itemvalues, ItemValues.Length);
                            // The loop is bounded by the number of handles. Unlike the alarm
                            // handler, there is no check that itemvalues is long enough, so a
                            // shorter value array ends the batch in the catch.
                            for (int index = 0; index < clientHandles.Length; index++)
                            { 
                                // The item list is read from the field each time, so it describes
                                // whichever group OPCGroupScaleValue holds when the event runs.
                                OPCDeviceService.Device.Item[] list = OPCGroupScaleValue.DeviceItem;
                                // This is a linear search of the group's items for the one that
                                // owns the current handle. It provides the DecimalDigit used for
                                // scaling.
                                for (int i = 0; i < list.Length;i++ )
                                {
                                    // A handle that no item carries stores no reading. A reading
                                    // lands only if its handle is both in DeviceItem and between 1
                                    // and 10.
                                    if (list[i].ClientHandle == clientHandles[index])
                                    {
                                     // Handles 1, 3 and 5 carry ScaleValue for the host, deputy
                                     // and liquid scales. Handles 2, 4 and 6 carry
                                     // MiddleScaleValue, and 8, 9 and 10 carry ReweighingValue.
                                     // Handle 7 alone goes to the rubber machine.
                                     switch (clientHandles[index])
                                     {
                                            case 1:
                                                // The int divided by a double gives a double, which
                                                // is turned into text and parsed as a decimal. For
                                                // example, raw 12345 with DecimalDigit 2 gives 12345
                                                // / 100 = 123.45, then "123.45", then 123.45m; with
                                                // DecimalDigit 0 it divides by 1 and keeps 12345.
                                                // Both ToString and decimal.Parse use the current
                                                // culture, so the decimal separator matches.
                                                HostRealTimeValue.ScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//主称自定义称量值
                                                break;
                                            case 2:
                                            // This is the host's second reading, scaled in the
                                            // same way. It uses the DecimalDigit of the item whose
                                            // ClientHandle is 2, which may differ from that of
                                            // handle 1.
                                            HostRealTimeValue.MiddleScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//主称大料仓称量值
                                                break;
                                            case 3:
                                                // Deputy readings use handles 3 and 4, two above the
                                                // host's 1 and 2.
                                                DeputyRealTimeValue.ScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//副称自定义称量值
                                                break;
                                            case 4:
                                                // Same scaling as handle 1; only the target object
                                                // and property differ.
                                                DeputyRealTimeValue.MiddleScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//副称大料仓称量值 
                                                break;
                                            case 5:
                                                // Liquid readings use handles 5 and 6, continuing
                                                // the pattern of two handles per scale.
                                                LiquidRealTimeValue.ScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//液体称自定义称量值 
                                                break;
                                            case 6:
                                                // Same scaling as handle 1; only the target object
                                                // and property differ.
                                                LiquidRealTimeValue.MiddleScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//液体称大料仓称量值  
                                                break;
                                            case 7:
                                            // Handle 7 is the only reading stored on
                                            // RubberMachineParameterNotify rather than on a
                                            // RealTimeValue object.
                                            RubberMachineParameterNotify.ScaleValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//终称称量值
                                                break;
                                            case 8:
                                                // Handles 8, 9 and 10 set ReweighingValue on the
                                                // host, deputy and liquid objects, in that order.
                                                HostRealTimeValue.ReweighingValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//主称复秤称量值 
                                                break;
                                            case 9:
                                                // Same scaling as handle 1; only the target object
                                                // and property differ.
                                                DeputyRealTimeValue.ReweighingValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//副称复秤称量值
                                                break;
                                            case 10:
                                                // This is the last handled value; a matched handle
                                                // above 10 stores nothing.
                                                LiquidRealTimeValue.ReweighingValue = decimal.Parse((itemvalues[index] / Math.Pow(10, list[i].DecimalDigit)).ToString());//液体秤复秤称量值 
                                                break;

                                        }
                                     // This break leaves the item search, not the switch. Once an
                                     // item with the handle is found, no later item is checked
                                     // even if it shares the handle, and a matched handle outside
                                     // 1 to 10 also stops the search here without storing
                                     // anything.
                                     break;
                                    }
                                }                              
                            }
                        }
                    }
                }             
            }
            catch (Exception ex)
            {
                // Logging ends only this notification. The next DataChange event starts again from
                // the quality check.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Custom);
            }
        }
        #endregion
    }
}
