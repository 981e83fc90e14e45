/*
 * Tests the event connector, which runs the SQL statement stored for each call event against an
 * ODBC data source. Configure creates a fresh SQLite file with a calls table and rewrites the
 * connector's registry key. Rows reads the table back as pipe-joined strings. Each test fires
 * events on a new connector and compares the rows that appear.
 */
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using Microsoft.Win32;
using QuarolinEventConnectorInterop;
using Xunit;

namespace Tests
{
    public class OdbcEventConnectorTests
    {
        /// <summary>
        /// Registry value names, in the same order as the statements array given to Configure and
        /// as the On* calls fire them.
        /// </summary>
        static readonly string[] Events = { "incomingCall", "outgoingCall", "establishedCall", "clearedCall", "cancelledRinging" };

        // A fresh SQLite database with a "calls" table, and each event's statement (null: unset).
        static string Configure(string[] statements)
        {
            string db = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            string dataSource = "Driver=SQLite3;Database=" + db;
            using (var connection = new OdbcConnection(dataSource))
            {
                connection.Open();
                new OdbcCommand("CREATE TABLE calls (event TEXT, number TEXT, name TEXT, guid TEXT, id INTEGER, duration INTEGER)", connection).ExecuteNonQuery();
            }
            // Removing the whole key first means no statement set by an earlier test stays active.
            // The false argument avoids an error when the key is absent.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Quarolin\OdbcEventConnector", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Quarolin\OdbcEventConnector"))
            {
                key.SetValue("dataSource", dataSource);
                for (int i = 0; i < Events.Length; i++)
                    if (statements[i] != null)
                        key.SetValue(Events[i], statements[i]);
            }
            return dataSource;
        }

        static List<string> Rows(string dataSource)
        {
            var rows = new List<string>();
            using (var connection = new OdbcConnection(dataSource))
            {
                connection.Open();
                OdbcDataReader reader = new OdbcCommand("SELECT * FROM calls", connection).ExecuteReader();
                while (reader.Read())
                    rows.Add(string.Join("|", reader[0], reader[1], reader[2], reader[3], reader[4], reader[5]));
            }
            return rows;
        }

        [Fact]
        public void EachEventRunsItsStatementWithTheCallsValues()
        {
            var statements = new string[Events.Length];
            for (int i = 0; i < Events.Length; i++)
                statements[i] = "INSERT INTO calls VALUES ('" + Events[i] + "', $CALLER_NUMBER, $CALLER_NAME, $CALL_GUID, $CALL_ID, $DURATION)";
            string dataSource = Configure(statements);

            var connector = new OdbcEventConnector.Class();
            // The apostrophe in the name must reach the table intact. The number "030 1234567" is
            // expected back as "+49301234567", so the connector normalizes it before use.
            var info = new OLEEventConnectorInfo { callerNumber = "030 1234567", callerName = "O'Brien", callGuid = "g-1", callId = 7, duration = 95 };
            connector.OnIncomingCall(info);
            connector.OnOutgoingCall(info);
            connector.OnEstablishedCall(info);
            connector.OnClearedCallCall(info);
            connector.OnCancelledRinging(info);

            var expected = new List<string>();
            foreach (string e in Events)
                expected.Add(e + "|+49301234567|O'Brien|g-1|7|95");
            // One row per event, each carrying the same call values.
            Assert.Equal(expected, Rows(dataSource));
        }

        [Fact]
        public void UnsetStatementRunsNothing()
        {
            // Only outgoingCall has a statement, so firing an incoming call must insert nothing.
            string dataSource = Configure(new[] { null, "INSERT INTO calls (event) VALUES ('outgoing')", null, null, null });

            var connector = new OdbcEventConnector.Class();
            connector.OnIncomingCall(new OLEEventConnectorInfo { callerNumber = "030 1234567" });

            Assert.Empty(Rows(dataSource));
        }
    }
}
