/*
 * Holds the registry path and the value names for the connector's settings: the data source, the
 * three query templates and the language.
 */
namespace OdbcConnector
{
    using System.Windows.Forms;

    class TfDefines
    {
        public static readonly string APP_REGISTRY_PATH = @"Software\Quarolin\OdbcConnector";
        public static readonly string REGISTRY_KEY_DATA_SOURCE = "dataSource";
        public static readonly string REGISTRY_KEY_SELECT_SEARCH = "selectSearch";
        public static readonly string REGISTRY_KEY_SELECT_REVERSESEARCH = "selectReversesearch";
        public static readonly string REGISTRY_KEY_SELECT_LIST = "selectList";
        public const string REG_KEY_LANGUAGE = "language";  
    }
}
