/*
 * Holds one audio device's display name, DirectSound module name, channel count and three GUIDs;
 * the attributes mark the class and every member except Id as settings elements.
 */
using System;
using XMPPMessenger.Attributes;

namespace XMPPMessenger.Business.Audio
{
    [SettingsAware()]
    public class AudioDevice
    {
        [SettingsElement()]
        public string Name { get; set; }
        [SettingsElement()]
        public string DirectSoundModuleName { get; set; }
        [SettingsElement()]
        public int Channels { get; set; }
        [SettingsElement()]
        public Guid ManufacturerGuid { get; set; }
        [SettingsElement()]
        public Guid NameGuid { get; set; }
        [SettingsElement()]
        public Guid ProductGuid { get; set; }
        public int Id { get; set; }

        public AudioDevice()
        { 
        }
    }
}
