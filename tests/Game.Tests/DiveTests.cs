using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Job 3 (a dive) and job 5 (pickups and enemies).
public class DiveTests : GameTest
{
	// A message the engine's physics would send to a script (it detects no contacts here).
	internal static void Message<T>( T target, string message, object arg ) {
		typeof(T).GetMethod( message, BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( target, new[] { arg } );
	}

	internal static ControllerColliderHit Hit( GameObject obj ) {
		ControllerColliderHit hit = new ControllerColliderHit();
		typeof(ControllerColliderHit).GetProperty( "gameObject" ).SetValue( hit, obj );
		return hit;
	}

	internal static GameObject Child( string name, Transform parent, params Type[] types ) {
		GameObject obj = new GameObject( name, types );
		obj.transform.parent = parent;
		return obj;
	}

	// The scene's player, set as GameController.playerObject; GameController starts last.
	internal static Player ScenePlayer() {
		GameObject obj = new GameObject( "Player", typeof(Player), typeof(CharacterController) );
		obj.tag = "Player";
		Child( "Bubble", obj.transform, typeof(MeshRenderer), typeof(HUD_MeshParticles) );
		Child( "Head", obj.transform );
		return obj.GetComponent<Player>();
	}

	internal static GameController SceneGame( Player player ) {
		GameController game = new GameObject( "GameController", typeof(GameController) ).GetComponent<GameController>();
		game.playerObject = player.gameObject;
		Frames( 30 );
		game.Stats.shownControlsHintDialog = true;	// A returning player: no controls hint
		return game;
	}

	// The camera controller with its main and anchor cameras.
	internal static CameraController SceneCameras() {
		CameraController cameras = new GameObject( "CameraController", typeof(CameraController) ).GetComponent<CameraController>();
		cameras.mainCamera = Child( "Main", cameras.transform, typeof(Camera) ).GetComponent<Camera>();
		cameras.mainCamera.gameObject.tag = "MainCamera";
		cameras.titleCamera = Child( "Title", cameras.transform, typeof(Camera) ).GetComponent<Camera>();
		cameras.settingsCamera = Child( "Settings", cameras.transform, typeof(Camera) ).GetComponent<Camera>();
		return cameras;
	}

	// The front end's menu, with its Play button, in the menu controller's list.
	static void SceneMenus() {
		SceneCameras();
		GameObject frontEnd = new GameObject( "FrontEnd", typeof(UIRoot) );
		Child( "ButtonPlay", frontEnd.transform, typeof(UIButton) );
		MenuController menus = new GameObject( "MenuController", typeof(MenuController) ).GetComponent<MenuController>();
		menus.menus.AddRange( new GameObject[] { null, null, frontEnd } );
	}

	internal static void Touch( float x, TouchPhase phase ) {
		Input.SetTouches( new Touch( new Vector2( x, Screen.height / 2 ), phase ) );
		Frames( 1 );
	}

	internal static void Tap() {
		Touch( Screen.width / 2, TouchPhase.Began );
		Touch( Screen.width / 2, TouchPhase.Ended );
	}

	[Theory]
	[InlineData( false )]
	[InlineData( true )]
	public void DiveGoesFromPlayToSurfaceAndSavesTheResult( bool joypad ) {
		SceneMenus();
		Player player = ScenePlayer();
		GameController game = SceneGame( player );
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );

		if( joypad ) {
			Input.SetJoystickNames( "GamePad [basic,wired]" );	// Detected within a second: Controller mode
			Frames( 31 );
			Input.SetKey( KeyCode.JoystickButton14, true );
			Frames( 1 );
			Input.SetKey( KeyCode.JoystickButton14, false );
			Frames( 2 );
		}
		else {
			Tap();
		}
		Assert.Equal( GameController.GameMode.MainLoop, GameController.GetMode() );
		Assert.Equal( MenuController.MenuMode.MainGame, MenuController.GetMode() );
		Assert.Equal( Player.PlayerMode.Dive, player.GetMode() );

		player.SetMode( Player.PlayerMode.Normal );	// The dive animation has ended
		Frames( 30 );
		Assert.True( (float)game.Stats.depth > 4.0f );

		GameObject pearl = new GameObject( "Pearl", typeof(PickupPearl), typeof(Collider) );
		pearl.tag = "Pickup";
		pearl.GetComponent<PickupPearl>().score = 1;	// As its spawner sets it
		Message( player, "OnTriggerEnter", pearl.GetComponent<Collider>() );
		Assert.Equal( 1, (int)game.Stats.score );

		GameObject enemy = new GameObject( "Enemy" );
		enemy.tag = "Enemy";
		Message( player, "OnControllerColliderHit", Hit( enemy ) );
		Frames( 10 );
		Assert.Equal( GameController.GameMode.Death, GameController.GetMode() );
		Touch( 0.0f, TouchPhase.Ended );	// A release alone does not skip
		Assert.Equal( GameController.GameMode.Death, GameController.GetMode() );

		Tap();
		Assert.Equal( GameController.GameMode.Surface, GameController.GetMode() );
		Assert.Equal( 1, (int)game.Stats.hiScore );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );

