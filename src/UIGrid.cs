using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid panel. No rows or columns are defined, so, as in WPF, it is one cell: every child is
/// measured against the whole space and arranged over all of it, and the grid wants the largest
/// child's size.
/// </summary>
public class UIGrid : UIElement
{
    protected List<UIElement> children = new List<UIElement>();

    /// <summary>
    /// Set when a child's row or column settings change.
    /// </summary>
    public bool CellsStructureDirty { get; set; }

    protected override Size MeasureOverride(Size constraintSize)
    {
        Size s = new Size();

        foreach (UIElement c in this.children)
        {
            if (!c)
                continue;

            c.Measure(constraintSize);
            s.width = Mathf.Max(s.width, c.DesiredSize.width);
            s.height = Mathf.Max(s.height, c.DesiredSize.height);
        }

        return s;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (UIElement c in this.children)
        {
            if (c)
                c.Arrange(new Rect(0.0f, 0.0f, finalSize.width, finalSize.height));
        }

        return finalSize;
    }

    protected override void RenderOverride()
    {
        foreach (UIElement c in this.children)
        {
            if (c)
                c.Render();
        }
    }

    /// <summary>
    /// Children are the nearest UIElements below this one; destroyed ones drop out here.
    /// </summary>
    public override void RefreshParentChildRelationships()
    {
        base.RefreshParentChildRelationships();

        this.children.Clear();
        UIUtility.FindChildren(this.transform, this.children);
    }

    protected override bool HasChild(UIElement element)
    {
        return this.children.Contains(element);
    }
}
