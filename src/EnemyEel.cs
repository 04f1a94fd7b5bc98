/*
 * A moving enemy that starts toward +x and turns through Turn mode with no bias, so the turn runs
 * from 0 to 180 degrees.
 */
using UnityEngine;

public class EnemyEel : Enemy {
    public override EnemyType GetEnemyType()
    {
        return EnemyType.Eel;
    }
    
    override protected int InitialDirection()
    {
        return 1;
    }
    
    override protected bool CanTurn()
    {   
        return true;
    }

    override protected float CollisionWidth()
    {
        return 3.5f;
    }
}
