/*
 * Drives the in-game HUD mode. Begin looks up the score, pause and pulse elements under the UI
 * root and maps the pause button. Update runs every frame to refresh scores, pause state and a
 * pulse timeline, and reacts when the player is in limbo. A continue from limbo either spends shop
 * basket tokens through a yes/no dialog or goes through an advert flow. That flow is a small state
 * machine in squarkMode: dialog and ad callbacks only set the next step, and UpdateSquarkMode acts
 * on it on a later frame once no dialog is open, then clears it to None.
 */
using UnityEngine;

public class MenuMode_MainGame : MenuLogicMode
{
	/// <summary>
	/// Pending step of the advert continue flow; each non-None value is consumed once by
	/// UpdateSquarkMode, which then resets it to None.
	/// </summary>
	public enum SquarkMode
	{
		None							= 0,
		DeathAdvertQuestion				= 1,
		DeathAdvertShow					= 2,
		DeathAdvertReward				= 3,
		DeathAdvertRewardContinueToken	= 4
	}

	public UITextBlock			uiTextHiScore					= null;
	public UITextBlock			uiTextDeadScoreValue			= null;
	public UITextBlock			uiTextDeadHiScoreValue			= null;
	public ZALVATIA.TimelineController	deathScore						= null;
	public UIButton				uiButtonPause					= null;

	/// <summary>
	/// Pause state the pause button sprite was last set for; UpdatePause compares against it so the
	/// sprite and pulse timer change only on a transition.
	/// </summary>
	public bool					lastPauseState					= false;
	public float				lastRecordedTime				= 0.0f;
	/// <summary>
	/// Seconds fed to pulseTimeline; advanced from real time in Update and reset to 0 whenever the
	/// pause state flips.
	/// </summary>
	public float				pulseTimer						= 0.0f;

	/// <summary>
	/// -1 makes the first UpdateScores after Begin write the hi-score text unless the stored value
	/// is itself -1.
	/// </summary>
	public int					lastHiScore						= -1;
	public SquarkMode			squarkMode						= SquarkMode.None;

	public ZALVATIA.TimelineController	pulseTimeline					= null;

	public override void Begin(int prevMode)
	{
		base.Begin(prevMode);

		AddUIRoot(false);

		// Without a UI root no lookups or button mapping happen, and End returns early for the
		// same reason.
		if(uiRoot == null) return;

		EnableUIRoot(true);

		squarkMode = SquarkMode.None;

		lastHiScore = -1;

		pulseTimeline			= Helper.FindInChildren<ZALVATIA.TimelineController>  (uiRoot, "PulseTimeline");

		uiTextHiScore			= Helper.FindInChildren<UITextBlock>  (uiRoot, "TextHiScoreValue");
		uiTextDeadScoreValue	= Helper.FindInChildren<UITextBlock>  (uiRoot, "TextDeadScoreValue");
		uiTextDeadHiScoreValue	= Helper.FindInChildren<UITextBlock>  (uiRoot, "TextDeadHiScoreValue");
		deathScore			= Helper.FindInChildren<ZALVATIA.TimelineController>  (uiRoot, "DeathScore");

		AddButtonMapping(ref uiButtonPause, "ButtonPause", null, OnButtonPause_Release, false);

		UpdateScores();

		// Seeded with the opposite of the real state so the UpdatePause call below sees a change
		// and sets the pause button sprite straight away.
		lastPauseState = !MonoSingleton<GameController>.Instance.PauseState;
		UpdatePause();

		CameraController.SetMode(CameraController.CameraMode.GameLoop);

		MonoSingleton<GameController>.Instance.DestroyScoreCard();

		UpdateUIRoot();
	}

