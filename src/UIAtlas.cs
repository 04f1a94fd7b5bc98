using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A texture atlas: the named sprites on one texture, with an SD material and an optional HD one.
/// Its data is set in the inspector.
/// </summary>
public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class SpriteInfo
    {
        public string name;
        public SpriteUVs uvs;
        // The nine-slice border as fractions of the sprite's size: x left, y top, z right, w
        // bottom. Fractions hold for SD and HD textures alike.
        public Vector4 border;
    }

    /// <summary>
    /// The sprite's place on the texture in UVs, with v running down from the top.
    /// </summary>
    [Serializable]
    public class SpriteUVs
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public float width;
        public float height;
    }

    public Material material;
    public Material materialHD;
    public List<SpriteInfo> sprites;

    /// <summary>
    /// Returns null when no sprite has that name.
    /// </summary>
    public SpriteInfo GetNamedSpriteInfo(string spriteName)
    {
        return this.sprites.Find(x => x.name == spriteName);
    }

    public SpriteUVs GetNamedSpriteUVs(string spriteName)
    {
        SpriteInfo info = this.GetNamedSpriteInfo(spriteName);
        return (info != null) ? info.uvs : null;
    }

    /// <summary>
    /// With allowHD, the HD material is used when UIManager works in HD and one is set.
    /// </summary>
    public Material GetActiveMaterial(bool allowHD)
    {
        if (allowHD && this.materialHD && UIManager.Instance.Definition == UIDefinition.HD)
            return this.materialHD;

        return this.material;
    }

    public RectOffset GetBorderSizeInPixels(SpriteInfo info, SpriteUVs uvs)
    {
        UIElement.Size s = this.GetSizeInPixels(uvs);
        return new RectOffset((int)(info.border.x * s.width), (int)(info.border.z * s.width), (int)(info.border.y * s.height), (int)(info.border.w * s.height));
    }

    /// <summary>
    /// Zero when the active material has no texture.
    /// </summary>
    public UIElement.Size GetSizeInPixels(SpriteUVs uvs)
    {
        Material m = this.GetActiveMaterial(true);
        Texture t = m ? m.mainTexture : null;

        if (!t)
            return new UIElement.Size();

        return new UIElement.Size(uvs.width * t.width, uvs.height * t.height);
    }
}
