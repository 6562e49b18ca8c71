/*
 * Drives a two-line batching cycle in which lines A and B (strLineNo[0] and strLineNo[1]) take
 * turns using the host, deputy and liquid scales, selected by the ScaleType strings "1", "2" and
 * "3". A call from a line puts it in CallSelectQueue, and RunningJudge loads the batch formula for
 * the queue head and writes metering flags to every scale with a section still in DownloadFormula
 * state. When a scale finishes metering, DischargeJudge finds the lowest unfinished section, and
 * discharge starts only after the head line calls again, which places it in FeedingSelectQueue.
 * Discharge-complete events mark sections done and write weighing records, and a finished section
 * raises the line's completion handshake. OnALLScaleDischargeComplete then closes the batch,
 * releases the line and calls RunningJudge for the next one. Most handlers catch and log their own
 * exceptions, so a failure stops the current step without reaching the caller.
 */
namespace AutoWeighingSystem.Business.CustomMachine
{
    using AutoScale.Model.AWS;
    using SystemClass = AutoWeighingSystem.Business.Common.SystemClass;
    using AutoWeighingSystem.Business.CustomModel;
    using AutoWeighingSystem.Business.PropertyUI;
    using global::Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Specialises CustomTemplate for a machine fed by two lines, using the base class's queues,
    /// scale objects and work-order lists and overriding its PLC and scale event handlers. A line's
    /// position in strLineNo fixes its role: index 0 is line A and index 1 is line B. Several paths
    /// check that strLineNo holds at least two entries before they use either index.
    /// </summary>
    public class SP_MLML_Machine : CustomTemplate
    {
        // Fields
        private bool IsACalling = false;
        /// <summary>
        /// Re-entry guard for OnCallB, paired with IsACalling for line A. It is set while one B
        /// call is being handled and cleared on both the normal path and the exception path, so a
        /// second B signal that arrives in the meantime is only logged.
        /// </summary>
        private bool IsBCalling = false;

        // Methods
        static SP_MLML_Machine()
        {
            // Points the default style key at CustomTemplate's type, so this control takes the
            // style defined for CustomTemplate instead of looking for one keyed to SP_MLML_Machine
            // itself.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_MLML_Machine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
        }

