/*
 * Declares the COM contract that native and scripting clients use to run a web-service session. It
 * covers logging in and out, and reading or changing redirect, queue, call-history, voicemail,
 * phone-book, settings, version, chatroom and proxy data. The interface derives from IUnknown
 * only, so callers bind through its vtable, and the order of its members fixes their slots.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    /// <summary>
    /// This GUID is the interface ID that COM clients query for. Changing it, reordering members or
    /// inserting one mid-list breaks clients built against the current layout, so new members
    /// belong at the end.
    /// </summary>
    [Guid("5E51A452-06B9-436D-9A66-2C0DF8883FE5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface ITfTeamSIP
    {

        int LoginUnPw(string url, string usernameValue, string passwordValue, out int sessionId, out string S1);



        int Login(string url, int sessionId, string S1, bool isLoginMaster);



        void Logout();



        TfOLEAgentInfo GetAgentInfo();



        void SetRedirectSettings(TfOLERedirectSettings redirectSettings);



        TfOLERedirectSettings GetRedirectSettings();



        TfOLEQueueStatus[] GetQueueStatus(int[] queueIDs);



        TfOLEQueueStatus[] SetQueueStatus(int[] queueIDs, int statusParam);



        TfOLECallHistoryItem[] GetAnruferHistory(int typeValue, int numCallHistoryItems, int timespanCallHistoryItems);



        TfOLEVoiceMessageItem[] GetVoicemessages(int queueIDParam);



        void DeleteVoiceMessage(int id);

        /// <summary>
        /// Hidden from member lists in .NET editors, but it is still part of the vtable and
        /// callable like any other member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void GetVoiceMessageData(int id, out byte[] vmdata, out int size);


        void DeleteAnruferHistory(int id);


        void SetVoicemessageRead(int id);


        bool IsCallerRedirectEnabled();


        bool IsVoicemailAvailable();


        void SendSMS(string telNumber, string textValue);

        TfOLEPhoneBookItem[] ListPhoneBookPrivate();

        TfOLEPhoneBookItem UpdatePhoneBookPrivate(TfOLEPhoneBookItem item);

        void DeletePhoneBookPrivate(int id);

        TfOLEPhoneBookItem[] ReverseSearchPhoneBookGlobal(string telNumber);

        TfOLEPhoneBookItem[] SearchPhoneBookGlobal(TfOLEPhoneBookSR[] searchRequest);


        TfOLEPhoneBookItem[] ListPhoneBookGlobal(int startIndex, int chunkSize);

        TfOLESettings GetSettings();



        TfOLESettings SaveSettings(TfOLESettings oleSettings);

        TfOLECallInfo[] GetCallInfo(string telNumber);


        TfOLEVersion GetVersion();



        TfOLEVersionInfo GetVersionInfo();



        TfOLEAuthInfo GetAuthInfo();



        TfOLEChatroom[] GetChatrooms(string[] roomIDs);


        void SaveChatrooms(TfOLEChatroom[] rooms);


        void DeleteChatrooms(string[] roomIds);


        void SetProxyInfo(TfOLEProxyInfo proxyInfo);

    }
}
