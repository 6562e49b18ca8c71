/*
 * Defines two manual-mode pages that differ only in the list of control keys passed to
 * ucManualInterface under the HelixManualMode key. Each page stores its scale number and then
 * loads.
 */
using System.Linq;
using AutoWeighingSystem.UserControls;

namespace AutoWeighingSystem.UserControls3
{
    /// <summary>
    /// 人工放料、风机供料手動頁面:料仓螺旋高速、吸风阀、振动,低速,风机,放料阀
    /// </summary>
    public class ucManualInterfaceP4Ex : ucManualInterface
    {
        /// <summary>
        /// Keys reach the base in this order: Numbered groups of HighSpeed, SuctionValve and
        /// Vibration with 12 each, then LowSpeed, Numbered ManualSuction with 3, then the two
        /// blowdown valves.
        /// </summary>
        public ucManualInterfaceP4Ex(string scaleNo)
            : base("HelixManualMode", Numbered("HighSpeed", 12).Concat(Numbered("SuctionValve", 12)).Concat(Numbered("Vibration", 12))
                .Concat(new[] { "LowSpeed" }).Concat(Numbered("ManualSuction", 3)).Concat(new[] { "BlowdownValve", "RelayTankBlowdownValve" }))
        {
            // ScaleNo is assigned before UcLoad runs; the base constructor does not receive the
            // scale number.
            ScaleNo = scaleNo;
            UcLoad();
        }
    }

    /// <summary>
    /// 人工放料(无风机供料)手動頁面:料仓螺旋高速、振动,低速,放料阀
    /// </summary>
    public class ucManualInterfaceP5Ex : ucManualInterface
    {
        public ucManualInterfaceP5Ex(string scaleNo)
            : base("HelixManualMode", Numbered("HighSpeed", 12).Concat(Numbered("Vibration", 12)).Concat(new[] { "LowSpeed", "BlowdownValve", "RelayTankBlowdownValve" }))
        {
            ScaleNo = scaleNo;
            UcLoad();
        }
    }
}
