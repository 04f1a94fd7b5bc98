using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a clean engine with its own persistent-data folder, and drives the frames as
// the host does. The log is kept in Log.
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Directory.CreateTempSubdirectory("game-test-").FullName;
	protected readonly StringWriter Log = new StringWriter();

	protected GameTest() {
		NewProcess();
		Application.persistentDataPath = dataPath;
		UnityEngine.Debug.writer = Log;
	}

	// As a new run of the program: every object is gone, the singletons may be built again and
	// Core is not yet initialised.
	protected static void NewProcess() {
		HeadlessPlayer.Reset();
		typeof(Core).GetField( "initialised", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, false );
		foreach( Type type in typeof(GameController).Assembly.GetTypes() ) {
			for( Type t = type.BaseType; t != null; t = t.BaseType ) {
				if( t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MonoSingletonAuto<>) && !type.ContainsGenericParameters ) {
					t.GetField( "applicationQuit", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, false );
				}
			}
		}
	}

	protected static void Frames( int count ) {
		for( int i = 0; i < count; i++ ) {
			HeadlessPlayer.Frame();
		}
	}

	// The stand-alone start, run until the front end is up; the scene's player, if given, is its
	// playerObject.
	protected static GameController StartGame( Player player = null ) {
		GameController game = new GameObject( "GameController", typeof(GameController) ).GetComponent<GameController>();
		if( player != null ) {
			game.playerObject = player.gameObject;
		}
		Frames( 30 );
		return game;
	}

	// As a scene holds an object: built asleep, its inspector fields set, then woken.
	protected static T Make<T>( string name, Action<T> set = null, Transform parent = null ) where T : Component {
		GameObject go = new GameObject( name );
		go.SetActive( false );
		go.transform.parent = parent;
		T c = go.AddComponent<T>();
		if( set != null ) { set( c ); }
		go.SetActive( true );
		return c;
	}

	// An object of the given components under parent.
	protected static GameObject Child( string name, Transform parent, params Type[] types ) {
		GameObject obj = new GameObject( name, types );
		obj.transform.parent = parent;
		return obj;
	}

	// The camera rig: CameraController with every camera as a child, the main one tagged.
	protected static CameraController Cameras() {
		CameraController cameras = new GameObject( "CameraController", typeof(CameraController) ).GetComponent<CameraController>();
		cameras.mainCamera = Make<Camera>( "Main", null, cameras.transform );
		cameras.mainCamera.gameObject.tag = "MainCamera";
		cameras.titleCamera = Make<Camera>( "Title", null, cameras.transform );
		cameras.scorecardCamera = Make<Camera>( "Scorecard", null, cameras.transform );
		cameras.settingsCamera = Make<Camera>( "Settings", null, cameras.transform );
		cameras.shopCamera = Make<Camera>( "Shop", null, cameras.transform );
		cameras.leaderboardCamera = Make<Camera>( "Leaderboard", null, cameras.transform );
		cameras.bragCamera = Make<Camera>( "Brag", null, cameras.transform );
		return cameras;
	}

	// A menu root whose buttons lie in rows from the top of the screen.
	protected static GameObject Root( string name, params string[] buttons ) {
		GameObject root = new GameObject( name, typeof(UIRoot) );
		int band = Screen.height / Math.Max( buttons.Length, 1 );
		for( int i = 0; i < buttons.Length; i++ ) {
			UIButton button = new GameObject( buttons[i], typeof(UIButton) ).GetComponent<UIButton>();
			button.transform.parent = root.transform;
			button.VerticalAlignment = UIElement.VerticalAlignmentType.Top;
			button.Height = band;
			button.Margin = new RectOffset( 0, 0, i * band, 0 );
		}
		return root;
	}

	// The camera rig, then MenuController with each root at its mode's index in menus.
	protected static MenuController Menus( params (MenuController.MenuMode mode, GameObject root)[] roots ) {
		Cameras();
		MenuController menu = new GameObject( "MenuController", typeof(MenuController) ).GetComponent<MenuController>();
		menu.menus = new List<GameObject>( new GameObject[16] );
		foreach( var r in roots ) {
			menu.menus[(int)r.mode] = r.root;
		}
		return menu;
	}

	// The scene's diver, tagged, with its bubble and head.
	protected static Player Diver() {
		GameObject obj = new GameObject( "Player", typeof(Player), typeof(CharacterController) );
		obj.tag = "Player";
		Child( "Bubble", obj.transform, typeof(MeshRenderer), typeof(HUD_MeshParticles) );
		Child( "Head", obj.transform );
		return obj.GetComponent<Player>();
	}

	// ShopItemPrefabs with a pooled model of every shop item.
	protected static void ShopItems() {
		ShopItemPrefabs items = new GameObject( "ShopItemPrefabs", typeof(ShopItemPrefabs) ).GetComponent<ShopItemPrefabs>();
		for( Shop.ItemID id = Shop.ItemID.CostumeNormal; id < Shop.ItemID.MAX_ITEM; id++ ) {
			GameObject model = new GameObject( id.ToString(), typeof(ShopItemInfo) );
			model.GetComponent<ShopItemInfo>().itemID = id;
			model.SetActive( false );
			items.prefabs.Add( model );
		}
	}

	// A message the engine's physics would send to a script (it detects no contacts here).
	protected static void Message<T>( T target, string message, object arg ) {
		typeof(T).GetMethod( message, BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( target, new[] { arg } );
	}

	// A controller hit on obj.
	protected static ControllerColliderHit Hit( GameObject obj ) {
		ControllerColliderHit hit = new ControllerColliderHit();
		typeof(ControllerColliderHit).GetProperty( "gameObject" ).SetValue( hit, obj );
		return hit;
	}

	// One touch for one frame, at x, y from the top left as the menus are laid out.
	protected static void Touch( float x, float y, TouchPhase phase ) {
		Input.SetTouches( new Touch( new Vector2( x, Screen.height - y ), phase ) );
		Frames( 1 );
	}

	// A tap on the middle of the screen, pressed one frame and released the next.
	protected static void Tap() {
		Touch( Screen.width / 2, Screen.height / 2, TouchPhase.Began );
		Touch( Screen.width / 2, Screen.height / 2, TouchPhase.Ended );
	}

	// A tap on row `row` of a root with `rows` buttons, then a frame without touches.
	protected static void Tap( int row, int rows ) {
		float y = ( row + 0.5f ) * Screen.height / rows;
		Touch( Screen.width / 2, y, TouchPhase.Began );
		Touch( Screen.width / 2, y, TouchPhase.Ended );
		Input.SetTouches();
		Frames( 1 );
	}

	// A key pressed one frame and released the next.
	protected static void Press( KeyCode key ) {
		Input.SetKey( key, true );
		Frames( 1 );
		Input.SetKey( key, false );
		Frames( 1 );
	}

	public virtual void Dispose() {
		HeadlessPlayer.Reset();
		UnityEngine.Debug.writer = null;
		Directory.Delete( dataPath, true );
	}
}
