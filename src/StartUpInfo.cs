/*
 * Mirrors the Win32 STARTUPINFO field by field for CreateProcess, so the fields must keep this
 * order and the sequential layout. The strings marshal as pointers. DoProcess sets only cb,
 * dwFlags and wShowWindow and leaves the rest zero or null.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// The Win32 STARTUPINFO passed to CreateProcess.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StartUpInfo
    {
        public int cb;
        public string lpReserved;
        public string lpDesktop;
        public string lpTitle;
        public int dwX;
        public int dwY;
        public int dwXSize;
        public int dwYSize;
        public int dwXCountChars;
        public int dwYCountChars;
        public int dwFillAttribute;
        public int dwFlags;
        public short wShowWindow;
        public short cbReserved2;
        public IntPtr lpReserved2;
        public IntPtr hStdInput;
        public IntPtr hStdOutput;
        public IntPtr hStdError;
    }
}
