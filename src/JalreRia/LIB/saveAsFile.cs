using System;
using System.IO;

namespace JalreRia.LIB
{
    /// <summary>
    /// The day's packet log in C:\POPLog, the folder that btnShowFolder opens.
    /// </summary>
    public static class saveAsFile
    {
        public static void Write(string packet)
        {
            string folder = @"C:\POPLog";
            DateTime now = DateTime.Now;
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, now.ToString("yyyyMMdd") + ".log"),
                now.ToString("[yyyy-MM-dd HH:mm:ss] ") + packet + Environment.NewLine);
        }
    }
}
