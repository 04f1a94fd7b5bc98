// Stands in for the Unity engine's Material: it holds its shader and property values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
            shaderKeywords = source.shaderKeywords;
        }

        public Shader shader { get; private set; }
        public string[] shaderKeywords { get; set; } = new string[0];
        public Color color { set { SetColor("_Color", value); } }
        public Vector2 mainTextureScale { set { properties["_MainTex_Scale"] = value; } }

        public Texture mainTexture
        {
            get { object t; properties.TryGetValue("_MainTex", out t); return (Texture)t; }
            set { properties["_MainTex"] = value; }
        }

        public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }

        // No shader source exists, so a material has the properties that were set on it.
        public bool HasProperty(string propertyName) { return properties.ContainsKey(propertyName); }
    }
}
