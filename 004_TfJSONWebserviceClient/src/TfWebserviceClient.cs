/*
 * Talks to a JSON-RPC webservice through encrypted HTTP POSTs, and also keeps a chatroom list in a
 * local JSON file. Login is two steps. LoginUnPw trades the user name and password for a session
 * number and the S1 text. The session Login then trades those for K1 and stores K1 encrypted in
 * the current user's registry, so slave logins and every Call read it back from there. A static
 * manual-reset event acts as a gate that is closed while a login runs. Call waits on that gate,
 * requires the static isLoggedIn flag and retries InternalCall up to three times, logging in again
 * when the session has expired. Each webservice wrapper builds a request object, serializes it
 * with GetJsonStringFromObject, runs Call, imports the typed response, raises server errors
 * through ThrowServerException and maps the result to TfOLE types, so a Login must succeed before
 * any wrapper is used.
 */
using Jayrock.Json;
using Jayrock.Json.Conversion;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace TfJSONWebserviceClient
{
    /// <summary>
    /// Client class for accessing the JSON webservice
    /// </summary>
    public class TfWebserviceClient
    {
        #region Logging
        // For logging use "log.Debug(...);", "log.Error(...);" etc..., 
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Constants
        /// <summary>
        /// Result codes returned by the Login methods, Call and InternalCall; 0 is OK and every
        /// other value is a failure. The wrappers that use Call do not return these codes: they
        /// throw an Exception whose message is the code as decimal text, so a call made while
        /// logged out throws with the message "11".
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_OK = 0;
        public static readonly int WEBSERVICE_RETURN_VALUE_NO_INTERFACE = 1;
        public static readonly int WEBSERVICE_RETURN_VALUE_SESSION_EXPIRED = 2;
        public static readonly int WEBSERVICE_RETURN_VALUE_SESSION_INVALID = 3;
        public static readonly int WEBSERVICE_RETURN_VALUE_LOGIN_INCORRECT = 4;
        public static readonly int WEBSERVICE_RETURN_VALUE_CALL_FAILED = 5;
        public static readonly int WEBSERVICE_RETURN_VALUE_WRONG_URI_FORMAT = 6;
        public static readonly int WEBSERVICE_RETURN_VALUE_WRONG_RPC_VERSION = 7;
        public static readonly int WEBSERVICE_RETURN_VALUE_NO_JSON_RPC_SERVICE = 8;
        public static readonly int WEBSERVICE_RETURN_VALUE_NO_SERVICE = 9;
        public static readonly int WEBSERVICE_RETURN_VALUE_ERROR = 10;
        public static readonly int WEBSERVICE_RETURN_VALUE_NOT_LOGGED_IN = 11;
        /// <summary>
        /// Lowest server RPC version CheckRPCVersion accepts. Both this text and the version the
        /// server reports go through Convert.ToInt32 and are compared as integers, so the text must
        /// stay a plain decimal number.
        /// </summary>
        private static readonly string MINIMUM_RPC_VERSION = "12";

        /// <summary>
        /// Values of error.code in a decrypted JSON-RPC error response, as InternalCall checks
        /// them. 1 becomes SESSION_EXPIRED, which makes Call log in again; 2 and 3 become
        /// SESSION_INVALID; 4 becomes CALL_FAILED.
        /// </summary>
        private static readonly int RPC_ERROR_SESSION_EXPIRED = 1;
        private static readonly int RPC_ERROR_SESSION_ID_IS_ABSENT = 2;
        private static readonly int RPC_ERROR_SESSION_DOES_NOT_EXISTS = 3;
        private static readonly int RPC_ERROR_EXCEPTION = 4;

        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER and the value name that LocalSaveK1 writes and
        /// LoadK1FromRegistry reads. Both sides must use the same pair, because slave logins and
        /// every Call take K1 only from there.
        /// </summary>
        private static readonly string APP_REGISTRY_PATH = @"Software\Quarolin\TeamSIP 2go";
        private static readonly string REGISTRY_KEY_SHARED_LOGIN_TOKEN = @"sharedLoginToken";
        /// <summary>
        /// Its ASCII bytes are the key given to AES.Encrypt and AES.Decrypt when K1 is written to
        /// and read from the registry. Changing it makes any stored value unreadable, so
        /// LoadK1FromRegistry returns null until a master login writes K1 again.
        /// </summary>
        private static readonly string AES_KEY_BYTES = "AES_KEY_16_BYTES";
        /// <summary>
        /// Path of the local chatroom JSON file. It is static and every constructor assigns it, so
        /// all instances share the last value set. It stays empty when the folder lookup fails;
        /// reading then gives an empty room list, and writing throws inside a catch that discards
        /// the exception.
        /// </summary>
        private static string CHATROOMS_CONFIG_FILE = String.Empty;
        #endregion

        #region Class members
        /// <summary>
        /// Login gate shared by all instances; signaled means no login is running. Logins reset it
        /// while they work and set it when they finish. Call waits on it, so webservice calls made
        /// during a login block for up to 20 seconds. Manual reset releases every waiting thread at
        /// once when the gate opens.
        /// </summary>
        private static EventWaitHandle loginLockEvent = new EventWaitHandle(true, EventResetMode.ManualReset);
        /// <summary>
        /// Held around the wait-and-reset in LoginUnPw and the session Login, so two threads cannot
        /// both find the gate open and both start a login.
        /// </summary>
        private static readonly object loginSyncRoot = new object();
        /// <summary>
        /// Static, so a Login on one instance, or Logout on any instance, switches Call on or off
        /// for all of them. Only a successful login sets it to true.
        /// </summary>
        private static bool isLoggedIn = false;
        /// <summary>
        /// Session state of this instance. S1 is the base64 text returned by the password step,
        /// sessionId is the number sent in the request URL, K1 is the byte key passed to
        /// AES.Encrypt and AES.Decrypt for each request and response, and url is the service
        /// endpoint. InternalCall refuses to send while sessionId is 0 or K1 is null.
        /// </summary>
        private String S1 = String.Empty;
        private int sessionId;
        private byte[] K1;
        private String url = String.Empty;
        /// <summary>
        /// Snapshot that SaveLoginData takes when a session Login starts and that RestoreLoginData
        /// writes back when the key exchange or the version check fails, so a failed re-login
        /// leaves the previous session in place.
        /// </summary>
        private byte[] _savedK1;
        private int _savedSessionId;
        private String _savedS1;
        private String _savedUrl;
        /// <summary>
        /// Proxy used both for the key exchange in the Login methods and for every InternalCall
        /// request. A null value is assigned to HttpWebRequest.Proxy as is, so requests go out
        /// without a proxy.
        /// </summary>
        private WebProxy _proxy;
        private string _stackFrameCallingFunction = String.Empty;
        #endregion

        #region Constructor
        public TfWebserviceClient()
        {
            try
            {
                // The path is built by plain string concatenation: the local application data
                // folder plus a fixed backslash-separated relative part.
                CHATROOMS_CONFIG_FILE = Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData) + @"\Quarolin\TeamSIP 2go\Chatrooms.json";
            }
            catch (Exception e)
            {
                // An empty path is handled later, where GetChatroomsMock treats the failed read as
                // an empty list.
                CHATROOMS_CONFIG_FILE = String.Empty;
            }

            // Process-wide setting: turns off the "Expect: 100-continue" handshake for service
            // points created afterwards, so each encrypted POST body goes out with its headers
            // instead of waiting for a 100 reply from the server.
            ServicePointManager.Expect100Continue = false;
        }
        #endregion

        #region Login/Logout
        /// <summary>
        /// Copies the four session fields into the _saved fields. The K1 array reference is copied,
        /// not its contents; that is enough because this class only ever replaces K1 and never
        /// writes into the array.
        /// </summary>
        private void SaveLoginData()
        {
            _savedK1 = K1;
            _savedSessionId = sessionId;
            _savedS1 = S1;
            _savedUrl = url;
        }

        /// <summary>
        /// Rolls the session back to the snapshot and also rewrites the registry copy of K1. Call
        /// reloads K1 from the registry, so without this it would keep using a key a failed master
        /// login had already stored.
        /// </summary>
        private void RestoreLoginData()
        {
            K1 = _savedK1;
            sessionId = _savedSessionId;
            S1 = _savedS1;
            url = _savedUrl;

            // When no K1 was saved before, for example on a first login, converting the null array
            // throws inside LocalSaveK1, which returns false; this debug line is then the only
            // trace.
            if (!LocalSaveK1())
            {
                log.Debug("Error restoring login data (saving K1)");
            }
        }

        /// <summary>
        /// Stores K1 in three steps: the raw bytes become base64 text, that text is encrypted with
        /// the constant key, and the ciphertext is base64-encoded again to fit a registry string
        /// value. LoadK1FromRegistry undoes the steps in reverse order. Any failure, including a
        /// null K1 or a registry access error, is logged and returned as false.
        /// </summary>
        private bool LocalSaveK1()
        {
            try
            {
                String encryptedK1 = Convert.ToBase64String(AES.Encrypt(Encoding.ASCII.GetBytes(AES_KEY_BYTES), Convert.ToBase64String(K1)));

                RegistryKey baseRegistryKey = Microsoft.Win32.Registry.CurrentUser;
                // CreateSubKey opens the key if it exists and creates it otherwise, so the first
                // save needs no setup.
                RegistryKey sk1 = baseRegistryKey.CreateSubKey(APP_REGISTRY_PATH);
                sk1.SetValue(REGISTRY_KEY_SHARED_LOGIN_TOKEN, encryptedK1);
            }
            catch (Exception e)
            {
                log.Debug("", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the login gate (true) or opens it (false). Set on an event that is already
        /// signaled leaves it signaled, so opening the gate more than once has no further effect.
        /// </summary>
        private void LoginLock(bool lockIt)
        {
            if (lockIt)
            {
                log.Debug("Lock for login.");
                loginLockEvent.Reset();
            }
            else
            {
                log.Debug("Unlock login.");
                loginLockEvent.Set();
            }
        }

        /// <summary>
        /// Entry point that either runs a full credential login or reuses an existing session. With
        /// no session (S1 empty or sessionId 0) it calls LoginUnPw to get both values, returns them
        /// through the ref parameters, and then runs the master session login with them. Otherwise
        /// it runs the master session login directly with the values passed in. The first non-OK
        /// code from either step is returned unchanged.
        /// </summary>
        public int Login(String url, string username, string password, ref int sessionId, ref string S1)
        {
            log.Debug("Login: " + url);

            // Example: a first start with sessionId 0 and S1 null takes this branch. A later start
            // that passes the stored sessionId and S1 back in skips the password exchange and goes
            // to the else branch.
            if (String.IsNullOrEmpty(S1) || sessionId == 0)
            {
                //
                // LOGIN
                //

                int _sessionId;
                String _S1;
                // LoginUnPw closes and reopens the login gate itself, so the session Login called
                // afterwards can take the gate again.
                int r_loginUnPw = LoginUnPw(url, username, password, out _sessionId, out _S1);
                if (r_loginUnPw != WEBSERVICE_RETURN_VALUE_OK)
                {
                    log.Error("Login error: " + r_loginUnPw);

                    return r_loginUnPw;
                }

                // The new session reaches the caller through the ref parameters before the session
                // login runs, so the caller keeps these values even if that second step fails.
                sessionId = _sessionId;
                S1 = _S1;

                //
                // aktuell angelegte Session setzen
                //

                r_loginUnPw = this.Login(url, _sessionId, _S1, true, false);
                if (r_loginUnPw != WEBSERVICE_RETURN_VALUE_OK)
                {
                    log.Error("Login error: " + r_loginUnPw);

                    return r_loginUnPw;
                }
            }
            else
            {
                //
                // SESSIONLOGIN
                //

                int r_login = this.Login(url, sessionId, S1, true, false);
                // A session the server no longer accepts fails here and its code is returned.
                // Passing sessionId 0 or an empty S1 on the next call takes the credential branch
                // instead.
                if (r_login != WEBSERVICE_RETURN_VALUE_OK)
                {
                    log.Error("Login error: " + r_login);

                    return r_login;
                }
            }

            return WEBSERVICE_RETURN_VALUE_OK;
        }

        /// <summary>
        /// Credential step of the login. It derives a secret from the user name and password with
        /// SecurityUtils.getSha3Secret(512, ...) and sends it with the user name to
        /// TfJsonRpcHandler.GetKey in credential mode (true). It returns the session number and the
        /// returned key bytes as base64 S1. It does not touch the instance fields or isLoggedIn, so
        /// the caller must pass the results on to the session Login. The exception types of GetKey
        /// listed below become result codes; any other exception propagates after the gate is
        /// reopened.
        /// </summary>
        public int LoginUnPw(String url, string username, string password, out int sessionId, out string S1)
        {
            log.Debug("Login: " + url);

            // The outputs are preset so every early return leaves sessionId 0 and S1 null, which
            // Login treats as having no session.
            sessionId = 0;
            S1 = null;

            // Event to so all other webservice calls can wait until login is finished
            lock (loginSyncRoot)
            {
                // Waits at most 20000 ms for a running login to finish. The wait and the Reset
                // that follows happen inside the lock, so other login threads see them as one
                // step.
                if (!loginLockEvent.WaitOne(20000))
                {
                    log.Debug("Waiting for login timed out. Another login is currently running.");

                    // ERROR here means the gate did not open within 20 seconds; nothing was sent
                    // to the server.
                    return WEBSERVICE_RETURN_VALUE_ERROR;
                }

                LoginLock(true);
            }

            try
            {
                byte[] secret = SecurityUtils.getSha3Secret(512, username, password);
                Byte[] _S1;

                // Credential mode (true) identifies the user by name. The session Login calls the
                // same method in session mode (false) with the session number as text.
                TfJsonRpcHandler.GetKey(url, _proxy, username, true, secret, out sessionId, out _S1);
                // S1 is kept as base64 text so the caller can hold it as a string; the session
                // Login decodes it back to bytes.
                S1 = Convert.ToBase64String(_S1);
            }
            // Exceptions
            catch (UriFormatException e)
            {
                // A malformed url is reported as its own code and is not logged.
                return WEBSERVICE_RETURN_VALUE_WRONG_URI_FORMAT;
            }
            catch (TfKeyExchangeException e)
            {
                // A key-exchange failure is reported as wrong credentials.
                log.Debug("", e);
                return WEBSERVICE_RETURN_VALUE_LOGIN_INCORRECT;
            }
            catch (TfNoJsonRpcServiceException e)
            {
                log.Debug("", e);
                return WEBSERVICE_RETURN_VALUE_NO_JSON_RPC_SERVICE;
            }
            catch (TfNoServiceException e)
            {
                log.Debug("", e);
                return WEBSERVICE_RETURN_VALUE_NO_SERVICE;
            }
            finally
            {
                // finally reopens the gate on every exit from the try, including the returns in
                // the catch blocks and exceptions that are not caught here.
                LoginLock(false);
            }

            // GetKey returned without an exception but gave no usable session; a zero id or an
            // empty key is treated as wrong credentials.
            if (sessionId == 0 || String.IsNullOrEmpty(S1))
            {
                LoginLock(false);
                return WEBSERVICE_RETURN_VALUE_LOGIN_INCORRECT;
            }

            LoginLock(false);

            return WEBSERVICE_RETURN_VALUE_OK;
        }

        /// <summary>
        /// Sets up the session of this instance. Master mode (isLoginMaster true) exchanges the
        /// session number and the decoded S1 with the server for K1 through GetKey, stores K1 in
        /// the registry and, unless isReLogin, checks the server RPC version. Slave mode takes K1
        /// from the registry, where a master login put it, and adopts the given session values
        /// without contacting the server. Both modes set the static isLoggedIn on success and
        /// reopen the gate on every return path.
        /// </summary>
        public int Login(String _url, int _sessionId, string _S1, bool isLoginMaster, bool isReLogin)
        {
            log.Debug("Login (isLoginMaster = " + isLoginMaster + "): " + _url);

            // Event to so all other webservice calls can wait until login is finished
            lock (loginSyncRoot)
            {
                // Same 20-second guarded entry as in LoginUnPw. A Call that hits an expired
                // session also comes here, so its re-login first waits for any other login to
                // finish.
                if (!loginLockEvent.WaitOne(20000))
                {
                    log.Debug("Waiting for login timed out. Another login is currently running.");

                    return WEBSERVICE_RETURN_VALUE_ERROR;
                }

                LoginLock(true);
            }

            //
            // save variables
            //

            SaveLoginData();

            //
            // read K1 from Registry in case of slave
            //

            if (!isLoginMaster)
            {
                // Slave path: there is no key exchange. K1 must already be in the registry from a
                // master login, otherwise this returns ERROR before any session field is changed.
                K1 = LoadK1FromRegistry();
                if (K1 == null)
                {
                    // The gate is reopened on this early return, as on every other exit of this
                    // method.
                    LoginLock(false);

                    return WEBSERVICE_RETURN_VALUE_ERROR;
                }

                sessionId = _sessionId;
                url = _url;
                S1 = _S1;
                // A slave login sets the shared flag without contacting the server, so the session
                // is first tested on the first Call.
                isLoggedIn = true;

                LoginLock(false);

                return WEBSERVICE_RETURN_VALUE_OK;
            }

            //
            // read K1 from the server in case of master (TeamSIP Webservice)
            //

            else
            {
                // Master path: GetKey runs in session mode (false) with the session number as
                // decimal text and the raw S1 bytes. The session number it hands back in
                // _sessionIDInternal is not used; the one passed in is kept.
                try
                {
                    //
                    // Decode S1 from Base 64 and request the remaining key for K1
                    //

                    int _sessionIDInternal;
                    // FromBase64String throws FormatException for text that is not base64; the
                    // general catch below turns that into ERROR.
                    Byte[] s1 = Convert.FromBase64String(_S1);
                    Byte[] _k1;
                    TfJsonRpcHandler.GetKey(_url, _proxy, Convert.ToString(_sessionId), false, s1, out _sessionIDInternal, out _k1);

                    //
                    // save K1 and session information
                    //

                    K1 = _k1;
                    sessionId = _sessionId;
                    url = _url;
                    S1 = _S1;
                }
                // Exceptions
                catch (UriFormatException e)
                {
                    // Every failure branch restores the snapshot before reopening the gate, so the
                    // instance keeps its previous session.
                    log.Debug("", e);
                    RestoreLoginData();
                    LoginLock(false);
                    return WEBSERVICE_RETURN_VALUE_WRONG_URI_FORMAT;
                }
                catch (TfKeyExchangeException e)
                {
                    log.Debug("", e);
                    RestoreLoginData();
                    LoginLock(false);
                    return WEBSERVICE_RETURN_VALUE_LOGIN_INCORRECT;
                }
                catch (TfNoJsonRpcServiceException e)
                {
                    log.Debug("", e);
                    RestoreLoginData();
                    LoginLock(false);
                    return WEBSERVICE_RETURN_VALUE_NO_JSON_RPC_SERVICE;
                }
				catch (TfNoServiceException e)
				{
					log.Debug("", e);
					RestoreLoginData();
                    LoginLock(false);
                    return WEBSERVICE_RETURN_VALUE_NO_SERVICE;
				}
				catch (Exception e)
                {
                    log.Debug("", e);
                    RestoreLoginData();
                    LoginLock(false);
                    return WEBSERVICE_RETURN_VALUE_ERROR;
                }

                //
                // save K1 to Registry
                //

                if (!LocalSaveK1())
                {
                    // K1 is now in memory but was not stored. Call reads K1 only from the
                    // registry, so the login is reported as ERROR.
                    LoginLock(false);

                    return WEBSERVICE_RETURN_VALUE_ERROR;
                }

                //
                // check versions
                //

                if (!isReLogin) // no need to check after re-login cause we checked it at the first login and the URL cant change (in theory at least :D)
                {
                    // Runs while the gate is still closed and before isLoggedIn is set. That is
                    // why CheckRPCVersion uses GetVersion(true): going through Call would block on
                    // the closed gate and then find no login.
                    int checkRPCVersionResult = CheckRPCVersion();
                    if (checkRPCVersionResult != WEBSERVICE_RETURN_VALUE_OK)
                    {
                        // A server version that is too old or unreadable undoes the login. This
                        // includes rewriting the previous K1 into the registry, which LocalSaveK1
                        // has just overwritten.
                        RestoreLoginData();

                        LoginLock(false);

                        return checkRPCVersionResult;
                    }
                }

                // On the master path, the session is open for Call only after the key exchange,
                // the registry write and the version check have all succeeded.
                isLoggedIn = true;

                LoginLock(false);

                return WEBSERVICE_RETURN_VALUE_OK;
            }
        }

        /// <summary>
        /// Clears only the shared flag. The session fields, K1 in memory and the registry copy all
        /// remain, so every later Call on any instance returns NOT_LOGGED_IN until a Login succeeds
        /// again, and a slave Login can still pick up the stored K1.
        /// </summary>
        public void Logout()
        {
            isLoggedIn = false;
        }

        /// <summary>
        /// Reverse of LocalSaveK1: reads the registry string, base64-decodes it, decrypts it with
        /// the constant key into base64 text and decodes that into the key bytes. A missing value,
        /// bad base64 or a decryption error is logged and gives null. Callers treat null as ERROR.
        /// </summary>
        private Byte[] LoadK1FromRegistry()
        {
            String _k1 = String.Empty;

            try
            {
                RegistryKey baseRegistryKey = Microsoft.Win32.Registry.CurrentUser;
                // CreateSubKey is used for reading too, so a missing key is created empty.
                // GetValue then returns null, the base64 decode throws, and the result is null.
                RegistryKey sk1 = baseRegistryKey.CreateSubKey(APP_REGISTRY_PATH);
                String encryptedK1 = (String)sk1.GetValue(REGISTRY_KEY_SHARED_LOGIN_TOKEN);

                _k1 = AES.Decrypt(Encoding.ASCII.GetBytes(AES_KEY_BYTES), Convert.FromBase64String(encryptedK1));
            }
            catch (Exception e)
            {
                log.Debug("", e);
            }

            // Covers both an empty decrypted string and the catch above, where _k1 kept its
            // initial empty value.
            if (String.IsNullOrEmpty(_k1))
            {
                return null;
            }

            // Decrypted text that is not valid base64 throws FormatException here, outside the
            // try, to the caller.
            return Convert.FromBase64String(_k1);
        }

        /// <summary>
        /// Asks the server for its version without going through Call and compares the RPC version
        /// numerically with MINIMUM_RPC_VERSION. Example: a server that reports "11" gives 11 &lt;
        /// 12 and WRONG_RPC_VERSION, while "12" or "15" gives OK. A failed request, a server error
        /// or a version that is not a number throws in GetVersion or Convert.ToInt32 and becomes
        /// ERROR.
        /// </summary>
        private int CheckRPCVersion()
        {
            try
            {
                TfOLEVersion r_Version = GetVersion(true);

                if (Convert.ToInt32(r_Version.RpcVersion) < Convert.ToInt32(MINIMUM_RPC_VERSION))
                {
                    log.Debug("Wrong RPC version (current server version is " + r_Version.RpcVersion + ", minimum needed version is " + MINIMUM_RPC_VERSION + ")");

                    return WEBSERVICE_RETURN_VALUE_WRONG_RPC_VERSION;
                }
            }
            catch (Exception e)
            {
                log.Debug("", e);
                return WEBSERVICE_RETURN_VALUE_ERROR;
            }

            return WEBSERVICE_RETURN_VALUE_OK;
        }

        /// <summary>
        /// Common path of every webservice wrapper. It waits up to 20 seconds for a running login,
        /// requires the shared logged-in flag and reloads K1 from the registry, which picks up a
        /// key renewed by another instance's master login. It then sends the request through
        /// InternalCall. It makes up to three attempts while the result is not OK; after
        /// SESSION_EXPIRED it first logs in again as master with isReLogin true. responseJson holds
        /// the decrypted text of the last attempt.
        /// </summary>
        private int Call(String requestJson, out string responseJson)
        {
            responseJson = String.Empty;

            // Wait until login is done
            if (!loginLockEvent.WaitOne(20000))
            {
                log.Debug("Waiting for login timed out.");

                // Different from NOT_LOGGED_IN: this code means a login kept the gate closed for
                // more than 20 seconds.
                return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
            }

            // Checked after the gate opens, so a call that waited for a running login sees that
            // login's outcome.
            if (!isLoggedIn)
            {
                return WEBSERVICE_RETURN_VALUE_NOT_LOGGED_IN;
            }

            // The registry copy replaces the in-memory K1 on every call. A missing or unreadable
            // entry fails the call with ERROR before any request is sent.
            K1 = LoadK1FromRegistry();
            if (K1 == null)
            {
                return WEBSERVICE_RETURN_VALUE_ERROR;
            }

            // Example: attempt 1 returns SESSION_EXPIRED, the re-login succeeds, attempt 2 returns
            // OK and the loop ends with recallCounter 2. Three CALL_FAILED results in a row end
            // the loop at recallCounter 3. Every non-OK result is retried, not only expired
            // sessions.
            int recallCounter = 0;
            int returnValue = WEBSERVICE_RETURN_VALUE_ERROR;
            do
            {
                // Ajax calls might be called in rapid succession.
                // The sequential call numbering is crucial to die Diffie Hellman based key exchange. 
                returnValue = InternalCall(requestJson, out responseJson);
                if (returnValue == WEBSERVICE_RETURN_VALUE_SESSION_EXPIRED)
                {
                    // The re-login reuses this instance's url, sessionId and S1 in master mode
                    // with isReLogin true, so the version check is skipped. K1 is not reloaded
                    // inside the loop, so the next attempt uses the new K1 this login sets in
                    // memory.
                    if (Login(url, sessionId, S1, true, true) != WEBSERVICE_RETURN_VALUE_OK)
                    {
                        log.Debug("Re-Login failed");

                        return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
                    }
                }
                recallCounter++;
            } while (returnValue != WEBSERVICE_RETURN_VALUE_OK && recallCounter < 3);

            // When all attempts fail, the specific code of the last attempt, such as
            // SESSION_INVALID, is replaced by CALL_FAILED.
            if (returnValue != WEBSERVICE_RETURN_VALUE_OK)
            {
                log.Debug("Recall failed 3 times");
                return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
            }

            return WEBSERVICE_RETURN_VALUE_OK;
        }

        /// <summary>
        /// One encrypted round trip. The request JSON is encrypted with K1, POSTed to url with the
        /// session number as a query parameter, and the response body is read in full and decrypted
        /// with K1. The result is then checked for a JSON-RPC session or exception error.
        /// Transport, encryption and decryption failures all give CALL_FAILED. NoInlining keeps
        /// this method in its own stack frame, so StackFrame(1) below names its direct caller in
        /// the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int InternalCall(String requestJson, out string responseJson)
        {
            log.Debug("Webservice-Call: " + new System.Diagnostics.StackFrame(1).GetMethod().Name);
            
            responseJson = String.Empty;

            //
            // session check
            //

            if (sessionId == 0 || K1 == null)
            {
                log.Debug("Invalid session");
                // Reached when no session Login has run on this instance, for example a bare
                // GetVersion on an instance that never logged in; no request is sent.
                return WEBSERVICE_RETURN_VALUE_LOGIN_INCORRECT;
            }

            //
            // encrypt
            //

            try
            {
                // The body is encrypted before the request is created. The request URL is then url
                // plus "?sessionId=" plus the decimal session number, so session 42 gives url +
                // "?sessionId=42", and url itself should carry no query string.
                byte[] startBufferEncrypted = AES.Encrypt(K1, requestJson);

                //
                // webservice call
                //

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url + "?sessionId=" + Convert.ToString(sessionId)));
                request.Method = "POST";
                request.ContentType = "application/json-rpc";
                // The content length is set to the ciphertext length before the body stream is
                // opened; HttpWebRequest requires it to match the number of bytes written.
                request.ContentLength = startBufferEncrypted.Length;
                request.Proxy = _proxy;

                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(startBufferEncrypted, 0, startBufferEncrypted.Length);
                }

                // GetResponse throws WebException for HTTP error statuses, and the catch below
                // turns that into CALL_FAILED.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // The whole body is collected first because AES.Decrypt receives it as one byte
                // array.
                byte[] rspBuf = ReadBytes(response.GetResponseStream());
                response.Close();

                //
                // decrypt
                //

                responseJson = AES.Decrypt(K1, rspBuf);
            }
            catch (Exception e)
            {
                log.Debug("Webservice call error", e);
                // Every failure from encryption through decryption ends here, including network
                // errors and HTTP error statuses.
                return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
            }

            //
            // analyze error-response
            //
            
            try
            {
                // The decrypted text is first parsed as a generic error envelope. A response with
                // no error member leaves response.error null and counts as OK; the wrapper then
                // parses the same text into its own typed response. Text that is not JSON gives
                // CALL_FAILED.
                JSONRPC_ErrorResponse response = Jayrock.Json.Conversion.JsonConvert.Import<JSONRPC_ErrorResponse>(responseJson);
                if (response.error != null)
                {
                    // Only these three groups of codes are mapped. An error with any other code
                    // falls through to OK, and the wrapper then raises it through
                    // ThrowServerException with the server's message.
                    if (response.error.code == RPC_ERROR_SESSION_EXPIRED)
                    {
                        log.Debug("Session expired");
                        return WEBSERVICE_RETURN_VALUE_SESSION_EXPIRED;
                    }
                    else if (response.error.code == RPC_ERROR_SESSION_ID_IS_ABSENT || response.error.code == RPC_ERROR_SESSION_DOES_NOT_EXISTS)
                    {
                        log.Debug("Session invalid");
                        return WEBSERVICE_RETURN_VALUE_SESSION_INVALID;
                    }
                    else if (response.error.code == RPC_ERROR_EXCEPTION)
                    {
                        log.Debug("RPC exception occured");
                        return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
                    }
                }
            }
            catch (JsonException e)
            {
                log.Debug("JsonException", e);
                return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
            }
            catch (Exception e)
            {
                log.Debug("Analyze error response", e);
                return WEBSERVICE_RETURN_VALUE_CALL_FAILED;
            }

            return WEBSERVICE_RETURN_VALUE_OK;
        }

        #region Read content
        /// <summary>
        /// Copies a stream into a byte array, reading at most 0x4000 (16384) bytes at a time until
        /// Read returns 0. Example: a 20000-byte body that arrives in full reads is copied as 16384
        /// + 3616 bytes, and the result is exactly 20000 bytes long.
        /// </summary>
        private byte[] ReadBytes(Stream input)
        {
            byte[] buffer = new byte[0x4000];
            using (MemoryStream output = new MemoryStream())
            {
                int bytesRead;
                while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, bytesRead);
                }
                return output.ToArray();
            }
        }
        #endregion

        #region Json
        /// <summary>
        /// Pretty-printing Jayrock writer. GetJsonStringFromObject passes null as the target and
        /// takes the exported text from the writer's ToString.
        /// </summary>
        private static JsonWriter CreateJsonWriter(TextWriter writer)
        {
            return new JsonTextWriter(writer) { PrettyPrint = true };
        }

        /// <summary>
        /// Serializes a request object to JSON text and renames the params_ member to params, since
        /// params is a C# keyword and cannot serve as a plain field name. The rename is a plain
        /// text replacement over the whole output, so it also changes the text params_ wherever it
        /// appears inside string values. Serialization errors are logged and rethrown.
        /// </summary>
        private string GetJsonStringFromObject(object obj)
        {
            String requestJson = String.Empty;
            try
            {
                using (JsonWriter jw = CreateJsonWriter(null))
                {
                    JsonConvert.Export(obj, jw);
                    requestJson = jw.ToString();
                }
            }
            catch (Exception e)
            {
                log.Debug("", e);
                throw e;
            }

            requestJson = requestJson.Replace("params_", "params");

            return requestJson;
        }

        /// <summary>
        /// Turns a JSON-RPC error into a plain Exception. Without error.data the server message is
        /// used as is. With it, the message becomes the exception type name followed by the inner
        /// message in parentheses: type "X" with message "y" gives "X (y)". It throws on every
        /// path, so callers need no code after it.
        /// </summary>
        private void ThrowServerException(JsonRpcResponse responseObj)
        {
            String message = responseObj.error.message;
            if (responseObj.error.data != null)
            {
                message = responseObj.error.data.exceptionTypeName + " (" + responseObj.error.data.message + ")";
            }
            
            log.Debug(message);
            throw new Exception(message);
        }
        #endregion
        #endregion

        #region JSON Webservice call wrappers
        /// <summary>
        /// Parameterless request; the result's agent flag becomes IsAgent. Like the other wrappers
        /// that use Call, a failed Call is thrown as an Exception carrying the numeric code. A
        /// server error is raised through ThrowServerException, then logged and rethrown by the
        /// catch.
        /// </summary>
        public TfOLEAgentInfo GetAgentInfo()
        {
            log.Debug("");

            JSONRPC_GetAgentInfoRequest jsonRequest = new JSONRPC_GetAgentInfoRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    // The text is parsed again into the typed response after InternalCall's
                    // generic check, because only the typed class exposes result.
                    JSONRPC_GetAgentInfoResponse jsonResponse = JsonConvert.Import<JSONRPC_GetAgentInfoResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    TfOLEAgentInfo r_AgentInfo = new TfOLEAgentInfo
                    {
                        IsAgent = jsonResponse.result.agent,
                    };

                    return r_AgentInfo;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Sends the redirect configuration as a two-element settings array. Index 0 has intern
        /// true and is built from the *Intern properties; index 1 has intern false and is built
        /// from the *Extern properties. Only the Call result is checked; the decrypted response
        /// body is not parsed.
        /// </summary>
        public void SetRedirectSettings(TfOLERedirectSettings redirectSettings)
        {
            log.Debug("");

            JSONRPC_SetRedirectSettingsRequest jsonRequest = new JSONRPC_SetRedirectSettingsRequest();
            // The settings array has exactly two slots, and both are filled below before
            // serialization.
            jsonRequest.params_ = new JSONRPC_SetRedirectSettingsRequest.JSONRPC_SetRedirectSettingsRequest_Params();
            jsonRequest.params_.settings = new JSONRPC_SetRedirectSettingsRequest.JSONRPC_SetRedirectSettingsRequest_Params.JSONRPC_SetRedirectSettingsRequest_Params_Settings[2];

            JSONRPC_SetRedirectSettingsRequest.JSONRPC_SetRedirectSettingsRequest_Params.JSONRPC_SetRedirectSettingsRequest_Params_Settings internSettings
                = new JSONRPC_SetRedirectSettingsRequest.JSONRPC_SetRedirectSettingsRequest_Params.JSONRPC_SetRedirectSettingsRequest_Params_Settings();
            internSettings.intern = true;
            // A nonzero UnaccessibleSecondsIntern gives mode 0 and zero gives mode 1.
            // MapRedirectSettingsResponseFromJson reports the seconds back only when mode is 0, so
            // the two stay consistent.
            internSettings.mode = redirectSettings.UnaccessibleSecondsIntern != 0 ? 0 : 1;

            // The busy pair is packed into one code. Neither flag set gives 0, VoicemailBusyIntern
            // alone gives 1 and BusyIntern alone gives 2. Both set matches no branch, so
            // actionBelegt keeps the value the new settings object was created with. The response
            // mapper unpacks the same codes.
            if (redirectSettings.BusyIntern == false && redirectSettings.VoicemailBusyIntern == false)
            {
                internSettings.actionBelegt = 0;
            }
            else if (redirectSettings.BusyIntern == false && redirectSettings.VoicemailBusyIntern == true)
            {
                internSettings.actionBelegt = 1;
            }
            else if (redirectSettings.BusyIntern == true && redirectSettings.VoicemailBusyIntern == false)
            {
                internSettings.actionBelegt = 2;
            }

            // Same packing for the unaccessible pair into action: (false, false) gives 0,
            // VoicemailUnaccessibleIntern alone gives 1 and UnaccessibleIntern alone gives 2.
            // (true, true) leaves action unchanged.
            if (redirectSettings.UnaccessibleIntern == false && redirectSettings.VoicemailUnaccessibleIntern == false)
            {
                internSettings.action = 0;
            }
            else if (redirectSettings.UnaccessibleIntern == false && redirectSettings.VoicemailUnaccessibleIntern == true)
            {
                internSettings.action = 1;
            }
            else if (redirectSettings.UnaccessibleIntern == true && redirectSettings.VoicemailUnaccessibleIntern == false)
            {
                internSettings.action = 2;
            }

            internSettings.mobileNumber = redirectSettings.AdditionalNumberIntern;
            internSettings.mobileStatus = redirectSettings.RingAdditionalNumberIntern;
            internSettings.redirectSip = redirectSettings.TargetNumberUnaccessibleIntern;
            internSettings.redirectSipBelegt = redirectSettings.TargetNumberBusyIntern;
            internSettings.unaccessibleSeconds = redirectSettings.UnaccessibleSecondsIntern;

            // The intern entry goes to index 0. The server answer is later matched by its intern
            // flag, not by position.
            jsonRequest.params_.settings[0] = internSettings;

            JSONRPC_SetRedirectSettingsRequest.JSONRPC_SetRedirectSettingsRequest_Params.JSONRPC_SetRedirectSettingsRequest_Params_Settings externSettings
                = new JSONRPC_SetRedirectSettingsRequest.JSONRPC_SetRedirectSettingsRequest_Params.JSONRPC_SetRedirectSettingsRequest_Params_Settings();
            externSettings.intern = false;
            // The extern entry is built exactly like the intern one, from the *Extern properties
            // and with intern false. The same mode rule applies: nonzero seconds give 0 and zero
            // gives 1.
            externSettings.mode = redirectSettings.UnaccessibleSecondsExtern != 0 ? 0 : 1;

            if (redirectSettings.BusyExtern == false && redirectSettings.VoicemailBusyExtern == false)
            {
                externSettings.actionBelegt = 0;
            }
            else if (redirectSettings.BusyExtern == false && redirectSettings.VoicemailBusyExtern == true)
            {
                externSettings.actionBelegt = 1;
            }
            else if (redirectSettings.BusyExtern == true && redirectSettings.VoicemailBusyExtern == false)
            {
                externSettings.actionBelegt = 2;
            }

            if (redirectSettings.UnaccessibleExtern == false && redirectSettings.VoicemailUnaccessibleExtern == false)
            {
                externSettings.action = 0;
            }
            else if (redirectSettings.UnaccessibleExtern == false && redirectSettings.VoicemailUnaccessibleExtern == true)
            {
                externSettings.action = 1;
            }
            else if (redirectSettings.UnaccessibleExtern == true && redirectSettings.VoicemailUnaccessibleExtern == false)
            {
                externSettings.action = 2;
            }

            externSettings.mobileNumber = redirectSettings.AdditionalNumberExtern;
            externSettings.mobileStatus = redirectSettings.RingAdditionalNumberExtern;
            externSettings.redirectSip = redirectSettings.TargetNumberUnaccessibleExtern;
            externSettings.redirectSipBelegt = redirectSettings.TargetNumberBusyExtern;
            externSettings.unaccessibleSeconds = redirectSettings.UnaccessibleSecondsExtern;

            // The extern entry goes to index 1, which completes the two-slot array sized above.
            jsonRequest.params_.settings[1] = externSettings;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Nothing to do here
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Requests the redirect settings. The response must hold exactly two entries, which
        /// MapRedirectSettingsResponseFromJson splits into the intern and extern properties.
        /// </summary>
        public TfOLERedirectSettings GetRedirectSettings()
        {
            log.Debug("");


            JSONRPC_GetRedirectSettingsRequest jsonRequest = new JSONRPC_GetRedirectSettingsRequest();
            jsonRequest.params_ = new JSONRPC_GetRedirectSettingsRequest.JSONRPC_GetRedirectSettings_Params();
            jsonRequest.params_.intern = false;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Every false in the serialized request text becomes null, so the intern parameter set
            // to false just above reaches the server as null. Any other false in the request text
            // is replaced as well.
            requestJson = requestJson.Replace("false", "null");

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                return MapRedirectSettingsResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Sends the queue IDs and maps each returned queue status, in server order, to
        /// TfOLEQueueStatus. The result length follows the server's queueStatus array, not
        /// queueIDs. Nummer is always set to an empty string.
        /// </summary>
        public TfOLEQueueStatus[] GetQueueStatus(Int32[] queueIDs)
        {
            log.Debug("");

            // Prepare request call
            JSONRPC_GetQueueStatusRequest jsonRequest = new JSONRPC_GetQueueStatusRequest();
            jsonRequest.params_ = new JSONRPC_GetQueueStatusRequest.JSONRPC_GetQueueStatusRequest_Params();
            jsonRequest.params_.queueIds = queueIDs;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_GetQueueStatusResponse jsonResponse = JsonConvert.Import<JSONRPC_GetQueueStatusResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    // Map response
                    TfOLEQueueStatus[] r_QueueStatus = new TfOLEQueueStatus[jsonResponse.result.queueStatus.Length];
                    // The output array takes its length from the response, so an empty queueStatus
                    // array gives an empty result and a missing one throws, which is then logged
                    // and rethrown.
                    for (int i = 0; i < jsonResponse.result.queueStatus.Length; i++)
                    {
                        JSONRPC_GetQueueStatusResponse.JSONRPC_GetQueueStatusResponse_Result.JSONRPC_GetQueueStatusResponse_Result_QueueStatus queueInfoJson = jsonResponse.result.queueStatus[i];

                        TfOLEQueueStatus queueStatus = new TfOLEQueueStatus
                        {
                            ActiveCalls = queueInfoJson.activeCalls,
                            AgentsOffline = queueInfoJson.agentsOffline,
                            AgentsOnline = queueInfoJson.agentsOnline,
                            AgentsPaused = queueInfoJson.agentsPaused,
                            AgentsReworking = queueInfoJson.agentsReworking,
                            AgentStatus = queueInfoJson.agentStatus,
                            Bezeichnung = queueInfoJson.bezeichnung,
                            Id = queueInfoJson.queue_id,
                            Nummer = "",
                            StatusTimeSeconds = queueInfoJson.statusTimeSeconds,
                            TotalCalls = queueInfoJson.totalCalls,
                            TotalCallsSeconds = queueInfoJson.totalCallsSeconds,
                            TotalPauseSeconds = queueInfoJson.totalPauseSeconds,
                            TotalReworkingSeconds = queueInfoJson.totalReworkingSeconds,
                            WaitingCallers = queueInfoJson.waitingCallers
                        };

                        r_QueueStatus[i] = queueStatus;
                    }

                    return r_QueueStatus;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Sets one status for all the given queues. Because loadQueueStatus is true, the same
        /// response carries the refreshed statuses, which are mapped exactly as in GetQueueStatus
        /// using its item type.
        /// </summary>
        public TfOLEQueueStatus[] SetQueueStatus(Int32[] queueIDs, Int32 status)
        {
            log.Debug("");

            // Prepare request call
            JSONRPC_SetQueueStatusRequest jsonRequest = new JSONRPC_SetQueueStatusRequest();
            jsonRequest.params_ = new JSONRPC_SetQueueStatusRequest.JSONRPC_SetQueueStatusRequest_Params();
            jsonRequest.params_.param = new JSONRPC_SetQueueStatusRequest.JSONRPC_SetQueueStatusRequest_Params.JSONRPC_SetQueueStatusRequest_Params_Param();
            jsonRequest.params_.param.queueIDs = queueIDs;
            jsonRequest.params_.param.status = status;
            jsonRequest.params_.param.loadQueueStatus = true;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_SetQueueStatusResponse jsonResponse = JsonConvert.Import<JSONRPC_SetQueueStatusResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    // Map response
                    TfOLEQueueStatus[] r_QueueStatus = new TfOLEQueueStatus[jsonResponse.result.queueStatus.Length];
                    for (int i = 0; i < jsonResponse.result.queueStatus.Length; i++)
                    {
                        JSONRPC_GetQueueStatusResponse.JSONRPC_GetQueueStatusResponse_Result.JSONRPC_GetQueueStatusResponse_Result_QueueStatus queueInfoJson = jsonResponse.result.queueStatus[i];

                        TfOLEQueueStatus queueStatus = new TfOLEQueueStatus
                        {
                            ActiveCalls = queueInfoJson.activeCalls,
                            AgentsOffline = queueInfoJson.agentsOffline,
                            AgentsOnline = queueInfoJson.agentsOnline,
                            AgentsPaused = queueInfoJson.agentsPaused,
                            AgentsReworking = queueInfoJson.agentsReworking,
                            AgentStatus = queueInfoJson.agentStatus,
                            Bezeichnung = queueInfoJson.bezeichnung,
                            Id = queueInfoJson.queue_id,
                            Nummer = "",
                            StatusTimeSeconds = queueInfoJson.statusTimeSeconds,
                            TotalCalls = queueInfoJson.totalCalls,
                            TotalCallsSeconds = queueInfoJson.totalCallsSeconds,
                            TotalPauseSeconds = queueInfoJson.totalPauseSeconds,
                            TotalReworkingSeconds = queueInfoJson.totalReworkingSeconds,
                            WaitingCallers = queueInfoJson.waitingCallers
                        };

                        r_QueueStatus[i] = queueStatus;
                    }

                    return r_QueueStatus;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Requests the call history, filtered by type, number of items and a span passed as
        /// filter.hours, and maps each call item. The server's status field becomes Type and
        /// anruferHistoryID becomes Id.
        /// </summary>
        public TfOLECallHistoryItem[] GetAnruferHistory(Int32 type, Int32 numCallHistoryItems, Int32 timespanCallHistoryItems)
        {
            log.Debug("");

            // Prepare request call
            JSONRPC_GetCallHistoryRequest jsonRequest = new JSONRPC_GetCallHistoryRequest();
            jsonRequest.params_ = new JSONRPC_GetCallHistoryRequest.JSONRPC_GetCallHistoryRequest_Params();
            jsonRequest.params_.filter = new JSONRPC_GetCallHistoryRequest.JSONRPC_GetCallHistoryRequest_Params.JSONRPC_GetCallHistoryRequest_Params_Filter();
            jsonRequest.params_.filter.type = type;
            jsonRequest.params_.filter.numItems = numCallHistoryItems;
            jsonRequest.params_.filter.hours = timespanCallHistoryItems;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_GetCallHistoryResponse jsonResponse = JsonConvert.Import<JSONRPC_GetCallHistoryResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    // Map response
                    TfOLECallHistoryItem[] r_CallHistory = new TfOLECallHistoryItem[jsonResponse.result.callItems.Length];
                    for (int i = 0; i < jsonResponse.result.callItems.Length; i++)
                    {
                        JSONRPC_GetCallHistoryResponse.JSONRPC_GetCallHistoryResponse_Result.JSONRPC_GetCallHistoryResponse_Result_CallItem callItemJson = jsonResponse.result.callItems[i];

                        // Zeitpunkt is datum divided by 1000, the same scaling GetVoicemessages
                        // applies to origtime.
                        TfOLECallHistoryItem callItem = new TfOLECallHistoryItem
                        {
                            Dauer = callItemJson.duration,
                            Enumcall = callItemJson.enumcall,
                            Id = callItemJson.anruferHistoryID,
                            JabberID = callItemJson.jabberID,
                            JabberName = callItemJson.jabberName,
                            Name = callItemJson.name,
                            Nummer = callItemJson.nummer,
                            Privatecall = callItemJson.privatecall,
                            Zeitpunkt = callItemJson.datum / 1000,
                            Type = callItemJson.status
                        };

                        r_CallHistory[i] = callItem;
                    }

                    return r_CallHistory;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Requests the voice messages for one queue ID and maps each message to
        /// TfOLEVoiceMessageItem in server order.
        /// </summary>
        public TfOLEVoiceMessageItem[] GetVoicemessages(Int32 queueID)
        {
            log.Debug("");

            JSONRPC_GetVoicemessagesRequest jsonRequest = new JSONRPC_GetVoicemessagesRequest();
            jsonRequest.params_ = new JSONRPC_GetVoicemessagesRequest.JSONRPC_GetVoicemessagesRequest_Params();
            jsonRequest.params_.queueId = queueID;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    /*
                     * Prevent the variable "new" from being interpreted as reserved keyword
                     */
                    responseJson = responseJson.Replace("new", "new_");

                    // The "new" replacement above is applied to the whole response text, keys and
                    // values alike, before parsing, and the response type is parsed with new_ as
                    // the member name.
                    JSONRPC_GetVoicemessagesResponse jsonResponse = JsonConvert.Import<JSONRPC_GetVoicemessagesResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    // Map response
                    TfOLEVoiceMessageItem[] r_VoiceMessages = new TfOLEVoiceMessageItem[jsonResponse.result.messages.Length];
                    for (int i = 0; i < jsonResponse.result.messages.Length; i++)
                    {
                        JSONRPC_GetVoicemessagesResponse.JSONRPC_GetVoicemessagesResponse_Result.JSONRPC_GetVoicemessagesResponse_Result_Message voiceMessageJson
                            = jsonResponse.result.messages[i];

                        // Context, Dir, MacroContext and the mailbox fields are filled with empty
                        // strings rather than from the response. Zeitpunkt is origtime divided by
                        // 1000.
                        TfOLEVoiceMessageItem voiceMessage = new TfOLEVoiceMessageItem
                        {
                            CallerID = voiceMessageJson.callerid,
                            Context = String.Empty,
                            Dir = String.Empty,
                            Duration = voiceMessageJson.duration,
                            Id = voiceMessageJson.id,
                            MacroContext = String.Empty,
                            MailboxContext = String.Empty,
                            MailboxUser = String.Empty,
                            Zeitpunkt = voiceMessageJson.origtime / 1000,
                            MsgNum = voiceMessageJson.msgnum,
                            QueueID = voiceMessageJson.queue_id,
                            QueueName = voiceMessageJson.queue_name
                        };

                        r_VoiceMessages[i] = voiceMessage;
                    }

                    return r_VoiceMessages;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Deletes one voice message by id. The response is parsed only to find a server error.
        /// </summary>
        public void DeleteVoiceMessage(Int32 id)
        {
            log.Debug("");


            JSONRPC_DeleteVoiceMessageRequest jsonRequest = new JSONRPC_DeleteVoiceMessageRequest();
            jsonRequest.params_ = new JSONRPC_DeleteVoiceMessageRequest.JSONRPC_DeleteVoiceMessageRequest_Params();
            jsonRequest.params_.voiceMessageID = id;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_DeleteVoiceMessageResponse jsonResponse = JsonConvert.Import<JSONRPC_DeleteVoiceMessageResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Returns the message content, decoded from base64, together with its length in bytes.
        /// Example: content "AAAA" decodes to 3 bytes, so size is 3. The outputs are preset to null
        /// and 0 and keep those values when the call or the decoding fails; both failures also
        /// throw.
        /// </summary>
        public void GetVoiceMessageData(Int32 id, out Byte[] vmdata, out Int32 size)
        {
            log.Debug("");

            vmdata = null;
            size = 0;

            JSONRPC_GetVoicemessageRequest jsonRequest = new JSONRPC_GetVoicemessageRequest();
            jsonRequest.params_ = new JSONRPC_GetVoicemessageRequest.JSONRPC_GetVoicemessageRequest_Params();
            jsonRequest.params_.voiceMessageID = id;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_GetVoicemessageResponse jsonResponse = JsonConvert.Import<JSONRPC_GetVoicemessageResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    // Content that is not valid base64 throws FormatException here; the catch logs
                    // and rethrows it while vmdata is still null.
                    vmdata = Convert.FromBase64String(jsonResponse.result.content);
                    size = vmdata.Length;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Deletes one call-history entry by id. Only a server error in the response is checked.
        /// </summary>
        public void DeleteAnruferHistory(Int32 id)
        {
            log.Debug("");

            JSONRPC_DeleteAnruferHistoryRequest jsonRequest = new JSONRPC_DeleteAnruferHistoryRequest();
            jsonRequest.params_ = new JSONRPC_DeleteAnruferHistoryRequest.JSONRPC_DeleteAnruferHistoryRequest_Params();
            jsonRequest.params_.callHistorieId = id;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_DeleteAnruferHistoryResponse jsonResponse = JsonConvert.Import<JSONRPC_DeleteAnruferHistoryResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Marks one voice message as read. read is always sent as true, so this method cannot mark
        /// a message unread.
        /// </summary>
        public void SetVoicemessageRead(Int32 id)
        {
            log.Debug("");

            JSONRPC_SetVoicemessageReadRequest jsonRequest = new JSONRPC_SetVoicemessageReadRequest();
            jsonRequest.params_ = new JSONRPC_SetVoicemessageReadRequest.JSONRPC_SetVoicemessageReadRequest_Params();
            jsonRequest.params_.voiceMessageID = id;
            jsonRequest.params_.read = true;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_SetVoicemessageReadResponse jsonResponse = JsonConvert.Import<JSONRPC_SetVoicemessageReadResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Returns the bare boolean result of the server call, after the same error checks as the
        /// other wrappers.
        /// </summary>
        public bool IsCallerRedirectEnabled()
        {
            log.Debug("");

            JSONRPC_IsCallerRedirectEnabledRequest jsonRequest = new JSONRPC_IsCallerRedirectEnabledRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    JSONRPC_IsCallerRedirectEnabledResponse jsonResponse = JsonConvert.Import<JSONRPC_IsCallerRedirectEnabledResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    Boolean r_IsCallerRedirectEnabled = jsonResponse.result;

                    return r_IsCallerRedirectEnabled;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Same pattern as IsCallerRedirectEnabled: the boolean result is returned as the server
        /// sends it.
        /// </summary>
        public bool IsVoicemailAvailable()
        {
            log.Debug("");

            JSONRPC_IsVoicemailAvailableRequest jsonRequest = new JSONRPC_IsVoicemailAvailableRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    JSONRPC_IsVoicemailAvailableResponse jsonResponse = JsonConvert.Import<JSONRPC_IsVoicemailAvailableResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    Boolean r_IsVoicemailAvailable = jsonResponse.result;

                    return r_IsVoicemailAvailable;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Passes the number and the text to the server unchanged. Nothing is validated here; only
        /// a server error in the response is checked.
        /// </summary>
        public void SendSMS(String telNumber, String text)
        {
            log.Debug("");


            JSONRPC_SendSMSRequest jsonRequest = new JSONRPC_SendSMSRequest();
            jsonRequest.params_ = new JSONRPC_SendSMSRequest.JSONRPC_SendSMSRequest_Params();
            jsonRequest.params_.sms = new JSONRPC_SendSMSRequest.JSONRPC_SendSMSRequest_Params.JSONRPC_SendSMSRequest_Params_Sms();
            jsonRequest.params_.sms.recipientNumber = telNumber;
            jsonRequest.params_.sms.text = text;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_SendSMSResponse jsonResponse = JsonConvert.Import<JSONRPC_SendSMSResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Parameterless request. Its response has the same phoneBookEntries layout as the global
        /// search and list, so MapPhoneBookResponseFromJson is shared by all three.
        /// </summary>
        public TfOLEPhoneBookItem[] ListPhoneBookPrivate()
        {
            log.Debug("");

            JSONRPC_ListPhoneBookPrivateRequest jsonRequest = new JSONRPC_ListPhoneBookPrivateRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                return MapPhoneBookResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Copies every field of the item into the request entry and converts each number's integer
        /// IsDefault to a boolean. Returns the entry as the server sends it back, mapped by
        /// MapPhoneBookItemResponseFromJson. item.Numbers must not be null, because its length
        /// sizes the request array.
        /// </summary>
        public TfOLEPhoneBookItem UpdatePhoneBookPrivate(TfOLEPhoneBookItem item)
        {
            log.Debug("");


            JSONRPC_UpdatePhoneBookPrivateRequest jsonRequest = new JSONRPC_UpdatePhoneBookPrivateRequest();
            jsonRequest.params_ = new JSONRPC_UpdatePhoneBookPrivateRequest.JSONRPC_UpdatePhoneBookPrivateRequest_Params();
            jsonRequest.params_.phoneBookEntry = new JSONRPC_UpdatePhoneBookPrivateRequest.JSONRPC_UpdatePhoneBookPrivateRequest_Params.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry();
            jsonRequest.params_.phoneBookEntry.address1 = item.Address1;
            jsonRequest.params_.phoneBookEntry.address2 = item.Address2;
            jsonRequest.params_.phoneBookEntry.bereichId = item.BereichID;
            jsonRequest.params_.phoneBookEntry.customerId = item.CustomerID;
            jsonRequest.params_.phoneBookEntry.city = item.City;
            jsonRequest.params_.phoneBookEntry.company = item.Company;
            jsonRequest.params_.phoneBookEntry.displayAs = item.DisplayAs;
            jsonRequest.params_.phoneBookEntry.email = item.Email;
            jsonRequest.params_.phoneBookEntry.firstname = item.Firstname;
            jsonRequest.params_.phoneBookEntry.lastname = item.Lastname;
            jsonRequest.params_.phoneBookEntry.imcontact = item.Imcontact;
            jsonRequest.params_.phoneBookEntry.notes = item.Notes;
            jsonRequest.params_.phoneBookEntry.phonebookId = item.PhoneBookID;
            jsonRequest.params_.phoneBookEntry.postalCode = item.PostalCode;

            jsonRequest.params_.phoneBookEntry.numbers = new JSONRPC_UpdatePhoneBookPrivateRequest.JSONRPC_UpdatePhoneBookPrivateRequest_Params.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry_Number[item.Numbers.Length];
            for (int i = 0; i < item.Numbers.Length; i++)
            {
                TfOLEPhoneNumber num = item.Numbers[i];

                JSONRPC_UpdatePhoneBookPrivateRequest.JSONRPC_UpdatePhoneBookPrivateRequest_Params.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry_Number jsonPhoneNumber = new JSONRPC_UpdatePhoneBookPrivateRequest.JSONRPC_UpdatePhoneBookPrivateRequest_Params.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry.JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry_Number();
                // IsDefault 0 becomes false and any other value, such as 1, -1 or 2, becomes true.
                // The response mappers turn it back into 1 or 0, so a 2 sent comes back as 1.
                jsonPhoneNumber.isdefault = num.IsDefault != 0 ? true : false;
                jsonPhoneNumber.number = num.Number;
                jsonPhoneNumber.type = num.Type;
                jsonPhoneNumber.unknownTypeString = num.UnknownTypeString;
                jsonRequest.params_.phoneBookEntry.numbers[i] = jsonPhoneNumber;
            }

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                return MapPhoneBookItemResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Deletes one private phone book entry. Only phonebookId is filled in the request entry.
        /// </summary>
        public void DeletePhoneBookPrivate(Int32 id)
        {
            log.Debug("");

            JSONRPC_DeletePhoneBookPrivateRequest jsonRequest = new JSONRPC_DeletePhoneBookPrivateRequest();
            jsonRequest.params_ = new JSONRPC_DeletePhoneBookPrivateRequest.JSONRPC_DeletePhoneBookPrivateRequest_Params();
            jsonRequest.params_.phoneBookEntry = new JSONRPC_DeletePhoneBookPrivateRequest.JSONRPC_DeletePhoneBookPrivateRequest_Params.JSONRPC_DeletePhoneBookPrivateRequest_Params_PhoneBookEntry();
            jsonRequest.params_.phoneBookEntry.phonebookId = id;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_DeletePhoneBookPrivateResponse jsonResponse = JsonConvert.Import<JSONRPC_DeletePhoneBookPrivateResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Looks up entries by phone number, with phonebookType fixed at 2. This response's result
        /// is a plain array of entries, which is why it has its own mapper.
        /// </summary>
        public TfOLEPhoneBookItem[] ReverseSearchPhoneBookGlobal(String telNumber)
        {
            log.Debug("");

            // Prepare API call
            JSONRPC_ReverseSearchPhoneBookGlobalRequest jsonRequest = new JSONRPC_ReverseSearchPhoneBookGlobalRequest();
            jsonRequest.params_ = new JSONRPC_ReverseSearchPhoneBookGlobalRequest.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params();
            jsonRequest.params_.filter = new JSONRPC_ReverseSearchPhoneBookGlobalRequest.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_Filter();
            jsonRequest.params_.filter.number = telNumber;
            jsonRequest.params_.filter.phonebookType = 2;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                return MapReverseSearchPhoneBookResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Builds a global search with a result cap of 10000 entries. A single request with
        /// parameter 4 is sent as a free search value with no search parameters. Every other input
        /// becomes a list of parameter/value pairs with an empty free value.
        /// </summary>
        public TfOLEPhoneBookItem[] SearchPhoneBookGlobal(TfOLEPhoneBookSR[] searchRequest)
        {
            log.Debug("");

            // Prepare API call
            JSONRPC_SearchPhoneBookGlobalRequest jsonRequest = new JSONRPC_SearchPhoneBookGlobalRequest();
            jsonRequest.params_ = new JSONRPC_SearchPhoneBookGlobalRequest.JSONRPC_SearchPhoneBookGlobalRequest_Params();

            jsonRequest.params_.searchValue = "";
            jsonRequest.params_.maxResultSize = 10000;

            // Example: [{parameter 4, wert "abc"}] sends searchValue "abc" and an empty
            // searchParams array. [{4, "a"}, {1, "b"}] sends two searchParams and searchValue "".
            // An empty input array also sends an empty searchParams array with searchValue "".
            if (searchRequest.Length == 1 && searchRequest[0].parameter == 4)
            {
                jsonRequest.params_.searchValue = searchRequest[0].wert;
                jsonRequest.params_.searchParams = new JSONRPC_SearchPhoneBookGlobalRequest.JSONRPC_SearchPhoneBookGlobalRequest_Params.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_SearchParam[0];
            }
            else
            {
                jsonRequest.params_.searchParams = new JSONRPC_SearchPhoneBookGlobalRequest.JSONRPC_SearchPhoneBookGlobalRequest_Params.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_SearchParam[searchRequest.Length];
                for (int i = 0; i < searchRequest.Length; i++)
                {
                    JSONRPC_SearchPhoneBookGlobalRequest.JSONRPC_SearchPhoneBookGlobalRequest_Params.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_SearchParam searchParam = new JSONRPC_SearchPhoneBookGlobalRequest.JSONRPC_SearchPhoneBookGlobalRequest_Params.JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_SearchParam();
                    searchParam.searchParameter = searchRequest[i].parameter;
                    searchParam.searchValue = searchRequest[i].wert;
                    jsonRequest.params_.searchParams[i] = searchParam;
                }
            }

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                return MapPhoneBookResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Passes startIndex and chunkSize to the server unchanged, so callers page through the
        /// global phone book by changing startIndex.
        /// </summary>
        public TfOLEPhoneBookItem[] ListPhoneBookGlobal(Int32 startIndex, Int32 chunkSize)
        {
            log.Debug("");


            JSONRPC_ListPhoneBookGlobalRequest jsonRequest = new JSONRPC_ListPhoneBookGlobalRequest();
            jsonRequest.params_ = new JSONRPC_ListPhoneBookGlobalRequest.JSONRPC_ListPhoneBookGlobalRequest_Params();
            jsonRequest.params_.startIndex = startIndex;
            jsonRequest.params_.chunkSize = chunkSize;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                return MapPhoneBookResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Parameterless request; the whole settings response is mapped by
        /// MapSettingsResponseFromJson.
        /// </summary>
        public TfOLESettings GetSettings()
        {
            log.Debug("");

            JSONRPC_GetSettingsRequest jsonRequest = new JSONRPC_GetSettingsRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                return MapSettingsResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Sends all five lists of the settings object: settings, hotkeys, connectors, Kurzwahlen
        /// and away messages. None of the lists may be null, because each length sizes a request
        /// array. The Readonly flags are not sent. Because loadSettingsAfterSaving is true, the
        /// response holds the stored settings, which are mapped and returned.
        /// </summary>
        public TfOLESettings SaveSettings(TfOLESettings oleSettings)
        {
            log.Debug("");

            JSONRPC_SaveSettingsRequest jsonRequest = new JSONRPC_SaveSettingsRequest();
            jsonRequest.params_ = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params();
            jsonRequest.params_.settings = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings();
            jsonRequest.params_.loadSettingsAfterSaving = true;

            // Map settings
            jsonRequest.params_.settings.listSettings = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Setting[oleSettings.Settings.Length];
            for (int i = 0; i < oleSettings.Settings.Length; i++)
            {
                TfOLESetting sett = oleSettings.Settings[i];

                JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Setting jsonSettings = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Setting();
                jsonSettings.key_name = sett.Key;
                jsonSettings.value = sett.Value;
                jsonRequest.params_.settings.listSettings[i] = jsonSettings;
            }

            // Map hotkeys
            jsonRequest.params_.settings.listHotkeys = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Hotkey[oleSettings.Hotkeys.Length];
            for (int i = 0; i < oleSettings.Hotkeys.Length; i++)
            {
                TfOLEHotkey hotkey = oleSettings.Hotkeys[i];

                JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Hotkey jsonHotkey = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Hotkey();
                jsonHotkey.actionCode = hotkey.Action;
                jsonHotkey.value = hotkey.Hotkey;
                jsonRequest.params_.settings.listHotkeys[i] = jsonHotkey;
            }

            // Map connectors
            jsonRequest.params_.settings.listKonnektoren = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Konnektor[oleSettings.Connectors.Length];
            for (int i = 0; i < oleSettings.Connectors.Length; i++)
            {
                TfOLEConnector connector = oleSettings.Connectors[i];

                JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Konnektor jsonKonnektor = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Konnektor();
                jsonKonnektor.progID = connector.ProgId;
                jsonKonnektor.status = connector.Status;
                jsonKonnektor.konnektorTyp = connector.Typ;
                // Connectors are always saved with both search flags false, whatever the server
                // held before.
                jsonKonnektor.useForReverseSearch = false;
                jsonKonnektor.useForSearch = false;
                jsonRequest.params_.settings.listKonnektoren[i] = jsonKonnektor;
            }

            // Map Kurzwaahlen
            jsonRequest.params_.settings.listKurzwahlen = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Kurzwahl[oleSettings.Kurzwahlen.Length];
            for (int i = 0; i < oleSettings.Kurzwahlen.Length; i++)
            {
                TfOLEKurzwahl kurzwahl = oleSettings.Kurzwahlen[i];

                JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Kurzwahl jsonKurzwahl = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_Kurzwahl();
                jsonKurzwahl.caption = kurzwahl.Caption;
                jsonKurzwahl.dialnow = kurzwahl.Dialnow;
                jsonKurzwahl.button_id = kurzwahl.Id;
                jsonKurzwahl.imaddress = kurzwahl.IMAddress;
                jsonKurzwahl.intern = kurzwahl.Intern;
                jsonKurzwahl.phonenumber = kurzwahl.Phonenumber;
                jsonRequest.params_.settings.listKurzwahlen[i] = jsonKurzwahl;
            }

            // Map awaymessages
            jsonRequest.params_.settings.listMsgs = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_AwayMessage[oleSettings.Awaymessages.Length];
            for (int i = 0; i < oleSettings.Awaymessages.Length; i++)
            {
                TfOLEAwaymessage msg = oleSettings.Awaymessages[i];

                JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_AwayMessage message = new JSONRPC_SaveSettingsRequest.JSONRPC_SaveSettingsRequest_Params.JSONRPC_SaveSettingsRequest_Params_Settings.JSONRPC_SaveSettingsRequest_Params_AwayMessage();
                message.id = msg.Id;
                message.name = msg.Name;
                message.msgText = msg.Text;
                jsonRequest.params_.settings.listMsgs[i] = message;
            }

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                return MapSettingsResponseFromJson(responseJson);
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Requests call information for a number and maps each entry, including caller sides A and
        /// B. Every entry needs both callerA and callerB, otherwise the mapping throws and the
        /// exception is logged and rethrown.
        /// </summary>
        public TfOLECallInfo[] GetCallInfo(String telNumber)
        {
            log.Debug("");


            JSONRPC_GetCallInfoRequest jsonRequest = new JSONRPC_GetCallInfoRequest();
            jsonRequest.params_ = new JSONRPC_GetCallInfoRequest.JSONRPC_GetCallInfoRequest_Params();
            jsonRequest.params_.tnrNumber = telNumber;

            String requestJson = GetJsonStringFromObject(jsonRequest);

            // Do the actual call
            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                // Map response and Doing the actual call
                try
                {
                    JSONRPC_GetCallInfoResponse jsonResponse = JsonConvert.Import<JSONRPC_GetCallInfoResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    // Map response
                    TfOLECallInfo[] r_callInfos = new TfOLECallInfo[jsonResponse.result.callInfos.Length];
                    for (int i = 0; i < jsonResponse.result.callInfos.Length; i++)
                    {
                        JSONRPC_GetCallInfoResponse.JSONRPC_GetCallInfoResponse_Result.JSONRPC_GetCallInfoResponse_Result_CallInfo callInfoJson = jsonResponse.result.callInfos[i];

                        TfOLECallInfo callInfo = new TfOLECallInfo
                        {
                            CallerA = new TfOLECallerInfo { Name = callInfoJson.callerA.name, Number = callInfoJson.callerA.number, ChannelCode = callInfoJson.callerA.channel, Queue = callInfoJson.callerA.queue },
                            CallerB = new TfOLECallerInfo { Name = callInfoJson.callerB.name, Number = callInfoJson.callerB.number, ChannelCode = callInfoJson.callerB.channel, Queue = callInfoJson.callerB.queue },
                            Calltime = callInfoJson.callTimeSeconds,
                            Direction = callInfoJson.callDirection,
                            Forbidden = callInfoJson.forbidden,
                            Linestatus = callInfoJson.linestatus,
                            SipUsername = callInfoJson.sipUsername,
                            Codec = callInfoJson.codec
                        };

                        r_callInfos[i] = callInfo;
                    }

                    return r_callInfos;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// bareCall true goes straight to InternalCall. That skips the gate wait, the logged-in
        /// check, the registry reload of K1 and the retries, and uses this instance's current K1
        /// and sessionId as they are; a single failure throws.
        /// </summary>
        public TfOLEVersion GetVersion(bool bareCall = false)
        {
            log.Debug("");
            
            JSONRPC_GetVersionRequest jsonRequest = new JSONRPC_GetVersionRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = WEBSERVICE_RETURN_VALUE_ERROR;

            // To get the rpc version before login is done, certain calls are done without session counter encryption
            // Needed, because otherwise an endless iteration occures when it is tried to determine the needed rpc version
            // (called by login process and first login before determination of needed rpc version)
            if (bareCall)
            {
                // CheckRPCVersion relies on this branch while its own login keeps the gate closed.
                webserviceCallResult = InternalCall(requestJson, out responseJson);
            }
            else
            {
                webserviceCallResult = Call(requestJson, out responseJson);
            }

            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    JSONRPC_GetVersionResponse jsonResponse = JsonConvert.Import<JSONRPC_GetVersionResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    TfOLEVersion r_Version = new TfOLEVersion
                    {
                        RpcVersion = jsonResponse.result.rpcVersion,
                        Version = jsonResponse.result.version
                    };

                    return r_Version;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Maps the server's download link and version fields into TfOLEVersionInfo, with the usual
        /// error handling.
        /// </summary>
        public TfOLEVersionInfo GetVersionInfo()
        {
            log.Debug("");

            JSONRPC_GetVersionInfoRequest jsonRequest = new JSONRPC_GetVersionInfoRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    JSONRPC_GetVersionInfoResponse jsonResponse = JsonConvert.Import<JSONRPC_GetVersionInfoResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    TfOLEVersionInfo r_VersionInfo = new TfOLEVersionInfo
                    {
                        DownloadLink = jsonResponse.result.teamCenterDownloadLink,
                        Version = jsonResponse.result.teamCenterVersion
                    };

                    return r_VersionInfo;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Maps the server's authentication details field by field; the server field sipUserName
        /// becomes SipUsername.
        /// </summary>
        public TfOLEAuthInfo GetAuthInfo()
        {
            log.Debug("");

            JSONRPC_GetAuthInfoRequest jsonRequest = new JSONRPC_GetAuthInfoRequest();

            String requestJson = GetJsonStringFromObject(jsonRequest);

            String responseJson;
            int webserviceCallResult = Call(requestJson, out responseJson);
            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    JSONRPC_GetAuthInfoResponse jsonResponse = JsonConvert.Import<JSONRPC_GetAuthInfoResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    TfOLEAuthInfo r_AuthInfo = new TfOLEAuthInfo
                    {
                        Context = jsonResponse.result.context,
                        DisplayName = jsonResponse.result.displayName,
                        ImServer = jsonResponse.result.imServer,
                        ImUserName = jsonResponse.result.imUserName,
                        SipPassword = jsonResponse.result.sipPassword,
                        SipServer = jsonResponse.result.sipServer,
                        SipUsername = jsonResponse.result.sipUserName,
                        WsUrl = jsonResponse.result.wsUrl
                    };

                    return r_AuthInfo;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Chatroom requests are served from the local JSON file by GetChatroomsMock, not by the
        /// webservice, so they need no login.
        /// </summary>
        public TfOLEChatroom[] GetChatrooms(String[] roomIDs)
        {
            log.Debug("");

            return GetChatroomsMock(roomIDs);            
        }

        /// <summary>
        /// Reads the chatroom file as UTF-8 and returns, in file order, the rooms whose id is in
        /// roomIDs, or all rooms when roomIDs is empty. A missing, unreadable or empty file gives
        /// an empty array. Content that is not valid JSON throws after it is logged.
        /// </summary>
        public TfOLEChatroom[] GetChatroomsMock(String[] roomIDs)
        {
            log.Debug("");

            int webserviceCallResult = WEBSERVICE_RETURN_VALUE_OK;
            String responseJson = "";

            try
            {
                // Any read failure, such as a missing file or an empty path, leaves responseJson
                // empty and leads to the empty result below.
                responseJson = File.ReadAllText(CHATROOMS_CONFIG_FILE, Encoding.UTF8);
            }
            catch (Exception e)
            {
            }

            if (responseJson == String.Empty)
            {
                return new TfOLEChatroom[] { };
            }

            if (webserviceCallResult == WEBSERVICE_RETURN_VALUE_OK)
            {
                try
                {
                    // The file holds the same rooms layout SaveChatroomsMock writes. An error
                    // member in it is treated like a server error.
                    JSONRPC_GetChatroomsMockResponse jsonResponse = JsonConvert.Import<JSONRPC_GetChatroomsMockResponse>(responseJson);
                    if (jsonResponse.error != null)
                    {
                        ThrowServerException(jsonResponse);
                    }

                    List<TfOLEChatroom> roomList = new List<TfOLEChatroom>();
                    for (int i = 0; i < jsonResponse.rooms.Length; i++)
                    {
                        JSONRPC_GetChatroomsMockResponse.JSONRPC_SaveChatroomsMockResponse_Params_Chatroom roomJson
                            = jsonResponse.rooms[i];

                        Boolean add = false;

                        // Example: roomIDs [] returns every room, and ["a","c"] against rooms a,
                        // b, c returns a and c. IDs that are not in the file are ignored. The
                        // comparison is ordinal and case-sensitive.
                        if (roomIDs.Length == 0)
                        {
                            add = true;
                        }
                        else
                        {
                            foreach (String roomID in roomIDs)
                            {
                                if (roomJson.id == roomID)
                                {
                                    add = true;
                                    break;
                                }
                            }
                        }

                        if (add)
                        {
                            TfOLEChatroom room = new TfOLEChatroom
                            {
                                Id = roomJson.id,
                                Jid = roomJson.jid,
                                Password = roomJson.password,
                                Name = roomJson.name,
                                ObfuscatedName = roomJson.obfuscatedName,
                                Subject = roomJson.subject,
                                Description = roomJson.description,
                                MaxUsers = roomJson.maxUsers,
                                OwnerJid = roomJson.ownerJid,
                                MembersOnly = roomJson.membersOnly,
                                NeedPassword = roomJson.needPassword,
                                CreationDate = roomJson.creationDate
                            };

                            roomList.Add(room);
                        }
                    }

                    // Copies the matched rooms into an array of exactly their count.
                    TfOLEChatroom[] r_Chatrooms = new TfOLEChatroom[roomList.Count];
                    int j = 0;
                    foreach (TfOLEChatroom room in roomList)
                    {
                        r_Chatrooms[j++] = room;
                    }

                    return r_Chatrooms;
                }
                catch (Exception e)
                {
                    log.Debug("", e);
                    throw e;
                }
            }
            else
            {
                log.Debug(Convert.ToString(webserviceCallResult));
                throw new Exception(Convert.ToString(webserviceCallResult));
            }
        }

        /// <summary>
        /// Writes to the local chatroom file through SaveChatroomsMock; no webservice call is made.
        /// </summary>
        public void SaveChatrooms(TfOLEChatroom[] rooms)
        {
            log.Debug("");

            SaveChatroomsMock(rooms);
        }

        /// <summary>
        /// Merges the given rooms into the file. New rooms come first, followed by the stored rooms
        /// whose Id none of the new rooms has, so a new room replaces a stored one with the same
        /// Id. Example: stored A, B and new B', C give B', C, A. The file is then rewritten as a
        /// whole.
        /// </summary>
        public void SaveChatroomsMock(TfOLEChatroom[] rooms)
        {
            log.Debug("");

            // Merge with existing lists
            List<TfOLEChatroom> roomList = new List<TfOLEChatroom>();
            foreach (TfOLEChatroom room in rooms)
            {
                roomList.Add(room);
            }

            // Reads the current file through the public GetChatrooms with an empty filter, which
            // returns all rooms.
            TfOLEChatroom[] existingRooms = GetChatrooms(new string[] { });
            List<TfOLEChatroom> existingRoomList = new List<TfOLEChatroom>();
            foreach (TfOLEChatroom room in existingRooms)
            {
                Boolean found = false;
                foreach (TfOLEChatroom newRoom in roomList)
                {
                    if (room.Id == newRoom.Id)
                    {
                        found = true;
                        break;
                    }
                }

                // A stored room is kept only if no new room has the same Id.
                if (found == false)
                {
                    existingRoomList.Add(room);
                }
            }

            // Kept rooms are appended after the new ones, so the rooms just saved come first in
            // the file.
            foreach (TfOLEChatroom room in existingRoomList)
            {
                roomList.Add(room);
            }

            // Construct request
            JSONRPC_SaveChatroomsRequest jsonRequest = new JSONRPC_SaveChatroomsRequest();
            // The request array is sized to the merged count and filled field by field in list
            // order.
            jsonRequest.rooms = new JSONRPC_SaveChatroomsRequest.JSONRPC_SaveChatroomsMockRequest_Params_Chatroom[roomList.Count];
            int i = 0;
            foreach (TfOLEChatroom room in roomList)
            {
                JSONRPC_SaveChatroomsRequest.JSONRPC_SaveChatroomsMockRequest_Params_Chatroom jsonRoom = new JSONRPC_SaveChatroomsRequest.JSONRPC_SaveChatroomsMockRequest_Params_Chatroom();
                jsonRoom.id = room.Id;
                jsonRoom.jid = room.Jid;
                jsonRoom.password = room.Password;
                jsonRoom.name = room.Name;
                jsonRoom.obfuscatedName = room.ObfuscatedName;
                jsonRoom.subject = room.Subject;
                jsonRoom.description = room.Description;
                jsonRoom.maxUsers = room.MaxUsers;
                jsonRoom.ownerJid = room.OwnerJid;
                jsonRoom.membersOnly = room.MembersOnly;
                jsonRoom.needPassword = room.NeedPassword;
                jsonRoom.creationDate = room.CreationDate;

                jsonRequest.rooms[i++] = jsonRoom;
            }

            // Actual call
            String requestJson = GetJsonStringFromObject(jsonRequest);

            // The JSON comes from GetJsonStringFromObject, so it is pretty-printed, and its
            // top-level rooms array is what GetChatroomsMock parses back. File.WriteAllText
            // replaces the whole file, using UTF-8 by default. Write failures are caught and
            // discarded.
            try
            {
                File.WriteAllText(CHATROOMS_CONFIG_FILE, requestJson);
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Removes rooms from the local chatroom file through DeleteChatroomsMock.
        /// </summary>
        public void DeleteChatrooms(String[] roomIDs)
        {
            log.Debug("");

            DeleteChatroomsMock(roomIDs);
        }

        /// <summary>
        /// Rewrites the file without the rooms whose Id is in roomIds. Example: stored A, B, C and
        /// roomIds ["B"] leave A, C. IDs not in the file are ignored, and an empty roomIds rewrites
        /// the file unchanged.
        /// </summary>
        public void DeleteChatroomsMock(String[] roomIds)
        {
            log.Debug("");

            TfOLEChatroom[] existingRooms = GetChatrooms(new string[] { });
            List<TfOLEChatroom> existingRoomList = new List<TfOLEChatroom>();
            foreach (TfOLEChatroom existingRoom in existingRooms)
            {
                Boolean found = false;
                foreach (String roomId in roomIds)
                {
                    if (existingRoom.Id == roomId)
                    {
                        found = true;
                        break;
                    }
                }

                // A stored room is kept only if its Id matches none of roomIds; the comparison is
                // ordinal.
                if (found == false)
                {
                    existingRoomList.Add(existingRoom);
                }
            }

            JSONRPC_SaveChatroomsRequest jsonRequest = new JSONRPC_SaveChatroomsRequest();
            jsonRequest.rooms = new JSONRPC_SaveChatroomsRequest.JSONRPC_SaveChatroomsMockRequest_Params_Chatroom[existingRoomList.Count];
            int i = 0;
            foreach (TfOLEChatroom room in existingRoomList)
            {
                JSONRPC_SaveChatroomsRequest.JSONRPC_SaveChatroomsMockRequest_Params_Chatroom jsonRoom = new JSONRPC_SaveChatroomsRequest.JSONRPC_SaveChatroomsMockRequest_Params_Chatroom();
                jsonRoom.id = room.Id;
                jsonRoom.jid = room.Jid;
                jsonRoom.password = room.Password;
                jsonRoom.name = room.Name;
                jsonRoom.obfuscatedName = room.ObfuscatedName;
                jsonRoom.subject = room.Subject;
                jsonRoom.description = room.Description;
                jsonRoom.maxUsers = room.MaxUsers;
                jsonRoom.ownerJid = room.OwnerJid;
                jsonRoom.membersOnly = room.MembersOnly;
                jsonRoom.needPassword = room.NeedPassword;
                jsonRoom.creationDate = room.CreationDate;

                jsonRequest.rooms[i++] = jsonRoom;
            }

            String requestJson = GetJsonStringFromObject(jsonRequest);

            try
            {
                // The whole file is replaced; write errors are caught and discarded as in
                // SaveChatroomsMock.
                File.WriteAllText(CHATROOMS_CONFIG_FILE, requestJson);
            }
            catch (Exception e) { }
        }

        public void SetProxyInfo(TfOLEProxyInfo proxyInfo)
        {
            log.Debug("");

            if (proxyInfo.Address == String.Empty)
            {
                _proxy = null;
                return;
            }

            WebProxy proxy = new WebProxy();
            try
            {
                Uri newUri = new Uri("http://" + proxyInfo.Address + (proxyInfo.Port > 0 ? ":" + proxyInfo.Port : ""));
                proxy.Address = newUri;
                // Credentials are set from Username and Password even when they are empty.
                proxy.Credentials = new NetworkCredential(proxyInfo.Username, proxyInfo.Password);
                _proxy = proxy;
            }
            catch (Exception e)
            {
                _proxy = null;

                log.Debug("", e);
            }
        }
        #endregion

        #region Webservice mapping functions
        /// <summary>
        /// Converts a settings response into TfOLESettings list by list, and each entry's pflicht
        /// becomes Readonly. GetSettings and SaveSettings both use it. A list missing from the
        /// response makes the mapping throw, and the exception is logged and rethrown.
        /// </summary>
        private TfOLESettings MapSettingsResponseFromJson(String json)
        {
            log.Debug("");

            try
            {
                JSONRPC_SettingsResponse jsonResponse = JsonConvert.Import<JSONRPC_SettingsResponse>(json);
                if (jsonResponse.error != null)
                {
                    ThrowServerException(jsonResponse);
                }

                TfOLESettings settings = new TfOLESettings();

                // Settings
                TfOLESetting[] oleSettings = new TfOLESetting[jsonResponse.result.listSettings.Length];
                for (int i = 0; i < jsonResponse.result.listSettings.Length; i++)
                {
                    JSONRPC_SettingsResponse.JSONRPC_SettingsResponse_Result.JSONRPC_SettingsResponse_Result_Setting jsonSec = jsonResponse.result.listSettings[i];
                    TfOLESetting oleSetting = new TfOLESetting
                    {
                        Key = jsonSec.key_name,
                        Value = jsonSec.value,
                        Readonly = jsonSec.pflicht
                    };

                    oleSettings[i] = oleSetting;
                }
                settings.Settings = oleSettings;

                // Awaymessages
                TfOLEAwaymessage[] oleAwaymessages = new TfOLEAwaymessage[jsonResponse.result.listMsgs.Length];
                for (int i = 0; i < jsonResponse.result.listMsgs.Length; i++)
                {
                    JSONRPC_SettingsResponse.JSONRPC_SettingsResponse_Result.JSONRPC_SettingsResponse_Result_AwayMessage jsonAwaymessage = jsonResponse.result.listMsgs[i];
                    TfOLEAwaymessage oleAwaymessage = new TfOLEAwaymessage
                    {
                        Id = jsonAwaymessage.id,
                        Name = jsonAwaymessage.name,
                        Text = jsonAwaymessage.msgText
                    };

                    oleAwaymessages[i] = oleAwaymessage;
                }
                settings.Awaymessages = oleAwaymessages;

                // Connectors
                TfOLEConnector[] oleConnectors = new TfOLEConnector[jsonResponse.result.listKonnektoren.Length];
                for (int i = 0; i < jsonResponse.result.listKonnektoren.Length; i++)
                {
                    JSONRPC_SettingsResponse.JSONRPC_SettingsResponse_Result.JSONRPC_SettingsResponse_Result_Konnektor jsonConnector = jsonResponse.result.listKonnektoren[i];
                    TfOLEConnector oleConnector = new TfOLEConnector
                    {
                        ProgId = jsonConnector.progID,
                        Status = jsonConnector.status,
                        Typ = jsonConnector.konnektorTyp,
                        Readonly = jsonConnector.pflicht
                    };

                    // A connector whose ProgID contains one of four fixed fragments gets Typ 1
                    // whatever konnektorTyp the server sent; all others keep the server value. A
                    // null ProgID throws here.
                    if (oleConnector.ProgId.IndexOf("CSOutlookConnector.Class") != -1)
                    {
                        oleConnector.Typ = 1;
                    }
                    else if (oleConnector.ProgId.IndexOf("OdbcConnector.Class") != -1)
                    {
                        oleConnector.Typ = 1;
                    }
                    else if (oleConnector.ProgId.IndexOf("Quarolin.TeamserverGlobal") != -1)
                    {
                        oleConnector.Typ = 1;
                    }
                    else if (oleConnector.ProgId.IndexOf("Quarolin.TeamserverPrivate") != -1)
                    {
                        oleConnector.Typ = 1;
                    }

                    oleConnectors[i] = oleConnector;
                }
                settings.Connectors = oleConnectors;

                // Kurzwahlen
                TfOLEKurzwahl[] oleKurzwahlen = new TfOLEKurzwahl[jsonResponse.result.listKurzwahlen.Length];
                for (int i = 0; i < jsonResponse.result.listKurzwahlen.Length; i++)
                {
                    JSONRPC_SettingsResponse.JSONRPC_SettingsResponse_Result.JSONRPC_SettingsResponse_Result_Kurzwahl jsonKurzwahlen = jsonResponse.result.listKurzwahlen[i];
                    TfOLEKurzwahl oleKurzwahl = new TfOLEKurzwahl
                    {
                        Caption = jsonKurzwahlen.caption,
                        Dialnow = jsonKurzwahlen.dialnow,
                        Id = jsonKurzwahlen.button_id,
                        IMAddress = jsonKurzwahlen.imaddress,
                        Intern = jsonKurzwahlen.intern,
                        Phonenumber = jsonKurzwahlen.phonenumber,
                        Readonly = jsonKurzwahlen.pflicht
                    };

                    oleKurzwahlen[i] = oleKurzwahl;
                }
                settings.Kurzwahlen = oleKurzwahlen;

                // Hotkeys
                TfOLEHotkey[] oleHotkeys = new TfOLEHotkey[jsonResponse.result.listHotkeys.Length];
                for (int i = 0; i < jsonResponse.result.listHotkeys.Length; i++)
                {
                    JSONRPC_SettingsResponse.JSONRPC_SettingsResponse_Result.JSONRPC_SettingsResponse_Result_Hotkey jsonHotkey = jsonResponse.result.listHotkeys[i];
                    TfOLEHotkey oleHotkey = new TfOLEHotkey
                    {
                        Action = jsonHotkey.actionCode,
                        Hotkey = jsonHotkey.value,
                        Readonly = jsonHotkey.pflicht
                    };

                    oleHotkeys[i] = oleHotkey;
                }
                settings.Hotkeys = oleHotkeys;

                return settings;
            }
            catch (Exception e)
            {
                log.Debug("", e);
                throw e;
            }
        }

        /// <summary>
        /// Reverse of the packing in SetRedirectSettings. It picks the intern and extern entries by
        /// their flag and unpacks the action codes into pairs of booleans. The seconds are reported
        /// only when mode is 0.
        /// </summary>
        private TfOLERedirectSettings MapRedirectSettingsResponseFromJson(String json)
        {
            log.Debug("");

            try
            {
                JSONRPC_GetRedirectSettingsResponse jsonResponse = JsonConvert.Import<JSONRPC_GetRedirectSettingsResponse>(json);
                if (jsonResponse.error != null)
                {
                    ThrowServerException(jsonResponse);
                }

                TfOLERedirectSettings redirectSettings = new TfOLERedirectSettings();

                // Redirect settings
                if (jsonResponse.result.Length != 2)
                {
                    // Any count other than two aborts with an exception that has no message; the
                    // catch logs and rethrows it.
                    throw new Exception();
                }

                // The intern entry is index 0 when that entry has intern true, otherwise index 1.
                // If neither entry is flagged, index 1 is used for intern and index 0 for extern.
                JSONRPC_GetRedirectSettingsResponse.JSONRPC_GetRedirectSettings_Result intern = jsonResponse.result[0].intern ? jsonResponse.result[0] : jsonResponse.result[1];
                redirectSettings.AdditionalNumberIntern = intern.mobileNumber;
                redirectSettings.TargetNumberBusyIntern = intern.redirectSipBelegt;
                redirectSettings.TargetNumberUnaccessibleIntern = intern.redirectSip;
                redirectSettings.RingAdditionalNumberIntern = intern.mobileStatus;
                // Example: mode 1 with unaccessibleSeconds 20 gives 0, and mode 0 with 20 gives
                // 20. This matches SetRedirectSettings, which sends mode 1 exactly when the
                // seconds are 0.
                redirectSettings.UnaccessibleSecondsIntern = intern.mode == 0 ? intern.unaccessibleSeconds : 0;

                // Unpacks action: 0 leaves both flags false, 1 sets only
                // VoicemailUnaccessibleIntern and 2 sets only UnaccessibleIntern. Any other code
                // leaves both at the new object's defaults.
                switch (intern.action)
                {
                    case 0:
                        redirectSettings.UnaccessibleIntern = false;
                        redirectSettings.VoicemailUnaccessibleIntern = false;
                        break;

                    case 1:
                        redirectSettings.UnaccessibleIntern = false;
                        redirectSettings.VoicemailUnaccessibleIntern = true;
                        break;

                    case 2:
                        redirectSettings.UnaccessibleIntern = true;
                        redirectSettings.VoicemailUnaccessibleIntern = false;
                        break;
                }

                // Same unpacking for actionBelegt into BusyIntern and VoicemailBusyIntern.
                switch (intern.actionBelegt)
                {
                    case 0:
                        redirectSettings.BusyIntern = false;
                        redirectSettings.VoicemailBusyIntern = false;
                        break;

                    case 1:
                        redirectSettings.BusyIntern = false;
                        redirectSettings.VoicemailBusyIntern = true;
                        break;

                    case 2:
                        redirectSettings.BusyIntern = true;
                        redirectSettings.VoicemailBusyIntern = false;
                        break;
                }

                // The extern entry is always the other index of the pair chosen for intern.
                JSONRPC_GetRedirectSettingsResponse.JSONRPC_GetRedirectSettings_Result extern_ = jsonResponse.result[0].intern ? jsonResponse.result[1] : jsonResponse.result[0];
                redirectSettings.AdditionalNumberExtern = extern_.mobileNumber;
                redirectSettings.TargetNumberBusyExtern = extern_.redirectSipBelegt;
                redirectSettings.TargetNumberUnaccessibleExtern = extern_.redirectSip;
                redirectSettings.RingAdditionalNumberExtern = extern_.mobileStatus;
                redirectSettings.UnaccessibleSecondsExtern = extern_.unaccessibleSeconds;
                // The mode rule decides the final value: mode 0 keeps unaccessibleSeconds and any
                // other mode gives 0.
                redirectSettings.UnaccessibleSecondsExtern = extern_.mode == 0 ? extern_.unaccessibleSeconds : 0;

                // Unpacks action for extern with the same codes 0, 1 and 2 as for intern.
                switch (extern_.action)
                {
                    case 0:
                        redirectSettings.UnaccessibleExtern = false;
                        redirectSettings.VoicemailUnaccessibleExtern = false;
                        break;

                    case 1:
                        redirectSettings.UnaccessibleExtern = false;
                        redirectSettings.VoicemailUnaccessibleExtern = true;
                        break;

                    case 2:
                        redirectSettings.UnaccessibleExtern = true;
                        redirectSettings.VoicemailUnaccessibleExtern = false;
                        break;
                }

                // Unpacks actionBelegt for extern with the same codes as for intern.
                switch (extern_.actionBelegt)
                {
                    case 0:
                        redirectSettings.BusyExtern = false;
                        redirectSettings.VoicemailBusyExtern = false;
                        break;

                    case 1:
                        redirectSettings.BusyExtern = false;
                        redirectSettings.VoicemailBusyExtern = true;
                        break;

                    case 2:
                        redirectSettings.BusyExtern = true;
                        redirectSettings.VoicemailBusyExtern = false;
                        break;
                }
				
                return redirectSettings;
            }
            catch (Exception e)
            {
                log.Debug("", e);
                throw e;
            }
        }

        /// <summary>
        /// Maps the reverse-search answer, whose result is a plain array of entries rather than an
        /// object with phoneBookEntries. Missing nullable ids become 0 through GetValueOrDefault,
        /// and each number's isdefault becomes 1 or 0.
        /// </summary>
        private TfOLEPhoneBookItem[] MapReverseSearchPhoneBookResponseFromJson(String json)
        {
            log.Debug("");

            try
            {
                JSONRPC_ReverseSearchPhonebookResponse jsonResponse = JsonConvert.Import<JSONRPC_ReverseSearchPhonebookResponse>(json);
                if (jsonResponse.error != null)
                {
                    ThrowServerException(jsonResponse);
                }

                // Map response
                TfOLEPhoneBookItem[] phoneBookItems = new TfOLEPhoneBookItem[jsonResponse.result.Length];
                for (int i = 0; i < jsonResponse.result.Length; i++)
                {
                    JSONRPC_ReverseSearchPhonebookResponse.JSONRPC_PhonebookResponse_Result phoneBookJson = jsonResponse.result[i];

                    TfOLEPhoneBookItem phoneBookItem = new TfOLEPhoneBookItem
                    {
                        Address1 = phoneBookJson.address1,
                        Address2 = phoneBookJson.address2,
                        BereichID = phoneBookJson.bereichId.GetValueOrDefault(),
                        CustomerID = phoneBookJson.customerId.GetValueOrDefault(),
                        City = phoneBookJson.city,
                        Company = phoneBookJson.company,
                        DisplayAs = phoneBookJson.displayAs,
                        Email = phoneBookJson.email,
                        Firstname = phoneBookJson.firstname,
                        Lastname = phoneBookJson.lastname,
                        Imcontact = phoneBookJson.imcontact,
                        Notes = phoneBookJson.notes,
                        PhoneBookID = phoneBookJson.phonebookId.GetValueOrDefault(),
                        PostalCode = phoneBookJson.postalCode,

                        Numbers = new TfOLEPhoneNumber[phoneBookJson.numbers.Length]
                    };

                    // Numbers are mapped in order. An entry without a numbers array has already
                    // thrown while sizing Numbers above.
                    for (int j = 0; j < phoneBookJson.numbers.Length; j++)
                    {
                        JSONRPC_ReverseSearchPhonebookResponse.JSONRPC_PhonebookResponse_Result.JSONRPC_PhonebookResponse_Result_PhoneBookEntry_Number numberJson = phoneBookJson.numbers[j];

                        TfOLEPhoneNumber phoneNumber = new TfOLEPhoneNumber
                        {
                            IsDefault = numberJson.isdefault ? 1 : 0,
                            Number = numberJson.number,
                            Type = numberJson.type,
                            UnknownTypeString = numberJson.unknownTypeString
                        };

                        phoneBookItem.Numbers[j] = phoneNumber;
                    }

                    phoneBookItems[i] = phoneBookItem;
                }

                return phoneBookItems;
            }
            catch (Exception e)
            {
                log.Debug("", e);
                throw e;
            }
        }

        /// <summary>
        /// Same entry mapping for responses whose result wraps the entries in phoneBookEntries; the
        /// private list, the global search and the global list all use it.
        /// </summary>
        private TfOLEPhoneBookItem[] MapPhoneBookResponseFromJson(String json)
        {
            log.Debug("");

            try
            {
                JSONRPC_PhonebookResponse jsonResponse = JsonConvert.Import<JSONRPC_PhonebookResponse>(json);
                if (jsonResponse.error != null)
                {
                    ThrowServerException(jsonResponse);
                }

                // Map response
                TfOLEPhoneBookItem[] phoneBookItems = new TfOLEPhoneBookItem[jsonResponse.result.phoneBookEntries.Length];
                for (int i = 0; i < jsonResponse.result.phoneBookEntries.Length; i++)
                {
                    JSONRPC_PhonebookResponse.JSONRPC_PhonebookResponse_Result.JSONRPC_PhonebookResponse_Result_PhoneBookEntry phoneBookJson = jsonResponse.result.phoneBookEntries[i];

                    TfOLEPhoneBookItem phoneBookItem = new TfOLEPhoneBookItem
                    {
                        Address1 = phoneBookJson.address1,
                        Address2 = phoneBookJson.address2,
                        BereichID = phoneBookJson.bereichId.GetValueOrDefault(),
                        CustomerID = phoneBookJson.customerId.GetValueOrDefault(),
                        City = phoneBookJson.city,
                        Company = phoneBookJson.company,
                        DisplayAs = phoneBookJson.displayAs,
                        Email = phoneBookJson.email,
                        Firstname = phoneBookJson.firstname,
                        Lastname = phoneBookJson.lastname,
                        Imcontact = phoneBookJson.imcontact,
                        Notes = phoneBookJson.notes,
                        PhoneBookID = phoneBookJson.phonebookId.GetValueOrDefault(),
                        PostalCode = phoneBookJson.postalCode,

                        Numbers = new TfOLEPhoneNumber[phoneBookJson.numbers.Length]
                    };

                    for (int j = 0; j < phoneBookJson.numbers.Length; j++)
                    {
                        JSONRPC_PhonebookResponse.JSONRPC_PhonebookResponse_Result.JSONRPC_PhonebookResponse_Result_PhoneBookEntry.JSONRPC_PhonebookResponse_Result_PhoneBookEntry_Number numberJson = phoneBookJson.numbers[j];

                        TfOLEPhoneNumber phoneNumber = new TfOLEPhoneNumber
                        {
                            IsDefault = numberJson.isdefault ? 1 : 0,
                            Number = numberJson.number,
                            Type = numberJson.type,
                            UnknownTypeString = numberJson.unknownTypeString
                        };

                        phoneBookItem.Numbers[j] = phoneNumber;
                    }

                    phoneBookItems[i] = phoneBookItem;
                }

                return phoneBookItems;
            }
            catch (Exception e)
            {
                log.Debug("", e);
                throw e;
            }
        }

        /// <summary>
        /// Maps the single entry that UpdatePhoneBookPrivate gets back, with the same field rules
        /// as the list mappers. An entry without a numbers array makes the mapping throw.
        /// </summary>
        private TfOLEPhoneBookItem MapPhoneBookItemResponseFromJson(String json)
        {
            log.Debug("");

            try
            {
                JSONRPC_PhonebookItemResponse jsonResponse = JsonConvert.Import<JSONRPC_PhonebookItemResponse>(json);
                if (jsonResponse.error != null)
                {
                    ThrowServerException(jsonResponse);
                }

                // Map response
                JSONRPC_PhonebookItemResponse.JSONRPC_PhonebookItemResponse_Result.JSONRPC_PhonebookItemResponse_Result_PhoneBookEntry phoneBookJson = jsonResponse.result.phoneBookEntry;

                TfOLEPhoneBookItem phoneBookItem = new TfOLEPhoneBookItem
                {
                    Address1 = phoneBookJson.address1,
                    Address2 = phoneBookJson.address2,
                    BereichID = phoneBookJson.bereichId.GetValueOrDefault(),
                    CustomerID = phoneBookJson.customerId.GetValueOrDefault(),
                    City = phoneBookJson.city,
                    Company = phoneBookJson.company,
                    DisplayAs = phoneBookJson.displayAs,
                    Email = phoneBookJson.email,
                    Firstname = phoneBookJson.firstname,
                    Lastname = phoneBookJson.lastname,
                    Imcontact = phoneBookJson.imcontact,
                    Notes = phoneBookJson.notes,
                    PhoneBookID = phoneBookJson.phonebookId.GetValueOrDefault(),
                    PostalCode = phoneBookJson.postalCode,

                    Numbers = new TfOLEPhoneNumber[phoneBookJson.numbers.Length]
                };

                for (int j = 0; j < phoneBookJson.numbers.Length; j++)
                {
                    JSONRPC_PhonebookItemResponse.JSONRPC_PhonebookItemResponse_Result.JSONRPC_PhonebookItemResponse_Result_PhoneBookEntry.JSONRPC_PhonebookItemResponse_Result_PhoneBookEntry_Number numberJson = phoneBookJson.numbers[j];

                    TfOLEPhoneNumber phoneNumber = new TfOLEPhoneNumber
                    {
                        IsDefault = numberJson.isdefault ? 1 : 0,
                        Number = numberJson.number,
                        Type = numberJson.type,
                        UnknownTypeString = numberJson.unknownTypeString
                    };

                    phoneBookItem.Numbers[j] = phoneNumber;
                }

                return phoneBookItem;
            }
            catch (Exception e)
            {
                log.Debug("", e);
                throw e;
            }
        }
        #endregion
    }
}
