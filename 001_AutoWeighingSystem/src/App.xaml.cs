/*
 * Runs at WPF startup and blocks a second running instance through a named mutex. It reads
 * appSettings to choose the main window's StartupUri from the machine type, the character count of
 * ScaleType and the communication type, and copies the settings into static fields on Mtd. It then
 * sets the UI culture, merges the language resource dictionary, clears logs, may open a
 * rubber-scale window on a secondary screen, tests the database connection and loads the XML
 * configuration. Any exception in this sequence is shown in a message box and shuts the
 * application down.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Screen = System.Windows.Forms.Screen;
using AutoScale.BLL;
using AutoScale.BLL.AWS;
using Common;

namespace AutoWeighingSystem
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Kept in a field rather than a local so the named mutex stays referenced, and owned by
        /// this process, for as long as the App object lives.
        /// </summary>
        private Mutex mutex;

        public App()
        {
            Startup += App_Startup;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // The Mutex constructor sets this to true when it created the named mutex, and to
                // false when a mutex with that name already existed in another process.
                bool flag;

                //创建互斥体
                mutex = new Mutex(true, "AutoWeighingSystem", out flag);
                //判断当前互斥体是否已经被创建运行
                if (!flag)//已运行
                {
                    //提示警告信息
                    MessageBox.Show("程序已打开", "", MessageBoxButton.OK, MessageBoxImage.Hand);

                    //表示执行成功返回
                    Environment.Exit(0);
                }
                var thisApp = Application.Current;
                // AppSettings returns null for a missing key, so ToString throws and the catch
                // block shuts down. The same holds for every setting read with ToString below,
                // except LevelOfRelayTankValue and WorkOrderCompletionPath, which are null-checked
                // first.
                var machineType = ConfigurationManager.AppSettings["MachineType"].ToString();
                var scaleType = ConfigurationManager.AppSettings["ScaleType"].ToString();
                // Only the exact string Y turns a flag on; y, Yes or an empty value all read as
                // false. The same rule applies to every Y/N setting below.
                var UseAutomaticControl = ConfigurationManager.AppSettings["UseAutomaticControl"].ToString() == "Y";  // 是否使用自动化上称流程
                // Stored before the switch because the routing reads Mtd.CommType. In the branches
                // that test it, only 0 and 1 select a window, and any other value leaves
                // StartupUri unset.
                Mtd.CommType = ConfigurationManager.AppSettings["CommType"].ToString();
                // Example: MachineType 2 with a two-character ScaleType, CommType 0 and
                // UseAutomaticControl true selects MP2S1LAC.xaml. Scale counts other than 1 and 2,
                // including an empty ScaleType, fall to default. A MachineType outside 0, 1, 2, 3,
                // 9 and 10 sets no StartupUri here.
                switch (machineType)
                {
                    case "0":
                        switch (scaleType.Length)//SP，判断秤种类
                        {
                            case 1:

                                if (Mtd.CommType == "0")
                                {
                                    //单轴单称主秤，判断是否使用自动化上称流程
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("SP1S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("SP1S1L_OB.xaml", UriKind.RelativeOrAbsolute);
                                }
                                else if(Mtd.CommType == "1")
                                {
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("SP1S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("SP1S1L_1.xaml", UriKind.RelativeOrAbsolute);
                                }
                               
                                break;
                            case 2:
                                if(Mtd.CommType == "0")
                                {
                                    //单轴双称主秤，判断是否使用自动化上称流程
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("SP2S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("SP2S1L.xaml", UriKind.RelativeOrAbsolute);
                                }
                                else if(Mtd.CommType == "1")
                                {
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("SP2S1LAC_1.xaml", UriKind.RelativeOrAbsolute) : new Uri("SP2S1L_1.xaml", UriKind.RelativeOrAbsolute);
                                }
                                
                                break;
                            // Unlike cases 1 and 2, this branch does not test CommType, so every
                            // CommType gets the same pair of windows.
                            default:
                                //单轴三称主秤，判断是否使用自动化上称流程
                                thisApp.StartupUri = UseAutomaticControl ? new Uri("SP3S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("SP3S1L.xaml", UriKind.RelativeOrAbsolute);
                                break;
                        }
                        break;
                    case "1":

                        if (Mtd.CommType == "0")
                        {
                            switch (scaleType.Length)//SP
                            {
                                case 1:
                                    //双轴单称主秤
                                    thisApp.StartupUri = new Uri("SP1S2L.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                                case 2:
                                    //双轴双称主秤
                                    thisApp.StartupUri = new Uri("SP2S2L.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                                default:
                                    //双轴三称主秤
                                    thisApp.StartupUri = new Uri("SP3S2L.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                            }
                           
                        }
                        else if (Mtd.CommType == "1")
                        {
                       
                            thisApp.StartupUri = UseAutomaticControl ? new Uri("SP1S2L_1.xaml", UriKind.RelativeOrAbsolute) : new Uri("SP1S2L_1.xaml", UriKind.RelativeOrAbsolute);
                        }

                        
                        break;
                    case "2":
                        if (Mtd.CommType == "0")
                        {
                            switch (scaleType.Length)//MP
                            {
                                case 1:
                                    //是否使用自动化上称流程
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("MP1S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("MP1S1L.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                                case 2:
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("MP2S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("MP2S1L.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                                default:
                                    thisApp.StartupUri = UseAutomaticControl ? new Uri("MP3S1LAC.xaml", UriKind.RelativeOrAbsolute) : new Uri("MP3S1L.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                            }
                        }
                        else if (Mtd.CommType == "1")
                        {
                           thisApp.StartupUri =  UseAutomaticControl ? new Uri("MP3S1LAC_1.xaml", UriKind.RelativeOrAbsolute) : new Uri("MP3S1LAC_1.xaml", UriKind.RelativeOrAbsolute);
                          
                        }
                        break;
                    case "3":
                        // Only the scale count is used here; neither CommType nor
                        // UseAutomaticControl is read in this branch.
                        switch (scaleType.Length) //MD
                        {
                            case 1:
                                //单称
                                thisApp.StartupUri = new Uri("MP1SMD.xaml", UriKind.RelativeOrAbsolute);
                                break;
                            case 2:
                                //双称
                                thisApp.StartupUri = new Uri("MP2SMD.xaml", UriKind.RelativeOrAbsolute);
                                break;
                            default:
                                //三称
                                thisApp.StartupUri = new Uri("MP3SMD.xaml", UriKind.RelativeOrAbsolute);
                                break;
                        }
                        break;
                    case "9": //分量监控
                        thisApp.StartupUri = new Uri("ConditionMonitoring.xaml", UriKind.RelativeOrAbsolute);
                        break;
                    case "10": //称重监控
                        thisApp.StartupUri = new Uri("Test.xaml", UriKind.RelativeOrAbsolute);
                        break;
                }
                //组装制造卡日志结构
                if (scaleType.Length == 1)
                {
                    Mtd.MasterScaleType = scaleType.Substring(0, 1).ToString();
                }
                else
                {
                    Mtd.MasterScaleType = scaleType.Substring(0, 1).ToString();
                    Mtd.AssistantScaleType = scaleType.Substring(1, 1).ToString();
                }
                // Parsed as an integer although the routing compared strings. A non-numeric value
                // throws here after StartupUri has been chosen, and the catch block then shuts
                // down.
                Mtd.MachineType = int.Parse(ConfigurationManager.AppSettings["MachineType"].ToString());
                Mtd.Language = ConfigurationManager.AppSettings["Language"].ToString();
                // Blank or whitespace-only values fall back to A1 for BU_Code and 1 for MachineID,
                // but a missing key still throws on ToString.
                Mtd.BU_Code = string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["BU_Code"].ToString()) ? "A1" : System.Configuration.ConfigurationManager.AppSettings["BU_Code"].ToString();
                Mtd.MachineID = string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["MachineID"].ToString()) ? "1" : System.Configuration.ConfigurationManager.AppSettings["MachineID"].ToString();
                Mtd.PackingScaleExist = ConfigurationManager.AppSettings["PackingScaleExist"].ToString() == "Y";
                Mtd.RubberScaleExist = ConfigurationManager.AppSettings["RubberScaleExist"].ToString() == "Y";
                Mtd.MESExist = ConfigurationManager.AppSettings["MESExist"].ToString() == "Y";
                Mtd.FormulaNeedVerify = ConfigurationManager.AppSettings["FormulaNeedVerify"].ToString() == "Y";
                Mtd.TransferDataToERP = ConfigurationManager.AppSettings["TransferDataToERP"].ToString() == "Y";
                Mtd.DataCollectionUseMysql = ConfigurationManager.AppSettings["DataCollectionUseMysql"].ToString() == "Y";
                Mtd.ScaleType = ConfigurationManager.AppSettings["ScaleType"].ToString();
                Mtd.UseAutomaticControl = UseAutomaticControl;
                Mtd.AllowDeleteFormula = ConfigurationManager.AppSettings["AllowDeleteFormula"].ToString() == "Y";
                // A missing key gives 9, while a present but non-numeric value makes int.Parse
                // throw FormatException.
                Mtd.LevelOfRelayTankValue = ConfigurationManager.AppSettings["LevelOfRelayTankValue"] == null ? 9 : int.Parse(ConfigurationManager.AppSettings["LevelOfRelayTankValue"].ToString());
                Mtd.UseConstantTempMixing = ConfigurationManager.AppSettings["UseConstantTempMixing"].ToString() == "Y";
                Mtd.liquidMSection = ConfigurationManager.AppSettings["liquidMSection"].ToString() == "Y";
                // The value is trimmed, and a missing or blank key falls back to D\File.
                Mtd.ImportPath = ConfigurationManager.AppSettings["WorkOrderCompletionPath"] != null && !String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["WorkOrderCompletionPath"].ToString()) ? System.Configuration.ConfigurationManager.AppSettings["WorkOrderCompletionPath"].ToString().Trim() : "D\\File";
                Mtd.IntegratedDbMode = ConfigurationManager.AppSettings["IntegratedDbMode"].ToString() == "Y";
                Mtd.UseElectValvePosit = ConfigurationManager.AppSettings["UseElectValvePosit"].ToString() == "Y";
                Mtd.ShowScaleRealtimeValue = ConfigurationManager.AppSettings["ShowScaleRealtimeValue"].ToString() == "Y";

                // An empty Language keeps the thread's current UI culture; an unknown culture name
                // makes the CultureInfo constructor throw CultureNotFoundException.
                if (!String.IsNullOrEmpty(Mtd.Language)) Thread.CurrentThread.CurrentUICulture = new CultureInfo(Mtd.Language);

                string strTempUIPath = String.Format("Resources/Resources.{0}.xaml", Mtd.Language);
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(strTempUIPath, UriKind.RelativeOrAbsolute) });

                #region 清除log
                new Mtd().ClearLogs();
                #endregion
                if (Mtd.RubberScaleExist)
                {
                    if (Common.Mtd.CommType == "0")
                    {
                        // Requires a rubber scale, CommType 0 and more than one screen. The window
                        // goes on the first non-primary screen and is sized to that screen's
                        // working area, which leaves out the taskbar.
                        if (Screen.AllScreens.Length > 1)
                        {

                            WinRubberScale win = new WinRubberScale(0);
                            Screen sec = Screen.AllScreens.Where(p => p.Primary == false).FirstOrDefault();
                            if (sec != null)
                            {
                                System.Drawing.Rectangle workingArea = sec.WorkingArea;
                                win.Top = workingArea.Top;
                                win.Left = workingArea.Left;
                                win.Width = sec.WorkingArea.Width;
                                win.Height = sec.WorkingArea.Height;
                                // The position and size are logged as text lines such as top0,
                                // Left1920, Width1920 and Height1040, under the tag wh.
                                ArrayList readme = new ArrayList();
                                readme.Add(string.Format("top{0}", workingArea.Top));
                                readme.Add(string.Format("Left{0}", workingArea.Left));
                                readme.Add(string.Format("Width{0}", sec.WorkingArea.Width));
                                readme.Add(string.Format("Height{0}", sec.WorkingArea.Height));
                                Common.Log.GetIns().WriteReadmeLog(readme, Common.Log.LogType.TXT, "wh");
                                win.Show();
                            }
                        }
                    }
                }
                // If the connection test throws, the XML loading is skipped and control goes to
                // the catch block.
                new B_MainForm().TestDBConn();
                //从 XML 文件载入设备参数、工艺、IO 配置与词库
                new AutoWeighingSystem.XML.XmlLoading();
            }
            catch (Exception error)
            {
                // Environment.Exit above ends the process directly and never reaches this block;
                // any other startup exception shows its message here.
                MessageBox.Show(error.Message);
                //关闭应用程序
                    Application.Current.Shutdown();
            }
        }
    }
}
