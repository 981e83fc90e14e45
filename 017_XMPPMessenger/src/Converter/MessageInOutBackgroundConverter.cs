/*
 * Maps a message's direction to a bubble background brush for WPF bindings, reading the colour
 * from the current skin on each conversion.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using TeamSIPHelper;

namespace XMPPMessenger.Converter
{
	/// <summary>
	/// Bubble background of a message by its direction, from the skin's message colours.
	/// </summary>
	public sealed class MessageInOutBackgroundConverter : IValueConverter
	{
	    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var skin = ((App)Application.Current)?.ApplicationBase.SKIN?.Message;
			// Only Direction.Outgoing picks the outgoing colour; null or any other value gets the
			// incoming one.
			string color = (value is CommonDefines.Direction direction && direction == CommonDefines.Direction.Outgoing)
				? skin?.OutgoingMessageBackgroundColor
				: skin?.IncomingMessageBackgroundColor;
			// A null colour, also when Current, SKIN or Message is null, falls back to White.
			return new BrushConverter().ConvertFromString(color ?? "White");
		}

	    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotImplementedException();
		}
	}
}
