/*
 * A stationary enemy that bobs both position and rotation and is not collectable. CanMove is
 * false, so it never leaves Idle and never evades.
 */
using UnityEngine;

public class EnemyMine : Enemy {
    public override EnemyType GetEnemyType()
    {
        return EnemyType.Mine;
    }
    
    override protected bool CanMove()
    {         
        return false;
    }

    override protected bool CanTurn()
    {   
        return false;
    }
    
    public override bool IsCollectable()
    {
        return false;
    }
    
    override protected float CollisionWidth()
    {
        return 2.51f;
    }

    override protected bool CanBobPos()
    {
        return true;
    }
    
    override protected bool CanBobRot()
    {
        return true;
    }
}
