/*
 * Tests the phone-book connector against a temporary SQLite database reached through ODBC. Its
 * connection string and statements are stored under a registry key named by context. xUnit creates
 * a new instance for each test, so each test gets a fresh database of 250 contacts and freshly
 * written values. Listing hands out rows in chunks and keeps its position between calls. Search
 * and reverse search fill placeholders in the stored statements. The options dialog writes values
 * that TfUtils.LoadValues reads back into static fields of Class.
 */
using System;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NordaRel;
using OdbcConnector;
using Xunit;

namespace Tests
{
    public class OdbcConnectorTests : IDisposable
    {
        /// <summary>
        /// Registry subkey name under which this test's values are stored, and the context passed
        /// to each connector call.
        /// </summary>
        const string Context = "xunit";
        /// <summary>
        /// Shared select clause. The search statement is stored as a multi-string value starting
        /// with it, followed by a separate WHERE part.
        /// </summary>
        const string Columns = "SELECT nachname, vorname, strasse, zusatz, plz, ort, firma, email, notiz, tel_buero, tel_mobil, tel_privat FROM kontakte";
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;

        // A phone book of 3 named rows and 247 filler rows, and the context's values pointing at it.
        public OdbcConnectorTests()
        {
            // A random file name keeps each test's database apart.
            string db = Path.Combine(Path.GetTempPath(), "odbc-" + Path.GetRandomFileName() + ".db");
            using (var connection = new OdbcConnection("Driver=SQLite3;Database=" + db))
            {
                connection.Open();
                new OdbcCommand("CREATE TABLE kontakte (nachname, vorname, strasse, zusatz, plz, ort, firma, email, notiz, tel_buero, tel_mobil, tel_privat)", connection).ExecuteNonQuery();
                // Meier has only an office number, Schulz only a mobile number and Weber none. The
                // checks on numbers types and reverse search rely on this.
                new OdbcCommand("INSERT INTO kontakte VALUES ('Meier','Anna','','','','Berlin','Meier GmbH','','','0301234567','',''), " +
                    "('Schulz','Bernd','','','','München','Bauhaus AG','','','','0171555',''), ('Weber','Clara','','','','Hamburg','','','','','','')", connection).ExecuteNonQuery();
                // The recursive query counts i from 1 to 247 and inserts Zett1 to Zett247. These
                // sort after the three named rows, so Meier comes first in the ordered list, and 3
                // + 247 = 250 rows in all.
                new OdbcCommand("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 247) " +
                    "INSERT INTO kontakte SELECT 'Zett' || i, '', '', '', '', '', '', '', '', '', '', '' FROM n", connection).ExecuteNonQuery();
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Quarolin\OdbcConnector\" + Context))
            {
                key.SetValue("dataSource", "Driver=SQLite3;Database=" + db);
                key.SetValue("selectList", Columns + " ORDER BY nachname");
                // Each placeholder sits in a LIKE with a trailing %, so a given value matches as a
                // prefix. SearchesByEachField expects placeholders with no value not to narrow the
                // result.
                key.SetValue("selectSearch", new[] { Columns, "WHERE nachname LIKE '$LASTNAME%' AND vorname LIKE '$FIRSTNAME%' AND firma LIKE '$COMPANY%' AND ort LIKE '$CITY%'" });
                // $NUMBER is written without quotes. A number matches if it equals either the
                // office or the mobile column.
                key.SetValue("selectReversesearch", Columns + " WHERE tel_buero = $NUMBER OR tel_mobil = $NUMBER");
            }
        }

        // The connector sets the thread's culture; give the next test its own back.
        public void Dispose()
        {
            // Restores the cultures captured in the field initializer, because the connector
            // changes the thread's culture.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
        }

        /// <summary>
        /// Turns (field, value) pairs into request entries and passes them and the result array by
        /// ref, as the connector's Search expects.
        /// </summary>
        static OLEPhoneBookEntry[] Search(Class connector, params (OLESearchFieldType field, string value)[] fields)
        {
            OLEPhoneBookSearchRequestEntry[] request = fields.Select(f => new OLEPhoneBookSearchRequestEntry { field = (int)f.field, value = f.value }).ToArray();
            OLEPhoneBookEntry[] result = null;
            connector.Search(Context, ref request, ref result);
            return result;
        }

        [Fact]
        public void ListsEveryRowInChunksThenEmptyAndSearchLeavesTheListAlone()
        {
            var connector = new Class();
            OLEPhoneBookEntry[] chunk = null;
            connector.ReadEntries(Context, ref chunk);
            // The first chunk holds 200 of the 250 rows.
            Assert.Equal(200, chunk.Length);
            // Meier's only number is the office one, so exactly one number of type office is
            // mapped.
            Assert.Equal(("Meier", "Anna", "Berlin"), (chunk[0].lastname, chunk[0].firstname, chunk[0].city));
            Assert.Equal(new[] { (int)OLENumberTypeID.office }, chunk[0].numbers.Select(n => n.type));

            // A search between chunks must not disturb the listing position.
            Assert.Single(Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_LASTNAME, "Weber")));
            connector.ReadEntries(Context, ref chunk);
            // The rest, 250 − 200 = 50 rows, then an empty array marks the end.
            Assert.Equal(50, chunk.Length);
            connector.ReadEntries(Context, ref chunk);
            Assert.Empty(chunk);

