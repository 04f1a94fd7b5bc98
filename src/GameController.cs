using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

////////////////////////////////////////

// Game modes - controls what contextual input the player can have, as well as
// what is in view

/// <summary>
/// Controls the main aspects of the game, such as, timing and game state.
/// </summary>
public class GameController : MonoSingleton<GameController> {
	// An enumeration to represent each game mode that the game can be in at any
	// point during the game loop
	/// <summary>
	/// State machine modes.
	/// </summary>
	public enum GameMode {
		None,			// Haven't started yet
		FrontEnd,		// Title screen and menus
		Start,			// Playing intro animation when starting a new game
		MainLoop,		// Frame-by-frame game execution
		Death,			// Playing animation when player dies
		Surface			// Falling on to the water surface before finishing a dive
	}

	// What reason caused GameController.OnPremiumPurchaseEvent() to be called
	public enum PremiumPurchaseDialogLaunchEvent {
		TappedLockedChest = 0,			// Player tapped a chest when it was locked requesting premium
		TriedToBuyPremiumItem = 1,		// Player tried to buy a premium item in the shop
		CancelledFreeHire = 2,			// Player cancelled getting item with free hire in shop
		Reminder = 3,					// Player got a pop-up 'reminder'
		TriedChangingAdsSettings = 4,	// Player tried to change settings in Ads tab on home screen
		None = 99						// Not event based; just simple analytics logging
	};

	// What reason caused GameController.OnPurchaseEvent() to be called
	public enum PurchaseEvent {
		Initiate = 0,	// Player initiates purchase e.g. by tapping a buy button on item
		Completed = 1,	// Player confirms purchase e.g. completes unlock
		Cancelled = 2,	// Player cancels purchase e.g. abandons unlock
		Failed = 3		// Purchase fails during transaction e.g. payment or network failure
	};

	////////////////////////////////////////

	// Data
	int saveGameVersionNumber = 2;				// Increment this to ignore player data created with a lower version number

	// Components
	LogicControllerBase logicController = new LogicControllerBase();	// State machine controller
	GameSettings settings = new GameSettings();							// Player settings
	PlayerStats stats = new PlayerStats();								// Player stats
	GameControls controls = new GameControls();							// Handles processing of player controls
	GameTweaks tweaks = new GameTweaks();								// Handles all the constant tweakable values in the game

	// Pool objects
	GameObject barrierObjectLeft = null;		// Barrier left spawned at runtime 
	GameObject barrierObjectRight = null;		// Barrier right spawned at runtime 
	GameObject barrierObjectTop = null;			// Barrier top spawned at runtime 
	public GameObject playerObject = null;		// Player spawned at runtime 
	public GameObject scoreCardObject = null;	// Player score card spawned at runtime
	public GameObject scoreCardShopObject = null;	// Player score card for shop unlock spawned at runtime
	public GameObject playerBoatTitleLocator = null;	// [Optional] Locator at location of title screen boat position
	public GameObject playerBoatDeckLocator = null;		// [Optional] Locator at location of deck of surface boat, raised out of water
	public GameObject playerBoatLadderLocator = null;	// [Optional] Locator at location of boat ladder when on surface
	public List<GameObject> objectsWithSurfaceSounds = null;	// Objects that have sound emitters which are set to play when player reaches either the seabed or the surface
	public GameObject barrierSidePrefab = null;		// Barrier left and right prefab to be cloned
	public GameObject barrierTopPrefab = null;		// Barrier top prefab to be cloned
	public GameObject controlsTiltPrefab = null;	// Prefab to create to create tilt controls
	public GameObject controlsSwipePrefab = null;	// Prefab to create to create swipe controls
	public GameObject controlsTouchPrefab = null;	// Prefab to create to create touch controls
	public GameObject controlsWiredJoypadPrefab = null;		// Prefab to create to create wired joypad controls
	public GameObject controlsWirelessJoypadPrefab = null;	// Prefab to create to create wireless joypad controls

	// Player
	public Vector3 playerStartPos = new Vector3(3.0f, 5.0f, 0.0f);						// Player start position
	public Vector3 playerMinVelocity = new Vector3(-12.0f, -8.0f, -5.0f);				// Player min velocity
	public Vector3 playerMaxVelocity = new Vector3(12.0f, 1000.0f, 5.0f);				// Player max velocity

	// Level
	public float playerAcceleration = 150.0f;		// Player x acceleration
	public float playerJumpImpulse = 8.0f;			// Player jump impulse
	public float gravity = -50.0f;					// Player gravity
	public Vector3 levelStartPos = new Vector3(7.0f, 0.0f, 1.0f);		// Level start position

	// Barriers
	public float barrierOffset = 8.5f;				// Barrier offset from player

	// Platforms
	public float platformHeightVisible = 20.0f;		// Platforms height visible

	// Level
	public Vector3 levelViewVisible = new Vector3(18.0f, 30.0f, 0.0f);		// Level width and height visible

	// Background
	public Vector3 backgroundStartPos = new Vector3(25.0f, 8.0f, -30.0f);	// Background start position
	public Vector3 backgroundViewVisible = new Vector3(37.0f, 64.0f, 0.0f);	// Background width and height visible

	// Background 2 (coral)
	public Vector3 background2StartPos = new Vector3(0.0f, 8.0f, -52.0f);	// Background start position
	public Vector3 background2ViewVisible = new Vector3(52.0f, 91.0f, 0.0f);	// Background width and height visible

	// Water
	public float waterSurfaceHeight = 6.0f;			// Y position of water surface

	// Level generator
	public float depthToSnapUpFrom = 2000.0f;				// Player depth to have moved from 0 to snap up
	public float depthToSnapUpTo = 100.0f;					// Player depth (new 0) to snap up to

	// Cached components
	Vector3 translateLevelOffset = Vector3.zero;		// Level translate offset
	float translateLevelTimer = 0.0f;					// Delay before the level translate is applied

	// Settings
	int sleepSetting = 666;						// Cached sleep timeout setting for Screen.sleepTimeout
	float sleepTimeout = 0.0f;					// Time left before the device is allowed to sleep on menus

	// Debugging
	float debugMenuTimer = 0.0f;				// Debug menu timer

	// Pause
	bool paused = false;						// Whether the game is currently paused

	// Debugging checkers
	bool myDelegateIsValid = true;			// Cleared when tampering with saved data or obscured values has been detected

	// Joypad
	bool joypadDetected = false;	// Controller is detected
	bool joypadBasic = true;		// Controller should use basic (true) or advanced (false) keymap
	bool joypadWired = true;		// Controller should use wired (true) or wireless (false)

	// IAPs
	bool iapCheckAlreadyRunning = false;	// Remembers whether a check is already running

	// Misc
	bool ignoreSessionEnd = false;	// Remembers whether session end should be ignored e.g. if this is a superfluous app pause event, like from SMS Messages

	////////////////////////////////////////

	// Use this for initialization
	void Start () {
		ObscuredPrefs.SetNewCryptoKey( "PREFS_CRYPTO_KEY_PLACEHOLDER" );
		ObscuredInt.SetNewCryptoKey( 111111 );		// Placeholder key
		ObscuredFloat.SetNewCryptoKey( 222222 );	// Placeholder key
		ObscuredBool.SetNewCryptoKey( 33 );			// Placeholder key
		ObscuredString.SetNewCryptoKey( "STRING_CRYPTO_KEY_PLACEHOLDER" );

		// Both altered saved prefs and altered obscured values in memory go to the same handler.
		// That handler blocks saving and logs a cheat event.
		ObscuredPrefs.onAlterationDetected = ValidateMyDelegate;
		ObscuredCheatingDetector.StartDetection( ValidateMyDelegate );

		// Startup core classes
		Core.Init();		// Must come before anything else

		// Startup the game
		StartCoroutine( GameStartup() );
	}

	public IEnumerator GameStartup() {
		////////////////////

		// Wait for the scene manager to tell us the level has loaded
		eventDelegate = delegate( MonoBehaviour obj, EventArgs args ) {
			OnLevelReady();
		};
		EventManager.AddListener( "OnLevelLoadFinalised", eventDelegate );

		// Make sure key game component managers are instantiated and ready (they may not be if the app started from any scene other than MainMenu)
		MonoSingleton<GameController>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<PlatformPrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<CameraController>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<ShopItemPrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<EnemyPrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<PickupPrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<KitPiecePrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<BackgroundPrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<VFXPrefabs>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<ParticleController>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<MenuController>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<SeagullController>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingleton<ChestController>.ValidInstance( true );						// Note: Ignore 'unused variable' warning - just makes sure that instance is created
		MonoSingletonAuto<Shop>.Create();

		// Initialise components who are dependent on other components having been initialised already
		if( MonoSingleton<CameraController>.ValidInstance( false ) ) {
			MonoSingleton<CameraController>.Instance.Initialise();
		}
		if( MonoSingleton<ShopItemPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<ShopItemPrefabs>.Instance.Initialise();
		}
		if( MonoSingleton<EnemyPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<EnemyPrefabs>.Instance.Initialise();
		}
		if( MonoSingleton<PickupPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<PickupPrefabs>.Instance.Initialise();
		}
		if( MonoSingleton<KitPiecePrefabs>.ValidInstance( false ) ) {
			MonoSingleton<KitPiecePrefabs>.Instance.Initialise();
		}
		if( MonoSingleton<BackgroundPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<BackgroundPrefabs>.Instance.Initialise(1);
		}
		if( MonoSingleton<VFXPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<VFXPrefabs>.Instance.Initialise();
		}
		if( MonoSingleton<ParticleController>.ValidInstance( false ) ) {
			MonoSingleton<ParticleController>.Instance.Initialise();
			MonoSingleton<ParticleController>.Instance.CanEmit = false;
		}
		// Note: Menu manager will initialise itself

		sleepSetting = 666;						// Cached sleep timeout setting for Screen.sleepTimeout

		settings.MusicPlaying = false;
		settings.MusicPaused = false;

		// Load game settings
		LoadPrefs();

		// Apply tweaks
		ApplyTweaks();

		// Restore any purchases completed outside the game
		RestorePurchases();

		// Increment game launch count
		stats.appLaunchCount++;

		// Inform analytics a session has just be started
		OnSessionStart();

		// Create game mode logic controllers
		RegisterLogicModes();

		// Workaround for barriers colliding with platforms on Samsung - camera is not close to the platform so they shouldn't need to collide with each other, so change the rendering layer for platforms so that they are ignored
		Physics.IgnoreLayerCollision( 8/*fg3*/, 12/*pl*/, true );
		Physics.IgnoreLayerCollision( 9/*fg4*/, 12/*pl*/, true );
		Physics.IgnoreLayerCollision( 8/*fg3*/, 10/*fgl*/, false );
		Physics.IgnoreLayerCollision( 9/*fg4*/, 11/*bg*/, true );

		Physics.IgnoreLayerCollision( 9/*fg4*/, 14/*ef*/, true );

		// Update the seagull gacha on the home screen
		if( MonoSingleton<SeagullController>.ValidInstance( false ) ) {
			MonoSingleton<SeagullController>.Instance.UpdateSeagull();
		}

		// Update the chest on the home screen
		if( MonoSingleton<ChestController>.ValidInstance( false ) ) {
			MonoSingleton<ChestController>.Instance.UpdateChest();
		}

		////////////////////
		// Services

		// Sign in to Game Center leaderboards if the player linked them before
		if( stats.linkedToLeaderboard ) {
			// Startup waits for leaderboard sign-in before starting the IAP price checker and
			// signalling readiness.
			yield return StartCoroutine( MonoSingletonAuto<ZALVATIAGameCenterSingleton>.Instance.InitGameCenterAsync( -1.0f ) );
		}

		// Start up IAP checker
		StartCoroutine( CheckForIAPPrices() );
		StartCoroutine( CheckForJoypadAccessory() );

		// Inform the game that all game components are ready
		if( MonoSingleton<GameFlowController>.ValidInstance( false ) ) {
			EventManager.BroadcastEvent( "OnSceneReady", MonoSingleton<GameController>.Instance, null );
		}

		// If this is a stand alone game (no Scene Manager running), mimick a level load finished, so the FrontEnd mode can start
		else {
			OnLevelReady();
		}

		////////////////////
		yield break;
	}

