using UnityEngine;

/// <summary>
/// A moving enemy that never enters Turn mode. Idle_Update sets its new direction directly and
/// switches straight to Move.
/// </summary>
public class EnemyJellyfish : Enemy {
    public override EnemyType GetEnemyType()
    {
        return EnemyType.Jellyfish;
    }
    
    override protected int InitialDirection()
    {
        return 1;
    }

    override protected bool CanTurn()
    {   
        return false;
    }

    override protected float CollisionWidth()
    {
        return 1.62f;
    }
}
