/*
 * Broadcasts OnSplashScreenFinished once, on the first frame the child timeline named "Timeline"
 * reaches its end time.
 */
using UnityEngine;
using ZALVATIA;

public class SplashScreenZALVATIA : MonoBehaviour {

    /// <summary>
    /// Set after the broadcast so later frames send no repeat event.
    /// </summary>
    private bool finished = false;

	// Use this for initialization
	void Start ()
	{
		finished = false;
	}
	
	// Update is called once per frame
	void Update ()
    {
        TimelineController timeline = Helper.FindInChildren<TimelineController>(gameObject, "Timeline");
        if (timeline != null && timeline.Time >= timeline.endTime && finished == false )
        {
            EventManager.BroadcastEvent("OnSplashScreenFinished", this, null);
            finished = true;
        }
	}
	void OnDisable()
	{
	}
}
