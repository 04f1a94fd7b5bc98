/*
 * Runs the front-end menu screen: Begin builds the UI root, sets which panels show, wires the
 * buttons and starts the title timeline, then Update runs every frame until End removes the
 * mappings and the root. Each frame Update refreshes the gacha button, rolls the pearl counter
 * toward the stored total, and advances a small queue of pop-up prompts held in squarkMode. Button
 * handlers and dialog callbacks mostly only change menu modes or set squarkMode, and
 * UpdateSquarkMode shows the matching dialog once no other dialog is open. Player progress is read
 * from and written to the shared stats on the game controller singleton.
 */
using UnityEngine;

public class MenuMode_FrontEnd : MenuLogicMode
{
	// Interface
    public UIButton uiButtonPlay;
    public UIButton uiButtonLeaderboards;
    public UIButton uiButtonInvite;
    public UIButton uiButtonSettings;
    public UIButton uiButtonShop1;
    public UIButton uiButtonShop2;
    public UIButton uiButtonShare1;
    public UIButton uiButtonShare2;
    public UIButton uiButtonGacha;

    /// <summary>
    /// Pop-up prompts this screen can queue. UpdateSquarkMode handles the single queued value,
    /// showing its dialog only when no dialog is open and then going back to None;
    /// RateThisAppToStore and RateThisAppToHockey are set only by the rating dialog's Yes and No
    /// callbacks.
    /// </summary>
    public enum SquarkMode
    {
        None,
        InviteDelivery,
        InviteRewards,
        RateThisApp,
		RateThisAppToStore,
		RateThisAppToHockey,
        AntiChurnGiveHelmet,
        AntiChurnGiveShrinker,
        PremiumReminder,
    };
    public SquarkMode squarkMode = SquarkMode.None;
	/// <summary>
	/// Seconds for which Play is ignored after a new high score first shows its banner; Update
	/// counts it down.
	/// </summary>
	public float hiScorePauseTimer;
	/// <summary>
	/// Checked by the timeline event callback, which pauses the timeline while it is positive.
	/// </summary>
	public float sharePauseTimer;
	/// <summary>
	/// Label value last written; it starts at -1 so that it differs from the running count on the
	/// first pass and the pearl label is written.
	/// </summary>
	private float pearlCountDisplayed = -1f;
	private float pearlCountCurrent;
	private float pearlCountTarget;
	/// <summary>
	/// Pearls per second used to roll pearlCountCurrent toward pearlCountTarget; pearlCountTimer is
	/// the time left in that roll, and every change of target takes pearlCountMaxTime seconds.
	/// </summary>
	private float pearlCountStepRate;
	private float pearlCountTimer;
	private float pearlCountMaxTime = 0.5f;

