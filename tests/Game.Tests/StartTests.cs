using System;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	// The scene's camera rig and MenuController, made before GameController as a scene holds them.
	// Each mode given gets a root with UIRoot and the named UIButtons, at the mode's index in menus.
	internal static MenuController Menus( params (MenuController.MenuMode mode, string[] buttons)[] roots ) {
		CameraController cameras = new GameObject( "CameraController", typeof(CameraController) ).GetComponent<CameraController>();
		cameras.mainCamera = new GameObject( "Main Camera", typeof(Camera) ).GetComponent<Camera>();
		cameras.titleCamera = new GameObject( "Title Camera", typeof(Camera) ).GetComponent<Camera>();
		MenuController menu = new GameObject( "MenuController", typeof(MenuController) ).GetComponent<MenuController>();
		foreach( var r in roots ) {
			GameObject root = new GameObject( r.mode.ToString(), typeof(UIRoot) );
			foreach( string name in r.buttons ) {
				new GameObject( name, typeof(UIButton) ).transform.parent = root.transform;
			}
			while( menu.menus.Count <= (int)r.mode ) {
				menu.menus.Add( null );
			}
			menu.menus[(int)r.mode] = root;
		}
		return menu;
	}

	// A touch on the middle of the screen, pressed one frame and released the next.
	internal static void Tap() {
		Vector2 middle = new Vector2( Screen.width / 2, Screen.height / 2 );
		Input.SetTouches( new Touch( middle, TouchPhase.Began ) );
		Frames( 1 );
		Input.SetTouches( new Touch( middle, TouchPhase.Ended ) );
		Frames( 1 );
	}

	[Fact]
	public void StandAloneStartReachesFrontEnd() {
		Menus();
		GameController game = StartGame();
		Assert.Equal( GameController.GameMode.FrontEnd, GameController.GetMode() );
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );
		Assert.True( SceneManager.ValidInstance() && EventManager.ValidInstance() && AssetManager.ValidInstance() && TextManager.ValidInstance() );
		Assert.Equal( (float)game.Tweaks.tiltSensitivity, game.Controls.tiltMax );
		Assert.False( game.Settings.Dummy );
		Assert.True( game.Settings.AdsEnabled );
		Assert.Equal( 1, (int)game.Stats.appLaunchCount );
		Assert.DoesNotContain( "Error: ", Log.ToString() );

		HeadlessPlayer.Quit();
		NewProcess();
		Menus();
		game = StartGame();
		Assert.Equal( 2, (int)game.Stats.appLaunchCount );
	}

	[Fact]
	public void ShellStartLoadsTheLevel() {
		new GameObject( "GameFlowController", typeof(GameFlowController) );
		Frames( 5 );
		Assert.False( HeadlessPlayer.quitRequested );		// The device check passed
		Assert.Contains( "'SplashScreenZALVATIA'", Log.ToString() );
		Assert.DoesNotContain( "'SplashScreen'", Log.ToString() );
		GameObject splash1 = new GameObject( "SplashScreenZALVATIA" );		// The scene's root
		EventManager.BroadcastEvent( "OnSplashScreenFinished", null, null );
		Frames( 5 );
		Assert.Contains( "'SplashScreen'", Log.ToString() );
		GameObject splash2 = new GameObject( "SplashScreen" );
		Assert.True( splash1 == null );
		EventManager.BroadcastEvent( "OnSplashScreenFinished", null, null );
		Frames( 5 );
		Assert.Contains( "'tst_Sinker'", Log.ToString() );
		// The level scene holds the camera rig, the menus and GameController, which tells the shell
		// it is ready
		Menus();
		StartGame();
		Assert.Equal( GameController.GameMode.FrontEnd, GameController.GetMode() );
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );
		Assert.True( splash2 == null );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
