/*
 * Builds the station control's layout in code, drives a start-button state machine over
 * runningState, and hands weighing-recheck records, collected process data and real-time readings
 * to business-layer classes off the calling thread. Each upload method runs its business call
 * inside a BackgroundWorker's DoWork, logs any exception there, and disposes the worker in
 * RunWorkerCompleted. The start button, reset and auto/manual switching each branch on
 * runningState, so the result of a click depends on the state left by earlier calls. Material
 * stock for up to three buckets is copied into the shared RealTimeValue.materialStockNotify
 * object.
 */
using AutoWeighingSystem.Business.Common.SystemClass;
using AutoWeighingSystem.Business.PropertyUI;
using Common;
using DeviceService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;
using AutoScale.BLL.AWS;
using AutoScale.Model.AWS;

namespace AutoWeighingSystem.Business.StationUI
{
    /// <summary>
    /// 工站自动化子模块UI界面程序，包括称重控制及对上通信程序,另包含管阀件工程判断方法
    /// </summary>
    public partial class MasterTest : UserControl
    {
        #region 属性设置

        /// <summary>
        /// Registered under the name "MState" with IDLE as its default; the change callback casts
        /// the owner back to MasterTest and copies the new value into its MState property.
        /// </summary>
        public static readonly DependencyProperty xStateMachine =
            DependencyProperty.Register("MState", typeof(AutoWeighingSystem.Business.PropertyUI.RunningState), typeof(MasterTest),
            new PropertyMetadata(AutoWeighingSystem.Business.PropertyUI.RunningState.IDLE, (p, args) =>
            {
                MasterTest page = (MasterTest)p;
                page.MState = (AutoWeighingSystem.Business.PropertyUI.RunningState)args.NewValue;
            }));

        #endregion

        /// <summary>
        /// 界面布局
        /// </summary>
        public void InitializeComponent()
        {
            this.SizeChanged += UserControl_SizeChanged;
            this.Unloaded += UserControl_Unloaded;

            LayoutBody = new Grid();

            btnStart = new Button();
            btnStart.Click += btnStart_Click;
            LayoutBody.Children.Add(btnStart);

            btnManual = new Button();
            btnManual.Click += btnManual_Click;
            LayoutBody.Children.Add(btnManual);

            this.Content = LayoutBody;
        }

