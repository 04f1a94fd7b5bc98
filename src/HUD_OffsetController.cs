using UnityEngine;

/// <summary>
/// Every frame, once a UIElement with a root is set, rewrites that element's offset on the chosen
/// axes from this transform's local position, scaled by the root's size after LimitSize.
/// </summary>
public sealed class HUD_OffsetController : MonoBehaviour {
    public UIElement UIElementComp;

    public  bool    useX = false;
    public  bool    useY = false;

	// Use this for initialization
	void Start () 
    {
	}

    public void SetNewElement(UIElement uiElement)
    {
        UIElementComp = uiElement;
    }

	// Update is called once per frame
	void Update () 
    {
        if (UIElementComp == null)
        {
            return;
        }

        if (UIElementComp.Root == null)
        {
            return;
        }

        UIElement.Size actual = UIElementComp.Root.RenderSize;
        // Casts Root to UIRoot, so it throws if the root is some other UIElement type.
        UIElement.Size size = ((UIRoot)UIElementComp.Root).LimitSize(actual.width, actual.height);

        Vector2 offset = UIElementComp.Offset;

        if (useX)
        {
            // localPosition.x is multiplied by the limited width divided by
            // UIUtility.AdjustForDefinition(1). Axes that are not enabled keep their existing
            // offset.
            offset.x = (size.width / UIUtility.AdjustForDefinition(1) * transform.localPosition.x);
        }

        if (useY)
        {
            offset.y = (size.height / UIUtility.AdjustForDefinition(1) * transform.localPosition.y);
        }

        UIElementComp.Offset = offset;
	}
}
