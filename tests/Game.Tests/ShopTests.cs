using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	// The scene's objects: the cameras, the menus given, a pooled model of every shop item and the
	// player. Runs to the front end.
	static GameController Scene( params (MenuController.MenuMode mode, GameObject root)[] menus ) {
		// Modes given no root keep a null entry in the menu list.
		Menus( menus );
		ShopItems();
		// StartGame runs 30 frames, so the front end is up before the test acts.
		return StartGame( Diver() );
	}

	// The shop, its first item (the hit helmet, 20 pearls) tapped and zoomed in.
	static void OpenShopOnHelmet() {
		MenuController.SetMode( MenuController.MenuMode.Shop );
		Frames( 30 );
		// Row 0 of 2 is the "2ButtonSwipe" half: on a 960-high screen the tap lands at 0.5 × 960 /
		// 2 = 240 from the top. The 30 frames after each step let the mode change and the zoom
		// finish before the next tap.
		Tap( 0, 2 );
		Frames( 30 );
	}

	static string DialogText() {
		// The mode check comes first, so reading the text of a dialog that is not open fails here
		// rather than returning stale text.
		Assert.Equal( MenuController.MenuMode.GeneralDialog, MenuController.GetDialogMode() );
		return MonoSingleton<MenuController>.Instance.generalDialog.dialogText;
	}

	[Fact]
	public void ShopBuysRefusesEquipsUsesUpAndKeepsTheBasket() {
		GameController game = Scene( (MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "4ButtonBuy" )) );
		Shop shop = Shop.Instance;
		game.Settings.Dummy = true;		// unlocked
		game.Stats.totalScore = 25;
		OpenShopOnHelmet();

		// Row 1 is "4ButtonBuy": the 20-pearl helmet takes the total from 25 to 5.
		Tap( 1, 2 );
		Assert.Equal( 5, (int)game.Stats.totalScore );
		Assert.True( shop.FindBasketItemByID( Shop.ItemID.HitHelmet ).active );

		// With 5 pearls a second helmet is refused, and the count and total are left as they were.
		Tap( 1, 2 );
		Assert.Equal( TextManager.Msg( "ShopMessage_NotEnoughPearlsToBuyItem" ), DialogText() );
		Assert.Equal( 5, (int)game.Stats.totalScore );
		Assert.Equal( 1, (int)shop.FindBasketItemByID( Shop.ItemID.HitHelmet ).count );

		Assert.Equal( Shop.ItemID.CostumeNormal, game.GetPlayer().GetCostume().itemID );
		int boy = shop.FindStockItemIndexByID( Shop.ItemID.CostumeBoy );
		// A FreeGift purchase costs nothing, and BuyAndEquipItem equips the costume at once.
		Assert.True( MonoSingleton<MenuController>.Instance.BuyAndEquipItem( Shop.BuyType.FreeGift, shop.GetStockItem( boy ), boy, 1 ) );
		Assert.Equal( Shop.ItemID.CostumeBoy, game.GetPlayer().GetCostume().itemID );

		// Killing the player ends the dive: the single-use helmet leaves the basket, while the
		// costume stays active.
		game.GetPlayer().Kill( null );
		Assert.Null( shop.FindBasketItemByID( Shop.ItemID.HitHelmet ) );
		Assert.True( shop.FindBasketItemByID( Shop.ItemID.CostumeBoy ).active );

		Press( KeyCode.Escape );	// closes the dialog
		Press( KeyCode.Escape );	// zooms out
		Press( KeyCode.Escape );	// leaves the shop, which saves
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );
		// NewProcess drops every object and singleton as a new run would, and Scene rebuilds them
		// with no menus. What follows can only come from the prefs saved when the shop was left.
		NewProcess();
		game = Scene();
		Assert.Equal( 5, (int)game.Stats.totalScore );
		Assert.Equal( 2, Shop.Instance.GetBasketItemCount() );
		Assert.Equal( Shop.ItemID.CostumeBoy, game.GetPlayer().GetCostume().itemID );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void ATouchDragTurnsTheCarouselToTheNextItem() {
		GameController game = Scene( (MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "4ButtonBuy" )) );
		game.Settings.Dummy = true;		// unlocked
		game.Stats.totalScore = 10000;
		MenuController.SetMode( MenuController.MenuMode.Shop );
		Frames( 30 );
		// A quarter of the height is 240 on a 960 screen, inside the swipe row. The drag then
		// moves 0.7 of the width over 30 frames, about 15 pixels a frame on a 640-wide screen.
		float y = Screen.height / 4;
		Touch( Screen.width * 0.2f, y, TouchPhase.Began );
		for( int i = 1; i <= 30; i++ ) {
			Touch( Screen.width * ( 0.2f + i * 0.7f / 30 ), y, TouchPhase.Moved );
		}
		Frames( 10 );	// held still: no fling
		Touch( Screen.width * 0.9f, y, TouchPhase.Ended );
		Input.SetTouches();
		Frames( 60 );

		Tap( 0, 2 );	// zooms in on the item now in front, the second: not the hit helmet
		Frames( 30 );
		Tap( 1, 2 );
		Assert.True( Shop.Instance.IsItemInBasket( Shop.ItemID.HitHelmetTitanium3 ) );
		Assert.False( Shop.Instance.IsItemInBasket( Shop.ItemID.HitHelmet ) );
		// Buying the item in front took the whole 10000 given, so the purchase went through on the
		// second item.
		Assert.Equal( 0, (int)game.Stats.totalScore );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void PremiumUnlockFailsUnpaidAndLeavesTheShopLocked() {
		GameController game = Scene( (MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "4ButtonBuy" )),
			(MenuController.MenuMode.PremiumPurchaseDialog, Root( "Premium", "ButtonBuy" )) );
		game.Stats.totalScore = 100;
		OpenShopOnHelmet();
		Tap( 1, 2 );		// Buy in a locked shop offers the unlock
		Assert.Equal( MenuController.MenuMode.PremiumPurchaseDialog, MenuController.GetDialogMode() );

		// Row 0 of the one-row premium root is "ButtonBuy". With no store the purchase fails: the
		// shop stays locked, ads stay on, the helmet is not bought and the pearls are untouched.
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
		GameController game = Scene();
		Shop shop = Shop.Instance;
		MenuController menus = MonoSingleton<MenuController>.Instance;
		int fish = shop.FindStockItemIndexByID( Shop.ItemID.CostumeFish );
		int shrinker = shop.FindStockItemIndexByID( Shop.ItemID.Shrinker );
		// A stock index of -1 is Aborted, and the free costume, already owned once, is
		// BoughtTooMany.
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
		// Bought 23 hours ago, the 24-hour hire has an hour left, so it survives the save, the
		// load and a frame. Moving it back 2 more hours puts it 25 hours old, and the next frame
		// removes it.
		DateTime bought = DateTime.UtcNow.AddHours( -23 );
		shop.FindBasketItemByID( Shop.ItemID.Shrinker ).purchaseDateTime = bought;
		game.SavePrefs();
		game.LoadPrefs();
		Frames( 1 );
		Shop.BasketItem hire = shop.FindBasketItemByID( Shop.ItemID.Shrinker );
		Assert.Equal( 24, (int)hire.lifetimeHours );
		Assert.Equal( bought, hire.purchaseDateTime );
		// The load must give back a UTC time, or the hour arithmetic against UtcNow would be off.
		Assert.Equal( DateTimeKind.Utc, hire.purchaseDateTime.Kind );
		hire.purchaseDateTime = bought.AddHours( -2 );
		Frames( 1 );
		Assert.Null( shop.FindBasketItemByID( Shop.ItemID.Shrinker ) );

		// An entry of the older five-field form loads; a broken one is skipped.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem0", "3,1,1,1,0" );
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem1", "4,1,x,1,1" );
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem2", "4,1,1,1" );
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "shopItem3", "" );
		// Only the first entry loads: the second has a field that is not a number, the third has
		// four fields and the fourth is empty.
		game.LoadPrefs();
		Assert.Equal( 1, shop.GetBasketItemCount() );
		Assert.True( shop.FindBasketItemByID( Shop.ItemID.CostumeGirl ).active );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void GachaSpinFollowsTheDayOfTheLastOffer() {
		// Reachability is set before the start so the ad network can come up in the frames that
		// follow.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameController game = StartGame();
		game.Stats.forceIntoShopMode = -1;			// past the first shop visit
		Assert.False( game.GachaSpinAvailable() );	// ads on, and no ad network until the next frames
		Frames( 5 );
		// A spin is offered only when the last offer falls before today's UTC date. MinValue and
		// yesterday pass, while today's midnight and tomorrow do not.
		game.Stats.lastGachaOfferDateTime = DateTime.MinValue;
		Assert.True( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.UtcNow.AddDays( -1 );
		Assert.True( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.UtcNow.Date;
		Assert.False( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.UtcNow.AddDays( 1 );
		Assert.False( game.GachaSpinAvailable() );
		game.Stats.lastGachaOfferDateTime = DateTime.MinValue;
		// A forceIntoShopMode of 0 blocks the spin, and so does a lost connection.
		game.Stats.forceIntoShopMode = 0;
		Assert.False( game.GachaSpinAvailable() );
		game.Stats.forceIntoShopMode = -1;
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.False( game.GachaSpinAvailable() );
	}

	// Each return to the front end maps its buttons again: one tap on the gacha button still opens
	// the shop once.
	[Fact]
	public void GachaButtonOpensTheShopOnceAfterTheFrontEndReturns() {
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameController game = Scene( (MenuController.MenuMode.FrontEnd, Root( "FrontEnd", "ButtonGacha" )), (MenuController.MenuMode.Shop, Root( "Shop" )) );
		game.Stats.forceIntoShopMode = -1;
		game.Stats.lastGachaOfferDateTime = DateTime.MinValue;
		Frames( 5 );
		// Going to Settings and back makes the front end map its buttons a second time; the tap
		// must still open the shop just once.
		MenuController.SetMode( MenuController.MenuMode.Settings );
		MenuController.SetMode( MenuController.MenuMode.FrontEnd );
		// The front-end root has one button filling the whole height, so the middle of the screen
		// is ButtonGacha.
		Tap();
		Frames( 30 );
		Assert.Equal( MenuController.MenuMode.Shop, MenuController.GetMode() );
		Assert.Equal( 1, game.Stats.sessionAdsOpportunityCount );	// the gacha spin was offered

		// The spin wins a 24-hour hire (quantity 0): the script runs on from the award to its end.
		Tutorial tutorial = ((MenuMode_Shop)( (LogicControllerBase)typeof(MenuController).GetField( "logicController", BindingFlags.NonPublic | BindingFlags.Instance )
			.GetValue( MenuController.Instance ) ).RawLogicMode( (int)MenuController.MenuMode.Shop )).tutorial;
		// The stages are stepped up to the award, so it runs with the item and quantity set just
		// below.
		while( tutorial.currentStage.action != Tutorial.TutorialAction.GachaAwardItem ) { tutorial.NextStage(); }
		tutorial.carouselItemID = Shop.ItemID.Shrinker;
		tutorial.gachaQuantity = 0;
		// Closing the dialog lets the script run on to the award.
		MenuController.SetDialogMode( MenuController.MenuMode.None );
		Frames( 60 );
		Assert.Equal( 24, (int)Shop.Instance.FindBasketItemByID( Shop.ItemID.Shrinker ).lifetimeHours );
		MenuController.SetDialogMode( MenuController.MenuMode.None );	// the come-back-tomorrow message
		Frames( 2 );
		Assert.False( tutorial.active );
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
		// The quantity is the free-hire count for a hireable item, otherwise 1 for one bought many
		// times, otherwise -1.
		Assert.Equal( item.CanHire() ? (int)game.Tweaks.rewardsSettings.freeHireItemCount : item.CanBuyMultiple() ? 1 : -1, quantity );

		// Owning every item that is had once, a premium helmet among them, leaves the repeatable accessories.
		for( int i = 0; i < shop.GetStockItemCount(); i++ ) {
			if( !shop.GetStockItem( i ).CanBuyMultiple() ) {
				// Each once-only item is taken as a free gift, so only repeatable stock is left to
				// pick.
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
		GameController game = Scene( (MenuController.MenuMode.Shop, Root( "Shop", "2ButtonSwipe", "3ButtonHire" )),
			(MenuController.MenuMode.GeneralDialog, Root( "Dialog", "Button21" )) );
		game.Stats.forceIntoShopMode = -1;
		OpenShopOnHelmet();
		// Row 1 of the shop root is "3ButtonHire", which offers an advert instead of charging
		// pearls.
		Tap( 1, 2 );		// Hire: an advert is offered
		Assert.Equal( MenuController.MenuMode.GeneralDialog, MenuController.GetDialogMode() );
		// The dialog's one row is "Button21", the Yes button.
		Tap( 0, 1 );		// Yes
		Frames( 2 );
		// No advert plays here: the dialog closes, no hire is given, the game is not paused and no
		// completed advert is counted. The log still shows the attempt.
		Assert.Equal( MenuController.MenuMode.None, MenuController.GetDialogMode() );
		Assert.False( Shop.Instance.IsItemInBasket( Shop.ItemID.HitHelmet ) );
		Assert.False( game.PauseState );
		Assert.Equal( 0, game.Stats.sessionAdsCompletedCount );
		Assert.Contains( "Show Ad for Zone", Log.ToString() );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
