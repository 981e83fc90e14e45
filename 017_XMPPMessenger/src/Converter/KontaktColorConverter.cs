/*
 * Maps a contact's state to the skin's state-indicator color. Active, Inactive and NoJid each have
 * their own color, and any other state falls through to the unknown color. Each path falls back to
 * "Black" when there is no application object or the skin color is null.
 */
using System.Windows;
using System.Windows.Data;
using XMPPMessenger.Model;

namespace XMPPMessenger.Converter
{
    public sealed class KontaktColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var kontakt = (Kontakt)value;
            switch (kontakt.State)
            {
                case Kontakt.StateType.Active:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactStateActiveColor ??
                           "Black";
                case Kontakt.StateType.Inactive:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactStateInactiveColor ??
                           "Black";
                case Kontakt.StateType.NoJid:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactStateNoJidColor ??
                           "Black";
            }

            // Reached for any State that none of the three cases above matches.
            return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactStateUnknownColor ?? "Black";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