	// Listener for the level load finalised event
	ZALVATIA.EventSet.EventDelegate eventDelegate = null;

	// Sent by GameFlowController when scene is loaded to inform game that level is ready to commence
	void OnLevelReady() {
		logicController.SetLogicMode( (int)GameMode.FrontEnd );

		EventManager.RemoveListener( "OnLevelLoadFinalised", eventDelegate );

		// A full collection runs once here, as the front end starts.
		GC.Collect();
	}

	// Register the logic states for game modes
	void RegisterLogicModes() {
		logicController.RegisterLogicMode( (int)GameMode.None, new GameMode_None() );
		logicController.RegisterLogicMode( (int)GameMode.FrontEnd, new GameMode_FrontEnd() );
		logicController.RegisterLogicMode( (int)GameMode.Start, new GameMode_Start() );
		logicController.RegisterLogicMode( (int)GameMode.MainLoop, new GameMode_MainLoop() );
		logicController.RegisterLogicMode( (int)GameMode.Death, new GameMode_Death() );
		logicController.RegisterLogicMode( (int)GameMode.Surface, new GameMode_Surface() );

		// Start not initialised, then will get switched to on scene loaded event
		logicController.SetLogicMode( (int)GameMode.None );
	}

	// Set the current game mode
	public static void SetMode( GameMode mode ) {
		// Calls made while no controller instance exists are ignored, and GetMode reports None.
		if( MonoSingleton<GameController>.ValidInstance( false ) ) {
			MonoSingleton<GameController>.Instance.logicController.SetLogicMode( (int)mode );
		}
	}
	
	// Get the current game mode
	public static GameMode GetMode() {
		if( MonoSingleton<GameController>.ValidInstance( false ) ) {
			return (GameMode)MonoSingleton<GameController>.Instance.logicController.GetLogicMode();
		}

		return GameMode.None;
	}

	////////////////////////////////////////

	// Pause / unpause game
	public bool PauseState {
		get { return paused; }
		set {
			// Setting the same value again returns early, so the stats pause update and the audio
			// pause are never applied twice.
			if( paused == value ) { return; }
			paused = value;

			stats.UpdateOnPaused( value );

			if( paused ) {
				Time.timeScale = 0.0f;

				Fabric.FabricManager.Instance.Pause( true );
				if( settings.CanPlayMusic ) { settings.MusicPaused = true; }
			}
			else {
				Time.timeScale = 1.0f;

				Fabric.FabricManager.Instance.Pause( false );
				if( settings.CanPlayMusic ) { settings.MusicPaused = false; }
			}
		}
	}

	////////////////////////////////////////

	// Called when game is closed completely
	void OnApplicationQuit() {
		// Inform analytics that the session is over
		OnSessionFinish();

		// Cleanly stop looting for Loot Locker campaign, if it's running
		LootController.StopLooting();
	}

	// Called when iOS application is paused temporarily (or maybe closed permanently) by OS, when game is backgrounded.
	void OnApplicationPause( bool pauseStatus ) {
		// App pause events before any logic mode is set are ignored.
		if( logicController == null || logicController.CurrentMode == -1 ) { return; }

		// Tidy session stats
		if( stats != null ) {
			if( pauseStatus ) {
				// Inform analytics that the session is over
				OnSessionFinish();

				// Cleanly stop looting for Loot Locker campaign, if it's running
				LootController.StopLooting();
			}
			else {
				// Inform analytics that a new session has started
				OnSessionStart();

				// Cleanly resume looting for Loot Locker campaign, if it was running before
				LootController.StartLooting();
			}
		}

		// Pause game timer
		switch( GetMode() ) {
		case GameMode.MainLoop:
		case GameMode.Death:
			// This sets the field directly rather than the property, after starting the stats pause
			// timer if the game wasn't already paused, so a later PauseState = false measures from it.
			// The game is then frozen, and that PauseState = false restores the time scale. On resume,
			// audio is paused and music is marked paused so play stays halted until the player unpauses.
			if( pauseStatus ) { if( !paused ) { stats.UpdateOnPaused( true ); } paused = true; Time.timeScale = 0.0f; }
			else {
				Fabric.FabricManager.Instance.Pause( true );
				if( settings.CanPlayMusic ) { settings.MusicPaused = true; }
			}
			break;
		}
	}

	// Update playing of music depending on if required etc.
	public void UpdateAudio() {
		// No audio is managed before the state machine has left None. Music is not started or
		// stopped on the front end.
		if( GetMode() == GameMode.None ) { return; }

		// Music behaviour
		if( GetMode() != GameMode.FrontEnd ) {			
			if( settings.CanPlayMusic ) {
				if( !settings.MusicPlaying ) {
					Fabric.EventManager.Instance.PostEvent( "Music_Long" );
					settings.MusicPlaying = true;
				}
				if( settings.MusicPaused ) {
					Fabric.EventManager.Instance.PostEvent( "Music_Long", Fabric.EventAction.UnpauseSound );
					settings.MusicPaused = false;
				}
			}
			else {
				if( settings.MusicPlaying ) {
					// Both a stop and a stop-all are posted, and the playing and paused flags are
					// then reset together. This keeps the next start clean.
					Fabric.EventManager.Instance.PostEvent( "Music_Long", Fabric.EventAction.StopSound );
					Fabric.EventManager.Instance.PostEvent( "Music_Long", Fabric.EventAction.StopAll );
					settings.MusicPlaying = false;
					settings.MusicPaused = false;
				}
			}
		}

		// Sonar behaviour
		float strength = 0.0f;

		// Compute the sonar strength if the user's score is at the HighScore +- the range
		if( GetMode() == GameMode.MainLoop &&  (int)stats.hiScore >= GameTweaks.showSonarMinHiScore ) {
			float score = (int)stats.score;
			float hiScore = (int)stats.hiScore;

			float loThreshold = hiScore - GameTweaks.showSonarScoreRange;
			float hiThreshold = hiScore;

			if( (score >= loThreshold) && (score <= hiThreshold) ) {
				// Strength ramps linearly from 0 at (hiScore - range) up to 1 at hiScore. For
				// example, with hiScore 100 and range 20, a score of 90 gives 0.5. At the lower
				// edge the strength is 0, and any score above hiScore falls outside the window, so
				// the sonar is stopped in both cases.
				strength = (score - loThreshold) / (hiThreshold - loThreshold);
			}
		}

		// Enable or disable the sonar as required
		if( strength > 0.0f ) {
			// The sonar is started only if it isn't already active, then its volume is set every
			// frame from the strength.
			if( !Fabric.EventManager.Instance.IsEventActive( "Sfx_Sonar" ) ) {
				Fabric.EventManager.Instance.PostEvent( "Sfx_Sonar" );
			}
			Fabric.EventManager.Instance.PostEvent( "Sfx_Sonar", Fabric.EventAction.SetVolume, strength );
		}
		else {
			if( Fabric.EventManager.Instance.IsEventActive( "Sfx_Sonar" ) ) {
				Fabric.EventManager.Instance.PostEvent( "Sfx_Sonar", Fabric.EventAction.StopSound );
			}
		}
	}

	////////////////////////////////////////

	// Update setting for auto-sleeping
	public void UpdateSleepSetting() {
		bool canSleep = true;

		switch( GetMode() ) {
		// Devices are kept awake throughout gameplay. After gameplay ends, they stay awake for
		// another 30 seconds of menu time before the system setting returns.
		case GameMode.Start:
		case GameMode.MainLoop:
		case GameMode.Death:
			canSleep = false;
			break;
		default:
			break;
		}

		int newSetting;
		if( canSleep ) {
			if( sleepTimeout > 0.0f ) {
				sleepTimeout -= Time.deltaTime;
				// -1 and -2 are Unity's SleepTimeout.NeverSleep and SleepTimeout.SystemSetting.
				newSetting = -1;	// SleepTimeout.NeverSleep
			}
			else {
				newSetting = -2;	// SleepTimeout.SystemSetting
			}
		}
		else {
			sleepTimeout = 30.0f;
			newSetting = -1;	// SleepTimeout.NeverSleep
		}

		// Screen.sleepTimeout is only written when the wanted value changes, not every frame.
		if( sleepSetting != newSetting ) {
			sleepSetting = newSetting;
			Screen.sleepTimeout = newSetting;
		}
	}

	////////////////////////////////////////

	// Update game logic
	void Update () {
		// Music and sonar are not updated while paused. Sleep, controls and mode logic still run.
		if( !PauseState ) {
			UpdateAudio();
		}
		UpdateSleepSetting();

		// Update controls state
		controls.Update( settings.Controls, joypadBasic, joypadWired );

		// Update game mode
		logicController.UpdateController();

		// Manually advance outfit timer if not in main loop
		switch( GetMode() ) {
		case GameMode.Start:
		case GameMode.MainLoop:
		case GameMode.Death:
			break;
		default:
			if( MonoSingletonAuto<Shop>.Instance.UpdateTimeLimitedItems() ) {
				UpdatePlayerCostume();
			}
			break;
		}
	}

	void LateUpdate() {
		logicController.LateUpdateController();
	}

	////////////////////////////////////////

	// Destroy barriers
	public void DestroyBarriers() {
		if( barrierObjectLeft != null ) {
			Destroy( barrierObjectLeft );
			barrierObjectLeft = null;
		}

		if( barrierObjectRight != null ) {
			Destroy( barrierObjectRight );
			barrierObjectRight = null;
		}

		if( barrierObjectTop != null ) {
			Destroy( barrierObjectTop );
			barrierObjectTop = null;
		}
	}

	////////////////////////////////////////

	// Destroy player object
	public void DestroyPlayer() {
		if( playerObject != null ) {
			Destroy( playerObject );
			playerObject = null;
		}
	}

	////////////////////////////////////////

	// Get player height (i.e. Y = depth)
	float PlayerDepth() {
		if( playerObject != null ) {
			return playerObject.transform.position.y;
		}

		return 0.0f;
	}

	////////////////////////////////////////

	// Create a new player if one has been defined
	public void CreatePlayer() {
		// Creating the player requires playerObject to be assigned beforehand. This method only
		// positions and dresses it.
		if( playerObject == null ) { return; }		// Bail if no player has been defined

		SetPlayerPositioning();

		UpdatePlayerCostume();
	}

