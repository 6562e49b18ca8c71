/*
 * Watches Device.xml in the application's base directory once a second on a background task. For
 * the given service and device names it selects the IO_Address, IO_OldValue and IO_NewValue
 * elements. When the old and new values differ, it raises DeviceChange with the address and the
 * new value, copies the new value into the old one, and saves the file, so each change is reported
 * once. Every read and save happens inside a lock shared through lockClass.lockres.
 */
using Common;
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AutoWeighingSystem.Business.Common.Device
{
    /// <summary>
    /// 动态监听指定Xml文件的指定IO地址的变化
    /// </summary>
    public class ReadMonitor
    {
        public delegate void DeviceChangeEventArgs(string PointAddress, string PointValue);
        public event DeviceChangeEventArgs DeviceChange;

        private XmlDocument document;
        private string DeviceServiceName
        {
            get;
            set;
        }
        private string DeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// Starts an endless polling task that is never stopped. ReadXML catches its own
        /// exceptions, so a missing or malformed file only logs an error and the next second tries
        /// again.
        /// </summary>
        public ReadMonitor(string DeviceServiceName, string DeviceName)
        {
            try
            {
                this.DeviceServiceName = DeviceServiceName;
                this.DeviceName = DeviceName;
                string xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "Device.xml";
                Task t = new Task(() =>
                {
                    while (true)
                    {
                        ReadXML(xmlFilePath);
                        Thread.Sleep(1000);
                    }
                });
                t.Start();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Message);
            }
        }


        private void ReadXML(string xmlFilePath)
        {
            try
            {
                lock (SystemClass.lockClass.lockres)
                {
                    using (XmlReader reader = XmlReader.Create(xmlFilePath))
                    {
                        document = new XmlDocument();//加载Xml文档时创建,使用Load方法和LoadXml方法都可以
                        document.Load(reader);
                        reader.Close();
                        //获取文档中的第一个元素节点，DocumentElement返回文档中的根节点
                        XmlElement elem = null;
                        elem = document.DocumentElement;
                        XmlNodeList node = null;
                        // The union returns nodes in document order, not in the order written
                        // here. node[0], node[1] and node[2] therefore mean address, old and new
                        // only when the XML lists the elements in that order.
                        string xPath = string.Format("/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_Address|/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_OldValue|/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_NewValue"
                            , DeviceServiceName, DeviceName);
                        node = elem.SelectNodes(xPath);
                        // Any other count, from missing or duplicated elements, skips the
                        // comparison for this cycle.
                        if (node.Count == 3)
                        {
                            if (node[1].InnerText != node[2].InnerText)
                            {
                                // With no subscriber the old value is left unchanged, so the
                                // pending change is reported on the first poll after a handler
                                // attaches.
                                if (DeviceChange != null)
                                {
                                    ArrayList arrLog = new ArrayList();
                                    arrLog.Add(node[0].InnerText + ":" + node[2].InnerText + "信号有改变");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                                    DeviceChange(node[0].InnerText, node[2].InnerText);
                                    // Copied only after the handler returns. A handler exception
                                    // goes to the catch before the save, so the change is raised
                                    // again next second. For example, with old "0" and new "1",
                                    // the handler gets "1", old becomes "1" and the file is saved.
                                    node[1].InnerText = node[2].InnerText;
                                    arrLog = new ArrayList();
                                    arrLog.Add("信号有改变,事件已触发");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                                    document.Save(AppDomain.CurrentDomain.BaseDirectory + "Device.xml");
                                    arrLog = new ArrayList();
                                    arrLog.Add("信号有改变,XML已保存");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.RunTime);
                                }
                            }
                        }
                        document = null;
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Message);
            }
        }
    }
}
