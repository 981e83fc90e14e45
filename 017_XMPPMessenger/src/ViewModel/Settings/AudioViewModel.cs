using XMPPMessenger.Model;

namespace XMPPMessenger.ViewModel.Settings
{
    /// <summary>
    /// Audio settings: whether voice messages are taken without asking.
    /// </summary>
    public class AudioViewModel
    {

        public AudioViewModel(ApplicationBase applicationBase)
        {
            AlwaysAcceptVoicemails = applicationBase.Settings.GetSetting(typeof(SettingAlwaysAcceptVoicemails));
        }

        public Setting AlwaysAcceptVoicemails { get; }
    }
}