	// Update player costume
	public void UpdatePlayerCostume() {
		if( playerObject == null ) { return; }

		Player player = playerObject.GetComponent<Player>();

		if( player == null ) { return; }

		// The mask is rebuilt from the active basket on every costume update, so it reflects only
		// the items worn now.
		stats.usedAccessories = 0;

		List<Shop.BasketItem> items = MonoSingletonAuto<Shop>.Instance.GetActiveBasketItemsByCategory( Shop.ItemCategory.Costume );
		if( items != null ) {
			foreach( Shop.BasketItem item in items ) {
				player.SetCostume( item.id );
				// The item id is masked to 0..31 so the shift stays inside a 32-bit int. Ids that
				// differ by 32 share a bit.
				stats.usedAccessories |= ( 1 << ( (int)item.id & 31 ) );
			}
		}

		// Accessories are cleared once, before the Helmet and Accessory loops, so both categories
		// add to the same fresh set.
		player.ClearAccessories();
		items = MonoSingletonAuto<Shop>.Instance.GetActiveBasketItemsByCategory( Shop.ItemCategory.Helmet );
		if( items != null ) {
			foreach( Shop.BasketItem item in items ) {
				player.AddAccessory( item.id );
				stats.usedAccessories |= ( 1 << ( (int)item.id & 31 ) );
			}
		}

		items = MonoSingletonAuto<Shop>.Instance.GetActiveBasketItemsByCategory( Shop.ItemCategory.Accessory );
		if( items != null ) {
			foreach( Shop.BasketItem item in items ) {
				player.AddAccessory( item.id );
				stats.usedAccessories |= ( 1 << ( (int)item.id & 31 ) );
			}
		}
	}

	// Position the player depending on mode
	public void SetPlayerPositioning( bool canUseHiScoreLocator = true ) {
		if( playerObject == null ) { return; }

		Vector3 localPosition = playerStartPos;
		Quaternion localOrientation = Quaternion.identity;
		Transform parent = transform;

		switch( GetMode() ) {
		case GameMode.FrontEnd:
		case GameMode.Surface:
			// After a new high score, the player is placed on the boat deck instead of at the
			// title position, unless the caller disables this. A missing locator leaves the
			// default start position under the controller.
			if( canUseHiScoreLocator && stats.newHiScore ) {
				// Use HiScore locator (just below deck)
				if( playerBoatDeckLocator != null ) {
					localPosition = Vector3.zero;
					parent = playerBoatDeckLocator.transform;
				}
			}
			else {
				// Use Title locator (under the water)
				if( playerBoatTitleLocator != null ) {
					localPosition = Vector3.zero;
					parent = playerBoatTitleLocator.transform;
				}
			}
			break;
		case GameMode.Start:
			// When the dive starts, the player keeps its current position so it continues from
			// where it was on the title screen.
			localPosition = playerObject.transform.position;		// Have started diving from the title screen
			parent = transform;
			break;
		}

		playerObject.transform.parent = parent;
		playerObject.transform.localPosition = localPosition;
		playerObject.transform.localRotation = localOrientation;
	}

	////////////////////////////////////////

	// Create a new score card if one has been defined
	public void CreateScoreCard( bool shopVersion = false ) {
		GameObject obj = shopVersion ? scoreCardShopObject : scoreCardObject;

		if( obj == null ) { return; }		// Bail if no scorecard has been defined

		// An already active scorecard is left alone, so its timeline isn't rewound mid-play.
		if( obj.activeSelf ) { return; }	// Bail if scorecard has been set active already

		obj.SetActive( true );

		// Ensure the timeline lies at the start
		ZALVATIA.TimelineController timeline = obj.GetComponent<ZALVATIA.TimelineController>();
		if( timeline != null ) {
			timeline.Time = 0.0f;
		}
	}

	// Determine whether scorecard is active
	public bool IsScoreCardActive() {
		if( scoreCardObject != null && scoreCardObject.activeSelf ) { return true; }
		if( scoreCardShopObject != null && scoreCardShopObject.activeSelf ) { return true; }

		return false;
	}

	// Destroy
	public void DestroyScoreCard() {
		if( scoreCardObject != null ) {
			scoreCardObject.SetActive( false );
		}
		if( scoreCardShopObject != null ) {
			scoreCardShopObject.SetActive( false );
		}
	}

	////////////////////////////////////////

	// Create new barriers if defined
	// Note: This is called after the player has been created
	public void CreateBarriers() {
		// The barriers start at the player start height rather than at the live player position.
		// UpdateBarriers then follows the player from then on.
		Vector3 posLeft = new Vector3( -barrierOffset, playerStartPos.y, 0.0f );
		Vector3 posRight = new Vector3( barrierOffset, playerStartPos.y, 0.0f );
		Vector3 posTop = new Vector3( 0.0f, playerStartPos.y + 2.0f, 0.0f );
		Quaternion orientation = Quaternion.identity;

		if( barrierSidePrefab != null ) {
			barrierObjectLeft = Instantiate( barrierSidePrefab ) as GameObject;
			if( barrierObjectLeft != null ) {
				barrierObjectLeft.transform.parent = transform;
				barrierObjectLeft.transform.localPosition = posLeft;
				barrierObjectLeft.transform.localRotation = orientation;
			}

			barrierObjectRight = Instantiate( barrierSidePrefab ) as GameObject;
			if( barrierObjectRight != null ) {
				barrierObjectRight.transform.parent = transform;
				barrierObjectRight.transform.localPosition = posRight;
				barrierObjectRight.transform.localRotation = orientation;
			}
		}

		if( barrierTopPrefab != null ) {
			barrierObjectTop = Instantiate( barrierTopPrefab ) as GameObject;
			if( barrierObjectTop != null ) {
				barrierObjectTop.transform.parent = transform;
				barrierObjectTop.transform.localPosition = posTop;
				barrierObjectTop.transform.localRotation = orientation;
			}
		}
	}

	// Update barrier positions, based on player position
	public void UpdateBarriers() {
		float height = PlayerDepth();

		Vector3 posLeft = new Vector3( -barrierOffset, height, 0.0f );
		Vector3 posRight = new Vector3( barrierOffset, height, 0.0f );

		if( barrierObjectLeft != null ) {
			barrierObjectLeft.transform.localPosition = posLeft;
		}

		if( barrierObjectRight != null ) {
			barrierObjectRight.transform.localPosition = posRight;
		}
	}

	////////////////////////////////////////

	// Called when player collides with a pickup object
	public void OnCollectPickup( GamePoolObject obj ) {
		if( obj == null ) { return; }

		// Award points
		int scoreAward = 0;

		// Pickup collected
		if( obj is Pickup ) {
			Pickup pickup = obj as Pickup;
			scoreAward = pickup.score;
		}

		// Enemy whacked
		else if( obj is Enemy ) {
			scoreAward = 1;
		}

		if( scoreAward > 0 ) {
			Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( Shop.ItemID.PearlDoubler );
			// The PearlDoubler only counts while it is active and still has a count left. Both
			// pickups and whacked enemies are doubled.
			int scoreMultiplier = ( basketItem != null && basketItem.active && basketItem.count > 0 ) ? 2 : 1;
			scoreAward *= scoreMultiplier;

			// Track session totals
			stats.score += scoreAward;

			// Trigger sfx
			Fabric.EventManager.Instance.PostEvent( "Sfx_Collect_Pearl" );

			// Check for beaten high score
			if( ( stats.score - scoreAward ) <= stats.hiScore && stats.score > stats.hiScore ) {
				Fabric.EventManager.Instance.PostEvent( "Sfx_HighScorePassed" );
			}
		}
	}

	////////////////////////////////////////

	// Called when player hits the water
	public void OnDivingHitWaterSurface() {
		Fabric.EventManager.Instance.PostEvent( "Sfx_Player_Dive_In" );

		SetSurfaceSoundsActive( false );
	}

	// Switch sounds and music so that player can hear what's happening above and underwater
	public void SetSurfaceSoundsActive( bool active ) {
		if( active ) {
			Fabric.EventManager.Instance.PostEvent( "Sfx_Amb_Abovewater" );
			Fabric.EventManager.Instance.PostEvent( "Music_Long", Fabric.EventAction.SetVolume, 0.5f );
			Fabric.EventManager.Instance.SetDSPParameter( "Music_Long", Fabric.DSPType.LowPass, "CutoffFrequency", 1300.0f, 0.1f, 0.5f );
			Fabric.EventManager.Instance.SetDSPParameter( "Music_Long", Fabric.DSPType.HighPass, "CutoffFrequency", 800.0f, 0.1f, 0.5f );
		}
		else {
			Fabric.EventManager.Instance.PostEvent( "Sfx_Amb_Abovewater", Fabric.EventAction.StopSound );
			Fabric.EventManager.Instance.PostEvent( "Music_Long", Fabric.EventAction.SetVolume, 1.0f );
			Fabric.EventManager.Instance.SetDSPParameter( "Music_Long", Fabric.DSPType.LowPass, "CutoffFrequency", 20000.0f, 0.1f, 0.5f );
			Fabric.EventManager.Instance.SetDSPParameter( "Music_Long", Fabric.DSPType.HighPass, "CutoffFrequency", 0.0f, 0.1f, 0.5f );
		}

		if( objectsWithSurfaceSounds != null ) {
			foreach( GameObject obj in objectsWithSurfaceSounds ) {
				if( obj == null ) { continue; }

				Fabric.EventTrigger[] sounds = obj.GetComponentsInChildren<Fabric.EventTrigger>( true );
				foreach( Fabric.EventTrigger sound in sounds ) {
					if( active ) {
						// Probability 100 or 0 turns each surface emitter fully on or off.
						// Inactive children are included.
						sound._probability = 100;
					}
					else {
						sound._probability = 0;
					}
				}
			}
		}
	}

	// Called when player reaches the surface
	public void OnReachedSurface() {
		Fabric.EventManager.Instance.PostEvent( "Sfx_Player_Surface" );

		SetMode( GameMode.Surface );
	}

	////////////////////////////////////////

	// Get player reference
	public Player GetPlayer() {
		if( playerObject != null ) {
			Player player = playerObject.GetComponent<Player>();
			return player;
		}

		return null;
	}

	public bool IsPlayerDead() {
		Player player = GetPlayer();
		if( player != null ) {
			return player.IsDead();
		}
		return false;
	}

	////////////////////////////////////////

