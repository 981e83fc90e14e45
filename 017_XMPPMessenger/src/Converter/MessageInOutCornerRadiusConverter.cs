/*
 * Builds a message bubble's corner radius from the skin's radius, based on message direction.
 * Outgoing rounds the two right-hand corners, incoming rounds the two left-hand corners, and any
 * other direction gets square corners.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TeamSIPHelper;
using XMPPMessenger.Model;

namespace XMPPMessenger.Converter
{
	public sealed class MessageInOutCornerRadiusConverter : IValueConverter
	{
	    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			switch ((CommonDefines.Direction)value)
			{
			    case CommonDefines.Direction.Outgoing:
			        // CornerRadius takes top-left, top-right, bottom-right, bottom-left in that
			        // order, so a skin radius of 8 gives (0, 8, 8, 0).
			        return new CornerRadius(0, ((App)Application.Current)?.ApplicationBase.SKIN.Message.MessageCornerRadius ?? 0, ((App)Application.Current).ApplicationBase.SKIN.Message.MessageCornerRadius, 0);
			    case CommonDefines.Direction.Incoming:
			        return new CornerRadius( ((App)Application.Current)?.ApplicationBase.SKIN.Message.MessageCornerRadius ?? 0, 0, 0, ((App)Application.Current).ApplicationBase.SKIN.Message.MessageCornerRadius);
			}
			return new CornerRadius(0);
		}

	    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotImplementedException();
		}
	}
}
