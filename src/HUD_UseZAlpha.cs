/*
 * Drives the material's _TintColor alpha from this object's z scale, times an optional factor from
 * AlphaPapa's z scale; the colour is set on enable and rewritten only when alpha changes.
 */
using UnityEngine;

//
// Control alpha intensity via the object's Z scale.
//

public sealed class HUD_UseZAlpha : MonoBehaviour
{
    public float ForcedZ;
    public Color MainColor;

    private Color MainFade;

    public GameObject AlphaPapa;

    private void OnEnable()
    {
        MainFade = MainColor;

        Renderer renderComp = this.renderer;
        if( renderComp != null )
        {
            Material cMat = renderComp.material;
            if( cMat != null )
            {
                cMat.SetColor( "_TintColor", this.MainFade );
            }
        }
    }

    private void Update()
    {
        float scale = 1;
        if( AlphaPapa != null )
        {
            // A z above 1 folds back down, so 1.2 gives 0.8. Example: own z 0.5 with AlphaPapa z
            // 1.5 gives alpha 0.25.
            scale = AlphaPapa.transform.localScale.z;
            if (scale > 1)
                scale = 2 - scale;
        }

        Vector3 cTraScale = this.transform.localScale;
        float movingZ = cTraScale.z * scale;

        float staticAlpha = MainFade.a;
        if( movingZ != staticAlpha )
        {
            this.MainFade.a = movingZ;
            this.renderer.material.SetColor( "_TintColor", this.MainFade );
        }
    }
} // end of class
