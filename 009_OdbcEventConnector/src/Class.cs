/*
 * Plugs into a telephony host as an event connector. Each call-event handler takes the SQL
 * statement set for that event, fills in call placeholders and runs it against the ODBC data
 * source held in Class.DataSource. The constructor picks the thread culture from the stored
 * language setting and then calls TfUtils.LoadValues. The statements, data source and number
 * format sit in public static fields shared by every instance. ExecuteStatement inlines the
 * timestamp, call id and duration as text, but turns the caller GUID, number and name into
 * positional ? parameters, formatting the number first through FormatPhoneNumber; all database and
 * parsing errors are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using libphonenumber;
using System.Reflection;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using log4net;

namespace OdbcEventConnector
{
    public class Class : QuarolinEventConnectorInterop.ITfEvent
    {
        /// <summary>
        /// Logger named after this class, used for tracing every entry point.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Placeholder tokens searched for in the configured statements: CALLER_NAME, CALLER_NUMBER
        /// and CALL_GUID become bound parameters, while the other three are replaced by literal
        /// text.
        /// </summary>
        public static readonly String CALLER_NAME = "$CALLER_NAME";
        public static readonly String CALLER_NUMBER = "$CALLER_NUMBER";
        public static readonly String CALL_ID = "$CALL_ID";
        public static readonly String CALL_GUID = "$CALL_GUID";
        public static readonly String DURATION = "$DURATION";
        public static readonly String TIMESTAMP = "$TIMESTAMP";
        /// <summary>
        /// Template for FormatPhoneNumber built from the letters C, A and N; when empty,
        /// TfDefines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT applies.
        /// </summary>
        public static string _numberFormat = String.Empty;
        /// <summary>
        /// Connection string passed unchanged to a new OdbcConnection for every statement.
        /// </summary>
        public static string DataSource = String.Empty;
        /// <summary>
        /// One SQL statement per call event; an empty value makes that event run nothing.
        /// </summary>
        public static string IncomingCall = String.Empty;
        public static string OutgoingCall = String.Empty;
        public static string EstablishedCall = String.Empty;
        public static string ClearedCall = String.Empty;
        public static string CancelledRinging = String.Empty;
        /// <summary>
        /// Null until SetLanguage runs; shared by every instance and by Language.GetString.
        /// </summary>
        private static System.Globalization.CultureInfo culture = null;
        public static System.Globalization.CultureInfo Culture
        {
            get { return Class.culture; }
            set { Class.culture = value; }
        }

        public Class()
        {
            log.Debug("");

            // A missing or blank setting falls back to "deu", as does any unrecognised code inside
            // SetLanguage.
            String languageSetting = TfUtils.GetSetting(TfDefines.REG_KEY_LANGUAGE);
            log.Debug(languageSetting);

            if (!String.IsNullOrWhiteSpace(languageSetting))
            {
                SetLanguage(languageSetting);
            }
            else
            {
                SetLanguage("deu");
            }

            TfUtils.LoadValues();
        }

        /// <summary>
        /// Leaves isOk and errorMessage exactly as the caller passed them.
        /// </summary>
        public void Check(ref int isOk, ref string errorMessage)
        {
            log.Debug("");
        }

        /// <summary>
        /// Fills the fixed name, version and description the host reads for this connector.
        /// </summary>
        public void GetInfo(ref QuarolinEventConnectorInterop.OLEConnectorInfo info)
        {
            log.Debug("");

            info.author = "QuaroLin GmbH"; // who made it
            info.connectorname = "ODBC-EventConnector"; // name of connector
            info.date = "28.02.2017"; // release date
            info.version = "1.0"; // version number
            info.description = "ODBC-Eventkonnektor"; // description for administration/configuration
        }

        /// <summary>
        /// Each call-event handler only chooses its statement field; all the work happens in
        /// ExecuteStatement.
        /// </summary>
        public void OnIncomingCall(QuarolinEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug("");
            ExecuteStatement(IncomingCall, info);
        }

        public void OnOutgoingCall(QuarolinEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug("");
            ExecuteStatement(OutgoingCall, info);
        }

        public void OnEstablishedCall(QuarolinEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug("");
            ExecuteStatement(EstablishedCall, info);
        }

        public void OnClearedCallCall(QuarolinEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug("");
            ExecuteStatement(ClearedCall, info);
        }

        public void OnCancelledRinging(QuarolinEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug("");
            ExecuteStatement(CancelledRinging, info);
        }

        /// <summary>
        /// Maps a three-letter code to a neutral culture ("deu" to de, "enu" to en, "fra" to fr,
        /// anything else to de) and applies it to the calling thread.
        /// </summary>
        public void SetLanguage(string languagecode)
        {
            log.Debug("");

            switch (languagecode)
            {
                case "deu":
                    Class.Culture = new System.Globalization.CultureInfo("de");
                    break;
                case "enu":
                    Class.Culture = new System.Globalization.CultureInfo("en");
                    break;
                case "fra":
                    Class.Culture = new System.Globalization.CultureInfo("fr");
                    break;
                default:
                    Class.Culture = new System.Globalization.CultureInfo("de");
                    break;
            }

            // Thread culture affects only this thread, which is why Language.GetString applies
            // Class.Culture again before each lookup.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Class.Culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = Class.Culture;

        }

        /// <summary>
        /// Presence changes and host start-up or shutdown are part of the interface but need no
        /// action here.
        /// </summary>
        public void OnIMPresenceStateChanged(QuarolinEventConnectorInterop.OLEEventConnectorInfoIM info)
        {
        }

        public void OnMyIMPresenceStateChanged(QuarolinEventConnectorInterop.OLEEventConnectorInfoIM info)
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
            // Reports the settings capability as the only flag, matching OpenSettings below.
            caps = (int)QuarolinEventConnectorInterop.ConnectorCaps.FONLINE_CONN_CAP_SETTINGS;
        }

        public void OpenSettings()
        {
            log.Debug("");

            OdbcEventConnector.TfOptionsDlg optionsDlg = new TfOptionsDlg();
            // Modal, so it blocks the calling thread until the dialog closes.
            optionsDlg.ShowDialog();
        }

        private void SetIMState(int state)
        {
        }

        /// <summary>
        /// Order matters here: literal replacements run first, then one regex pass turns the three
        /// caller tokens into ? markers and records their values in order of appearance, because
        /// ODBC binds ? parameters by position.
        /// </summary>
        public void ExecuteStatement(String statement, QuarolinEventConnectorInterop.OLEEventConnectorInfo info)
        {
            log.Debug(statement);

            // An event with no statement configured runs nothing.
            if (String.IsNullOrEmpty(statement))
                return;

            DateTime currentTime = DateTime.Now;
            String dateTimeFormat = "yyyy-MM-dd HH:mm:ss";

            // The local time is written as yyyy-MM-dd HH:mm:ss and already wrapped in single
            // quotes, so a statement uses $TIMESTAMP without quotes of its own.
            statement = statement.Replace(Class.TIMESTAMP, "'" + currentTime.ToString(dateTimeFormat) + "'");
            statement = statement.Replace(Class.CALL_ID, Convert.ToString(info.callId));
            statement = statement.Replace(Class.DURATION, Convert.ToString(info.duration));

            String callGuid = info.callGuid;
            // Formatted before binding; if formatting fails, the raw number is bound instead.
            String callerNumber = FormatPhoneNumber(info.callerNumber);
            String callerName = info.callerName;
            List<String> parameterValues = new List<String>();

            // For example, "INSERT INTO t VALUES ($CALLER_NAME, $CALL_GUID, $CALLER_NAME)" becomes
            // "INSERT INTO t VALUES (?, ?, ?)" with the values [name, guid, name]; a repeated
            // token adds one parameter per occurrence.
            statement = Regex.Replace(statement,
                Regex.Escape(Class.CALL_GUID) + "|" + Regex.Escape(Class.CALLER_NUMBER) + "|" + Regex.Escape(Class.CALLER_NAME),
                match =>
                {
                    if (match.Value == Class.CALL_GUID)
                    {
                        parameterValues.Add(callGuid);
                    }
                    else if (match.Value == Class.CALLER_NUMBER)
                    {
                        parameterValues.Add(callerNumber);
                    }
                    else
                    {
                        // Only CALLER_NAME can reach this branch, since the pattern matches just
                        // the three tokens.
                        parameterValues.Add(callerName);
                    }
                    return "?";
                });

            // The logged text holds ? markers, not the caller values.
            log.Debug(statement);

            String connectionString = Class.DataSource;
            OdbcConnection odbcConnection = null;
            OdbcCommand odbcCommand = null;

            try
            {
                odbcConnection = new OdbcConnection(connectionString);
                odbcConnection.Open();

                odbcCommand = new OdbcCommand(statement, odbcConnection);
                foreach (String parameterValue in parameterValues)
                {
                    // OdbcCommand binds by position, so this list order must match the ? order; a
                    // null value is sent as an empty string.
                    odbcCommand.Parameters.AddWithValue("?", parameterValue ?? String.Empty);
                }
                odbcCommand.ExecuteNonQuery();

            }
            catch (OdbcException e)
            {
                // Errors are logged and not rethrown, so a failing statement never reaches the
                // host's event call.
                log.Error("An ODBC exception occurred", e);
            }
            catch (Exception e)
            {
                log.Error("An exception occurred", e);
            }
            finally
            {
                // The connection is non-null even when Open failed; it is closed only if it is
                // open, and the command is disposed before the connection.
                if (odbcConnection != null)
                {
                    if (odbcConnection.State.Equals(System.Data.ConnectionState.Open))
                    {
                        odbcConnection.Close();
                    }
                    if (odbcCommand != null)
                    {
                        odbcCommand.Dispose();
                    }
                    odbcConnection.Dispose();
                }
            }

        }

        /*
         * Wandelt die Telefonnummer in das gewünschte Zielformat um
         */
        private String FormatPhoneNumber(String callerNumber)
        {
            // Stays the input when parsing fails or the number is invalid; a null or empty input
            // throws at Substring and lands in the general catch.
            String result = callerNumber;

            try
            {
                PhoneNumber phoneNumber = null;
                // Numbers starting with + are parsed with no region; all others are read as German
                // numbers, so "030 1234567" becomes +49 30 1234567.
                if (callerNumber.Substring(0, 1) == "+")
                {
                    phoneNumber = PhoneNumberUtil.Instance.Parse(callerNumber, null);
                }
                else
                {
                    phoneNumber = PhoneNumberUtil.Instance.Parse(callerNumber, "DE");
                }

                if (phoneNumber.IsValidNumber)
                {
                    // Splits the national significant number by destination code length: for
                    // +49301234567 with a reported length of 2, areaCode is "30" and
                    // subscriberNumber is "1234567".
                    String areaCode = phoneNumber.NationalSignificantNumber.Substring(0, phoneNumber.LengthOfNationalDestinationCode);
                    String subscriberNumber = phoneNumber.NationalSignificantNumber.Substring(phoneNumber.LengthOfNationalDestinationCode);

                    result = !String.IsNullOrEmpty(_numberFormat) ? _numberFormat : TfDefines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT;

                    // Every C, A and N in the template is substituted; the inserted digits contain
                    // none of these letters, so later replacements can't disturb them. With "+CAN"
                    // the example gives "+49301234567", and with "+C0AN" it gives "+490301234567".
                    result = result.Replace("C", phoneNumber.CountryCode.ToString());
                    result = result.Replace("A", areaCode);
                    result = result.Replace("N", subscriberNumber);
                }
            }
            catch (NumberParseException e)
            {
                log.Error("Fehler beim Parsen der Nummer", e);
            }
            catch (Exception e)
            {
                log.Error("Fehler", e);
            }

            return result;
        }
    }
}
