/*
 * Shows and edits which of twelve screw slots each of six fans is assigned to: three M fans and
 * three A fans, all backed by a device group named HelixSuctionSetting. UserControl_Loaded creates
 * six SuctionSettingNotify objects, labels their slots from the group's item list, binds them to
 * six grids and registers the group with DataChangeEventHandler as its callback.
 * DataChangeEventHandler copies incoming boolean values into the slots by client handle 1–72.
 * ccSuctionBucket_ccClick checks the same-slot and four-per-fan rules, then writes the inverted
 * value of a slot back through AsyncWrite. UserControl_Unloaded removes the group again.
 */
using DeviceService;
using DeviceService.Device;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public partial class usSuctionSetting : UserControl
    {
        /// <summary>
        /// Server taken from OPCSystemSetting.IOPCServer on load. UserControl_Loaded and
        /// UserControl_Unloaded use it to check for, remove and create the HelixSuctionSetting
        /// group, so it stays null until the control has loaded once.
        /// </summary>
        IOPCServer IOPCServer = null;

        /// <summary>
        /// 设备服务线
        /// </summary>
        Channel<Group<Item>> IDeviceChannel = null;

        /// <summary>
        /// Group created for the HelixSuctionSetting items in UserControl_Loaded.
        /// ccSuctionBucket_ccClick searches its DeviceGroup.ListItems for the clicked handle and
        /// writes through it. Until creation succeeds it is null, and a click then throws inside
        /// the handler's try block and is only logged.
        /// </summary>
        IOPCGroup IOPCGroupManualP = null;

        /// <summary>
        /// Settings passed to the second constructor; UserControl_Loaded uses its MachineID to pick
        /// the device channel. The parameterless constructor does not set it, and loading then
        /// cannot choose a channel.
        /// </summary>
        SystemSetting systemSetting = null;

        /// <summary>
        /// Loads only the XAML visual tree and leaves systemSetting null. UserControl_Loaded needs
        /// systemSetting to choose the channel, so this form has no channel to bind to.
        /// </summary>
        public usSuctionSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the visual tree, then keeps the settings whose MachineID UserControl_Loaded
        /// compares against the LineNo of each device channel.
        /// </summary>
        public usSuctionSetting(SystemSetting systemSetting)
        {
            InitializeComponent();

            this.systemSetting = systemSetting;
        }

        #region  螺旋下料器控制的风机流程10008

        /// <summary>
        /// One SuctionSettingNotify per M fan, each with twelve slots BucketValueNotify_01 to _12.
        /// Their slots map to fixed client handles: M_01 uses 1–12, M_02 13–24 and M_03 25–36, so
        /// handle = 12 × (fan number − 1) + slot. For example, M_02 slot 05 is 12 + 5 = 17. The
        /// objects are created in UserControl_Loaded and are null before it runs.
        /// </summary>
        SuctionSettingNotify M_01 = null;
        SuctionSettingNotify M_02 = null;
        SuctionSettingNotify M_03 = null;

        /// <summary>
        /// The A fans continue the same layout: A_01 takes handles 37–48, A_02 49–60 and A_03
        /// 61–72. For example, A_03 slot 02 is 60 + 2 = 62. The same-slot check in
        /// ccSuctionBucket_ccClick compares A fans only with each other, never with the M fans.
        /// </summary>
        SuctionSettingNotify A_01 = null;
        SuctionSettingNotify A_02 = null;
        SuctionSettingNotify A_03 = null;

        /// <summary>
        /// Toggles one screw slot on the device. It looks up the group item that has ClientHanle
        /// and computes the inverse of that slot's current BucketSetting. It refuses to switch a
        /// slot on when another fan of the same family already holds that slot number, or when the
        /// owning fan already has four slots on. Otherwise it sends a single-item AsyncWrite. The
        /// local BucketSetting is not changed here; the new state appears only after
        /// DataChangeEventHandler receives it.
        /// </summary>
        private void ccSuctionBucket_ccClick(int ClientHanle, int BucketNo, int ScaleNo)
        {
            // The group lookup, the switch and the reflection count all run inside this try, so no
            // exception leaves the click handler.
            try
            {
                // Collects the write request. Because the loop breaks after the first matching
                // item, it holds zero or one item.
                List<Item> ListItems = new List<Item>();

                // Searches the registered group's items rather than the notifiers, because the
                // write copies Byte and DecimalDigit from the group item and the four-slot check
                // reads its Type.
                foreach (var item in this.IOPCGroupManualP.DeviceGroup.ListItems)
                {
                    // Handles are compared as integers. If no item in the group has ClientHanle,
                    // nothing is added and no write is sent.
                    if (item.ClientHandle == ClientHanle)
                    {
                        // A fresh Item is sent instead of the group's own entry, so this call does
                        // not give the group's item list a new Value. Only ClientHandle, Byte and
                        // DecimalDigit are copied, alongside the new Value.
                        Item model = new Item();
                        model.ClientHandle = item.ClientHandle;
                        model.Byte = item.Byte;
                        model.DecimalDigit = item.DecimalDigit;

                        // Maps the handle to its fan and slot using the fixed layout on the
                        // fields, then sets Value to the opposite of that slot's present
                        // BucketSetting. Each case checks the same slot number in the two other
                        // fans of its family. For example, handle 16 is M_02 slot 04 and is
                        // compared against M_01 and M_03 slot 04.
                        switch (item.ClientHandle)
                        {
                            // Handle 1 is M_01 slot 01. If the slot is off now (a switch-on
                            // request) and M_02 or M_03 slot 01 is on, the request is refused.
                            case 1:
                                // The same-slot check runs only when the slot is off now. Turning
                                // a slot off is therefore never blocked by the state of the other
                                // fans.
                                if (!M_01.BucketValueNotify_01.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_01.BucketSetting || M_03.BucketValueNotify_01.BucketSetting)
                                    {
                                        // Warns that another fan already has this screw and
                                        // returns before anything is added to ListItems, so no
                                        // write reaches the device.
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }

                                // Inverts the current state: false becomes true, which asks to
                                // assign the slot, and true becomes false, which asks to release
                                // it.
                                model.Value = !M_01.BucketValueNotify_01.BucketSetting;
                                break;
                            // Handle 2, M_01 slot 02, is blocked by handles 14 and 26, which are
                            // slot 02 of M_02 and M_03.
                            case 2:
                                if (!M_01.BucketValueNotify_02.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_02.BucketSetting || M_03.BucketValueNotify_02.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_02.BucketSetting;
                                break;
                            case 3:
                                if (!M_01.BucketValueNotify_03.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_03.BucketSetting || M_03.BucketValueNotify_03.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_03.BucketSetting;
                                break;
                            case 4:
                                if (!M_01.BucketValueNotify_04.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_04.BucketSetting || M_03.BucketValueNotify_04.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_04.BucketSetting;
                                break;
                            // Handle 5 is M_01 slot 05. It is blocked when M_02 slot 05 (handle
                            // 17) or M_03 slot 05 (handle 29) is already on.
                            case 5:
                                if (!M_01.BucketValueNotify_05.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_05.BucketSetting || M_03.BucketValueNotify_05.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_05.BucketSetting;
                                break;
                            case 6:
                                if (!M_01.BucketValueNotify_06.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_06.BucketSetting || M_03.BucketValueNotify_06.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_06.BucketSetting;
                                break;
                            // Handle 7 is M_01 slot 07. If that slot is already on, the click
                            // yields Value false and goes straight to ListItems without either
                            // check.
                            case 7:
                                if (!M_01.BucketValueNotify_07.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_07.BucketSetting || M_03.BucketValueNotify_07.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_07.BucketSetting;
                                break;
                            case 8:
                                if (!M_01.BucketValueNotify_08.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_08.BucketSetting || M_03.BucketValueNotify_08.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_08.BucketSetting;
                                break;
                            // Handle 9, M_01 slot 09, conflicts with handles 21 and 33, the
                            // slot-09 positions of M_02 and M_03.
                            case 9:
                                if (!M_01.BucketValueNotify_09.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_09.BucketSetting || M_03.BucketValueNotify_09.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_09.BucketSetting;
                                break;
                            case 10:
                                if (!M_01.BucketValueNotify_10.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_10.BucketSetting || M_03.BucketValueNotify_10.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_10.BucketSetting;
                                break;
                            case 11:
                                if (!M_01.BucketValueNotify_11.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_11.BucketSetting || M_03.BucketValueNotify_11.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_11.BucketSetting;
                                break;
                            // Handle 12 is the last M_01 slot; the next handle, 13, starts M_02 at
                            // slot 01.
                            case 12:
                                if (!M_01.BucketValueNotify_12.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_02.BucketValueNotify_12.BucketSetting || M_03.BucketValueNotify_12.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_01.BucketValueNotify_12.BucketSetting;
                                break;
                            // From handle 13 the owning fan is M_02, so M_02 is toggled and M_01
                            // and M_03 are checked for conflicts. Handle 13 therefore conflicts
                            // with handles 1 and 25.
                            case 13:
                                if (!M_02.BucketValueNotify_01.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_01.BucketSetting || M_03.BucketValueNotify_01.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                // Value is computed from M_02 slot 01, the same slot tested in the
                                // condition above. Every case keeps the tested slot and the
                                // toggled slot identical.
                                model.Value = !M_02.BucketValueNotify_01.BucketSetting;
                                break;
                            case 14:
                                if (!M_02.BucketValueNotify_02.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_02.BucketSetting || M_03.BucketValueNotify_02.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_02.BucketSetting;
                                break;
                            // Handle 15 = 12 + 3, which is M_02 slot 03. Its conflict partners are
                            // handles 3 and 27.
                            case 15:
                                if (!M_02.BucketValueNotify_03.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_03.BucketSetting || M_03.BucketValueNotify_03.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_03.BucketSetting;
                                break;
                            // Handle 16 is M_02 slot 04. If that slot is off and M_01 slot 04
                            // (handle 4) is on, the click shows the warning and nothing is
                            // written.
                            case 16:
                                if (!M_02.BucketValueNotify_04.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_04.BucketSetting || M_03.BucketValueNotify_04.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_04.BucketSetting;
                                break;
                            case 17:
                                if (!M_02.BucketValueNotify_05.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_05.BucketSetting || M_03.BucketValueNotify_05.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_05.BucketSetting;
                                break;
                            case 18:
                                if (!M_02.BucketValueNotify_06.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_06.BucketSetting || M_03.BucketValueNotify_06.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_06.BucketSetting;
                                break;
                            // Handle 19 is M_02 slot 07 (12 + 7). Its conflict partners are
                            // handles 7 and 31.
                            case 19:
                                if (!M_02.BucketValueNotify_07.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_07.BucketSetting || M_03.BucketValueNotify_07.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_07.BucketSetting;
                                break;
                            case 20:
                                if (!M_02.BucketValueNotify_08.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_08.BucketSetting || M_03.BucketValueNotify_08.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_08.BucketSetting;
                                break;
                            // Handle 21 is M_02 slot 09 (12 + 9), tied by slot number to handles 9
                            // and 33.
                            case 21:
                                if (!M_02.BucketValueNotify_09.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_09.BucketSetting || M_03.BucketValueNotify_09.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_09.BucketSetting;
                                break;
                            case 22:
                                if (!M_02.BucketValueNotify_10.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_10.BucketSetting || M_03.BucketValueNotify_10.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_10.BucketSetting;
                                break;
                            case 23:
                                if (!M_02.BucketValueNotify_11.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_11.BucketSetting || M_03.BucketValueNotify_11.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_11.BucketSetting;
                                break;
                            // Handle 24 closes the M_02 range. Every M_02 case compares against
                            // M_01 and M_03 at the same slot number.
                            case 24:
                                if (!M_02.BucketValueNotify_12.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_12.BucketSetting || M_03.BucketValueNotify_12.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_02.BucketValueNotify_12.BucketSetting;
                                break;
                            // Handles 25–36 belong to M_03, whose conflicts are checked against
                            // M_01 and M_02. Handle 25 conflicts with handles 1 and 13.
                            case 25:
                                if (!M_03.BucketValueNotify_01.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_01.BucketSetting || M_02.BucketValueNotify_01.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_01.BucketSetting;
                                break;
                            case 26:
                                if (!M_03.BucketValueNotify_02.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_02.BucketSetting || M_02.BucketValueNotify_02.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_02.BucketSetting;
                                break;
                            case 27:
                                if (!M_03.BucketValueNotify_03.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_03.BucketSetting || M_02.BucketValueNotify_03.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_03.BucketSetting;
                                break;
                            // Handle 28 is M_03 slot 04 (24 + 4). With that slot off and slot 04
                            // of both M_01 and M_02 also off, Value becomes true and the four-slot
                            // limit is checked next.
                            case 28:
                                if (!M_03.BucketValueNotify_04.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_04.BucketSetting || M_02.BucketValueNotify_04.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_04.BucketSetting;
                                break;
                            case 29:
                                if (!M_03.BucketValueNotify_05.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_05.BucketSetting || M_02.BucketValueNotify_05.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_05.BucketSetting;
                                break;
                            case 30:
                                if (!M_03.BucketValueNotify_06.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_06.BucketSetting || M_02.BucketValueNotify_06.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_06.BucketSetting;
                                break;
                            case 31:
                                if (!M_03.BucketValueNotify_07.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_07.BucketSetting || M_02.BucketValueNotify_07.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_07.BucketSetting;
                                break;
                            // Handle 32, M_03 slot 08 (24 + 8), is refused when handle 8 or handle
                            // 20 is on.
                            case 32:
                                if (!M_03.BucketValueNotify_08.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_08.BucketSetting || M_02.BucketValueNotify_08.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_08.BucketSetting;
                                break;
                            case 33:
                                if (!M_03.BucketValueNotify_09.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_09.BucketSetting || M_02.BucketValueNotify_09.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_09.BucketSetting;
                                break;
                            case 34:
                                if (!M_03.BucketValueNotify_10.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_10.BucketSetting || M_02.BucketValueNotify_10.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_10.BucketSetting;
                                break;
                            case 35:
                                if (!M_03.BucketValueNotify_11.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_11.BucketSetting || M_02.BucketValueNotify_11.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_11.BucketSetting;
                                break;
                            // Handle 36 is the last M slot. Handles from 37 up belong to the A
                            // family, which is never compared with the M fans.
                            case 36:
                                if (!M_03.BucketValueNotify_12.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (M_01.BucketValueNotify_12.BucketSetting || M_02.BucketValueNotify_12.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !M_03.BucketValueNotify_12.BucketSetting;
                                break;
                            // Handle 37 is A_01 slot 01. From here the conflict partners are A_02
                            // and A_03 only, so A_01 slot 01 may be on while M_01 slot 01 (handle
                            // 1) is also on.
                            case 37:
                                if (!A_01.BucketValueNotify_01.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_01.BucketSetting || A_03.BucketValueNotify_01.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_01.BucketSetting;
                                break;
                            case 38:
                                if (!A_01.BucketValueNotify_02.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_02.BucketSetting || A_03.BucketValueNotify_02.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_02.BucketSetting;
                                break;
                            case 39:
                                if (!A_01.BucketValueNotify_03.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_03.BucketSetting || A_03.BucketValueNotify_03.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_03.BucketSetting;
                                break;
                            case 40:
                                if (!A_01.BucketValueNotify_04.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_04.BucketSetting || A_03.BucketValueNotify_04.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_04.BucketSetting;
                                break;
                            // Handle 41 = 36 + 5, which is A_01 slot 05. It is refused when handle
                            // 53 (A_02 slot 05) or handle 65 (A_03 slot 05) is on.
                            case 41:
                                if (!A_01.BucketValueNotify_05.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_05.BucketSetting || A_03.BucketValueNotify_05.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_05.BucketSetting;
                                break;
                            case 42:
                                if (!A_01.BucketValueNotify_06.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_06.BucketSetting || A_03.BucketValueNotify_06.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_06.BucketSetting;
                                break;
                            case 43:
                                if (!A_01.BucketValueNotify_07.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_07.BucketSetting || A_03.BucketValueNotify_07.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_07.BucketSetting;
                                break;
                            // Handle 44 is A_01 slot 08 (36 + 8). Its partners are handles 56 and
                            // 68.
                            case 44:
                                if (!A_01.BucketValueNotify_08.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_08.BucketSetting || A_03.BucketValueNotify_08.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_08.BucketSetting;
                                break;
                            case 45:
                                if (!A_01.BucketValueNotify_09.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_09.BucketSetting || A_03.BucketValueNotify_09.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_09.BucketSetting;
                                break;
                            case 46:
                                if (!A_01.BucketValueNotify_10.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_10.BucketSetting || A_03.BucketValueNotify_10.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_10.BucketSetting;
                                break;
                            case 47:
                                if (!A_01.BucketValueNotify_11.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_11.BucketSetting || A_03.BucketValueNotify_11.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_11.BucketSetting;
                                break;
                            case 48:
                                if (!A_01.BucketValueNotify_12.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_02.BucketValueNotify_12.BucketSetting || A_03.BucketValueNotify_12.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_01.BucketValueNotify_12.BucketSetting;
                                break;
                            // Handles 49–60 belong to A_02, and the conflict check looks at A_01
                            // and A_03. Handle 49 therefore conflicts with handles 37 and 61.
                            case 49:
                                if (!A_02.BucketValueNotify_01.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_01.BucketSetting || A_03.BucketValueNotify_01.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_01.BucketSetting;
                                break;
                            case 50:
                                if (!A_02.BucketValueNotify_02.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_02.BucketSetting || A_03.BucketValueNotify_02.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_02.BucketSetting;
                                break;
                            case 51:
                                if (!A_02.BucketValueNotify_03.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_03.BucketSetting || A_03.BucketValueNotify_03.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_03.BucketSetting;
                                break;
                            // Handle 52 = 48 + 4, which is A_02 slot 04. It checks A_01 slot 04
                            // (handle 40) and A_03 slot 04 (handle 64).
                            case 52:
                                if (!A_02.BucketValueNotify_04.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_04.BucketSetting || A_03.BucketValueNotify_04.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_04.BucketSetting;
                                break;
                            case 53:
                                if (!A_02.BucketValueNotify_05.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_05.BucketSetting || A_03.BucketValueNotify_05.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_05.BucketSetting;
                                break;
                            // Handle 54 is A_02 slot 06 (48 + 6). Switching it off always
                            // proceeds, because the outer test skips the conflict check when the
                            // slot is already on.
                            case 54:
                                if (!A_02.BucketValueNotify_06.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_06.BucketSetting || A_03.BucketValueNotify_06.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_06.BucketSetting;
                                break;
                            case 55:
                                if (!A_02.BucketValueNotify_07.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_07.BucketSetting || A_03.BucketValueNotify_07.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_07.BucketSetting;
                                break;
                            case 56:
                                if (!A_02.BucketValueNotify_08.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_08.BucketSetting || A_03.BucketValueNotify_08.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_08.BucketSetting;
                                break;
                            // Handle 57 is A_02 slot 09. Its partners are handles 45 and 69.
                            case 57:
                                if (!A_02.BucketValueNotify_09.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_09.BucketSetting || A_03.BucketValueNotify_09.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_09.BucketSetting;
                                break;
                            case 58:
                                if (!A_02.BucketValueNotify_10.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_10.BucketSetting || A_03.BucketValueNotify_10.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_10.BucketSetting;
                                break;
                            case 59:
                                if (!A_02.BucketValueNotify_11.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_11.BucketSetting || A_03.BucketValueNotify_11.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_11.BucketSetting;
                                break;
                            // Handle 60 closes the A_02 range; the A_03 range follows at 61.
                            case 60:
                                if (!A_02.BucketValueNotify_12.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_12.BucketSetting || A_03.BucketValueNotify_12.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_02.BucketValueNotify_12.BucketSetting;
                                break;
                            // Handles 61–72 belong to A_03 and are compared with A_01 and A_02.
                            // Handle 61 conflicts with handles 37 and 49.
                            case 61:
                                if (!A_03.BucketValueNotify_01.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_01.BucketSetting || A_02.BucketValueNotify_01.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_01.BucketSetting;
                                break;
                            case 62:
                                if (!A_03.BucketValueNotify_02.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_02.BucketSetting || A_02.BucketValueNotify_02.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_02.BucketSetting;
                                break;
                            case 63:
                                if (!A_03.BucketValueNotify_03.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_03.BucketSetting || A_02.BucketValueNotify_03.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_03.BucketSetting;
                                break;
                            case 64:
                                if (!A_03.BucketValueNotify_04.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_04.BucketSetting || A_02.BucketValueNotify_04.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_04.BucketSetting;
                                break;
                            // Handle 65 is A_03 slot 05 (60 + 5), paired with handles 41 and 53.
                            case 65:
                                if (!A_03.BucketValueNotify_05.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_05.BucketSetting || A_02.BucketValueNotify_05.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_05.BucketSetting;
                                break;
                            case 66:
                                if (!A_03.BucketValueNotify_06.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_06.BucketSetting || A_02.BucketValueNotify_06.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_06.BucketSetting;
                                break;
                            case 67:
                                if (!A_03.BucketValueNotify_07.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_07.BucketSetting || A_02.BucketValueNotify_07.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_07.BucketSetting;
                                break;
                            case 68:
                                if (!A_03.BucketValueNotify_08.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_08.BucketSetting || A_02.BucketValueNotify_08.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_08.BucketSetting;
                                break;
                            // Handle 69 = 60 + 9, which is A_03 slot 09, checked against handles
                            // 45 and 57.
                            case 69:
                                if (!A_03.BucketValueNotify_09.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_09.BucketSetting || A_02.BucketValueNotify_09.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_09.BucketSetting;
                                break;
                            case 70:
                                if (!A_03.BucketValueNotify_10.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_10.BucketSetting || A_02.BucketValueNotify_10.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_10.BucketSetting;
                                break;
                            case 71:
                                if (!A_03.BucketValueNotify_11.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_11.BucketSetting || A_02.BucketValueNotify_11.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_11.BucketSetting;
                                break;
                            // Handle 72 is the highest handle the layout uses: A_03 slot 12 (60 +
                            // 12).
                            case 72:
                                if (!A_03.BucketValueNotify_12.BucketSetting)
                                {
                                    //判断是否是其它风机螺旋
                                    if (A_01.BucketValueNotify_12.BucketSetting || A_02.BucketValueNotify_12.BucketSetting)
                                    {
                                        MessageBox.Show("其它风机已配置了该螺旋");
                                        return;
                                    }
                                }
                                model.Value = !A_03.BucketValueNotify_12.BucketSetting;
                                break;
                            // A handle outside 1–72 that still matches a group item gets Value
                            // false with no conflict check. Because false also skips the four-slot
                            // check, that item is written as false.
                            default:
                                model.Value = false;
                                break;
                        }

                        //判断是否成组
                        if ((bool)model.Value)
                        {
                            //先大于4的情况
                            switch (item.Type)
                            {
                                // The four-slot limit applies only when switching a slot on. The
                                // fan counted is chosen by the group item's Type string, not by
                                // the handle, so Type must agree with the handle range for the
                                // count to cover the fan being changed. An item whose Type is none
                                // of the six strings skips the limit.
                                case "MS-1":
                                    // Counts M_01's slots that are on by reflecting over every
                                    // public property of SuctionSettingNotify and casting each
                                    // value to BucketValueNotify. A property of any other type
                                    // would make the cast throw into the catch. The slot being
                                    // switched on is still off, so a count of 4 means it would be
                                    // the fifth. For example, with slots 1, 3, 5 and 7 on, a click
                                    // on slot 9 is refused.
                                    if (typeof(SuctionSettingNotify).GetProperties().Where(s => ((BucketValueNotify)s.GetValue(M_01, null)).BucketSetting == true).Count() >= 4)
                                    {
                                        // Warns that one fan may hold at most four screws and
                                        // returns before the item is added, so no write is sent.
                                        MessageBox.Show("一个风机最多配置4个螺旋");
                                        return;
                                    }

                                    break;
                                // MS-2 items are counted against M_02. For example, three slots on
                                // gives a count of 3, which is below 4, so the fourth slot may be
                                // switched on.
                                case "MS-2":
                                    if (typeof(SuctionSettingNotify).GetProperties().Where(s => ((BucketValueNotify)s.GetValue(M_02, null)).BucketSetting == true).Count() >= 4)
                                    {
                                        MessageBox.Show("一个风机最多配置4个螺旋");
                                        return;
                                    }
                                    break;
                                // MS-3 items are counted against M_03 under the same rule of at
                                // most four slots on.
                                case "MS-3":
                                    if (typeof(SuctionSettingNotify).GetProperties().Where(s => ((BucketValueNotify)s.GetValue(M_03, null)).BucketSetting == true).Count() >= 4)
                                    {
                                        MessageBox.Show("一个风机最多配置4个螺旋");
                                        return;
                                    }
                                    break;
                                // AS-1 counts against A_01. The limit is per fan, independent of
                                // how many slots the M fans or the other A fans hold.
                                case "AS-1":
                                    if (typeof(SuctionSettingNotify).GetProperties().Where(s => ((BucketValueNotify)s.GetValue(A_01, null)).BucketSetting == true).Count() >= 4)
                                    {
                                        MessageBox.Show("一个风机最多配置4个螺旋");
                                        return;
                                    }
                                    break;
                                // AS-2 counts against A_02, using the same reflection count over
                                // its twelve slots.
                                case "AS-2":
                                    if (typeof(SuctionSettingNotify).GetProperties().Where(s => ((BucketValueNotify)s.GetValue(A_02, null)).BucketSetting == true).Count() >= 4)
                                    {
                                        MessageBox.Show("一个风机最多配置4个螺旋");
                                        return;
                                    }
                                    break;
                                // AS-3 counts against A_03. After this last case, control moves on
                                // to adding the item.
                                case "AS-3":
                                    if (typeof(SuctionSettingNotify).GetProperties().Where(s => ((BucketValueNotify)s.GetValue(A_03, null)).BucketSetting == true).Count() >= 4)
                                    {
                                        MessageBox.Show("一个风机最多配置4个螺旋");
                                        return;
                                    }
                                    break;
                            }
                        }

                        // Reached only when both checks passed or when the request is a
                        // switch-off.
                        ListItems.Add(model);

                        // Stops the search at the first match, so if two group items share a
                        // handle, only the first is written.
                        break;
                    }
                }

                // Empty when no group item matched the handle. A switch-on refused by either check
                // has already returned and never reaches this point.
                if (ListItems.Count > 0)
                {
                    // Sends the single item asynchronously with the group's TransactionID. The
                    // completion callback takes no action, and the slot's BucketSetting changes
                    // only when DataChangeEventHandler later reports the new value.
                    this.IOPCGroupManualP.AsyncWrite(ListItems.ToArray(), this.IOPCGroupManualP.DeviceGroup.TransactionID);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a null group or notifier or a failed cast in the count,
                // is logged with the exception log type and the click is otherwise dropped without
                // a message to the user.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
            }
        }

        /// <summary>
        /// Prepares the control each time it is loaded. It creates fresh notifiers and finds this
        /// machine's channel and its HelixSuctionSetting group. It labels each slot with the item's
        /// handle and title, binds the notifiers to the grids, then removes any existing group and
        /// creates a new one with DataChangeEventHandler as callback. The notifiers exist before
        /// the group is created, so the callback finds them in place.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // New objects on every load mean all BucketSetting values start from the
                // notifier's defaults until the first data change arrives. The grids are rebound
                // to these new instances below.
                M_01 = new SuctionSettingNotify();
                M_02 = new SuctionSettingNotify();
                M_03 = new SuctionSettingNotify();
                A_01 = new SuctionSettingNotify();
                A_02 = new SuctionSettingNotify();
                A_03 = new SuctionSettingNotify();

                // The shared server from OPCSystemSetting. It is kept in a field because
                // UserControl_Unloaded needs it to remove the group.
                this.IOPCServer = OPCSystemSetting.IOPCServer;
                // Picks the first channel whose LineNo string equals MachineID converted to a
                // string; if MachineID is 2, LineNo "2" matches but "02" does not. With no match,
                // FirstOrDefault yields null, the next line throws and the catch logs it, leaving
                // the grids without a DataContext and no group registered.
                this.IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();

                // Takes the group named HelixSuctionSetting from that channel. The same name is
                // passed to CreateGroup below and forms the suffix of the group key.
                var ListItem = this.IDeviceChannel.ListItems.Where(nn => nn.Name == "HelixSuctionSetting").FirstOrDefault();
                // Each item's Type selects the fan and its Name selects the slot. This loop only
                // fills in handles and titles; it does not read device values.
                foreach (var item in ListItem.ListItems)
                {
                    // Type strings MS-1 to MS-3 map to M_01–M_03 and AS-1 to AS-3 map to
                    // A_01–A_03. Any other Type is skipped.
                    switch (item.Type)
                    {
                        case "MS-1":
                            // Names are matched as exact strings "1" to "12". A name such as "01"
                            // matches no case, and that slot keeps no handle or title.
                            switch (item.Name)
                            {
                                case "1":
                                    // Stores the item's handle on the slot. The switches in
                                    // ccSuctionBucket_ccClick and DataChangeEventHandler use fixed
                                    // handle numbers instead of this stored value. The device
                                    // configuration must therefore give MS-1 item "1" handle 1 for
                                    // the title shown here and the state shown to refer to the
                                    // same point.
                                    M_01.BucketValueNotify_01.ClientHandle = item.ClientHandle;
                                    // Builds the slot title from Type and Name: Type MS-1 and Name
                                    // 1 give "MS-1-1".
                                    M_01.BucketValueNotify_01.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "2":
                                    M_01.BucketValueNotify_02.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_02.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "3":
                                    M_01.BucketValueNotify_03.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_03.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                // Name "4" fills slot 04. Under the fixed layout its handle is
                                // expected to be 4, and its title becomes MS-1-4.
                                case "4":
                                    M_01.BucketValueNotify_04.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_04.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "5":
                                    M_01.BucketValueNotify_05.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_05.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "6":
                                    M_01.BucketValueNotify_06.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_06.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "7":
                                    M_01.BucketValueNotify_07.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_07.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "8":
                                    M_01.BucketValueNotify_08.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_08.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "9":
                                    M_01.BucketValueNotify_09.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_09.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                // Name "10" fills slot 10 with title MS-1-10. Names are matched as
                                // strings rather than by position, so the order of items in the
                                // group does not matter.
                                case "10":
                                    M_01.BucketValueNotify_10.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_10.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "11":
                                    M_01.BucketValueNotify_11.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_11.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "12":
                                    M_01.BucketValueNotify_12.ClientHandle = item.ClientHandle;
                                    M_01.BucketValueNotify_12.TitleNo = item.Type + "-" + item.Name;
                                    break;
                            }
                            break;
                        // MS-2 items fill M_02. Under the fixed layout, MS-2 item "n" is expected
                        // to carry handle 12 + n; for example, item "3" carries handle 15.
                        case "MS-2":
                            switch (item.Name)
                            {
                                case "1":
                                    M_02.BucketValueNotify_01.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_01.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "2":
                                    M_02.BucketValueNotify_02.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_02.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "3":
                                    M_02.BucketValueNotify_03.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_03.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "4":
                                    M_02.BucketValueNotify_04.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_04.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "5":
                                    M_02.BucketValueNotify_05.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_05.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "6":
                                    M_02.BucketValueNotify_06.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_06.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "7":
                                    M_02.BucketValueNotify_07.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_07.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "8":
                                    M_02.BucketValueNotify_08.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_08.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "9":
                                    M_02.BucketValueNotify_09.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_09.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "10":
                                    M_02.BucketValueNotify_10.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_10.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "11":
                                    M_02.BucketValueNotify_11.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_11.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "12":
                                    M_02.BucketValueNotify_12.ClientHandle = item.ClientHandle;
                                    M_02.BucketValueNotify_12.TitleNo = item.Type + "-" + item.Name;
                                    break;
                            }
                            break;
                        // MS-3 items fill M_03. Item "n" lines up with handle 24 + n in the
                        // switches, so item "12" corresponds to handle 36.
                        case "MS-3":
                            switch (item.Name)
                            {
                                case "1":
                                    M_03.BucketValueNotify_01.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_01.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "2":
                                    M_03.BucketValueNotify_02.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_02.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "3":
                                    M_03.BucketValueNotify_03.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_03.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "4":
                                    M_03.BucketValueNotify_04.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_04.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "5":
                                    M_03.BucketValueNotify_05.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_05.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "6":
                                    M_03.BucketValueNotify_06.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_06.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "7":
                                    M_03.BucketValueNotify_07.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_07.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "8":
                                    M_03.BucketValueNotify_08.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_08.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "9":
                                    M_03.BucketValueNotify_09.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_09.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "10":
                                    M_03.BucketValueNotify_10.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_10.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "11":
                                    M_03.BucketValueNotify_11.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_11.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "12":
                                    M_03.BucketValueNotify_12.ClientHandle = item.ClientHandle;
                                    M_03.BucketValueNotify_12.TitleNo = item.Type + "-" + item.Name;
                                    break;
                            }
                            break;
                        // AS-1 items fill A_01, whose handles in the switches run from 37 to 48.
                        case "AS-1":
                            switch (item.Name)
                            {
                                case "1":
                                    A_01.BucketValueNotify_01.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_01.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "2":
                                    A_01.BucketValueNotify_02.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_02.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "3":
                                    A_01.BucketValueNotify_03.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_03.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "4":
                                    A_01.BucketValueNotify_04.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_04.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "5":
                                    A_01.BucketValueNotify_05.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_05.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "6":
                                    A_01.BucketValueNotify_06.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_06.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "7":
                                    A_01.BucketValueNotify_07.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_07.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "8":
                                    A_01.BucketValueNotify_08.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_08.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "9":
                                    A_01.BucketValueNotify_09.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_09.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "10":
                                    A_01.BucketValueNotify_10.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_10.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "11":
                                    A_01.BucketValueNotify_11.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_11.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "12":
                                    A_01.BucketValueNotify_12.ClientHandle = item.ClientHandle;
                                    A_01.BucketValueNotify_12.TitleNo = item.Type + "-" + item.Name;
                                    break;
                            }
                            break;
                        // AS-2 items fill A_02, with handles 49–60 in the switches. For example,
                        // item "10" gets the title AS-2-10 and lines up with handle 58.
                        case "AS-2":
                            switch (item.Name)
                            {
                                case "1":
                                    A_02.BucketValueNotify_01.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_01.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "2":
                                    A_02.BucketValueNotify_02.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_02.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "3":
                                    A_02.BucketValueNotify_03.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_03.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "4":
                                    A_02.BucketValueNotify_04.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_04.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "5":
                                    A_02.BucketValueNotify_05.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_05.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "6":
                                    A_02.BucketValueNotify_06.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_06.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "7":
                                    A_02.BucketValueNotify_07.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_07.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "8":
                                    A_02.BucketValueNotify_08.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_08.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "9":
                                    A_02.BucketValueNotify_09.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_09.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "10":
                                    A_02.BucketValueNotify_10.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_10.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "11":
                                    A_02.BucketValueNotify_11.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_11.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "12":
                                    A_02.BucketValueNotify_12.ClientHandle = item.ClientHandle;
                                    A_02.BucketValueNotify_12.TitleNo = item.Type + "-" + item.Name;
                                    break;
                            }
                            break;
                        // AS-3 items fill A_03, with handles 61–72. Item "1" is titled AS-3-1 and
                        // lines up with handle 61.
                        case "AS-3":
                            switch (item.Name)
                            {
                                case "1":
                                    A_03.BucketValueNotify_01.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_01.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "2":
                                    A_03.BucketValueNotify_02.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_02.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "3":
                                    A_03.BucketValueNotify_03.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_03.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "4":
                                    A_03.BucketValueNotify_04.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_04.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "5":
                                    A_03.BucketValueNotify_05.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_05.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "6":
                                    A_03.BucketValueNotify_06.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_06.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "7":
                                    A_03.BucketValueNotify_07.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_07.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "8":
                                    A_03.BucketValueNotify_08.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_08.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "9":
                                    A_03.BucketValueNotify_09.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_09.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "10":
                                    A_03.BucketValueNotify_10.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_10.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "11":
                                    A_03.BucketValueNotify_11.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_11.TitleNo = item.Type + "-" + item.Name;
                                    break;
                                case "12":
                                    A_03.BucketValueNotify_12.ClientHandle = item.ClientHandle;
                                    A_03.BucketValueNotify_12.TitleNo = item.Type + "-" + item.Name;
                                    break;
                            }
                            // If the group lists the same Type and Name twice, the later item
                            // overwrites the earlier item's handle and title on that slot.
                            break;                           
                    }
                }

                // Binds each M grid to its own notifier. The objects were replaced above, so
                // rebinding on every load is what makes the grids show the new instances.
                this.Grid_M_01.DataContext = M_01;
                this.Grid_M_02.DataContext = M_02;
                this.Grid_M_03.DataContext = M_03;

                // Binds the A grids the same way: A_01 to Grid_A_01, A_02 to Grid_A_02 and A_03 to
                // Grid_A_03.
                this.Grid_A_01.DataContext = A_01;
                this.Grid_A_02.DataContext = A_02;
                this.Grid_A_03.DataContext = A_03;

                #region 注册设备

                // The server keys groups as channel name + "_" + group name; a channel named L1
                // gives "L1_HelixSuctionSetting". UserControl_Unloaded builds the same key.
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_" + "HelixSuctionSetting"))
                {
                    // A group with this key from an earlier load is removed first, so the new
                    // group is tied to this instance's DataChangeEventHandler and notifiers. If
                    // RemoveGroup returns false, no group is created and IOPCGroupManualP keeps
                    // whatever it held before.
                    if (IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_" + "HelixSuctionSetting"))
                    {
                        // Creates the group for the channel's HelixSuctionSetting items and
                        // registers DataChangeEventHandler for value changes. The click handler
                        // depends on the returned group for its item list and its writes.
                        this.IOPCGroupManualP = this.IOPCServer.CreateGroup(this.IDeviceChannel, "HelixSuctionSetting", this.DataChangeEventHandler);
                        // Subscribes to write completion. The handler takes no action, so write
                        // results show only through data changes.
                        this.IOPCGroupManualP.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupManualP_AsyncWriteComplete);
                    }
                }
                else
                {
                    // No group with this key exists yet, so it is created directly with the same
                    // callback and the same completion subscription.
                    this.IOPCGroupManualP = this.IOPCServer.CreateGroup(this.IDeviceChannel, "HelixSuctionSetting", this.DataChangeEventHandler);
                    this.IOPCGroupManualP.AsyncWriteComplete += new DeviceService.NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupManualP_AsyncWriteComplete);
                }


                #endregion
            }
            catch (Exception ex)
            {
                // Logs any failure, such as no channel for MachineID or no HelixSuctionSetting
                // group. In that case the control stays unbound, and later clicks fail inside
                // their own try block.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
            }
        }

        /// <summary>
        /// Completion callback for AsyncWrite; it takes no action with the returned items or the
        /// request handle.
        /// </summary>
        private void IOPCGroupManualP_AsyncWriteComplete(DeviceService.Device.Item[] ItemValues, object requestHandle)
        {
        }

        /// <summary>
        /// Callback given to CreateGroup. For each reported item, it stores BooleanValue into the
        /// slot chosen by the item's handle using the fixed 1–72 layout. It is the only assignment
        /// to BucketSetting in this class, and the conflict and four-slot checks in
        /// ccSuctionBucket_ccClick read the values it stores.
        /// </summary>
        private void DataChangeEventHandler(object subscriptionHandle, object requestHandle, DeviceService.Device.Item[] values)
        {
            try
            {
                // A null batch is ignored; an empty batch passes through the loop without effect.
                if (values != null)
                {
                    // Items are applied in order, so if the same handle appears twice in one
                    // batch, the last value wins.
                    foreach (var item in values)
                    {
                        // Maps handles to slots with the same layout as the click handler. Handle
                        // h in 1–72 gives fan index (h − 1) / 12 in the order M_01, M_02, M_03,
                        // A_01, A_02, A_03, and slot (h − 1) % 12 + 1. For example, handle 50
                        // gives fan index 4 (A_02) and slot 2.
                        switch (item.ClientHandle)
                        {
                            // Handle 1 sets M_01 slot 01.
                            case 1:
                                M_01.BucketValueNotify_01.BucketSetting = item.BooleanValue;
                                break;
                            case 2:
                                M_01.BucketValueNotify_02.BucketSetting = item.BooleanValue;
                                break;
                            case 3:
                                M_01.BucketValueNotify_03.BucketSetting = item.BooleanValue;
                                break;
                            case 4:
                                M_01.BucketValueNotify_04.BucketSetting = item.BooleanValue;
                                break;
                            case 5:
                                M_01.BucketValueNotify_05.BucketSetting = item.BooleanValue;
                                break;
                            case 6:
                                M_01.BucketValueNotify_06.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 7 sets M_01 slot 07. A report of handle 7 with BooleanValue
                            // true makes a later switch-on click on handle 19 or 31 show the
                            // conflict warning.
                            case 7:
                                M_01.BucketValueNotify_07.BucketSetting = item.BooleanValue;
                                break;
                            case 8:
                                M_01.BucketValueNotify_08.BucketSetting = item.BooleanValue;
                                break;
                            case 9:
                                M_01.BucketValueNotify_09.BucketSetting = item.BooleanValue;
                                break;
                            case 10:
                                M_01.BucketValueNotify_10.BucketSetting = item.BooleanValue;
                                break;
                            case 11:
                                M_01.BucketValueNotify_11.BucketSetting = item.BooleanValue;
                                break;
                            case 12:
                                M_01.BucketValueNotify_12.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 13 begins M_02: (13 − 1) / 12 = 1 and (13 − 1) % 12 + 1 = 1.
                            case 13:
                                M_02.BucketValueNotify_01.BucketSetting = item.BooleanValue;
                                break;
                            case 14:
                                M_02.BucketValueNotify_02.BucketSetting = item.BooleanValue;
                                break;
                            case 15:
                                M_02.BucketValueNotify_03.BucketSetting = item.BooleanValue;
                                break;
                            case 16:
                                M_02.BucketValueNotify_04.BucketSetting = item.BooleanValue;
                                break;
                            case 17:
                                M_02.BucketValueNotify_05.BucketSetting = item.BooleanValue;
                                break;
                            case 18:
                                M_02.BucketValueNotify_06.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 19 sets M_02 slot 07. Its value counts toward M_02's
                            // four-slot total in the click handler.
                            case 19:
                                M_02.BucketValueNotify_07.BucketSetting = item.BooleanValue;
                                break;
                            case 20:
                                M_02.BucketValueNotify_08.BucketSetting = item.BooleanValue;
                                break;
                            case 21:
                                M_02.BucketValueNotify_09.BucketSetting = item.BooleanValue;
                                break;
                            case 22:
                                M_02.BucketValueNotify_10.BucketSetting = item.BooleanValue;
                                break;
                            case 23:
                                M_02.BucketValueNotify_11.BucketSetting = item.BooleanValue;
                                break;
                            case 24:
                                M_02.BucketValueNotify_12.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 25 begins M_03: (25 − 1) / 12 = 2, the third fan in the
                            // order.
                            case 25:
                                M_03.BucketValueNotify_01.BucketSetting = item.BooleanValue;
                                break;
                            case 26:
                                M_03.BucketValueNotify_02.BucketSetting = item.BooleanValue;
                                break;
                            case 27:
                                M_03.BucketValueNotify_03.BucketSetting = item.BooleanValue;
                                break;
                            case 28:
                                M_03.BucketValueNotify_04.BucketSetting = item.BooleanValue;
                                break;
                            case 29:
                                M_03.BucketValueNotify_05.BucketSetting = item.BooleanValue;
                                break;
                            case 30:
                                M_03.BucketValueNotify_06.BucketSetting = item.BooleanValue;
                                break;
                            case 31:
                                M_03.BucketValueNotify_07.BucketSetting = item.BooleanValue;
                                break;
                            case 32:
                                M_03.BucketValueNotify_08.BucketSetting = item.BooleanValue;
                                break;
                            case 33:
                                M_03.BucketValueNotify_09.BucketSetting = item.BooleanValue;
                                break;
                            case 34:
                                M_03.BucketValueNotify_10.BucketSetting = item.BooleanValue;
                                break;
                            case 35:
                                M_03.BucketValueNotify_11.BucketSetting = item.BooleanValue;
                                break;
                            case 36:
                                M_03.BucketValueNotify_12.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 37 begins A_01: (37 − 1) / 12 = 3, the fourth fan in the
                            // order.
                            case 37:
                                A_01.BucketValueNotify_01.BucketSetting = item.BooleanValue;
                                break;
                            case 38:
                                A_01.BucketValueNotify_02.BucketSetting = item.BooleanValue;
                                break;
                            case 39:
                                A_01.BucketValueNotify_03.BucketSetting = item.BooleanValue;
                                break;
                            case 40:
                                A_01.BucketValueNotify_04.BucketSetting = item.BooleanValue;
                                break;
                            case 41:
                                A_01.BucketValueNotify_05.BucketSetting = item.BooleanValue;
                                break;
                            case 42:
                                A_01.BucketValueNotify_06.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 43 sets A_01 slot 07. It affects the conflict check for
                            // handles 55 and 67 but not for any M handle.
                            case 43:
                                A_01.BucketValueNotify_07.BucketSetting = item.BooleanValue;
                                break;
                            case 44:
                                A_01.BucketValueNotify_08.BucketSetting = item.BooleanValue;
                                break;
                            case 45:
                                A_01.BucketValueNotify_09.BucketSetting = item.BooleanValue;
                                break;
                            case 46:
                                A_01.BucketValueNotify_10.BucketSetting = item.BooleanValue;
                                break;
                            case 47:
                                A_01.BucketValueNotify_11.BucketSetting = item.BooleanValue;
                                break;
                            case 48:
                                A_01.BucketValueNotify_12.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 49 begins A_02: (49 − 1) / 12 = 4.
                            case 49:
                                A_02.BucketValueNotify_01.BucketSetting = item.BooleanValue;
                                break;
                            case 50:
                                A_02.BucketValueNotify_02.BucketSetting = item.BooleanValue;
                                break;
                            case 51:
                                A_02.BucketValueNotify_03.BucketSetting = item.BooleanValue;
                                break;
                            case 52:
                                A_02.BucketValueNotify_04.BucketSetting = item.BooleanValue;
                                break;
                            case 53:
                                A_02.BucketValueNotify_05.BucketSetting = item.BooleanValue;
                                break;
                            case 54:
                                A_02.BucketValueNotify_06.BucketSetting = item.BooleanValue;
                                break;
                            case 55:
                                A_02.BucketValueNotify_07.BucketSetting = item.BooleanValue;
                                break;
                            case 56:
                                A_02.BucketValueNotify_08.BucketSetting = item.BooleanValue;
                                break;
                            case 57:
                                A_02.BucketValueNotify_09.BucketSetting = item.BooleanValue;
                                break;
                            case 58:
                                A_02.BucketValueNotify_10.BucketSetting = item.BooleanValue;
                                break;
                            case 59:
                                A_02.BucketValueNotify_11.BucketSetting = item.BooleanValue;
                                break;
                            case 60:
                                A_02.BucketValueNotify_12.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 61 begins A_03: (61 − 1) / 12 = 5, the last fan in the order.
                            case 61:
                                A_03.BucketValueNotify_01.BucketSetting = item.BooleanValue;
                                break;
                            case 62:
                                A_03.BucketValueNotify_02.BucketSetting = item.BooleanValue;
                                break;
                            case 63:
                                A_03.BucketValueNotify_03.BucketSetting = item.BooleanValue;
                                break;
                            case 64:
                                A_03.BucketValueNotify_04.BucketSetting = item.BooleanValue;
                                break;
                            case 65:
                                A_03.BucketValueNotify_05.BucketSetting = item.BooleanValue;
                                break;
                            case 66:
                                A_03.BucketValueNotify_06.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 67 sets A_03 slot 07 (60 + 7).
                            case 67:
                                A_03.BucketValueNotify_07.BucketSetting = item.BooleanValue;
                                break;
                            case 68:
                                A_03.BucketValueNotify_08.BucketSetting = item.BooleanValue;
                                break;
                            case 69:
                                A_03.BucketValueNotify_09.BucketSetting = item.BooleanValue;
                                break;
                            case 70:
                                A_03.BucketValueNotify_10.BucketSetting = item.BooleanValue;
                                break;
                            case 71:
                                A_03.BucketValueNotify_11.BucketSetting = item.BooleanValue;
                                break;
                            // Handle 72 is A_03 slot 12. Any handle above 72, or 0 and below,
                            // matches no case and is dropped.
                            case 72:
                                A_03.BucketValueNotify_12.BucketSetting = item.BooleanValue;
                                break;   
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so values after the failing item in the same batch
                // are not applied. The exception is logged and the callback returns normally.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
            }
        }

        /// <summary>
        /// Removes the device group when the control is unloaded, so the group registered with this
        /// control's DataChangeEventHandler does not outlive it. A later load recreates the
        /// notifiers and the group.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds the same key as UserControl_Loaded. If loading stopped before
                // IDeviceChannel was set, this line throws and the catch logs it.
                if (IOPCServer.ExistGroup(this.IDeviceChannel.Name + "_" + "HelixSuctionSetting"))
                {
                    // IOPCGroupManualP still refers to the removed group afterwards; the next load
                    // assigns a new one.
                    IOPCServer.RemoveGroup(this.IDeviceChannel.Name + "_" + "HelixSuctionSetting");
                }
            }
            catch (Exception ex)
            {
                // Logs any failure while removing the group; the unload itself continues
                // regardless.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.异常);
            }
        }
        #endregion
    }
}
