/*
 * Describes one label, with its printer, copy count, setup values and lists of text, barcodes and
 * bars, and sends it to a TSC label printer through the native TSCLib.dll functions declared in
 * BaseTSCPrint. TSCBarcodePrint runs a fixed sequence on those functions: it opens the port named
 * by PrintName, applies the setup, clears the buffer, draws all text, then all barcodes, then all
 * bars, prints, and closes the port. The nested classes only carry the values passed to each
 * native call, mostly as strings forwarded unchanged.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AutoWeighingSystem.Business.Common.SystemClass
{
    /// <summary>
    /// All members are plain properties that the caller fills before calling TSCBarcodePrint. Any
    /// of the three item lists may be null, which skips that kind of item.
    /// </summary>
    public class PrintBarcode
    {
        /// <summary>
        /// 工位名
        /// </summary>
        public string StationName { get; set; }

        /// <summary>
        /// 打印机名称
        /// </summary>
        public string PrintName { get; set; }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int PrintQty { get; set; }

        /// <summary>
        /// 打印机设置
        /// </summary>
        public PrintSetup printSetup { get; set; }

        /// <summary>
        /// 打印线列表
        /// </summary>
        public List<PrintLine> printLines { get; set; }

        /// <summary>
        /// 打印字符列表
        /// </summary>
        public List<PrintWord> printWords { get; set; }

        /// <summary>
        /// 打印条形码列表
        /// </summary>
        public List<PrintCode> printCodes { get; set; }

        /// <summary>
        /// 打印机设置
        /// </summary>
        public class PrintSetup
        {
            /// <summary>
            /// Passed positionally to BaseTSCPrint.setup in this declaration order, as strings,
            /// without any checks.
            /// </summary>
            public string Width { get; set; }
            public string Height { get; set; }
            public string Speed { get; set; }
            public string Density { get; set; }
            public string Sensor { get; set; }
            public string Vertical { get; set; }
            public string Pchar { get; set; }
        }

        /// <summary>
        /// 打印文字
        /// </summary>
        public class PrintWord
        {
            /// <summary>
            /// Integer values handed to BaseTSCPrint.windowsfont in the order declared. Content is
            /// the text that is drawn.
            /// </summary>
            public int X { get; set; }
            public int Y { get; set; }
            public int FontHeight { get; set; }
            public int Rotation { get; set; }
            public int FontStype { get; set; }
            public int FontUnderLine { get; set; }
            public string FaceName { get; set; }
            public string Content { get; set; }
            public string Text { get; set; }
            public string Key { get; set; }
        }

        /// <summary>
        /// 打印条形码
        /// </summary>
        public class PrintCode
        {
            /// <summary>
            /// Strings passed in this order, with Code last, to BaseTSCPrint.barcode, without
            /// conversion or checks.
            /// </summary>
            public string X { get; set; }

            public string Y { get; set; }

            public string CodeType { get; set; }

            public string Height { get; set; }

            public string Readable { get; set; }

            public string Rotation { get; set; }

            public string Narrow { get; set; }

            public string Wide { get; set; }

            public string Text { get; set; }

            public string Code { get; set; }
        }

        /// <summary>
        /// 打印线
        /// </summary>
        public class PrintLine
        {
            /// <summary>
            /// X, Y, Width and Height become the four arguments of a BAR command and are inserted
            /// as text. They must therefore already be in the form the printer accepts.
            /// </summary>
            public string X { get; set; }

            public string Y { get; set; }

            public string Width { get; set; }

            public string Height { get; set; }


            public string Key { get; set; }
        }

        /// <summary>
        /// 打印TSC标签
        /// </summary>
        public void TSCBarcodePrint()
        {
            try
            {
                // All later calls work on the port opened here. PrintName selects the printer.
                BaseTSCPrint.openport(PrintName);
                if (printSetup != null)
                {
                    BaseTSCPrint.setup(printSetup.Width, printSetup.Height, printSetup.Speed, printSetup.Density, printSetup.Sensor, printSetup.Vertical, printSetup.Pchar);
                }
                else
                {
                    // Fixed fallback setup used when printSetup is null, given in the same
                    // argument order as the PrintSetup properties.
                    BaseTSCPrint.setup("76", "38", "4", "8", "0", "3", "0");
                }
                // Runs after setup and before any drawing, so this label's items are added to a
                // freshly cleared buffer.
                BaseTSCPrint.clearbuffer();

                if (printWords != null)
                {
                    //打印字符
                    foreach (PrintWord printWord in printWords)
                    {
                        // Items in each list are sent in list order, and text is always sent
                        // before barcodes and bars.
                        BaseTSCPrint.windowsfont(printWord.X, printWord.Y, printWord.FontHeight, printWord.Rotation, printWord.FontStype,
                            printWord.FontUnderLine, printWord.FaceName, printWord.Content);
                    }
                }

                if (printCodes != null)
                {
                    //打印条码
                    foreach (PrintCode printCode in printCodes)
                    {
                        BaseTSCPrint.barcode(printCode.X, printCode.Y, printCode.CodeType, printCode.Height, printCode.Readable, printCode.Rotation, printCode.Narrow,
                            printCode.Wide, printCode.Code);
                    }
                }


                if (printLines != null)
                {
                    //打印线，BAR X坐标, Y坐标, 点数, 点数
                    foreach (PrintLine printLine in printLines)
                    {
                        // The command is built by plain concatenation. For X "10", Y "20", Width
                        // "300" and Height "2", the command sent is "BAR 10, 20, 300, 2".
                        BaseTSCPrint.sendcommand("BAR " + printLine.X + ", " + printLine.Y + ", " + printLine.Width + ", " + printLine.Height);
                    }
                }

                // Printing happens only after every item is in the buffer. PrintQty is converted
                // to its decimal string, so 2 is sent as "2", with "1" as the first argument.
                BaseTSCPrint.printlabel("1", PrintQty.ToString());

                BaseTSCPrint.closeport();
            }
            catch
            {
                // Rethrows the exception unchanged with its stack trace, so the caller decides how
                // a failed print is reported.
                throw;
            }
        }

    }

    /// <summary>
    /// TSC打印机文件
    /// </summary>
    public class BaseTSCPrint
    {
        /// <summary>
        /// Each declaration binds a method to the TSCLib.dll export of the same name. The DLL is
        /// loaded on the first call, and the int results are returned to the caller as they are.
        /// </summary>
        [DllImport("TSCLib.dll", EntryPoint = "openport")]
        public static extern int openport(string port);


        [DllImport("TSCLib.dll", EntryPoint = "closeport")]
        public static extern int closeport();


        [DllImport("TSCLib.dll", EntryPoint = "about")]
        public static extern int about();

        [DllImport("TSCLib.dll", EntryPoint = "setup")]
        public static extern int setup(string width, string height, string speed, string density, string sensor, string vertical, string pchar);

        [DllImport("TSCLib.dll", EntryPoint = "clearbuffer")]
        public static extern int clearbuffer();

        [DllImport("TSCLib.dll", EntryPoint = "barcode")]
        public static extern int barcode(string x, string y, string codeType, string height, string readable, string rotation, string narrow, string wide, string code);


        [DllImport("TSCLib.dll", EntryPoint = "printerfont")]
        public static extern int printerfont(string x, string y, string fontName, string rotation, string xmul, string ymul, string content);

        /// <summary>
        /// Unlike barcode and printerfont, this export takes its coordinates and font settings as
        /// int, matching the PrintWord properties.
        /// </summary>
        [DllImport("TSCLib.dll", EntryPoint = "windowsfont")]
        public static extern int windowsfont(int x, int y, int fontHeight, int rotation, int fontStyle, int fontUnderline, string faceName, string content);


        /// <summary>
        /// Sends a raw printer command string. TSCBarcodePrint uses it for BAR lines.
        /// </summary>
        [DllImport("TSCLib.dll", EntryPoint = "sendcommand")]
        public static extern int sendcommand(string command);
        [DllImport("TSCLib.dll", EntryPoint = "downloadpcx")]
        public static extern int downloadpcx(string a, string b);
        [DllImport("TSCLib.dll", EntryPoint = "printlabel")]
        public static extern int printlabel(string a, string b);

        [DllImport("TSCLib.dll", EntryPoint = "formfeed")]
        public static extern int formfeed();

        [DllImport("TSCLib.dll", EntryPoint = "nobackfeed")]
        public static extern int nobackfeed();
    }
}
