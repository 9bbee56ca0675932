using System.Runtime.InteropServices;

namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// The captured image as the engine leaves it in the mapping "Local\BioPlugin-ActXImageData".
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ActXImageData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 421792)]
        public byte[] fpImageData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 308278)]
        public byte[] pvImageData;
        public int iHeight;
        public int iWidth;
        public int ImageSize;
        public int iPadding;
        public int engineType;
    }
}
