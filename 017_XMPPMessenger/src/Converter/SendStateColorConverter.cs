/*
 * Selects the skin's chat color for a message's send state. Sent, delivered, read and error each
 * have their own color, and any other state is shown in the error color. With no application
 * object or an unset skin color, the result is "Black".
 */
using System.Windows;
using System.Windows.Data;
using XMPPMessenger.Model;

namespace XMPPMessenger.Converter
{
    public sealed class SendStateColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires the value to be a Message.SentStateType, so a null or any other
            // type throws here.
            switch ((Message.SentStateType) value)
            {
                case Message.SentStateType.Sent:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Chat.MessageSentColor ?? "Black";
                case Message.SentStateType.Delivered:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Chat.MessageDeliveredColor ?? "Black";
                case Message.SentStateType.Read:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Chat.MessageReadColor ?? "Black";
                case Message.SentStateType.Error:
                    return ((App) Application.Current)?.ApplicationBase.SKIN.Chat.MessageErrorColor ?? "Black";
            }
            return ((App) Application.Current)?.ApplicationBase.SKIN.Chat.MessageErrorColor ?? "Black";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
