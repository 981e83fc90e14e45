/*
 * Looks up localized resource strings after applying the connector's shared culture to the calling
 * thread.
 */
namespace OdbcConnector
{
    using System.Threading;

    public class Language
    {
        public static string GetString(string resourceID)
        {
            Thread.CurrentThread.CurrentUICulture = Class.Culture;
            Thread.CurrentThread.CurrentCulture = Class.Culture;
            return global::OdbcConnector.Properties.Resources.ResourceManager.GetString(resourceID, Properties.Resources.Culture);
        }
    }
    
}
