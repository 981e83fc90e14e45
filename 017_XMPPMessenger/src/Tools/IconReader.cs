/*
 * Gets Windows icons for files. GetFileIcon asks the shell's SHGetFileInfo for a native icon
 * handle, copies it into a managed Icon and destroys the native handle. ExtensionIconHelper
 * follows the registry from an extension to its file type and on to the DefaultIcon entry, then
 * extracts the icon associated with the file named there. Both methods return null instead of
 * throwing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// The shell's icon of a file.
    /// </summary>
    public static class IconReader
    {
        public enum IconSize
        {
            Large,
            Small
        }

        /// <summary>
        /// Layout must match the native SHFILEINFO, including the 260- and 80-character fixed
        /// buffers. CharSet Auto matches the import so the string fields are marshalled with the
        /// same width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// SHGFI_ICON asks for hIcon to be filled; the other two flags choose the small size and
        /// add the shortcut overlay.
        /// </summary>
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_LINKOVERLAY = 0x8000;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Null when the shell has no icon for it.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            var info = new SHFILEINFO();
            // Example: Small with overlay gives 0x100 | 0x1 | 0x8000 = 0x8101; Large without
            // overlay gives just 0x100.
            uint flags = SHGFI_ICON | (size == IconSize.Small ? SHGFI_SMALLICON : 0) | (linkOverlay ? SHGFI_LINKOVERLAY : 0);
            try
            {
                // The return value is ignored; success is judged only by whether hIcon was filled.
                SHGetFileInfo(name, 0, ref info, (uint)Marshal.SizeOf(info), flags);
                if (info.hIcon == IntPtr.Zero)
                    return null;
                // The clone is kept so the returned Icon does not depend on the native handle
                // destroyed on the next line.
                var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
                DestroyIcon(info.hIcon);
                return icon;
            }
            catch (Exception)
            {
                // Any failure from the interop or icon calls becomes null.
                return null;
            }
        }
    }

    /// <summary>
    /// The icon registered for a file extension (HKCR\.ext -> type -> DefaultIcon).
    /// </summary>
    public static class ExtensionIconHelper
    {
        /// <summary>
        /// Null when nothing is registered or the icon file can't be read.
        /// </summary>
        public static Icon GetIcon(string extension)
        {
            try
            {
                // The key name is the extension as given, so it needs the leading dot (".txt"). A
                // missing key yields null, which the null-conditional handles.
                using (var extKey = Registry.ClassesRoot.OpenSubKey(extension))
                {
                    // The key's default value (name null) holds the file type name.
                    string type = extKey?.GetValue(null) as string;
                    if (string.IsNullOrEmpty(type))
                        return null;
                    using (var iconKey = Registry.ClassesRoot.OpenSubKey(type + @"\DefaultIcon"))
                    {
                        string location = iconKey?.GetValue(null) as string;
                        if (string.IsNullOrEmpty(location))
                            return null;
                        // "path,index": the file's own icon is taken.
                        string path = Environment.ExpandEnvironmentVariables(location.Split(',')[0].Trim('"'));
                        // Only the path part before the comma is used, with quotes stripped and
                        // variables expanded. Example: "\"%SystemRoot%\\a.dll\",3" becomes the
                        // expanded a.dll path, and index 3 is dropped. A missing file throws, and
                        // the catch turns that into null.
                        return Icon.ExtractAssociatedIcon(path);
                    }
                }
            }
            catch (Exception)
            {
                // Registry access failures and unreadable icon files end here as null.
                return null;
            }
        }
    }
}
