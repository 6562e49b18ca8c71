/*
 * Draws text items, CODE_128 barcodes and filled-rectangle lines from one stored label layout on a
 * single page, then prints it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using AutoWeighingSystem.Business.Common.SystemClass;
using Model;
using ZXing;
using ZXing.Common;

namespace AutoWeighingSystem.Forms.Classes
{
    /// <summary>
    /// 报表、标签打印
    /// </summary>
    public class ReportPrintHelper
    {
        /// <summary>
        /// 打印包装秤小标签。版面取 PrintSettngs.xml 中包装秤工位(DSPackingScale)的设置(坐标、字高为 203dpi 标签机点数，
        /// 纸张宽高为毫米)；有 Key 的文字打印打印对象中同名属性的值，未给 Code 的条码打印标签条码。
        /// 经 Windows 打印机(PrintName)打印 PrintQty 份。
        /// </summary>
        public void PrintCard_New(PrintModel pm)
        {
            // First throws InvalidOperationException if no layout has this station name, so
            // nothing is printed.
            PrintBarcode pb = LoadDeviceXml.printBarcodes.First(p => p.StationName == "DSPackingScale");

            PrintDocument pd = new PrintDocument();
            pd.PrintController = new StandardPrintController();
            pd.PrinterSettings.PrinterName = pb.PrintName;
            pd.PrinterSettings.Copies = (short)pb.PrintQty;
            //毫米换算为百分之一英寸
            pd.DefaultPageSettings.PaperSize = new PaperSize("Label", (int)(float.Parse(pb.printSetup.Width) * 100 / 25.4), (int)(float.Parse(pb.printSetup.Height) * 100 / 25.4));
            pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            pd.PrintPage += (s, e) =>
            {
                Graphics g = e.Graphics;
                //以标签机点数为单位:每毫米8点
                g.PageUnit = GraphicsUnit.Millimeter;
                // Millimetre units scaled by 0.125 make one drawing unit 1/8 mm, so every X, Y,
                // width and height below is in label dots.
                g.PageScale = 0.125f;
                g.InterpolationMode = InterpolationMode.NearestNeighbor;

                //打印字符
                foreach (PrintBarcode.PrintWord word in pb.printWords)
                {
                    // A word with a Key prints the PrintModel property of that name, read by
                    // reflection, so Key must name a string property; otherwise the fixed Content
                    // is printed.
                    string text = string.IsNullOrEmpty(word.Key) ? word.Content : (string)typeof(PrintModel).GetProperty(word.Key).GetValue(pm);
                    // GraphicsUnit.World makes FontHeight count in the same 1/8 mm units as the
                    // coordinates.
                    using (Font font = new Font(word.FaceName, word.FontHeight, FontStyle.Regular, GraphicsUnit.World))
                        g.DrawString(text, font, Brushes.Black, word.X, word.Y);
                }

                //打印条码
                foreach (PrintBarcode.PrintCode code in pb.printCodes)
                {
                    // If the layout gives no code and pm.Barcode is empty, the barcode is skipped.
                    string content = string.IsNullOrEmpty(code.Code) ? pm.Barcode : code.Code;
                    if (string.IsNullOrEmpty(content))
                        continue;
                    BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Height = int.Parse(code.Height), Margin = 0, PureBarcode = true } };
                    // The bitmap keeps its own height, but its width is multiplied by Narrow, so a
                    // Narrow of 2 doubles every bar.
                    using (Bitmap bmp = writer.Write(content))
                        g.DrawImage(bmp, float.Parse(code.X), float.Parse(code.Y), bmp.Width * float.Parse(code.Narrow), bmp.Height);
                    //条码下方打印条码内容
                    if (code.Readable == "1")
                        using (Font font = new Font("Arial", 20, FontStyle.Regular, GraphicsUnit.World))
                            g.DrawString(content, font, Brushes.Black, float.Parse(code.X), float.Parse(code.Y) + int.Parse(code.Height));
                }

                //打印线
                foreach (PrintBarcode.PrintLine line in pb.printLines)
                    g.FillRectangle(Brushes.Black, float.Parse(line.X), float.Parse(line.Y), float.Parse(line.Width), float.Parse(line.Height));
            };
            // The page is rendered once, and PrinterSettings.Copies asks the printer for PrintQty
            // copies.
            pd.Print();
        }
    }
}
