/*
 * Loads the application's settings once per process into static members. SystemSetting reads
 * flags, numbers and small key:value lists from the appSettings section of the configuration file.
 * LoadDeviceXml builds device, printer and word-code lists from XML files in the application base
 * directory and from a word-bank business object. Both classes load in static constructors, so the
 * first use of any static member of either class triggers loading, and callers then read the
 * results through static properties and public list fields. Each helper that fills a list or
 * dictionary catches and logs its own exceptions, so its failure does not stop the steps that
 * follow it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Windows;
using AutoScale.Model.XML;
using AutoWeighingSystem.Business.StationUI;
using Common;

namespace AutoWeighingSystem.Business.Common.SystemClass
{
    /// <summary>
    /// 系统设置
    /// </summary>
    public class SystemSetting
    {
        /// <summary>
        /// 扫码结果模式
        /// </summary>
        private static string scanRubberBarcode;

        /// <summary>
        /// 扫描枪串口名
        /// </summary>
        private static string scanBarcodeCOM;

        /// <summary>
        /// 机台类型
        /// </summary>
        private static string machineType;

        /// <summary>
        /// 机台编号
        /// </summary>
        private static string lineNo;

        /// <summary>
        /// 是否等料
        /// </summary>
        private static bool waitFeeding;

        /// <summary>
        /// 是否采集数据
        /// </summary>
        private static bool dataCollection;

        /// <summary>
        /// 电子秤配置
        /// </summary>
        private static char[] scaleType;

        /// <summary>
        /// 油料配比
        /// </summary>
        private static char[] blankingWay;

        /// <summary>
        /// 密炼温度采集时机
        /// </summary>
        private static int mixingCollectionTime;

        /// <summary>
        /// 冷喂温度采集时机
        /// </summary>
        private static int coldCollectionTime;

        /// <summary>
        /// 采集数据间隔
        /// </summary>
        private static int dataCollectionIntervalTime;

        /// <summary>
        /// MachineID
        /// </summary>
        private static int machineID;

        /// <summary>
        /// 左，右硫化炉温的时间保存差
        /// </summary>
        private static int temperatureTime;

        /// <summary>
        /// 获取左，右硫化炉温时间间隔
        /// </summary>
        private static int temperatureIntervalTime;

        /// <summary>
        /// 密炼片数
        /// </summary>
        private static int mixingSliceTime;

        /// <summary>
        /// 胶条秤是否存在
        /// </summary>
        private static bool rubberScaleExist;

        /// <summary>
        /// 当前系统语言
        /// </summary>
        private static string language;

        /// <summary>
        /// 是否多语言使用xml
        /// </summary>
        private static bool multiLanguageUseXml;

        /// <summary>
        /// 扫描枪通用结果模式
        /// </summary>
        private static string scanGeneralBarcode;

        /// <summary>
        /// 是否液体称量段
        /// </summary>
        private static bool isLiquidSection;

        /// <summary>
        /// 是否使用mysql数据库
        /// </summary>
        private static bool dataCollectionUseMysql;

        /// <summary>
        /// 胶块断条数量
        /// </summary>
        private static int rubberSNum;

        /// <summary>
        /// 订单下发延迟秒数
        /// </summary>
        private static int addSeconds;

        /// <summary>
        /// 胶块校验标准
        /// </summary>
        private static Dictionary<string, RubberCheckModel> rubberCheckModels;

        /// <summary>
        /// 每种胶片的重量
        /// </summary>
        private static Dictionary<string, decimal> scaleEachWeight;

        /// <summary>
        /// chart横纵坐标的设置值
        /// </summary>
        private static int[] chartXYMaximum;

        /// <summary>
        /// 胶片液线存在
        /// </summary>
        private static bool rubberConveyorExist;

        /// <summary>
        /// 扫描枪结果模式
        /// </summary>
        public static string ScanRubberBarcode
        {
            // Holds the ScanRubberBarcode value exactly as read, with no trimming or check. Like
            // every property here, it has a public setter, so other code can replace the loaded
            // value at run time.
            get { return scanRubberBarcode; }
            set { scanRubberBarcode = value; }
        }

        /// <summary>
        /// 扫描枪串口名
        /// </summary>
        public static string ScanBarcodeCOM
        {
            get { return scanBarcodeCOM; }
            set { scanBarcodeCOM = value; }
        }

        /// <summary>
        /// 机台类别
        /// </summary>
        public static string MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }

        /// <summary>
        /// 机台编号
        /// </summary>
        public static string LineNo
        {
            get { return lineNo; }
            set { lineNo = value; }
        }

        /// <summary>
        /// 是否等料
        /// </summary>
        public static bool WaitFeeding
        {
            get { return waitFeeding; }
            set { waitFeeding = value; }
        }

        /// <summary>
        /// 是否采计
        /// </summary>
        public static bool DataCollection
        {
            get { return dataCollection; }
            set { dataCollection = value; }
        }

        /// <summary>
        /// 电子秤是否主从
        /// </summary>
        public static char[] ScaleType
        {
            // The getter returns the stored array itself, not a copy. Changing an element through
            // it changes the value every other reader sees.
            get { return scaleType; }
            set { scaleType = value; }
        }

        /// <summary>
        /// 液体是否段两次
        /// </summary>
        public static char[] BlankingWay
        {
            // Holds one char per character of the BlankingWay setting, in order. The same
            // shared-array rule as ScaleType applies.
            get { return blankingWay; }
            set { blankingWay = value; }
        }

        /// <summary>
        /// 密炼温度采计时机
        /// </summary>
        public static int MixingCollectionTime
        {
            get { return mixingCollectionTime; }
            set { mixingCollectionTime = value; }
        }

        /// <summary>
        /// 冷喂温度采集时机
        /// </summary>
        public static int ColdCollectionTime
        {
            get { return coldCollectionTime; }
            set { coldCollectionTime = value; }
        }

        /// <summary>
        /// 采计间隔
        /// </summary>
        public static int DataCollectionIntervalTime
        {
            get { return dataCollectionIntervalTime; }
            set { dataCollectionIntervalTime = value; }
        }

        /// <summary>
        /// 机台ID
        /// </summary>
        public static int MachineID
        {
            get { return machineID; }
            set { machineID = value; }
        }

        /// <summary>
        /// 温度时间
        /// </summary>
        public static int TemperatureTime
        {
            get { return temperatureTime; }
            set { temperatureTime = value; }
        }

        /// <summary>
        /// 温度间隔时间
        /// </summary>
        public static int TemperatureIntervalTime
        {
            get { return temperatureIntervalTime; }
            set { temperatureIntervalTime = value; }
        }

        /// <summary>
        /// 密炼片数
        /// </summary>
        public static int MixingSliceTime
        {
            get { return mixingSliceTime; }
            set { mixingSliceTime = value; }
        }

        /// <summary>
        /// 胶条秤
        /// </summary>
        public static bool RubberScaleExist
        {
            get { return rubberScaleExist; }
            set { rubberScaleExist = value; }
        }

        /// <summary>
        /// 当前系统语言
        /// </summary>
        public static string Language
        {
            get { return language; }
            set { language = value; }
        }

        /// <summary>
        /// 是否多语言使用xml
        /// </summary>
        public static bool MultiLanguageUseXml
        {
            get { return multiLanguageUseXml; }
            set { multiLanguageUseXml = value; }
        }

        /// <summary>
        /// 扫描枪通用结果模式
        /// </summary>
        public static string ScanGeneralBarcode
        {
            get { return scanGeneralBarcode; }
            set { scanGeneralBarcode = value; }
        }

        /// <summary>
        /// 是否液体称量段
        /// </summary>
        public static bool liquidSection
        {
            // Backed by isLiquidSection. The constructor fills it from the appSettings key
            // "liquidMSection", not from a key named after the property.
            get { return isLiquidSection; }
            set { isLiquidSection = value; }
        }

        /// <summary>
        /// 是否使用mysql数据库
        /// </summary>
        public static bool DataCollectionUseMysql
        {
            get { return dataCollectionUseMysql; }
            set { dataCollectionUseMysql = value; }
        }

        /// <summary>
        /// 胶块设定秤量
        /// </summary>
        public static int RubberSNum
        {
            get { return rubberSNum; }
            set { rubberSNum = value; }
        }

        /// <summary>
        /// 订单下发延迟秒数
        /// </summary>
        public static int AddSeconds
        {
            get { return addSeconds; }
            set { addSeconds = value; }
        }

        /// <summary>
        /// 胶块校验标准
        /// </summary>
        public static Dictionary<string, RubberCheckModel> rubberCheckModel
        {
            // Returns the shared dictionary built by GetrubberCheckModel, keyed by the first field
            // of each RubberCheck entry. It stays null if the constructor fails before that method
            // runs.
            get { return rubberCheckModels; }
            set { rubberCheckModels = value; }
        }

        /// <summary>
        /// 每种胶片的重量
        /// </summary>
        public static Dictionary<string, decimal> ScaleEachWeight
        {
            // Returns the shared dictionary built by GetEachWeight. It stays null if the
            // constructor throws before GetEachWeight is called.
            get { return scaleEachWeight; }
            set { scaleEachWeight = value; }
        }

        /// <summary>
        /// chart横纵坐标的设置值
        /// </summary>
        public static int[] ChartXYMaximum
        {
            // Returns the array parsed from the comma list ChartXYMaximum. Its length equals the
            // number of non-empty entries, so readers should not assume a fixed size.
            get { return chartXYMaximum; }
            set { chartXYMaximum = value; }
        }
        /// <summary>
        /// 胶片液线存在
        /// </summary>
        public static bool RubberConveyorExist
        {
            get { return rubberConveyorExist; }
            set { rubberConveyorExist = value; }
        }

        /// <summary>
        /// Runs once, before the first access to any static member. It assigns the settings in the
        /// order written. The first missing or malformed key jumps to the outer catch, so the
        /// settings after it, including the two dictionaries, keep their default values (false, 0
        /// or null).
        /// </summary>
        static SystemSetting()
        {
            try
            {
                // AppSettings returns null for a key that is absent, and calling ToString on it
                // throws NullReferenceException. That exception aborts the rest of this block.
                ScanRubberBarcode = ConfigurationManager.AppSettings["ScanRubberBarcode"].ToString();
                ScanBarcodeCOM = ConfigurationManager.AppSettings["ScanBarcodeCOM"].ToString();
                MachineType = ConfigurationManager.AppSettings["MachineType"].ToString();
                LineNo = ConfigurationManager.AppSettings["LineNo"].ToString();
                // Only the exact, case-sensitive string "Y" gives true. "y", "Yes" or " Y" all
                // give false. Unlike MultiLanguageUseXml, this value is not trimmed first.
                WaitFeeding = (ConfigurationManager.AppSettings["WaitFeeding"].ToString() == "Y") ? true : false;
                // Splits the raw string into single characters by position. For example, "YN"
                // becomes ['Y','N'].
                ScaleType = ConfigurationManager.AppSettings["ScaleType"].ToCharArray();
                BlankingWay = ConfigurationManager.AppSettings["BlankingWay"].ToCharArray();
                DataCollection = (ConfigurationManager.AppSettings["DataCollection"].ToString() == "Y") ? true : false;
                // int.Parse throws on an empty or non-numeric value, which aborts the remaining
                // assignments.
                MixingCollectionTime = int.Parse(ConfigurationManager.AppSettings["MixingCollectionTime"].ToString());
                ColdCollectionTime = int.Parse(ConfigurationManager.AppSettings["ColdCollectionTime"].ToString());
                DataCollectionIntervalTime = int.Parse(ConfigurationManager.AppSettings["DataCollectionIntervalTime"].ToString());
                MachineID = int.Parse(ConfigurationManager.AppSettings["MachineID"].ToString());
                TemperatureTime = int.Parse(ConfigurationManager.AppSettings["TemperatureTime"].ToString());
                TemperatureIntervalTime = int.Parse(ConfigurationManager.AppSettings["TemperatureIntervalTime"].ToString());
                MixingSliceTime = int.Parse(ConfigurationManager.AppSettings["MixingSliceTime"].ToString());
                Language = ConfigurationManager.AppSettings["Language"].ToString();
                // This is the only flag that is trimmed before the comparison, so " Y " also
                // counts as true here.
                MultiLanguageUseXml = (ConfigurationManager.AppSettings["MultiLanguageUseXml"].ToString().Trim() == "Y") ? true : false;
                RubberScaleExist = (ConfigurationManager.AppSettings["RubberScaleExist"].ToString() == "Y") ? true : false;
                ScanGeneralBarcode = ConfigurationManager.AppSettings["ScanGeneralBarcode"].ToString();
                liquidSection = (ConfigurationManager.AppSettings["liquidMSection"].ToString() == "Y") ? true : false;
                RubberSNum = int.Parse(ConfigurationManager.AppSettings["RubberSNum"].ToString());
                DataCollectionUseMysql = (ConfigurationManager.AppSettings["DataCollectionUseMysql"].ToString() == "Y") ? true : false;
                RubberConveyorExist = (ConfigurationManager.AppSettings["RubberConveyorExist"].ToString() == "Y") ? true : false;
                // Empty pieces are dropped. For example, "100,,50" yields {"100","50"} and, after
                // ConvertAll, [100, 50]. A non-numeric piece makes int.Parse throw and aborts the
                // constructor at this point.
                string[] strtr = ConfigurationManager.AppSettings["ChartXYMaximum"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                ChartXYMaximum = Array.ConvertAll(strtr, s => int.Parse(s));
                // Runs after all scalar settings are loaded. It catches its own errors, so a bad
                // RubberCheck value is logged without stopping AddSeconds or GetEachWeight.
                GetrubberCheckModel();
                // This setting has its own try block, so an absent or non-numeric AddSeconds falls
                // back to 30 instead of aborting the constructor.
                try
                {
                    AddSeconds = int.Parse(ConfigurationManager.AppSettings["AddSeconds"].ToString());
                }
                catch (Exception)
                {
                    AddSeconds = 30;
                }
                // Runs last. It is reached only if every setting above loaded without throwing.
                GetEachWeight();
            }
            catch (Exception ex)
            {
                // The WPF MessageBox is modal: the thread that first touched SystemSetting waits
                // here until the user closes it, then the exception is logged.
                MessageBox.Show("获取配置文件异常");
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 每种胶块的设定重量
        /// </summary>
        private static void GetEachWeight()
        {
            // Reads EachWeight as comma-separated name:weight pairs. For example, "A:12.5,B:8"
            // gives {A: 12.5, B: 8}.
            try
            {
                string Weight = ConfigurationManager.AppSettings["EachWeight"].ToString();
                string[] WeightArr = Weight.Split(',');
                // The dictionary is assigned before the loop. If a later entry throws, the pairs
                // added so far are kept.
                ScaleEachWeight = new Dictionary<string, decimal>();
                foreach (string str in WeightArr)
                {
                    string[] splitstr = str.Split(':');
                    // Entries with no colon, or with more than one, are skipped without any error.
                    if (splitstr.Count() == 2)
                    {
                        // A repeated name makes Add throw, and so does a weight that decimal.Parse
                        // rejects under the current culture. Either way the loop ends there and
                        // the exception is logged.
                        ScaleEachWeight.Add(splitstr[0], decimal.Parse(splitstr[1]));
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }

        }

        /// <summary>
        /// Builds rubberCheckModel from the RubberCheck setting: a comma list in which each entry
        /// is a colon-separated name followed by four Y/N flags.
        /// </summary>
        private static void GetrubberCheckModel()
        {
            try
            {
                string strRubberCheck = ConfigurationManager.AppSettings["RubberCheck"].ToString();
                string[] sArray = strRubberCheck.Split(',');
                rubberCheckModel = new Dictionary<string, RubberCheckModel>();
                foreach (string i in sArray)
                {
                    // Empty pieces are removed, so "K1::Y:N:Y:Y" becomes five parts and the flags
                    // shift one position left.
                    string[] ruArr = i.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    // Requires at least five parts. Any parts after the fifth are ignored, and
                    // shorter entries are skipped.
                    if (ruArr.Count() > 4)
                    {
                        // Each flag is true only for an exact "Y". For example, "K1:Y:N:Y:Y" gives
                        // ExpirationDate true, Rescan false, BuckleWeight true and IsCheck true. A
                        // repeated name makes Add throw, which ends the loop.
                        rubberCheckModel.Add(ruArr[0], new RubberCheckModel { ExpirationDate = (ruArr[1] == "Y") ? true : false, Rescan = (ruArr[2] == "Y") ? true : false, BuckleWeight = (ruArr[3] == "Y") ? true : false, IsCheck = (ruArr[4] == "Y") ? true : false });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
    }

    /// <summary>
    /// 加载每种设备的组装关系
    /// </summary>
    public class LoadDeviceXml
    {
        /// <summary>
        /// Field initializers run before the static constructor body, so each list exists before
        /// the loaders add to it.
        /// </summary>
        public static List<DeviceService> listDeviceServices = new List<DeviceService>();
        /// <summary>
        /// Built in step with listDeviceServices from the same XML. Index i in one list describes
        /// the same service as index i in the other.
        /// </summary>
        public static List<global::DeviceService.Device.DeviceService> listDeviceServices_1 = new List<global::DeviceService.Device.DeviceService>();
        /// <summary>
        /// GetPrinterSetting replaces this list rather than appending to it.
        /// </summary>
        public static List<PrintBarcode> printBarcodes = new List<PrintBarcode>();
        public static List<FormulaDetail> listFormula = new List<FormulaDetail>();
        /// <summary>
        /// Replaced by the result of GetWordCodeDetail in InitDeviceWordCode.
        /// </summary>
        public static List<WordCodeModel> ListWordCodeModels = new List<WordCodeModel>();
        /// <summary>
        /// Appended to, one entry per group returned by GetWordCodeGroupDetail.
        /// </summary>
        public static List<WordCodeGroupModel> listWordCodeGroupModels = new List<WordCodeGroupModel>();

        /// <summary>
        /// Runs the four loaders in this order, once per process. Each loader catches its own
        /// exceptions, so a failure in one does not prevent the next from running.
        /// </summary>
        static LoadDeviceXml()
        {
            InitDevice();
            InitDeviceSetting();
            GetPrinterSetting();
            InitDeviceWordCode();
        }

        /// <summary>
        /// Public, so callers can run it again to rewrite Device.xml from DeviceSource.xml.
        /// </summary>
        public static void InitDevice()
        {
            try
            {
                // Holds the lock on lockClass.lockres for the whole read and write. No other block
                // that locks the same object can run during the copy.
                lock (lockClass.lockres)
                {
                    using (XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "DeviceSource.xml"))
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(reader);
                        reader.Close();
                        // Overwrites Device.xml with the loaded document, serialized again. The
                        // result has the same content as the source but not necessarily the same
                        // bytes or formatting.
                        document.Save(AppDomain.CurrentDomain.BaseDirectory + "Device.xml");
                        document = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private static void InitDeviceSetting()
        {
            try
            {
                // Expects DeviceSettings.xml to follow the layout DeviceService element, then
                // group elements, then device elements. The code walks these three levels
                // directly.
                XmlDocument document = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                // Comment nodes are dropped while reading, so they never reach the ChildNodes
                // loops below, which treat every child as an element with attributes.
                XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\DeviceSettings.xml", settings);
                document.Load(reader);
                XmlElement documentElement = document.DocumentElement;
                // GetElementsByTagName matches DeviceService elements at any depth, not only
                // direct children of the root.
                XmlNodeList xnl = documentElement.GetElementsByTagName("DeviceService");
                document = null;
                foreach (XmlNode xns in xnl)
                {
                    DeviceService ds = new DeviceService();
                    ds.listGroups = new List<Group>();
                    // IP, Port, StationNo, Name and LineNo are required. A missing attribute makes
                    // Attributes[...] return null and .Value throw, which drops this service and
                    // every service after it.
                    ds.IP = xns.Attributes["IP"].Value;
                    ds.Port = xns.Attributes["Port"].Value;
                    ds.StationNo = xns.Attributes["StationNo"].Value;
                    ds.Name = xns.Attributes["Name"].Value;
                    ds.LineNo = xns.Attributes["LineNo"].Value;
                    // Builds a second copy of the same service using the types in the
                    // DeviceService.Device namespace.
                    global::DeviceService.Device.DeviceService ds_1 = new global::DeviceService.Device.DeviceService();
                    ds_1.listGroups = new List<global::DeviceService.Device.Group>();
                    ds_1.IP = xns.Attributes["IP"].Value;
                    // Port is kept as a string in the local type and parsed to int here. A
                    // non-numeric port aborts loading at this service.
                    ds_1.Port = int.Parse(xns.Attributes["Port"].Value);
                    ds_1.StationNo = xns.Attributes["StationNo"].Value;
                    ds_1.Name = xns.Attributes["Name"].Value;
                    ds_1.LineNo = xns.Attributes["LineNo"].Value;
                    // Every child node is treated as a group and must have Name and Sort
                    // attributes.
                    XmlNodeList xnls = ((XmlElement)xns).ChildNodes;
                    foreach (XmlNode item in xnls)
                    {
                        Group group = new Group();
                        group.listDevices = new List<Device>();
                        group.Name = item.Attributes["Name"].Value;
                        group.Sort = item.Attributes["Sort"].Value;
                        var group_1 = new global::DeviceService.Device.Group();
                        group_1.listDevices = new List<global::DeviceService.Device.Device>();
                        group_1.Name = item.Attributes["Name"].Value;
                        group_1.Sort = item.Attributes["Sort"].Value;
                        XmlNodeList xnlist = ((XmlElement)item).ChildNodes;
                        foreach (XmlNode item1 in xnlist)
                        {
                            Device device = new Device();
                            // IO_Address, Length, Title, Step, DecimalDigit and DataType are
                            // required on every device. The integer attributes throw on
                            // non-numeric text.
                            device.IO_Address = item1.Attributes["IO_Address"].Value;
                            device.Length = int.Parse(item1.Attributes["Length"].Value);
                            device.Title = item1.Attributes["Title"].Value;
                            device.Step = int.Parse(item1.Attributes["Step"].Value);
                            device.DecimalDigit = int.Parse(item1.Attributes["DecimalDigit"].Value);
                            device.DataType = int.Parse(item1.Attributes["DataType"].Value);
                            // Byte, Type, LanguageCode and Name are optional. When one is absent,
                            // the device keeps its default value for that field.
                            if (item1.Attributes["Byte"] != null)
                                device.Byte = int.Parse(item1.Attributes["Byte"].Value);
                            if (item1.Attributes["Type"] != null)
                                device.Type = item1.Attributes["Type"].Value;
                            if (item1.Attributes["LanguageCode"] != null)
                                device.LanguageCode = item1.Attributes["LanguageCode"].Value;
                            if (item1.Attributes["Name"] != null)
                                device.Name = item1.Attributes["Name"].Value;
                            group.listDevices.Add(device);

                            // The second-tree device copies only the required attributes and Byte.
                            // Type, LanguageCode and Name exist only on the local Device.
                            var device_1 = new global::DeviceService.Device.Device();
                            device_1.IO_Address = item1.Attributes["IO_Address"].Value;
                            device_1.Length = int.Parse(item1.Attributes["Length"].Value);
                            device_1.Title = item1.Attributes["Title"].Value;
                            device_1.Step = int.Parse(item1.Attributes["Step"].Value);
                            device_1.DecimalDigit = int.Parse(item1.Attributes["DecimalDigit"].Value);
                            device_1.DataType = int.Parse(item1.Attributes["DataType"].Value);
                            if (item1.Attributes["Byte"] != null)
                                device_1.Byte = int.Parse(item1.Attributes["Byte"].Value);
                            group_1.listDevices.Add(device_1);
                        }
                        ds.listGroups.Add(group);
                        ds_1.listGroups.Add(group_1);
                    }
                    // Both lists are appended together after the whole service has been built. An
                    // exception earlier leaves neither list with that service, so the indexes stay
                    // aligned.
                    listDeviceServices.Add(ds);
                    listDeviceServices_1.Add(ds_1);
                }
            }
            catch (Exception ex)
            {
                // Services added before the failure remain in both lists. The current service and
                // all later ones are not loaded.
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 打印机设置
        /// </summary>
        private static void GetPrinterSetting()
        {
            try
            {
                // Loads label templates from PrintSettngs.xml (the file name is spelled as shown).
                XmlDocument document = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\PrintSettngs.xml", settings);
                document.Load(reader);
                XmlElement documentElement = document.DocumentElement;
                // Matches PrintSetting elements at any depth. Each direct child of one of them is
                // a single label template.
                XmlNodeList printNodeList = documentElement.GetElementsByTagName("PrintSetting");
                foreach (XmlNode item in printNodeList)
                {
                    // A new list is created for every PrintSetting element. After the loop,
                    // printBarcodes holds only the templates of the last PrintSetting element in
                    // document order.
                    printBarcodes = new List<PrintBarcode>();
                    XmlNodeList printSetting = ((XmlElement)item).ChildNodes;
                    foreach (XmlNode setting in printSetting)
                    {
                        PrintBarcode printBarcode = new PrintBarcode();
                        printBarcode.printSetup = new PrintBarcode.PrintSetup();
                        printBarcode.printWords = new List<PrintBarcode.PrintWord>();
                        printBarcode.printCodes = new List<PrintBarcode.PrintCode>();
                        printBarcode.printLines = new List<PrintBarcode.PrintLine>();
                        // GetAttribute returns an empty string for an absent attribute, so missing
                        // text attributes become "" rather than null.
                        printBarcode.PrintName = ((XmlElement)setting).GetAttribute(@"PrintName");
                        printBarcode.StationName = ((XmlElement)setting).GetAttribute(@"StationName");
                        // An absent or non-numeric PrintQty gives int.Parse an empty or invalid
                        // string, which throws. The templates added earlier to the current list
                        // are kept.
                        printBarcode.PrintQty = int.Parse(((XmlElement)setting).GetAttribute(@"PrintQty"));
                        XmlNodeList Setting = ((XmlElement)setting).ChildNodes;
                        foreach (XmlNode settingDetail in Setting)
                        {
                            // Children with any other name are ignored. A second PrintSetup child
                            // overwrites the values of the first.
                            switch (settingDetail.Name)
                            {
                                case "PrintSetup":
                                    printBarcode.printSetup.Width = ((XmlElement)settingDetail).GetAttribute(@"Width");
                                    printBarcode.printSetup.Height = ((XmlElement)settingDetail).GetAttribute(@"Height");
                                    printBarcode.printSetup.Speed = ((XmlElement)settingDetail).GetAttribute(@"Speed");
                                    printBarcode.printSetup.Density = ((XmlElement)settingDetail).GetAttribute(@"Density");
                                    printBarcode.printSetup.Sensor = ((XmlElement)settingDetail).GetAttribute(@"Sensor");
                                    printBarcode.printSetup.Vertical = ((XmlElement)settingDetail).GetAttribute(@"Vertical");
                                    printBarcode.printSetup.Pchar = ((XmlElement)settingDetail).GetAttribute(@"Pchar");
                                    break;
                                case "PrintWord":
                                    PrintBarcode.PrintWord word = new PrintBarcode.PrintWord();
                                    // All six numeric PrintWord attributes are required. The text
                                    // attributes FaceName, Content, Key and Text may be absent and
                                    // become "".
                                    word.X = int.Parse(((XmlElement)settingDetail).GetAttribute(@"X"));
                                    word.Y = int.Parse(((XmlElement)settingDetail).GetAttribute(@"Y"));
                                    word.FontHeight = int.Parse(((XmlElement)settingDetail).GetAttribute(@"FontHeight"));
                                    word.Rotation = int.Parse(((XmlElement)settingDetail).GetAttribute(@"Rotation"));
                                    word.FontStype = int.Parse(((XmlElement)settingDetail).GetAttribute(@"FontStype"));
                                    word.FontUnderLine = int.Parse(((XmlElement)settingDetail).GetAttribute(@"FontUnderLine"));
                                    word.FaceName = ((XmlElement)settingDetail).GetAttribute(@"FaceName");
                                    word.Content = ((XmlElement)settingDetail).GetAttribute(@"Content");
                                    word.Key = ((XmlElement)settingDetail).GetAttribute(@"Key");
                                    word.Text = ((XmlElement)settingDetail).GetAttribute(@"Text");
                                    printBarcode.printWords.Add(word);
                                    break;
                                case "PrintCode":
                                    PrintBarcode.PrintCode code = new PrintBarcode.PrintCode();
                                    // PrintCode and PrintLine keep every attribute as a string, so
                                    // nothing in them is checked here.
                                    code.X = ((XmlElement)settingDetail).GetAttribute(@"X");
                                    code.Y = ((XmlElement)settingDetail).GetAttribute(@"Y");
                                    code.CodeType = ((XmlElement)settingDetail).GetAttribute(@"CodeType");
                                    code.Height = ((XmlElement)settingDetail).GetAttribute(@"Height");
                                    code.Readable = ((XmlElement)settingDetail).GetAttribute(@"Readable");
                                    code.Rotation = ((XmlElement)settingDetail).GetAttribute(@"Rotation");
                                    code.Narrow = ((XmlElement)settingDetail).GetAttribute(@"Narrow");
                                    code.Wide = ((XmlElement)settingDetail).GetAttribute(@"Wide");
                                    code.Code = ((XmlElement)settingDetail).GetAttribute(@"Code");
                                    printBarcode.printCodes.Add(code);
                                    break;
                                case "PrintLine":
                                    PrintBarcode.PrintLine line = new PrintBarcode.PrintLine();
                                    line.X = ((XmlElement)settingDetail).GetAttribute(@"X");
                                    line.Y = ((XmlElement)settingDetail).GetAttribute(@"Y");
                                    line.Width = ((XmlElement)settingDetail).GetAttribute(@"Width");
                                    line.Height = ((XmlElement)settingDetail).GetAttribute(@"Height");
                                    printBarcode.printLines.Add(line);
                                    break;
                            }
                        }
                        printBarcodes.Add(printBarcode);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private static void InitDeviceWordCode()
        {
            try
            {
                // Fills both word-code lists from B_WordBank. Any exception leaves the groups
                // added so far in place.
                AutoScale.BLL.B_WordBank bLL = new AutoScale.BLL.B_WordBank();
                // Holds one row per code and language pair. This list is the lookup source for the
                // group merge below.
                ListWordCodeModels = bLL.GetWordCodeDetail();
                List<WordCodeGroupModel> ListWordCodeGroupModels = bLL.GetWordCodeGroupDetail();
                foreach (WordCodeGroupModel item in ListWordCodeGroupModels)
                {
                    // Builds a new group with the same name, holding merged entries rather than
                    // the original ones.
                    WordCodeGroupModel wordCodeGroupModel = new WordCodeGroupModel();
                    wordCodeGroupModel.ListWordCodeModels = new List<WordCodeModel>();
                    wordCodeGroupModel.GroupName = item.GroupName;
                    foreach (WordCodeModel code in item.ListWordCodeModels)
                    {
                        // Looks up every detail row for each code in the group. The cost grows
                        // with groups × codes per group × detail rows.
                        foreach (WordCodeModel item1 in ListWordCodeModels)
                        {
                            WordCodeModel wordCodeModel = new WordCodeModel();
                            // Each match adds one merged entry: Code and ControlName come from the
                            // group entry, and LanguageCode and LanguageText come from the detail
                            // row. For example, code C1 with one zh row and one en row gives two
                            // entries. A code with no detail row gives none.
                            if (code.Code == item1.Code)
                            {
                                wordCodeModel.Code = code.Code;
                                wordCodeModel.ControlName = code.ControlName;
                                wordCodeModel.LanguageCode = item1.LanguageCode;
                                wordCodeModel.LanguageText = item1.LanguageText;
                                wordCodeGroupModel.ListWordCodeModels.Add(wordCodeModel);
                            }
                        }
                    }
                    listWordCodeGroupModels.Add(wordCodeGroupModel);
                }
                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

    }

    /// <summary>
    /// One node of the device tree read from DeviceSettings.xml: a network endpoint with its
    /// station data and its groups of devices.
    /// </summary>
    public class DeviceService : IDisposable
    {
        public string IP { get; set; }

        /// <summary>
        /// Kept as the raw attribute text. The parallel DeviceService.Device type stores the port
        /// as int.
        /// </summary>
        public string Port { get; set; }

        public string StationNo { get; set; }
        public string Name { get; set; }

        public string LineNo { get; set; }

        public List<Group> listGroups { get; set; }

        /// <summary>
        /// Releases nothing external. It sets IP, Port, StationNo, Name and listGroups to null, so
        /// later code that iterates listGroups on this object will throw NullReferenceException.
        /// The groups inside are not disposed.
        /// </summary>
        public void Dispose()
        {
            IP = null;
            Port = null;
            StationNo = null;
            Name = null;
            listGroups = null;
        }
    }

    /// <summary>
    /// A named group of Device entries that sits under a DeviceService. It is built from one child
    /// element of DeviceService in DeviceSettings.xml.
    /// </summary>
    public class Group : IDisposable
    {
        public string Name { get; set; }

        /// <summary>
        /// Kept as the attribute text and not parsed.
        /// </summary>
        public string Sort { get; set; }

        public List<Device> listDevices { get; set; }

        /// <summary>
        /// Sets Name, Sort and listDevices to null. The contained devices are not disposed.
        /// </summary>
        public void Dispose()
        {
            Name = null;
            Sort = null;
            listDevices = null;
        }
    }
}
