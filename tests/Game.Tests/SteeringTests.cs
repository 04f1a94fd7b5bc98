/*
 * Both tests set input through Input's setters, step the game with Frames and read GameControls
 * and GameSettings. The first switches control mode by writing Settings.Controls itself. The
 * second lets the joypad name that is reported switch the mode, and unplugging it switches back.
 */
using UnityEngine;
using Xunit;

// Steering: GameControls maps each control mode's input to tiltX in -1..1 (tiltMax 0.5 and
// touchMax 0.3 come from the tweaks); presses and releases last one frame.
public class SteeringTests : GameTest
{
	[Fact]
	public void TiltSwipeAndTouchSteerAndTapsLastOneFrame() {
		GameController game = StartGame();
		GameControls controls = game.Controls;
		float w = Screen.width;

		// 0.25 over tiltMax 0.5 gives 0.5, and negating it gives -0.5.
		Input.acceleration = new Vector3( 0.25f, 0.0f, 0.0f );	// Tilt, negated
		Frames( 1 );
		Assert.Equal( -0.5f, controls.TiltX, 3 );
		// Here -2 over 0.5 gives -4, negated to 4, and is held to the top of the range, 1.
		Input.acceleration = new Vector3( -2.0f, 0.0f, 0.0f );	// Past tiltMax
		Frames( 1 );
		Assert.Equal( 1.0f, controls.TiltX, 3 );

		game.Settings.Controls = GameSettings.ControlMode.Swipe;	// The drag from the touch-down, in widths
		Touch( 100.0f, Screen.height / 2, TouchPhase.Began );
		Assert.True( controls.TapPressed );
		// A drag of 0.15 widths over touchMax 0.3 gives 0.5, and a drag to the right steers
		// negative.
		Touch( 100.0f + 0.15f * w, Screen.height / 2, TouchPhase.Moved );
		Assert.False( controls.TapPressed );
		Assert.Equal( -0.5f, controls.TiltX, 3 );
		Touch( 100.0f + 0.15f * w, Screen.height / 2, TouchPhase.Ended );
		Assert.True( controls.TapReleased );
		// Lifting the finger drops the swipe steer back to zero in the same call.
		Assert.Equal( 0.0f, controls.TiltX );
		Frames( 1 );
		Assert.False( controls.TapReleased );

		game.Settings.Controls = GameSettings.ControlMode.Touch;	// Touches averaged, from the centre
		Input.SetTouches( new Touch( new Vector2( 0.2f * w, 0.0f ), TouchPhase.Began ), new Touch( new Vector2( 0.65f * w, 0.0f ), TouchPhase.Began ) );
		Frames( 1 );
		Assert.Equal( 0.5f, controls.TiltX, 3 );
		Assert.True( !Log.ToString().Contains( "Error: " ), Log.ToString() );
	}

	[Theory]
	[InlineData( "Pad [basic,wired]", "Vertical", DeviceOrientation.Portrait, -0.5f )]
	[InlineData( "Pad [basic,wired]", "Vertical", (DeviceOrientation)1, 0.5f )]
	[InlineData( "Pad [extended,wireless]", "Horizontal", DeviceOrientation.Portrait, -0.5f )]
	public void JoypadSteersByItsAxisAndItsArrowsLastOneFrame( string name, string axis, DeviceOrientation orientation, float tiltX ) {
		GameController game = StartGame();
		Input.SetJoystickNames( name );	// Detected on the front end, within a second
		Input.deviceOrientation = orientation;
		Input.SetAxis( axis, 0.5f );
		// 31 frames give the front end's joypad check time to run before the mode is read.
		Frames( 31 );
		Assert.Equal( GameSettings.ControlMode.Controller, game.Settings.Controls );
		Assert.Equal( tiltX, game.Controls.TiltX, 3 );

		Input.SetKey( KeyCode.JoystickButton12, true );
		Frames( 1 );
		// The button is still held, yet ButtonPressed is true only on the first frame.
		Assert.True( game.Controls.ButtonPressed );
		Frames( 1 );
		Assert.False( game.Controls.ButtonPressed );
		Input.SetKey( KeyCode.JoystickButton12, false );
		Frames( 1 );
		Assert.True( game.Controls.ButtonReleased );
		Frames( 1 );
		Assert.False( game.Controls.ButtonReleased );

		Input.SetJoystickNames();	// Unplugged: back to tilt
		Frames( 31 );
		Assert.Equal( GameSettings.ControlMode.Tilt, game.Settings.Controls );
	}
}
