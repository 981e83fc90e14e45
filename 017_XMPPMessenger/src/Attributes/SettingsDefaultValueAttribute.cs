/*
 * Class-level attribute that stores one arbitrary object, set once in the constructor and exposed
 * read-only through Value.
 */
using System;

namespace XMPPMessenger.Attributes
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class SettingsDefaultValueAttribute : Attribute
    {
        private object value;

        public SettingsDefaultValueAttribute(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return this.value; }
        }
    }
}