	// Load prefs
	public bool LoadPrefs() {
		// Load current version number
		int version = ObscuredPrefs.GetInt( "Version", saveGameVersionNumber );
		// Any stored version other than 1 leads to the shop basket being read. Version 1 skips the
		// basket, so a default basket is created.
		bool isFirstAppLoad = true;

		// Obsolete version
		switch( version ) {
		case 1:		// Shop data from version 1 is not read
			isFirstAppLoad = false;
			break;
		}

		// Retrieve game settings
		int canPlayMusic = ObscuredPrefs.GetInt( "CanPlayMusic", 1 );				// Defaults to true
		int contolMode = ObscuredPrefs.GetInt( "ControlMode", 0 );					// Defaults to tilt
		int shopViewed = ObscuredPrefs.GetInt( "ShopViewed", 0 );
		int shopUnlocked = ObscuredPrefs.GetInt( "ShopUnlocked", 0 );
		// When no ads preference is stored, ads default to off if the shop was unlocked and on
		// otherwise.
		int adsEnabled = ObscuredPrefs.GetInt( "adsEnabled", shopUnlocked > 0 ? 0 : 1 );

		// Initialise game settings with loaded settings
		settings.CanPlayMusic = canPlayMusic > 0;
		settings.Controls = (GameSettings.ControlMode)contolMode;
		settings.ShopViewed = shopViewed > 0;
		settings.Dummy = shopUnlocked > 0;

		settings.ShopSpecialOfferProbability = ObscuredPrefs.GetFloat( "ShopSpecialOfferProbability", 0.8f );
		settings.LastFacebookMessage = ObscuredPrefs.GetInt( "LastFacebookMessage", 0 );

		// Ads
		settings.AdsEnabled = adsEnabled > 0;
		settings.AdsOverride = ObscuredPrefs.GetInt( "AdsOverride", 0 );

		// Retrieve player stats
		stats.hiScore = ObscuredPrefs.GetInt( "HiScore", 0 );
		stats.totalScore = ObscuredPrefs.GetInt( "TotalScore", 0 );
		stats.bestDepth = ObscuredPrefs.GetFloat( "BestDepth", 0.0f );
		stats.totalDepth = ObscuredPrefs.GetFloat( "TotalDepth", 0.0f );
		stats.sessionCount = ObscuredPrefs.GetInt( "SessionCount", -1 );
		stats.diveCount = ObscuredPrefs.GetInt( "DiveCount", 0 );

		// Hack mode settings
		stats.forceGiveHelmetMode = ObscuredPrefs.GetInt( "ForceGiveHelmetMode", 0 );
		stats.forceGiveShrinkerMode = ObscuredPrefs.GetInt( "ForceGiveShrinkerMode", 0 );
		stats.forceIntoShopMode = ObscuredPrefs.GetInt( "ForceIntoShopMode", 0 );
		stats.forceIntoRatingMode = ObscuredPrefs.GetInt( "ForceIntoRatingMode", 0 );

		stats.appLaunchCount = ObscuredPrefs.GetInt( "AppLaunchCount", 0 );

		// Invites
		stats.lifetimeInviteCount = ObscuredPrefs.GetInt( "LifetimeInviteCount", 0 );
		string dateOfFirstInviteStr = ObscuredPrefs.GetString( "DateOfFirstInvite", string.Empty );
		stats.invitesThisPeriod = ObscuredPrefs.GetInt( "InvitesThisPeriod", 0 );
		stats.invitorRewards = ObscuredPrefs.GetInt( "InvitorRewards", 0 );
		stats.inviteeRewards = ObscuredPrefs.GetInt( "InviteeRewards", 0 );

		// First session
		string firstSessionDateTimeStr = ObscuredPrefs.GetString( "FirstSessionDateTime", string.Empty );

		stats.linkedToLeaderboard = ObscuredPrefs.GetInt( "LinkedToLeaderboard", 0 ) != 0;

		// IAPs
		stats.iapPurchaseCount = ObscuredPrefs.GetInt( "IAPPurchaseCount", 0 );

		// Gacha
		string lastGachaOfferDateTimeStr = ObscuredPrefs.GetString( "LastGachaOfferDateTime", string.Empty );

		// Session average
		stats.scoreHistory[0] = ObscuredPrefs.GetInt( "scoreHistory1", 0 );
		stats.scoreHistory[1] = ObscuredPrefs.GetInt( "scoreHistory2", 0 );
		stats.scoreHistory[2] = ObscuredPrefs.GetInt( "scoreHistory3", 0 );
		stats.scoreHistory[3] = ObscuredPrefs.GetInt( "scoreHistory4", 0 );

		stats.premiumReminderCounter = ObscuredPrefs.GetInt( "premiumReminderCounter", 0 );

		stats.shownControlsHintDialog = ObscuredPrefs.GetInt( "shownControlsHintDialog", 0 ) != 0;

		// Format strings as valid dates
		if( firstSessionDateTimeStr.Length > 0 ) {
			// RoundtripKind pairs with the "o" format used in SavePrefs, so a UTC value saved
			// there comes back as UTC. If the string is missing or unparsable, the current time is
			// used.
			if( !DateTime.TryParse( firstSessionDateTimeStr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out stats.firstSessionDateTime ) ) {
				stats.firstSessionDateTime = DateTime.UtcNow;
			}
		}
		else {
			stats.firstSessionDateTime = DateTime.UtcNow;
		}
		if( dateOfFirstInviteStr.Length > 0 ) {
			if( !DateTime.TryParse( dateOfFirstInviteStr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out stats.dateOfFirstInvite ) ) {
				stats.dateOfFirstInvite = DateTime.UtcNow;
			}
		}
		else {
			stats.dateOfFirstInvite = DateTime.UtcNow;
		}
		if( lastGachaOfferDateTimeStr.Length > 0 ) {
			if( !DateTime.TryParse( lastGachaOfferDateTimeStr, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out stats.lastGachaOfferDateTime ) ) {
				stats.lastGachaOfferDateTime = DateTime.UtcNow;
			}
		}
		else {
			// MinValue means a gacha offer has never been made, and GachaSpinAvailable treats it
			// as immediately available.
			stats.lastGachaOfferDateTime = DateTime.MinValue;
		}

		// Restore shop
		MonoSingletonAuto<Shop>.Instance.RemoveAllBasketItems();
		int itemCount = 0;

		if( isFirstAppLoad ) {
			while( true ) {
				// Retrieve individual shop item
				string key = "shopItem" + itemCount;
				string str = ObscuredPrefs.GetString( key, string.Empty );

				// If item invalid, must have just reached the end
				if( str == string.Empty ) { break; }

				// If reading the basket is invalid (such as after a post launch stock item shuffle), ignore it
				Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.CreateBasketItemFromString( str );

				if( basketItem != null ) {
					// Add basket item to basket
					MonoSingletonAuto<Shop>.Instance.AddBasketItem( basketItem );
				}

				// Increment counter
				itemCount++;		// Increment even if basket item invalid
			}
		}

		// If there were no basket items, set the initial basket items
		if( itemCount == 0 ) {
			MonoSingletonAuto<Shop>.Instance.CreateDefaultBasket();
		}

		// Synchronise local hiscore with Facebook one, in case it's better
		if( FB.IsLoggedIn ) {
			long fbScoreLong;
			if( ZALVATIAFacebookManager.GetLeaderboardHighScore( out fbScoreLong ) ) {
				// The leaderboard score is narrowed to int before comparing. Only a higher remote
				// score replaces the local one.
				int fbScore = (int)fbScoreLong;
				if( fbScore > stats.hiScore ) {
					stats.hiScore = fbScore;
				}
			}
		}

		return true;
	}

	////////////////////////////////////////

	// Save prefs
	public bool SavePrefs() {
		// Once tampering has been flagged, nothing is written again for the rest of the run.
		if( !MyDelegateIsValid ) { return false; }

		// Update version number (even in future when there are new files with newer contents (i.e. player data)
		int version = saveGameVersionNumber;

		// Retrieve game settings
		int canPlayMusic = settings.CanPlayMusic ? 1 : 0;
		int contolMode = (int)settings.Controls;
		int shopViewed = settings.ShopViewed ? 1 : 0;
		int shopUnlocked = settings.Dummy ? 1 : 0;
		int adsEnabled = settings.AdsEnabled ? 1 : 0;

		ObscuredPrefs.SetInt( "Version", version );
		ObscuredPrefs.SetInt( "CanPlayMusic", canPlayMusic );
		ObscuredPrefs.SetInt( "ControlMode", contolMode );
		ObscuredPrefs.SetInt( "ShopViewed", shopViewed );
		ObscuredPrefs.SetInt( "ShopUnlocked", shopUnlocked );

		ObscuredPrefs.SetFloat( "ShopSpecialOfferProbability", settings.ShopSpecialOfferProbability );
		ObscuredPrefs.SetInt( "LastFacebookMessage", settings.LastFacebookMessage );

		// Ads
		ObscuredPrefs.SetInt( "adsEnabled", adsEnabled );
		ObscuredPrefs.SetInt( "AdsOverride", settings.AdsOverride );

		// Save player stats
		ObscuredPrefs.SetInt( "HiScore", stats.hiScore );
		ObscuredPrefs.SetInt( "TotalScore", stats.totalScore );
		ObscuredPrefs.SetFloat( "BestDepth", stats.bestDepth );
		ObscuredPrefs.SetFloat( "TotalDepth", stats.totalDepth );
		ObscuredPrefs.SetInt( "SessionCount", stats.sessionCount );
		ObscuredPrefs.SetInt( "DiveCount", stats.diveCount );

		// Hack mode settings
		ObscuredPrefs.SetInt( "ForceGiveHelmetMode", stats.forceGiveHelmetMode );
		ObscuredPrefs.SetInt( "ForceGiveShrinkerMode", stats.forceGiveShrinkerMode );
		ObscuredPrefs.SetInt( "ForceIntoShopMode", stats.forceIntoShopMode );
		ObscuredPrefs.SetInt( "ForceIntoRatingMode", stats.forceIntoRatingMode );

		ObscuredPrefs.SetInt( "AppLaunchCount", stats.appLaunchCount );

		ObscuredPrefs.SetInt( "LifetimeInviteCount", stats.lifetimeInviteCount );
		ObscuredPrefs.SetString( "DateOfFirstInvite", stats.dateOfFirstInvite.ToString( "o" ) );		// Gets parsed as UTC
		ObscuredPrefs.SetInt( "InvitesThisPeriod", stats.invitesThisPeriod );
		ObscuredPrefs.SetInt( "InvitorRewards", stats.invitorRewards );
		ObscuredPrefs.SetInt( "InviteeRewards", stats.inviteeRewards );

		ObscuredPrefs.SetString( "FirstSessionDateTime", stats.firstSessionDateTime.ToString( "o" ) );

		ObscuredPrefs.SetInt( "LinkedToLeaderboard", stats.linkedToLeaderboard ? 1 : 0 );

		// IAPs
		ObscuredPrefs.SetInt( "IAPPurchaseCount", stats.iapPurchaseCount );

		// Gachas
		ObscuredPrefs.SetString( "LastGachaOfferDateTime", stats.lastGachaOfferDateTime.ToString( "o" ) );

		// Session average
		ObscuredPrefs.SetInt( "scoreHistory1", stats.scoreHistory[0] );
		ObscuredPrefs.SetInt( "scoreHistory2", stats.scoreHistory[1] );
		ObscuredPrefs.SetInt( "scoreHistory3", stats.scoreHistory[2] );
		ObscuredPrefs.SetInt( "scoreHistory4", stats.scoreHistory[3] );

		ObscuredPrefs.SetInt( "premiumReminderCounter", stats.premiumReminderCounter );

		ObscuredPrefs.SetInt( "shownControlsHintDialog", stats.shownControlsHintDialog ? 1 : 0 );

		// Save out the items in the existing basket
		int basketItemCount = MonoSingletonAuto<Shop>.Instance.GetBasketItemCount();

		// Go past end by one, to remove any previously saved items
		for( int loop = 0; loop <= basketItemCount; loop++ ) {
			// Save out shop item
			string key = "shopItem" + loop;

			// Descriptor for safety checks
			string str;

			// Store basket item
			if( loop < basketItemCount ) { str = MonoSingletonAuto<Shop>.Instance.BasketItemToString( loop ); }
			else { str = string.Empty; }

			// Store key and descriptor
			ObscuredPrefs.SetString( key, str );
		}

		// Save is called once, after every key has been set.
		ObscuredPrefs.Save();

		return true;
	}

	////////////////////////////////////////

	// Apply all the tweak settings that FetchAndApplyTweaks can't
	public void ApplyTweaks() {
		// Controls, tweaks and the Shop must all exist before anything is applied. Otherwise the
		// method does nothing.
		if( controls == null ) { return; }
		if( tweaks == null ) { return; }
		if( !MonoSingletonAuto<Shop>.ValidInstance() ) { return; }

		// Setup tweakables
		tweaks.ApplyTweaks();

		// Input
		controls.tiltMax = (float)tweaks.tiltSensitivity;
		controls.touchMax = (float)tweaks.touchSensitivity;

		// Shop
		MonoSingletonAuto<Shop>.Instance.ApplyTweaks();
		PremiumUnlockGiveFreeItem();
	}

	// Used to give player a free pack of continue tokens once, after premium has been unlocked
	public void PremiumUnlockGiveFreeItem() {
		// The gift is given at most once per install. The "dummy2Count" key is the marker that it
		// was given, and it is checked before buying.
		if( tweaks.multiIAPAvailable && settings.Dummy && !ObscuredPrefs.HasKey( "dummy2Count" ) ) {
			int id = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID( Shop.ItemID.ContinueTokenPack25 );
			MonoSingletonAuto<Shop>.Instance.BuyItem( Shop.BuyType.FreeGift, id, 1, stats );
			ObscuredPrefs.SetString( "dummy2Count", "1" );
		}
	}

