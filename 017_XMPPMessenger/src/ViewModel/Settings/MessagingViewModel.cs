/*
 * Backs the messaging settings page. The constructor reads every value once from
 * applicationBase.Settings and reads the PEP messages from PresenceHandler. Each editable property
 * writes straight back to Settings when it is set, after raising PropertyChanged. Toggle-style
 * options are exposed as Setting objects with getters only, so changes to them go through those
 * objects rather than through this class. Device data is not read in the constructor:
 * LoadDeviceInfo fills Devices and OwnDevice asynchronously, and RemoveDevice trims the list
 * locally.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using XMPPMessenger.Model;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;

namespace XMPPMessenger.ViewModel.Settings
{
    public class MessagingViewModel : INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created once and afterwards only cleared and refilled, so a view bound to Devices keeps
        /// the same collection and sees each change through its collection notifications.
        /// </summary>
        private ObservableCollection<ChatDevice> devices = new ObservableCollection<ChatDevice>();
        public ObservableCollection<ChatDevice> Devices { get { return devices; } }
        private ApplicationBase applicationBase;

        public string cachedPepDefaultMessage1;

        private Setting autoOnPhone;
        private Setting idleAutoAway;
        private string idleAutoAwayMessage;
        private Setting statusOnClose;
        private StatusOnCloseStates statusOnCloseStatus;
        private string statusOnCloseMessage;
        private Setting statusOnStart;
        private string statusOnStartMessage;
        private int idleAutoAwayTime;
        private Setting screenlockAutoAway;
        private string screenlockAutoAwayMessage;
        private ChatDevice ownDevice;
        private string pepDefaultMessage1;
        private string pepDefaultMessage2;
        private string pepDefaultMessage3;
        private string pepDefaultMessage4;
        private string pepDefaultMessage5;

        /// <summary>
        /// These numeric values are what gets stored in SettingStatusOnCloseStatus: Away is 2 and
        /// Dnd is 3. With 0, neither of the two bool properties reports true.
        /// </summary>
        private enum StatusOnCloseStates
        {
            Unknown = 0,
            Away = 2,
            Dnd = 3
        }

        public MessagingViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;

            // StatusOnClose
            this.statusOnClose = this.applicationBase.Settings.GetSetting(typeof(SettingStatusOnClose));
            // The stored integer is cast straight to the enum, so 2 or 3 selects a choice and any
            // other number selects neither.
            this.statusOnCloseStatus = (StatusOnCloseStates)this.applicationBase.Settings.GetIntValue(typeof(SettingStatusOnCloseStatus));
            // Missing string values become empty strings, so bound text fields never receive null.
            this.statusOnCloseMessage = this.applicationBase.Settings.GetStringValue(typeof(SettingStatusOnCloseMessage)) ?? string.Empty;

            // StatusOnStart
            this.statusOnStart = this.applicationBase.Settings.GetSetting(typeof(SettingStatusOnStart));
            this.statusOnStartMessage = this.applicationBase.Settings.GetStringValue(typeof(SettingStatusOnStartMessage)) ?? string.Empty;

            // AutoOnPhone
            this.autoOnPhone = this.applicationBase.Settings.GetSetting(typeof(SettingAutoOnPhone));

            // IdleAutoAway
            this.idleAutoAway = this.applicationBase.Settings.GetSetting(typeof(SettingIdleAutoAway));
            // A missing idle time falls back to 1.
            this.idleAutoAwayTime = this.applicationBase.Settings.GetIntValue(typeof(SettingIdleAutoAwayTime)) ?? 1;
            this.idleAutoAwayMessage = this.applicationBase.Settings.GetStringValue(typeof(SettingIdleAutoAwayMessage)) ?? string.Empty;

            // ScreenlockAutoAway
            this.screenlockAutoAway = this.applicationBase.Settings.GetSetting(typeof(SettingScreenlockAutoAway));
            this.screenlockAutoAwayMessage = this.applicationBase.Settings.GetStringValue(typeof(SettingScreenlockAutoAwayMessage)) ?? string.Empty;

            // PEP Default Messages
            List<string> pepMessages = this.applicationBase.PresenceHandler.GetPepMessages();
            // At most the first five PEP messages are taken, and a shorter list leaves the later
            // slots null. For example, three messages fill slots 1 to 3 and leave 4 and 5 null,
            // which UpdatePepDefaultMessagesSetting later stores as empty strings. A null list
            // leaves all five slots null.
            if (pepMessages != null)
            {
                if (pepMessages.Count >= 1)
                {
                    this.pepDefaultMessage1 = pepMessages[0];
                }
                if (pepMessages.Count >= 2)
                {
                    this.pepDefaultMessage2 = pepMessages[1];
                }
                if (pepMessages.Count >= 3)
                {
                    this.pepDefaultMessage3 = pepMessages[2];
                }
                if (pepMessages.Count >= 4)
                {
                    this.pepDefaultMessage4 = pepMessages[3];
                }
                if (pepMessages.Count >= 5)
                {
                    this.pepDefaultMessage5 = pepMessages[4];
                }
            }
        }

        /// <summary>
        /// Clears the list first so repeated calls do not append duplicates. If the XMPP call
        /// returns null, the list stays empty and OwnDevice keeps its previous value. With no
        /// Others, only OwnDevice is set.
        /// </summary>
        public async Task LoadDeviceInfo()
        {
            devices.Clear();
            DeviceInfos deviceInfos = await applicationBase.XMPP.ReadOwnDeviceListAsync();
            if (deviceInfos != null)
            {
                if (deviceInfos.Others != null)
                {
                    foreach (DeviceInfo deviceInfo in deviceInfos.Others)
                    {
                        ChatDevice chatDevice = Utils.CreateChatDevice(deviceInfo);
                        // Entries from Others go into the list, while the Local entry goes to
                        // OwnDevice instead.
                        Devices.Add(chatDevice);
                    }
                }
                this.OwnDevice = Utils.CreateChatDevice(deviceInfos.Local);
            }
        }

        /// <summary>
        /// Removes only the first device whose Id matches. Returning right after Remove also ends
        /// the foreach, whose enumerator would throw on its next step after the collection changed.
        /// An unknown id leaves the list unchanged.
        /// </summary>
        public void RemoveDevice(string deviceId)
        {
            foreach (ChatDevice device in devices)
            {
                if (device.Id == deviceId)
                {
                    devices.Remove(device);
                    return;
                }
            }
        }

        #region AutoOnPhone
        public Setting AutoOnPhone
        {
            get { return this.autoOnPhone; }
        }
        #endregion

        #region IdleAutoAway
        public Setting IdleAutoAway
        {
            get { return this.idleAutoAway; }
        }
        /// <summary>
        /// Each editable setter follows the same order: store the field, raise PropertyChanged,
        /// then persist with Settings.SetValue. The value is therefore saved on every change, with
        /// no separate save step.
        /// </summary>
        public string IdleAutoAwayMessage
        {
            get { return this.idleAutoAwayMessage; }
            set
            {
                this.idleAutoAwayMessage = value;
                OnPropertyChanged("IdleAutoAwayMessage");
                this.applicationBase.Settings.SetValue(typeof(SettingIdleAutoAwayMessage), value);
            }
        }
        #endregion

        #region StatusOnClose
        public Setting StatusOnClose
        {
            get { return this.statusOnClose; }
        }
        public bool StatusOnCloseStatusAway
        {
            get { return (this.statusOnCloseStatus == StatusOnCloseStates.Away); }
            // A false value is ignored, so unchecking one choice changes nothing. The selection
            // changes only when the other choice is set to true, which overwrites the shared
            // statusOnCloseStatus field.
            set
            {
                if (value)
                {
                    this.statusOnCloseStatus = StatusOnCloseStates.Away;
                    OnPropertyChanged("StatusOnCloseStatusAway");
                    // Persisted as the enum's numeric value, 2 for Away.
                    this.applicationBase.Settings.SetValue(typeof(SettingStatusOnCloseStatus), (int)this.statusOnCloseStatus);
                }
            }
        }
        public bool StatusOnCloseStatusDnd
        {
            get { return (this.statusOnCloseStatus == StatusOnCloseStates.Dnd); }
            set
            {
                if (value)
                {
                    this.statusOnCloseStatus = StatusOnCloseStates.Dnd;
                    OnPropertyChanged("StatusOnCloseStatusDnd");
                    // Persisted as 3 for Dnd.
                    this.applicationBase.Settings.SetValue(typeof(SettingStatusOnCloseStatus), (int)this.statusOnCloseStatus);
                }
            }
        }
        public string StatusOnCloseMessage
        {
            get { return this.statusOnCloseMessage; }
            set
            {
                this.statusOnCloseMessage = value;
                OnPropertyChanged("StatusOnCloseMessage");
                this.applicationBase.Settings.SetValue(typeof(SettingStatusOnCloseMessage), value);
            }
        }
        #endregion

        #region StatusOnStart
        public Setting StatusOnStart
        {
            get { return this.statusOnStart; }
        }
        public string StatusOnStartMessage
        {
            get { return this.statusOnStartMessage; }
            set
            {
                this.statusOnStartMessage = value;
                OnPropertyChanged("StatusOnStartMessage");
                this.applicationBase.Settings.SetValue(typeof(SettingStatusOnStartMessage), value);
            }
        }
        #endregion

        #region IdleAutoAwayTime
        /// <summary>
        /// Stored as given, with no range check; the constructor supplies 1 when no value was
        /// saved.
        /// </summary>
        public int IdleAutoAwayTime
        {
            get { return this.idleAutoAwayTime; }
            set
            {
                this.idleAutoAwayTime = value;
                OnPropertyChanged("IdleAutoAwayTime");
                this.applicationBase.Settings.SetValue(typeof(SettingIdleAutoAwayTime), value);
            }
        }
        #endregion

        #region ScreenlockAutoAway
        public Setting ScreenlockAutoAway
        {
            get { return this.screenlockAutoAway; }
        }
        public string ScreenlockAutoAwayMessage
        {
            get { return this.screenlockAutoAwayMessage; }
            set
            {
                this.screenlockAutoAwayMessage = value;
                OnPropertyChanged("ScreenlockAutoAwayMessage");
                this.applicationBase.Settings.SetValue(typeof(SettingScreenlockAutoAwayMessage), value);
            }
        }
        #endregion

        #region OwnDevice
        /// <summary>
        /// Filled by LoadDeviceInfo and, unlike the other properties, never written to Settings.
        /// </summary>
        public ChatDevice OwnDevice
        {
            get { return this.ownDevice; }
            set
            {
                this.ownDevice = value;
                OnPropertyChanged("OwnDevice");
            }
        }
        #endregion

        #region PepDefaultMessage1
        /// <summary>
        /// Each of the five PEP setters rewrites the whole stored list, not only its own slot.
        /// </summary>
        public string PepDefaultMessage1
        {
            get { return this.pepDefaultMessage1; }
            set
            {
                this.pepDefaultMessage1 = value;
                OnPropertyChanged("PepDefaultMessage1");
                this.UpdatePepDefaultMessagesSetting();
            }
        }
        #endregion

        #region PepDefaultMessage2
        public string PepDefaultMessage2
        {
            get { return this.pepDefaultMessage2; }
            set
            {
                this.pepDefaultMessage2 = value;
                OnPropertyChanged("PepDefaultMessage2");
                this.UpdatePepDefaultMessagesSetting();
            }
        }
        #endregion

        #region PepDefaultMessage3
        public string PepDefaultMessage3
        {
            get { return this.pepDefaultMessage3; }
            set
            {
                this.pepDefaultMessage3 = value;
                OnPropertyChanged("PepDefaultMessage3");
                this.UpdatePepDefaultMessagesSetting();
            }
        }
        #endregion

        #region PepDefaultMessage4
        public string PepDefaultMessage4
        {
            get { return this.pepDefaultMessage4; }
            set
            {
                this.pepDefaultMessage4 = value;
                OnPropertyChanged("PepDefaultMessage4");
                this.UpdatePepDefaultMessagesSetting();
            }
        }
        #endregion

        #region PepDefaultMessage5
        public string PepDefaultMessage5
        {
            get { return this.pepDefaultMessage5; }
            set
            {
                this.pepDefaultMessage5 = value;
                OnPropertyChanged("PepDefaultMessage5");
                this.UpdatePepDefaultMessagesSetting();
            }
        }
        #endregion

        /// <summary>
        /// Builds a list of exactly five strings, turning null slots into empty strings, and
        /// serializes it as a JSON array. It then stores the UTF-8 bytes of that JSON,
        /// Base64-encoded, as one setting. For example, slot 1 set to "Lunch" with the rest null
        /// gives the JSON ["Lunch","","","",""] before encoding. A reader of this setting has to
        /// undo the steps in reverse order: Base64, then UTF-8, then JSON.
        /// </summary>
        private void UpdatePepDefaultMessagesSetting()
        {
            List<string> messages = new List<string>()
            {
                this.pepDefaultMessage1 ?? string.Empty,
                this.pepDefaultMessage2 ?? string.Empty,
                this.pepDefaultMessage3 ?? string.Empty,
                this.pepDefaultMessage4 ?? string.Empty,
                this.pepDefaultMessage5 ?? string.Empty
            };

            string rawJson = JsonConvert.SerializeObject(messages);
            string base64Json = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(rawJson));

            this.applicationBase.Settings.SetValue(typeof(SettingPepDefaultMessages), base64Json);
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside the class can also raise change notifications for a named
        /// property.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }        
        #endregion
    }
}
