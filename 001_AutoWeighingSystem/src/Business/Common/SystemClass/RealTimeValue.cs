/*
 * Holds the application-wide live state of the weighing process as static notification objects and
 * observable collections that screens bind to and other code updates. The static constructor wires
 * the machine alarm event, so each alarm raised through MachineAlarm is stored together with the
 * current work order and batch. The same file defines lockClass, whose lockres object is the lock
 * ReadMoreMonitor takes before reading Device.xml. It also defines small data holders for the
 * latest weighing record, bin levels and rubber check options.
 */
using AutoWeighingSystem.Business.PropertyUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AutoWeighingSystem.Business.Common.SystemClass
{
    /// <summary>
    /// 生产过程中的实时值
    /// 界面可以绑定这里的属性
    /// MES绑定数据库的值更新这里的属性
    /// </summary>
    public class RealTimeValue
    {

        #region Alarm报警部分

        /// <summary>
        /// 机台报警信息
        /// </summary>
        public static AlarmNotify MachineAlarm = new AlarmNotify();

        /// <summary>
        /// One collection shared by every caller. ObservableCollection raises a change notification
        /// on each add or remove, which bound views use to refresh.
        /// </summary>
        public static ObservableCollection<AlarmNotify> listMachineAlarmNotifys = new ObservableCollection<AlarmNotify>();

        #endregion

        #region 生产流程显示

        /// <summary>
        /// 主站秤的实时值
        /// </summary>
        public static ScaleRealTimeNotify HostRealTimeValue = new ScaleRealTimeNotify();

        /// <summary>
        /// 副站秤的实时值
        /// </summary>
        public static ScaleRealTimeNotify DeputyRealTimeValue = new ScaleRealTimeNotify();

        public static ScaleRealTimeNotify LiquidRealTimeValue = new ScaleRealTimeNotify();

        /// <summary>
        /// 当前在生产配方信息
        /// </summary>
        public static CurrentProductionNotify currentProductionNotify = new CurrentProductionNotify();

        public static CurrentRubberNotify currentRubberNotify = new CurrentRubberNotify();

        /// <summary>
        /// 胶料原材料显示
        /// </summary>
        public static ObservableCollection<MaterialNotify> listRubberMaterialNotifys = new ObservableCollection<MaterialNotify>();

        /// <summary>
        /// 当前所加的胶料物料
        /// </summary>
        public static MaterialNotify materialNotify1 = new MaterialNotify();

        public static MaterialNotify materialNotify2 = new MaterialNotify();

        public static MaterialNotify materialNotify3 = new MaterialNotify();

        /// <summary>
        /// 秤站原材料显示
        /// </summary>
        public static ObservableCollection<MaterialNotify> listScaleMaterialNotifys = new ObservableCollection<MaterialNotify>();

        //自动手动显示
        public static AutoNotify autoNotify = new AutoNotify();

        public static AutoNotify autoRubberNotify = new AutoNotify();

        //通用加料过程
        public static WorkOrderProcessNotify workOrderProcessNotify1 = new WorkOrderProcessNotify();
        /// <summary>
        /// Three separate instances, each updated and bound on its own. listWorkOrderProcessNotifys
        /// below starts empty and does not contain them here.
        /// </summary>
        public static WorkOrderProcessNotify workOrderProcessNotify2 = new WorkOrderProcessNotify();
        public static WorkOrderProcessNotify workOrderProcessNotify3 = new WorkOrderProcessNotify();

        //HMI过程显示
        public static ProcessNotify processNotify = new ProcessNotify();

        public static ObservableCollection<WorkOrderProcessNotify> listWorkOrderProcessNotifys = new ObservableCollection<WorkOrderProcessNotify>();

        //当前计量类型
        public static CurrentMeteringNotify currentMeteringNotify = new CurrentMeteringNotify();

        //原材料储量显示
        public static MaterialStockNotify materialStockNotify = new MaterialStockNotify();

        public static ObservableCollection<BucketStockNotify> listBucketStockNotifys = new ObservableCollection<BucketStockNotify>();

        //指示灯部分
        public static LightsNotify lightsNotify = new LightsNotify();

        /// <summary>
        /// 物料称量清单（自动放料）、手动料包清单、手动料包批次与物料种数
        /// </summary>
        public static ObservableCollection<MaterialNotify> listMaterialWeightNotifys = new ObservableCollection<MaterialNotify>();

        public static ObservableCollection<MaterialNotify> listMSCurMaterialNotifys = new ObservableCollection<MaterialNotify>();

        /// <summary>
        /// Same type as currentProductionNotify but a separate instance, so its values do not
        /// follow that object.
        /// </summary>
        public static CurrentProductionNotify MSCurBatchNotify = new CurrentProductionNotify();

        public static MaterialsNotify msMaterialsNotify = new MaterialsNotify();

        /// <summary>
        /// 最近一次实时称量记录、料仓余量变化
        /// </summary>
        public static WeighingRecordListChange weighingRecordListChange = new WeighingRecordListChange();

        /// <summary>
        /// Calling Dispose on this instance only resets bucket warnings. The list and the instance
        /// stay usable afterwards.
        /// </summary>
        public static BucketListChange bucketListChange = new BucketListChange();

        #endregion

        #region 密炼机状态

        public static MixerStateNotify mixerStateNotify = new MixerStateNotify();

        public static MixerRealTimeParameterNotify mixerRealTimeParameterNotify = new MixerRealTimeParameterNotify();

        #endregion

        #region 系统默认参数

        public static SystemParametersNotify systemParametersNotify = new SystemParametersNotify();

        #endregion

        #region 运转状态

        /// <summary>
        /// Starts as Error until other code assigns a state.
        /// </summary>
        public static RunningState runningState = RunningState.Error;

        #endregion


        /// <summary>
        /// Static field initializers run before this body, so MachineAlarm already exists when the
        /// handler is attached. The constructor runs once, on first use of any RealTimeValue
        /// member, so the handler is attached only once.
        /// </summary>
        static RealTimeValue()
        {
            MachineAlarm.AddMachineAlarm += MachineAlarm_AddMachineAlarm;
        }

        #region MyRegion

        /// <summary>
        /// Saves one alarm: ScaleType becomes the alarm group and AlarmMessage becomes the alarm
        /// code. The work order and batch are read from currentProductionNotify at the moment the
        /// alarm is raised, so an alarm raised between batches carries whatever those fields hold
        /// then.
        /// </summary>
        private static void MachineAlarm_AddMachineAlarm(string ScaleType, string AlarmMessage)
        {
            try
            {
                // A new business object is created for each alarm, and its AddAlarmMsg performs
                // the save.
                AutoScale.BLL.AWS.B_MainForm b_MainForm = new AutoScale.BLL.AWS.B_MainForm();
                AutoScale.Model.AlarmModel alarmModel = new AutoScale.Model.AlarmModel();
                alarmModel.AlarmGroup = ScaleType;
                alarmModel.AlarmCode = AlarmMessage;
                alarmModel.WorkOrderNo = currentProductionNotify.WorkOrderNo;
                alarmModel.Batch = currentProductionNotify.CurrentBatch;
                b_MainForm.AddAlarmMsg(alarmModel);
            }
            catch (Exception ex)
            {
                // Failures are logged under the Alarm log type and are not rethrown, so a failed
                // save never interrupts the code that raised the alarm.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.Alarm);
            }
        }

        #endregion

        #region 获取工单编号接口
        /// <summary>
        /// 获取工单编号接口
        /// </summary>
        public static ObservableCollection<WorkOrderNotify> listWorkOrderNotifys = new ObservableCollection<WorkOrderNotify>();

        #endregion
    }
    /// <summary>
    /// 线程通用锁
    /// </summary>
    public static class lockClass
    {
        /// <summary>
        /// 通用锁，在多线程中需要使用共用一个资料 
        /// </summary>
        public static object lockres = new object();
    }

    /// <summary>
    /// 实时称量记录
    /// </summary>
    public class WeighingRecordListChange
    {
        /// <summary>
        /// Plain record of the most recent weighing. Clear resets it between records.
        /// </summary>
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public string FormulaNo { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public string Stock { get; set; }
        public decimal UnitWeight { get; set; }
        public decimal PackWeight { get; set; }
        public decimal MaterialNumber { get; set; }
        public string WeighingPointType { get; set; }
        public string ProcessPointType { get; set; }
        public decimal Inch { get; set; }
        public string WeighTime { get; set; }
        public int BucketNo { get; set; }
        public int BarrelNo { get; set; }
        public string BucketGroupNo { get; set; }
        public string ConduitNo { get; set; }
        public string Section { get; set; }
        public int AreaNo { get; set; }
        public bool IsWarning { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// 清空上一条记录
        /// </summary>
        public void Clear()
        {
            // Strings are reset to empty rather than null, so bound text shows blank.
            WorkOrderNo = FormulaNo = MaterialNo = MaterialName = Stock = WeighingPointType = ProcessPointType = WeighTime = BucketGroupNo = ConduitNo = Section = Comments = "";
            // Numeric fields go to zero, so a record with Batch 0 cannot be told apart from a
            // cleared one by that field alone.
            Batch = BucketNo = BarrelNo = AreaNo = 0;
            UnitWeight = PackWeight = MaterialNumber = Inch = 0;
            IsWarning = false;
        }
    }

    /// <summary>
    /// 料仓余量变化
    /// </summary>
    public class BucketListChange : IDisposable
    {
        /// <summary>
        /// Public field, set to an empty list here. Dispose iterates it, so it must stay non-null.
        /// </summary>
        public List<BucketModelC> BucketModelCList = new List<BucketModelC>();

        /// <summary>
        /// 清除各料仓的提醒
        /// </summary>
        public void Dispose()
        {
            // Only the IsWarning flags are reset, and the buckets and their quantities stay in the
            // list. For example, with three buckets where one is warning, all three end with
            // IsWarning false.
            foreach (BucketModelC bucket in BucketModelCList)
                bucket.IsWarning = false;
        }
    }

    /// <summary>
    /// 料仓余量
    /// </summary>
    public class BucketModelC
    {
        /// <summary>
        /// BucketPercentage and BucketQty are stored as given, and nothing in this class relates
        /// one to the other.
        /// </summary>
        public decimal BucketPercentage { get; set; }
        public decimal BucketQty { get; set; }
        public bool IsWarning { get; set; }
    }

    /// <summary>
    /// 胶料盘点检查信息
    /// </summary>
    public class RubberCheckModel
    {
        /// <summary>
        /// 是否检查生产日期
        /// </summary>
        public bool ExpirationDate { get; set; }

        /// <summary>
        /// 是否检查重复扫描
        /// </summary>
        public bool Rescan { get; set; }

        /// <summary>
        /// 是否检查组分扣重
        /// </summary>
        public bool BuckleWeight { get; set; }

        /// <summary>
        /// 是否检查
        /// </summary>
        public bool IsCheck { get; set; }
    }
}
