/*
 * Holds the enemy prefab list and one object pool built from it. Initialise must run first,
 * because before that both getters return null. Each getter hands the pool a selection delegate,
 * and if an object comes back with an Enemy component it calls PoolActivate. That resets the enemy
 * to Idle, clears its timers and avoidance state, and registers its logic modes on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using ExtensionMethods;

public class EnemyPrefabs : MonoSingleton<EnemyPrefabs> {   
	public List<GameObject> prefabs;
    private GameObjectPool pool;
    
	public void Initialise()
	{
        // Create pool
        pool = new GameObjectPool();
        // The pool is rebuilt on every call, so any pool made earlier is replaced.
        pool.Initialise("enemyPool", transform, prefabs, 10);
    }

    public GameObject GetNewEnemyAtRandom()
    {
        if (pool == null) { return null; }

        // Create selection delegate
        GameObjectPool.SelectionDelegate selection = delegate(List<GameObject> objs)
        {
            // An empty candidate list yields null, so the getter returns null.
            if (objs.Count > 0) {
                int index = ZALVATIA.Rand.RandomInt(0, objs.Count);
                return objs[index];
            }

            return null;
        };

        // Try to find an object
        GameObject obj = pool.GetFreePoolObject(selection);
        if (obj != null) {
            // We've found an object of this type, so set it up.
            Enemy enemy = obj.GetComponent<Enemy>();
            if (enemy != null) {
                enemy.PoolActivate();
            }
        }

        return obj;
    }

    public GameObject GetNewEnemyByType(Enemy.EnemyType type)
    {
        if (pool == null) { return null; }

        // Create selection delegate
        GameObjectPool.SelectionDelegate selection = delegate(List<GameObject> objs)
        {
            // Returns the first candidate whose GetEnemyType matches, skipping null entries and
            // objects without an Enemy. A prefab that does not override GetEnemyType reports None
            // and matches only a request for None.
            foreach (GameObject candidate in objs) {
                if (candidate == null) {
                    continue;
                }

                Enemy candidateEnemy = candidate.GetComponent<Enemy>();
                if (candidateEnemy == null) {
                    continue;
                }

                if (candidateEnemy.GetEnemyType() == type) {
                    return candidate;
                }
            }
            return null;
        };

        // Try to find an object
        GameObject obj = pool.GetFreePoolObject(selection);
        if (obj != null) {
            // We've found an object of this type, so set it up.
            Enemy enemy = obj.GetComponent<Enemy>();
            if (enemy != null) {
                enemy.PoolActivate();
            }
        }

        return obj;
    }
}
