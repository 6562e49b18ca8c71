/*
 * Appends timestamped text entries to daily files under LogPath, in one folder per log-type name,
 * with an optional suffix on the file name. Each public overload reduces its input to a folder
 * name, an optional sub-name and a list of lines, and hands them to the private Write. Write
 * formats the entry and appends it while holding a single static lock. Debug entries are written
 * only while IsDebug is set. Any exception inside Write is swallowed, so a failed write is simply
 * lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// 日志：按日志类型分文件夹写文本文件 Log\类型\yyyy-MM-dd[_子名].txt
    /// </summary>
    public class Log
    {
        /// <summary>
        /// WriteDebugLog uses the level's name as the file suffix, so Instruction entries go to
        /// Debug\yyyy-MM-dd_Instruction.txt.
        /// </summary>
        public enum Debug_Level
        {
            Instruction
        }

        /// <summary>
        /// Each member's name becomes a folder name under LogPath, Chinese names included. The int
        /// overloads cast a number to this enum, and a member's number is its position in this
        /// list, so inserting or reordering members changes which folder an existing number writes
        /// to. A number with no member turns into its own digits through ToString, and those digits
        /// become the folder name.
        /// </summary>
        public enum LogType
        {
            ACCEPT_INFORMATION,
            AWS,
            AWSAutoRun,
            Alarm,
            All,
            Anomaly,
            AnomalyLog,
            AppLog,
            Application,
            ApplicationLog,
            AutoScale,
            AutoWeigh,
            AutoWeighing,
            AutoWeighingReadme,
            AutomaticScale,
            A备妥中,
            A备妥完成,
            B,
            BLL,
            BRACKETNUMBERCHANGE,
            BUSINESS,
            BasicRunningLog,
            BatchControl,
            Business,
            BusinessLog,
            CONNECTION,
            Cache,
            CallResult,
            ChannelDeviceLog,
            Communication,
            Config,
            ConfigLog,
            Custom,
            CustomLog,
            CustomMachLog,
            Customer,
            D,
            DAL,
            DATA,
            DATABASE,
            DATABASEERROR,
            DB,
            DBLog,
            DEBUG,
            DEVICEINDEX,
            DOWRITE,
            DataBase,
            DataBaseLog,
            DbException,
            Debug,
            DebugLog,
            Default,
            Develop,
            Device,
            Device_Run,
            DischargeMachine,
            DischargeStateNotsync,
            DiskLogGroup,
            E27,
            E3,
            ERROR,
            ElectricControlLog,
            Error,
            ErrorLog,
            ErrorTxt,
            EventLog,
            Ex,
            Exception,
            ExceptionLog,
            Execute,
            FORMULA,
            FORMULAOPERATION,
            Fatal,
            Field,
            FileOnly,
            FlowLog,
            FormulaAdvice,
            FpRobotActionLog,
            Function,
            G1,
            GUI,
            H,
            HandshakeLog,
            Hardware,
            HardwareRead,
            Host,
            INFO,
            IO设备异常,
            Info,
            InitialConfiguration,
            KnowErrorLog,
            LADC,
            LightsChange_AMeter,
            LineSchedule,
            LogTypeError,
            LogTypeSYS,
            MACHINE,
            MAIN,
            MASTER_Process,
            MES,
            MESInterface,
            MES讯号记录,
            Machine,
            MainFrom,
            MainWorkLog,
            Message,
            Metering,
            MeteringMachine,
            Mixer,
            MyProgram,
            NESSAGE,
            NORMAL,
            Normal,
            OPCLog,
            OPCTemplateEvents,
            OPCWeightingRunning,
            OpcClient,
            OperationException,
            OperationLog,
            OperationProcess,
            Ordinary,
            PARASET,
            PLC,
            PLCExceptionLog,
            PLCMIXER,
            PLC内部信号,
            PL_Exception,
            PORTS,
            PROCESS,
            PackingScaleMonitor,
            PackingScaleRealTime,
            PartException,
            Process,
            ProcessComplete,
            ProcessLog,
            Processing,
            Produce,
            ProductionDetail,
            ProductionTecordLog,
            Project,
            PublicUse,
            Quartz,
            READMETXT,
            REALTIMEDATA,
            RECEIVE_TO,
            ROGER,
            RUN,
            ReadmeLog,
            Readme_info,
            ReadyState,
            Record,
            Run,
            RunOPC,
            RunTime,
            RunTimeLog,
            Running,
            SERIAL,
            SIEMENS,
            SIGNAL,
            STACK,
            STATE,
            SYSTEM,
            SYSTEMERROR,
            Safe,
            Scale,
            ScaleLog,
            ScaleMeasurementDischargeFlag,
            ScaleReadWrite,
            SoftErrorLog,
            Sql,
            StationException,
            StationLog,
            StockDetailLog,
            StopSystem,
            SysOperation,
            System,
            SystemCall,
            SystemError,
            SystemLanguage,
            SystemLog,
            SystemManage,
            System_Log,
            TCP,
            TIP,
            TXT,
            TagFile,
            UI,
            USER,
            VersionLog,
            WARING,
            WCFLog,
            WEB,
            WEIGHING,
            Warn,
            Warning_ReReadCause,
            Warning_Restart,
            WebApi,
            Weighing,
            WeighingException,
            WinDisplayErrorLog,
            WinFormShow,
            WinTopError,
            WriteState,
            acceptance,
            configparam,
            control,
            error,
            init,
            log,
            normal,
            programme,
            system,
            人工操作,
            使用说明,
            信息提示记录,
            共通,
            备注,
            实际数据,
            密炼机生产日志,
            寻求复归交握启动,
            寻求复归交握完成,
            寻求计量开始交握启动,
            寻求计量开始交握完成,
            工作日志,
            工单操作,
            工艺日志,
            开机初始化信息日志,
            开机备妥OFF,
            开机备妥ON,
            异常,
            异常日志,
            异常错误,
            投料失败原因,
            报文,
            数据库,
            数据库错误信息,
            日常记录,
            本地排料完成,
            机台执行工序,
            机台日志,
            模块日志,
            生产,
            生产计量,
            生产过程,
            用户操作记录,
            电子皮带秤,
            界面日志,
            界面显示,
            监控事件,
            称重警告日志,
            称量,
            称量软件业务日志,
            称量软件错误日志,
            系统,
            系统异常,
            系统提示,
            自动配料,
            订阅数据出错,
            读取密炼机讯号,
            软件消息,
            运行,
            远端排料完成,
            配方流程错误,
            配方解析错误,
            配置信息,
            错误,
            错误日志,
            问题调试,
            阻止程序继续执行运行处理
        }

        /// <summary>
        /// The shared instance handed out by GetIns. Log has no instance fields, so every instance
        /// behaves the same.
        /// </summary>
        private static readonly Log ins = new Log();
        /// <summary>
        /// Static, so it covers every Log instance and every folder: concurrent entries from any
        /// thread are never interleaved inside a file.
        /// </summary>
        private static readonly object lockWrite = new object();

        /// <summary>
        /// 是否写调试日志
        /// </summary>
        public static bool IsDebug { get; set; }

        /// <summary>
        /// 日志根目录
        /// </summary>
        public static string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        public static Log GetIns()
        {
            return ins;
        }

        public void WriteErrorLog(Exception ex)
        {
            // Exceptions logged without a type go to the Error folder.
            WriteErrorLog(ex, LogType.Error);
        }

        public void WriteErrorLog(Exception ex, int type)
        {
            // For how a number maps to a folder, see LogType.
            WriteErrorLog(ex, (LogType)type);
        }

        public void WriteErrorLog(Exception ex, LogType type)
        {
            // A null exception writes nothing.
            if (ex == null) return;
            // Each entry has two lines: the full type name with the message, then the stack trace.
            // An exception that was never thrown has a null stack trace, and Append writes that
            // line as empty.
            Write(type.ToString(), null, new[] { ex.GetType().FullName + ": " + ex.Message, ex.StackTrace });
        }

        public void WriteErrorLog(string message, LogType type)
        {
            Write(type.ToString(), null, new[] { message });
        }

        /// <summary>
        /// 写说明日志，strAutoScale 为子名（秤类型等），同类型下分文件
        /// </summary>
        public void WriteReadmeLog(ArrayList lines, LogType type = LogType.ReadmeLog, string strAutoScale = null)
        {
            // A null list writes nothing. An empty list still writes an entry made of the heading
            // alone.
            if (lines == null) return;
            List<string> list = new List<string>();
            // Convert.ToString turns null elements into empty lines and formats numbers with the
            // current culture.
            foreach (object o in lines) list.Add(Convert.ToString(o));
            Write(type.ToString(), strAutoScale, list);
        }

        public void WriteReadmeLog(ArrayList lines, int type)
        {
            // The sub-name is null, so the file name gets no suffix.
            WriteReadmeLog(lines, (LogType)type, null);
        }

        public void WriteReadmeLog(List<string> lines, int type)
        {
            if (lines == null) return;
            // Unlike the ArrayList overload, the lines are passed on as they are, with no
            // conversion.
            Write(((LogType)type).ToString(), null, lines);
        }

        public void WriteDebugLog(Debug_Level level, string text)
        {
            // IsDebug is read on every call, so switching it takes effect with the next entry.
            if (!IsDebug) return;
            Write("Debug", level.ToString(), new[] { text });
        }

        private void Write(string folder, string subName, IEnumerable<string> lines)
        {
            try
            {
                // The same timestamp feeds both the file name and the heading, so an entry made
                // across midnight lands in the file of the date it shows.
                DateTime now = DateTime.Now;
                string dir = Path.Combine(LogPath, folder);
                // Folder Error with no sub-name gives LogPath\Error\yyyy-MM-dd.txt, and sub-name
                // "A" gives yyyy-MM-dd_A.txt in the same folder.
                string file = Path.Combine(dir, now.ToString("yyyy-MM-dd") + (string.IsNullOrEmpty(subName) ? "" : "_" + subName) + ".txt");
                StringBuilder sb = new StringBuilder();
                // The heading carries millisecond time, and every line after it is indented four
                // spaces, so entries are told apart by their unindented headings.
                sb.Append(now.ToString("yyyy-MM-dd HH:mm:ss.fff")).AppendLine();
                foreach (string line in lines) sb.Append("    ").Append(line).AppendLine();
                // The text is built outside the lock, so only the directory creation and the
                // append wait on other threads.
                lock (lockWrite)
                {
                    // CreateDirectory does nothing if the folder already exists. It lets the first
                    // entry of a type succeed, and also an entry made after ClearLogs removed the
                    // empty folder.
                    Directory.CreateDirectory(dir);
                    // AppendAllText creates the file if it is missing and adds UTF-8 text at the
                    // end.
                    File.AppendAllText(file, sb.ToString(), Encoding.UTF8);
                }
            }
            catch
            {
                // 写日志失败不影响程序运行
            }
        }
    }
}
