/*
 * Declares P/Invoke entry points into oleaut32 for fetching, registering and revoking a COM active
 * object by class ID. Each returns the raw HRESULT as a uint, so callers must check it themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace FenviVex
{
    public class ROT
    {
        /// <summary>
        /// Looks up the running instance registered for ClsId and returns its IUnknown through
        /// pprot.
        /// </summary>
        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern uint GetActiveObject(ref Guid ClsId, ref uint reserved, [MarshalAs(UnmanagedType.IUnknown)]out object pprot);

        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern uint RegisterActiveObject([MarshalAs(UnmanagedType.IUnknown)] object pIUnknown, ref Guid refclsid, uint flags, out uint pdwRegister);

        [DllImport("Oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern uint RevokeActiveObject(uint pdwRegister, [MarshalAs(UnmanagedType.AsAny)] object reserved);
    }
}
