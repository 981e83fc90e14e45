/*
 * Runs a fixed query against a fixed ODBC data source and prints three columns of each row to the
 * console. Errors are reported on the console and not thrown.
 */
namespace OdbcConnector
{
    using System;
    using System.Data;
    using System.Data.Odbc;

    public class Odbc
    {
        // Method for testing and reference only
        private static void Test()
        {
            // The connection details are inline here, whereas Class.FetchData takes its connection
            // string from the configured DataSource.
            string myConnectionString = "DSN=PracticalLotusScriptTest;UID=sampleuser;Pwd=<password>;";

            string mySelect = "SELECT CustomerID, ContactName, ContactTitle FROM Customers";

            OdbcConnection myConnection = null;
            OdbcCommand myCommand = null;
            OdbcDataReader myReader = null;
            try
            {
                myConnection = new OdbcConnection(myConnectionString);
                myConnection.Open();
                myCommand = new OdbcCommand(mySelect, myConnection);
                myReader = myCommand.ExecuteReader();
                // Each column goes on its own line. A row with fewer than three columns throws and
                // ends in the generic catch below.
                while (myReader.Read())
                {
                    Console.WriteLine(myReader.GetValue(0).ToString());
                    Console.WriteLine(myReader.GetValue(1).ToString());
                    Console.WriteLine(myReader.GetValue(2).ToString());
                }

                myReader.Close();

            }
            catch (OdbcException ex)
            {
                Console.WriteLine("An ODBC exception occurred: " + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("An exception occurred: " + ex.Message.ToString());
            }
            finally
            {
                // Cleanup runs on success and on failure: an open connection is closed, then the
                // command and connection are disposed if they were created.
                if (myConnection != null && myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }

                if (myCommand != null)
                {
                    myCommand.Dispose();
                }
                if (myConnection != null)
                {
                    myConnection.Dispose();
                }

            }

        }
    }
}
