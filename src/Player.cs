/*
 * Runs the player character as a mode machine: Start registers begin, update and end callbacks for
 * every PlayerMode with a LogicControllerBase, and each frame Update ticks immunity flashing, then
 * the active mode, then the bubble particles. Costume and accessory objects come from the shop
 * prefab pool, are parented under the player and go back to the pool when replaced or removed; the
 * costume also supplies the Animator every mode drives. In Normal mode a deadly hit spends a
 * helmet, enters Limbo if enough continue tokens are held, or kills the player, and LimboContinue
 * or LimboKill end a Limbo stay. Movement goes through a CharacterController using the shared
 * velocity field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * Player class.
 * The player behaviour for Scuba.
 * Handles collisions, movement.
 * Also handles the player's prefab (costume/accessories)
 */
public sealed class Player : MonoBehaviour
{
    /// <summary>
    /// Full-path state hashes, compared against AnimatorStateInfo.nameHash on layer 0 or passed to
    /// Animator.Play.
    /// </summary>
    public static int animState_Idle		= Animator.StringToHash("Base Layer.Idle");
	public static int animState_Swim		= Animator.StringToHash("Base Layer.Swim");
	public static int animState_HitDeath	= Animator.StringToHash("Base Layer.HitDeath");
	public static int animState_AirDeath	= Animator.StringToHash("Base Layer.AirDeath");
	public static int animState_BoatIdle	= Animator.StringToHash("Base Layer.BoatIdle");
	public static int animState_Surface		= Animator.StringToHash("Base Layer.Surface");
	public static int animState_Win			= Animator.StringToHash("Base Layer.Win");
    public static int animState_Dive		= Animator.StringToHash("Base Layer.Dive");

    /// <summary>
    /// Parameter hashes for SetBool, SetFloat and SetTrigger; hashing once avoids a string lookup
    /// on every call.
    /// </summary>
    public static int animVar_Swim				= Animator.StringToHash("swim");
    public static int animVar_SwimHorizontal	= Animator.StringToHash("swimHorizontal");
	public static int animVar_SwimVertical		= Animator.StringToHash("swimVertical");
	public static int animVar_HitDeath			= Animator.StringToHash("hitDeath");
	public static int animVar_AirDeath			= Animator.StringToHash("airDeath");
	public static int animVar_TriggerBoatIdle	= Animator.StringToHash("triggerBoatIdle");
	public static int animVar_TriggerSwimIdle	= Animator.StringToHash("triggerSwimIdle");
	public static int animVar_TriggerSurface	= Animator.StringToHash("triggerSurface");
	public static int animVar_TriggerWin		= Animator.StringToHash("triggerWin");
	public static int animVar_TriggerDive		= Animator.StringToHash("triggerDive");

	/// <summary>
	/// Pooled costume instance; null until SetCostume succeeds, and its Animator is cached in
	/// animator.
	/// </summary>
	private ShopItemInfo costume;
	private List<ShopItemInfo> accessories;
	/// <summary>
	/// Null until a costume is set; every use checks for null, so modes run without animation,
	/// though Dead_Update and Dive_Update then skip movement entirely.
	/// </summary>
	private Animator animator;
	private HUD_MeshParticles bubbles;
	
	// Immunity flash
	private float immunityTimer = 0f;
	/// <summary>
	/// Only while this is true does Update toggle visibility; once immunityTimer runs out it is
	/// cleared and the costume made visible again.
	/// </summary>
	private bool immunityFlash = false;
	/// <summary>
	/// Seconds between visibility toggles, so 0.1 gives five hidden and five shown phases per
	/// second.
	/// </summary>
	private float flashInterval = 0.1f;
	private bool flashState = false;
	private float flashTimer = 0f;

	// Respawn
	private bool canJump = false;
	private float canJumpTimer = 0f;
	
	// Movement related
	[NonSerialized] public Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Eases 10% per frame toward targetAnimDir, feeding the swim blend parameters.
	/// </summary>
	private Vector2 animDir = Vector2.zero;
	private Vector2 targetAnimDir = Vector2.zero;
	/// <summary>
	/// Written only by CommonDeathEffects, and only when its setDeathStats argument is true.
	/// </summary>
	[NonSerialized] public Vector3 deathPos = Vector3.zero;
	[NonSerialized] public bool deathByEnemy = false;
	
	// Player mode/states for logic controller
	public enum PlayerMode
	{
		/// <summary>
		/// Each value is cast to int as the mode id registered in RegisterLogicModes; None has no
		/// callbacks and so does nothing per frame.
		/// </summary>
		None,
		Normal,
		Dead,
		FrontEnd,
		Dive,
		Surface,
		Win,
		Limbo
	};
	
	/// <summary>
	/// Owns the current mode and calls the registered begin, update and end callbacks on
	/// transitions and each UpdateController call.
	/// </summary>
	private LogicControllerBase logicController = new LogicControllerBase();
	
