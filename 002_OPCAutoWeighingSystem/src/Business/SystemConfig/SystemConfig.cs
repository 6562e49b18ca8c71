/*
 * A plain data row for one OPC item in the configuration grid: a display name, server and client
 * handles, a message text, a decimal-digit count, a value, and type and byte fields, each kept in
 * a backing field behind a get/set property. The second namespace exposes the same class under
 * another name and adds no members, so code that imports that namespace uses this same row type.
 */
using System;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public class SystemConfig
    {

        string _ItemName;

        public string ItemName
        {
            get { return _ItemName; }
            set { _ItemName = value; }
        }

        int _ServerHandle;

        public int ServerHandle
        {
            get { return _ServerHandle; }
            set { _ServerHandle = value; }
        }

        int _ClientHandle;

        public int ClientHandle
        {
            get { return _ClientHandle; }
            set { _ClientHandle = value; }
        }

        string _ShowMassage;

        public string ShowMassage
        {
            get { return _ShowMassage; }
            set { _ShowMassage = value; }
        }

        int _DecimalDigit;

        public int DecimalDigit
        {
            get { return _DecimalDigit; }
            set { _DecimalDigit = value; }
        }

        /// <summary>
        /// Typed as object; the discharge settings screen stores a bool here, false until a read
        /// replaces it, and its check-box column binds to this property by name.
        /// </summary>
        object _Value;

        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        string _Type;

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        int _Byte;

        public int Byte
        {
            get { return _Byte; }
            set { _Byte = value; }
        }
    }
}

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// The same row, under the name the P1 manual screen uses.
    /// </summary>
    public class SystemConfig : Business.SystemConfig.SystemConfig
    {
    }
}
