using System;
using System.IO;

namespace L8Driver
{
    /// <summary>
    /// 日志: appends a line to log.txt beside the program.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object lockLog = new object();

        public static void logInfo(string msg)
        {
            lock (lockLog)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}\r\n", DateTime.Now, msg));
            }
        }
    }
}
