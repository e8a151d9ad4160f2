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

        /// <summary>
        /// True when the dotted version ver is newer than than, part by part as numbers ("1.10" is newer than "1.9",
        /// a missing part counts as 0). An empty or unreadable ver is newer than nothing; an unreadable than is older than any.
        /// </summary>
        public static bool IsNewerVersion(string ver, string than)
        {
            int[] a = VersionParts(ver), b = VersionParts(than);
            if (a == null)
            {
                return false;
            }
            for (int i = 0; b != null && i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y)
                {
                    return x > y;
                }
            }
            return b == null;
        }

        private static int[] VersionParts(string ver)
        {
            string[] parts = (ver ?? "").Split('.');
            int[] nums = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], out nums[i]))
                {
                    return null;
                }
            }
            return nums;
        }
    }
}
