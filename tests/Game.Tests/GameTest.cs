using System;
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

	// The stand-alone start, run until the front end is up.
	protected static GameController StartGame() {
		GameController game = new GameObject( "GameController", typeof(GameController) ).GetComponent<GameController>();
		Frames( 30 );
		return game;
	}

	public virtual void Dispose() {
		HeadlessPlayer.Reset();
		UnityEngine.Debug.writer = null;
		Directory.Delete( dataPath, true );
	}
}
