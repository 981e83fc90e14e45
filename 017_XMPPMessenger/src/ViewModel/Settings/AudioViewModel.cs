using XMPPMessenger.Model;

namespace XMPPMessenger.ViewModel.Settings
{
    /// <summary>
    /// Audio settings: whether voice messages are taken without asking.
    /// </summary>
    public class AudioViewModel
    {
        private ApplicationBase applicationBase;

        public AudioViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            AlwaysAcceptVoicemails = applicationBase.Settings.GetSetting(typeof(SettingAlwaysAcceptVoicemails));
        }

        public Setting AlwaysAcceptVoicemails { get; }
    }
}
