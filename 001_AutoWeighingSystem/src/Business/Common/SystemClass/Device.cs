/*
 * Holds the settings and latest reading of one IO point as plain properties: address, step,
 * length, data type, byte order, decimal places, title, value, point type, name, language code and
 * IO length. Each property wraps a field with a plain getter and setter, with no validation,
 * conversion or links between them, so callers can set and read them in any order. Dispose only
 * clears two of the strings.
 */
using System;

namespace AutoWeighingSystem.Business.Common.SystemClass
{
    public class Device : IDisposable
    {
        /// <summary>
        /// IO地址
        /// </summary>
        string _io_Address;
        public string IO_Address
        {
            get { return _io_Address; }
            set { _io_Address = value; }
        }

        /// <summary>
        /// 步进
        /// </summary>
        int _step;
        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        /// <summary>
        /// 长度
        /// </summary>
        int _length;
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        int _dataType;
        public int DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        /// <summary>
        /// 字节排列
        /// </summary>
        int _byte;
        public int Byte
        {
            get { return _byte; }
            set { _byte = value; }
        }

        /// <summary>
        /// 小数位
        /// </summary>
        int _decimalDigit;
        public int DecimalDigit
        {
            get { return _decimalDigit; }
            set { _decimalDigit = value; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// 用于保存获得的值
        /// </summary>
        string _value;
        /// <summary>
        /// The reading is kept as text, and nothing in this class converts it using DataType or
        /// DecimalDigit.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        ///点位类型 (Input  Output  Memory)
        /// </summary>
        string _type;
        /// <summary>
        /// Any string is accepted here, so the three kinds listed above are not enforced.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string languageCode;
        public string LanguageCode
        {
            get { return languageCode; }
            set { languageCode = value; }
        }

        /// <summary>
        /// 套命IO长度（读取了几位IO）
        /// </summary>
        int ioLength;
        /// <summary>
        /// This is set independently of Length, and the class does not check that the two agree.
        /// </summary>
        public int IOLength
        {
          get { return ioLength; }
          set { ioLength = value; }
        }

        public void Dispose()
        {
          // Only the address and title are cleared, so the object stays usable and every other
          // property keeps its value after Dispose.
          this.IO_Address = null;
          this.Title = null;
        }
    }
}
