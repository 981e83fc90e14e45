/*
 * Formats a message timestamp relative to the current local day, using the application's culture
 * rather than the binding's culture argument. Today shows only the short time. Yesterday adds the
 * localized "yesterday" word in front, and older dates show the long date followed by the short
 * time. For German (Windows code "DEU"), a localized time suffix is appended to every form.
 * Without an application culture, the DateTime's default string is returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Converter
{
    public sealed class TimeFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return string.Empty;

            var time = (DateTime)value;
            var now = DateTime.Now;
            var cult = ((App)Application.Current)?.ApplicationBase.Culture;

            if (cult != null)
            {
                var desc = cult.ThreeLetterWindowsLanguageName == "DEU"
                    ? $" {Language.GetString("Common_TimeDescription")}"
                    : string.Empty;

                // This compares calendar days, not a 24-hour window. For example, 23:59 yesterday
                // and 00:01 today are two minutes apart but fall into different branches.
                if (now.Year == time.Year && now.Month == time.Month && now.Day == time.Day)
                {
                    return $"{time.ToString(cult.DateTimeFormat.ShortTimePattern)}{desc}";
                }
                else
                {
                    DateTime yesterday = now.AddDays(-1);
                    if (yesterday.Year == time.Year && yesterday.Month == time.Month && yesterday.Day == time.Day)
                    {
                        return $"{Language.GetString("Common_Yesterday")}, {time.ToString(cult.DateTimeFormat.ShortTimePattern)}{desc}";
                    }
                    else
                    {
                        return $"{time.ToString(cult.DateTimeFormat.LongDatePattern)} {time.ToString(cult.DateTimeFormat.ShortTimePattern)}{desc}";
                    }
                }
            }
            else
            {
                return $"{time}";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
