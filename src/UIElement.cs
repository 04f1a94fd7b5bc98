/*
 * Lays out and renders a tree of UI elements that sit on Unity transforms. Each element is
 * measured, then arranged, then rendered, and dirty bits packed into one flag field decide which
 * of these steps must run again. Property setters store a value and raise one static
 * PropertyChanged event. The static constructor pairs each property name with the invalidation it
 * needs. Invalidate turns those flags into dirty bits and, for measure and arrange, into entries
 * in per-root queues kept by UIManager. The cached parent and root come from the transform
 * hierarchy, and they must be current before invalidations can reach the right queue.
 */
using System.ComponentModel;
using UnityEngine;
using ZALVATIA;

[ExecuteInEditMode]
public partial class UIElement : MonoBehaviour
{
    //***** Helper Structures *****//
    protected struct MinMax
    {
        /// <summary>
        /// Size limits in scaled units, filled by Calculate from an element's own values. One
        /// instance, _sMM, is shared by MeasureCore and ArrangeCore, and each of them calls
        /// Calculate again before reading it.
        /// </summary>
        public float minWidth;
        public float maxWidth;
        public float minHeight;
        public float maxHeight;

        /// <summary>
        /// Clamps the explicit Width or Height between the element's min and max and multiplies by
        /// DefinitionScalar. For example, with Width NaN, MinWidth 10, MaxWidth 100 and a scalar of
        /// 2, maxWidth becomes 200 and minWidth becomes 20. With Width 50, both become 100.
        /// </summary>
        public void Calculate(UIElement e)
        {
            float width;
            float height;

            float scale = UIManager.Instance.DefinitionScalar;

            // An unset (NaN) width puts no fixed size in place, so it counts as infinity when
            // finding the maximum and as zero when finding the minimum. The min and max fields
            // then bound it.
            if (float.IsNaN(e.Width))
                width = float.PositiveInfinity;
            else
                width = e.width;

            // The outer Max is applied last, so minWidth wins when it exceeds maxWidth. For
            // example, with min 120 and max 100 the result is 120 before scaling.
            this.maxWidth = Mathf.Max(Mathf.Min(width, e.maxWidth), e.minWidth) * scale;

            if (float.IsNaN(e.Width))
                width = 0.0f;
            else
                width = e.width;

            // Uses the same clamp as the maximum, so a set width gives equal min and max and pins
            // the size. For example, Width 150 with MaxWidth 100 gives 100 for both.
            this.minWidth = Mathf.Max(Mathf.Min(e.maxWidth, width), e.minWidth) * scale;

            if (float.IsNaN(e.Height))
                height = float.PositiveInfinity;
            else
                height = e.height;

            // The height limits repeat the width logic on the vertical values.
            this.maxHeight = Mathf.Max(Mathf.Min(height, e.maxHeight), e.minHeight) * scale;

            if (float.IsNaN(e.Height))
                height = 0.0f;
            else
                height = e.height;

            this.minHeight = Mathf.Max(Mathf.Min(e.maxHeight, height), e.minHeight) * scale;
        }
    }

    //***** Core Types *****//
    public enum ClipMethodType
    {
        /// <summary>
        /// Stored in clipMethod. Changing it re-renders this element and its UIElement descendants.
        /// </summary>
        Total,
        Partial,
    };

    /// <summary>
    /// Bits kept in _coreFlags. Each member is a distinct power of two, so ReadFlag and WriteFlag
    /// can test or change one bit without touching the others.
    /// </summary>
    public enum CoreFlags
    {
        None = 0x0,
        MeasureDirty = 0x1,
        ArrangeDirty = 0x2,
        RenderDirty = 0x4,
        MeshDirty = 0x8,
        /// <summary>
        /// While this is set, InvalidateMeasure marks the element dirty but does not queue it.
        /// Awake sets it, OnEnable copies it from the parent, and the first real Measure clears it.
        /// </summary>
        NeverMeasured = 0x10,
        NeverArranged = 0x20,
        /// <summary>
        /// Set only around the call to MeasureCore inside Measure.
        /// </summary>
        MeasureInProgress = 0x40,
        ArrangeInProgress = 0x80,
        /// <summary>
        /// Mirrors whether this element is in its root's measure queue, so it is not added twice
        /// and can be removed on disable.
        /// </summary>
        InMeasureQueue = 0x100,
        InArrangeQueue = 0x200,
    };

    public enum FillDirectionType
    {
        Solid,
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop,
        Radial,
        RadialReverse,
        /// <summary>
        /// None is an alias of Solid and shares the value 0.
        /// </summary>
        None = Solid,
    };

    public enum HorizontalAlignmentType
    {
        Left,
        Center,
        Right,
        /// <summary>
        /// With Stretch, ArrangeCore keeps the full arranged width. ComputeAlignmentOffset centres
        /// the content when it fits and left-aligns it when it overflows.
        /// </summary>
        Stretch,
    };

    public enum HorizontalOffsetType
    {
        Left,
        Right,
    };

    /// <summary>
    /// The five lowest bits act on this element and the next three act on its parent. The named
    /// combinations below OR these bits, and some of them share a value; for example, Samples and
    /// Colours both equal Mesh.
    /// </summary>
    public enum InvalidateFlags
    {
        Measure = 0x1,
        Arrange = 0x2,
        Render = 0x4,
        RenderRecursive = 0x8,
        Mesh = 0x10,
        ParentMeasure = 0x20,
        ParentArrange = 0x40,
        ParentRender = 0x80,
        /// <summary>
        /// 0xFF sets all eight single bits, so it invalidates this element in every way and also
        /// the parent's measure, arrange and render.
        /// </summary>
        All = 0xFF,
        BuildContent = Measure | Render,
        GenerateContent = Measure | Arrange | Render,
        Children = RenderRecursive | Mesh,
        Layout = Measure | Arrange,
        Draw = Render | Mesh,
        Samples = Mesh,
        Colours = Mesh,
        Visibility = Render | ParentMeasure,
        DestMask = Render,
        /// <summary>
        /// Works out to 0x1 | 0x2 | 0x20 = 0x23, which remeasures and re-arranges this element and
        /// remeasures its parent.
        /// </summary>
        Size = Measure | Arrange | ParentMeasure,
    };

    /// <summary>
    /// Chooses which margin field is read. Integer uses margin (a RectOffset), and FloatingPoint
    /// uses marginFloat.
    /// </summary>
    public enum MarginModeType
    {
        Integer,
        FloatingPoint,
    };

    public enum VerticalAlignmentType
    {
        Top,
        Center,
        Bottom,
        Stretch,
    };

    public enum VerticalOffsetType
    {
        Top,
        Bottom,
    };

    /// <summary>
    /// Hidden keeps its layout size but disables renderers and colliders. Collapsed also reports
    /// zero DesiredSize and RenderSize, and Measure and Arrange return early for it. Full and
    /// Invisible are aliases.
    /// </summary>
    public enum VisibilityType
    {
        Visible,
        Hidden,
        Collapsed,
        Full = Visible,
        Invisible = Hidden,
    };

    //***** Protected Variables *****//
    [SerializeField]
    protected UIElement.HorizontalAlignmentType horizontalAlignment = UIElement.HorizontalAlignmentType.Stretch;

    /// <summary>
    /// Both alignments default to Stretch, so a new element fills the space its parent arranges it
    /// into.
    /// </summary>
    [SerializeField]
    protected UIElement.VerticalAlignmentType verticalAlignment = UIElement.VerticalAlignmentType.Stretch;

    [SerializeField]
    protected UIElement.VisibilityType visibility;

    [SerializeField]
    protected int zIndex;

    /// <summary>
    /// NaN means no explicit width. The size then comes from MeasureOverride within the min and max
    /// limits (see MinMax.Calculate).
    /// </summary>
    [SerializeField]
    protected float width = float.NaN;

    [SerializeField]
    protected float height = float.NaN;

    [SerializeField]
    protected float minWidth;

    [SerializeField]
    protected float minHeight;

    /// <summary>
    /// Infinity leaves the height unbounded until a maximum is set.
    /// </summary>
    [SerializeField]
    protected float maxHeight = Mathf.Infinity;

    [SerializeField]
    protected float maxWidth = Mathf.Infinity;

    /// <summary>
    /// Read only when marginMode is Integer. Left plus right and top plus bottom give the margin
    /// size that is subtracted in measure and arrange.
    /// </summary>
    [SerializeField]
    protected RectOffset margin = new RectOffset();

