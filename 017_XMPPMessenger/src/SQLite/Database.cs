/*
 * Two plain key/value row types: Setting holds a key with an optional text or integer value, and
 * Global holds a key, text value and description.
 */
namespace XMPPMessenger.SQLite
{
    public class Setting
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public string StringValue { get; set; }
        public long? IntValue { get; set; }
    }

    public class Global
    {
        public long Id { get; set; }
        /// <summary>
        /// SettingsDatabaseManager reads the schema version from the Global row whose Key equals
        /// Constants.DatabaseVersion.
        /// </summary>
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