	// Limbo state
	private GameObject limboHitObj = null;
	/// <summary>
	/// Seconds spent in the current Limbo stay; IsInLimbo reports true only once it passes 1.5.
	/// </summary>
	private float limboTimer = 0f;
	
	/// <summary>
	/// RegisterLogicModes must run before SetMode, since the controller can only switch to modes it
	/// has registered.
	/// </summary>
	void Start()
	{
		costume = null;
		accessories = new List<ShopItemInfo>();
		
		animator = null;

		bubbles = Helper.FindInChildren<HUD_MeshParticles>(this, "Bubble");
		
		RegisterLogicModes();
		SetMode(PlayerMode.None);
	}
	
	public ShopItemInfo GetCostume()
	{
		return costume;
	}
	
	/// <summary>
	/// Does nothing without a valid prefab pool, leaving any current costume in place. Re-equipping
	/// the same ID only repositions; otherwise the old costume goes back to the pool before the new
	/// one is fetched.
	/// </summary>
	public void SetCostume(Shop.ItemID itemID)
	{
		if (!MonoSingleton<ShopItemPrefabs>.ValidInstance())
			return;
		
		if (costume != null)
		{
			if (costume.itemID == itemID)
			{
				// SetCostumePositioning blindly resets position/rotation/scale.
				// Not nice for the front-end player trying to re-equip his costume.
				// Avoid doing this unless actually necessary.
				SetCostumePositioning();
				return;
			}
			costume.PoolDeactivate();
			costume = null;
		}
		
		// If the pool returns nothing, costume stays null and the player is left without one.
		GameObject costumeObj = MonoSingleton<ShopItemPrefabs>.Instance.GetNewShopItemByType(itemID);
		if (costumeObj == null)
			return;
		
		costume = costumeObj.GetComponent<ShopItemInfo>();
		animator = costumeObj.GetComponent<Animator>();
		SetCostumePositioning();
	}
	
	/**
	 * Sets the positioning and scale of the costume.
	 */
	public void SetCostumePositioning()
	{
		// Parents the costume to the player at zero local offset, identity rotation and unit
		// scale, then lets SetScale size the player itself.
		if (costume == null)
			return;
		
		GameObject costumeObj = costume.gameObject;
		if (costumeObj == null)
			return;

		costumeObj.transform.parent = transform;		
		costumeObj.transform.localPosition = Vector3.zero;		
		costumeObj.transform.localRotation = Quaternion.identity;		
		costumeObj.transform.localScale = Vector3.one;
		
		SetScale();
	}
	
	/// <summary>
	/// Chooses a target world scale of 1, or 0.75 when the Shrinker basket item is active with a
	/// positive count, and divides it by the parent's lossyScale so the player ends up at that
	/// world size. Example: shrunk target 0.75 under a parent of scale 2 gives localScale 0.375. A
	/// zero parent axis falls back to 1 instead of dividing by zero.
	/// </summary>
	public void SetScale()
	{
        float shrinkScale = 0.75f;
        Vector3 newScale = Vector3.one;

        Shop.BasketItem shrinker = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(Shop.ItemID.Shrinker);
        if (shrinker != null && shrinker.active && (int) shrinker.count > 0)
            newScale = newScale * shrinkScale;

        Vector3 parentScale = (transform.parent != null) ? transform.parent.lossyScale : Vector3.one;
        Vector3 falloffCompensation;

        falloffCompensation.x = (parentScale.x != 0f) ? (newScale.x / parentScale.x) : 1f;
        falloffCompensation.y = (parentScale.y != 0f) ? (newScale.y / parentScale.y) : 1f;
        falloffCompensation.z = (parentScale.z != 0f) ? (newScale.z / parentScale.z) : 1f;

        transform.localScale = falloffCompensation;
    }
	
	/// <summary>
	/// Returns every equipped accessory to the pool and empties the list.
	/// </summary>
	public void ClearAccessories()
	{
		foreach (ShopItemInfo accessory in accessories)
			accessory.PoolDeactivate();
		
		accessories.Clear();
	}
	
