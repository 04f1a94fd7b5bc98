using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The level and the camera, and a pearl spawned by a kit piece.
public class LevelTests : GameTest
{
	// A kit piece 20 high: its renderers mark its top and bottom, its end locator the bottom.
	static GameObject KitPiecePrefab( string name, int id ) {
		GameObject piece = new GameObject( name, typeof(KitPiece) );
		piece.GetComponent<KitPiece>().id = id;
		Child( "Top", piece.transform, typeof(MeshRenderer) );
		GameObject end = Child( "End", piece.transform, typeof(MeshRenderer) );
		end.transform.localPosition = new Vector3( 0.0f, -20.0f, 0.0f );
		piece.GetComponent<KitPiece>().endLocator = end;
		piece.SetActive( false );
		return piece;
	}

	// A background tile w wide and h high: its renderers mark two corners, centred on it.
	static GameObject TilePrefab( float w, float h ) {
		GameObject tile = new GameObject( "Tile", typeof(Background) );
		Child( "BottomLeft", tile.transform, typeof(MeshRenderer) ).transform.localPosition = new Vector3( -w / 2, -h / 2, 0.0f );
		Child( "TopRight", tile.transform, typeof(MeshRenderer) ).transform.localPosition = new Vector3( w / 2, h / 2, 0.0f );
		tile.SetActive( false );
		return tile;
	}

	// Whether each joined edge of bg meets an active tile's facing edge along the same line.
	static bool JoinedBeside( Background bg ) {
		for( int e = 0; e < bg.edges.Length; e++ ) {
			Background next = bg.edges[e];
			if( next == null ) { continue; }
			Vector3 min, max, nextMin, nextMax;
			bg.GetEdgeBounds( (Background.EdgeID)e, out min, out max );
			next.GetEdgeBounds( Background.GetPairedEdge( (Background.EdgeID)e ), out nextMin, out nextMax );
			if( !next.gameObject.activeSelf || ( nextMin - min ).sqrMagnitude > 0.01f || ( nextMax - max ).sqrMagnitude > 0.01f ) { return false; }
		}
		return true;
	}

	[Fact]
	public void KitPiecesStreamBelowTheSinkingPlayerAndGoBackBehindIt() {
		GameObject pearl = new GameObject( "Pearl", typeof(PickupPearl), typeof(Collider) );
		pearl.tag = "Pickup";
		pearl.SetActive( false );
		new GameObject( "PickupPrefabs", typeof(PickupPrefabs) ).GetComponent<PickupPrefabs>().prefabs.Add( pearl );
		GameObject main = KitPiecePrefab( "Main", 2 );
		Child( "PearlSpawner", main.transform, typeof(PickupSpawner) ).GetComponent<PickupSpawner>().pickupType = Pickup.PickupType.Pearl;
		KitPiecePrefabs kit = new GameObject( "KitPiecePrefabs", typeof(KitPiecePrefabs) ).GetComponent<KitPiecePrefabs>();
		kit.startPrefabs.Add( KitPiecePrefab( "Start", 1 ) );
		kit.mainPrefabs.Add( main );
		Cameras();
		Player player = Diver();
		GameController game = StartGame( player );
		game.Stats.shownControlsHintDialog = true;	// A returning player: no controls hint

		GameController.SetMode( GameController.GameMode.Start );	// As Play does
		KitPiece[] level = (KitPiece[])UnityEngine.Object.FindObjectsOfType( typeof(KitPiece) );
		Assert.Equal( new Vector3( 7.0f, 0.0f, 1.0f ), Assert.Single( level ).transform.position );	// Its end is out of view

		player.SetMode( Player.PlayerMode.Normal );	// Sinks at up to 8 a second
		Frames( 400 );
		float y = player.transform.position.y;
		Assert.True( y < -90.0f );
		level = (KitPiece[])UnityEngine.Object.FindObjectsOfType( typeof(KitPiece) );
		Assert.DoesNotContain( level, kp => kp.id == 1 );	// Left behind, back in its pool
		Assert.All( level, kp => Assert.True( kp.IsVisible( y, game.levelViewVisible.y ) ) );
		Assert.True( level.Min( kp => kp.endLocator.transform.position.y ) <= y - 15.0f );	// Down to the view's bottom

		Frames( 7500 );	// Past 2000 deep, the level and the diver are moved up 1900 or so together
		y = player.transform.position.y;
		Assert.InRange( y, -400.0f, -100.0f );
		level = (KitPiece[])UnityEngine.Object.FindObjectsOfType( typeof(KitPiece) );
		Assert.All( level, kp => Assert.True( kp.IsVisible( y, game.levelViewVisible.y ) ) );
		Assert.True( level.Min( kp => kp.endLocator.transform.position.y ) <= y - 15.0f );

		PickupPearl[] pearls = (PickupPearl[])UnityEngine.Object.FindObjectsOfType( typeof(PickupPearl) );
		Assert.Equal( level.Length, pearls.Length );
		Message( player, "OnTriggerEnter", pearls[0].GetComponent<Collider>() );
		Assert.Equal( 1, (int)game.Stats.score );
		Assert.False( pearls[0].gameObject.activeSelf );

		GameObject floor = new GameObject( "Floor" );
		floor.tag = "OceanFloor";
		Message( player, "OnControllerColliderHit", Hit( floor ) );
		Assert.Equal( GameController.GameMode.Surface, GameController.GetMode() );	// The level goes back to its pools
		Assert.Empty( UnityEngine.Object.FindObjectsOfType( typeof(KitPiece) ) );
		Assert.Empty( UnityEngine.Object.FindObjectsOfType( typeof(PickupPearl) ) );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}

