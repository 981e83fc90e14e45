/*
 * Static helpers that turn raw values into display strings: byte counts, second counts, doubles,
 * phone numbers and name parts. FormatFileSize passes its scaled value through FormatDouble. Phone
 * parse failures are written to the shared logger and do not propagate.
 */
using log4net;
using PhoneNumbers;
using System;
using System.Reflection;

namespace XMPPMessenger.Tools
{
    public static class Formatter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string FormatFileSize(long size)
        {
            double dsize;
            double gTresh = 1024 * 1024 * 1024;
            double mTresh = 1024 * 1024;
            double kTresh = 1024;
            string suffix;

            // Thresholds are strict, so exactly 1024 bytes stays "1024 B". For example, 1536 gives
            // 1.5 and "1.5 KB", while 2048 gives 2.0, which FormatDouble trims to "2 KB".
            if (size > gTresh)
            {
                dsize = size / gTresh;
                suffix = "GB";
            }
            else if (size > mTresh)
            {
                dsize = size / mTresh;
                suffix = "MB";
            }
            else if (size > kTresh)
            {
                dsize = size / kTresh;
                suffix = "KB";
            }
            else
            {
                dsize = size;
                suffix = "B";
            }

            return FormatDouble(dsize, 1, true) + " " + suffix;
        }

        public static string FormatTimeFromSeconds(int value)
        {
            string formatted = string.Empty;

            // Integer division happens before the value is widened to double. For example, 3725
            // gives 1 hour, a remainder of 125, 2 minutes and 5 seconds, so the result is
            // "01:02:05".
            double hours = value / 3600;

            int hourValueMaxSeconds = value % 3600;

            double minutes = hourValueMaxSeconds / 60;

            int minutesSeconds = hourValueMaxSeconds % 60;

            // Hours appear only when nonzero, so 125 seconds yields "02:05".
            if (hours > 0) formatted = hours.ToString("00") + ":";

                formatted = formatted + minutes.ToString("00") + ":";

            formatted = formatted + minutesSeconds.ToString("00");

            return formatted;
        }

        public static string FormatDouble(double value, int decimalPlacesCount, bool trimZeroDecimalPlaces)
        {
            string zeroDecimals = new string('0', decimalPlacesCount);
            string formatted = string.Format(decimalPlacesCount == 0 ? "{0:0}" : "{0:0." + zeroDecimals + "}", value);
            // When every decimal is zero, the value is formatted again without decimals. Output
            // uses the current culture's decimal separator.
            if (trimZeroDecimalPlaces && formatted.EndsWith(zeroDecimals))
            {
                return string.Format("{0:0}", value);
            }
            else
            {
                return formatted;
            }
        }

        public static string FormatPhonenumberE164(string number)
        {
            try
            {
                number = number.Trim();
                string result;
                PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                // The "DE" default region applies only to numbers written without an international
                // prefix.
                PhoneNumber phoneNumber = phoneUtil.Parse(number, "DE");

                result = phoneUtil.Format(phoneNumber, PhoneNumberFormat.E164);

                return result;
            }
            catch (Exception ex)
            {
                log.Error("Unable formatting number: " + number, ex);
                // On any parse or format failure the trimmed input is returned as is.
                return number;
            }
        }

        public static string FormatName(string firstname, string lastname)
        {
            string displayName = string.Empty;
            // When both parts are blank, the result is an empty string.
            if (!string.IsNullOrWhiteSpace(firstname))
            {
                displayName = firstname;
            }

            if (!string.IsNullOrWhiteSpace(lastname))
            {
                displayName = displayName + " " + lastname;
            }

            return displayName;
        }
    }
}
