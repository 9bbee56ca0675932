/*
 * Holds Win32 numeric constants (window messages, extended window styles, section and file-mapping
 * access rights, page protection and status codes) alongside string names for a message, a mapping
 * and a registry location, all as internal compile-time constants shared across the assembly.
 */
namespace SOLNOTO.BioPlugIn
{
    internal class AppConstants
    {
        internal const int HWND_BROADCAST = 65535;
        internal const int WM_APP = 32768;

        internal const long ERROR_ALREADY_EXISTS = 183;

        internal const uint STANDARD_RIGHTS_REQUIRED = 983040u;
        internal const uint SECTION_QUERY = 1u;
        internal const uint SECTION_MAP_WRITE = 2u;
        internal const uint SECTION_MAP_READ = 4u;
        internal const int INVALID_HANDLE_VALUE = -1;
        internal const int FILE_MAP_READ = 4;
        internal const uint SECTION_MAP_EXECUTE = 8u;
        internal const uint SECTION_EXTEND_SIZE = 16u;
        /// <summary>
        /// Equals STANDARD_RIGHTS_REQUIRED (983040) plus the five SECTION_ bits 1+2+4+8+16 = 31,
        /// giving 983071; FILE_MAP_ALL_ACCESS below has the same value.
        /// </summary>
        internal const uint SECTION_ALL_ACCESS = 983071u;
        internal const uint FILE_MAP_ALL_ACCESS = 983071u;
        internal const uint PAGE_READWRITE = 4u;
        internal const int WS_EX_TOOLWINDOW = 128;
        internal const int WS_EX_NOACTIVATE = 134217728;
        internal const int WS_EX_TOPMOST = 8;
        internal const int WM_NCHITTEST = 132;
        internal const int HTTRANSPARENT = -1;
        internal const int S_OK = 0;
        internal const int ERROR_SUCCESS = 0;

        internal const string ScannerStatusMessage = "WM_SCANNERSTATUS";
        internal const string EngineMappingName = "{532405FD-4DCB-499f-A4BA-3176781344C1}";
        internal const string LocalMachineSubkey = @"SOFTWARE\solnoto";
        internal const string ClientIniValueName = "ClientINI";
    }
}
