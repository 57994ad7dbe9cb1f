/*
 * Maps content kinds to HTTP Content-Type strings and file extensions to content kinds. Unknown
 * inputs log an error and return an empty string or MimeType.Undefined instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DataManagement
{
    public static class MimeTypeResolver
    {
        private static Dictionary<MimeType, string> _mimeTypes = new Dictionary<MimeType, string>
        {
            { MimeType.UnityBundle, "application/x-gzip" },
            { MimeType.ImagePNG, "image/png" },
            { MimeType.PlainText, "text/plain" },
            { MimeType.TextCSV, "text/csv" },
            { MimeType.AudioWAV, "audio/wav" },
            { MimeType.AudioMP3, "audio/mpeg3" },
        };

        /// <summary>
        /// Keys include the leading dot and use the default case-sensitive comparison, so ".PNG" is
        /// not found; ".json" is deliberately stored as plain text.
        /// </summary>
        private static Dictionary<string, MimeType> _mimeTypesByExtention = new Dictionary<string, MimeType>
        {
            { ".bundle", MimeType.UnityBundle },
            { ".png", MimeType.ImagePNG },
            { ".txt", MimeType.PlainText },
            { ".json", MimeType.PlainText },
            { ".csv", MimeType.TextCSV },
            { ".wav", MimeType.AudioWAV },
            { ".mp3", MimeType.AudioMP3 }
        };

        public static string GetMimeTypeString(MimeType mimeType)
        {
            string result;
            // Unlisted MimeType values, such as Undefined, fall through to an empty string after
            // logging.
            if (_mimeTypes.TryGetValue(mimeType, out result))
                return result;

            Debug.LogError("Could not find MIME type string for " + mimeType);
            return string.Empty;
        }

        public static MimeType GetMimeTypeByExtention(string extention)
        {
            MimeType result;
            if(_mimeTypesByExtention.TryGetValue(extention, out result))
                return result;

            Debug.LogError("Could not find MIME type for extention " + extention);
            return MimeType.Undefined;
        }
    }
}
