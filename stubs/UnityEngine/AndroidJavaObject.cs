// Stands in for the Unity engine's AndroidJavaObject. There is no Java here: only java.util.Locale
// answers, from this machine's current culture; every other call returns the default value.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object result = null;
            if (className == "java/util/Locale")
            {
                // The invariant culture stands for Java's root locale, which has no language or country.
                CultureInfo c = CultureInfo.CurrentCulture;
                if (methodName == "getLanguage")
                    result = c.Name.Length == 0 ? "" : c.TwoLetterISOLanguageName;
                else if (methodName == "getCountry")
                    result = c.Name.Length == 0 || c.IsNeutralCulture ? "" : new RegionInfo(c.Name).TwoLetterISORegionName;
            }
            return result is ReturnType ? (ReturnType)result : default(ReturnType);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object result = null;
            if (className == "java/util/Locale" && methodName == "getDefault")
                result = new AndroidJavaObject(className);
            return result is ReturnType ? (ReturnType)result : default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }

        public void Dispose() { }
    }
}
