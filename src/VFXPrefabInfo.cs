/*
 * Tags a pooled effect with its VFX type so the pool can select it. Each pool activation rewinds
 * its TimelineController to zero. When suicide is set, the effect deactivates itself once the
 * timeline reaches its end time.
 */
using Fabric;
using UnityEngine;
using ZALVATIA;

public sealed class VFXPrefabInfo : GamePoolObject
{
    /// <summary>
    /// VFXPrefabs compares this with the requested type when choosing a pooled object.
    /// </summary>
    public VFXPrefabType VFXType;

    /// <summary>
    /// When false, Update never deactivates the object.
    /// </summary>
    public bool suicide;

    public enum VFXPrefabType
    {
        None,
		DiverSplash,
		PearlPickup,
		BubbleBurst,
        GhostRise,
        Shocked,
        HelmetSmash,
        ItemPurchased,
        MineExplosion,
        HelmetHitTitanium,
        HelmetSmashTitanium3,
        HelmetSmashTitanium5,
    };

    // ---------------------------------------------
    public VFXPrefabType GetVFXType()
    {
        return VFXType;
    }

    // ---------------------------------------------
    /// <summary>
    /// Raises the pool activate event.
    /// </summary>
    public override void PoolActivate()
    {
        base.PoolActivate();
        
        TimelineController timeline = GetComponent<TimelineController>();
        if (timeline != null)
        {
            // Without this rewind, a reused object with suicide set would still be at or past
            // endTime and would be deactivated on its first Update.
            timeline.Time = 0.0f;
        }
    }

    public void Update()
    {
        if(suicide)
        {
            TimelineController timeline = GetComponent<TimelineController>();
            if (timeline != null && timeline.Time >= timeline.endTime)
            {
                PoolDeactivate();
            }
        }
    }
}
