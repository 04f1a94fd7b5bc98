using UnityEngine;
using System.Collections.Generic;

// Controls communication between the UI system and the broader engine it operates in.
// This manager understands world space, as well as how to map input from the 3D environment into the UI space.
[ExecuteInEditMode]
public sealed class UIManager : MonoSingletonAuto<UIManager>
{
	#region Unity Inspector Variables

	[SerializeField]
	private UIDefinition definition = UIDefinition.Invalid;
	
	public bool showGridGizmo = false;
	#endregion
	
	// Defines a scalar value to compensate for changes in screen resolution.
	private float definitionScalar = 1.0f;

	private float zIndexScaling = 1.0f;
	
	
	// List of elements needing to be measured or arranged in the hierarchy.
	private Dictionary<UIRoot, List<UIElement>> measureQueue = new Dictionary<UIRoot, List<UIElement>>();
	private Dictionary<UIRoot, List<UIElement>> arrangeQueue = new Dictionary<UIRoot, List<UIElement>>();
	
	private bool processControlEvents = true;
	
	public static bool ProcessControlEvents
	{
		get { return MonoSingletonAuto<UIManager>.Instance.processControlEvents; }
		set { MonoSingletonAuto<UIManager>.Instance.processControlEvents = value; }
	}
	
	public float ZIndexScaling
	{
		get { return zIndexScaling; }
		set
		{
			if (zIndexScaling != value)
			{
				zIndexScaling = value;
			}
		}
	}

	// Mutators
	public UIDefinition Definition
	{
		get
		{
			// Invalid marks a definition not yet worked out. Reading this property computes it
			// lazily, even before Awake.
			if (definition == UIDefinition.Invalid)
			{
				// Calculate using current resolution to save some work.
				CalculateDefinition();
			}
			
			return definition;
		}
	}
	
	public float DefinitionScalar
	{
		get { return definitionScalar; }
	}

	private Stack<Vector2[]> clippingStack;
	
	public Stack<Vector2[]> ClippingStack
	{
		get
		{
			if (clippingStack == null)
			{
				clippingStack = new Stack<Vector2[]>();
			}
			
			return clippingStack;
		}
	}

	/// <summary>
	/// Creates an empty queue the first time a root asks for one. Roots should call
	/// DestroyMeasureQueue when done, or the entry stays.
	/// </summary>
	public List<UIElement> MeasureQueue(UIRoot root)
	{
		if (!measureQueue.ContainsKey(root))
		{
			measureQueue[root] = new List<UIElement>();
		}
	
		return measureQueue[root];
	}
	
	public List<UIElement> ArrangeQueue(UIRoot root)
	{
		if (!arrangeQueue.ContainsKey(root))
		{
			arrangeQueue[root] = new List<UIElement>();
		}

		return arrangeQueue[root];
	}
	
	public void DestroyMeasureQueue(UIRoot root)
	{
		if (measureQueue.ContainsKey(root))
		{
			measureQueue.Remove(root);
		}
	}
	
	public void DestroyArrangeQueue(UIRoot root)
	{
		if (arrangeQueue.ContainsKey(root))
		{
			arrangeQueue.Remove(root);
		}
	}

	// Returns polygon describing the current clipping region or null if not clipping.
	public Vector2[] GetClipPolygon()
	{
		// Returns the top of the stack, meaning the innermost clip region pushed.
		if (NeedsClipping())
		{
			return clippingStack.Peek();
		}
		else
		{
			return null;
		}
	}

	public bool NeedsClipping()
	{
		return ClippingStack.Count > 0;
	}
	
	public void Awake()
	{
		CalculateDefinition();
		
		// Enable processing of UI controls by default.
		ProcessControlEvents = true;
	}

	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// Always resolves to SD with a scale of 1, whatever the screen resolution.
	/// </summary>
	private void CalculateDefinition()
	{
		definition = UIDefinition.SD;
		definitionScalar = 1.0f;
	}
}
