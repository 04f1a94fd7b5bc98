using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers shared by the UI elements. Sizes are authored for SD and scaled by UIManager's
/// DefinitionScalar.
/// </summary>
public static class UIUtility
{
    public static UIElement.Size AdjustForDefinition(UIElement.Size size)
    {
        float s = UIManager.Instance.DefinitionScalar;
        return new UIElement.Size(size.width * s, size.height * s);
    }

    public static void AdjustForDefinition(UIElement.Size size, ref UIElement.Size result)
    {
        float s = UIManager.Instance.DefinitionScalar;
        result.width = size.width * s;
        result.height = size.height * s;
    }

    /// <summary>
    /// Returns a new RectOffset, so the one passed in keeps its SD values.
    /// </summary>
    public static RectOffset AdjustForDefinition(RectOffset offset)
    {
        return new RectOffset(AdjustForDefinition(offset.left), AdjustForDefinition(offset.right), AdjustForDefinition(offset.top), AdjustForDefinition(offset.bottom));
    }

    public static int AdjustForDefinition(int value)
    {
        return (int)(value * UIManager.Instance.DefinitionScalar);
    }

    public static float AdjustForDefinition(float value)
    {
        return value * UIManager.Instance.DefinitionScalar;
    }

    /// <summary>
    /// The element's rect in its root's layout space (y down), found the way Render places it: the
    /// arranged offsets and render offsets of the element and all its parents added up. Scale and
    /// rotation are not applied.
    /// </summary>
    public static Rect CalculateRenderRect(UIElement element)
    {
        Vector2 p = Vector2.zero;

        for (UIElement e = element; e; e = e.Parent)
        {
            p += e.RenderOffset;
            p.x += AdjustForDefinition(e.Offset.x);
            p.y += AdjustForDefinition(e.Offset.y);
        }

        return new Rect(p.x, p.y, element.RenderSize.width, element.RenderSize.height);
    }

    /// <summary>
    /// Adds the nearest UIElements below t; a transform without one is looked through.
    /// </summary>
    public static void FindChildren(Transform t, List<UIElement> children)
    {
        for (int i = 0, ic = t.childCount; i < ic; i++)
        {
            Transform c = t.GetChild(i);
            UIElement e = c.GetComponent<UIElement>();

            if (e)
                children.Add(e);
            else
                FindChildren(c, children);
        }
    }
}
