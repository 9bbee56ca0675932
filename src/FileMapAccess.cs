using SOLNOTO.BioPlugIn;

namespace SOLNOTO.Utils
{
    /// <summary>
    /// Access rights for a named file mapping.
    /// </summary>
    public enum FileMapAccess : uint
    {
        FILE_MAP_ALL_ACCESS = AppConstants.FILE_MAP_ALL_ACCESS
    }
}
