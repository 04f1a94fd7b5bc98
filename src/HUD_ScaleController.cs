/*
 * Each frame copies this transform's local x and/or y scale, as chosen by useX and useY, into
 * UIElementComp.Scale; UIElementComp must be set before Update.
 */
using UnityEngine;

public class HUD_ScaleController : MonoBehaviour
{
    public UIElement UIElementComp;

    public bool useX;
    public bool useY;

	// Use this for initialization
	void Start ()
    {
	
	}
    public void SetNewElement( UIElement uiElement )
    {
        this.UIElementComp = uiElement;
    }

	// Update is called once per frame
	void Update ()
    {
        Vector2 scale = this.UIElementComp.Scale;
        if (useX)
            scale.x = this.transform.localScale.x;
        if (useY)
            scale.y = this.transform.localScale.y;
        this.UIElementComp.Scale = scale;
	}
}
