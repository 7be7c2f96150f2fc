// Written from its callers (MenuTool, UrlManage): reads a value from an ini file as GetPrivateProfileString does
// ([section] and key=value lines, names matched without regard to case, ';' starts a comment line).
using System;
using System.IO;

namespace JalleNia.CloudFamily.Utils
{
    public static class IniHelper
    {
        public static string GetSetting(string section, string key, string file, string defaultValue)
        {
            if (!File.Exists(file))
            {
                return defaultValue;
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (inSection && !line.StartsWith(";") && eq > 0
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
}