	////////////////////////////////////////

	// Retrieve current game settings
	public GameSettings Settings { get { return settings; } }

	// Retrieve current player stats
	public PlayerStats Stats { get { return stats; } }

	// Retrieve current game controls
	public GameControls Controls { get { return controls; } }

	// Retrieve current game tweaks
	public GameTweaks Tweaks { get { return tweaks; } }

	public bool JoypadDetected { get { return joypadDetected; } }

	////////////////////////////////////////

	// Retrieve player min velocity
	public Vector3 GetPlayerMinVelocity() {
		Vector3 velocity = playerMinVelocity;
		// The vertical minimum comes from tweaks, not from the inspector value, and it is scaled
		// when the frogman costume is worn.
		velocity.y = (float)tweaks.maxDropSpeed;

		Player player = GetPlayer();
		if( player != null ) {
			ShopItemInfo info = player.GetCostume();
			if( info != null && info.itemID == Shop.ItemID.CostumeFrogman ) {
				velocity.y *= tweaks.maxDropSpeedScalarFrogman;
			}
		}

		return velocity;
	}

	// Retrieve player max velocity
	public Vector3 GetPlayerMaxVelocity() {
		Vector3 velocity = playerMaxVelocity;
		return velocity;
	}

	// Inform GameController that previously coded app pause event should be ignored
	public void IgnoreSessionEnd( bool ignore ) {
		ignoreSessionEnd = ignore;
	}

	////////////////////////////////////////

	// Create a new level
	public void CreateLevel()
	{
		// Retrieve player
		Player player = GetPlayer();
		// Level creation requires a player with a Player component. Without one, nothing is built.
		if( player == null ) { return; }		// Player is invalid

		// Create new barriers (to left and right of player)
		CreateBarriers();

		// Enable particle engine at start
		if( MonoSingleton<ParticleController>.ValidInstance( false ) ) {
			MonoSingleton<ParticleController>.Instance.Initialise();
			MonoSingleton<ParticleController>.Instance.CanEmit = true;
		}

		// Create the initial set of kit pieces
		if( MonoSingleton<KitPiecePrefabs>.ValidInstance( false ) ) {
			SetKitPieceDifficulty();
			MonoSingleton<KitPiecePrefabs>.Instance.CreateLevel( player, levelViewVisible.y, levelStartPos );
		}

		// Start background at 0,0,0
		if( MonoSingleton<BackgroundPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<BackgroundPrefabs>.Instance.CreateLevel( 0, backgroundStartPos, 1 );
		}

		// Reset state
		translateLevelTimer = 0.0f;

		// Create the device-specific controls prefab
		GameObject controlsPrefab = null;
		switch( settings.Controls ) {
		case GameSettings.ControlMode.Tilt:
			controlsPrefab = controlsTiltPrefab;
			break;
		case GameSettings.ControlMode.Swipe:
			controlsPrefab = controlsSwipePrefab;
			break;
		case GameSettings.ControlMode.Touch:
			controlsPrefab = controlsTouchPrefab;
			break;
		case GameSettings.ControlMode.Controller:
			// Controller mode picks the wired or wireless prefab from the flag last parsed from
			// the joypad name.
			controlsPrefab = joypadWired ? controlsWiredJoypadPrefab : controlsWirelessJoypadPrefab;
			break;
		}

		// Spawn the prefab in
		if( controlsPrefab != null ) {
			Instantiate( controlsPrefab );
		}
	}

	////////////////////////////////////////

	// Set level generator difficulty based on how deep the player is
	public void SetKitPieceDifficulty() {
		if( !MonoSingleton<KitPiecePrefabs>.ValidInstance( false ) ) {
			return;
		}

		GameTweaks.DepthRating curRating = null;

		List<GameTweaks.DepthRating> list = tweaks.transitionSettings;
		for( int loop = 0; loop < list.Count; loop++ ) {
			curRating = list[ loop ];

			// The loop stops at the first rating whose depth is still greater than the player's
			// depth. If every entry is passed, the last one is used. For example, with ratings at
			// depths 100 and 500, a depth of 300 picks the 500 entry. An empty list falls back to
			// difficulty 0..10.
			if( stats.depth < list[ loop ].depth ) { break; }
		}

		if( curRating != null ) {
			MonoSingleton<KitPiecePrefabs>.Instance.MinDifficulty = curRating.minDifficulty;
			MonoSingleton<KitPiecePrefabs>.Instance.MaxDifficulty = curRating.maxDifficulty;
		}
		else {
			MonoSingleton<KitPiecePrefabs>.Instance.MinDifficulty = 0;
			MonoSingleton<KitPiecePrefabs>.Instance.MaxDifficulty = 10;
		}
	}

	////////////////////////////////////////

	// Destroy the current level
	public void DestroyLevel() {
		// Destroy barriers
		DestroyBarriers();

		// Destroy the kit pieces
		if( MonoSingleton<KitPiecePrefabs>.ValidInstance( false ) ) {
			MonoSingleton<KitPiecePrefabs>.Instance.DestroyLevel();
		}

		// Destroy the background
		if( MonoSingleton<BackgroundPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<BackgroundPrefabs>.Instance.DestroyLevel( 0 );
		}

		// Disable particle engine at end
		if( MonoSingleton<ParticleController>.ValidInstance( false ) ) {
			MonoSingleton<ParticleController>.Instance.CanEmit = false;
		}
	}

	// Update level
	public void UpdateLevel()
	{
		// Retrieve player
		Player player = GetPlayer();
		if( player == null ) { return; }		// Player is invalid

		// Update barriers if necessary
		UpdateBarriers();

		// Update positions based on player
		Vector3 playerPos = player.transform.position;

		// Update the kit pieces
		if( MonoSingleton<KitPiecePrefabs>.ValidInstance( false ) ) {
			SetKitPieceDifficulty();

			MonoSingleton<KitPiecePrefabs>.Instance.UpdateLevel( player, levelViewVisible.y );
		}

		// Update the backgrounds
		if( MonoSingleton<BackgroundPrefabs>.ValidInstance( false ) ) {
			MonoSingleton<BackgroundPrefabs>.Instance.UpdateLevel( 0, playerPos, backgroundViewVisible );
		}

		////////////////////

		Vector3 translate = Vector3.zero;

		// If player has moved up to depth of N, snap down to 'N mod depthToSnapUpFrom'
		float depthFromHi = playerObject.transform.position.y + depthToSnapUpFrom;
		// depthFromHi goes negative only once the player is more than depthToSnapUpFrom below
		// zero. The shift then puts the player back at -depthToSnapUpTo. With the defaults, y =
		// -2050 gives a shift of -100 - (-2050) = +1950, so the player ends at y = -100.
		if( depthFromHi < 0 ) {
			float yTranslate = -depthToSnapUpTo - playerObject.transform.position.y;
			translate += new Vector3( 0, yTranslate, 0 );
		}

		// If player has moved right to depth of N, snap down to 'N - depthToSnapUpFrom'
		if( playerObject.transform.position.x > depthToSnapUpFrom ) {
			// Horizontal wrap uses the same thresholds as the vertical one. With the defaults, x =
			// 2050 gives a shift of 100 - 2050 = -1950, so the player ends at x = 100.
			float xTranslate = depthToSnapUpTo - playerObject.transform.position.x;
			translate += new Vector3( xTranslate, 0, 0 );
		}

		// If player has moved left to depth of N, snap up to 'N + depthToSnapUpFrom'		
		if( playerObject.transform.position.x < -depthToSnapUpFrom ) {
			// This is the mirror of the right-hand wrap. x = -2050 gives -100 + 2050 = +1950, so
			// the player ends at x = -100.
			float xTranslate = -depthToSnapUpTo - playerObject.transform.position.x;
			translate += new Vector3( xTranslate, 0, 0 );
		}

		// Translate any existing and future obstacles
		if( translateLevelTimer == 0.0f ) {
			if( translate != Vector3.zero ) {
				translateLevelTimer = 5.0f;
				translateLevelOffset = translate;
				// Particles stay off while a shift is pending.
				MonoSingleton<ParticleController>.Instance.CanEmit = false;
			}
		}

		// Translate what's already been created after a delay
		else {
			translateLevelTimer -= Time.deltaTime;
			if( translateLevelTimer <= 0.0f ) {
				translateLevelTimer = 0.0f;

				// The level, the player and the main camera all move by the same offset in the
				// same frame. If any of them is skipped, the player's view and the collisions
				// drift apart from the level.
				translate = translateLevelOffset;

				MonoSingleton<KitPiecePrefabs>.Instance.TranslateLevel( translate );
				MonoSingleton<BackgroundPrefabs>.Instance.TranslateLevel( 0, translate );
				playerObject.transform.position = playerObject.transform.position + translate;

				// Translate camera by equal amount
				Camera.main.transform.position = Camera.main.transform.position + translate;

				// Particles are re-enabled only after the shift, so no particle is emitted at
				// pre-shift coordinates.
				MonoSingleton<ParticleController>.Instance.CanEmit = true;
			}
		}
	}

	////////////////////
	// Analytics

	// Inform analytics a session has just be started
	public void OnSessionStart() {
		// Make sure there's the data
		if( stats == null ) { return; }

		// If the script was told to avoid sending end events, bail, since session ends are ignored as well
		if( ignoreSessionEnd ) {
			// Session starts are skipped under the same flag as session ends, so the start and
			// finish calls stay paired.
			return;
		}

		// Inform PlayerStats the session is starting
		stats.UpdateOnSessionStart();
	}

	public Dictionary<string, object> CreateAnalyticsDictionary_SessionFinish() {
		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		string sessionStartTimeStr = stats.sessionStartTime.ToString( "o" );
		string sessionFinishTimeStr = stats.sessionFinishTime.ToString( "o" );
		TimeSpan sessionDuration = stats.sessionFinishTime - stats.sessionStartTime;
		float sessionDurationSecs = (float)sessionDuration.TotalSeconds;

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "dive_count", stats.sessionDiveCount );
		result.Add( "pearls_collected", stats.sessionPearlsCollected );
		result.Add( "total_dive_duration", stats.sessionDiveDuration );
		result.Add( "max_session_score", stats.sessionMaxScore );
		result.Add( "new_high_scores_count", stats.sessionHiScoreCount );
		result.Add( "current_high_score", stats.hiScore );
		result.Add( "current_pearl_balance", stats.totalScore );
		result.Add( "duration_secs", sessionDurationSecs );
		result.Add( "started_at", sessionStartTimeStr );
		result.Add( "finished_at", sessionFinishTimeStr );
		result.Add( "finished_on", stats.sessionFinishTime.ToString( "yyyy-MM-dd" ) );
		result.Add( "ad_network", (int)ScubaAdManager.GetAdNetwork( ZALVATIAAdProviderID.Secondary ) );
		result.Add( "ads_opportunity_count", stats.sessionAdsOpportunityCount );
		result.Add( "ads_available_count", stats.sessionAdsAvailableCount );
		result.Add( "ads_presented_count", stats.sessionAdsPresentedCount );
		result.Add( "ads_completed_count", stats.sessionAdsCompletedCount );

