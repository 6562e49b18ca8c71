/*
 * Builds the static device configuration once per process. On first use of the class, the static
 * constructor parses OPCDeviceSettings.xml into two lists: OPC servers holding groups and items,
 * and S7 servers holding channels, groups and items. It then loads word codes through B_WordBank
 * and joins them into per-group lists. A server's ChannelName attribute decides which list it
 * joins. Each group or channel is attached to the most recently created server of the matching
 * kind. Every failure is caught and logged, so readers see whatever was loaded before the
 * exception, possibly nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DeviceService.Device;
using AutoScale.Model;
using AutoScale.Model.XML;
using AutoScale.BLL;
using Common;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// All state here is static and public. It is filled once by the static constructor, and
    /// because the lists are mutable, any caller can still add to or clear them afterwards.
    /// </summary>
    public class LoadDeviceXml
    {
        #region 获取xml的机台服务信息
        /// <summary>
        /// OPC机台服务集合
        /// </summary>
        public static List<OPCDeviceService.Device.Server> listDeviceServices = new List<OPCDeviceService.Device.Server>();
        /// <summary>
        /// S7机台服务集合
        /// </summary>
        public static List<DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>>> listDeviceServicesEx = new List<DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>>>();

        #endregion


        #region 声明机台PLC通讯寄存器名称集合
        /// <summary>
        /// 01胶料仓库和自动称
        /// </summary>
        public static List<AutoScale.Model.XML.WordCodeModel> ListWordCodeModels = new List<AutoScale.Model.XML.WordCodeModel>();

        /// <summary>
        /// Filled by InitDeviceWordCode with one entry per group that GetWordCodeGroupDetail
        /// returns. Each entry holds only the codes that matched an entry in ListWordCodeModels.
        /// </summary>
        public static List<AutoScale.Model.XML.WordCodeGroupModel> listWordCodeGroupModels = new List<AutoScale.Model.XML.WordCodeGroupModel>();
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        static LoadDeviceXml()
        {
            // Static field initializers run before this body, so both server lists already exist
            // when InitDeviceSetting appends to them. Both loads catch their own exceptions, so a
            // bad XML file does not stop word-code loading, and the type initializer does not fail
            // from either load.
            InitDeviceSetting();
            // Replaces ListWordCodeModels with the list B_WordBank returns, so the empty list
            // created by the field initializer is discarded here.
            InitDeviceWordCode();
        }

        /// <summary>
        /// 加载设置的Xml文档[启用特定优化项]
        /// </summary>
        private static void InitDeviceSetting111()
        {
            // Runs the same parse as InitDeviceSetting, step for step. The static constructor
            // calls InitDeviceSetting and not this method, so a change to the parsing rules here
            // alone does not affect start-up loading.
            try
            {
                XmlDocument docXml = new XmlDocument();//创建文档

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                // Reads the same file, from the application base directory, with comments dropped
                // for the same reason given in InitDeviceSetting.
                XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\OPCDeviceSettings.xml", settings);

                docXml.Load(reader);//在文档中载入XML文件

                XmlElement rootElement = docXml.DocumentElement;//得到根节点

                // Matches OPCServer elements at any depth, in document order, exactly as in
                // InitDeviceSetting.
                XmlNodeList xnl = (rootElement as XmlElement).GetElementsByTagName("OPCServer");//按名字筛选所有根节点下的子节点列表

                docXml = null;

                #region 获取设备的通讯方式

                OPCDeviceService.Device.Server deviceService = null;
                DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>> deviceServiceEx = null;

                foreach (XmlNode xn2 in xnl)
                {
                    #region 获取机台服务相关的属性，包括通讯方式，如果OPC获取OPC服务相关属性，如果是S7获取S7的服务相关属性

                    // The same ChannelName rule applies: a non-empty value makes an OPC server and
                    // an empty value makes an S7 server.
                    if (xn2.Attributes["ChannelName"] != null && xn2.Attributes["ChannelName"].Value != "")
                    {
                        deviceService = new OPCDeviceService.Device.Server();
                        deviceService.listGroups = new List<OPCDeviceService.Device.Group>();

                        if (xn2.Attributes["ServerIP"] != null)
                            deviceService.ServerIP = xn2.Attributes["ServerIP"].Value;
                        if (xn2.Attributes["ServerName"] != null)
                            deviceService.ServerName = xn2.Attributes["ServerName"].Value;
                        if (xn2.Attributes["DefaultGroupIsActive"] != null)
                            deviceService.DefaultGroupIsActive = Convert.ToBoolean(xn2.Attributes["DefaultGroupIsActive"].Value);
                        if (xn2.Attributes["DefaultGroupDeadband"] != null)
                            deviceService.DefaultGroupDeadband = float.Parse(xn2.Attributes["DefaultGroupDeadband"].Value);
                        if (xn2.Attributes["DefaultGroupUpdateRate"] != null)
                            deviceService.DefaultGroupUpdateRate = int.Parse(xn2.Attributes["DefaultGroupUpdateRate"].Value);
                        if (xn2.Attributes["Name"] != null)
                            deviceService.Name = xn2.Attributes["Name"].Value;
                        if (xn2.Attributes["ChannelName"] != null)
                            deviceService.ChannelName = xn2.Attributes["ChannelName"].Value;
                        LoadDeviceXml.listDeviceServices.Add(deviceService);

                    }
                    else if (xn2.Attributes["ChannelName"].Value == "")
                    {
                        deviceServiceEx = new DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>>();
                        deviceServiceEx.ListItems = new List<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>>();

                        if (xn2.Attributes["ServerIP"] != null)
                            deviceServiceEx.RemoteIP = xn2.Attributes["ServerIP"].Value;
                        if (xn2.Attributes["ServerName"] != null)
                            deviceServiceEx.ServerName = xn2.Attributes["ServerName"].Value;
                        if (xn2.Attributes["DefaultGroupIsActive"] != null)
                            deviceServiceEx.DefaultGroupIsActive = Convert.ToBoolean(xn2.Attributes["DefaultGroupIsActive"].Value);
                        if (xn2.Attributes["DefaultGroupDeadband"] != null)
                            deviceServiceEx.DefaultGroupDeadband = float.Parse(xn2.Attributes["DefaultGroupDeadband"].Value);
                        if (xn2.Attributes["DefaultGroupUpdateRate"] != null)
                            deviceServiceEx.DefaultGroupUpdateRate = int.Parse(xn2.Attributes["DefaultGroupUpdateRate"].Value);
                        if (xn2.Attributes["Name"] != null)
                            deviceServiceEx.Name = xn2.Attributes["Name"].Value;
                        LoadDeviceXml.listDeviceServicesEx.Add(deviceServiceEx);
                    }
                    #endregion

                    XmlNodeList listNodeGroup = (xn2 as XmlElement).ChildNodes;

                    DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> deviceChannelEx = null;
                    foreach (XmlNode xn1 in listNodeGroup)
                    {
                        // Only OPCGroup and OPCChannel children are acted on; other element names
                        // under a server are skipped.
                        switch (xn1.Name)
                        {
                            #region OPC分组的信息
                            case "OPCGroup":
                                OPCDeviceService.Device.Group group = new OPCDeviceService.Device.Group();
                                group.listItems = new List<OPCDeviceService.Device.Item>();
                                if (xn1.Attributes["UpdateRate"] != null) group.UpdateRate = int.Parse(xn1.Attributes["UpdateRate"].Value);
                                if (xn1.Attributes["IsSubscribed"] != null) group.IsSubscribed = bool.Parse(xn1.Attributes["IsSubscribed"].Value);
                                if (xn1.Attributes["DataChange"] != null) group.DataChange = bool.Parse(xn1.Attributes["DataChange"].Value);
                                if (xn1.Attributes["Write"] != null) group.Write = bool.Parse(xn1.Attributes["Write"].Value);
                                if (xn1.Attributes["Read"] != null) group.Read = bool.Parse(xn1.Attributes["Read"].Value);
                                if (xn1.Attributes["TransactionID"] != null) group.TransactionID = int.Parse(xn1.Attributes["TransactionID"].Value);
                                if (xn1.Attributes["Name"] != null) group.Name = xn1.Attributes["Name"].Value;//组名

                                //获取OPC组中字
                                XmlNodeList xnLstSub = (xn1 as XmlElement).ChildNodes;
                                foreach (XmlNode foreachItem in xnLstSub)
                                {
                                    OPCDeviceService.Device.Item OPCItem = new OPCDeviceService.Device.Item();
                                    if (foreachItem.Attributes["ItemID"] != null) OPCItem.ItemID = foreachItem.Attributes["ItemID"].Value;
                                    if (foreachItem.Attributes["ClientHandle"] != null) OPCItem.ClientHandle = int.Parse(foreachItem.Attributes["ClientHandle"].Value);
                                    if (foreachItem.Attributes["ServerHandle"] != null) OPCItem.ServerHandle = int.Parse(foreachItem.Attributes["ServerHandle"].Value);
                                    if (foreachItem.Attributes["DecimalDigit"] != null) OPCItem.DecimalDigit = int.Parse(foreachItem.Attributes["DecimalDigit"].Value);
                                    if (foreachItem.Attributes["Byte"] != null) OPCItem.Byte = int.Parse(foreachItem.Attributes["Byte"].Value);
                                    if (foreachItem.Attributes["Name"] != null) OPCItem.Name = foreachItem.Attributes["Name"].Value;
                                    if (foreachItem.Attributes["Type"] != null) OPCItem.Type = foreachItem.Attributes["Type"].Value;
                                    group.listItems.Add(OPCItem);
                                }
                                // As in InitDeviceSetting, the group joins the latest OPC server
                                // seen, or is dropped if there has been none.
                                if (deviceService != null)
                                {
                                    deviceService.listGroups.Add(group);
                                }
                                break;
                            #endregion

                            #region S7分组信息、调用S7的设配也可以直接写在此处、S7分组信息中包含字信息
                            case "OPCChannel"://S7OPC

                                deviceChannelEx = new DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>();
                                deviceChannelEx.ListItems = new List<DeviceService.Device.Group<DeviceService.Device.Item>>();
                                if (xn1.Attributes["LineNo"] != null) deviceChannelEx.LineNo = xn1.Attributes["LineNo"].Value;
                                if (xn1.Attributes["Name"] != null) deviceChannelEx.Name = xn1.Attributes["Name"].Value;
                                deviceServiceEx.ListItems.Add(deviceChannelEx);

                                XmlNodeList listNodeDeviceGroup = (xn1 as XmlElement).ChildNodes;
                                DeviceService.Device.Group<DeviceService.Device.Item> deviceGroupEx = null;
                                foreach (XmlNode xn6 in listNodeDeviceGroup)
                                {
                                    switch (xn6.Name)
                                    {
                                        //S7分组
                                        case "OPCGroup":
                                            deviceGroupEx = new DeviceService.Device.Group<DeviceService.Device.Item>();
                                            deviceGroupEx.ListItems = new List<DeviceService.Device.Item>();
                                            if (xn6.Attributes["UpdateRate"] != null) deviceGroupEx.UpdateRate = int.Parse(xn6.Attributes["UpdateRate"].Value);
                                            if (xn6.Attributes["IsSubscribed"] != null) deviceGroupEx.IsSubscribed = bool.Parse(xn6.Attributes["IsSubscribed"].Value);
                                            if (xn6.Attributes["DataChange"] != null) deviceGroupEx.DataChange = bool.Parse(xn6.Attributes["DataChange"].Value);
                                            if (xn6.Attributes["Write"] != null) deviceGroupEx.Write = bool.Parse(xn6.Attributes["Write"].Value);
                                            if (xn6.Attributes["Read"] != null) deviceGroupEx.Read = bool.Parse(xn6.Attributes["Read"].Value);
                                            if (xn6.Attributes["TransactionID"] != null) deviceGroupEx.TransactionID = int.Parse(xn6.Attributes["TransactionID"].Value);
                                            if (xn6.Attributes["Name"] != null) deviceGroupEx.Name = xn6.Attributes["Name"].Value;//组名
                                            if (deviceServiceEx != null)
                                            {
                                                deviceChannelEx.ListItems.Add(deviceGroupEx);
                                            }

                                            //获取S7组中字
                                            XmlNodeList xnLstSubEx = (xn6 as XmlElement).ChildNodes;
                                            DeviceService.Device.Item OPCItemEx = null;
                                            foreach (XmlNode foreachItem in xnLstSubEx)
                                            {
                                                switch (foreachItem.Name)
                                                {
                                                    //单个字的相关信息
                                                    case "OPCItem":
                                                        OPCItemEx = new DeviceService.Device.Item();
                                                        if (foreachItem.Attributes["ItemID"] != null) OPCItemEx.ItemID = foreachItem.Attributes["ItemID"].Value;
                                                        if (foreachItem.Attributes["ClientHandle"] != null) OPCItemEx.ClientHandle = int.Parse(foreachItem.Attributes["ClientHandle"].Value);
                                                        if (foreachItem.Attributes["ServerHandle"] != null) OPCItemEx.ServerHandle = int.Parse(foreachItem.Attributes["ServerHandle"].Value);
                                                        if (foreachItem.Attributes["DecimalDigit"] != null) OPCItemEx.DecimalDigit = int.Parse(foreachItem.Attributes["DecimalDigit"].Value);
                                                        if (foreachItem.Attributes["Byte"] != null) OPCItemEx.Byte = int.Parse(foreachItem.Attributes["Byte"].Value);
                                                        if (foreachItem.Attributes["Name"] != null) OPCItemEx.Name = foreachItem.Attributes["Name"].Value;
                                                        if (foreachItem.Attributes["Type"] != null) OPCItemEx.Type = foreachItem.Attributes["Type"].Value;
                                                        deviceGroupEx.ListItems.Add(OPCItemEx);
                                                        break;
                                                }
                                            }
                                            break;
                                    }
                                }
                                break;
                            #endregion
                        }
                    }
                }


                #endregion
            }
            catch (Exception ex)
            {
                //错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Safe);
            }
        }

        /// <summary>
        /// 加载设置的Xml文档
        /// </summary>
        private static void InitDeviceSetting()
        {
            // Any exception in the walk jumps to the catch: a missing file, malformed XML, or an
            // attribute value that fails to parse. Servers, groups and items added before that
            // point stay in the lists, and the rest of the file is skipped.
            try
            {
                XmlDocument docXml = new XmlDocument();//创建文档

                XmlReaderSettings settings = new XmlReaderSettings();
                // Dropping comments keeps comment nodes out of ChildNodes. The OPC group loop
                // below treats every child of an OPCGroup as an item and reads its Attributes,
                // which a comment node does not provide.
                settings.IgnoreComments = true;
                // The file is looked up in the application's base directory, independent of the
                // current working directory.
                XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\OPCDeviceSettings.xml", settings);

                docXml.Load(reader);//在文档中载入XML文件

                XmlElement rootElement = docXml.DocumentElement;//得到根节点

                // GetElementsByTagName finds OPCServer elements at any depth below the root, not
                // only direct children. The returned list stays bound to the document.
                XmlNodeList xnl = (rootElement as XmlElement).GetElementsByTagName("OPCServer");//按名字筛选所有根节点下的子节点列表

                // The node list still references the document's nodes, so clearing this local does
                // not discard the parsed tree, and xnl stays usable in the loop below.
                docXml = null;

                #region 获取设备的通讯方式

                // Both variables are declared outside the server loop and keep their value between
                // iterations. Each holds the last server of its kind created so far, and later
                // groups and channels attach to that one.
                OPCDeviceService.Device.Server deviceService = null;
                DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>> deviceServiceEx = null;

                foreach (XmlNode xn2 in xnl)
                {
                    #region 获取机台服务相关的属性，包括通讯方式，如果OPC获取OPC服务相关属性，如果是S7获取S7的服务相关属性

                    // ChannelName picks the model. For example, ChannelName="X" creates an OPC
                    // server in listDeviceServices, while ChannelName="" creates an S7 server in
                    // listDeviceServicesEx.
                    if (xn2.Attributes["ChannelName"] != null && xn2.Attributes["ChannelName"].Value != "")
                    {
                        deviceService = new OPCDeviceService.Device.Server();
                        deviceService.listGroups = new List<OPCDeviceService.Device.Group>();

                        // Every attribute is optional. A missing one leaves the property at the
                        // value a new Server object starts with.
                        if (xn2.Attributes["ServerIP"] != null)
                            deviceService.ServerIP = xn2.Attributes["ServerIP"].Value;
                        if (xn2.Attributes["ServerName"] != null)
                            deviceService.ServerName = xn2.Attributes["ServerName"].Value;
                        // Convert.ToBoolean on a string accepts only True or False, in any case
                        // and with surrounding spaces. Anything else, such as 1, throws
                        // FormatException and ends the load.
                        if (xn2.Attributes["DefaultGroupIsActive"] != null)
                            deviceService.DefaultGroupIsActive = Convert.ToBoolean(xn2.Attributes["DefaultGroupIsActive"].Value);
                        // float.Parse and int.Parse use the current culture, so a deadband such as
                        // 0.5 is read with the decimal separator of the machine's regional
                        // settings.
                        if (xn2.Attributes["DefaultGroupDeadband"] != null)
                            deviceService.DefaultGroupDeadband = float.Parse(xn2.Attributes["DefaultGroupDeadband"].Value);
                        if (xn2.Attributes["DefaultGroupUpdateRate"] != null)
                            deviceService.DefaultGroupUpdateRate = int.Parse(xn2.Attributes["DefaultGroupUpdateRate"].Value);
                        if (xn2.Attributes["Name"] != null)
                            deviceService.Name = xn2.Attributes["Name"].Value;
                        if (xn2.Attributes["ChannelName"] != null)
                            deviceService.ChannelName = xn2.Attributes["ChannelName"].Value;
                        // The server is added before its children are read, so the groups appended
                        // below appear through this same list entry.
                        LoadDeviceXml.listDeviceServices.Add(deviceService);

                    }
                    else if (xn2.Attributes["ChannelName"].Value == "")
                    {
                        // The S7 server stores ServerIP as RemoteIP and has no ChannelName. Its
                        // direct children are channels in ListItems rather than groups.
                        deviceServiceEx = new DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>>();
                        deviceServiceEx.ListItems = new List<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>>();

                        if (xn2.Attributes["ServerIP"] != null)
                            deviceServiceEx.RemoteIP = xn2.Attributes["ServerIP"].Value;
                        if (xn2.Attributes["ServerName"] != null)
                            deviceServiceEx.ServerName = xn2.Attributes["ServerName"].Value;
                        if (xn2.Attributes["DefaultGroupIsActive"] != null)
                            deviceServiceEx.DefaultGroupIsActive = Convert.ToBoolean(xn2.Attributes["DefaultGroupIsActive"].Value);
                        if (xn2.Attributes["DefaultGroupDeadband"] != null)
                            deviceServiceEx.DefaultGroupDeadband = float.Parse(xn2.Attributes["DefaultGroupDeadband"].Value);
                        if (xn2.Attributes["DefaultGroupUpdateRate"] != null)
                            deviceServiceEx.DefaultGroupUpdateRate = int.Parse(xn2.Attributes["DefaultGroupUpdateRate"].Value);
                        if (xn2.Attributes["Name"] != null)
                            deviceServiceEx.Name = xn2.Attributes["Name"].Value;
                        LoadDeviceXml.listDeviceServicesEx.Add(deviceServiceEx);
                    }
                    #endregion

                    // ChildNodes holds only direct children. The switch below acts on OPCGroup and
                    // OPCChannel names and skips any other node.
                    XmlNodeList listNodeGroup = (xn2 as XmlElement).ChildNodes;

                    // Declared per server, so a channel never carries over from one OPCServer
                    // element to the next.
                    DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>> deviceChannelEx = null;
                    foreach (XmlNode xn1 in listNodeGroup)
                    {
                        switch (xn1.Name)
                        {
                            #region OPC分组的信息
                            // An OPCGroup directly under OPCServer belongs to the OPC model. An
                            // OPCGroup nested inside an OPCChannel is handled further down and
                            // becomes an S7 group.
                            case "OPCGroup":
                                OPCDeviceService.Device.Group group = new OPCDeviceService.Device.Group();
                                group.listItems = new List<OPCDeviceService.Device.Item>();
                                // The group flags use bool.Parse, which also accepts only True or
                                // False in any case; a value such as 1 or yes throws.
                                if (xn1.Attributes["UpdateRate"] != null) group.UpdateRate = int.Parse(xn1.Attributes["UpdateRate"].Value);
                                if (xn1.Attributes["IsSubscribed"] != null) group.IsSubscribed = bool.Parse(xn1.Attributes["IsSubscribed"].Value);
                                if (xn1.Attributes["DataChange"] != null) group.DataChange = bool.Parse(xn1.Attributes["DataChange"].Value);
                                if (xn1.Attributes["Write"] != null) group.Write = bool.Parse(xn1.Attributes["Write"].Value);
                                if (xn1.Attributes["Read"] != null) group.Read = bool.Parse(xn1.Attributes["Read"].Value);
                                if (xn1.Attributes["TransactionID"] != null) group.TransactionID = int.Parse(xn1.Attributes["TransactionID"].Value);
                                if (xn1.Attributes["Name"] != null) group.Name = xn1.Attributes["Name"].Value;//组名

                                //获取OPC组中字
                                XmlNodeList xnLstSub = (xn1 as XmlElement).ChildNodes;
                                // Unlike the S7 branch, this loop does not check the tag: every
                                // child of the group becomes an OPC item, whatever its element
                                // name.
                                foreach (XmlNode foreachItem in xnLstSub)
                                {
                                    OPCDeviceService.Device.Item OPCItem = new OPCDeviceService.Device.Item();
                                    if (foreachItem.Attributes["ItemID"] != null) OPCItem.ItemID = foreachItem.Attributes["ItemID"].Value;
                                    if (foreachItem.Attributes["ClientHandle"] != null) OPCItem.ClientHandle = int.Parse(foreachItem.Attributes["ClientHandle"].Value);
                                    if (foreachItem.Attributes["ServerHandle"] != null) OPCItem.ServerHandle = int.Parse(foreachItem.Attributes["ServerHandle"].Value);
                                    if (foreachItem.Attributes["DecimalDigit"] != null) OPCItem.DecimalDigit = int.Parse(foreachItem.Attributes["DecimalDigit"].Value);
                                    if (foreachItem.Attributes["Byte"] != null) OPCItem.Byte = int.Parse(foreachItem.Attributes["Byte"].Value);
                                    if (foreachItem.Attributes["Name"] != null) OPCItem.Name = foreachItem.Attributes["Name"].Value;
                                    if (foreachItem.Attributes["Type"] != null) OPCItem.Type = foreachItem.Attributes["Type"].Value;
                                    // Items keep document order, so an item's index in listItems
                                    // matches its position inside the OPCGroup element.
                                    group.listItems.Add(OPCItem);
                                }
                                // The group goes to the latest OPC server seen. If no server with
                                // a non-empty ChannelName has appeared yet, the group is built and
                                // then dropped.
                                if (deviceService != null)
                                {
                                    deviceService.listGroups.Add(group);
                                }
                                break;
                            #endregion

                            #region S7分组信息、调用S7的设配也可以直接写在此处、S7分组信息中包含字信息
                            // OPCChannel is a level only the S7 model has: server, then channel,
                            // then group, then item.
                            case "OPCChannel"://S7OPC

                                deviceChannelEx = new DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>();
                                deviceChannelEx.ListItems = new List<DeviceService.Device.Group<DeviceService.Device.Item>>();
                                if (xn1.Attributes["LineNo"] != null) deviceChannelEx.LineNo = xn1.Attributes["LineNo"].Value;
                                if (xn1.Attributes["Name"] != null) deviceChannelEx.Name = xn1.Attributes["Name"].Value;
                                // The channel joins the latest S7 server, which is the one just
                                // created when this OPCServer has an empty ChannelName.
                                deviceServiceEx.ListItems.Add(deviceChannelEx);

                                XmlNodeList listNodeDeviceGroup = (xn1 as XmlElement).ChildNodes;
                                // Reused across the channel's children; it always points at the
                                // group whose items are being read.
                                DeviceService.Device.Group<DeviceService.Device.Item> deviceGroupEx = null;
                                foreach (XmlNode xn6 in listNodeDeviceGroup)
                                {
                                    // Only OPCGroup children of a channel are read; other element
                                    // names inside a channel are ignored.
                                    switch (xn6.Name)
                                    {
                                        //S7分组
                                        case "OPCGroup":
                                            deviceGroupEx = new DeviceService.Device.Group<DeviceService.Device.Item>();
                                            deviceGroupEx.ListItems = new List<DeviceService.Device.Item>();
                                            if (xn6.Attributes["UpdateRate"] != null) deviceGroupEx.UpdateRate = int.Parse(xn6.Attributes["UpdateRate"].Value);
                                            if (xn6.Attributes["IsSubscribed"] != null) deviceGroupEx.IsSubscribed = bool.Parse(xn6.Attributes["IsSubscribed"].Value);
                                            if (xn6.Attributes["DataChange"] != null) deviceGroupEx.DataChange = bool.Parse(xn6.Attributes["DataChange"].Value);
                                            if (xn6.Attributes["Write"] != null) deviceGroupEx.Write = bool.Parse(xn6.Attributes["Write"].Value);
                                            if (xn6.Attributes["Read"] != null) deviceGroupEx.Read = bool.Parse(xn6.Attributes["Read"].Value);
                                            if (xn6.Attributes["TransactionID"] != null) deviceGroupEx.TransactionID = int.Parse(xn6.Attributes["TransactionID"].Value);
                                            if (xn6.Attributes["Name"] != null) deviceGroupEx.Name = xn6.Attributes["Name"].Value;//组名
                                            if (deviceServiceEx != null)
                                            {
                                                // The group is attached before its items are parsed.
                                                // The items are then added to the same object, so
                                                // the channel sees them.
                                                deviceChannelEx.ListItems.Add(deviceGroupEx);
                                            }

                                            //获取S7组中字
                                            XmlNodeList xnLstSubEx = (xn6 as XmlElement).ChildNodes;
                                            DeviceService.Device.Item OPCItemEx = null;
                                            foreach (XmlNode foreachItem in xnLstSubEx)
                                            {
                                                // Only elements named OPCItem become items, so any
                                                // other child of an S7 group is skipped.
                                                switch (foreachItem.Name)
                                                {
                                                    //单个字的相关信息
                                                    case "OPCItem":
                                                        // A fresh Item is created per element. Missing
                                                        // attributes keep the Item's starting values.
                                                        // ClientHandle, ServerHandle, DecimalDigit and Byte
                                                        // must parse as integers when present, or the load
                                                        // stops.
                                                        OPCItemEx = new DeviceService.Device.Item();
                                                        if (foreachItem.Attributes["ItemID"] != null) OPCItemEx.ItemID = foreachItem.Attributes["ItemID"].Value;
                                                        if (foreachItem.Attributes["ClientHandle"] != null) OPCItemEx.ClientHandle = int.Parse(foreachItem.Attributes["ClientHandle"].Value);
                                                        if (foreachItem.Attributes["ServerHandle"] != null) OPCItemEx.ServerHandle = int.Parse(foreachItem.Attributes["ServerHandle"].Value);
                                                        if (foreachItem.Attributes["DecimalDigit"] != null) OPCItemEx.DecimalDigit = int.Parse(foreachItem.Attributes["DecimalDigit"].Value);
                                                        if (foreachItem.Attributes["Byte"] != null) OPCItemEx.Byte = int.Parse(foreachItem.Attributes["Byte"].Value);
                                                        if (foreachItem.Attributes["Name"] != null) OPCItemEx.Name = foreachItem.Attributes["Name"].Value;
                                                        if (foreachItem.Attributes["Type"] != null) OPCItemEx.Type = foreachItem.Attributes["Type"].Value;
                                                        deviceGroupEx.ListItems.Add(OPCItemEx);
                                                        break;
                                                }
                                            }
                                            break;
                                    }
                                }
                                break;
                            #endregion
                        }
                    }
                }


                #endregion
            }
            catch (Exception ex)
            {
                //错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Safe);
            }
        }

        /// <summary>
        /// 加载设备对应语言通讯点集合
        /// </summary>
        private static void InitDeviceWordCode()
        {
            // Joins two result sets from B_WordBank on Code. An exception from either call or from
            // the join is logged, and the groups added before it remain.
            try
            {
                B_WordBank bWW = new B_WordBank();
                //获取对应PLC消息通讯点
                ListWordCodeModels = bWW.GetWordCodeDetail();
                //获取控件相关消息通讯点相关集合
                List<WordCodeGroupModel> listWCGM = bWW.GetWordCodeGroupDetail();
                // Each returned group is rebuilt as a new WordCodeGroupModel rather than kept as
                // is. Only its codes that match a detail entry survive, and each gains the
                // language fields from that entry.
                foreach (var item in listWCGM)
                {
                    WordCodeGroupModel wcgmodel = new WordCodeGroupModel();
                    wcgmodel.ListWordCodeModels = new List<WordCodeModel>();
                    wcgmodel.GroupName = item.GroupName;
                    // Every group code is compared with every detail entry, so the work grows as
                    // groups times codes times details. Example: a group with codes A and B,
                    // against details holding A twice (two languages) and no B, yields two entries
                    // for A and none for B.
                    foreach (var wcmodel in item.ListWordCodeModels)
                    {
                        foreach (var listitem in ListWordCodeModels)
                        {
                            WordCodeModel wmitem = new WordCodeModel();
                            if (wcmodel.Code == listitem.Code)
                            {
                                // ControlName comes from the group entry, while LanguageCode and
                                // LanguageText come from the matching detail entry. The merged
                                // model is new, so neither source list is changed.
                                wmitem.Code = wcmodel.Code;
                                wmitem.ControlName = wcmodel.ControlName;
                                wmitem.LanguageCode = listitem.LanguageCode;
                                wmitem.LanguageText = listitem.LanguageText;
                                wcgmodel.ListWordCodeModels.Add(wmitem);
                            }

                        }
                    }
                    // The group is added even when none of its codes matched, leaving it with an
                    // empty list.
                    listWordCodeGroupModels.Add(wcgmodel);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the static constructor still completes and the
                // class is usable with whatever word data was loaded.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Safe);
            }
        }
    }
}
