/*
 * Keeps a fixed set of prefab instances under one holder object and hands out free ones.
 * Initialise creates the instances and deactivates each one through its GamePoolObject, which
 * moves it under the holder. An object counts as free exactly while its parent is the holder, so
 * one returned by GetFreePoolObject stays free until something moves it to another parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVATIA;

public class GameObjectPool
{
    private GameObject poolHolder;
    private List<GameObject> pool;

    // delegates
    public delegate void PoolDelegate(GameObject obj);
    public delegate GameObject SelectionDelegate(List<GameObject> objs);

    public GameObjectPool()
    {
    }

    public void Initialise(string poolName, Transform poolParent, List<GameObject> prefabList, int count)
    {
        if (prefabList == null)
        {
            return;
        }

        poolHolder = new GameObject(poolName);
        if (poolHolder == null)
        {
            return;
        }
        poolHolder.transform.parent = poolParent;

        pool = new List<GameObject>();
        foreach (GameObject prefab in prefabList)
        {
            // Each prefab gets count instances unless its GamePoolObject sets a positive
            // overridePoolCount. With count 5, one prefab overriding to 3 plus one without an
            // override gives 8 instances.
            int poolCount = count;
            GamePoolObject gpo = prefab.GetComponent<GamePoolObject>();
            if (gpo != null)
            {
                if (gpo.overridePoolCount > 0)
                {
                    poolCount = gpo.overridePoolCount;
                }
            }

            for (int i = 0; i < poolCount; i++)
            {
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                if (go != null)
                {
                    // Removes the "(Clone)" suffix that Unity adds, so each instance carries its
                    // prefab's name.
                    if (go.name.Contains("(Clone)"))
                    {
                        go.name = go.name.Replace("(Clone)", string.Empty);
                    }
                    gpo = go.GetComponent<GamePoolObject>();
                    // Only instances that have a GamePoolObject are added to the pool.
                    if (gpo != null)
                    {
                        gpo.SetPool(this);
                        gpo.PoolInitialise();
                        gpo.PoolDeactivate();
                        this.pool.Add(go);
                    }
                }
            }
        }
    }

    public List<GameObject> GetPoolObjects()
    {
        return (pool);
    }

    public GameObject GetPoolHolder()
    {
        return (poolHolder);
    }

    public GameObject GetFreePoolObject(SelectionDelegate selDel = null)
    {
        // setup list for possible free objects
        if (pool == null)
        {
            return(null);
        }

        // initialise list of possible free pool objects
        List<GameObject> freePoolObjects = new List<GameObject>(pool.Count);

        // setup "free" parent holder transform & storage
        Transform freeParent = poolHolder.transform;
        // Free objects are found by their parent, not by active state, so an object that has been
        // activated but is still under the holder still counts as free.
        for (int i = 0, count = pool.Count; i < count; i++)
        {
            GameObject go = pool[i];
            if (go.transform.parent == freeParent)
            {
                freePoolObjects.Add(go);
            }
        }

        // select free game object?
        if (selDel != null)
        {
            // A selection delegate receives the whole free list, even when it is empty, and its
            // choice is returned without the random fallback.
            return(selDel(freePoolObjects));
        }

        // choose a random game object?
        if (freePoolObjects.Count > 0)
        {
            int indexMax = freePoolObjects.Count;
            int index = Rand.RandomInt(0, indexMax);
            GameObject go = freePoolObjects[index];
            return(go);
        }

        return(null);
    }

    public void ApplyDelegateToPoolObjects(PoolDelegate poolDel)
    {
        if (pool == null)
        {
            return;
        }
        for (int i = 0; i < pool.Count; i++)
        {
            // Only inactive pool objects are passed to the delegate.
            if (pool[i].activeSelf == false)
            {
                poolDel(pool[i]);
            }
        }
    }
}