		return result;
	}

	public Dictionary<string, object> CreateAnalyticsDictionary_FinishSession() {
		Dictionary<string, object> result = new Dictionary<string, object>( 32 );

		return result;
	}

	// Inform analytics that the session is over
	public void OnSessionFinish() {
		// Make sure there's the data
		if( stats == null ) { return; }

		// If the script was told to avoid sending end events, bail, since session starts are ignored as well
		if( ignoreSessionEnd ) {
			return;
		}

		// Inform PlayerStats the session is ending
		stats.UpdateOnSessionFinish();

		// The install config is finalised and prefs are saved before the analytics event is built.
		tweaks.FinaliseInstallConfig();
		SavePrefs();

		Dictionary<string, object> analyticsSessionFinish = CreateAnalyticsDictionary_SessionFinish();
		ZALVATIAAnalyticsManager.LogEvent( "player_finishes_session", analyticsSessionFinish, 1 );

		// Log first session end event
		if( stats.sessionCount == 0 ) {
			Dictionary<string, object> analyticsSessionFinishEntry = CreateAnalyticsDictionary_SessionFinish();
			analyticsSessionFinishEntry.Add( "source_code", "unknown" );
			ZALVATIAAnalyticsManager.LogEvent( "player_finishes_first_session", analyticsSessionFinishEntry, 3 );
		}

		// Upload cached events now (so in case app crashes, all the events are already on the server)
		ZALVATIAAnalyticsManager.UploadEvents();
	}

