/*
 * Enumerates data source kinds; Other, being first, is the default.
 */
namespace PluginBase {
	public enum DataSourceType {
		Other,
		Outlook,
		Teambase,
		Favorite,
		ODBC,
		Datev,
		SpeedDials,
		CallHistory,
		ExchangeWebService
	}
}
