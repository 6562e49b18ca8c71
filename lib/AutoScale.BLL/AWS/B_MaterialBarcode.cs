/*
 * Checks and then consumes barcodes scanned at the rubber scale. The check counts matching rows in
 * t_MFG_MaterialBarcode and the update marks a barcode as used. Running the check before the
 * update is what lets the rescan rule reject a barcode that has already been used.
 */
using AutoScale.Model.AWS;

namespace AutoScale.BLL.AWS
{
    /// <summary>
    /// 胶料秤扫描的物料条码
    /// </summary>
    public class B_MaterialBarcode
    {
        /// <summary>
        /// 条码是否属于该物料；按检查项还要求未过有效期、未被扫描使用过
        /// </summary>
        public bool CheckRubberScaleBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            // When the model has no check settings, a default-constructed RubberCheckModel
            // supplies the flags.
            RubberCheckModel check = materialBarcodeModel.rubberCheckModel ?? new RubberCheckModel();
            // A flag equal to 0 turns its condition into a pass, and a NULL ExpirationDate never
            // counts as expired.
            object count = SqlHelper.Scalar(@"SELECT COUNT(*) FROM t_MFG_MaterialBarcode WHERE Barcode = @barcode AND MaterialNo = @material
                AND (@expiration = 0 OR ExpirationDate IS NULL OR ExpirationDate >= NOW()) AND (@rescan = 0 OR IsUsed = 0)",
                "@barcode", materialBarcodeModel.Barcode, "@material", materialBarcodeModel.MaterialNo,
                "@expiration", check.ExpirationDate, "@rescan", check.Rescan);
            return System.Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// 条码已被扫描使用
        /// </summary>
        public bool UpdateRubberScaleBarcode(MaterialBarcodeModel materialBarcodeModel)
        {
            // Returns false when no row matches the barcode, for example an unknown code.
            return SqlHelper.Execute("UPDATE t_MFG_MaterialBarcode SET IsUsed = 1, UseTime = NOW() WHERE Barcode = @barcode",
                "@barcode", materialBarcodeModel.Barcode) > 0;
        }
    }
}
