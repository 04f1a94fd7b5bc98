// Stands in for the Unity engine's Shader: a name and nothing to compile.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }

        public static void WarmupAllShaders() { }
    }
}
