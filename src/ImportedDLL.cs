/*
 * Declares the user32 and kernel32 calls that DoProcess uses to probe the engine's mapping, launch
 * the engine and broadcast a request whose strings travel as global atoms.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// Win32 calls that send requests to the biometric engine and start it.
    /// </summary>
    internal class ImportedDLL
    {
        /// <summary>
        /// DoProcess passes this as the access to OpenFileMapping when it tests whether the engine
        /// is running.
        /// </summary>
        internal const int FILE_MAP_READ = AppConstants.FILE_MAP_READ;

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool SendNotifyMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr OpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// A broadcast message carries only two pointer-sized values, so DoProcess turns each
        /// string into an atom. GlobalGetAtomName reads an atom back into a buffer of nSize
        /// characters.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr GlobalAddAtom(string lpString);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint GlobalGetAtomName(IntPtr nAtom, StringBuilder lpBuffer, int nSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CreateProcess(string lpApplicationName, string lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags,
            IntPtr lpEnvironment, string lpCurrentDirectory, ref StartUpInfo lpStartupInfo,
            out ProcessInformation lpProcessInformation);
    }
}
