/*
 * Keeps three pools of level pieces (start, main, end) and builds a downward level from them under
 * one holder object. CreateLevel places a start piece; UpdateLevel then sends pieces that leave
 * the visible band back to their pools and adds one main piece at the lowest visible end locator
 * when that point lies below zero. Each activation stamps the piece with a running age and logs
 * its id, and the main-pool chooser uses those ages and a difficulty window to avoid repeats.
 * Initialise must run first; most methods return early while the holder is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KitPiecePrefabs : MonoSingleton<KitPiecePrefabs>
{
    // gameObject prefabs selection

    public List<GameObject> startPrefabs;
    public List<GameObject> mainPrefabs;
    public List<GameObject> endPrefabs;

    // gameObject pools

    private GameObjectPool startPool;
    private GameObjectPool mainPool;
    private GameObjectPool endPool;

    // level tracking

    private GameObject levelHolder;

    /// <summary>
    /// Running activation counter; the newest piece carries its current value.
    /// </summary>
    private int age;
    /// <summary>
    /// Refilled on each UpdateLevel with the pieces under the holder.
    /// </summary>
    private List<KitPiece> currKitPieces = new List<KitPiece>(32);
    /// <summary>
    /// Ids in activation order since the last CreateLevel, read by GetLevelKitPieceIDs.
    /// </summary>
    private List<int> levelKitPieceIDs = new List<int>(100);

    // difficulty setting
    private int minDifficulty = 0;
    private int maxDifficulty = 10;
    /// <summary>
    /// Inclusive bounds used by the chooser; Initialise resets them to 0 and 10.
    /// </summary>
    public int MinDifficulty { get { return this.minDifficulty; } set { this.minDifficulty = value; } }
    public int MaxDifficulty { get { return this.maxDifficulty; } set { this.maxDifficulty = value; } }

    /// <summary>
    /// When set, the chooser ignores age and difficulty and returns only a free main object whose
    /// name matches mainPrefabs[overrideKPNo], or null if none does.
    /// </summary>
    [NonSerialized]
    public bool overrideKPChoice = false;
    [NonSerialized]
    public int overrideKPNo = 0;

    public void Initialise()
    {
        // create a holder for level
        this.levelHolder = new GameObject("level");
        if (this.levelHolder == null)
            return;

        this.levelHolder.transform.parent = this.transform;

        // create pools

        this.startPool = new GameObjectPool();
        this.mainPool = new GameObjectPool();
        this.endPool = new GameObjectPool();

        this.startPool.Initialise("startPool", this.transform, this.startPrefabs, 1);
        this.mainPool.Initialise("mainPool", this.transform, this.mainPrefabs, 3);
        this.endPool.Initialise("endPool", this.transform, this.endPrefabs, 1);

        //

        this.overrideKPChoice = false;
        this.overrideKPNo = 0;

        this.minDifficulty = 0;
        this.maxDifficulty = 10;
    }

    // GameObject Pool function delegates

    public void InitOnCreateLevelDelegate(GameObject obj)
    {
        // Applied to every main pool object by CreateLevel right after age is reset to 0, so no
        // piece is held back by the age rule in the new level.
        KitPiece kitPiece = obj.GetComponent<KitPiece>();
        if (kitPiece != null)
        {
            kitPiece.age = age;
        }
    }

    /// <summary>
    /// Main pool chooser: picks at random among free objects that pass the age and difficulty
    /// filters, and drops the filters one at a time when nothing passes.
    /// </summary>
    public GameObject ChooseFreeKitPieceDelegate(List<GameObject> objs)
    {
        if( this.overrideKPChoice )
        {
            string kitPieceName = this.mainPrefabs[this.overrideKPNo].name;
            for( int i = 0; i < objs.Count; i++ )
            {
                if( objs[i].name == kitPieceName )
                {
                    return objs[i];
                }
            }

            return null;
        }

        // prohibit too frequent usage of particular objects
        int minAge = Mathf.Max(this.age - 2, 0);
        bool useAgeRestriction = true;
        bool useDifficultyRestriction = true;

        int tries = 0;

        // Filled only on the pass that ends the loop, so it is empty whenever the loop repeats.
        List<GameObject> availableObjs = new List<GameObject>(objs.Count);
        while (true)
        {
            // build availableObj list

            for (int i = 0; i < objs.Count; i++)
            {
                KitPiece objKitPiece = objs[i].GetComponent<KitPiece>();
                if (objKitPiece != null)
                {
                    bool validAge = !useAgeRestriction || objKitPiece.age <= minAge;
                    bool validDifficulty = !useDifficultyRestriction || ( objKitPiece.difficulty >= this.minDifficulty && objKitPiece.difficulty <= this.maxDifficulty );

                    if (validAge && validDifficulty)
                    {
                        availableObjs.Add(objs[i]);
                    }
                }
            }

            if (availableObjs.Count > 0)
                break;

            // i.e. did not find any objects then relax conditions then try again
            switch (tries)
            {
                // Pass 1 drops the age rule, pass 2 also drops difficulty, and pass 3 ends the
                // loop; objects without a KitPiece never qualify, so null can still be returned.
                case 0:
                    useAgeRestriction = false;
                    ++tries;
                    break;

                case 1:
                    // no choice but to drop the difficulty restriction...else nothing will ever be drawn...
                    useDifficultyRestriction = false;
                    ++tries;
                    break;

                case 2:
                    ++tries;
                    break;
            }

            // give up at this point...
            if (tries > 2)
                break;
        }

        // select object at random object
        if (availableObjs.Count > 0)
        {
            int randObj = ZALVATIA.Rand.RandomInt(0, availableObjs.Count);
            return availableObjs[randObj];
        }

        return null;
    }

    // level control functions [creation, update, destroy]

    public void CreateLevel(Player player, float rangeVisible, Vector3 startPos)
    {
        // Resets age and the id log, sets main pool ages to 0, places a start piece at startPos,
        // then runs one UpdateLevel so a main piece can be chained on.
        if (this.levelHolder == null)
            return;

        // reset 
        this.age = 0;

        // clear existing information
        this.levelKitPieceIDs.Clear();

        // when we create the level - set the age to zero using the create delegate
        this.mainPool.ApplyDelegateToPoolObjects(InitOnCreateLevelDelegate);

        // create at start pos an available start object
        Vector3 pos = startPos;
        GameObject poolObj = this.startPool.GetFreePoolObject();
        if (poolObj != null)
        {
            // pos moves to the start piece's end locator but is not used again here, since
            // UpdateLevel finds the lowest locator itself.
            this.ActivatePoolObject(poolObj, ref pos);
        }

        // now finish up with an update to create things
        this.UpdateLevel( player, rangeVisible );
    }

    /// <summary>
    /// Stamps age, logs the id, parents the object under the holder at pos, activates it, then
    /// rewrites pos to the end locator's world position for the next piece. Returns false with pos
    /// untouched for a null object, a missing KitPiece or a missing end locator; only in the last
    /// case has the piece already been placed.
    /// </summary>
    public bool ActivatePoolObject( GameObject poolObject, ref Vector3 pos )
    {
        if (poolObject == null)
            return false;

        KitPiece kitPieceComp = poolObject.GetComponent<KitPiece>();
        if (kitPieceComp == null)
            return false;

        // Pre-increment, so the first piece after a reset gets age 1.
        kitPieceComp.age = ++age;

        levelKitPieceIDs.Add(kitPieceComp.id);

        // set main transform
        poolObject.transform.parent = this.levelHolder.transform;
        poolObject.transform.localPosition = pos;
        poolObject.transform.localRotation = Quaternion.identity;

        // Activated after placement, so its bounds and spawned objects use the new location.
        kitPieceComp.PoolActivate();

        // set new result to create level
        if (kitPieceComp.endLocator != null)
        {
            pos = kitPieceComp.endLocator.transform.position;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends every active piece under the holder back to its pool; each piece first deactivates its
    /// own active enemies and pickups.
    /// </summary>
    public void DestroyLevel()
    {
        if (this.levelHolder == null)
            return;

        KitPiece[] kitPieces = this.levelHolder.GetComponentsInChildren<KitPiece>();
        foreach (KitPiece kp in kitPieces)
        {
            kp.PoolDeactivate();
        }
    }

    /// <summary>
    /// Per-frame level step; the player must be non-null.
    /// </summary>
    public void UpdateLevel(Player player, float rangeVisible)
    {
        if (this.levelHolder == null)
            return;

        // level work
        Vector3 playerPos = player.transform.position;

        // get the magnet controls
        bool usePearlMagnet = false;
        Shop.BasketItem pItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( Shop.ItemID.PearlMagnet );
        // A magnet counts only when its basket item exists, is active and has a positive count;
        // the starfish magnet is tied to the CostumeFish item.
        if( pItem!= null && pItem.active && (int)pItem.count > 0 )
        {
            usePearlMagnet = true;
        }

        bool useStarfishMagnet = false;
        pItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( Shop.ItemID.CostumeFish );
        if( pItem != null && pItem.active && (int)pItem.count > 0 )
        {
            useStarfishMagnet = true;
        }

        // collate information...
        Vector3 minKitPos = Vector3.zero;
        // minKitPos starts at y 0, so only visible pieces whose end locator lies below zero can
        // lower it; if none do, no piece is added.
        currKitPieces.Clear();

        Transform levelTransform = this.levelHolder.transform;
        // Children without a KitPiece are ignored.
        for (int i = 0, iEnd = levelTransform.childCount; i < iEnd; ++i)
        {
            Transform child = levelTransform.GetChild(i);
            if (child == null || child.gameObject == null)
                continue;

            KitPiece kp = child.gameObject.GetComponent<KitPiece>();
            if (kp == null)
                continue;

            this.currKitPieces.Add(kp);
        }

        // update each kit
        for (int i = 0, iEnd = this.currKitPieces.Count; i < iEnd; i += 1)
        {
            KitPiece kp = this.currKitPieces[i];
            // Visible pieces track the lowest end locator and run pickup effects, so each one
            // needs an endLocator; the rest go back to the pool.
            if (kp.IsVisible(playerPos.y, rangeVisible) )
            {
                // find the lowest point
                Vector3 kitPos = kp.endLocator.transform.position;
                if (kitPos.y < minKitPos.y)
                {
                    minKitPos = kitPos;
                }

                kp.UpdatePickups(player, usePearlMagnet, useStarfishMagnet);
            }
            else
            {
                // out of range, return it to the pool
                kp.PoolDeactivate();
            }
        }

        // if low kit pice not created create
        if (minKitPos.y < 0.0f && KitPiece.IsRangeVisible(minKitPos.y, minKitPos.y, playerPos.y, rangeVisible) )
        {
            // At most one main piece is added per call, and only when the lowest locator is itself
            // in view: player y -50 with range 20 adds a piece at a locator at -58, but a locator
            // at -65 waits.
            GameObject poolObj = this.mainPool.GetFreePoolObject(ChooseFreeKitPieceDelegate);
            if (poolObj != null)
            {
                // minKitPos is updated by ref but not used again in this call.
                ActivatePoolObject(poolObj, ref minKitPos);
            }
        }
    }

    // functions which effect all levels..

    public void TranslateLevel(Vector3 offset)
    {
        // Moves every active piece, keeping each piece's bounds in step.
        if (this.levelHolder == null)
            return;

        KitPiece[] kitPieces = this.levelHolder.GetComponentsInChildren<KitPiece>();
        foreach (KitPiece kp in kitPieces)
        {
            kp.Translate(offset);
        }
    }

    /// <summary>
    /// Reports the id of the first active piece whose bounds contain pos, and pos relative to that
    /// box's minimum corner; otherwise returns false with "undefined" and pos unchanged. The holder
    /// must exist, since there is no null check here.
    /// </summary>
    public bool GetLocationInfo(Vector3 pos, out string kitPieceName, out Vector3 kitPieceRelativePos)
    {
        kitPieceName = "undefined";
        kitPieceRelativePos = pos;

        KitPiece[] kitPieces = this.levelHolder.GetComponentsInChildren<KitPiece>();
        foreach (KitPiece kp in kitPieces)
        {
            if (kp.bounds.Contains(pos))
            {
                kitPieceName = kp.id.ToString();
                kitPieceRelativePos = pos - kp.bounds.min;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a comma-separated list such as "3, 7, 12"; empty when no pieces were logged.
    /// </summary>
    public void GetLevelKitPieceIDs(out string idList)
    {
        idList = string.Empty;

        int count = levelKitPieceIDs.Count;
        for (int i = 0; i <count; i += 1)
        {
            int id = levelKitPieceIDs[i];
            idList += id.ToString();
            if (i < count - 1)
            {
                idList += ", ";
            }
        }
    }

    //
    // shader warm up functions
    //

    public bool WarmupKitPiece( GameObject poolObject, ref Vector3 pos )
    {
        // Same as ActivatePoolObject; pos chains on to each piece's end locator.
        return ActivatePoolObject( poolObject, ref pos );
    }

    /// <summary>
    /// Activates every free object of each pool in turn, chaining positions from the origin, so
    /// each piece is built once. Each loop ends only when its pool returns null, and each
    /// activation also logs an id and advances age.
    /// </summary>
    public void WarmupAllKitPieces()
    {
        if (this.levelHolder == null)
            return;

        Vector3 pos = new Vector3();

        GameObject poolObj = this.startPool.GetFreePoolObject();
        while (poolObj != null)
        {
            WarmupKitPiece(poolObj, ref pos);
            poolObj = this.startPool.GetFreePoolObject();
        }

        poolObj = this.mainPool.GetFreePoolObject();
        while (poolObj != null)
        {
            WarmupKitPiece(poolObj, ref pos);
            poolObj = this.mainPool.GetFreePoolObject();
        }

        poolObj = this.endPool.GetFreePoolObject();
        while (poolObj != null)
        {
            WarmupKitPiece(poolObj, ref pos);
            poolObj = this.endPool.GetFreePoolObject();
        }
    }
}