	// Functions
    public override void Begin(int prevMode)
    {
    	base.Begin(prevMode);

        // Clear any prompt queued during an earlier visit, so Play is not blocked by a stale mode.
        squarkMode = SquarkMode.None;

        // Add UIRoot
        AddUIRoot(false);
        // Without a root nothing below can find its controls, and End also returns early in this
        // case.
        if (uiRoot == null)
        	return;

        PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
        GameSettings settings = MonoSingleton<GameController>.Instance.Settings;
        GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;

        // Coming back from the main game keeps the current animated pearl value, so the counter
        // rolls on from where it was. Any other entry resets it to the stored total, and the next
        // UpdatePearls() then has no gap to animate.
        if (prevMode != (int)MenuController.MenuMode.MainGame)
        {
	        pearlCountDisplayed = -1f;
			pearlCountCurrent = (int)stats.totalScore;
		}
		// Zeroing the timer means that if the total has not changed since the target was last set,
		// the next UpdatePearls snaps any half-finished roll straight to the target.
		pearlCountStepRate = 0f;
		pearlCountTimer = 0f;

        // Set the visibility of the forced option elements
        bool isFeatureActive = (stats.forceIntoShopMode < 0);	// Feature is hidden for now using backdoor

        UIGrid uiGrid = Helper.FindInChildren<UIGrid>(uiRoot, "Grid0Top");
        if (uiGrid != null)
        {
            uiGrid.gameObject.SetActive(isFeatureActive);
        }
        uiGrid = Helper.FindInChildren<UIGrid>(uiRoot, "Grid5");
        if (uiGrid != null)
        {
            uiGrid.gameObject.SetActive(isFeatureActive);
        }
        uiGrid = Helper.FindInChildren<UIGrid>(uiRoot, "GridTapTapping");
        if (uiGrid != null)
        {
            UITextBlock text = Helper.FindInChildren<UITextBlock>(uiGrid, "TextBlock");
            if (text != null)
            {
            	// Shrink this label's font to 0.65 for Russian; every other language uses the
            	// normal scale.
            	text.FontScale = ProjectGlobals.language == LanguageType.Russian ? 0.65f : 1f;
            }
        }

        EnableUIRoot(true);

        // Add UIButton mappings

        AddButtonMapping(ref uiButtonPlay, "ButtonPlay", null, OnButtonPlay_Release);
        AddButtonMapping(ref uiButtonShare1, "ButtonShare1", null, OnButtonShare_Release);
        AddButtonMapping(ref uiButtonShare2, "ButtonShare2", null, OnButtonShare_Release);
        AddButtonMapping(ref uiButtonLeaderboards, "ButtonLeaderboards", null, OnButtonLeaderboards_Release);
        AddButtonMapping(ref uiButtonInvite, "ButtonInvite", null, OnButtonInvite_Release);
        AddButtonMapping(ref uiButtonShop1, "ButtonShop1", null, OnButtonShop_Release);
        AddButtonMapping(ref uiButtonShop2, "ButtonShop2", null, OnButtonShop_Release);
        AddButtonMapping(ref uiButtonSettings, "Button1Settings", null, OnButtonSettings_Release);
        AddButtonMapping(ref uiButtonGacha, "ButtonGacha", null, OnButtonGacha_Release);


		// Set Gatcha button state
		UpdateGachaButton();

		// Update pearl count
		UpdatePearls();
		
		// Submit hi score to leaderboard
		if (stats.newHiScore)
		{
			// Runs on every entry while newHiScore is set, not only on the first one; only the
			// banner timing below depends on newHiScoreBannerDisplayed.
			MonoSingleton<MenuController>.Instance.SocialLeaderboardPostScore();

			UITextBlock text = Helper.FindInChildren<UITextBlock>(uiRoot, "NewHighScoreValue");
			if (text != null)
			{
				text.Text = stats.hiScore.ToString();
			}
		}

		// Initialize other timers
		sharePauseTimer = 10000f;
        // Has to run before newHiScoreBannerDisplayed is set below: InitTitlesTimeline plays the
        // high-score range and sound only while that flag is still false, so they happen once per
        // new high score.
        InitTitlesTimeline();

        CameraController.SetMode(CameraController.CameraMode.FrontEnd);

		MonoSingleton<GameController>.Instance.DestroyScoreCard();

        hiScorePauseTimer = 0f;
		if (stats.newHiScore)
		{
			// On the first entry after a new high score, Play is held off for 2 seconds while the
			// banner plays; on later entries the timer stays 0.
			hiScorePauseTimer = (stats.newHiScoreBannerDisplayed == false) ? 2f : 0f;
			stats.newHiScoreBannerDisplayed = true;
		}

    	// Set initial visual state
    	UpdateUIRoot();
    }

    /// <summary>
    /// Called from Begin and on every Update, so it changes the button or timeline only when the
    /// wanted state is different from the current one.
    /// </summary>
    public void UpdateGachaButton()
    {
        if (uiRoot == null)
	    	return;
		if (uiButtonGacha == null)
			return;

        bool gachaEnabled = MonoSingleton<GameController>.Instance.GachaButtonVisible();
        bool gachaSpin = MonoSingleton<GameController>.Instance.GachaSpinAvailable();
		UIElement.VisibilityType visibility = gachaEnabled ? UIElement.VisibilityType.Full : UIElement.VisibilityType.Hidden;
		// Invalidating visibility, colours and layout only when visibility changes keeps the
		// per-frame call from redoing layout every frame.
		if (uiButtonGacha.Visibility != visibility)
		{
			uiButtonGacha.Visibility = visibility;
            uiButtonGacha.InvalidateRecursive(UIElement.InvalidateFlags.Visibility | UIElement.InvalidateFlags.Colours | UIElement.InvalidateFlags.Layout, true);
		}

		ZALVATIA.TimelineController tc = Helper.FindInChildren<ZALVATIA.TimelineController>(uiRoot, "Timeline Controller Gacha");
		if (tc != null)
		{
            // The available range plays only when the button is visible and a spin can be made; a
            // visible button with no spin available uses the unavailable range.
            string rangeIdentifier = (gachaEnabled && gachaSpin) ? "GachaAvailableRange" : "GachaUnavailableRange";
			// Start a range only when none is active or a different one is; otherwise the running
			// animation is left alone.
			if (tc.ActiveRange == null || tc.ActiveRange.identifier != rangeIdentifier)
			{
				tc.PlayRange(rangeIdentifier);
			}
		}
	}

