using System;
using UnityEngine;

/// <summary>
/// Decorator that takes pointer input: the first touch, or the mouse when there is no touch. A
/// press inside the control's render rect clicks it, moving while pressed drags it, and letting go
/// releases it wherever the pointer is. Nothing is taken while UIManager.ProcessControlEvents is
/// off, while the control is not visible, or while a modal root other than its own is shown. With
/// ClipContents on, its content is clipped to its rect less its ClipBorder.
/// </summary>
public class UIControl : UIDecorator
{
    [SerializeField]
    protected bool clipContents;

    public event Action<UIControl> onClickEvent;
    public event Action<UIControl> onReleaseEvent;

    private bool pointerWasDown;
    private bool pressed;

    public override bool ClipContents
    {
        get
        {
            return this.clipContents;
        }

        set
        {
            this.clipContents = value;
        }
    }

    protected override void Update()
    {
        base.Update();

        bool down;
        Vector2 position;

        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
            position = touch.position;
        }
        else
        {
            down = Input.GetMouseButton(0);
            position = Input.mousePosition;
        }

        // Only a new press can click, not a pointer already down when it moves onto the control.
        bool pressedNow = down && !this.pointerWasDown;
        this.pointerWasDown = down;

        if (!UIManager.ProcessControlEvents || !this.GetIsVisibleInHierarchy() || (this.root && this.root.InputBlocked))
            return;

        // Screen y runs up; layout runs down from the top of the root, which may be larger than
        // the screen when LimitSize raised it.
        UIElement.Size rootSize = this.root ? this.root.LimitSize(Screen.width, Screen.height) : new UIElement.Size(Screen.width, Screen.height);
        position.x *= rootSize.width / Screen.width;
        position.y = (Screen.height - position.y) * rootSize.height / Screen.height;

        if (pressedNow && UIUtility.CalculateRenderRect(this).Contains(position))
        {
            this.pressed = true;
            this.OnClick(position);
        }
        else if (down && this.pressed)
        {
            this.OnDrag(position);
        }
        else if (!down && this.pressed)
        {
            this.pressed = false;
            this.OnRelease(position);
        }
    }

    protected virtual void OnClick(Vector2 clickPosition)
    {
        if (this.onClickEvent != null)
            this.onClickEvent(this);
    }

    protected virtual void OnDrag(Vector2 dragPosition)
    {
    }

    protected virtual void OnRelease(Vector2 releasePosition)
    {
        if (this.onReleaseEvent != null)
            this.onReleaseEvent(this);
    }

    protected override void RenderOverride()
    {
        bool clip = this.clipContents;

        if (clip)
        {
            Rect r = UIUtility.CalculateRenderRect(this);
            RectOffset b = this.ClipBorder;
            Vector2[] c = this.ClipRect;

            c[0] = new Vector2(r.xMin + b.left, r.yMin + b.top);
            c[1] = new Vector2(r.xMax - b.right, r.yMin + b.top);
            c[2] = new Vector2(r.xMax - b.right, r.yMax - b.bottom);
            c[3] = new Vector2(r.xMin + b.left, r.yMax - b.bottom);
            UIManager.Instance.ClippingStack.Push(c);
        }

        base.RenderOverride();

        if (clip)
            UIManager.Instance.ClippingStack.Pop();
    }
}
