/*
 * Declares a COM notification interface whose four methods each receive call data as a late-bound
 * IDispatch object.
 */
using System;
using System.Runtime.InteropServices;

namespace Datev.Cti.Buddylib
{
    [ComImport]
    [GuidAttribute("2C706C43-A0E8-4B18-98C2-BF1629AAD7C4")]
    [TypeIdentifier]
    public interface IDatevCtiNotification
    {
        /// <summary>
        /// Late-bound callers pick each event by its DispId number, not by its name, so these
        /// numbers must not change.
        /// </summary>
        [DispId(1)]
        void NewCall([In, MarshalAs(UnmanagedType.IDispatch)] Object pCallData);
        [DispId(2)]
        void NewJournal([In, MarshalAs(UnmanagedType.IDispatch)] Object pCallData);
        [DispId(3)]
        void CallStateChanged([In, MarshalAs(UnmanagedType.IDispatch)] Object pCallData);
        [DispId(4)]
        void CallAdressatChanged([In, MarshalAs(UnmanagedType.IDispatch)] Object pCallData);
    }
}
