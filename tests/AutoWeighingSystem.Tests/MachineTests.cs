using System;
using System.Data;
using System.IO;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    public class MachineTests
    {
        [Fact]
        public void TemperatureRiseSlopeFileHoldsEveryParameterTheConstantTemperatureMixingReads()
        {
            // read as TRSProcessControl.TRSParamInitialization does: table "row", ParamName/ParamValue
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", "TemperatureRiseSlope.xml"));
            Func<string, decimal> value = name => decimal.Parse(ds.Tables["row"].Select("ParamName='" + name + "'")[0]["ParamValue"].ToString());
            foreach (string name in new[] { "RotatingSpeed1", "RotatingSpeed2", "RiseTime1", "RiseTime2", "SamplingInterval",
                "OutputGain", "ConversionFactor", "TemperatureTolerance", "MaxRotatingSpeed" })
                value(name);
            int.Parse(ds.Tables["row"].Select("ParamName='RotateSpeedChangeRange'")[0]["ParamValue"].ToString());
            // the speed is found on the line through the two (speed, 1/rise time) points, so they must differ
            Assert.NotEqual(value("RotatingSpeed1"), value("RotatingSpeed2"));
            Assert.NotEqual(value("RiseTime1"), value("RiseTime2"));
        }
    }
}