        /// <summary>
        /// 上传称重记录数据
        /// </summary>
        /// <param name="listWeighingRecheckRecordModels"></param>
        private void AddWeighingRecheckRecord(List<WeighingRecheckRecordModel> listWeighingRecheckRecordModels)
        {
            // The outer try catches failures that happen before the worker starts, such as a null
            // list making Count throw, and logs them under AWSAutoRun.
            try
            {
                // An empty list starts no worker and makes no business-layer call.
                if (listWeighingRecheckRecordModels.Count > 0)
                {
                    using (var worker = new BackgroundWorker())
                    {
                        // DoWork runs on a thread-pool thread, so the inner try is what catches
                        // business-layer errors; without it they would surface only in the
                        // completed event's Error property.
                        worker.DoWork += (send, args) =>
                        {
                            try
                            {
                                // A new business object is created for every upload rather than
                                // shared between calls.
                                BLL.AWS.B_WeighingRecheckRecord wm3 = new BLL.AWS.B_WeighingRecheckRecord();
                                wm3.Add(listWeighingRecheckRecordModels);
                            }
                            catch (Exception ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
                            }
                        };

                        // Completion only disposes the worker; the outcome of the upload is not
                        // passed on.
                        worker.RunWorkerCompleted += (send, args) =>
                        {
                            worker.Dispose();
                        };

                        worker.RunWorkerAsync();
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }

        }



        /// <summary>
        /// 数据采集调用方法
        /// </summary>
        /// <param name="listDataCollectionModels"></param>
        private void masterDc_DataCollectionComplete(List<DataCollectionModel> listDataCollectionModels)
        {
            // Same pattern as the recheck upload: the outer catch covers setup, the catch inside
            // DoWork covers the storage call, and both log under AWSAutoRun.
            try
            {
                // Nothing is stored for an empty batch.
                if (listDataCollectionModels.Count > 0)
                {
                    using (var worker = new BackgroundWorker())
                    {
                        worker.DoWork += (send, args) =>
                        {
                            try
                            {
                                BLL.AWS.B_ControlData bControlData = new BLL.AWS.B_ControlData();
                                bControlData.AddDataCollectionData(listDataCollectionModels);
                            }
                            catch (Exception ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
                            }
                        };

                        worker.RunWorkerCompleted += (send, args) =>
                        {
                            worker.Dispose();
                        };

                        worker.RunWorkerAsync();
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }
        }

        /// <summary>
        /// 实时监控显示
        /// </summary>
        /// <param name="listDataCollectionModels"></param>
        private void RealTimeDataCollection(List<DataCollectionModel> listDataCollectionModels)
        {
            // Mirrors the data-collection upload but hands the list to AddRealTimeDataCollection.
            try
            {
                if (listDataCollectionModels.Count > 0)
                {
                    using (var worker = new BackgroundWorker())
                    {
                        worker.DoWork += (send, args) =>
                        {
                            try
                            {
                                BLL.AWS.B_ControlData bControlData = new BLL.AWS.B_ControlData();
                                bControlData.AddRealTimeDataCollection(listDataCollectionModels);
                            }
                            catch (Exception ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
                            }
                        };

                        worker.RunWorkerCompleted += (send, args) =>
                        {
                            worker.Dispose();
                        };

                        worker.RunWorkerAsync();
                    }
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }
        }

        /// <summary>
        /// Single-record overload: with no list there is no count check, so a worker is started on
        /// every call.
        /// </summary>
        private void RealTimeDataCollection(DataCollectionModel dataCollectionModel)
        {
            try
            {
                using (var worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            BLL.AWS.B_ControlData bControlData = new BLL.AWS.B_ControlData();
                            bControlData.AddRealTimeDataCollection(dataCollectionModel);
                        }
                        catch (Exception ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) =>
                    {
                        worker.Dispose();
                    };

                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }
        }

        /// <summary>
        /// 获取原料库存
        /// </summary>
        private void GetMaterialStock()
        {
            // Runs on a background worker and fills the shared materialStockNotify object from the
            // first table of the stock query.
            try
            {
                using (var worker = new BackgroundWorker())
                {
                    worker.DoWork += (send, args) =>
                    {
                        try
                        {
                            // The shared object is disposed before the new values are assigned to
                            // it.
                            RealTimeValue.materialStockNotify.Dispose();
                            DataSet ds = b_MaterialAndTanks.GetMaterialStock();
                            // Row index picks the slot: row 0 fills BucketNo1 and MaterialStock1,
                            // row 1 the second pair, row 2 the third. Rows past the third are
                            // ignored, and with fewer rows the higher slots are not assigned here.
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        RealTimeValue.materialStockNotify.BucketNo1 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        // Parsing to double and back normalises the stock text, so
                                        // a stored "12.50" is shown as "12.5". Text that cannot be
                                        // parsed throws, which skips the remaining rows.
                                        RealTimeValue.materialStockNotify.MaterialStock1 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 1:
                                        RealTimeValue.materialStockNotify.BucketNo2 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        RealTimeValue.materialStockNotify.MaterialStock2 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                    case 2:
                                        RealTimeValue.materialStockNotify.BucketNo3 = ds.Tables[0].Rows[i]["BucketNo"].ToString();
                                        RealTimeValue.materialStockNotify.MaterialStock3 = double.Parse(ds.Tables[0].Rows[i]["MaterialStock"].ToString()).ToString();
                                        break;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Errors inside the worker are logged under LogType.AWS, while setup
                            // errors below use AWSAutoRun.
                            global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWS);
                        }
                    };

                    worker.RunWorkerCompleted += (send, args) =>
                    {
                        worker.Dispose();
                    };

                    worker.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {

                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }
        }

        /// <summary>
        /// 系统开始运行
        /// </summary>
        public void SystemRun()
        {
            // Starting the system means calling SystemReadyON.
            SystemReadyON();
        }

        /// <summary>
        /// 系统复位
        /// </summary>
        public void SystemReset()
        {
            
            // In the Error state a reset request does nothing.
            if (AutoWeighingSystem.Business.PropertyUI.RunningState.Error == this.runningState)
            {
                
            }
            else
            {
                try
                {
                    using (var worker = new BackgroundWorker())
                    {
                        // ResetBool runs before SystemResetOFF on the worker thread. Unlike the
                        // upload methods, there is no try here, so an exception is reported only
                        // through the completed event, which just disposes the worker.
                        worker.DoWork += (send, args) =>
                        {
                            ResetBool();
                            SystemResetOFF();
                        };

                        worker.RunWorkerCompleted += (send, args) =>
                        {
                            worker.Dispose();
                        };

                        worker.RunWorkerAsync();
                    }
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
                }

            }
        }

      

        /// <summary>
        /// 手动自动切换  //暂不使用所以未改成异步方法
        /// </summary>
        public void AutoManual()
        {
            try
            {
                // Only IDLE and MANUAL lead to a write; in any other state the call has no effect.
                // The two-value array is sent in opposite order for the two states.
                if (this.runningState == AutoWeighingSystem.Business.PropertyUI.RunningState.IDLE)
                {
                    // From IDLE the values written are "0" then "1".
                    string[] strValue = { "0", "1" };
                    AutoManualWrite(strValue);
                }
                else if (this.runningState == AutoWeighingSystem.Business.PropertyUI.RunningState.MANUAL)
                {
                    // From MANUAL the order is reversed: "1" then "0".
                    string[] strValue = { "1", "0" };
                    AutoManualWrite(strValue);
                }
                
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }
        }

        /// <summary>
        /// 窗体改变大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The new size comes from the event arguments, not from ActualWidth or ActualHeight.
            initUI(e.NewSize);
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        private void initUI(Size s)
        {
            try
            {
                double width = s.Width;
                double height = s.Height;

                // A zero or negative size, as in a layout pass before the control has been
                // measured, leaves the font sizes unchanged.
                if (width <= 0 || height <= 0) return;

                // Font size is 40 percent of the control's height: a height of 50 gives a font
                // size of 20 for both buttons.
                btnStart.FontSize = height / 2.5;
                btnManual.FontSize = height / 2.5;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.AWSAutoRun);
            }
        }

        /// <summary>
        /// 窗体关闭事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 开始按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // One button acts differently in each state: in IDLE it starts, in Ready it resets, in
            // RUNNING it pauses, in Pause it resumes, and in Error it does nothing.
            switch (runningState)
            {
                case AutoWeighingSystem.Business.PropertyUI.RunningState.IDLE:
                    // The list is cleared before GetWorkOrder runs, so the count check below sees
                    // only orders found for strLineNo in this click.
                    listWorkOrders.Clear();
                    GetWorkOrder(strLineNo);
                    if (listWorkOrders.Count > 0)
                    {
                        // The system starts only when at least one work order was found; with none
                        // the click has no further effect.
                        SystemRun();
                    }
                    break;
                case AutoWeighingSystem.Business.PropertyUI.RunningState.Ready:
                    // Invoke is synchronous, so MState is already IDLE on the UI thread before
                    // SystemReset is called.
                    btnStart.Dispatcher.Invoke(new Action(() =>
                    {
                        this.MState = AutoWeighingSystem.Business.PropertyUI.RunningState.IDLE;
                    }));
                    // SystemReset checks runningState, so reset proceeds unless that field is
                    // Error.
                    SystemReset();
                    break;
                case AutoWeighingSystem.Business.PropertyUI.RunningState.RUNNING:
                    // In RUNNING a click requests a pause, and in Pause the next click clears it.
                    PauseON();
                    break;
                case AutoWeighingSystem.Business.PropertyUI.RunningState.Pause:
                    PauseOFF();
                    break;
                case AutoWeighingSystem.Business.PropertyUI.RunningState.Error:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 人工操作按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnManual_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