	/// <summary>
	/// Equips only items the shop stock knows and marks VisibleOnPlayer, and only when the pool
	/// exists and yields an object. Duplicates are not checked, so the same ID can be added twice;
	/// lookups then find the earlier one.
	/// </summary>
	public void AddAccessory(Shop.ItemID itemID)
	{
		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(itemID);
		if (stockItem == null || !stockItem.VisibleOnPlayer())
			return;
		
		if (!MonoSingleton<ShopItemPrefabs>.ValidInstance())
			return;
		
		GameObject obj = MonoSingleton<ShopItemPrefabs>.Instance.GetNewShopItemByType(itemID);
		if (obj == null)
			return;
		
		ShopItemInfo accessory = obj.GetComponent<ShopItemInfo>();
		accessories.Add(accessory);
		
		// Accessories attach to the child named "Head" at zero local offset and unit scale.
		obj.transform.parent = Helper.FindInChildren(transform, "Head");
		obj.transform.localPosition = Vector3.zero;		
		obj.transform.localRotation = Quaternion.identity;		
		obj.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Linear search in equip order; returns the first match, or -1 when none is equipped.
	/// </summary>
	public int FindAccessoryIndexByType(Shop.ItemID itemID)
	{
		for (int i = 0; i < accessories.Count; ++i)
		{
			if (accessories[i].itemID == itemID)
				return i;
		}
		return -1;
	}
	
	public ShopItemInfo FindAccessoryByType(Shop.ItemID itemID)
	{
		int i = FindAccessoryIndexByType(itemID);
		if (i >= 0)
			return accessories[i];
		
		return null;
	}
	
	/// <summary>
	/// Resolves each equipped item's category through the shop stock and returns the first match in
	/// equip order, or null.
	/// </summary>
	public ShopItemInfo FindAccessoryByCategory(Shop.ItemCategory category)
	{
		for (int i = 0; i < accessories.Count; ++i)
		{
			Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(accessories[i].itemID);
			if (stockItem != null && stockItem.category == category)
				return accessories[i];
		}
		return null;
	}
	
	/// <summary>
	/// Removes and pools only the first entry with this ID.
	/// </summary>
	public void RemoveAccessoryByType(Shop.ItemID itemID)
	{
		int i = FindAccessoryIndexByType(itemID);
		if (i >= 0)
		{
			accessories[i].PoolDeactivate();
			accessories.RemoveAt(i);
		}
	}
	
	/**
	 * Register the logic modes with the logic controller.
	 */
	void RegisterLogicModes()
	{
		// None is registered with null callbacks so SetMode(None) is valid but idle.
		logicController.RegisterLogicMode((int)PlayerMode.None, null, null, null);
		logicController.RegisterLogicMode((int)PlayerMode.Normal, Normal_Begin, Normal_Update, Normal_End);		
		logicController.RegisterLogicMode((int)PlayerMode.Dead, Dead_Begin, Dead_Update, Dead_End);
		logicController.RegisterLogicMode((int)PlayerMode.FrontEnd, FrontEnd_Begin, FrontEnd_Update, FrontEnd_End);
		logicController.RegisterLogicMode((int)PlayerMode.Dive, Dive_Begin, Dive_Update, Dive_End);
		logicController.RegisterLogicMode((int)PlayerMode.Surface, Surface_Begin, Surface_Update, Surface_End);
		logicController.RegisterLogicMode((int)PlayerMode.Win, Win_Begin, Win_Update, Win_End);
		logicController.RegisterLogicMode((int)PlayerMode.Limbo, Limbo_Begin, Limbo_Update, Limbo_End);
	}
	
	/**
	 * Set the current player mode.
	 */
	public void SetMode(PlayerMode mode)
	{
		logicController.SetLogicMode((int)mode);
	}
	
	/**
	 * Get the current player mode.
	 */
	public PlayerMode GetMode()
	{
		return (PlayerMode)logicController.GetLogicMode();
	}
	
	/**
	 * Get the animator for the player.
	 */
	public Animator GetAnimator()
	{
		return animator;
	}
	
	/**
	 * Get the current width of the player's collision sphere.
	 */
	public float CollisionWidth()
	{
		// Returns the collider's diameter scaled by the player's local x scale. Example: radius
		// 0.5 and localScale.x 0.75 give 0.75; without a CharacterController it returns 0.
		CharacterController controller = GetComponent<CharacterController>();		
		if (controller != null)
			return controller.radius * transform.localScale.x * 2f;
		
		return 0f;
	}
	
	/**
	 * Reset the player.
	 */
	public void Reset()
	{
		// Restores visibility first only if a flash was running, since the flash may have left
		// renderers hidden.
		if (immunityFlash)
		{
			SetRenderVisibility(true);
			immunityFlash = false;
		}
		
		immunityTimer = 0f;
		flashState = false;
		flashTimer = 0f;
		
		canJump = false;
		canJumpTimer = 1f;
		
		velocity = Vector3.zero;
		animDir = Vector2.zero;
		targetAnimDir = Vector2.zero;

		limboHitObj = null;

        // Re-enables collisions between layers 8 and 10 so no earlier ignore setting survives a
        // reset.
        Physics.IgnoreLayerCollision(8, 10, false);

		// Poolify any VFX on the player.
		VFXPrefabInfo[] vfxList = transform.GetComponentsInChildren<VFXPrefabInfo>(true);
		// The true argument includes inactive children, so hidden effects are pooled as well.
		foreach (VFXPrefabInfo vfx in vfxList)
			vfx.PoolDeactivate();
	}
	
	/**
	 * Set the renderer visibility of the player/costume/accessories.
	 */
	public void SetRenderVisibility(bool visible)
	{
		// Toggles every skinned and plain mesh renderer under the costume, inactive ones included;
		// does nothing without a costume.
		if (costume == null)
			return;
		
		SkinnedMeshRenderer[] skinnedMeshList = costume.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (SkinnedMeshRenderer skinnedMesh in skinnedMeshList)
			skinnedMesh.enabled = visible;
		
		MeshRenderer[] meshList = costume.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer mesh in meshList)
			mesh.enabled = visible;
	}
	
