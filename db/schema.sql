-- Database schema of the automatic weighing system (MariaDB / MySQL).
-- Create the database first, e.g. CREATE DATABASE autoweighing CHARACTER SET utf8mb4; then load this file into it.
-- t_BAS_ master data, t_MFG_ manufacturing, t_SYS_ system.
-- The program loads XML\MachineParameter.xml, ProcessConfig.xml, IOConfig.xml and WordBank.xml into the four
-- tables of the same names (XmlLoading); their columns are the element names of those files.

-- ===== master data =====

-- 默认下料参数（每个秤一行）
CREATE TABLE t_BAS_MachineParameter (
  id INT AUTO_INCREMENT PRIMARY KEY,
  ScaleNo INT,
  Speed1 DECIMAL(10,3),
  Speed2 DECIMAL(10,3),
  DropDiff DECIMAL(10,3),
  Tolerance DECIMAL(10,3),
  Inch DECIMAL(10,3)
);

-- 物料
CREATE TABLE t_BAS_Material (
  MaterialNo VARCHAR(50) PRIMARY KEY,
  MaterialName VARCHAR(100),
  MaterialType VARCHAR(50),
  UnitWeight DECIMAL(12,3) DEFAULT 0,
  PackWeight DECIMAL(12,3) DEFAULT 0
);

-- 料罐（料仓）与管道：每台机（MachineID，即工单的 LineNo）每个秤（ChannelType 1 主秤 2 副秤 3 液体秤）的
-- 每个管道（ChannelNo）对应 PLC 区号（AreaNo，从 0 起）、料仓组、料仓号、PLC 料仓号及所装物料、存量和当前条码
CREATE TABLE t_BAS_Tanks (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  MachineID INT,
  ChannelType INT,
  ChannelNo INT,
  AreaNo INT,
  BucketGroup VARCHAR(20),
  BucketNo VARCHAR(20),
  PlcBucketNo INT,
  MaterialNo VARCHAR(50),
  IsEnabled BOOLEAN DEFAULT 1,
  MaterialQty DECIMAL(12,3) DEFAULT 0,
  Barcode VARCHAR(100)
);

-- ===== recipes (formula header, material entries, mixing process steps) =====

-- 工艺配置：ConfigGroup A 动作，B 完成条件，C 平台，R 完成条件兼平台；SN 为下给 PLC 的代码
CREATE TABLE t_MFG_ProcessConfig (
  id INT PRIMARY KEY,
  ConfigName VARCHAR(50),
  ConfigGroup CHAR(1),
  ConfigCode VARCHAR(20),
  SN INT
);

CREATE TABLE t_MFG_Formula (
  GUID VARCHAR(36) PRIMARY KEY,
  FormulaCode VARCHAR(50),
  FormulaName VARCHAR(100),
  FormulaVersion VARCHAR(20),
  MachineCode VARCHAR(50),
  MaterialTotalWeight DECIMAL(12,3) DEFAULT 0,
  ReviewState BOOLEAN DEFAULT 0,
  CreateTime DATETIME DEFAULT CURRENT_TIMESTAMP,
  UpdateTime DATETIME,
  ReviewTime DATETIME
);

-- 配方物料：ScaleNo 0 胶料秤，1 主秤，2 副秤，3 液体秤；StepNo 排料段序；WeighingSequenceNo 段内称量顺序
CREATE TABLE t_MFG_FormulaEntry (
  id INT AUTO_INCREMENT PRIMARY KEY,
  MFormulaGUID VARCHAR(36),
  MaterialNo VARCHAR(50),
  PartName VARCHAR(100),
  ScaleNo INT,
  MaterialWeight DECIMAL(12,3),
  StepNo INT,
  Speed1 DECIMAL(10,3),
  DropDiff DECIMAL(10,3),
  Tolerance DECIMAL(10,3),
  Inch DECIMAL(10,3),
  WeighingSequenceNo INT,
  CreateTime DATETIME DEFAULT CURRENT_TIMESTAMP,
  UpdateTime DATETIME
);

