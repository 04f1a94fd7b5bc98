using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Top of a UI tree, laid out as one grid cell over the screen. Each frame it measures, arranges
/// and renders the tree, and the elements that invalidated themselves since wait in UIManager's
/// queues for it. A modal root, while shown, keeps the controls of all other roots from taking
/// input.
/// </summary>
public class UIRoot : UIGrid
{
    [SerializeField]
    protected int minimumSize;

    private static List<UIRoot> shownRoots = new List<UIRoot>();

    /// <summary>
    /// The camera that draws this root.
    /// </summary>
    public Camera CameraUI { get; set; }

    public bool Modal { get; set; }

    /// <summary>
    /// When set, the root is laid out at once when it is enabled rather than on its next Update.
    /// </summary>
    public bool UpdateOnEnable { get; set; }

    /// <summary>
    /// The shorter side of the layout space never drops below this.
    /// </summary>
    public int MinimumSize
    {
        get
        {
            return this.minimumSize;
        }

        set
        {
            this.minimumSize = value;
        }
    }

    /// <summary>
    /// True while the root is inactive. Its elements then leave the queues alone, since the queues
    /// belong to the root.
    /// </summary>
    public bool Deactivated
    {
        get
        {
            return !this.gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// True while a modal root is shown and this one is not modal.
    /// </summary>
    public bool InputBlocked
    {
        get
        {
            return !this.Modal && shownRoots.Exists(x => x.Modal);
        }
    }

    /// <summary>
    /// Scales a size up so its shorter side reaches MinimumSize; a size already that big is
    /// returned as it is. With MinimumSize 480, 400x300 becomes 640x480.
    /// </summary>
    public Size LimitSize(float width, float height)
    {
        float m = Mathf.Min(width, height);
        float s = (m > 0.0f && m < this.minimumSize) ? this.minimumSize / m : 1.0f;

        return new Size(width * s, height * s);
    }

    /// <summary>
    /// Lays out against the screen, limited by MinimumSize. The root's own pass reaches every
    /// element whose parents are dirty too; the queues then hold the rest, each measured against
    /// its last constraint or arranged in its last rect, and a change there dirties its parent in
    /// turn. Rendering walks the tree from here.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        Size s = this.LimitSize(Screen.width, Screen.height);

        this.Measure(s);

        List<UIElement> queue = UIManager.Instance.MeasureQueue(this);
        while (queue.Count > 0)
        {
            UIElement e = queue[0];
            queue.RemoveAt(0);
            e.InMeasureQueue = false;

            if (e)
                e.Measure(e.PreviousConstraint);
        }

        this.Arrange(new Rect(0.0f, 0.0f, s.width, s.height));

        queue = UIManager.Instance.ArrangeQueue(this);
        while (queue.Count > 0)
        {
            UIElement e = queue[0];
            queue.RemoveAt(0);
            e.InArrangeQueue = false;

            if (e)
                e.Arrange(e.PreviousArrangeRect);
        }

        this.Render();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        shownRoots.Add(this);

        if (this.UpdateOnEnable)
            this.Update();
    }

    protected override void OnDisable()
    {
        shownRoots.Remove(this);
        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        if (UIManager.ValidInstance())
        {
            UIManager.Instance.DestroyMeasureQueue(this);
            UIManager.Instance.DestroyArrangeQueue(this);
        }

        base.OnDestroy();
    }
}
