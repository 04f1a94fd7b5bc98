using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	// A menu root whose buttons lie in rows from the top of the screen.
	public static GameObject Root( string name, params string[] buttons ) {
		GameObject root = new GameObject( name, typeof(UIRoot) );
		int band = Screen.height / buttons.Length;
		for( int i = 0; i < buttons.Length; i++ ) {
			UIButton button = new GameObject( buttons[i], typeof(UIButton) ).GetComponent<UIButton>();
			button.transform.parent = root.transform;
			button.VerticalAlignment = UIElement.VerticalAlignmentType.Top;
			button.Height = band;
			button.Margin = new RectOffset( 0, 0, i * band, 0 );
		}
		return root;
	}

	// A tap on row `row` of a root with `rows` buttons.
	public static void Tap( int row, int rows ) {
		Vector2 at = new Vector2( Screen.width / 2, Screen.height - ( row + 0.5f ) * Screen.height / rows );
		Input.SetTouches( new Touch( at, TouchPhase.Began ) );
		Frames( 1 );
		Input.SetTouches( new Touch( at, TouchPhase.Ended ) );
		Frames( 1 );
		Input.SetTouches();
		Frames( 1 );
	}

	// MenuController.menus, indexed by MenuMode: pairs of mode and root.
	public static GameObject[] Menus( params object[] pairs ) {
		GameObject[] menus = new GameObject[16];
		for( int i = 0; i < pairs.Length; i += 2 ) {
			menus[(int)pairs[i]] = (GameObject)pairs[i + 1];
		}
		return menus;
	}

	static Camera Cam( string name ) {
		return new GameObject( name, typeof(Camera) ).GetComponent<Camera>();
	}

	// The scene's objects, made before GameController: the cameras, a pooled model of every shop
	// item, the menus and the player. Runs to the front end.
	public static GameController Scene( GameObject[] menus ) {
		CameraController cameras = new GameObject( "CameraController", typeof(CameraController) ).GetComponent<CameraController>();
		cameras.mainCamera = Cam( "Main" );
		cameras.titleCamera = Cam( "Title" );
		cameras.scorecardCamera = Cam( "Scorecard" );
		cameras.settingsCamera = Cam( "Settings" );
		cameras.shopCamera = Cam( "Shop" );
		cameras.leaderboardCamera = Cam( "Leaderboard" );
		ShopItemPrefabs items = new GameObject( "ShopItemPrefabs", typeof(ShopItemPrefabs) ).GetComponent<ShopItemPrefabs>();
		items.prefabs = new List<GameObject>();
		for( Shop.ItemID id = Shop.ItemID.CostumeNormal; id < Shop.ItemID.MAX_ITEM; id++ ) {
			GameObject model = new GameObject( id.ToString(), typeof(ShopItemInfo) );
			model.GetComponent<ShopItemInfo>().itemID = id;
			model.SetActive( false );
			items.prefabs.Add( model );
		}
		new GameObject( "MenuController", typeof(MenuController) ).GetComponent<MenuController>().menus = new List<GameObject>( menus );
		GameObject player = new GameObject( "Player", typeof(CharacterController), typeof(Player) );
		GameController game = new GameObject( "GameController", typeof(GameController) ).GetComponent<GameController>();
		game.playerObject = player;
		Frames( 30 );
		return game;
	}

	// The shop, its first item (the hit helmet, 20 pearls) tapped and zoomed in.
	static void OpenShopOnHelmet() {
		MenuController.SetMode( MenuController.MenuMode.Shop );
		Frames( 30 );
		Tap( 0, 2 );
		Frames( 30 );
	}

	public static void Escape() {
		Input.SetKey( KeyCode.Escape, true );
		Frames( 1 );
		Input.SetKey( KeyCode.Escape, false );
		Frames( 1 );
	}

	static string DialogText() {
		Assert.Equal( MenuController.MenuMode.GeneralDialog, MenuController.GetDialogMode() );
		return MonoSingleton<MenuController>.Instance.generalDialog.dialogText;
	}

	public override void Dispose() {
		Application.internetReachability = NetworkReachability.NotReachable;
		base.Dispose();
	}

	[Fact]
	public void ShopBuysRefusesEquipsUsesUpAndKeepsTheBasket() {
		GameController game = Scene( Menus( MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "4ButtonBuy" ) ) );
		Shop shop = Shop.Instance;
		game.Settings.Dummy = true;		// unlocked
		game.Stats.totalScore = 25;
		OpenShopOnHelmet();

		Tap( 1, 2 );
		Assert.Equal( 5, (int)game.Stats.totalScore );
		Assert.True( shop.FindBasketItemByID( Shop.ItemID.HitHelmet ).active );

		Tap( 1, 2 );
		Assert.Equal( TextManager.Msg( "ShopMessage_NotEnoughPearlsToBuyItem" ), DialogText() );
		Assert.Equal( 5, (int)game.Stats.totalScore );
		Assert.Equal( 1, (int)shop.FindBasketItemByID( Shop.ItemID.HitHelmet ).count );

		Assert.Equal( Shop.ItemID.CostumeNormal, game.GetPlayer().GetCostume().itemID );
		int boy = shop.FindStockItemIndexByID( Shop.ItemID.CostumeBoy );
		Assert.True( MonoSingleton<MenuController>.Instance.BuyAndEquipItem( Shop.BuyType.FreeGift, shop.GetStockItem( boy ), boy, 1 ) );
		Assert.Equal( Shop.ItemID.CostumeBoy, game.GetPlayer().GetCostume().itemID );

		game.GetPlayer().Kill( null );
		Assert.Null( shop.FindBasketItemByID( Shop.ItemID.HitHelmet ) );
		Assert.True( shop.FindBasketItemByID( Shop.ItemID.CostumeBoy ).active );

		Escape();	// closes the dialog
		Escape();	// zooms out
		Escape();	// leaves the shop, which saves
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );
		NewProcess();
		game = Scene( new GameObject[0] );
		Assert.Equal( 5, (int)game.Stats.totalScore );
		Assert.Equal( 2, Shop.Instance.GetBasketItemCount() );
		Assert.Equal( Shop.ItemID.CostumeBoy, game.GetPlayer().GetCostume().itemID );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void PremiumUnlockFailsUnpaidAndLeavesTheShopLocked() {
		GameController game = Scene( Menus( MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "4ButtonBuy" ),
			MenuController.MenuMode.PremiumPurchaseDialog, Root( "Premium", "ButtonBuy" ) ) );
		game.Stats.totalScore = 100;
		OpenShopOnHelmet();
		Tap( 1, 2 );		// Buy in a locked shop offers the unlock
		Assert.Equal( MenuController.MenuMode.PremiumPurchaseDialog, MenuController.GetDialogMode() );

		Tap( 0, 1 );
		Assert.Equal( TextManager.Msg( "ShopMessage_PurchaseFailedNoInternet" ), DialogText() );
		Assert.False( game.Settings.Dummy );
		Assert.True( game.Settings.AdsEnabled );
		Assert.False( Shop.Instance.IsItemInBasket( Shop.ItemID.HitHelmet ) );
		Assert.Equal( 100, (int)game.Stats.totalScore );

		HeadlessPlayer.ApplicationPause( true );	// the session end is heard again
		Assert.NotEqual( default(DateTime), game.Stats.sessionFinishTime );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void HiresEndAtDeathOrAfterTheirHoursAndTheSaveKeepsThem() {
		GameController game = Scene( new GameObject[0] );
		Shop shop = Shop.Instance;
		MenuController menus = MonoSingleton<MenuController>.Instance;
		int fish = shop.FindStockItemIndexByID( Shop.ItemID.CostumeFish );
		int shrinker = shop.FindStockItemIndexByID( Shop.ItemID.Shrinker );
		Assert.Equal( Shop.BuyStatus.Aborted, shop.BuyItem( Shop.BuyType.Normal, -1, 1, game.Stats ) );
		Assert.Equal( Shop.BuyStatus.BoughtTooMany, shop.BuyItem( Shop.BuyType.Normal, shop.FindStockItemIndexByID( Shop.ItemID.CostumeNormal ), 1, game.Stats ) );

		// A costume hired for one dive is lost at death, and the free costume comes back.
		Assert.True( menus.BuyAndEquipItem( Shop.BuyType.FreeHireSingleUse, shop.GetStockItem( fish ), fish, 1 ) );
		Assert.Equal( Shop.ItemID.CostumeFish, game.GetPlayer().GetCostume().itemID );
		game.GetPlayer().Kill( null );
		Assert.Null( shop.FindBasketItemByID( Shop.ItemID.CostumeFish ) );
		Assert.Equal( Shop.ItemID.CostumeNormal, shop.FindActiveBasketItemByCategory( Shop.ItemCategory.Costume ).id );

		// A 24-hour hire keeps its hours and time through a save, and goes once they have passed.
		Assert.True( menus.BuyAndEquipItem( Shop.BuyType.FreeHire24Hours, shop.GetStockItem( shrinker ), shrinker, 1 ) );
		DateTime bought = DateTime.UtcNow.AddHours( -23 );
		shop.FindBasketItemByID( Shop.ItemID.Shrinker ).purchaseDateTime = bought;
		game.SavePrefs();
		game.LoadPrefs();
		Frames( 1 );
		Shop.BasketItem hire = shop.FindBasketItemByID( Shop.ItemID.Shrinker );
		Assert.Equal( 24, (int)hire.lifetimeHours );
		Assert.Equal( bought, hire.purchaseDateTime );
		Assert.Equal( DateTimeKind.Utc, hire.purchaseDateTime.Kind );
		hire.purchaseDateTime = bought.AddHours( -2 );
		Frames( 1 );
		Assert.Null( shop.FindBasketItemByID( Shop.ItemID.Shrinker ) );

		// An entry of the older five-field form loads; a broken one is skipped.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem0", "3,1,1,1,0" );
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem1", "4,1,x,1,1" );
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem2", "4,1,1,1" );
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem3", "" );
		game.LoadPrefs();
		Assert.Equal( 1, shop.GetBasketItemCount() );
		Assert.True( shop.FindBasketItemByID( Shop.ItemID.CostumeGirl ).active );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void GachaSpinFollowsTheDayOfTheLastOffer() {
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameController game = StartGame();
		game.Stats.forceIntoShopMode = -1;			// past the first shop visit
		Assert.False( game.GachaSpinAvailable() );	// ads on, and no ad network until the next frames
		Frames( 5 );
		game.Stats.lastGachaOfferDateTime = DateTime.MinValue;
		Assert.True( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.UtcNow.AddDays( -1 );
		Assert.True( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.UtcNow.Date;
		Assert.False( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.UtcNow.AddDays( 1 );
		Assert.False( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.MinValue;
		game.Stats.forceIntoShopMode = 0;
		Assert.False( game.GachaSpinAvailable() );
		game.Stats.forceIntoShopMode = -1;
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.False( game.GachaSpinAvailable() );
	}

	[Fact]
	public void GachaPicksAnItemThePlayerCanTake() {
		GameController game = StartGame();
		Shop shop = Shop.Instance;
		Shop.ItemID id;
		int quantity;
		game.PickGachaItem( out id, out quantity );
		Shop.StockItem item = shop.FindStockItemByID( id );
		Assert.Equal( "", item.iapSku );
		Assert.NotEqual( Shop.ItemID.CostumeNormal, id );	// owned, and one is enough
		Assert.Equal( item.CanHire() ? (int)game.Tweaks.rewardsSettings.freeHireItemCount : item.CanBuyMultiple() ? 1 : -1, quantity );

		// Owning every item that is had once, a premium helmet among them, leaves the repeatable accessories.
		for( int i = 0; i < shop.GetStockItemCount(); i++ ) {
			if( !shop.GetStockItem( i ).CanBuyMultiple() ) {
				shop.BuyItem( Shop.BuyType.FreeGift, i, 1, game.Stats );
			}
		}
		for( int n = 0; n < 20; n++ ) {
			game.PickGachaItem( out id, out quantity );
			Assert.Contains( id, new[] { Shop.ItemID.Shrinker, Shop.ItemID.PearlMagnet } );
			Assert.Equal( id == Shop.ItemID.Shrinker ? (int)game.Tweaks.rewardsSettings.freeHireItemCount : 1, quantity );
		}
	}

	[Fact]
	public void AnAdvertNotShownGivesNoHire() {
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameController game = Scene( Menus( MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "3ButtonHire" ),
			MenuController.MenuMode.GeneralDialog, Root( "Dialog", "Button21" ) ) );
		game.Stats.forceIntoShopMode = -1;
		OpenShopOnHelmet();
		Tap( 1, 2 );		// Hire: an advert is offered
		Assert.Equal( MenuController.MenuMode.GeneralDialog, MenuController.GetDialogMode() );
		Tap( 0, 1 );		// Yes
		Frames( 2 );
		Assert.Equal( MenuController.MenuMode.None, MenuController.GetDialogMode() );
		Assert.False( Shop.Instance.IsItemInBasket( Shop.ItemID.HitHelmet ) );
		Assert.False( game.PauseState );
		Assert.Equal( 0, game.Stats.sessionAdsCompletedCount );
		Assert.Contains( "Show Ad for Zone", Log.ToString() );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
