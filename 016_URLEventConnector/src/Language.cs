/*
 * Looks up localized resource strings after resetting the current thread's cultures to
 * Class.Culture, so the text follows the language chosen in SetLanguage.
 */
using System.Text;
using System.Threading;

namespace URLEventConnector
{
    public class Language
    {
        public static string GetString(string resourceID)
        {
            Thread.CurrentThread.CurrentUICulture = Class.Culture;
            Thread.CurrentThread.CurrentCulture = Class.Culture;

            return Properties.Resources.ResourceManager.GetString(resourceID, Properties.Resources.Culture);
        }
    }
}
