/*
 * Converts a PresenceInfo into the skin's presence color. A null value returns the skin's
 * PresenceUnknown entry directly, without the "Black" fallback. Otherwise the integer State is
 * compared with the available, away, do-not-disturb and on-the-phone members of
 * Presence.StateType. Any unmatched state gets the available color.
 */
using System.Windows;
using System.Windows.Data;
using TeamSIPHelper;

namespace XMPPMessenger.Converter
{
    public sealed class PresenceStatusColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var presenceInfo = (PresenceInfo)value;
            if (presenceInfo == null)
            {
                return ((App) Application.Current).ApplicationBase.SKIN.Presence.PresenceUnknown;
            }
            switch (presenceInfo.State)
            {
                // State is an int, so each enum member is cast to int to serve as a constant case
                // label.
                case (int) Presence.StateType.Available:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Presence.PresenceAvailableColor ??
                           "Black";
                case (int) Presence.StateType.Away:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Presence.PresenceAwayColor ?? "Black";
                case (int) Presence.StateType.DoNotDisturb:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Presence.PresenceDndColor ?? "Black";
                case (int) Presence.StateType.OnThePhone:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Presence.PresenceOnPhoneColor ?? "Black";
            }
            return ((App) Application.Current)?.ApplicationBase.SKIN.Presence.PresenceAvailableColor ?? "Black";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
