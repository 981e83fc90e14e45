/*
 * Keeps the application's settings in an in-memory dictionary keyed by string, where each setting
 * is a marker type whose attributes supply its key, default value and store target. Initialize
 * registers each listed type with its default and then merges a global registry list.
 * LoadUserSettingsAsync later layers user registry values, server-provisioned values and local
 * database values, pushes the merged set to the XMPP layer, writes it to the local database and
 * raises SettingsLoaded. Typed getters fall back to the attribute default when a value is missing
 * or has the wrong shape. Values that are not plain strings or numbers travel through stores as
 * "**"-prefixed strings, built by SerializeSettingsObject and parsed by DeserializeSettingsObject.
 * One static semaphore guards both dictionaries and is not reentrant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using XMPPMessenger.Attributes;
using XMPPMessenger.Business.Audio;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    /// <summary>      
    /// Global classes for value handling.
    /// 
    /// <see cref="SettingsStoreTargetAttribute"/>
    /// <see cref="SettingsDefaultValueAttribute"/>
    /// <see cref="SettingsKeyAttribute"/>
    /// <see cref="SettingsAwareAttribute"/>
    /// <see cref="SettingsElementAttribute"/>
    /// </summary>
    public class Settings
    {
        #region Log         
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Log

        #region Locks         
        /// <summary>
        /// Count of one makes this a plain lock shared by every Settings instance; SemaphoreSlim is
        /// not reentrant, so a method holding it must release it before calling any method here
        /// that waits on it.
        /// </summary>
        private static readonly SemaphoreSlim settingsListMutex = new SemaphoreSlim(1, 1);
        #endregion Locks

        #region Enums
        /// <summary>
        /// Define target if value shoud be saved to
        /// </summary>
        public enum StoreTargetType
        {
            /// <summary>
            /// Local database
            /// </summary>
            DatabaseLocal,

            /// <summary>
            /// Database on server   
            /// </summary>
            DatabaseServer,

            /// <summary>
            /// Windows registry
            /// </summary>
            Registry,

            /// <summary>
            /// Nowhere, only used for temporary values             
            /// </summary>
            NonPersistant
        }
        #endregion

        #region Methods
        /// <summary>
        /// Must run before any load method: it fills settingTypeKeyMap, which
        /// ProcessLoadedSettingsList and GetDefaultValue need to find store targets and defaults,
        /// and it seeds each key with its default so later loads only overwrite.
        /// </summary>
        public void Initialize()
        {
            //list all settings (will be loaded before UI intialization)
            //**KeepOrder**

            InitializeSetting(typeof(SettingWindowWidth));
            InitializeSetting(typeof(SettingWindowHeight));
            InitializeSetting(typeof(SettingWindowLeft));
            InitializeSetting(typeof(SettingWindowTop));
            InitializeSetting(typeof(SettingSaveWindowPositionAndSize));
            InitializeSetting(typeof(SettingMinimizeInsteadOfClose));
            InitializeSetting(typeof(SettingAutoSubscriptionWebphone));
            InitializeSetting(typeof(SettingAutoSubscriptionCustomer));
            InitializeSetting(typeof(SettingAutoSubscriptionAll));
            InitializeSetting(typeof(SettingScreenlockAutoAwayMessage));
            InitializeSetting(typeof(SettingScreenlockAutoAway));
            InitializeSetting(typeof(SettingIdleAutoAwayMessage));
            InitializeSetting(typeof(SettingStatusOnClose));
            InitializeSetting(typeof(SettingStatusOnCloseMessage));
            InitializeSetting(typeof(SettingStatusOnCloseStatus));
            InitializeSetting(typeof(SettingStatusOnStart));
            InitializeSetting(typeof(SettingStatusOnStartMessage));
            InitializeSetting(typeof(SettingIdleAutoAwayTime));
            InitializeSetting(typeof(SettingIdleAutoAway));
            InitializeSetting(typeof(SettingAlwaysAcceptFiletransfers));
            InitializeSetting(typeof(SettingAlwaysAcceptVoicemails));
            InitializeSetting(typeof(SettingAutoOnPhone));
            InitializeSetting(typeof(SettingAudioRecordingDevice));
            InitializeSetting(typeof(SettingAudioPlaybackDevice));
            InitializeSetting(typeof(SettingNotifySoundFile));
            InitializeSetting(typeof(SettingPlayNotifySound));
            InitializeSetting(typeof(SettingLogChatLib));
            InitializeSetting(typeof(SettingPepDefaultMessages));
            InitializeSetting(typeof(SettingDisplayButtonVerlauf));
            InitializeSetting(typeof(SettingDisplayButtonSpeeddials));

            LoadGlobalSettings();
        }

        /// <summary>
        /// The type must carry both SettingsKeyAttribute and SettingsDefaultValueAttribute, because
        /// their Value is read without a null check. Registering a key twice replaces both the type
        /// mapping and the stored default.
        /// </summary>
        private void InitializeSetting(Type type)
        {
            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)type.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;
            var defaultValue = ((SettingsDefaultValueAttribute)type.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;

            // Store objecttype for further referencing
            settingTypeKeyMap[key] = type;

            // "Default Value"
            var setting = new Setting(key, defaultValue);
            // Überschreibe oder hinzufügen        
            values[key] = setting;

            settingsListMutex.Release();
        }

        /// <summary>
        /// Reads the map without taking the lock, which lets GetDefaultValue be called from
        /// PostLoadActionsAsync while that method holds the semaphore. Unregistered keys give null.
        /// </summary>
        public Type GetSettingType(string key)
        {
            if (settingTypeKeyMap.TryGetValue(key, out Type type))
                return type;

            return null;
        }

        /// <summary>
        /// Current value per key; holds defaults, registry, server and database values, whichever
        /// was applied last.
        /// </summary>
        private Dictionary<string, Setting> values = new Dictionary<string, Setting>();

        /// <summary>
        /// Key to marker type, used to look up the store target and default attributes for a raw
        /// key.
        /// </summary>
        private Dictionary<string, Type> settingTypeKeyMap = new Dictionary<string, Type>();
        private ApplicationBase applicationBase;

        public Settings(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
        }

        /// <summary>
        /// Reads every value under one registry subkey into a fresh dictionary and merges it
        /// through ProcessLoadedSettingsList. Any failure, including a duplicate key on Add, is
        /// only logged, leaving the Initialize defaults in place.
        /// </summary>
        public void LoadGlobalSettings()
        {
            try
            {
                var registrySettings = TeamSIPUtilities.RegistryUtils.GetList(@"Software\Quarolin\TeamSIP 2go\NET\");

                Dictionary<string, Setting> newSettings = new Dictionary<string, Setting>();
                foreach (KeyValuePair<string, object> pair in registrySettings)
                {
                    var setting = new Setting(pair.Key, pair.Value);
                    newSettings.Add(pair.Key, setting);
                }

                ProcessLoadedSettingsList(newSettings);
            }
            catch (Exception ex)
            {

                log.Error(@"Unable to read settings from registry: Software\Quarolin\TeamSIP 2go\NET\", ex);
            }
        }


        /// <summary>
        /// Holds the lock across the user registry read and the awaited server call, so other
        /// callers block until the provisioned values are applied. The order sets precedence: user
        /// registry overwrites every key, server values overwrite non-client-only keys, and
        /// database values go through ProcessLoadedSettingsList, which only replaces keys with a
        /// local or registry target or keys not present yet.
        /// </summary>
        public async Task LoadUserSettingsAsync()
        {
            settingsListMutex.Wait();

            ////////Load local system and user settings

            try
            {
                // user
                var registrySettings = TeamSIPUtilities.RegistryUtils.GetList(@"Software\Quarolin\TeamSIP 2go\");

                // Overwrites unconditionally, including the defaults from Initialize and any value
                // from the global list.
                foreach (KeyValuePair<string, object> pair in registrySettings)
                {
                    var setting = new Setting(pair.Key, pair.Value);
                    values[pair.Key] = setting;
                }

            }
            catch (Exception ex)
            {
                log.Error(@"Unable to read settings from " + Microsoft.Win32.Registry.CurrentUser.Name + @"\Software\Quarolin\TeamSIP 2go\", ex);
            }

            ////////Load server settings
            bool mutexHeld = true;
            try
            {
                var provisionedSettings = await ((App)System.Windows.Application.Current)?.Container.GetInstance<IWebservice>().GetProvisionedSettingsAsync(applicationBase.ApplicationShutdowncancellationToken);
                // When the server returns null, only the provisioned values are skipped.
                if (provisionedSettings != null)
                {
                    // Server values replace registry values for the same key unless the setting is
                    // marked client-only.
                    foreach (var setting in provisionedSettings)
                    {
                        // Save only online settings
                        if (!setting.ClientOnly)
                            values[setting.KeyName] = setting;
                    }
                }

                // Released early because ProcessLoadedSettingsList waits on the same semaphore
                // and would deadlock otherwise. The finally block releases only if still held.
                settingsListMutex.Release();
                mutexHeld = false;

                ////////Load local db settings

                // Load all settings (e.g. chat config) from database
                var dbSettings = SQLite.Store.LoadSettings();
                // ProcessLoadedSettingsList takes the lock itself, which is why the release above
                // has to come first.
                ProcessLoadedSettingsList(dbSettings);

            }
            catch (Exception ex)
            {
                log.Error(@"Unable to load settings", ex);
                // Returning here skips the audio device remap, the push to XMPP, the database
                // write and the SettingsLoaded event. The finally block still runs first.
                return;
            }
            finally
            {
                // Release on a semaphore already at its maximum of one throws
                // SemaphoreFullException, which is swallowed here.
                try
                {
                    if (mutexHeld)
                        settingsListMutex.Release();
                }
                catch (SemaphoreFullException) { }
            }

            // Runs only after all three sources are merged, so the device remap and the XMPP push
            // see the final values.
            await PostLoadActionsAsync();

            // The database write runs on a worker thread and waits on the lock there, so
            // SettingsLoaded can be raised before the write has finished.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(async (o, e) =>
            {
                SaveSettingsToLocalDatabase();
            });
            backgroundWorker.RunWorkerAsync();

            applicationBase.EVENTS.RaiseSettingsLoaded(new EventArgs());
        }

        /// <summary>
        /// Writes every non-null value under its key. Strings, ints and longs go out as they are,
        /// except strings equal to "true" or "false" in any case, which become a serialized bool.
        /// Other types are serialized. For example "TRUE" is stored as "**System.Boolean_[True]".
        /// </summary>
        private void SaveSettingsToLocalDatabase()
        {
            settingsListMutex.Wait();

            foreach (var setting in values)
            {
                if (setting.Value.Value != null)
                {
                    object valueToSave = setting.Value.Value;

                    // Bool is not in the supported list, so a real bool value takes the else
                    // branch and is serialized the same way.
                    if (IsStoreSupportedDataType(setting.Value.Value))
                    {
                        string valueS = setting.Value.Value as string;
                        if (valueS != null && (string.Equals(valueS, "true", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(valueS, "false", StringComparison.OrdinalIgnoreCase)))
                            valueToSave = SerializeSettingsObject(StoreTargetType.DatabaseLocal, Convert.ToBoolean(valueS));
                    }
                    else
                        valueToSave = SerializeSettingsObject(StoreTargetType.DatabaseLocal, setting.Value.Value);

                    SQLite.Store.SaveSetting(setting.Value.KeyName, valueToSave);
                }

            }

            settingsListMutex.Release();
        }

        /// <summary>
        /// Merges incoming settings into values under the lock. A key overwrites only when its
        /// registered type targets DatabaseLocal or Registry, or when the key is not stored yet, so
        /// a server value already present for a DatabaseServer key survives a database load.
        /// </summary>
        private void ProcessLoadedSettingsList(Dictionary<string, Setting> settings)
        {
            settingsListMutex.Wait();

            foreach (var setting in settings)
            {
                bool storeInLocalRegistry = false;

                //get settingtype:
                if (settingTypeKeyMap.TryGetValue(setting.Key, out Type type))
                {
                    // The registered type must carry SettingsStoreTargetAttribute; unregistered
                    // keys skip this and count as non-local.
                    var target = ((SettingsStoreTargetAttribute)type.GetCustomAttribute(typeof(SettingsStoreTargetAttribute))).Value;
                    // Do not save "Server" Settings in registry configs.
                    if (target == StoreTargetType.DatabaseLocal || target == StoreTargetType.Registry)
                        storeInLocalRegistry = true;
                }

                if (storeInLocalRegistry || !values.ContainsKey(setting.Key))
                {
                    // Deserialize objects
                    var setV = setting.Value;
                    // Only strings longer than two characters starting with "**" are deserialized;
                    // the incoming Setting object itself is updated and then stored.
                    if (setV.Value is string value && value.Length > 2 && value.Substring(0, 2) == "**")
                        setV.Value = DeserializeSettingsObject(value);

                    // Only use if object could be read and converted into an object
                    if (setV.Value != null)
                        values[setting.Key] = setV;
                }
            }
            settingsListMutex.Release();
        }

        /// <summary>
        /// Saved audio devices are matched to current devices by DirectSoundModuleName because
        /// numeric ids can shift when hardware changes; an unmatched device gets id -1. After that
        /// every key is sent to the XMPP layer under the lock, which the finally block releases
        /// even if the send throws.
        /// </summary>
        private async Task PostLoadActionsAsync()
        {
            // Get Device Id for saved AudioDevices. The device ids may be different if audio devices where plugged in or out.

            var playbackDevice = (AudioDevice)GetValue(typeof(SettingAudioPlaybackDevice));
            if (playbackDevice != null)
            {
                var device = applicationBase.AudioManager.GetPlaybackDevice(playbackDevice.DirectSoundModuleName);
                // Assigns through the object returned by GetValue, so the new id lands in what the
                // settings store holds.
                playbackDevice.Id = (device != null) ? device.Id : -1;
            }

            var captureDevice = (AudioDevice)GetValue(typeof(SettingAudioRecordingDevice));
            if (captureDevice != null)
            {
                var device = applicationBase.AudioManager.GetCaptureDevice(captureDevice.DirectSoundModuleName);
                captureDevice.Id = (device != null) ? device.Id : -1;
            }

            //Collect user settings for central saving
            //**KeepOrder**

            settingsListMutex.Wait();
            var settingsList = new List<Tuple<string, object>>();
            foreach (var setting in values)
            {
                object value = setting.Value.Value;
                // If value is empty set to default value
                if (value is string stringValue && string.IsNullOrWhiteSpace(stringValue))
                {
                    // Whitespace strings are swapped for the registered default before sending; if
                    // no default exists the blank string is sent as it is. Non-string values,
                    // including null, are sent unchanged.
                    var defaultValue = GetDefaultValue(setting.Key);
                    if (defaultValue != null)
                        value = defaultValue;
                }

                settingsList.Add(new Tuple<string, object>(setting.Key, value));
            }
            try
            {
                // The lock stays held across this await, so every other settings call blocks until
                // the XMPP call completes.
                await applicationBase.XMPP.SetSettingsAsync(settingsList);
            }
            finally
            {
                settingsListMutex.Release();
            }
        }

        /// <summary>
        /// Throws ArgumentException if the type has no key attribute. Unknown keys are added with
        /// the given value; known ones have their Setting updated in place, and Save is called in
        /// both cases while the lock is held.
        /// </summary>
        public void SetValue(Type settingType, Object value)
        {
            if (!settingType.IsDefined(typeof(SettingsKeyAttribute)))
                throw new ArgumentException();

            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)settingType.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;

            // Hole Wert aus Liste werten falls noch nicht gesetzt
            if (!values.TryGetValue(key, out Setting dataItem))
            {
                dataItem = new Setting(key, value);
                values[key] = dataItem;
            }
            else
                dataItem.Value = value;
            
            
            dataItem.Save();
            settingsListMutex.Release();
        }

        /// <summary>
        /// Returns the stored Setting object itself, creating it from the attribute default if
        /// absent, and marks it SaveOnChange in either case so later changes through the returned
        /// object are saved.
        /// </summary>
        public Setting GetSetting(Type settingType)
        {
            if (!settingType.IsDefined(typeof(SettingsKeyAttribute)))
                throw new ArgumentException();

            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)settingType.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;

            // setting available ?
            if (values.TryGetValue(key, out Setting setting))
            {
                settingsListMutex.Release();
                setting.SaveOnChange = true;
                return setting;
            }

            // Not available so use default value and store
            var defaultValue = ((SettingsDefaultValueAttribute)settingType.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;
            setting = new Setting(key, defaultValue);
            setting.SaveOnChange = true;
            values[key] = setting;

            settingsListMutex.Release();
            return setting;
        }

        /// <summary>
        /// Goes through the application-wide Settings instance rather than this one and reads the
        /// default straight from the registered type's attribute. Returns null when there is no
        /// current App, the key is unregistered or the default is null.
        /// </summary>
        public static Object GetDefaultValue(string key)
        {
            var type = ((App)(System.Windows.Application.Current))?.ApplicationBase.Settings.GetSettingType(key);
            if (type != null)
            {
                var defaultValue = ((SettingsDefaultValueAttribute)type.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;
                if (defaultValue != null)
                    return defaultValue;
            }

            return null;
        }

        /// <summary>
        /// Unlike the typed getters, this returns the raw stored object with no default fallback;
        /// an unknown key gives null.
        /// </summary>
        public Object GetValue(Type settingType)
        {
            if (!settingType.IsDefined(typeof(SettingsKeyAttribute)))
                throw new ArgumentException();

            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)settingType.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;

            // setting available ?
            if (values.TryGetValue(key, out var value))
            {
                settingsListMutex.Release();
                return value.Value;
            }
            settingsListMutex.Release();
            return null;
        }

        /// <summary>
        /// A stored non-string value is ignored and the attribute default is returned cast to
        /// string instead.
        /// </summary>
        public string GetStringValue(Type settingType)
        {
            if (!settingType.IsDefined(typeof(SettingsKeyAttribute)))
                throw new ArgumentException();

            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)settingType.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;

            // setting available ?
            if (values.TryGetValue(key, out Setting setValue) && setValue.Value is string)
            {
                settingsListMutex.Release();
                return (string)setValue.Value;
            }

            // Not available so use default value
            var defaultValue = ((SettingsDefaultValueAttribute)settingType.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;
            if (defaultValue != null)
            {
                settingsListMutex.Release();
                return (string)defaultValue;
            }
            settingsListMutex.Release();
            return null;
        }

        /// <summary>
        /// Accepts a stored bool, or a string equal to "true" or "false" in any case; for example
        /// "False" gives false. Anything else, such as "yes" or an int, falls through to the
        /// attribute default cast to bool, or null if there is none.
        /// </summary>
        public bool? GetBoolValue(Type settingType)
        {
            if (!settingType.IsDefined(typeof(SettingsKeyAttribute)))
                throw new ArgumentException();

            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)settingType.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;

            // setting available ?
            if (values.TryGetValue(key, out Setting setting))
            {
                object value = setting.Value;
                if (value is bool)
                {
                    var b = (bool)value;
                    settingsListMutex.Release();
                    return b;
                }

                string valueS = setting.Value as string;
                if (valueS != null && (string.Equals(valueS, "true", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(valueS, "false", StringComparison.OrdinalIgnoreCase)))
                {
                    try
                    {
                        var b = Convert.ToBoolean(valueS);
                        settingsListMutex.Release();
                        return b;
                    }
                    catch (Exception)
                    {
                        log.Error("Unable converting bool setting (key: " + key + ", value: " + valueS);
                    }
                }
            }

            // Not available so use default value
            var defaultValue = ((SettingsDefaultValueAttribute)settingType.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;
            if (defaultValue != null)
            {
                settingsListMutex.Release();
                return (bool)defaultValue;
            }
            settingsListMutex.Release();
            return null;
        }

        /// <summary>
        /// Accepts a stored long (narrowed to int), an int, or a string parsed by Convert.ToInt32;
        /// for example "42" gives 42. A string such as "abc" throws FormatException, which is
        /// logged, and the attribute default is used instead.
        /// </summary>
        public int? GetIntValue(Type settingType)
        {
            if (!settingType.IsDefined(typeof(SettingsKeyAttribute)))
                throw new ArgumentException();

            settingsListMutex.Wait();

            var key = ((SettingsKeyAttribute)settingType.GetCustomAttribute(typeof(SettingsKeyAttribute))).Value;

            // setting available ?
            if (values.TryGetValue(key, out Setting setting))
            {
                if (setting.Value is long)
                {
                    settingsListMutex.Release();
                    return (int)(long)setting.Value;
                }


                if (setting.Value is int)
                {
                    settingsListMutex.Release();
                    return (int)setting.Value;
                }

                string valueS = setting.Value as string;
                if (valueS != null)
                {
                    try
                    {
                        var i = Convert.ToInt32(valueS);
                        settingsListMutex.Release();
                        return i;
                    }
                    catch (Exception)
                    {
                        log.Error("Unable converting int setting (key: " + key + ", value: " + valueS);
                    }
                }
            }

            // Not available so use default value
            var defaultValue = ((SettingsDefaultValueAttribute)settingType.GetCustomAttribute(typeof(SettingsDefaultValueAttribute))).Value;
            if (defaultValue != null)
            {
                settingsListMutex.Release();
                return (int)defaultValue;
            }
            settingsListMutex.Release();
            return null;
        }

        /// <summary>
        /// Only these three types are stored raw; SaveSettingsToLocalDatabase serializes anything
        /// else, bool included.
        /// </summary>
        public static bool IsStoreSupportedDataType(Object value)
        {
            if (value is string || value is int || value is long)
                return true;

            return false;
        }

        /// <summary>
        /// Converts object to string to store in settings store          
        /// </summary>
        public static string SerializeSettingsObject(Settings.StoreTargetType storeTarget, Object value)
        {
            // Ensure mysql compatibility
            if (storeTarget == Settings.StoreTargetType.DatabaseServer && value is bool)
                return Convert.ToString(value).ToLower();

            // Every format below starts with this "**" marker, which ProcessLoadedSettingsList
            // checks before deserializing. A type without SettingsAwareAttribute falls through
            // both branches and comes back as just "**".
            string svalue = "**";
            var type = value.GetType();

            // Serialize as boolean
            if (value is bool)
            {
                // For example true becomes "**System.Boolean_[True]"; the bracket text is bool's
                // ToString output, "True" or "False".
                svalue += type.FullName + "_[" + value + "]";
                return svalue;
            }

            // completly serialize of any other class
            foreach (var attribute in type.GetCustomAttributes())
            {
                // Only the first SettingsAwareAttribute counts; each property marked
                // SettingsElementAttribute then adds "[Name:value]" using ToString, giving for
                // example "**Some.Type_[Name:x][Id:3]". Deserialization matches properties by
                // name, so their order does not matter.
                if (attribute is SettingsAwareAttribute)
                {
                    svalue += type.FullName + "_";

                    var properties = type.GetProperties();
                    foreach (var property in properties)
                    {
                        foreach (var ppAttribute in property.GetCustomAttributes())
                        {
                            if (ppAttribute is SettingsElementAttribute)
                            {
                                var innervalue = property.GetValue(value);
                                svalue += "[" + property.Name + ":" + innervalue.ToString() + "]";
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            return svalue;
        }

        /// <summary>
        /// Converts string into object
        /// </summary>
        public static object DeserializeSettingsObject(string value)
        {

            // Returns null for empty input, for anything not starting with "**", for a type name
            // that cannot be resolved, and for any other exception. A string with no "[" is
            // returned unchanged.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            try
            {
                if (value.Substring(0, 2) != "**")
                    return null;


                var idx = value.IndexOf('[');

                if (idx == -1)
                    return value;

                // Strips the "**" prefix and the "_" before the first bracket. For
                // "**System.Boolean_[True]", idx is 17 and Substring(2, 14) gives
                // "System.Boolean". A failed lookup throws and ends in the catch below.
                var type = Type.GetType(value.Substring(2, idx - 3), true);

                // Boolean             
                if (typeof(bool).IsAssignableFrom(type))
                {
                    var idx2 = value.IndexOf(']', idx);
                    if (idx2 == -1)
                        return value;

                    // Only the exact text "True" gives true; any other bracket content gives
                    // false.
                    return value.Substring(idx + 1, idx2 - idx - 1) == "True" ? true : false;
                }

                // Complex serialized object

                var idx3 = value.LastIndexOf(']');
                if (idx3 == -1)
                    return value;


                // Passes everything from the first "[" through the last "]" to the tokenizer,
                // whose key/value string pairs are matched to properties by name.
                var setObjects = RegularExpression.TokenizeSettingsProperties(value.Substring(idx, idx3 - idx + 1));

                // The type needs a public parameterless constructor. A property whose conversion
                // fails is logged and keeps its constructor value, while the others are still set.
                var o = Activator.CreateInstance(type);
                var properties = type.GetProperties();
                foreach (var property in properties)
                {
                    foreach (var attribute in property.GetCustomAttributes())
                    {
                        if (attribute is SettingsElementAttribute)
                        {
                            foreach (KeyValuePair<string, string> set in setObjects)
                            {
                                if (set.Key == property.Name)
                                {
                                    try
                                    {
                                        // Guid cannot go through Convert.ChangeType, so it is
                                        // built from the string directly.
                                        if (typeof(Guid).IsAssignableFrom(property.PropertyType))
                                            property.SetValue(o, new Guid(set.Value));
                                        else
                                            property.SetValue(o, Convert.ChangeType(set.Value, property.PropertyType));
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("Fehler bei der Typumwandlung", ex);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }
                return o;
            }
            catch (Exception ex)
            {
                log.Error("Unable to read setting " + value, ex);
                return null;
            }
        }
        #endregion
    }
}