    /// <summary>
    /// Read only when marginMode is FloatingPoint. xMin and yMin serve as the left and top margins,
    /// and RectToSize adds xMax and yMax as the far-side amounts.
    /// </summary>
    [SerializeField]
    protected Rect marginFloat = new Rect();

    [SerializeField]
    protected UIElement.MarginModeType marginMode;

    /// <summary>
    /// Changing it remeasures the parent, since the placement it describes is laid out there.
    /// </summary>
    [SerializeField]
    protected UIDockPanel.DockType dock = UIDockPanel.DockType.Top;

    [SerializeField]
    protected UIElement.HorizontalOffsetType horizontalOffset;

    [SerializeField]
    protected UIElement.VerticalOffsetType verticalOffset;

    /// <summary>
    /// Changing either offset re-arranges the parent and re-renders this element.
    /// </summary>
    [SerializeField]
    protected float offsetX;

    [SerializeField]
    protected float offsetY;

    /// <summary>
    /// Row and column are zero-based cell indices. Changing them marks a UIGrid parent's cell
    /// structure dirty.
    /// </summary>
    [SerializeField]
    protected int row;

    [SerializeField]
    protected int column;

    /// <summary>
    /// The setters keep spans at least 1. A serialized value set outside them is not clamped here.
    /// </summary>
    [SerializeField]
    protected int rowSpan = 1;

    [SerializeField]
    protected int columnSpan = 1;

    [SerializeField]
    protected bool contributeToMeasure = true;

    /// <summary>
    /// Holds the angle, rotation, pivot, scale and offset that the transform-related properties
    /// forward to, and that Render and OnAngleChanged read.
    /// </summary>
    [SerializeField]
    protected UITransform renderTransform = new UITransform();

    [SerializeField]
    protected UIElement.ClipMethodType clipMethod;

    /// <summary>
    /// Result of the last measure: the content size plus margin, limited to the available size.
    /// DesiredSize reports zero in its place for Collapsed elements.
    /// </summary>
    protected Size _desiredSize = new Size();
    /// <summary>
    /// The content size before max-size and available-size clipping, without margin. ArrangeCore
    /// uses it when _clipped is set.
    /// </summary>
    protected Size _unclippedDesiredSize = new Size();
    /// <summary>
    /// The rectangle from the last Arrange. FinalRect and PreviousArrangeRect both return it.
    /// </summary>
    protected Rect _finalRect = new Rect();
    /// <summary>
    /// Size returned by ArrangeOverride. Render uses it to place the pivot.
    /// </summary>
    protected Size _renderSize = new Size();
    /// <summary>
    /// Top-left of the content within the parent's space, including the alignment offset and the
    /// leading margin.
    /// </summary>
    protected Vector2 _renderOffset = Vector2.zero;
    protected RectOffset _clipBorder = new RectOffset();

    /// <summary>
    /// Nearest UIElement ancestor in the transform tree. It is kept current by
    /// RefreshParentChildRelationships.
    /// </summary>
    protected UIElement parent;
    /// <summary>
    /// Nearest UIRoot ancestor, or this element if it is itself a UIRoot. It selects which
    /// UIManager queues are used.
    /// </summary>
    protected UIRoot root;

    /// <summary>
    /// Set by MeasureCore when the measured size had to be cut by max size or by available space.
    /// </summary>
    protected bool _clipped;

    protected Vector2[] _prevClipPolygon;

    //***** Private Variables *****//
    private Size _previousAvailableSize = new Size();

    /// <summary>
    /// Render size and offset from the previous arrange. ArrangeCore compares against them to
    /// decide whether the mesh must be rebuilt.
    /// </summary>
    private Size _prevRenderSize = new Size();
    private Vector2 _prevRenderOffset = new Vector2();

    /// <summary>
    /// A four-element array returned by reference from ClipRect, so callers see and share the same
    /// instance.
    /// </summary>
    private Vector2[] _clipRect = new Vector2[4];

