/*
 * Provides the list of speed dials for the speed dial page. The entries are loaded from the speed
 * dial handler, each one is signed up for presence updates, and one placeholder entry is appended
 * so the page always has a free slot at the end. The list is shown through a collection view
 * sorted by Id; since the backing list is a plain List, each change is followed by a manual
 * refresh. Cleanup signs the entries off from presence updates again.
 */
namespace XMPPMessenger.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Data;

    using XMPPMessenger.Model;
    using XMPPMessenger.View;

    public class KurzwahlenViewModel : INotifyPropertyChanged
    {
        public KurzwahlenPage page;
        private List<Kurzwahl> kurzwahlenRaw = new List<Kurzwahl>();
        private ApplicationBase applicationBase;
        private CollectionView kurzwahlen;
        public CollectionView Kurzwahlen
        {
            get
            {
                return this.kurzwahlen;
            }
        }

        public Skin Skin
        {
            get
            {
                return this.applicationBase.SKIN;
            }
        }

        public static System.Threading.Tasks.Task<KurzwahlenViewModel> CreateAsync(ApplicationBase applicationBase, KurzwahlenPage page)
        {
            var ret = new KurzwahlenViewModel();
            return ret.InitializeAsync(applicationBase, page);
        }

        /// <summary>
        /// Loads the entries before the instance is handed out, so the page binds to a filled list.
        /// </summary>
        private async System.Threading.Tasks.Task<KurzwahlenViewModel> InitializeAsync(ApplicationBase applicationBase, KurzwahlenPage page)
        {
            this.applicationBase = applicationBase;
            this.page = page;
            this.kurzwahlen = (CollectionView)CollectionViewSource.GetDefaultView(this.kurzwahlenRaw);
            await this.FillKurzwahlenAsync();
            return this;
        }

        /// <summary>
        /// If the handler returns null the old list stays, with no new placeholder. Otherwise the
        /// list is rebuilt and every entry is registered for presence before the placeholder is
        /// added.
        /// </summary>
        public async System.Threading.Tasks.Task FillKurzwahlenAsync()
        {
            var speeddials = await this.applicationBase.SpeeddialHandler.GetSpeeddialsAsync(true);
            if(speeddials == null)
            {
                return;
            }

            this.kurzwahlenRaw.Clear();
            foreach(var kw in speeddials)
            {
                this.kurzwahlenRaw.Add(kw);

                //alle registrieren, an denen wir interessiert sind
                await kw.RegisterForPresenceAsync();
            }

            this.AddPlaceholderAtEnd();
        }

        /// <summary>
        /// Only the last entry in list order decides whether a placeholder already exists.
        /// Otherwise a placeholder gets an Id one above the highest Id: with Ids 1, 2 and 5 it gets
        /// 6, and in an empty list 1. As the highest Id it sorts last in the ascending view.
        /// </summary>
        public void AddPlaceholderAtEnd()
        {
            var bPlaceholder = false;
            int maxId = 0;
            foreach(var kw in this.kurzwahlenRaw)
            {
                if(kw.Id > maxId)
                    maxId = kw.Id;
                bPlaceholder = kw.Platzhalter;
            }

            if(!bPlaceholder)
            {
                var newK = new Kurzwahl();
                newK.Platzhalter = true;
                newK.Id = maxId + 1;
                this.kurzwahlenRaw.Add(newK);
            }

            this.SetKurzwahlenViewSort();
        }

        /// <summary>
        /// Counterpart of the registration in FillKurzwahlenAsync; call it when the page is done
        /// with the entries.
        /// </summary>
        public void Cleanup()
        {
            foreach(var kw in this.kurzwahlenRaw)
            {
                kw.UnregisterForPresence();
            }
        }

        public void RefreshKurzwahlenView()
        {
            this.kurzwahlen.Refresh();
            this.OnPropertyChanged("Kurzwahlen");
        }

        private void SetKurzwahlenViewSort()
        {
            if(this.kurzwahlen != null)
            {
                this.kurzwahlen.SortDescriptions.Clear();
                this.kurzwahlen.SortDescriptions.Add(new System.ComponentModel.SortDescription("Id", System.ComponentModel.ListSortDirection.Ascending));
                this.RefreshKurzwahlenView();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
