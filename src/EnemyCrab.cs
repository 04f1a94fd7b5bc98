/*
 * A stationary enemy. Because CanMove is false, Idle_Update returns at once, and the panic-avoid
 * and span-collision logic never runs.
 */
using UnityEngine;

public class EnemyCrab : Enemy {
    public override EnemyType GetEnemyType()
    {
        return EnemyType.Crab;
    }
    
    override protected int InitialDirection()
    {
        return 1;
    }
    
    override protected bool CanMove()
    {         
        return false;
    }

    override protected bool CanTurn()
    {   
        return false;
    }

    override protected float CollisionWidth()
    {
        return 3.0f;
    }
    
    /// <summary>
    /// This sits below the base default of 0.5, which other enemies use.
    /// </summary>
    override public float PlatformOffset()
    {
        return 0.2f;
    }
}
