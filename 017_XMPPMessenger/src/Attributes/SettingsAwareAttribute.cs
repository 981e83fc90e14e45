/*
 * Empty marker attribute that can be placed only on classes and carries no value of its own.
 */
using System;

namespace XMPPMessenger.Attributes
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class SettingsAwareAttribute : Attribute
    {
        public SettingsAwareAttribute()
        {

        }
    }
}
