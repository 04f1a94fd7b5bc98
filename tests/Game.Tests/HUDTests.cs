using UnityEngine;
using Xunit;

public class HUDTests : GameTest
{
	// A positioner placed before the HUD camera exists is placed once it appears, 0,0 being the
	// bottom left of the screen.
	[Fact]
	public void APositionerPlacesItsElementOnceTheHUDCameraIsFound() {
		HUD_3DHUDPositioner hud = Make<HUD_3DHUDPositioner>( "Score", h => { h.normalisedPositionX = 0.5f; h.normalisedPositionY = 0.1f; } );
		Frames( 1 );
		Camera camera = Make<Camera>( "3DHUDCamera" );
		Frames( 1 );
		Vector3 screen = camera.WorldToScreenPoint( hud.transform.position );
		Assert.Equal( 320f, screen.x, 0.01f );
		Assert.Equal( 96f, screen.y, 0.01f );
		Assert.Equal( new Vector3( 320f, 864f, 0f ), hud.ScreenPos() );
	}
}
