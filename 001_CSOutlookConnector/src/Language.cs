/*
 * Looks up a resource string after applying the connector's chosen culture to the calling thread's
 * UI and formatting cultures.
 */
namespace CSOutlookConnector {
	public class Language {
		public static string GetString(string resourceID) {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Class.Culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = Class.Culture;
			return Properties.Resources.ResourceManager.GetString(resourceID, global::CSOutlookConnector.Properties.Resources.Culture);
		}
	}
}
