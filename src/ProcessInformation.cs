using System;
using System.Runtime.InteropServices;

namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// The Win32 PROCESS_INFORMATION filled in by CreateProcess.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ProcessInformation
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }
}
