/*
 * Singleton that keeps a pool of VFX prefabs and hands out a free instance of a requested type.
 * Initialise must run before GetNewVFXByType, which returns null until then. Selection takes the
 * first candidate whose VFXPrefabInfo type matches the request. The chosen object is then
 * activated through its VFXPrefabInfo component and through its HUD_3DBonusScore component when it
 * has one.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

public class VFXPrefabs : MonoSingleton<VFXPrefabs>
{
    public List<GameObject> prefabs;

    private GameObjectPool pool;

    // -----------------------------------
    public void Initialise()
    {
        pool = new GameObjectPool();
        pool.Initialise("vfxPool", transform, prefabs, 8);
    }

    // -----------------------------------
    public GameObject GetNewVFXByType(VFXPrefabInfo.VFXPrefabType type)
    {
        if (pool == null)
        {
            return null;
        }

        // None is never matched, so requesting it yields null.
        if (type == VFXPrefabInfo.VFXPrefabType.None)
        {
            return null;
        }

        // Gets the pool's candidates and returns the first one whose VFXPrefabInfo type equals the
        // requested type. It skips null entries and objects without that component, and returns
        // null when nothing matches.
        GameObjectPool.SelectionDelegate selectionDelegate = delegate (List<GameObject> objs)
        {
            foreach(GameObject obj in objs)
            {
                if (obj == null)
                {
                    continue;
                }

                VFXPrefabInfo info = obj.GetComponent<VFXPrefabInfo>();
                if(info == null)
                {
                    continue;
                }

                if( info.GetVFXType() == type)
                {
                    return obj;
                }
            }

            return null;
        };

        GameObject newObj = pool.GetFreePoolObject(selectionDelegate);
        // The delegate can return null, so the result is checked before activation.
        if (newObj != null)
        {
            VFXPrefabInfo info = newObj.GetComponent<VFXPrefabInfo>();
            if (info != null)
            {
                // Rewinds the effect's timeline so a reused instance replays from the start.
                info.PoolActivate();
            }

            HUD_3DBonusScore bonusScore = newObj.GetComponent<HUD_3DBonusScore>();
            if(bonusScore != null)
            {
                bonusScore.PoolActivate();
            }
        }

        return newObj;
    }
}
