/*
 * Waits in the background for one device point in Device.xml to reach a target value, then raises
 * DeviceActionComplete. DeviceAction logs the request and starts a worker that calls ReadXML every
 * 500 ms while isRequest is false. ReadXML reloads the file and looks up the named device's
 * IO_Address and IO_OldValue nodes under the named service. When the second matched node's text
 * equals PointValue, it sets isRequest, logs completion and raises the event, which ends the loop.
 * InitLoad also sets isRequest, so it stops a running wait at the loop's next check.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using System.Xml;

namespace AutoWeighingSystem.Business.Common.Device
{
    public class RequestNotify
    {
        private string DeviceServiceName = "";
        private string DeviceName = "";
        /// <summary>
        /// Compared as text with the XML node, so "1" and "01" do not match.
        /// </summary>
        private string PointValue = "0";
        private string xmlFilePath = "";
        ArrayList arrLog = new ArrayList();
        public event DeviceActionEventArgs DeviceActionComplete;
        /// <summary>
        /// False while a wait is pending and true once it is met or cancelled; the caller's thread
        /// and the worker both read and write it.
        /// </summary>
        bool isRequest = true;
        public RequestNotify(string DeviceServiceName, string DeviceName, string PointValue)
        {
            this.DeviceServiceName = DeviceServiceName;
            this.DeviceName = DeviceName;
            this.PointValue = PointValue;
            // The file is read again from disk on every poll, not cached.
            this.xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + "Device.xml";
        }

        public void DeviceAction()
        {
            try
            {
                // A new list is built so the log call gets only this request's line.
                arrLog = new ArrayList();
                arrLog.Add(DeviceName + string.Format("=> Get Request {0}", PointValue));
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Project);
                GetRequestON();
            }
            catch(Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }

        public void InitLoad()
        {
            isRequest = true;
        }

        private void GetRequestON()
        {
            try
            {
                // Must be cleared before the worker starts, otherwise the while loop would exit at
                // once.
                isRequest = false;
                using (BackgroundWorker bkWorker = new BackgroundWorker())
                {
                    bkWorker.DoWork += (send, args) =>
                    {
                        // ReadXML catches its own exceptions, so a missing or unreadable file just
                        // means another try 500 ms later.
                        while(!isRequest)
                        {
                            ReadXML(xmlFilePath);
                            Thread.Sleep(500);
                        }
                    };
                    bkWorker.RunWorkerCompleted += (send, args) =>
                    {
                        bkWorker.Dispose();
                    };
                    bkWorker.RunWorkerAsync();
                }
            }
            catch(Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.PLC);
            }
        }
        public static object lockbool = new object();
        XmlDocument document;
        private void ReadXML(string xmlFilePath)
        {
            try
            {
                // The outer lock is shared with other code that uses
                // SystemClass.lockClass.lockres; the inner lockbool is static, so polls from all
                // RequestNotify instances run one at a time.
                lock (SystemClass.lockClass.lockres)
                {
                    using (XmlReader reader = XmlReader.Create(xmlFilePath))
                    {
                        lock (lockbool)
                        {
                            document = new XmlDocument();
                            document.Load(reader);
                            reader.Close();
                            XmlElement root = null;
                            root = document.DocumentElement;
                            XmlNodeList listnode = null;
                            // For service "S1" and device "D1", this selects
                            // /Project/DeviceService[@Name='S1']/Device[@Name='D1']/IO_Address and
                            // its IO_OldValue sibling.
                            string xpath = string.Format("/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_Address|/Project/DeviceService[@Name='{0}']/Device[@Name='{1}']/IO_OldValue", DeviceServiceName, DeviceName);
                            listnode = root.SelectNodes(xpath);

                            // A device that is missing, or that has a duplicated node, gives a
                            // count other than two and never completes.
                            if(listnode.Count == 2)
                            {
                                // A union node set is in document order, so index 1 is IO_OldValue
                                // only when it follows IO_Address in the file.
                                if(listnode[1].InnerText == PointValue)
                                {
                                    // If DeviceAction was called twice, two workers share
                                    // isRequest; this check under the static lock makes sure only
                                    // the first match raises the event.
                                    if(!isRequest)
                                    {
                                        isRequest = true;
                                        arrLog = new ArrayList();
                                        arrLog.Add(DeviceName + string.Format("=> Get Request {0} Complete", PointValue));
                                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.Project);
                                        DeviceActionComplete("0");
                                    }
                                }
                            }
                            document = null;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Error);
            }
        }

        public delegate void DeviceActionEventArgs(string ActionEventArgs);
    }
}
