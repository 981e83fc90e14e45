/*
 * Finds the user identity that owns a process. On Unix it reads the owner from the process's
 * status file under /proc. Elsewhere it opens the process's access token through advapi32 and
 * closes it once the identity is built.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TeamSIPUtilities
{
    public static class ProcessExtensions
    {
        private const uint TOKEN_QUERY = 0x0008;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// The identity of the user who owns the process. Where the system has no process tokens,
        /// the owner's user id (from /proc) stands as the token.
        /// </summary>
        public static WindowsIdentity WindowsIdentity(this Process process)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // The Uid line holds the real, effective, saved and filesystem ids, as in
                // "Uid:\t1000\t1000\t1000\t1000"; splitting on tabs and spaces gives the real id
                // 1000 at index 1.
                string uid = File.ReadAllLines("/proc/" + process.Id + "/status")
                    .First(l => l.StartsWith("Uid:")).Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
                return new WindowsIdentity(new IntPtr(int.Parse(uid)));
            }
            IntPtr token;
            if (!OpenProcessToken(process.Handle, TOKEN_QUERY, out token))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                return new WindowsIdentity(token);
            }
            finally
            {
                // WindowsIdentity keeps its own duplicate of the token, so the handle is closed
                // here even when construction throws.
                CloseHandle(token);
            }
        }
    }
}
