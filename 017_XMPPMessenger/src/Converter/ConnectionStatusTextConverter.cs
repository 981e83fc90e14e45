/*
 * Turns a connection flag into localized status text, using the XMPP or HTTP wording chosen by the
 * converter parameter. A null value gives that protocol's "unknown" text, and a missing or
 * unrecognized parameter gives an empty string.
 */
using System.Globalization;
using System.Windows.Data;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Converter
{
    public sealed class ConnectionStatusTextConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                var protocol = parameter as string;
                switch (protocol)
                {
                    case "XMPP":
                        if (value == null) return Language.GetString("Connection_XMPPUnknown");
                        // A non-null value must be a boxed bool. True selects the connected text
                        // and false the disconnected text.
                        return (bool)value != false ? Language.GetString("Connection_XMPPConnected") : Language.GetString("Connection_XMPPDisconnected");
                    case "HTTP":
                        if (value == null) return Language.GetString("Connection_HTTPUnknown");
                        return (bool)value != false ? Language.GetString("Connection_HTTPConnected") : Language.GetString("Connection_HTTPDisconnected");
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
