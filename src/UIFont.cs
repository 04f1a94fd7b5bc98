using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bitmap font: glyph metrics and a material for SD, and optionally for HD. Its data is set in
/// the inspector; Init picks the set for the definition.
/// </summary>
public class UIFont : MonoBehaviour
{
    public enum FontSpacing
    {
        Proportional,
    }

    /// <summary>
    /// One glyph, in texture pixels. kerningInfo maps the next character to the extra advance
    /// before it.
    /// </summary>
    [Serializable]
    public class CharInformation
    {
        public int id;
        public int posX;
        public int posY;
        public int w;
        public int h;
        public int offsetX;
        public int offsetY;
        public int advanceX;
        public Dictionary<int, int> kerningInfo = new Dictionary<int, int>();
    }

    [Serializable]
    public class FontInformation
    {
        public float lineHeight;
        public float scaleW;
        public float scaleH;
        public List<CharInformation> chars = new List<CharInformation>();

        private Dictionary<int, CharInformation> lookup;

        private static CharInformation missing = new CharInformation();

        /// <summary>
        /// A character the font lacks gets an empty glyph that takes no space.
        /// </summary>
        public CharInformation CharacterInfo(char character)
        {
            if (this.lookup == null)
            {
                this.lookup = new Dictionary<int, CharInformation>();

                foreach (CharInformation c in this.chars)
                    this.lookup[c.id] = c;
            }

            CharInformation info;
            return this.lookup.TryGetValue(character, out info) ? info : missing;
        }
    }

    public FontInformation fontInformation = new FontInformation();
    public FontInformation fontInformationHD;
    public Material material;
    public Material materialHD;

    private FontInformation fontInfo;
    private Material fontMaterial;

    public Material FontMaterial
    {
        get
        {
            return this.fontMaterial;
        }
    }

    public FontInformation FontInfo
    {
        get
        {
            return this.fontInfo;
        }
    }

    /// <summary>
    /// HD uses the HD set when both its parts are there, otherwise the SD one.
    /// </summary>
    public void Init(UIDefinition definition)
    {
        bool hd = definition == UIDefinition.HD && this.fontInformationHD != null && this.materialHD;

        this.fontInfo = hd ? this.fontInformationHD : this.fontInformation;
        this.fontMaterial = hd ? this.materialHD : this.material;
    }

    /// <summary>
    /// The advance of character after previous, kerning included.
    /// </summary>
    public float CharacterWidth(char character, char previous, FontSpacing spacing)
    {
        int kerning = 0;

        if (previous != '\0')
            this.fontInfo.CharacterInfo(previous).kerningInfo.TryGetValue(character, out kerning);

        return this.fontInfo.CharacterInfo(character).advanceX + kerning;
    }

    /// <summary>
    /// Makes text safe to lay out: null becomes empty, and carriage returns are dropped so that
    /// only '\n' breaks a line.
    /// </summary>
    public static void ValidateString(ref string text)
    {
        text = (text == null) ? string.Empty : text.Replace("\r", string.Empty);
    }
}
