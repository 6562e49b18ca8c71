/*
 * Runs the station's weighing start and end steps, and their database lookups, on BackgroundWorker
 * threads so the calling thread is not held. Each method returns once its worker has started,
 * hands no result back, and logs any exception instead of passing it on. MeasurementON runs a
 * fixed sequence on one worker. It writes the first recipe entry's settings and a command through
 * WriteP_PPOINTS and WritePLCCommond, then polls OZAUTOW until it reads 65 (scale "1" only), waits
 * on BeforeCompleted and stamps the scale's WgtStartdate. It then starts GetMaterialQty and runs
 * the breathing and grating checks. MeasurementOFF later turns that start time into a finished
 * weighing record, while oldMeasurementOFF writes zeros to the OZAUTOW key instead. Scales are
 * picked by the strings "1", "2" and "3", which map to HostRealTimeValue, DeputyRealTimeValue and
 * LiquidRealTimeValue in SystemClass.RealTimeValue, and the workers write those shared values from
 * background threads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Data;
using System.Threading;
using AutoWeighingSystem.Business.Common;
using AutoScale.BLL.AWS;
using AutoScale.Model;
using AutoScale.BLL.IOT;
using AutoScale.BLL.OPC;
using AutoScale.Model.AWS;
using System.Collections;
using AutoScale.Model.IOT;
using AutoScale.BLL.DATAGRIDVIEW;
using AutoScale.Model.OPC;
using Common;
using AutoWeighingSystem.Features.WPF.Formulation;
using WinReport.Libary;
using WinReport.Libary.Model;
using AutoScale.BLL;
using ArithmeticService;
using AutoWeighingSystem.Features.WPF.Maintain;
using System.Diagnostics;
using System.Data.SqlClient;


namespace AutoWeighingSystem.Business.StationUI
{
    [TemplatePart(Name = "PART_ButtonStart", Type = typeof(Button))]
    public partial class CustomTemplate : Control
    {
        

        #region 自动控制

        /// <summary>
        /// 获取老的原料重量
        /// </summary>
        /// <param name="strScale"></param>
        /// <param name="bucketsModel"></param>
        private void GetOldMaterialQty(string strScale, AutoScale.Model.AWS.BucketsModel bucketsModel)
        {
            // Looks up the material quantity on a worker thread and stores it, as text, as the
            // chosen scale's oldMaterialWeight. Callers cannot read the field right after the call
            // and expect the new value, because the lookup finishes some time after this method
            // has returned.
            try
            {
                // RunWorkerAsync returns at once, so this using block ends while DoWork is still
                // running on a thread-pool thread; the query and the field write always happen
                // after the method has returned.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(
                        delegate(object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                // The same query that GetMaterialQty uses; only its first table is
                                // read here, so a dataset with a single table is enough to go on.
                                DataSet dataSet = b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                                if (dataSet != null && dataSet.Tables.Count > 0)
                                {
                                    // "1" is the host scale, "2" the deputy scale and "3" the
                                    // liquid scale; any other value matches no case and leaves all
                                    // three fields as they were.
                                    switch (strScale)
                                    {
                                        case "1":

                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(dataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                            }
                                            else
                                            {
                                                // An empty first table clears the value to "", so an
                                                // earlier reading is not left on display.
                                                SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";
                                            }

                                            break;
                                        case "2":
                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(dataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";
                                            }

                                            break;
                                        case "3":
                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = Math.Floor(Convert.ToDouble(dataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";
                                            }

                                            break;
                                    }
                                }
                                else
                                {
                                    // With a null dataset or no tables, the same three-way choice
                                    // clears the field instead of keeping an old value.
                                    switch (strScale)
                                    {
                                        case "1":
                                            SystemClass.RealTimeValue.HostRealTimeValue.oldMaterialWeight = "";

                                            break;
                                        case "2":
                                            SystemClass.RealTimeValue.DeputyRealTimeValue.oldMaterialWeight = "";

                                            break;
                                        case "3":
                                            SystemClass.RealTimeValue.LiquidRealTimeValue.oldMaterialWeight = "";

                                            break;
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // Failures in the query or the parsing are only logged here, with
                                // log type init; nothing reaches the caller, because this code
                                // runs on the worker thread and the outer catch cannot see it.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.init);
                            }
                        });
                    // RunWorkerCompleted is raised once DoWork has finished, also after DoWork has
                    // caught its own exception; its only task is disposing the worker.
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });


                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Only a failure in creating, wiring or starting the worker reaches this catch,
                // which logs it with type system.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }
        }

        /// <summary>
        /// 获取新来的原料重量
        /// </summary>
        private void GetMaterialQty(string strScale, AutoScale.Model.AWS.BucketsModel bucketsModel)
        {
            // Same worker pattern as GetOldMaterialQty, but it fills the scale's current
            // MaterialWeight and MaterialBarcode. MeasurementON calls it after stamping the start
            // time and does not wait for it to finish.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(
                        delegate(object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                DataSet dataSet = b_MaterialAndTanks.GetMaterialQty(bucketsModel);
                                // Needs at least two tables: the first gives the quantity and the
                                // second gives the barcode. A dataset with only one table counts
                                // as no data, so both fields are cleared even if that table held a
                                // quantity.
                                if (dataSet != null && dataSet.Tables.Count > 1)
                                {
                                    switch (strScale)
                                    {
                                        case "1":

                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                // Rounded down the same way, e.g. "250.9" becomes
                                                // "250"; a value that will not parse throws before
                                                // the barcode is read, so both fields keep their
                                                // previous values.
                                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(dataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                                            }

                                            //获取主秤条码信息
                                            if (dataSet.Tables[1].Rows.Count > 0)
                                            {                                           
                                                // The barcode is the first row of the second table,
                                                // stored as plain text; a table with no rows gives
                                                // "".
                                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = dataSet.Tables[1].Rows[0]["Barcode"].ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = "";
                                            }

                                            break;
                                        case "2":
                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(dataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                                            }

                                            if (dataSet.Tables[1].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = dataSet.Tables[1].Rows[0]["Barcode"].ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";
                                            }

                                            break;
                                        case "3":
                                            if (dataSet.Tables[0].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = Math.Floor(Convert.ToDouble(dataSet.Tables[0].Rows[0]["MaterialQty"].ToString())).ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                                            }

                                            if (dataSet.Tables[1].Rows.Count > 0)
                                            {
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = dataSet.Tables[1].Rows[0]["Barcode"].ToString();
                                            }
                                            else
                                            {
                                                SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";
                                            }

                                            break;
                                    }
                                }
                                else
                                {
                                    // Weight and barcode are cleared together, so after a null or
                                    // short result neither field keeps a value from an earlier
                                    // read.
                                    switch (strScale)
                                    {
                                        case "1":
                                            SystemClass.RealTimeValue.HostRealTimeValue.MaterialWeight = "";
                                            SystemClass.RealTimeValue.HostRealTimeValue.MaterialBarcode = "";

                                            break;
                                        case "2":
                                            SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialWeight = "";
                                            SystemClass.RealTimeValue.DeputyRealTimeValue.MaterialBarcode = "";

                                            break;
                                        case "3":
                                            SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialWeight = "";
                                            SystemClass.RealTimeValue.LiquidRealTimeValue.MaterialBarcode = "";

                                            break;
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // Logged with type init like the other lookups; the caller gets no
                                // signal that the fields were not refreshed.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.init);
                            }
                        });
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });


                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }
        }

        #region 更新工单状态（完成 暂停 待料  激活  错误）
        /// <summary>
        /// 更新工单为已完成状态
        /// </summary>
        /// <param name="workOrderModel"></param>
        protected virtual void ON_UpdateWorkOrderState(WorkOrderModel workOrderModel)
        {
            // Passes the given model to b_WorkOrder.UpdateWorkOrderState on a worker thread.
            // Because the method is protected virtual, a derived template can replace it. The
            // worker reads workOrderModel after this method has returned, so the caller should not
            // change that object after the call. A failed update is only logged, with type init.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(
                        delegate(object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                b_WorkOrder.UpdateWorkOrderState(workOrderModel);
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.init);
                            }
                        });
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });


                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }
        }

        /// <summary>
        /// 更新工单为未计量前状态
        /// </summary>
        private void UpdateWorkOrderResetState()
        {
            // Runs the reset update on a worker thread and returns at once; any failure is only
            // logged.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(
                        delegate(object send, DoWorkEventArgs args)
                        {
                            try
                            {
                                // A newly constructed WorkOrderModel with no fields set by this
                                // code is passed, so caller data does not decide which work orders
                                // are reset; UpdateWorkOrderResetState does.
                                b_WorkOrder.UpdateWorkOrderResetState(new WorkOrderModel());
                            }
                            catch (Exception ex)
                            {
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.init);
                            }
                        });
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });


                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }
        }
        #endregion

        /// <summary>
        /// 计量开启流程
        /// </summary>
        /// <param name="strScale"></param>
        /// <param name="MeasurementIndex">计量顺序(0:配料计量 1：残液确认 2：残液计量（残液称量）)</param>
        private void MeasurementON(string strScale, int MeasurementIndex)
        {
            // Writes the start log on the calling thread, then runs the whole start sequence on
            // one worker. The steps always run in this order: material settings, pre-check,
            // command, the wait for scale "1", BeforeCompleted, the optional trial-drop record,
            // the start time, the quantity refresh, the breathing check and the grating check. An
            // exception at any step skips every later step and is only logged.
            try
            {
                // arrLog is a class field shared by every method here; a new list is assigned
                // before each batch of lines rather than cleared, so a batch never carries lines
                // from an earlier one.
                arrLog = new ArrayList();
                arrLog.Add("计量开始");
                arrLog.Add("磅秤：" + strScale);
                arrLog.Add("计量顺序：" + MeasurementIndex);
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);

                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            // The watch starts once here and is then stopped before most log
                            // batches. Stop on a stopped watch changes nothing, and Elapsed keeps
                            // adding up over later Start calls. Each "BC计算时间" value is therefore
                            // the running total of the timed spans so far, not the time of that
                            // step. For example, setup taking 0.020 s and the scale "1" poll loop
                            // taking 0.045 s make the log after the loop show 0.065.
                            Stopwatch _stopWatch = new Stopwatch();
                            _stopWatch.Start();

                            arrLog = new ArrayList();
                            arrLog.Add("秤上料完成0");

                            // The Weigh object is used only for the BeforeCompleted call later in
                            // this sequence.
                            P_WO.Weighing.Weigh objWeightBLL = new P_WO.Weighing.Weigh();
                            string strResult = string.Empty;

                            //获取与数据库对接配方原料记录
                            Recipe recipe = CodeToObj.GetObject<Recipe>(CodeToObj.Code9);

                            //获取原料编码信息
                            string MaterialCode = recipe.recipe[0].MaterialCode;
                            // The line number is looked up from the logged-in user's organization
                            // code; together with the first recipe entry's material code it forms
                            // the BucketsModel that GetMaterialQty receives near the end.
                            string LineNo = SystemClass.RealTimeValue.LineNoValue(SystemClass.UserModelValue.UserOrganization.OrganizeCode);
                            AutoScale.Model.AWS.BucketsModel bucketsModel = new AutoScale.Model.AWS.BucketsModel();
                            bucketsModel.LineNo = LineNo;
                            bucketsModel.MaterialCode = MaterialCode;

                            #region 调用配料计量程序 0 ：配料计量 1：残液确认 2：残液计量（残液称量）
                            // All three branches only log. Indexes 0 and 1 also log the barcode
                            // from NormalInput, and every other value, including 2 and 3, takes
                            // the last branch. Nothing written to the controller later depends on
                            // this choice; MeasurementIndex is simply passed on as text.
                            if (MeasurementIndex == 0)   //正常计量 旧
                            {
                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("正常计量开始");
                                arrLog.Add("示例电气-示例工厂                                     ");
                                arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                                arrLog.Add("磅秤：" + strScale);
                                arrLog.Add("条码：" + CommonClass.SetEditText.NormalInput);
                                arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);

                            }
                            else if (MeasurementIndex == 1) //残液确认 旧
                            {
                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("残液确认开始");
                                arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                                arrLog.Add("磅秤：" + strScale);
                                arrLog.Add("条码：" + CommonClass.SetEditText.NormalInput);
                                arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);

                            }
                            else //2残液计量 3残液称量
                            {
                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("残液计量开始");
                                arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                                arrLog.Add("磅秤：" + strScale);
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);

                            }
                            #endregion

                            #region 新寄存器写入 写寄存器1）、P_DB_MATEDATA（原料名称）
                            // This region only logs the material name, BoxId and MaxSkid. If
                            // MaxSkid cannot be converted to a 16-bit integer, for example 40000,
                            // Convert.ToInt16 throws and the sequence stops before anything is
                            // written.
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("1、写入P_DB_MATEDATA（原料名称）开始");
                            arrLog.Add("原料名称：" + recipe.recipe[0].MaterialName);
                            arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                            arrLog.Add("BoxID:" + SystemClass.SysConfigClasss.BoxId);
                            arrLog.Add("MAX_SKID" + Convert.ToInt16(SystemClass.SysConfigClasss.MaxSkid));
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            #endregion

                            #region 寄存器写入 写寄存器2）、P_DB_PPOINTS（原料配置）
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("1、写入P_DB_PPOINTS（原料配置）开始");
                            arrLog.Add("原料名称：" + recipe.recipe[0].MaterialName);
                            arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                            arrLog.Add("BoxID:" + SystemClass.SysConfigClasss.BoxId);
                            arrLog.Add("MAX_SKID" + Convert.ToInt16(SystemClass.SysConfigClasss.MaxSkid));
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            // The first recipe entry's settings are written for the configured
                            // BoxId before the pre-check and the command, so this write always
                            // comes before the start command.
                            WriteP_PPOINTS(recipe.recipe[0], SystemClass.SysConfigClasss.BoxId);

                            #endregion

                            

                            #region 状态&&命令寄存器标识 监测程序
                            arrLog = new ArrayList();
                            arrLog.Add("计量前检查状态&&命令寄存器开始");
                            arrLog.Add("磅秤：" + strScale);
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            // BeforeMeasuringCheck runs synchronously on this worker between the
                            // settings write and the command write; if it throws, no command is
                            // written.
                            BeforeMeasuringCheck();
                            #endregion

                            #region 写命令寄存
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("写命令寄存器前判断称量状态：");
                            arrLog.Add("开始开启计量：" + System.DateTime.Now.ToString());
                            arrLog.Add("磅秤：" + strScale);
                            arrLog.Add("条码" + CommonClass.SetEditText.NormalInput);
                            arrLog.Add("原料名称" + recipe.recipe[0].MaterialName);
                            arrLog.Add("原料编码" + recipe.recipe[0].MaterialCode);
                            arrLog.Add("称量顺序" + MeasurementIndex);
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            #endregion

                            #region 写命令寄存器2）
                            // The two branches differ only in the text of their first log line;
                            // both log the same fields before the shared WritePLCCommond call
                            // below.
                            if (strScale == "1")
                            {
                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("2、写命令寄存主秤时065开始");
                                arrLog.Add("原料名称：" + recipe.recipe[0].MaterialName);
                                arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                                arrLog.Add("BoxID:" + SystemClass.SysConfigClasss.BoxId);
                                arrLog.Add("MAX_SKID" + Convert.ToInt16(SystemClass.SysConfigClasss.MaxSkid));
                                arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            }
                            else
                            {
                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("2、写命令寄存主秤时065结束");
                                arrLog.Add("原料名称：" + recipe.recipe[0].MaterialName);
                                arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                                arrLog.Add("BoxID:" + SystemClass.SysConfigClasss.BoxId);
                                arrLog.Add("MAX_SKID" + Convert.ToInt16(SystemClass.SysConfigClasss.MaxSkid));
                                arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            }
                            // Scale, index as text and the first recipe entry go to
                            // WritePLCCommond; once it returns, scale "1" starts polling the
                            // OZAUTOW register below.
                            WritePLCCommond(strScale, MeasurementIndex.ToString(), recipe.recipe[0]);
                            #endregion

                            #region 读命令寄存器（主秤）
                            // Only scale "1" waits here; scales "2" and "3" go straight on to
                            // BeforeCompleted.
                            if (strScale == "1")
                            {
                                // Starts at 0, and a failed read does not change it, so the last
                                // good reading is kept across errors.
                                int int3DB = 0;

                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("3、循环判断主秤065开始");
                                arrLog.Add("for开始" + DateTime.Now.ToString());
                                arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                                _stopWatch.Start();
                                // At most 60 reads, with Thread.Sleep(1) between them; the loop
                                // breaks early once a read returns 65. Reaching 60 reads without
                                // seeing 65 raises no error and the sequence carries on, so the
                                // elapsed time logged after the loop is the only trace of how long
                                // it waited.
                                for (int i = 0; i < 60; i++)
                                {
                                    // A failed read is caught for each pass on its own:
                                    // BindMachineNO is reloaded through GetBindMachinecINI, the
                                    // error is logged and polling goes on.
                                    try
                                    {
                                        // The section name is built from BoxId, so BoxId "3" reads
                                        // section "P_OW_PPOINTP[3]", key OZAUTOW, as a short.
                                        int3DB = SystemClass.OperateIni.Read<short>("P_OW_PPOINTP[" + SystemClass.SysConfigClasss.BoxId + "]", "OZAUTOW");
                                    }
                                    catch (Exception ex)
                                    {
                                        //读取错误就获取绑定机台信息
                                        SystemClass.SysConfigClasss.BindMachineNO = ConfigurationLibrary.Bll.ConfigBasicInfoSave.GetBindMachinecINI(new ConfigPublicAttributeInfo());
                                        Log.GetIns().WriteErrorLog(ex, Log.LogType.control);
                                    }

                                    if (int3DB == 65)
                                    {
                                        break;
                                    }

                                    Thread.Sleep(1);
                                }

                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("for结束" + DateTime.Now.ToString());
                                arrLog.Add("时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                                // Restarted so that the next logged total also covers the time to
                                // the BeforeCompleted call.
                                _stopWatch.Start();
                            }
                            #endregion

                            #region 写命令寄存器3）
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("4、写命令寄存器3完成前" + strScale + "开始：" + DateTime.Now.ToString());
                            arrLog.Add("磅秤：" + strScale);
                            arrLog.Add("计量顺序" + MeasurementIndex);
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            // BeforeCompleted runs synchronously on this worker with the scale,
                            // the index as text and 60000; the sequence goes on only once it
                            // returns, and the next log's total includes its time.
                            _stopWatch.Start();
                            //完成前
                            strResult = objWeightBLL.BeforeCompleted(strScale, MeasurementIndex.ToString(), 60000);

                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("4、写命令寄存器3完成前" + strScale + "开始：" + DateTime.Now.ToString());
                            arrLog.Add("原料名称：" + recipe.recipe[0].MaterialName);
                            arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                            arrLog.Add("BoxID:" + SystemClass.SysConfigClasss.BoxId);
                            arrLog.Add("MAX_SKID" + Convert.ToInt16(SystemClass.SysConfigClasss.MaxSkid));
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            #endregion

                            #region 增加记录 试投称进程
                            // The second trial-drop flag adds an extra record through
                            // ON_PutLittleTest, which runs after BeforeCompleted and before the
                            // start time is stamped.
                            if (CommonClass.SetEditText.bolPutLittleTestSecond)
                            {
                                _stopWatch.Stop();
                                arrLog = new ArrayList();
                                arrLog.Add("5、增加记录试投称:" + DateTime.Now.ToString());
                                arrLog.Add("磅秤：" + strScale);
                                arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                                ON_PutLittleTest();
                            }
                            #endregion

                            #region 记录开始称量的时间
                            arrLog = new ArrayList();
                            arrLog.Add("6、写入计量开始时间:" + DateTime.Now.ToString());
                            arrLog.Add("磅秤：" + strScale);
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            // The start time is written to the WgtStartdate of the scale given by
                            // strScale, which is where MeasurementOFF reads it.
                            if (strScale == "2")
                            {
                                SystemClass.RealTimeValue.DeputyRealTimeValue.WgtStartdate = DateTime.Now;
                            }
                            else if (strScale == "3")
                            {
                                SystemClass.RealTimeValue.LiquidRealTimeValue.WgtStartdate = DateTime.Now;
                            }
                            else
                            {
                                // Scale "1", and any value other than "2" or "3", stamps the host
                                // scale's start time.
                                SystemClass.RealTimeValue.HostRealTimeValue.WgtStartdate = DateTime.Now;
                            }
                            #endregion

                            #region 获取原料剩余数量
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("7、获取原料剩余数量时间:开始" + DateTime.Now.ToString());
                            arrLog.Add("原料名称：" + recipe.recipe[0].MaterialName);
                            arrLog.Add("操作时间：" + System.DateTime.Now.ToString());
                            arrLog.Add("BoxID:" + SystemClass.SysConfigClasss.BoxId);
                            arrLog.Add("MAX_SKID" + Convert.ToInt16(SystemClass.SysConfigClasss.MaxSkid));
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            // GetMaterialQty starts its own worker and returns at once, so
                            // MaterialWeight and MaterialBarcode may still hold older values while
                            // the two checks below run.
                            GetMaterialQty(strScale, bucketsModel);
                            #endregion

                            #region 石棉光栅投料拦截
                            //检查是否开气
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("8、检查是否开气" + DateTime.Now.ToString());
                            arrLog.Add("原料名:" + recipe.recipe[0].MaterialName);
                            arrLog.Add("磅秤:" + strScale);
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            // CheckBreathingThread is called directly on this worker before
                            // CheckGratingThread; these two checks are the last steps of the
                            // sequence.
                            CheckBreathingThread();

                            //检查光栅投料拦截状态
                            _stopWatch.Stop();
                            arrLog = new ArrayList();
                            arrLog.Add("9、光栅监视前检查" + DateTime.Now.ToString());
                            arrLog.Add("原料名:" + recipe.recipe[0].MaterialName);
                            arrLog.Add("磅秤:" + strScale);
                            arrLog.Add("BC计算时间:" + _stopWatch.Elapsed.TotalSeconds.ToString("0.000"));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                            CheckGratingThread();
                            #endregion
                        }
                        catch
                          (Exception ex)
                        {
                            // This one catch covers the whole sequence; whatever was written to
                            // the controller before the failing step stays written.
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.control);
                        }
                    });
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });
                    // As with the other methods, the call returns once the worker starts; only the
                    // first log batch runs on the caller's thread.
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Only a failure in the first log write or in starting the worker reaches this
                // catch.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }
        }

        /// <summary>
        ///  计量结束 
        /// </summary>
        private void oldMeasurementOFF(string strScale, int MeasurementIndex)
        {
            // Ends a weighing by writing six "0" values to the OZAUTOW key of section
            // P_OW_PPOINTD[BoxId] for scales "1" to "3", and clears the host BCProgramSwitchIsOpen
            // flag. It may also change a button's state when a manual-again flag is set. Unlike
            // MeasurementOFF it writes no weighing record.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            try
                            {
                                // The host LEDLock is released first, for every scale value, even
                                // one that matches none of the branches below.
                                arrLog = new ArrayList();
                                arrLog.Add("IO计量结束");
                                arrLog.Add("磅秤：" + strScale);
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                                //释放LED控制
                                SystemClass.RealTimeValue.HostRealTimeValue.LEDLock = false;
                                // The same six-zero array is written for all three scales, and the
                                // section name depends only on BoxId, not on strScale, so scales
                                // "1", "2" and "3" all write the same register.
                                string[] strValue = new string[] { "0", "0", "0", "0", "0", "0" };
                                if (strScale == "1")
                                {
                                    SystemClass.OperateIni.Write("P_OW_PPOINTD[" + SystemClass.SysConfigClasss.BoxId + "]", "OZAUTOW", strValue);
                                    // The host BCProgramSwitchIsOpen flag is cleared for scales
                                    // "1", "2" and "3" alike.
                                    SystemClass.RealTimeValue.HostRealTimeValue.BCProgramSwitchIsOpen = false;

                                    if (PositiveManualAgain == true)
                                    {
                                        // DoWork runs on a thread-pool thread, so CheckAccess is
                                        // normally false here and the change goes through
                                        // Dispatcher.Invoke. That call blocks this worker until
                                        // the UI thread has run it; in both paths the button ends
                                        // up disabled.
                                        if (btnMeasurementOverHost.Dispatcher.CheckAccess())
                                        {
                                            btnMeasurementOverHost.Visibility = Visibility.Hidden;
                                            btnMeasurementOverHost.IsEnabled = false;
                                        }
                                        else
                                        {
                                            ThreadObjAddVisible<Button> del = (pbar) =>
                                            {
                                                btnMeasurementOverHost.Visibility = Visibility.Visible;
                                                btnMeasurementOverHost.IsEnabled = false;
                                            };

                                            btnMeasurementOverHost.Dispatcher.Invoke(del, btnMeasurementOverHost);
                                        }
                                    }
                                }
                                else if (strScale == "2")
                                {
                                    SystemClass.OperateIni.Write("P_OW_PPOINTD[" + SystemClass.SysConfigClasss.BoxId + "]", "OZAUTOW", strValue);
                                    SystemClass.RealTimeValue.HostRealTimeValue.BCProgramSwitchIsOpen = false;
                                }
                                else
                                {
                                    if (strScale == "3")
                                    {
                                        SystemClass.OperateIni.Write("P_OW_PPOINTD[" + SystemClass.SysConfigClasss.BoxId + "]", "OZAUTOW", strValue);
                                        SystemClass.RealTimeValue.HostRealTimeValue.BCProgramSwitchIsOpen = false;
                                        // The dilution button is always changed through
                                        // Dispatcher.Invoke, without a CheckAccess test, and the
                                        // worker waits until the UI thread has hidden and disabled
                                        // it.
                                        if (DilutionManualAgain == true)
                                        {
                                            BtnDilutionWeightDeputy.Dispatcher.Invoke(new Action(delegate
                                            {
                                                BtnDilutionWeightDeputy.Visibility = Visibility.Hidden;
                                                BtnDilutionWeightDeputy.IsEnabled = false;
                                            }));
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors in the register write or the button change are logged
                                // with type control; a failed register write skips the button
                                // change for that scale.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.control);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.control);
                        }
                    });
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });
                    bw.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }


        }

        /// <summary>
        ///  计量结束PLC 
        /// </summary>
        private void MeasurementOFF(string strScale, int MeasurementIndex)
        {
            // Ends a weighing by writing one record through
            // AddIntoSingleFlow_StartAndOverMeasurePLC. The record holds the barcode from
            // NormalInput, the LssNo looked up for BoxId, dtFlourTime, the current time as the end
            // time and the start time MeasurementON stamped for the same scale. Scale values other
            // than "1", "2" and "3" only release the LED lock.
            try
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(delegate(object send, DoWorkEventArgs args)
                    {
                        try
                        {
                            try
                            {
                                arrLog = new ArrayList();
                                arrLog.Add("PLC计量结束");
                                arrLog.Add("磅秤：" + strScale);
                                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.control);
                                //释放LED控制
                                SystemClass.RealTimeValue.HostRealTimeValue.LEDLock = false;
                                if (strScale == "1")
                                {
                                    // The LssNo lookup is repeated on each call for the configured
                                    // BoxId; a null result makes model.LssNo throw, and the catch
                                    // below then skips both the record and the button change.
                                    WeighingLss model = P_WO.Weighing.Weigh.GetMaterLssNo(SystemClass.SysConfigClasss.BoxId);
                                    string littleConfirmation;//试投T:是;F:否
                                    // A residue confirmation always records "F"; otherwise the
                                    // trial flag decides, e.g. isAgainOperate false and
                                    // bolPutLittleTest true gives "T".
                                    if (CommonClass.SetEditText.isAgainOperate)//is残液确认
                                    {
                                        littleConfirmation = "F";
                                    }
                                    else
                                    {
                                        littleConfirmation = CommonClass.SetEditText.bolPutLittleTest ? "T" : "F";
                                    }

                                    // The start time is passed as DateTime.ToString() text, in the
                                    // current culture's default format, while the end time goes as
                                    // a DateTime value; the last argument is 0 for scale "1".
                                    P_WO.Weighing.Weigh.AddIntoSingleFlow_StartAndOverMeasurePLC(strScale, SystemClass.SysConfigClasss.BoxId, CommonClass.SetEditText.NormalInput, MeasurementIndex.ToString(), model.LssNo, dtFlourTime, DateTime.Now, SystemClass.RealTimeValue.HostRealTimeValue.WgtStartdate.ToString(), "", littleConfirmation, 0);

                                    // The button is shown but left disabled, and only after the
                                    // record call has returned without throwing.
                                    if (PositiveManualAgain == true)
                                    {
                                        if (btnMeasurementOverHost.Dispatcher.CheckAccess())
                                        {
                                            btnMeasurementOverHost.Visibility = Visibility.Visible;
                                            btnMeasurementOverHost.IsEnabled = false;
                                        }
                                        else
                                        {
                                            ThreadObjAddVisible<Button> del = (pbar) =>
                                            {
                                                btnMeasurementOverHost.Visibility = Visibility.Visible;
                                                btnMeasurementOverHost.IsEnabled = false;
                                            };

                                            // Dispatcher.Invoke blocks this worker until the UI
                                            // thread has run the delegate, so the worker does not
                                            // finish before the button has changed.
                                            btnMeasurementOverHost.Dispatcher.Invoke(del, btnMeasurementOverHost);
                                        }
                                    }
                                }
                                else if (strScale == "2")
                                {

                                    // For scale "2" the trial flag is an int, 1 when
                                    // isAgainOperate is set and 0 otherwise. This call also passes
                                    // two empty strings before that flag and 1 as its last
                                    // argument, unlike scales "1" and "3".
                                    WeighingLss model = P_WO.Weighing.Weigh.GetMaterLssNo(SystemClass.SysConfigClasss.BoxId);
                                    //将试投称标记至操作中配料计量的试投称
                                    int littleConfirmation = CommonClass.SetEditText.isAgainOperate ? 1 : 0;
                                    //成品计量
                                    P_WO.Weighing.Weigh.AddIntoSingleFlow_StartAndOverMeasurePLC(strScale, SystemClass.SysConfigClasss.BoxId, CommonClass.SetEditText.NormalInput, MeasurementIndex.ToString(), model.LssNo, dtFlourTime, DateTime.Now, SystemClass.RealTimeValue.DeputyRealTimeValue.WgtStartdate.ToString(), "", "", littleConfirmation, 1);
                                }
                                else
                                {
                                    if (strScale == "3")
                                    {
                                        // Scale "3" takes "T" or "F" straight from
                                        // bolPutLittleTest, without the isAgainOperate check that
                                        // scale "1" makes, and passes 0 as its last argument.
                                        WeighingLss model = P_WO.Weighing.Weigh.GetMaterLssNo(SystemClass.SysConfigClasss.BoxId);
                                        //将试投称标记至操作中配料计量的试投称
                                        //is试投？
                                        string LittleConfirmation = CommonClass.SetEditText.bolPutLittleTest ? "T" : "F";
                                        // The liquid start time is passed here; MeasurementON
                                        // writes it for scale "3".
                                        P_WO.Weighing.Weigh.AddIntoSingleFlow_StartAndOverMeasurePLC(strScale, SystemClass.SysConfigClasss.BoxId, CommonClass.SetEditText.NormalInput, MeasurementIndex.ToString(), model.LssNo, dtFlourTime, DateTime.Now, SystemClass.RealTimeValue.LiquidRealTimeValue.WgtStartdate.ToString(), "", LittleConfirmation, 0);

                                        // After the record is written, the dilution button is
                                        // shown but disabled, always through Dispatcher.Invoke, so
                                        // this worker waits for the UI thread.
                                        if (DilutionManualAgain == true)
                                        {
                                            BtnDilutionWeightDeputy.Dispatcher.Invoke(new Action(delegate
                                            {
                                                BtnDilutionWeightDeputy.Visibility = Visibility.Visible;
                                                BtnDilutionWeightDeputy.IsEnabled = false;
                                            }));
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Record and button failures are logged with type control and are
                                // not retried; the caller never learns that the record was not
                                // written.
                                Log.GetIns().WriteErrorLog(ex, Log.LogType.control);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.control);
                        }
                    });
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                         delegate(object send, RunWorkerCompletedEventArgs args)
                         {
                             bw.Dispose();
                         });


                    // Returns once the worker starts; the record is written later on the
                    // thread-pool thread.
                    bw.RunWorkerAsync();
                }

            }
            catch (Exception ex)
            {
                // Only a failure in creating, wiring or starting the worker reaches this catch,
                // logged with type system.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.system);
            }
        }

        #endregion
    }
}
