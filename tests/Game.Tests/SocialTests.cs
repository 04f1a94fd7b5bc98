using System.IO;
using UnityEngine;
using Xunit;

// The social stand-ins are offline: every request fails at once.
public class SocialTests : GameTest
{
	// The cameras, the front end, the leaderboard, the share picker and the brag dialog's root, then
	// the game.
	MenuController Scene() {
		UIRoot bragRoot = Make<UIRoot>( "BragDialog" );
		Make<UITextBlock>( "1TextBlock", null, bragRoot.transform );
		MenuController menu = Menus( (MenuController.MenuMode.BragDialog, bragRoot.gameObject),
			(MenuController.MenuMode.ChooseShareDialog, Root( "ChooseShareDialog", "Button1Facebook" )),
			(MenuController.MenuMode.FrontEnd, Root( "FrontEnd" )),
			(MenuController.MenuMode.Leaderboard, Root( "Leaderboard" )) );
		menu.menuCameraBrag = Make<Camera>( "MenuCameraBrag" );
		StartGame();
		return menu;
	}

	[Theory]
	[InlineData( "login", "Facebook_ConnectionFailed" )]
	[InlineData( "leaderboard", "Facebook_ConnectionFailed" )]
	[InlineData( "scores", "Facebook_ConnectionFailed" )]
	[InlineData( "invite", "Facebook_ConnectionFailed" )]
	[InlineData( "brag", "Facebook_MessageFailed" )]
	[InlineData( "tweet", "Facebook_MessageFailed" )]
	public void OfflineRequestsEndInTheFailureDialog( string request, string failure ) {
		MenuController menu = Scene();
		switch( request ) {
		case "login": menu.FacebookLogin(); break;
		case "leaderboard": MenuController.SetMode( MenuController.MenuMode.Leaderboard ); break;
		case "scores":
			// Logged in, but the score request answers an error with no text
			FB.IsLoggedIn = true;
			FB.ApiText = null;
			MenuController.SetMode( MenuController.MenuMode.Leaderboard );
			break;
		case "invite": menu.FacebookPostInvite( TextManager.Msg( "InviteMessage_InviteTextFacebook" ) ); break;
		case "brag":
			// The share picker, a dialog with a root of its own, leads to the brag post
			MenuController.SetDialogMode( MenuController.MenuMode.ChooseShareDialog );
			Frames( 1 );
			Tap();
			break;
		default:
			menu.bragTarget = MenuController.BragTarget.Twitter;
			MenuController.SetDialogMode( MenuController.MenuMode.BragDialog );
			break;
		}
		Frames( 20 );
		Assert.Equal( MenuController.MenuMode.GeneralDialog, MenuController.GetDialogMode() );
		Assert.Equal( TextManager.Msg( failure ), menu.generalDialog.dialogText );
		Assert.Equal( request == "brag" || request == "tweet", File.Exists( Path.Combine( dataPath, "brag0001.png" ) ) );
		// Its OK button closes the dialog, and the leaderboard goes back to the front end.
		MenuController.SetDialogMode( MenuController.MenuMode.None );
		Frames( 1 );
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );
		Assert.True( menu.menus[(int)MenuController.MenuMode.FrontEnd].activeSelf );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	public override void Dispose() {
		FB.IsLoggedIn = false;
		FB.ApiText = "{}";
		base.Dispose();
	}
}
