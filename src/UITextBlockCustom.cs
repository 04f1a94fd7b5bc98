using UnityEngine;
//
// 3D HUD text block.
//

public sealed class UITextBlockCustom : UITextBlock
{
    // some pickups can be scaled low so need this
    public bool scaleRetinaUpdates = false;

	/// <summary>
	/// Measures against the full screen, lays out and renders, then divides out the definition
	/// scalar so the text keeps its size at any display density.
	/// </summary>
	public void Start()
    {
        // get the correct size
        Size cSize = MeasureOverride( new Size( Screen.width, Screen.height ) );
        ArrangeOverride( cSize );
        Invalidate( InvalidateFlags.Measure | InvalidateFlags.Layout | InvalidateFlags.Render );
        Render( false );

        transform.localScale = new Vector3( 1, 1, 1 ) / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar;
    }

    public Size Refresh()
    {
        Size cSize = MeasureOverride( new Size( Screen.width, Screen.height ) );
        ArrangeOverride( cSize );
        Invalidate( InvalidateFlags.Measure | InvalidateFlags.Layout | InvalidateFlags.Render );
        Render( true );

        transform.localScale = new Vector3( 1, 1, 1 ) / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar;
        return cSize;
    }

    /// <summary>
    /// This runs every frame and divides the element's own scale by the definition scalar, so a
    /// scalar of 2 halves it once, not again on every frame.
    /// </summary>
    private void Update()
    {
        if (scaleRetinaUpdates)
        {
            transform.localScale = new Vector3( Scale.x, Scale.y, 1 ) / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar;
        }
    }

    /// <summary>
    /// Resets the scale on each enable.
    /// </summary>
    public void OnEnable()
    {
        transform.localScale = new Vector3( 1, 1, 1 ) / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar;
    }
}
