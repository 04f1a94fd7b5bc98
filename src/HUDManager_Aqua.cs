/*
 * Supplies this game's HUD set. During the base Start, CreateGameSpecificHUDs instantiates each
 * assigned prefab and registers it under the prefab name with "(Clone)" removed, and unassigned
 * slots are skipped. Every call passes bShow false, no index and no forced name. A prefab whose
 * name is already registered is therefore instantiated but not added. The base class then
 * deactivates all of them.
 */
using UnityEngine;

public sealed class HUDManager_Aqua : HUDManager {
    /// <summary>
    /// Prefabs for things like the HUD feed back above the character
    /// </summary>
    public GameObject hudLogoPrefab;
    public GameObject hudTitles1Prefab;
    public GameObject hudTitles2Prefab;
    public GameObject hudScorePrefab;
    public GameObject hudScoreValuePrefab;
    public GameObject hudHiScorePrefab;
    public GameObject hudHiScoreValuePrefab;
    public GameObject hudEndScorePrefab;
    public GameObject hudEndHiScorePrefab;
    public GameObject hudEndHiScoreLogoPrefab;
    public GameObject hudPearlScorePrefab;

    protected override void CreateGameSpecificHUDs()
    {

        // logo
        if (hudLogoPrefab)
        {
            // string.Empty makes the name come from the prefab, and index -1 adds no suffix.
            CreateHUDElementFromPrefab( hudLogoPrefab, false, -1, string.Empty );
        }

        // title 1
        if (hudTitles1Prefab)
        {
            CreateHUDElementFromPrefab( hudTitles1Prefab, false, -1, string.Empty );
        }

        // title 2
        if (hudTitles2Prefab)
        {
            CreateHUDElementFromPrefab( hudTitles2Prefab, false, -1, string.Empty );
        }

        // score
        if (hudScorePrefab)
        {
            CreateHUDElementFromPrefab( hudScorePrefab, false, -1, string.Empty );
        }

        // score value
        if (hudScoreValuePrefab)
        {
            CreateHUDElementFromPrefab( hudScoreValuePrefab, false, -1, string.Empty );
        }

        // hi score
        if (hudHiScorePrefab)
        {
            CreateHUDElementFromPrefab( hudHiScorePrefab, false, -1, string.Empty );
        }

        // hi score value
        if (hudHiScoreValuePrefab)
        {
            CreateHUDElementFromPrefab( hudHiScoreValuePrefab, false, -1, string.Empty );
        }

        // end score
        if (hudEndScorePrefab)
        {
            CreateHUDElementFromPrefab( hudEndScorePrefab, false, -1, string.Empty );
        }

        // end hi score
        if (hudEndHiScorePrefab)
        {
            CreateHUDElementFromPrefab( hudEndHiScorePrefab, false, -1, string.Empty );
        }
        
        // end hi score logo
        if (hudEndHiScoreLogoPrefab)
        {
            CreateHUDElementFromPrefab( hudEndHiScoreLogoPrefab, false, -1, string.Empty );
        }

        // pearl score
        if (hudPearlScorePrefab)
        {
            CreateHUDElementFromPrefab( hudPearlScorePrefab, false, -1, string.Empty );
        }
    }

    /// <summary>
    /// Casts the shared static instance. It is null before any manager has started, and the cast
    /// throws if the running manager is a different HUDManager subclass.
    /// </summary>
    public static HUDManager_Aqua Instance { get { return (HUDManager_Aqua)HUDManager.instance; } }
}
