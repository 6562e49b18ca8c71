namespace AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// 配方设定完成实体类
    /// </summary>
    public class FormulaSetCompleteModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        private string _Title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            // The title is free text with no length or null check.
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// IO地址
        /// </summary>
        private string _IO_Address;
        /// <summary>
        /// IO地址
        /// </summary>
        public string IO_Address
        {
            // The address is kept as a string and is not parsed or checked here, so any format the
            // device layer accepts can be stored.
            get { return _IO_Address; }
            set { _IO_Address = value; }
        }

        /// <summary>
        /// 是否设定完成
        /// </summary>
        private bool _isSetComplete;
        /// <summary>
        /// 是否设定完成
        /// </summary>
        public bool isSetComplete
        {
            // The flag defaults to false, so a new entry counts as not yet set until someone
            // assigns true.
            get { return _isSetComplete; }
            set { _isSetComplete = value; }
        }

        /// <summary>
        /// 设备PLC值
        /// </summary>
        private string _DeviceValue;
        /// <summary>
        /// 设备PLC值
        /// </summary>
        public string DeviceValue
        {
            // The PLC value is held as text, so callers must convert it before comparing it with
            // numbers.
            get { return _DeviceValue; }
            set { _DeviceValue = value; }
        }
    }
}
