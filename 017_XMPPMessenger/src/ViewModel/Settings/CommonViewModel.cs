using XMPPMessenger.Model;

namespace XMPPMessenger.ViewModel.Settings
{
    /// <summary>
    /// General settings: window handling and which page buttons the bar shows. The Setting
    /// objects are bound as they are, like the on/off settings of the other pages.
    /// </summary>
    public class CommonViewModel
    {

        public CommonViewModel(ApplicationBase applicationBase)
        {
            SaveWindowPositionAndSize = applicationBase.Settings.GetSetting(typeof(SettingSaveWindowPositionAndSize));
            MinimizeInsteadOfClose = applicationBase.Settings.GetSetting(typeof(SettingMinimizeInsteadOfClose));
            DisplayButtonVerlauf = applicationBase.Settings.GetSetting(typeof(SettingDisplayButtonVerlauf));
            DisplayButtonSpeeddials = applicationBase.Settings.GetSetting(typeof(SettingDisplayButtonSpeeddials));
        }

        public Setting SaveWindowPositionAndSize { get; }
        public Setting MinimizeInsteadOfClose { get; }
        public Setting DisplayButtonVerlauf { get; }
        public Setting DisplayButtonSpeeddials { get; }
    }
}
