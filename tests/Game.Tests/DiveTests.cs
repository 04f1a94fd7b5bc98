/*
 * Drives dive scenarios through the GameTest harness: it builds scenes with helpers, steps frames,
 * sends Unity messages by name and checks the static modes of GameController, MenuController and
 * Player. DiverWearing gives a diver in the water equipped through the shop, and Spawn draws an
 * eel from the enemy pool. The tests cover scoring, death, surfacing, saved stats across a
 * restart, costume effects on enemy contact, separate fleeing per pooled enemy and a single-use
 * helmet. Each test ends by checking that the log holds no "Error: " line.
 */
using System;
using UnityEngine;
using Xunit;

// A dive, and the pickups and enemies met on it.
public class DiveTests : GameTest
{
	/// <summary>
	/// Runs once with touch and once with a joypad name set, and both paths must reach the same
	/// MainLoop, MainGame and Dive modes.
	/// </summary>
	[Theory]
	[InlineData( false )]
	[InlineData( true )]
	public void DiveGoesFromPlayToSurfaceAndSavesTheResult( bool joypad ) {
		Menus( (MenuController.MenuMode.FrontEnd, Root( "FrontEnd", "ButtonPlay" )) );
		Player player = Diver();
		GameController game = StartGame( player );
		game.Stats.shownControlsHintDialog = true;	// A returning player: no controls hint
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );

		if( joypad ) {
			Input.SetJoystickNames( "GamePad [basic,wired]" );	// Detected within a second: Controller mode
			// Waits 31 frames so detection has run before the button press.
			Frames( 31 );
			Press( KeyCode.JoystickButton14 );
			Frames( 1 );
		}
		else {
			Tap();
		}
		Assert.Equal( GameController.GameMode.MainLoop, GameController.GetMode() );
		Assert.Equal( MenuController.MenuMode.MainGame, MenuController.GetMode() );
		Assert.Equal( Player.PlayerMode.Dive, player.GetMode() );

		// Forcing Normal skips the animation, and 30 frames of swimming must then carry depth past
		// 4.
		player.SetMode( Player.PlayerMode.Normal );	// The dive animation has ended
		Frames( 30 );
		Assert.True( (float)game.Stats.depth > 4.0f );

		// The pearl needs the "Pickup" tag and a Collider, since OnTriggerEnter receives the
		// collider; a score of 1 makes every later total exactly 1.
		GameObject pearl = new GameObject( "Pearl", typeof(PickupPearl), typeof(Collider) );
		pearl.tag = "Pickup";
		pearl.GetComponent<PickupPearl>().score = 1;	// As its spawner sets it
		Message( player, "OnTriggerEnter", pearl.GetComponent<Collider>() );
		Assert.Equal( 1, (int)game.Stats.score );

		GameObject enemy = new GameObject( "Enemy" );
		enemy.tag = "Enemy";
		// Hit wraps the enemy for OnControllerColliderHit, and the 10 frames let the death reach
		// GameController's mode.
		Message( player, "OnControllerColliderHit", Hit( enemy ) );
		Frames( 10 );
		Assert.Equal( GameController.GameMode.Death, GameController.GetMode() );
		Touch( 0.0f, Screen.height / 2, TouchPhase.Ended );	// A release alone does not skip
		Assert.Equal( GameController.GameMode.Death, GameController.GetMode() );

