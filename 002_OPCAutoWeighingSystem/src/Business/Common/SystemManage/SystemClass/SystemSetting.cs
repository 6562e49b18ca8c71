/*
 * Plain settings holder for a machine. Each property reads and writes its private field with no
 * validation or change notification, so values are whatever the caller last stored. Unset fields
 * keep their type defaults: 0 for MachineID and RubberSNum, false for the flags, and null for the
 * strings, the two char arrays and the rubber-check dictionary. The nested RubberCheckModel groups
 * three boolean switches and is stored by string key in rubberCheckModel.
 */
using System.Collections.Generic;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    public class SystemSetting
    {
        #region 系统基础配制信息
        /// <summary>
        /// 机台ID
        /// </summary>
        private int machineID;
        /// <summary>
        /// MES是否存在
        /// </summary>
        private bool mESExist;
        /// <summary>
        /// BU Code
        /// </summary>
        private string bU_Code;

        private bool scanRubberBarcode;

        private string scanBarcodeCOM;

        private string scanGeneralBarcode;
        /// <summary>
        /// 胶片秤是否启用
        /// </summary>
        private bool rubberScaleExist;

        /// <summary>
        /// There is no initializer, so the dictionary is null until a caller assigns one, and
        /// lookups through rubberCheckModel need a null check first.
        /// </summary>
        private Dictionary<string, RubberCheckModel> rubberCheckmodel;

        private string operatorID;

        private char[] scaleType;

        private char[] blankingWay;

        /// <summary>
        /// Stored as given with no range check, so zero or negative values are kept unchanged.
        /// </summary>
        private int rubberSNum;

        private string machineType;

        private bool _UseAutomaticControl;

        private bool _liquidMSection;

        /// <summary>
        /// 机台ID
        /// </summary>
        public int MachineID
        {
            get { return this.machineID; }
            set { this.machineID = value; }
        }
        /// <summary>
        /// MES是否启用
        /// </summary>
        public bool MESExist
        {
            get { return this.mESExist; }
            set { this.mESExist = value; }
        }
        /// <summary>
        /// BU Code
        /// </summary>
        public string BU_Code
        {
            get { return this.bU_Code; }
            set { this.bU_Code = value; }
        }
        /// <summary>
        /// 小料IDCode
        /// </summary>
        public bool ScanRubberBarcode
        {
            get { return this.scanRubberBarcode; }
            set { this.scanRubberBarcode = value; }
        }
        public string ScanBarcodeCOM
        {
            get { return this.scanBarcodeCOM; }
            set { this.scanBarcodeCOM = value; }
        }
        public string ScanGeneralBarcode
        {
            get { return this.scanGeneralBarcode; }
            set { this.scanGeneralBarcode = value; }
        }
        /// <summary>
        /// 胶片秤是否用
        /// </summary>
        public bool RubberScaleExist
        {
            get { return this.rubberScaleExist; }
            set { this.rubberScaleExist = value; }
        }
        /// <summary>
        /// 胶片秤检测的开关
        /// </summary>
        public Dictionary<string, RubberCheckModel> rubberCheckModel
        {
            // Returns the stored dictionary itself, so adding or removing entries through the
            // getter changes this settings object without calling the setter.
            get { return this.rubberCheckmodel; }
            set { this.rubberCheckmodel = value; }
        }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public string OperatorID
        {
            get { return this.operatorID; }
            set { this.operatorID = value; }
        }

        /// <summary>
        /// 秤的类型
        /// </summary>
        public char[] ScaleType
        {
            // Returns the stored array itself, so changing an element through ScaleType changes
            // the settings without going through the setter. The same holds for BlankingWay.
            get { return this.scaleType; }
            set { this.scaleType = value; }
        }
        /// <summary>
        /// 打空方式
        /// </summary>
        public char[] BlankingWay
        {
            get { return this.blankingWay; }
            set { this.blankingWay = value; }
        }

        /// <summary>
        /// 小料使用顺序
        /// </summary>
        public int RubberSNum
        {
            get { return this.rubberSNum; }
            set { this.rubberSNum = value; }
        }


        /// <summary>
        /// 机台类型
        /// </summary>
        public string MachineType
        {
            get { return this.machineType; }
            set { this.machineType = value; }
        }

        /// <summary>
        /// 是否自动启动
        /// </summary>
        public bool UseAutomaticControl
        {
            get { return this._UseAutomaticControl; }
            set { this._UseAutomaticControl = value; }
        }

        /// <summary>
        /// 是否启用液体秤规格校验
        /// </summary>
        public bool liquidMSection
        {
            get { return this._liquidMSection; }
            set { this._liquidMSection = value; }
        }

        /// <summary>
        /// 胶片检测的开关
        /// </summary>
        public class RubberCheckModel
        {
            /// <summary>
            /// 保质期校验
            /// </summary>
            private bool expirationDate;
            /// <summary>
            /// 复称设置
            /// </summary>
            private bool rescan;
            /// <summary>
            /// Buckle重量
            /// </summary>
            private bool buckleWeight;

            /// <summary>
            /// All three switches start as false, so a new RubberCheckModel has every check off
            /// until a caller sets it.
            /// </summary>
            public bool ExpirationDate
            {
                get { return this.expirationDate; }
                set { this.expirationDate = value; }
            }

            public bool Rescan
            {
                get { return this.rescan; }
                set { this.rescan = value; }
            }

            public bool BuckleWeight
            {
                get { return this.buckleWeight; }
                set { this.buckleWeight = value; }
            }
        }
        #endregion
    }
}
