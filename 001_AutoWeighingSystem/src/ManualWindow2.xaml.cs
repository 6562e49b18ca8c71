/*
 * Builds a manual-operation window that shows one side-by-side panel per scale, with the scale
 * count taken from the length of Common.Mtd.ScaleType. The constructor sizes the window from that
 * count. Window_Loaded then adds one equal-width grid column per scale and picks a panel type for
 * each scale from the BlankingWay flags, the FanSupplySystem app setting, the master or assistant
 * scale type and MachineType. Panels are kept in fields by type, and on unload each one has
 * OffButtonStatus called and is then disposed. The constructor must run before Window_Loaded
 * because ScaleQty, set there, drives both the layout and the panel loop.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AutoWeighingSystem
{
    public partial class ManualWindow2 : Window
    {
        /// <summary>
        /// One field per panel type, each holding the last panel of that type created in
        /// Window_Loaded. When two scales use the same type, the later panel replaces the earlier
        /// reference.
        /// </summary>
        private AutoWeighingSystem.UserControls.ucManualInterfaceP1 MIP1;
        private AutoWeighingSystem.UserControls.ucManualInterfaceP2 MIP2;
        private AutoWeighingSystem.UserControls.ucManualInterfaceP3 MIP3;
        private AutoWeighingSystem.UserControls.ucManualInterfaceL1 MIL1;
        private AutoWeighingSystem.UserControls.ucManualInterfaceL3 MIL3;
        /// <summary>
        /// P4 and P5 are created only when a scale's BlankingWay flag is 'Y'. The FanSupplySystem
        /// setting decides which of the two is used.
        /// </summary>
        private AutoWeighingSystem.UserControls3.ucManualInterfaceP4Ex P4;
        private AutoWeighingSystem.UserControls3.ucManualInterfaceP5Ex P5;
        /// <summary>
        /// Starts at 1 but is replaced in the constructor. It sets the window width, the number of
        /// grid columns and how many scales the load loop visits.
        /// </summary>
        int ScaleQty = 1;
        public ManualWindow2()
        {
            InitializeComponent();
            // ScaleQty is the number of entries in ScaleType. For example, a length of 2 gives two
            // scale panels and two grid columns.
            ScaleQty = Common.Mtd.ScaleType.Length;
            // Width grows by a third of the primary screen width per scale. On a 1920-pixel-wide
            // screen, one scale gives 640, two give 1280 and three give the full 1920. Any other
            // count keeps the width from the XAML.
            switch (ScaleQty)
            {
                case 1:
                    this.Width = SystemParameters.PrimaryScreenWidth / 3.0;
                    break;
                case 2:
                    this.Width = SystemParameters.PrimaryScreenWidth * 2.0 / 3.0;
                    break;
                case 3:
                    this.Width = SystemParameters.PrimaryScreenWidth;
                    break;
            }
            
         
            // Height is derived from the screen width, not its height, so it stays the same
            // whatever the scale count; 1920 / 3.65 gives about 526.
            this.Height = SystemParameters.PrimaryScreenWidth / 3.65;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Compares the raw setting text with "Y", so any other value, including "y", means
                // false. A missing key yields null and the ToString call throws; the catch below
                // shows the message and no columns or panels are added.
                bool FanSupplySystem = System.Configuration.ConfigurationManager.AppSettings["FanSupplySystem"].ToString() == "Y";

                // One star-sized column per scale, so each panel gets an equal share of the window
                // width.
                for (int i = 0; i < ScaleQty; i++)
                {
                    ColumnDefinition ColDef = new ColumnDefinition();
                    ColDef.Width = new GridLength(1, GridUnitType.Star);
                    MainGrid.ColumnDefinitions.Add(ColDef);
                }
                // Scale numbers start at 1, and scale i is always placed in column i - 1. A
                // ScaleQty above 3 still gets extra columns, but no case adds a panel to them.
                for (int i = 1; i <= ScaleQty; i++)
                {
                    switch (i)
                    {
                        case 1:
                            // The Count guard keeps the index inside BlankingWay when it is
                            // shorter than the scale count. A 'Y' at position 0 gives scale 1 an
                            // Ex panel, which receives its scale number through the constructor
                            // instead of the ScaleNo property.
                            if (AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay.Count() >= 1 && AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay[0] == 'Y')
                            {
                                // FanSupplySystem chooses between the P4Ex and P5Ex panel. Both
                                // are made visible and have OffButtonStatus called in the same
                                // way.
                                if (FanSupplySystem == true)
                                {
                                    P4 = new AutoWeighingSystem.UserControls3.ucManualInterfaceP4Ex("1");
                                    MainGrid.Children.Add(P4);
                                    P4.Visibility = System.Windows.Visibility.Visible;
                                    P4.OffButtonStatus();
                                    Grid.SetColumn(P4, 0);
                                }
                                else
                                {
                                    P5 = new AutoWeighingSystem.UserControls3.ucManualInterfaceP5Ex("1");
                                    MainGrid.Children.Add(P5);
                                    P5.Visibility = System.Windows.Visibility.Visible;
                                    P5.OffButtonStatus();
                                    Grid.SetColumn(P5, 0);
                                }
                            }
                            else if (Common.Mtd.MasterScaleType == "P")
                            {
                                if(Common.Mtd.MachineType == 2 || Common.Mtd.MachineType == 3)//多層機手動頁面
                                {
                                    // Each panel follows the same order: set ScaleNo, call UcLoad,
                                    // call OffButtonStatus, then add it to the grid and set its
                                    // column.
                                    MIP1 = new UserControls.ucManualInterfaceP1();
                                    MIP1.ScaleNo = i.ToString();
                                    MIP1.UcLoad();
                                    MIP1.OffButtonStatus();
                                    MainGrid.Children.Add(MIP1);
                                    Grid.SetColumn(MIP1, 0);
                                }
                                else if (Common.Mtd.MachineType == 0)//塑膠桶(單層、單多層機)手動頁面
                                {
                                    MIP2 = new UserControls.ucManualInterfaceP2();
                                    MIP2.ScaleNo = i.ToString();
                                    MIP2.UcLoad();
                                    MIP2.OffButtonStatus();
                                    MainGrid.Children.Add(MIP2);
                                    Grid.SetColumn(MIP2, 0);
                                }
                                else if (Common.Mtd.MachineType == 1)//塑膠袋(輸送機型)機型手動頁面
                                {
                                    MIP3 = new UserControls.ucManualInterfaceP3();
                                    MIP3.ScaleNo = i.ToString();
                                    MIP3.UcLoad();
                                    MIP3.OffButtonStatus();
                                    MainGrid.Children.Add(MIP3);
                                    Grid.SetColumn(MIP3, 0);
                                }
                            }
                            else
                            {
                                // For a master scale type other than "P", MachineType 1 selects L3
                                // and every other value falls back to L1, so this branch always
                                // adds a panel.
                                if (Common.Mtd.MachineType == 1)//塑膠袋(輸送機型)機型手動頁面
                                {
                                    MIL3 = new UserControls.ucManualInterfaceL3();
                                    MIL3.ScaleNo = i.ToString();
                                    MIL3.UcLoad();
                                    MIL3.OffButtonStatus();
                                    MainGrid.Children.Add(MIL3);
                                    Grid.SetColumn(MIL3, 0);
                                }
                                else
                                {
                                    MIL1 = new UserControls.ucManualInterfaceL1();
                                    MIL1.ScaleNo = i.ToString();
                                    MIL1.UcLoad();
                                    MIL1.OffButtonStatus();
                                    MainGrid.Children.Add(MIL1);
                                    Grid.SetColumn(MIL1, 0);
                                }
                            }
                            break;
                        case 2:
                            // Scale 2 repeats the scale 1 logic using index 1 of BlankingWay and
                            // AssistantScaleType, and places its panel in column 1.
                            if (AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay.Count() >= 2 && AutoWeighingSystem.Business.Common.SystemClass.SystemSetting.BlankingWay[1] == 'Y')
                            {
                                if (FanSupplySystem == true)
                                {
                                    P4 = new AutoWeighingSystem.UserControls3.ucManualInterfaceP4Ex("2");
                                    MainGrid.Children.Add(P4);
                                    P4.Visibility = System.Windows.Visibility.Visible;
                                    P4.OffButtonStatus();
                                    Grid.SetColumn(P4, 1);
                                }
                                else
                                {
                                    P5 = new AutoWeighingSystem.UserControls3.ucManualInterfaceP5Ex("2");
                                    MainGrid.Children.Add(P5);
                                    P5.Visibility = System.Windows.Visibility.Visible;
                                    P5.OffButtonStatus();
                                    Grid.SetColumn(P5, 1);
                                }
                            }
                            else if (Common.Mtd.AssistantScaleType == "P")
                            {
                                if (Common.Mtd.MachineType == 2 || Common.Mtd.MachineType == 3)//多層機手動頁面
                                {
                                    MIP1 = new UserControls.ucManualInterfaceP1();
                                    MIP1.ScaleNo = i.ToString();
                                    MIP1.UcLoad();
                                    MIP1.OffButtonStatus();
                                    MainGrid.Children.Add(MIP1);
                                    Grid.SetColumn(MIP1, 1);
                                }
                                else if (Common.Mtd.MachineType == 0)//塑膠桶(單層、單多層機)手動頁面
                                {
                                    MIP2 = new UserControls.ucManualInterfaceP2();
                                    MIP2.ScaleNo = i.ToString();
                                    MIP2.UcLoad();
                                    MIP2.OffButtonStatus();
                                    MainGrid.Children.Add(MIP2);
                                    Grid.SetColumn(MIP2, 1);
                                }
                                else if (Common.Mtd.MachineType == 1)//塑膠袋(輸送機型)機型手動頁面
                                {
                                    MIP3 = new UserControls.ucManualInterfaceP3();
                                    MIP3.ScaleNo = i.ToString();
                                    MIP3.UcLoad();
                                    MIP3.OffButtonStatus();
                                    MainGrid.Children.Add(MIP3);
                                    Grid.SetColumn(MIP3, 1);
                                }
                            }
                            else
                            {
                                if (Common.Mtd.MachineType == 1)
                                {
                                    MIL3 = new UserControls.ucManualInterfaceL3();
                                    MIL3.ScaleNo = i.ToString();
                                    MIL3.UcLoad();
                                    MIL3.OffButtonStatus();
                                    MainGrid.Children.Add(MIL3);
                                    Grid.SetColumn(MIL3, 1);
                                }
                                else
                                {
                                    MIL1 = new UserControls.ucManualInterfaceL1();
                                    MIL1.ScaleNo = i.ToString();
                                    MIL1.UcLoad();
                                    MIL1.OffButtonStatus();
                                    MainGrid.Children.Add(MIL1);
                                    Grid.SetColumn(MIL1, 1);
                                }
                            }
                            break;
                        case 3:
                            // Scale 3 ignores BlankingWay and the scale type; it only chooses
                            // between L3 and L1 by MachineType.
                            if (Common.Mtd.MachineType == 1)//塑膠袋(輸送機型)機型手動頁面
                            {
                                MIL3 = new UserControls.ucManualInterfaceL3();
                                MIL3.ScaleNo = i.ToString();
                                MIL3.UcLoad();
                                MIL3.OffButtonStatus();
                                MainGrid.Children.Add(MIL3);
                                Grid.SetColumn(MIL3, 2);
                            }
                            else
                            {
                                MIL1 = new UserControls.ucManualInterfaceL1();
                                MIL1.ScaleNo = i.ToString();
                                MIL1.UcLoad();
                                MIL1.OffButtonStatus();
                                MainGrid.Children.Add(MIL1);
                                Grid.SetColumn(MIL1, 2);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining scales from being built. Panels already added
                // stay in the grid and remain reachable through their fields for the unload
                // handler.
                MessageBox.Show(ex.Message);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each field-held panel has OffButtonStatus called before Dispose. The null checks
                // skip panel types that Window_Loaded never created.
                if (MIP1 != null)
                {
                    MIP1.OffButtonStatus();
                    MIP1.Dispose();
                }
                if (MIP2 != null)
                {
                    MIP2.OffButtonStatus();
                    MIP2.Dispose();
                }
                if (MIP3 != null)
                {
                    MIP3.OffButtonStatus();
                    MIP3.Dispose();
                }
                // Panels of a type built for more than one scale, which the fields no longer hold.
                foreach (UserControls.ucManualInterface OtherPanel in MainGrid.Children.OfType<UserControls.ucManualInterface>()
                    .Where(c => c != MIP1 && c != MIP2 && c != MIP3 && c != MIL1 && c != MIL3 && !(c is UserControls3.ucManualInterfaceP4Ex) && !(c is UserControls3.ucManualInterfaceP5Ex)).ToList())
                {
                    OtherPanel.OffButtonStatus();
                    OtherPanel.Dispose();
                }
                // The L panels are handled after the sweep. Because the sweep excludes MIL1 and
                // MIL3 by reference, these calls are the only place those two instances are
                // disposed.
                if (MIL1 != null)
                {
                    MIL1.OffButtonStatus();
                    MIL1.Dispose();
                }
                if (MIL3 != null)
                {
                    MIL3.OffButtonStatus();
                    MIL3.Dispose();
                }
            }
            catch (Exception ex)
            {
                // An exception from one panel ends the whole sequence, so any panel after it is
                // neither reset nor disposed.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