	/// <summary>
	/// Writes the score and high-score labels every call and rolls the pearl label toward the
	/// stored total over pearlCountMaxTime seconds.
	/// </summary>
	public void UpdatePearls()
	{
		if (uiRoot == null)
			return;

		PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;

		// Track pearl count
	    float newPearlCount = (int)stats.totalScore;
		// A new total starts a fresh roll from wherever the counter is now. Example: current 100,
		// new total 150, max time 0.5 gives a step rate of 100 per second, so a 0.016-second frame
		// adds 1.6 pearls.
		if (pearlCountTarget != newPearlCount)
		{
			pearlCountStepRate = (newPearlCount - pearlCountCurrent) / pearlCountMaxTime;
			pearlCountTimer = pearlCountMaxTime;
			pearlCountTarget = newPearlCount;
		}
		if (pearlCountTimer > 0f)
		{
			float dtime = Time.deltaTime;
			pearlCountTimer -= dtime;
			pearlCountCurrent += pearlCountStepRate * dtime;
		}
		// When the roll runs out the counter is set exactly to the target, which also undoes the
		// overshoot the last partial frame can add.
		if (pearlCountTimer <= 0f)
		{
			pearlCountCurrent = pearlCountTarget;
		}

		UITextBlock uiText;
	    uiText = Helper.FindInChildren<UITextBlock>(uiRoot, "Text2ScoreValue");
	    if (uiText != null)
	    {
	        uiText.Text = stats.score.ToString();
	    }
	    uiText = Helper.FindInChildren<UITextBlock>(uiRoot, "Text4HiScoreValue");
	    if (uiText != null)
	    {
	        uiText.Text = stats.hiScore.ToString();
	    }
	    // The label is rewritten only when the running value moves; it shows the value truncated
	    // to a whole number.
	    if (pearlCountCurrent != pearlCountDisplayed)
	    {
		    uiText = Helper.FindInChildren<UITextBlock>(uiRoot, "TextPearlsValue");
		    if (uiText != null)
		    {
		    	int displayPearlCount = (int)pearlCountCurrent;
		        uiText.Text = displayPearlCount.ToString();
				pearlCountDisplayed = pearlCountCurrent;
		    }
		}
	}



	/// <summary>
	/// Hooks this mode's callbacks into the main timeline and starts either the high-score range or
	/// the default range.
	/// </summary>
	public void InitTitlesTimeline()
	{
		if (uiRoot == null)
			return;

		ZALVATIA.TimelineController tc = Helper.FindInChildren<ZALVATIA.TimelineController>(uiRoot, "MainTimeline");
		if (tc == null)
			return;

		tc.EventCallback = EventCallback;
		tc.JumpCallback = LoopControlCallback;
		PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
		if (stats.newHiScore && !stats.newHiScoreBannerDisplayed)
		{
			Fabric.EventManager.Instance.PostEvent("Sfx_HighScore");
			tc.PlayRange("HighScoreRange");
		}
		else
		{
			tc.PlayRange("DefaultRange");
		}
	}

	/// <summary>
	/// Event callback for the main timeline: while sharePauseTimer is positive, each call takes off
	/// the frame's deltaTime and pauses the timeline; once it reaches zero or below, events
	/// continue.
	/// </summary>
	public ZALVATIA.TimelineEventCallbackData.ReturnType EventCallback(ZALVATIA.TimelineEventCallbackData cbData)
	{
		if (sharePauseTimer > 0f)
		{
			sharePauseTimer -= Time.deltaTime;
			return ZALVATIA.TimelineEventCallbackData.ReturnType.Pause;
		}
		return ZALVATIA.TimelineEventCallbackData.ReturnType.Continue;
	}
	/// <summary>
	/// Every jump in the main timeline is allowed, so its ranges loop as they are authored.
	/// </summary>
	public ZALVATIA.TimelineJumpCallbackData.ReturnType LoopControlCallback(ZALVATIA.TimelineJumpCallbackData cbData)
	{
		return ZALVATIA.TimelineJumpCallbackData.ReturnType.ProcessJump;
	}

