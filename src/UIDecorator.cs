/*
 * Measure asks the child for what is left of the constraint once border and padding are taken off,
 * then adds both offsets back to its desired size. Arrange then places the child inside those
 * offsets on every side. The child is set by RefreshParentChildRelationships, so that must run
 * before layout has one to place.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Element with one child, laid out inside its border and padding, as WPF's Border does. Both
/// offsets are authored for SD and scaled for the definition.
/// </summary>
public class UIDecorator : UIElement
{
    [SerializeField]
    protected RectOffset border = new RectOffset();

    [SerializeField]
    protected RectOffset padding = new RectOffset();

    protected UIElement child;

    protected override Size MeasureOverride(Size constraintSize)
    {
        Size b = UIUtility.AdjustForDefinition(this.RectOffsetToSize(this.border));
        Size p = UIUtility.AdjustForDefinition(this.RectOffsetToSize(this.padding));
        // With no child, the decorator still wants the size of its border and padding.
        Size s = new Size(b.width + p.width, b.height + p.height);

        if (this.child)
        {
            // The clamp keeps a tight constraint from going negative: a width of 10 with 12 of
            // offsets gives the child 0.
            this.child.Measure(new Size(Mathf.Max(0.0f, constraintSize.width - s.width), Mathf.Max(0.0f, constraintSize.height - s.height)));
            s.width += this.child.DesiredSize.width;
            s.height += this.child.DesiredSize.height;
        }

        return s;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (this.child)
        {
            RectOffset b = UIUtility.AdjustForDefinition(this.border);
            RectOffset p = UIUtility.AdjustForDefinition(this.padding);
            float l = b.left + p.left;
            float t = b.top + p.top;

            // With finalSize width 100 and border 2 plus padding 3 on each side, the child gets x
            // 5 and width 90.
            this.child.Arrange(new Rect(l, t, Mathf.Max(0.0f, finalSize.width - l - b.right - p.right), Mathf.Max(0.0f, finalSize.height - t - b.bottom - p.bottom)));
        }

        return finalSize;
    }

    protected override void RenderOverride()
    {
        if (this.child)
            this.child.Render();
    }

    /// <summary>
    /// The child is the first UIElement below this one.
    /// </summary>
    public override void RefreshParentChildRelationships()
    {
        base.RefreshParentChildRelationships();

        List<UIElement> children = new List<UIElement>();
        UIUtility.FindChildren(this.transform, children);
        // Only the first is kept; any further UIElements found here are not laid out or rendered
        // through this decorator.
        this.child = (children.Count > 0) ? children[0] : null;
    }

    protected override bool HasChild(UIElement element)
    {
        return element == this.child;
    }
}