	/// <summary>
	/// Rewrites the hi-score text only when the integer hi-score changes, and fills the death panel
	/// only on the frame the player's dead state differs from the panel's active flag, so texts are
	/// not reassigned every frame.
	/// </summary>
	public void UpdateScores()
	{
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;

		if((uiTextHiScore != null) && ((int)playerStats.hiScore != lastHiScore))
		{
			uiTextHiScore.Text = playerStats.hiScore.ToString();

			lastHiScore = (int)playerStats.hiScore;
		}

		if(deathScore != null)
		{
			bool isPlayerDead = MonoSingleton<GameController>.Instance.IsPlayerDead();

			// Example: score 120 with hi-score 90 shows 120 and 120; score 50 with hi-score 90
			// shows 50 and 90. The same branch hides the panel again when the player is no longer
			// dead.
			if(deathScore.gameObject.activeSelf != isPlayerDead)
			{
				int finalScore	= (int)playerStats.score;

				int bestScore	= Mathf.Max((int)playerStats.score, (int)playerStats.hiScore);

				uiTextDeadScoreValue.Text		= finalScore.ToString();
				uiTextDeadHiScoreValue.Text	= bestScore.ToString();

				deathScore.gameObject.SetActive(isPlayerDead);
			}
		}
	}

	/// <summary>
	/// Toggles pause on the controls' pause press, then on any change of PauseState from either
	/// source swaps the pause button image and restarts the pulse timer at 0.
	/// </summary>
	void UpdatePause()
	{
		if(MonoSingleton<GameController>.Instance.Controls.PauseButtonPressed)
		{
			MonoSingleton<GameController>.Instance.PauseState = !MonoSingleton<GameController>.Instance.PauseState;
		}

		if(lastPauseState != MonoSingleton<GameController>.Instance.PauseState)
		{
			lastPauseState = MonoSingleton<GameController>.Instance.PauseState;

			// The image is looked up again on each change; if it is missing, only the sprite swap
			// is skipped.
			UIImage uiImage	= Helper.FindInChildren<UIImage>  (uiButtonPause, "Image");

			if(uiImage != null)
			{
				if(lastPauseState == true)
				{
					uiImage.AtlasSprite = "Button UnPause";
				}
				else
				{
					uiImage.AtlasSprite = "Button Pause";
				}
			}

			pulseTimer = 0.0f;
		}
	}

	public override void Update()
	{
		// These run before the Escape check, so they still execute on the frame Escape switches to
		// the surface mode.
		UpdateScores();
		UpdatePause();
		UpdateSquarkMode();

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GameController.SetMode(GameController.GameMode.Surface);
			return;
		}

		GameTweaks playerTweaks = MonoSingleton<GameController>.Instance.Tweaks;
		PlayerStats playerStats = MonoSingleton<GameController>.Instance.Stats;
		Player player = MonoSingleton<GameController>.Instance.GetPlayer();

		if(player != null)
		{
			if(player.GetMode() == Player.PlayerMode.Normal)
			{
				// Until the controls hint has been shown, the first frame in Normal mode opens the
				// hint dialog, and later frames, while it is open, hold the game paused.
				if(playerStats.shownControlsHintDialog == false)
				{
					if(MenuController.GetDialogMode() != MenuController.MenuMode.ControlsHintDialog)
					{
						MenuController.SetDialogMode(MenuController.MenuMode.ControlsHintDialog);
					}
					else
					{
						if(MonoSingleton<GameController>.Instance.PauseState == false)
						{
							MonoSingleton<GameController>.Instance.PauseState = true;
						}
					}
				}
			}
		}

		// Real time is not scaled by Time.timeScale, so the pulse keeps advancing whatever the
		// time scale is.
		pulseTimer += Time.realtimeSinceStartup - lastRecordedTime;

		lastRecordedTime = Time.realtimeSinceStartup;