    public override void Update()
    {
		if (hiScorePauseTimer > 0f)
		{
			hiScorePauseTimer -= Time.deltaTime;
		}

        // External interface
        if (Input.GetKeyDown(KeyCode.Escape))
        {
        	MenuController.SetMode(MenuController.MenuMode.Quit);
        	return;
		}
		else if (MonoSingleton<GameController>.Instance.Controls.ButtonReleased == true)
		{
			OnButtonPlay_Release(null);
		}

		UpdateGachaButton();

        // Update pearl count
        UpdatePearls();

        // Update queued menu modes
        UpdateSquarkMode();
    }

    /// <summary>
    /// If Begin returned early without a root, no mappings were added, so none are removed here.
    /// </summary>
    public override void End(int nextMode)
    {
    	if (uiRoot == null)
    		return;

		// Remove UIButton mappings
		RemoveButtonMapping(uiButtonPlay, null, OnButtonPlay_Release);
		RemoveButtonMapping(uiButtonShare1, null, OnButtonShare_Release);
		RemoveButtonMapping(uiButtonShare2, null, OnButtonShare_Release);
		RemoveButtonMapping(uiButtonLeaderboards, null, OnButtonLeaderboards_Release);
		RemoveButtonMapping(uiButtonInvite, null, OnButtonInvite_Release);
		RemoveButtonMapping(uiButtonSettings, null, OnButtonSettings_Release);
		RemoveButtonMapping(uiButtonShop1, null, OnButtonShop_Release);
		RemoveButtonMapping(uiButtonShop2, null, OnButtonShop_Release);
		RemoveButtonMapping(uiButtonGacha, null, OnButtonGacha_Release);

        // Remove UIRoot
        RemoveUIRoot(false);
    }

    /// <summary>
    /// Play is refused while the high-score pause runs, while a prompt is queued, or while any
    /// dialog is open; otherwise it sets the game's start mode before moving the menu to the main
    /// game.
    /// </summary>
    private void OnButtonPlay_Release(UIControl control)
    {
		if (hiScorePauseTimer > 0f)
			return;

        if (squarkMode != SquarkMode.None)
            return;
        if (MenuController.GetDialogMode() != MenuController.MenuMode.None)
            return;

        GameController.SetMode(GameController.GameMode.Start);
        MenuController.SetMode(MenuController.MenuMode.MainGame);
    }
    private void OnButtonShare_Release(UIControl control)
    {
        MenuController.SetDialogMode(MenuController.MenuMode.ChooseShareDialog);
    }
    private void OnButtonLeaderboards_Release(UIControl control)
    {
        MenuController.SetMode(MenuController.MenuMode.Leaderboard);
    }
    /// <summary>
    /// Only queues the invite prompt, replacing any mode queued before; the dialog opens from
    /// UpdateSquarkMode once no other dialog is showing.
    /// </summary>
    private void OnButtonInvite_Release(UIControl control)
    {
        squarkMode = SquarkMode.InviteDelivery;
    }
    private void OnButtonSettings_Release(UIControl control)
    {
        MenuController.SetMode(MenuController.MenuMode.Settings);
    }
    private void OnButtonShop_Release(UIControl control)
    {
    	MenuController.SetMode(MenuController.MenuMode.Shop);
    }
    private void OnButtonGacha_Release(UIControl control)
    {
		PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
		stats.forceShopGachaMode = 1;	// Force gacha spin immediately on entry
    	MenuController.SetMode(MenuController.MenuMode.Shop);
    }

