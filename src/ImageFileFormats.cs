namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// The FileFormatNo values that SaveAsImage takes.
    /// </summary>
    public enum ImageFileFormats
    {
        ImageFileFormatJPG,
        ImageFileFormatPng,
        ImageFileFormatGif,
        ImageFileFormatTiff,
        ImageFileFormatBmp
    }
}
