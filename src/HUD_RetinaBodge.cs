using UnityEngine;

/// <summary>
/// Scales this object once, on Start, by the UI definition scalar; later scalar changes are not
/// picked up.
/// </summary>
public class HUD_RetinaBodge : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        float uiMultiplier = MonoSingletonAuto<UIManager>.Instance.DefinitionScalar;
        transform.localScale = new Vector3( uiMultiplier, uiMultiplier, 1 );
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