    /// <summary>
    /// Runs every frame. In None it chooses at most one prompt, in this priority order: helmet
    /// gift, shrinker gift, invite rewards, rating, premium reminder. Each other mode waits until
    /// no dialog is open, shows its dialog and goes back to None, so only one prompt is handled per
    /// opening.
    /// </summary>
    public void UpdateSquarkMode()
    {
        PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
        GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;

        switch (squarkMode)
        {
            case SquarkMode.None:
                // Check state of things
                if (stats.forceGiveHelmetMode > 0)
                {
                    squarkMode = SquarkMode.AntiChurnGiveHelmet;
                }
                else if (stats.forceGiveShrinkerMode > 0)
                {
                    squarkMode = SquarkMode.AntiChurnGiveShrinker;
                }
                else if ((stats.invitorRewards > 0) || (stats.inviteeRewards > 0))
                {
                    squarkMode = SquarkMode.InviteRewards;
                }
                else if ((stats.sessionDiveCount > 0) && (stats.forceIntoRatingMode > 0))
                {
                    squarkMode = SquarkMode.RateThisApp;
                }
				else if ((stats.sessionDiveCount > 0) && (stats.forcePremiumReminder > 0) && (tweaks.premiumPurchaseAvailable == true))
				{
					if (MonoSingleton<GameController>.Instance.Settings.Dummy == false)
					{
						squarkMode = SquarkMode.PremiumReminder;
					}
					else
					{
						// Mark as done during dummy sessions
						stats.forcePremiumReminder = 0;
					}
				}
                break;

            case SquarkMode.InviteDelivery:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
                    MenuController.DialogButtonPressedDelegate facebookDelegate = OnDialogInviteDeliveryFacebook_Release;
                    MenuController.DialogButtonPressedDelegate emailDelegate = OnDialogInviteDeliveryEmail_Release;
                    MenuController.DialogButtonPressedDelegate smsDelegate = OnDialogInviteDeliverySMS_Release;

                    // A null delegate is passed for a delivery method the device cannot use.
                    if (!ZALVATIAEmailManager.IsEmailAvailable())
                    	emailDelegate = null;
                    if (!EPSSMSManager.IsSMSAvailable())
                    	smsDelegate = null;

                    // Find message text
					Shop.ItemID itemId;
					int itemQty;
					int itemIndex;
                    Shop.StockItem item = MonoSingleton<MenuController>.Instance.GetInviteRewardItem(false, out itemId, out itemQty, out itemIndex);
					string delText = string.Format(TextManager.Msg("InviteMessage_DeliveryMethodWithoutReward"));

			        MonoSingleton<MenuController>.Instance.ActivateInviteDialog(delText,
						facebookDelegate, emailDelegate, smsDelegate,
				        null, 0.8f);
                    squarkMode = SquarkMode.None;
                }
                break;

            case SquarkMode.InviteRewards:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
                    ApplyInviteRewards();
                    squarkMode = SquarkMode.None;
                }
                break;