-- 配方密炼工艺：SN 步序；ActionID / ClosingConditionID / PlatformID 指 t_MFG_ProcessConfig.id
CREATE TABLE t_MFG_FormulaProcess (
  id INT AUTO_INCREMENT PRIMARY KEY,
  MFormulaGUID VARCHAR(36),
  SN INT,
  StepNo INT,
  ConfigCode VARCHAR(20),
  ActionID INT,
  ClosingConditionID INT,
  PlatformID INT,
  MixingTime DECIMAL(10,2),
  MixingTemp DECIMAL(10,2),
  RotateSpeed DECIMAL(10,2),
  Pressure DECIMAL(10,2),
  TurningTimes INT,
  RisingTime DECIMAL(10,2),
  FallingTime DECIMAL(10,2)
);

-- ===== work orders =====

-- 工单：OrderState 1 已下达（等待生产），2 生产中，3 已完成；SortID 生产顺序；BatchNum 目标批次
CREATE TABLE t_MFG_WorkOrder (
  WorkOrderNo VARCHAR(50) PRIMARY KEY,
  LineNo VARCHAR(20),
  BU_Code VARCHAR(20),
  FormulaCode VARCHAR(50),
  BatchNum INT,
  FinishBatchNum INT DEFAULT 0,
  OrderState INT DEFAULT 1,
  SortID INT,
  CreateTime DATETIME DEFAULT CURRENT_TIMESTAMP,
  UpdateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE t_MFG_WorkOrderCompletion (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  WorkOrderNo VARCHAR(50),
  Batch INT,
  BatchWeight DECIMAL(12,3),
  CompleteTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- ===== weighing records =====

CREATE TABLE t_MFG_WeighingRecord (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  WorkOrderNo VARCHAR(50),
  FormulaNo VARCHAR(50),
  Batch INT,
  StepNo INT,
  ScaleNo VARCHAR(10),
  MaterialNo VARCHAR(50),
  MaterialName VARCHAR(100),
  AreaNo INT,
  BucketNo INT,
  BucketGroupNo VARCHAR(20),
  ChannelNo INT,
  BarrelNo INT,
  ConduitNo VARCHAR(20),
  Barcode VARCHAR(100),
  WeighingValue DECIMAL(12,3),
  ActualValue DECIMAL(12,3),
  Inch DECIMAL(10,3),
  MeasurementIndex INT,
  StartTime VARCHAR(30),
  WeighTime DATETIME DEFAULT CURRENT_TIMESTAMP,
  HighSpeedTime INT,
  LowSpeedTime INT,
  isLastMeter BOOLEAN,
  WeighingPointType VARCHAR(50),
  ProcessPointType VARCHAR(50)
);

-- 实时称量记录（每次计量完成，含胶料秤）
CREATE TABLE t_MFG_WeighingRealTime LIKE t_MFG_WeighingRecord;

-- 胶料条码使用记录
CREATE TABLE t_MFG_RubberBarcode LIKE t_MFG_WeighingRecord;

CREATE TABLE t_MFG_WeighingRecheckRecord (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  WorkOrderNo VARCHAR(50),
  Batch INT,
  ScaleNo INT,
  StepNo INT,
  SettingValue DECIMAL(12,3),
  RecheckingValue DECIMAL(12,3),
  WeighingValue DECIMAL(12,3),
  RecheckTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- ===== stock =====

-- 物料条码（来料批次）：剩余量、有效期、是否已扫描使用
CREATE TABLE t_MFG_MaterialBarcode (
  Barcode VARCHAR(100) PRIMARY KEY,
  MaterialNo VARCHAR(50),
  Qty DECIMAL(12,3) DEFAULT 0,
  ExpirationDate DATETIME,
  IsUsed BOOLEAN DEFAULT 0,
  UseTime DATETIME
);

-- ===== packing scale =====

CREATE TABLE t_MFG_PackingList (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  WorkOrderNo VARCHAR(50),
  PackingNo INT,
  PackingWeight DECIMAL(12,3),
  Barcode VARCHAR(100),
  PackingTime DATETIME DEFAULT CURRENT_TIMESTAMP,
  Uploaded BOOLEAN DEFAULT 0
);

-- 交给 MES 的图控画面生产资料
CREATE TABLE t_MFG_WorkingStateForMES (
  WorkOrderNo VARCHAR(50) PRIMARY KEY,
  ProductNo VARCHAR(50),
  Batches VARCHAR(20),
  PlanWT VARCHAR(20),
  AchieveWT VARCHAR(20),
  UpdateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- ===== mixer process records =====

CREATE TABLE t_MFG_ProcessTypeRecord (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  WorkOrderNo VARCHAR(50),
  Batch INT,
  ProcessType INT,
  ProcessSN INT,
  AttributeGroup VARCHAR(50),
  AttributeID VARCHAR(50),
  AttributeName VARCHAR(50),
  AttributeValue VARCHAR(50),
  RecordTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE t_MFG_ProcessDataCollection (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  WorkOrderNo VARCHAR(50), Batch INT, LineID INT, MachineType INT, ProcessType INT, ProcessParameterID INT,
  StepNo INT, ConfigCode VARCHAR(20), Type INT, `Condition` INT, SetValue DECIMAL(12,3), ActualValue DECIMAL(12,3),
  AttributeID VARCHAR(50), AttributeName VARCHAR(50), AttributeValue VARCHAR(50),
  CurrentState INT, IdleProcess INT, QuickStop INT,
  Temperature DECIMAL(12,3), DischargeTemperature DECIMAL(12,3), RiseTemperature DECIMAL(12,3),
  Pressure DECIMAL(12,3), FPressure DECIMAL(12,3), UpPressure DECIMAL(12,3), DownPressure DECIMAL(12,3),
  DownPressureRate DECIMAL(12,3), AbsorbPressure DECIMAL(12,3), LowerNitrogenPressure DECIMAL(12,3),
  Speed DECIMAL(12,3), RiseSpeed DECIMAL(12,3), RiseSpeedRate DECIMAL(12,3), MaxRollSpeed DECIMAL(12,3),
  MinRollSpeed DECIMAL(12,3), RotationNumber DECIMAL(12,3), DriveMotorRotatSpeed DECIMAL(12,3),
  DriveMotorTorsion DECIMAL(12,3), DriveFBMotorElePower DECIMAL(12,3), ApparentCurrent DECIMAL(12,3),
  ScrewCurrent DECIMAL(12,3), TippingBucketCurrent DECIMAL(12,3), PowerConsumption DECIMAL(12,3),
  ThermalPower DECIMAL(12,3), ConsumeRate DECIMAL(12,3), MassBalance INT, MaterialVolume INT,
  Compress DECIMAL(12,3), MixerTime DECIMAL(12,3), RunningTime DECIMAL(12,3), RunningTimeStr VARCHAR(30),
  ActExcuteTime DECIMAL(12,3), ActExcuteTimeStr VARCHAR(30), RiseTime DECIMAL(12,3),
  UpTime DECIMAL(12,3), UpTimeAdd DECIMAL(12,3), DownTime DECIMAL(12,3), DownTimeAdd DECIMAL(12,3),
  TippingBucketTime DECIMAL(12,3), TippingBucketTimeAdd DECIMAL(12,3),
  RecordTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- 恒速升温控制
CREATE TABLE t_MFG_TRS_StepData (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  `Index` INT, WorkOrderNo VARCHAR(50), Batch INT,
  SetTime DECIMAL(12,3), SetTemperature DECIMAL(12,3), CurrentTime DECIMAL(12,3), CurrentTemperature DECIMAL(12,3),
  TheoreticalTemperature DECIMAL(12,3), TemperatureDeviation DECIMAL(12,3), CurrentRotateSpeed DECIMAL(12,3),
  TheoreticalRotateSpeed DECIMAL(12,3), TemperatureRiseSpeed DECIMAL(12,3), TheoreticalTemperatureRiseSpeed DECIMAL(12,3),
  TemperatureRiseSpeedDeviation DECIMAL(12,3), RotateSpeedAdd DECIMAL(12,3), OutPutRotateSpeed DECIMAL(12,3),
  RecordTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE t_MFG_TRS_DataCollection LIKE t_MFG_TRS_StepData;

CREATE TABLE t_MFG_TRS_Parameter (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  TRS_WorkOrderNo VARCHAR(50), TRS_Batch INT,
  TRS_LowSpeed DECIMAL(12,3), TRS_LowTime DECIMAL(12,3), TRS_HighSpeed DECIMAL(12,3), TRS_HighTime DECIMAL(12,3),
  TRS_IntervalTime DECIMAL(12,3), TRS_RotateSpeedChangeRange DECIMAL(12,3), TRS_C DECIMAL(12,3), TRS_Gn DECIMAL(12,3),
  RecordTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE t_MFG_AlarmRecord (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  AlarmGroup VARCHAR(50),
  AlarmCode VARCHAR(50),
  WorkOrderNo VARCHAR(50),
  Batch INT,
  AlarmTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- ===== system =====

-- 设备 IO 点（IOConfig.xml）
CREATE TABLE t_SYS_IOConfig (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  GroupName VARCHAR(50),
  ItemName VARCHAR(100),
  ItemID VARCHAR(100),
  DataType VARCHAR(20)
);

-- 词库：每行一个词在一种语言下的文字。GroupName 为分组（如 ProcessConfigTable、窗体名），ControlName 为程序
-- 引用的键（控件名、工艺配置 id、下拉值），Code 为词编码；WordCodeType 区分下拉清单的类别
CREATE TABLE t_SYS_WordBank (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  GroupName VARCHAR(50),
  Code VARCHAR(50),
  ControlName VARCHAR(100),
  LanguageCode VARCHAR(20),
  LanguageText VARCHAR(200),
  WordCodeType INT DEFAULT 0,
  SpareField VARCHAR(50)
);

-- ===== seed rows the screens need to start (the same rows as XML\MachineParameter.xml, ProcessConfig.xml, WordBank.xml) =====

INSERT INTO t_BAS_MachineParameter (id, ScaleNo, Speed1, Speed2, DropDiff, Tolerance, Inch) VALUES
  (1, 1, 2.000, 1.000, 0.300, 0.500, 0.100),
  (2, 2, 1.000, 0.500, 0.100, 0.200, 0.050),
  (3, 3, 1.000, 0.500, 0.100, 0.200, 0.050);

INSERT INTO t_MFG_ProcessConfig (id, ConfigName, ConfigGroup, ConfigCode, SN) VALUES
  (1, '投胶料', 'A', 'IN0', 1),
  (2, '投小料', 'A', 'IN1', 2),
  (3, '投液料', 'A', 'IN1', 3),
  (4, '压上顶栓', 'A', '', 4),
  (5, '上顶栓加压', 'A', '', 5),
  (6, '上顶栓浮动', 'A', '', 6),
  (7, '提上顶栓', 'A', '', 7),
  (8, '开加料门', 'A', '', 8),
  (9, '关加料门', 'A', '', 9),
  (10, '排胶', 'A', '', 10),
  (11, '翻转', 'A', '', 11),
  (12, '清扫', 'A', '', 12),
  (13, '时间', 'B', '', 1),
  (14, '温度', 'B', '', 2),
  (15, '时间或温度', 'B', '', 3),
  (16, '时间和温度', 'B', '', 4),
  (17, '主秤', 'C', '', 1),
  (18, '副秤', 'C', '', 2),
  (19, '液体秤', 'C', '', 3),
  (20, '胶料秤', 'C', '', 4),
  (21, '无', 'R', '', 0),
  (24, '配方背景启动', 'A', '', 12),
  (25, '温升斜率控制', 'A', '', 13);

INSERT INTO t_SYS_WordBank (GroupName, Code, ControlName, LanguageCode, LanguageText, WordCodeType) VALUES
  ('ProcessConfigTable', 'PC01', 1, 'zh-CN', '投胶料', 0),
  ('ProcessConfigTable', 'PC02', 2, 'zh-CN', '投小料', 0),
  ('ProcessConfigTable', 'PC03', 3, 'zh-CN', '投液料', 0),
  ('ProcessConfigTable', 'PC04', 4, 'zh-CN', '压上顶栓', 0),
  ('ProcessConfigTable', 'PC05', 5, 'zh-CN', '上顶栓加压', 0),
  ('ProcessConfigTable', 'PC06', 6, 'zh-CN', '上顶栓浮动', 0),
  ('ProcessConfigTable', 'PC07', 7, 'zh-CN', '提上顶栓', 0),
  ('ProcessConfigTable', 'PC08', 8, 'zh-CN', '开加料门', 0),
  ('ProcessConfigTable', 'PC09', 9, 'zh-CN', '关加料门', 0),
  ('ProcessConfigTable', 'PC10', 10, 'zh-CN', '排胶', 0),
  ('ProcessConfigTable', 'PC11', 11, 'zh-CN', '翻转', 0),
  ('ProcessConfigTable', 'PC12', 12, 'zh-CN', '清扫', 0),
  ('ProcessConfigTable', 'PC13', 13, 'zh-CN', '时间', 0),
  ('ProcessConfigTable', 'PC14', 14, 'zh-CN', '温度', 0),
  ('ProcessConfigTable', 'PC15', 15, 'zh-CN', '时间或温度', 0),
  ('ProcessConfigTable', 'PC16', 16, 'zh-CN', '时间和温度', 0),
  ('ProcessConfigTable', 'PC17', 17, 'zh-CN', '主秤', 0),
  ('ProcessConfigTable', 'PC18', 18, 'zh-CN', '副秤', 0),
  ('ProcessConfigTable', 'PC19', 19, 'zh-CN', '液体秤', 0),
  ('ProcessConfigTable', 'PC20', 20, 'zh-CN', '胶料秤', 0),
  ('ProcessConfigTable', 'PC21', 21, 'zh-CN', '无', 0),
  ('ProcessConfigTable', 'PC24', 24, 'zh-CN', '配方背景启动', 0),
  ('DateRange', 'DR01', 1, 'zh-CN', '今天', 3),
  ('DateRange', 'DR03', 3, 'zh-CN', '最近三天', 3),
  ('DateRange', 'DR07', 7, 'zh-CN', '最近一周', 3),
  ('DateRange', 'DR30', 30, 'zh-CN', '最近一个月', 3),
  ('BlowdownStep', 'BS01', 1, 'zh-CN', '第1段', 1),
  ('BlowdownStep', 'BS02', 2, 'zh-CN', '第2段', 1),
  ('BlowdownStep', 'BS03', 3, 'zh-CN', '第3段', 1),
  ('BlowdownStep', 'BS04', 4, 'zh-CN', '第4段', 1),
  ('BlowdownStep', 'BS05', 5, 'zh-CN', '第5段', 1),
  ('BlowdownStep', 'BS06', 6, 'zh-CN', '第6段', 1);

-- ===== reports (recipe editor and report forms) =====

-- 班别：开始、结束时间为当天 0 点起的分钟数（结束可超过 1440，即次日）
CREATE TABLE t_BAS_Shifts (
  id INT AUTO_INCREMENT PRIMARY KEY,
  ShiftName VARCHAR(50),
  StartTimeMinutes INT,
  EndTimeMinutes INT
);

INSERT INTO t_BAS_Shifts (ShiftName, StartTimeMinutes, EndTimeMinutes) VALUES ('白班', 480, 1200), ('夜班', 1200, 1920);
