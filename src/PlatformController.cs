/*
 * Builds one row of the level at a given depth. The row sits 5 units lower per depth and is filled
 * with a gapped platform strip, ten pearls, an air tank at depths 10, 20 and so on, and sometimes
 * an enemy. Depth must be set before CreateContent. Below the top row, Update sways the platform
 * strip sideways; the pickups and the enemy are parented to the row and do not sway.
 */
using UnityEngine;

public class PlatformController : MonoBehaviour 
{
	private int		depth;
	bool			moving;
	float			moveTimer;
	float			moveScalar;

	GameObject		platformObjs;
	GameObject		pearlObjs;

	float wholePlatformFullWidth = 16.5f;
	float wholePlatformVerticalStep = 5.0f;

	float singlePlatformFullWidth = 2.5f;

	float moveCycleMaxTime = 15.0f;
	float moveCycleMaxOffset = 2.5f;
	
	void Update()
	{
		if (platformObjs == null)
		{
			return;
		}

		if (moving)
		{
			// moveTimer is the fraction of a 15 second cycle, and its sine times moveScalar gives
			// x. At depth 4 the strip sways up to 1.0 unit each way.
			moveTimer += Time.deltaTime / moveCycleMaxTime;
			if (moveTimer > 1.0f)
			{
				moveTimer -= 1.0f;
			}
			float offsetX = Mathf.Sin(moveTimer * Mathf.PI * 2.0f) * moveScalar;
			Vector3 moveOffset = platformObjs.transform.localPosition;
			moveOffset.x = offsetX;
			platformObjs.transform.localPosition = moveOffset;
		}
	}

	public int Depth
	{
		get { return depth; }
		set { depth = value; }
	}

	public void CreateContent()
	{
		transform.position = new Vector3(0.0f, -depth * wholePlatformVerticalStep, 0.0f);

		CreatePlatforms();
		CreatePearls();

		if (depth > 0 && (depth % 10) == 0)
		{
			CreateAirTankPickup();
		}

		int rndEnemy = ZALVATIA.Rand.RandomInt(0, 100);
		// Enemies start at depth 2, on a roll below 50.
		if (depth >= 2 && rndEnemy < 50)
		{
			CreateEnemy();
		}
	}

	public void CreatePlatforms()
	{
		if (!MonoSingleton<PlatformPrefabs>.ValidInstance())
		{
			return;
		}
		System.Collections.Generic.List<GameObject> platformPrefabs = MonoSingleton<PlatformPrefabs>.Instance.platformPrefabs;
		// A run of length n uses prefab n - 1, so fewer than five prefabs stops the build.
		if (platformPrefabs == null || platformPrefabs.Count < 5)
		{
			return;
		}

		platformObjs = new GameObject("platformsOnly");
		if (platformObjs == null)
		{
			return;
		}

		platformObjs.transform.parent = transform;
		platformObjs.transform.localPosition = Vector3.zero;

		// (int)(16.5 / 2.5 + 0.5) + 2 gives 9 slots. -9 / 2 is the integer -4, so the strip starts
		// at -10, plus up to one slot width either way.
		int platCnt = (int)(wholePlatformFullWidth / singlePlatformFullWidth + 0.5f) + 2;

		float platWidth = singlePlatformFullWidth;
		float startX = (-platCnt / 2 * platWidth) + ZALVATIA.Rand.RandomFloat(-platWidth, platWidth);

		int[] platTypes = new int[platCnt];
		int i = 0;
		// Fills the slots with runs that store their own length in every slot, each followed by
		// empty slots (0), cut off at the end of the array.
		while (i < platCnt)
		{
			int runLength = ZALVATIA.Rand.RandomInt(1, 5);
			int empty = ZALVATIA.Rand.RandomInt(1, 3);

			int type = runLength;
			while (i < platCnt && runLength > 0)
			{
				platTypes[i++] = type;
				runLength--;
			}
			while (i < platCnt && empty > 0)
			{
				platTypes[i++] = 0;
				empty--;
			}
		}
		// The top row gets a fixed layout starting at -11.25: the triple at slots 3 to 5 spans
		// -3.75 to 3.75, centred on x = 0, with single platforms centred at -7.5 and 7.5.
		if (depth == 0 && platCnt == 9)
		{
			startX = (-platCnt / 2 * platWidth) - platWidth * 0.5f;
			platTypes[0] = 0;
			platTypes[1] = 1;
			platTypes[2] = 0;
			platTypes[3] = 3;
			platTypes[4] = 3;
			platTypes[5] = 3;
			platTypes[6] = 0;
			platTypes[7] = 1;
			platTypes[8] = 0;
		}

		int j = 0;
		Vector3 offsetPosition = new Vector3(startX, 0.0f, 0.0f);
		while (j < platCnt)
		{
			// A run is read at its first slot, its prefab is centred over type slots, and then
			// type slots are skipped. A run cut short at the array end still spawns its full-width
			// prefab.
			int type = platTypes[j];
			if (type == 0)
			{
				j++;
				offsetPosition.x += platWidth;
			}
			else
			{
				Vector3 localPosition = offsetPosition;
				localPosition.x += type * platWidth * 0.5f;
				GameObject newObj = Object.Instantiate(platformPrefabs[type - 1]) as GameObject;
				if (newObj == null) 
				{
					return;
				}
				newObj.transform.parent = platformObjs.transform;
				newObj.transform.localPosition = localPosition;
				newObj.transform.localRotation = Quaternion.identity;

				j += type;
				offsetPosition.x += type * platWidth;
			}
		}

		// The top row stays still. Deeper rows start at a random phase, so the rows do not sway in
		// step.
		if (depth > 0)
		{
			moving = true;
			moveTimer = ZALVATIA.Rand.RandomFloat(0.0f, 1.0f);
			moveScalar = moveCycleMaxOffset * (float)depth / 10.0f;
		}
	}