		// A full tap leaves Death for Surface, and hiScore takes the one pearl's score.
		Tap();
		Assert.Equal( GameController.GameMode.Surface, GameController.GetMode() );
		Assert.Equal( 1, (int)game.Stats.hiScore );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );

		// After NewProcess, a fresh StartGame with no player must read back hiScore, totalScore
		// and diveCount of 1, so the dive's result was stored and not just kept in memory.
		NewProcess();
		game = StartGame();
		Assert.Equal( 1, (int)game.Stats.hiScore );
		Assert.Equal( 1, (int)game.Stats.totalScore );
		Assert.Equal( 1, game.Stats.diveCount );
	}

	// A diver in the water, wearing an item bought and equipped as the shop does.
	static Player DiverWearing( Shop.BuyType buyType, Shop.ItemID item ) {
		ShopItems();
		Player player = Diver();
		StartGame( player ).Stats.shownControlsHintDialog = true;	// A returning player: no controls hint
		int index = Shop.Instance.FindStockItemIndexByID( item );
		MenuController.Instance.BuyAndEquipItem( buyType, Shop.Instance.GetStockItem( index ), index, 1 );
		// Puts the game back to Start and the player in Normal, whatever modes the purchase left
		// them in.
		GameController.SetMode( GameController.GameMode.Start );
		player.SetMode( Player.PlayerMode.Normal );
		return player;
	}

	/// <summary>
	/// Each row gives the costume, the enemy type, whether contact kills, and the score after it;
	/// the Shark collects an eel for 1 but still dies to a mine.
	/// </summary>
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
	public void EnemiesFromOnePoolEachFleeForThemselves() {
		GameObject eel = new GameObject( "Eel", typeof(EnemyEel) );
		eel.SetActive( false );
		// The inactive eel is the pool's only prefab, so each Eel request must return a separate
		// instance, which NotSame checks.
		Make<EnemyPrefabs>( "EnemyPrefabs", e => e.prefabs.Add( eel ) );
		Player player = DiverWearing( Shop.BuyType.FreeGift, Shop.ItemID.CostumeGirl );
		Enemy left = Spawn( player.transform.position - new Vector3( 3.0f, 0.0f, 0.0f ) );
		Enemy right = Spawn( player.transform.position + new Vector3( 3.0f, 0.0f, 0.0f ) );
		Assert.NotSame( left, right );
		// One frame lets each eel pick its flee direction from its own side of the player.
		Frames( 1 );
		// Both face right: the left one turns to flee left, the right one flees on
		Assert.Equal( Enemy.EnemyMode.Turn, left.GetMode() );
		Assert.Equal( Enemy.EnemyMode.Move, right.GetMode() );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}

	// An eel from the level's pool at pos, as KitPiece places it.
	static Enemy Spawn( Vector3 pos ) {
		GameObject obj = EnemyPrefabs.Instance.GetNewEnemyByType( Enemy.EnemyType.Eel );
		// Detached from the pool and placed before SetSpawnPos, so the recorded spawn position is
		// the given world position.
		obj.transform.parent = null;
		obj.transform.position = pos;
		Enemy enemy = obj.GetComponent<Enemy>();
		enemy.SetSpawnPos();
		return enemy;
	}

	[Fact]
	public void HelmetSavesThePlayerFromOneEnemyHit() {
		Player player = DiverWearing( Shop.BuyType.FreeHireSingleUse, Shop.ItemID.HitHelmet );
		Assert.NotNull( player.FindAccessoryByCategory( Shop.ItemCategory.Helmet ) );
		Enemy enemy = new GameObject( "Jellyfish", typeof(EnemyJellyfish) ).GetComponent<Enemy>();
		Collision contact = new Collision();
		// Collision offers no public setter, so reflection makes the player the object the enemy's
		// OnCollisionEnter sees.
		typeof(Collision).GetProperty( "gameObject" ).SetValue( contact, player.gameObject );
		Message( enemy, "OnCollisionEnter", contact );
		Assert.Equal( Player.PlayerMode.Normal, player.GetMode() );
		// The single-use helmet is used up by the first hit.
		Assert.Null( player.FindAccessoryByCategory( Shop.ItemCategory.Helmet ) );
		Message( enemy, "OnCollisionEnter", contact );	// Immune for a second
		Assert.Equal( Player.PlayerMode.Normal, player.GetMode() );

		// 31 frames outlast the immunity, so the third contact kills, and one more frame moves
		// GameController to Death.
		Frames( 31 );
		Message( enemy, "OnCollisionEnter", contact );
		Assert.True( player.IsDead() );
		Frames( 1 );
		Assert.Equal( GameController.GameMode.Death, GameController.GetMode() );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}
}
