// Stand-in for the Unity engine: WWW and WWWForm; file:// addresses are read, any other fails as offline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                error = "Cannot connect to destination host";
                return;
            }
            string path = new Uri(url).LocalPath;
            if (File.Exists(path))
            {
                _bytes = File.ReadAllBytes(path);
            }
            else
            {
                error = "Couldn't open file " + path;
            }
        }

        /// <summary>
        /// This stub ignores the form and reads the address as if there were no form, while Unity
        /// sends the form as a POST.
        /// </summary>
        public WWW(string url, WWWForm form) : this(url)
        {
        }

        public string url { get; }

        public string error { get; }

        public bool isDone => true;

        public float progress => 1f;

        public byte[] bytes => _bytes;

        public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');

        public Texture2D texture
        {
            get
            {
                if (error != null)
                {
                    return null;
                }
                // This stub makes an empty texture named after the file and ignores the bytes,
                // while Unity decodes them into the texture.
                var texture = (Texture2D)EngineLoop.Construct(typeof(Texture2D));
                texture.name = url.Substring(url.LastIndexOf('/') + 1);
                return texture;
            }
        }

        public override bool keepWaiting => !isDone;

        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value)
        {
            _fields[fieldName] = value;
        }
    }
}
