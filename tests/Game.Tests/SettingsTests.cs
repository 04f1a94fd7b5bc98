/*
 * Checks that menu choices survive a restart, and that the language follows either an explicit
 * change or the device culture. Language state is held in static globals, so both language tests
 * put back what they found in finally blocks. This way later tests start from the same language.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void MusicAndControlChoicesAreSavedForTheNextStart() {
		Menus( (MenuController.MenuMode.FrontEnd, Root( "FrontEnd", "Button1Settings" )),
			(MenuController.MenuMode.Settings, Root( "Settings", "3ButtonMusicOff", "6ButtonTouch" )) );
		GameController game = StartGame( Diver() );
		Tap( 0, 1 );
		Assert.Equal( MenuController.MenuMode.Settings, MenuController.GetMode() );
		Frames( 30 );
		Tap( 0, 2 );
		Tap( 1, 2 );
		Assert.False( game.Settings.CanPlayMusic );
		Assert.Equal( GameSettings.ControlMode.Touch, game.Settings.Controls );
		Press( KeyCode.Escape );		// back to the front end, which saves
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );

		NewProcess();
		game = StartGame();
		// Read in a new process, so these came from storage and not from memory.
		Assert.False( game.Settings.CanPlayMusic );
		Assert.Equal( GameSettings.ControlMode.Touch, game.Settings.Controls );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	[Fact]
	public void ALanguageChangeSwitchesTheCodeTheCultureAndTheShopTexts() {
		StartGame();
		LanguageType before = ProjectGlobals.language;
		try {
			UITextBlock label = new GameObject( "Label", typeof(UITextBlock) ).GetComponent<UITextBlock>();
			label.TextManagerMessage = "General_Buy";
			// Stale values are planted so the asserts show the change rewrote them: the label is
			// refilled from its message key and the item's noun is reloaded.
			label.Text = "stale";
			int count = Shop.Instance.GetStockItemCount();
			Shop.Instance.FindStockItemByID( Shop.ItemID.HitHelmet ).noun = "stale";

			ProjectGlobals.ChangeToLanguage( LanguageType.French );
			Assert.Equal( "fr", TextManager.GetLanguage() );
			Assert.Equal( "fr-FR", ProjectGlobals.cultureInfo.Name );
			// The count is unchanged: the stock's texts are refilled without adding items.
			Assert.Equal( count, Shop.Instance.GetStockItemCount() );
			Assert.Equal( "1 HIT HELMET", Shop.Instance.FindStockItemByID( Shop.ItemID.HitHelmet ).noun );
			Assert.Equal( "BUY", label.Text );
		}
		finally {
			// Puts back the earlier language.
			ProjectGlobals.ChangeToLanguage( before, false );
		}
	}

	// Each locale takes another branch of the mapping; the messages are upper-cased but for the
	// listed share and advert texts.
	[Theory]
	[InlineData( "en-US", LanguageType.American )]
	[InlineData( "en-AU", LanguageType.English )]
	[InlineData( "pt-PT", LanguageType.Brazilian )]
	[InlineData( "ru-RU", LanguageType.Russian )]
	[InlineData( "ja-JP", LanguageType.American )]
	public void TheDeviceLocaleChoosesTheLanguage( string locale, LanguageType language ) {
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			// Set before the texts load and InitLanguage runs, since the chosen language depends
			// on it; en-AU gives English and ja-JP gives American.
			CultureInfo.CurrentCulture = new CultureInfo( locale );
			TextManager.LoadFromResource();
			ProjectGlobals.InitLanguage();
			Assert.Equal( language, ProjectGlobals.language );
			// The language code and culture come from the chosen language's languageInfo entry, as
			// fr and fr-FR did for French above.
			Assert.Equal( ProjectGlobals.languageInfo[language].languageCode, TextManager.GetLanguage() );
			Assert.Equal( ProjectGlobals.languageInfo[language].cultureCode, ProjectGlobals.cultureInfo.Name );
			Assert.Equal( "YES", TextManager.Msg( "General_Yes" ) );
			Assert.Equal( "I just scored {0} points!", TextManager.Msg( "Facebook_HighScoreMessage1" ) );
			Assert.Equal( "Come diving with me!", TextManager.Msg( "InviteMessage_InviteTextFacebook" ) );
		}
		finally {
			CultureInfo.CurrentCulture = culture;
			// Run again after the culture is restored so the globals match it.
			ProjectGlobals.InitLanguage();
		}
	}
}
