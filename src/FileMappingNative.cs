/*
 * Declares the kernel32 calls that open the engine's named image mapping, map a view of it, and
 * release the view and the handle. The access argument is typed FileMapAccess, so only its listed
 * right can be passed by name.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLNOTO.Utils
{
    /// <summary>
    /// Win32 calls that read the engine's image mapping.
    /// </summary>
    internal class FileMappingNative
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr OpenFileMapping(FileMapAccess dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess,
            uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        /// <summary>
        /// CapturedImage_IsShownAndSaved checks that no view or handle of ActXImageData is left
        /// once the image is read.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll")]
        internal static extern uint GetLastError();
    }
}