        /// <summary>
        /// Responds to the PLC running signal. With at least one loaded work order it moves MState
        /// to RUNNING, which OnCallA and OnCallB require before they accept any call. With none it
        /// turns the system-ready output off. Each outcome is written to the version log.
        /// </summary>
        protected override void OnPLCRunning()
        {
            try
            {
                base.OnPLCRunning();
                ArrayList list = new ArrayList();
                list.Add("PLC RUNNING 讯号 ON");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                // listWorkOrders holds the loaded orders for both lines; when it is empty neither
                // line could start a batch, so the machine is not marked running.
                if (this.listWorkOrders.Count > 0)
                {
                    this.MState = RunningState.RUNNING;
                    list = new ArrayList();
                    list.Add("MState = RUNNING");
                    Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                }
                else
                {
                    this.OnSystemReadyOFF();
                    list = new ArrayList();
                    list.Add("没有工单");
                    Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Handles line A's call signal, which has two meanings. A call while A is not yet in
        /// CallSelectQueue asks for a batch: ISMoreLineCallSelect decides, and on success A is
        /// queued, its call output is set and RunningJudge may start metering. A call while A is
        /// queued asks for discharge. It is honoured only when A is the queue head, the A
        /// discharge-ready flag is on, the current order belongs to A, A is not already in
        /// FeedingSelectQueue and DischargeJudge reports a section ready.
        /// </summary>
        protected override void OnCallA()
        {
            base.OnCallA();
            try
            {
                // While line A's discharge flag is on, the call is logged and dropped, so a call
                // during an active discharge neither queues the line again nor restarts discharge.
                if (SystemClass.RealTimeValue.lightsNotify.ADischarge)
                {
                    ArrayList list = new ArrayList();
                    list.Add("启动主磅叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                }
                else if (!this.IsACalling)
                {
                    // The guard is set before any queue is touched and cleared at the end of this
                    // branch or in the catch, so overlapping A signals find it set and only log.
                    this.IsACalling = true;
                    // Calls are ignored until the PLC running handler has set RUNNING and both
                    // line numbers are known; the discharge helpers called from here index both
                    // entries of strLineNo.
                    if ((this.MState == RunningState.RUNNING) && (this.strLineNo.Length > 1))
                    {
                        ArrayList list2 = new ArrayList();
                        list2.Add("A线本地叫料信号");
                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog);
                        // Membership in CallSelectQueue decides what the call means: an already
                        // queued line is asking for discharge, and a line that is not queued is
                        // asking for a new batch, handled by the else branch below.
                        if (this.CallSelectQueue.Select<CallSelectModel, string>(ln => ln.LineNo).Contains<string>(this.strLineNo[0]))
                        {
                            if (this.CallSelectQueue.Count > 0)
                            {
                                // Only the head of CallSelectQueue owns the batch being weighed,
                                // so a discharge request from a queued line still waiting behind
                                // the other line is ignored without a log entry.
                                if (this.CallSelectQueue[0].LineNo == this.strLineNo[0])
                                {
                                    // ADischargeReady is switched on by
                                    // MeteringCompleteDischargeJudge once a section has been
                                    // metered. Requiring it, together with a current order on line
                                    // A, ties this discharge to the batch actually weighed for A.
                                    if (SystemClass.RealTimeValue.lightsNotify.ADischargeReady && (!string.IsNullOrEmpty(this.CurrentWorkOrder.LineNo) && (this.CurrentWorkOrder.LineNo == this.strLineNo[0])))
                                    {
                                        // Keeps a repeated discharge request from adding A to
                                        // FeedingSelectQueue twice while its discharge is already
                                        // starting.
                                        if (!this.FeedingSelectQueue.Select<CallSelectModel, string>(ln => ln.LineNo).Contains<string>(this.strLineNo[0]))
                                        {
                                            int num;
                                            // DischargeJudge yields the lowest section number not
                                            // yet fully discharged. For example, with section 1
                                            // complete and section 2 in Discharge state on every
                                            // scale that has it, it returns true with num 2.
                                            if (this.DischargeJudge(out num))
                                            {
                                                ArrayList list3 = new ArrayList();
                                                list3.Add("A线排料讯号成功");
                                                Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog);
                                                // AutoScaleStep is kept so that
                                                // ScaleDischargeCompleteJudge can later check
                                                // whether every scale has finished this same
                                                // section.
                                                this.AutoScaleStep = num;
                                                // A enters FeedingSelectQueue before
                                                // MainSacleDischarge runs, because that method and
                                                // its delayed workers take the line from the head of
                                                // FeedingSelectQueue.
                                                this.FeedingSelectQueue.Add(new CallSelectModel { LineNo = this.strLineNo[0] });
                                                this.MainSacleDischarge(num);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (this.ISMoreLineCallSelect(this.strLineNo[0]))
                        {
                            ArrayList list4 = new ArrayList();
                            list4.Add("A线叫料讯号成功");
                            Log.GetIns().WriteReadmeLog(list4, Log.LogType.VersionLog);
                            // Queue order decides which line meters next, because RunningJudge,
                            // Scale_MeteringStart and Scale_MeteringComplete all look at
                            // CallSelectQueue[0].
                            this.CallSelectQueue.Add(new CallSelectModel { LineNo = this.strLineNo[0] });
                            this.OnACallON();
                            // RunningJudge starts the batch at once only if A is now the queue
                            // head and neither line is metering. Otherwise A waits for a later
                            // RunningJudge call, such as the one at the end of
                            // OnALLScaleDischargeComplete.
                            this.RunningJudge();
                        }
                        else
                        {
                            // Reached when ISMoreLineCallSelect refuses, for example because A has
                            // no order with batches left, or because A is the current order's line
                            // while a metering flag is on.
                            ArrayList list5 = new ArrayList();
                            list5.Add("A线叫料讯号无效");
                            Log.GetIns().WriteReadmeLog(list5, Log.LogType.VersionLog);
                        }
                    }
                    this.IsACalling = false;
                }
                else
                {
                    ArrayList list6 = new ArrayList();
                    list6.Add("按A线叫料按钮时，正在执行叫料动作过程中，该次按钮动作无效");
                    Log.GetIns().WriteReadmeLog(list6, Log.LogType.VersionLog);
                }
            }
            catch (Exception exception)
            {
                // Clearing the guard here keeps one exception from blocking every later A call.
                this.IsACalling = false;
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Line B's counterpart of OnCallA. It uses strLineNo[1], the B discharge flags and
        /// OnBCallON, and a call has the same two meanings: a first call queues B for a batch if
        /// ISMoreLineCallSelect allows it, and a call while B is queued requests discharge. A
        /// refused batch request for B writes no log entry.
        /// </summary>
        protected override void OnCallB()
        {
            base.OnCallB();
            try
            {
                if (SystemClass.RealTimeValue.lightsNotify.BDischarge)
                {
                    ArrayList list = new ArrayList();
                    list.Add("启动B线叫料讯号时，主磅正在排料中");
                    Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                }
                else if (!this.IsBCalling)
                {
                    this.IsBCalling = true;
                    if ((this.MState == RunningState.RUNNING) && (this.strLineNo.Length > 1))
                    {
                        ArrayList list2 = new ArrayList();
                        list2.Add("B线本地叫料信号");
                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog);
                        // As for line A, a line already in CallSelectQueue turns this call into a
                        // discharge request.
                        if (this.CallSelectQueue.Select<CallSelectModel, string>(ln => ln.LineNo).Contains<string>(this.strLineNo[1]))
                        {
                            if (this.CallSelectQueue.Count > 0)
                            {
                                if (this.CallSelectQueue[0].LineNo == this.strLineNo[1])
                                {
                                    // BDischargeReady is raised by MeteringCompleteDischargeJudge
                                    // when B is the queue head and its section has been metered.
                                    if (SystemClass.RealTimeValue.lightsNotify.BDischargeReady && (!string.IsNullOrEmpty(this.CurrentWorkOrder.LineNo) && (this.CurrentWorkOrder.LineNo == this.strLineNo[1])))
                                    {
                                        if (!this.FeedingSelectQueue.Select<CallSelectModel, string>(ln => ln.LineNo).Contains<string>(this.strLineNo[1]))
                                        {
                                            int num;
                                            if (this.DischargeJudge(out num))
                                            {
                                                ArrayList list3 = new ArrayList();
                                                list3.Add("B线排料讯号成功");
                                                Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog);
                                                this.AutoScaleStep = num;
                                                // B must be at the head of FeedingSelectQueue before
                                                // MainSacleDischarge runs, so that the discharge
                                                // outputs and the flag value "2" go to line B.
                                                this.FeedingSelectQueue.Add(new CallSelectModel { LineNo = this.strLineNo[1] });
                                                this.MainSacleDischarge(num);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (this.ISMoreLineCallSelect(this.strLineNo[1]))
                        {
                            ArrayList list4 = new ArrayList();
                            list4.Add("B线叫料讯号成功");
                            Log.GetIns().WriteReadmeLog(list4, Log.LogType.VersionLog);
                            this.CallSelectQueue.Add(new CallSelectModel { LineNo = this.strLineNo[1] });
                            this.OnBCallON();
                            this.RunningJudge();
                        }
                    }
                    this.IsBCalling = false;
                }
                else
                {
                    ArrayList list5 = new ArrayList();
                    list5.Add("按B线叫料按钮时，正在执行叫料动作过程中，该次按钮动作无效");
                    Log.GetIns().WriteReadmeLog(list5, Log.LogType.VersionLog);
                }
            }
            catch (Exception exception)
            {
                // Reset here so that one failure does not lock out all later B calls.
                this.IsBCalling = false;
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Handles the start of metering on one scale. It marks that scale's real-time values as
        /// drawing material, then sets the metering flag of whichever line heads CallSelectQueue:
        /// OnScaleMeteringFlag for line A and BScaleMeteringFlag otherwise. With CallSelectQueue
        /// empty, reading index 0 throws, and the catch logs it. The result is true on every path.
        /// </summary>
        protected override bool Scale_MeteringStart(string ScaleType)
        {
            try
            {
                ArrayList list = new ArrayList();
                list.Add("计量开始事件");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                // Scale codes are "1" for the host, "2" for the deputy and "3" for the liquid
                // scale throughout this class. Any other code changes no suction flag but still
                // reaches the line flag below.
                switch (ScaleType)
                {
                    case "1":
                        SystemClass.RealTimeValue.HostRealTimeValue.isSuction = true;
                        break;
                    case "2":
                        SystemClass.RealTimeValue.DeputyRealTimeValue.isSuction = true;
                        break;
                    case "3":
                        SystemClass.RealTimeValue.LiquidRealTimeValue.isSuction = true;
                        break;
                }
                if (this.strLineNo.Length > 1)
                {
                    // Any head line other than A, not only B, takes the B branch.
                    if (this.CallSelectQueue[0].LineNo == this.strLineNo[0])
                    {
                        this.OnScaleMeteringFlag(true);
                    }
                    else
                    {
                        this.BScaleMeteringFlag(true);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
            return true;
        }

        /// <summary>
        /// Mirrors Scale_MeteringStart when metering completes. It clears the scale's suction flag
        /// and the head line's metering flag, then hands over to OnScaleMeteringComplete, so the
        /// discharge decision is taken only after the flags show that metering has ended.
        /// </summary>
        protected override bool Scale_MeteringComplete(string ScaleType)
        {
            try
            {
                ArrayList list = new ArrayList();
                list.Add("磅秤计量完成事件");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                switch (ScaleType)
                {
                    case "1":
                        SystemClass.RealTimeValue.HostRealTimeValue.isSuction = false;
                        break;
                    case "2":
                        SystemClass.RealTimeValue.DeputyRealTimeValue.isSuction = false;
                        break;
                    case "3":
                        SystemClass.RealTimeValue.LiquidRealTimeValue.isSuction = false;
                        break;
                }
                if (this.strLineNo.Length > 1)
                {
                    if (this.CallSelectQueue[0].LineNo == this.strLineNo[0])
                    {
                        this.OnScaleMeteringFlag(false);
                    }
                    else
                    {
                        this.BScaleMeteringFlag(false);
                    }
                }
                // Called last, so an exception while the flags are being cleared skips the
                // discharge judgement for this event.
                this.OnScaleMeteringComplete(ScaleType);
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
            return true;
        }

        /// <summary>
        /// Runs the base handling and then MeteringCompleteDischargeJudge, so each completed
        /// metering on any scale re-evaluates whether the current section can now be discharged.
        /// </summary>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            try
            {
                base.OnScaleMeteringComplete(ScaleType);
                ArrayList list = new ArrayList();
                list.Add($"{ScaleType.ToString()}磅计量完成执行排料判断");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                this.MeteringCompleteDischargeJudge();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// A normal discharge end counts for a scale only when that scale is configured as powder.
        /// ScaleTypeJudge with false filters out liquid scales, which finish at their middle bucket
        /// instead.
        /// </summary>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            try
            {
                base.OnScaleDischargeComplete(ScaleType);
                this.ScaleTypeJudge(false, ScaleType);
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// A liquid scale's section ends when its middle bucket has emptied, and ScaleTypeJudge
        /// with true accepts this event only for scales whose ScaleType character is L. Unlike the
        /// other handlers here, this one does not call the base method.
        /// </summary>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                ArrayList list = new ArrayList();
                list.Add("液磅中间桶排料完成");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, ScaleType);
                this.ScaleTypeJudge(true, ScaleType);
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// The PLC has finished line A's discharge handshake, so OnALLScaleDischargeComplete checks
        /// whether the whole batch is now done.
        /// </summary>
        protected override void OnDischargeComplete()
        {
            try
            {
                base.OnDischargeComplete();
                ArrayList list = new ArrayList();
                list.Add("A线排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                this.OnALLScaleDischargeComplete();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Line B's handshake leads into the same batch-completion check that line A uses.
        /// </summary>
        protected override void OnBDischargeComplete()
        {
            try
            {
                base.OnBDischargeComplete();
                ArrayList list = new ArrayList();
                list.Add("B线排料完成交握讯号完成");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                this.OnALLScaleDischargeComplete();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Decides what happens to the section returned by DischargeJudge after a scale finishes
        /// metering. If the head of CallSelectQueue is also the head of FeedingSelectQueue, that
        /// line has already asked for discharge, and MainSacleDischarge starts it now. Otherwise
        /// the head line's discharge-ready flag is switched on, and the discharge waits for that
        /// line's next call in OnCallA or OnCallB. Nothing happens while DischargeJudge reports
        /// false, for example while some scale's section is not yet in Discharge state.
        /// </summary>
        protected void MeteringCompleteDischargeJudge()
        {
            try
            {
                int num;
                if (this.DischargeJudge(out num))
                {
                    this.AutoScaleStep = num;
                    if (this.strLineNo.Length > 1)
                    {
                        // Comparing the two queue heads ties the discharge to the line whose batch
                        // is being weighed. Both queues must be non-empty before their first
                        // entries are read.
                        if (((this.CallSelectQueue.Count > 0) && (this.FeedingSelectQueue.Count > 0)) && (this.CallSelectQueue[0].LineNo == this.FeedingSelectQueue[0].LineNo))
                        {
                            this.MainSacleDischarge(this.AutoScaleStep);
                        }
                        else
                        {
                            ArrayList list = new ArrayList();
                            list.Add("没有排料讯号");
                            Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                            // The ready flag is written only when it is off, so repeated
                            // metering-complete events for the same section do not rewrite it.
                            if ((this.CallSelectQueue.Count > 0) && ((this.CallSelectQueue[0].LineNo == this.strLineNo[0]) && !SystemClass.RealTimeValue.lightsNotify.ADischargeReady))
                            {
                                this.OnADischargeReadyON();
                            }
                            else if ((this.CallSelectQueue.Count > 0) && ((this.CallSelectQueue[0].LineNo == this.strLineNo[1]) && !SystemClass.RealTimeValue.lightsNotify.BDischargeReady))
                            {
                                this.OnBDischargeReadyON();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Starts discharge of section Step for the line at the head of FeedingSelectQueue. It
        /// first switches that line's discharge-ready output off and its discharge output on. Then,
        /// for each AutoDischarge formula with a section numbered Step, it starts a background
        /// worker for that formula's scale. Each worker waits the section's Interval in seconds and
        /// writes discharge flag "1" for line A or "2" for line B; liquid scales also get
        /// DischargeStartRun before the flag. A worker that finds FeedingSelectQueue empty after
        /// its wait writes nothing.
        /// </summary>
        protected void MainSacleDischarge(int Step)
        {
            try
            {
                // The ready-off calls come before the discharge-on calls, so a line's ready output
                // is already off when its discharge output turns on.
                if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[0]))
                {
                    this.OnADischargeReadyOFF();
                }
                if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[1]))
                {
                    this.OnBDischargeReadyOFF();
                }
                if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[0]))
                {
                    this.OnADischargeON();
                }
                if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[1]))
                {
                    this.OnBDischargeON();
                }
                // Only AutoDischarge formulas take part; formulas of any other type are neither
                // discharged nor checked here.
                foreach (ScaleFormulaModel model in from fts in this.CurrentWorkOrder.listScaleFormulas
                                                    where fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                                                    select fts)
                {
                    if (model.listSectionFormulas != null)
                    {
                        // Only the first section numbered Step is used, and a formula without such
                        // a section starts no worker.
                        SectionFormulaModel itemSf = (from sec in model.listSectionFormulas
                                                      where sec.Section == Step
                                                      select sec).FirstOrDefault<SectionFormulaModel>();
                        if (itemSf != null)
                        {
                            string formulaType = model.FormulaType;
                            // FormulaType selects the scale: "1" is the host, "2" the deputy and
                            // "3" the liquid scale. Any other value starts no worker.
                            switch (formulaType)
                            {
                                case "1":
                                    using (BackgroundWorker worker = new BackgroundWorker())
                                    {
                                        worker.DoWork += delegate(object send, DoWorkEventArgs args) {
                                            // The delay runs on the worker thread, so the caller
                                            // returns at once; an Interval of 5 means a 5000 ms
                                            // wait before the flag is written. The line is read
                                            // from FeedingSelectQueue after this wait, not when
                                            // the worker was created.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[0]))
                                            {
                                                // The first character of the ScaleType setting
                                                // describes the host scale. A null or empty setting
                                                // means no flag is written by this worker.
                                                if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 0))
                                                {
                                                    // An L, in either case, marks a liquid scale, which
                                                    // gets DischargeStartRun before the discharge flag.
                                                    // Powder scales get only the flag here; their
                                                    // DischargeStartRun call is in
                                                    // OnDischargeFlagWriteComplete.
                                                    if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                                                    {
                                                        ArrayList message = new ArrayList();
                                                        message.Add("A线主磅夜体排料启动");
                                                        Log.GetIns().WriteReadmeLog(message, Log.LogType.VersionLog, "1");
                                                        this.HostScale.DischargeStartRun();
                                                        message = new ArrayList();
                                                        message.Add("A线主磅夜体，开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(message, Log.LogType.VersionLog, "1");
                                                        // The flag value identifies the line: "1" for line A
                                                        // here, and "2" for line B in the branch below.
                                                        this.HostScale.DischargeFlag("1");
                                                    }
                                                    else
                                                    {
                                                        ArrayList list = new ArrayList();
                                                        list.Add("A线主磅粉体排料启动,开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, "1");
                                                        this.HostScale.DischargeFlag("1");
                                                    }
                                                }
                                            }
                                            else if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[1]))
                                            {
                                                if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 0))
                                                {
                                                    if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                                                    {
                                                        ArrayList list2 = new ArrayList();
                                                        list2.Add("B线主磅夜体排料启动");
                                                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "1");
                                                        this.HostScale.DischargeStartRun();
                                                        list2 = new ArrayList();
                                                        list2.Add("B线主磅夜体，开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "1");
                                                        this.HostScale.DischargeFlag("2");
                                                    }
                                                    else
                                                    {
                                                        ArrayList list3 = new ArrayList();
                                                        list3.Add("B线主磅粉体排料启动,开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog, "1");
                                                        this.HostScale.DischargeFlag("2");
                                                    }
                                                }
                                            }
                                            args.Result = 0;
                                        };
                                        // The completion handler disposes the worker once its
                                        // delayed write has run.
                                        worker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) {
                                            worker.Dispose();
                                        };
                                        worker.RunWorkerAsync();
                                    }
                                    break;
                                case "2":
                                    using (BackgroundWorker worker = new BackgroundWorker())
                                    {
                                        worker.DoWork += delegate(object send, DoWorkEventArgs args) {
                                            // Same delay and line check as the host branch, but
                                            // for the deputy scale, whose type is the second
                                            // ScaleType character.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[0]))
                                            {
                                                // Needs at least two characters, because index 1
                                                // describes the deputy scale.
                                                if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 1))
                                                {
                                                    if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                                                    {
                                                        ArrayList message = new ArrayList();
                                                        message.Add("A线副磅夜体排料启动");
                                                        Log.GetIns().WriteReadmeLog(message, Log.LogType.VersionLog, "1");
                                                        this.DeputyScale.DischargeStartRun();
                                                        message = new ArrayList();
                                                        message.Add("A线副磅液体，开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(message, Log.LogType.VersionLog, "1");
                                                        this.DeputyScale.DischargeFlag("1");
                                                    }
                                                    else
                                                    {
                                                        ArrayList list = new ArrayList();
                                                        list.Add("A线副磅粉体排料启动,开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, "1");
                                                        this.DeputyScale.DischargeFlag("1");
                                                    }
                                                }
                                            }
                                            else if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[1]))
                                            {
                                                if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 1))
                                                {
                                                    if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                                                    {
                                                        ArrayList list2 = new ArrayList();
                                                        list2.Add("B线副磅夜体排料启动");
                                                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "1");
                                                        this.DeputyScale.DischargeStartRun();
                                                        list2 = new ArrayList();
                                                        list2.Add("B线副磅液体，开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "1");
                                                        this.DeputyScale.DischargeFlag("2");
                                                    }
                                                    else
                                                    {
                                                        ArrayList list3 = new ArrayList();
                                                        list3.Add("B线副磅粉体排料启动,开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog, "1");
                                                        this.DeputyScale.DischargeFlag("2");
                                                    }
                                                }
                                            }
                                            args.Result = 0;
                                        };
                                        worker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) {
                                            worker.Dispose();
                                        };
                                        worker.RunWorkerAsync();
                                    }
                                    break;
                                case "3":
                                    using (BackgroundWorker worker = new BackgroundWorker())
                                    {
                                        worker.DoWork += delegate(object send, DoWorkEventArgs args) {
                                            // Liquid-scale branch, with the same timing and line
                                            // selection, driven by the third ScaleType character.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[0]))
                                            {
                                                // Needs at least three characters, because index 2
                                                // describes the liquid scale.
                                                if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 2))
                                                {
                                                    if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                                                    {
                                                        ArrayList message = new ArrayList();
                                                        message.Add("A线液磅夜体排料启动");
                                                        Log.GetIns().WriteReadmeLog(message, Log.LogType.VersionLog, "1");
                                                        this.LiquidScale.DischargeStartRun();
                                                        message = new ArrayList();
                                                        message.Add("A线液磅液体，开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(message, Log.LogType.VersionLog, "1");
                                                        this.LiquidScale.DischargeFlag("1");
                                                    }
                                                    else
                                                    {
                                                        ArrayList list = new ArrayList();
                                                        list.Add("A线液磅粉体排料启动,开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, "1");
                                                        this.LiquidScale.DischargeFlag("1");
                                                    }
                                                }
                                            }
                                            else if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[1]))
                                            {
                                                if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 2))
                                                {
                                                    if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                                                    {
                                                        ArrayList list2 = new ArrayList();
                                                        list2.Add("B线液磅夜体排料启动");
                                                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "1");
                                                        this.LiquidScale.DischargeStartRun();
                                                        list2 = new ArrayList();
                                                        list2.Add("B线液磅液体，开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "1");
                                                        this.LiquidScale.DischargeFlag("2");
                                                    }
                                                    else
                                                    {
                                                        ArrayList list3 = new ArrayList();
                                                        list3.Add("B线液磅粉体排料启动,开始写入排料旗标");
                                                        Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog, "1");
                                                        this.LiquidScale.DischargeFlag("2");
                                                    }
                                                }
                                            }
                                            args.Result = 0;
                                        };
                                        worker.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) {
                                            worker.Dispose();
                                        };
                                        worker.RunWorkerAsync();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Continues a scale's discharge after its discharge flag has been written. Scales marked L
        /// in the ScaleType setting start their middle-bucket discharge, and other scales start the
        /// metering-bucket discharge. If the ScaleType setting is null or too short for the scale,
        /// nothing is started.
        /// </summary>
        protected override void OnDischargeFlagWriteComplete(string ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    // Case "1" reads the first ScaleType character, "2" the second and "3" the
                    // third, matching the scale codes used elsewhere in this class.
                    case "1":
                        if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 0))
                        {
                            if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                            {
                                ArrayList list = new ArrayList();
                                list.Add("主磅排料旗标写入成功，当前磅为液体，执行中间桶排料启动");
                                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, ScaleType);
                                this.HostScale.MiddleDischargeStartRun();
                            }
                            else
                            {
                                ArrayList list = new ArrayList();
                                list.Add("主磅排料旗标写入成功，当前磅为粉体，执行计量桶排料启动");
                                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, ScaleType);
                                this.HostScale.DischargeStartRun();
                            }
                        }
                        break;
                    case "2":
                        if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 1))
                        {
                            if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                            {
                                ArrayList list2 = new ArrayList();
                                list2.Add("副磅排料旗标写入成功，当前磅为液体，执行中间桶排料启动");
                                Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, ScaleType);
                                this.DeputyScale.MiddleDischargeStartRun();
                            }
                            else
                            {
                                ArrayList list2 = new ArrayList();
                                list2.Add("副磅排料旗标写入成功，当前磅为粉体，执行计量桶排料启动");
                                Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, ScaleType);
                                this.DeputyScale.DischargeStartRun();
                            }
                        }
                        break;
                    case "3":
                        if ((SystemClass.SystemSetting.ScaleType != null) && (SystemClass.SystemSetting.ScaleType.Count<char>() > 2))
                        {
                            if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                            {
                                ArrayList list3 = new ArrayList();
                                list3.Add("液磅排料旗标写入成功，当前磅为液体，执行中间桶排料启动");
                                Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog, ScaleType);
                                this.LiquidScale.MiddleDischargeStartRun();
                            }
                            else
                            {
                                ArrayList list3 = new ArrayList();
                                list3.Add("液磅排料旗标写入成功，当前磅为粉体，执行计量桶排料启动");
                                Log.GetIns().WriteReadmeLog(list3, Log.LogType.VersionLog, ScaleType);
                                this.LiquidScale.DischargeStartRun();
                            }
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Finds the lowest section number still not DischargeComplete across all AutoDischarge
        /// formulas and reports whether it may be discharged. The result is true only when each
        /// formula that has a section with that number holds it in Discharge state, and Step
        /// receives that number. If every section is complete, or no formula has sections, Step is
        /// 0 and the result is false; a section numbered 0 is treated the same way.
        /// </summary>
        protected bool DischargeJudge(out int Step)
        {
            bool flag = true;
            int mSection = 0;
            try
            {
                // flag2 stays true until the first formula with an unfinished section is found. It
                // separates taking the first minimum from comparing later ones against it.
                bool flag2 = true;
                foreach (ScaleFormulaModel model in from fts in this.CurrentWorkOrder.listScaleFormulas
                                                    where fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                                                    select fts)
                {
                    if (model.listSectionFormulas != null)
                    {
                        if (flag2)
                        {
                            if ((from sms in model.listSectionFormulas
                                 where sms.meteringState != MeteringStateEnum.DischargeComplete
                                 select sms).Count<SectionFormulaModel>() > 0)
                            {
                                // Example: a host with sections 1 and 2, where 1 is complete,
                                // gives 2; a deputy with sections 1 to 3, none complete, gives 1.
                                // mSection ends as 1, the smallest across formulas.
                                mSection = (from sms in model.listSectionFormulas
                                            where sms.meteringState != MeteringStateEnum.DischargeComplete
                                            select sms).Min<SectionFormulaModel>(s => s.Section);
                                flag2 = false;
                            }
                        }
                        else if ((from sms in model.listSectionFormulas
                                  where sms.meteringState != MeteringStateEnum.DischargeComplete
                                  select sms).Count<SectionFormulaModel>() > 0)
                        {
                            int num2 = (from sms in model.listSectionFormulas
                                        where sms.meteringState != MeteringStateEnum.DischargeComplete
                                        select sms).Min<SectionFormulaModel>(s => s.Section);
                            if (num2 < mSection)
                            {
                                mSection = num2;
                            }
                        }
                    }
                }
                // Runs only when some unfinished section was found. Each formula contributes its
                // first section with number mSection, and a formula without that number does not
                // block.
                if (!flag2)
                {
                    foreach (ScaleFormulaModel model3 in from fts in this.CurrentWorkOrder.listScaleFormulas
                                                         where fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                                                         select fts)
                    {
                        if (model3.listSectionFormulas != null)
                        {
                            SectionFormulaModel model4 = (from sec in model3.listSectionFormulas
                                                          where sec.Section == mSection
                                                          select sec).FirstOrDefault<SectionFormulaModel>();
                            // Any state other than Discharge blocks, including DischargeComplete.
                            // For example, with mSection 2, host section 2 in Discharge and liquid
                            // section 2 in another state, the result is false until the liquid
                            // section reaches Discharge.
                            if ((model4 != null) && (model4.meteringState != MeteringStateEnum.Discharge))
                            {
                                flag = false;
                            }
                        }
                    }
                }
                // Zero is the starting value, so it stands for no unfinished section found.
                if (mSection == 0)
                {
                    flag = false;
                }
                Step = mSection;
                return flag;
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
                // On an exception, Step carries whatever minimum had been found so far, and the
                // result is false.
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// Completes one section on one scale. It takes the first formula whose FormulaType equals
        /// ScaleType, marks that formula's first section in Discharge state as DischargeComplete,
        /// and saves a weighing record for each of the section's materials with a positive actual
        /// value. ScaleDischargeCompleteJudge runs afterwards even when no formula or section
        /// matched.
        /// </summary>
        private void ScaleDischargeComplete(string ScaleType)
        {
            try
            {
                // The formula is found by FormulaType alone, without the AutoDischarge filter used
                // elsewhere.
                ScaleFormulaModel model = this.CurrentWorkOrder.listScaleFormulas.Where<ScaleFormulaModel>(ft => ft.FormulaType == ScaleType).FirstOrDefault<ScaleFormulaModel>();
                if (model != null)
                {
                    SectionFormulaModel model2 = (from sms in model.listSectionFormulas
                                                  where sms.meteringState == MeteringStateEnum.Discharge
                                                  select sms).FirstOrDefault<SectionFormulaModel>();
                    if (model2 != null)
                    {
                        ArrayList list = new ArrayList();
                        list.Add("单段排料完成");
                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, ScaleType);
                        // The state changes before the records are built, so the completion checks
                        // that follow see this section as finished.
                        model2.meteringState = MeteringStateEnum.DischargeComplete;
                        List<WeighingRecordModel> inserModels = new List<WeighingRecordModel>();
                        foreach (FormulaDetailModel detailb in model2.listFormulaDetails)
                        {
                            // A zero or negative actual value produces no record; for example, a
                            // section with details of 12.5, 0 and 3.2 yields two records.
                            if (detailb.ActualValue > 0M)
                            {
                                // AreaNo is stored one higher than in the detail, so a detail in
                                // area 0 is recorded as area 1. Batch comes from the current order
                                // and StepNo from the section.
                                WeighingRecordModel item = new WeighingRecordModel {
                                    WorkOrderNo = detailb.WorkOrderNo,
                                    WeighingValue = detailb.ActualValue,
                                    AreaNo = detailb.AreaNo + 1,
                                    Batch = this.CurrentWorkOrder.CurrentBatch,
                                    BucketNo = detailb.BarrelNo,
                                    ChannelNo = detailb.ConduitNoSort,
                                    MaterialNo = detailb.MaterialNo,
                                    ScaleNo = ScaleType,
                                    StepNo = model2.Section,
                                    StartTime = detailb.StartTime,
                                    HighSpeedTime = detailb.HighSpeedTime,
                                    LowSpeedTime = detailb.LowSpeedTime
                                };
                                inserModels.Add(item);
                            }
                        }
                        // All records for the section go in one AddWeighingRecord call. When no
                        // value was positive, the empty list is passed as it is.
                        this.AddWeighingRecord(inserModels);
                    }
                }
                ArrayList list2 = new ArrayList();
                list2.Add("排料讯号执行完成");
                Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, ScaleType);
                this.ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Filters discharge-complete events by scale kind. For a scale whose ScaleType character
        /// is L, only the middle-bucket event (isMiddleBuctet true) completes a section; for any
        /// other character, only the normal discharge event does. Example with the setting "PPL": a
        /// normal discharge on scale "1" or "2" completes a section, while scale "3" waits for its
        /// middle bucket. A setting too short for the scale ignores both events.
        /// </summary>
        private void ScaleTypeJudge(bool isMiddleBuctet, string ScaleType)
        {
            try
            {
                switch (ScaleType)
                {
                    case "1":
                        // This check has no null test. A null setting makes Count throw, and the
                        // catch logs the exception.
                        if (SystemClass.SystemSetting.ScaleType.Count<char>() > 0)
                        {
                            if (SystemClass.SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    this.ScaleDischargeComplete(ScaleType);
                                }
                            }
                            else if (!isMiddleBuctet)
                            {
                                this.ScaleDischargeComplete(ScaleType);
                            }
                        }
                        break;
                    case "2":
                        if (SystemClass.SystemSetting.ScaleType.Count<char>() > 1)
                        {
                            if (SystemClass.SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    this.ScaleDischargeComplete(ScaleType);
                                }
                            }
                            else if (!isMiddleBuctet)
                            {
                                this.ScaleDischargeComplete(ScaleType);
                            }
                        }
                        break;
                    case "3":
                        if (SystemClass.SystemSetting.ScaleType.Count<char>() > 2)
                        {
                            if (SystemClass.SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                            {
                                if (isMiddleBuctet)
                                {
                                    this.ScaleDischargeComplete(ScaleType);
                                }
                            }
                            else if (!isMiddleBuctet)
                            {
                                this.ScaleDischargeComplete(ScaleType);
                            }
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Runs after one scale finishes its part of a section. It first lets that scale start
        /// metering its next section, then checks whether section AutoScaleStep is
        /// DischargeComplete on every AutoDischarge formula. If it is, the completion handshake
        /// starts for the line at the head of FeedingSelectQueue: OnDischargeCompleteRun for line
        /// A, OnRemoteDischargeCompleteRun for line B.
        /// </summary>
        private void ScaleDischargeCompleteJudge(string ScaleType)
        {
            try
            {
                // Runs before the section check, so a scale that is done can begin its next
                // section while other scales are still discharging the current one.
                this.ScaleDischargeCompleteNextMetering(ScaleType);
                bool flag = true;
                foreach (ScaleFormulaModel model in from ft in this.CurrentWorkOrder.listScaleFormulas
                                                    where ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                                                    select ft)
                {
                    // Formulas without a section numbered AutoScaleStep do not hold back the
                    // handshake. One unfinished matching section ends the loop early.
                    if ((from sms in model.listSectionFormulas
                         where (sms.Section == this.AutoScaleStep) && (sms.meteringState != MeteringStateEnum.DischargeComplete)
                         select sms).Count<SectionFormulaModel>() > 0)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    ArrayList list = new ArrayList();
                    list.Add("一段排料完成");
                    list.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                    // With FeedingSelectQueue empty, neither handshake starts, even if the section
                    // is complete.
                    if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[0]))
                    {
                        list = new ArrayList();
                        list.Add("启动A线排料完成交握讯号");
                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                        this.OnDischargeCompleteRun();
                    }
                    else if ((this.FeedingSelectQueue.Count > 0) && (this.FeedingSelectQueue[0].LineNo == this.strLineNo[1]))
                    {
                        list = new ArrayList();
                        list.Add("启动B线排料完成交握讯号");
                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                        this.OnRemoteDischargeCompleteRun();
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Writes metering flag "1" to the scale given by ScaleType when its formula still has any
        /// section in DownloadFormula state, so the scale begins its next section. The formula is
        /// chosen by FormulaType alone, and a missing formula or an unknown scale code writes
        /// nothing.
        /// </summary>
        private void ScaleDischargeCompleteNextMetering(string ScaleType)
        {
            try
            {
                ScaleFormulaModel model = (from i in this.CurrentWorkOrder.listScaleFormulas
                                           where i.FormulaType == ScaleType
                                           select i).FirstOrDefault<ScaleFormulaModel>();
                if (model != null)
                {
                    if ((from sms in model.listSectionFormulas
                         where sms.meteringState == MeteringStateEnum.DownloadFormula
                         select sms).Count<SectionFormulaModel>() > 0)
                    {
                        switch (ScaleType)
                        {
                            case "1":
                                this.HostScale.MeteringFlag("1");
                                break;
                            case "2":
                                this.DeputyScale.MeteringFlag("1");
                                break;
                            case "3":
                                this.LiquidScale.MeteringFlag("1");
                                break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Closes a batch once every section of every AutoDischarge formula is DischargeComplete.
        /// It saves a completion record with the summed actual weight and stores the finished batch
        /// number. When FinishBatch is not above CurrentBatch, it sets the order's state to 3 and
        /// removes the order from listWorkOrders. It then removes the line from CallSelectQueue,
        /// switches off its discharge output, disposes CurrentWorkOrder, clears FeedingSelectQueue
        /// and calls RunningJudge so the next queued line can start.
        /// </summary>
        protected void OnALLScaleDischargeComplete()
        {
            try
            {
                ArrayList list = new ArrayList();
                list.Add("所有磅秤排料完成");
                Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                decimal num = 0M;
                bool flag = true;
                // The sum is built in the same loop as the check. The loop ends at the first
                // formula with an unfinished section, and flag then stays false, so a partial sum
                // is never saved.
                foreach (ScaleFormulaModel model in from ft in this.CurrentWorkOrder.listScaleFormulas
                                                    where ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                                                    select ft)
                {
                    if ((from sms in model.listSectionFormulas
                         where sms.meteringState != MeteringStateEnum.DischargeComplete
                         select sms).Count<SectionFormulaModel>() > 0)
                    {
                        flag = false;
                        break;
                    }
                    foreach (SectionFormulaModel current in model.listSectionFormulas)
                    {
                        // Every section of every formula adds all its actual values; for example,
                        // sections totalling 40.0 on the host and 2.5 on the liquid scale give a
                        // BatchWeight of 42.5.
                        num += current.listFormulaDetails.Sum<FormulaDetailModel>(av => av.ActualValue);
                    }
                }
                if (flag)
                {
                    ArrayList list2 = new ArrayList();
                    list2.Add("一个批次完成");
                    Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog);
                    WorkOrderCompletionModel inserModel = new WorkOrderCompletionModel {
                        WorkOrderNo = this.CurrentWorkOrder.WorkOrderNo,
                        Batch = this.CurrentWorkOrder.CurrentBatch,
                        BatchWeight = num
                    };
                    this.AddWorkOrderCompletion(inserModel);

                    //更新完成批次
                    if (this.listWorkOrders.Count > 0)
                    {
                        // A failure to store the finished batch is logged as a known error and
                        // does not stop the rest of the batch from closing.
                        try
                        {
                            // The stored finished batch number is CurrentWorkOrder.CurrentBatch,
                            // the batch just completed.
                            bool flag2 = this.b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception e)
                        {
                            Log.GetIns().WriteErrorLog(e, Log.LogType.KnowErrorLog);
                        }
                    }
                    // FinishBatch is the batch count at which the order ends, and
                    // UpdateWorkOrderBatch can change it. For example, FinishBatch 5 with
                    // CurrentBatch 5 finishes the order here, while CurrentBatch 4 leaves it in
                    // the list for the line's next call.
                    if (this.CurrentWorkOrder.FinishBatch <= this.CurrentWorkOrder.CurrentBatch)
                    {
                        //更新工单状态
                        bool flag3 = this.b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel { OrderState = 3, WorkOrderNo = this.CurrentWorkOrder.WorkOrderNo });
                        // ExcuteWorkOrderChange is called after each order-state update in this
                        // class.
                        this.ExcuteWorkOrderChange();
                        list2 = new ArrayList();
                        list2.Add($"更新工单{this.CurrentWorkOrder.WorkOrderNo}状态为3");
                        Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog);
                        //完成的工单移出队列，该线再叫料时取下一张工单
                        this.listWorkOrders.RemoveAll(wo => wo.WorkOrderNo == this.CurrentWorkOrder.WorkOrderNo);
                    }
                    // Every entry for the line is removed, not only the head.
                    if (this.CallSelectQueue.Count > 0)
                    {
                        this.CallSelectQueue.RemoveAll(c => c.LineNo == this.CurrentWorkOrder.LineNo);
                    }
                    // CurrentWorkOrder.LineNo chooses which discharge output goes off. These
                    // reads, like the ones above, come before CurrentWorkOrder.Dispose below.
                    if (this.CurrentWorkOrder.LineNo == this.strLineNo[0])
                    {
                        this.OnADischargeOFF();
                    }
                    else if (this.CurrentWorkOrder.LineNo == this.strLineNo[1])
                    {
                        this.OnBDischargeOFF();
                    }
                    this.CurrentWorkOrder.Dispose();
                    // Clearing FeedingSelectQueue lets the next head line enter it on its
                    // discharge call, since OnCallA and OnCallB refuse a line that is already
                    // present.
                    this.FeedingSelectQueue.Clear();
                    SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                    // RunningJudge starts metering for the line now at the head of
                    // CallSelectQueue, or turns system-ready off when no order has batches left.
                    this.RunningJudge();
                }
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// After the base reset, disposes the real-time values of all three scales, then the
        /// production display and both current work orders, in that order. An exception stops the
        /// remaining disposals and is logged.
        /// </summary>
        protected override void OnSystemReset()
        {
            base.OnSystemReset();
            try
            {
                SystemClass.RealTimeValue.HostRealTimeValue.Dispose();
                SystemClass.RealTimeValue.DeputyRealTimeValue.Dispose();
                SystemClass.RealTimeValue.LiquidRealTimeValue.Dispose();
                SystemClass.RealTimeValue.currentProductionNotify.Dispose();
                this.CurrentRubberWorkOrder.Dispose();
                this.CurrentWorkOrder.Dispose();
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Writes metering flag "1" to each scale whose AutoDischarge formula still has a section
        /// in DownloadFormula state, which starts metering for a freshly loaded batch. It has no
        /// catch of its own, so an exception reaches its caller RunningJudge, whose outer handler
        /// logs it.
        /// </summary>
        protected void BatchStartMetering()
        {
            foreach (ScaleFormulaModel model in from ft in this.CurrentWorkOrder.listScaleFormulas
                                                where ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge
                                                select ft)
            {
                if ((model.listSectionFormulas != null) && ((from ms in model.listSectionFormulas
                                                             where ms.meteringState == MeteringStateEnum.DownloadFormula
                                                             select ms).Count<SectionFormulaModel>() > 0))
                {
                    string formulaType = model.FormulaType;
                    // FormulaType "1", "2" and "3" select the host, deputy and liquid scale, and
                    // the same code is passed to the log.
                    switch (formulaType)
                    {
                        case "1":
                            ArrayList list = new ArrayList();
                            list.Add("主磅计量旗标 1(通知PLC下载新的配方)");
                            list.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog, "1");
                            this.HostScale.MeteringFlag("1");
                            break;
                        case "2":
                            ArrayList list1 = new ArrayList();
                            list1.Add("副磅计量旗标 1(通知PLC下载新的配方)");
                            list1.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(list1, Log.LogType.VersionLog, "2");
                            this.DeputyScale.MeteringFlag("1");
                            break;
                        case "3":
                            ArrayList list2 = new ArrayList();
                            list2.Add("液磅计量旗标 1(通知PLC下载新的配方)");
                            list2.Add("开始写入计量旗标");
                            Log.GetIns().WriteReadmeLog(list2, Log.LogType.VersionLog, "3");
                            this.LiquidScale.MeteringFlag("1");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the base loader and logs any exception instead of passing it on to
        /// ISMoreLineCallSelect, which checks listWorkOrders again after this call.
        /// </summary>
        protected override void OnGetWorkOrder(string[] strLineNo)
        {
            try
            {
                base.OnGetWorkOrder(strLineNo);
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
            }
        }

        /// <summary>
        /// Changes the finish batch and completion state of a loaded order, but only when it is the
        /// current order. It returns false if no order in listWorkOrders has that number, if
        /// another order is current, or on any exception, which is not logged. On success it
        /// updates both the list entry and CurrentWorkOrder and shows the new batch in the
        /// production display, and also in the process display when that display shows the same
        /// order.
        /// </summary>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, bool isComplete)
        {
            try
            {
                WorkOrderModel model = this.listWorkOrders.Where<WorkOrderModel>(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault<WorkOrderModel>();
                if (model != null)
                {
                    if (this.CurrentWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        return false;
                    }
                    // Setting Batch to the current batch number makes OnALLScaleDischargeComplete
                    // finish the order when that batch ends.
                    model.FinishBatch = Batch;
                    model.isComplete = isComplete;
                    this.CurrentWorkOrder.isComplete = isComplete;
                    this.CurrentWorkOrder.FinishBatch = Batch;
                    SystemClass.RealTimeValue.currentProductionNotify.Batch = Batch;
                    if (SystemClass.RealTimeValue.processNotify.WorkOrderNo == strWorkOrderNO)
                    {
                        SystemClass.RealTimeValue.processNotify.Batch = Batch;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decides whether a line may be queued for a new batch. The line needs an order in
        /// listWorkOrders, loaded through OnGetWorkOrder if none is held, and the first such order
        /// must have CurrentBatch below FinishBatch; for example, 3 of 5 passes and 5 of 5 fails. A
        /// line that is also the current order's line is refused while either metering flag is on,
        /// and refused outright if its order had to be loaded now. Any exception returns false.
        /// </summary>
        private bool ISMoreLineCallSelect(string strLineNo)
        {
            try
            {
                bool flag = false;
                if (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).Count<WorkOrderModel>() > 0)
                {
                    // With no line on the current order, only the batch count decides.
                    if ((this.CurrentWorkOrder.LineNo != null) && !string.IsNullOrEmpty(this.CurrentWorkOrder.LineNo))
                    {
                        if (strLineNo != this.CurrentWorkOrder.LineNo)
                        {
                            if (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().CurrentBatch >= this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().FinishBatch)
                            {
                                flag = false;
                            }
                            else
                            {
                                flag = true;
                            }
                        }
                        else if (SystemClass.RealTimeValue.lightsNotify.AMetering || SystemClass.RealTimeValue.lightsNotify.BMetering)
                        {
                            // Metering on either line blocks a repeat call from the current
                            // order's own line.
                            flag = false;
                        }
                        else if (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().CurrentBatch >= this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().FinishBatch)
                        {
                            flag = false;
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        if (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().CurrentBatch >= this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().FinishBatch)
                        {
                            flag = false;
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                }
                else
                {
                    // Orders for this line are loaded on demand when none are held, and the same
                    // batch test then applies.
                    this.OnGetWorkOrder(new string[] { strLineNo });
                    if (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).Count<WorkOrderModel>() > 0)
                    {
                        if ((this.CurrentWorkOrder.LineNo != null) || (this.CurrentWorkOrder.LineNo != ""))
                        {
                            if (strLineNo != this.CurrentWorkOrder.LineNo)
                            {
                                if (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().CurrentBatch >= this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == strLineNo).FirstOrDefault<WorkOrderModel>().FinishBatch)
                                {
                                    flag = false;
                                }
                                else
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                return flag;
            }
            catch (Exception exception)
            {
                Log.GetIns().WriteErrorLog(exception, Log.LogType.SoftErrorLog);
                return false;
            }
        }

        /// <summary>
        /// Starts the next batch when it can. The line at the head of CallSelectQueue must have an
        /// order with CurrentBatch below FinishBatch, and neither line may be metering.
        /// UpdateCurrentBatchFormula then prepares that line's batch; on success the line's call
        /// output goes off, the order is marked state 2 on its start batch, and BatchStartMetering
        /// writes the metering flags. If the start conditions fail and no order has batches left,
        /// system-ready goes off.
        /// </summary>
        private void RunningJudge()
        {
            try
            {
                bool flag = false;
                if (this.CallSelectQueue.Count > 0)
                {
                    // One order for the head line with batches left is enough; for example,
                    // CurrentBatch 2 with FinishBatch 4 sets the flag.
                    foreach (WorkOrderModel model in this.listWorkOrders.Where<WorkOrderModel>(ln => ln.LineNo == this.CallSelectQueue[0].LineNo))
                    {
                        if (model.CurrentBatch < model.FinishBatch)
                        {
                            flag = true;
                        }
                    }
                }
                // Both metering flags must be off, so this method does not start a batch while
                // either line is metering.
                if ((flag && !SystemClass.RealTimeValue.lightsNotify.AMetering) && !SystemClass.RealTimeValue.lightsNotify.BMetering)
                {
                    if (this.CallSelectQueue.Count > 0)
                    {
                        if (this.listWorkOrders.Count > 0)
                        {
                            // BatchStartMetering runs only when this returns true, so a failed
                            // formula update leaves the line queued with its call output on.
                            bool flag2 = this.UpdateCurrentBatchFormula(this.CallSelectQueue[0].LineNo);
                            if (flag2)
                            {
                                try
                                {
                                    if (this.strLineNo.Length > 1)
                                    {
                                        // The call output follows the head line: A uses
                                        // OnACallOFF, and any other head line uses OnBCallOFF.
                                        if (this.CallSelectQueue[0].LineNo == this.strLineNo[0])
                                        {
                                            this.OnACallOFF();
                                        }
                                        else
                                        {
                                            this.OnBCallOFF();
                                        }
                                    }
                                    // Equal start and current batch numbers mark the start batch,
                                    // so the state 2 update is made only on that batch.
                                    if (this.CurrentWorkOrder.StartBatch == this.CurrentWorkOrder.CurrentBatch)
                                    {
                                        bool flag3 = this.b_WorkOrder.UpdateWorkOrderState(new AutoScale.Model.WorkOrderModel { OrderState = 2, WorkOrderNo = this.CurrentWorkOrder.WorkOrderNo });
                                        this.ExcuteWorkOrderChange();
                                        ArrayList list = new ArrayList();
                                        list.Add($"更新工单{this.CurrentWorkOrder.WorkOrderNo}状态为2");
                                        Log.GetIns().WriteReadmeLog(list, Log.LogType.VersionLog);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // Errors in the output and state updates are logged as known
                                    // errors, and metering still starts.
                                    Log.GetIns().WriteErrorLog(exception, Log.LogType.KnowErrorLog);
                                }
                                this.BatchStartMetering();
                            }
                        }
                    }
                }
                else if ((this.listWorkOrders.Count<WorkOrderModel>() < 1) || (this.listWorkOrders.Where<WorkOrderModel>(ln => ln.FinishBatch > ln.CurrentBatch).Count<WorkOrderModel>() < 1))
                {
                    // Reached when the head line cannot start now. System-ready goes off only if
                    // listWorkOrders is empty or no order has FinishBatch above CurrentBatch, for
                    // example a single order at batch 5 of 5.
                    this.OnSystemReadyOFF();
                }
            }
            catch (Exception exception2)
            {
                Log.GetIns().WriteErrorLog(exception2, Log.LogType.SoftErrorLog);
            }
        }
    }
}
