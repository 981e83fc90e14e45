/*
 * Reads the current login profile from the registry and writes its tokens back.
 * GetCurrentLoginProfile reads the profile name from the messenger path, checks that the profile
 * key exists under the current user, then fills each field from that key. Save relies on Name,
 * which the reader sets, to build the same key path.
 */
using Microsoft.Win32;
using TeamSIPHelper;
using TeamSIPUtilities;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// The login the phone saved in the registry: the current profile's name under
    /// REG_PATH_MESSENGER, its values under REG_PATH_LOGIN_PROFILES.
    /// </summary>
    public class LoginProfile
    {
        public string Name { get; private set; }
        public string Server { get; set; }
        public string LoginUsername { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
        public Jid Jid { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }

        /// <summary>
        /// The profile name is appended to the profiles path with a trailing backslash; for the
        /// name "Work" it gives REG_PATH_LOGIN_PROFILES + "Work\".
        /// </summary>
        private string KeyPath => CommonDefines.REG_PATH_LOGIN_PROFILES + Name + @"\";

        /// <summary>
        /// Null when no profile is chosen or it is not there.
        /// </summary>
        public static LoginProfile GetCurrentLoginProfile()
        {
            string name = RegistryUtils.GetRegistrySetting(CommonDefines.REG_PATH_MESSENGER, CommonDefines.REG_KEY_CURRENT_LOGIN_PROFILE);
            if (string.IsNullOrWhiteSpace(name))
                return null;

            var profile = new LoginProfile { Name = name };
            string path = profile.KeyPath;
            // The key is opened only to test that it exists and is disposed at once; the values
            // are read through RegistryUtils afterwards.
            using (var key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key == null)
                    return null;
            }

            profile.Server = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_LOGINADDRESS);
            profile.LoginUsername = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_LOGINUSERNAME);
            profile.Password = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_LOGINPASSWORD);
            profile.Username = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_USERNAME);
            profile.AccessToken = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_ACCESSTOKEN);
            profile.RefreshToken = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_REFRESHTOKEN);
            string jid = RegistryUtils.GetRegistrySetting(path, CommonDefines.REG_KEY_LOGIN_PROFILE_JID);
            // An empty or blank jid leaves Jid null.
            profile.Jid = string.IsNullOrWhiteSpace(jid) ? null : new Jid(jid);
            return profile;
        }

        /// <summary>
        /// Writes back the tokens, the only values the app changes.
        /// </summary>
        public void Save()
        {
            // A null token is written as an empty string.
            RegistryUtils.SetRegistryValue(KeyPath, CommonDefines.REG_KEY_LOGIN_PROFILE_ACCESSTOKEN, AccessToken ?? string.Empty);
            RegistryUtils.SetRegistryValue(KeyPath, CommonDefines.REG_KEY_LOGIN_PROFILE_REFRESHTOKEN, RefreshToken ?? string.Empty);
        }
    }
}
