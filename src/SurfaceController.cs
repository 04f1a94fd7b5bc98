using UnityEngine;
using Fabric;

public class SurfaceController : MonoBehaviour
{
	public GameObject surfaceObjects;
	
	// Use this for initialization
	void Start ()
	{
        // Checked at start so the first frame already shows the right state.
        UpdateSurfaceObjectsVisibility();
    }
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
        UpdateSurfaceObjectsVisibility();
    }

    /// <summary>
    /// Updates the surface objects visibility.
    /// </summary>
    private void UpdateSurfaceObjectsVisibility()
    {
        // Check if there is a surface object to control
        if (surfaceObjects == null)
        {
            return;
        }

        // Assume it's on
        bool visibility = true;
        
        // Now find out if below the surface
        if (GameController.ValidInstance(false))
        {
            GameController.GameMode gameMode = GameController.GetMode();

            switch (gameMode)
            {
                case GameController.GameMode.MainLoop:
                    {
                        // Scenery hides only in MainLoop deeper than 50; any other mode, or no
                        // valid GameController, leaves it visible.
                        if(GameController.Instance.Stats.depth > 50.0f)
                        {
                            visibility = false;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        
        // Change surface objects visibility if it's changed
        if (surfaceObjects.activeSelf != visibility)
        {
            surfaceObjects.SetActive(visibility);
        }
    }
}
