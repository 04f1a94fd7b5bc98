using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel that lines its children up one after another, as WPF's StackPanel does: down the panel
/// when Vertical, across it when Horizontal. Each child gets its desired length along the stack
/// and the panel's full breadth across it.
/// </summary>
public class UIStackPanel : UIElement
{
    public enum OrientationType
    {
        Vertical,
        Horizontal,
    }

    [SerializeField]
    protected OrientationType orientation = OrientationType.Vertical;

    private List<UIElement> children = new List<UIElement>();

    public OrientationType Orientation
    {
        get
        {
            return this.orientation;
        }
    }

    public List<UIElement> Children
    {
        get
        {
            return this.children;
        }
    }

    /// <summary>
    /// The stack is unbounded along its direction, so each child measures at its natural length.
    /// </summary>
    protected override Size MeasureOverride(Size constraintSize)
    {
        bool vertical = this.orientation == OrientationType.Vertical;
        Size available = vertical ? new Size(constraintSize.width, float.PositiveInfinity) : new Size(float.PositiveInfinity, constraintSize.height);
        Size s = new Size();

        foreach (UIElement c in this.children)
        {
            if (!c)
                continue;

            c.Measure(available);

            if (vertical)
            {
                s.width = Mathf.Max(s.width, c.DesiredSize.width);
                s.height += c.DesiredSize.height;
            }
            else
            {
                s.width += c.DesiredSize.width;
                s.height = Mathf.Max(s.height, c.DesiredSize.height);
            }
        }

        return s;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        float p = 0.0f;

        foreach (UIElement c in this.children)
        {
            if (!c)
                continue;

            if (this.orientation == OrientationType.Vertical)
            {
                c.Arrange(new Rect(0.0f, p, finalSize.width, c.DesiredSize.height));
                p += c.DesiredSize.height;
            }
            else
            {
                c.Arrange(new Rect(p, 0.0f, c.DesiredSize.width, finalSize.height));
                p += c.DesiredSize.width;
            }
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
    /// The child is moved under this panel first, since the base only links children already
    /// there.
    /// </summary>
    public override void AddChild(UIElement childToAdd)
    {
        if (childToAdd)
            childToAdd.transform.parent = this.transform;

        base.AddChild(childToAdd);
    }

    /// <summary>
    /// Children are the nearest UIElements below this one, in transform order; removed and
    /// destroyed ones drop out here.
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