            int more;
            // A limited read after the end starts from the first row again: 5 rows returned, and
            // more reports the 250 − 5 = 245 left.
            connector.ReadEntriesLimited(Context, 5, out more, ref chunk);
            Assert.Equal((5, 245), (chunk.Length, more));
        }

        [Fact]
        public void SearchesByEachFieldWithTheOtherPlaceholdersLeftOut()
        {
            var connector = new Class();
            Assert.Equal("Schulz", Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_LASTNAME, "Sch")).Single().lastname);
            Assert.Equal("Weber", Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_FIRSTNAME, "Cla")).Single().lastname);
            Assert.Equal("Schulz", Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_COMPANY, "Bauhaus")).Single().lastname);
            Assert.Equal("Meier", Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_CITY, "Ber")).Single().lastname);
            // Fields given together must all match. Meier lives in Berlin, so Meier with Hamburg
            // finds nothing.
            Assert.Empty(Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_LASTNAME, "Meier"), (OLESearchFieldType.OLE_SEARCH_FIELD_CITY, "Hamburg")));
            // a value is bound as a parameter, never spliced into the statement
            Assert.Empty(Search(connector, (OLESearchFieldType.OLE_SEARCH_FIELD_LASTNAME, "x' OR '1'='1")));
        }

        [Fact]
        public void ReverseSearchFindsANumberAndMissesAnother()
        {
            var connector = new Class();
            OLEPhoneBookEntry[] result = null;
            // "0171555" is Schulz's mobile number. "0899999" is no one's, which gives an empty
            // array, not null.
            connector.ReverseSearch(Context, "0171555", ref result);
            Assert.Equal("Schulz", result.Single().lastname);
            connector.ReverseSearch(Context, "0899999", ref result);
            Assert.Empty(result);
        }

        [Fact]
        public void SettingsDialogSavesWhatWasTyped()
        {
            // The dialog opened for this context loads the stored values, so the data source box
            // shows the SQLite connection string.
            using (var dialog = new TfOptionsDlg(Context))
            {
                dialog.Show();
                Assert.StartsWith("Driver=SQLite3", dialog.Controls["textBoxDataSource"].Text);
                dialog.Controls["textBoxDataSource"].Text = "DSN=other";
                // A multi-line statement must come back with its line break intact.
                dialog.Controls["textBoxSelectList"].Text = "SELECT a" + Environment.NewLine + "FROM b";
                ((Button)dialog.Controls["buttonOk"]).PerformClick();
            }
            // Clears the static fields, so the assertion sees only what LoadValues reads back.
            Class.DataSource = Class.SelectList = null;
            TfUtils.LoadValues(Context);
            Assert.Equal(("DSN=other", "SELECT a" + Environment.NewLine + "FROM b"), (Class.DataSource, Class.SelectList));
            // The dialog leaves the search statement alone, so the value written by the
            // constructor still begins with SELECT.
            Assert.StartsWith("SELECT", Class.SelectSearch);
        }
    }
}
