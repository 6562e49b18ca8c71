/*
 * Simulates key presses through the Win32 keybd_event call. KeyDown sends the key with the
 * extended-key flag, and KeyUp adds the key-up flag, giving 3; callers pair the two to make one
 * press.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AutoWeighingSystem.Forms.Classes
{
    public class Class1
    {
        /// <summary>
        /// 模拟键盘按键（按下、松开）
        /// </summary>
        public static class KeyboardSend
        {
            [DllImport("user32.dll")]
            private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

            private const int KEYEVENTF_EXTENDEDKEY = 1;
            private const int KEYEVENTF_KEYUP = 2;

            /// <summary>
            /// Casting Keys to byte keeps only its low 8 bits, so modifier bits are dropped.
            /// </summary>
            public static void KeyDown(Keys vKey)
            {
                keybd_event((byte)vKey, 0, KEYEVENTF_EXTENDEDKEY, 0);
            }

            public static void KeyUp(Keys vKey)
            {
                keybd_event((byte)vKey, 0, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
            }
        }
    }
}
