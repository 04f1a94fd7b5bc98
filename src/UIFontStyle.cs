using UnityEngine;

/// <summary>
/// A named text style that text blocks share; it holds the font to draw with.
/// </summary>
public class UIFontStyle : MonoBehaviour
{
    public UIFont font;
}
