using System.Linq;
using AutoScale.BLL.AWS;
using AutoWeighingSystem.Business.CustomModel;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// The single-axis machines are WPF controls. What they rest on is checked here the way they use it:
    /// the order details are read and converted as CustomTemplate.GetWorkOrder does.
    /// </summary>
    [Collection("Database")]
    public class MachinesTests
    {
        [Fact]
        public void OrderDetailsCarryTheMaterialNameTheBatchListShows()
        {
            using (TestDb.Tables(WorkOrderTests.OrderTables))
            {
                WorkOrderTests.AddRecipe();
                TestDb.Execute("UPDATE t_BAS_Material SET MaterialName = 'Carbon' WHERE MaterialNo = 'M1'");
                WorkOrderTests.AddOrder("WO1", 1, 1);

                var details = new ConvertHelper<FormulaDetailModel>().ConvertToList(new B_WorkOrder().GetWorkOrderDetail(new[] { "1" }).Tables[0]);

                Assert.Equal("Carbon", details.Single(d => d.MaterialNo == "M1").MaterialName);
            }
        }
    }
}
