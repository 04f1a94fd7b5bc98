// Stands in for the Unity engine's TextAsset: the contents of a file.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }

        public byte[] bytes { get; private set; }

        // Read as UTF-8, a byte order mark skipped.
        public string text
        {
            get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); }
        }
    }
}
