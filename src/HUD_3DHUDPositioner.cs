using UnityEngine;

/// <summary>
/// This class is responsible for optimising and positioning any 3D HUD objects that are on the screen
/// </summary>
public class HUD_3DHUDPositioner : MonoBehaviour
{
    // position of this element on the screen where 0,0 is bottom left and 1,1 is top right in normalised values
    public float normalisedPositionX, normalisedPositionY;
    
    // if you want to move this towards or away from the camera (in world space z axis)
    public float zOffset;
    
    // how much bigger do we want this hud element to be
    public float normalisedScale;
		
    // allow this object to have a small adjust to overlap it's sibblings (eg: title text)
    public Vector3 vOverlapAdjust;
	
	
    // used for scale mapping
    public Bounds HUDbounds;
    /// <summary>
    /// Once set, the bounds are never recomputed, so meshes added later do not change the scale.
    /// </summary>
    protected bool foundHUDBounds;

    private float prevNormalisedPositionX, prevNormalisedPositionY, prevNormalisedScale;
    private int screenWidth, screenHeight;

    private Vector3 worldTopLeft, worldBottomRight;

    public static Camera HUDCamera = null;

    public Camera GetHUDCamera()
    {
        return HUDCamera;
    }

    void Start()  
    {
        // Minus one never matches a real screen size, so the first update always runs.
        screenWidth = -1;
        screenHeight = -1;

        //find the hudCamera
        if (!HUDCamera)
        {
            GameObject hudGO = GameObject.Find("3DHUDCamera");
            if (hudGO != null)
            {
                Camera[] cameraComps = hudGO.GetComponentsInChildren<Camera>();
                if (cameraComps.Length > 0)
                {
                    // Shared by all positioners; only the first camera under the found object is
                    // used.
                    HUDCamera = cameraComps[0];
                }
            }
        }
		
        if (!foundHUDBounds)
        {
            CalculateHUDBounds();
        }
    }

    protected void CalculateHUDBounds()
    {
        //******************************
		// Figure out the bounding box
		//******************************
		Renderer[] meshRenderers = transform.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer curRenderer in meshRenderers)
		{
            // The flag is set even when the only renderers are ignored ones, leaving the bounds at
            // their default size.
            foundHUDBounds = true;

			if(curRenderer.name.Contains("HUDBoundsIgnore"))
			{
				continue;
			}

			//if there's a bounds object take that
			if(curRenderer.name.Contains("Bounds"))
			{			
				// A renderer named with "Bounds" overrides everything, including meshes already
				// merged before it.
				HUDbounds = curRenderer.bounds;		
				return;	
			}
			else //or build it from all the meshes
			{
				// Encapsulate starts from the default zero bounds, so the origin is always inside
				// the merged box.
				HUDbounds.Encapsulate(curRenderer.bounds);
			}
		}
    }

    protected virtual bool HUDNeedsUpdate()
    {
        // Exact float comparisons, so any change at all in position or scale repositions the
        // element.
        return (Screen.width != screenWidth || Screen.height != screenHeight || prevNormalisedPositionX != normalisedPositionX || prevNormalisedPositionY != normalisedPositionY || prevNormalisedScale != normalisedScale);
    }
	
    void Update()
    {
        //find the hudCamera if not found 
        if (!HUDCamera)
        {
            if(GameObject.Find ("3DHUDCamera") != null)
                HUDCamera = GameObject.Find("3DHUDCamera").GetComponent<Camera>();
        }
				
		if(HUDNeedsUpdate())
		{
            UpdateHUDScreenPosition();
		}
    }
	
    public void ManualUpdate()
    {
        if (HUDNeedsUpdate())
		{
            UpdateHUDScreenPosition();
		}
    }

    protected virtual void UpdateHUDScreenPosition()
    {
        if (HUDCamera)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;

            prevNormalisedPositionX = normalisedPositionX;
            prevNormalisedPositionY = normalisedPositionY;
            prevNormalisedScale = normalisedScale;
			
            // Places the element halfway between the clip planes so zOffset can move it either way
            // without clipping.
            float zDepth = ( HUDCamera.farClipPlane + HUDCamera.nearClipPlane ) / 2 + zOffset;
			
            // convert screen space full range to world space
            worldTopLeft = HUDCamera.ScreenToWorldPoint(new Vector3(0, screenHeight, zDepth));
            // With a perspective camera this width depends on zDepth, so zOffset also changes the
            // size of the element.
            worldBottomRight = HUDCamera.ScreenToWorldPoint(new Vector3(screenWidth, 0, zDepth));
			
            Vector3 newHUDWorldPosition = worldTopLeft;
            // Width and height of the screen in world units at zDepth; y is negative since it runs
            // from top to bottom.
            Vector2 screenAspect = (worldBottomRight - worldTopLeft);
					
            // set new position based on normalised screen space
            newHUDWorldPosition.x = worldTopLeft.x + screenAspect.x * normalisedPositionX;
            // Because screenAspect.y is negative, counting up from the bottom edge makes
            // normalisedPositionY of 0 the bottom edge and 1 the top.
            newHUDWorldPosition.y = worldBottomRight.y - screenAspect.y * normalisedPositionY;

            newHUDWorldPosition.z = zDepth;
			
            newHUDWorldPosition += vOverlapAdjust;

            transform.position = newHUDWorldPosition;
			
            if(!foundHUDBounds)
            {
                CalculateHUDBounds();
            }	
			
            //now scale it
            if(foundHUDBounds)
            {
                float finalwidth = Mathf.Abs(HUDbounds.extents.x)*2f;

                if (finalwidth > 0f)
                {        
                    float scrwidth = screenAspect.x * normalisedScale;						
                    // Scales so the bounds span normalisedScale of the screen width, for example
                    // 0.25 of a 20 unit width on 4 unit bounds gives 1.25.
                    float scale = scrwidth / finalwidth;
					
                    transform.localScale = new Vector3(scale, scale, 1f);
                }
            }
        }
    }
	
	public Vector3 ScreenPos()
	{
		float screenheight = Screen.height;
		float screenwidth = Screen.width;
		
		// Gives pixel coordinates with y flipped so that y of 0 is the top of the screen.
		Vector3 screenPos = new Vector3(screenwidth * normalisedPositionX ,screenheight-screenheight * normalisedPositionY,0f);
		
		return screenPos;
	}	
	
	public void GetScreenPositions(ref Vector3 vTopLeft, ref Vector3 vBounds)
	{
        if (HUDCamera)
        {
            vTopLeft = HUDCamera.WorldToScreenPoint(HUDbounds.min + transform.position);
            vBounds = vTopLeft - HUDCamera.WorldToScreenPoint(HUDbounds.max + transform.position);
            vTopLeft.y -= vBounds.y;
            // Turns the result into top-left screen coordinates with y counted from the top edge.
            vTopLeft.y = Screen.height - vTopLeft.y;
        }
	}
}
