/*
 * Backs the contact details popup. Setting Contact copies the contact's phone numbers into a list
 * shown through a collection view and sends change notices for the values derived from the
 * contact; setting RosterItem does the same for the subscription values. LoadDeviceInfoAsync fills
 * the observable Devices collection with the contact's other devices, read over XMPP. The
 * read-only properties return empty text or -1 when contact or roster item is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Data;


using XMPPMessenger.Model;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;

namespace XMPPMessenger.ViewModel
{
    public class ContactDetailsPopupViewModel : INotifyPropertyChanged
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBase applicationBase;
        /// <summary>
        /// Backing list for the Numbers view; the view is refreshed by hand after each change.
        /// </summary>
        private List<string> numbersRaw = new List<string>();
        private CollectionView numbers;
        private Kontakt contact;
        private ObservableCollection<ChatDevice> devices = new ObservableCollection<ChatDevice>();
        private RosterItem rosterItem;

        public Skin Skin
        {
            get
            {
                return this.applicationBase.SKIN;
            }
        }

        public CollectionView Numbers
        {
            get
            {
                return this.numbers;
            }
        }

        public ObservableCollection<ChatDevice> Devices
        {
            get
            {
                return this.devices;
            }
        }

        /// <summary>
        /// The Numbers view wraps numbersRaw, so it must be created before Contact is set.
        /// </summary>
        public ContactDetailsPopupViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            this.numbers = (CollectionView) CollectionViewSource.GetDefaultView(this.numbersRaw);
        }

        public Kontakt Contact
        {
            get
            {
                return this.contact;
            }
            // The value must not be null, since its ContactInfo is read. The number list is
            // rebuilt from scratch; a contact without contact info leaves it empty.
            set
            {
                this.contact = value;
                this.numbersRaw.Clear();
                if(this.contact.ContactInfo != null)
                {
                    foreach(string n in this.contact.ContactInfo.Numbers)
                    {
                        this.numbersRaw.Add(n);
                    }
                }

                this.numbers.Refresh();

                // The derived properties read from contact, so bindings to them only update
                // because they are notified here too.
                this.OnPropertyChanged("Contact");
                this.OnPropertyChanged("DisplayName");
                this.OnPropertyChanged("JabberID");
                this.OnPropertyChanged("PresenceText");
            }
        }

        public RosterItem RosterItem
        {
            get
            {
                return this.rosterItem;
            }
            // Subscription and SubscriptionType are computed from the roster item, so they are
            // notified together with it.
            set
            {
                this.rosterItem = value;
                this.OnPropertyChanged("RosterItem");

                this.OnPropertyChanged("Subscription");
                this.OnPropertyChanged("SubscriptionType");
            }
        }

        public string DisplayName
        {
            get { return this.contact?.DisplayName ?? string.Empty; }
        }
        public string JabberID
        {
            get { return this.contact?.Jid?.Bare ?? string.Empty; }
        }

        public string Subscription
        {
            get {
                if(this.rosterItem == null)
                {
                    return string.Empty;
                }
                return RosterManager.GetTextForSubscriptionType(this.rosterItem.SubscriptionType);
            }
        }

        public int SubscriptionType
        {
            // -1 signals that no roster item is set.
            get { return this.rosterItem?.SubscriptionType ?? -1; }
        }

        public string PresenceText
        {
            get {
                if(this.Contact == null)
                {
                    return string.Empty;
                }
                return this.Contact.PresenceMessage;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Replaces Devices with the devices the XMPP read returns in Others. If the result or its
        /// Others is null, the devices shown before stay in place. An ArgumentNullException from
        /// the read or from building the entries is only logged; other exceptions reach the caller.
        /// </summary>
        public async System.Threading.Tasks.Task LoadDeviceInfoAsync()
        {
            try
            {
                var deviceInfos = await this.applicationBase.XMPP.ReadDeviceListAsync(this.contact?.Jid);
                if(deviceInfos != null && deviceInfos.Others != null)
                {
                    this.Devices.Clear();
                    foreach(var deviceInfo in deviceInfos.Others)
                    {
                        var di = Utils.CreateChatDevice(deviceInfo);
                        this.Devices.Add(di);
                    }
                    return;
                }
            }
            catch(ArgumentNullException ex)
            {
                log.Warn(ex.Message);
            }
        }
    }
}
