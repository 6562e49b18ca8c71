/*
 * Holds the process-wide OPC connection. On first use of the class, the static constructor takes
 * the S7 server entry named Scale01 from LoadDeviceXml, which runs that class's XML loading if it
 * has not already run. It then creates a DeviceOpcNetEx server, hooks its shutdown event and
 * connects. A failed connect and a server shutdown are each reported with a message box, and
 * DisConnectServer closes the link.
 */
using System;
using System.Linq;
using System.Windows;
using DeviceOpcNetEx;
using DeviceService;
namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    public class OPCSystemSetting
    {
        #region 声明集合
        /// <summary>
        /// 服务连接对象
        /// </summary>
        public static DeviceService.IOPCServer IOPCServer;
        /// <summary>
        /// S7机台服务对象
        /// </summary>
        public static DeviceService.Device.Server<DeviceService.Device.Channel<DeviceService.Device.Group<DeviceService.Device.Item>>> IDeviceService;
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        static OPCSystemSetting()
        {
            try
            {
                //获取PLCServer服务
                OPCSystemSetting.IDeviceService = LoadDeviceXml.listDeviceServicesEx.Where(n => n.Name == "Scale01").FirstOrDefault();
                //初始化连接OPCServer
                OPCSystemSetting.IOPCServer = new DeviceOpcNetEx.Server();
                // The handler is attached before connecting, so a shutdown raised once the
                // connection exists reaches it.
                OPCSystemSetting.IOPCServer.ServerShutDown += new DeviceService.NetWork.ReceiveEvent.ServerShutDownArgs(IOPCServer_ServerShutDown);
                bool s = OPCSystemSetting.IOPCServer.ConnectRemoteServer(OPCSystemSetting.IDeviceService);
                if (!s)
                {
                    // MessageBox.Show blocks the thread that first touched this class until the
                    // user closes the box. The trailing number tells this message apart from the
                    // shutdown one.
                    MessageBox.Show("OPC Server is shutting down,Please restart your program 22");
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Safe);
            }
        }

        /// <summary>
        /// Reason is not shown to the user; every shutdown produces the same message.
        /// </summary>
        private static void IOPCServer_ServerShutDown(string Reason)
        {
            try
            {
                System.Windows.MessageBox.Show("OPC Server is shutting down,Please restart your program 11");
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Safe);
            }
        }


        public static void DisConnectServer()
        {
            try
            {
                // IOPCServer is null only if the constructor threw before assigning it. Calling
                // this method on a class not yet used runs the static constructor first, which
                // connects before disconnecting.
                if (OPCSystemSetting.IOPCServer != null)
                {
                    OPCSystemSetting.IOPCServer.DisConnectRemoteServer();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Safe);
            }
        }
    }
}
