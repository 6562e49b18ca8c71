/*
 * Turns a batch of named point values into boolean alarm flags on the shared
 * SystemClass.RealTimeValue.MachineAlarm object. The handler walks every key in the incoming
 * dictionary and uses a flat string switch to pick the one flag that the key names. It sets that
 * flag to true when the value text is exactly "1" and to false for anything else. Flags whose keys
 * are not in the batch keep their earlier value, so state builds up across calls instead of being
 * reset each time. Any exception stops the rest of the batch and goes to the error log instead of
 * reaching the caller.
 */
using AutoScale.Model;
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using AutoWeighingSystem.BLL;
using Common;
using CustomControl;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Cursor = System.Windows.Input.Cursor;
using DataGrid = System.Windows.Controls.DataGrid;
using Form = System.Windows.Forms.Form;
using Rectangle = System.Windows.Shapes.Rectangle;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Windows.Media.Effects;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// MasterTest.xaml 的交互逻辑
    /// </summary>
    public partial class MasterTest : UserControl
    {
        /// <summary>
        /// 报警列表
        /// </summary>
        private void FpAlarm_ReadSeriesDataComplete(object sender, Dictionary<string, string> pointValue) //读取系列数据完成
        {
            // The try wraps the whole loop, not each key, so one failing entry abandons every key
            // after it. For example, a null value throws when ToString is called on it. Flags
            // already written before the failure stay written. Dictionary enumeration order is not
            // defined by its contract, so which flags end up updated after such a failure cannot
            // be predicted from the batch contents.
            try
            {
                // Only the keys present in this call are visited, so an empty dictionary changes
                // no flag at all. A null dictionary throws at this foreach and lands in the catch.
                // Each value is read back through the indexer with the key just enumerated, so the
                // lookup itself always finds an entry. If the dictionary is changed while this
                // loop runs, the enumerator throws InvalidOperationException, which the catch
                // below also absorbs.
                foreach (string str in pointValue.Keys)
                {
                    // A C# string switch compares ordinally and case-sensitively, so only exact
                    // keys such as "M0800" match. Keys like "m0800", " M0800" or "M800" fall
                    // through every case. There is no default branch, so an unmatched key is
                    // skipped without notice and the loop moves on. The same happens to keys that
                    // no case lists, such as "M0808", "M0809", "M0842", "M0843", "M0876", "M0877"
                    // and "M0923".
                    switch (str)
                    {
                        // The first block of eight cases, M0800 to M0807, sets the Host flags. A
                        // Deputy block starts 34 keys later at M0834, and a Liquid block 34 keys
                        // after that at M0868, each following the same eight-position layout. Some
                        // member names differ in the Liquid block.
                        case "M0800":
                            // Every assignment in this switch follows one pattern: the value text
                            // is compared with "1" exactly. "1" gives true, while "0", "", "01", "
                            // 1" or "true" all give false. Example: {"M0800":"1"} sets HostTimeout
                            // to true. A later batch with {"M0800":"0"} clears it, and a batch
                            // without M0800 leaves it true.
                            SystemClass.RealTimeValue.MachineAlarm.HostTimeout = pointValue[str].ToString() == "1" ? true : false;
                            // Break leaves only the switch, not the foreach, so the next key in
                            // the batch is still processed.
                            break;
                        case "M0801":
                            SystemClass.RealTimeValue.MachineAlarm.HostBlowerOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0802":
                            SystemClass.RealTimeValue.MachineAlarm.HostVibrationMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0803":
                            // The flag is written on every matching key even when its value has
                            // not changed, so two batches in a row carrying "1" simply write true
                            // twice.
                            SystemClass.RealTimeValue.MachineAlarm.HostSaidReadValueOverRange = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0804":
                            SystemClass.RealTimeValue.MachineAlarm.HostCommunicationAnomaly = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0805":
                            SystemClass.RealTimeValue.MachineAlarm.HostMiddleBucketMotionMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0806":
                            SystemClass.RealTimeValue.MachineAlarm.HostScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0807":
                            SystemClass.RealTimeValue.MachineAlarm.HostmiddleBucketScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // Twelve numbered Host metering flags follow, from M0810 to M0821, one key
                        // per index. NO_1 is M0810, NO_10 is M0819 and NO_12 is M0821. Each case
                        // is still a literal text match, not a computed offset, so keys must be
                        // spelled with the leading zero as shown.
                        case "M0810":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0811":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0812":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0813":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0814":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0815":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0816":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0817":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0818":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_9 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0819":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_10 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0820":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_11 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0821":
                            SystemClass.RealTimeValue.MachineAlarm.HostMeteringOverproof_NO_12 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // OneAreaLowDataLevel NO_1 to NO_12 take the twelve keys directly after
                        // the Host metering block, M0822 to M0833, in the same order of one key
                        // per index.
                        case "M0822":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0823":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0824":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0825":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0826":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0827":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0828":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0829":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0830":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_9 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0831":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_10 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0832":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_11 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0833":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLowDataLevel_NO_12 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // The Deputy block starts here at M0834 and mirrors M0800 to M0807 flag
                        // for flag, ending at M0841.
                        case "M0834":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyTimeout = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0835":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyBlowerOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0836":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyVibrationMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0837":
                            SystemClass.RealTimeValue.MachineAlarm.DeputySaidReadValueOverRange = pointValue[str].ToString() == "1" ? true : false;
                            break;

                        // Setting one flag never touches another. For example, a batch holding
                        // only M0838 with "1" raises DeputyCommunicationAnomaly, while
                        // HostCommunicationAnomaly at M0804 keeps whatever value an earlier batch
                        // gave it.
                        case "M0838":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyCommunicationAnomaly = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0839":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMiddleBucketMotionMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0840":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0841":
                            SystemClass.RealTimeValue.MachineAlarm.DeputymiddleBucketScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // Deputy metering flags NO_1 to NO_12 use M0844 to M0855. That is the same
                        // offset of ten from the block start that the Host metering flags have
                        // from M0800. M0842 and M0843 match no case.
                        case "M0844":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0845":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0846":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0847":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0848":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0849":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0850":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0851":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0852":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_9 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0853":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_10 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0854":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_11 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0855":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMeteringOverproof_NO_12 = pointValue[str].ToString() == "1" ? true : false;
                            break;

                        // TwoAreaLowDataLevel NO_1 to NO_12 occupy M0856 to M0867, directly after
                        // the Deputy metering keys. This matches how the area-one level flags
                        // follow the Host metering keys.
                        case "M0856":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0857":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0858":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0859":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0860":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0861":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0862":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0863":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0864":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_9 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0865":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_10 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0866":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_11 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0867":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLowDataLevel_NO_12 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // The Liquid block begins at M0868, which is 34 keys after M0834, just as
                        // M0834 is 34 keys after M0800. Its eight cases run to M0875.
                        case "M0868":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidTimeout = pointValue[str].ToString() == "1" ? true : false;
                            break;

                        // In the Liquid block, the second, third and sixth positions (M0869,
                        // M0870, M0873) set MotorOverload, StressShortage and EmergencyStop. The
                        // Host and Deputy blocks use blower, vibration motor and middle bucket
                        // motor flags at those positions instead. Any code that treats the three
                        // blocks as copies of one layout must allow for these positions.
                        case "M0869":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0870":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidStressShortage = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0871":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidSaidReadValueOverRange = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0872":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidCommunicationAnomaly = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0873":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidEmergencyStop = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0874":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0875":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidmiddleBucketScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // Liquid metering flags NO_1 to NO_12 use M0878 to M0889, again ten keys
                        // after the block start at M0868.
                        case "M0878":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0879":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0880":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0881":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0882":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0883":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0884":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0885":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0886":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_9 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0887":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_10 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0888":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_11 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0889":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMeteringOverproof_NO_12 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // Area one has only eight liquid low-level flags, M0890 to M0897, instead
                        // of the twelve used for the other level flags. The area-two counterparts
                        // sit much later, at M0924 to M0931.
                        case "M0890":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0891":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0892":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0893":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0894":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0895":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0896":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0897":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaLiquidLowDataLevel_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // Keys M0898 to M0902 set single area-one equipment flags. The matching
                        // area-two flags are at M0932 to M0935, while the area-two PrecipitronFull
                        // is handled straight after this group, at M0903.
                        case "M0898":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaControlBoxError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0899":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaVibrationMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0900":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaStirMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0901":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaOilingMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0902":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaPrecipitronFull = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0903":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaPrecipitronFull = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        #region 新增  工业导入
                        // Keys M0904 to M0909 set the A_Line and B_Line flags. Feed overload for
                        // each line comes first, then the powder and liquid partial errors, with A
                        // before B in each pair.
                        case "M0904":
                            SystemClass.RealTimeValue.MachineAlarm.A_LineFeedOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0905":
                            SystemClass.RealTimeValue.MachineAlarm.B_LineFeedOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0906":
                            SystemClass.RealTimeValue.MachineAlarm.A_LinePowderPartialError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0907":
                            SystemClass.RealTimeValue.MachineAlarm.A_LineLiquidPartialError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0908":
                            SystemClass.RealTimeValue.MachineAlarm.B_LinePowderPartialError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0909":
                            SystemClass.RealTimeValue.MachineAlarm.B_LineLiquidPartialError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        #endregion
                        #region 新增报警点1116

                        // M0910 and M0911 set fan overload for Host and Deputy. M0912 to M0917
                        // then set the discharge and middle bucket discharge errors for Host,
                        // Deputy and Liquid in that order, two keys per unit.
                        case "M0910":
                            SystemClass.RealTimeValue.MachineAlarm.HostFanOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0911":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyFanOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0912":
                            SystemClass.RealTimeValue.MachineAlarm.HostDischargeError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0913":
                            SystemClass.RealTimeValue.MachineAlarm.HostMiddleBucketDischargeError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0914":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyDischargeError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0915":
                            SystemClass.RealTimeValue.MachineAlarm.DeputyMiddleBucketDischargeError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0916":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidDischargeError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0917":
                            SystemClass.RealTimeValue.MachineAlarm.LiquidMiddleBucketDischargeError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        #endregion


                        #region  新增报警信息 1137
                        // Communication error flags come next: material box and valve box for area
                        // one (M0918, M0919), then the same pair for area two (M0920, M0921).
                        case "M0918":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaMaterialBoxCommunicationError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0919":
                            SystemClass.RealTimeValue.MachineAlarm.OneAreaValveBoxCommunicationError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0920":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaMaterialBoxCommunicationError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0921":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaValveBoxCommunicationError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0922":
                            // RubberCommunicationError at M0922 is the last key before a gap,
                            // because M0923 matches no case.
                            SystemClass.RealTimeValue.MachineAlarm.RubberCommunicationError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        #endregion

                        #region 现在
                        // Area-two liquid low-level flags NO_1 to NO_8 start again at M0924 and
                        // run to M0931. They have the same eight-entry shape as M0890 to M0897.
                        case "M0924":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0925":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0926":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0927":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_4 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0928":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_5 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0929":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_6 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0930":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_7 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0931":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaLiquidLowDataLevel_NO_8 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // M0932 to M0935 set the area-two equipment flags in the same order as the
                        // area-one ones at M0898 to M0901: control box, vibration motor, stir
                        // motor, oiling motor.
                        case "M0932":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaControlBoxError = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0933":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaVibrationMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0934":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaStirMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0935":
                            SystemClass.RealTimeValue.MachineAlarm.TwoAreaOilingMotorOverload = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // Rubber flags fill M0936 to M0942, the highest key handled. Any key past
                        // M0942 is ignored by the switch.
                        case "M0936":
                            SystemClass.RealTimeValue.MachineAlarm.RubberEmergencyStop = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0937":
                            SystemClass.RealTimeValue.MachineAlarm.RubberMotorOverload1 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0938":
                            SystemClass.RealTimeValue.MachineAlarm.RubberMotorOverload2 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0939":
                            SystemClass.RealTimeValue.MachineAlarm.RubberMotorOverload3 = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0940":
                            SystemClass.RealTimeValue.MachineAlarm.RubberScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        case "M0941":
                            SystemClass.RealTimeValue.MachineAlarm.RubberDeliveryScrap = pointValue[str].ToString() == "1" ? true : false;
                            break;
                        // RubberMeasurementTimeout is the last case. After its break, the foreach
                        // continues with the next key. After the last key the method returns with
                        // no result, and callers see the changes only by reading MachineAlarm.
                        case "M0942":
                            SystemClass.RealTimeValue.MachineAlarm.RubberMeasurementTimeout = pointValue[str].ToString() == "1" ? true : false;
                            break;
                            #endregion
                    }
                }
            }
            catch (Exception ex)
            {

                // The exception is logged under Log.LogType.WinDisplayErrorLog and then swallowed,
                // so the method returns normally. The caller is not told that part of the batch
                // was skipped, and flags set before the failure are not rolled back.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WinDisplayErrorLog);

            }
        }

    }
}
