/*
 * Runs the settings menu: music, control scheme, ad toggles, FB login, support page and purchase
 * restore. Begin builds the menu at once when a score card is active; otherwise it creates a score
 * card and lets Update count down scorecardWaitTimer before SetupMenu builds it. Button handlers
 * change GameController settings and set settingsChanged. End saves prefs only if that flag is
 * set, then DestroyMenu removes every mapping and the restore-event subscription made in
 * SetupMenu.
 */
using UnityEngine;

public class MenuMode_Settings : MenuLogicMode
{
	public UIButton uiButtonCancel						= null;
	public UIButton uiButtonBack							= null;

	public UIButton uiButtonMusicOn						= null;
	public UIButton uiButtonMusicOff						= null;

	public UIButton uiButtonTilt							= null;
	public UIButton uiButtonTouch							= null;
	public UIButton uiButtonJoypad						= null;

	public UIButton uiButtonAdsOn							= null;
	public UIButton uiButtonAdsOff						= null;

	public UIButton uiButtonFacebook						= null;
	public UIButton uiButtonRestorePurchases				= null;
	public UIButton uiButtonSupport						= null;

	/// <summary>
	/// Set by any handler that edits settings; End saves prefs only when true, and a successful
	/// restore clears it after saving.
	/// </summary>
	public bool				settingsChanged				= false;

	/// <summary>
	/// Seconds left before SetupMenu runs; 0 means the menu was built in Begin or nothing is
	/// pending.
	/// </summary>
	public float			scoreCardTimer				= 0.0f;

	/// <summary>
	/// FB login state the button label was last written for.
	/// </summary>
	public bool				fbLogin						= false;

	public override void Begin(int prevMode)
	{
		base.Begin(prevMode);

		settingsChanged = false;

		if(MonoSingleton<GameController>.Instance.IsScoreCardActive() == true)
		{
			SetupMenu();
			scoreCardTimer = 0.0f;
		}
		else
		{
			MonoSingleton<GameController>.Instance.CreateScoreCard(false);

			scoreCardTimer = MonoSingleton<MenuController>.Instance.scorecardWaitTimer;
		}

		CameraController.SetMode(CameraController.CameraMode.Settings);
	}

	public override void Update()
	{
		// Counts down in frame time; only the frame that crosses zero builds the menu, so
		// SetupMenu runs once per countdown.
		if(scoreCardTimer > 0)
		{
			scoreCardTimer -= Time.deltaTime;

			if(scoreCardTimer <= 0)
			{
				SetupMenu();
			}
		}

		// Escape and both back buttons return to the mode that was active before settings.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			MenuController.SetMode(prevMenuMode);
			return;
		}

