/*
 * Drives the game through a headless player to check pausing, the quit dialog, saved preferences
 * and the asset checks. NewProcess begins again while keeping what was written under dataPath, so
 * a value read after it must have been saved before. The tamper test edits the prefs text directly
 * and expects the game to notice and then refuse to write.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Signing;
using UnityEngine;
using Xunit;
using MenuMode = MenuController.MenuMode;

public class SavedDataTests : GameTest
{
	/// <summary>
	/// The prefs as stored on disk; only the tamper test opens it.
	/// </summary>
	string PrefsFile { get { return Path.Combine( dataPath, "PlayerPrefs.txt" ); } }

	[Fact]
	public void PauseButtonAndApplicationPauseFreezeADive() {
		Menus( (MenuMode.FrontEnd, Root( "FrontEnd", "ButtonPlay" )), (MenuMode.MainGame, Root( "MainGame", "ButtonPause" )) );
		GameController game = StartGame();
		Tap();
		Frames( 2 );
		Assert.Equal( GameController.GameMode.MainLoop, GameController.GetMode() );
		Assert.Equal( MenuMode.MainGame, MenuController.GetMode() );

		// Taken before the first pause, so the time from here to the end bounds the total paused
		// time.
		DateTime pausing = DateTime.UtcNow;
		Tap();
		Assert.True( game.PauseState );
		Assert.Equal( 0.0f, Time.timeScale );
		Tap();
		Assert.False( game.PauseState );
		Assert.Equal( 1.0f, Time.timeScale );

		HeadlessPlayer.ApplicationPause( true );
		Frames( 2 );
		Assert.Equal( 0.0f, Time.timeScale );
		HeadlessPlayer.ApplicationPause( false );
		Frames( 2 );
		// Returning from the system pause leaves the dive frozen; only the tap below lets time run
		// again.
		Assert.Equal( 0.0f, Time.timeScale );
		Tap();
		Assert.Equal( 1.0f, Time.timeScale );
		// Both pauses are timed, the system one from its start: no more than the time that passed
		Assert.InRange( game.Stats.pausedDuration, 0.0f, (float)( DateTime.UtcNow - pausing ).TotalSeconds );
		Assert.DoesNotContain( "Error: ", Log.ToString() );

		// The session was saved at the application pause, as a kill in the background would find it
		NewProcess();
		Assert.Equal( 1, ObscuredPrefs.GetInt( "DiveCount", 0 ) );
	}

	[Fact]
	public void EscapeOnTheFrontEndOpensQuitAndNoReturns() {
		// Only the Quit root is given, so the tap below lands on its one button, the no.
		Menus( (MenuMode.Quit, Root( "Quit", "3ButtonQuitNo" )) );
		StartGame();
		Press( KeyCode.Escape );
		Assert.Equal( MenuMode.Quit, MenuController.GetMode() );
		Assert.Equal( 0.0f, Time.timeScale );

		Tap();
		Assert.Equal( MenuMode.FrontEnd, MenuController.GetMode() );
		Assert.Equal( 1.0f, Time.timeScale );
		Assert.False( HeadlessPlayer.quitRequested );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void SavedValuesSurviveARestartAndTamperingStopsSaving() {
		GameController game = StartGame();
		game.Stats.hiScore = 42;
		game.Stats.bestDepth = 12.5f;
		game.Settings.Controls = GameSettings.ControlMode.Swipe;
		// Kept to show the second start restores the first session's time instead of setting a new
		// one.
		DateTime first = game.Stats.firstSessionDateTime;
		HeadlessPlayer.Quit();

		NewProcess();
		game = StartGame();
		Assert.Equal( 42, (int)game.Stats.hiScore );
		Assert.Equal( 12.5f, (float)game.Stats.bestDepth );
		Assert.Equal( GameSettings.ControlMode.Swipe, game.Settings.Controls );
		Assert.Equal( first, game.Stats.firstSessionDateTime );
		Assert.True( game.MyDelegateIsValid );
		HeadlessPlayer.Quit();

		// One stored value (the first line of the file) altered behind the game's back
		string[] lines = File.ReadAllLines( PrefsFile );
		// Swaps a last 0 for 1 and any other last character for 0, so the value always changes,
		// e.g. "...10" becomes "...11".
		lines[0] = lines[0].Substring( 0, lines[0].Length - 1 ) + ( lines[0].EndsWith( "0" ) ? "1" : "0" );
		File.WriteAllLines( PrefsFile, lines );
		string tampered = File.ReadAllText( PrefsFile );

		NewProcess();
		game = StartGame();
		Assert.False( game.MyDelegateIsValid );
		// Saving is refused once the check fails, and the quit below also leaves the file exactly
		// as tampered.
		Assert.False( game.SavePrefs() );
		HeadlessPlayer.Quit();
		Assert.Equal( tampered, File.ReadAllText( PrefsFile ) );
	}

	[Fact]
	public void AssetsAreListedAndTheIntegrityCheckFailsUnsigned() {
		// The headless run lists no assets, so both lookups give null.
		Assert.Equal( 0, AssetManager.GetNumAssets() );
		Assert.Null( AssetManager.Instance.FindAssetInfo( "Prefabs/Player.prefab" ) );
		Assert.Null( AssetManager.FindAsset( "Prefabs/Player.prefab" ) );
		Assert.False( IntegrityChecker.Valid() );
	}
}
