/*
 * Destroys its GameObject once its TimelineController reaches the end time, rather than returning
 * it to a pool.
 */
using UnityEngine;
using ZALVATIA;

// --------------------------------------------------------

public sealed class VFXSuicide : MonoBehaviour
{
    // -------------------------------------------------------
    void Update()
    {
        TimelineController timeline = GetComponent<TimelineController>();
        if (timeline != null && timeline.Time >= timeline.endTime)
        {
            Destroy(gameObject);
        }
    }
}