    /// <summary>
    /// Starts as Invalid so the first Render sees a change in clip status.
    /// </summary>
    private UIClipper.ClipStatus _prevClipStatus = UIClipper.ClipStatus.Invalid;
    /// <summary>
    /// Starts at infinity so the first Render always writes localPosition. ResetPrevPosition
    /// restores this value.
    /// </summary>
    private Vector3 _prevPosition = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);

    /// <summary>
    /// Filled lazily from this.transform by OnAngleChanged, OnRotationChanged, OnScaleChanged and
    /// Render. Awake calls OnAngleChanged, so it is set from then on.
    /// </summary>
    private Transform _transform;

    /// <summary>
    /// Packs all CoreFlags bits for this element and is read and written only through ReadFlag and
    /// WriteFlag.
    /// </summary>
    private CoreFlags _coreFlags;

    // scratch variables
    protected MinMax _sMM = new MinMax();
    /// <summary>
    /// Scratch values reused across calls. Their contents only mean something inside the method
    /// that just filled them.
    /// </summary>
    protected Vector3 _sV3 = Vector3.zero;
    private Size _sArrangeSize = new Size();
    private Size _sUnclippedDesiredSize = new Size();
    private Size _sClientSize = new Size();
    private Size _sMarginSize = new Size();

    //***** Public Properties *****//
    public UIRoot UIRootOverride { get; set; }

    //***** Public Methods *****//
    public static event PropertyChangedEventHandler PropertyChanged = null;

    /// <summary>
    /// The event is static, so every subscriber receives every element's changes, with the element
    /// as sender and the property name as the key.
    /// </summary>
    public void NotifyPropertyChanged(string propertyName = "")
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// True when at least one handler is attached to the shared PropertyChanged event.
    /// </summary>
    public bool PropertyChangedIsValid
    {
        get
        {
            return PropertyChanged != null;
        }
    }

    /// <summary>
    /// Returns true if any bit of the given mask is set in _coreFlags.
    /// </summary>
    protected bool ReadFlag(CoreFlags field)
    {
        return ((_coreFlags & field) != 0);
    }

    /// <summary>
    /// Sets or clears the given bits and leaves all other bits unchanged.
    /// </summary>
    protected void WriteFlag(CoreFlags field, bool value)
    {
        if (value)
            _coreFlags |= field;
        else
            _coreFlags = _coreFlags & ~field;
    }

    /// <summary>
    /// Each of these flag properties reads or writes one CoreFlags bit. MeasureDirty and
    /// ArrangeDirty are also set by the Invalidate methods and cleared at the end of Measure and
    /// Arrange.
    /// </summary>
    protected bool MeasureDirty
    {
        get
        {
            return ReadFlag(CoreFlags.MeasureDirty);
        }

        set
        {
            WriteFlag(CoreFlags.MeasureDirty, value);
        }
    }

    protected bool ArrangeDirty
    {
        get
        {
            return ReadFlag(CoreFlags.ArrangeDirty);
        }

        set
        {
            WriteFlag(CoreFlags.ArrangeDirty, value);
        }
    }

    protected bool RenderDirty
    {
        get
        {
            return ReadFlag(CoreFlags.RenderDirty);
        }

        set
        {
            WriteFlag(CoreFlags.RenderDirty, value);
        }
    }

    protected bool MeshDirty
    {
        get
        {
            return ReadFlag(CoreFlags.MeshDirty);
        }

        set
        {
            WriteFlag(CoreFlags.MeshDirty, value);
        }
    }

    protected bool NeverMeasured
    {
        get
        {
            return ReadFlag(CoreFlags.NeverMeasured);
        }

        set
        {
            WriteFlag(CoreFlags.NeverMeasured, value);
        }
    }

    protected bool NeverArranged
    {
        get
        {
            return ReadFlag(CoreFlags.NeverArranged);
        }

        set
        {
            WriteFlag(CoreFlags.NeverArranged, value);
        }
    }

    protected bool MeasureInProgress
    {
        get
        {
            return ReadFlag(CoreFlags.MeasureInProgress);
        }

        set
        {
            WriteFlag(CoreFlags.MeasureInProgress, value);
        }
    }

    protected bool ArrangeInProgress
    {
        get
        {
            return ReadFlag(CoreFlags.ArrangeInProgress);
        }

        set
        {
            WriteFlag(CoreFlags.ArrangeInProgress, value);
        }
    }

    public bool InMeasureQueue
    {
        get
        {
            return ReadFlag(CoreFlags.InMeasureQueue);
        }

        set
        {
            WriteFlag(CoreFlags.InMeasureQueue, value);
        }
    }

    public bool InArrangeQueue
    {
        get
        {
            return ReadFlag(CoreFlags.InArrangeQueue);
        }

        set
        {
            WriteFlag(CoreFlags.InArrangeQueue, value);
        }
    }

    /// <summary>
    /// The valid properties are simply the negation of the matching dirty bits.
    /// </summary>
    public bool IsMeasureValid
    {
        get
        {
            return !(this.MeasureDirty);
        }
    }

    public bool IsArrangeValid
    {
        get
        {
            return !(this.ArrangeDirty);
        }
    }

    public bool IsRenderValid
    {
        get
        {
            return !(this.RenderDirty);
        }
    }


    /// <summary>
    /// Always marks measure dirty. It also queues the element with UIManager when queuing is
    /// allowed.
    /// </summary>
    public void InvalidateMeasure()
    {
        // Queues only an element that has been measured before, has a root, is not already queued
        // and is active in the hierarchy. For example, during Awake NeverMeasured is still set, so
        // only the dirty bit changes.
        if (!this.NeverMeasured
            && this.root
            && !this.InMeasureQueue
            && this.gameObject.activeInHierarchy)
        {
            UIManager.Instance.MeasureQueue(this.root).Add(this);
            this.InMeasureQueue = true;
        }

        this.MeasureDirty = true;
    }

    /// <summary>
    /// Same rules as InvalidateMeasure, but uses the root's arrange queue and the NeverArranged and
    /// InArrangeQueue bits.
    /// </summary>
    public void InvalidateArrange()
    {
        if (!this.NeverArranged
            && this.root
            && !this.InArrangeQueue
            && this.gameObject.activeInHierarchy)
        {
            UIManager.Instance.ArrangeQueue(this.root).Add(this);
            this.InArrangeQueue = true;
        }

        this.ArrangeDirty = true;
    }

    /// <summary>
    /// Render and mesh invalidation only set bits. Render checks them the next time it is called.
    /// </summary>
    public void InvalidateRender()
    {
        this.RenderDirty = true;
    }

    public void InvalidateMesh()
    {
        this.MeshDirty = true;
    }

    /// <summary>
    /// Applies each flag set in the mask to this element in a fixed order: measure, arrange,
    /// render, recursive render, then mesh.
    /// </summary>
    public void Invalidate(InvalidateFlags flags)
    {
        if ((flags & InvalidateFlags.Measure) != 0)
            this.InvalidateMeasure();

        if ((flags & InvalidateFlags.Arrange) != 0)
            this.InvalidateArrange();

        if ((flags & InvalidateFlags.Render) != 0)
            this.InvalidateRender();

        if ((flags & InvalidateFlags.RenderRecursive) != 0)
            this.InvalidateRenderRecursive();

        if ((flags & InvalidateFlags.Mesh) != 0)
            this.InvalidateMesh();

        // Parent flags are dropped without effect when there is no cached parent.
        if (this.parent)
        {
            if ((flags & InvalidateFlags.ParentMeasure) != 0)
                this.parent.InvalidateMeasure();

            if ((flags & InvalidateFlags.ParentArrange) != 0)
                this.parent.InvalidateArrange();

            if ((flags & InvalidateFlags.ParentRender) != 0)
                this.parent.InvalidateRender();
        }
    }

    /// <summary>
    /// Walks down the transform tree from this element, applying the flags and, by default,
    /// refreshing each element's parent and root cache.
    /// </summary>
    public void InvalidateRecursive(InvalidateFlags flags = InvalidateFlags.All, bool refreshRelationships = true)
    {
        UIElement.InvalidateRecursiveInternal(this.transform, flags, refreshRelationships);
    }

    //***** Public Properties *****//
    public Transform CachedTransform
    {
        // Null until the transform cache is first filled, which Awake does through OnAngleChanged.
        get
        {
            return _transform;
        }
    }

    public Vector2[] ClipRect
    {
        get
        {
            return _clipRect;
        }
    }

    /// <summary>
    /// A Collapsed element reports zero so that a parent measuring it leaves no space for it.
    /// </summary>
    public Size DesiredSize
    {
        get
        {
            if (this.visibility == UIElement.VisibilityType.Collapsed)
                return new Size(0.0f, 0.0f);

            return _desiredSize;
        }
    }

    public UITransform RenderTransform
    {
        get
        {
            return this.renderTransform;
        }
    }

    public Rect FinalRect
    {
        get
        {
            return _finalRect;
        }
    }

    /// <summary>
    /// The available size passed to the last Measure call that recorded it.
    /// </summary>
    public Size PreviousConstraint
    {
        get
        {
            return _previousAvailableSize;
        }
    }

    /// <summary>
    /// Returns the same field as FinalRect.
    /// </summary>
    public Rect PreviousArrangeRect
    {
        get
        {
            return _finalRect;
        }
    }

    public Size RenderSize
    {
        get
        {
            if (this.Visibility == UIElement.VisibilityType.Collapsed)
                return new Size(0.0f, 0.0f);

            return _renderSize;
        }
    }

    public Vector2 RenderOffset
    {
        get
        {
            return _renderOffset;
        }
    }

    public RectOffset ClipBorder
    {
        get
        {
            return _clipBorder;
        }
    }

    /// <summary>
    /// Setting this changes only the cached reference, not the transform hierarchy. The next
    /// RefreshParentChildRelationships replaces it.
    /// </summary>
    public UIElement Parent
    {
        get
        {
            return this.parent;
        }
        set
        {
            this.parent = value;
        }
    }

    /// <summary>
    /// Typed as UIElement, though the field always holds a UIRoot or null.
    /// </summary>
    public UIElement Root
    {
        get
        {
            return this.root;
        }
    }

    /// <summary>
    /// Each setter below returns early on an equal value, so no notification and no invalidation
    /// follow. Otherwise it stores the value and raises PropertyChanged with the property's name.
    /// </summary>
    public UIElement.VisibilityType Visibility
    {
        get
        {
            return this.visibility;
        }

        set
        {
            if (this.visibility == value)
                return;

            this.visibility = value;
            this.NotifyPropertyChanged("Visibility");
        }
    }

    public UIElement.HorizontalAlignmentType HorizontalAlignment
    {
        get
        {
            return this.horizontalAlignment;
        }

        set
        {
            if (this.horizontalAlignment == value)
                return;

            this.horizontalAlignment = value;
            this.NotifyPropertyChanged("HorizontalAlignment");
        }
    }

    public UIElement.VerticalAlignmentType VerticalAlignment
    {
        get
        {
            return this.verticalAlignment;
        }

        set
        {
            if (this.verticalAlignment == value)
                return;

            this.verticalAlignment = value;
            this.NotifyPropertyChanged("VerticalAlignment");
        }
    }

    public int ZIndex
    {
        get
        {
            return this.zIndex;
        }

        set
        {
            if (this.zIndex == value)
                return;

            this.zIndex = value;
            this.NotifyPropertyChanged("ZIndex");
        }
    }

    /// <summary>
    /// NaN never compares equal, so setting NaN over a NaN width still raises a notification and a
    /// remeasure.
    /// </summary>
    public float Width
    {
        get
        {
            return this.width;
        }

        set
        {
            if (this.width == value)
                return;

            this.width = value;
            this.NotifyPropertyChanged("Width");
        }
    }

    public float Height
    {
        get
        {
            return this.height;
        }

        set
        {
            if (this.height == value)
                return;

            this.height = value;
            this.NotifyPropertyChanged("Height");
        }
    }

    public float MinWidth
    {
        get
        {
            return this.minWidth;
        }

        set
        {
            if (this.minWidth == value)
                return;

            this.minWidth = value;
            this.NotifyPropertyChanged("MinWidth");
        }
    }

    public float MinHeight
    {
        get
        {
            return this.minHeight;
        }

        set
        {
            if (this.minHeight == value)
                return;

            this.minHeight = value;
            this.NotifyPropertyChanged("MinHeight");
        }
    }

    public float MaxWidth
    {
        get
        {
            return this.maxWidth;
        }

        set
        {
            if (this.maxWidth == value)
                return;

            this.maxWidth = value;
            this.NotifyPropertyChanged("MaxWidth");
        }
    }

    public float MaxHeight
    {
        get
        {
            return this.maxHeight;
        }

        set
        {
            if (this.maxHeight == value)
                return;

            this.maxHeight = value;
            this.NotifyPropertyChanged("MaxHeight");
        }
    }

    public UIElement.MarginModeType MarginMode
    {
        get
        {
            return this.marginMode;
        }
        set
        {
            if (this.marginMode == value)
                return;

            this.marginMode = value;
            this.NotifyPropertyChanged("MarginMode");
        }
    }

    /// <summary>
    /// Compares the four fields and then stores the given instance itself. Later edits to that
    /// RectOffset change this margin without raising a notification.
    /// </summary>
    public RectOffset Margin
    {
        get
        {
            return this.margin;
        }
        set
        {
            if ((this.margin.left == value.left) &&
                (this.margin.right == value.right) &&
                (this.margin.top == value.top) &&
                (this.margin.bottom == value.bottom))
            {
                return;
            }

            this.margin = value;
            this.NotifyPropertyChanged("Margin");
        }
    }

    /// <summary>
    /// Compares xMin, xMax, yMin and yMax, which are the values RectToSize reads.
    /// </summary>
    public Rect MarginFloat
    {
        get
        {
            return this.marginFloat;
        }
        set
        {
            if ((this.marginFloat.xMin == value.xMin) &&
                (this.marginFloat.xMax == value.xMax) &&
                (this.marginFloat.yMin == value.yMin) &&
                (this.marginFloat.yMax == value.yMax))
            {
                return;
            }

            this.marginFloat = value;
            this.NotifyPropertyChanged("MarginFloat");
        }
    }

    public UIDockPanel.DockType Dock
    {
        get
        {
            return this.dock;
        }
        set
        {
            if (this.dock == value)
                return;

            this.dock = value;
            this.NotifyPropertyChanged("Dock");
        }
    }

    public int Row
    {
        get
        {
            return this.row;
        }

        set
        {
            if (this.row == value)
                return;

            this.row = value;
            this.NotifyPropertyChanged("Row");
        }
    }

    public int Column
    {
        get
        {
            return this.column;
        }

        set
        {
            if (this.column == value)
                return;

            this.column = value;
            this.NotifyPropertyChanged("Column");
        }
    }

    /// <summary>
    /// The equality check runs before the clamp. Setting 0 while the span is 1 stores 1 but still
    /// notifies, which marks the grid dirty.
    /// </summary>
    public int RowSpan
    {
        get
        {
            return this.rowSpan;
        }

        set
        {
            if (this.rowSpan == value)
                return;

            this.rowSpan = Mathf.Max(1, value);
            this.NotifyPropertyChanged("RowSpan");
        }
    }

    /// <summary>
    /// Clamped to at least 1 in the same way as RowSpan.
    /// </summary>
    public int ColumnSpan
    {
        get
        {
            return this.columnSpan;
        }

        set
        {
            if (this.columnSpan == value)
                return;

            this.columnSpan = Mathf.Max(1, value);
            this.NotifyPropertyChanged("ColumnSpan");
        }
    }

    public bool ContributeToMeasure
    {
        get
        {
            return this.contributeToMeasure;
        }

        set
        {
            if (this.contributeToMeasure == value)
                return;

            this.contributeToMeasure = value;
            this.NotifyPropertyChanged("ContributeToMeasure");
        }
    }

    public UIElement.HorizontalOffsetType HorizontalOffset
    {
        get
        {
            return this.horizontalOffset;
        }
        set
        {
            if (this.horizontalOffset == value)
                return;

            this.horizontalOffset = value;
            this.NotifyPropertyChanged("HorizontalOffset");
        }
    }

    public UIElement.VerticalOffsetType VerticalOffset
    {
        get
        {
            return this.verticalOffset;
        }
        set
        {
            if (this.verticalOffset == value)
                return;

            this.verticalOffset = value;
            this.NotifyPropertyChanged("VerticalOffset");
        }
    }

    public float OffsetX
    {
        get
        {
            return this.offsetX;
        }

        set
        {
            if (this.offsetX == value)
                return;

            this.offsetX = value;
            this.NotifyPropertyChanged("OffsetX");
        }
    }

    public float OffsetY
    {
        get
        {
            return this.offsetY;
        }

        set
        {
            if (this.offsetY == value)
                return;

            this.offsetY = value;
            this.NotifyPropertyChanged("OffsetY");
        }
    }
     
    /// <summary>
    /// The transform properties below read and write fields of renderTransform directly. Their
    /// notifications drive the Transform updates in the static constructor.
    /// </summary>
    public float Angle
    {
        get
        {
            return this.RenderTransform.angle;
        }
        set
        {
            if (this.RenderTransform.angle == value)
                return;
            
            this.RenderTransform.angle = value;
            this.NotifyPropertyChanged("Angle");
        }
    }

    public Vector3 Rotation
    {
        get
        {
            return this.RenderTransform.rotation;
        }
        set
        {
            if (this.RenderTransform.rotation == value)
                return;
            
            this.RenderTransform.rotation = value;
            this.NotifyPropertyChanged("Rotation");
        }
    }

    public Vector2 Pivot
    {
        get
        {
            return this.RenderTransform.pivot;
        }
        set
        {
            if (this.RenderTransform.pivot == value)
                return;

            this.RenderTransform.pivot = value;
            this.NotifyPropertyChanged("Pivot");
        }
    }

    public Vector2 Scale
    {
        get 
        {
            return this.RenderTransform.scale;
        }
        set
        {
            if (this.RenderTransform.scale == value)
                return;

            this.RenderTransform.scale = value;
            this.NotifyPropertyChanged("Scale");
        }
    }

    public Vector2 Offset
    {
        get
        {
            return this.RenderTransform.offset;
        }
        set
        {
            if (this.RenderTransform.offset == value)
                return;

            this.RenderTransform.offset = value;
            this.NotifyPropertyChanged("Offset");
        }
    }

    /// <summary>
    /// The base element never clips its contents, and the setter discards the value.
    /// </summary>
    public virtual bool ClipContents
    {
        get
        {
            return false;
        }

        set
        {
        }
    }

    public UIElement.ClipMethodType ClipMethod
    {
        get
        {
            return this.clipMethod;
        }
        set
        {
            if (this.clipMethod == value)
                return;

            this.clipMethod = value;
            this.NotifyPropertyChanged("ClipMethod");
        }
    }

    /// <summary>
    /// Forces the next dirty Render to write localPosition even if the computed position matches
    /// the cached one.
    /// </summary>
    public void ResetPrevPosition()
    {
        _prevPosition = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
    }

    //***** Private Methods *****//
    private void InvalidateRenderRecursive()
    {
        UIElement.InvalidateRenderRecursiveInternal(this.transform);
    }

    /// <summary>
    /// Marks render dirty for each element, then recurses into its transform children. Descent
    /// stops at any transform with no UIElement, so elements below it are not reached.
    /// </summary>
    private static void InvalidateRenderRecursiveInternal(Transform t)
    {
        UIElement e = t.GetComponent<UIElement>();
        if (e)
        {
            e.RenderDirty = true;

            for (int i = 0, ic = t.childCount; i < ic; i++)
                UIElement.InvalidateRenderRecursiveInternal(t.GetChild(i));
        }
    }

    /// <summary>
    /// Same traversal as the render-only walk. At each element it applies Invalidate and, if asked,
    /// refreshes the parent and root cache before descending.
    /// </summary>
    private static void InvalidateRecursiveInternal(Transform t, InvalidateFlags flags, bool refreshRelationships)
    {
        UIElement e = t.GetComponent<UIElement>();
        if (e)
        {
            e.Invalidate(flags);

            if (refreshRelationships)
                e.RefreshParentChildRelationships();

            for (int i = 0, ic = t.childCount; i < ic; i++)
                UIElement.InvalidateRecursiveInternal(t.GetChild(i), flags, refreshRelationships);
        }
    }

    //***** Public Methods *****//
    static UIElement()
    {
        // setup static property change callback logic
        new PropertyChangedSubscriber<UIElement>("Visibility")
            .Do(x => x.OnVisibilityChanged());

        // Alignment is read only in ArrangeCore and ComputeAlignmentOffset, so changing it
        // re-arranges, re-renders and rebuilds the mesh without remeasuring.
        new PropertyChangedSubscriber<UIElement>("HorizontalAlignment")
            .Do(x => x.Invalidate(InvalidateFlags.Arrange | InvalidateFlags.Render | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("VerticalAlignment")
            .Do(x => x.Invalidate(InvalidateFlags.Arrange | InvalidateFlags.Render | InvalidateFlags.Mesh));

        // Dock placement is worked out by the parent, so the parent is remeasured along with this
        // element's mesh.
        new PropertyChangedSubscriber<UIElement>("Dock")
            .Do(x =>  x.Invalidate(InvalidateFlags.Mesh | InvalidateFlags.ParentMeasure));

        new PropertyChangedSubscriber<UIElement>("ZIndex")
            .Do(x => x.Invalidate(InvalidateFlags.Render));

        // Size inputs remeasure. Measure itself invalidates arrange, so arrange does not need a
        // separate flag here.
        new PropertyChangedSubscriber<UIElement>("Width")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("Height")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("MarginMode")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange | InvalidateFlags.Render | InvalidateFlags.Mesh));

        // Margin changes the desired size and the render offset, so measure and render are both
        // invalidated.
        new PropertyChangedSubscriber<UIElement>("Margin")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Render | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("MarginFloat")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Render | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("MinWidth")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("MinHeight")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("MaxWidth")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        new PropertyChangedSubscriber<UIElement>("MaxHeight")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        // Grid placement changes are handed to OnGridPropertyChanged, which acts only when the
        // parent is a UIGrid.
        new PropertyChangedSubscriber<UIElement>("Row")
            .Do(x => x.OnGridPropertyChanged());

        new PropertyChangedSubscriber<UIElement>("Column")
            .Do(x => x.OnGridPropertyChanged());

        new PropertyChangedSubscriber<UIElement>("RowSpan")
            .Do(x => x.OnGridPropertyChanged());

        new PropertyChangedSubscriber<UIElement>("ColumnSpan")
            .Do(x => x.OnGridPropertyChanged());

        new PropertyChangedSubscriber<UIElement>("ContributeToMeasure")
            .Do(x => x.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Mesh));

        // The offset type and the X/Y offsets are used when the parent arranges, so the parent is
        // re-arranged.
        new PropertyChangedSubscriber<UIElement>("HorizontalOffset")
            .Do(x => x.Invalidate(InvalidateFlags.Mesh | InvalidateFlags.ParentArrange));

        new PropertyChangedSubscriber<UIElement>("VerticalOffset")
            .Do(x => x.Invalidate(InvalidateFlags.Mesh | InvalidateFlags.ParentArrange));

        new PropertyChangedSubscriber<UIElement>("OffsetX")
            .Do(x => x.Invalidate(InvalidateFlags.ParentArrange | InvalidateFlags.Render));

        new PropertyChangedSubscriber<UIElement>("OffsetY")
            .Do(x => x.Invalidate(InvalidateFlags.ParentArrange | InvalidateFlags.Render));

        // Angle, rotation, pivot and scale re-render the whole subtree. Render places each child
        // using its parent's pivot and render size.
        new PropertyChangedSubscriber<UIElement>("Angle")
            .Do(x => x.Invalidate(InvalidateFlags.RenderRecursive));

        new PropertyChangedSubscriber<UIElement>("Rotation")
            .Do(x => x.Invalidate( InvalidateFlags.RenderRecursive));

        new PropertyChangedSubscriber<UIElement>("Pivot")
            .Do(x => x.Invalidate(InvalidateFlags.RenderRecursive));

        new PropertyChangedSubscriber<UIElement>("Scale")
            .Do(x => x.Invalidate(InvalidateFlags.RenderRecursive));

        // The render offset moves the element, and the parent's measure is invalidated along with
        // this element's render.
        new PropertyChangedSubscriber<UIElement>("Offset")
            .Do(x => x.Invalidate(InvalidateFlags.Render | InvalidateFlags.ParentMeasure));

        // A second action for Angle, and the ones that follow for Rotation and Scale, push the new
        // values into the Transform. These run in addition to the invalidations registered above.
        new PropertyChangedSubscriber<UIElement>("Angle")
            .Do(x => x.OnAngleChanged());

        new PropertyChangedSubscriber<UIElement>("Rotation")
            .Do(x => x.OnRotationChanged());

        new PropertyChangedSubscriber<UIElement>("Scale")
            .Do(x => x.OnScaleChanged());

        new PropertyChangedSubscriber<UIElement>("ClipMethod")
            .Do(x => x.Invalidate(InvalidateFlags.RenderRecursive));
    }

    /// <summary>
    /// NeverMeasured and NeverArranged are set first, so the invalidations that follow only set
    /// dirty bits and do not queue the element before it has a root.
    /// </summary>
    protected virtual void Awake()
    {
        this.NeverMeasured = true;
        this.NeverArranged = true;

        this.InvalidateMeasure();
        this.InvalidateArrange();
        this.InvalidateRender();
        this.InvalidateMesh();

        this.OnAngleChanged();
        this.OnScaleChanged();
    }

    /// <summary>
    /// Skips all setup while the root is deactivated. Otherwise it refreshes caches and visibility,
    /// then invalidates this element and its parent.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (this.root && this.root.Deactivated)
            return;

        // Resetting the clip status and the cached position makes the next Render recompute
        // clipping and write the position again.
        _prevClipStatus = UIClipper.ClipStatus.Invalid;
        _prevPosition = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);

        this.RefreshParentChildRelationships();

        if (this.parent)
        {
            // Copies the parent's first-layout state. A child enabled under an already laid-out
            // parent can then queue itself at once; under a parent that has never been laid out,
            // it waits for that first pass.
            this.NeverMeasured = this.parent.NeverMeasured;
            this.NeverArranged = this.parent.NeverArranged;

            // The base HasChild always returns false, so unless a subclass overrides it, the
            // parent always refreshes its relationships here.
            if (!this.parent.HasChild(this))
                this.parent.RefreshParentChildRelationships();
        }

        Renderer r = this.GetComponent<Renderer>();
        Collider c = this.GetComponent<Collider>();

        // Renderer and collider follow the visibility of the whole ancestor chain, not just this
        // element's own setting.
        bool visible = this.GetIsVisibleInHierarchy();

        if (r) r.enabled = visible;
        if (c) c.enabled = visible;

        this.Invalidate(InvalidateFlags.Measure | InvalidateFlags.Arrange | InvalidateFlags.Render | InvalidateFlags.Mesh | InvalidateFlags.ParentMeasure | InvalidateFlags.ParentArrange);

        this.OnAngleChanged();
        this.OnScaleChanged();
    }

    /// <summary>
    /// Takes the element out of both of its root's queues so that a disabled element is not
    /// measured or arranged from them. Nothing is removed when UIManager has no valid instance,
    /// when there is no root, or when the root is deactivated.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (UIManager.ValidInstance() && this.root && !this.root.Deactivated)
        {
            if (this.InMeasureQueue)
            {
                UIManager.Instance.MeasureQueue(this.root).Remove(this);
                this.InMeasureQueue = false;
            }
            if (this.InArrangeQueue)
            {
                UIManager.Instance.ArrangeQueue(this.root).Remove(this);
                this.InArrangeQueue = false;
            }
        }
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Walks up the transform tree. The first UIElement found becomes the parent, and the first
    /// UIRoot found becomes the root; the walk stops there.
    /// </summary>
    public virtual void RefreshParentChildRelationships()
    {
        // determine the nearest UIElement parent in the transform hierarchy, and use that as the cached parent
        Transform t = this.transform.parent;
        bool noParentYet = true;

        // Sets the dirty bit directly without queuing, so a later Measure on this element does the
        // work.
        this.MeasureDirty = true;

        while (t)
        {
            UIElement e = t.GetComponent<UIElement>();
            if (e)
            {
                if (noParentYet)
                {
                    if (this.parent != e)
                        this.parent = e;

                    noParentYet = false;
                }

                if (e is UIRoot)
                {
                    this.root = e as UIRoot;
                    return;
                }
            }
            t = t.parent;
        }

        // Leaves the parent unset when no UIElement ancestor exists at all.
        if (noParentYet)
            this.parent = null;

        // No UIRoot ancestor was found. The root is this element if it is a UIRoot, otherwise
        // null, which disables queuing.
        this.root = this as UIRoot;
    }

    /// <summary>
    /// The base element has no child list, so it always answers false.
    /// </summary>
    protected virtual bool HasChild(UIElement element)
    {
        return false;
    }

    public virtual void ResetAllEvents()
    {
    }

    /// <summary>
    /// Invalidates only when the measure is currently valid. An element that is already dirty is
    /// not queued again.
    /// </summary>
    protected virtual void OnChildDesiredSizeChanged(UIElement child)
    {
        if (this.IsMeasureValid)
        {
            this.InvalidateMeasure();
        }
    }

    /// <summary>
    /// True only if this element and every cached ancestor are Visible. A Hidden or Collapsed
    /// ancestor makes the whole branch invisible.
    /// </summary>
    public bool GetIsVisibleInHierarchy()
    {
        if (this.visibility != UIElement.VisibilityType.Visible)
            return false;

        UIElement p = this.parent;
        while (p)
        {
            if (p.Visibility != UIElement.VisibilityType.Visible)
                return false;

            p = p.parent;
        }

        return true;
    }
    
    /// <summary>
    /// Becoming Visible turns the subtree on only if all ancestors are visible. Becoming Hidden or
    /// Collapsed turns the subtree off in every case.
    /// </summary>
    protected void OnVisibilityChanged()
    {
        if (this.visibility == UIElement.VisibilityType.Visible)
        {
            UIElement p = this.parent;
            bool parentsVisible = true;

            while (p)
            {
                if (p.Visibility != UIElement.VisibilityType.Visible)
                {
                    parentsVisible = false;
                    break;
                }

                p = p.parent;
            }

            if (parentsVisible)
                OnVisibilityChangedRecursive(true);
        }
        else
        {
            OnVisibilityChangedRecursive(false);
        }

        // The parent is told that this child's desired size changed, since DesiredSize reports
        // zero when Collapsed. The parent's measure is then invalidated as well.
        if (this.parent != null)
        {
            this.parent.OnChildDesiredSizeChanged(this);
        }

        this.Invalidate(InvalidateFlags.Render | InvalidateFlags.ParentMeasure);
    }

    /// <summary>
    /// Enables or disables the renderer and collider on this element and on UIElements below it.
    /// Turning on also marks the mesh dirty so it is rebuilt.
    /// </summary>
    protected void OnVisibilityChangedRecursive(bool state)
    {
        // When enabling, the walk stops at any element that is not Visible itself, so its subtree
        // stays disabled.
        if (state && (this.Visibility != VisibilityType.Visible))
            return;

        if (state)
            this.InvalidateMesh();

        // Only direct transform children that carry a UIElement are visited. Objects below a child
        // without one are not reached.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            UIElement e = this.transform.GetChild(i).GetComponent<UIElement>();
            if (e)
            {
                e.OnVisibilityChangedRecursive(state);
            }
        }

        Renderer r = this.GetComponent<Renderer>();
        Collider c = this.GetComponent<Collider>();

        if (r)
            r.enabled = state;

        if (c)
            c.enabled = state;
    }

    /// <summary>
    /// Marks the parent grid's cell structure dirty and invalidates its measure, so the grid
    /// rebuilds its cells before placing this element.
    /// </summary>
    protected void OnGridPropertyChanged()
    {
        UIGrid g = this.parent as UIGrid;

        if (g != null)
        {
            g.CellsStructureDirty = true;
            g.Invalidate(UIElement.InvalidateFlags.Measure);
        }
    }

    /// <summary>
    /// Writes the negated rotation to localEulerAngles and subtracts the angle on Z. For example, a
    /// rotation of (0, 0, 10) with an angle of 30 gives (0, 0, -40).
    /// </summary>
    protected void OnAngleChanged()
    {
        if (_transform == null)
            _transform = this.transform;

        _sV3.Set(-renderTransform.rotation.x, -renderTransform.rotation.y, -renderTransform.rotation.z - renderTransform.angle);
        _transform.localEulerAngles = _sV3;
    }

    /// <summary>
    /// Computes the same Euler angles as OnAngleChanged, so a change to either rotation or angle
    /// yields the combined result.
    /// </summary>
    protected void OnRotationChanged()
    {
        if (_transform == null)
            _transform = this.transform;

        _sV3.Set(-renderTransform.rotation.x, -renderTransform.rotation.y, -renderTransform.rotation.z - renderTransform.angle);
        _transform.localEulerAngles = _sV3;
    }

    /// <summary>
    /// Copies the 2D scale into localScale with Z fixed at 1, then invalidates render.
    /// </summary>
    protected void OnScaleChanged()
    {
        if (_transform == null)
            _transform = this.transform;

        _sV3.Set(renderTransform.scale.x, renderTransform.scale.y, 1);
        _transform.localScale = _sV3;
        this.Invalidate(InvalidateFlags.Render);
    }

    /// <summary>
    /// Both shadow helpers do nothing when the GameObject has no Renderer.
    /// </summary>
    protected void OnCastShadowsChanged(bool cast)
    {
        Renderer r = this.GetComponent<Renderer>();

        if (r)
            r.castShadows = cast;
    }

    protected void OnReceiveShadowsChanged(bool receive)
    {
        Renderer r = this.GetComponent<Renderer>();

        if (r)
            r.receiveShadows = receive;
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Runs the per-frame Update logic on demand, outside Unity's own call.
    /// </summary>
    public void ForceUpdate()
    {
        this.Update();
    }

    /// <summary>
    /// Recomputes the desired size only when it is dirty, has never been measured, or the available
    /// size differs from the last recorded constraint.
    /// </summary>
    public void Measure(Size availableSize)
    {
        bool constraintChanged = availableSize.width != _previousAvailableSize.width ||
                   availableSize.height != _previousAvailableSize.height;

        // A Collapsed element leaves the queue without measuring. If the constraint changed, it
        // stays dirty so that a remeasure happens once it is no longer collapsed.
        if (this.visibility == UIElement.VisibilityType.Collapsed)
        {
            if (this.root)
            {
               UIManager.Instance.MeasureQueue(this.root).Remove(this);
               this.InMeasureQueue = false;
            }

            if (constraintChanged)
            {
                this.MeasureDirty = true;
                _previousAvailableSize = availableSize;
            }

            return;
        }

        // Nothing changed since the last measure, so the cached desired size stands.
        if (this.IsMeasureValid && !this.NeverMeasured && !constraintChanged)
            return;

        // Any real measure is followed by an arrange, so arrange is invalidated before the work
        // starts.
        this.InvalidateArrange();
        this.NeverMeasured = false;
        this.MeasureInProgress = true;

        // A new Size is built from the old values, so writes to _desiredSize inside MeasureCore do
        // not change this snapshot.
        Size previousDesiredSize = new Size(this._desiredSize.width, this._desiredSize.height);

        this.MeasureCore(availableSize);
        
        _previousAvailableSize = availableSize;

        this.MeasureInProgress = false;
        this.MeasureDirty = false;

        // Measuring directly satisfies the queued request, so the element is removed from its
        // root's measure queue.
        if (this.root)
        {
            UIManager.Instance.MeasureQueue(this.root).Remove(this);
            this.InMeasureQueue = false;
        }

        // Only a change in desired size propagates upward. This avoids remeasuring the parent when
        // the result is the same.
        if ((this._desiredSize != previousDesiredSize) && this.parent)
        {
            this.parent.OnChildDesiredSizeChanged(this);
        }
    }

    /// <summary>
    /// Subtracts the margin, clamps to the MinMax limits, asks MeasureOverride for the content
    /// size, then clips it. For example, with 200×100 available, an adjusted margin of 10×20, no
    /// explicit size and a content result of 50×30, the constraint is 190×80 and the desired size
    /// is 60×50.
    /// </summary>
    protected virtual void MeasureCore(Size availableSize)
    {
        if (this.marginMode == UIElement.MarginModeType.Integer)
        {
            UIUtility.AdjustForDefinition(this.RectOffsetToSize(this.margin), ref _sMarginSize);
        }
        else
        {
            UIUtility.AdjustForDefinition(this.RectToSize(this.marginFloat), ref _sMarginSize);
        }

        // The margin cannot push the constraint below zero. For example, 200 wide with a margin of
        // 250 gives 0.
        Size constrained = new Size(Mathf.Max(0.0f, availableSize.width - _sMarginSize.width), Mathf.Max(0.0f, availableSize.height - _sMarginSize.height));

        _sMM.Calculate(this);
        
        // The constraint passed to the content always lies within the element's own limits. With
        // Width 50 the content is offered exactly 50.
        constrained.width = Mathf.Max(_sMM.minWidth, Mathf.Min(constrained.width, _sMM.maxWidth));
        constrained.height = Mathf.Max(_sMM.minHeight, Mathf.Min(constrained.height, _sMM.maxHeight));

        Size measured = this.MeasureOverride(constrained);

        // The content never reports less than the minimum size.
        measured.width = Mathf.Max(measured.width, _sMM.minWidth);
        measured.height = Mathf.Max(measured.height, _sMM.minHeight);

        // The unclipped size is recorded before the max and available-size cuts, so ArrangeCore
        // can still use the content's full size.
        _clipped = false;
        _unclippedDesiredSize = measured;

        // For example, content measuring 300 wide with MaxWidth 100 is cut to 100, and the element
        // is marked clipped.
        if (measured.width > _sMM.maxWidth)
        {
            measured.width = _sMM.maxWidth;
            _clipped = true;
        }

        if (measured.height > _sMM.maxHeight)
        {
            measured.height = _sMM.maxHeight;
            _clipped = true;
        }

        // The margin is added back, and the total is limited to what was offered.
        Size withMargin = new Size(measured.width + _sMarginSize.width, measured.height + _sMarginSize.height);

        if (withMargin.width > availableSize.width)
        {
            withMargin.width = availableSize.width;
            _clipped = true;
        }

        if (withMargin.height > availableSize.height)
        {
            withMargin.height = availableSize.height;
            _clipped = true;
        }

        _desiredSize.width = Mathf.Max(0.0f, withMargin.width);
        _desiredSize.height = Mathf.Max(0.0f, withMargin.height);
    }

    /// <summary>
    /// The base element has no content, so its content size is zero and only the min sizes and
    /// margin apply.
    /// </summary>
    protected virtual Size MeasureOverride(Size constrainedSize)
    {
        return new Size(0.0f, 0.0f);
    }

    /// <summary>
    /// Fits the element into finalRect when arrange is dirty, the element has never been arranged,
    /// or the rectangle moved or resized. The rectangle is then stored as FinalRect.
    /// </summary>
    public void Arrange(Rect finalRect)
    {
        if (this.visibility == UIElement.VisibilityType.Collapsed)
        {
            if (this.root)
            {
                UIManager.Instance.ArrangeQueue(this.root).Remove(this);
                this.InArrangeQueue = false;
            }

            // A Collapsed element only records the rectangle. Its render size and offset stay as
            // they were.
            _finalRect = finalRect;
            return;
        }

        // Position and size both count as changes, so moving a parent's slot re-arranges the
        // element even if its size stayed the same.
        bool rectChanged = finalRect.width != _finalRect.width ||
                   finalRect.height != _finalRect.height ||
                   finalRect.x != _finalRect.x ||
                   finalRect.y != _finalRect.y;

        if (this.IsArrangeValid && !(this.NeverArranged) && !rectChanged)
            return;

        this.NeverArranged = false;
        this.ArrangeInProgress = true;

        // The render size is copied before ArrangeCore so a change can be detected afterwards.
        Size prev = new Size(this._renderSize.width, this._renderSize.height);
        this.ArrangeCore(ref finalRect);

        this.ArrangeInProgress = false;
        this.ArrangeDirty = false;

        if (this.root)
        {
            UIManager.Instance.ArrangeQueue(this.root).Remove(this);
            this.InArrangeQueue = false;
        }

        // Render is invalidated when the arrange produced a different render size.
        if (this.NeverArranged
            || prev.width != _renderSize.width
            || prev.height != _renderSize.height)
        {
            this.Invalidate(InvalidateFlags.Render);
        }

        // Stored after ArrangeCore, which takes the rectangle by ref and so may adjust it in a
        // subclass.
        _finalRect = finalRect;
    }

    /// <summary>
    /// Chooses the arranged size from the slot minus the margin, never smaller than the unclipped
    /// content size, capped by max size. It then aligns the content within the client area to get
    /// the render offset.
    /// </summary>
    protected virtual void ArrangeCore(ref Rect finalRect)
    {
        if (this.marginMode == UIElement.MarginModeType.Integer)
        {
            UIUtility.AdjustForDefinition(this.RectOffsetToSize(this.margin), ref _sMarginSize);
        }
        else
        {
            UIUtility.AdjustForDefinition(this.RectToSize(this.marginFloat), ref _sMarginSize);
        }

        // For example, a 200-wide slot with a 10-wide margin leaves 190 before the content size is
        // considered.
        _sArrangeSize.width = Mathf.Max(0.0f, finalRect.width - _sMarginSize.width);
        _sArrangeSize.height = Mathf.Max(0.0f, finalRect.height - _sMarginSize.height);

        // When measure did not clip, the desired size minus margin is the content size. When it
        // did clip, the content's original measured size is used, so arrange can still give it
        // full space.
        if (_clipped == false)
        {
            _sUnclippedDesiredSize.width = Mathf.Max(0.0f, _desiredSize.width - _sMarginSize.width);
            _sUnclippedDesiredSize.height = Mathf.Max(0.0f, _desiredSize.height - _sMarginSize.height);
        }
        else
        {
            _sUnclippedDesiredSize = _unclippedDesiredSize;
        }

        if (_sArrangeSize.width < _sUnclippedDesiredSize.width)
            _sArrangeSize.width = _sUnclippedDesiredSize.width;

        if (_sArrangeSize.height < _sUnclippedDesiredSize.height)
            _sArrangeSize.height = _sUnclippedDesiredSize.height;

        // A non-stretch alignment uses exactly the content size. For example, with a 190 slot and
        // 50-wide content, Left alignment arranges 50 and Stretch arranges 190.
        if (this.horizontalAlignment != UIElement.HorizontalAlignmentType.Stretch)
            _sArrangeSize.width = _sUnclippedDesiredSize.width;

        if (this.verticalAlignment != UIElement.VerticalAlignmentType.Stretch)
            _sArrangeSize.height = _sUnclippedDesiredSize.height;

        _sMM.Calculate(this);

        // The cap is the larger of the content size and the max width, so a max smaller than the
        // content never shrinks it. For example, content 50 with MaxWidth 40 keeps 50, while a
        // slot of 190 with MaxWidth 100 becomes 100.
        float limit = Mathf.Max(_sUnclippedDesiredSize.width, _sMM.maxWidth);

        if (limit < _sArrangeSize.width)
            _sArrangeSize.width = limit;

        limit = Mathf.Max(_sUnclippedDesiredSize.height, _sMM.maxHeight);

        if (limit < _sArrangeSize.height)
            _sArrangeSize.height = limit;

        // The subclass may return a size other than the one offered. What it returns becomes the
        // render size.
        Size finalSize = this.ArrangeOverride(_sArrangeSize);

        _renderSize.width = finalSize.width;
        _renderSize.height = finalSize.height;

        // The client area is the full slot minus the margin, not the capped arrange size, so
        // alignment positions the content inside the whole slot.
        _sClientSize.width = Mathf.Max(0.0f, finalRect.width - _sMarginSize.width);
        _sClientSize.height = Mathf.Max(0.0f, finalRect.height - _sMarginSize.height);

        Vector2 offset = this.ComputeAlignmentOffset(_sClientSize, finalSize);

        // The leading margin (left and top) moves the content, in addition to the slot position
        // and the alignment offset.
        if (this.marginMode == UIElement.MarginModeType.Integer)
        {
            offset.x += finalRect.x + UIUtility.AdjustForDefinition(this.margin.left);
            offset.y += finalRect.y + UIUtility.AdjustForDefinition(this.margin.top);
        }
        else
        {
            offset.x += finalRect.x + UIUtility.AdjustForDefinition(this.marginFloat.xMin);
            offset.y += finalRect.y + UIUtility.AdjustForDefinition(this.marginFloat.yMin);
        }

        _renderOffset.x = offset.x;
        _renderOffset.y = offset.y;

        // Render is always invalidated after an arrange. The mesh is invalidated only when the
        // size or offset really changed.
        this.InvalidateRender();

        if (_renderSize != _prevRenderSize || _renderOffset != _prevRenderOffset)
        {
            this.InvalidateMesh();
        }

        _prevRenderSize = new Size(_renderSize.width, _renderSize.height);
        _prevRenderOffset = _renderOffset;
    }

    /// <summary>
    /// The base element takes whatever size it is offered.
    /// </summary>
    protected virtual Size ArrangeOverride(Size finalSize)
    {
        return finalSize;
    }

    /// <summary>
    /// Adds opposite sides, so the left, right, top and bottom margins 5, 5, 10 and 10 become
    /// 10×20.
    /// </summary>
    protected Size RectOffsetToSize(RectOffset rect)
    {
        return new Size((float)(rect.left + rect.right), (float)(rect.top + rect.bottom));
    }

    /// <summary>
    /// Adds xMin with xMax and yMin with yMax, treating each pair as two margins rather than as
    /// Rect edges.
    /// </summary>
    protected Size RectToSize(Rect rect)
    {
        return new Size(rect.xMin + rect.xMax, rect.yMin + rect.yMax);
    }

    /// <summary>
    /// Returns how far to shift content of inkSize inside clientSize. For example, with client 190
    /// and ink 50, Left gives 0, Center and a fitting Stretch give 70, and Right gives 140.
    /// </summary>
    private Vector2 ComputeAlignmentOffset(Size clientSize, Size inkSize)
    {
        Vector2 offset = Vector2.zero;

        UIElement.HorizontalAlignmentType h = this.horizontalAlignment;
        UIElement.VerticalAlignmentType v = this.verticalAlignment;

        // Stretch content larger than the client is left- or top-aligned, so it overflows only on
        // the far side. Centring it would give a negative offset.
        if (h == UIElement.HorizontalAlignmentType.Stretch && inkSize.width > clientSize.width)
        {
            h = UIElement.HorizontalAlignmentType.Left;
        }

        if (v == UIElement.VerticalAlignmentType.Stretch && inkSize.height > clientSize.height)
        {
            v = UIElement.VerticalAlignmentType.Top;
        }


        if (h == UIElement.HorizontalAlignmentType.Center || h == UIElement.HorizontalAlignmentType.Stretch)
        {
            offset.x = (clientSize.width - inkSize.width) * 0.5f;
        }
        else if (h == UIElement.HorizontalAlignmentType.Right)
        {
            offset.x = clientSize.width - inkSize.width;
        }
        else
        {
            offset.x = 0.0f;
        }

        if (v == UIElement.VerticalAlignmentType.Center || v == UIElement.VerticalAlignmentType.Stretch)
        {
            offset.y = (clientSize.height - inkSize.height) * 0.5f;
        }
        else if (v == UIElement.VerticalAlignmentType.Bottom)
        {
            offset.y = clientSize.height - inkSize.height;
        }
        else
        {
            offset.y = 0.0f;
        }

        return offset;
    }

    /// <summary>
    /// When render is dirty, it recomputes the local position and clip status, then runs
    /// RenderOverride and, when needed, BuildMesh. Inactive objects are skipped unless
    /// allowInactive is set.
    /// </summary>
    public void Render(bool allowInactive = false)
    {
        if (!(this.gameObject.activeInHierarchy || allowInactive))
            return;

        // Without a dirty render, the last clip status is reused, so clean elements skip the clip
        // test.
        UIClipper.ClipStatus clipStatus = _prevClipStatus;

        if (this.RenderDirty)
        {
            _sV3.Set(_renderOffset.x, _renderOffset.y, 0.0f);

            // The transform origin sits at the pivot. For example, pivot 0.5 on a 100-wide element
            // adds 50 to the offset.
            _sV3.x += renderTransform.pivot.x * _renderSize.width;
            _sV3.y += renderTransform.pivot.y * _renderSize.height;

            // The parent's Transform is also at its own pivot, so the parent's pivot distance is
            // subtracted to express the position relative to it.
            if (parent)
            {
                _sV3.x -= parent.renderTransform.pivot.x * parent._renderSize.width;
                _sV3.y -= parent.renderTransform.pivot.y * parent._renderSize.height;
            }

            _sV3.x += UIUtility.AdjustForDefinition(this.renderTransform.offset.x);
            _sV3.y += UIUtility.AdjustForDefinition(this.renderTransform.offset.y);

            if (_transform == null)
                _transform = this.transform;

            // Layout Y grows downward but the Transform's Y grows upward, so it is negated. A
            // higher zIndex gives a more negative local Z, scaled by ZIndexScaling.
            _sV3.y = -_sV3.y;
            _sV3.z = -zIndex * UIManager.Instance.ZIndexScaling;

            // localPosition is written only when the value differs from the one last written.
            if (_sV3 != _prevPosition)
            {
                _transform.localPosition = _sV3;
                _prevPosition = _sV3;
            }

            // When UIManager needs no clipping, the status is None and the clip polygon is not
            // consulted.
            if (UIManager.Instance.NeedsClipping())
            {
                clipStatus = UIClipper.CalculateClipStatus(this, UIManager.Instance.GetClipPolygon());
            }
            else
            {
                clipStatus = UIClipper.ClipStatus.None;
            }
        }

        // RenderOverride is skipped only when the element is totally clipped now and was totally
        // clipped before.
        if (clipStatus != UIClipper.ClipStatus.Total || clipStatus != _prevClipStatus)
        {
            this.RenderOverride();
        }

        // The mesh is rebuilt when it is dirty, when clipping is partial, or when the clip status
        // changed. After that, the status is saved and both dirty bits are cleared.
        if (this.RenderDirty || this.MeshDirty)
        {
            if (clipStatus == UIClipper.ClipStatus.Partial || clipStatus != _prevClipStatus || this.MeshDirty)
            {
                this.BuildMesh(clipStatus);
            }

            _prevClipStatus = clipStatus;
            this.RenderDirty = false;
            this.MeshDirty = false;
        }
    }

    /// <summary>
    /// Both render hooks are empty in the base element, which draws nothing itself.
    /// </summary>
    protected virtual void RenderOverride()
    {
    }

    protected virtual void BuildMesh(UIClipper.ClipStatus clipStatus)
    {
    }

    /// <summary>
    /// Makes a new GameObject, adds a T component to it, and hands it to the parent's AddChild when
    /// a parent is given. Unity runs the component's Awake during AddComponent.
    /// </summary>
    public static T Create<T>(T parent) where T : UIElement
    {
        GameObject o = new GameObject();
        T e = null;

        if (o)
        {
            e = o.AddComponent<T>();
            if (parent)
                parent.AddChild(e);
        }

        return e;
    }
    
    /// <summary>
    /// Refreshes the parent and root cache for the added element and every UIElement below it,
    /// inactive ones included. It then resets the child's cached position, refreshes this element
    /// and queues it for measuring.
    /// </summary>
    public virtual void AddChild(UIElement childToAdd)
    {
        if (childToAdd)
        {
            UIElement[] children = childToAdd.GetComponentsInChildren<UIElement>(true);

            foreach (UIElement child in children)
            {
                child.RefreshParentChildRelationships();
            }

            childToAdd.ResetPrevPosition();
        }

        this.RefreshParentChildRelationships();

        // The measure queue is used only when this element has a root and is active in the
        // hierarchy.
        if (this.root && this.gameObject.activeInHierarchy)
        {
            UIManager.Instance.MeasureQueue(this.root).Add(this);
            this.InMeasureQueue = true;
        }
    }
    
    /// <summary>
    /// Clears the child's cached parent and moves its transform to the top of the scene before this
    /// element's relationships are refreshed.
    /// </summary>
    public virtual void RemoveChild(UIElement childToRemove)
    {
        if (childToRemove)
        {
            childToRemove.parent = null;
            childToRemove.transform.parent = null;
        }

        this.RefreshParentChildRelationships();
    }
    
    /// <summary>
    /// Detaches the child first, then hands its GameObject to Unity's Destroy, which removes it at
    /// the end of the frame.
    /// </summary>
    public virtual void DestroyChild(UIElement childToDestroy)
    {
        if (childToDestroy)
        {
            this.RemoveChild(childToDestroy);
            GameObject.Destroy(childToDestroy.gameObject);
        }
    }

    /// <summary>
    /// The base version only queues this element for arranging when it has a root and is active in
    /// the hierarchy.
    /// </summary>
    public virtual void ReOrderChildren(int[] order)
    {
        if (this.root && this.gameObject.activeInHierarchy)
        {
            UIManager.Instance.ArrangeQueue(this.root).Add(this);
            this.InArrangeQueue = true;
        }
    }
    protected virtual void OnDrawGizmosSelected()
    {
    }
}
