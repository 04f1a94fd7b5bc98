// Stands in for the Unity engine's RenderTexture: it holds its settings and draws nothing.
namespace UnityEngine
{
    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int antiAliasing { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        public bool Create() { return true; }
        public void Release() { }
    }
}