	public void CreatePearls()
	{
		if (!MonoSingleton<PickupPrefabs>.ValidInstance())
		{
			return;
		}

		pearlObjs = new GameObject("pearlsOnly");
		if (pearlObjs == null)
		{
			return;
		}

		pearlObjs.transform.parent = transform;
		pearlObjs.transform.localPosition = Vector3.zero;

		// Ten pearls are placed 1.65 apart. -10 / 2 * 1.65 = -8.25, shifted by half a gap for an
		// even count, gives positions -7.425 to 7.425 at height 1.
		int itemCount = 10;
		float separation = wholePlatformFullWidth / itemCount;
		float startPos = -itemCount / 2 * separation;
		if ((itemCount & 1) == 0)
		{
			startPos += separation * 0.5f;
		}
		for (int i = 0; i < itemCount; i++)
		{
			Vector3 offsetPosition = new Vector3(i * separation + startPos, 1.0f, 0.0f);
			GameObject newObj = MonoSingleton<PickupPrefabs>.Instance.GetNewPickupByType(Pickup.PickupType.Pearl);
			if (newObj == null) 
			{
				return;
			}

			newObj.transform.parent = pearlObjs.transform;
			newObj.transform.localPosition = offsetPosition;
			newObj.transform.localRotation = Quaternion.identity;

			Pickup pickup = newObj.GetComponent<Pickup>();
			if (pickup != null)
			{
				// Score grows with depth: 10 at depth 0, 50 at depth 4.
				pickup.score = (depth + 1) * 10;
			}
		}
	}

	public void CreateAirTankPickup()
	{
		if (!MonoSingleton<PickupPrefabs>.ValidInstance())
		{
			return;
		}

		float halfWidth = wholePlatformFullWidth * 0.75f;
		// x falls within ±6.1875, and y sits halfway up to the row above.
		Vector3 offsetPosition = new Vector3(ZALVATIA.Rand.RandomFloat(-halfWidth * 0.5f, halfWidth * 0.5f), wholePlatformVerticalStep * 0.5f, 0.0f);
		GameObject newObj = MonoSingleton<PickupPrefabs>.Instance.GetNewPickupByType(Pickup.PickupType.AirTank);
		if (newObj == null) 
		{
			return;
		}

		newObj.transform.parent = transform;
		newObj.transform.localPosition = offsetPosition;
		newObj.transform.localRotation = Quaternion.identity;

		Pickup pickup = newObj.GetComponent<Pickup>();
		if (pickup != null)
		{
			pickup.air = 10.0f;
		}
	}

	public void CreateEnemy()
	{
		if (!MonoSingleton<EnemyPrefabs>.ValidInstance())
		{
			return;
		}

		GameObject newObj = MonoSingleton<EnemyPrefabs>.Instance.GetNewEnemyAtRandom();
		if (newObj == null) 
		{
			return;
		}

		Enemy newEnemy = newObj.GetComponent<Enemy>();
		if (newEnemy == null)
		{
			return;
		}

		// x within ±5.75 keeps the enemy one platform width inside the 16.5-wide row.
		float halfWidth = wholePlatformFullWidth * 0.5f - singlePlatformFullWidth;
		float posX = ZALVATIA.Rand.RandomFloat(-halfWidth, halfWidth);
		Vector3 offsetPosition = new Vector3(posX, wholePlatformVerticalStep * newEnemy.PlatformOffset(), 0.0f);

		newObj.transform.parent = transform;
		newObj.transform.localPosition = offsetPosition;
		newObj.transform.localRotation = Quaternion.identity;

		newEnemy.SetSpawnPos(1.0f);
	}
}
