/*
 * A single-child scroll container: it measures its child with unbounded space on each axis that is
 * not Disabled, decides per axis whether a scroll bar shows, offsets the child by ScrollPosition
 * during arrange, and draws the visible bars as nine-slice atlas sprites merged into one dynamic
 * mesh. Property setters raise change notifications, and the static subscribers turn those into
 * layout invalidation or a re-read of bar thickness. Every Update, and on each click,
 * ScrollUpdate_Update refreshes the view extents recorded by the last arrange. It then turns a
 * held mouse into drag movement of targetPos and clamps targetPos with rubber-band slack. Finally
 * it eases currentPos toward targetPos and writes the result to ScrollPosition, which triggers a
 * re-arrange. Optional snapping picks the stack panel child nearest a reference point and
 * retargets the view to it.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

public sealed class UIScrollViewer : UIControl
{
    public UIScrollViewer() { }

    /// <summary>
    /// Each handler receives the scroll viewer instance whose named property changed. A visibility
    /// change alters how much space the child gets, so it needs a new measure as well as a render.
    /// </summary>
    static UIScrollViewer()
    {
        new PropertyChangedSubscriber<UIScrollViewer>("HorizontalScrollBarVisibility").Do((UIScrollViewer x) =>
        {
            x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render);
        });
        new PropertyChangedSubscriber<UIScrollViewer>("VerticalScrollBarVisibility").Do((UIScrollViewer x) =>
        {
            x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render);
        });
        new PropertyChangedSubscriber<UIScrollViewer>("Atlas").Do((UIScrollViewer x) =>
        {
            // Atlas and sprite name changes alter bar thickness and art, so they trigger a re-read
            // of sprite sizes, which also invalidates the layout.
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("VerticalBackground").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("VerticalBackgroundAdjust").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("VerticalSlider").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("VerticalSliderAdjust").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("HorizontalBackground").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("HorizontalBackgroundAdjust").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("HorizontalSlider").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        new PropertyChangedSubscriber<UIScrollViewer>("HorizontalSliderAdjust").Do((UIScrollViewer x) =>
        {
            x.RecalculateScrollBarSizes();
        });
        // Moving the content does not change the child's size, so InvalidateScrollPosition asks
        // mainly for a re-arrange and a re-render of the child.
        new PropertyChangedSubscriber<UIScrollViewer>("ScrollPosition").Do((UIScrollViewer x) =>
        {
            x.InvalidateScrollPosition();
        });
        // The snap location only changes where FindNearestChildElement aims, so a re-arrange is
        // enough here.
        new PropertyChangedSubscriber<UIScrollViewer>("SnapLocation").Do((UIScrollViewer x) =>
        {
                x.Invalidate(InvalidateFlags.Arrange);
            });

    }

    /// <summary>
    /// Slot indices into the per-piece output array in BuildMesh; NumScrollBarTypes (4) sizes that
    /// array and bounds the loops over it.
    /// </summary>
    private enum ScrollBarTypes
    {
        VertBkg = 0,
        VertSld = 1,
        HorzBkg = 2,
        HorzSld = 3,

        NumScrollBarTypes = 4,
    }

    /// <summary>
    /// Disabled keeps the axis limited to the viewport and blocks drag movement on it. Auto shows a
    /// bar only when the child wants more room than is available. Hidden lets content scroll past
    /// the edge without a bar. Visible always reserves the bar's thickness.
    /// </summary>
    public enum ScrollBarVisibilityType
    {
        Disabled,
        Auto,
        Hidden,
        Visible,
    }

    /// <summary>
    /// Chooses which edge or centre of the viewport and of each child FindNearestChildElement
    /// compares. The vertical values use only y, the horizontal values only x.
    /// </summary>
    public enum SnapLocationType
    {
        VerticalTop,
        VerticalCenter,
        VerticalBottom,
        HorizontalLeft,
        HorizontalCenter,
        HorizontalRight,
    }

    //Exposed members
    [SerializeField]
    protected ScrollBarVisibilityType verticalScrollBarVisibility = ScrollBarVisibilityType.Visible;
    /// <summary>
    /// Like the other notifying setters, this one raises a notification only when the value
    /// actually changes, so assigning the same value causes no invalidation.
    /// </summary>
    public ScrollBarVisibilityType VerticalScrollBarVisibility { get { return verticalScrollBarVisibility; } set { if (verticalScrollBarVisibility != value) { verticalScrollBarVisibility = value; NotifyPropertyChanged("VerticalScrollBarVisibility"); } } }

    [SerializeField]
    protected ScrollBarVisibilityType horizontalScrollBarVisibility = ScrollBarVisibilityType.Auto;
    public ScrollBarVisibilityType HorizontalScrollBarVisibility { get { return horizontalScrollBarVisibility; } set { if (horizontalScrollBarVisibility != value) { horizontalScrollBarVisibility = value; NotifyPropertyChanged("HorizontalScrollBarVisibility"); } } }

    [SerializeField]
    protected UIAtlas atlas = null;
    public UIAtlas Atlas { get { return atlas; } set { if (atlas != value) { atlas = value; NotifyPropertyChanged("Atlas"); } } }

    [SerializeField]
    protected string verticalBackground = string.Empty;
    public string VerticalBackground { get { return verticalBackground; } set { if (verticalBackground != value) { verticalBackground = value; NotifyPropertyChanged("VerticalBackground"); } } }

    [SerializeField]
    protected float verticalBackgroundAdjust = 0f;
    public float VerticalBackgroundAdjust { get { return verticalBackgroundAdjust; } set { if (verticalBackgroundAdjust != value) { verticalBackgroundAdjust = value; NotifyPropertyChanged("VerticalBackgroundAdjust"); } } }

    [SerializeField]
    protected string verticalSlider = string.Empty;
    public string VerticalSlider { get { return verticalSlider; } set { if (verticalSlider != value) { verticalSlider = value; NotifyPropertyChanged("VerticalSlider"); } } }

    [SerializeField]
    protected float verticalSliderAdjust = 0f;
    public float VerticalSliderAdjust { get { return verticalSliderAdjust; } set { if (verticalSliderAdjust != value) { verticalSliderAdjust = value; NotifyPropertyChanged("VerticalSliderAdjust"); } } }

    [SerializeField]
    protected string horizontalBackground = string.Empty;
    public string HorizontalBackground { get { return horizontalBackground; } set { if (horizontalBackground != value) { horizontalBackground = value; NotifyPropertyChanged("HorizontalBackground"); } } }

    [SerializeField]
    protected float horizontalBackgroundAdjust = 0f;
    public float HorizontalBackgroundAdjust { get { return horizontalBackgroundAdjust; } set { if (horizontalBackgroundAdjust != value) { horizontalBackgroundAdjust = value; NotifyPropertyChanged("HorizontalBackgroundAdjust"); } } }

    [SerializeField]
    protected string horizontalSlider = string.Empty;
    public string HorizontalSlider { get { return horizontalSlider; } set { if (horizontalSlider != value) { horizontalSlider = value; NotifyPropertyChanged("HorizontalSlider"); } } }

    [SerializeField]
    protected float horizontalSliderAdjust = 0f;
    public float HorizontalSliderAdjust { get { return horizontalSliderAdjust; } set { if (horizontalSliderAdjust != value) { horizontalSliderAdjust = value; NotifyPropertyChanged("HorizontalSliderAdjust"); } } }

    /// <summary>
    /// Arrange size minus the thickness of any visible bar, recorded in ArrangeOverride. It stays
    /// empty until the first arrange with a child.
    /// </summary>
    public Size ViewportSize { get { return viewportSize; } }

    /// <summary>
    /// The child's desired size from the last arrange, replaced by ExtentSizeOverride whenever
    /// ExtentSizeOverrideValid is set.
    /// </summary>
    public Size ExtentSize { get { return extentSize; } }

    /// <summary>
    /// Read only while ExtentSizeOverrideValid is true. It then replaces the extent in
    /// ArrangeOverride and UpdateViewExtents, and makes BuildMesh pass the slider offset and length
    /// through AdjustForDefinition.
    /// </summary>
    public Size ExtentSizeOverride { get; set; }

    public bool ExtentSizeOverrideValid { get; set; }

    /// <summary>
    /// When false, UpdateViewPosition leaves ScrollPosition.x as it is, even though targetPos and
    /// currentPos keep moving. The setter raises no notification.
    /// </summary>
    [SerializeField]
    protected bool scrollX = true;
    public bool ScrollX
    {
        set
        {
            scrollX = value;
        }
        get
        {
            return scrollX;
        }
    }


    [SerializeField]
    protected bool scrollY = true;
    public bool ScrollY
    {
        set
        {
            scrollY = value;
        }
        get
        {
            return scrollY;
        }
    }

    /// <summary>
    /// When true, OnEnable zeroes currentPos and targetPos. ScrollPosition then eases to that
    /// origin on the next update.
    /// </summary>
    [SerializeField]
    protected bool resetScrollOnEnable = true;
    public bool ResetScrollOnEnable
    {
        set
        {
            resetScrollOnEnable = value;
        }
        get
        {
            return resetScrollOnEnable;
        }
    }

    /// <summary>
    /// When set, UpdateViewPosition runs FindNearestChildElement after every position update.
    /// </summary>
    [SerializeField]
    protected bool snapToNearestChild = false;
    public bool SnapToNearestChild
    {
        set
        {
            snapToNearestChild = value;
        }
        get
        {
            return snapToNearestChild;
        }
    }

    [SerializeField]
    protected SnapLocationType snapLocation = SnapLocationType.VerticalTop;
	public SnapLocationType SnapLocation { get { return snapLocation; } set { if (snapLocation != value) { snapLocation = value; NotifyPropertyChanged("SnapLocation"); } } }

    /// <summary>
    /// Positive x moves the child left and y is added to the child's y in arrange. The clamps in
    /// UpdateViewPosition keep y at or below zero except for drag slack, so scrolling down makes it
    /// negative. This is why the vertical slider reads -scrollPosition.y.
    /// </summary>
    public Vector2 ScrollPosition { get { return scrollPosition; } set { if (scrollPosition != value) { scrollPosition = value; NotifyPropertyChanged("ScrollPosition"); } } }

    /// <summary>
    /// Thicknesses reset to zero first, so a sprite name the atlas does not resolve, or a missing
    /// atlas, reserves no space. Each bar's thickness is the larger of its background and slider
    /// sprites. For example, a 12-pixel background and an 8-pixel slider give a 12-pixel vertical
    /// bar.
    /// </summary>
    protected void RecalculateScrollBarSizes()
    {
        verticalBackgroundWidth = 0f;
        verticalSliderWidth = 0f;
        verticalScrollBarWidth = 0f;

        horizontalBackgroundHeight = 0f;
        horizontalSliderHeight = 0f;
        horizontalScrollBarHeight = 0f;

        if (atlas)
        {
            UIAtlas.SpriteUVs spriteUVs = atlas.GetNamedSpriteUVs(verticalBackground);
            if (spriteUVs != null)
            {
                verticalBackgroundWidth = atlas.GetSizeInPixels(spriteUVs).width;
            }

            spriteUVs = atlas.GetNamedSpriteUVs(verticalSlider);
            if (spriteUVs != null)
            {
                verticalSliderWidth = atlas.GetSizeInPixels(spriteUVs).width;
            }

            spriteUVs = atlas.GetNamedSpriteUVs(horizontalBackground);
            if (spriteUVs != null)
            {
                horizontalBackgroundHeight = atlas.GetSizeInPixels(spriteUVs).height;
            }

            spriteUVs = atlas.GetNamedSpriteUVs(horizontalSlider);
            if (spriteUVs != null)
            {
                horizontalSliderHeight = atlas.GetSizeInPixels(spriteUVs).height;
            }

            verticalScrollBarWidth = Mathf.Max(verticalBackgroundWidth, verticalSliderWidth);
            horizontalScrollBarHeight = Mathf.Max(horizontalBackgroundHeight, horizontalSliderHeight);
        }

        // The thickness takes space from the child, so layout is redone as well as the render.
        Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange | InvalidateFlags.Render);
    }

    /// <summary>
    /// With an atlas and a bar currently shown, a measure is also requested alongside the arrange.
    /// The child is re-rendered recursively because every descendant's on-screen offset has moved.
    /// </summary>
    protected void InvalidateScrollPosition()
    {
        if (atlas)
        {
            if (computedHorizontalScrollBarVisibility == VisibilityType.Visible || computedVerticalScrollBarVisibility == VisibilityType.Visible)
            {
                Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange);
            }
        }

        Invalidate(InvalidateFlags.Arrange);

        if (child)
        {
            child.Invalidate(InvalidateFlags.RenderRecursive);
        }
    }

    /// <summary>
    /// Reads the sprite thicknesses once at startup, so the first measure has them even if no
    /// sprite property ever changes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        RecalculateScrollBarSizes();
    }

    /// <summary>
    /// Clearing focus and capture here stops a drag that was active when the object was disabled
    /// from continuing after it is enabled again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (resetScrollOnEnable)
        {
            currentPos = Vector3.zero;
            targetPos = Vector3.zero;
        }

        hasFocus = false;
        mouseCaptured = false;
    }

    /// <summary>
    /// Destroys the mesh created lazily in BuildMesh and forwards destruction to the border drawer
    /// before the base cleanup runs.
    /// </summary>
    protected override void OnDestroy()
    {
        if (mesh)
        {
            Destroy(mesh);
        }

        if (borderDrawer != null)
        {
            borderDrawer.OnDestroy();
        }

        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();

        ScrollUpdate_Update();
    }

    /// <summary>
    /// The immediate update lets a capture begin in this same frame if the pointer is inside the
    /// view rectangle.
    /// </summary>
    protected override void OnClick(Vector2 clickPosition)
    {
        base.OnClick(clickPosition);
        hasFocus = true;
        ScrollUpdate_Update();
        previousInputPos = clickPosition;
    }

    /// <summary>
    /// Dropping focus does not end an active capture. That happens only when UpdateMouseCapture
    /// sees the left button released.
    /// </summary>
    protected override void OnRelease(Vector2 releasePosition)
    {
        base.OnRelease(releasePosition);
        hasFocus = false;
    }

    protected override void OnDrag(Vector2 dragPosition)
    {
        base.OnDrag(dragPosition);
    }

    /// <summary>
    /// With no child the result is zero size. If no axis is Auto, the child is measured once with
    /// any bar thickness already removed. Auto axes compare the child's desired size with the
    /// smaller of the constraint and the _sMM limits. Adding a bar shrinks the constraint and
    /// forces a remeasure. A final pass handles a remeasure that makes the other Auto axis
    /// overflow. For example, with constraint 300x200 and a child of 290x500, only the vertical bar
    /// shows and the result is 290x200.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
        ScrollBarVisibilityType horizontalScrollBarVisibility = this.horizontalScrollBarVisibility;
        ScrollBarVisibilityType verticalScrollBarVisibility = this.verticalScrollBarVisibility;

        if (child == null)
        {
            return new Size();
        }

        Size computedSize = new Size();
        // "Enabled" here means Auto, the only mode whose bar depends on the content.
        bool horizontalEnabled = horizontalScrollBarVisibility == ScrollBarVisibilityType.Auto;
        bool verticalEnabled = verticalScrollBarVisibility == ScrollBarVisibilityType.Auto;
        bool horizontalDisabled = horizontalScrollBarVisibility == ScrollBarVisibilityType.Disabled;
        bool verticalDisabled = verticalScrollBarVisibility == ScrollBarVisibilityType.Disabled;
        // Visible starts shown. Auto, Hidden and Disabled start hidden, and only Auto can be
        // switched to shown below.
        VisibilityType horizontalSV = (horizontalScrollBarVisibility == ScrollBarVisibilityType.Visible) ? VisibilityType.Visible : VisibilityType.Hidden;
        VisibilityType verticalSV = (verticalScrollBarVisibility == ScrollBarVisibilityType.Visible) ? VisibilityType.Visible : VisibilityType.Hidden;
        computedHorizontalScrollBarVisibility = horizontalSV;
        computedVerticalScrollBarVisibility = verticalSV;

        // A non-disabled axis gets infinite space so the child reports its full content size. A
        // Disabled axis keeps the viewport limit, so the child must fit within it.
        Size childConstraint = new Size(constraint.width, constraint.height);
        if (!horizontalDisabled) { childConstraint.width = float.PositiveInfinity; }
        if (!verticalDisabled) { childConstraint.height = float.PositiveInfinity; }

        // With no Auto axis the visibility is already final, so bar thickness comes off the
        // constraint before the only measure. On an infinite axis the subtraction leaves the value
        // infinite.
        if (!horizontalEnabled && !verticalEnabled)
        {
            if (computedHorizontalScrollBarVisibility == VisibilityType.Visible)
            {
                childConstraint.height -= horizontalScrollBarHeight;
            }

            if (computedVerticalScrollBarVisibility == VisibilityType.Visible)
            {
                childConstraint.width -= verticalScrollBarWidth;
            }
        }

        child.Measure(childConstraint);

        if (horizontalEnabled || verticalEnabled)
        {
            // Overflow is judged against the smaller of the incoming constraint and the maxWidth
            // or maxHeight that _sMM holds after Calculate(this).
            _sMM.Calculate(this);
            bool horizontalNeedsScrollBarVisible = horizontalEnabled && (child.DesiredSize.width > Mathf.Min(constraint.width, _sMM.maxWidth));
            bool verticalNeedsScrollBarVisible = verticalEnabled && (child.DesiredSize.height > Mathf.Min(constraint.height, _sMM.maxHeight));

            if (horizontalNeedsScrollBarVisible)
            {
                computedHorizontalScrollBarVisibility = VisibilityType.Visible;
            }

            if (verticalNeedsScrollBarVisible)
            {
                computedVerticalScrollBarVisibility = VisibilityType.Visible;
            }

            if (computedHorizontalScrollBarVisibility == VisibilityType.Visible)
            {
                childConstraint.height -= horizontalScrollBarHeight;
            }

            if (computedVerticalScrollBarVisibility == VisibilityType.Visible)
            {
                childConstraint.width -= verticalScrollBarWidth;
            }

            // The child is measured again only when a bar was added, after its measure is
            // invalidated, so it sees the reduced constraint.
            if (horizontalNeedsScrollBarVisible || verticalNeedsScrollBarVisible)
            {
                child.InvalidateMeasure();
                child.Measure(childConstraint);
            }

            // Runs only when both axes are Auto and exactly one bar appeared. If the remeasured
            // child now overflows the other axis, that bar is shown too, with horizontal checked
            // first by the else-if, and the child is measured once more.
            if ((horizontalEnabled && verticalEnabled) && (horizontalNeedsScrollBarVisible != verticalNeedsScrollBarVisible))
            {
                bool extraHorizontalScrollBar = !horizontalNeedsScrollBarVisible && child.DesiredSize.width > Mathf.Min(constraint.width, _sMM.maxWidth);
                bool extraVerticalScrollBar = !verticalNeedsScrollBarVisible && child.DesiredSize.height > Mathf.Min(constraint.height, _sMM.maxHeight);

                if (extraHorizontalScrollBar)
                {
                    computedHorizontalScrollBarVisibility = VisibilityType.Visible;
                }
                else if (extraVerticalScrollBar)
                {
                    computedVerticalScrollBarVisibility = VisibilityType.Visible;
                }

                if (extraHorizontalScrollBar || extraVerticalScrollBar)
                {
                    child.InvalidateMeasure();
                    child.Measure(childConstraint);
                }
            }


        }

        // Reports the child's desired size clamped to the constraint, so the viewer never asks for
        // more room than it was offered.
        computedSize.width = Mathf.Min(child.DesiredSize.width, constraint.width);
        computedSize.height = Mathf.Min(child.DesiredSize.height, constraint.height);
        return computedSize;
    }

    /// <summary>
    /// The child starts at the origin, shifted left by scrollPosition.x and by scrollPosition.y
    /// added to y. It is made at least as large as the arrange size, then reduced by visible bar
    /// thickness. For example, arrange 300x200, child 290x500, a 12-pixel vertical bar and scroll
    /// (0,-100) give a rect of (0,-100,288,500) and a viewport of 288x200. _clipBorder gets the
    /// truncated bar thickness on the bottom and right, or zero.
    /// </summary>
    protected override Size ArrangeOverride(Size arrangeSize)
    {
        if (child != null)
        {
            Rect r = new Rect(0f, 0f, child.DesiredSize.width, child.DesiredSize.height);
            Size viewSize = new Size(arrangeSize.width, arrangeSize.height);

            r.x -= scrollPosition.x;
            r.y += scrollPosition.y;
            r.width = Mathf.Max(r.width, arrangeSize.width);
            r.height = Mathf.Max(r.height, arrangeSize.height);

            if (computedHorizontalScrollBarVisibility == VisibilityType.Visible)
            {
                r.height -= horizontalScrollBarHeight;
                viewSize.height -= horizontalScrollBarHeight;
            }

            if (computedVerticalScrollBarVisibility == VisibilityType.Visible)
            {
                r.width -= verticalScrollBarWidth;
                viewSize.width -= verticalScrollBarWidth;
            }

            child.Arrange(r);
            viewportSize = viewSize;
            extentSize = child.DesiredSize;

            if (computedHorizontalScrollBarVisibility == VisibilityType.Visible)
            {
                _clipBorder.bottom = (int)horizontalScrollBarHeight;
            }
            else
            {
                _clipBorder.bottom = 0;
            }

            if (computedVerticalScrollBarVisibility == VisibilityType.Visible)
            {
                _clipBorder.right = (int)verticalScrollBarWidth;
            }
            else
            {
                _clipBorder.right = 0;
            }
        }

        // Applied even when there is no child, so the override always wins over the measured
        // extent.
        if (ExtentSizeOverrideValid)
        {
            extentSize = ExtentSizeOverride;
        }

        return arrangeSize;
    }

    /// <summary>
    /// Draws only the scroll bars, not the content. Each visible piece goes through the border
    /// drawer into its own output slot, then all slots are merged into one mesh. Without a child it
    /// returns early and leaves the previous mesh unchanged.
    /// </summary>
    protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
    {
        if (child == null) { return; }

        //Create bits and pieces.
        if (borderDrawer == null)
        {
            borderDrawer = new UIBorderDrawer();
        }

        // Starts from the full render size and removes bar thickness below, giving the area the
        // content occupies and along which the bars run.
        Size computedSize = new Size(RenderSize.width, RenderSize.height);

        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.MarkDynamic();
        }

        if (meshFilter == null)
        {
            meshFilter = gameObject.GetComponent<MeshFilter>();
            if (!meshFilter) meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (meshRenderer == null)
        {
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
            if (!meshRenderer) meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        //Local variables.
        float scale, pixelOffset, posx, posy, sizeX, sizeY;
        // Fresh output slots are made on every call, so the in-place triangle offsetting during
        // the merge cannot build up across frames. The total lists start empty so the merge works
        // even when nothing is drawn.
        UIBorderDrawer.DataIN input = new UIBorderDrawer.DataIN();
        UIBorderDrawer.DataOUT[] output = new UIBorderDrawer.DataOUT[(int)ScrollBarTypes.NumScrollBarTypes];
        for (int i = 0; i < (int)ScrollBarTypes.NumScrollBarTypes; i++) { output[i] = new UIBorderDrawer.DataOUT(); }
        UIBorderDrawer.DataOUT total = new UIBorderDrawer.DataOUT();
        total.meshVertices = new List<Vector3>(0);
        total.meshColours = new List<Color>(0);
        total.meshUVs = new List<Vector2>(0);
        total.meshTriangles = new List<int>(0);

        //Sets border type and colours 
        input.atlas = atlas;
        input.colour = Color.white;
        input.fill = true;
        // Without an atlas the material is null, and no bar is drawn because every drawing branch
        // also requires the atlas.
        input.material = atlas ? atlas.GetActiveMaterial(true) : null;
        input.type = UIBorder.BorderType.NineSlice;

        //Calculate vertical sizes
        if (computedVerticalScrollBarVisibility == VisibilityType.Visible)
        {
            computedSize.width -= verticalScrollBarWidth;
        }
        if (computedHorizontalScrollBarVisibility == VisibilityType.Visible)
        {
            computedSize.height -= horizontalScrollBarHeight;
        }

        //Vertical Background
        if ((computedVerticalScrollBarVisibility == VisibilityType.Visible) && atlas)
        {
            // The vertical background sits flush against the right edge, measured from the
            // pivot-based left edge. It starts VerticalBackgroundAdjust in from the top and is
            // shortened by twice that amount. For example, a content height of 200 with an adjust
            // of 4 gives a 192-pixel strip.
            UIAtlas.SpriteInfo spriteInfo = atlas.GetNamedSpriteInfo(verticalBackground);
            UIAtlas.SpriteUVs spriteUVs = atlas.GetNamedSpriteUVs(verticalBackground);
            if (spriteUVs != null)
            {
                RectOffset border = atlas.GetBorderSizeInPixels(spriteInfo, spriteUVs);
                Size sizeInPixels = atlas.GetSizeInPixels(spriteUVs);
                Size computedVertSBSize = new Size(computedSize.width, (computedSize.height - (2f * VerticalBackgroundAdjust)));

                posx = -RenderTransform.pivot.x * RenderSize.width + (RenderSize.width - sizeInPixels.width);
                posy = -RenderTransform.pivot.y * RenderSize.height + VerticalBackgroundAdjust;
                sizeX = sizeInPixels.width;
                sizeY = (computedVertSBSize.height);

                input.border = new RectOffset(border.left, border.right, border.top, border.bottom);
                input.outer = new Rect(posx, posy, sizeX, sizeY);
                input.atlasSprite = verticalBackground;

                borderDrawer.BuildMesh(this, clipStatus, input, ref output[(int)ScrollBarTypes.HorzBkg]);
            }

            //Vertical OSd
            spriteInfo = atlas.GetNamedSpriteInfo(verticalSlider);
            spriteUVs = atlas.GetNamedSpriteUVs(verticalSlider);
            if (spriteUVs != null)
            {
                RectOffset border = atlas.GetBorderSizeInPixels(spriteInfo, spriteUVs);
                Size sizeInPixels = atlas.GetSizeInPixels(spriteUVs);
                Size computedVertSSSize = new Size(computedSize.width, computedSize.height - (input.border.top + input.border.bottom - 2f * (VerticalSliderAdjust - VerticalBackgroundAdjust)));

                // scale is the visible fraction of the content and pixelOffset is the scrolled
                // fraction. It takes -scrollPosition.y, limited to the scrollable range, and
                // divides by the larger of view and content. For example, view 200, content 500
                // and scroll y -150 give scale 0.4 and offset 0.3. On a 180-pixel track the slider
                // then starts 54 pixels in and is 72 long.
                scale = computedSize.height / Mathf.Max(computedSize.height, (child.DesiredSize.height));
                pixelOffset = Mathf.Max(0f, Mathf.Min((child.DesiredSize.height - computedSize.height), Mathf.Max(-scrollPosition.y, 0f)) / Mathf.Max(computedSize.height, child.DesiredSize.height));
                // With the extent override active, the offset is computed with a different bound
                // when DefinitionScalar is 2. It then passes through AdjustForDefinition, as does
                // the slider length below.
                if (ExtentSizeOverrideValid)
                {
                    if (UIManager.Instance.DefinitionScalar == 2f)
                    {
                        pixelOffset = Mathf.Max(0f, Mathf.Min((child.DesiredSize.height - computedSize.height - computedVertSSSize.height) / UIManager.Instance.DefinitionScalar, Mathf.Max(-scrollPosition.y, 0f)) / Mathf.Max(computedSize.height, child.DesiredSize.height));
                    }
                    pixelOffset = pixelOffset.AdjustForDefinition();
                }

                posx = -RenderTransform.pivot.x * RenderSize.width + (RenderSize.width - sizeInPixels.width);
                posy = -RenderTransform.pivot.y * RenderSize.height + computedVertSSSize.height * pixelOffset + input.border.top - VerticalSliderAdjust + VerticalBackgroundAdjust;
                sizeX = sizeInPixels.width;
                sizeY = computedVertSSSize.height * scale;
                if (ExtentSizeOverrideValid)
                {
                    sizeY = sizeY.AdjustForDefinition();
                }

                input.border = new RectOffset(border.left, border.right, border.top, border.bottom);
                input.outer = new Rect(posx, posy, sizeX, sizeY);
                input.atlasSprite = verticalSlider;

                borderDrawer.BuildMesh(this, clipStatus, input, ref output[(int)ScrollBarTypes.HorzSld]);
            }
        }

        //Horizontal Background
        if ((computedHorizontalScrollBarVisibility == VisibilityType.Visible) && atlas)
        {
            UIAtlas.SpriteInfo spriteInfo = atlas.GetNamedSpriteInfo(horizontalBackground);
            UIAtlas.SpriteUVs spriteUVs = atlas.GetNamedSpriteUVs(horizontalBackground);
            if (spriteUVs != null)
            {
                RectOffset border = atlas.GetBorderSizeInPixels(spriteInfo, spriteUVs);
                Size sizeInPixels = atlas.GetSizeInPixels(spriteUVs);
                Size computedHorSBSize = new Size(computedSize.width - (2f * horizontalBackgroundAdjust), computedSize.height);

                posx = -RenderTransform.pivot.x * RenderSize.width - horizontalBackgroundAdjust;
                posy = -RenderTransform.pivot.y * RenderSize.height + (RenderSize.height - sizeInPixels.height);
                sizeX = computedHorSBSize.width;
                sizeY = sizeInPixels.height;

                input.border = new RectOffset(border.left, border.right, border.top, border.bottom);
                input.outer = new Rect(posx, posy, sizeX, sizeY);
                input.atlasSprite = horizontalBackground;

                borderDrawer.BuildMesh(this, clipStatus, input, ref output[(int)ScrollBarTypes.VertBkg]);
            }

            //Horizontal OSd
            spriteInfo = atlas.GetNamedSpriteInfo(horizontalSlider);
            spriteUVs = atlas.GetNamedSpriteUVs(horizontalSlider);
            if (spriteUVs != null)
            {
                RectOffset border = atlas.GetBorderSizeInPixels(spriteInfo, spriteUVs);
                Size sizeInPixels = atlas.GetSizeInPixels(spriteUVs);
                Size computedHorSSSize = new Size(computedSize.width - (input.border.left + input.border.right - 2f * (HorizontalSliderAdjust - HorizontalBackgroundAdjust)), computedSize.height);

                scale = computedSize.width / Mathf.Max(computedSize.width, (child.DesiredSize.width));
                pixelOffset = Mathf.Max(0f, Mathf.Min((child.DesiredSize.width - computedSize.width), Mathf.Max(scrollPosition.x, 0f)) / Mathf.Max(computedSize.width, child.DesiredSize.width));
                if (ExtentSizeOverrideValid)
                {
                    pixelOffset = pixelOffset.AdjustForDefinition();
                }

                posx = -RenderTransform.pivot.x * RenderSize.width + (computedHorSSSize.width) * pixelOffset + input.border.left - HorizontalSliderAdjust + HorizontalBackgroundAdjust;
                posy = -RenderTransform.pivot.y * RenderSize.height + (RenderSize.height - sizeInPixels.height);
                sizeX = computedHorSSSize.width * scale;
                sizeY = sizeInPixels.height;
                if (ExtentSizeOverrideValid)
                {
                    sizeX = sizeX.AdjustForDefinition();
                }

                input.border = new RectOffset(border.left, border.right, border.top, border.bottom);
                input.outer = new Rect(posx, posy, sizeX, sizeY);
                input.atlasSprite = horizontalSlider;

                borderDrawer.BuildMesh(this, clipStatus, input, ref output[(int)ScrollBarTypes.VertSld]);
            }
        }

        //Glue all sprites together
        int numVertices = 0;
        for (int i = 0; i < (int)ScrollBarTypes.NumScrollBarTypes; i++)
        {
            if (output[i].meshVertices != null)
            {
                for (int ii = 0; ii < output[i].meshTriangles.Count; ii++)
                {
                    output[i].meshTriangles[ii] += numVertices;
                }

                total.meshVertices.AddRange(output[i].meshVertices);
                total.meshColours.AddRange(output[i].meshColours);
                total.meshUVs.AddRange(output[i].meshUVs);
                total.meshTriangles.AddRange(output[i].meshTriangles);

                numVertices += output[i].meshVertices.Count;
            }
        }

        // Clearing first drops the old triangles, so assigning a vertex array of a different
        // length does not conflict with indices from the previous frame.
        mesh.Clear();
        mesh.vertices = (total.meshVertices != null) ? total.meshVertices.ToArray() : null;
        mesh.colors = (total.meshColours != null) ? total.meshColours.ToArray() : null;
        mesh.uv = (total.meshUVs != null) ? total.meshUVs.ToArray() : null;
        mesh.triangles = (total.meshTriangles != null) ? total.meshTriangles.ToArray() : null;
        meshRenderer.sharedMaterial = input.material;
        meshFilter.mesh = mesh;
    }

    //Current Status
    protected UIBorderDrawer borderDrawer = null;
    protected Mesh mesh = null;
    protected MeshFilter meshFilter = null;
    protected MeshRenderer meshRenderer = null;
    protected float verticalBackgroundWidth = 0f;
    protected float verticalSliderWidth = 0f;
    protected float verticalScrollBarWidth = 0f;
    protected float horizontalBackgroundHeight = 0f;
    protected float horizontalSliderHeight = 0f;
    protected float horizontalScrollBarHeight = 0f;


    /// <summary>
    /// Written by MeasureOverride and read by ArrangeOverride, BuildMesh and
    /// InvalidateScrollPosition, so they reflect the most recent measure.
    /// </summary>
    private VisibilityType computedHorizontalScrollBarVisibility;
    private VisibilityType computedVerticalScrollBarVisibility;

    /// <summary>
    /// Results of the most recent FindNearestChildElement run, left unchanged when no stack panel
    /// is found.
    /// </summary>
    public UIElement nearestChildElement = null;
    public int nearestChildIndex = 0;


    //Scroll Updates

    //Public Members

    public bool ConstrainMouseCaptureX { set { constrainMouseCaptureX = value; } }

    public bool ConstrainMouseCaptureY { set { constrainMouseCaptureY = value; } }

    //Main Update Function
    public void ScrollUpdate_Update()
    {
        UpdateViewExtents();

        if (mouseCaptured)
        {
            UpdateMouseCapture();
        }
        else if (hasFocus)
        {
            Rect viewRect = UIUtility.CalculateRenderRect(this);
            // The height is made positive because the render rect may carry a negative height.
            viewRect.height = Mathf.Abs(viewRect.height);

            float constraintX = 0f;
            float constraintY = 0f;

            if (constrainMouseCaptureX == false)
            {
                constraintX = -2048f;
            }

            if (constrainMouseCaptureY == false)
            {
                constraintY = -2048f;
            }

            viewRect = Helper.ShrinkRect(viewRect, constraintX, constraintY);

            Vector3 mousePos = Input.mousePosition;
            mousePos.y = Screen.height - mousePos.y;

            Vector3 scaledPos = ScaleMousePosition(mousePos);

            if (viewRect.Contains(scaledPos))
            {
                BeginMouseCapture(Vector2.zero);
            }
        }

        UpdateViewPosition();
    }

    //Private Members

    //Position
    private Vector3 currentPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;
    private Vector3 mouseCaptureStartPos = Vector3.zero;
    private Vector3 mouseCapturePrevPos = Vector3.zero;
    private Vector3 mouseCaptureDragDelta = Vector3.zero;
    private Vector2 previousInputPos = Vector2.zero;
    /// <summary>
    /// Scroll bounds set by UpdateViewExtents: x runs from 0 to the extent width, y from minus the
    /// extent height to 0.
    /// </summary>
    private Vector2 panelMin = Vector2.zero;
    private Vector2 panelMax = Vector2.zero;

    private Size viewportSize = new Size();
    private Size extentSize = new Size();

    private Vector2 scrollPosition = Vector2.zero;
    private float viewWidth;
    private float viewHeight;

    //Interaction
    private bool hasFocus;
    private bool mouseCaptured;
    /// <summary>
    /// Only decides which of the two y clamps in UpdateViewPosition and SetFocusPosition is applied
    /// last.
    /// </summary>
    public bool contentIsTopAligned;

    //Other Variables
    private bool constrainMouseCaptureX = true;
    private bool constrainMouseCaptureY = true;

    //Other Constants
    private const float damping = 0.1f;


    //Private Functions
    private Vector3 ScaleMousePosition(Vector3 pos)
    {
        return new Vector3(pos.x * ((root.MinWidth) / Screen.width), pos.y * ((root.MinHeight) / Screen.height), pos.z);
    }

    /// <summary>
    /// Start and previous positions both take the current mouse, so the first movement delta after
    /// capture is zero.
    /// </summary>
    private void BeginMouseCapture(Vector2 pos)
    {
        mouseCaptureStartPos = ScaleMousePosition(Input.mousePosition);
        mouseCapturePrevPos = ScaleMousePosition(Input.mousePosition);
        mouseCaptured = true;
        hasFocus = true;
    }

    private void EndMouseCapture(Vector2 pos)
    {
        mouseCaptured = false;
        hasFocus = false;
        mouseCaptureDragDelta = Vector3.zero;
    }

    /// <summary>
    /// Movement is accelerated by speed: moved = (1 + |delta| / (view/8)) * delta. With a 400-wide
    /// view, a 10-unit flick moves 12 and a 50-unit flick moves 100. A Disabled axis gets no
    /// movement. Release is checked after this frame's movement is applied.
    /// </summary>
    private void UpdateMouseCapture()
    {
        Vector3 newMouseCapturePos = ScaleMousePosition(Input.mousePosition);
        Vector3 posDelta = newMouseCapturePos - mouseCapturePrevPos;
        mouseCapturePrevPos = newMouseCapturePos;
        mouseCaptureDragDelta = newMouseCapturePos - mouseCaptureStartPos;

        Vector3 movedPos = Vector3.zero;
        if (horizontalScrollBarVisibility != ScrollBarVisibilityType.Disabled)
        {
            movedPos.x = (1f + Mathf.Abs(posDelta.x) / (viewWidth / 8f)) * posDelta.x;
        }
        if (verticalScrollBarVisibility != ScrollBarVisibilityType.Disabled)
        {
            movedPos.y = (1f + Mathf.Abs(posDelta.y) / (viewHeight / 8f)) * posDelta.y;
        }

        targetPos -= movedPos;

        if (Input.GetMouseButtonUp(0))
        {
            EndMouseCapture(Vector2.zero);
        }
    }

    /// <summary>
    /// currentPos eases first and targetPos is clamped after, so currentPos catches up with the
    /// clamp on the following frames. During a capture the drag distance from the start lets the
    /// target pass the bounds by that much. The slack is capped at half the view width, and at half
    /// the view height or a quarter when the content fits within the view. EndMouseCapture zeroes
    /// the drag delta, so the slack vanishes and the view is pulled back inside.
    /// </summary>
    private void UpdateViewPosition()
    {
        currentPos += (targetPos - currentPos) * damping * (Time.deltaTime * 60f);

        float dragDeltaX = Mathf.Abs(mouseCaptureDragDelta.x);
        float dragDeltaY = Mathf.Abs(mouseCaptureDragDelta.y);

        if (dragDeltaX > (viewWidth / 2f))
        {
            dragDeltaX = (viewWidth / 2f);
        }

        float heightConstraint = (viewHeight / 2f);

        if (Mathf.Abs(panelMax.y - panelMin.y) <= viewHeight)
        {
            heightConstraint = viewHeight / 4.0f;
        }

        if (dragDeltaY > heightConstraint)
        {
            dragDeltaY = heightConstraint;
        }

        // If the content is narrower than the view, the upper x bound falls below the lower one
        // and the second clamp wins. For example, content 200, view 300 and no drag pin x to 0.
        if (targetPos.x > panelMax.x + dragDeltaX - viewWidth)
        {
            targetPos.x = panelMax.x + dragDeltaX - viewWidth;
        }

        if (targetPos.x < panelMin.x - dragDeltaX)
        {
            targetPos.x = panelMin.x - dragDeltaX;
        }

        if (contentIsTopAligned)
        {
            if (targetPos.y < panelMin.y + viewHeight - dragDeltaY)
            {
                targetPos.y = panelMin.y + viewHeight - dragDeltaY;
            }

            if (targetPos.y > panelMax.y + dragDeltaY)
            {
                targetPos.y = panelMax.y + dragDeltaY;
            }
        }
        else
        {
            if (targetPos.y > panelMax.y + dragDeltaY)
            {
                targetPos.y = panelMax.y + dragDeltaY;
            }

            if (targetPos.y < panelMin.y + viewHeight - dragDeltaY)
            {
                targetPos.y = panelMin.y + viewHeight - dragDeltaY;
            }
        }

        // Starting from the current ScrollPosition keeps the value of an axis whose ScrollX or
        // ScrollY is off. Assigning it notifies only on change, which leads to
        // InvalidateScrollPosition.
        Vector2 finalPos = ScrollPosition;

        if (ScrollX)
        {
            finalPos.x = currentPos.x;
        }
        if (ScrollY)
        {
            finalPos.y = currentPos.y;
        }

        ScrollPosition = finalPos;

        // The nearest child is tracked during a drag, but the target is only retargeted once the
        // mouse is no longer captured.
        if (snapToNearestChild)
        {
            FindNearestChildElement(!mouseCaptured);
        }
    }

    /// <summary>
    /// Gives the horizontal distance from the nearest child's offset in units of its width scaled
    /// by DefinitionScalar. For example, scroll x 150, offset 100, width 50 and scalar 2 give 0.5.
    /// It returns 0 when there is no nearest child.
    /// </summary>
    public float nearestChildDistance()
    {
        if (nearestChildElement)
        {
            float scaleFactor = UIManager.Instance.DefinitionScalar;
            return ((scrollPosition.x - nearestChildElement.RenderOffset.x) / (nearestChildElement.Width * scaleFactor));
        }
        else
        {
            return 0f;
        }
    }


    /// <summary>
    /// Uses the same bounds as UpdateViewPosition but without drag slack. It also sets currentPos,
    /// so the view jumps there instead of easing.
    /// </summary>
    public void SetFocusPosition(Vector3 pos)
    {
        UpdateViewExtents();

        targetPos = pos;

        if (targetPos.x > panelMax.x - viewWidth)
        {
            targetPos.x = panelMax.x - viewWidth;
        }

        if (targetPos.x < panelMin.x)
        {
            targetPos.x = panelMin.x;
        }

        if (contentIsTopAligned)
        {
            if (targetPos.y < panelMin.y + viewHeight)
            {
                targetPos.y = panelMin.y + viewHeight;
            }

            if (targetPos.y > panelMax.y)
            {
                targetPos.y = panelMax.y;
            }
        }
        else
        {
            if (targetPos.y > panelMax.y)
            {
                targetPos.y = panelMax.y;
            }

            if (targetPos.y < panelMin.y + viewHeight)
            {
                targetPos.y = panelMin.y + viewHeight;
            }
        }

        currentPos = targetPos;
    }

    /// <summary>
    /// Shifts the position so the item's centre lands at the view's centre. For example, an item at
    /// x 500 and 100 wide in a 400-wide view gives 350. viewWidth and viewHeight here come from the
    /// last extents update, since SetFocusPosition refreshes them only afterwards.
    /// </summary>
    public void SetFocusPositionCentred(Vector3 pos, Vector3 size)
    {
        pos.x = pos.x - viewWidth * 0.5f + size.x * 0.5f;
        pos.y = pos.y - viewHeight * 0.5f + size.y * 0.5f;

        SetFocusPosition(pos);
    }

    /// <summary>
    /// The y bound is lowered to at least -viewHeight so short content still gets a full view's
    /// range. For example, extent 150 and view 400 give -400. viewWidth and viewHeight are assigned
    /// last, so that comparison uses the previous call's height.
    /// </summary>
    private void UpdateViewExtents()
    {
        panelMin.x = 0.0f;
        panelMax.x = ExtentSizeOverrideValid ? ExtentSizeOverride.width : ExtentSize.width;

        panelMin.y = ExtentSizeOverrideValid ? -ExtentSizeOverride.height : -ExtentSize.height;
        panelMax.y = 0.0f;

        if (Mathf.Abs(panelMin.y) < viewHeight)
        {
            panelMin.y = -viewHeight;
        }

        viewWidth = ViewportSize.width;
        viewHeight = ViewportSize.height;
    }

    /// <summary>
    /// Uses the first UIStackPanel GetComponentInChildren finds and does nothing without one. The
    /// scroll y is negated so it grows downward like child offsets. Each child is scored by the
    /// distance between the viewport reference point plus scroll and the child's matching point.
    /// </summary>
    private void FindNearestChildElement(bool setTargetPos)
    {
        var stackPanel = GetComponentInChildren<UIStackPanel>();
        if (stackPanel)
        {
            nearestChildElement = null;
            float minDist = float.MaxValue;
            nearestChildIndex = -1;
            Vector2 scrollPos = scrollPosition;
            scrollPos.y = -scrollPos.y;
            List<UIElement> children = stackPanel.Children;
            Vector2 referencePos = Vector2.zero;
            // The viewport's reference point: the chosen edge or centre on one axis, with the
            // other coordinate left at zero.
            switch(snapLocation)
            {
                case SnapLocationType.VerticalTop:
                    referencePos.y = 0.0f;
                    break;
                case SnapLocationType.VerticalCenter:
                    referencePos.y = (RenderSize.height / 2.0f);
                    break;
                case SnapLocationType.VerticalBottom:
                    referencePos.y = RenderSize.height;
                    break;
                case SnapLocationType.HorizontalLeft:
                    referencePos.x = 0.0f;
                    break;
                case SnapLocationType.HorizontalCenter:
                    referencePos.x = (RenderSize.width / 2.0f);
                    break;
                case SnapLocationType.HorizontalRight:
                    referencePos.x = RenderSize.width;
                    break;
            }
            foreach (UIElement child in children)
            {
                Vector2 pos = Vector3.zero;
                switch (snapLocation)
                {
                    case SnapLocationType.VerticalTop:
                        pos.y = 0.0f;
                        break;
                    case SnapLocationType.VerticalCenter:
                        pos.y = (child.RenderSize.height / 2.0f);
                        break;
                    case SnapLocationType.VerticalBottom:
                        pos.y = child.RenderSize.height;
                        break;
                    case SnapLocationType.HorizontalLeft:
                        pos.x = 0.0f;
                        break;
                    case SnapLocationType.HorizontalCenter:
                        pos.x = (child.RenderSize.width / 2.0f);
                        break;
                    case SnapLocationType.HorizontalRight:
                        pos.x = child.RenderSize.width;
                        break;
                }
                float dist = ((scrollPos + referencePos) - (child.RenderOffset + pos)).magnitude;
                
                if (dist < minDist)
                {
                    minDist = dist;
                    nearestChildElement = child;
                    nearestChildIndex++;
                }
            }
            // Retargets only when the current scroll is already within half the nearest child's
            // size, along the stack orientation, of the target. For example, with an 80-high child
            // this happens once the view is within 40 of its target.
            if (setTargetPos && nearestChildElement)
            {
                float diff = (scrollPosition - new Vector2(targetPos.x, targetPos.y)).magnitude;
                float dim = 0.0f;
                if (stackPanel.Orientation == UIStackPanel.OrientationType.Vertical)
                {
                    dim = nearestChildElement.RenderSize.height;
                }
                else
                {
                    dim = nearestChildElement.RenderSize.width;
                }
                if (diff < (dim / 2f))
                {
                    targetPos = nearestChildElement.RenderOffset;
                    switch (snapLocation)
                    {
                        case SnapLocationType.VerticalTop:
                            break;
                        case SnapLocationType.VerticalCenter:
                            // Places the child's centre at the view's centre. For example, view
                            // 400 and child 100 move the target 150 above the child's offset.
                            targetPos.y -= (RenderSize.height - nearestChildElement.RenderSize.height) / 2.0f;
                            break;
                        case SnapLocationType.VerticalBottom:
                            targetPos.y -= RenderSize.height - nearestChildElement.RenderSize.height;
                            break;
                        case SnapLocationType.HorizontalLeft:
                            break;
                        case SnapLocationType.HorizontalCenter:
                            targetPos.x -= (RenderSize.width - nearestChildElement.RenderSize.width) / 2.0f;
                            break;
                        case SnapLocationType.HorizontalRight:
                            targetPos.x -= RenderSize.width - nearestChildElement.RenderSize.width;
                            break;
                    }
                    // Converts the target back to the scroll convention, where y grows negative
                    // downward.
                    targetPos.y *= -1.0f;
                }
            }
        }
    }
}
