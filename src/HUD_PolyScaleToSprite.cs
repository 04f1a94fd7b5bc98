/*
 * Each late frame, scales this object's x and y to its parent UIElement's render size over fixed
 * divisors, zeroing z.
 */
using UnityEngine;

public class HUD_PolyScaleToSprite : MonoBehaviour
{

	void LateUpdate ()
	{
        UIElement cSprite = transform.parent.GetComponent<UIElement>();
        if( cSprite )
        {
            Vector3 scale = Vector3.zero;
            scale.x = cSprite.RenderSize.width / 467.0f;
            scale.y = cSprite.RenderSize.height / 480.0f;
            transform.localScale = scale;
        }
	}
	
}
