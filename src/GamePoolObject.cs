/*
 * Base component for pooled objects: it records its owning pool and, on deactivation, moves the
 * object back under the pool's holder, which is what marks it free; subclasses override the
 * virtual hooks.
 */
using UnityEngine;
using ZALVATIA;

public class GamePoolObject : MonoBehaviour
{
    /// <summary>
    /// When positive, replaces the per-prefab count given to GameObjectPool.Initialise.
    /// </summary>
    public int overridePoolCount;

    private GameObjectPool pool;

    public void SetPool(GameObjectPool pool)
    {
        this.pool = pool;
    }

    public virtual void PoolInitialise()
    {
    }

    /// <summary>
    /// Only activates the object; it stays under the holder, so the pool still sees it as free
    /// until it is moved to another parent.
    /// </summary>
    public virtual void PoolActivate()
    {
        if (this.gameObject == null)
        {
            return;
        }

        this.gameObject.SetActive(true);
    }

    public virtual void PoolDeactivate()
    {
        if (this.gameObject == null)
        {
            return;
        }

        // deactivate the game object & put it into free pool...
        this.gameObject.SetActive(false);
        // Without a pool or holder, the object is moved to the scene root instead; in both cases
        // its local position and rotation are then reset.
        if (pool != null && pool.GetPoolHolder() != null)
        {
            this.gameObject.transform.parent = pool.GetPoolHolder().transform;
        }
        else
        {
            this.gameObject.transform.parent = null;
        }
        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localRotation = Quaternion.identity;
    }
}
