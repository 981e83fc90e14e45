using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace TeamSIPUtilities
{
    /// <summary>
    /// Reads and writes values under a registry root; paths without a root are under HKCU.
    /// </summary>
    public static class RegistryUtils
    {
        /// <summary>
        /// The value, or null when the key or the value is absent.
        /// </summary>
        public static object GetRegistryValue(RegistryKey root, string path, string name)
        {
            using (RegistryKey key = root.OpenSubKey(path))
            {
                return key?.GetValue(name);
            }
        }

        public static void SetRegistryValue(string path, string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The value as a string, or an empty string when absent.
        /// </summary>
        public static string GetRegistrySetting(string path, string name)
        {
            return Convert.ToString(GetRegistryValue(Registry.CurrentUser, path, name)) ?? string.Empty;
        }

        /// <summary>
        /// The value as a number, or 0 when absent or not a number.
        /// </summary>
        public static int GetRegistryIntSetting(string path, string name)
        {
            int result;
            int.TryParse(GetRegistrySetting(path, name), out result);
            return result;
        }

        /// <summary>
        /// Every value of the key by name; empty when the key is absent.
        /// </summary>
        public static Dictionary<string, object> GetList(string path)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key != null)
                {
                    foreach (string name in key.GetValueNames())
                        values[name] = key.GetValue(name);
                }
            }
            return values;
        }
    }
}
