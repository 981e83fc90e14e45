using System.Runtime.InteropServices;

namespace TeamSIPDatevAdapter
{
    /// <summary>
    /// COM contract for the phone client. The GUID and the order of members define the vtable, so
    /// members must not be reordered or removed.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("3F0C7B52-8E61-4D2A-9C47-6B1E2D9A5F13")]
    public interface ITfTeamSIP
    {
        void LookupAdressat(string nummer, out TfOLEAdressat[] adressaten);
        void DatevKlick(TfOLECallData callData);
        void UpdateCallState(string callID, int state);
        void UpdateAdressat(TfOLECallData callData);
        void SetCallHistory(TfOLECallHistoryItem[] callHistoryList);
        void UpdateCallHistory(TfOLECallData callData);
    }
}
