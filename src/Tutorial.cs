/*
 * Holds scripted tutorial sequences as lists of action stages and steps through them. Initialise
 * builds a purchase list and a gacha list, each only once. It reads the pearl prices of two shop
 * items so that the pearls awarded equal those prices, then leaves the tutorial inactive with the
 * purchase list selected. SetActive picks a list by index and, when the active flag changes,
 * resets the shared carousel, dialog, buy, timer and gacha fields. When activating, it loads the
 * first stage. NextStage copies the entry at index stage into currentStage and advances the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial
{
	public enum TutorialAction
	{
		ClearBasket,
		DialogSetItem,
		ShowDialog,
		WaitForDialog,
		CarouselLocked,
		CarouselSetItem,
		CarouselSpinToItem,
		CarouselSelected,
		AwardPearls,
		SetBuyItem,
		WaitForBuy,
		SetTimer,
		WaitForTimer,
		Finish,
		GachaShowAdvert,
		GachaWait,
		GachaChooseItem,
		GachaSpinToItem,
		GachaSpinWait,
		GachaAwardItem,
		IgnoreInputs,
		AwardItem
	}

	/// <summary>
	/// One step of a sequence: action selects the step and the three values are its arguments, used
	/// per action as Initialise shows. For example, intValue holds an item ID or a pearl count,
	/// floatValue holds the duration for SetTimer, and boolValue switches CarouselLocked and
	/// IgnoreInputs on or off.
	/// </summary>
	public struct TutorialStage
	{
		public TutorialAction action;
		public bool boolValue;
		public int intValue;
		public float floatValue;

		public TutorialStage(TutorialAction action, bool boolValue, int intValue, float floatValue)
		{
			this.action = action;
			this.boolValue = boolValue;
			this.intValue = intValue;
			this.floatValue = floatValue;
		}
	}

	public List<TutorialStage> purchaseStages;
	public List<TutorialStage> gachaStages;
	public List<TutorialStage> stages;

	/// <summary>
	/// Index of the next stage to load, not of the one in currentStage; after the first NextStage
	/// it is 1.
	/// </summary>
	public int stage;
	public TutorialStage currentStage;
	public bool active;

	public bool carouselLocked;
	public bool ignoreInputs;
	public Shop.ItemID carouselItemID;
	public Shop.ItemID dialogItemID;
	public Shop.ItemID buyItemID;
	public int gachaQuantity;
	public float timer;

	public void Initialise()
	{
		// Preload prices.
		Shop.ItemID helmetID = Shop.ItemID.HitHelmet;
		int helmetPearls = 0;
		Shop.StockItem si = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(helmetID);
		// A missing stock item leaves the award at 0 pearls, and pearlCost is truncated to int.
		if (si != null)
		{
			helmetPearls = (int)(si.pearlCost);
		}

		Shop.ItemID shrinkerID = Shop.ItemID.Shrinker;
		int shrinkerPearls = 0;
		si = MonoSingletonAuto<Shop>.Instance.FindStockItemByID(shrinkerID);
		if (si != null)
		{
			shrinkerPearls = (int)(si.pearlCost);
		}

		// Purchase Stages
		if (purchaseStages == null)
		{
			// This runs only when the list is null, so prices read by later Initialise calls never
			// reach stages built earlier. The capacity of 30 equals the number of stages added.
			purchaseStages = new List<TutorialStage>(30);

			purchaseStages.Add(new TutorialStage(TutorialAction.ClearBasket, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.CarouselLocked, true, 0, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.CarouselSetItem, false, (int)helmetID, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.DialogSetItem, false, (int)helmetID, 0));

			purchaseStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 10, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 11, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));

			// Awards the helmet's pearl cost just before SetBuyItem names the helmet; the shrinker
			// later follows the same pattern.
			purchaseStages.Add(new TutorialStage(TutorialAction.AwardPearls, false, helmetPearls, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.SetBuyItem, false, (int)helmetID, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForBuy, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.SetTimer, false, 0, 2));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForTimer, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.CarouselSelected, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.DialogSetItem, false, (int)shrinkerID, 0));

			purchaseStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 12, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.AwardPearls, false, shrinkerPearls, 0f));

			// The carousel is unlocked here, after the first purchase and before the shrinker buy
			// step.
			purchaseStages.Add(new TutorialStage(TutorialAction.CarouselLocked, false, 0, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.SetBuyItem, false, (int)shrinkerID, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForBuy, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.SetTimer, false, 0, 2));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForTimer, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.CarouselSelected, false, 0, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 14, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.AwardItem, false, 20, 8f));

			purchaseStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 13, 0f));
			purchaseStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));

			purchaseStages.Add(new TutorialStage(TutorialAction.Finish, false, 0, 0f));
		}

		// Gacha Stages
		if (gachaStages == null)
		{
			// Builds 24 stages; IgnoreInputs and CarouselLocked are switched on at the start, and
			// both are switched off just before Finish.
			gachaStages = new List<TutorialStage>(30);

			gachaStages.Add(new TutorialStage(TutorialAction.IgnoreInputs, true, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.CarouselLocked, true, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.CarouselSetItem, false, (int)helmetID, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 15, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.GachaWait, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.GachaShowAdvert, false, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.GachaWait, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 16, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.GachaChooseItem, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.GachaSpinToItem, false, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.GachaSpinWait, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.SetTimer, false, 0, 1f));
			gachaStages.Add(new TutorialStage(TutorialAction.WaitForTimer, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 17, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.GachaAwardItem, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.SetTimer, false, 0, 1.5f));
			gachaStages.Add(new TutorialStage(TutorialAction.WaitForTimer, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.ShowDialog, false, 18, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.WaitForDialog, false, 0, 0f));

			gachaStages.Add(new TutorialStage(TutorialAction.CarouselLocked, false, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.IgnoreInputs, false, 0, 0f));
			gachaStages.Add(new TutorialStage(TutorialAction.Finish, false, 0, 0f));
		}

		// Selects the purchase list while inactive. Because active starts false, the resets inside
		// SetActive are skipped on this first call.
		SetActive(false, 0);
	}

	/// <summary>
	/// A tutorialIndex of 0 picks the purchase stages and 1 the gacha stages; any other value, the
	/// default -1 included, keeps the current list.
	/// </summary>
	public void SetActive(bool active, int tutorialIndex = -1)
	{
		switch (tutorialIndex)
		{
			case 0:
				stages = purchaseStages;
				break;
			case 1:
				stages = gachaStages;
				break;
			default:
				break;
		}

		// Setting the same state again changes nothing else. For example, SetActive(true, 1) while
		// already active swaps the list but keeps stage and currentStage.
		if (this.active != active)
		{
			this.active = active;
			this.carouselLocked = false;
			this.carouselItemID = Shop.ItemID.None;
			this.dialogItemID = Shop.ItemID.None;
			this.buyItemID = Shop.ItemID.None;
			this.timer = 0f;
			this.gachaQuantity = 0;

			if (active)
			{
				// Starts at 0 and loads the first entry, so currentStage is ready at once; for the
				// purchase list that entry is ClearBasket, and stage becomes 1.
				stage = 0;
				NextStage();
			}
		}
	}

	public bool NextStage()
	{
		// Once stage reaches Count it returns false and leaves currentStage unchanged, e.g. after
		// the 30th purchase stage has loaded; a null list also returns false.
		if (stages != null && stage < stages.Count)
		{
			// Next Stage
			currentStage = stages[stage];
			stage++;
			return true;
		}

		return false;
	}
}
