/*
 * Builds lists of audio playback and capture devices through NAudio, taking each device's index,
 * GUIDs, channel count and name from the WaveOut or WaveIn capabilities. Both methods run the same
 * steps. First they gather DirectSound devices into a map from module name to description. Then
 * they walk the wave devices and try to swap the short product name for the matching longer
 * DirectSound description, recording that device's module name as well. The methods share no
 * state, and each call enumerates the devices anew.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;

namespace XMPPMessenger.Business.Audio
{
    public static class AudioUtils
    {

        public static List<AudioDevice> GetAudioPlaybackDeviceList()
        {
            List<AudioDevice> result = new List<AudioDevice>();

            // Keyed by module name, so Add throws if two DirectSound devices report the same
            // module name.
            Dictionary<string, string> directSoundDeviceDescriptions = new Dictionary<string, string>();

            foreach (DirectSound.DirectSoundDeviceInfo dsDevice in DirectSound.PlaybackDevices)
            {
                directSoundDeviceDescriptions.Add(dsDevice.ModuleName, dsDevice.Description);
            }

            // The loop starts at -1 but skips that index, so only devices 0 to DeviceCount - 1 are
            // added; with no devices the result is an empty list.
            for (int waveOutDevice = -1; waveOutDevice < WaveOut.DeviceCount; waveOutDevice++)
            {
                if (waveOutDevice != -1)
                {
                    WaveOutCapabilities caps = WaveOut.GetCapabilities(waveOutDevice);

                    AudioDevice device = new AudioDevice();

                    device.Id = waveOutDevice;
                    device.ManufacturerGuid = caps.ManufacturerGuid;
                    device.NameGuid = caps.NameGuid;
                    device.ProductGuid = caps.ProductGuid;
                    device.Channels = caps.Channels;
                    device.Name = caps.ProductName;

                    // versuchen, die Beschreibung durch die "bessere" DirectSound-Version zu ersetzen
                    foreach (KeyValuePair<string, string> kvp in directSoundDeviceDescriptions)
                    {
                        // The loop never stops at a match, so a later entry can overwrite the
                        // module name, and after a replacement later comparisons use the new,
                        // longer name. An exact match keeps the name and only records the module
                        // name.
                        if(device.Name != kvp.Value)
                        {
                            // Wave product names hold at most 31 characters. For example, a
                            // 40-character description matches a wave name equal to its first 31
                            // characters, and the full description then replaces that name.
                            if(kvp.Value.Substring(0, kvp.Value.Length > 31 ? 31 : kvp.Value.Length) == device.Name)
                            {
                                device.Name = kvp.Value;
                                device.DirectSoundModuleName = kvp.Key;
                            }
                        }
                        else
                        {
                            device.DirectSoundModuleName = kvp.Key;
                        }
                    }

                    result.Add(device);
                }
            }

            return result;
        }

        /// <summary>
        /// Same steps as the playback list, using DirectSound capture devices and WaveIn
        /// capabilities.
        /// </summary>
        public static List<AudioDevice> GetAudioCaptureDeviceList()
        {
            List<AudioDevice> result = new List<AudioDevice>();

            Dictionary<string, string> directSoundDeviceDescriptions = new Dictionary<string, string>();

            foreach (DirectSound.DirectSoundDeviceInfo dsDevice in DirectSound.CaptureDevices)
            {
                directSoundDeviceDescriptions.Add(dsDevice.ModuleName, dsDevice.Description);
            }

            for (int waveInDevice = -1; waveInDevice < WaveIn.DeviceCount; waveInDevice++)
            {
                if (waveInDevice != -1)
                {
                    WaveInCapabilities caps = WaveIn.GetCapabilities(waveInDevice);

                    AudioDevice device = new AudioDevice();

                    device.Id = waveInDevice;
                    device.ManufacturerGuid = caps.ManufacturerGuid;
                    device.NameGuid = caps.NameGuid;
                    device.ProductGuid = caps.ProductGuid;
                    device.Channels = caps.Channels;
                    device.Name = caps.ProductName;

                    // versuchen, die Beschreibung durch die "bessere" DirectSound-Version zu ersetzen
                    foreach (KeyValuePair<string, string> kvp in directSoundDeviceDescriptions)
                    {
                        if (device.Name != kvp.Value)
                        {
                            if (kvp.Value.Substring(0, kvp.Value.Length > 31 ? 31 : kvp.Value.Length) == device.Name)
                            {
                                device.Name = kvp.Value;
                                device.DirectSoundModuleName = kvp.Key;
                            }
                        }
                        else
                        {
                            device.DirectSoundModuleName = kvp.Key;
                        }
                    }

                    result.Add(device);
                }
            }

            return result;
        }
    }
}
