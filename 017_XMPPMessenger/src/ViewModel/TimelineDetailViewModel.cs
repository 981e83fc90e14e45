/*
 * Holds the application object, the page and the contact for the timeline detail page, and exposes
 * the skin to bind to.
 */
namespace XMPPMessenger.ViewModel
{
    using System.ComponentModel;

    using XMPPMessenger.Model;
    using XMPPMessenger.View;

    public class TimelineDetailViewModel : INotifyPropertyChanged
    {
        public TimelineDetailPage page;
        private ApplicationBase applicationBase;
        private Kontakt kontakt;

        public Skin Skin
        {
            get
            {
                return this.applicationBase.SKIN;
            }
        }

        /// <summary>
        /// All three values are stored as given; the Skin getter needs applicationBase to be set.
        /// </summary>
        public TimelineDetailViewModel(ApplicationBase applicationBase, TimelineDetailPage page, Kontakt kontakt)
        {
            this.applicationBase = applicationBase;
            this.page = page;
            this.kontakt = kontakt;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
