/*
 * Picks a skin color for a contact's name or address text, based on the binding parameter ("name"
 * or "address") and the contact's state. Only the Active state gets the separate "active" color.
 * Inactive, NoJid and any other state share the normal color. A missing application object or an
 * unset skin color gives "Black", and any other parameter gives "Pink".
 */
using System.Windows;
using System.Windows.Data;
using XMPPMessenger.Model;

namespace XMPPMessenger.Converter
{
    public sealed class ContactLabelColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a Kontakt. A null value passes this cast but throws a
            // NullReferenceException when State is read.
            var kontakt = (Kontakt)value;

            var p = (string)parameter;
            if (p == "name")
            {
                switch (kontakt.State)
                {
                    case Kontakt.StateType.Active:
                        // If Application.Current is null, the ?. makes the whole chain null, which
                        // then falls back to "Black". The same fallback covers a skin that leaves
                        // the color unset.
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts
                               .ContactNameActiveColor ?? "Black";
                    case Kontakt.StateType.Inactive:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts
                               .ContactNameColor ?? "Black";
                    case Kontakt.StateType.NoJid:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactNameColor ??
                               "Black";
                    default:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactNameColor ??
                               "Black";
                }
            }
            if (p == "address")
            {
                switch (kontakt.State)
                {
                    case Kontakt.StateType.Active:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts
                               .ContactAddressActiveColor ?? "Black";
                    case Kontakt.StateType.Inactive:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts
                               .ContactAddressColor ?? "Black";
                    case Kontakt.StateType.NoJid:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactAddressColor ??
                               "Black";
                    default:
                        return ((App) Application.Current)?.ApplicationBase.SKIN.Contacts.ContactAddressColor ??
                               "Black";
                }
            }
            // Reached whenever the parameter is neither "name" nor "address", including when it is
            // null.
            return "Pink";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
