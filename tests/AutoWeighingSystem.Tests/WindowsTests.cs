using System.Linq;
using AutoWeighingSystem.Business.Common.SystemClass;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// What the packing scale and the manual panels find in the shipped settings: the PLC groups and points
    /// they read and write, and the packing label layout that ReportPrintHelper fills by field name.
    /// </summary>
    [Collection("Database")]
    public class WindowsTests
    {
        [Theory]
        [InlineData("DSPackingScale", "PackingDataUpload", "Start,Request,Receive,Complete")]
        [InlineData("DSPackingScale", "PackingOddDataUpload", "Start,Request,Receive,Complete")]
        [InlineData("DSPackingScale", "PackingReprint", "Start,Request,Receive,Complete")]
        [InlineData("DSPackingScale", "PackingComplete", "Start,Request,Receive,Complete,CompleteFlag,WorkOrderCompleteStatus")]
        [InlineData("DSPackingScale", "PackingScale", "PackingWeight,PackingWorkOrder,PackingFormula,PackingBatch,PackingSettingBatch,MixerWorkOrder1,MixerFormula1,MixerBatch1,MixerSettingBatch1,MixerWorkOrder2,MixerFormula2,MixerBatch2,MixerSettingBatch2,MixerWorkOrder3,MixerFormula3,MixerBatch3,MixerSettingBatch3")]
        [InlineData("Scale01", "MS_ManualMode", "IntakeValve01,IntakeValve12,AreaNo,BucketNo")]
        [InlineData("Scale01", "LS_ManualMode", "IntakeValve08,AirBlowingValveForLiquid,AreaNo,BucketNo")]
        [InlineData("Scale01", "AS_HelixManualMode", "HighSpeed12,SuctionValve12,Vibration12,ManualSuction03,AreaNo,BucketNo")]
        public void WindowsFindEveryPointTheyUse(string station, string group, string titles)
        {
            var points = LoadDeviceXml.listDeviceServices.Single(s => s.Name == station).listGroups.Single(g => g.Name == group).listDevices;

            Assert.All(titles.Split(','), t => Assert.Single(points, d => d.Title == t));
        }

        [Fact]
        public void UnfinishedPackingOrderIsReadBackFromTheRegistersItIsWrittenTo()
        {
            var order = LoadDeviceXml.listDeviceServices.Single(s => s.Name == "DSPackingScale").listGroups.Single(g => g.Name == "PackingScale")
                .listDevices.Single(d => d.Title == "PackingWorkOrder");

            // fpReadWorkOrderCompleteStatus_ReadSeriesDataComplete joins the replies of R01530 to R01539
            Assert.Equal("R01530", order.IO_Address);
            Assert.Equal(10, order.Length);
        }

        [Fact]
        public void PackingLabelLayoutNamesFieldsOfTheLabel()
        {
            PrintBarcode label = LoadDeviceXml.printBarcodes.Single(p => p.StationName == "DSPackingScale");

            Assert.All(label.printWords.Where(w => w.Key != ""), w => Assert.NotNull(typeof(global::Model.PrintModel).GetProperty(w.Key)));
            Assert.Contains(label.printWords, w => w.Key == "WorkOrderNo");
            Assert.Contains(label.printCodes, c => c.Code == "");
        }
    }
}
