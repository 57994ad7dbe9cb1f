/*
 * Content kinds a data file can be tagged with; Undefined is the zero default.
 */
namespace DataManagement
{
    public enum MimeType
    {
        Undefined,
        UnityBundle,
        ImagePNG,
        PlainText,
        TextCSV,
        AudioWAV,
        AudioMP3
    }
}