	/// <summary>
	/// Immunity is ticked before the mode update, so an immunity that ends this frame is already
	/// cleared when collision handling runs.
	/// </summary>
	void Update()
	{
		if (immunityTimer > 0f)
		{
			immunityTimer -= Time.deltaTime;
			
			if (immunityFlash)
			{
				// Subtracting the interval instead of zeroing keeps the remainder, so toggles stay
				// evenly spaced. Example: flashTimer 0.12 toggles and leaves 0.02.
				flashTimer += Time.deltaTime;
				if (flashTimer > flashInterval)
				{
					flashState = !flashState;
					SetRenderVisibility(flashState);
					flashTimer -= flashInterval;
				}
			}
		}
		// A separate check, so visibility is also restored when the timer was already at or below
		// zero on entry.
		if (immunityTimer <= 0f && immunityFlash)
		{
			SetRenderVisibility(true);
			immunityFlash = false;
		}
		
		logicController.UpdateController();

		// GetMode is read after the mode update, so a mode change this frame already affects the
		// bubbles.
		if (MonoSingleton<ParticleController>.ValidInstance())
			MonoSingleton<ParticleController>.Instance.UpdatePlayerBubblesNew(transform.position, GetMode(), bubbles);
	}
	
	/**
	 * Handle character controller collisions.
	 */
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		HandleCollision(hit.gameObject);
	}
	
	/**
	 * Handle collisions against an object.
	 * This is a shared function to allow both character controller collisions and regular
	 * trigger based collisions. 
	 */
	void HandleCollision(GameObject hitObj)
	{
		// Only Normal mode reacts to controller hits; other modes pass through objects without
		// effect.
		if (GetMode() != PlayerMode.Normal)
			return;
		
		if (hitObj == null)
			return;
		
		// Layer 9 or the Enemy tag counts as deadly; Surface and OceanFloor tags both report
		// reaching the surface to the GameController.
		if (hitObj.layer == 9 || hitObj.tag == "Enemy")
		{
			OnDeadlyCollision(hitObj);
		}
		else if (hitObj.tag == "Surface")
		{
			if (velocity.y > 0f)
			{
                if (MonoSingleton<GameController>.ValidInstance())
                    MonoSingleton<GameController>.Instance.OnReachedSurface();

				// Inside this branch velocity.y is positive, so this always sets it to zero,
				// stopping the upward push at the surface.
				velocity.y = Mathf.Min(velocity.y, 0f);
			}
		}
		else if (hitObj.tag == "OceanFloor")
		{
			if (MonoSingleton<GameController>.ValidInstance())
				MonoSingleton<GameController>.Instance.OnReachedSurface();
		}
	}
	
	/**
	 * Handling trigger based collision with other colliders.
	 */
	void OnTriggerEnter(Collider other)
	{
		// Pickups are collected only in Normal mode; a Pickup-tagged object without a Pickup
		// component is ignored by CollectPickup.
		if (GetMode() != PlayerMode.Normal)
			return;

		if (other.gameObject.tag == "Pickup")
			CollectPickup(other.gameObject.GetComponent<Pickup>());
	}

	public void CollectPickup(Pickup pickup)
	{
		if (pickup != null)
		{
            // Type and position are read before Collect because Collect deactivates the pickup.
            VFXPrefabInfo.VFXPrefabType vfxType = pickup.collectVFXType;
            Vector3 vfxPos = pickup.transform.position;

            // Deactivate the pickup
            pickup.Collect();

			// Create pickup VFX
            CreateVFX(vfxType, false, vfxPos);
		}
	}

	/// <summary>
	/// Within the first 1.5 seconds of Limbo this still returns false.
	/// </summary>
	public bool IsInLimbo()
	{
		return GetMode() == PlayerMode.Limbo && limboTimer > 1.5f;
	}

	public bool IsDead()
	{
		return GetMode() == PlayerMode.Dead;
	}

	/// <summary>
	/// True only when layer 0 is in HitDeath or AirDeath and at least 99% through; any other state
	/// or a missing animator gives false.
	/// </summary>
	public bool IsDeathAnimFinished()
	{
		if (animator != null)
		{
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			if (state.nameHash == animState_HitDeath || state.nameHash == animState_AirDeath)
			{
				if (state.normalizedTime >= 0.99f)
					return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// Walks from the object up through its parents and returns the nearest Enemy, so hits on child
    /// colliders still resolve to their enemy.
    /// </summary>
    Enemy GetEnemyFromObject(GameObject obj)
    {
        if (obj == null)
            return null;

        // Search up the parent hierarchy until we find an Enemy component
        for (Transform transPtr = obj.transform; transPtr != null; transPtr = transPtr.parent)
        {
            Enemy enemy = transPtr.GetComponent<Enemy>();
            if (enemy != null)
                return enemy;
        }

        return null;
    }

    /// <summary>
    /// Checks run in a set order: limbo grace, costume and mine handling, immunity, helmet, then
    /// continue or death. Costume collection and mine explosions therefore happen even during
    /// immunity, and a mine still hurts afterwards unless a later step stops it.
    /// </summary>
    public void OnDeadlyCollision(GameObject hitObj)
    {
        // No retriggering into hurt state while in limbo (dead).
        // This is to solve a timing problem where the player often dies twice when using hit helmets.
        if (IsInLimbo())
            return;

        // Kill if hit an enemy (or mine)
        if (hitObj != null)
        {
            Enemy enemy = GetEnemyFromObject(hitObj);
            if (enemy != null && costume != null)
            {
                // The boy costume ignores collectable enemies; the shark collects them as pickups,
                // pools them and takes no damage.
                switch (costume.itemID)
                {
                    case Shop.ItemID.CostumeBoy:
                        // Collectable enemies are harmless with this costume
                        if (enemy.IsCollectable())
                            return;
                        break;

                    case Shop.ItemID.CostumeShark:
                        // Shark collects other sharks instead of being hurt by them
                        if (enemy.IsCollectable())
                        {
                            MonoSingleton<GameController>.Instance.OnCollectPickup(enemy);
                            CreateVFX(VFXPrefabInfo.VFXPrefabType.PearlPickup, false, enemy.transform.position);
                            enemy.PoolDeactivate();
                            return;
                        }
                        break;
                }

                // The mine is removed with explosion effects and camera shake, but execution falls
                // through to the damage checks below.
                if (enemy.GetEnemyType() == Enemy.EnemyType.Mine)
                {
                    CreateVFX(VFXPrefabInfo.VFXPrefabType.MineExplosion, false, enemy.transform.position);
                    Fabric.EventManager.Instance.PostEvent("Sfx_MineExplode");

                    // Deactivate the mine, and don't treat as a kill
                    enemy.PoolDeactivate();

                    MonoSingleton<CameraController>.Instance.ActivateCameraShake(true);
                }
            }
        }

        // No retriggering into hurt state during continue immunity
        if (immunityTimer > 0f)
            return;

        PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
        GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;

        // If using a one-hit helmet, deactivate and grant immunity...		
        ShopItemInfo helmet = FindAccessoryByCategory(Shop.ItemCategory.Helmet);
        if (helmet != null)
        {
            Shop.BasketItem basket = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(helmet.itemID);

            VFXPrefabInfo.VFXPrefabType vfx;
            switch (helmet.itemID)
            {
                case Shop.ItemID.HitHelmetTitanium3:
                    vfx = (basket != null && (int)basket.contentCount > 1) ?
                        VFXPrefabInfo.VFXPrefabType.HelmetHitTitanium :
                        VFXPrefabInfo.VFXPrefabType.HelmetSmashTitanium3;
                    break;

                case Shop.ItemID.HitHelmetTitanium5:
                    vfx = (basket != null && (int)basket.contentCount > 1) ?
                        VFXPrefabInfo.VFXPrefabType.HelmetHitTitanium :
                        VFXPrefabInfo.VFXPrefabType.HelmetSmashTitanium5;
                    break;

                default:
                    vfx = VFXPrefabInfo.VFXPrefabType.HelmetSmash;
                    break;
            }

            CreateVFX(vfx, false, helmet.transform.position);
            Fabric.EventManager.Instance.PostEvent("Sfx_OneHitHelmetBreak");
            SetImmunityTimer(tweaks.hitHelmetImmunityTime, false);

            // Check for an unlimited purchased item in the basket first
            if (!MonoSingletonAuto<Shop>.Instance.ConsumeBasketItem(helmet.itemID))
            {
                // If the item wasn't consumed it has to be unequipped
                RemoveAccessoryByType(helmet.itemID);
            }
            return;
        }

        // Continuing needs at least the current continueTokenCost in tokens; the tokens are only
        // spent later in LimboContinue.
        bool canPlayerContinue = false;

        // If the player has enough continue tokens, enter limbo...
        Shop.BasketItem continueToken = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(Shop.ItemID.ContinueToken);
        if (continueToken != null && (int)continueToken.count >= stats.continueTokenCost)
        {
            canPlayerContinue = true;
        }
        else
        {
            ScubaAdManager.GetAdNetwork(ZALVATIAAdProviderID.Secondary);
        }

        if (canPlayerContinue)
        {
            // CommonDeathEffects here records deathPos and deathByEnemy, which is why LimboKill
            // later skips them.
            limboHitObj = hitObj;
            CommonDeathEffects(hitObj, true);
            SetMode(PlayerMode.Limbo);
            return;
        }

        // No helmet and too few tokens: default setDeathStats true records the death position.
        Kill(hitObj, true);
    }
	
	/**
	 * Timer runs out in limbo.
	 */
	public void LimboContinue()
	{
		// Decrement continue token
		PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
		// Tokens are deducted only if enough remain, but the cost doubles either way. Example:
		// cost 1 and 5 tokens leave 4 tokens and cost 2; the next continue leaves 2 and cost 4.
		GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;
		
		Shop.BasketItem continueToken = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(Shop.ItemID.ContinueToken);
		if (continueToken != null && (int)continueToken.count >= stats.continueTokenCost)
		{
            continueToken.count = (int)continueToken.count - stats.continueTokenCost;
		}
		
		// Double the continue cost for the next continue		
		stats.continueTokenCost *= 2;

		// Respawn
		SetMode(PlayerMode.Normal);
		
		// Set a brief immunity and flash timer after limbo expires...
		SetImmunityTimer(tweaks.continueImmunityTime, true);
	}

	/**
	 * Activate immunity and it's flash.
	 */
	public void SetImmunityTimer(float immunityTime, bool flash)
	{
		// A flashing immunity hides the costume at once (flashState starts false) and Update then
		// toggles it; a non-flashing one makes it visible.
		immunityTimer = immunityTime;
		immunityFlash = flash;
		flashTimer = 0f;
		flashState = !flash;
		SetRenderVisibility(flashState);
	}

	/**
	 * Player finally dies after the limbo sequence.
	 */
	public void LimboKill()
	{
		// Passes false so the death stats captured on Limbo entry are not overwritten.
		Kill(limboHitObj, false);
	}

	/**
	 * Main kill function for the player.
	 * Sets the player to the death state.
	 * Plays the death animation, death VFX, death sound.
	 */
	public void Kill(GameObject killedByObj, bool setDeathStats = true)
	{
		// Ignore if already dead
		if (IsDead())
			return;
		
		// A null killer selects the air-death animation, any object the hit-death one; these bools
		// stay set through Dead_Begin's Reset and are cleared in Dead_End.
		if (animator != null)
		{
			// If killed from the air (i.e. free fall, or crash from a boat/plane)...
			if (killedByObj == null)
			{
				animator.SetBool(animVar_AirDeath, true);
			}
			// Else killed by sea life
			else
			{
				animator.SetBool(animVar_HitDeath, true);
			}
		}
		
		// Entering Dead runs Dead_Begin, which calls Reset and clears velocity and immunity.
		SetMode(PlayerMode.Dead);
		
		MonoSingletonAuto<Shop>.Instance.UpdateBasketOnDeath();

		CommonDeathEffects(killedByObj, setDeathStats);

        // The ghost effect spawns unparented at the player's current world position.
        VFXPrefabInfo.VFXPrefabType vfx = VFXPrefabInfo.VFXPrefabType.GhostRise;

		CreateVFX(vfx, false, transform.position);
	}
	
	/// <summary>
	/// Defaults to the generic hit sound and bubble burst; an Enemy found on the killer or its
	/// parents overrides either one it defines.
	/// </summary>
	public void CommonDeathEffects(GameObject killedByObj, bool setDeathStats)
	{
		bool isMonster = false;
		string killSFX = "Sfx_Player_Takehit";
        VFXPrefabInfo.VFXPrefabType killVFX = VFXPrefabInfo.VFXPrefabType.BubbleBurst;
		
		if (killedByObj != null)
		{
            Enemy enemy = GetEnemyFromObject(killedByObj);
            if (enemy != null)
			{
				isMonster = true;
				
				// Get the VFX and SFX for the kill
				if (enemy.killVFXType != VFXPrefabInfo.VFXPrefabType.None)
					killVFX = enemy.killVFXType;
				
				if (enemy.killSFXName != null && enemy.killSFXName.Length > 0)
					killSFX = enemy.killSFXName;
			}
		}
		
		// Attached to the player's Root at zero local offset, so the burst follows the player.
		CreateVFX(killVFX, true, Vector3.zero);
		Fabric.EventManager.Instance.PostEvent(killSFX);

		if (setDeathStats)
		{
			deathPos = transform.position;
			deathByEnemy = isMonster;
		}
	}
	
	/**
	 * Create a VFX.
	 * If parentedToPlayer is set, the VFX is attached to the player's root.
	 */
	public void CreateVFX(VFXPrefabInfo.VFXPrefabType vfxType, bool parentedToPlayer, Vector3 pos)
	{
		// With parentedToPlayer the position is local to the "Root" child; otherwise the parent is
		// cleared and the position is in world space.
		if (vfxType == VFXPrefabInfo.VFXPrefabType.None)
			return;
		
		GameObject obj = MonoSingleton<VFXPrefabs>.Instance.GetNewVFXByType(vfxType);
		if (obj == null)
			return;
		
		if (parentedToPlayer)
		{
			Transform root = Helper.FindInChildren(transform, "Root");			
			if (root == null)
				return;
			
			obj.transform.parent = root;
			obj.transform.localPosition = pos;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}
		else
		{
			obj.transform.parent = null;
			obj.transform.localPosition = pos;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Reset clears velocity, so it is saved and restored to keep momentum carried in from Dive.
	/// </summary>
	public void Normal_Begin(int prevMode)
	{
		Vector3 oldVelocity = velocity;
		Reset();
		velocity = oldVelocity;
		
		if (animator != null)
		{
			// Coming back from Limbo, Limbo_Begin already set the idle trigger, so it is not fired
			// again.
			if (prevMode != (int)PlayerMode.Limbo)
			{
				animator.SetTrigger(animVar_TriggerSwimIdle);
				animator.SetBool(animVar_Swim, false);
			}
		}
	}
	
	public void Normal_Update()
	{		
		if (!MonoSingleton<GameController>.ValidInstance())
			return;

        bool jump = MonoSingleton<GameController>.Instance.Controls.TapPressed;
		float tilt = MonoSingleton<GameController>.Instance.Controls.TiltX;
		// Horizontal speed is damped toward zero by this fraction every frame after input is
		// added. Example: velocity.x 10 with no tilt becomes 9 at 0.1; touch mode with no tilt
		// uses 0.3 and gives 7.
		float sensitivityMod = 0.1f;
		
		// Touch controls velocity is initiated from using UI buttons
		// and return to zero with a delay instead of instantly stopping with no input		
		if (MonoSingleton<GameController>.Instance.Settings.Controls == GameSettings.ControlMode.Touch &&
			tilt == 0f)
		{
			sensitivityMod = 0.3f;
		}

        // Allow velocity modulation by upgrades
        float playerAccel = MonoSingleton<GameController>.Instance.playerAcceleration;

        velocity.x += tilt * playerAccel * Time.deltaTime;
		velocity.x = Mathf.Lerp(velocity.x, 0f, sensitivityMod);
		
		velocity.y += MonoSingleton<GameController>.Instance.gravity * Time.deltaTime;
		
		float speed = 250f;
		// Steers depth back toward z = 0: the further off the plane, the faster the pull, and it
		// is zero on it.
		velocity.z = -transform.position.z * speed * Time.deltaTime;

		// Clamps each component separately between the GameController's minimum and maximum
		// velocities.
		velocity = Vector3.Max(velocity, MonoSingleton<GameController>.Instance.GetPlayerMinVelocity());
		velocity = Vector3.Min(velocity, MonoSingleton<GameController>.Instance.GetPlayerMaxVelocity());		
		
		Vector3 realPos = transform.position;
		
		CharacterController controller = GetComponent<CharacterController>();		
		if (controller != null)
		{
			Vector3 move = velocity * Time.deltaTime;		
			CollisionFlags flags = controller.Move(move);
			
			// Landing on something below cancels vertical speed so gravity does not build up while
			// resting.
			if ((flags&CollisionFlags.CollidedBelow) != 0)
			{
				velocity.y = 0f;
			}
		}
		
		// Move can raise collisions that change mode, so the rest is skipped once the player is no
		// longer Normal.
		if (logicController.CurrentMode != (int)PlayerMode.Normal)
			return;
		
		Vector3 newRealPos = transform.position;
		
		// Translate the bubbles by the amount the player has moved
		bubbles.MoveAll = -(newRealPos-realPos);
		
		// Skipped while time is paused. Horizontal speed beyond 3 wins over vertical speed beyond
		// 0.5; inside both limits the swim flag turns off.
		if (animator != null && Time.timeScale > 0f) 
		{
			bool isSwimming = true;
			
			if(velocity.x < -3f)
			{
				targetAnimDir.x = -1f;
				targetAnimDir.y = 0f;
			}
			else if(velocity.x > 3f)
			{
				targetAnimDir.x = 1f;
				targetAnimDir.y = 0f;
			}
			else if(velocity.y > 0.5f)
			{
				targetAnimDir.x = 0f;
				targetAnimDir.y = 1f;
			}
			else if(velocity.y < -0.5f)
			{
				targetAnimDir.x = 0f;
				targetAnimDir.y = -1f;
			}
			else 
			{
				targetAnimDir.x = 0f;
				targetAnimDir.y = 0f;			
				isSwimming = false;
			}

			animDir.x = Mathf.Lerp(animDir.x, targetAnimDir.x, 0.1f);
			animDir.y = Mathf.Lerp(animDir.y, targetAnimDir.y, 0.1f);

			animator.SetBool(animVar_Swim, isSwimming);
			animator.SetFloat(animVar_SwimHorizontal, animDir.x);
			animator.SetFloat(animVar_SwimVertical, animDir.y);
		}
	}
	
	public void Normal_End(int nextMode)
	{
	}
	
	public void Dead_Begin(int prevMode)
	{
		Reset();
	}
	
	/// <summary>
	/// Velocity is rebuilt from zero each frame; during the death animations only depth moves,
	/// pulled toward z = -3 the same way Normal pulls toward 0.
	/// </summary>
	public void Dead_Update()
	{			
		if (animator != null)
		{
			velocity = Vector3.zero;
		
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);			
			if (state.nameHash == animState_HitDeath || state.nameHash == animState_AirDeath)
			{
				float speed = 250f;
				velocity.z = (-3f - transform.position.z) * speed * Time.deltaTime;
			}
			
			CharacterController controller = GetComponent<CharacterController>();		
			if (controller != null)
			{
				Vector3 move = velocity * Time.deltaTime;		
				controller.Move(move);
			}
		}
	}
	
	public void Dead_End(int nextMode)
	{
		// Clears the death bools so the next mode does not replay a death animation.
		if (animator != null)
		{
			animator.SetBool(animVar_HitDeath, false);
			animator.SetBool(animVar_AirDeath, false);
		}
	}
	
	public void FrontEnd_Begin(int prevMode)
	{
		Reset();
		
		// Play jumps straight to the boat idle state instead of waiting for a transition.
		if (animator != null)
			animator.Play(animState_BoatIdle);
	}
	
	public void FrontEnd_Update()
	{
	}
	
	public void FrontEnd_End(int nextMode)
	{
	}
	
	public void Dive_Begin(int prevMode)
	{	
		// Reset first, then the dive animation, then an upward starting speed of 8 that gravity
		// turns into a fall.
		Reset();
		
		// Set to dive animation
		if (animator != null)
		{
			animator.Play(animState_Dive);
		}

        // Turn off water bubble collision
        Physics.IgnoreLayerCollision(8, 13, true);
		
		// Set an initial vertical velocity for the dive
		velocity.y = 8f;
	}
	
	public void Dive_Update()
	{
		if (animator != null)
		{
			// Check whether the dive animation has completed...
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            // After SetMode the rest of this method still runs for this frame.
            if (state.nameHash == animState_Dive && state.normalizedTime >= 0.99f)
            {
                SetMode(PlayerMode.Normal);
            }

            velocity.y += MonoSingleton<GameController>.Instance.gravity * Time.deltaTime;
			
			float speed = 250f;
			velocity.z = -transform.position.z * speed * Time.deltaTime;
			
			velocity = Vector3.Max(velocity, MonoSingleton<GameController>.Instance.GetPlayerMinVelocity());
			velocity = Vector3.Min(velocity, MonoSingleton<GameController>.Instance.GetPlayerMaxVelocity());
			
			float waterSurface = MonoSingleton<GameController>.Instance.waterSurfaceHeight;
			Vector3 realPos = transform.position;

			CharacterController controller = GetComponent<CharacterController>();		
			if (controller != null)
			{
				Vector3 move = velocity * Time.deltaTime;		
				controller.Move(move);

				Vector3 newRealPos = transform.position;

				// Check if the diving player went below the water level
				// or in other words, crossed the water level plane...
				if (realPos.y > waterSurface && newRealPos.y <= waterSurface)
				{
					MonoSingleton<GameController>.Instance.OnDivingHitWaterSurface();
					
					// Create a splash effect at the surface level
					Vector3 surfacePos = transform.position;
					// The splash keeps the player's x and z but sits exactly at the water height.
					surfacePos.y = waterSurface;
					CreateVFX(VFXPrefabInfo.VFXPrefabType.DiverSplash, false, surfacePos);
				}
			}
		}
	}
	
	public void Dive_End(int nextMode)
	{
        // Turn water bubble collision back on
        Physics.IgnoreLayerCollision(8, 13, false);
    }
	
	public void Surface_Begin(int prevMode)
	{
		Reset();
		
		// Set to surface animation
		if (animator != null)
		{
			// A trigger rather than Play, so the animator's own transition starts the surfacing.
			animator.SetTrigger(animVar_TriggerSurface);
		}
		
        // Surface water layer
        Physics.IgnoreLayerCollision(8, 13, true);
    }
	
	public void Surface_Update()
	{
		// Surface animation provides the movement too,
		// however, can't move without a controller.
		if (animator != null)
		{
			CharacterController controller = GetComponent<CharacterController>();
			if (controller != null)
			{
				// Root motion from the animation is applied through the controller, so collisions
				// still hold during surfacing.
				controller.Move(animator.deltaPosition);
			}
		}
	}
	
	public void Surface_End(int nextMode)
	{
		// Surface water layer
		Physics.IgnoreLayerCollision(8, 13, false);
	}
	
	public void Win_Begin(int prevMode)
	{
		// Reset clears movement and immunity before the win animation plays from its start.
		Reset();
		
		// Set to win (jump off the boat) animation
		if (animator != null)
		{
			animator.Play(animState_Win);
		}
	}

	public void Win_Update()
	{
	}

	public void Win_End(int nextMode)
	{
	}
	
	/// <summary>
	/// Unlike other modes this skips Reset, so immunity state and attached effects are kept; only
	/// movement and swim blending are cleared.
	/// </summary>
	public void Limbo_Begin(int prevMode)
	{
		velocity = Vector3.zero;
		animDir = Vector2.zero;
		targetAnimDir = Vector2.zero;
		
		limboTimer = 0f;

		// Set a bobbing animation for limbo while player is dead
		if (animator != null)
		{
			animator.SetTrigger(animVar_TriggerSwimIdle);
			animator.SetBool(animVar_Swim, false);
		}
	}
	
	public void Limbo_Update()
	{
		// Advances the timer that IsInLimbo checks against 1.5 seconds.
		limboTimer += Time.deltaTime;
	}
	
	public void Limbo_End(int nextMode)
	{
	}
}
