/*
 * Polls the Device.xml file in the application base directory every half second and turns changes
 * in device signal values into a DeviceChange event. The constructor starts one background task
 * that calls ReadXML in an endless loop. Each pass takes the shared lockClass.lockres lock and
 * then the static lockbool, loads the whole file, and compares IO_OldValue with IO_NewValue for
 * each configured device. When any pair differs and a handler is subscribed, the handler receives
 * the current value of every device read. The file is then saved with the old values brought up to
 * date, so the same change is not reported twice.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace AutoWeighingSystem.Business.Common.Device
{
    /// <summary>
    /// Each instance runs its own endless polling task, so every constructed monitor reads
    /// Device.xml separately, every 500 ms.
    /// </summary>
    public class ReadMoreMonitor
    {
        /// <summary>
        /// 接收信号改变事件
        /// </summary>
        /// <param name="DeviceValue">接收参数，Key为 设备名-设备地址，Value为 值</param>
        public delegate void DeviceChangeEventArgs(Dictionary<string, string> DeviceValue);

        /// <summary>
        /// 接收信号改变事件
        /// </summary>
        public event DeviceChangeEventArgs DeviceChange;

        /// <summary>
        /// Replaced on every pass and set back to null when a pass ends normally.
        /// </summary>
        private XmlDocument document;

        /// <summary>
        /// 设备服务.Name特性 
        /// </summary>
        string DeviceServiceName { get; set; }

        /// <summary>
        /// 设备.Name特性 
        /// </summary>
        string[] DeviceName { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="DeviceServiceName">设备服务.Name特性</param>
        /// <param name="DeviceName">设备.Name特性</param>
        public ReadMoreMonitor(string DeviceServiceName, string[] DeviceName)
        {
            try
            {
                this.DeviceServiceName = DeviceServiceName;
                this.DeviceName = DeviceName;
                string xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "Device.xml";

                // The loop has no exit. Exceptions inside a pass are caught and logged by ReadXML
                // itself, so a missing or malformed file only costs that pass, and polling resumes
                // 500 ms later.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    while (true)
                    {
                        ReadXML(xmlFilePath);
                        System.Threading.Thread.Sleep(500);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Device_Run);
            }

        }


        /// <summary>
        /// Static, so it serializes ReadXML across all ReadMoreMonitor instances. It is always
        /// taken after lockClass.lockres.
        /// </summary>
        public static object lockbool = new object();

        /// <summary>
        /// 使用读取文本方式
        /// </summary>
        /// <param name="xmlFilePath"></param>
        public void ReadXML(string xmlFilePath)
        {
            try
            {
                lock (SystemClass.lockClass.lockres)
                {
                    // Created before the inner try, so if the file cannot be opened the exception
                    // goes straight to the outer catch, and nothing is raised or saved.
                    var reader = System.Xml.XmlReader.Create(xmlFilePath);
                    try
                    {
                        lock (lockbool)
                        {
                            document = new XmlDocument();
                            document.Load(reader);
                            reader.Close();
                            XmlElement root = null;
                            root = document.DocumentElement;
                            XmlNodeList ll_Nodes = null;

                            Dictionary<string, string> Updates = new Dictionary<string, string>();

                            bool isUpdate = false;

                            foreach (string readDeviceName in DeviceName)
                            {
                                StringBuilder IO_Node = new StringBuilder();
                                // The three paths are joined with '|' into one XPath union: {0} is
                                // filled with the service name and {1} with the device name.
                                IO_Node.Append(@"/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_Address");
                                IO_Node.Append(@"|/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_OldValue");
                                IO_Node.Append(@"|/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_NewValue");

                                string Name = string.Format(IO_Node.ToString(), DeviceServiceName, readDeviceName);

                                // A union returns nodes in document order, not in the order
                                // written in the expression. Indexes 0, 1 and 2 therefore mean
                                // address, old value and new value only when the XML lists those
                                // elements in that order under the device.
                                ll_Nodes = root.SelectNodes(Name);
                                // A device that lacks one of the three elements, or has extra
                                // copies of them, gives a count other than 3 and is left out of
                                // both the comparison and the event data.
                                if (ll_Nodes.Count == 3)
                                {
                                    if (ll_Nodes[1].InnerText != ll_Nodes[2].InnerText)
                                    {
                                        isUpdate = true;
                                        ll_Nodes[1].InnerText = ll_Nodes[2].InnerText;
                                    }
                                    // Every device with three nodes is added, whether it changed
                                    // or not. For example, device Pump with address 12 and new
                                    // value 1 gives key "Pump-12" and value "1". Add throws on a
                                    // repeated key, which abandons the whole pass through the
                                    // outer catch.
                                    Updates.Add(readDeviceName + "-" + ll_Nodes[0].InnerText, ll_Nodes[2].InnerText);
                                }

                                IO_Node.Clear();

                            }

                            root = null;
                            ll_Nodes = null;
                            if (isUpdate)
                            {
                                // With no subscriber nothing is saved, so the same difference is
                                // found again on each pass until a handler is attached.
                                if (DeviceChange != null)
                                {
                                    ArrayList arrLog = new ArrayList();
                                    arrLog.Add(string.Join(",", Updates.Keys) + ":" + string.Join(",", Updates.Values) + "信号有改变");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme_info);
                                    // The handler runs synchronously on the polling task while
                                    // both locks are held. If it throws, the Save below is skipped
                                    // and the change is raised again on the next pass.
                                    DeviceChange(Updates);
                                    arrLog = new ArrayList();
                                    arrLog.Add("信号有改变,事件已触发");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme_info);
                                    // Writes the copied old values back to the file, so the next
                                    // pass sees no difference for these devices.
                                    document.Save(AppDomain.CurrentDomain.BaseDirectory + "Device.xml");
                                    arrLog = new ArrayList();
                                    arrLog.Add("信号有改变,XML已保存");
                                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.Readme_info);
                                }
                            }

                            document = null;
                        }
                    }
                    finally
                    {
                        reader.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Device_Run);
            }

        }

    }
}
