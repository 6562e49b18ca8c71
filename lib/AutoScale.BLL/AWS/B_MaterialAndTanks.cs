/*
 * Reads tank and material master data: the stock and barcode of one tank, stock for enabled tanks,
 * unit and pack weight per material, and one barcode record. Each method runs a single query. The
 * two weight lookups share GetMaterialValue, which turns a missing row or a NULL into 0.
 */
using System.Data;
using AutoScale.Model.AWS;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 物料与料罐：存量、单重、皮重、条码
    /// </summary>
    public class B_MaterialAndTanks
    {
        /// <summary>
        /// 料罐的存量（表 0：MaterialQty）与当前条码（表 1：Barcode）。
        /// 调用方的 AreaNo 比料罐表（PLC 区号，从 0 起）大 1
        /// </summary>
        public DataSet GetMaterialQty(BucketsModel bucketsModel)
        {
            // Both statements share this clause so the two tables describe the same tank; for
            // example, AreaNo 1 from the caller matches a row whose AreaNo is 0.
            const string where = " FROM t_BAS_Tanks WHERE AreaNo = @area - 1 AND PlcBucketNo = @bucket AND BucketGroup = @group";
            // Table 1 is empty when the tank's Barcode is NULL, while table 0 still holds the
            // quantity.
            return SqlHelper.DataSet("SELECT MaterialQty" + where + "; SELECT Barcode" + where + " AND Barcode IS NOT NULL",
                "@area", bucketsModel.AreaNo, "@bucket", bucketsModel.PlcBucketNo, "@group", bucketsModel.BucketGroup);
        }

        /// <summary>
        /// 各料罐的剩余库存（BucketNo、MaterialStock）
        /// </summary>
        public DataSet GetMaterialStock()
        {
            // Disabled tanks are left out, and rows are sorted by channel type, then channel
            // number.
            return SqlHelper.DataSet("SELECT BucketNo, MaterialQty AS MaterialStock FROM t_BAS_Tanks WHERE IsEnabled ORDER BY ChannelType, ChannelNo");
        }

        private static decimal GetMaterialValue(string column, string materialNo)
        {
            object value = SqlHelper.Scalar("SELECT " + column + " FROM t_BAS_Material WHERE MaterialNo = @no", "@no", materialNo);
            // Returns 0 when no material matches or the column is NULL; any other value must come
            // back as decimal, or the cast throws.
            return value == null || value == System.DBNull.Value ? 0 : (decimal)value;
        }

        /// <summary>
        /// 物料单重
        /// </summary>
        public decimal GetUnitWeight(string materialNo)
        {
            return GetMaterialValue("UnitWeight", materialNo);
        }

        /// <summary>
        /// 物料皮重
        /// </summary>
        public decimal GetPackWeight(string materialNo)
        {
            return GetMaterialValue("PackWeight", materialNo);
        }

        /// <summary>
        /// 条码信息（物料、剩余量、有效期、是否已使用）
        /// </summary>
        public DataSet GetXileBarCodeMessage(string barcode)
        {
            return SqlHelper.DataSet("SELECT Barcode, MaterialNo, Qty, ExpirationDate, IsUsed FROM t_MFG_MaterialBarcode WHERE Barcode = @barcode",
                "@barcode", barcode);
        }
    }
}
