/*
 * Backs the popup that edits one speed dial. Setting Speeddial copies its fields into separate
 * edit values that the popup binds to, so edits do not touch the speed dial until
 * UpdateSpeeddialAsync runs. That method first keeps a copy of the old values in OldSpeeddial,
 * then writes the edit values back and marks the entry as a placeholder when label, number and JID
 * are all blank.
 */
using System.Threading.Tasks;
using XMPPMessenger.Model;
using System.ComponentModel;


namespace XMPPMessenger.ViewModel
{
    public class SpeeddialEditPopupViewModel : INotifyPropertyChanged
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase applicationBase;
        /// <summary>
        /// Snapshot of the values before the last UpdateSpeeddialAsync; null until that method has
        /// run.
        /// </summary>
        private Kurzwahl oldSpeeddial;
        private Kurzwahl speeddial;
        /// <summary>
        /// Edit values; they differ from the speed dial until UpdateSpeeddialAsync copies them
        /// back.
        /// </summary>
        private string label;
        private string number;
        private string jabberID;
        private bool dialnow;
        private bool intern;

        public Skin Skin
        {
            get
            {
                return this.applicationBase.SKIN;
            }
        }

        public SpeeddialEditPopupViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
        }

        public Kurzwahl OldSpeeddial
        {
            get
            {
                return this.oldSpeeddial;
            }
        }

        public Kurzwahl Speeddial
        {
            get
            {
                return this.speeddial;
            }
            // The value must not be null. All edit values are reloaded from it and each is
            // notified so the popup fields show the new entry.
            set
            {
                this.speeddial = value;
                this.label = value.Bezeichnung;
                this.number = value.Nummer;
                this.jabberID = value.Jid;
                this.intern = value.Intern;
                this.dialnow = value.Dialnow;

                this.OnPropertyChanged("Speeddial");
                this.OnPropertyChanged("Intern");
                this.OnPropertyChanged("Dialnow");
                this.OnPropertyChanged("JabberID");
                this.OnPropertyChanged("Number");
                this.OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// The snapshot copies label, number, both flags and the JID; other fields keep their
        /// defaults. The placeholder flag follows the result: blank label, number and JID give a
        /// placeholder, any one filled in gives a normal entry.
        /// </summary>
        public async Task UpdateSpeeddialAsync()
        {
            this.oldSpeeddial = new Kurzwahl
            {
                Bezeichnung = this.speeddial.Bezeichnung,
                Nummer = this.speeddial.Nummer,
                Intern = this.speeddial.Intern,
                Dialnow = this.speeddial.Dialnow
            };
            await this.oldSpeeddial.SetJidAsync(this.speeddial.Jid);

            this.speeddial.Bezeichnung = this.label;
            this.speeddial.Nummer = this.number;
            this.speeddial.Intern = this.intern;
            this.speeddial.Dialnow = this.dialnow;
            // The JID is set through the async setter, both for the snapshot and for the edited
            // entry.
            await this.speeddial.SetJidAsync(this.jabberID);

            if(string.IsNullOrWhiteSpace(this.speeddial.Bezeichnung)
                && string.IsNullOrWhiteSpace(this.speeddial.Nummer)
                && string.IsNullOrWhiteSpace(this.speeddial.Jid))
            {
                this.speeddial.Platzhalter = true;
            }
            else
            {
                this.speeddial.Platzhalter = false;
            }
        }

        public string Label
        {
            get { return this.label; }
            set
            {
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public string Number
        {
            get { return this.number; }
            set
            {
                // Surrounding whitespace is removed, so " 123 " is stored as "123"; a null value
                // would throw here.
                this.number = value.Trim();
                this.OnPropertyChanged("Number");
            }
        }

        public string JabberID
        {
            get { return this.jabberID; }
            set
            {
                // Trimmed like Number; the label is kept as typed.
                this.jabberID = value.Trim();
                this.OnPropertyChanged("JabberID");
            }
        }

        public bool Dialnow
        {
            get
            {
                return this.dialnow;
            }
            set
            {
                this.dialnow = value;
                this.OnPropertyChanged("Dialnow");
            }
        }

        public bool Intern
        {
            get
            {
                return this.intern;
            }
            set
            {
                this.intern = value;
                this.OnPropertyChanged("Intern");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
