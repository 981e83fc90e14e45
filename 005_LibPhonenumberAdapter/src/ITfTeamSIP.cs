using System;
using System.Runtime.InteropServices;

namespace LibPhonenumberAdapter
{
    /// <summary>
    /// Callers bind through the vtable of this IUnknown-only interface, so member order and
    /// signatures form the binary contract. Keep the Guid unchanged for the same reason.
    /// </summary>
    [Guid("6A1C3E0B-5F54-4C8A-9E2B-0D7C1B6F4A35")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface ITfTeamSIP
    {
        string FormatNumber(string numberInput, string defaultCountryCode, out string laendercode, out string vorwahl, out string nummer);

        string GetRegionCode(int countryCode);
    }
}