            case SquarkMode.RateThisApp:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("RateAppMessage_LoveScubaDo"),
						TextManager.Msg("General_Yes"), "Button Stretcher", TextManager.Msg("General_No"), "Button Stretcher",
						OnDialogRateThisAppYes_Release, OnDialogRateThisAppNo_Release, OnDialogRateThisAppCancel_Release,
						1.0f, 1.0f);
                    squarkMode = SquarkMode.None;
					// Setting the flag to -1 and saving takes it out of the None case's check,
					// which needs a value above 0, so the rating prompt is not offered again.
					MonoSingleton<GameController>.Instance.Stats.forceIntoRatingMode = -1;
					MonoSingleton<GameController>.Instance.SavePrefs();
                }
                break;

			case SquarkMode.RateThisAppToStore:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
					string delText = TextManager.Msg("RateAppMessage_ToPlayStore");
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(delText,
						TextManager.Msg("General_Yes"), "Button Stretcher", TextManager.Msg("General_No"), "Button Stretcher",
						OnDialogRateThisAppToStoreYes_Release, OnDialogRateThisAppToStoreNo_Release, OnDialogRateThisAppCancel_Release,
						0.70f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;

			case SquarkMode.RateThisAppToHockey:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
					string delText = TextManager.Msg("RateAppMessage_ToHockey");
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(delText,
						TextManager.Msg("General_Yes"), "Button Stretcher", TextManager.Msg("General_No"), "Button Stretcher",
						OnDialogRateThisAppToHockeyYes_Release, OnDialogRateThisAppToHockeyNo_Release, OnDialogRateThisAppCancel_Release,
						0.70f, 1.0f);
					squarkMode = SquarkMode.None;
				}
				break;

            case SquarkMode.AntiChurnGiveHelmet:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
                    // The gift flag is set to -1 only when the item is found; if it isn't, the
                    // flag stays positive and the None case queues this mode again on the next
                    // update.
                    Shop.StockItem item = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(Shop.ItemID.HitHelmet);
                    if (item != null)
                    {
						string delText = string.Format(TextManager.Msg("AntiChurn_GiveItem1"), item.nounPhrase);
				        MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(delText,
							TextManager.Msg("General_OK"), "Button Stretcher", null, null,
							OnDialogGiveHelmet_Release, null, OnDialogGiveCancel_Release,
					        0.70f, 1.0f);
				        stats.forceGiveHelmetMode = -1;
					}
                    squarkMode = SquarkMode.None;
                }
                break;

            case SquarkMode.AntiChurnGiveShrinker:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
                    Shop.StockItem item = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(Shop.ItemID.Shrinker);
                    if (item != null)
                    {
						string delText = string.Format(TextManager.Msg("AntiChurn_GiveItem2"), item.nounPhrase);
				        MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(delText,
							TextManager.Msg("General_OK"), "Button Stretcher", null, null,
							OnDialogGiveShrinker_Release, null, OnDialogGiveCancel_Release,
					        0.70f, 1.0f);
				        stats.forceGiveShrinkerMode = -1;
					}
                    squarkMode = SquarkMode.None;
                }
                break;

			case SquarkMode.PremiumReminder:
                if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
                {
                	// Mark the reminder as complete here, because if they reject the purchase then we shouldn't nag them again
					stats.forcePremiumReminder = 0;

					// Mark dialog entry
					MonoSingleton<MenuController>.Instance.premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.Reminder;
					// Reports the purchase start before the dialog opens; the Buy and Cancel
					// callbacks later report Completed or Cancelled.
					MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Initiate);

					// Activate dialog
					MonoSingleton<MenuController>.Instance.ActivatePremiumPurchaseDialog(OnDialogPremiumPurchaseBuy_Release, OnDialogPremiumPurchaseCancel_Release);
                    squarkMode = SquarkMode.None;
                }
				break;
        }
    }
    /// <summary>
    /// Dialog callbacks return true; the cancel callbacks further down return false.
    /// </summary>
    private bool OnDialogInviteDeliveryFacebook_Release()
    {
		string message = TextManager.Msg("InviteMessage_InviteTextFacebook");
		MonoSingleton<MenuController>.Instance.FacebookPostInvite(message);
    	return true;
    }
    private bool OnDialogInviteDeliveryEmail_Release()
    {
		string messageSubject = TextManager.Msg("InviteMessage_InviteTextEmail1");
		string messageBody = TextManager.Msg("InviteMessage_InviteTextEmail2");
		ZALVATIAEmailManager.ShowComposer(messageSubject, messageBody);
		// The email and SMS paths report the channel to the game controller and also update the
		// stats through OnInvitePosted(false).
		MonoSingleton<GameController>.Instance.OnInvitePosted("email");
		MonoSingleton<GameController>.Instance.Stats.OnInvitePosted(false);
    	return true;
    }
    private bool OnDialogInviteDeliverySMS_Release()
    {
		string messageBody = TextManager.Msg("InviteMessage_InviteTextSMS");
		EPSSMSManager.ShowComposer(messageBody);
		MonoSingleton<GameController>.Instance.OnInvitePosted("sms");
		MonoSingleton<GameController>.Instance.Stats.OnInvitePosted(false);
    	return true;
    }
    /// <summary>
    /// Grants invite rewards. A pending invitee reward is only cleared, with no dialog or item. An
    /// invitor reward gives the invite reward item in an amount of its per-invite quantity times
    /// the reward count; for example, quantity 2 and 3 invitor rewards give 6.
    /// </summary>
    private void ApplyInviteRewards()
    {
        PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;

		// Is the invitee reward available
		if (stats.inviteeRewards > 0)
		{
			stats.inviteeRewards = 0;
			return;
		}

		// The following is just for the invitor reward, so it's kinda redundant
		bool invitorDirection = (stats.invitorRewards > 0);

		Shop.ItemID itemId;
		int itemQty;
		int itemIndex;
        Shop.StockItem rewardItem = MonoSingleton<MenuController>.Instance.GetInviteRewardItem(true, out itemId, out itemQty, out itemIndex);
        // Returns without clearing the counters when no reward item is found, so the None case
        // queues invite rewards again on the next update.
        if (rewardItem == null)
			return;

		int newItemCount = (invitorDirection) ? stats.invitorRewards : stats.inviteeRewards;
		int rewardQuantity = itemQty * newItemCount;

		string text;
		// A zero quantity shows the no-reward message, and the item call below still runs, with a
		// quantity of 0.
		if (rewardQuantity > 0)
		{
			text = string.Format(TextManager.Msg("InviteMessage_InviteCompletedWithReward"), rewardQuantity, rewardItem.nounPhrase);
			MonoSingleton<GameController>.Instance.OnInviteReceiveReward("facebook");
		}
		else
		{
			text = string.Format(TextManager.Msg("InviteMessage_InviteCompletedWithoutReward"));
		}
        MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(text,
			TextManager.Msg("General_OK"), "Button Stretcher", null, null,
			null, null, null,
	        0.65f, 1.0f);

		// Given as a free single-use hire; the reward counter is cleared only after the dialog and
		// the grant.
		MonoSingleton<MenuController>.Instance.BuyAndEquipItem(Shop.BuyType.FreeHireSingleUse, rewardItem, itemIndex, rewardQuantity, true);

		if (invitorDirection)
		{
			stats.invitorRewards = 0;
		}
		else
		{
			stats.inviteeRewards = 0;
		}
    }
    /// <summary>
    /// Yes on the first rating question moves to the store prompt and No moves to the feedback
    /// prompt; UpdateSquarkMode opens either one on a later frame, after this dialog has closed.
    /// </summary>
    private bool OnDialogRateThisAppYes_Release()
    {
    	squarkMode = SquarkMode.RateThisAppToStore;
    	return true;
    }
    private bool OnDialogRateThisAppNo_Release()
    {
    	squarkMode = SquarkMode.RateThisAppToHockey;
    	return true;
    }
    private bool OnDialogRateThisAppCancel_Release()
    {
    	// Cancel returns false, unlike the other callbacks, so the dialog stays open.
    	return false;
    }
    private bool OnDialogRateThisAppToStoreYes_Release()
    {
    	// The first argument is true on the store path and false on the feedback path; the second
    	// is true when the player agreed.
    	MonoSingleton<GameController>.Instance.OnLeaveFeedback(true, true);
		EtceteraAndroid.openReviewPageInPlayStore(false);
    	return true;
    }
    private bool OnDialogRateThisAppToStoreNo_Release()
    {
    	MonoSingleton<GameController>.Instance.OnLeaveFeedback(true, false);
    	return true;
    }
    private bool OnDialogRateThisAppToHockeyYes_Release()
    {
    	MonoSingleton<GameController>.Instance.OnLeaveFeedback(false, true);
		HockeyAppAndroid.ShowFeedbackActivity();
    	return true;
    }
    private bool OnDialogRateThisAppToHockeyNo_Release()
    {
    	MonoSingleton<GameController>.Instance.OnLeaveFeedback(false, false);
    	return true;
    }
    /// <summary>
    /// Gives one free single-use helmet, found by index and then fetched from the shop stock by
    /// that index.
    /// </summary>
    private bool OnDialogGiveHelmet_Release()
    {
		int itemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(Shop.ItemID.HitHelmet);
		Shop.StockItem item = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
        MonoSingleton<MenuController>.Instance.BuyAndEquipItem(Shop.BuyType.FreeHireSingleUse, item, itemIndex, 1, true);
    	return true;
    }
    private bool OnDialogGiveShrinker_Release()
    {
		int itemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(Shop.ItemID.Shrinker);
		Shop.StockItem item = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);
        MonoSingleton<MenuController>.Instance.BuyAndEquipItem(Shop.BuyType.FreeHireSingleUse, item, itemIndex, 1, true);
    	return true;
    }
    /// <summary>
    /// Shared cancel callback for both gift dialogs. Like the rating cancel, it returns false where
    /// the other callbacks return true.
    /// </summary>
    private bool OnDialogGiveCancel_Release()
    {
    	return false;
    }
    private bool OnDialogPremiumPurchaseBuy_Release()
	{
		// Completed is reported before the store purchase starts, using the SKU from the game
		// tweaks.
		MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Completed);
		GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;
		MonoSingleton<MenuController>.Instance.InitiateIAPPurchase(tweaks.openShopSku);
    	return true;
    }
    private bool OnDialogPremiumPurchaseCancel_Release()
	{
		MonoSingleton<MenuController>.Instance.PremiumPurchaseEvent(GameController.PurchaseEvent.Cancelled);
    	return true;
    }
}
