/*
 * Receives Windows audio endpoint notifications and keeps AudioManager's cached device lists
 * current. Only state changes act: a device leaving the active state rebuilds the list that held
 * it and logs its name, while a device becoming active rebuilds both lists; the other callbacks
 * only write to the console.
 */
using log4net;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System;
using System.Reflection;

namespace XMPPMessenger.Business.Audio
{
    class AudioNotificationClient : IMMNotificationClient
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        AudioManager audioManager;

        public void OnDefaultDeviceChanged(DataFlow dataFlow, Role deviceRole, string defaultDeviceId)
        {
            Console.WriteLine("OnDefaultDeviceChanged --> {0}", dataFlow.ToString());
        }

        public void OnDeviceAdded(string deviceId)
        {
            Console.WriteLine("OnDeviceAdded -->");
        }

        public void OnDeviceRemoved(string deviceId)
        {
            Console.WriteLine("OnDeviceRemoved -->");
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            // deviceId is the endpoint ID, which UpdateDeviceList matches against
            // DirectSoundModuleName; an unknown ID logs an empty name.
            if(newState != DeviceState.Active)
            {
                string strDevice = audioManager.UpdateDeviceList(deviceId);
                log.Debug("Audio-Device removed: " + strDevice);
            }

            if(newState == DeviceState.Active)
            {
                log.Debug("Audio-Device added");
                audioManager.UpdateDeviceLists();
            }
        }

        public AudioNotificationClient(AudioManager audioManager)
        {
            this.audioManager = audioManager;

            // Version 6 or above is required; below it the constructor throws.
            if (Environment.OSVersion.Version.Major < 6)
            {
                throw new NotSupportedException("This functionality is only supported on Windows Vista or newer.");
            }
        }

        public void OnPropertyValueChanged(string deviceId, PropertyKey propertyKey)
        {
            Console.WriteLine("OnPropertyValueChanged: formatId --> {0}  propertyId --> {1}",propertyKey.formatId.ToString(), propertyKey.propertyId.ToString());
        }
    }
}