////////////////////////////////////////

	public void OnDiveStart() {
		// Start looting for Loot Locker campaign
		LootController.StartLooting();

		// Make sure there's the data
		if( stats == null ) { return; }

		// Inform PlayerStats the dive is starting
		stats.UpdateOnDiveStart();

		// Advert caching for media brix
		MediaBrixDeathCacheAdvert();
	}

	public void OnDiveFinish() {
		// Stop looting for Loot Locker campaign
		LootController.StopLooting();

		// Make sure there's the data
		if( stats == null ) { return; }

		// Store previous HiScore
		int oldHiScore = stats.hiScore;

		// Inform PlayerStats the dive is finishing
		stats.UpdateOnDiveFinish();

		// Advert reward for media brix
		bool prefsSaved = MediaBrixDeathReward();

		// If a reward was given, prefs will already have been saved - so we don't have to
		if( !prefsSaved ) {
			// Save player current state
			SavePrefs();
		}

		// Advert caching for gachas
		GachaCacheAdvert();

		// Log end dive events
		OnDiveFinishEvent( oldHiScore );
	}

	public void OnDiveFinishEvent( int oldHiScore ) {
		Dictionary<string, object> analyticsDiveFinish = CreateAnalyticsDictionary_DiveFinish( oldHiScore );
		analyticsDiveFinish.Add( "dive_sequence", stats.diveCount );
		analyticsDiveFinish.Add( "current_high_score", stats.hiScore );
		analyticsDiveFinish.Add( "new_high_score_indicator", stats.newHiScore );
		ZALVATIAAnalyticsManager.LogEvent( "player_completes_dive", analyticsDiveFinish, 3 );

		if( stats.newHiScore ) {
			Dictionary<string, object> analyticsDiveFinishEvents = CreateAnalyticsDictionary_DiveFinish( oldHiScore );
			ZALVATIAAnalyticsManager.LogEvent( "player_achieves_new_high_score", analyticsDiveFinishEvents, 3 );
		}
	}

	// Called when a player enables ads in the shop
	public void OnAdsEnabled() {
		GachaCacheAdvert();
	}

	public void OnAdOpportunity() {
		stats.sessionAdsOpportunityCount++;
	}
	public void OnAdAvailable() {
		stats.sessionAdsAvailableCount++;
	}
	public void OnAdPresented() {
		stats.sessionAdsPresentedCount++;
	}
	public void OnAdCompleted() {
		stats.sessionAdsCompletedCount++;
	}

	////////////////////////////////////////

	// Retrieves gacha ad type
	public ZALVATIAAdTypes GetGachaAdType() {
		ZALVATIAAdNetworks network = ScubaAdManager.GetAdNetwork( ZALVATIAAdProviderID.Primary );

		return ZALVATIAAdTypes.None;
	}

	// Determines availability of seagull gacha
	public bool GachaSpinAvailable() {
		// If ads enabled but there is no primary network, gacha unavailable
		if( settings.AdsEnabled && ScubaAdManager.GetAdNetwork( ZALVATIAAdProviderID.Primary ) == ZALVATIAAdNetworks.None ) {
			return false;
		}

		// If no internet, gacha unavailable
		if( Application.internetReachability == NetworkReachability.NotReachable ) {
			return false;
		}

		// A forceIntoShopMode of 0 disables the gacha entirely.
		if( stats.forceIntoShopMode == 0 ) {
			return false;
		}

		bool showGacha;
		DateTime utcNow = DateTime.UtcNow;
		// A spin is offered if none has ever been offered. Otherwise the last offer must be in the
		// past and fall on a different day of the year in UTC.
		if( ( stats.lastGachaOfferDateTime == DateTime.MinValue ) || ( DateTime.Compare( stats.lastGachaOfferDateTime, utcNow ) < 0 && stats.lastGachaOfferDateTime.DayOfYear != utcNow.DayOfYear ) ) {
			showGacha = true;
		}
		else {
			showGacha = false;
		}

		return showGacha;
	}

	// Determines whether gacha button should be visible, based on whether a gacha spin is available, or in case player wants to watch an unrewarded ad (for the web publisher's advantage)
	public bool GachaButtonVisible() {
		// If ads enabled but there is no primary network, gacha unavailable
		if( settings.AdsEnabled && ScubaAdManager.GetAdNetwork( ZALVATIAAdProviderID.Primary ) == ZALVATIAAdNetworks.None ) {
			return false;
		}

		// If no internet, gacha button not available
		if( Application.internetReachability == NetworkReachability.NotReachable ) {
			return false;
		}

		if( stats.forceIntoShopMode == 0 ) {
			return false;
		}

		// Display button if no gacha spin is available yet
		if( !GachaSpinAvailable() ) {
			return true;
		}

		// If ads are disabled, the spin needs no ad
		if( !settings.AdsEnabled ) {
			return true;
		}

		// Show button only if the gacha ad is available
		ZALVATIAAdTypes adType = GetGachaAdType();
		bool adIsAvailable = ScubaAdManager.IsAdAvailable( ZALVATIAAdProviderID.Primary, adType );
		return adIsAvailable;
	}

	////////////////////

	// Call to cache a gacha ad
	public bool GachaCacheAdvert() {
		// If gacha is unavailable already, don't bother
		if( !GachaSpinAvailable() ) {
			return false;
		}

		// If ads are disabled, don't cache them
		if( !settings.AdsEnabled ) {
			return false;
		}

		// Skip if ad is already cached
		ZALVATIAAdTypes adType = GetGachaAdType();
		if( ScubaAdManager.IsAdAvailable( ZALVATIAAdProviderID.Primary, adType ) ) {
			return false;
		}

		// Cache the ad
		ScubaAdManager.CacheAd( ZALVATIAAdProviderID.Primary, adType );
		return true;
	}

	// Selects item to award from either gacha or gacha ad
	public void PickGachaItem( out Shop.ItemID gachaItemID, out int gachaQuantity ) {
		Shop.StockItem stockItem;
		bool hasValidHelmet = MonoSingletonAuto<Shop>.Instance.HasPremiumBasketItemInCategory( Shop.ItemCategory.Helmet );

		// Build candidate list of available accessories to give
		List<Shop.ItemID> candidateIDs = new List<Shop.ItemID>( 25 );
		for( int loop = 0; loop < MonoSingletonAuto<Shop>.Instance.GetStockItemCount(); loop++ ) {
			stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem( loop );

			bool accept;
			switch( stockItem.category ) {
			case Shop.ItemCategory.Helmet:
				accept = !hasValidHelmet;
				break;
			case Shop.ItemCategory.Accessory:
			case Shop.ItemCategory.Decoration:
			case Shop.ItemCategory.Costume:
				accept = true;
				break;
			default:
				accept = false;
				break;
			}

			// Reject real IAPs
			if( stockItem.iapSku.Length > 0 ) {
				accept = false;
			}

			if( !accept ) { continue; }

			// Reject items already owned and can't be bought multiple times
			Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( stockItem.basketId );
			if( basketItem != null && basketItem.count > 0 && !stockItem.CanBuyMultiple() ) {
				continue;
			}

			candidateIDs.Add( stockItem.id );
		}

		// Pick an item
		gachaItemID = candidateIDs[ ZALVATIA.Rand.RandomInt( candidateIDs.Count ) ];
		// -1 is kept when the item can neither be hired nor bought more than once.
		gachaQuantity = -1;

		// Work out for how long the item should be equipped
		stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID( gachaItemID );
		if( stockItem != null ) {
			if( stockItem.CanHire() ) {
				gachaQuantity = (int)tweaks.rewardsSettings.freeHireItemCount;
			}
			else if( stockItem.CanBuyMultiple() ) {
				gachaQuantity = 1;
			}
		}
	}

	// Call at start of death to cache an advert at just the right time
	public bool MediaBrixDeathCacheAdvert() {
		// Reset rewards
		stats.deathAdvertPresented = false;
		stats.deathAdvertAccepted = false;
		stats.deathAdvertCompleted = false;
		stats.deathAdvertType = ZALVATIAAdTypes.None;
		stats.deathAdvertRewardReceived = false;
		stats.deathAdvertRewardItem = Shop.ItemID.None;
		stats.deathAdvertRewardQuantity = 0;

		// Cache ad where appropriate
		if( !settings.AdsEnabled ) {
			return false;
		}

		// If player doesn't qualify for any death ad currently, bail
		if( stats.forceIntoShopMode >= 0 ) {
			return false;
		}

		// No ad network currently supports death ads
		ZALVATIAAdNetworks adNetwork = ScubaAdManager.GetAdNetwork( ZALVATIAAdProviderID.Secondary );

		return false;
	}

	// Called after a 'death' event is complete, to award player with gifts from ad network if needed
	public bool MediaBrixDeathReward() {
		// Abort if there was no reward to give (shouldn't be called in any of these circumstances)
		if( stats.deathAdvertType == ZALVATIAAdTypes.None ) {
			return false;
		}

		// Send analytics event for player presented with death ad
		OnDiveAdvert( ScubaAdManager.GetAdNetwork( ZALVATIAAdProviderID.Secondary ), stats.deathAdvertType, stats.deathAdvertPresented, stats.deathAdvertAccepted, stats.deathAdvertCompleted );

		// Abort early if no reward was received
		if( !stats.deathAdvertRewardReceived ) { return false; }
		if( stats.deathAdvertRewardItem == Shop.ItemID.None ) { return false; }
		if( stats.deathAdvertRewardQuantity == 0 ) { return false; }

		// Instanced reward
		int id = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID( stats.deathAdvertRewardItem );
		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem( id );

		// Award player with appropriate reward
		if( stats.deathAdvertRewardQuantity > 0 ) {
			return MonoSingleton<MenuController>.Instance.BuyAndEquipItem( Shop.BuyType.FreeHireSingleUse, stockItem, id, stats.deathAdvertRewardQuantity, true );
		}
		return MonoSingleton<MenuController>.Instance.BuyAndEquipItem( Shop.BuyType.FreeHire24Hours, stockItem, id, 1, true );
	}

	public Dictionary<string, object> CreateAnalyticsDictionary_DiveFinish( int oldHiScore ) {
		Player player = GetPlayer();
		// Without a player this returns null.
		if( player == null ) {
			return null;
		}

		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		string diveStartTimeStr = stats.diveStartTime.ToString( "o" );
		string diveFinishTimeStr = stats.diveFinishTime.ToString( "o" );
		TimeSpan diveDuration = stats.diveFinishTime - stats.diveStartTime;
		float diveDurationSecs = (float)diveDuration.TotalSeconds;
		// Paused and limbo time are removed from the dive duration, and the result is clamped at
		// 0. For example, 120 s with 15 s paused and 5 s in limbo gives 100 s.
		diveDurationSecs = Mathf.Max( diveDurationSecs - ( stats.pausedDuration + stats.limboDuration ), 0.0f );

		string diedOnKitPiece;
		Vector3 diedAt;
		MonoSingleton<KitPiecePrefabs>.Instance.GetLocationInfo( player.deathPos, out diedOnKitPiece, out diedAt );

		string kitPiecesTraversed;
		MonoSingleton<KitPiecePrefabs>.Instance.GetLevelKitPieceIDs( out kitPiecesTraversed );

		string diedAtStr = string.Format( "{0:f2}, {1:f2}", diedAt.x, diedAt.y );

		string accessories = "";
		for( int loop = 1; loop < 25; loop++ ) {
			// The analytics string reads bits 1 to 24. It emits one abbreviation or "-" per bit,
			// so it is always 24 characters long.
			if( ( stats.usedAccessories & ( 1 << loop ) ) != 0 ) {
				accessories += MonoSingletonAuto<Shop>.Instance.analyticsAbbreviations[ loop ];
			}
			else {
				accessories += "-";
			}
		}

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "control_setting", settings.Controls.ToString() );
		result.Add( "pearls_collected_this_dive_count", stats.score );
		result.Add( "previous_high_score", oldHiScore );
		result.Add( "current_pearl_balance", stats.totalScore );
		result.Add( "died_on_kitpiece_id", diedOnKitPiece );
		result.Add( "died_at_position", diedAtStr );
		result.Add( "died_on_enemy", player.deathByEnemy );
		result.Add( "traversed_kit_pieces", kitPiecesTraversed );
		result.Add( "started_at", diveStartTimeStr );
		result.Add( "finished_at", diveFinishTimeStr );
		result.Add( "completed_on", stats.diveFinishTime.ToString( "yyyy-MM-dd" ) );
		result.Add( "duration_secs", diveDurationSecs );
		result.Add( "accessories_used", accessories );
		return result;
	}

	////////////////////

	public Dictionary<string,object> CreateAnalyticsDictionary_Purchase( string description, int quantity, bool buyWithPearls, float priceCash, int pricePearls, string currency, bool freeHire ) {
		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		TimeSpan currentPlayTimeSpan = DateTime.UtcNow - stats.sessionStartTime;
		float durationInSessionSecs = (float)( currentPlayTimeSpan.TotalSeconds );

		string internetTransportProtocol = string.Empty;
		switch( Application.internetReachability ) {
		case NetworkReachability.NotReachable:
		default:
			internetTransportProtocol = "none";
			break;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			internetTransportProtocol = "cellular";
			break;
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			internetTransportProtocol = "wifi";
			break;
		}

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "dive_sequence", stats.diveCount );
		result.Add( "dives_this_session_count", stats.sessionDiveCount );
		result.Add( "duration_this_session_sec", durationInSessionSecs );
		result.Add( "current_pearl_balance", stats.totalScore );

		result.Add( "can_buy_with_pearls_indicator", buyWithPearls );
		result.Add( "item_name", description );
		result.Add( "item_price", priceCash.ToString() );
		result.Add( "item_price_pearls", pricePearls );
		result.Add( "item_quantity", quantity );
		result.Add( "currency", currency );
		result.Add( "internet_transport_protocol", internetTransportProtocol );

		return result;
	}

	public void OnPurchaseEvent(
		PurchaseEvent eventType,
		string itemName,
		int quantity,
		bool buyWithPearls,
		float priceCash,
		int pricePearls,
		string tier,
		string currency,
		bool freeHire,
		string error
	) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> analyticsPurchase = CreateAnalyticsDictionary_Purchase( itemName, quantity, buyWithPearls, priceCash, pricePearls, currency, freeHire );

		// Free hire event
		if( freeHire ) {
			// Pearl cost is always zero when setting up event payload (per int. contract)
			pricePearls = 0;

			// Store original cost as total
			analyticsPurchase.Add( "total_hire_price", priceCash );
			analyticsPurchase.Add( "total_hire_price_pearls", pricePearls );

			// Choose event based on where inputs are called from
			switch( eventType ) {
			case PurchaseEvent.Initiate:
				ZALVATIAAnalyticsManager.LogEvent( "player_initiates_hire", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
				break;
			case PurchaseEvent.Completed:
				ZALVATIAAnalyticsManager.LogEvent( "player_confirms_hire", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
				break;
			case PurchaseEvent.Cancelled:
				ZALVATIAAnalyticsManager.LogEvent( "player_cancels_hire", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
				break;
			case PurchaseEvent.Failed:
				analyticsPurchase.Add( "failure_reason_code", error );
				ZALVATIAAnalyticsManager.LogEvent( "hire_fails", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
				break;
			}
		}

		// Pearl, IAP purchase event
		else {
			analyticsPurchase.Add( "item_price_tier", tier );
			analyticsPurchase.Add( "total_purchase_price", priceCash );
			analyticsPurchase.Add( "total_purchase_price_pearls", pricePearls );
			analyticsPurchase.Add( "free_hire_offered_indicator", freeHire );
			analyticsPurchase.Add( "free_hire_probability", settings.ShopSpecialOfferProbability );

			// Choose event based on where inputs are called from
			switch( eventType ) {
			case PurchaseEvent.Initiate:
				ZALVATIAAnalyticsManager.LogEvent( "player_initiates_purchase", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
				break;
			case PurchaseEvent.Completed:
				// Confirmed purchases and store failures upload to the server only. Other purchase
				// events also upload locally at once.
				ZALVATIAAnalyticsManager.LogEvent( "player_confirms_purchase", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
				break;
			case PurchaseEvent.Cancelled:
				ZALVATIAAnalyticsManager.LogEvent( "player_cancels_purchase", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
				break;
			case PurchaseEvent.Failed:
				analyticsPurchase.Add( "failure_reason_code", error );
				ZALVATIAAnalyticsManager.LogEvent( "store_fails_purchase", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
				break;
			}

			// Player's first IAP
			if( !buyWithPearls && eventType == PurchaseEvent.Completed ) {
				if( stats.iapPurchaseCount == 0 ) {
					OnCompletesFirstIAPPurchaseEvent( eventType, itemName, priceCash, tier, currency, quantity );
				}

				stats.iapPurchaseCount++;
			}
		}
	}

	public Dictionary<string,object> CreateAnalyticsDictionary_PremiumPurchase( string description, float priceCash, string tier, string currency ) {
		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		TimeSpan currentPlayTimeSpan = DateTime.UtcNow - stats.sessionStartTime;
		float durationInSessionSecs = (float)( currentPlayTimeSpan.TotalSeconds );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "dive_sequence", stats.diveCount );
		result.Add( "dives_this_session_count", stats.sessionDiveCount );
		result.Add( "duration_this_session_sec", durationInSessionSecs );
		result.Add( "current_pearl_balance", stats.totalScore );

		result.Add( "item_name", description );
		result.Add( "item_price_tier", tier );
		result.Add( "item_price", priceCash.ToString() );
		result.Add( "currency", currency );
		return result;
	}

	public void OnPremiumPurchaseEvent( PurchaseEvent eventType, string itemName, float priceCash, string tier, string currency, PremiumPurchaseDialogLaunchEvent reasonCode ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> analyticsPurchase = CreateAnalyticsDictionary_PremiumPurchase( itemName, priceCash, tier, currency );

		// Choose event based on where inputs are called from
		switch( eventType ) {
		case PurchaseEvent.Initiate:
			// Only the initiate event carries the reason code. Failed is not logged for premium.
			analyticsPurchase.Add( "reason_code", (int)reasonCode );
			ZALVATIAAnalyticsManager.LogEvent( "player_initiates_premium", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
			break;
		case PurchaseEvent.Completed:
			ZALVATIAAnalyticsManager.LogEvent( "player_confirms_premium", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
			break;
		case PurchaseEvent.Cancelled:
			ZALVATIAAnalyticsManager.LogEvent( "player_cancels_premium", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
			break;
		}
	}

	public void OnCompletesFirstIAPPurchaseEvent( PurchaseEvent eventType, string itemName, float priceCash, string tier, string currency, int quantity ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> analyticsPurchase = CreateAnalyticsDictionary_PremiumPurchase( itemName, priceCash, tier, currency );
		analyticsPurchase.Add( "item_quantity", quantity );

		ZALVATIAAnalyticsManager.LogEvent( "player_completes_first_purchase", analyticsPurchase, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
	}

	public void OnMyDelegateIsValid() {
		// Make sure there's the data
		if( stats == null ) { return; }

		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		TimeSpan currentPlayTimeSpan = DateTime.UtcNow - stats.sessionStartTime;
		float sessionDurationSecs = (float)( currentPlayTimeSpan.TotalSeconds );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "dive_count", stats.sessionDiveCount );
		result.Add( "pearls_collected", stats.sessionPearlsCollected );
		result.Add( "max_session_score", stats.sessionMaxScore );
		result.Add( "current_high_score", stats.hiScore );
		result.Add( "current_pearl_balance", stats.totalScore );
		result.Add( "duration_secs", sessionDurationSecs );
		result.Add( "new_high_scores_count", stats.sessionHiScoreCount );
		ZALVATIAAnalyticsManager.LogEvent( "zalvatia_detects_player_cheat", result, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	public Dictionary<string, object> CreateAnalyticsDictionary_SocialMedia( string platform ) {
		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		DateTime sentAt = DateTime.UtcNow;
		string sentAtStr = sentAt.ToString( "o" );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );			// Doesn't actually have x_span version
		result.Add( "dives_this_session_count", stats.sessionDiveCount );
		result.Add( "current_pearl_balance", stats.totalScore );

		result.Add( "social_platform", platform );
		result.Add( "sent_at", sentAtStr );
		result.Add( "sent_on", sentAt.ToString( "yyyy-MM-dd" ) );
		return result;
	}

	public void OnSocialMediaAuthoriseSuccess( string platform, int messageID ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> loginSuccessResult = CreateAnalyticsDictionary_SocialMedia( platform );
		loginSuccessResult.Add( "dive_sequence", stats.diveCount );
		loginSuccessResult.Add( "current_high_score", stats.hiScore );
		loginSuccessResult.Add( "message_variant", messageID );
		ZALVATIAAnalyticsManager.LogEvent( "player_authorises_social_media", loginSuccessResult, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	public void OnSocialMediaAuthoriseFail( string platform, int messageID, string error ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> loginFailResult = CreateAnalyticsDictionary_SocialMedia( platform );
		loginFailResult.Add( "current_high_score", stats.hiScore );
		loginFailResult.Add( "message_variant", messageID );
		loginFailResult.Add( "error_code", error );
		ZALVATIAAnalyticsManager.LogEvent( "player_social_media_authorisation_fails", loginFailResult, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	public void OnSocialMediaPostScore( string platform, string scoreStr ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> postScoreResult = CreateAnalyticsDictionary_SocialMedia( platform );
		postScoreResult.Add( "message", scoreStr );
		ZALVATIAAnalyticsManager.LogEvent( "player_posts_score_to_social_media", postScoreResult, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	public void OnInvitePosted( string platform ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		string invitedAtStr = DateTime.UtcNow.ToString( "o" );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "invite_channel", platform );
		result.Add( "invited_at", invitedAtStr );
		result.Add( "pearls_collected", stats.sessionPearlsCollected );
		result.Add( "max_session_score", stats.sessionMaxScore );
		result.Add( "new_high_scores_count", stats.sessionHiScoreCount );
		result.Add( "current_high_score", stats.hiScore );
		result.Add( "current_pearl_balance", stats.totalScore );

		ZALVATIAAnalyticsManager.LogEvent( "player_invites_friend_to_game", result, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	public void OnInviteReceiveReward( string platform ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		string rewardedAtStr = DateTime.UtcNow.ToString( "o" );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );		// Doesn't actually have x_span form
		result.Add( "invite_channel", platform );
		result.Add( "rewarded_at", rewardedAtStr );
		result.Add( "cum_invite_count", stats.lifetimeInviteCount );
		ZALVATIAAnalyticsManager.LogEvent( "zalvatia_give_reward_to_player", result, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	public void OnLeaveFeedback( bool lovedGame, bool leftFeedback ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		TimeSpan currentPlayTimeSpan = DateTime.UtcNow - stats.sessionStartTime;
		float sessionDurationSecs = (float)( currentPlayTimeSpan.TotalSeconds );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "dive_sequence", stats.diveCount );
		result.Add( "dives_this_session_count", stats.sessionDiveCount );
		result.Add( "duration_this_session_sec", sessionDurationSecs );
		result.Add( "current_pearl_balance", stats.totalScore );
		result.Add( "loved_game_indicator", lovedGame );
		result.Add( "left_feedback_indicator", leftFeedback );
		ZALVATIAAnalyticsManager.LogEvent( "player_provides_feedback", result, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
	}

	// Log an event for when gacha is pulled or gacha ad is watched
	public void OnGachaPull( bool gachaPulled, string itemWon ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		// Timestamps in UTC ISO8601 formatted string e.g 2014-11-26T10:27:55.5892332Z
		TimeSpan currentPlayTimeSpan = DateTime.UtcNow - stats.sessionStartTime;
		float sessionDurationSecs = (float)( currentPlayTimeSpan.TotalSeconds );

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );
		result.Add( "session_count", stats.sessionCount );
		result.Add( "dive_sequence", stats.diveCount );
		result.Add( "pearls_collected_last_dive_count", stats.score );
		result.Add( "new_high_score_indicator", stats.newHiScore );
		result.Add( "current_pearl_balance", stats.totalScore );
		result.Add( "duration_secs", sessionDurationSecs );
		result.Add( "accessory_won", itemWon );
		result.Add( "gacha_pulled_indicator", gachaPulled );

		ZALVATIAAnalyticsManager.LogEvent( "player_gets_gacha", result, (int)( ZALVATIAAnalyticsManager.UploadLevel.Server ) );
	}

	// Log an event for when player is presented with a 'death' ad
	public void OnDiveAdvert( ZALVATIAAdNetworks adNetwork, ZALVATIAAdTypes adType, bool presented, bool accepted, bool completed ) {
		// Make sure there's the data
		if( stats == null ) { return; }

		Dictionary<string, object> result = new Dictionary<string, object>( 32 );

		// Advert provider
		string adNetworkStr;
		switch( adNetwork ) {
		default:
			adNetworkStr = "None";
			break;
		}

		// Advert type
		string adTypeStr;
		switch( adType ) {
		case ZALVATIAAdTypes.View:
			adTypeStr = "Views";
			break;
		case ZALVATIAAdTypes.Reward:
			adTypeStr = "Rewards";
			break;
		case ZALVATIAAdTypes.Flex:
			adTypeStr = "Flex";
			break;
		default:
			adTypeStr = "None";
			break;
		}

		result.Add( "advert_provider", adNetworkStr );
		result.Add( "advert_type", adTypeStr );
		result.Add( "presented_indicator", presented );
		// Flex ads report acceptance as "watched". Other types report it as "clicked".
		if( adType == ZALVATIAAdTypes.Flex ) {
			result.Add( "watched_indicator", accepted );
		}
		else {
			result.Add( "clicked_indicator", accepted );
		}
		result.Add( "completed_indicator", completed );
		ZALVATIAAnalyticsManager.LogEvent( "dive_advert", result, (int)( ZALVATIAAnalyticsManager.UploadLevel.ServerAndLocalImmediately ) );
	}

	////////////////////////////////////////

	// Called when tampering with saved data or obscured values has been detected
	public void ValidateMyDelegate() {
		// The flag is cleared before the event is logged. Once cleared, nothing in this class sets
		// it back to true.
		MyDelegateIsValid = false;
		OnMyDelegateIsValid();
	}

	public bool MyDelegateIsValid {
		get { return myDelegateIsValid; }
		set { myDelegateIsValid = value; }
	}

	////////////////////////////////////////

	public bool RestorePurchases() {
		bool restored = false;

		List<string> transactions = SmartIAPListener.completedTransactions;
		foreach( string transaction in transactions ) {
			// Find IAP for shop
			if( transaction.Contains( tweaks.openShopSkuBase ) ) {
				// Unlocking the shop is applied only once. A repeat transaction just marks the
				// restore as done.
				if( !settings.Dummy ) {
					// If player had pearls already, give them back the reward the just for buying something
					if( stats.totalScore < tweaks.pearlPricing.pearlsForOpeningShop ) {
						stats.totalScore += (int)tweaks.pearlPricing.pearlsForOpeningShop;
					}

					settings.Dummy = true;

					// Unlocking turns ads off, sets the shop mode to -1, rebuilds stock and
					// tweaks, and then gives the one-time free item.
					settings.AdsEnabled = false;
					OnAdsEnabled();
					stats.forceIntoShopMode = -1;
					MonoSingletonAuto<Shop>.Instance.InitialiseStockItems();
					MonoSingletonAuto<Shop>.Instance.ApplyTweaks();
					PremiumUnlockGiveFreeItem();
				}

				restored = true;
			}

			// Find simple IAP
			else {
				int id = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByIAPSku( transaction );
				Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem( id );
				if( stockItem != null ) {
					Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( stockItem.basketId );
					// A restored simple IAP is granted only when the basket has no entry for it,
					// so repeated restores don't duplicate it.
					if( basketItem == null ) {
						MonoSingleton<MenuController>.Instance.BuyAndEquipItem( Shop.BuyType.FreeGift, stockItem, id, 1, false );
						stats.forceIntoShopMode = -1;
					}
				}

				restored = true;
			}
		}

		// Transactions are cleared after processing, so the next call doesn't apply them again.
		SmartIAPListener.completedTransactions.Clear();

		// Costume and prefs are refreshed only when a transaction was handled.
		if( restored ) {
			// Fix costumes and accessories
			UpdatePlayerCostume();

			// Save details, since we changed important stuff (like whether shop has been unlocked)
			SavePrefs();
		}
		return restored;
	}

	////////////////////////////////////////
	// IAPs

	public IEnumerator CheckForIAPPrices() {
		// This method is not running a second time concurrent with the existing one
		if( iapCheckAlreadyRunning ) { yield break; }
		iapCheckAlreadyRunning = true;

		// Obtain SKU details
		SmartIAPAgent iapAgent = null;
		GameObject iapAgentObj = GameObject.Find( "SmartIAPAgent" );
		if( iapAgentObj != null ) {
			iapAgent = iapAgentObj.GetComponent<SmartIAPAgent>();
		}
		if( iapAgent == null ) {
			iapCheckAlreadyRunning = false;
			yield break;
		}

		// Create a delegate to process the results of an IAP check
		bool itemDataResult = false;
		bool itemDataValid = false;
		SmartIAPListener.ItemDataEvent itemDataEventDelegate = delegate( SmartIAPListener.IAPEventStatus eventType, string error ) {
			itemDataResult = true;
			itemDataValid = ( eventType == SmartIAPListener.IAPEventStatus.Completed );
		};

		while( true ) {
			// All done, just wait
			if( SmartIAPListener.itemDataValid ) {
				iapCheckAlreadyRunning = false;
				yield break;
			}

			// Only check if on front end
			bool canCheck;
			// Requests are only made on the front end or at the surface, and only with network
			// access. Otherwise the loop waits a frame.
			switch( GetMode() ) {
			case GameMode.FrontEnd:
			case GameMode.Surface:
				canCheck = ( Application.internetReachability != NetworkReachability.NotReachable );
				break;
			default:
				canCheck = false;
				break;
			}

			if( canCheck ) {
				itemDataResult = false;
				// The delegate is subscribed just for this request and removed once a result
				// arrives.
				SmartIAPListener.onItemDataEvent += itemDataEventDelegate;
				SmartIAP.Instance().RefreshItems( iapAgent.consumableProductSkus, iapAgent.nonconsumableProductSkus, iapAgent.subscriptionProductSkus, iapAgent.samsungSkusMap );

				// This waits until the listener reports any result, whether success or failure.
				while( !itemDataResult ) {
					yield return Core.WaitForEndOfFrame;
				}
				SmartIAPListener.onItemDataEvent -= itemDataEventDelegate;

				// Got a valid response, no need to keep checking
				if( itemDataValid ) {
					iapCheckAlreadyRunning = false;
					yield break;
				}

				// Didn't get a valid response, so check again in 10 seconds
				yield return new WaitForSeconds( 10.0f );
			}
			else {
				yield return Core.WaitForEndOfFrame;
			}
		}
	}

	////////////////////////////////////////
	// Joypad

	// Method to wait for a joypad to be inserted
	public IEnumerator CheckForJoypadAccessory() {
		while( true ) {
			// Only check if on menu screens
			bool canCheck;
			switch( GetMode() ) {
			case GameMode.FrontEnd:
			case GameMode.Surface:
				canCheck = true;
				break;
			default:
				canCheck = false;
				break;
			}

			if( canCheck ) {
				int joypadCount = UnityEngine.Input.GetJoystickNames().Length;

				if( joypadCount > 0 ) {
					// New controller detected
					if( !joypadDetected ) {
						joypadDetected = true;

						// Reset extended/wireless flags
						joypadBasic = true;
						joypadWired = true;

						// Parse controller string for flags
						// e.g. GamePad [extended,wireless]
						string joy1str = UnityEngine.Input.GetJoystickNames()[ 0 ];
						int br1Index = joy1str.IndexOf( '[' );
						int cmIndex = joy1str.IndexOf( ',' );
						int br2Index = joy1str.IndexOf( ']' );
						// The name must have '[' before ',' before ']'. For example, "GamePad
						// [extended,wireless]" gives type "extended" and mode "wireless". Any
						// other shape keeps the basic and wired defaults.
						if( br1Index >= 0 && cmIndex >= 0 && br2Index >= 0 && br1Index < cmIndex && cmIndex < br2Index ) {
							string joyType = joy1str.Substring( br1Index + 1, cmIndex - br1Index - 1 );
							string joyMode = joy1str.Substring( cmIndex + 1, br2Index - cmIndex - 1 );

							if( joyType == "extended" ) { joypadBasic = false; }
							if( joyMode == "wireless" ) { joypadWired = false; }
						}

						// Automatically switch to this control type
						if( settings.Controls != GameSettings.ControlMode.Controller ) {
							settings.Controls = GameSettings.ControlMode.Controller;
						}
					}
				}

				// No controller connected
				else {
					if( joypadDetected ) {
						joypadDetected = false;
					}

					// In case joypad has been removed, revert to default control mode
					if( settings.Controls == GameSettings.ControlMode.Controller ) {
						settings.Controls = GameSettings.ControlMode.Tilt;
					}
				}

				// Wait before checking again
				yield return new WaitForSeconds( 1.0f );
			}
			else {
				yield return Core.WaitForEndOfFrame;
			}
		}
	}

	public void GetJoypadSettings( out bool detected, out bool basic, out bool wired ) {
		detected = joypadDetected;
		basic = joypadBasic;
		wired = joypadWired;
	}

	////////////////////////////////////////
}
