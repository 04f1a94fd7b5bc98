/*
 * Switches ambient particle systems on and off at random intervals and drives the player's bubble
 * trail. Each entry in generalSystems is paired by index with a ParticleEnableTimers whose off and
 * on phases alternate, and Update sets each system's emission to match its phase. CanEmit gates
 * everything: turning it off silences the ambient systems and bubbles, and any change is pushed to
 * the particle systems on active pooled pickups. Start builds the timers, and Initialise must run
 * after it to begin their first off phase.
 */
using UnityEngine;

#region general particle controller
/// <summary>
/// A two-phase countdown: while offTimer runs the effect is off, and when it drops below zero a
/// random onTimer starts, and the reverse. Before Initialise both are zero, so Update changes
/// nothing.
/// </summary>
public class ParticleEnableTimers
{
	public float offTimer;
	public float onTimer;

	public float offMinTime = 1.0f;
	public float offMaxTime = 3.0f;

	public float onMinTime = 1.0f;
	public float onMaxTime = 3.0f;

	public ParticleEnableTimers()
	{
	}

	public void Initialise()
	{
		offTimer = ZALVATIA.Rand.RandomFloat(offMinTime, offMaxTime);
		onTimer = 0.0f;
	}

	public void Update()
	{
		if (offTimer > 0)
		{
			offTimer -= Time.deltaTime;
			if (offTimer < 0)
			{
				onTimer = ZALVATIA.Rand.RandomFloat(onMinTime, onMaxTime);
			}
		}
		else
		if (onTimer > 0)
		{
			onTimer -= Time.deltaTime;
			if (onTimer < 0)
			{
				offTimer = ZALVATIA.Rand.RandomFloat(offMinTime, offMaxTime);
			}
		}
	}
}

public class ParticleController : MonoSingleton<ParticleController>
{
	public System.Collections.Generic.List<GameObject> generalSystems;
	private System.Collections.Generic.List<ParticleEnableTimers> enableTimers;
	private ParticleEnableTimers playerEnableTimers;
	bool canEmit = true;

	void Start()
	{
		if (generalSystems != null)
		{
			if (enableTimers == null)
			{
				// There is one timer per system, in the same order, so Update can pair them by
				// index. Ambient systems use 3 to 5 second phases, against the player's 1 to 3.
				enableTimers = new System.Collections.Generic.List<ParticleEnableTimers>(generalSystems.Count);
				for (int i = 0; i < generalSystems.Count; i++)
				{
					ParticleEnableTimers pet = new ParticleEnableTimers();
					pet.offMinTime = 3.0f;
					pet.offMaxTime = 5.0f;
					pet.onMinTime = 3.0f;
					pet.onMaxTime = 5.0f;
					enableTimers.Add(pet);
				}
			}
		}

		if (playerEnableTimers == null)
		{
			playerEnableTimers = new ParticleEnableTimers();
			playerEnableTimers.offMinTime = 1.0f;
			playerEnableTimers.offMaxTime = 3.0f;
			playerEnableTimers.onMinTime = 1.0f;
			playerEnableTimers.onMaxTime = 3.0f;
		}
	}

	public void Initialise()
	{
		// The setter acts only on a change, so this reaches the pickups only if emission had been
		// turned off.
		CanEmit = true;
		if (enableTimers != null)
		{
			for (int i = 0; i < enableTimers.Count; i++)
			{
				enableTimers[i].Initialise();
			}
		}

		if (playerEnableTimers != null)
		{
			playerEnableTimers.Initialise();
		}
	}

	public bool CanEmit
	{
		get { return canEmit; }
		set 
		{ 
			if (canEmit != value)
			{
				canEmit = value;

				// Only pooled pickups that are active at this moment are updated.
				UpdatePearlEmission();
			}
		}
	}

