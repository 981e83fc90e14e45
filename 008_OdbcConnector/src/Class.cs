/*
 * Serves phone-book lookups from an ODBC data source. The connection string and three SELECT
 * templates are static settings, and each query method calls TfUtils.LoadValues(context) first.
 * The list query runs once into the _contacts cache: ReadEntries hands that cache out in chunks
 * and moves _currentListIndex forward, while ReadEntriesLimited always starts from its first row.
 * Search and ReverseSearch query fresh on every call and turn $-placeholders into positional ODBC
 * parameters through BindPlaceholders. FetchData maps twelve fixed result columns onto one entry
 * each, with up to three phone numbers.
 */
namespace OdbcConnector
{
    using System.Collections.Generic;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Globalization;

    using NordaRel;
    using System.Threading;
    using log4net;
    using log4net.Appender;
    using log4net.Repository.Hierarchy;
    using System.Linq;

    using System.Data.Odbc;
    using System.Data;



    public class Class : ITfDirectory
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection, so log4net
        /// configuration can address this class by its full name.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These are shared by all instances. FetchData uses DataSource as its connection string,
        /// and the three templates feed the list, Search and ReverseSearch queries.
        /// </summary>
        public static string DataSource = string.Empty;
        public static string SelectSearch = string.Empty;
        public static string SelectReversesearch = string.Empty;
        public static string SelectList = string.Empty;        
        /// <summary>
        /// Index in _contacts where the next ReadEntries chunk starts. It starts at 0 and only
        /// grows.
        /// </summary>
        private int _currentListIndex;

        /// <summary>
        /// Largest number of entries one ReadEntries call returns.
        /// </summary>
        private static readonly int MAX_CHUNK_SIZE = 200;
        /// <summary>
        /// Static, so a language set through any instance changes the culture that
        /// Language.GetString applies for all of them.
        /// </summary>
        private static CultureInfo culture = null;
        public static CultureInfo Culture
        {
            get { return Class.culture; }
            set { Class.culture = value; }
        }
        /// <summary>
        /// Rows of the list query that ReadEntries and ReadEntriesLimited page through; Search and
        /// ReverseSearch keep their hits apart from it.
        /// </summary>
        private List<OLEPhoneBookEntry> _contacts = new List<OLEPhoneBookEntry>();


        #region ITfDirectory implementations

        /// <summary>
        /// Takes the language from the "language" setting. An empty or whitespace value falls back
        /// to "deu", and SetLanguage also maps unknown codes to German.
        /// </summary>
        public Class()
        {
            
            log.Debug("...");
            string language = TfUtils.GetSetting("language");
            log.Debug(language);
            if (!string.IsNullOrWhiteSpace(language))
            {
                SetLanguage(string.Empty, language);
            }
            else { 
                SetLanguage(string.Empty, "deu"); 
            }            
   
        }

        /// <summary>
        /// Only logs, so isOk and errorMessage keep whatever values the caller passed in.
        /// </summary>
        public void Check(string context, ref int isOk, ref string errorMessage)
        {
            log.Debug("...");
        }

        public void CreateEntry(string context, ref OLEPhoneBookEntry item, string countrycode, string areacode)
        {
            log.Debug("...");
            // not implemented
        }

        public void DeleteEntry(string context, int id)
        {
            log.Debug("...");
            // not implemented
        }

        public void GetConnectorCaps(string context, ref int caps)
        {
            log.Debug("...");
            // The flags are combined with bitwise OR. Create, update and delete have no caps bit
            // here, which matches their empty bodies.
            caps = (int)(
                NordaRel.ConnectorCap.CONN_CAP_REVERSESEARCH
                | NordaRel.ConnectorCap.CONN_CAP_SEARCH
                | NordaRel.ConnectorCap.CONN_CAP_SETTINGS
                | NordaRel.ConnectorCap.CONN_CAP_NO_TEST
                | NordaRel.ConnectorCap.CONN_CAP_NO_SEPARATE_ENTRY);
        }

