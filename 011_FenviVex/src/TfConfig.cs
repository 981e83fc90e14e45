using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace FenviVex
{
    /// <summary>
    /// Parses config.ini from the phone's install directory as plain key=value lines; section
    /// headers and comment lines are skipped, so keys from different sections share one dictionary.
    /// </summary>
    public class TfConfig
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Loads values from TeamSIP2go/config.ini
        /// </summary>
        public TfConfig()
        {
            try
            {
                var code = TfUtils.GetDirectoryFromProgID("TeamSIP2go.Application");
                var lines = File.ReadAllLines(code + "\\config.ini");
                foreach (var entry in lines)
                {
                    if (entry.Length > 0 && (entry.Substring(0, 1) != ";" && entry.Substring(0, 1) != "["))
                    {
                        // Text after a second "=" is dropped, so "a=b=c" stores "b" under "a".
                        var keyAndValue = entry.Split('=');
                        // A duplicate key keeps the value read first; later ones are skipped.
                        if (keyAndValue.Length >= 2 && !values.ContainsKey(keyAndValue[0]))
                            values.Add(keyAndValue[0], keyAndValue[1]);
                    }
                }
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// Method for Retrieving values from config.ini
        /// </summary>
        /// <param name="key">Value entry in .ini-File</param>
        public string GetValue(string key)
        {
            string item;
            values.TryGetValue(key, out item);
            // Both missing and empty values come back as the same marker string, so callers cannot
            // tell them apart.
            if (item == null || item == string.Empty)
                item = "_MissingValue_";
            return item;
        }
    }
}
