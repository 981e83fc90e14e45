/*
 * Class-level attribute that records a Type in a readonly field, so the value cannot change after
 * construction.
 */
using System;

namespace XMPPMessenger.Attributes
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class SettingsValueTypeAttribute : Attribute
    {
        private readonly Type value;

        public SettingsValueTypeAttribute(Type value)
        {
            this.value = value;
        }

        public Type Value
        {
            get { return this.value; }
        }
    }
}
