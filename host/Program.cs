// The start: plays the Unity player's part for a headless run. It makes the start object, runs the
// frame loop and applies the input script read from standard input, one command a line:
//   frames N | key NAME down|up | touch X Y PHASE | tilt X | axis NAME VALUE | pause | resume | quit
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main( string[] args ) {
		string data = Path.Combine( Directory.GetCurrentDirectory(), "data" );
		bool shell = false;
		for( int i = 0; i < args.Length; i++ ) {
			if( args[i] == "--data" && i + 1 < args.Length ) {
				data = args[++i];
			}
			else if( args[i] == "--shell" ) {
				shell = true;
			}
		}
		Directory.CreateDirectory( data );
		Application.persistentDataPath = data;

		// The stand-alone start holds MenuController beside GameController, as the main menu scene does;
		// the full shell's level scene would hold it
		if( !shell ) {
			new GameObject( "MenuController", typeof(MenuController) );
		}
		new GameObject( shell ? "GameFlowController" : "GameController", shell ? typeof(GameFlowController) : typeof(GameController) );

		string line;
		while( !HeadlessPlayer.quitRequested && ( line = Console.ReadLine() ) != null ) {
			string[] w = line.Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
			if( w.Length == 0 || w[0].StartsWith( "#" ) ) {
				continue;
			}
			switch( w[0] ) {
			case "frames":
				int count = int.Parse( w[1] );
				for( int f = 0; f < count && !HeadlessPlayer.quitRequested; f++ ) {
					HeadlessPlayer.Frame();
				}
				Console.WriteLine( "frame " + Time.frameCount + ": GameMode " + GameController.GetMode() + ", MenuMode " + MenuController.GetMode() + ", DialogMode " + MenuController.GetDialogMode() );
				break;
			case "key":
				Input.SetKey( (KeyCode)Enum.Parse( typeof(KeyCode), w[1] ), w[2] == "down" );
				break;
			case "touch":
				Input.SetTouches( new Touch( new Vector2( float.Parse( w[1] ), float.Parse( w[2] ) ), (TouchPhase)Enum.Parse( typeof(TouchPhase), w[3] ) ) );
				break;
			case "tilt":
				Input.acceleration = new Vector3( float.Parse( w[1] ), Input.acceleration.y, Input.acceleration.z );
				break;
			case "axis":
				Input.SetAxis( w[1], float.Parse( w[2] ) );
				break;
			case "pause":
				HeadlessPlayer.ApplicationPause( true );
				break;
			case "resume":
				HeadlessPlayer.ApplicationPause( false );
				break;
			case "quit":
				HeadlessPlayer.Quit();
				break;
			default:
				Console.WriteLine( "Unknown command: " + line );
				break;
			}
		}

		// At the end of the input the application quits, so the game saves as it does on a device
		if( !HeadlessPlayer.quitRequested ) {
			HeadlessPlayer.Quit();
		}
		return 0;
	}
}
