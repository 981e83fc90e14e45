/*
 * Declares P/Invoke entry points into oleaut32.dll for the COM Running Object Table. They look up
 * the active object for a class ID, register an object as active and return a cookie, and revoke a
 * registration by that cookie. Each call returns an HRESULT as uint, where zero means success.
 */
using System;
using System.Runtime.InteropServices;

namespace TeamSIPDatevAdapter
{
    public class ROT
    {
        [DllImport("oleaut32.dll", CharSet=CharSet.Unicode)]
        public static extern uint GetActiveObject (
            [In]         ref Guid ClsId, 
            [In]         ref uint reserved, 
            [Out,
             MarshalAs (UnmanagedType.IUnknown)]  out object pprot
        );

		[DllImport("Oleaut32.dll",  CharSet = CharSet.Unicode)]
		public static extern uint RegisterActiveObject(
                  [In, MarshalAs(UnmanagedType.IUnknown)] object pIUnknown,
                  [In] ref Guid refclsid,
                  uint flags,
                  out uint pdwRegister);
        
		
		[DllImport("Oleaut32.dll", CharSet = CharSet.Unicode)]
		public static extern uint RevokeActiveObject(uint pdwRegister,
			                             [MarshalAs(UnmanagedType.AsAny)] object reserved);
    }  
}
