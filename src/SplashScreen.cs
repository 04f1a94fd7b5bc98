/*
 * Waits for the child timeline named "Timeline:Jam" to reach its end time. Then it broadcasts
 * OnSplashScreenFinished once and shows the spinner grid that Start collapsed.
 */
using UnityEngine;
using ZALVATIA;

public class SplashScreen : MonoBehaviour
{
	/// <summary>
	/// Keeps the broadcast to one, because the timeline stays at or past its end on later frames.
	/// </summary>
	private bool finished = false;

	public UIGrid uiGridSpinner;
	
	void Start()
	{
		finished = false;

		// Disable spinner
		if(uiGridSpinner != null)
		{
			uiGridSpinner.Visibility = UIElement.VisibilityType.Collapsed;
			uiGridSpinner.InvalidateRecursive(UIElement.InvalidateFlags.All, true);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// The timeline is looked up again every frame, and nothing happens while it is missing.
		TimelineController timeline =  Helper.FindInChildren<TimelineController>(gameObject, "Timeline:Jam");
		if(timeline!= null && timeline.Time >= timeline.endTime && finished == false)
		{
			EventManager.BroadcastEvent("OnSplashScreenFinished", this, null);

			// Enable spinner
			if(uiGridSpinner != null)
			{
				uiGridSpinner.Visibility = UIElement.VisibilityType.Visible;
				uiGridSpinner.InvalidateRecursive(UIElement.InvalidateFlags.All, true);
			}

			finished = true;
		}
	}
	void OnDisable()
	{
	}
}
