/*
 * Lists DirectSound playback and capture devices through the ANSI enumeration functions of
 * dsound.dll. Each property access starts a fresh static list and hands EnumCallback to the native
 * function, which invokes it once per device; the callback decodes the GUID, description and
 * module name and appends to that shared list, which the property then returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace XMPPMessenger.Business.Audio
{
    public class DirectSound
    {
        public class DirectSoundDeviceInfo
        {
            public Guid Guid { get; set; }
            public string Description { get; set; }
            public string ModuleName { get; set; }
        }

        [DllImport("dsound.dll", EntryPoint = "DirectSoundEnumerateA", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern private void DirectSoundEnumerate(DSEnumCallback lpDSEnumCallback, IntPtr lpContext);

        [DllImport("dsound.dll", EntryPoint = "DirectSoundCaptureEnumerateA", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        static extern private void DirectSoundCaptureEnumerate(DSEnumCallback lpDSEnumCallback, IntPtr lpContext);

        /// <summary>
        /// Must match the native callback signature; strings arrive as raw pointers and are decoded
        /// as ANSI in EnumCallback.
        /// </summary>
        delegate bool DSEnumCallback(IntPtr lpGuid, IntPtr lpcstrDescription, IntPtr lpcstrModule, IntPtr lpContext);

        /// <summary>
        /// Shared by the property getters and EnumCallback; each getter replaces it before
        /// enumerating, so a list returned earlier is not appended to again.
        /// </summary>
        static private List<DirectSoundDeviceInfo> devices;

        private static bool EnumCallback(IntPtr lpGuid, IntPtr lpcstrDescription, IntPtr lpcstrModule, IntPtr lpContext)
        {
            DirectSoundDeviceInfo device = new DirectSoundDeviceInfo();
            // A null GUID pointer is stored as Guid.Empty rather than copied from.
            if (lpGuid == IntPtr.Zero)
            {
                device.Guid = Guid.Empty;
            }
            else
            {
                byte[] guidBytes = new byte[16];
                Marshal.Copy(lpGuid, guidBytes, 0, 16);
                device.Guid = new Guid(guidBytes);
            }
            device.Description = Marshal.PtrToStringAnsi(lpcstrDescription);
            device.ModuleName = Marshal.PtrToStringAnsi(lpcstrModule);

            devices.Add(device);

            // Returning true tells the native enumeration to continue with the next device.
            return true;
        }

        public static IEnumerable<DirectSoundDeviceInfo> PlaybackDevices
        {
            get
            {
                devices = new List<DirectSoundDeviceInfo>();
                DirectSoundEnumerate(EnumCallback, IntPtr.Zero);
                return devices;
            }
        }

        public static IEnumerable<DirectSoundDeviceInfo> CaptureDevices
        {
            get
            {
                devices = new List<DirectSoundDeviceInfo>();
                DirectSoundCaptureEnumerate(EnumCallback, IntPtr.Zero);
                return devices;
            }
        }
    }
}