	[Fact]
	public void CameraSnapsToTheTitleThenBlendsToTheNextCamera() {
		CameraController cameras = Cameras();
		cameras.titleCamera.transform.position = new Vector3( 0.0f, 0.0f, -10.0f );
		cameras.settingsCamera.transform.position = new Vector3( 10.0f, 0.0f, -10.0f );
		cameras.mainCamera.fieldOfView = 40.0f;
		StartGame();
		Transform main = cameras.mainCamera.transform;

		CameraController.SetMode( CameraController.CameraMode.FrontEnd );	// From None: a snap
		Frames( 1 );
		Assert.Equal( new Vector3( 0.0f, 0.0f, -10.0f ), main.position );
		Assert.Equal( 60.0f, cameras.mainCamera.fieldOfView );

		CameraController.SetMode( CameraController.CameraMode.Settings );	// A blend over maxBlendTime
		Frames( 15 );
		Assert.Equal( 5.0f, main.position.x, 2 );
		Frames( 20 );
		Assert.Equal( new Vector3( 10.0f, 0.0f, -10.0f ), main.position );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}

	[Fact]
	public void BackgroundTilesAreJoinedOnlyToActiveTilesBesideThem() {
		Make<BackgroundPrefabs>( "BackgroundPrefabs", b => b.levelPrefabs1 = new List<GameObject> { TilePrefab( 16.0f, 20.0f ) } );	// Pooled 8: fewer than the view holds
		Cameras();
		Player player = Diver();
		GameController game = StartGame( player );
		game.Stats.shownControlsHintDialog = true;

		GameController.SetMode( GameController.GameMode.Start );
		player.SetMode( Player.PlayerMode.Normal );
		Input.acceleration = new Vector3( 0.3f, 0.0f, 0.0f );	// Steering left while sinking
		for( int frame = 0; frame < 1500; frame++ ) {
			Frames( 1 );	// Tiles culled off the top or right are the ones the new tiles are made from
			Background[] tiles = (Background[])UnityEngine.Object.FindObjectsOfType( typeof(Background) );
			Assert.True( tiles.All( JoinedBeside ), "Frame " + frame );
		}
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}
}
