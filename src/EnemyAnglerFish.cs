/*
 * A moving enemy that starts toward +x and plays the animated Turn mode with rotation bobbing
 * only.
 */
using UnityEngine;

public class EnemyAnglerFish : Enemy {
    public override EnemyType GetEnemyType()
    {
        return EnemyType.AnglerFish;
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
        return 1.62f;
    }
    
    override protected bool CanBobRot()
    {
        return true;
    }
    
    /// <summary>
    /// With a bias of 25, Turn_Update rotates between 335 and 205 degrees rather than 0 and 180.
    /// </summary>
    override protected float TurnBias()
    {
        return 25.0f;
    } 
}
