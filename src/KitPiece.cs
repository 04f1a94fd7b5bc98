/*
 * A pooled level segment that, when activated, measures its world bounds and turns its child
 * spawner markers into pooled enemies and pickups parented to itself, then hides the markers. Its
 * bounds drive the visibility checks made by the level manager, which also calls UpdatePickups on
 * visible pieces to run sonar, magnet and photo effects. Bounds are measured once relative to the
 * piece's position and re-offset on each activation or Translate, so the piece must be positioned
 * before PoolActivate. Deactivation sends the active child enemies and pickups back to their pools
 * before the piece itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// a single kit piece of the level

public sealed class KitPiece : GamePoolObject
{
    // locators and links

    public GameObject endLocator;

    // kit piece information

    public int id;
    /// <summary>
    /// Compared against the level manager's inclusive min and max difficulty when the next piece is
    /// chosen.
    /// </summary>
    public int difficulty;
    /// <summary>
    /// Stamped from a running counter on each activation; the chooser skips pieces stamped within
    /// the last two activations, and level creation resets it to zero.
    /// </summary>
    [NonSerialized]
    public int age;

    // others

    private Bounds baseBounds;
    /// <summary>
    /// Stays false when no MeshRenderer is found; bounds then stay empty and FindKitPieceBounds
    /// returns false.
    /// </summary>
    private bool baseBoundsInitialised;

    /// <summary>
    /// World-space bounds: baseBounds shifted by the current position, kept in step by Translate.
    /// </summary>
    [NonSerialized]
    public Bounds bounds;

    public override void PoolInitialise()
    {
        // Measures bounds while pooled so later calls only need to re-offset them.
        FindKitPieceBounds();

        base.PoolInitialise();
    }

    public override void PoolActivate()
    {
        base.PoolActivate();

        // Runs after the manager has placed the piece, so the world bounds match the new position.
        FindKitPieceBounds();

        // Spawned enemies and pearls are set to the player's starting z so they share the player's
        // plane.
        float overrideZ = MonoSingleton<GameController>.Instance.playerStartPos.z;

        // create enemies
        EnemySpawner[] spawners = this.transform.GetComponentsInChildren<EnemySpawner>(true);
        // Inactive spawners are included because each marker is hidden after use, and a reused
        // piece must find them again.
        foreach (EnemySpawner spawner in spawners)
        {
            Vector3 spawnPos = spawner.transform.position;
            spawnPos.z = overrideZ;
            CreateEnemy(spawner, spawnPos);
        }
        // create pickups
        PickupSpawner[] pickups = this.transform.GetComponentsInChildren<PickupSpawner>(true);
        foreach (PickupSpawner p in pickups)
        {
            CreatePickup(p, overrideZ);
        }
    }

    public override void PoolDeactivate()
    {
        // deactivate enemies
        Enemy[] enemies = this.transform.GetComponentsInChildren<Enemy>();
        // Only active enemies are found, so ones already inactive are left alone.
        foreach (Enemy e in enemies)
        {
            e.PoolDeactivate();
        }

        // deactivate pickups
        Pickup[] pickups = this.transform.GetComponentsInChildren<Pickup>();
        foreach (Pickup p in pickups)
        {
            p.PoolDeactivate();
        }

        base.PoolDeactivate();
    }

    public bool FindKitPieceBounds()
    {
        // Renderer bounds are measured once; later calls only shift the stored bounds.
        if (!this.baseBoundsInitialised)
        {
            // find the world extremities
            MeshRenderer[] renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer r in renderers)
            {
                // The first renderer seeds the box, so Encapsulate does not also take in the
                // default box at the origin.
                if (!this.baseBoundsInitialised)
                {
                    this.baseBounds = r.bounds;
                    this.baseBoundsInitialised = true;
                }
                else
                {
                    this.baseBounds.Encapsulate(r.bounds);
                }
            }

            // de-offset extremities
            if (this.baseBoundsInitialised)
                this.baseBounds.center -= this.transform.position;
        }

        // update offset
        this.bounds = this.baseBounds;
        // Example: base center (0, -5, 0) with the piece at (0, -100, 0) gives world center (0,
        // -105, 0).
        this.bounds.center += this.transform.position;

        return this.baseBoundsInitialised;
    }

    /// <summary>
    /// Tests whether [minY, maxY] overlaps a window of worldThruScreenHeight centred on playerY.
    /// Example: playerY -50, height 20 gives -60..-40; a span -70..-58 overlaps, -80..-61 does not.
    /// Touching edges count as visible.
    /// </summary>
    public static bool IsRangeVisible( float minY, float maxY, float playerY, float worldThruScreenHeight )
    {
        // check visibility vs display
        float minCamY = playerY - (worldThruScreenHeight * 0.5f);
        float maxCamY = playerY + (worldThruScreenHeight * 0.5f);

        if (maxY < minCamY || minY > maxCamY)
            return false;

        return true;
    }

    /// <summary>
    /// Uses the world bounds, so it is only correct after FindKitPieceBounds or Translate has
    /// updated them.
    /// </summary>
    public bool IsVisible(float playerY, float worldThruScreenHeight)
    {
        return IsRangeVisible( bounds.min.y, bounds.max.y, playerY, worldThruScreenHeight );
    }

    /// <summary>
    /// Spawns a pooled enemy for one marker, possibly skipping it or switching its type by depth,
    /// then hides the marker whether or not an enemy was made. A null spawner or missing enemy
    /// prefab singleton returns early and leaves the marker visible.
    /// </summary>
    public void CreateEnemy(EnemySpawner e, Vector3 pos)
    {
        if (e == null)
        {
            return;
        }

        if (!MonoSingleton<EnemyPrefabs>.ValidInstance())
        {
            return;
        }

        //
        // number to spawn if active is dependent on depth
        // i.e. a simple probability of spawning based on depth.
        //

        PlayerStats pStats = MonoSingleton<GameController>.Instance.Stats;

        // difficulty depth
        float minDepth = 200.0f;
        float maxDepth = 750.0f;
        float depth = ZALVATIA.Math.Limit((float)pStats.depth, minDepth, maxDepth);
        // Depth is clamped to 200..750 and mapped to 0..1: depth 475 gives (475-200)/550 = 0.5,
        // and any depth at or past 750 gives 1.
        float depth01 = (depth - minDepth) / (maxDepth - minDepth);

        // check for random spawn based on difficulty
        bool doCreate = true;
        if (e.activateOnDifficulty)
        {
            // At depth01 0.5, a difficulty-gated spawner creates its enemy about half the time.
            doCreate = ZALVATIA.Rand.RandomFloat(0.0f, 1.0f) < depth01;
        }

        // create if enabled ok
        if (doCreate)
        {
            // create an enemy to this display

            Enemy.EnemyType enemyType = e.enemyType;

            // check for angler swaparoo depending on the difficulty
            if (e.canSwitchForAnglerFish)
            {
                // Switch chance is 0.8 at full depth; at depth01 0.5 it is 0.4.
                float anglerPercent = depth01 * 0.8f;
                if (ZALVATIA.Rand.RandomFloat(0.0f, 1.0f) < anglerPercent)
                {
                    enemyType = Enemy.EnemyType.AnglerFish;
                }
            }

            // create the object from the pool
            GameObject newObj = MonoSingleton<EnemyPrefabs>.Instance.GetNewEnemyByType(enemyType);
            // A null from the pool skips the enemy but still hides the marker below.
            if (newObj != null)
            {
                // set main transform
                newObj.transform.parent = this.transform;
                // Parented to the piece, so PoolDeactivate finds it and Translate moves it along.
                newObj.transform.position = pos;
                newObj.transform.localRotation = Quaternion.identity;

                Enemy enemy = newObj.GetComponent<Enemy>();
                if (enemy != null)
                {
                    enemy.SetSpawnPos(e.panicAvoidSpanScalar);
                }
            }
        }

        // deactivate the display object
        if (e.gameObject.activeSelf)
        {
            e.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Spawns the pooled pickup for a marker and sets per-type values. Unlike CreateEnemy, a
    /// disabled spawner, a missing prefab singleton, a null object or a missing Pickup returns
    /// before the marker is hidden, so the marker stays active.
    /// </summary>
    public void CreatePickup(PickupSpawner p, float overrideZ)
    {
        if (p == null)
        {
            return;
        }
        if (!p.pickupEnabled)
        {
            return;
        }
        if (!MonoSingleton<PickupPrefabs>.ValidInstance())
        {
            return;
        }

        GameObject newObj = MonoSingleton<PickupPrefabs>.Instance.GetNewPickupByType(p.pickupType);
        if( newObj == null )
        {
            return;
        }

        Pickup pickupComp = newObj.GetComponent<Pickup>();
        if (pickupComp == null)
        {
            return;
        }

        Vector3 pos = p.transform.position; ;
        Quaternion rot = p.transform.rotation;
        // Pearls take the shared z and no rotation; starfish keep the marker's z and rotation; air
        // tanks set air, not score; other types keep the prefab's values.
        switch (p.pickupType)
        {
            case Pickup.PickupType.Pearl:
                pos.z = overrideZ;
                rot = Quaternion.identity;
                pickupComp.score = 1;
                break;

            case Pickup.PickupType.Starfish:
                pickupComp.score = 1;
                break;

            case Pickup.PickupType.AirTank:
                pickupComp.air = 10;
                break;
        }

        // set main transform
        newObj.transform.parent = this.transform;
        newObj.transform.position = pos;
        newObj.transform.localRotation = rot;

        // deactivate the display object
        if (p.gameObject.activeSelf)
        {
            p.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shifts the world bounds together with the transform, so visibility checks stay correct
    /// without measuring renderers again.
    /// </summary>
    public void Translate( Vector3 offset )
    {
        this.transform.position += offset;
        this.bounds.center += offset;
    }

    private float starfishMagnetOperatingDistance;

    /// <summary>
    /// Pearls further than this from the player on y are not pulled.
    /// </summary>
    private float pearlMagnetOperatingDistance = 10.0f;
    /// <summary>
    /// Pull speeds in units per second: max when level with the player on y, min at the operating
    /// distance.
    /// </summary>
    private float pearlMagnetMinPullSpeed = 7.5f;
    private float pearlMagnetMaxPullSpeed = 60.0f;

    /// <summary>
    /// Compared with squared distance, so no square root is needed.
    /// </summary>
    private float starfishMagnetMaxDistance2 = 144.0f; // 12.0f x 12.0f

    /// <summary>
    /// Per-frame pass for a visible piece: it works out once whether the next pearl would beat the
    /// high score or pass a leaderboard entry, then applies sonar, magnet and photo effects to each
    /// active pearl and the magnet to each active starfish.
    /// </summary>
    public void UpdatePickups(Player player, bool hasPearlMagnet, bool hasStarfishMagnet)
    {
        PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;

        //
        // powerups
        //

        // pearls

        Shop.BasketItem pearlDoubler = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( Shop.ItemID.PearlDoubler );
        // 2 when the pearl doubler is owned and active, so the checks below look one pearl's worth
        // of score ahead.
        int pearlMultiplier = pearlDoubler != null && pearlDoubler.active && (int)pearlDoubler.count > 0 ? 2 : 1;
        bool showSonar = false;
        // True only when the next pearl crosses the high score: hiScore 100, score 99, multiplier
        // 2 gives 101 > 100; a score of 101, already past it, gives false. The minimum hi-score
        // gate keeps it off for low high scores.
        if ((int)playerStats.hiScore >= GameTweaks.showSonarMinHiScore && (int)playerStats.score <= (int)playerStats.hiScore && (int)playerStats.score + pearlMultiplier > (int)playerStats.hiScore )
        {
            showSonar = true;
        }

        // photos

        bool fbLogin = false;
        Material pearlMaterial = null;
        List<LeaderboardEntry> fbLeader = ZALVATIAFacebookManager.GetLeaderboard();
        if (fbLeader != null)
        {
            // Photos are used only when logged in and the leaderboard has entries.
            fbLogin = FB.IsLoggedIn && fbLeader.Count > 0;

            for( int i = 0; i < fbLeader.Count; i++ )
            {
                // Finds the first entry the next pearl would reach or pass from below: score 48
                // with multiplier 2 matches an entry of 49 or 50. Entries without a picture
                // material are passed over.
                if( (int)playerStats.score < fbLeader[i].score && (int)playerStats.score + pearlMultiplier >= fbLeader[i].score )
                {
                    pearlMaterial = ZALVATIAFacebookManager.GetLeaderboardPictureMaterial( fbLeader[i].id );
                    if( pearlMaterial != null )
                    {
                        break;
                    }
                }
            }
        }

        // animate individual creatures

        Pickup[] allPickups = this.transform.GetComponentsInChildren<Pickup>();

        foreach (Pickup p in allPickups)
        {
            // Inactive pickups are skipped.
            if (!p.gameObject.activeSelf)
                continue;

            switch (p.GetPickupType())
            {
                case Pickup.PickupType.Pearl:
                    PickupPearl pearl = p.gameObject.GetComponent<PickupPearl>();
                    if (pearl != null)
                    {
                        UpdatePearlSonar( showSonar, pearl, player );
                        if (hasPearlMagnet)
                        {
                            this.UpdatePearlMagnet(pearl, player);
                        }
                        
                        if (fbLogin)
                        {
                            this.UpdatePearlPhotos(pearl, player, pearlMaterial);
                        }
                    }
                    break;

                case Pickup.PickupType.Starfish:
                    // magnet controls
                    if (hasStarfishMagnet)
                    {
                        UpdateStarfishMagnet(p, player);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Sonar shows only on pearls below the player and only when showSonar is set; pearls level
    /// with or above the player are switched off.
    /// </summary>
    public void UpdatePearlSonar(bool showSonar, PickupPearl pearl, Player player)
    {
        //  see if we are below the player...if so if the pearl should have a red sonar
        Vector3 playerPos = player.transform.position;
        Vector3 pearlPos = pearl.transform.position;

        // should we show the sonar...
        if (pearlPos.y < playerPos.y)
        {
            pearl.SetSonarActive( showSonar );
        }
        else
        {
            pearl.SetSonarActive( false );
        }
    }

    /// <summary>
    /// Pulls a pearl toward the player while it is within the operating distance on y, faster the
    /// closer it is. Example: 5 units below gives percent 0.5 and speed lerp(60, 7.5, 0.5) = 33.75
    /// units/s, about 0.56 units per frame at 60 fps.
    /// </summary>
    public void UpdatePearlMagnet(Pickup pickup, Player player)
    {
        Vector3 playerPos = player.transform.position;
        Vector3 pearlPos = pickup.transform.position;

        Vector3 pearlToPlayer = playerPos - pearlPos;

        // ok...so when was the pearl in position between [-10.0 .. 10.0]
        if (Mathf.Abs(pearlToPlayer.y) > this.pearlMagnetOperatingDistance)
            return;

        // ok...from a distance 0.0 .. 1.0
        float percent = Mathf.Abs(pearlToPlayer.y) / this.pearlMagnetOperatingDistance;

        Vector3 pearlToPlayerNormalised = pearlToPlayer.normalized;
        float pearlToPlayerMagnitude2 = pearlToPlayer.sqrMagnitude;

        float dynamicSpeed = Mathf.Lerp(this.pearlMagnetMaxPullSpeed, this.pearlMagnetMinPullSpeed, percent);
        float thisPearlSpeed = dynamicSpeed * Time.deltaTime;
        // Squared lengths are compared below: if this frame's step would reach or pass the player,
        // the pearl is collected directly instead of moved.
        float thisPearlSpeed2 = thisPearlSpeed * thisPearlSpeed;

        // will the movement overshoot it...? if so collect

        if (thisPearlSpeed2 <= pearlToPlayerMagnitude2)
        {
            // move pickup closer to player
            pickup.transform.position += pearlToPlayerNormalised * thisPearlSpeed;
        }
        else
        {
            // it has probably overshot it + failed to collide with pearl - activate it now
            player.CollectPickup(pickup);
        }
    }

    /// <summary>
    /// Same pull-then-collect scheme as the pearl magnet, but the pull reuses the pearl distance
    /// and speed settings.
    /// </summary>
    public void UpdateStarfishMagnet(Pickup pickup, Player player)
    {
        Vector3 playerPos = player.transform.position;
        Vector3 pearlPos = pickup.transform.position;

        Vector3 pearlToPlayer = playerPos - pearlPos;

        if (pearlToPlayer.y > this.starfishMagnetOperatingDistance)
            return;

        float pearlToPlayerMagnitude2 = pearlToPlayer.sqrMagnitude;
        // Beyond 12 units in straight-line distance, the starfish is not pulled.
        if (pearlToPlayerMagnitude2 > starfishMagnetMaxDistance2)
            return;

        // ok...from a distance 0.0 .. 1.0
        float percent = Mathf.Abs(pearlToPlayer.y) / this.pearlMagnetOperatingDistance;

        Vector3 pearlToPlayerNormalised = pearlToPlayer.normalized;

        float dynamicSpeed = Mathf.Lerp(this.pearlMagnetMaxPullSpeed, this.pearlMagnetMinPullSpeed, percent);
        float thisPearlSpeed = dynamicSpeed * Time.deltaTime;
        float thisPearlSpeed2 = thisPearlSpeed * thisPearlSpeed;

        // will the movement overshoot it...? if so collect

        if (thisPearlSpeed2 <= pearlToPlayerMagnitude2)
        {
            // move pickup closer to player
            pickup.transform.position += pearlToPlayerNormalised * thisPearlSpeed;
        }
        else
        {
            // it has probably overshot it + failed to collide with pearl - activate it now
            player.CollectPickup(pickup);
        }
    }

    /// <summary>
    /// Shows the photo on a pearl below the player; any other pearl, or a null material, goes back
    /// to no photo.
    /// </summary>
    public void UpdatePearlPhotos( PickupPearl pearl, Player player, Material photoMaterial )
    {
        //  see if we are below the player...if so the pearl should show the photo
        Vector3 playerPos = player.transform.position;
        Vector3 pearlPos = pearl.transform.position;

        // should we show the photo...
        if (pearlPos.y < playerPos.y && photoMaterial != null)
        {
            pearl.SetPhotoActive( true, photoMaterial );
        }
        else
        {
            pearl.SetPhotoActive( false, null );
        }
    }
}
