/*
 * Class-level attribute holding one StoreTargetType from the Settings model, which is imported
 * through the static using, and exposed read-only through Value.
 */
using System;
using static XMPPMessenger.Model.Settings;

namespace XMPPMessenger.Attributes
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class SettingsStoreTargetAttribute : Attribute
    {
        private StoreTargetType value;

        public SettingsStoreTargetAttribute(StoreTargetType value)
        {
            this.value = value;
        }

        public StoreTargetType Value
        {
            get { return this.value; }
        }
    }
}
