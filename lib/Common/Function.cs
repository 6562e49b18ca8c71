/*
 * Converts between integers and the fixed-width hex text that a Fatek PLC sends and receives for
 * each register. It also packs strings into ASCII hex, register by register, with the two
 * characters of each register swapped, and unpacks them again. Callers reach it through the one
 * shared instance from GetIns, and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Common
{
    /// <summary>
    /// PLC（永宏 Fatek）寄存器数据转换：寄存器值以16进制字符串收发，4位为一个字（16位），8位为双字（32位）
    /// </summary>
    public class Function
    {
        private static readonly Function ins = new Function();

        public static Function GetIns()
        {
            return ins;
        }

        /// <summary>
        /// 10进制转16进制字符串，左补0到 width 位；负数按 width 位补码
        /// </summary>
        public string Convert10To16(int value, int width)
        {
            string hex = value.ToString("X").PadLeft(width, '0');
            // Only the last width digits are kept. So 300 with width 4 gives "012C", and -1 gives
            // "FFFFFFFF", cut down to "FFFF".
            return hex.Substring(hex.Length - width);
        }

        /// <summary>
        /// 16进制字符串转10进制（有符号）：4位及以下按16位，否则按32位
        /// </summary>
        public int Convert16To10(string hex)
        {
            uint value = Convert.ToUInt32(hex, 16);
            // Casting to short takes the low 16 bits as a signed value. So "FFFF" is 65535 and
            // becomes -1, while "0000FFFF" (8 digits) stays 65535.
            return hex.Length <= 4 ? (short)value : (int)value;
        }

        /// <summary>
        /// 16进制字符串转无符号32位整数
        /// </summary>
        public uint Convert16to10UInt32(string hex)
        {
            return Convert.ToUInt32(hex, 16);
        }

        /// <summary>
        /// 16进制ASCII码转字符串，每2位一个字符，如 "4142" -> "AB"
        /// </summary>
        public string ConvertASCIIToString(string hex)
        {
            StringBuilder sb = new StringBuilder();
            // An odd last digit is ignored, since each step needs two characters.
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                sb.Append((char)Convert.ToByte(hex.Substring(i, 2), 16));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字符串转16进制ASCII码写入寄存器：每个寄存器 width 位（2个字符），字符在寄存器中高低字节对调存放
        /// （读取时 ConvertASCIIToString 后再 UpSideDown 还原），每个值占 length 个寄存器，不足补0
        /// </summary>
        public string[] ConvertStringToASCII(string[] values, int width, int length)
        {
            int chars = width / 2;
            List<string> result = new List<string>();
            foreach (string value in values)
            {
                // Padding with '\0' lets a short value fill all length registers. Text longer than
                // chars * length is dropped, because only the first length chunks are read.
                string text = (value ?? "").PadRight(chars * length, '\0');
                for (int i = 0; i < length; i++)
                {
                    StringBuilder sb = new StringBuilder();
                    // With width 4 and "AB", the chunk "AB" is reversed to "BA" and written as
                    // "4241".
                    foreach (char c in UpSideDown(text.Substring(i * chars, chars)))
                    {
                        sb.Append(((byte)c).ToString("X2"));
                    }
                    result.Add(sb.ToString());
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// 字符串倒序（寄存器内高低字节对调）
        /// </summary>
        public string UpSideDown(string value)
        {
            char[] arr = value.ToCharArray();
            Array.Reverse(arr);
            return new string(arr);
        }
    }
}
