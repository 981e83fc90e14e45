/*
 * Looks up a localized resource string after putting the shared Class.Culture on the calling
 * thread, since SetLanguage sets it only on its own thread.
 */
using System.Text;

namespace OdbcEventConnector
{
    public class Language
    {
        public static string GetString(string resourceID)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Class.Culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = Class.Culture;

            return OdbcEventConnector.Properties.Resources.ResourceManager.GetString(resourceID, OdbcEventConnector.Properties.Resources.Culture);
        }
    }
}
