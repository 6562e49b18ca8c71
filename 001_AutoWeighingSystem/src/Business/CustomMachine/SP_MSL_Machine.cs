/*
 * Drives the discharge sequence of a multi-section weighing line. It does this by overriding the
 * discharge callbacks of SP_ML_Machine. Each scale code "1", "2" or "3" maps to index 0, 1 or 2 of
 * SystemSetting.ScaleType and to HostScale, DeputyScale or LiquidScale. Where that entry is "L", a
 * section moves through the intermediate-bucket states MiddleDischarge, MiddleChecking and
 * MiddleDischargeComplete; otherwise it moves from Discharge to DischargeComplete. DischargeJudge
 * picks the lowest unfinished section and MainSacleDischarge starts its scales after each
 * section's delay. The completion callbacks then advance the section states held in
 * CurrentWorkOrder and save weighing records, and once every auto-discharge scale is finished they
 * close the batch and load the next formula.
 */
using AutoScale.BLL.AWS;
using AutoScale.Model;
using AutoScale.Model.AWS;
using AutoWeighingSystem.Business.CustomModel;
using AutoWeighingSystem.Business.Common.SystemClass;
using Common;
using LEDDeviceService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using LogType = Common.Log.LogType;
using WorkOrderModel = AutoScale.Model.WorkOrderModel;