		if(pulseTimeline != null)
		{
			float startTime = 4.0f;
			float endTime	= 6.0f;

			// While paused the timer loops inside 4 to 6 seconds: below 4 it jumps to 4, and past
			// 6 it wraps back, e.g. with the timeline at 6.0 and the timer at 6.02 the new value
			// is 6 - 6 + 4 = 4. Unpaused, it stays at 0.
			if(MonoSingleton<GameController>.Instance.PauseState == true)
			{
				if(pulseTimer < startTime)
				{
					pulseTimer = startTime;
				}
				else
				if(pulseTimer > endTime)
				{
					pulseTimer = endTime - pulseTimeline.Time + startTime;
				}
			}
			else
			{
				pulseTimer = 0.0f;
			}

			pulseTimer = ZALVATIA.Math.Limit(pulseTimer, 0.0f, endTime);

			// Writes the timeline only when the value differs, so an unpaused game does not keep
			// resetting it.
			if(pulseTimeline.Time != pulseTimer)
			{
				pulseTimeline.Time	= pulseTimer;
			}
		}

		if(player != null)
		{
			// In limbo the token dialog is raised only when the basket holds at least
			// continueTokenCost continue tokens and no general dialog is already up, so it opens
			// once rather than on every frame.
			if(player.IsInLimbo() == true)
			{
				Shop.BasketItem	basketItem	= MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(Shop.ItemID.ContinueToken);

				// Dialog prompting us to USE INVENTORY ITEM, rather than show an ad
				if((basketItem != null) && (basketItem.count >= playerStats.continueTokenCost))
				{
					if(MenuController.GetDialogMode() != MenuController.MenuMode.GeneralDialog)
					{
						int tokens = basketItem != null ? basketItem.count : 0;
						int cost   = playerStats.continueTokenCost;

						string	dialogText;

						// Chooses singular or plural text; both formats receive cost as {0} and
						// tokens as {1}, e.g. cost 2 with 5 tokens held.
						if(cost == 1)
						{
							dialogText = string.Format(TextManager.Msg("ContinueDialog_SingleToken"), cost, tokens);
						}
						else
						{
							dialogText = string.Format(TextManager.Msg("ContinueDialog_MultiToken"), cost, tokens);
						}

						// Yes continues from limbo, No kills the player, and cancel returns false
						// and changes nothing.
						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(dialogText, TextManager.Msg("General_Yes"), "Button Stretcher", TextManager.Msg("General_No"), "Button Stretcher", OnContinueYes_Release, OnContinueNo_Release, OnContinueCancel_Release, 1.0f, 0.5f);
					}
				}
				else
				{
					// Ad related stuff is on the secondary network currently
					ZALVATIAAdNetworks adNetwork = ScubaAdManager.GetAdNetwork(ZALVATIAAdProviderID.Secondary);
				}
			}
		}
	}

	public override void End(int nextMode)
	{
		if(uiRoot == null) return;

		RemoveButtonMapping(uiButtonPause, null, OnButtonPause_Release, false);

		RemoveUIRoot(false);
	}

	void OnButtonPause_Release(UIControl control)
	{
		switch(GameController.GetMode())
		{
			case GameController.GameMode.MainLoop:
			case GameController.GameMode.Death:
			{
				MonoSingleton<GameController>.Instance.PauseState	= !MonoSingleton<GameController>.Instance.PauseState;
				break;
			}
		}
	}

	bool OnContinueYes_Release()
	{
		Player		player			= MonoSingleton<GameController>.Instance.GetPlayer();

		if(player != null)
		{
			player.LimboContinue();
		}

		return true;
	}

	bool OnContinueNo_Release()
	{
		Player		player			= MonoSingleton<GameController>.Instance.GetPlayer();

		if(player != null)
		{
			player.LimboKill();
		}

		return true;
	}

	/// <summary>
	/// Returns false, unlike the Yes and No handlers, and leaves the player in limbo.
	/// </summary>
	bool OnContinueCancel_Release()
	{
		return false;
	}

	// ContinueAdvert
	bool OnContinueAdvertDialogOk()
	{
		// Treats this ad manager callback as a completed ad by routing it to OnContinueAdvertShown
		// with true.
		OnContinueAdvertShown(true);

		return true;
	}

	bool OnDeathAdvertQuestionYes_Release()
	{
		PlayerStats playerStats		= MonoSingleton<GameController>.Instance.Stats;

		// Only queues the ad; UpdateSquarkMode shows it once this question dialog has closed.
		squarkMode = SquarkMode.DeathAdvertShow;

		return true;
	}

	bool OnDeathAdvertQuestionNo_Release()
	{
		// Declining the ad ends the run exactly as declining tokens does.
		return OnContinueNo_Release();
	}

	/// <summary>
	/// Records in both the accepted and completed flags whether the ad ran, then settles limbo by
	/// ad type. View and Reward kill the player if the ad did not run, and otherwise queue their
	/// reward dialog. Flex always kills the player and marks both flags true even when ad_shown is
	/// false. Any other type only sets the flags.
	/// </summary>
	void OnContinueAdvertShown(bool ad_shown)
	{
		Player		player			= MonoSingleton<GameController>.Instance.GetPlayer();

		if(player == null) return;

		PlayerStats playerStats		= MonoSingleton<GameController>.Instance.Stats;

		playerStats.deathAdvertAccepted	= ad_shown;
		playerStats.deathAdvertCompleted	= ad_shown;

		switch(playerStats.deathAdvertType)
		{
			case ZALVATIAAdTypes.View:
			{
				if(ad_shown == false)
				{
					player.LimboKill();
				}
				else
				{
					// Ad related stuff is on the secondary network currently
					ZALVATIAAdNetworks adNetwork = ScubaAdManager.GetAdNetwork(ZALVATIAAdProviderID.Secondary);

					squarkMode = SquarkMode.DeathAdvertRewardContinueToken;
				}

				break;
			}

			case ZALVATIAAdTypes.Reward:
			{
				if(ad_shown == false)
				{
					player.LimboKill();
				}
				else
				{
					// Marks the reward as received before the dialog that announces it is queued.
					playerStats.deathAdvertRewardReceived		= true;
					squarkMode = SquarkMode.DeathAdvertReward;
				}

				break;
			}

			case ZALVATIAAdTypes.Flex:
			{
				player.LimboKill();

				playerStats.deathAdvertAccepted	= true;
				playerStats.deathAdvertCompleted	= true;

				break;
			}
		}
	}

	public void UpdateSquarkMode()
	{
		PlayerStats playerStats		= MonoSingleton<GameController>.Instance.Stats;

		// Each pending step waits until GetDialogMode reports None, so a new dialog or ad never
		// opens over another, then resets squarkMode so the step fires once.
		switch(squarkMode)
		{
			case SquarkMode.None:
			{
				break;
			}

			case SquarkMode.DeathAdvertQuestion:
			{
				if(MenuController.GetDialogMode() == MenuController.MenuMode.None)
				{
					string			dialogText		= string.Empty;

					// For View and Reward the text is two message lines joined by a newline, with
					// the second filled from a format message, then upper-cased; any other type
					// leaves the text empty.
					switch(playerStats.deathAdvertType)
					{
						case ZALVATIAAdTypes.View:
						{
							string		prodText		= TextManager.Msg("MediaBrix_Views1");
							string		obfuscatedItem	= (string.Format(TextManager.Msg("MediaBrix_Views3"), TextManager.Msg("MediaBrix_ItemToken")));
							dialogText = prodText + "\n" + obfuscatedItem + ".";		dialogText = dialogText.ToUpper();

							break;
						}

						case ZALVATIAAdTypes.Reward:
						{
							string		prodText		= TextManager.Msg("MediaBrix_Rewards1");
							string		obfuscatedItem	= (string.Format(TextManager.Msg("MediaBrix_Views3"), TextManager.Msg("MediaBrix_ItemUnknown")));
							dialogText = prodText + "\n" + obfuscatedItem + ".";		dialogText = dialogText.ToUpper();

							break;
						}

						default:
						{
							break;
						}
					}

					// Yes moves on to DeathAdvertShow; No kills the player through
					// OnContinueNo_Release.
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(dialogText, TextManager.Msg("General_Yes"), "Button Stretcher", TextManager.Msg("General_No"), "Button Stretcher", OnDeathAdvertQuestionYes_Release, OnDeathAdvertQuestionNo_Release, OnDeathAdvertRewardDialogCancel, 0.7f, 1.0f);

					squarkMode = SquarkMode.None;
				}

				break;
			}

			case SquarkMode.DeathAdvertShow:
			{
				if(MenuController.GetDialogMode() == MenuController.MenuMode.None)
				{
					// The ad manager receives both callbacks: the OK handler counts as a shown ad,
					// and OnContinueAdvertShown gets the actual outcome.
					ScubaAdManager.ShowAd(ZALVATIAAdProviderID.Secondary, OnContinueAdvertDialogOk, null, OnContinueAdvertShown, playerStats.deathAdvertType);

					squarkMode = SquarkMode.None;
				}

				break;
			}

			case SquarkMode.DeathAdvertReward:
			{
				if(MenuController.GetDialogMode() == MenuController.MenuMode.None)
				{
					// If the reward item is not found in stock, no dialog is shown but the step is
					// still cleared.
					Shop.StockItem	stockItem = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(playerStats.deathAdvertRewardItem);
					if(stockItem != null)
					{
						string			dialogText;

						// A quantity of 1 or more is shown as a count of the item's noun; 0 or
						// less switches to the time-based message with the noun phrase and 24.
						if(playerStats.deathAdvertRewardQuantity >= 1)
						{
							dialogText = string.Format(TextManager.Msg("ShopMessage_GachaWinQuantityDialog"), playerStats.deathAdvertRewardQuantity, stockItem.noun);
						}
						else
						{
							dialogText = string.Format(TextManager.Msg("ShopMessage_GachaWinTimeDialog"), stockItem.nounPhrase, 24);
						}

						MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(dialogText, TextManager.Msg("General_OK"), "Button Stretcher", null, null, OnDeathAdvertRewardDialogOkay_Released, null, OnDeathAdvertRewardDialogCancel, 0.7f, 1.0f);
					}

					squarkMode = SquarkMode.None;
				}

				break;
			}

			case SquarkMode.DeathAdvertRewardContinueToken:
			{
				if(MenuController.GetDialogMode() == MenuController.MenuMode.None)
				{
					// Formats the single-token noun with an empty argument, turns brackets into
					// spaces, then rebuilds the words with single spaces and no ends, e.g. "A (B)"
					// becomes "A  B ", splits into A and B, and rejoins as "A B".
					string			itemName	= string.Format(TextManager.Msg("ShopItemNoun_ContinueTokenSingle"), string.Empty);
					// Adjust the item name so its in the same format
					itemName = itemName.Replace('(', ' ');
					itemName = itemName.Replace(')', ' ');
					char[] splitters = { ' ' };
					string[] parts = itemName.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);

					itemName = string.Empty;
					for(int p = 0; p < parts.Length; p ++)
					{
						itemName += parts[p];
						if(p < parts.Length - 1)
						{
							itemName += ' ';
						}
					}

					string			dialogText	= string.Format(TextManager.Msg("ShopMessage_GachaWinQuantityDialog"), 1, itemName);

					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(dialogText, TextManager.Msg("General_OK"), "Button Stretcher", null, null, OnDeathAdvertRewardContinueTokenOkay_Released, null, OnDeathAdvertRewardDialogCancel, 0.7f, 1.0f);

					squarkMode = SquarkMode.None;
				}

				break;
			}
		}
	}

	/// <summary>
	/// The run still ends after a reward dialog; only the continue-token reward below resumes the
	/// player.
	/// </summary>
	bool OnDeathAdvertRewardDialogOkay_Released()
	{
		Player		player			= MonoSingleton<GameController>.Instance.GetPlayer();

		if(player != null)
		{
			player.LimboKill();
		}

		return true;
	}

	bool OnDeathAdvertRewardDialogCancel()
	{
		return false;
	}

	bool OnDeathAdvertRewardContinueTokenOkay_Released()
	{
		Player		player			= MonoSingleton<GameController>.Instance.GetPlayer();

		if(player != null)
		{
			player.LimboContinue();
		}

		return true;
	}
}
