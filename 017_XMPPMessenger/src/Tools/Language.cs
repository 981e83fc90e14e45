using System.Resources;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// The app's texts (Language.resx) in the app's culture.
    /// </summary>
    public static class Language
    {
        private static readonly ResourceManager resourceManager = new ResourceManager(typeof(Language));

        /// <summary>
        /// An unknown id gives the id itself, so a missing text shows up instead of failing.
        /// </summary>
        public static string GetString(string resourceID)
        {
            var culture = ((App)System.Windows.Application.Current)?.ApplicationBase?.Culture;
            return resourceManager.GetString(resourceID, culture) ?? resourceID;
        }
    }
}