namespace AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// Keeps the inherited machine behaviour and replaces only the steps that decide when a scale
    /// may discharge and what happens after it has done so.
    /// </summary>
    public class SP_MSL_Machine : SP_ML_Machine
    {
       static SP_MSL_Machine()
       {
           // WPF finds a control's template through its default style key, so instances of this
           // class are styled by the style keyed on CustomTemplate.
           DefaultStyleKeyProperty.OverrideMetadata(typeof(SP_MSL_Machine), new FrameworkPropertyMetadata(typeof(CustomTemplate)));
       }


        /// <summary>
        /// Runs when a scale reports metering finished. For an "L" scale it releases the discharge
        /// only if the intermediate bucket is empty; other scales go to the inherited judge.
        /// </summary>
        protected override void OnScaleMeteringComplete(string ScaleType)
        {
            try
            {
                // The index into SystemSetting.ScaleType. A code other than "1" to "3" leaves it
                // at 0, so for example "4" is judged by the first scale's entry.
                int number = 0;
                switch (ScaleType)
                {
                    case "1":
                        number = 0;
                        break;
                    case "2":
                        number = 1;
                        break;
                    case "3":
                        number = 2;
                        break;
                }

                // Guards the indexer. With only two entries configured, code "3" (index 2) does
                // nothing at all here: no flag is written and no fallback judge runs.
                if (SystemSetting.ScaleType.Count() > number)
                {
                    // The entry is upper-cased before the comparison, so a lower-case "l" is
                    // treated the same as "L".
                    if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                    {
                        // Only the first formula whose FormulaType equals the code is used. If
                        // there is none, nothing is signalled for this scale.
                        ScaleFormulaModel sf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                        if (sf != null)
                        {
                            // A section still in MiddleDischarge means the bucket has not emptied
                            // yet, so the scale only waits here. OnScaleMiddleDischargeComplete
                            // calls this method again once it marks that section complete and
                            // finds a section of this scale in Discharge.
                            SectionFormulaModel middleChecking = sf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge).FirstOrDefault();
                            if (middleChecking != null)
                            {
                                // 中间桶有料
                                arrLogLines = new ArrayList();
                                arrLogLines.Add(ScaleType + "中间桶有料,磅秤等待下料");
                                Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                            }
                            else
                            {
                                // The bucket is free, so "0" is passed to DischargeFlag on the
                                // scale object matching the code. An unknown code falls through
                                // without any call.
                                switch (ScaleType)
                                {
                                    case "1":
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("多段主磅开始通知PLC排料旗标");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                                        // 给主磅相关通知PLC可以排料
                                        HostScale.DischargeFlag("0");
                                        break;
                                    case "2":
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("多段副磅开始通知PLC排料旗标");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                                        // 给副磅相关通知PLC可以排料
                                        DeputyScale.DischargeFlag("0");
                                        break;
                                    case "3":
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("多段液磅开始通知PLC排料旗标");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                                        // 给液磅相关通知PLC可以排料
                                        LiquidScale.DischargeFlag("0");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // 当前工艺没有该磅秤的送料信息
                        }
                    }
                    else
                    {
                        // Scales without the "L" entry leave the discharge decision to the
                        // inherited MeteringCompleteDischargeJudge.
                        MeteringCompleteDischargeJudge();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, including one thrown when the found
                // formula has a null section list, so the caller never sees a failure.
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }

        /// <summary>
        /// For every auto-discharge formula that has a section numbered Step, this schedules that
        /// formula's scale to start after the section's Interval. The ADischarge notification is
        /// then switched on.
        /// </summary>
        protected override void MainSacleDischarge(int Step)
        {
            try
            {
                // 获取当前工艺中所有类型为自动排料的磅秤
                foreach (ScaleFormulaModel ft in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    // A formula without a section list is skipped. Only the first section carrying
                    // the Step number is used for each formula.
                    if (ft.listSectionFormulas != null)
                    {
                        SectionFormulaModel itemSf = ft.listSectionFormulas.Where(sec => sec.Section == Step).FirstOrDefault();
                        if (itemSf != null)
                        {
                            // 获取当前磅秤的排料方式 1、主磅 2、副磅 3、液磅
                            switch (ft.FormulaType)
                            {
                                case "1":
                                    // Each scale gets its own BackgroundWorker, so the sleep below
                                    // runs on a worker thread and neither blocks this loop nor
                                    // delays the other scales. Two scales with the same step
                                    // therefore count down in parallel.
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            // Interval is taken as seconds. An Interval of 3
                                            // sleeps 3000 ms before the scale is started.
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLogLines = new ArrayList();
                                            // Index 0 belongs to code "1". An "L" scale starts its
                                            // intermediate-bucket discharge through
                                            // MiddleDischargeStartRun. Any other scale gets the
                                            // discharge flag only while HostRealTimeValue reports
                                            // no middle discharge under way.
                                            if (SystemSetting.ScaleType.Count()>0)
                                            {
                                                if (SystemSetting.ScaleType[0].ToString().ToUpper() == "L")
                                                {
                                                    arrLogLines.Add("单段排料，液体中间桶启动");
                                                    HostScale.MiddleDischargeStartRun();
                                                }
                                                else
                                                {
                                                    if (!RealTimeValue.HostRealTimeValue.isMiddleDischarge)
                                                    {
                                                        arrLogLines.Add("主磅排料启动,开始写入排料旗标");
                                                        HostScale.DischargeFlag("0");
                                                    }
                                                }
                                              
                                            }
                                        // The log write happens even when nothing was started, for
                                        // example when no ScaleType entry exists or
                                        // isMiddleDischarge is set. In that case the log list is
                                        // empty.
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, "1");
                                        args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "2":
                                    // Same sequence as the code "1" branch, but for DeputyScale,
                                    // the ScaleType entry at index 1 and DeputyRealTimeValue.
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000); ;
                                            arrLogLines = new ArrayList();
                                            if (SystemSetting.ScaleType.Count()>1)
                                            {
                                                if (SystemSetting.ScaleType[1].ToString().ToUpper() == "L")
                                                {
                                                    arrLogLines.Add("单段排料，液体中间桶启动");
                                                    DeputyScale.MiddleDischargeStartRun();
                                                }
                                                else
                                                {
                                                    if (!RealTimeValue.DeputyRealTimeValue.isMiddleDischarge)
                                                    {
                                                        arrLogLines.Add("副磅排料启动,开始写入排料旗标");
                                                        DeputyScale.DischargeFlag("0");
                                                    }
                                                }
                                            }
                                            Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, "2");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                                case "3":
                                    // Same sequence again for LiquidScale, using the ScaleType
                                    // entry at index 2 and LiquidRealTimeValue.
                                    using (BackgroundWorker b = new BackgroundWorker())
                                    {
                                        b.DoWork += (send, args) =>
                                        {
                                            Thread.Sleep(itemSf.Interval * 1000);
                                            arrLogLines = new ArrayList();
                                            if (SystemSetting.ScaleType.Count()>2)
                                            {
                                                if (SystemSetting.ScaleType[2].ToString().ToUpper() == "L")
                                                {
                                                    arrLogLines.Add("单段排料，液体中间桶启动");
                                                    LiquidScale.MiddleDischargeStartRun();
                                                }
                                                else
                                                {
                                                    if (!RealTimeValue.LiquidRealTimeValue.isMiddleDischarge)
                                                    {
                                                        arrLogLines.Add("液磅排料启动,开始写入排料旗标");
                                                        LiquidScale.DischargeFlag("0");
                                                    }
                                                }
                                            }                                           
                                            Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, "3");
                                            args.Result = 0;
                                        };
                                        b.RunWorkerCompleted += (send, args) =>
                                        {
                                            b.Dispose();
                                        };
                                        b.RunWorkerAsync();
                                    }
                                    break;
                            }
                        }
                    }
                }
                // The notification is switched on only if it is not already on, so repeated calls
                // do not toggle it. OnALLScaleDischargeComplete switches it off again.
                if (!RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeON();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }

        /// <summary>
        /// Sets Step to the lowest section number that is unfinished on any auto-discharge scale.
        /// It returns true only if every scale having that section holds it in its ready state:
        /// MiddleDischarge for "L" scales, Discharge otherwise.
        /// </summary>
        protected override bool DischargeJudge(out int Step)
        {
            // Starts as true, and the second pass below can only clear it. So with no blocking
            // scale the answer is true unless mSection ends up as 0.
            bool result = true;
            int mSection = 0;
            try
            {
                // Stays true until the first unfinished section is found. Later scales can then
                // only lower mSection, and the flag doubles as the "something was found" test
                // further down.
                bool stepISFirst = true;
                foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    int number = 0;
                    switch (item.FormulaType)
                    {
                        case "1":
                            number = 0;
                            break;
                        case "2":
                            number = 1;
                            break;
                        case "3":
                            number = 2;
                            break;
                    }
                    if (SystemSetting.ScaleType.Count() > number)
                    {
                        if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                        {
                            if (item.listSectionFormulas != null)
                            {
                                if (stepISFirst)
                                {
                                    // For an "L" scale, "finished" means MiddleDischargeComplete.
                                    // A section that is merely Discharge-complete on the scale
                                    // side still counts as open, because its bucket has not
                                    // emptied yet.
                                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                                    {
                                        mSection = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Min(s => s.Section);
                                        stepISFirst = false;
                                    }
                                }
                                else
                                {
                                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                                    {
                                        int step = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Min(s => s.Section);
                                        // Worked example: an "L" scale with sections 1 and 2
                                        // MiddleDischargeComplete and section 3 open gives 3. A
                                        // second scale whose section 2 is not DischargeComplete
                                        // then lowers mSection to 2.
                                        if (step < mSection)
                                        {
                                            mSection = step;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (item.listSectionFormulas != null)
                            {
                                if (stepISFirst)
                                {
                                    // Other scales count a section as finished only at
                                    // DischargeComplete. A formula with a null section list is
                                    // skipped in both passes.
                                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                                    {
                                        mSection = item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                        stepISFirst = false;
                                    }
                                }
                                else
                                {
                                    if (item.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                                    {
                                        int step = item.listSectionFormulas.Where(sms => sms.meteringState !=  MeteringStateEnum.DischargeComplete).Min(s => s.Section);
                                        if (step < mSection)
                                        {
                                            mSection = step;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // The second pass runs only if an open section was found. A scale with no section
                // numbered mSection does not block the result.
                if (!stepISFirst)
                {
                    // 如果找到最低段则进行判定，判断当前最低段是否有主副磅且是否可以排放		
                    foreach (ScaleFormulaModel item in CurrentWorkOrder.listScaleFormulas.Where(fts => fts.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                    {
                        int number = 0;
                        switch (item.FormulaType)
                        {
                            case "1":
                                number = 0;
                                break;
                            case "2":
                                number = 1;
                                break;
                            case "3":
                                number = 2;
                                break;
                        }
                        if (SystemSetting.ScaleType.Count() > number)
                        {
                            if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                            {
                                if (item.listSectionFormulas != null)
                                {
                                    SectionFormulaModel itemSf = item.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                                    if (itemSf != null)
                                    {
                                        // Example: with mSection 2, an "L" scale whose section 2
                                        // is still MiddleChecking makes the result false, so
                                        // nothing is discharged until that bucket is ready.
                                        if (itemSf.meteringState != MeteringStateEnum.MiddleDischarge)
                                        {
                                            result = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (item.listSectionFormulas != null)
                                {
                                    SectionFormulaModel itemSf = item.listSectionFormulas.Where(sms => sms.Section == mSection).FirstOrDefault();
                                    if (itemSf != null)
                                    {
                                        // Non-"L" scales must hold the section in Discharge. Any
                                        // other state, including DischargeComplete, makes the
                                        // result false.
                                        if (itemSf.meteringState != MeteringStateEnum.Discharge)
                                        {
                                            result = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // mSection stays 0 when every section is finished or no formula applies, so the
                // result is false with Step 0. A section actually numbered 0 is rejected the same
                // way.
                if (mSection == 0)
                {
                    result = false;
                }


                Step = mSection;
                return result;
            }
            catch (Exception ex)
            {
                // On an exception the result is false, and Step carries whatever lowest section
                // had been found before the failure.
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
                Step = mSection;
                return false;
            }
        }

        /// <summary>
        /// Runs when a scale has finished dumping. It advances that scale's section, saves weighing
        /// records, then either checks the "L" bucket or judges step completion, and always
        /// continues with the next metering.
        /// </summary>
        protected override void OnScaleDischargeComplete(string ScaleType)
        {
            try
            {
                // The inner catch takes every exception from the body. The outer catch is reached
                // only if that error logging itself throws.
                try
                {
                    int number = 0;
                    switch (ScaleType)
                    {
                        case "1":
                            number = 0;
                            break;
                        case "2":
                            number = 1;
                            break;
                        case "3":
                            number = 2;
                            break;
                    }
                    ScaleFormulaModel sf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                    if (sf != null)
                    {
                        // Takes the first section of this scale in Discharge. If there is none,
                        // for example on a repeated signal, no state changes and no records are
                        // saved, but the follow-up steps below still run.
                        SectionFormulaModel itemSf = sf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                        if (itemSf != null)
                        {
                            // 对比磅秤排料完成后，将相应的中间桶改变状态
                            arrLogLines = new ArrayList();
                            arrLogLines.Add("单段排料完成");
                            Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                            // An "L" section moves to MiddleChecking rather than complete, so
                            // DischargeJudge and ScaleDischargeCompleteJudge still treat it as
                            // open until OnScaleMiddleDischargeComplete marks it. If there is no
                            // ScaleType entry at that index, the section stays in Discharge while
                            // its records are still saved.
                            if (SystemSetting.ScaleType.Count() > number)
                            {
                                if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                                {
                                    itemSf.meteringState = MeteringStateEnum.MiddleChecking;
                                }
                                else
                                {
                                    itemSf.meteringState = MeteringStateEnum.DischargeComplete;
                                }
                            }

                            List<WeighingRecordModel> listWeighingRecordTem = new List<WeighingRecordModel>();
                            // Only details with an ActualValue above zero produce a record. A
                            // negative value is skipped just like zero.
                            foreach (FormulaDetailModel fd in itemSf.listFormulaDetails)
                            {
                                // 数值为0的非瞬时料不需要记录产量
                                if (fd.ActualValue > 0)
                                {
                                    // AreaNo is stored one higher than the detail's value, so area
                                    // 0 becomes 1. StepNo is the section number and Batch is the
                                    // work order's current batch at this moment.
                                    WeighingRecordModel item = new WeighingRecordModel()
                                    {
                                        WorkOrderNo = fd.WorkOrderNo,
                                        WeighingValue = fd.ActualValue,
                                        AreaNo = fd.AreaNo + 1,
                                        Batch = CurrentWorkOrder.CurrentBatch,
                                        BucketNo = fd.BarrelNo,
                                        ChannelNo = fd.ConduitNoSort,
                                        MaterialNo = fd.MaterialNo,
                                        ScaleNo = ScaleType,
                                        StepNo = itemSf.Section,
                                        StartTime = fd.StartTime,
                                        HighSpeedTime = fd.HighSpeedTime,
                                        LowSpeedTime = fd.LowSpeedTime
                                    };
                                    // 将相应的秤体存储相关的产量记录
                                    listWeighingRecordTem.Add(item);
                                }
                            }
                            // Called even when the list is empty, for example when every detail of
                            // the section weighed zero.
                            AddWeighingRecord(listWeighingRecordTem);

                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("排料讯号执行完成");
                    Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                    // 通知控制器排料完成
                    if (SystemSetting.ScaleType.Count() > number)
                    {
                        if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                        {
                            try
                            {
                                switch (ScaleType)
                                {
                                    case "1":
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("主磅开始校磅，获取中间桶以及中间桶允差值");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                                        HostScale.CheckWeighing();
                                        break;
                                    case "2":
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("副磅开始校磅，获取中间桶以及中间桶允差值");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                                        DeputyScale.CheckWeighing();
                                        break;
                                    case "3":
                                        arrLogLines = new ArrayList();
                                        arrLogLines.Add("液磅开始校磅，获取中间桶以及中间桶允差值");
                                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                                        LiquidScale.CheckWeighing();
                                        break;
                                }
                            }
                            catch (Exception sex)
                            {
                                Log.GetIns().WriteErrorLog(sex, LogType.WCFLog);
                            }
                        }
                        else
                        {
                            ScaleDischargeCompleteJudge(ScaleType);
                        }
                    }
                    // Runs for every code and whether or not a section was found, after the state
                    // change and the records. An exception earlier in the body skips it.
                    ScaleDischargeCompleteNextMetering(ScaleType);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }

        /// <summary>
        /// ScaleType is not used here. After the bucket check finishes, the inherited
        /// MeteringCompleteDischargeJudge makes the next discharge decision.
        /// </summary>
        protected override void OnScaleMiddleCheckComplete(string ScaleType)
        {
            try
            {
                MeteringCompleteDischargeJudge();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }
        /// <summary>
        /// 液磅中间桶排料完成标志
        /// </summary>
        /// <param name="ScaleType"></param>
        protected override void OnScaleMiddleDischargeComplete(string ScaleType)
        {
            try
            {
                // Marks the first section of this scale that is in MiddleDischarge or
                // MoreSectionDischargeWait as MiddleDischargeComplete. If neither state is
                // present, nothing changes.
                ScaleFormulaModel sf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (sf != null)
                {
                    SectionFormulaModel itemSf = sf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.MiddleDischarge || sms.meteringState == MeteringStateEnum.MoreSectionDischargeWait).FirstOrDefault();
                    if (itemSf != null)
                    {
                        // 标记为排料完成
                        itemSf.meteringState = MeteringStateEnum.MiddleDischargeComplete;
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("液磅中间桶排料完成");
                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                    }
                }
                // The formula is looked up again to check whether the scale is already holding the
                // next load in Discharge. If it is, OnScaleMeteringComplete is re-entered, and
                // with no other section left in MiddleDischarge it writes the discharge flag.
                ScaleFormulaModel ssf = CurrentWorkOrder.listScaleFormulas.Where(ft => ft.FormulaType == ScaleType).FirstOrDefault();
                if (ssf != null)
                {
                    SectionFormulaModel itemSfs = ssf.listSectionFormulas.Where(sms => sms.meteringState == MeteringStateEnum.Discharge).FirstOrDefault();
                    if (itemSfs != null)
                    {
                        // 寻着磅秤状态为可排料的开始循环
                        arrLogLines = new ArrayList();
                        arrLogLines.Add("中间桶排料完成,磅秤有料等待下料，启动磅秤向中间桶排料");
                        Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog, ScaleType);
                        OnScaleMeteringComplete(ScaleType);
                    }
                }
                // 判断排料统计数值
                ScaleDischargeCompleteJudge(ScaleType);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }

        /// <summary>
        /// Checks only section AutoScaleStep. When every auto-discharge scale has that section
        /// finished, or lacks it, the step-complete handshake starts through
        /// OnDischargeCompleteRun.
        /// </summary>
        protected override void ScaleDischargeCompleteJudge(string ScaleType)
        {
            try
            {
                bool checkOver = true;
                foreach (ScaleFormulaModel ft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    int number = 0;
                    switch (ft.FormulaType)
                    {
                        case "1":
                            number = 0;
                            break;
                        case "2":
                            number = 1;
                            break;
                        case "3":
                            number = 2;
                            break;
                    }
                    if (SystemSetting.ScaleType.Count() > number)
                    {
                        if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                        {
                            // Example: with AutoScaleStep 2, an "L" scale whose section 2 is still
                            // MiddleChecking stops the loop and no handshake is sent. A scale with
                            // a null section list throws here, and the exception is logged.
                            if (ft.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                checkOver = false;
                                break;
                            }
                        }
                        else
                        {
                            // Non-"L" scales need DischargeComplete on that step. The first scale
                            // that still has it open ends the loop.
                            if (ft.listSectionFormulas.Where(sms => sms.Section == AutoScaleStep && sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                checkOver = false;
                                break;
                            }
                        }
                    }
                }

                // Reaching this point with checkOver still true means no scale had the step open.
                // This includes the case where no formula is auto-discharge at all.
                if (checkOver)
                {
                    arrLogLines = new ArrayList();
                    arrLogLines.Add("一段排料完成");
                    arrLogLines.Add("执行排料完成交握讯号");
                    Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog);
                    OnDischargeCompleteRun();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }

        /// <summary>
        /// 排料完成交握讯号完成回调
        /// </summary>
        protected override void OnDischargeComplete()
        {
            try
            {
                arrLogLines = new ArrayList();
                arrLogLines.Add("本地排料完成交握讯号完成，执行下一个工艺");
                Log.GetIns().WriteReadmeLog(arrLogLines, LogType.ElectricControlLog);
                 // Hands straight on to the batch-level check. That check re-examines every
                 // section, not only the current step, so an intermediate step's handshake does
                 // not close the batch.
                 OnALLScaleDischargeComplete();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }
        /// <summary>
        /// 该盘所有类型为自动排料的磅秤排料完成，
        /// 1、先增加班次批数（更新当前目标工单的完成批次，listWorkOrders[0]用的是引用赋值，正好起到了刷新实时工单界面的目的）
        /// 2、需判断当前是否此工单是否满足结束，满足则工单结束流程
        /// 3、判断是否需要取下一批次配方，并自动执行
        /// </summary>
        protected override void OnALLScaleDischargeComplete()
        {
            try
            {
                decimal BatchWeight = 0;
                bool result = true;
                // result stays true only if every section of every auto-discharge scale is
                // finished. BatchWeight accumulates the ActualValue of all details, but the break
                // leaves it partial, and it is used only when result is true.
                foreach (ScaleFormulaModel ft in CurrentWorkOrder.listScaleFormulas.Where(ft => ft.ScaleFormulaType == ScaleFormulaTypeEnum.AutoDischarge))
                {
                    int number = 0;
                    switch (ft.FormulaType)
                    {
                        case "1":
                            number = 0;
                            break;
                        case "2":
                            number = 1;
                            break;
                        case "3":
                            number = 2;
                            break;
                    }
                    if (SystemSetting.ScaleType.Count() > number)
                    {
                        if (SystemSetting.ScaleType[number].ToString().ToUpper() == "L")
                        {
                            // 磅秤状态有没有完成
                            if (ft.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.MiddleDischargeComplete).Count() > 0)
                            {
                                result = false;
                                break;
                            }
                            // 计算当前批次总的产量，用于存储产盘记录
                            foreach (SectionFormulaModel sm in ft.listSectionFormulas)
                            {
                                // Sums every detail of every section. Details of 10.5 and 4.5 in
                                // one section and 20 in another add 35 to the batch weight.
                                BatchWeight += sm.listFormulaDetails.Sum(av => av.ActualValue);
                            }
                        }
                        else
                        {
                            if (ft.listSectionFormulas.Where(sms => sms.meteringState != MeteringStateEnum.DischargeComplete).Count() > 0)
                            {
                                result = false;
                                break;
                            }
                            // 计算当前批次总的产量，用于存储产盘记录
                            foreach (SectionFormulaModel sm in ft.listSectionFormulas)
                            {
                                BatchWeight += sm.listFormulaDetails.Sum(av => av.ActualValue);
                            }
                        }
                    }

                }
                // Only a fully finished batch writes a completion record and advances the work
                // order. Otherwise the process state is still updated below.
                if (result)
                {
                    // 插入批次记录
                    WorkOrderCompletionModel item = new WorkOrderCompletionModel()
                    {
                        WorkOrderNo = CurrentWorkOrder.WorkOrderNo,
                        Batch = CurrentWorkOrder.CurrentBatch,
                        BatchWeight = BatchWeight
                    };
                    // The batch record is saved before the work order's finished batch is updated,
                    // so it is written even if that update fails.
                    AddWorkOrderCompletion(item);
                    // 将当前批次的目标工单完成批次更新
                    if (listWorkOrders.Count > 0)
                    {
                        // A database failure here is logged to the DB log only. The in-memory
                        // listWorkOrders[0].CurrentBatch below is still updated and the flow
                        // carries on.
                        try
                        {
                            bool fb = b_WorkOrder.UpdateWorkOrderFinishBatch(new WorkOrderModel() { FinishBatchNum = CurrentWorkOrder.CurrentBatch, WorkOrderNo = CurrentWorkOrder.WorkOrderNo });
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, LogType.DBLog);
                        }
                        listWorkOrders[0].CurrentBatch = CurrentWorkOrder.CurrentBatch;
                    }
                    // 生产记录完成后更新线体目前状态，更新下一个工艺
                    OnUpdateProcessStateAndNextProcess();
                    // A new batch starts only while FinishBatch exceeds CurrentBatch. With
                    // FinishBatch 5, batch 4 loads the next formula, but batch 5 stops here.
                    if (CurrentWorkOrder.FinishBatch > CurrentWorkOrder.CurrentBatch)
                    {
                        // 判断目标工单是否满足完成条件，如果满足则不找配方，直接结束
                        if (listWorkOrders.Count > 0)
                        {
                            // 读取最新批次下的配方
                            bool resFus = UpdateCurrentBatchFormula(listWorkOrders[0].LineNo);
                            // When loading the next batch's formula for the first work order's
                            // line fails, metering does not restart and nothing is logged here.
                            if (resFus)
                            {
                                // 如果取料成功则直接进入排料判定
                                BatchStartMetering();
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                            // 目标工单已经为空
                        }
                    }
                }
                else
                {
                    // 生产记录完成后更新线体目前状态，更新下一个工艺
                    OnUpdateProcessStateAndNextProcess();
                }
                // The discharge lamps are switched off whether or not the batch was complete, and
                // each only if it is currently on.
                if (RealTimeValue.lightsNotify.ADischarge)
                {
                    OnADischargeOFF();
                }

                if (RealTimeValue.lightsNotify.ADischargeReady)
                {
                    OnADischargeReadyOFF();
                }

                // 清空所有记录排料排料进度顺序
                FeedingSelectQueue.Clear();
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed. If it is thrown before the lamp and queue
                // steps, those steps do not run and FeedingSelectQueue keeps its entries.
                Log.GetIns().WriteErrorLog(ex, LogType.WCFLog);
            }
        }
    }
}
