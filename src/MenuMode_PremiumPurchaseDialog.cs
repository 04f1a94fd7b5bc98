/*
 * Offers the premium purchase with localized text and Buy and Cancel buttons. Begin reads price
 * info for tweaks.openShopSku, picks font scales by language, fills the title, subtitle and three
 * perk lines, maps both buttons and resets the premium reminder counter. Each button returns to
 * prevMenuMode when its delegate is null or returns true.
 */
using UnityEngine;

public class MenuMode_PremiumPurchaseDialog : MenuLogicMode
{
    // Controls
    public UIButton uiButtonBuy;
    public UIButton uiButtonCancel;
	
    public MenuController.DialogButtonPressedDelegate buttonBuyPressedDelegate = null;
    public MenuController.DialogButtonPressedDelegate buttonCancelPressedDelegate = null;

	
	public override void Begin(int prevMode)
    {
        base.Begin(prevMode);

        AddUIRoot(true);
        if (uiRoot == null)
        {
            return;
        }
		
		GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;

		// Perks text
		string currencyIso, currencySymbol, cashAmount;
		float cashAmountValue;
		// Of the out values, only the subtitle uses any: cashAmountValue decides the wording and
		// cashAmount is the text put into it.
		MonoSingleton<MenuController>.Instance.GetPurchaseInfo(tweaks.openShopSku, out currencyIso, out currencySymbol, out cashAmountValue, out cashAmount);
		UITextBlock title = Helper.FindInChildren<UITextBlock>(uiRoot, "1TextBlock");
		UITextBlock subtitle = Helper.FindInChildren<UITextBlock>(uiRoot, "2TextBlock");
		UITextBlock perk1 = Helper.FindInChildren<UITextBlock>(uiRoot, "3TextBlock");
		UITextBlock perk2 = Helper.FindInChildren<UITextBlock>(uiRoot, "4TextBlock");
		UITextBlock perk3 = Helper.FindInChildren<UITextBlock>(uiRoot, "5TextBlock");
		
		// These values apply to languages without a case below. English and American differ from
		// them only in a larger subtitle, 0.85 against 0.75.
		float titleFontScale = 1.0f;
		float subtitleFontScale = 0.75f;
		float perkFontScale = 0.6f;
		switch(ProjectGlobals.language)
		{
		case LanguageType.English:
		case LanguageType.American:
		{
			titleFontScale = 1.0f;
			subtitleFontScale = 0.85f;
			perkFontScale = 0.6f;
		} break;
		case LanguageType.French:
		{
			titleFontScale = 0.9f;
			subtitleFontScale = 0.7f;
			perkFontScale = 0.55f;
		} break;
		// Russian gets the smallest scales of the set: 0.8, 0.6 and 0.45.
		case LanguageType.Russian:
		{
			titleFontScale = 0.8f;
			subtitleFontScale = 0.6f;
			perkFontScale = 0.45f;
		} break;
		}

		if (title != null)
		{
			title.Text = TextManager.Msg("PremiumMessage_TitleNoCash");
			title.FontScale = titleFontScale;
		}
		if (subtitle != null)
		{
			// An amount of exactly 0 picks the no-cash subtitle; any other amount is formatted
			// into PremiumMessage_Title2.
			if (cashAmountValue != 0.0f)
			{
				subtitle.Text = string.Format(TextManager.Msg("PremiumMessage_Title2"), cashAmount);
			}
			else
			{
				subtitle.Text = TextManager.Msg("PremiumMessage_Title2NoCash");
			}
			subtitle.FontScale = subtitleFontScale;
		}
		if (perk1 != null)
		{
			perk1.Text = TextManager.Msg("PremiumMessage_Perk1");
			perk1.FontScale = perkFontScale;
		}
		if (perk2 != null)
		{
			perk2.Text = TextManager.Msg("PremiumMessage_Perk3");
			perk2.FontScale = perkFontScale;
		}
		if (perk3 != null)
		{
			// The pearl count for opening the shop comes from the tweaks pricing and fills the
			// last perk line.
			perk3.Text = string.Format(TextManager.Msg("PremiumMessage_Perk4"), tweaks.pearlPricing.pearlsForOpeningShop);
			perk3.FontScale = perkFontScale;
		}

		// Data
        EnableUIRoot(true);

		// Buttons
		AddButtonMapping(ref uiButtonBuy, "ButtonBuy", null, OnButtonBuy_Release, true);
		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonCancel_Release, true);
		
        PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
        // Each time this dialog begins, the player's premium reminder counter is reset.
        stats.ResetPremiumReminderCounter();
	}
	
	public override void Update()
    {
        // Escape takes the cancel path, so buttonCancelPressedDelegate can keep the dialog open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnButtonCancel_Release(null);
            return;
        }
    }
	
	public override void End(int nextMode)
    {
        if (uiRoot == null)
        {
            return;
        }
		
        RemoveButtonMapping(uiButtonBuy, null, OnButtonBuy_Release, true);
        RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release, true);
		
		RemoveUIRoot(true);
    }
	
	/// <summary>
	/// No result field is recorded here; the outcome reaches the caller only through the delegates.
	/// </summary>
	private void OnButtonBuy_Release(UIControl control)
    {
        if (buttonBuyPressedDelegate != null)
        {
            if (buttonBuyPressedDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
        else
        {
            MenuController.SetDialogMode(prevMenuMode);
        }
    }
	
	private void OnButtonCancel_Release(UIControl control)
    {
        if (buttonCancelPressedDelegate != null)
        {
            if (buttonCancelPressedDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
        else
        {
            MenuController.SetDialogMode(prevMenuMode);
        }
    }
}
