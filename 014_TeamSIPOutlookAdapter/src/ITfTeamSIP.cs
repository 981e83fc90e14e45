using System.Runtime.InteropServices;

namespace TeamSIPOutlookAdapter
{
    /// <summary>
    /// COM contract the softphone calls TfTeamSIP by. The GUID and the order of members define the
    /// vtable, so members must not be reordered or removed.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("9E9B32E1-352B-49FC-8EB5-D3DF50416986")]
    public interface ITfTeamSIP
    {
        void OpenCalendarPresenceSettings();
        void ActivateCalendarPresence(bool activate);
        void Reset();
    }
}
