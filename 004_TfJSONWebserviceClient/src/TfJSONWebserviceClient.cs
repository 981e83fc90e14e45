/*
 * Exposes a COM-creatable object that forwards each interface call to one TfWebserviceClient and
 * turns any exception it raises into a failing HRESULT for the COM caller. Each method works the
 * same way: it calls the client, returns its result unchanged, and on error computes an HRESULT
 * and raises it through Marshal.ThrowExceptionForHR. LoginUnPw, Login and Logout always report -1.
 * Every other method first tries to read the exception message as an integer and negates it, so a
 * message of "42" becomes HRESULT -42. TfWrongParameterException is a plain exception carrying a
 * message and an inner exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;

using TfJSONWebserviceClient;
using Jayrock.Json;

namespace TfJSONWebserviceClient
{
    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so clients see only
    /// ITfTeamSIP. This GUID is the class ID used to create the object, and changing it breaks
    /// registrations and clients that create the object by that ID.
    /// </summary>
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("23408BBA-5F88-49D7-A4BD-0387AF395ABF")]
    public class TfTeamSIP : ITfTeamSIP
    {
        /// <summary>
        /// Created once per object in the constructor and never replaced, so every call on one
        /// TfTeamSIP goes to the same client instance. Nothing held in this field is shared with
        /// other TfTeamSIP objects.
        /// </summary>
        private TfWebserviceClient m_Client = null;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// COM creation needs a public parameterless constructor. Building the client here means no
        /// method ever sees a null m_Client.
        /// </summary>
        public TfTeamSIP()
        {
            m_Client = new TfWebserviceClient();
        }

        /// <summary>
        /// Returns the client's integer result and both out values unchanged. Login takes a session
        /// ID and an S1 of the same types, so a caller can feed these out values into it.
        /// </summary>
        public int LoginUnPw(string url, string usernameValue, string passwordValue, out int sessionId, out string S1)
        {
            try
            {
                return m_Client.LoginUnPw(url, usernameValue, passwordValue, out sessionId, out S1);
            }
            catch
            {
                // The bare catch discards the original exception and its message, so the COM
                // caller gets only HRESULT -1 (0xFFFFFFFF unsigned) and cannot tell one failure
                // from another.
                Marshal.ThrowExceptionForHR(-1);
                // ThrowExceptionForHR with -1 always throws, so this line is not reached. It is
                // there because the language needs every path of a value-returning method to end
                // in a return or a throw.
                throw new Exception();
            }
        }

        /// <summary>
        /// Passes false as a fifth argument that this interface does not expose, so COM callers
        /// cannot choose it. The other four values go through as given.
        /// </summary>
        public int Login(string url, int sessionId, string S1, bool isLoginMaster)
        {
            try
            {
                return m_Client.Login(url, sessionId, S1, isLoginMaster, false);
            }
            catch
            {
                // As in LoginUnPw, any failure surfaces as -1 whatever the exception said.
                Marshal.ThrowExceptionForHR(-1);
                throw new Exception();
            }
        }

        /// <summary>
        /// Logout has no result, so a caller learns of a failure only from the -1 HRESULT raised
        /// below.
        /// </summary>
        public void Logout()
        {
            try
            {
                m_Client.Logout();
            }
            catch
            {
                Marshal.ThrowExceptionForHR(-1);
                throw new Exception();
            }
        }

        /// <summary>
        /// From here on, each method keeps some error detail by reading a number from the exception
        /// message, using the same steps shown here.
        /// </summary>
        public TfOLEAgentInfo GetAgentInfo()
        {
            try
            {
                return m_Client.GetAgentInfo();
            }
            catch (Exception ex)
            {
                // -1 is the fallback HRESULT, used when the message cannot be parsed. For example,
                // "timeout" throws FormatException and "99999999999" throws OverflowException, and
                // the empty catch swallows both.
                int i = -1;
                try
                {
                    // Negating turns a positive code in the message into a failure HRESULT: "42"
                    // gives -42. A message that is already negative, such as "-42", gives +42, and
                    // "0" gives 0, both of which are success values.
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                // For a negative i this throws an exception whose HResult is i, and COM interop
                // hands that back to the caller as the call's HRESULT. For zero or positive i it
                // returns without throwing.
                Marshal.ThrowExceptionForHR(i);
                // Reached only when i is zero or positive, for example after the message "-42".
                // The plain Exception then reaches the COM caller with the default HResult of
                // System.Exception instead of the number from the message.
                throw new Exception();
            }
        }

        /// <summary>
        /// No null check happens here, so a null settings object goes to the client unchanged.
        /// </summary>
        public void SetRedirectSettings(TfOLERedirectSettings redirectSettings)
        {
            try
            {
                m_Client.SetRedirectSettings(redirectSettings);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// On failure the caller receives no settings object, only the HRESULT.
        /// </summary>
        public TfOLERedirectSettings GetRedirectSettings()
        {
            try
            {
                return m_Client.GetRedirectSettings();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// The queue ID array reaches the client unmodified, and the returned array, including its
        /// length, is whatever the client builds.
        /// </summary>
        public TfOLEQueueStatus[] GetQueueStatus(int[] queueIDs)
        {
            try
            {
                return m_Client.GetQueueStatus(queueIDs);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// Both the IDs and statusParam pass through unchecked, and the status array the client
        /// returns goes back to the caller as is.
        /// </summary>
        public TfOLEQueueStatus[] SetQueueStatus(int[] queueIDs, int statusParam)
        {
            try
            {
                return m_Client.SetQueueStatus(queueIDs, statusParam);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// None of the three integers is range-checked here; any limits on count or timespan are
        /// not enforced in this method.
        /// </summary>
        public TfOLECallHistoryItem[] GetAnruferHistory(int typeValue, int numCallHistoryItems, int timespanCallHistoryItems)
        {
            try
            {
                return m_Client.GetAnruferHistory(typeValue, numCallHistoryItems, timespanCallHistoryItems);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// A client error with the message "3" reaches the caller as HRESULT -3.
        /// </summary>
        public TfOLEVoiceMessageItem[] GetVoicemessages(int queueIDParam)
        {
            try
            {
                return m_Client.GetVoicemessages(queueIDParam);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// There is no return value, so success is signalled only by the absence of a failing
        /// HRESULT.
        /// </summary>
        public void DeleteVoiceMessage(int id)
        {
            try
            {
                m_Client.DeleteVoiceMessage(id);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// If the client throws, the catch rethrows, so vmdata and size are never handed back on
        /// failure.
        /// </summary>
        public void GetVoiceMessageData(int id, out byte[] vmdata, out int size)
        {
            try
            {
                m_Client.GetVoiceMessageData(id, out vmdata, out size);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// The id passes straight through. If the client throws for it, the error is mapped like
        /// any other.
        /// </summary>
        public void DeleteAnruferHistory(int id)
        {
            try
            {
                m_Client.DeleteAnruferHistory(id);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public void SetVoicemessageRead(int id)
        {
            try
            {
                m_Client.SetVoicemessageRead(id);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// On failure the caller gets an HRESULT rather than false, so a false result always comes
        /// from the client itself.
        /// </summary>
        public bool IsCallerRedirectEnabled()
        {
            try
            {
                return m_Client.IsCallerRedirectEnabled();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// As with IsCallerRedirectEnabled, false means the client answered false, never that the
        /// call failed.
        /// </summary>
        public bool IsVoicemailAvailable()
        {
            try
            {
                return m_Client.IsVoicemailAvailable();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// Both strings go to the client unchanged, with no length or format check here.
        /// </summary>
        public void SendSMS(string telNumber, string textValue)
        {
            try
            {
                m_Client.SendSMS(telNumber, textValue);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// The array is returned exactly as the client produced it.
        /// </summary>
        public TfOLEPhoneBookItem[] ListPhoneBookPrivate()
        {
            try
            {
                return m_Client.ListPhoneBookPrivate();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the object the client produces, which need not be the same instance as item.
        /// </summary>
        public TfOLEPhoneBookItem UpdatePhoneBookPrivate(TfOLEPhoneBookItem item)
        {
            try
            {
                return m_Client.UpdatePhoneBookPrivate(item);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public void DeletePhoneBookPrivate(int id)
        {
            try
            {
                m_Client.DeletePhoneBookPrivate(id);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public TfOLEPhoneBookItem[] ReverseSearchPhoneBookGlobal(string telNumber)
        {
            try
            {
                return m_Client.ReverseSearchPhoneBookGlobal(telNumber);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// The whole request array passes through as one argument; how several entries combine is
        /// decided by the client.
        /// </summary>
        public TfOLEPhoneBookItem[] SearchPhoneBookGlobal(TfOLEPhoneBookSR[] searchRequest)
        {
            try
            {
                return m_Client.SearchPhoneBookGlobal(searchRequest);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// startIndex and chunkSize reach the client without any range check here.
        /// </summary>
        public TfOLEPhoneBookItem[] ListPhoneBookGlobal(int startIndex, int chunkSize)
        {
            try
            {
                return m_Client.ListPhoneBookGlobal(startIndex, chunkSize);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public TfOLESettings GetSettings()
        {
            try
            {
                return m_Client.GetSettings();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the settings object the client produces, which may differ from oleSettings.
        /// </summary>
        public TfOLESettings SaveSettings(TfOLESettings oleSettings)
        {
            try
            {
                return m_Client.SaveSettings(oleSettings);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public TfOLECallInfo[] GetCallInfo(string telNumber)
        {
            try
            {
                return m_Client.GetCallInfo(telNumber);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// Passes false for a client parameter that this interface does not expose, as Login does.
        /// </summary>
        public TfOLEVersion GetVersion()
        {
            try
            {
                return m_Client.GetVersion(false);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public TfOLEVersionInfo GetVersionInfo()
        {
            try
            {
                return m_Client.GetVersionInfo();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public TfOLEAuthInfo GetAuthInfo()
        {
            try
            {
                return m_Client.GetAuthInfo();
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// Chatroom IDs are strings here, unlike the integer IDs used by the voicemail and
        /// phone-book methods.
        /// </summary>
        public TfOLEChatroom[] GetChatrooms(string[] roomIDs)
        {
            try
            {
                return m_Client.GetChatrooms(roomIDs);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public void SaveChatrooms(TfOLEChatroom[] rooms)
        {
            try
            {
                m_Client.SaveChatrooms(rooms);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        public void DeleteChatrooms(string[] roomIds)
        {
            try
            {
                m_Client.DeleteChatrooms(roomIds);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }

        /// <summary>
        /// The proxy info goes only to this object's client. Other TfTeamSIP objects have their own
        /// client and are not given it.
        /// </summary>
        public void SetProxyInfo(TfOLEProxyInfo proxyInfo)
        {
            try
            {
                m_Client.SetProxyInfo(proxyInfo);
            }
            catch (Exception ex)
            {
                int i = -1;
                try
                {
                    i = Convert.ToInt32(ex.Message) * (-1);
                }
                catch
                { }
                Marshal.ThrowExceptionForHR(i);
                throw new Exception();
            }
        }
    }
    /// <summary>
    /// Adds no members beyond the base constructor it forwards to. If one reaches a wrapper above,
    /// other than LoginUnPw, Login or Logout, its message is parsed like any other, and a
    /// non-numeric message yields HRESULT -1.
    /// </summary>
    public class TfWrongParameterException : Exception
    {
        public TfWrongParameterException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
