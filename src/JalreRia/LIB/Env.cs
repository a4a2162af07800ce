using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace JalreRia.LIB
{
    /// <summary>
    /// 환경 설정 파일 (JalreRia.ini, beside the program): [SECTION] headers and key=value lines.
    /// </summary>
    public static class Env
    {
        private static readonly string iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalreRia.ini");

        public static void SetEnv(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int index = Find(lines, section, key, out int sectionEnd);
            if (index >= 0)
                lines[index] = key + "=" + value;
            else if (sectionEnd >= 0)
                lines.Insert(sectionEnd, key + "=" + value);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            File.WriteAllLines(iniPath, lines);
        }

        /// <summary>
        /// Refills lpstr with the value, cut to its capacity; leaves it empty for a missing key.
        /// </summary>
        public static void GetEnv(string section, string key, StringBuilder lpstr)
        {
            List<string> lines = ReadLines();
            int index = Find(lines, section, key, out _);
            lpstr.Clear();
            if (index < 0) return;
            string value = lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
            lpstr.Append(value, 0, Math.Min(value.Length, lpstr.Capacity));
        }

        private static List<string> ReadLines()
        {
            return File.Exists(iniPath) ? File.ReadAllLines(iniPath).ToList() : new List<string>();
        }

        /// <summary>
        /// Returns the line of the key within the section, or -1; sectionEnd is the line after the
        /// section's last entry, or -1 when the section is missing.
        /// </summary>
        private static int Find(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection) sectionEnd = i + 1;
                }
                else if (inSection && line.Length > 0)
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return i;
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}
