/*
 * Runs the shop screen as a menu mode. Begin resets per-visit state and either builds the UI at
 * once or waits for the scorecard to animate away. SetupMenu then maps the buttons, builds a row
 * of item objects that behaves like a spinning carousel, and may start a scripted tutorial or
 * gacha sequence. Each Update steps the tutorial script, runs the swipe physics, refreshes the
 * facing item's labels and buttons, animates the pearl total and opens any dialog queued in
 * squarkMode. Button handlers buy, hire through an advert or equip items via the Shop singleton
 * and report purchase events to GameController, and End saves settings if needed and tears the
 * scene objects down.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// MenuLogicMode subclass: uiRoot, prevMenuMode, AddUIRoot and the button mapping helpers used
/// below are not declared here and come from the base class.
/// </summary>
public class MenuMode_Shop : MenuLogicMode {

	// shopkeeper vars...
	public UIButton uiButtonCancel;
	public UIButton uiButtonBack;
	public UIButton uiButtonSwipe;
	public UIButton uiButtonHire;
	public UIButton uiButtonBuy;
	public UIButton uiButtonPremiumPurchase;
	public UIGrid uiGridPearlCost;
	public UIGrid uiGridPearlTotal;
	public UIGrid uiGridQuantitySmall;
	public UIGrid uiGridQuantityLarge;

	/// <summary>
	/// World point where PopulateShop places the carousel container, found on the camera ray
	/// through the screen point at half width and 65% height.
	/// </summary>
	public Vector3 initialContainerPos = Vector3.zero;
	/// <summary>
	/// Distance along a camera ray at which screen points become world points, used both to place
	/// the container and to turn finger drags into world movement.
	/// </summary>
	public float shopItemObjectCameraDistance = 8.0f;

	/// <summary>
	/// Seconds left before SetupMenu runs while the scorecard animates away; UpdateSquarkMode opens
	/// no dialog while it is above zero.
	/// </summary>
	public float scoreCardTimer = 0.0f;
	/// <summary>
	/// Set by buys, equips and a finished purchase script; End saves prefs only when it is true.
	/// </summary>
	public bool settingsChanged = false;
	/// <summary>
	/// Once a purchase succeeds during this visit, leaving the shop skips the special-offer roll.
	/// </summary>
	public bool purchaseMade = false;

	/// <summary>
	/// Index of the stock item facing the player, recomputed each frame in UpdateSwipe from
	/// swipeAngle and set directly by the tutorial's CarouselSetItem stage.
	/// </summary>
	public int stockItemIndex = 0;
	/// <summary>
	/// True while the facing item is zoomed in; it switches the camera to ShopZoomed and drives
	/// each item's focusTimer.
	/// </summary>
	public bool stockItemSelected = false;
	public GameObject shopItemContainerObj = null;
	/// <summary>
	/// One entry per stock item, indexed like the Shop stock list; entries whose stock item is null
	/// are left unfilled.
	/// </summary>
	public ShopItemObj[] shopItemObjs = null;

	/// <summary>
	/// True while a finger is down on the swipe button; while false, UpdateSwipe coasts the wheel
	/// toward swipeTargetAngle.
	/// </summary>
	public bool swipeActive = false;
	/// <summary>
	/// Carousel angle in degrees. One item spans 360 divided by the item count, so item i faces the
	/// player at i times that span; during spins the value can run past a full turn.
	/// </summary>
	public float swipeAngle = 0.0f;
	public float swipeTargetAngle = 0.0f;
	/// <summary>
	/// Degrees per second; zero means the wheel is at rest, which the GachaSpinWait stage relies
	/// on.
	/// </summary>
	public float swipeVelocity = 0.0f;
	/// <summary>
	/// While coasting, this opposes the velocity with magnitude swipeMaxAcceleration.
	/// </summary>
	public float swipeAcceleration = 0.0f;
	/// <summary>
	/// Seconds the current touch has been held, used by the tap test.
	/// </summary>
	public float swipeTime = 0.0f;
	public Vector3 swipeLastMousePos = Vector3.zero;
	public Vector3 swipeStartTouchPos = Vector3.zero;
	public Vector3 swipeLastTouchPos = Vector3.zero;
	/// <summary>
	/// Offset along the container's right, up and forward axes applied to items other than the
	/// selected one, scaled by how far their focusTimer has dropped below zero.
	/// </summary>
	public Vector3 itemSelectedOffset = new Vector3(0, -0.5f, -2.5f);
	/// <summary>
	/// Seconds for focusTimer to move one full unit; at 0.1 it takes about six frames at 60 fps.
	/// </summary>
	public float itemSelectedBlendTime = 0.1f;
	/// <summary>
	/// Distance along the camera's forward axis added to the purchase effect's position.
	/// </summary>
	public float itemPurchasedVFXFwdOffset = 1.0f;

	public float swipeDamping = 0.1f;
	/// <summary>
	/// Deceleration magnitude in degrees per second squared used whenever the wheel coasts.
	/// </summary>
	public float swipeMaxAcceleration = 250.0f;
	/// <summary>
	/// Release speeds are clamped to plus or minus this value before the coast is planned.
	/// </summary>
	public float swipeMaxSpeed = 500.0f;
	/// <summary>
	/// World units of sideways offset per degree of angle difference; set in Begin and used both to
	/// lay out items and to turn drag distance into degrees.
	/// </summary>
	public float spinnerAngleToPosScalar = 0.0f;

	/// <summary>
	/// Scorecard local transform saved in SetupMenu before the scorecard is unparented, restored in
	/// DestroyMenu.
	/// </summary>
	public Vector3 scorecardOldPos = Vector3.zero;
	public Quaternion scorecardOldRot = Quaternion.identity;
	public Vector3 scorecardOldScl = Vector3.zero;

	/// <summary>
	/// Pending dialog request; UpdateSquarkMode opens it once no other dialog is up and then resets
	/// it to None.
	/// </summary>
	public SquarkMode squarkMode = SquarkMode.None;

	/// <summary>
	/// Pearl counter animation: the shown total runs from pearlCountCurrent to pearlCountTarget
	/// over pearlCountMaxTime seconds at pearlCountStepRate per second.
	/// </summary>
	float pearlCountMaxTime = 0.5f;
	float pearlCountDisplayed = 0.0f;
	float pearlCountCurrent = 0.0f;
	float pearlCountTarget = 0.0f;
	float pearlCountStepRate = 0.0f;
	float pearlCountTimer = 0.0f;

	/// <summary>
	/// Scripted sequence state; while active it restricts dragging, selecting and buying, and
	/// UpdateTutorial steps through its stages.
	/// </summary>
	public Tutorial tutorial = new Tutorial();

	// begin is called on the first update frame before update is changed...
	public override void Begin(int prevMode) {
		
		// Resets per-visit state; ShopViewed is recorded on the settings as soon as the shop
		// opens.
		base.Begin(prevMode);

		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;

		gameSettings.ShopViewed = true;
		settingsChanged = false;
		purchaseMade = false;

		stockItemIndex = 0;
		stockItemSelected = false;
		swipeActive = false;
		swipeAngle = 0.0f;
		swipeTargetAngle = 0.0f;
		swipeVelocity = 0.0f;

		// Taller screens get a smaller scalar, which then scales with stock size: a 1920 by 1080
		// portrait screen gives aspect 1.78, so 0.04, and with 12 stock items 0.04 × 12 / 6 = 0.08
		// world units per degree.
		float aspect = (float)Screen.height / (float)Screen.width;
		spinnerAngleToPosScalar = (aspect > 1.5f) ? 0.04f : 0.05f;
		spinnerAngleToPosScalar *= MonoSingletonAuto<Shop>.Instance.GetStockItemCount() / 6.0f;

		squarkMode = SquarkMode.None;
		tutorial.Initialise();

		// -1 differs from any non-negative total, so the first UpdatePearls call sees a change and
		// writes the label.
		pearlCountDisplayed = -1.0f;
		pearlCountCurrent = (int)playerStats.totalScore;
		pearlCountTarget = pearlCountCurrent;
		pearlCountStepRate = 0.0f;
		pearlCountTimer = 0.0f;

		// If the scorecard is already up the menu is built now; otherwise it is created and Update
		// calls SetupMenu when scorecardWaitTimer runs out.
		if (MonoSingleton<GameController>.Instance.IsScoreCardActive()) {
			SetupMenu();
			scoreCardTimer = 0.0f;
		}
		else {
			MonoSingleton<GameController>.Instance.CreateScoreCard(false);
			scoreCardTimer = MonoSingleton<MenuController>.Instance.scorecardWaitTimer;
		}

		Fabric.EventManager.Instance.PostEvent("Sfx_EnterShop");
		CameraController.SetMode(CameraController.CameraMode.Shop);
	}

	// update is called every frame...
	public override void Update() {

		// wait for scorecard to animate off screen...
		if (scoreCardTimer > 0.0f) {
			// Counts down once; SetupMenu runs on the frame the timer crosses zero.
			scoreCardTimer -= Time.deltaTime;
			if (scoreCardTimer <= 0.0f) {
				SetupMenu();
			}
		}
		
		// don't receive input while a dialog is active...
		if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
			
			// check for android back button...
			if (Input.GetKeyDown(KeyCode.Escape) == true) {
				// Escape acts as back only while no dialog is open, and the frame ends here so
				// nothing else updates after the menu change request.
				OnButtonBack_Release(null);
				return;
			}
		}
		
		if (uiButtonBack != null) {
			// The back button is hidden for the whole tutorial, matching OnButtonBack_Release,
			// which ignores presses then.
			uiButtonBack.Visibility = (tutorial.active == false) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
		}

		// UpdateTutorial returns false only after its Finish stage has requested the previous
		// menu, so the rest of the frame is skipped.
		if (UpdateTutorial() == false) {
			return;
		}

		// Order matters: UpdateSwipe can change stockItemIndex before UpdateStockItem refreshes
		// labels, and any dialog queued earlier in the frame opens in UpdateSquarkMode at the end.
		UpdateSwipe();
		UpdateStockItem();
		UpdatePearls();
		UpdateShopItemObjectRotation();
		UpdateSquarkMode();

		if (stockItemSelected == true) {
			CameraController.SetMode(CameraController.CameraMode.ShopZoomed);
		}
		else {
			CameraController.SetMode(CameraController.CameraMode.Shop);
		}
	}

	// end is called on the last update frame before update is changed...
	public override void End(int nextMode) {

		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;

		// Clears the gacha request so the next visit opens the normal shop.
		playerStats.forceShopGachaMode = 0;

		if (settingsChanged == true) {
			MonoSingleton<GameController>.Instance.SavePrefs();
		}

		DestroyMenu();
	}

	//------------------------------------------------------------------------//

	public void SetupMenu() {
		
		// If no UI root is created nothing is built; the update helpers check uiRoot and stay
		// idle.
		AddUIRoot(false);
		if (uiRoot == null) {
			return;
		}
		EnableUIRoot(true);
		
		// Cancel and back share one handler; only the swipe button also has a click handler, which
		// starts a drag.
		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonBack_Release, true);
		AddButtonMapping(ref uiButtonBack, "1ButtonBack", null, OnButtonBack_Release, true);
		AddButtonMapping(ref uiButtonSwipe, "2ButtonSwipe", OnButtonSwipe_Click, OnButtonSwipe_Release, false);
		AddButtonMapping(ref uiButtonHire, "3ButtonHire", null, OnButtonHire_Release, false);
		AddButtonMapping(ref uiButtonBuy, "4ButtonBuy", null, OnButtonBuy_Release, false);
		AddButtonMapping(ref uiButtonPremiumPurchase, "ButtonPremiumPurchase", null, OnButtonPremiumPurchase_Release, false);

		// Any grid may be missing; every later use checks for null.
		uiGridPearlCost = Helper.FindInChildren<UIGrid>(uiRoot, "GridPearlCost");
		uiGridPearlTotal = Helper.FindInChildren<UIGrid>(uiRoot, "GridPearlTotal");
		uiGridQuantitySmall = Helper.FindInChildren<UIGrid>(uiRoot, "GridQuantitySmall");
		uiGridQuantityLarge = Helper.FindInChildren<UIGrid>(uiRoot, "GridQuantityLarge");

		// Item objects must exist first, because UpdateStockItem returns early while shopItemObjs
		// is null.
		PopulateShop();
		UpdateStockItem();
		UpdatePearls();
		UpdateUIRoot();

		// The scorecard's local transform is saved and it is unparented so it no longer follows
		// the camera; DestroyMenu puts it back.
		Camera camera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
		if ((camera != null) && (MonoSingleton<GameController>.Instance.scoreCardObject != null)) {
			scorecardOldPos = MonoSingleton<GameController>.Instance.scoreCardObject.transform.localPosition;
			scorecardOldRot = MonoSingleton<GameController>.Instance.scoreCardObject.transform.localRotation;
			scorecardOldScl = MonoSingleton<GameController>.Instance.scoreCardObject.transform.localScale;
			MonoSingleton<GameController>.Instance.scoreCardObject.transform.parent = null;
		}

		ChestController.SetMode(ChestController.ChestMode.On);

		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;

		// A gacha request starts tutorial script 1. If no gacha spin is available, or ads are
		// enabled and no advert of the gacha type is ready, the script is fast-forwarded to its
		// ShowDialog stage for GachaTomorrowDialog; the script must contain that stage for this
		// loop to end.
		if (playerStats.forceShopGachaMode > 0) {
			bool canShowGachaAdvert = false;
			if (MonoSingleton<GameController>.Instance.GachaSpinAvailable()) {
				MonoSingleton<GameController>.Instance.OnAdOpportunity();
				ZALVATIAAdTypes adType = MonoSingleton<GameController>.Instance.GetGachaAdType();
				if ((gameSettings.AdsEnabled == false) || (ScubaAdManager.IsAdAvailable(ZALVATIAAdProviderID.Primary, adType))) {
					MonoSingleton<GameController>.Instance.OnAdAvailable();
					canShowGachaAdvert = true;
				}
			}
			tutorial.SetActive(true, 1);
			if (canShowGachaAdvert == false) {
				while ((tutorial.currentStage.action != Tutorial.TutorialAction.ShowDialog) || (tutorial.currentStage.intValue != (int)SquarkMode.GachaTomorrowDialog)) {
					tutorial.NextStage();
				}
			}
		}
		else if (playerStats.forceIntoShopMode > 0) {
			// Otherwise a pending forced visit runs script 0.
			tutorial.SetActive(true, 0);
		}
	}

	public void DestroyMenu() {
		
		// Nothing was built when uiRoot is null, so the scorecard, chest and items are left as
		// they are.
		if (uiRoot == null) {
			return;
		}

		// Each removal passes the same handlers that SetupMenu mapped.
		RemoveButtonMapping(uiButtonCancel, null, OnButtonBack_Release, true);
		RemoveButtonMapping(uiButtonBack, null, OnButtonBack_Release, true);
		RemoveButtonMapping(uiButtonSwipe, OnButtonSwipe_Click, OnButtonSwipe_Release, false);
		RemoveButtonMapping(uiButtonHire, null, OnButtonHire_Release, false);
		RemoveButtonMapping(uiButtonBuy, null, OnButtonBuy_Release, false);
		RemoveButtonMapping(uiButtonPremiumPurchase, null, OnButtonPremiumPurchase_Release, false);

		RemoveUIRoot(false);

		DestroyShopItemObjects();
		ChestController.SetMode(ChestController.ChestMode.Off);

		Camera camera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
		if ((camera != null) && (MonoSingleton<GameController>.Instance.scoreCardObject != null)) {
			// Puts the scorecard back under the camera with the transform saved in SetupMenu.
			MonoSingleton<GameController>.Instance.scoreCardObject.transform.parent = camera.transform;
			MonoSingleton<GameController>.Instance.scoreCardObject.transform.localPosition = scorecardOldPos;
			MonoSingleton<GameController>.Instance.scoreCardObject.transform.localRotation = scorecardOldRot;
			MonoSingleton<GameController>.Instance.scoreCardObject.transform.localScale = scorecardOldScl;
		}
	}

	//------------------------------------------------------------------------//

	private void OnButtonPremiumPurchase_Release(UIControl control) {

		// Possible only outside the tutorial, with premium offered, gameSettings.Dummy false and
		// nothing zoomed; otherwise only the failure sound plays. The dialog itself opens on a
		// later UpdateSquarkMode.
		if (IsPremiumPurchaseAvailable() == false) {
			Fabric.EventManager.Instance.PostEvent("Sfx_InsufficientPearls");
			return;
		}

		squarkMode = SquarkMode.UnlockShop_Dialog;
		MonoSingleton<MenuController>.Instance.premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.TappedLockedChest;
		Fabric.EventManager.Instance.PostEvent("Sfx_ButtonPress");
	}
	
	//		OnButtonBack_Release
	// called when back button has been released
	private void OnButtonBack_Release(UIControl control) {
		
		if (tutorial.active == true) {
			return;
		}

		// The first back press while zoomed only zooms out.
		if (stockItemSelected == true) {
			stockItemSelected = false;
			return;
		}

		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;

		if (gameSettings.AdsEnabled == false) {
			RequestPreviousMenu();
			return;
		}

		// conditions to decide whether we're going to offer a special offer...		
		if (purchaseMade == false) {
			// A special offer is possible only when no purchase happened this visit and the player
			// owns neither a premium helmet nor the offer item.
			bool hasPremiumHelmet = MonoSingletonAuto<Shop>.Instance.HasPremiumBasketItemInCategory(Shop.ItemCategory.Helmet);
			bool hasSpecialOffer = MonoSingletonAuto<Shop>.Instance.IsItemInBasket((Shop.ItemID)(int)gameTweaks.rewardsSettings.shopSpecialOfferItemID);
			bool isSpecialOfferAvailable = ((hasPremiumHelmet == false) && (hasSpecialOffer == false));
			if (isSpecialOfferAvailable == true) {
				// Rolls against ShopSpecialOfferProbability. A miss raises it by 0.1, capped at 1.
				// A hit that finds an advert shrinks it by a random factor of 0.2 to 0.5, so 0.6
				// becomes 0.12 to 0.3, and queues the offer dialog instead of leaving; a hit with
				// no advert leaves it unchanged and goes back.
				bool canBeOffered = (ZALVATIA.Rand.RandomFloat(0.0f, 1.0f) <= gameSettings.ShopSpecialOfferProbability);
				if (canBeOffered == true) {
					MonoSingleton<GameController>.Instance.OnAdOpportunity();
					bool gachaAdAvailable = ScubaAdManager.IsAdAvailable(ZALVATIAAdProviderID.Primary, ZALVATIAAdTypes.None);
					if (gachaAdAvailable == true) {
						MonoSingleton<GameController>.Instance.OnAdAvailable();
						gameSettings.ShopSpecialOfferProbability *= ZALVATIA.Rand.RandomFloat(0.2f, 0.5f);
						squarkMode = SquarkMode.SpecialOfferAdvert_RequestDialog;
						return;
					}
				}
				else {
					gameSettings.ShopSpecialOfferProbability = ZALVATIA.Math.Limit(gameSettings.ShopSpecialOfferProbability + 0.1f, 0.0f, 1.0f);
				}
			}
		}

		// return to menu we came from...
		RequestPreviousMenu();		
	}

	//

	private void RequestPreviousMenu() {

		// Returning to MainGame is redirected to FrontEnd; any other previous mode is restored as
		// is.
		switch (prevMenuMode) {
			case MenuController.MenuMode.MainGame: {
				MenuController.SetMode(MenuController.MenuMode.FrontEnd);
				break;
			}
			default: {
				MenuController.SetMode(prevMenuMode);
				break;
			}
		}
	}

	//		OnButtonHireRelease
	// called when hire button has been released
	private void OnButtonHire_Release(UIControl control) {

		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
		if (stockItem == null) {
			return;
		}

		// OnAdOpportunity is reported before the check and OnAdAvailable only when an advert
		// exists. With one, an Initiate event is logged and the offer dialog queued; without one,
		// a Failed event with the no-ads reason and an unavailable dialog.
		MonoSingleton<GameController>.Instance.OnAdOpportunity();
		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		bool adAvailable = ScubaAdManager.IsAdAvailable(ZALVATIAAdProviderID.Primary, ZALVATIAAdTypes.None);
		if (adAvailable == true) {
			MonoSingleton<GameController>.Instance.OnAdAvailable();
			PurchaseEventPearls(GameController.PurchaseEvent.Initiate, stockItemIndex, (int)gameTweaks.rewardsSettings.freeHireItemCount, Shop.BuyType.FreeHireSingleUse, string.Empty);
			squarkMode = SquarkMode.HireAdvert_RequestDialog;
			Fabric.EventManager.Instance.PostEvent("Sfx_ButtonPress");
		}
		else {
			PurchaseEventPearls(GameController.PurchaseEvent.Failed, stockItemIndex, (int)gameTweaks.rewardsSettings.freeHireItemCount, Shop.BuyType.FreeHireSingleUse, "NoAdsAvailable");
			squarkMode = SquarkMode.HireAdvertUnavailable_Dialog;
			Fabric.EventManager.Instance.PostEvent("Sfx_InsufficientPearls");
		}
	}

	//
	
	private bool OnDialogHireAdvertYes_Release() {

		// Yes logs Completed and queues the advert, which UpdateSquarkMode shows once this dialog
		// has closed.
		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		PurchaseEventPearls(GameController.PurchaseEvent.Completed, stockItemIndex, (int)gameTweaks.rewardsSettings.freeHireItemCount, Shop.BuyType.FreeHireSingleUse, string.Empty);
		squarkMode = SquarkMode.HireAdvert_Showing;
		return true;
	}

	/// <summary>
	/// No logs Cancelled, zooms out and, if premium can be bought, follows with the unlock dialog.
	/// </summary>
	private bool OnDialogHireAdvertNo_Release() {

		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		PurchaseEventPearls(GameController.PurchaseEvent.Cancelled, stockItemIndex, (int)gameTweaks.rewardsSettings.freeHireItemCount, Shop.BuyType.FreeHireSingleUse, string.Empty);
		stockItemSelected = false;
		if (IsPremiumPurchaseAvailable() == true) {
			squarkMode = SquarkMode.UnlockShop_Dialog;
			MonoSingleton<MenuController>.Instance.premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.CancelledFreeHire;
		}
		return true;
	}
	
	/// <summary>
	/// Finishing the advert grants the hire through OnDialogHireAdvertShown and clears any pending
	/// dialog.
	/// </summary>
	private bool OnDialogHireAdvertFinished_Release() {
		
		OnDialogHireAdvertShown(true);		
		squarkMode = SquarkMode.None;
		return true;
	}
	
	/// <summary>
	/// Grants freeHireItemCount single uses of the facing item without analytics events, since
	/// Completed was already logged on Yes, and equips it if the buy succeeds.
	/// </summary>
	private void OnDialogHireAdvertShown(bool ad_shown) {
		
		if (ad_shown == true) {
			GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
			if (BuyStockItem(Shop.BuyType.FreeHireSingleUse, stockItemIndex, (int)gameTweaks.rewardsSettings.freeHireItemCount, false) == true) {
				EquipStockItem(stockItemIndex);
			}
		}
	}

	//

	private bool OnDialogSpecialOfferAdvertYes_Release() {

		// Yes only queues the advert; No leaves the shop.
		squarkMode = SquarkMode.SpecialOfferAdvert_Showing;		
		return true;
	}
	
	private bool OnDialogSpecialOfferAdvertNo_Release() {

		RequestPreviousMenu();		
		return true;
	}
	
	private bool OnDialogSpecialOfferAdvertFinished_Release() {
		
		OnDialogSpecialOfferAdvertShown(true);		
		return true;
	}
	
	/// <summary>
	/// Looks up the offer item by ID rather than using the facing item, buys it as single uses with
	/// analytics, equips it on success, then leaves the shop whether or not the advert was shown.
	/// </summary>
	private void OnDialogSpecialOfferAdvertShown(bool ad_shown) {
		
		if (ad_shown == true) {
			GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
			int stockItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID((Shop.ItemID)(int)gameTweaks.rewardsSettings.shopSpecialOfferItemID);
			if (stockItemIndex >= 0) {
				if (BuyStockItem(Shop.BuyType.FreeHireSingleUse, stockItemIndex, (int)gameTweaks.rewardsSettings.freeHireItemCount, true) == true) {
					EquipStockItem(stockItemIndex);
				}
			}
		}
		RequestPreviousMenu();		
	}

	//		OnButtonBuyRelease
	// called when buy button has been released
	private void OnButtonBuy_Release(UIControl control) {
		
		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
		if (stockItem == null) {
			return;
		}

		// A basket entry counts as active only when its count is positive.
		bool itemInBasket = MonoSingletonAuto<Shop>.Instance.IsItemInBasket(stockItem.basketId);
		bool itemInBasketIsActive = false;
		Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(stockItem.basketId);
		if (basketItem != null) {
			if (basketItem.count > 0) {
				itemInBasketIsActive = basketItem.active;
			}
		}

		// item already in basket, and it is exclusive in a category, so simply equip this from basket...
		if ((itemInBasket == true) && (itemInBasketIsActive == false) && (stockItem.ExclusiveInCategory() == true)) {
			// Owned, exclusive in its category and not worn: the buy button just equips it at no
			// cost.
			EquipStockItem(stockItemIndex);
			Fabric.EventManager.Instance.PostEvent("Sfx_Equip");
			return;
		}

		// item already in basket and can't be bought again...
		if ((itemInBasket == true) && (stockItem.CanBuyMultiple() == false)) {
			// Owned and not multi-buy: only the button sound plays. This check comes after the
			// equip rule so an owned exclusive item is still equipped first.
			Fabric.EventManager.Instance.PostEvent("Sfx_ButtonPress");
			return;
		}

		// shop hasn't been unlocked...
		if (IsShopUnlocked() == false) {
			// A locked shop routes the buy to the premium unlock dialog.
			squarkMode = SquarkMode.UnlockShop_Dialog;
			MonoSingleton<MenuController>.Instance.premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.TriedToBuyPremiumItem;
			Fabric.EventManager.Instance.PostEvent("Sfx_InsufficientPearls");
			return;
		}

		// try buying in basket...
		if (stockItem.iapSku.Length > 0) {
			// Items with an IAP SKU go to the store purchase flow; others are bought one at a time
			// with pearls and equipped on success.
			MonoSingleton<MenuController>.Instance.InitiateIAPPurchase(stockItem.iapSku);
		}
		else {
			if (BuyStockItem(Shop.BuyType.Normal, stockItemIndex, 1, true) == true) {
				EquipStockItem(stockItemIndex);
			}
		}
	}

	//
	
	private bool PurchaseEventPearls(GameController.PurchaseEvent eventType, int itemIndex, int quantity, Shop.BuyType buyType, string error) {
		
		// Reports a pearl-priced purchase event to GameController and returns false only when the
		// index has no stock item. During the tutorial the reported cost is 0, and both free-hire
		// buy types are flagged as free-hire transactions.
		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
		if (stockItem == null) {
			return false;
		}
		
		string currencyType = "Pearls";
		int currencyQuantity = stockItem.pearlCost;
		string currencyPack = string.Empty;
		if (tutorial.active == true) {
			currencyQuantity = 0;		
		}
		
		bool freeHireTransaction;
		switch (buyType) {
			case Shop.BuyType.FreeHireSingleUse:
			case Shop.BuyType.FreeHire24Hours: {
				freeHireTransaction = true;		
				break;
			}
			default: {
				freeHireTransaction = false;		
				break;
			}
		}

		MonoSingleton<GameController>.Instance.OnPurchaseEvent(eventType, stockItem.noun, quantity, true, 0.0f, currencyQuantity, currencyPack, currencyType, freeHireTransaction, error);
		return true;
	}

	/// <summary>
	/// Attempts the buy through Shop.BuyItem. With analyticsEvents it brackets the attempt with
	/// Initiate and then Completed or Failed; callers that logged their own events pass false.
	/// Returns true only for Bought, after which labels are refreshed and the settings and purchase
	/// flags set.
	/// </summary>
	private bool BuyStockItem(Shop.BuyType buyType, int itemIndex, int quantity, bool analyticsEvents) {

		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
		if (stockItem == null) {
			return false;
		}

		if (analyticsEvents == true) {
			PurchaseEventPearls(GameController.PurchaseEvent.Initiate, itemIndex, quantity, buyType, string.Empty);
		}

		bool success = false;
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		Shop.BuyStatus status = MonoSingletonAuto<Shop>.Instance.BuyItem(buyType, itemIndex, quantity, playerStats);
		switch (status) {
			case Shop.BuyStatus.Bought: {
				
				if (analyticsEvents == true) {
					PurchaseEventPearls(GameController.PurchaseEvent.Completed, itemIndex, quantity, buyType, string.Empty);
				}
				
				UpdateStockItem();
				settingsChanged = true;
				purchaseMade = true;
				success = true;
				// Clearing buyItemID lets the tutorial's WaitForBuy stage move on.
				if ((tutorial.active == true) && (tutorial.buyItemID == stockItem.id)) {
					tutorial.buyItemID = Shop.ItemID.None;
				}
				break;
			}
			case Shop.BuyStatus.NotEnoughMoney: {
				if (analyticsEvents == true) {
					PurchaseEventPearls(GameController.PurchaseEvent.Failed, itemIndex, quantity, buyType, "NotEnoughPearls");
				}
				squarkMode = SquarkMode.NotEnoughPearls_Dialog;
				break;
			}
			case Shop.BuyStatus.BoughtTooMany: {
				if (analyticsEvents == true) {
					PurchaseEventPearls(GameController.PurchaseEvent.Failed, itemIndex, quantity, buyType, "BoughtTooMany");
				}
				squarkMode = SquarkMode.BoughtTooMany_Dialog;
				break;
			}
		}

		// Any status other than Bought, including ones with no case above, plays the failure sound
		// and returns false.
		if (success == true) {
			Fabric.EventManager.Instance.PostEvent("Sfx_Purchase");
			CreateItemPurchasedVFX();
		}
		else {
			Fabric.EventManager.Instance.PostEvent("Sfx_InsufficientPearls");
		}

		return success;
	}
	
	public void CreateItemPurchasedVFX() {

		if (shopItemObjs == null) {
			return;
		}
		
		GameObject vfxObj = MonoSingleton<VFXPrefabs>.Instance.GetNewVFXByType(VFXPrefabInfo.VFXPrefabType.ItemPurchased);
		if (vfxObj == null) {
			return;
		}

		// The effect is placed on the item at stockItemIndex, the one the carousel currently
		// faces.
		GameObject parentObj = shopItemObjs[stockItemIndex].obj;
		ShopItemInfo shopItemInfo = parentObj.GetComponent<ShopItemInfo>();
		if (shopItemInfo == null) {
			return;
		}

		Bounds bounds;
		shopItemInfo.CalculateBounds(out bounds);

		Camera camera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
		if (camera == null) {
			return;
		}

		// Position is the item's world position plus its bounds centre, moved
		// itemPurchasedVFXFwdOffset along the camera's forward axis.
		vfxObj.transform.position = parentObj.transform.position + bounds.center + itemPurchasedVFXFwdOffset * camera.transform.forward;
	}

	public void EquipStockItem(int itemIndex) {

		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
		if (stockItem == null) {
			return;
		}
		// For exclusive categories every basket item of the category is deactivated first, so only
		// this one ends up active.
		if (stockItem.ExclusiveInCategory()) {
			MonoSingletonAuto<Shop>.Instance.DeactivateAllBasketItemsByCategory(stockItem.category);
		}
		Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(stockItem.basketId);
		if (basketItem != null) {
			basketItem.active = true;
		}
		// The costume is rebuilt from the basket after the active flags change.
		MonoSingleton<GameController>.Instance.UpdatePlayerCostume();

		UpdateStockItem();
		settingsChanged = true;
	}

	/// <summary>
	/// Clears only this item's active flag; other items in the category keep theirs.
	/// </summary>
	private void UnequipStockItem(int itemIndex) {

		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
		if (stockItem == null) {
			return;
		}

		Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(stockItem.basketId);
		if (basketItem != null) {
			basketItem.active = false;
		}
		MonoSingleton<GameController>.Instance.UpdatePlayerCostume();

		UpdateStockItem();
		settingsChanged = true;
	}

	///
	
	private bool OnDialogPremiumPurchaseBuy_Release() {

		// Logs Completed for the dialog, zooms out and starts the IAP purchase for openShopSku.
		MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Completed);

		stockItemSelected = false;

		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		MonoSingleton<MenuController>.Instance.InitiateIAPPurchase(gameTweaks.openShopSku);
		return true;
	}

	private bool OnDialogPremiumPurchaseCancel_Release() {

		MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Cancelled);

		stockItemSelected = false;
		return true;
	}

	//

	private void UpdatePearls() {

		if (uiRoot == null) {
			return;
		}

		// setup timer to increment by the delta between current and target values
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		float newPearlCount = (int)playerStats.totalScore;
		// A new total restarts a 0.5 s count from the value currently shown: going from 100 to 250
		// gives a step rate of 300 per second.
		if (pearlCountTarget != newPearlCount) {
			pearlCountStepRate = (newPearlCount - pearlCountCurrent) / pearlCountMaxTime;
			pearlCountTimer = pearlCountMaxTime;
			pearlCountTarget = newPearlCount;
		}

		// update current value by count...
		if (pearlCountTimer > 0.0f) {
			float dt = Time.deltaTime;
			pearlCountTimer -= dt;
			pearlCountCurrent += pearlCountStepRate * dt;
		}

		// snap to value at end of timer...
		if (pearlCountTimer <= 0.0f) {
			// Once the timer runs out the value snaps to the target, absorbing any overshoot or
			// shortfall from uneven frame times.
			pearlCountCurrent = pearlCountTarget;
		}

		// The label is rewritten only when the value changed, and it shows the truncated whole
		// number.
		if ((pearlCountCurrent != pearlCountDisplayed) && (uiGridPearlTotal != null)) {
			UITextBlock element = Helper.FindInChildren<UITextBlock>(uiGridPearlTotal, "TextBlock");
			if (element != null) {
				int displayPearlCount = (int)pearlCountCurrent;
				element.Text = displayPearlCount.ToString();
				pearlCountDisplayed = pearlCountCurrent;
			}
		}
	}

	/// <summary>
	/// Refreshes every label, button and grid for the item at stockItemIndex. It needs both the
	/// item objects and uiRoot and returns without change when either is missing or the stock item
	/// is null.
	/// </summary>
	public void UpdateStockItem() {
		
		if (shopItemObjs == null) {
			return;
		}

		if (uiRoot == null) {
			return;
		}
		
		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
		if (stockItem == null) {
			return;
		}

		bool isTextVisible = false;
		// Buy, hire and description appear only once the zoomed item has fully blended in, that is
		// when its focusTimer has reached 1.
		if ((stockItemSelected == true) && (shopItemObjs[stockItemIndex].focusTimer >= 1.0f)) {
			isTextVisible = true;
		}

		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		bool itemInBasket = MonoSingletonAuto<Shop>.Instance.IsItemInBasket(stockItem.basketId);
		bool itemInBasketIsActive = false;
		Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(stockItem.basketId);
		if (basketItem != null) {
			if (basketItem.count > 0) {
				itemInBasketIsActive = basketItem.active;
			}
		}

		// Quantity grids show only for items held in the basket: the small one in carousel view,
		// the large one when zoomed.
		bool isHeldInBasket = stockItem.NotHeldInBasket() == false;
		bool gridPearlCostVisible = (stockItemSelected == false);
		bool gridQuantitySmallVisible = (isHeldInBasket == true) && (stockItemSelected == false);
		bool gridQuantityLargeVisible = (isHeldInBasket == true) && (stockItemSelected == true);

		// Hire is hidden during the tutorial and when ads are disabled.
		bool hireVisible = stockItem.CanHire();
		if (tutorial.active == true) {
			hireVisible = false;
		}
		if (gameSettings.AdsEnabled == false) {
			hireVisible = false;
		}

		string costString;
		// IAP items show the store's price string; others show their pearl cost.
		if (stockItem.iapSku.Length > 0) {
		    string currencyIso;
		    string currencySymbol;
		    float price;
		    string priceString;
		    MonoSingleton<MenuController>.Instance.GetPurchaseInfo(stockItem.iapSku, out currencyIso, out currencySymbol, out price, out priceString);
		    costString = priceString;
		}
		else {
			costString = stockItem.pearlCost.ToString();
		}

		bool buyVisible = true;
		string ringTopString = null;
		string ringPearlString = null;
		string ringBottomString = null;
		string atlas = "Button Shop";
		// Three states: owned, exclusive and unworn shows Equip; not owned or multi-buy shows the
		// price, with a pearl icon only for pearl items; otherwise it shows Equipped and hides the
		// buy button.
		if ((itemInBasket == true) && (itemInBasketIsActive == false) && (stockItem.ExclusiveInCategory() == true)) {
			ringTopString = TextManager.Msg("ShopItem_Equip");
			ringBottomString = TextManager.Msg("ShopItem_Equip");
			atlas = "Button Shop";
		}
		else if ((itemInBasket == false) || (stockItem.CanBuyMultiple() == true)) {
			ringTopString = costString;
			ringPearlString = stockItem.iapSku.Length > 0 ? null : "Icon PearlShop";
			ringBottomString = costString;
			atlas = "Button Shop";
		}
		else {
			ringTopString = TextManager.Msg("ShopItem_Equipped");
			buyVisible = false;
		}
		// During the tutorial only the item named by buyItemID can be bought.
		if ((tutorial.active == true) && (tutorial.buyItemID != stockItem.id)) {
			buyVisible = false;
		}
		string usageString;
		// Usage line priority: tokens and currency say Buy, then the stock time limit, then single
		// use, then a basket entry's lifetime hours, else permanent.
		if ((stockItem.category == Shop.ItemCategory.Token) || (stockItem.category == Shop.ItemCategory.Currency)) {
			usageString = TextManager.Msg("General_Buy");
		}
		else if (stockItem.TimeLimitedUse() == true) {
			usageString = string.Format(TextManager.Msg("ShopItem_TimeLimited"), stockItem.timeLimitHours);
		}
		else if (stockItem.SingleUse() == true) {
			usageString = TextManager.Msg("ShopItem_SingleUse");
		}
		else if ((basketItem != null) && (basketItem.lifetimeHours > 0)) {
			usageString = string.Format(TextManager.Msg("ShopItem_TimeLimited"), basketItem.lifetimeHours);
		}
		else {
			usageString = TextManager.Msg("ShopItem_Permanent");
		}

		UITextBlock uiTextBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "1TextItemName");
		if (uiTextBlock != null) {
			uiTextBlock.Visibility = (stockItemSelected == false) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiTextBlock.Visibility == UIElement.VisibilityType.Visible) {
				// Names of 18 or more characters wrap onto several lines at 0.6 scale.
				if (stockItem.noun.Length >= 18) {
					uiTextBlock.SingleLine = false;
					uiTextBlock.FontScale = 0.6f;
				}
				else {
					uiTextBlock.SingleLine = true;
					uiTextBlock.FontScale = 1.0f;
				}
				uiTextBlock.Text = stockItem.noun;
			}
		}
		// The big name label is the zoomed-in counterpart and shows only while an item is
		// selected.
		uiTextBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "1TextItemNameBig");
		if (uiTextBlock != null) {
			uiTextBlock.Visibility = (stockItemSelected == true) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiTextBlock.Visibility == UIElement.VisibilityType.Visible) {
				if (stockItem.noun.Length >= 18) {
					uiTextBlock.SingleLine = false;
					uiTextBlock.FontScale = 0.6f;
				}
				else {
					uiTextBlock.SingleLine = true;
					uiTextBlock.FontScale = 1.0f;
				}
				uiTextBlock.Text = stockItem.noun;
			}
		}
		
		if (uiButtonHire != null) {
			uiButtonHire.Visibility = ((isTextVisible == true) && (hireVisible == true)) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
		}
		
		if (uiButtonBuy != null) {
			uiButtonBuy.Visibility = ((isTextVisible == true) && (buyVisible == true)) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiButtonBuy.Visibility == UIElement.VisibilityType.Visible) {
				UIImage uiImage = Helper.FindInChildren<UIImage>(uiButtonBuy, "Image");
				if (uiImage != null) {
					uiImage.AtlasSprite = atlas;
				}
				uiTextBlock = Helper.FindInChildren<UITextBlock>(uiButtonBuy, "TextItemUsage");
				if (uiTextBlock != null) {
					uiTextBlock.Text = usageString;
				}
				uiTextBlock = Helper.FindInChildren<UITextBlock>(uiButtonBuy, "TextItemCost");
				if (uiTextBlock != null) {
					uiTextBlock.Text = ringBottomString;
				}
			}
		}
		
		// The description font shrinks for French and Italian to 0.65 and for Russian to 0.6.
		float desc_font_scale = 0.7f;
		switch (ProjectGlobals.language) {
			case LanguageType.French:
			case LanguageType.Italian: {
				desc_font_scale = 0.65f;
				break;
			}
			case LanguageType.Russian: {
				desc_font_scale = 0.6f;
				break;
			}
		}
		uiTextBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "5TextItemDescription");
		if (uiTextBlock != null) {
			uiTextBlock.Visibility = (isTextVisible == true) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiTextBlock.Visibility == UIElement.VisibilityType.Visible) {
				uiTextBlock.Text = stockItem.description;
				uiTextBlock.FontScale = desc_font_scale;
			}
		}

		//
		
		if (uiButtonPremiumPurchase != null) {
			uiButtonPremiumPurchase.Visibility = IsPremiumPurchaseChestVisible() ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
		}
		
		if (uiGridPearlCost != null) {
			uiGridPearlCost.Visibility = (gridPearlCostVisible == true) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiGridPearlCost.Visibility == UIElement.VisibilityType.Visible) {
				UIImage uiImage = Helper.FindInChildren<UIImage>(uiGridPearlCost, "Image");
				// The pearl icon shows only when ringPearlString was set, which happens in the
				// price state for pearl-priced items; otherwise it is collapsed.
				if ((uiImage != null) && (ringPearlString != null)) {
					uiImage.Visibility = UIElement.VisibilityType.Visible;
					uiImage.AtlasSprite = ringPearlString;
				}
				else {
					uiImage.Visibility = UIElement.VisibilityType.Collapsed;
				}
				
				uiTextBlock = Helper.FindInChildren<UITextBlock>(uiGridPearlCost, "TextBlock");
				if (uiTextBlock != null) {
					uiTextBlock.Text = ringTopString;
				}
			}
		}

		// Quantity grids also need a positive basket count.
		int count = (basketItem != null) ? (int)basketItem.count : 0;
		string quantityTitle = count.ToString();
		
		if (uiGridQuantitySmall != null) {
			uiGridQuantitySmall.Visibility = ((gridQuantitySmallVisible == true) && (count > 0)) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiGridQuantitySmall.Visibility == UIElement.VisibilityType.Visible) {
				uiTextBlock = Helper.FindInChildren<UITextBlock>(uiGridQuantitySmall, "TextBlock");
				if (uiTextBlock != null) {
					uiTextBlock.Text = quantityTitle;
				}
			}
		}
		
		if (uiGridQuantityLarge != null) {
			uiGridQuantityLarge.Visibility = ((gridQuantityLargeVisible == true) && (count > 0)) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Invisible;
			if (uiGridQuantityLarge.Visibility == UIElement.VisibilityType.Visible) {
				uiTextBlock = Helper.FindInChildren<UITextBlock>(uiGridQuantityLarge, "TextBlock");
				if (uiTextBlock != null) {
					uiTextBlock.Text = quantityTitle;
				}
			}
		}
	}

	/// <summary>
	/// Starts a drag at the press position and stops any coast.
	/// </summary>
	private void OnButtonSwipe_Click(UIControl control) {

		if (shopItemObjs == null) {
			return;
		}
		int count = shopItemObjs.Length;
		if (count == 0) {
			return;
		}

		// While the tutorial ignores inputs no drag starts.
		if ((tutorial.active == true) && (tutorial.ignoreInputs == true)) {
			return;
		}

		swipeStartTouchPos = Input.mousePosition;
		swipeLastTouchPos = Input.mousePosition;

		// reverse direction...
		if (Mathf.Abs(swipeVelocity) > 10.0f) {
			// Pressing while the wheel still turns faster than 10 degrees per second negates the
			// start point, so the tap test measures roughly twice the touch x and fails unless the
			// touch lies within 2.5% of the screen width from the left edge; such a press is not
			// treated as a tap.
			swipeStartTouchPos = -swipeStartTouchPos;
		}
		swipeActive = true;
		swipeVelocity = 0.0f;
		swipeLastMousePos = Input.mousePosition;
		swipeTime = 0.0f;

		// release angle
		swipeAngle = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.MakeAnglePolar(ZALVATIA.Math.DegToRad(swipeAngle)));
		// The angle is folded back with MakeAnglePolar and the target matched to it, so the drag
		// continues from the current position without a jump.
		swipeTargetAngle = swipeAngle;
	}
	
	/// <summary>
	/// Rounds angle to a multiple of the item span in the direction of travel. With 6 items (60°
	/// span), 400° splits into base 360 and remainder 40, which is 0.67 spans; positive velocity
	/// gives floor(1.67) = 1, so 420°, otherwise floor(0.67) = 0, so 360°. The turn count truncates
	/// toward zero, so -100° keeps base 0 and, moving negatively, rounds to -120°.
	/// </summary>
	private void SnapToNearestItem(ref float angle, float velocity) {

		if (shopItemObjs == null) {
			return;
		}

		// extract raw angle...
		float angleTurns = angle / 360.0f;
		int angleTurnsInt = (int)angleTurns;
		float angleBase = angleTurnsInt * 360.0f;
		float angleRemainder = angle - angleBase;

		// inertia...
		float angleSegment = 360.0f / shopItemObjs.Length;
		float angleSegmentTurns = angleRemainder / angleSegment;
		float angleRounding;
		if (velocity > 0.0f) {
			angleRounding = Mathf.Floor(angleSegmentTurns + 1.0f);
		}
		else {
			angleRounding = Mathf.Floor(angleSegmentTurns);
		}
		angleRemainder = angleRounding * angleSegment;

		// reconstitute...
		angle = angleRemainder + angleBase;
	}

	/// <summary>
	/// Solves constant-deceleration motion so the wheel stops at targetPos. Time to zero speed is t
	/// = -v/a; with recalcOffset, the coast distance v·t + ½·a·t² sets a new target snapped to an
	/// item. Velocity is then re-solved as (offset - ½·a·t²)/t. Example: v 200 and a -250 give t
	/// 0.8 and a coast of 160 - 80 = 80°; if the snap makes it 90°, v becomes (90 + 80)/0.8 =
	/// 212.5.
	/// </summary>
	private void UpdateSwipeVelocity(bool recalcOffset, ref float targetPos) {

		float pos = swipeAngle;
		float Offset = targetPos - pos;
		float Velocity = swipeVelocity;
		float TargetSpeed = 0.0f;
		float Acceleration = 0.0f;
		float Time = 0.0f;

		//fit into t=(v1-u)/a - time taken to reach target speed to acceleration
		Acceleration = swipeAcceleration;
		// Zero acceleration gives zero time and so a zero velocity below.
		if (Acceleration != 0.0f) {
			Time = (TargetSpeed - Velocity) / Acceleration;
		}
		else {
			Time = 0.0f;
		}

		//s=ut + 0.5(ut^2) - distance travelled to reach target speed with acceleration
		if (recalcOffset == true) {
			Offset = (Velocity * Time) + ((0.5f * Acceleration) * (Time * Time));

			targetPos = pos + Offset;
			SnapToNearestItem(ref targetPos, Velocity);

			// recalculate offset with snap position...
			Offset = targetPos - pos;
		}

		//fit into v=(s - 0.5*at^2)/t - velocity to reach target at target speed to distance, acceleration and time
		if (Time != 0.0f) {
			Velocity = (Offset - (0.5f * Acceleration) * (Time * Time)) / Time;
		}
		else {
			Velocity = 0.0f;
		}

		swipeVelocity = Velocity;
	}

	/// <summary>
	/// A tap is a touch held under 0.3 s whose horizontal travel is under 5% of screen width, about
	/// 54 pixels on a 1080-wide screen; vertical travel is not checked.
	/// </summary>
	private bool IsWithinTapValidityZone() {

		Vector3 delta = swipeLastTouchPos - swipeStartTouchPos;
		delta.x *= 1.0f / Screen.width;
		delta.y *= 1.0f / Screen.height;

		// if we only touched for a little while...
		if (swipeTime < 0.3f) {
			// and our finger hasn't moved a lot...
			if (Mathf.Abs(delta.x) < 0.05f) {
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Ends a drag. control is null when UpdateSwipe fakes the release, and then the tap selection
	/// step is skipped.
	/// </summary>
	private void OnButtonSwipe_Release(UIControl control) {

		if (shopItemObjs == null) {
			return;
		}
		int count = shopItemObjs.Length;
		if (count == 0) {
			return;
		}

		if ((tutorial.active == true) && (tutorial.ignoreInputs == true)) {
			return;
		}

		// A tap toggles the zoomed selection and forces the settle path below; a drag zooms out.
		// The sound plays only when the selection actually changes.
		if ((control != null) && (IsSelectionUnlocked() == true)) {
			bool newStockItemSelected = stockItemSelected;
			bool isWithinTapValidityZone = IsWithinTapValidityZone();
			if (isWithinTapValidityZone == true) {
				newStockItemSelected = !newStockItemSelected;
				swipeVelocity = 0.0f;
				swipeActive = true;
			}
			else {
				newStockItemSelected = false;
			}
			if (newStockItemSelected != stockItemSelected) {
				stockItemSelected = newStockItemSelected;
				Fabric.EventManager.Instance.PostEvent("Sfx_ButtonPress");
			}
		}
		
		// setup to fast forward to next icon...
		if (swipeActive == false) {
			return;
		}
		// Releases slower than 20 degrees per second settle back onto the current item instead of
		// coasting.
		if (Mathf.Abs(swipeVelocity) < 20.0f) {
			swipeVelocity = 0.0f;
		}
		swipeActive = false;
		if (swipeVelocity == 0.0f) {
			
			// The settle target is the facing item's angle. The sign of AngleDiff picks the
			// direction, and a full turn is added or removed so the target lies ahead of the
			// motion. Starting at 50 degrees per second, UpdateSwipeVelocity re-solves the speed:
			// with a 30° gap and -250 acceleration, t = 0.2 and v = (30 + 5)/0.2 = 175.
			float angleSegment = 360.0f / shopItemObjs.Length;
			
			// release angle
			swipeAngle = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.MakeAnglePolar(ZALVATIA.Math.DegToRad(swipeAngle)));
			swipeTargetAngle = stockItemIndex * angleSegment;
			
			// forward or backward..?
			float angleDiff = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.AngleDiff(ZALVATIA.Math.DegToRad(swipeAngle), ZALVATIA.Math.DegToRad(swipeTargetAngle)));
			if (angleDiff == 0.0f) {
				swipeVelocity = 0.0f;
				swipeAcceleration = 0.0f;
				return;
			}
			if (angleDiff > 0.0f) {
				swipeVelocity = 50.0f;
				if (swipeAngle > swipeTargetAngle) {
					swipeTargetAngle += 360.0f;
				}
			}
			else {
				swipeVelocity = -50.0f;
				if (swipeAngle < swipeTargetAngle) {
					swipeTargetAngle -= 360.0f;
				}
			}
			swipeVelocity = ZALVATIA.Math.Limit(swipeVelocity, -swipeMaxSpeed, swipeMaxSpeed);
			swipeAcceleration = ((swipeVelocity > 0.0f) ? -swipeMaxAcceleration : swipeMaxAcceleration);
			
			// calc another roll, and adjust angle to snap to nearest item...
			UpdateSwipeVelocity(false, ref swipeTargetAngle);
		}
		else {
			// A fast release keeps its speed, capped at swipeMaxSpeed, and the coast target is
			// computed and snapped to the nearest item ahead.
			swipeVelocity = ZALVATIA.Math.Limit(swipeVelocity, -swipeMaxSpeed, swipeMaxSpeed);
			swipeAcceleration = ((swipeVelocity > 0.0f) ? -swipeMaxAcceleration : swipeMaxAcceleration);
			UpdateSwipeVelocity(true, ref swipeTargetAngle);
		}
	}
	
	/// <summary>
	/// Per-frame carousel motion: follows the finger while held, coasts otherwise, then picks the
	/// facing item and lays out every item object.
	/// </summary>
	private void UpdateSwipe() {

		if (shopItemObjs == null) {
			return;
		}
		int count = shopItemObjs.Length;
		if (count == 0) {
			return;
		}

		// user is spinning wheel...
		if (swipeActive == true) {
			
			swipeTime += Time.deltaTime;

			// if user is still holding down finger then move wheel...
			if (Input.GetMouseButton(0) == true) {

				// swipeLastTouchPos feeds the tap test; once a drag has moved too far or lasted
				// too long, the zoomed item is dropped.
				swipeLastTouchPos = Input.mousePosition;
				
				// if we're displaying an item, and our movement is sufficient then destroy displayed item...
				if ((IsSelectionUnlocked() == true) && (stockItemSelected == true) && (IsWithinTapValidityZone() == false)) {
					stockItemSelected = false;
				}
				
				// linear interpolation to hopefully smooth out irregular frame drops...
				Vector3 mousePos;
				// Only x is smoothed, moving a quarter of the way to the pointer each frame; the
				// previous point uses the last smoothed x and the same y, so only horizontal
				// movement counts.
				mousePos.x = Mathf.Lerp(swipeLastMousePos.x, Input.mousePosition.x, 0.25f);
				mousePos.y = Input.mousePosition.y;
				mousePos.z = 0.0f;
				
				// derive raw mouse for one frame ago...
				Vector3 prevMousePos;
				prevMousePos.x = swipeLastMousePos.x;
				prevMousePos.y = mousePos.y;
				prevMousePos.z = 0.0f;
				
				// convert mouse positions to world positions...
				if (IsCarouselUnlocked() == true) {
					Vector3 prevMousePosWorld;
					CalculateWorldPosThruCamera(prevMousePos, out prevMousePosWorld);
					Vector3 mousePosWorld;
					CalculateWorldPosThruCamera(mousePos, out mousePosWorld);
					
					// The world-space x change becomes degrees through spinnerAngleToPosScalar: a
					// 0.16-unit move at 0.08 turns the wheel 2°. Angle and target move together,
					// and the speed is kept for the release.
					Vector3 velocity = mousePosWorld - prevMousePosWorld;
					float velocityAngle = velocity.x / spinnerAngleToPosScalar;
					swipeTargetAngle += velocityAngle;
					swipeVelocity = (Time.deltaTime != 0.0f) ? (velocityAngle / Time.deltaTime) : 0.0f;
					swipeAngle += velocityAngle;
				}
				
				// store usual stuff...
				swipeLastMousePos = mousePos;
			}
			
			// otherwise fake a release if user is in fact not holding down finger...
			else {
				// The finger has lifted without a release reaching the button, so the release runs
				// here with no control.
				OnButtonSwipe_Release(null);
			}
		}

		// calculate slowing of wheel over time...
		if (swipeActive == false) {

			// Each coasting frame re-solves the velocity for the remaining distance, integrates
			// angle and speed, and pins the wheel to the target once it reaches or passes it in
			// the direction of motion.
			if (swipeVelocity != 0.0f) {
				UpdateSwipeVelocity(false, ref swipeTargetAngle);
				swipeAngle += (swipeVelocity * Time.deltaTime);
				swipeVelocity += (swipeAcceleration * Time.deltaTime);
				if (swipeVelocity > 0.0f) {
					if (swipeAngle >= swipeTargetAngle) {
						swipeAngle = swipeTargetAngle;
						swipeVelocity = 0.0f;
						swipeAcceleration = 0.0f;
					}
				}
				else if (swipeVelocity < 0.0f) {
					if (swipeAngle <= swipeTargetAngle) {
						swipeAngle = swipeTargetAngle;
						swipeVelocity = 0.0f;
						swipeAcceleration = 0.0f;
					}
				}
			}
		}
		
		// calculate orientation of wheel...
		float angle360 = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.MakeAnglePolar(ZALVATIA.Math.DegToRad(swipeAngle)));
		float angleSegmentSize = 360.0f / shopItemObjs.Length;
		float angleSlice = angle360 / angleSegmentSize;
		// Rounds to the nearest item: with 6 items, 350° is 5.83 spans, adding 0.5 and truncating
		// gives 6, which wraps to index 0.
		int angleSliceInt = (int)(angleSlice + 0.5f);
		
		// maintain orientation...
		if (angleSliceInt < 0) {
			angleSliceInt += count;
		}
		if (angleSliceInt >= count) {
			angleSliceInt -= count;
		}
		
		// A new facing item plays the swipe sound and refreshes the labels.
		if (angleSliceInt != stockItemIndex) {
			Fabric.EventManager.Instance.PostEvent("Sfx_Swipe");
			stockItemIndex = angleSliceInt;
			UpdateStockItem();
		}
		
		// Items are laid out in a row along the container's left axis, each offset by its angular
		// distance from the wheel angle times spinnerAngleToPosScalar, plus its centring offset
		// scaled by its own scale.
		Vector3 pos = shopItemContainerObj.transform.position;
		Vector3 wheelX = -shopItemContainerObj.transform.right;
		Vector3 wheelY = shopItemContainerObj.transform.up;
		Vector3 wheelZ = shopItemContainerObj.transform.forward;
		
		for (int i = 0; i < shopItemObjs.Length; i++) {

			float angleDiff = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.AngleDiff(ZALVATIA.Math.DegToRad(shopItemObjs[i].spinnerAngle), ZALVATIA.Math.DegToRad(angle360)));
			
			// update icon position...
			if (shopItemObjs[i].obj != null) {
				Vector3 iconPos = pos + angleDiff * spinnerAngleToPosScalar * wheelX;
				
				float scl = shopItemObjs[i].obj.transform.localScale.x;
				iconPos += scl * shopItemObjs[i].offset.x * wheelX;
				iconPos += scl * shopItemObjs[i].offset.y * wheelY;
				iconPos += scl * shopItemObjs[i].offset.z * wheelZ;
				
				float focusTimer = shopItemObjs[i].focusTimer;
				// Only a negative focusTimer, held by items other than the selected one, moves an
				// item by itemSelectedOffset; positive values add nothing.
				if (focusTimer >= 0.0f) {
					focusTimer = 0.0f;
				}
				else {
					focusTimer = -focusTimer;
					focusTimer *= 1.0f;
				}

				iconPos += focusTimer * itemSelectedOffset.x * wheelX;
				iconPos += focusTimer * itemSelectedOffset.y * wheelY;
				iconPos += focusTimer * itemSelectedOffset.z * wheelZ;

				shopItemObjs[i].obj.transform.position = iconPos;
			}
		}
	}

	/// <summary>
	/// Returns the main camera's transform and the point shopItemObjectCameraDistance along the ray
	/// through screenPos; with no camera it returns null and the zero vector.
	/// </summary>
	public Transform CalculateWorldPosThruCamera(Vector3 screenPos, out Vector3 worldPos) {

		worldPos = Vector3.zero;
		Camera camera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
		if (camera == null) {
			return null;
		}
		Ray ray = camera.ScreenPointToRay(screenPos);
		worldPos = ray.origin + ray.direction * shopItemObjectCameraDistance;
		return camera.transform;
	}

	public void PopulateShop() {

		// The container sits on the ray through the screen point at half width and 65% height and
		// takes the camera's rotation, so its axes line up with the view.
		Vector3 screenPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.65f, 0.0f);
		Vector3 worldPos;
		Transform camera = CalculateWorldPosThruCamera(screenPos, out worldPos);
		if (camera == null) {
			return;
		}

		shopItemContainerObj = new GameObject("shopContainer");
		if (shopItemContainerObj == null) {
			return;
		}

		initialContainerPos = worldPos;
		shopItemContainerObj.transform.parent = null;
		shopItemContainerObj.transform.position = initialContainerPos;
		shopItemContainerObj.transform.rotation = camera.rotation;
		shopItemContainerObj.transform.localScale = Vector3.one;

		int shopItemCount = MonoSingletonAuto<Shop>.Instance.GetStockItemCount();
		shopItemObjs = new ShopItemObj[shopItemCount];
		// Each item gets an evenly spaced spinner angle: with 6 items, 0, 60, 120 and so on up to
		// 300 degrees.
		for (int i = 0; i < shopItemCount; i++) {

			Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(i);
			if (stockItem == null) {
				continue;
			}

			// offset keeps the centring position CreateShopItemObject set, because UpdateSwipe
			// overwrites the world position every frame.
			shopItemObjs[i].obj = CreateShopItemObject(i, shopItemContainerObj.transform);
			shopItemObjs[i].offset = shopItemObjs[i].obj.transform.localPosition;
			shopItemObjs[i].spinnerAngle = i * 360.0f / shopItemCount;
			shopItemObjs[i].focusTimer = 0.0f;
			shopItemObjs[i].presentation = stockItem.shopPresentation;
			shopItemObjs[i].tiltX = stockItem.shopTiltX;

			// rot holds degrees for Static and the default spin but a radian phase for
			// SpinPartial, which starts at 0 with a fixed 180° yaw.
			switch (shopItemObjs[i].presentation) {
				case Shop.ShopPresentation.Static: {
					shopItemObjs[i].rot = 180.0f;
					shopItemObjs[i].obj.transform.localRotation = Quaternion.Euler(shopItemObjs[i].tiltX, shopItemObjs[i].rot, 0.0f);
					break;
				}
				case Shop.ShopPresentation.SpinPartial: {
					shopItemObjs[i].rot = 0.0f;
					shopItemObjs[i].obj.transform.localRotation = Quaternion.Euler(shopItemObjs[i].tiltX, 180.0f, 0.0f);
					break;
				}
				default: {
					shopItemObjs[i].rot = 180.0f;
					shopItemObjs[i].obj.transform.localRotation = Quaternion.Euler(shopItemObjs[i].tiltX, shopItemObjs[i].rot, 0.0f);
					break;
				}
			}
		}
	}
	
	private void UpdateShopItemObjectRotation() {
		
		if (shopItemObjs == null) {
			return;
		}

		for (int i = 0; i < shopItemObjs.Length; i++) {
			
			if (shopItemObjs[i].obj == null) {
				continue;
			}

			float angle;
			switch (shopItemObjs[i].presentation) {
				case Shop.ShopPresentation.Static: {

					break;
				}
				case Shop.ShopPresentation.SpinPartial: {

					// SpinPartial sways the yaw 180 ± 22.5° along a sine whose phase advances 0.5
					// radians per second, one cycle about every 12.6 s.
					shopItemObjs[i].rot += 0.5f * Time.deltaTime;
					if (shopItemObjs[i].rot > ZALVATIA.Math.TWOPI) {
						shopItemObjs[i].rot -= ZALVATIA.Math.TWOPI;
					}
					float rotSin = Mathf.Sin(shopItemObjs[i].rot);
					rotSin = ZALVATIA.Math.Limit(rotSin, -1.0f, 1.0f);
					angle = 180.0f + 22.5f * rotSin;
					shopItemObjs[i].obj.transform.localRotation = Quaternion.Euler(shopItemObjs[i].tiltX, angle, 0.0f);
					
					break;
				}
				default: {
					
					angle = shopItemObjs[i].rot;
					// Default items turn at 36° per second, a full turn every 10 s, wrapping below
					// zero.
					angle -= 36.0f * Time.deltaTime;
					if (angle < 0.0f) {
						angle += 360.0f;
					}
					shopItemObjs[i].rot = angle;
					shopItemObjs[i].obj.transform.localRotation = Quaternion.Euler(shopItemObjs[i].tiltX, angle, 0.0f);
					break;
				}
			}

			// focusTimer heads to +1 for the selected item and to -1 for the others over
			// itemSelectedBlendTime; with nothing selected each value returns toward 0 from its
			// own side and is clamped there.
			float t = shopItemObjs[i].focusTimer;
			float speed = Time.deltaTime / itemSelectedBlendTime;
			if (stockItemSelected == true) {
				if (stockItemIndex == i) {
					t += speed;
				}
				else {
					t -= speed;
				}
				t = ZALVATIA.Math.Limit(t, -1.0f, 1.0f);
			}
			else {
				if (t < 0.0f) {
					t += speed;
					t = ZALVATIA.Math.Limit(t, -1.0f, 0.0f);
				}
				else {
					t -= speed;
					t = ZALVATIA.Math.Limit(t, 0.0f, 1.0f);
				}
			}
			shopItemObjs[i].focusTimer = t;
		}
	}
	
	/// <summary>
	/// Fetches the prefab instance for the stock item and parents it so its centre sits at the
	/// parent's origin. Returns null when the stock item, prefab or ShopItemInfo is missing.
	/// </summary>
	private GameObject CreateShopItemObject(int shopItemIndex, Transform parentTransform) {

		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(shopItemIndex);
		if (stockItem == null) {
			return null;
		}

		GameObject shopItemObj = MonoSingleton<ShopItemPrefabs>.Instance.GetNewShopItemByType(stockItem.id);
		if (shopItemObj == null) {
			return null;
		}

		ShopItemInfo shopItemInfo = shopItemObj.GetComponent<ShopItemInfo>();
		if (shopItemInfo == null) {
			return null;
		}

		float scale = 1.0f;
		// Animated models play the boat idle state and are shown at 85% scale.
		Animator animator = shopItemObj.GetComponent<Animator>();
		if (animator != null) {
			animator.Play(Player.animState_BoatIdle);
			scale = 0.85f;
		}
		
		Vector3 center = Vector3.zero;
		// Costumes use a fixed centre; other items use their ShopItemInfo bounds centre.
		if (stockItem.category == Shop.ItemCategory.Costume) {
			center = new Vector3(0.13f, 1.15f, 0.5f);
		}
		else {
			center = shopItemInfo.bounds.center;
		}

		shopItemObj.transform.parent = parentTransform;
		shopItemObj.transform.localPosition = -center;
		shopItemObj.transform.localScale = scale * Vector3.one;
		return shopItemObj;
	}

	/// <summary>
	/// Items return to their pool through PoolDeactivate before the container is destroyed; both
	/// references are cleared so later updates return early.
	/// </summary>
	private void DestroyShopItemObjects() {

		if (shopItemObjs == null) {
			return;
		}

		for (int i = 0; i < shopItemObjs.Length; i++) {
			if (shopItemObjs[i].obj != null) {
				ShopItemInfo shopItemInfo = shopItemObjs[i].obj.GetComponent<ShopItemInfo>();
				if (shopItemInfo != null) {
					shopItemInfo.PoolDeactivate();
				}
			}
		}

		if (shopItemContainerObj != null) {
			GameObject.Destroy(shopItemContainerObj);
		}
		shopItemContainerObj = null;
		shopItemObjs = null;
	}

	//
	
	public enum SquarkMode {
		/// <summary>
		/// Tutorial stages carry these as integers (ShowDialog casts intValue, SetupMenu compares
		/// against GachaTomorrowDialog), so reordering or inserting values changes which dialog a
		/// script opens.
		/// </summary>
		None,
		UnlockShop_Dialog,
		UnlockShopFailed_Dialog,
		NotEnoughPearls_Dialog,
		BoughtTooMany_Dialog,		
		HireAdvert_RequestDialog,
		HireAdvert_Showing,
		HireAdvertUnavailable_Dialog,
		SpecialOfferAdvert_RequestDialog,
		SpecialOfferAdvert_Showing,		
		TutorialDialog1,
		TutorialDialog2,
		TutorialDialog3,
		TutorialDialog4,
		TutorialDialog5,
		GachaChoiceDialog,
		GachaSpinDialog,
		GachaWinDialog,
		GachaTomorrowDialog,
		GachaNoAdverts_Dialog,
	}

	/// <summary>
	/// Opens the pending dialog once the scorecard wait is over and no dialog is up, then clears
	/// squarkMode; until then the request stays queued across frames.
	/// </summary>
	public void UpdateSquarkMode() {
		
		if (scoreCardTimer > 0.0f) {
			return;
		}

		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		switch (squarkMode) {
			case SquarkMode.None: {
				break;
			}

			case SquarkMode.UnlockShop_Dialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Initiate);
					MonoSingleton<MenuController>.Instance.ActivatePremiumPurchaseDialog(OnDialogPremiumPurchaseBuy_Release, OnDialogPremiumPurchaseCancel_Release);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.UnlockShopFailed_Dialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					string text;
					// The failure text prefers the purchasing-barred message, then no-internet,
					// then a generic failure.
					if (MonoSingleton<MenuController>.Instance.PurchasingEnabled == false) {
						text = TextManager.Msg("ShopMessage_PurchaseBarred");
					}
					else if (Application.internetReachability == NetworkReachability.NotReachable) {
						text = TextManager.Msg("ShopMessage_PurchaseFailedNoInternet");
					}
					else {
						text = TextManager.Msg("ShopMessage_PurchaseFailed");
					}
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text, TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, null, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.NotEnoughPearls_Dialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_NotEnoughPearlsToBuyItem"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, null, 0.8f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.BoughtTooMany_Dialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_AlreadyBoughtItem"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, null, 0.8f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.HireAdvert_RequestDialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					// If the item lookup fails the request is dropped without a dialog.
					Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
					if (stockItem != null) {
						string text = string.Format(TextManager.Msg("ShopMessage_FreeHireItemForAD"), gameTweaks.rewardsSettings.freeHireItemCount, stockItem.nounPhrase);
						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text, string.Empty, "Button Yes", string.Empty, "Button No", OnDialogHireAdvertYes_Release, OnDialogHireAdvertNo_Release, OnDialogHireAdvertNo_Release, 0.8f, 1.0f);
					}
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.HireAdvert_Showing: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
		    		// The advert is shown only after the dialog closes; its finished and shown
		    		// callbacks both lead to OnDialogHireAdvertShown.
		    		ScubaAdManager.ShowAd(ZALVATIAAdProviderID.Primary, OnDialogHireAdvertFinished_Release, null, OnDialogHireAdvertShown, ZALVATIAAdTypes.None);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.HireAdvertUnavailable_Dialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_FreeHireUnavailable"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, null, 0.8f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.SpecialOfferAdvert_RequestDialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID((Shop.ItemID)(int)gameTweaks.rewardsSettings.shopSpecialOfferItemID);
					if (stockItem != null) {
						string text = string.Format(TextManager.Msg("ShopMessage_SpecialOfferItemForAD"), gameTweaks.rewardsSettings.freeHireItemCount, stockItem.nounPhrase);
						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text, string.Empty, "Button Yes", string.Empty, "Button No", OnDialogSpecialOfferAdvertYes_Release, OnDialogSpecialOfferAdvertNo_Release, OnDialogSpecialOfferAdvertNo_Release, 0.6f, 1.0f);
					}
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.SpecialOfferAdvert_Showing: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
		    		ScubaAdManager.ShowAd(ZALVATIAAdProviderID.Primary, OnDialogSpecialOfferAdvertFinished_Release, OnDialogSpecialOfferAdvertNo_Release, OnDialogSpecialOfferAdvertShown, ZALVATIAAdTypes.None);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			//

			case SquarkMode.TutorialDialog1: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_TutorialDialog1"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}
			
			case SquarkMode.TutorialDialog2: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(tutorial.dialogItemID);
					if (stockItem != null) {
						string text = string.Format(TextManager.Msg("ShopMessage_TutorialDialog2"), stockItem.pearlCost, stockItem.nounPhrase);
						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text, TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.55f, 1.0f);
					}
					squarkMode = SquarkMode.None;
				}
				break;
			}
			
			case SquarkMode.TutorialDialog3: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(tutorial.dialogItemID);
					if (stockItem != null) {
						string text = string.Format(TextManager.Msg("ShopMessage_TutorialDialog3"), stockItem.pearlCost, stockItem.nounPhrase);
						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text, TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.55f, 1.0f);
					}
					squarkMode = SquarkMode.None;
				}
				break;
			}
			
			case SquarkMode.TutorialDialog4: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_TutorialDialog4"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}
			
			case SquarkMode.TutorialDialog5: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_TutorialDialog5"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			//

			case SquarkMode.GachaChoiceDialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
		    		MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_GachaChoiceDialog"), string.Empty, "Button Yes", string.Empty, "Button No", OnGachaChoiceYes_Released, OnGachaChoiceNo_Released, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.GachaSpinDialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_GachaSpinDialog"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}

			case SquarkMode.GachaWinDialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(tutorial.carouselItemID);
					if (stockItem != null) {
						string text;
						// Quantity prizes name a count; a zero quantity is the 24-hour hire,
						// matching the FreeHire24Hours buy in GachaAwardItem.
						if (tutorial.gachaQuantity >= 1) {
							text = string.Format(TextManager.Msg("ShopMessage_GachaWinQuantityDialog"), tutorial.gachaQuantity, stockItem.noun);
						}
						else {
							text = string.Format(TextManager.Msg("ShopMessage_GachaWinTimeDialog"), stockItem.nounPhrase, 24);
						}
						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text, TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					}
					squarkMode = SquarkMode.None;
				}
				break;
			}
			
			case SquarkMode.GachaTomorrowDialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_GachaTomorrowDialog"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}
			
			case SquarkMode.GachaNoAdverts_Dialog: {
		    	if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("ShopMessage_GachaNoAdsDialog"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, OnGachaNoAds_Released, null, OnTutorialDialogCancel, 0.7f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Passed as the last callback of tutorial and gacha dialogs; it takes no action and returns
	/// false.
	/// </summary>
	private bool OnTutorialDialogCancel() {

		return false;
	}

	//

	public bool UpdateTutorial() {
		
		// Runs stages in a loop within one frame until a stage waits, shows a dialog or finishes,
		// so instant stages such as ClearBasket or SetTimer chain together. Returns false only
		// from Finish, telling Update to stop.
		bool doUpdate = true;
		if (tutorial.active == false) {
			return doUpdate;
		}
		
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		
		bool processStages = true;
		while (processStages == true) {
			
			processStages = true;
			switch(tutorial.currentStage.action) {
				
				case Tutorial.TutorialAction.ClearBasket: {
					// ClearBasket resets to the default basket and re-dresses the player.
					MonoSingletonAuto<Shop>.Instance.CreateDefaultBasket();
					MonoSingleton<GameController>.Instance.UpdatePlayerCostume();
					tutorial.NextStage();
					break;
				}

				case Tutorial.TutorialAction.DialogSetItem: {
					tutorial.dialogItemID = (Shop.ItemID)tutorial.currentStage.intValue;
					tutorial.NextStage();
					break;
				}

				case Tutorial.TutorialAction.ShowDialog: {
					// The stage's integer is a SquarkMode; the dialog opens at once if no other
					// dialog is up, and processing stops for this frame after advancing.
					squarkMode = (SquarkMode)tutorial.currentStage.intValue;
					UpdateSquarkMode();
					tutorial.NextStage();
					processStages = false;
					break;
				}
				
				case Tutorial.TutorialAction.WaitForDialog: {
					// WaitForDialog holds the script until no dialog is active.
					if (MenuController.GetDialogMode() == MenuController.MenuMode.None) {
						tutorial.NextStage();
					}
					else {
						processStages = false;
					}
					break;
				}
				
				case Tutorial.TutorialAction.CarouselLocked: {
					tutorial.carouselLocked = tutorial.currentStage.boolValue;
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.IgnoreInputs: {
					tutorial.ignoreInputs = tutorial.currentStage.boolValue;
					tutorial.NextStage();
					break;
				}

				case Tutorial.TutorialAction.CarouselSetItem: {
					tutorial.carouselItemID = (Shop.ItemID)tutorial.currentStage.intValue;
					int carouselItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(tutorial.carouselItemID);
					// CarouselSetItem jumps the wheel to the item without animation, setting angle
					// and target together.
					if ((carouselItemIndex >= 0) && (carouselItemIndex != stockItemIndex)) {
						stockItemIndex = carouselItemIndex;
						float angleSegment = 360.0f / shopItemObjs.Length;
						swipeAngle = stockItemIndex * angleSegment;
						swipeTargetAngle = swipeAngle;
						UpdateStockItem();
					}
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.CarouselSpinToItem: {
					tutorial.carouselItemID = (Shop.ItemID)tutorial.currentStage.intValue;
					int carouselItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(tutorial.carouselItemID);
					// CarouselSpinToItem plans a coast to the item with the same direction rules
					// as a slow release; the stage advances at once without waiting for the spin.
					if ((carouselItemIndex >= 0) && (carouselItemIndex != stockItemIndex)) {
						
						float angleSegment = 360.0f / shopItemObjs.Length;
						swipeTargetAngle = carouselItemIndex * angleSegment;
						
						// forward or backward..?
						float angleDiff = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.AngleDiff(ZALVATIA.Math.DegToRad(swipeAngle), ZALVATIA.Math.DegToRad(swipeTargetAngle)));
						if (angleDiff == 0.0f) {
							swipeVelocity = 0.0f;
							swipeAcceleration = 0.0f;
						}
						else if (angleDiff > 0.0f) {
							swipeVelocity = 50.0f;
							if (swipeAngle > swipeTargetAngle) {
								swipeTargetAngle += 360.0f;
							}
						}
						else {
							swipeVelocity = -50.0f;
							if (swipeAngle < swipeTargetAngle) {
								swipeTargetAngle -= 360.0f;
							}
						}
						
						if (angleDiff != 0.0f) {
							swipeVelocity = ZALVATIA.Math.Limit(swipeVelocity, -swipeMaxSpeed, swipeMaxSpeed);
							swipeAcceleration = ((swipeVelocity > 0.0f) ? -swipeMaxAcceleration : swipeMaxAcceleration);
							UpdateSwipeVelocity(false, ref swipeTargetAngle);
						}
					}
					tutorial.NextStage();
					break;
				}

				case Tutorial.TutorialAction.GachaShowAdvert: {
					// With ads disabled the no-adverts dialog is queued instead; either way the
					// script advances.
					if (gameSettings.AdsEnabled == true) {
			    		ScubaAdManager.ShowAd(ZALVATIAAdProviderID.Primary, OnDialogGachaAdvertFinished_Release, null, OnDialogGachaAdvertShown, ZALVATIAAdTypes.None);
					}
					else {
						squarkMode = SquarkMode.GachaNoAdverts_Dialog;
						UpdateSquarkMode();
					}
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.GachaWait: {
					// GachaWait stops without advancing; the script moves on only when
					// OnGachaChoiceYes_Released or a shown gacha advert calls NextStage.
					processStages = false;
					break;
				}
				
				case Tutorial.TutorialAction.GachaChooseItem: {
					MonoSingleton<GameController>.Instance.PickGachaItem(out tutorial.carouselItemID, out tutorial.gachaQuantity);
					tutorial.NextStage();
					break;
				}

				case Tutorial.TutorialAction.GachaSpinToItem: {
					int carouselItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(tutorial.carouselItemID);
					if (carouselItemIndex >= 0) {
						float angleSegment = 360.0f / shopItemObjs.Length;
						swipeTargetAngle = carouselItemIndex * angleSegment;
						// Adds RandomInt(2, 4) whole turns so the prize spin is long, then plans
						// the coast from 50 degrees per second as in a release.
						swipeTargetAngle += 360.0f * ZALVATIA.Rand.RandomInt(2, 4);
						swipeVelocity = 50.0f;
						swipeAcceleration = ((swipeVelocity > 0.0f) ? -swipeMaxAcceleration : swipeMaxAcceleration);
						UpdateSwipeVelocity(false, ref swipeTargetAngle);
					}
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.GachaSpinWait: {
					// Holds until the coast has brought swipeVelocity to exactly zero.
					if (swipeVelocity != 0.0f) {
						processStages = false;
					}
					else {
						tutorial.NextStage();						
					}
					break;
				}

				case Tutorial.TutorialAction.GachaAwardItem: {
					int carouselItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(tutorial.carouselItemID);
					if (carouselItemIndex >= 0) {
						// A quantity above zero grants that many single uses; zero grants one
						// 24-hour hire. GachaWinDialog uses the same split.
						int gachaQuantity = (tutorial.gachaQuantity > 0) ? tutorial.gachaQuantity : 1;
						Shop.BuyType gachaBuyType = (tutorial.gachaQuantity > 0) ? Shop.BuyType.FreeHireSingleUse : Shop.BuyType.FreeHire24Hours;
						if (BuyStockItem(gachaBuyType, carouselItemIndex, gachaQuantity, false) == true) {
							EquipStockItem(carouselItemIndex);
						}
						Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(carouselItemIndex);
						if (stockItem != null) {
							MonoSingleton<GameController>.Instance.OnGachaPull(true, stockItem.noun);
						}
					}
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.CarouselSelected: {
					stockItemSelected = tutorial.currentStage.boolValue;
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.AwardPearls: {
					// Adds the stage's integer to the whole-number part of totalScore;
					// UpdatePearls then animates the rise.
					playerStats.totalScore = (int)playerStats.totalScore + tutorial.currentStage.intValue;
					Fabric.EventManager.Instance.PostEvent("Sfx_AddPearls");
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.AwardItem: {
					int itemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID((Shop.ItemID)tutorial.currentStage.intValue);
	                Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
					if (stockItem != null) {
						MonoSingleton<MenuController>.Instance.BuyAndEquipItem(Shop.BuyType.FreeGift, stockItem, itemIndex, 1, false);
						// A positive floatValue overrides the awarded item's basket count.
						int itemUses = (int)tutorial.currentStage.floatValue;
						if (itemUses > 0) {
							Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(stockItem.basketId);
							if (basketItem != null) {
								basketItem.count = itemUses;
							}
						}
						Fabric.EventManager.Instance.PostEvent("Sfx_Purchase");
					}
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.SetBuyItem: {
					tutorial.buyItemID = (Shop.ItemID)tutorial.currentStage.intValue;
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.WaitForBuy: {
					// WaitForBuy holds until BuyStockItem clears buyItemID after buying that item.
					if (tutorial.buyItemID == Shop.ItemID.None) {
						tutorial.NextStage();
					}
					else {
						processStages = false;
					}
					break;
				}
				
				case Tutorial.TutorialAction.SetTimer: {
					tutorial.timer = tutorial.currentStage.floatValue;
					tutorial.NextStage();
					break;
				}
				
				case Tutorial.TutorialAction.WaitForTimer: {
					// The timer counts down by frame time and the stage advances on the frame it
					// reaches zero.
					tutorial.timer -= Time.deltaTime;
					if (tutorial.timer <= 0.0f) {
						tutorial.NextStage();
					}
					else {
						processStages = false;
					}
					break;
				}
				
				case Tutorial.TutorialAction.Finish: {

					// Finishing the purchase script sets forceIntoShopMode to -1 so it is not
					// forced again. The gacha date is recorded only when a prize was actually
					// picked; the skip to the come-back-tomorrow message leaves no carousel item.
					if (tutorial.stages == tutorial.purchaseStages) {
						playerStats.forceIntoShopMode = -1;
						settingsChanged = true;
					}
					else if ((tutorial.stages == tutorial.gachaStages) && (tutorial.carouselItemID != Shop.ItemID.None)) {
						playerStats.lastGachaOfferDateTime = DateTime.UtcNow;
						settingsChanged = true;
					}

					// Deactivates the script, requests the previous menu and makes Update skip the
					// rest of the frame.
					tutorial.SetActive(false, -1);
					RequestPreviousMenu();
					processStages = false;
					doUpdate = false;

					break;
				}
			}
		}
		
		bool tapTimelineVisible = false;
		bool tapTimeline2Visible = false;
		bool swipeTimelineVisible = false;
		bool swipeTimeline2Visible = false;
		// Hint objects point at the buy target: TapTimeline1 when it faces the player unzoomed,
		// TapTimeline2 while any item is zoomed, and otherwise one of two swipe hints chosen by
		// the sign of AngleDiff toward it.
		if (tutorial.buyItemID != Shop.ItemID.None) {
			if (stockItemSelected == true) {
				tapTimeline2Visible = true;
			}
			else {
				Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
				if (stockItem != null) {
					if (stockItem.id == tutorial.buyItemID) {
						tapTimelineVisible = true;
					}
					else {
						int carouselItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(tutorial.buyItemID);
						if (carouselItemIndex >= 0) {
							float angleSegment = 360.0f / shopItemObjs.Length;
							float stockItemAngle = carouselItemIndex * angleSegment;
							float angleDiff = ZALVATIA.Math.RadToDeg(ZALVATIA.Math.AngleDiff(ZALVATIA.Math.DegToRad(swipeAngle), ZALVATIA.Math.DegToRad(stockItemAngle)));
							if (angleDiff > 0.0f) {
								swipeTimelineVisible = true;
							}
							else {
								swipeTimeline2Visible = true;
							}
						}
					}
				}
			}
		}
		
		// SetActive is called only when the state changes.
		GameObject tapTimelineObj = Helper.FindInChildren(uiRoot, "TapTimeline1");
		if (tapTimelineObj != null) {
			if (tapTimelineObj.activeSelf != tapTimelineVisible) {
				tapTimelineObj.SetActive(tapTimelineVisible);
			}
		}

		tapTimelineObj = Helper.FindInChildren(uiRoot, "TapTimeline2");
		if (tapTimelineObj != null) {
			if (tapTimelineObj.activeSelf != tapTimeline2Visible) {
				tapTimelineObj.SetActive(tapTimeline2Visible);
			}
		}

		tapTimelineObj = Helper.FindInChildren(uiRoot, "SwipeTimeline");
		if (tapTimelineObj != null) {
			if (tapTimelineObj.activeSelf != swipeTimelineVisible) {
				tapTimelineObj.SetActive(swipeTimelineVisible);
			}
		}

		tapTimelineObj = Helper.FindInChildren(uiRoot, "SwipeTimeline2");
		if (tapTimelineObj != null) {
			if (tapTimelineObj.activeSelf != swipeTimeline2Visible) {
				tapTimelineObj.SetActive(swipeTimeline2Visible);
			}
		}

		return doUpdate;
	}

	/// <summary>
	/// Reports a gacha pull with no prize, stops the script and leaves the shop.
	/// </summary>
	private bool OnGachaNoAds_Released() {
		
		MonoSingleton<GameController>.Instance.OnGachaPull(false, string.Empty);
		tutorial.SetActive(false, -1);
		RequestPreviousMenu();
		return true;
	}

	/// <summary>
	/// Advances past the GachaWait stage.
	/// </summary>
	private bool OnGachaChoiceYes_Released() {
		
		tutorial.NextStage();		
		return true;
	}

	private bool OnGachaChoiceNo_Released() {

		MonoSingleton<GameController>.Instance.OnGachaPull(false, string.Empty);
		tutorial.SetActive(false, -1);
		RequestPreviousMenu();
		return true;
	}

	private bool OnDialogGachaAdvertFinished_Release() {
		
		OnDialogGachaAdvertShown(true);
		return true;
	}
	
	/// <summary>
	/// A shown advert releases GachaWait; otherwise a failed pull is reported, GachaCacheAdvert is
	/// called and the shop is left.
	/// </summary>
	private void OnDialogGachaAdvertShown(bool ad_shown) {
		
		if (ad_shown == true) {
			tutorial.NextStage();
		}
		else {
			MonoSingleton<GameController>.Instance.OnGachaPull(false, string.Empty);
			MonoSingleton<GameController>.Instance.GachaCacheAdvert();
			tutorial.SetActive(false, -1);
			RequestPreviousMenu();
		}
	}

	//
	// potentially limit usage of shop...
	
	public bool IsShopUnlocked() {
		
		// The tutorial counts as unlocked, and so does any setup without a premium purchase;
		// otherwise gameSettings.Dummy decides.
		if (tutorial.active == true) {
			return true;
		}

		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		if (gameTweaks.premiumPurchaseAvailable == false) {
			return true;
		}
		
		return gameSettings.Dummy;
	}
	
	public bool IsPremiumPurchaseChestVisible() {

		return (stockItemSelected == false);
	}

	public bool IsPremiumPurchaseAvailable() {

		// Available only outside the tutorial, with premium offered, gameSettings.Dummy false and
		// no item zoomed.
		if (tutorial.active == true) {
			return false;
		}

		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		if (gameTweaks.premiumPurchaseAvailable == false) {
			return false;
		}
		if (gameSettings.Dummy == true) {
			return false;
		}
		return (stockItemSelected == false);
	}
	
	public bool IsCarouselUnlocked() {

		// In the tutorial, dragging is blocked while inputs are ignored, while the carousel is
		// locked, or while the buy-target item is zoomed, which keeps the wheel on it.
		if (tutorial.active == true) {
	        Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
			if (tutorial.ignoreInputs == true) {
				return false;
			}
			if (tutorial.carouselLocked == true) {
				return false;
			}
			if ((stockItem != null) && (stockItemSelected == true) && (tutorial.buyItemID == stockItem.id)) {
				return false;
			}
		}
		return true;
	}

	public bool IsSelectionUnlocked() {

		// With a tutorial buy target, zooming in is allowed only on the target and zooming out
		// only away from it, so a zoomed target stays zoomed until it is bought; every other case
		// allows selection.
		if (tutorial.active == true) {
	        Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
			if (stockItem != null) {
				if (tutorial.buyItemID != Shop.ItemID.None) {
					if (stockItemSelected == false) {
						return (tutorial.buyItemID == stockItem.id);
					}
					else {
						return (tutorial.buyItemID != stockItem.id);
					}
				}
			}
		}
		return true;
	}
}
