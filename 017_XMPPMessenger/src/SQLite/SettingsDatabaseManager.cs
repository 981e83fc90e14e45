/*
 * Brings the SQLite schema up to the version the program needs by running numbered SQL scripts in
 * order. CheckDatabaseVersion reads the stored version from Globals and treats any read failure as
 * version 0. For each missing step it finds the public static string field named versionN by
 * reflection, runs it through ExecuteScript and records N with WriteDatabaseVersion. Each of these
 * calls opens and disposes its own SQLiteEntities context. A failing script ends the loop, so the
 * next start resumes at that step.
 */
namespace XMPPMessenger.SQLite
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    using System.Reflection;
    using XMPPMessenger.Tools;

    public class SettingsDatabaseManager
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Must equal the highest versionN field; if it is raised without adding that field,
        /// GetScriptForVersion returns an empty string for the missing step.
        /// </summary>
        private static readonly int neededVersion = 4;
        /// <summary>
        /// Step 0 to 1 creates the base tables and seeds the DatabaseVersion row with an empty
        /// value, which WriteDatabaseVersion then fills; without that row its UPDATE would change
        /// nothing.
        /// </summary>
        public static string version1 = @"
			CREATE TABLE 'Contact' (
				'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
				'Jid'	TEXT,
				'Name'	TEXT,
				'PermanentMUC'	INTEGER,
				'Type'	INTEGER,
				'State'	INTEGER,
				'LastChatTime'	INTEGER
			);	

			CREATE TABLE 'Globals' (
				'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
				'Key'	TEXT NOT NULL,
				'Value'	TEXT,
				'Description'	TEXT
			);

			CREATE TABLE 'Settings' (
				'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
				'Key'	TEXT NOT NULL UNIQUE,
				'StringValue'	TEXT,
				'IntValue'	INTEGER
			);

			CREATE TABLE 'Attachment' (
				'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
				'MessageId'	TEXT NOT NULL,
				'Filename'	TEXT,
				'Filepath'	TEXT,
				'AttachmentDescriptor' TEXT
			);

			INSERT INTO Globals(Key,Value,Description) values('DatabaseVersion','','Current version of database');
		";

        public static void CheckDatabaseVersion()
        {

            int currentVersion = 0;
            using (var db = new SQLiteEntities())
            {
                try
                {
                    // This also throws, leaving 0, when FirstOrDefault returns null or when Value
                    // is not an integer, such as the empty string seeded by version1.
                    currentVersion = Convert.ToInt32(db.Globals.Where(s => s.Key == Constants.DatabaseVersion).FirstOrDefault<Global>().Value);
                }
                catch (Exception)
                {
                    // Version 1 hat key noch nicht, fehler kann/soll ignoriert werden
                }
            }

            if (currentVersion < neededVersion)
            {
                log.Info("Updating database from version " + Convert.ToString(currentVersion) + " to current version " + Convert.ToString(neededVersion));
                // Example: with stored version 2 the loop runs version3 and then version4, writing
                // 3 after the first and 4 after the second.
                for (int i = currentVersion; i < neededVersion; i++)
                {
                    try
                    {
                        ExecuteScript(GetScriptForVersion(i, i + 1));
                    }
                    catch (Exception)
                    {
                        // Keep the last completed version so the next run starts again at this step.
                        return;
                    }
                    // The version is written after every step rather than once at the end, so a
                    // later failure keeps the progress already made.
                    WriteDatabaseVersion(i + 1);
                }
            }
        }

        /// <summary>
        /// Holt sich die entsprechende Version der Konstanten einer aktuellen Version.
        /// </summary>
        /// <param name="currentVersion">Welche Version ist aktuell in der Datenbank</param>
        /// <param name="targetVersion">Zu welche Version soll upgedatet werden</param>
        private static string GetScriptForVersion(int currentVersion, int targetVersion)
        {
            try
            {
                // A target of 3 resolves to the field version3, so script fields must stay public
                // and static to be found.
                string constName = "version" + Convert.ToString(targetVersion);
                string script = (string)typeof(SettingsDatabaseManager)
                   .GetField(constName, BindingFlags.Public | BindingFlags.Static)
                   .GetValue(null);
                return script;
            }
            catch (Exception ex)
            {
                log.Error("", ex);
                // A missing field yields an empty string instead of an exception, so
                // CheckDatabaseVersion's catch never sees this case.
                return string.Empty;
             }
        }

        /// <summary>
        /// Rethrows after logging so that CheckDatabaseVersion can stop at the failing step.
        /// </summary>
        public static void ExecuteScript(string script)
        {
            using (var db = new SQLiteEntities())
            {
                try
                {
                    db.Database.ExecuteSqlCommand(script);
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                    throw;
                }
            }
        }

        public static void WriteDatabaseVersion(int version)
        {
            // ExecuteSqlCommand sends {0} as a parameter rather than splicing it into the text;
            // the version is stored as a string, which CheckDatabaseVersion parses back with
            // Convert.ToInt32.
            string script = @"UPDATE Globals SET Value = {0} WHERE Key = 'DatabaseVersion'";
            using (var db = new SQLiteEntities())
            {
                try
                {
                    db.Database.ExecuteSqlCommand(script, Convert.ToString(version));
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so the upgrade loop moves on to the next
                    // step even when the version was not recorded.
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Step 1 to 2 adds the RosterItems table.
        /// </summary>
        public static string version2 = @"
			CREATE TABLE 'RosterItems' (
				'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
				'Jid'	TEXT NOT NULL,
				'SubscriptionState'	INTEGER NOT NULL,
				'InitialSubscriptionDone'	INTEGER NOT NULL,
				'Name'	TEXT
			);
		";

        /// <summary>
        /// Step 2 to 3 removes these keys from Settings.
        /// </summary>
        public static string version3 = @"
			DELETE FROM Settings WHERE Key = 'statusoncloseactive'
									OR Key = 'statusonclosemessage'
									OR Key = 'statusonclosestatus'
									OR Key = 'statusonstartactive'
									OR Key = 'statusonstartmessage';
		";

        /// <summary>
        /// Step 3 to 4 removes the OfflineMessageTimestamp entry from Globals.
        /// </summary>
        public static string version4 = @"
			DELETE FROM Globals WHERE Key = 'OfflineMessageTimestamp';
		";
    }
}
