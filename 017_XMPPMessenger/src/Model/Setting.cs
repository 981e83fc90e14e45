/*
 * Holds one named settings value and writes it to its store. The empty marker classes that follow
 * carry attributes giving each setting's key, default value and store target. Settings reads those
 * attributes, and Save reads the store target as well. Setting Value always raises
 * PropertyChanged. It calls Save only when the value really differs and SaveOnChange is on. Save
 * writes to the local database, the server web service or the registry, logs store failures
 * without rethrowing, and then hands the value to the chat connection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TeamSIPHelper;
using TeamSIPUtilities;
using XMPPMessenger.Attributes;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// One settings value under its key, as kept by Settings, loaded from the stores and
    /// provisioned by the server.
    /// </summary>
    public class Setting : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Logger named after the declaring type, so its entries can be filtered to this class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Level on the server the value was provisioned for.
        /// </summary>
        public enum ProvisionLevelType
        {
            Global,
            Customer,
            Section,
            User
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string KeyName { get; set; }

        private object value;
        /// <summary>
        /// A setting handed out for binding (Settings.GetSetting) saves itself when the view
        /// changes it.
        /// </summary>
        public object Value
        {
            get => value;
            set
            {
                // object.Equals copes with nulls and compares boxed values by content. Setting 5
                // over a boxed 5 gives changed = false: the notification still fires, but nothing
                // is saved.
                bool changed = !Equals(this.value, value);
                this.value = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Value)));
                if (changed && SaveOnChange)
                    Save();
            }
        }

        /// <summary>
        /// False unless set, so a setting built with either constructor does not persist view
        /// changes on its own.
        /// </summary>
        internal bool SaveOnChange { get; set; }
        public long KeyId { get; set; }
        public bool ClientOnly { get; set; }
        public bool Readonly { get; set; }
        /// <summary>
        /// Defaults to User when no provision level is given.
        /// </summary>
        public ProvisionLevelType ProvisionLevel { get; set; } = ProvisionLevelType.User;

        public Setting(string keyName)
        {
            KeyName = keyName;
        }

        public Setting(string keyName, object value)
        {
            KeyName = keyName;
            // Assigned to the field, so building a setting neither notifies nor saves.
            this.value = value;
        }

        /// <summary>
        /// Writes the value to the store its setting type names (local database by default) and
        /// hands it on to the chat service. Called with the Settings lock held, so it must not use
        /// the Settings accessors that take it.
        /// </summary>
        public void Save()
        {
            var applicationBase = ((App)System.Windows.Application.Current)?.ApplicationBase;
            var type = applicationBase?.Settings?.GetSettingType(KeyName);
            // A key with no known setting type falls back to the local database. This lookup runs
            // before the try block, so its failures are not caught there.
            var target = type == null ? Settings.StoreTargetType.DatabaseLocal
                : ((SettingsStoreTargetAttribute)type.GetCustomAttribute(typeof(SettingsStoreTargetAttribute))).Value;

            try
            {
                switch (target)
                {
                    case Settings.StoreTargetType.DatabaseLocal:
                        // A null value writes nothing to the local database. Store-supported types
                        // are written as they are; any other type is serialized for the target
                        // first.
                        if (Value != null)
                            SQLite.Store.SaveSetting(KeyName, Settings.IsStoreSupportedDataType(Value) ? Value : Settings.SerializeSettingsObject(target, Value));
                        break;
                    case Settings.StoreTargetType.DatabaseServer:
                        // When no web service is registered, nothing is sent to the server. The
                        // setting goes as a one-item list, together with the application's
                        // shutdown cancellation token.
                        var webservice = ((App)System.Windows.Application.Current)?.Container?.GetInstance<IWebservice>();
                        webservice?.SetProvisionedSettingsAsync(new List<Setting> { this }, applicationBase.ApplicationShutdowncancellationToken);
                        break;
                    case Settings.StoreTargetType.Registry:
                        // Written under the client's registry path, using the same
                        // raw-or-serialized rule as the local database.
                        RegistryUtils.SetRegistryValue(CommonDefines.REG_PATH_TELEPHONYCLIENT, KeyName, Settings.IsStoreSupportedDataType(Value) ? Value : Settings.SerializeSettingsObject(target, Value));
                        break;
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, so callers never see store failures, and the
                // chat-service step below still runs.
                log.Error("Unable to save setting " + KeyName, ex);
            }

            // Runs whether or not the store write succeeded; it is skipped only when there is no
            // application base or chat connection.
            applicationBase?.XMPP?.SetSettingAsync(KeyName, Value);
        }
    }

    // The settings the app knows (Settings.Initialize). The key is the name without "Setting" in
    // lower camel case, except where the service reads its own key.

    [SettingsKey("windowWidth"), SettingsDefaultValue(null), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingWindowWidth { }

    /// <summary>
    /// Window geometry keys default to null, so no size or position is stored until one is saved.
    /// </summary>
    [SettingsKey("windowHeight"), SettingsDefaultValue(null), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingWindowHeight { }

    [SettingsKey("windowLeft"), SettingsDefaultValue(null), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingWindowLeft { }

    [SettingsKey("windowTop"), SettingsDefaultValue(null), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingWindowTop { }

    [SettingsKey("saveWindowPositionAndSize"), SettingsDefaultValue(true), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingSaveWindowPositionAndSize { }

    [SettingsKey("minimizeInsteadOfClose"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingMinimizeInsteadOfClose { }

    /// <summary>
    /// Server-stored setting: Save sends it through the web service instead of the local database.
    /// </summary>
    [SettingsKey("autoSubscriptionWebphone"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseServer)]
    public class SettingAutoSubscriptionWebphone { }

    /// <summary>
    /// Key and class name differ here; the attribute key is the one used for storage.
    /// </summary>
    [SettingsKey("imSubscriptionsAllowCustomerWide"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseServer)]
    public class SettingAutoSubscriptionCustomer { }

    [SettingsKey("autoSubscriptionAll"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseServer)]
    public class SettingAutoSubscriptionAll { }

    [SettingsKey("screenlockAutoAwayMessage"), SettingsDefaultValue(""), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingScreenlockAutoAwayMessage { }

    [SettingsKey("screenlockAutoAway"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingScreenlockAutoAway { }

    [SettingsKey("idleAutoAwayMessage"), SettingsDefaultValue(""), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingIdleAutoAwayMessage { }

    [SettingsKey("statusOnClose"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingStatusOnClose { }

    [SettingsKey("statusOnCloseMessage"), SettingsDefaultValue(""), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingStatusOnCloseMessage { }

    /// <summary>
    /// Default comes from a shared presence constant, not a literal.
    /// </summary>
    [SettingsKey("statusOnCloseStatus"), SettingsDefaultValue(PresenceDefines.PEP_STATE_AWAY), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingStatusOnCloseStatus { }

    [SettingsKey("statusOnStart"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingStatusOnStart { }

    [SettingsKey("statusOnStartMessage"), SettingsDefaultValue(""), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingStatusOnStartMessage { }

    /// <summary>
    /// Default idle time comes from a shared constant.
    /// </summary>
    [SettingsKey("idleAutoAwayTime"), SettingsDefaultValue(SettingsDefines.IDLE_AUTO_AWAY_TIME), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingIdleAutoAwayTime { }

    [SettingsKey("idleAutoAway"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingIdleAutoAway { }

    [SettingsKey("alwaysAcceptFiletransfers"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingAlwaysAcceptFiletransfers { }

    [SettingsKey("alwaysAcceptVoicemails"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingAlwaysAcceptVoicemails { }

    [SettingsKey("autoOnPhone"), SettingsDefaultValue(true), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingAutoOnPhone { }

    [SettingsKey("audioRecordingDevice"), SettingsDefaultValue(null), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingAudioRecordingDevice { }

    [SettingsKey("audioPlaybackDevice"), SettingsDefaultValue(null), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingAudioPlaybackDevice { }

    /// <summary>
    /// Lower-case key, unlike the camel-case local keys; the value is kept on the server.
    /// </summary>
    [SettingsKey("imnotifyfile"), SettingsDefaultValue(""), SettingsStoreTarget(Settings.StoreTargetType.DatabaseServer)]
    public class SettingNotifySoundFile { }

    [SettingsKey("imnotifysoundactive"), SettingsDefaultValue(true), SettingsStoreTarget(Settings.StoreTargetType.DatabaseServer)]
    public class SettingPlayNotifySound { }

    [SettingsKey("logChatLib"), SettingsDefaultValue(false), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingLogChatLib { }

    [SettingsKey("pepDefaultMessages"), SettingsDefaultValue(""), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingPepDefaultMessages { }

    /// <summary>
    /// A local UI toggle that defaults to true, so the button shows until turned off.
    /// </summary>
    [SettingsKey("displayButtonVerlauf"), SettingsDefaultValue(true), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingDisplayButtonVerlauf { }

    /// <summary>
    /// Same pattern as the button toggle above, again defaulting to shown.
    /// </summary>
    [SettingsKey("displayButtonSpeeddials"), SettingsDefaultValue(true), SettingsStoreTarget(Settings.StoreTargetType.DatabaseLocal)]
    public class SettingDisplayButtonSpeeddials { }
}