        public void GetInfo(string context, ref OLEConnectorInfo info)
        {
            log.Debug("...");
            info.author = "QuaroLin GmbH";
            info.connectorname = "ODBC-DirectoryConnector";
            info.date = "08.02.2017";
            info.version = "1.0";
            info.description = "ODBC-Telefonbuchkonnektor";
            // Reports the file of the first FileAppender on the root logger, or an empty name when
            // log4net has no such appender.
            FileAppender fileAppender = ((Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<FileAppender>().FirstOrDefault();
            info.logfileName = fileAppender != null ? fileAppender.File : string.Empty;
        }


        public void OpenSettings(string context)
        {
            log.Debug("...");
            // ShowDialog is modal, so this call returns only after the settings dialog closes.
            OdbcConnector.TfOptionsDlg dlg = new OdbcConnector.TfOptionsDlg(context);
            dlg.ShowDialog();
        }

        public void ReadEntriesLimited(string context, int maxCount, out int moreAvailableCount, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            InternalReadEntriesLimited(context, maxCount, out moreAvailableCount, ref result);
        }

        /// <summary>
        /// Returns up to maxCount cached list rows, always counted from the first row. It does not
        /// touch _currentListIndex, so it does not affect ReadEntries paging. Errors are logged and
        /// give a null result instead of an exception.
        /// </summary>
        private void InternalReadEntriesLimited(string context, int maxCount, out int moreAvailableCount, ref NordaRel.OLEPhoneBookEntry[] result)
        {          
            log.Debug("...");
            moreAvailableCount = 0;
            try
            {
                TfUtils.LoadValues(context);
                // The list query runs only while the cache is empty, so later calls reuse the rows
                // already fetched.
                if ((_contacts.Count == 0) && (!FetchData(SelectList, ref _contacts)))
                {
                    log.Error("Error fetching data");
                    result = null;
                    return;
                }

                // e.g. 500 cached with maxCount 200 gives 200 entries and moreAvailableCount 300.
                result = new NordaRel.OLEPhoneBookEntry[Math.Min(maxCount, _contacts.Count)];
                int i = 0;
                for(int j=0; j<_contacts.Count; j++)
                {
                    if (i >= maxCount) { break; }
                    result[i++] = _contacts[j];
                }

                // i is the number of rows copied, so this counts the cached rows left beyond the
                // result.
                moreAvailableCount = (_contacts.Count - i);
            }
            catch (Exception exception)
            {
                log.Debug("...", exception);
                result = null;
            }
        }

        /// <summary>
        /// Returns the next chunk of the cached list on each call. Unlike the other readers it
        /// throws on failure: an ApplicationException with an empty message and a null result,
        /// either when LoadValues reports false or when the fetch fails.
        /// </summary>
        public void ReadEntries(string context, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            log.Debug("...");
            
            try
            {
                if (!TfUtils.LoadValues(context)) { result = null; throw new System.ApplicationException(""); }
                if ((_contacts.Count == 0) && (!FetchData(SelectList, ref _contacts)))
                {
                    log.Debug("Unable to fetch data");
                    result = null;
                    throw new System.ApplicationException("");
                }

                // Example with 450 cached rows: successive calls return rows 0-199, 200-399 and
                // 400-449 (newIndex capped at 449), and after that empty arrays, since resultCount
                // becomes 450 - 450 = 0.
                int newIndex = _currentListIndex + MAX_CHUNK_SIZE - 1;
                if (newIndex > _contacts.Count - 1)
                {
                    newIndex = _contacts.Count - 1;
                }
                int resultCount = newIndex - _currentListIndex + 1;

                result = new NordaRel.OLEPhoneBookEntry[resultCount];
                int j = 0;
                for (int i = _currentListIndex; i <= newIndex; i++)
                {
                    result[j++] = _contacts[i];
                }
                // Moves the cursor past the rows just returned. Without this, each call would
                // repeat the same chunk.
                _currentListIndex = newIndex + 1;
            }
            catch (Exception exception)
            {
                log.Debug("...", exception);
                result = null;
                // Any error, including those thrown above, ends up here and is rethrown as a new
                // ApplicationException. The original exception is only logged.
                throw new System.ApplicationException("");
            }

        }

        /// <summary>
        /// Looks up entries by phone number. The number is bound through $NUMBER in
        /// SelectReversesearch, so it reaches the driver as a parameter and is not spliced into the
        /// SQL.
        /// </summary>
        public void ReverseSearch(string context, string number, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            log.Debug("...");
            try
            {
                TfUtils.LoadValues(context);
                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("$NUMBER", number);
                List<string> bound = new List<string>();
                string mySelect = BindPlaceholders(SelectReversesearch, values, bound);
                List<OLEPhoneBookEntry> contacts = new List<OLEPhoneBookEntry>();
                // FetchData's return value is not checked. A failed query gives whatever rows were
                // read before the failure, usually an empty array, and not null.
                FetchData(mySelect, bound, ref contacts);
                result = new NordaRel.OLEPhoneBookEntry[contacts.Count];

                int i = 0;
                foreach (var myContact in contacts)
                {
                    result[i] = myContact;
                    i++;
                }
            }
            catch (Exception exception)
            {
                log.Debug("...", exception);
                result = null;
            }
        }

        /// <summary>
        /// Builds placeholder values from the request fields. Unrecognized field types are skipped,
        /// and the query is run with parameters just as in ReverseSearch.
        /// </summary>
        public void Search(string context, ref NordaRel.OLEPhoneBookSearchRequestEntry[] request, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            log.Debug("...");
            try
            {
                TfUtils.LoadValues(context);
                Dictionary<string, string> values = new Dictionary<string, string>();
                for (int i = 0; i < request.Length; i++)
                {
                    string key = null;
                    if (request[i].field == (int)OLESearchFieldType.OLE_SEARCH_FIELD_LASTNAME)
                        key = "$LASTNAME";
                    else if (request[i].field == (int)OLESearchFieldType.OLE_SEARCH_FIELD_FIRSTNAME)
                        key = "$FIRSTNAME";
                    else if (request[i].field == (int)OLESearchFieldType.OLE_SEARCH_FIELD_COMPANY)
                        key = "$COMPANY";
                    else if (request[i].field == (int)OLESearchFieldType.OLE_SEARCH_FIELD_CITY)
                        key = "$CITY";
                    // If a field type appears more than once, only its first request value is
                    // kept.
                    if (key != null && !values.ContainsKey(key))
                        values.Add(key, request[i].value);
                }
                // A placeholder the request lacks is bound empty, so "LIKE '$CITY%'" matches any city
                // instead of the literal text.
                foreach (string placeholder in new[] { "$LASTNAME", "$FIRSTNAME", "$COMPANY", "$CITY" })
                    if (!values.ContainsKey(placeholder)) values.Add(placeholder, string.Empty);
                List<string> bound = new List<string>();
                string mySelect = BindPlaceholders(SelectSearch, values, bound);
                List<OLEPhoneBookEntry> contacts = new List<OLEPhoneBookEntry>();
                FetchData(mySelect, bound, ref contacts);
                result = new NordaRel.OLEPhoneBookEntry[contacts.Count];

                int j = 0;
                foreach (var myContact in contacts)
                {
                    result[j] = myContact;
                    j++;
                }
            }
            catch (Exception exception)
            {
                log.Debug("...", exception);
                result = null;
            }
        }

        /// <summary>
        /// Rewrites template into ODBC SQL with '?' markers and appends the matching values to
        /// bound in marker order. ODBC parameters are positional, so that order must match. A bare
        /// placeholder such as $NUMBER becomes one '?'. A quoted literal that contains any
        /// placeholder becomes one '?' bound to the literal's text with the values filled in, so
        /// with $LASTNAME = "Mei" the text LIKE '$LASTNAME%' becomes LIKE ? with "Mei%".
        /// </summary>
        private static string BindPlaceholders(string template, IDictionary<string, string> values, List<string> bound)
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            int pos = 0;
            while (pos < template.Length)
            {
                if (template[pos] == '\'')
                {
                    int end = pos + 1;
                    // Scans to the closing quote, stepping over doubled quotes, so 'O''Brien' ends
                    // after the n and its text is O'Brien.
                    while (end < template.Length && (template[end] != '\'' || (end + 1 < template.Length && template[end + 1] == '\'')))
                        end += template[end] == '\'' ? 2 : 1;
                    // An unterminated literal is copied through unchanged, together with the rest
                    // of the template.
                    if (end >= template.Length) { sql.Append(template, pos, template.Length - pos); break; }
                    string literal = template.Substring(pos + 1, end - pos - 1).Replace("''", "'");
                    // Literals without placeholders are kept as written, quotes and doubled quotes
                    // included.
                    if (values.Keys.Any(k => literal.Contains(k)))
                    {
                        foreach (var pair in values) literal = literal.Replace(pair.Key, pair.Value ?? string.Empty);
                        sql.Append('?');
                        bound.Add(literal);
                    }
                    else sql.Append(template, pos, end - pos + 1);
                    pos = end + 1;
                    continue;
                }
                // Outside literals, the first key that matches at this position is replaced. A
                // null value is bound as an empty string.
                string key = values.Keys.FirstOrDefault(k => string.CompareOrdinal(template, pos, k, 0, k.Length) == 0);
                if (key != null) { sql.Append('?'); bound.Add(values[key] ?? string.Empty); pos += key.Length; }
                else sql.Append(template[pos++]);
            }
            return sql.ToString();
        }

        /// <summary>
        /// Public entry point for queries without parameters.
        /// </summary>
        public bool FetchData(string selectStatement, ref List<OLEPhoneBookEntry> contacts)
        {
            return FetchData(selectStatement, new List<string>(), ref contacts);
        }

        /// <summary>
        /// Runs selectStatement and appends one entry per row to contacts. It returns false after
        /// logging any exception. Rows added before the failure stay in the list.
        /// </summary>
        private bool FetchData(string selectStatement, IList<string> parameterValues, ref List<OLEPhoneBookEntry> contacts)
        {
            log.Debug(selectStatement);
            string myConnectionString = DataSource;
            OdbcConnection myConnection = null;
            OdbcCommand myCommand = null;
            OdbcDataReader myReader = null;
            bool result = true;
            try
            {
                myConnection = new OdbcConnection(myConnectionString);
                myConnection.Open();
                myCommand = new OdbcCommand(selectStatement, myConnection);
                foreach (string parameterValue in parameterValues)
                {
                    // OdbcCommand binds parameters by position, so the "?" name is only nominal
                    // and the list order decides which marker gets which value.
                    myCommand.Parameters.AddWithValue("?", parameterValue);
                }
                myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    OLEPhoneBookEntry contact = new OLEPhoneBookEntry();
                    contact.source = (int)SourceID.orange;
                    // The configured query must yield at least twelve columns in this order: last
                    // name, first name, two address lines, postal code, city, company, email,
                    // notes, then office, mobile and home numbers. A shorter row throws and makes
                    // the call return false.
                    contact.lastname = myReader.GetValue(0).ToString();
                    contact.firstname = myReader.GetValue(1).ToString();
                    contact.address1 = myReader.GetValue(2).ToString();
                    contact.address2 = myReader.GetValue(3).ToString();
                    contact.postalCode = myReader.GetValue(4).ToString();
                    contact.city = myReader.GetValue(5).ToString();
                    contact.company = myReader.GetValue(6).ToString();
                    contact.email = myReader.GetValue(7).ToString();
                    contact.notes = myReader.GetValue(8).ToString();

                    string telExtOffice = myReader.GetValue(9).ToString();
                    string telExtMobile = myReader.GetValue(10).ToString();
                    string telExtHome = myReader.GetValue(11).ToString();
                    List<OLEPhoneNumber> numbers = new List<OLEPhoneNumber>();
                    int numCount = 0;
                    // DBNull.ToString() is empty, so NULL or empty number columns add no number.
                    // Only the office number is marked as the default.
                    if (telExtOffice != string.Empty)
                    {
                        OLEPhoneNumber number = new OLEPhoneNumber();
                        number.number = telExtOffice;
                        number.isDefault = 1;
                        number.type = (int)OLENumberTypeID.office;
                        number.unknownTypeString = string.Empty;
                        numbers.Add(number);
                        numCount++;
                    }

                    if (telExtMobile != string.Empty)
                    {
                        OLEPhoneNumber number = new OLEPhoneNumber();
                        number.number = telExtMobile;
                        number.isDefault = 0;
                        number.type = (int)OLENumberTypeID.mobile;
                        number.unknownTypeString = string.Empty;
                        numbers.Add(number);
                        numCount++;
                    }

                    if (telExtHome != string.Empty)
                    {
                        OLEPhoneNumber number = new OLEPhoneNumber();
                        number.number = telExtHome;
                        number.isDefault = 0;
                        number.type = (int)OLENumberTypeID.home;
                        number.unknownTypeString = string.Empty;
                        numbers.Add(number);
                        numCount++;
                    }

                    int numIndex = 0;
                    // The array has 0 to 3 slots, one for each non-empty number column.
                    contact.numbers = new OLEPhoneNumber[numCount];
                    foreach (var number in numbers)
                    {
                        contact.numbers[numIndex++] = number;
                    }

                    contacts.Add(contact);
                }

                myReader.Close();

            }
            catch (OdbcException ex)
            {
                log.Error("An ODBC exception occurred", ex);
                result = false;
            }
            catch (Exception ex)
            {
                log.Error("An exception occurred", ex);
                result = false;
            }
            finally
            {
                // The connection and command are closed and disposed on every path. They are null
                // only if the failure came before they were created.
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    {
                        myConnection.Close();
                    }

                    if (myCommand != null)
                    {
                        myCommand.Dispose();
                    }

                    myConnection.Dispose();
                }
            }
            
