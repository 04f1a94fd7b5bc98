/*
 * Serialized settings for a spawn point: the enemy type, two behaviour flags and a span scalar.
 */
using UnityEngine;

public sealed class EnemySpawner : MonoBehaviour {
    public Enemy.EnemyType enemyType = Enemy.EnemyType.None;
    public bool activateOnDifficulty = false;
    public bool canSwitchForAnglerFish = false;
	/// <summary>
	/// Enemy.SetSpawnPos takes a parameter of this name, which scales the span the enemy widens to
	/// when evading, so 5 gives a span of 2 × 2 × 5 = 20 units.
	/// </summary>
	public float panicAvoidSpanScalar = 5.0f;
}