		UpdateButtons();
		UpdateAds();
	}

	public void UpdateButtons()
	{
		if(uiButtonFacebook != null)
		{
			// Relabels the FB button only when the login state differs from fbLogin.
			if(fbLogin != FB.IsLoggedIn)
			{
				UITextBlock	uiTextBlock	= Helper.FindInChildren<UITextBlock>	(uiButtonFacebook, "TextBlock");

				if(uiTextBlock != null)
				{
					uiTextBlock.Text	= FB.IsLoggedIn ? TextManager.Msg("Settings_Logout") : TextManager.Msg("Settings_Login");
				}

				fbLogin = FB.IsLoggedIn;
			}
		}
	}

	public override void End(int nextMode)
	{
		// Prefs are written once on exit rather than on each button press.
		if(settingsChanged)
		{
			MonoSingleton<GameController>.Instance.SavePrefs();
		}

		DestroyMenu();
	}

	/// <summary>
	/// Builds the UI root and maps all buttons; it returns before mapping or subscribing when no
	/// root is created, matching DestroyMenu's early return.
	/// </summary>
	public void SetupMenu()
	{
		AddUIRoot(false);

		if(uiRoot == null) return;

		EnableUIRoot(true);

		AddButtonMapping(ref uiButtonCancel,					"ButtonCancel",					null,		OnButtonBack_Release, true);
		AddButtonMapping(ref uiButtonBack,						"1ButtonBack",					null,		OnButtonBack_Release, true);

		AddButtonMapping(ref uiButtonMusicOn,					"2ButtonMusicOn",				null,		OnButtonMusicOn_Release, true);
		AddButtonMapping(ref uiButtonMusicOff,					"3ButtonMusicOff",				null,		OnButtonMusicOff_Release, true);

		AddButtonMapping(ref uiButtonTilt,						"5ButtonTilt",					null,		OnButtonTilt_Release, true);
		AddButtonMapping(ref uiButtonTouch,						"6ButtonTouch",					null,		OnButtonTouch_Release, true);
		AddButtonMapping(ref uiButtonJoypad,					"7ButtonJoypad",				null,		OnButtonJoypad_Release, true);

		AddButtonMapping(ref uiButtonAdsOn,						"ButtonAdsOn",					null,		OnButtonAdsOn_Release, true);
		AddButtonMapping(ref uiButtonAdsOff,					"ButtonAdsOff",					null,		OnButtonAdsOff_Release, true);

		AddButtonMapping(ref uiButtonFacebook,					"1ButtonFacebook",				null,		OnButtonFacebook_Release, true);
		AddButtonMapping(ref uiButtonRestorePurchases,			"2ButtonRestorePurchases",		null,		OnButtonRestorePurchases_Release, true);
		AddButtonMapping(ref uiButtonSupport,					"3ButtonSupport",				null,		OnButtonSupport_Release, true);

		bool	joypadDetected	= MonoSingleton<GameController>.Instance.JoypadDetected;

		if(uiButtonJoypad != null)
		{
			// The joypad option is shown only when a joypad is detected; the restore button is
			// always collapsed here.
			uiButtonJoypad.Visibility = joypadDetected ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
		}

		if(uiButtonRestorePurchases != null)
		{
			uiButtonRestorePurchases.Visibility = UIElement.VisibilityType.Collapsed;
		}

		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		UIGrid gridAds = Helper.FindInChildren<UIGrid> (uiRoot, "GridAds");
		if(gridAds != null)
		{
			// The ads grid, like the direct ad toggles in UpdateAds and the ad handlers, depends
			// on Settings.Dummy.
			gridAds.Visibility = gameSettings.Dummy ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
		}

		UpdateMusic();
		UpdateControls();
		UpdateAds();

		// Seeded with the opposite state so UpdateButtons writes the label immediately.
		fbLogin = !FB.IsLoggedIn;
		UpdateButtons();

		// Removed again in DestroyMenu.
		SmartIAPListener.onRestoreEvent	+= OnRestoreEvent;

		UpdateUIRoot();
	}

	public void DestroyMenu()
	{
		if(uiRoot == null) return;

		RemoveButtonMapping(uiButtonCancel,					null,	OnButtonBack_Release, true);
		RemoveButtonMapping(uiButtonBack,					null,	OnButtonBack_Release, true);
		RemoveButtonMapping(uiButtonMusicOn,				null,	OnButtonMusicOn_Release, true);
		RemoveButtonMapping(uiButtonMusicOff,				null,	OnButtonMusicOff_Release, true);
		RemoveButtonMapping(uiButtonTilt,					null,	OnButtonTilt_Release, true);
		RemoveButtonMapping(uiButtonTouch,					null,	OnButtonTouch_Release, true);
		RemoveButtonMapping(uiButtonJoypad,					null,	OnButtonJoypad_Release, true);
		RemoveButtonMapping(uiButtonAdsOn,					null,	OnButtonAdsOn_Release, true);
		RemoveButtonMapping(uiButtonAdsOff,					null,	OnButtonAdsOff_Release, true);
		RemoveButtonMapping(uiButtonFacebook,				null,	OnButtonFacebook_Release, true);
		RemoveButtonMapping(uiButtonRestorePurchases,		null,	OnButtonRestorePurchases_Release, true);
		RemoveButtonMapping(uiButtonSupport,				null,	OnButtonSupport_Release, true);

		RemoveUIRoot(false);

		SmartIAPListener.onRestoreEvent	-= OnRestoreEvent;
	}

	/// <summary>
	/// Each button is passed true when it matches the current setting, so exactly one of the music
	/// pair is marked.
	/// </summary>
	void UpdateMusic()
	{
		UpdateButtonImageSpriteState(uiButtonMusicOn,  MonoSingleton<GameController>.Instance.Settings.CanPlayMusic);
		UpdateButtonImageSpriteState(uiButtonMusicOff, !MonoSingleton<GameController>.Instance.Settings.CanPlayMusic);
	}

	/// <summary>
	/// Passes true only to the button matching Settings.Controls.
	/// </summary>
	void UpdateControls()
	{
		UpdateButtonImageSpriteState(uiButtonTilt,   MonoSingleton<GameController>.Instance.Settings.Controls == GameSettings.ControlMode.Tilt);
		UpdateButtonImageSpriteState(uiButtonTouch,  MonoSingleton<GameController>.Instance.Settings.Controls == GameSettings.ControlMode.Touch);
		UpdateButtonImageSpriteState(uiButtonJoypad, MonoSingleton<GameController>.Instance.Settings.Controls == GameSettings.ControlMode.Controller);
	}

	void UpdateAds()
	{
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;

		// With Dummy set, the two buttons reflect AdsEnabled; otherwise both are passed true, and
		// pressing either opens the premium purchase offer instead.
		if(gameSettings.Dummy == true)
		{
			UpdateButtonImageSpriteState(uiButtonAdsOn,   gameSettings.AdsEnabled);
			UpdateButtonImageSpriteState(uiButtonAdsOff, !gameSettings.AdsEnabled);
		}
		else
		{
			UpdateButtonImageSpriteState(uiButtonAdsOn, true);
			UpdateButtonImageSpriteState(uiButtonAdsOff, true);
		}
	}

	void OnButtonMusicOn_Release(UIControl control)
	{
		MonoSingleton<GameController>.Instance.Settings.CanPlayMusic = true;

		settingsChanged = true;

		UpdateMusic();
	}

	void OnButtonMusicOff_Release(UIControl control)
	{
		MonoSingleton<GameController>.Instance.Settings.CanPlayMusic = false;

		settingsChanged = true;

		UpdateMusic();
	}

	void OnButtonTilt_Release(UIControl control)
	{
		MonoSingleton<GameController>.Instance.Settings.Controls = GameSettings.ControlMode.Tilt;

		settingsChanged = true;

		UpdateControls();
	}

	void OnButtonTouch_Release(UIControl control)
	{
		MonoSingleton<GameController>.Instance.Settings.Controls = GameSettings.ControlMode.Touch;

		settingsChanged = true;

		UpdateControls();
	}

	void OnButtonJoypad_Release(UIControl control)
	{
		MonoSingleton<GameController>.Instance.Settings.Controls = GameSettings.ControlMode.Controller;

		settingsChanged = true;

		UpdateControls();
	}

	void OnButtonAdsOn_Release(UIControl control)
	{
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;

		// With Dummy set, the toggle is applied and OnAdsEnabled is notified. Otherwise the
		// premium purchase dialog opens only when forceIntoShopMode is negative and the tweaks
		// allow a premium purchase; in every other case nothing happens.
		if(gameSettings.Dummy == true)
		{
			gameSettings.AdsEnabled = true;
			MonoSingleton<GameController>.Instance.OnAdsEnabled();
			settingsChanged = true;

			UpdateAds();
		}
		else
		{
			// Normal game, we still allow them to buy when they're no longer in 'forced ad status' mode
			if(playerStats.forceIntoShopMode < 0
				&& gameTweaks.premiumPurchaseAvailable == true)
			{
				MonoSingleton<MenuController>.Instance.premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.TriedChangingAdsSettings;
				MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Initiate);

				MonoSingleton<MenuController>.Instance.ActivatePremiumPurchaseDialog(OnDialogPremiumPurchaseBuy_Release, OnDialogPremiumPurchaseCancel_Release);
			}
		}
	}

	/// <summary>
	/// Same flow as OnButtonAdsOn_Release, with AdsEnabled set to false and the same OnAdsEnabled
	/// notification.
	/// </summary>
	void OnButtonAdsOff_Release(UIControl control)
	{
		GameSettings gameSettings = MonoSingleton<GameController>.Instance.Settings;
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;

		if(gameSettings.Dummy == true)
		{
			gameSettings.AdsEnabled = false;
			MonoSingleton<GameController>.Instance.OnAdsEnabled();
			settingsChanged = true;

			UpdateAds();
		}
		else
		{
			// Normal game, we still allow them to buy when they're no longer in 'forced ad status' mode
			if(playerStats.forceIntoShopMode < 0
				&& gameTweaks.premiumPurchaseAvailable == true)
			{
				MonoSingleton<MenuController>.Instance.premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.TriedChangingAdsSettings;
				MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Initiate);

				MonoSingleton<MenuController>.Instance.ActivatePremiumPurchaseDialog(OnDialogPremiumPurchaseBuy_Release, OnDialogPremiumPurchaseCancel_Release);
			}
		}
	}

	/// <summary>
	/// Reports the dialog as completed, then starts the IAP purchase for openShopSku from tweaks.
	/// </summary>
	bool OnDialogPremiumPurchaseBuy_Release()
	{
		MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Completed);

		GameTweaks  gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		MonoSingleton<MenuController>.Instance.InitiateIAPPurchase(gameTweaks.openShopSku);
		
		return true;
	}

	bool OnDialogPremiumPurchaseCancel_Release()
	{
		MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Cancelled);

		return true;
	}

	void OnButtonBack_Release(UIControl control)
	{
		MenuController.SetMode(prevMenuMode);
	}

	void OnButtonFacebook_Release(UIControl control)
	{
		if(!FB.IsLoggedIn)
		{
			MonoSingleton<MenuController>.Instance.FacebookLogin();
		}
		else
		{
			MonoSingleton<MenuController>.Instance.FacebookLogout();
		}
	}

	void OnButtonSupport_Release(UIControl control)
	{
		GameTweaks gameTweaks = MonoSingleton<GameController>.Instance.Tweaks;

		ZALVATIAWebManager.WebView(gameTweaks.supportURL);
	}

	void OnButtonRestorePurchases_Release(UIControl control)
	{
		SmartIAP.Instance().RestoreCompletedTransactions();
	}

	/// <summary>
	/// Only IAP_COMPLETE is handled. A successful RestorePurchases is saved at once and
	/// settingsChanged is cleared, because the prefs are already written. Either outcome shows an
	/// OK dialog with no callbacks.
	/// </summary>
	void OnRestoreEvent(SmartIAPListener.IAPEventStatus eventType)
	{
		switch(eventType)
		{
			case SmartIAPListener.IAPEventStatus.IAP_COMPLETE:
			{
				if(MonoSingleton<GameController>.Instance.RestorePurchases())
				{
					MonoSingleton<GameController>.Instance.SavePrefs();
					this.settingsChanged = false;

					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("RestorePurchases_Success"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, null, 1.0f, 1.0f);
				}
				else
				{
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("RestorePurchases_Failed"), TextManager.Msg("General_OK"), "Button Stretcher", null, null, null, null, null, 1.0f, 1.0f);
				}

				break;
			}

			default:
			{
				break;
			}
		}
	}
}