            return result;

        }

        /// <summary>
        /// Maps three-letter codes to neutral cultures ("deu" to de, "enu" to en, "fra" to fr). Any
        /// other code becomes de. context is not used.
        /// </summary>
        public void SetLanguage(string context, string languagecode)
        {
            log.Debug("...");
            switch (languagecode)
            {
                case "deu":
                    {
                        Class.Culture = new CultureInfo("de");
                        break;
                    }
                case "enu":
                    {
                        Class.Culture = new CultureInfo("en");
                        break;
                    }
                case "fra":
                    {
                        Class.Culture = new CultureInfo("fr");
                        break;
                    }
                default:
                    {
                        Class.Culture = new CultureInfo("de");
                        break;
                    }
            }
            // Sets both UI text and number/date formatting, but only for the calling thread.
            // Language.GetString sets them again on each lookup.
            Thread.CurrentThread.CurrentUICulture = Class.Culture;
            Thread.CurrentThread.CurrentCulture = Class.Culture;
            // ensures as well correct Currency, Decimal Seperators
        }

        /// <summary>
        /// Does nothing beyond logging, so the item keeps whatever values the caller passed in.
        /// </summary>
        public void UpdateEntry(string context, ref OLEPhoneBookEntry item, string countrycode, string areacode)
        {
            log.Debug("...");
            // not implemented
        }

        #endregion

    }


}
