using System.Collections.Generic;
using System.Linq;
using XMPPMessenger.Business.Audio;
using XMPPMessenger.Model;

namespace XMPPMessenger.ViewModel.Settings
{
    /// <summary>
    /// Audio devices for playback and recording. The page's combo boxes store a new choice
    /// themselves (DevicesPage); here the lists and the stored choice are read.
    /// </summary>
    public class DevicesViewModel
    {
        private ApplicationBase applicationBase;

        public DevicesViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
        }

        public List<AudioDevice> PlaybackDevices => applicationBase.AudioManager.PlaybackDevices;

        public List<AudioDevice> RecordingDevices => applicationBase.AudioManager.CaptureDevices;

        /// <summary>
        /// The stored device is matched by name, so the list's own object gets selected.
        /// </summary>
        public AudioDevice PlaybackDevice => Find(PlaybackDevices, typeof(SettingAudioPlaybackDevice));

        public AudioDevice RecordingDevice => Find(RecordingDevices, typeof(SettingAudioRecordingDevice));

        private AudioDevice Find(List<AudioDevice> devices, System.Type setting)
        {
            var stored = applicationBase.Settings.GetValue(setting) as AudioDevice;
            return stored == null ? null : devices?.FirstOrDefault(d => d.Name == stored.Name);
        }
    }
}
