// Stands in for the Unity engine's WWWForm: it stores its fields; nothing sends them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        Dictionary<string, object> fields = new Dictionary<string, object>();

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { fields[fieldName] = contents; }
    }
}
