/*
 * Returns a resource string after setting the calling thread's UI and formatting cultures to
 * Class.Culture; the lookup itself passes Properties.Resources.Culture.
 */
using System.Resources;
using System.Text;
using System.Threading;

namespace EWSConnector
{
    public static class Language
    {
        public static string GetString(string resourceID)
        {
            Thread.CurrentThread.CurrentUICulture = Class.Culture;
            Thread.CurrentThread.CurrentCulture = Class.Culture;

            return Properties.Resources.ResourceManager.GetString(resourceID, Properties.Resources.Culture);
        }
    }
}
