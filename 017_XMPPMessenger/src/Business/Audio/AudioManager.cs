/*
 * Keeps cached lists of playback and capture devices, filled from AudioUtils, and answers lookups
 * on them by module name or display name. The constructor registers a notification client whose
 * state-change callbacks call UpdateDeviceList or UpdateDeviceLists to rebuild these lists.
 * GetDeviceId falls back to the system default endpoint when a name is not in the cache.
 */
using NAudio.CoreAudioApi;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XMPPMessenger.Model;

namespace XMPPMessenger.Business.Audio
{
    public class AudioManager
    {
        public enum DeviceType
        { 
            Playback,
            Capture
        }

        ApplicationBase applicationBase;
        AudioNotificationClient notificationClient;
        MMDeviceEnumerator deviceEnum = new MMDeviceEnumerator();
        List<AudioDevice> playbackDevices = new List<AudioDevice>();
        List<AudioDevice> captureDevices = new List<AudioDevice>();

        public AudioManager(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;

            // The client's constructor throws NotSupportedException below OS major version 6, so
            // AudioManager cannot be built there.
            notificationClient = new AudioNotificationClient(this);
            deviceEnum.RegisterEndpointNotificationCallback(notificationClient);

            playbackDevices = AudioUtils.GetAudioPlaybackDeviceList();
            captureDevices = AudioUtils.GetAudioCaptureDeviceList();
        }

        public void UpdateDeviceLists()
        {
            // Clear empties the old list objects, so a list fetched earlier through
            // PlaybackDevices or CaptureDevices turns empty; the fields then point to new lists.
            playbackDevices.Clear();
            captureDevices.Clear();

            playbackDevices = AudioUtils.GetAudioPlaybackDeviceList();
            captureDevices = AudioUtils.GetAudioCaptureDeviceList();
        }

        /// <summary>
        /// Returns the name of the device whose DirectSoundModuleName equals the argument, checking
        /// playback first, and rebuilds only the list it came from. The name is read before the
        /// rebuild because the device may be absent from the new list. With no match in either
        /// list, nothing is rebuilt and an empty string is returned.
        /// </summary>
        public string UpdateDeviceList(string directSoundModuleName)
        {
            AudioDevice ad = GetPlaybackDevice(directSoundModuleName);
            if(ad != null)
            {
                string ret = ad.Name;
                playbackDevices.Clear();
                playbackDevices = AudioUtils.GetAudioPlaybackDeviceList();
                return ret;
            }

            ad = GetCaptureDevice(directSoundModuleName);
            if(ad != null)
            {
                string ret = ad.Name;
                captureDevices.Clear();
                captureDevices = AudioUtils.GetAudioCaptureDeviceList();
                return ret;
            }

            return string.Empty;
        }

        public AudioDevice GetPlaybackDevice(string directSoundModuleName)
        {
            return playbackDevices.FirstOrDefault(q => q.DirectSoundModuleName == directSoundModuleName);
        }

        public AudioDevice GetCaptureDevice(string directSoundModuleName)
        {
            return captureDevices.FirstOrDefault(q => q.DirectSoundModuleName == directSoundModuleName);
        }

        /// <summary>
        /// A blank name gives -1. Otherwise the name is looked up in the list for the type; if
        /// absent, the default multimedia endpoint for that direction is fetched and its endpoint
        /// ID matched against DirectSoundModuleName. Example: an unknown playback name while the
        /// default render device is cached returns that entry's Id; no default device
        /// (COMException) or an uncached one gives -1.
        /// </summary>
        public int GetDeviceId(string deviceName, DeviceType type)
        {
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                return -1;
            }

            if(type ==  DeviceType.Playback)
            {
                AudioDevice ad = playbackDevices.FirstOrDefault(q => q.Name == deviceName);
                if(ad != null)
                {
                    return ad.Id;
                }
                else
                {
                    var etype = new MMDeviceEnumerator();
                    MMDevice device;
                    try
                    {
                        device = etype.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                    }
                    catch (COMException)
                    {
                        return -1;
                    }
                    ad = playbackDevices.FirstOrDefault(q => q.DirectSoundModuleName == device.ID);
                    if (ad != null)
                    {
                        return ad.Id;
                    }
                }
            }
            else if(type == DeviceType.Capture)
            {
                AudioDevice ad = captureDevices.FirstOrDefault(q => q.Name == deviceName);
                if (ad != null)
                {
                    return ad.Id;
                }
                else
                {
                    var etype = new MMDeviceEnumerator();
                    MMDevice device;
                    try
                    {
                        device = etype.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
                    }
                    catch (COMException)
                    {
                        return -1;
                    }
                    ad = captureDevices.FirstOrDefault(q => q.DirectSoundModuleName == device.ID);
                    if (ad != null)
                    {
                        return ad.Id;
                    }
                }

            }

            return -1;
        }

        /// <summary>
        /// Returns the live cached list, not a copy.
        /// </summary>
        public List<AudioDevice> PlaybackDevices
        {
            get { return playbackDevices; }
        }

        public List<AudioDevice> CaptureDevices
        {
            get { return captureDevices; }
        }
    }
}
