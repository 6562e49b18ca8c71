/*
 * Builds a screw-and-blower suction view when the window loads. Window_Loaded first fills the
 * channel-to-tank table, then ReadSettingXMLToDataTable reads the ScrewBlower XML. Each valid node
 * becomes a SuctionModel, enriched with tank data from the matching channel row, and the whole
 * list goes to MaterialTanks. The same list is then grouped by scale type and blower number, and
 * each blower group fills the next of six ScrewSuction rows, as host scale for type 1 and deputy
 * scale for type 2. Rows past the last filled one are hidden, and the last filled one is marked as
 * bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AutoScale.BLL.AWS;
using System.Data;
using System.Xml;
using AutoScale.Model;
using AutoScale.BLL;

namespace AutoWeighingSystem
{
    /// <summary>
    /// Interaction logic for ScrewTankSuction.xaml
    /// </summary>
    public partial class ScrewTankSuction : Window
    {
        /// <summary>
        /// Reused parser for the settings file; each Load replaces what it held before.
        /// </summary>
        private XmlDocument xdo = new XmlDocument();
        private DataTable dtScrewBlower = new DataTable();
        /// <summary>
        /// Channel-to-tank rows keyed by ChannelType and ChannelNo; it must be filled before
        /// ReadSettingXMLToDataTable runs, or no node finds its tank data.
        /// </summary>
        private DataTable dtChannelTanks = new DataTable();
        /// <summary>
        /// One entry per accepted XML node, feeding both MaterialTanks and the six ScrewSuction
        /// rows.
        /// </summary>
        private List<SuctionModel> listSuctionModel = new List<SuctionModel>();

        public ScrewTankSuction()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            B_TanksConfig bll = new B_TanksConfig();
            // Loaded first because each XML node is matched against these rows while the settings
            // are read.
            dtChannelTanks = bll.GetChannelsTanks();

            ReadSettingXMLToDataTable();
        }

        private void ReadSettingXMLToDataTable()
        {
            // Any exception inside, such as a missing file or a non-numeric tank column, ends the
            // build at that point and is swallowed; controls already initialised keep their state
            // and the row visibility steps at the end are not reached.
            try
            {
                //通道类型、螺杆顺序号、吸料机顺序号、PLC区号、料仓组、料仓顺序号、PLC料仓顺序号、物料代号（清空后请一定重新更新螺杆吸料机位置）

                if (!dtScrewBlower.Columns.Contains("ScaleType"))
                    dtScrewBlower.Columns.Add("ScaleType");
                if (!dtScrewBlower.Columns.Contains("ScrewTankNo"))
                    dtScrewBlower.Columns.Add("ScrewTankNo");
                if (!dtScrewBlower.Columns.Contains("BlowerNo"))
                    dtScrewBlower.Columns.Add("BlowerNo");

                dtScrewBlower.Clear();
                // The path is built from the process's current working directory, not the
                // executable's folder, so starting the program from elsewhere finds a different
                // file or none.
                xdo.Load(System.Environment.CurrentDirectory + "\\XML\\ScrewBlower.xml");
                // The // search covers the whole document, so the first ScrewBlower element
                // anywhere is used; with none, DocNode is null and the loop throws into the catch.
                XmlNode DocNode = xdo.DocumentElement.SelectSingleNode("//ScrewBlower");

                int iScaleType = 0;
                int iScrewTankNo = 0;
                int iBlowerNo = 0;

                // Each child is one screw-to-blower pairing, taken in document order.
                foreach (XmlNode node in DocNode.ChildNodes)
                {
                    //体积秤分类
                    iScaleType = 0;
                    // A node is dropped unless the attribute exists, parses as an int and is
                    // non-zero; for example ScaleType "abc" or "0" skips the node, while "-1"
                    // passes. The same rule applies to ScrewTankNo and BlowerNo below.
                    if (node.Attributes["ScaleType"] == null || !int.TryParse(node.Attributes["ScaleType"].Value, out iScaleType) || iScaleType == 0)
                        continue;

                    //螺杆顺序号
                    iScrewTankNo = 0;
                    if (node.Attributes["ScrewTankNo"] == null || !int.TryParse(node.Attributes["ScrewTankNo"].Value, out iScrewTankNo) || iScrewTankNo == 0)
                        continue;

                    //吸料机顺序号
                    iBlowerNo = 0;
                    if (node.Attributes["BlowerNo"] == null || !int.TryParse(node.Attributes["BlowerNo"].Value, out iBlowerNo) || iBlowerNo == 0)
                        continue;

                    SuctionModel suctionModel = new SuctionModel();
                    suctionModel.ScaleType = iScaleType;
                    suctionModel.ScrewNo = iScrewTankNo;
                    suctionModel.BlowerNo = iBlowerNo;

                    // Only the first row whose ChannelType and ChannelNo text equals the number's
                    // text is used, so a stored "01" does not match 1; with no match the tank
                    // fields keep SuctionModel's defaults.
                    foreach (DataRow row in dtChannelTanks.Rows)
                    {
                        if (iScaleType.ToString() == (row["ChannelType"].ToString()) && iScrewTankNo.ToString() == row["ChannelNo"].ToString())
                        {
                            // int.Parse throws on an empty or non-numeric column, which aborts the
                            // whole build through the catch.
                            suctionModel.AreaNo = int.Parse(row["AreaNo"].ToString());
                            suctionModel.BucketGroup = int.Parse(row["BucketGroup"].ToString());
                            suctionModel.BucketNo = int.Parse(row["BucketNo"].ToString());
                            suctionModel.PlcBucketNo = int.Parse(row["PlcBucketNo"].ToString());
                            // MaterialNo is kept as text, unlike the numeric tank fields above.
                            suctionModel.MaterialNo = row["MaterialNo"].ToString();
                            break;
                        }
                    }

                    // Added even when no channel row matched, so unmatched pairings still reach
                    // MaterialTanks and the rows.
                    listSuctionModel.Add(suctionModel);


                }

                //绑定料仓
                MaterialTanks.InitializeControl(listSuctionModel);


                // Sorting by BlowerNo before grouping makes each group's items ascend by blower,
                // and GroupBy keeps keys in first-seen order, so the scale type owning the lowest
                // blower number comes first. Example: blowers 3 and 4 of type 1 and blower 1 of
                // type 2 give type 2 first, then type 1.
                List<IGrouping<int, SuctionModel>> listSuctionModelGroup = listSuctionModel.OrderBy(s => s.BlowerNo).GroupBy(w => w.ScaleType).ToList();

                // Counts filled rows across both scale types, so the second type's groups continue
                // numbering after the first type's rather than restarting at row 1.
                int row1OrRow2 = 0;
                foreach (var item in listSuctionModelGroup.ToList())
                {
                    // Only keys 1 and 2 have cases; groups of any other scale type fill no row and
                    // do not advance the counter.
                    switch (item.Key)
                    {
                        case 1:
                            // Sub-groups come out in ascending BlowerNo because the items were
                            // already sorted; each blower gets one row holding all its screws.
                            List<IGrouping<int, SuctionModel>> listSuctionModelGroup1Blower = item.ToList().GroupBy(w => w.BlowerNo).ToList();
                            foreach (var itemBlower in listSuctionModelGroup1Blower.ToList())
                            {
                                row1OrRow2++;
                                // The counter picks the row: the first handled blower goes to
                                // ScrewSuction1, the sixth to ScrewSuction6, and any seventh or
                                // later only increments the counter.
                                switch (row1OrRow2)
                                {
                                    case 1:
                                        // Copies the blower's screws into a plain list for
                                        // InitializeControl.
                                        List<SuctionModel> row1Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row1Source.Add(itemSource);
                                        }
                                        // The scale type is set before InitializeControl is called
                                        // for the row.
                                        ScrewSuction1.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.HostScale;
                                        ScrewSuction1.InitializeControl(row1Source);
                                        break;
                                    case 2:
                                        List<SuctionModel> row2Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row2Source.Add(itemSource);
                                        }
                                        ScrewSuction2.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.HostScale;
                                        ScrewSuction2.InitializeControl(row2Source);
                                        break;
                                    case 3:
                                        List<SuctionModel> row3Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row3Source.Add(itemSource);
                                        }
                                        ScrewSuction3.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.HostScale;
                                        ScrewSuction3.InitializeControl(row3Source);
                                        break;
                                    case 4:
                                        List<SuctionModel> row4Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row4Source.Add(itemSource);
                                        }
                                        ScrewSuction4.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.HostScale;
                                        ScrewSuction4.InitializeControl(row4Source);
                                        break;
                                    case 5:
                                        List<SuctionModel> row5Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row5Source.Add(itemSource);
                                        }
                                        ScrewSuction5.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.HostScale;
                                        ScrewSuction5.InitializeControl(row5Source);
                                        break;
                                    case 6:
                                        List<SuctionModel> row6Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row6Source.Add(itemSource);
                                        }
                                        ScrewSuction6.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.HostScale;
                                        ScrewSuction6.InitializeControl(row6Source);
                                        break;
                                    default:
                                        break;
                                }

                            }
                            break;
                        case 2:
                            // Same row filling as case 1, with the rows flagged as deputy scale
                            // instead of host scale.
                            List<IGrouping<int, SuctionModel>> listSuctionModelGroup2Blower = item.ToList().GroupBy(w => w.BlowerNo).ToList();
                            foreach (var itemBlower in listSuctionModelGroup2Blower.ToList())
                            {
                                row1OrRow2++;
                                switch (row1OrRow2)
                                {
                                    case 1:
                                        List<SuctionModel> row1Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row1Source.Add(itemSource);
                                        }
                                        // Row indices continue from whatever the first handled
                                        // scale type used, so a deputy blower can land on any of
                                        // the six rows.
                                        ScrewSuction1.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.DeputyScale;
                                        ScrewSuction1.InitializeControl(row1Source);
                                        break;
                                    case 2:
                                        List<SuctionModel> row2Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row2Source.Add(itemSource);
                                        }
                                        ScrewSuction2.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.DeputyScale;
                                        ScrewSuction2.InitializeControl(row2Source);
                                        break;
                                    case 3:
                                        List<SuctionModel> row3Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row3Source.Add(itemSource);
                                        }
                                        ScrewSuction3.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.DeputyScale;
                                        ScrewSuction3.InitializeControl(row3Source);
                                        break;
                                    case 4:
                                        List<SuctionModel> row4Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row4Source.Add(itemSource);
                                        }
                                        ScrewSuction4.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.DeputyScale;
                                        ScrewSuction4.InitializeControl(row4Source);
                                        break;
                                    case 5:
                                        List<SuctionModel> row5Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row5Source.Add(itemSource);
                                        }
                                        ScrewSuction5.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.DeputyScale;
                                        ScrewSuction5.InitializeControl(row5Source);
                                        break;
                                    case 6:
                                        List<SuctionModel> row6Source = new List<SuctionModel>();
                                        foreach (var itemSource in itemBlower.ToList())
                                        {
                                            row6Source.Add(itemSource);
                                        }
                                        ScrewSuction6.SelectScaleType = UserControls3.ucScrewSuction.ScaleType.DeputyScale;
                                        ScrewSuction6.InitializeControl(row6Source);
                                        break;
                                    default:
                                        break;
                                }

                            }
                            break;
                    }




                }
                // The counter now equals the number of filled rows: rows up to it are shown, later
                // ones are hidden, and only the row equal to it is marked bottom. Example: two
                // host blowers and one deputy blower give 3, so rows 1 to 3 show, row 3 is bottom
                // and rows 4 to 6 are hidden; with 7 or more, all six show and none is bottom.
                ScrewSuction1.BeBottom = row1OrRow2 == 1 ? true : false;
                ScrewSuction1.Visibility = row1OrRow2 >= 1 ? Visibility.Visible : Visibility.Hidden;
                ScrewSuction2.BeBottom = row1OrRow2 == 2 ? true : false;
                ScrewSuction2.Visibility = row1OrRow2 >= 2 ? Visibility.Visible : Visibility.Hidden;
                ScrewSuction3.BeBottom = row1OrRow2 == 3 ? true : false;
                ScrewSuction3.Visibility = row1OrRow2 >= 3 ? Visibility.Visible : Visibility.Hidden;
                ScrewSuction4.BeBottom = row1OrRow2 == 4 ? true : false;
                ScrewSuction4.Visibility = row1OrRow2 >= 4 ? Visibility.Visible : Visibility.Hidden;
                ScrewSuction5.BeBottom = row1OrRow2 == 5 ? true : false;
                ScrewSuction5.Visibility = row1OrRow2 >= 5 ? Visibility.Visible : Visibility.Hidden;
                ScrewSuction6.BeBottom = row1OrRow2 == 6 ? true : false;
                ScrewSuction6.Visibility = row1OrRow2 >= 6 ? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception)
            {


            }
        }
    }
}
