/*
 * Plain data classes for a list of key/value settings, where each value is typed only as object.
 */
using System;
using System.Collections.Generic;

namespace XMPPService
{
    public class JSONSettings
    {
        public List<JSONSetting> Settings {get; set;}
    }


    public class JSONSetting
    {
        public string Key { get; set; }
        public Object Value { get; set; }
    }
}
