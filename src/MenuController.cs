/*
 * Drives the game's menu screens and pop-up dialogs through two logic controllers keyed by
 * MenuMode: one for the full-screen menu and one for a dialog shown on top of it, both ticked
 * every frame. Start hides every menu object, sends UI roots to the menu camera, registers the
 * modes and subscribes to store purchase results. The Activate methods write their arguments into
 * shared dialog mode objects and only then switch the dialog controller. Purchase code formats
 * local prices, reports each purchase stage to GameController and applies rewards when a purchase
 * completes. The Facebook and Twitter coroutines show a waiting dialog, poll a flag that a
 * callback sets, then run a tidy-up step that closes the waiting dialog and shows the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using Facebook;
using Fabric;
using SmartIAPLib;

/// <summary>
/// The static helpers check ValidInstance(false) before using Instance, so calls made when no live
/// instance exists do nothing or return MenuMode.None.
/// </summary>
public class MenuController : MonoSingleton<MenuController>
{
	/// <summary>
	/// Values 0 to 7 are full-screen menus and 8 to 15 are dialogs. The same integers are
	/// logic-mode keys and indices into the menus list, so the list order has to follow this enum.
	/// </summary>
	public enum MenuMode
	{
		None = 0,
		Debug = 1,
		FrontEnd = 2,
		Settings = 3,
		MainGame = 4,
		Quit = 5,
		Shop = 6,
		Leaderboard = 7,
		GeneralDialog = 8,
		InviteDialog = 9,
		PremiumPurchaseDialog = 10,
		WaitingDialog = 11,
		BragDialog = 12,
		ChooseLeaderboardDialog = 13,
		ControlsHintDialog = 14,
		ChooseShareDialog = 15,
	}
	
	public enum BragTarget
	{
		None = 0,
		Facebook = 1,
		Twitter = 2,
		Share = 3,
	}

	/// <summary>
	/// Indexed by the integer value of MenuMode. Null entries are allowed: Start skips them and
	/// GetMenuGameObject returns them as they are.
	/// </summary>
	public List<GameObject> menus;

	public Camera menuCamera;
	public Camera menuCameraBrag;
	public GameObject leaderboardGridPrefab;

	/// <summary>
	/// Created in RegisterLogicModes and registered with dialogLogicController as the same objects,
	/// so the fields the Activate methods write here are the fields those dialog modes read.
	/// </summary>
	[NonSerialized]
	public MenuMode_GeneralDialog generalDialog;
	[NonSerialized]
	public MenuMode_InviteDialog inviteDialog;
	[NonSerialized]
	public MenuMode_PremiumPurchaseDialog premiumPurchaseDialog;
	[NonSerialized]
	public MenuMode_WaitingDialog waitingDialog;
	
	[NonSerialized]
	public BragTarget bragTarget = BragTarget.None;

	/// <summary>
	/// Two separate controllers let a dialog mode run over any menu mode. Changing one never
	/// changes the other.
	/// </summary>
	LogicControllerBase logicController = new LogicControllerBase();
	LogicControllerBase dialogLogicController = new LogicControllerBase();

	[NonSerialized]
	public float scorecardWaitTimer = 0.5f;
	/// <summary>
	/// Seconds. It caps the polling loops in the image-post sequences and is passed to the
	/// leaderboard picture download.
	/// </summary>
	float waitingDialogTimeout = 30f;
	
	/// <summary>
	/// Callback type that the dialogs receive for button presses, cancel and timeout.
	/// </summary>
	public delegate bool DialogButtonPressedDelegate();

	void Start()
	{
		MonoSingleton<MenuController>.ValidInstance(true);
		
		// Every menu starts hidden. Null slots are skipped, so gaps in the list are allowed.
		foreach (var menu in menus)
		{
			if (menu != null)
			{
				menu.SetActive(false);
				
				var root = menu.GetComponent<UIRoot>();
				// Each menu's UIRoot is pointed at the shared menu camera. This is the camera that
				// SetMode switches on and off.
				if (root != null)
					root.CameraUI = MonoSingleton<MenuController>.Instance.menuCamera;
			}
		}
		
		// The modes are registered before either controller is given a mode, so that None exists
		// when it is selected.
		RegisterLogicModes();
		logicController.SetLogicMode((int) MenuMode.None);
		dialogLogicController.SetLogicMode((int) MenuMode.None);

		// Receives the result of every store purchase started through InitiateIAPPurchase.
		SmartIAPListener.onPurchaseEvent += OnPurchaseEvent;
	}
	
	/// <summary>
	/// Menu modes go to logicController and dialog modes go to dialogLogicController. Each
	/// controller gets its own MenuMode_None instance. The four dialogs that callers configure are
	/// kept in fields. The other dialog modes are reachable only through the controller.
	/// </summary>
	void RegisterLogicModes()
	{
		logicController.RegisterLogicMode((int) MenuMode.None, new MenuMode_None());
		logicController.RegisterLogicMode((int) MenuMode.Debug, new MenuMode_Debug());
		logicController.RegisterLogicMode((int) MenuMode.FrontEnd, new MenuMode_FrontEnd());
		logicController.RegisterLogicMode((int) MenuMode.Settings, new MenuMode_Settings());
		logicController.RegisterLogicMode((int) MenuMode.MainGame, new MenuMode_MainGame());
		logicController.RegisterLogicMode((int) MenuMode.Quit, new MenuMode_Quit());
		logicController.RegisterLogicMode((int) MenuMode.Shop, new MenuMode_Shop());
		logicController.RegisterLogicMode((int) MenuMode.Leaderboard, new MenuMode_Leaderboard());

		generalDialog = new MenuMode_GeneralDialog();
		inviteDialog = new MenuMode_InviteDialog();
		premiumPurchaseDialog = new MenuMode_PremiumPurchaseDialog();
		waitingDialog = new MenuMode_WaitingDialog();

		dialogLogicController.RegisterLogicMode((int) MenuMode.None, new MenuMode_None());
		dialogLogicController.RegisterLogicMode((int) MenuMode.GeneralDialog, generalDialog);
		dialogLogicController.RegisterLogicMode((int) MenuMode.InviteDialog, inviteDialog);
		dialogLogicController.RegisterLogicMode((int) MenuMode.PremiumPurchaseDialog, premiumPurchaseDialog);
		dialogLogicController.RegisterLogicMode((int) MenuMode.WaitingDialog, waitingDialog);
		dialogLogicController.RegisterLogicMode((int) MenuMode.BragDialog, new MenuMode_Brag());
		dialogLogicController.RegisterLogicMode((int) MenuMode.ChooseLeaderboardDialog, new MenuMode_ChooseLeaderboard());
		dialogLogicController.RegisterLogicMode((int) MenuMode.ControlsHintDialog, new MenuMode_ControlsHint ());
		dialogLogicController.RegisterLogicMode((int) MenuMode.ChooseShareDialog, new MenuMode_ChooseShare ());
	}

	/// <summary>
	/// Changes the full-screen mode. The menu camera object stays active for every mode except
	/// None, so SetMode(None) turns off menu rendering. Dialog modes never touch the camera.
	/// </summary>
	public static void SetMode(MenuMode mode)
	{
		if (MonoSingleton<MenuController>.ValidInstance(false))
		{
			MonoSingleton<MenuController>.Instance.logicController.SetLogicMode((int) mode);
			
			if (MonoSingleton<MenuController>.Instance.menuCamera != null)
				MonoSingleton<MenuController>.Instance.menuCamera.gameObject.SetActive(mode != MenuMode.None);
		}
	}
	
	public static MenuMode GetMode()
	{
		if (MonoSingleton<MenuController>.ValidInstance(false))
			return (MenuMode) MonoSingleton<MenuController>.Instance.logicController.GetLogicMode();
		
		return MenuMode.None;
	}

	/// <summary>
	/// Changes only the dialog controller. The menu mode and the camera are not affected.
	/// </summary>
	public static void SetDialogMode(MenuMode mode)
	{
		if (MonoSingleton<MenuController>.ValidInstance(false))
			MonoSingleton<MenuController>.Instance.dialogLogicController.SetLogicMode((int) mode);
	}

	public static MenuMode GetDialogMode()
	{
		if (MonoSingleton<MenuController>.ValidInstance(false))
			return (MenuMode) MonoSingleton<MenuController>.Instance.dialogLogicController.GetLogicMode();
		
		return MenuMode.None;
	}

	void Update()
	{
		// The menu controller updates before the dialog controller on each frame.
		logicController.UpdateController();
		dialogLogicController.UpdateController();
	}

	/// <summary>
	/// Guards the range of the list index. Example: with eight menus, Shop (6) returns menus[6] and
	/// GeneralDialog (8) returns null.
	/// </summary>
	public GameObject GetMenuGameObject(MenuMode mode)
	{
		int menuIndex = (int) mode;
		if (menuIndex < 0 || menuIndex >= menus.Count)
			return null;

		return menus[menuIndex];
	}

	/// <summary>
	/// Every field is overwritten, nulls included, so nothing carries over from an earlier dialog.
	/// A one-button call clears button2Text and button2PressedDelegate. The mode switch comes last
	/// so the dialog opens with the new values.
	/// </summary>
	public void ActivateGeneralDialog(
		string dialogText, string button1Text, string button1Icon, 
		string button2Text = null, string button2Icon = null, 
		DialogButtonPressedDelegate button1PressedDelegate = null, DialogButtonPressedDelegate button2PressedDelegate = null, 
		DialogButtonPressedDelegate cancelDelegate = null, 
		float fontScale = 1f,
		float borderAlpha = 1f)
	{
		generalDialog.dialogText = dialogText;
		generalDialog.button1Text = button1Text;
		generalDialog.button1Icon = button1Icon;
		generalDialog.button2Text = button2Text;
		generalDialog.button2Icon = button2Icon;
		
		generalDialog.button1PressedDelegate = button1PressedDelegate;
		generalDialog.button2PressedDelegate = button2PressedDelegate;
		generalDialog.cancelDelegate = cancelDelegate;
		
		generalDialog.fontScale = fontScale;
		generalDialog.borderAlpha = borderAlpha;

		SetDialogMode(MenuMode.GeneralDialog);
	}

	/// <summary>
	/// Follows the same pattern as ActivateGeneralDialog with three button callbacks. The fields
	/// are set before the mode switch.
	/// </summary>
	public void ActivateInviteDialog(
		string dialogText,
		DialogButtonPressedDelegate button1PressedDelegate = null, DialogButtonPressedDelegate button2PressedDelegate = null, DialogButtonPressedDelegate button3PressedDelegate = null,
		DialogButtonPressedDelegate cancelDelegate = null, 
		float fontScale = 1f)
	{
		inviteDialog.dialogText = dialogText;
		
		inviteDialog.button1PressedDelegate = button1PressedDelegate;
		inviteDialog.button2PressedDelegate = button2PressedDelegate;
		inviteDialog.button3PressedDelegate = button3PressedDelegate;
		inviteDialog.cancelDelegate = cancelDelegate;
		
		inviteDialog.fontScale = fontScale;
		
		SetDialogMode(MenuMode.InviteDialog);
	}

	/// <summary>
	/// Passed to GameController by PremiumPurchaseEvent. Callers set it before a premium purchase
	/// is reported.
	/// </summary>
	[NonSerialized]
	public GameController.PremiumPurchaseDialogLaunchEvent premiumReasonCode = GameController.PremiumPurchaseDialogLaunchEvent.None;

	/// <summary>
	/// Both callbacks are replaced, so leaving one out clears the value from an earlier call.
	/// </summary>
	public void ActivatePremiumPurchaseDialog(
		DialogButtonPressedDelegate buttonBuyPressedDelegate = null, DialogButtonPressedDelegate buttonCancelPressedDelegate = null)
	{
		premiumPurchaseDialog.buttonBuyPressedDelegate = buttonBuyPressedDelegate;
		premiumPurchaseDialog.buttonCancelPressedDelegate = buttonCancelPressedDelegate;

		SetDialogMode(MenuMode.PremiumPurchaseDialog);
	}

	/// <summary>
	/// Stores the text and callbacks in the shared waiting dialog, then switches the dialog mode.
	/// </summary>
	public void ActivateWaitingDialog(
		string dialogText, float timeout,
		DialogButtonPressedDelegate timeoutDelegate = null, 
		DialogButtonPressedDelegate cancelDelegate = null)
	{
		waitingDialog.dialogText = dialogText;
		waitingDialog.timeoutDelegate = timeoutDelegate;
		waitingDialog.cancelDelegate = cancelDelegate;

		SetDialogMode(MenuMode.WaitingDialog);
	}

	/// <summary>
	/// Gets a display price for a store sku. The store's currency string is mapped to an ISO code
	/// and a symbol. The code then chooses whether the symbol goes before or after the number, the
	/// spacing and the number of decimals. An unknown sku gives an empty currency and price 0.
	/// </summary>
	public void GetPurchaseInfo(string sku, out string currency_iso, 
	                            out string currency_symbol, out float price, out string displayPrice)
	{
		SmartIAPItem smartIAPItem = SmartIAP.Instance().GetItemInfo(sku);
		string currency;
		
		if (smartIAPItem != null)
		{
			currency = smartIAPItem.currency;
			price = smartIAPItem.price;
		}
		else
		{
			currency = string.Empty;
			price = 0f;
		}
		
		currency_symbol = string.Empty;
		// Fallback when no case below matches. Example: currency "CHF" leaves the symbol empty and
		// the ISO code as "Unknown(CHF)". It falls into the default prefix and two-decimal cases,
		// so 12 gives "12.00".
		currency_iso = string.Format("Unknown({0})", currency);

		// A single-character currency is matched as a symbol. Anything longer is matched as a
		// whole string in the else branch.
		if (currency.Length == 1)
		{
			switch (currency[0])
			{
				case '£': // \u00A3
				{
					currency_symbol = "£";
					currency_iso = "GBP";
					break;
				}
				case '€': // \u20AC
				{
					currency_symbol = '€'.ToString();
					currency_iso = "EUR";
					break;
				}
				case '¥': // \u00A5
				{
					currency_symbol = '¥'.ToString();
					currency_iso = "JPY";
					break;
				}
				case '₽': // \u20BD
				{
					currency_symbol = "р.";
					currency_iso = "RUB";
					break;
				}
				// A bare "$" is ambiguous. The game's language decides: Brazilian gives BRL and
				// anything else gives USD.
				case '$':
				{
					if (ProjectGlobals.language == LanguageType.Brazilian)
					{
						currency_symbol = "$";
						currency_iso = "BRL";
					}
					else
					{
						currency_symbol = "$";
						currency_iso = "USD";
					}
					
					break;
				}
			}
		}
		else
		{
			switch (currency)
			{
				case "R$":
				{
					currency_symbol = "$";
					currency_iso = "BRL";
					break;
				}
				// Several spellings of the rouble are accepted, and all of them give ISO RUB with
				// the symbol "р.".
				case "RUB":
				case "руб":  // \u0440\u0443\u0431
				case "руб.": // \u0440\u0443\u0431.
				case "РУБ":  // \u0420\u0423\u0411
				case "РУБ.": // \u0420\u0423\u0411.
				{
					currency_symbol = "р."; // \u0440.
					currency_iso = "RUB";
					break;
				}
				case "CN¥":
				{
					currency_symbol = '¥'.ToString();
					currency_iso = "CNY";
					break;
				}
			}
		}

		// The symbol goes after the number for EUR when the text language is fr, de or es, and for
		// RUB. In every other case it goes before.
		bool currency_isPrefix;
		switch (currency_iso)
		{
			case "EUR": 
			{
				switch (TextManager.GetLanguage())
				{
					case "fr": // French (appended)
					case "de": // German (appended)
					case "es": // Spanish (appended)
					{
						currency_isPrefix = false;
						break;
					}
					default: // English (prepended)
					{
						currency_isPrefix = true;
						break;
					}
				}
				
				break;
			}
			case "RUB": 
			{
				currency_isPrefix = false;
				break;
			}
			default:
			{
				currency_isPrefix = true;
				break;
			}
		}
		
		string spacing;
		switch (currency_iso)
		{
			default:
			{
				// A non-breaking space is used only when the symbol follows the number, so "2,99
				// €" cannot wrap between the number and the symbol. A prefixed symbol touches the
				// number.
				spacing = currency_isPrefix ? string.Empty : '\u00A0'.ToString();
				break;
			}
		}
		
		string priceString;
		// EUR and BRL use two decimals with a comma. JPY and RUB are rounded to whole units.
		// Everything else uses two decimals as formatted. Example: BRL 4.5 gives "4,50".
		switch (currency_iso)
		{
			case "EUR": 
			case "BRL":
			{
				priceString = price.ToString("F2");
				priceString = priceString.Replace('.', ','); // Replace period with comma for the Decimal point (like 2,99)
				break;
			}
			case "JPY":
			case "RUB":
			{
				priceString = price.ToString("F0");
				break;
			}
			default:
			{
				priceString = price.ToString("F2");
				break;
			}
		}
		
		// Price 0, which also covers a sku the store does not know, shows "?". Example: EUR 2.99
		// in fr gives "2,99", a non-breaking space, then "€". USD 0.99 gives "$0.99".
		if (price != 0f)
		{
			if (currency_isPrefix)
				displayPrice = string.Format("{0}{1}{2}", currency_symbol, spacing, priceString);
			else
				displayPrice = string.Format("{0}{1}{2}", priceString, spacing, currency_symbol);
		}
		else
		{
			displayPrice = "?";
		}
		
		// Upper-casing also changes the rouble symbol. Example: RUB 75 gives "75", a non-breaking
		// space, then "Р.".
		displayPrice = displayPrice.ToUpper();
	}

	// Used for purchasing goods for cash
	public bool PurchaseEventCash(GameController.PurchaseEvent eventType, string sku, int quantity, string error)
	{
		// The price is looked up with the sku as received, before it may be replaced below. That
		// way it belongs to the actual store item. The method always returns true.
		var tweaks = MonoSingleton<GameController>.Instance.Tweaks;
		
		string currency_iso;
		string currency_symbol;
		float price;
		string displayPrice;
		GetPurchaseInfo(sku, out currency_iso, out currency_symbol, out price, out displayPrice);
		
		// Any sku containing openShopSkuBase is reported under the base sku, with the configured
		// openShopTier as originalSku. All other skus report originalSku "0".
		string originalSku = "0";
		if (sku.Contains(tweaks.openShopSkuBase))
		{
			originalSku = tweaks.openShopTier.ToString();
			sku = tweaks.openShopSkuBase;
		}
		
		MonoSingleton<GameController>.Instance.OnPurchaseEvent(eventType, sku, quantity, false, 
		                                                       price, 0, originalSku, 
		                                                       currency_iso, false, error);
		return true;
	}
	
	/// <summary>
	/// Reports a premium purchase stage for openShopSku. It uses the same price lookup and tier
	/// mapping as PurchaseEventCash and adds premiumReasonCode.
	/// </summary>
	public bool PremiumPurchaseEvent(GameController.PurchaseEvent eventType)
	{
		var tweaks = MonoSingleton<GameController>.Instance.Tweaks;

		string sku = tweaks.openShopSku;
		
		string currency_iso;
		string currency_symbol;
		float price;
		string displayPrice;
		GetPurchaseInfo(sku, out currency_iso, out currency_symbol, out price, out displayPrice);
		
		string originalSku = "0";
		if (sku.Contains(tweaks.openShopSkuBase))
		{
			originalSku = tweaks.openShopTier.ToString();
			sku = tweaks.openShopSkuBase;
		}

		MonoSingleton<GameController>.Instance.OnPremiumPurchaseEvent(eventType, sku, price, 
		                                                              originalSku, currency_iso, 
		                                                              premiumReasonCode);
		return true;
	}

	/// <summary>
	/// The session-end ignore flag is set before the store call and cleared in OnPurchaseEvent
	/// whatever the outcome. The Initiate event is reported before Purchase so it comes before any
	/// result event.
	/// </summary>
	public void InitiateIAPPurchase(string sku)
	{
		MonoSingleton<GameController>.Instance.IgnoreSessionEnd(true);
		MonoSingleton<MenuController>.Instance.PurchaseEventCash(GameController.PurchaseEvent.Initiate, sku, 1, string.Empty);
		SmartIAP.Instance().Purchase(sku);
	}


	/// <summary>
	/// Handles a store result. The flag is cleared first for every outcome. The shop screen object
	/// is used only when Shop is the current menu mode. Otherwise menuModeShop stays null, and
	/// every step that needs it is skipped.
	/// </summary>
	public void OnPurchaseEvent(SmartIAPListener.IAPEventStatus eventType, string sku, string error)
	{
		MonoSingleton<GameController>.Instance.IgnoreSessionEnd(false);
		var tweaks = MonoSingleton<GameController>.Instance.Tweaks;
		var stats = MonoSingleton<GameController>.Instance.Stats;
		var settings = MonoSingleton<GameController>.Instance.Settings;

		MenuMode_Shop menuModeShop = null;
		if (GetMode() == MenuMode.Shop)
		{
			LogicModeBase logicModeBase = logicController.RawLogicMode ((int)MenuMode.Shop);
			if (logicModeBase != null && logicModeBase is MenuMode_Shop)
				menuModeShop = (MenuMode_Shop) logicModeBase;
		}

	    
		switch (eventType)
		{
	        // A failed purchase is reported, and an open shop is switched to its unlock-failed
	        // dialog state.
	        case SmartIAPListener.IAPEventStatus.Failed:
                {
                    MonoSingleton<MenuController>.Instance.PurchaseEventCash(GameController.PurchaseEvent.Failed, sku, 1, error);
                    if (menuModeShop != null)
                        menuModeShop.squarkMode = MenuMode_Shop.SquarkMode.UnlockShopFailed_Dialog;
                }
	            break;

	        // A cancelled purchase is only reported. Nothing else changes.
	        case SmartIAPListener.IAPEventStatus.Cancelled:
                MonoSingleton<MenuController>.Instance.PurchaseEventCash(GameController.PurchaseEvent.Cancelled, sku, 1, error);
                break;

	        // A completed purchase is reported first. The reward then depends on whether the sku
	        // matches a stock item or is the open-shop sku.
	        case SmartIAPListener.IAPEventStatus.Completed:
                MonoSingleton<MenuController>.Instance.PurchaseEventCash(GameController.PurchaseEvent.Completed, sku, 1, error);
	            {
	                int stockItemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByIAPSku(sku);
                    
	                var stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(stockItemIndex);
	                // Stock-item rewards are applied only while the shop screen is open. That
	                // includes currency added to totalScore.
	                if (stockItem != null)
	                {
	                    if (menuModeShop != null)
	                    {
                            switch (stockItem.category)
                            {
                                // Currency items add their contentQuantity straight to totalScore.
                                case Shop.ItemCategory.Currency:
                                    stats.totalScore += stockItem.contentQuantity;
                                    break;
                            }
                            
                            // Items held in the basket are bought through the shop with the Normal
                            // buy type. They are equipped only if the shop reports Bought.
                            if (!stockItem.NotHeldInBasket())
                            {
                                var status = MonoSingletonAuto<Shop>.Instance.BuyItem(Shop.BuyType.Normal, stockItemIndex, 1, stats);
                                if (status == Shop.BuyStatus.Bought)
                                    menuModeShop.EquipStockItem(stockItemIndex);
                            }
                            
                            menuModeShop.CreateItemPurchasedVFX();
                            menuModeShop.stockItemSelected = false;
	                    }
	                }
	                else if (sku == tweaks.openShopSku)
	                {
	                    settings.Dummy = true;
	                    settings.AdsEnabled = false;

                        MonoSingleton<GameController>.Instance.OnAdsEnabled();

                        stats.totalScore += tweaks.pearlPricing.pearlsForOpeningShop;
                        
	                    Fabric.EventManager.Instance.PostEvent("Sfx_HighScore");
                        
	                    if (menuModeShop != null)
	                    {
	                        menuModeShop.stockItemSelected = false;
                            ChestController.SetMode(ChestController.ChestMode.Open);
                        }
	                }
	            }
	            
                // Runs for every completed purchase, matched or not: it saves prefs, plays the
                // purchase sound and refreshes an open shop screen.
                MonoSingleton<GameController>.Instance.SavePrefs();
                
                Fabric.EventManager.Instance.PostEvent("Sfx_Purchase");
                
                if (menuModeShop != null)
                {
                    menuModeShop.settingsChanged = false;
                    menuModeShop.purchaseMade = true;
                    menuModeShop.UpdateStockItem();
                }
                
                break;
		}
	}

	public bool PurchasingEnabled 
	{
		get
		{
			// Always true.
			return true;
		}
	}

	/// <summary>
	/// Sets the Leaderboard mode at once and ends. In coroutine form it can be started through
	/// StartCoroutine.
	/// </summary>
	public IEnumerator SocialLeaderboardShowAsync() 
	{
		SetMode(MenuMode.Leaderboard);
		yield break;
	}

	public void SocialLeaderboardShow()
	{
		StartCoroutine(SocialLeaderboardShowAsync());
	}
	
	public void SocialLeaderboardPostScore()
	{
		// Does nothing unless GameController reports MyDelegateIsValid.
		if (!MonoSingleton<GameController>.Instance.MyDelegateIsValid)
			return;
		
		PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;

		// The score is sent to Facebook only when logged in. The local leaderboard entry is
		// updated in every case. hiScore is cast to int for both.
		if (FB.IsLoggedIn)
		{
			ZALVATIAFacebookManager.PostScore((int)stats.hiScore, null);
		}
		
		ZALVATIAFacebookManager.UpdateMyHiScoreInLeaderboard((int)stats.hiScore);
	}

	/// <summary>
	/// Ends at once if already logged in, with no dialog and no GameController callback. The wait
	/// below has no timeout and depends on the login callback. When getLeaderboards is set, the
	/// leaderboard download runs without its own dialog before the result is reported.
	/// </summary>
	public IEnumerator FacebookLoginAsync(bool showCompletionDialog, bool getLeaderboards)
	{
		if (FB.IsLoggedIn)
			yield break;
		
		bool fbFinished = false;
		bool fbSuccess = false;
		string fbError = string.Empty;
		// Finishing without an "is_logged_in" boolean leaves fbSuccess false, and fbError keeps
		// the error from the result. A boolean false sets fbError to "is_logged_in=false".
		FacebookDelegate loginResponseDelegate = delegate(FBResult result) 
		{
			fbFinished = true;
			fbSuccess = false;
			fbError = result.Error;

			var resultData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
			object is_logged_in_object = null;
			if(resultData.TryGetValue("is_logged_in", out is_logged_in_object) && is_logged_in_object is bool)
			{
				fbSuccess = (bool)is_logged_in_object;
				fbError = fbSuccess ? string.Empty : "is_logged_in=false";
			}
			return;
		};

		// GameController always gets the success or failure. Dialogs appear only when
		// showCompletionDialog is set. The waiting dialog is closed only if it is still the
		// current dialog, so a different dialog opened meanwhile is left alone.
		Action<bool, bool> tidyUpDelegate = delegate(bool success, bool showError) 
		{
			if (success)
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaAuthoriseSuccess("facebook", 0);
			}
			else
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaAuthoriseFail("facebook", 0, fbError);
			}

			if (showCompletionDialog)
			{
				if (GetDialogMode() == MenuMode.WaitingDialog)
					SetDialogMode(MenuMode.None);
				
				if (success)
				{
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_Connected"), TextManager.Msg("General_OK"), "Button Stretcher");
				}
				else if (showError)
				{
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_ConnectionFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
				}
			}
		};

		// If Login cannot start, the error is "Unknown" and the failure is reported with its error
		// dialog.
		if (!ZALVATIAFacebookManager.Login(loginResponseDelegate))
		{
			fbError = "Unknown";
			tidyUpDelegate(false, true);
			yield break;
		}
		
		while (!fbFinished)
		{
			yield return Core.WaitForEndOfFrame;
		}
		
		if (FB.IsLoggedIn && fbSuccess && getLeaderboards)
		{
			yield return StartCoroutine(FacebookLeaderboardSequence(false));
		}

		tidyUpDelegate(FB.IsLoggedIn && fbSuccess, showCompletionDialog);
	}

	/// <summary>
	/// Shows the waiting dialog, then logs in with result dialogs and leaderboards. The check
	/// afterwards closes the waiting dialog when the tidy-up never ran, as when the player was
	/// already logged in.
	/// </summary>
	public IEnumerator FacebookLoginSequence()
	{
		ActivateWaitingDialog(TextManager.Msg("Facebook_WaitMessage"), 0f, null);
		
		yield return StartCoroutine(FacebookLoginAsync(true, true));

		if (GetDialogMode() == MenuMode.WaitingDialog)
			SetDialogMode(MenuMode.None);
	}

	/// <summary>
	/// Logs in if needed, without result dialogs. The post counts as a success only when the result
	/// has no error and its JSON has no "cancelled" key. If the login fails, the post is skipped
	/// and fbFinished stays false, so the failure dialog is shown. A post that finished
	/// unsuccessfully closes the waiting dialog without showing anything.
	/// </summary>
	public IEnumerator FacebookPostMessageSequence(string message)
	{
		ActivateWaitingDialog(TextManager.Msg("Facebook_WaitMessage"), 0f, null);
		if (!FB.IsLoggedIn)
		{
			yield return StartCoroutine(FacebookLoginAsync(false, true));
		}

		bool fbFinished = false;
		bool fbSuccess = false;

		FacebookDelegate postResponseDelegate = delegate(FBResult result) 
		{
			fbFinished = true;

			if (result.Error == null)
			{
				fbSuccess = true;
				
				var resultData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
				object resultValue = 0;
				if (resultData.TryGetValue("cancelled", out resultValue))
					fbSuccess = false;
			}
			else
			{
				fbSuccess = false;
			}
			return;
		};

		Action<bool, bool> tidyUpDelegate = delegate(bool success, bool showError) 
		{
			if (GetDialogMode() == MenuMode.WaitingDialog)
				SetDialogMode(MenuMode.None);
			
			if (success)
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaPostScore("facebook", message);
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_MessagePosted"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
			else if (showError)
			{
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_MessageFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
		};
		
		// A post that cannot start is reported as a failure with the error dialog.
		if (FB.IsLoggedIn)
		{
			if (!ZALVATIAFacebookManager.PostMessage(message, postResponseDelegate))
			{
				tidyUpDelegate(false, true);
				yield break;
			}

			while (!fbFinished)
			{
				yield return Core.WaitForEndOfFrame;
			}
		}
		
		tidyUpDelegate(FB.IsLoggedIn && fbSuccess, !fbFinished);
	}

	/// <summary>
	/// Works like FacebookPostMessageSequence, with a time limit. If no reply arrives within
	/// waitingDialogTimeout seconds, measured with Time.deltaTime, it reports a failure. The last
	/// argument, !(fbFinished &amp;&amp; fbSuccess), shows the error dialog for any result that is
	/// not a success, a cancelled post included.
	/// </summary>
	public IEnumerator FacebookPostImageSequence(string message, string filename)
	{
		ActivateWaitingDialog(TextManager.Msg("Facebook_WaitMessage"), 0f, null);
		if (!FB.IsLoggedIn)
		{
			yield return StartCoroutine(FacebookLoginAsync(false, true));
		}

		bool fbFinished = false;
		bool fbSuccess = false;
		
		FacebookDelegate postResponseDelegate = delegate(FBResult result) 
		{
			fbFinished = true;
			
			if (result.Error == null)
			{
				fbSuccess = true;
				
				var resultData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
				object resultValue = 0;
				if (resultData.TryGetValue("cancelled", out resultValue))
					fbSuccess = false;
			}
			else
			{
				fbSuccess = false;
			}
			return;
		};

		Action<bool, bool> tidyUpDelegate = delegate(bool success, bool showError) 
		{
			if (GetDialogMode() == MenuMode.WaitingDialog)
				SetDialogMode(MenuMode.None);
			
			if (success)
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaPostScore("facebook", message);
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_MessagePosted"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
			else if (showError)
			{
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_MessageFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
		};
		
		if (FB.IsLoggedIn)
		{
			if (!ZALVATIAFacebookManager.PostImage(message, filename, postResponseDelegate))
			{
				tidyUpDelegate(false, true);
				yield break;
			}

			float timer = 0f;
			while (!fbFinished)
			{
				timer += Time.deltaTime;
				if (timer > waitingDialogTimeout)
				{
					tidyUpDelegate(false, true);
					yield break;
				}

				yield return Core.WaitForEndOfFrame;
			}
		}
		
		tidyUpDelegate(FB.IsLoggedIn && fbSuccess, !(fbFinished && fbSuccess));
	}
	
	
	/// <summary>
	/// The handler is subscribed before Login is called so that no event is missed. The tidy-up
	/// removes it. Any event other than loginSucceeded ends the wait as a failure and carries its
	/// error text. The wait has no timeout.
	/// </summary>
	public IEnumerator TwitterLoginAsync(bool showCompletionDialog)
	{
		if (ZALVATIATwitterManager.IsLoggedIn())
			yield break;
		
		bool twFinished = false;
		bool twSuccess = false;
		string twError = string.Empty;

		ZALVATIATwitterEventListener.TwitterEvent twitterEventDelegate = delegate(ZALVATIATwitterEventListener.TwitterEventType eventType, string error) 
		{
			twFinished = true;
			switch (eventType)
			{
				case ZALVATIATwitterEventListener.TwitterEventType.loginSucceeded:
					twSuccess = true;
					break;
				default:
					twSuccess = false;
					twError = error;
					break;
			}
			return;
		};

		Action<bool, bool> tidyUpDelegate = delegate(bool success, bool showError) 
		{
			if (success)
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaAuthoriseSuccess("twitter", 0);
			}
			else
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaAuthoriseFail("twitter", 0, twError);
			}

			if (showCompletionDialog)
			{
				if (GetDialogMode() == MenuMode.WaitingDialog)
					SetDialogMode(MenuMode.None);
				
				if (success)
				{
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Twitter_Connected"), TextManager.Msg("General_OK"), "Button Stretcher");
				}
				else if (showError)
				{
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Twitter_ConnectionFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
				}
			}

			ZALVATIATwitterEventListener.onTwitterEvent -= twitterEventDelegate;
		};

		ZALVATIATwitterEventListener.onTwitterEvent += twitterEventDelegate;
		ZALVATIATwitterManager.Login();

		while (!twFinished)
		{
			yield return Core.WaitForEndOfFrame;
		}
		
		tidyUpDelegate(ZALVATIATwitterManager.IsLoggedIn() && twSuccess, showCompletionDialog);
	}

	/// <summary>
	/// The handler is subscribed before the login check, and every later path ends in the tidy-up,
	/// which removes it. requestDidFinishEvent counts as success. The result dialogs reuse the
	/// Facebook message keys. It uses the same timeout and error-dialog rule as
	/// FacebookPostImageSequence.
	/// </summary>
	public IEnumerator TwitterPostImageSequence(string message, string filename)
	{
		ActivateWaitingDialog(TextManager.Msg("Twitter_WaitMessage"), 0f, null);
		if (!ZALVATIATwitterManager.IsLoggedIn())
		{
			yield return StartCoroutine(TwitterLoginAsync(false));
		}
		
		bool twFinished = false;
		bool twSuccess = false;
		
		ZALVATIATwitterEventListener.TwitterEvent twitterEventDelegate = delegate(ZALVATIATwitterEventListener.TwitterEventType eventType, string error) 
		{
			twFinished = true;
			switch (eventType)
			{
				case ZALVATIATwitterEventListener.TwitterEventType.requestDidFinishEvent:
					twSuccess = true;
					break;
				default:
					twSuccess = false;
					break;
			}
			return;
		};

		Action<bool, bool> tidyUpDelegate = delegate(bool success, bool showError) 
		{
			if (GetDialogMode() == MenuMode.WaitingDialog)
				SetDialogMode(MenuMode.None);
			
			if (success)
			{
				MonoSingleton<GameController>.Instance.OnSocialMediaPostScore("twitter", message);
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_MessagePosted"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
			else if (showError)
			{
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_MessageFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
			}

			ZALVATIATwitterEventListener.onTwitterEvent -= twitterEventDelegate;
		};

		ZALVATIATwitterEventListener.onTwitterEvent += twitterEventDelegate;

		if (ZALVATIATwitterManager.IsLoggedIn())
		{
			ZALVATIATwitterManager.PostImage(message, filename);
			float timer = 0f;
			while (!twFinished)
			{
				timer += Time.deltaTime;
				if (timer > waitingDialogTimeout)
				{
					tidyUpDelegate(false, true);
					yield break;
				}

				yield return Core.WaitForEndOfFrame;
			}
		}
		
		tidyUpDelegate(ZALVATIATwitterManager.IsLoggedIn() && twSuccess, !(twFinished && twSuccess));
	}
	
	/// <summary>
	/// Success needs a result with no error whose JSON has a "request" key. A success notifies
	/// GameController and Stats and shows no dialog. The error dialog appears only when no reply
	/// was handled, for example when the login failed.
	/// </summary>
	public IEnumerator FacebookPostInviteSequence(string message)
	{
		ActivateWaitingDialog(TextManager.Msg("Facebook_WaitMessage"), 0f, null);
		if (!FB.IsLoggedIn)
		{
			yield return StartCoroutine(FacebookLoginAsync(false, true));
		}
		
		bool fbFinished = false;
		bool fbSuccess = false;
		
		FacebookDelegate inviteResponseDelegate = delegate(FBResult result) 
		{
			fbFinished = true;
			
			if (result.Error == null)
			{
				fbSuccess = true;
				
				var resultData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
				object resultValue = 0;
				if (!resultData.TryGetValue("request", out resultValue))
					fbSuccess = false;
			}
			else
			{
				fbSuccess = false;
			}
		};
		
		Action<bool, bool> tidyUpDelegate = delegate(bool success, bool showError) 
		{
			if (GetDialogMode() == MenuMode.WaitingDialog)
				SetDialogMode(MenuMode.None);
			
			if (success)
			{
				MonoSingleton<GameController>.Instance.OnInvitePosted("facebook");
				MonoSingleton<GameController>.Instance.Stats.OnInvitePosted(true);
			}
			else if (showError)
			{
				MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_ConnectionFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
		};
		
		if (FB.IsLoggedIn)
		{
			if (!ZALVATIAFacebookManager.PostInvite(message, inviteResponseDelegate))
			{
				tidyUpDelegate(false, true);
				yield break;
			}
			
			while (!fbFinished)
			{
				yield return Core.WaitForEndOfFrame;
			}
		}
		
		tidyUpDelegate(FB.IsLoggedIn && fbSuccess, !fbFinished);
	}

	/// <summary>
	/// The waiting dialog opens only if one is not already showing, as happens when
	/// FacebookLoginAsync calls this method. The login here passes getLeaderboards false, so
	/// FacebookLoginAsync does not start this sequence again.
	/// </summary>
	public IEnumerator FacebookLeaderboardSequence(bool showCompletionDialog)
	{
		if (GetDialogMode() != MenuMode.WaitingDialog)
			ActivateWaitingDialog(TextManager.Msg("Facebook_WaitMessage"), 0f, null);
		
		if (!FB.IsLoggedIn)
		{
			yield return StartCoroutine(FacebookLoginAsync(false, false));
		}

		// Acts only when showCompletionDialog is set. It then closes the waiting dialog and shows
		// an error dialog on failure.
		Action<bool, string> tidyUpDelegate = delegate(bool success, string error) 
		{
			if (showCompletionDialog)
			{
				if (GetDialogMode() == MenuMode.WaitingDialog)
					SetDialogMode(MenuMode.None);
				
				if (!success)
					MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_ConnectionFailed"), TextManager.Msg("General_OK"), "Button Stretcher");
			}
		};

		if (!FB.IsLoggedIn)
		{
			tidyUpDelegate(false, "not logged in");
			yield break;
		}

		// A download that is already running is awaited and its result reported. Otherwise a new
		// download starts with the timeout and passes its result to the tidy-up step.
		if (ZALVATIAFacebookManager.IsLeaderboardPictureDownloadActive())
		{
			while (ZALVATIAFacebookManager.IsLeaderboardPictureDownloadActive())
			{
				yield return Core.WaitForEndOfFrame;
			}
			tidyUpDelegate(ZALVATIAFacebookManager.IsLeaderboardPictureDownloadSuccess(), string.Empty);
		}
		else
		{
			yield return StartCoroutine(ZALVATIAFacebookManager.LeaderboardPictureDownload(waitingDialogTimeout, tidyUpDelegate));
		}
	}

	/// <summary>
	/// Gets the invite reward and its stock item. The configured item becomes Shrinker when a
	/// premium helmet is held. The invite period is refreshed before invitesThisPeriod is read.
	/// </summary>
	public Shop.StockItem GetInviteRewardItem(bool afterInvitePosted, out Shop.ItemID rewardItemID, out int rewardCount, out int itemIndex)
	{
		var stats = MonoSingleton<GameController>.Instance.Stats;
		var tweaks = MonoSingleton<GameController>.Instance.Tweaks;
		
		// Reward is Shrinker if we have a premium helmet
		rewardItemID = (Shop.ItemID)(int) tweaks.rewardsSettings.inviteRewardItemID;
		rewardCount = (int) tweaks.rewardsSettings.inviteRewardItemCount;
		
		bool hasPremiumHelmet = MonoSingletonAuto<Shop>.Instance.HasPremiumBasketItemInCategory(Shop.ItemCategory.Helmet);
		if (hasPremiumHelmet)
			rewardItemID = Shop.ItemID.Shrinker;
		
		// Check to see if we've maxed out our invites for today
		stats.UpdateInvitePeriod();
		
		// After an invite is posted, that invite is already counted. Example with a limit of 3:
		// before posting, a count of 3 gives no reward. After posting, a count of 3 still rewards,
		// and only 4 gives 0.
		if (!afterInvitePosted)
		{
			if (stats.invitesThisPeriod >= (int) tweaks.rewardsSettings.inviteRewardsPerDay)
				rewardCount = 0;
		}
		else
		{
			if (stats.invitesThisPeriod > (int) tweaks.rewardsSettings.inviteRewardsPerDay)
				rewardCount = 0;
		}

		// The stock item returned matches the final reward ID, so it may be Shrinker rather than
		// the configured item.
		itemIndex = MonoSingletonAuto<Shop>.Instance.FindStockItemIndexByID(rewardItemID);
		Shop.StockItem stockItem = MonoSingletonAuto<Shop>.Instance.GetStockItem(itemIndex);

		return stockItem;
	}
	
	public void FacebookLogin()
	{
		StartCoroutine(FacebookLoginSequence());
	}

	/// <summary>
	/// Rotates through message variants 1, 2 and 4 by stepping LastFacebookMessage from 0 to 1, 1
	/// to 2 and 2 back to 0. Any other stored value counts as 0. Example: stored value 1 and
	/// hiScore 50 give HighScoreMessage2 formatted with 50, and 2 is stored.
	/// </summary>
	public string GetNextHiScoreMessage()
	{
		var settings = MonoSingleton<GameController>.Instance.Settings;
		var stats = MonoSingleton<GameController>.Instance.Stats;
		
		string message;
		// A hiScore of exactly 1 uses the Singular keys.
		if (stats.hiScore == 1)
		{
			switch (settings.LastFacebookMessage)
			{
			case 0:
			default:
				message = string.Format(TextManager.Msg("Facebook_HighScoreMessage1Singular"), stats.hiScore);
				settings.LastFacebookMessage = 1;
				break;
			case 1:
				message = string.Format(TextManager.Msg("Facebook_HighScoreMessage2Singular"), stats.hiScore);
				settings.LastFacebookMessage = 2;
				break;
			case 2:
				message = string.Format(TextManager.Msg("Facebook_HighScoreMessage4Singular"), stats.hiScore);
				settings.LastFacebookMessage = 0;
				break;
			}
		}
		else
		{
			switch (settings.LastFacebookMessage)
			{
			case 0:
			default:
				message = string.Format(TextManager.Msg("Facebook_HighScoreMessage1"), stats.hiScore);
				settings.LastFacebookMessage = 1;
				break;
			case 1:
				message = string.Format(TextManager.Msg("Facebook_HighScoreMessage2"), stats.hiScore);
				settings.LastFacebookMessage = 2;
				break;
			case 2:
				message = string.Format(TextManager.Msg("Facebook_HighScoreMessage4"), stats.hiScore);
				settings.LastFacebookMessage = 0;
				break;
			}
		}
		return message;
	}
	
	/// <summary>
	/// This method and the wrappers below start the matching coroutine on this component, so
	/// callers need no coroutine handling.
	/// </summary>
	public void FacebookPostMessage()
	{
		string message = GetNextHiScoreMessage();
		FacebookPostMessageInternal(message);
	}

	void FacebookPostMessageInternal(string message)
	{
		StartCoroutine(FacebookPostMessageSequence(message));
	}
	
	public void FacebookPostImage(string message, string filename)
	{
		StartCoroutine(FacebookPostImageSequence(message, filename));
	}
	
	public void TwitterPostImage(string message, string filename)
	{
		StartCoroutine(TwitterPostImageSequence(message, filename));
	}
	
	public void FacebookPostInvite(string message)
	{
		StartCoroutine(FacebookPostInviteSequence(message));
	}
	
	public void FacebookGetLeaderboard()
	{
		StartCoroutine(FacebookLeaderboardSequence(true));
	}
	
	/// <summary>
	/// The Disconnected dialog is shown right after Logout is called, without checking a result.
	/// </summary>
	public void FacebookLogout()
	{
		ZALVATIAFacebookManager.Logout();

		MonoSingleton<MenuController>.Instance.ActivateGeneralDialog(TextManager.Msg("Facebook_Disconnected"), TextManager.Msg("General_OK"), "Button Stretcher");
	}

	/// <summary>
	/// Rejects a null item, a negative index or a count of zero or less, returning false before
	/// anything is bought. Nothing else changes unless the shop reports Bought.
	/// </summary>
	public bool BuyAndEquipItem(Shop.BuyType buyType, Shop.StockItem stockItem, int itemIndex, int itemCount, bool updateAndSave = true)
	{
		if (stockItem == null)
			return false;
		if (itemIndex < 0)
			return false;
		if (itemCount <= 0)
			return false;

		var stats = MonoSingleton<GameController>.Instance.Stats;
		
		// Buy this item
		var status = MonoSingletonAuto<Shop>.Instance.BuyItem(buyType, itemIndex, itemCount, stats);

		if (status != Shop.BuyStatus.Bought)
			return false;
		
		// Deactivate other items in this category
		if (stockItem.ExclusiveInCategory())
		{
			MonoSingletonAuto<Shop>.Instance.DeactivateAllBasketItemsByCategory(stockItem.category);
		}
		
		// Activate this item
		var basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID(stockItem.basketId);
		if (basketItem != null)
			basketItem.active = true;

		// When updateAndSave is false, the costume update and the prefs save are left to the
		// caller.
		if (updateAndSave)
		{
			MonoSingleton<GameController>.Instance.UpdatePlayerCostume();
			MonoSingleton<GameController>.Instance.SavePrefs();
		}

		return true;
	}

}
