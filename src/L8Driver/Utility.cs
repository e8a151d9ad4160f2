using System;
using System.Linq;
using System.Windows;

namespace L8Driver
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The text of a key in the current language dictionary; null where the key is missing.
        /// </summary>
        public static string LanguageString(this string key)
        {
            return Application.Current?.TryFindResource(key) as string;
        }

        /// <summary>
        /// True when the text holds a Chinese character.
        /// </summary>
        public static bool isChinese(this string str)
        {
            return str.Any(c => c >= 0x4E00 && c <= 0x9FA5);
        }

        /// <summary>
        /// Swaps the two bytes of a 16-bit hex value, e.g. "0x0802" gives 0x0208 = 520.
        /// </summary>
        public static int ByteSwap(string value)
        {
            int v = Convert.ToInt32(value, 16);
            return ((v & 0xFF) << 8) | ((v >> 8) & 0xFF);
        }

        /// <summary>
        /// Rounds a value to the nearest multiple of step.
        /// </summary>
        public static int Round(int value, int step)
        {
            return (int)Math.Round((double)value / step, MidpointRounding.AwayFromZero) * step;
        }
    }
}