	void Update()
	{
		if (generalSystems == null)
		{
			return;
		}

		if (enableTimers == null)
		{
			return;
		}

		for (int i = 0; i < generalSystems.Count; i++)
		{
			UpdateSystem(generalSystems[i], enableTimers[i]);
		}
	}

	public void UpdatePearlEmission()
	{
		if (!MonoSingleton<PickupPrefabs>.ValidInstance())
		{
			return;
		}

		GameObjectPool pool = MonoSingleton<PickupPrefabs>.Instance.GetPool();
		if (pool == null)
		{
			return;
		}

		System.Collections.Generic.List<GameObject> objs = pool.GetPoolObjects();
		foreach (GameObject obj in objs)
		{
			if (obj.activeSelf)
			{
				ParticleSystem ps = obj.GetComponentInChildren<ParticleSystem>();
				if (ps != null)
				{
					ps.enableEmission = canEmit;
				}
			}
		}
	}

	public void UpdateSystem(GameObject obj, ParticleEnableTimers enableTimers)
	{
		if (obj == null)
		{
			return;
		}

		ParticleSystem ps = obj.GetComponent<ParticleSystem>();
		if (ps == null)
		{
			return;
		}

		// While gated off, the timers are not advanced, so the phase resumes where it stopped.
		if (!canEmit)
		{
			ps.enableEmission = false;
			return;
		}

		if (enableTimers == null)
		{
			return;
		}

		enableTimers.Update();

		ps.enableEmission = enableTimers.onTimer > 0;
	}

	public void UpdatePlayerBubbles(Vector3 playerPos, bool normalMode, ParticleSystem particleSystem)
	{
		if (particleSystem == null)
		{
			return;
		}

		if (!canEmit)
		{
			particleSystem.enableEmission = false;
			return;
		}

		if (playerEnableTimers == null)
		{
			return;
		}

		playerEnableTimers.Update();

		// Bubble lifetime falls with height. y is limited with bounds 0 and 3.5, then lerped from
		// 2 down to 0 seconds: y = 1.75 gives scalar 0.5 and lifetime 1.0, and y = 3.5 gives 0,
		// which stops emission.
		float minDepth = 0.0f;
		float maxDepth = 3.5f;

		float minLifetime = 2.0f;
		float maxLifetime = 0.0f;

		float posY = ZALVATIA.Math.Limit(playerPos.y, minDepth, maxDepth);
		float scalar = (posY - minDepth) / (maxDepth - minDepth);

		float lifetime = Mathf.Lerp(minLifetime, maxLifetime, scalar);
		if (!normalMode)
		{
			lifetime = 0.0f;
		}

		// No bubbles during the player timers' off phase.
		if (playerEnableTimers.offTimer > 0)
		{
			lifetime = 0.0f;
		}
		if (!canEmit)
		{
			lifetime = 0.0f;
		}
		particleSystem.startLifetime = lifetime;
		particleSystem.enableEmission = lifetime > 0;
	}

	public void UpdatePlayerBubblesNew(Vector3 playerPos, Player.PlayerMode playerMode, HUD_MeshParticles newBubbles)
	{
		if (newBubbles == null)
		{
			return;
		}

		if (playerEnableTimers == null)
		{
			return;
		}

		// This advances the same player timers as UpdatePlayerBubbles but ignores their phase and
		// CanEmit; only height and player mode decide emission.
		playerEnableTimers.Update();

		float minDepth = 0.0f;
		float maxDepth = 3.5f;

		float minLifetime = 2.0f;
		float maxLifetime = 0.0f;

		float posY = ZALVATIA.Math.Limit(playerPos.y, minDepth, maxDepth);
		float scalar = (posY - minDepth) / (maxDepth - minDepth);

		float lifetime = Mathf.Lerp(minLifetime, maxLifetime, scalar);
		if (playerMode != Player.PlayerMode.Normal)
		{
			lifetime = 0.0f;
		}

		newBubbles.Emmit = lifetime > 0;
		newBubbles.EmmitLifetime = lifetime;
	}
}
#endregion
