/*
 * Checks both ways the game starts. Started directly, StartGame alone reaches the front end.
 * Through GameFlowController, two splash scenes load in turn before the level. The launch count is
 * read across a restart to show it is stored.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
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
		// One on the first launch; after a quit and a new process it reads 2.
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
		// Each loaded scene's root is created here by hand, named as the scene.
		GameObject splash1 = new GameObject( "SplashScreenZALVATIA" );		// The scene's root
		EventManager.BroadcastEvent( "OnSplashScreenFinished", null, null );
		Frames( 5 );
		Assert.Contains( "'SplashScreen'", Log.ToString() );
		GameObject splash2 = new GameObject( "SplashScreen" );
		// Loading the next splash removed the first one's root; Unity's == reports a destroyed
		// object as null.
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
		// The second splash's root is gone once the level's GameController is running.
		Assert.True( splash2 == null );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
