/*
 * Receives call events from the host through the ITfEvent callbacks and, for each call event that
 * has a URL template, fills the template with call data and opens it with Process.Start. Settings
 * live in static fields shared by every instance, and the constructor sets the culture before
 * calling TfUtils.LoadValues. Each call handler does the same steps in order. It skips internal
 * calls when that event's only-extern flag is set, returns if the template is empty, and then runs
 * PrepareURL, which formats the number with FormatPhoneNumber and escapes each value. The cleared
 * handler also ignores calls shorter than the minimum duration.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Diagnostics;
using Microsoft.Win32;
using libphonenumber;

namespace URLEventConnector
{
    public class Class : TeamfonEventConnectorInterop.ITfEvent
    {
        // Platzhalter:
        public static readonly string CALLER_NAME = "%CALLER_NAME%";
        /// <summary>
        /// Placeholders are matched only after the template has been URI-escaped, so PrepareURL
        /// searches for their escaped form, not these literals.
        /// </summary>
        public static readonly string CALLER_NUMBER = "%CALLER_NUMBER%";
        public static readonly string CALL_ID = "%CALL_ID%";
        public static readonly string CALL_GUID = "%CALL_GUID%";
        public static readonly string DURATION = "%DURATION%";

        // Werte aus der Registry:
        public static string _numberFormat = string.Empty;
        public static string _urlIncoming = string.Empty;
        public static string _urlOutgoing = string.Empty;
        public static string _urlEstablished = string.Empty;
        public static string _urlMissed = string.Empty;
        public static string _urlCleared = string.Empty;
        /// <summary>
        /// Kept as text and converted on every cleared event. "0" or a negative value turns the
        /// duration filter off, and text that is not an integer is logged and also leaves the
        /// filter off.
        /// </summary>
        public static string _minimumDuration = "3";
        /// <summary>
        /// When an only-extern flag is true, the matching handler ignores calls that IsIntern
        /// classifies as internal.
        /// </summary>
        public static bool _onlyExternIncoming = false;
        public static bool _onlyExternOutgoing = false;
        public static bool _onlyExternEstablished = false;
        public static bool _onlyExternMissed = false;
        public static bool _onlyExternCleared = false;
        /// <summary>
        /// Digit count at or below which a number counts as internal. With 2, "12" is internal and
        /// "123" is not.
        /// </summary>
        public static int _maxInternLength = 2;

        /// <summary>
        /// Our Class logger...
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by all instances and read by Language.GetString. It stays null until SetLanguage
        /// runs, which the constructor does.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                return culture;
            }
            set
            {
                culture = value;
            }
        }
        private static CultureInfo culture = null;

        public Class()
        {
            log.Debug("");

            // An empty or whitespace setting falls back to German, the same result an unknown code
            // gets in SetLanguage.
            string lang = TfUtils.GetSetting(TfDefines.REG_KEY_LANGUAGE);
            log.Debug(lang);
            if (!String.IsNullOrWhiteSpace(lang))
            {
                SetLanguage(lang);
            }
            else
            {
                SetLanguage("deu");
            }

            TfUtils.LoadValues();
        }

        /// <summary>
        /// Only logs and leaves isOk and errorMessage as they were passed in.
        /// </summary>
        public void Check(ref int isOk, ref string errorMessage)
        {
            log.Debug("");
        }

        public void GetInfo(ref TeamfonEventConnectorInterop.OLEConnectorInfo info)
        {
            log.Debug("");
        }

        public void OnIncomingCall(TeamfonEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug(info.callerNumber);

            // Returns only when the number is internal and the flag is set. A template that is not
            // configured also ends the handler below without opening anything.
            if (IsIntern(info.callerNumber) && _onlyExternIncoming)
                return;

            string url = _urlIncoming;
            if (string.IsNullOrEmpty(url))
                return;

            PrepareURL(ref url, info);

            // A URL string passed to Process.Start is handed to the shell, which opens it with the
            // default handler.
            Process.Start(url);
        }

        public void OnOutgoingCall(
            TeamfonEventConnectorInterop.OLEEventConnectorInfo info)
        {
          log.Debug(info.callerNumber);

            if (IsIntern(info.callerNumber) && _onlyExternOutgoing)
                return;

            string url = _urlOutgoing;
            if (string.IsNullOrEmpty(url))
                return;

            PrepareURL(ref url, info);

            Process.Start(url);
        }

        public void OnEstablishedCall(
            TeamfonEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug(info.callerNumber);

            if (IsIntern(info.callerNumber) && _onlyExternEstablished)
                return;

            string url = _urlEstablished;
            if (string.IsNullOrEmpty(url))
                return;

            PrepareURL(ref url, info);

            Process.Start(url);
        }

        public void OnClearedCallCall(
            TeamfonEventConnectorInterop.OLEEventConnectorInfo info)
        {
          log.Debug(info.callerNumber);

          try
          {
            // With the default "3", a call of duration 2 returns here while a call of duration 3
            // passes. This check runs before the internal-call filter.
            int minDuration = Convert.ToInt32(_minimumDuration);
            if (minDuration > 0 && info.duration < minDuration)
            {
              log.Info("Minimum call duration not achieved. Ignoring OnClearedCall-Event.");
              return;
            }
          }
          catch (Exception ex)
          {
            // A conversion failure does not stop the event, and the URL is still opened as if no
            // minimum were set.
            log.Error("Error converting minimum duration value: " + _minimumDuration, ex);
          }

            if (IsIntern(info.callerNumber) && _onlyExternCleared)
                return;

            string url = _urlCleared;
            if (string.IsNullOrEmpty(url))
                return;
            
            PrepareURL(ref url, info);

            Process.Start(url);
        }

        public void OnCancelledRinging(
            TeamfonEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug(info.callerNumber);

            if (IsIntern(info.callerNumber) && _onlyExternMissed)
                return;

            // Missed calls arrive through the cancelled-ringing callback and use the missed
            // template and flag.
            string url = _urlMissed;
            if (string.IsNullOrEmpty(url))
                return;

            PrepareURL(ref url, info);

            Process.Start(url);
        }

        public void SetLanguage(string languagecode)
        {
            log.Debug("");

            // Three-letter codes map to neutral cultures. Anything else, including a null code,
            // falls back to German.
            switch (languagecode)
            {
                case "deu":
                    Culture = new CultureInfo("de");
                    break;
                case "enu":
                    Culture = new CultureInfo("en");
                    break;
                case "fra":
                    Culture = new CultureInfo("fr");
                    break;
                default:
                    Culture = new CultureInfo("de");
                    break;
            }

            // Only the calling thread's cultures change. Other threads take the shared value
            // through Language.GetString.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = Culture;
        }

        public void OnIMPresenceStateChanged(TeamfonEventConnectorInterop.OLEEventConnectorInfoIM info)
        {
        }
        public void OnMyIMPresenceStateChanged(TeamfonEventConnectorInterop.OLEEventConnectorInfoIM info)
        {
        }
        public void OnTCStartUp()
        {
        }
        public void OnTCShutDown()
        {
        }
        public void GetConnectorCaps(ref int caps)
        {
            log.Debug("");
            // Reports the settings capability alone, and OpenSettings below is the matching entry
            // point.
            caps = (int)TeamfonEventConnectorInterop.TeamfonEventConnectorCaps.TF_CAPS_HAS_SETTINGS;
        }

        public void OpenSettings()
        {
            log.Debug("");

            TfOptionsDlg dlg = new TfOptionsDlg();
            // Modal, so this call blocks until the dialog closes.
            dlg.ShowDialog();
        }

        private void PrepareURL(
        ref string url,
        TeamfonEventConnectorInterop.OLEEventConnectorInfo info)
        {
            // Escaping the whole template also turns each % into %25, so "%CALLER_NAME%" has to be
            // searched for as "%25CALLER_NAME%25". Searching for the raw placeholder would find
            // nothing.
            url = Uri.EscapeUriString(url);

            // Values are inserted after the template escape and are escaped by EscapeValue, so
            // characters such as & or / in a caller name stay data instead of splitting the query.
            url = url.Replace(Uri.EscapeUriString(CALLER_NAME), EscapeValue(info.callerName));
            url = url.Replace(Uri.EscapeUriString(CALLER_NUMBER), EscapeValue(FormatPhoneNumber(info.callerNumber)));
            url = url.Replace(Uri.EscapeUriString(CALL_ID), EscapeValue(Convert.ToString(info.callId)));
            url = url.Replace(Uri.EscapeUriString(CALL_GUID), EscapeValue(info.callGuid));
            url = url.Replace(Uri.EscapeUriString(DURATION), EscapeValue(Convert.ToString(info.duration)));

            log.Debug("URL: " + url);
        }

        private static string EscapeValue(string value)
        {
            // Null or empty becomes an empty string, so a missing value removes its placeholder
            // instead of throwing.
            return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
        }


        private string FormatPhoneNumber(string callerNumber)
        {
          // The number is returned as received whenever parsing fails or the number is not valid.
          string retVal = callerNumber;

          try
          {
            // CallerNumber parsen, dabei als Default die Vorwahl DE angeben.
            // Denn wenn die Nummer in internationalem Format
            // übergeben wird, beginnt sie mit + und hat
            // bereits die Country-Daten. 
            // Wenn landesinterne Nummern an der TK-Anlage
            // einfach nur über Zielrufnummer oder AMT+Nummer 
            // gewählt werden, fehlt die Countr-Vorwahl.
            // Dann muss auf jeden Fall die Country-"Default"-Vorwahl von 
            // deren Sitz (=DE) verwendet werden:

            PhoneNumber phoneNumber;

            // An empty or null number throws here and lands in the general catch, which returns it
            // unchanged.
            if (callerNumber.Substring(0, 1) == "+")
            {
              // A leading + carries its own country code, so no default region is passed.
              phoneNumber = PhoneNumberUtil.Instance.Parse(callerNumber, null);
            }
            else
            {
              phoneNumber = PhoneNumberUtil.Instance.Parse(callerNumber, "DE");
            }

            if (phoneNumber.IsValidNumber == true)
            {
              // Splits the national significant number at the destination code length. For
              // example, with country code 49, number 301234567 and a code length of 2, the area
              // is "30" and the rest is "1234567".
              string areacode = phoneNumber.NationalSignificantNumber.Substring(0, phoneNumber.LengthOfNationalDestinationCode);
              string rest = phoneNumber.NationalSignificantNumber.Substring(phoneNumber.LengthOfNationalDestinationCode);

              retVal = string.IsNullOrEmpty(_numberFormat) ? TfDefines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT : _numberFormat;
              
              // Every C, A and N in the format is replaced in that order, and only digits are
              // inserted, so later replacements never touch earlier output. For the example above,
              // "+C (0)A N" gives "+49 (0)30 1234567".
              retVal = retVal.Replace("C", phoneNumber.CountryCode.ToString());
              retVal = retVal.Replace("A", areacode);
              retVal = retVal.Replace("N", rest);
            }
          }
          catch (NumberParseException ex)
          {
            log.Error("Fehler beim Parsen der Nummer", ex);
          }
          catch (Exception ex)
          {
            log.Error("Fehler", ex);
          }
          return retVal;
        }

        private bool IsIntern(string nummer)
        {
          bool retval = false;
          // Only digits are counted, so "+49 30" has four. A number with no digits counts as
          // internal.
          string nur_zahlen = new string(nummer.Where(c => char.IsDigit(c)).ToArray());
          if (nur_zahlen.Length <= _maxInternLength)
          {
            retval = true;
          }

          log.Debug ("retval = " + Convert.ToString (retval));

          return retval;
        }
    }
}
