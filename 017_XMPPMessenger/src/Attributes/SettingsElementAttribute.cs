/*
 * Empty marker attribute that can be placed only on properties and holds no value.
 */
using System;

namespace XMPPMessenger.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class SettingsElementAttribute : Attribute
    {
        public SettingsElementAttribute()
        {

        }
    }
}
