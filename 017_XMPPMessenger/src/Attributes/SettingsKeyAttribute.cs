/*
 * Class-level attribute holding a single string, which is set in the constructor and is readable
 * only through Value.
 */
using System;

namespace XMPPMessenger.Attributes
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class SettingsKeyAttribute : Attribute
    {
        private string value;

        public SettingsKeyAttribute(string value)
        {
            this.value = value;
        }

        public string Value
        {
            get { return this.value; }
        }
    }
}
