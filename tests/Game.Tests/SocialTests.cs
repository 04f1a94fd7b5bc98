using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// As a scene holds an object: built asleep, its inspector fields set, then woken.
static class SceneObject
{
	public static T Make<T>( string name, Action<T> set = null, Transform parent = null ) where T : Component {
		GameObject go = new GameObject( name );
		go.SetActive( false );
		go.transform.parent = parent;
		T c = go.AddComponent<T>();
		if( set != null ) { set( c ); }
		go.SetActive( true );
		return c;
	}
}

// The social stand-ins are offline: every request fails at once.
public class SocialTests : GameTest
{
	// The cameras, the front end, the leaderboard, the share picker and the brag dialog's root, then
	// the game.
	MenuController Scene() {
		SceneObject.Make<CameraController>( "CameraController", c => {
			c.mainCamera = SceneObject.Make<Camera>( "MainCamera" );
			c.titleCamera = SceneObject.Make<Camera>( "TitleCamera" );
			c.leaderboardCamera = SceneObject.Make<Camera>( "LeaderboardCamera" );
			c.bragCamera = SceneObject.Make<Camera>( "BragCamera" );
		} );
		UIRoot bragRoot = SceneObject.Make<UIRoot>( "BragDialog" );
		SceneObject.Make<UITextBlock>( "1TextBlock", null, bragRoot.transform );
		UIRoot shareRoot = SceneObject.Make<UIRoot>( "ChooseShareDialog" );
		SceneObject.Make<UIButton>( "Button1Facebook", null, shareRoot.transform );
		MenuController menu = SceneObject.Make<MenuController>( "MenuController", m => {
			m.menuCameraBrag = SceneObject.Make<Camera>( "MenuCameraBrag" );
			m.menus = new List<GameObject>( new GameObject[16] );
			m.menus[(int)MenuController.MenuMode.BragDialog] = bragRoot.gameObject;
			m.menus[(int)MenuController.MenuMode.ChooseShareDialog] = shareRoot.gameObject;
			m.menus[(int)MenuController.MenuMode.FrontEnd] = SceneObject.Make<UIRoot>( "FrontEnd" ).gameObject;
			m.menus[(int)MenuController.MenuMode.Leaderboard] = SceneObject.Make<UIRoot>( "Leaderboard" ).gameObject;
		} );
		StartGame();
		return menu;
	}

	[Theory]
	[InlineData( "login", "Facebook_ConnectionFailed" )]
	[InlineData( "leaderboard", "Facebook_ConnectionFailed" )]
	[InlineData( "invite", "Facebook_ConnectionFailed" )]
	[InlineData( "brag", "Facebook_MessageFailed" )]
	[InlineData( "tweet", "Facebook_MessageFailed" )]
	public void OfflineRequestsEndInTheFailureDialog( string request, string failure ) {
		MenuController menu = Scene();
		switch( request ) {
		case "login": menu.FacebookLogin(); break;
		case "leaderboard": MenuController.SetMode( MenuController.MenuMode.Leaderboard ); break;
		case "invite": menu.FacebookPostInvite( TextManager.Msg( "InviteMessage_InviteTextFacebook" ) ); break;
		case "brag":
			// The share picker, a dialog with a root of its own, leads to the brag post
			MenuController.SetDialogMode( MenuController.MenuMode.ChooseShareDialog );
			Frames( 1 );
			StartTests.Tap();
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
}