		NewProcess();
		game = StartGame();
		Assert.Equal( 1, (int)game.Stats.hiScore );
		Assert.Equal( 1, (int)game.Stats.totalScore );
		Assert.Equal( 1, game.Stats.diveCount );
	}

	// A diver in the water, wearing an item bought and equipped as the shop does.
	static Player DiverWearing( Shop.BuyType buyType, Shop.ItemID item ) {
		GameObject prefab = new GameObject( item.ToString(), typeof(ShopItemInfo) );
		prefab.GetComponent<ShopItemInfo>().itemID = item;
		prefab.SetActive( false );
		new GameObject( "ShopItemPrefabs", typeof(ShopItemPrefabs) ).GetComponent<ShopItemPrefabs>().prefabs.Add( prefab );
		Player player = ScenePlayer();
		SceneGame( player );
		int index = Shop.Instance.FindStockItemIndexByID( item );
		MenuController.Instance.BuyAndEquipItem( buyType, Shop.Instance.GetStockItem( index ), index, 1 );
		GameController.SetMode( GameController.GameMode.Start );
		player.SetMode( Player.PlayerMode.Normal );
		return player;
	}

	[Theory]
	[InlineData( Shop.ItemID.CostumeNormal, typeof(EnemyJellyfish), true, 0 )]
	[InlineData( Shop.ItemID.CostumeBoy, typeof(EnemyJellyfish), false, 0 )]	// Collectable enemies are harmless
	[InlineData( Shop.ItemID.CostumeShark, typeof(EnemyEel), false, 1 )]		// ... or collected
	[InlineData( Shop.ItemID.CostumeShark, typeof(EnemyMine), true, 0 )]
	public void DeadlyEnemyKillsUnlessTheCostumeSparesThePlayer( Shop.ItemID costume, Type enemyType, bool dies, int score ) {
		Player player = DiverWearing( Shop.BuyType.FreeGift, costume );
		Assert.Equal( costume, player.GetCostume().itemID );
		Enemy enemy = new GameObject( "Enemy", enemyType ).GetComponent<Enemy>();
		enemy.gameObject.tag = "Enemy";
		Message( player, "OnControllerColliderHit", Hit( enemy.gameObject ) );
		Assert.Equal( dies, player.IsDead() );
		Assert.Equal( score, (int)GameController.Instance.Stats.score );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}

	[Fact]
	public void HelmetSavesThePlayerFromOneEnemyHit() {
		Player player = DiverWearing( Shop.BuyType.FreeHireSingleUse, Shop.ItemID.HitHelmet );
		Assert.NotNull( player.FindAccessoryByCategory( Shop.ItemCategory.Helmet ) );
		Enemy enemy = new GameObject( "Jellyfish", typeof(EnemyJellyfish) ).GetComponent<Enemy>();
		Collision contact = new Collision();
		typeof(Collision).GetProperty( "gameObject" ).SetValue( contact, player.gameObject );
		Message( enemy, "OnCollisionEnter", contact );
		Assert.Equal( Player.PlayerMode.Normal, player.GetMode() );
		Assert.Null( player.FindAccessoryByCategory( Shop.ItemCategory.Helmet ) );
		Message( enemy, "OnCollisionEnter", contact );	// Immune for a second
		Assert.Equal( Player.PlayerMode.Normal, player.GetMode() );

		Frames( 31 );
		Message( enemy, "OnCollisionEnter", contact );
		Assert.True( player.IsDead() );
		Frames( 1 );
		Assert.Equal( GameController.GameMode.Death, GameController.GetMode() );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}
}
