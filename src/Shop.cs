using System;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Every ItemID value is written into save strings by BasketItemToString and also indexes
/// analyticsAbbreviations. Add new IDs before MAX_ITEM and never renumber or reorder the existing
/// ones.
/// </summary>
public class Shop : MonoSingletonAuto <Shop>
{
	public enum ItemCategory
	{
		None = 0,

		Helmet,		// Equippable
		Accessory,	// Equippable

		Decoration,	// Non-equippable
		Costume,	// Non-equippable

		Currency,	// No basket item required
		Token,		// No basket item required
	}
	
	public enum BuyStatus
	{
		Bought = 0,
		Aborted,
		NotEnoughMoney,
		BoughtTooMany
	}
	
	public enum BuyType
	{
		Normal = 0,		// Buy, maybe pay
		FreeGift,		// No charge, multiple
		FreeHireSingleUse,	// No charge, dies on death, one only
		FreeHire24Hours,	// No charge, time limited
	}
	
	/// <summary>
	/// Each value is a distinct bit, so flags combine with |. A new flag must take the next power
	/// of two (256).
	/// </summary>
	public enum ItemFlags
	{		
		CanBuyMultiple = 1,
		VisibleOnPlayer = 2,
		SingleUse = 4,
		Replenish = 8,
		CanHire = 16,
		ExclusiveInCategory = 32,
		NotHeldInBasket = 64,
		TimeLimitedUse = 128,
	}
	
	public enum ItemID
	{
		None = 0,
		CostumeNormal,				//  1
		CostumeBoy,					//  2
		CostumeGirl,				//  3
		HitHelmet,					//  4
		PearlMagnet,				//  5
		Shrinker,					//  6
		SeagullRibbon,				//  7
		CostumeFish,				//  8
		CostumeShark,				//  9
		PearlPile,					// 10
		PearlPouch,					// 11
		PearlSack,					// 12
		PearlChest,					// 13
		PearlCargo,					// 14
		ContinueToken,				// 15
		HitHelmetTitanium3,			// 16
		HitHelmetTitanium5,			// 17
		PearlDoubler,				// 18
		CostumeFrogman,				// 19
		ContinueTokenPack5,			// 20
		ContinueTokenPack12,		// 21
		ContinueTokenPack25,		// 22
		ContinueTokenPack60,		// 23
		ContinueTokenPack125,		// 24
		MAX_ITEM					// Not an item, never used
	}
	
	public enum ShopPresentation
	{
		Static = 0,					// No spins
		SpinFull,					// Normal full 360 spin
		SpinPartial					// Limited swing
	}
	
#pragma warning disable 0649
	// Inner class so we can construct Shop items with an enum ItemCategory field
	public class StockItem
	{
		public ItemCategory category;
		public ItemID id;
		public ItemID basketId;
		public string iapSku;
    	public string iapSku2;
		public ObscuredInt pearlCost;
		public int flags;
		public string noun;
		public string nounPhrase;
		public string description;
		public ObscuredInt packQuantity;
		public ObscuredInt contentQuantity;
		public int timeLimitHours;
		public int sortOrder;
		public ShopPresentation shopPresentation;
		public float shopTiltX;
		
		public StockItem(ItemCategory category, ItemID id, ItemID basketId, string iapSku, int pearlCost, int flags, string noun, string nounPhrase, string description, int packQuantity, int contentQuantity, int timeLimitHours, int sortOrder, ShopPresentation shopPresentation, float shopTiltX)
		{
			this.category = category;
			this.id = id;
			this.basketId = basketId;
			this.iapSku = iapSku;
     	   // iapSku2 keeps the SKU given at construction. ApplyTweaks may later clear iapSku for
     	   // pearl pricing, but IAP lookups and the premium check still match iapSku2.
     	   iapSku2 = iapSku;
			this.pearlCost = pearlCost;
			this.flags = flags;
			// Text is resolved through TextManager here. ApplyTweaks then fills any {0}
			// placeholder in noun and nounPhrase once, so that placeholder must survive this
			// lookup.
			this.noun = TextManager.Msg(noun);
			this.nounPhrase = TextManager.Msg(nounPhrase);
			this.description = TextManager.Msg(description);
			this.packQuantity = packQuantity;
			this.contentQuantity = contentQuantity;
			this.timeLimitHours = timeLimitHours;
			this.sortOrder = sortOrder;
			this.shopPresentation = shopPresentation;
			this.shopTiltX = shopTiltX;
		}

		public bool CanBuyMultiple()
		{
			// True when the CanBuyMultiple bit is set. The sibling methods below test their own
			// bits the same way.
			return !((flags & (int)(ItemFlags.CanBuyMultiple)) == 0);
		}
		
		public bool VisibleOnPlayer()
		{
			return !((flags & (int)(ItemFlags.VisibleOnPlayer)) == 0);
		}
		
		public bool SingleUse()
		{
			return !((flags & (int)(ItemFlags.SingleUse)) == 0);
		}
		
		public bool Replenish()
		{
			return !((flags & (int)(ItemFlags.Replenish)) == 0);
		}
		
		public bool CanHire()
		{
			return !((flags & (int)(ItemFlags.CanHire)) == 0);
		}
		
		public bool ExclusiveInCategory()
		{
			return !((flags & (int)(ItemFlags.ExclusiveInCategory)) == 0);
		}
		
		public bool  NotHeldInBasket()
		{
			return !((flags & (int)(ItemFlags.NotHeldInBasket)) == 0);
		}
		
		public bool  TimeLimitedUse()
		{
			return !((flags & (int)(ItemFlags.TimeLimitedUse)) == 0);
		}
	};
#pragma warning restore 0649
	
#pragma warning disable 0649
	// Inner class for contents of a basket. There may be more than 1 instance of an item.
	public class BasketItem
	{
		public ItemID id;			// Can be looked up in our stock item table
		public ObscuredInt count;		// How many items per pack, e.g. 1 for a single item, 10 for a ten pack
		public ObscuredInt contentCount;	// How many full uses are left with this item, e.g. 10 if we've never used it
		public bool active;		// We can buy multiple, but we can wear only 1 active per category. Switch by tapping basket
		public bool singleUse;		// This is a single use purchase e.g. hired helmet, so remove when count decrements to 0
		public ObscuredInt lifetimeHours;	// This is a time limited purchase e.g. hired helmet, so remove when purchaseTime exceeds this figure
		public DateTime purchaseDateTime;
		
		public BasketItem(ItemID id, int count, int contentCount, bool active, bool singleUse, int lifetimeHours, DateTime purchaseDateTime)
		{
			this.id = id;
			this.count = count;
			this.contentCount = contentCount;
			this.active = active;
			this.singleUse = singleUse;
			this.lifetimeHours = lifetimeHours;
			this.purchaseDateTime = purchaseDateTime;
		}
	};
#pragma warning restore 0649

	// Master list of things in the shop.
	private  List <StockItem> stockItems;
	
	// List of what the player currently has or is using, both premium and non-premium
	private  List <BasketItem> basketItems;
	
	// Analytics requires single character abbreviated names.
	[NonSerialized] public string[] analyticsAbbreviations =
	{
	"-",
	"O",		// CostumeNormal
	"B",		// CostumeBoy
	"G",		// CostumeGirl
	"H",		// HitHelmet
	"M",		// PearlMagnet
	"S",		// Shrinker
	"R",		// SeagullRibbon
	"F",		// CostumeFish
	"K",		// CostumeShark
	"-",		// PearlPile
	"-",		// PearlPouch
	"-",		// PearlSack
	"-",		// PearlChest
	"-",		// PearlCargo
	"C",		// ContinueToken
	"T",		// HitHelmetTitanium3
	"U",		// HitHelmetTitanium5
	"D",		// PearlDoubler
	"A",		// CostumeFrogman
	"-",		// ContinueTokenPack5
	"-",		// ContinueTokenPack12
	"-",		// ContinueTokenPack25
	"-",		// ContinueTokenPack60
	"-",		// ContinueTokenPack125
	};
	
	//--------------------------------------
	// Create the one and only
	//--------------------------------------
	public override  void  OnCreate()
	{
		Initialise();
	}
	
	//--------------------------------------
	//
	//--------------------------------------
	public void  Initialise()
	{
		InitialiseStockItems();

		// The basket starts empty. A save load or CreateDefaultBasket fills it; the basket methods
		// return empty results or do nothing until then.
		basketItems = new List <BasketItem>();
		
		// No basket populate - we will load player save instead
	}
	
	//--------------------------------------
	//
	//--------------------------------------
	public void  InitialiseStockItems()
	{		
		// This creates a fresh list, so any items ApplyTweaks added earlier are dropped. Call
		// ApplyTweaks again after this.
		stockItems = new List<StockItem>();
		
		// Argument order after the flags: noun, phrase and description keys, packQuantity,
		// contentQuantity, timeLimitHours, sortOrder, presentation, tilt. For helmets,
		// contentQuantity is overwritten in ApplyTweaks.
		stockItems.Add(new StockItem(ItemCategory.Helmet, ItemID.HitHelmet, ItemID.HitHelmet, string.Empty,
						1, (int)ItemFlags.CanBuyMultiple | (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.SingleUse | (int)ItemFlags.CanHire | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_NHitHelmet", "ShopItemNounPhrase_NHitHelmet", "ShopItemDescription_NHitHelmet", 1, 1, 0, 10,
						ShopPresentation.SpinFull, 0f));

		stockItems.Add(new StockItem(ItemCategory.Accessory, ItemID.Shrinker, ItemID.Shrinker, string.Empty,
						1, (int)ItemFlags.CanBuyMultiple | (int)ItemFlags.SingleUse | (int)ItemFlags.CanHire, "ShopItemNoun_Shrinker", "ShopItemNounPhrase_Shrinker", "ShopItemDescription_Shrinker", 1, 1, 0, 20,
						ShopPresentation.SpinFull, 0f));
		stockItems.Add(new StockItem(ItemCategory.Accessory, ItemID.PearlMagnet, ItemID.PearlMagnet, string.Empty,
						1, (int)ItemFlags.CanBuyMultiple | (int)ItemFlags.SingleUse, "ShopItemNoun_PearlMagnet", "ShopItemNounPhrase_PearlMagnet", "ShopItemDescription_PearlMagnet", 1, 1, 0, 21,
						ShopPresentation.SpinFull, 0f));

		// TimeLimitedUse with timeLimitHours 24 means UpdateTimeLimitedItems removes this item 24
		// hours after purchase.
		stockItems.Add(new StockItem(ItemCategory.Decoration, ItemID.SeagullRibbon, ItemID.SeagullRibbon, string.Empty,
						1, (int)ItemFlags.TimeLimitedUse, "ShopItemNoun_SeagullRibbon", "ShopItemNounPhrase_SeagullRibbon",  "ShopItemDescription_SeagullRibbon", 1, 1, 24, 30,
						ShopPresentation.SpinFull, 0f));
		
		stockItems.Add(new StockItem(ItemCategory.Costume, ItemID.CostumeBoy, ItemID.CostumeBoy, string.Empty,
						1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_CostumeCamoflage", "ShopItemNounPhrase_CostumeCamoflage", "ShopItemDescription_CostumeCamoflage", 1, 1, 0, 40,
						ShopPresentation.Static, 15f));
		stockItems.Add(new StockItem(ItemCategory.Costume, ItemID.CostumeGirl, ItemID.CostumeGirl, string.Empty,
						1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_CostumeFlowers", "ShopItemNounPhrase_CostumeFlowers", "ShopItemDescription_CostumeFlowers", 1, 1, 0, 41,
						ShopPresentation.Static, 15f));
		stockItems.Add(new StockItem(ItemCategory.Costume, ItemID.CostumeShark, ItemID.CostumeShark, string.Empty,
						1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_CostumeShark", "ShopItemNounPhrase_CostumeShark", "ShopItemDescription_CostumeShark", 1, 1, 0, 42,
						ShopPresentation.Static, 15f));
		stockItems.Add(new StockItem(ItemCategory.Costume, ItemID.CostumeFish, ItemID.CostumeFish, string.Empty,
						1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_CostumeFish", "ShopItemNounPhrase_CostumeFish", "ShopItemDescription_CostumeFish", 1, 1, 0, 43,
						ShopPresentation.Static, 15f));
		stockItems.Add(new StockItem(ItemCategory.Costume, ItemID.CostumeFrogman, ItemID.CostumeFrogman, string.Empty,
						1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_CostumeFrogman", "ShopItemNounPhrase_CostumeFrogman", "ShopItemDescription_CostumeFrogman", 1, 1, 0, 44,
						ShopPresentation.Static, 15f));
		// This costume costs 0 pearls. It is the one CreateDefaultBasket grants and NudityCheck
		// falls back to.
		stockItems.Add(new StockItem(ItemCategory.Costume, ItemID.CostumeNormal, ItemID.CostumeNormal, string.Empty,
						0, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_CostumeOriginal", "ShopItemNounPhrase_CostumeOriginal", "ShopItemDescription_CostumeOriginal", 1, 1, 0, 45,
						ShopPresentation.Static, 15f));
	}
	
	//--------------------------------------
	// Apply game tweaks to stock items.
	//--------------------------------------
	public void ApplyTweaks()
	{
		// Each call appends items to stockItems with no duplicate check. Run this once after
		// InitialiseStockItems, or the catalogue will hold duplicates.
		GameTweaks tweaks = GameController.Instance.Tweaks;
		GameSettings settings = GameController.Instance.Settings;

		// ------- Additional setup after tweaks have been applied -------
		
		// Premium helmets, accessories first
		stockItems.Add(new StockItem(ItemCategory.Helmet, ItemID.HitHelmetTitanium3, ItemID.HitHelmetTitanium3, "helmet_titanium3",
							1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.Replenish | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_NHitHelmetTitanium", "ShopItemNounPhrase_NHitHelmetTitanium", "ShopItemDescription_NHitHelmetTitanium", 1, 1, 0, 11,
							ShopPresentation.SpinFull, 0f));
		stockItems.Add(new StockItem(ItemCategory.Helmet, ItemID.HitHelmetTitanium5, ItemID.HitHelmetTitanium5, "helmet_titanium5",
							1, (int)ItemFlags.VisibleOnPlayer | (int)ItemFlags.Replenish | (int)ItemFlags.ExclusiveInCategory, "ShopItemNoun_NHitHelmetTitanium", "ShopItemNounPhrase_NHitHelmetTitanium", "ShopItemDescription_NHitHelmetTitanium", 1, 1, 0, 12,
							ShopPresentation.SpinFull, 0f));
		stockItems.Add(new StockItem(ItemCategory.Accessory, ItemID.PearlDoubler, ItemID.PearlDoubler, "pearl_doubler",
							1, 0, "ShopItemNoun_PearlDoubler", "ShopItemNounPhrase_PearlDoubler", "ShopItemDescription_PearlDoubler", 1, 1, 0, 22,
							ShopPresentation.SpinPartial, 0f));
		
		// Pearl currency packs only exist when multi-IAP is on and not in Dummy mode. The unlock
		// price override below uses the opposite condition.
		if (tweaks.multiIAPAvailable && ! settings.Dummy)
		{ 
			stockItems.Add(new StockItem(ItemCategory.Currency, ItemID.PearlPile, ItemID.PearlPile, "pearl_pile",
								0, (int)ItemFlags.NotHeldInBasket, "ShopItemNoun_PearlPile", "ShopItemNounPhrase_PearlPile", "ShopItemDescription_PearlPile", 1, 1, 0, 50,
								ShopPresentation.SpinPartial, 30f));
			stockItems.Add(new StockItem(ItemCategory.Currency, ItemID.PearlSack, ItemID.PearlSack, "pearl_sack",
								0, (int)ItemFlags.NotHeldInBasket, "ShopItemNoun_PearlSack", "ShopItemNounPhrase_PearlSack", "ShopItemDescription_PearlSack", 1, 1, 0, 51,
								ShopPresentation.SpinPartial, 30f));
			stockItems.Add(new StockItem(ItemCategory.Currency, ItemID.PearlChest, ItemID.PearlChest, "pearl_chest",
								0, (int)ItemFlags.NotHeldInBasket, "ShopItemNoun_PearlChest", "ShopItemNounPhrase_PearlChest", "ShopItemDescription_PearlChest", 1, 1, 0, 52,
								ShopPresentation.SpinPartial, 30f));
		}
		
		// Continue tokens independent of pearl IAP toggle
		stockItems.Add(new StockItem(ItemCategory.Token, ItemID.ContinueTokenPack5, ItemID.ContinueToken, "continue_5",
							0, (int)ItemFlags.CanBuyMultiple, "ShopItemNoun_ContinueTokenMultiple", "ShopItemNounPhrase_ContinueTokenMultiple", "ShopItemDescription_ContinueToken3", 5, 1, 0, 60,
							ShopPresentation.SpinPartial, 40f));
		stockItems.Add(new StockItem(ItemCategory.Token, ItemID.ContinueTokenPack12, ItemID.ContinueToken, "continue_12",
							0, (int)ItemFlags.CanBuyMultiple, "ShopItemNoun_ContinueTokenMultiple", "ShopItemNounPhrase_ContinueTokenMultiple", "ShopItemDescription_ContinueToken3", 12, 1, 0, 61,
							ShopPresentation.SpinPartial, 37f));
		stockItems.Add(new StockItem(ItemCategory.Token, ItemID.ContinueTokenPack25, ItemID.ContinueToken, "continue_25",
							0, (int)ItemFlags.CanBuyMultiple, "ShopItemNoun_ContinueTokenMultiple", "ShopItemNounPhrase_ContinueTokenMultiple", "ShopItemDescription_ContinueToken3", 25, 1, 0, 62,
							ShopPresentation.SpinPartial, 34f));
		stockItems.Add(new StockItem(ItemCategory.Token, ItemID.ContinueTokenPack60, ItemID.ContinueToken, "continue_60",
							0, (int)ItemFlags.CanBuyMultiple, "ShopItemNoun_ContinueTokenMultiple", "ShopItemNounPhrase_ContinueTokenMultiple", "ShopItemDescription_ContinueToken3", 60, 1, 0, 63,
							ShopPresentation.SpinPartial, 30f));
		stockItems.Add(new StockItem(ItemCategory.Token, ItemID.ContinueTokenPack125, ItemID.ContinueToken, "continue_125",
							0, (int)ItemFlags.CanBuyMultiple, "ShopItemNoun_ContinueTokenMultiple", "ShopItemNounPhrase_ContinueTokenMultiple", "ShopItemDescription_ContinueToken3", 125, 1, 0, 64,
							ShopPresentation.SpinPartial, 27f));
		
		StockItem stockItem;
		
		// Override item pricing (costume unlocks)
		if ( ! tweaks.multiIAPAvailable || settings.Dummy)
		{ 
			for (int n=0; n<tweaks.shopUnlockPricingOverride.Count; ++n)
			{
				stockItem = FindStockItemByID(tweaks.shopUnlockPricingOverride[n].itemID);
			
				if (stockItem != null)
				{
					stockItem.pearlCost = tweaks.shopUnlockPricingOverride[n].pearls;
					stockItem.iapSku = string.Empty;
				}
			}
		}
		
		// Override pack quantity for pearls	
		for (int n=0; n<tweaks.pearlPackQuantities.Count; ++n)
		{
			stockItem = FindStockItemByID(tweaks.pearlPackQuantities[n].itemID);
			
			if (stockItem != null)
			{
				// This fills the {0} in the currency noun with the pack's pearl amount. Each call
				// uses up the placeholder, so a second pass would have nothing to fill.
				stockItem.contentQuantity = tweaks.pearlPackQuantities[n].pearls;				
				stockItem.noun = String.Format(stockItem.noun, stockItem.contentQuantity);
				stockItem.nounPhrase = String.Format(stockItem.nounPhrase, stockItem.contentQuantity);
			}
		}

		// Override item pricing (pearl shops)
		for (int n=0; n<tweaks.pearlPricing.priceList.Count; ++n)
		{
			stockItem = FindStockItemByID(tweaks.pearlPricing.priceList[n].itemID);
			
			if (stockItem != null)
			{
				stockItem.pearlCost = tweaks.pearlPricing.priceList[n].pearls;
			}
		}

		// Plurals for continue tokens
		for (int n=0; n<GetStockItemCount(); ++n)
		{
			stockItem = GetStockItem(n);
			
			if (stockItem != null)
			{
				if (stockItem.category == ItemCategory.Token)
				{				
					if (stockItem.packQuantity == 1)
					{
						stockItem.noun = string.Format(TextManager.Msg("ShopItemNoun_ContinueTokenSingle"), stockItem.packQuantity);
						stockItem.nounPhrase = string.Format(TextManager.Msg("ShopItemNounPhrase_ContinueTokenSingle"), stockItem.packQuantity);
					}
					else
					{
						stockItem.noun = string.Format(TextManager.Msg("ShopItemNoun_ContinueTokenMultiple"), stockItem.packQuantity);
						stockItem.nounPhrase = string.Format(TextManager.Msg("ShopItemNounPhrase_ContinueTokenMultiple"), stockItem.packQuantity);
					}
				}
			}
		}
		
		// Set up prangs after override has been loaded
		for (int n=0; n<GetStockItemCount(); ++n)
		{
			stockItem = GetStockItem(n);
			
			if (stockItem != null)
			{
				if (stockItem.category == ItemCategory.Helmet)
				{				
					switch (stockItem.id)
					{
						case ItemID.HitHelmet:			stockItem.contentQuantity = (ObscuredInt)tweaks.hitHelmetPrangs;	break;
						case ItemID.HitHelmetTitanium3:	stockItem.contentQuantity = 3;										break;
						case ItemID.HitHelmetTitanium5:	stockItem.contentQuantity = 5;										break;
					}
					
					stockItem.noun = String.Format(stockItem.noun, stockItem.contentQuantity);
					stockItem.nounPhrase = String.Format(stockItem.nounPhrase, stockItem.contentQuantity);
				}
			}
		}

		// Items are appended in no particular order, so sortOrder decides the final order. Stock
		// indexes are only stable after this sort, so resolve them afterwards.
		stockItems.Sort(StockItemSorter);
	}

	//--------------------------------------
	// Sort stock items by sort order.
	//--------------------------------------
	static int StockItemSorter(StockItem a, StockItem b)
	{
		return a.sortOrder.CompareTo(b.sortOrder);
	}
	
	//--------------------------------------
	// Populate a basket with the free items the game gives us.
	//--------------------------------------
	public void CreateDefaultBasket()
	{
		if (basketItems == null)
			return;
			
		// This replaces the whole basket. The free costume starts active, is not single use, and
		// has no lifetime, so death and expiry never remove it.
		basketItems.Clear();
		basketItems.Add (new BasketItem(ItemID.CostumeNormal,		// id
										1,							// count
										1,							// contentCount
										true,						// active
										false,							// Don't ditch this item on death, terminal event
										0,
										DateTime.UtcNow));
	}
	
	//--------------------------------------
	// Is an item worn, ignoring count?
	//--------------------------------------
	public bool IsItemInBasket(ItemID itemID)
	{
		if (basketItems == null)
			return false;
			
		// Only the first entry with this ID is looked at. A matching entry with count 0 gives
		// false even if a later duplicate exists.
		for (int n=0; n<basketItems.Count; ++n)
		{
			if (basketItems[n].id == itemID)
			{
				if (basketItems[n].count > 0 )
					return true;
				
				return false;
			}
		}
		
		return false;
	}
	
	//--------------------------------------
	// Linear search for an item by ID.
	//--------------------------------------
	public StockItem FindStockItemByID(ItemID id)
	{
		if (stockItems != null)
		{
			for (int n=0; n<stockItems.Count; ++n)
			{
				if (stockItems[n].id == id)
					return stockItems[n];
			}
		}

		return null;
	}
	
	//--------------------------------------
	// Linear search for an item by type. Don't need this every frame...
	//--------------------------------------
	public int FindStockItemIndexByID(ItemID id)
	{
		if (stockItems != null)
		{
			for (int n=0; n<stockItems.Count; ++n)
			{
				if (stockItems[n].id == id)
					return n;
			}
		}

		return -1;
	}
	
	//--------------------------------------
	// Similar for IAPs
	//--------------------------------------
	public int FindStockItemIndexByIAPSku(string sku)
	{
		if (stockItems != null)
		{
			for (int n=0; n<stockItems.Count; ++n)
			{
				// Either SKU matches, so a purchase still resolves after ApplyTweaks has cleared
				// iapSku.
				if ((stockItems[n].iapSku == sku) || (stockItems[n].iapSku2 == sku))
					return n;
			}
		}

		return -1;
	}
	
	//--------------------------------------
	// Find a basket item, if present.
	//--------------------------------------
	public BasketItem FindBasketItemByID(ItemID itemID)
	{
		if (basketItems != null)
		{
			for (int n=0; n<basketItems.Count; ++n)
			{
				if (basketItems[n].id == itemID)
					return basketItems[n];
			}
		}
		
		return null;
	}
	
	//--------------------------------------
	// Find the current (first) item in active list that matches this category.
	//--------------------------------------
	public BasketItem FindActiveBasketItemByCategory(ItemCategory category)
	{
		if (basketItems == null)
			return null;
			
		for (int n=0; n<basketItems.Count; ++n)
		{
			// Entries with count 0 are skipped even when still marked active.
			if (basketItems[n].count == 0)
				continue;
			
			if ( ! basketItems[n].active)
				continue;
			
			StockItem item = FindStockItemByID(basketItems[n].id);
			
			if (item == null)
				continue;
				
			if (item.category == category)
			{
				return basketItems[n];
			}
		}
		
		return null;
	}
	
	//--------------------------------------
	// We can we wear more than one thing at a time, e.g. a ring on more than one finger
	//--------------------------------------
	public List <BasketItem> GetActiveBasketItemsByCategory(ItemCategory category)
	{
		if (basketItems == null)
			return null;
			
		// This always returns a new list (possibly empty) while the basket exists, and null only
		// before Initialise. Callers must handle both cases.
		List <BasketItem> activeItems = new List<BasketItem>(10);
			
		for (int n=0; n<basketItems.Count; ++n)
		{
			if (basketItems[n].count == 0)
				continue;
			
			if ( ! basketItems[n].active)
				continue;
			
			StockItem item = FindStockItemByID(basketItems[n].id);
			
			if (item == null)
				continue;
				
			if (item.category == category)
			{
				activeItems.Add (basketItems[n]);
			}
		}	
		
		return activeItems;
	}
		
	//--------------------------------------
	// Consume an item - reduce its count by one. Return true if we have more uses.
	//--------------------------------------
	public bool ConsumeBasketItem(ItemID itemID)
	{
		BasketItem item = FindBasketItemByID(itemID);
		
		if (item != null)
		{
			// contentCount never goes below 0. It returns false once the last use is spent, and
			// also when the item is not owned.
			if (item.contentCount > 0)
			{
				item.contentCount--;
			}
			
			return item.contentCount > 0;
		}

		return false;
	}
	
	//--------------------------------------
	// How many things in basket? Not counting multiple loadouts
	//--------------------------------------
	public int GetBasketItemCount()
	{
		if (basketItems == null)
			return 0;
			
		return basketItems.Count;
	}
	
	//--------------------------------------
	// Create string representation of a basket item. Sync with CreateBasketItemFromString()
	//--------------------------------------
	public string BasketItemToString(int index)
	{
		if (basketItems == null)
			return null;
			
		if (index < 0 || index >= basketItems.Count)
			return null;
		
		BasketItem basketItem = basketItems[index];
		
		int id                  = (int)basketItem.id;
		int count               = (int)basketItem.count;
		int contentCount		= (int)basketItem.contentCount;
		int active              = (basketItem.active) ? 1 : 0;
		int killAfterUse;
		
		// Hours or literally single use
		if (basketItem.lifetimeHours > 0)
		{
			// killAfterUse packs two fields into one number: a negative value is lifetime hours, 1
			// is single use, and 0 is neither. Lifetime takes precedence, so a timed single-use
			// item saves as timed only. For example, a 24-hour hire of ID 7 saves as
			// "7,1,1,0,-24,<time>".
			killAfterUse = -basketItem.lifetimeHours;
		}
		else
		if (basketItem.singleUse)
		{
			killAfterUse = 1;
		}
		else
		{
			killAfterUse = 0;
		}
		
		// The "o" round-trip format keeps the UTC kind, which the RoundtripKind parse on load
		// depends on. It contains no commas, so the six-field split holds.
		string purchaseTime		= basketItem.purchaseDateTime.ToString("o");
		
		string str = String.Format("{0},{1},{2},{3},{4},{5}", id, count, contentCount, active, killAfterUse, purchaseTime);

		return str;
	}
	
	//--------------------------------------
	// Create a basket item from its string representation, used for loading save and returning a player from the future.
	//--------------------------------------
	public BasketItem CreateBasketItemFromString(string str)
	{
		// A null str throws here. The ID is not checked against ItemID, so unknown values pass
		// through as a cast.
		var strItems = str.Split(',');
		bool versionSix;
		
		switch (strItems.Length)
		{
			// Old version without time stamp
			case 5:
			{
				versionSix = false;
				break;
			}
				
			// New version with time stamp
			case 6:
			{
				versionSix = true;
				break;
			}
				
			// Corrupt save data, probably out by a comma
			default:
			{
				return null;
			}
		}
		
		int id;
		
		if ( ! Int32.TryParse(strItems[0], out id))
			return null;
		
		int count;
		
		if ( ! Int32.TryParse(strItems[1], out count))
			return null;
		
		int activeUses;
		
		if ( ! Int32.TryParse(strItems[2], out activeUses))
			return null;
		
		int active;
		
		if ( ! Int32.TryParse(strItems[3], out active))
			return null;
		
		int killAfterUse;
		
		if ( ! Int32.TryParse(strItems[4], out killAfterUse))
			return null;
			
		DateTime purchaseTime;
		bool singleUse;
		int lifetimeHours;
		
		if (versionSix)
		{
			if (DateTime.TryParse(strItems[5], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out purchaseTime))
			{
				// purchaseTime is valid
			}
			else
			{
				// Unreadable time stamp, use current time as baseline
				purchaseTime = DateTime.UtcNow;
			}
		}
		else
		{
			// Version five, now nulled by version six, use current time as baseline
			purchaseTime = DateTime.UtcNow;
		}
		
		singleUse = false;
		lifetimeHours = 0;
			
		if (killAfterUse < 0)
		{
			lifetimeHours = -killAfterUse;
		}
		else
		if (killAfterUse == 1)
		{
			singleUse = true;
		}
		else
		{
			singleUse = false;
		}
		
		BasketItem basketItem = new BasketItem(
								(ItemID)id,
								count,
								activeUses,
								active > 0,
								singleUse,
								lifetimeHours,
								purchaseTime);
		
		return basketItem;
	}
	
	//--------------------------------------
	// Wipe
	//--------------------------------------
	public void RemoveAllBasketItems()
	{
		if (basketItems == null)
			return;
		
		basketItems.Clear();
	}
	
	//--------------------------------------
	// Add one specified. No multiple checks, we are reinstating a previous game state we know is valid.
	//--------------------------------------
	public void AddBasketItem(BasketItem item)
	{
		if (basketItems == null)
			return;
		
		basketItems.Add(item);
	}
	
	//--------------------------------------
	// How many shop items? Don't call this more than once per frame.
	//--------------------------------------
	public int GetStockItemCount()
	{
		if (stockItems == null)
			return 0;
			
		return stockItems.Count;
	}
	
	//--------------------------------------
	// Get a stock item by index.
	//--------------------------------------
	public StockItem GetStockItem(int index)
	{
		if (stockItems == null)
			return null;
		
		if (index < 0 || index >= stockItems.Count)
			return null;
		
		return stockItems[index];
	}
			
	//--------------------------------------
	// Time to splash the cash
	//--------------------------------------
	public BuyStatus BuyItem(BuyType buyType, int index, int quantity, PlayerStats stats)
	{
		if (stockItems == null)
			return BuyStatus.Aborted;

		if (index < 0 || index >= stockItems.Count)
			return BuyStatus.Aborted;
		
		StockItem item = stockItems[index];
		
		if (item == null)
		{
			return BuyStatus.Aborted;
		}
		
		// Duplicates are checked by basketId, so all token packs count as one owned item.
		BasketItem basketItem  = FindBasketItemByID(item.basketId);
		
		if (basketItem != null)
		{
			switch (buyType)
			{
				case BuyType.FreeHireSingleUse:
				case BuyType.FreeHire24Hours:
				{				
					// Allow multiple buys (reset)
					break;
				}
				
				default:
				{
					// Allow only one buy of a non-multiple
					if ( ! item.CanBuyMultiple() && basketItem.count > 0)
					{
						return BuyStatus.BoughtTooMany;
					}
					
					break;
				}
			}
		}
		
		//------- Currency, eat the item credits ------
		
		bool singleUse  = item.SingleUse();
		int  lifetimeHours = 0;
		
		switch (buyType)
		{
			case BuyType.Normal:
			{
				// IAP?
				if (item.iapSku.Length > 0)
				{
				}
				// Pearls?
				else
				if (item.pearlCost > 0)
				{
					if (item.pearlCost > stats.totalScore)
					{
						return BuyStatus.NotEnoughMoney;
					}
					
					stats.totalScore -= item.pearlCost;
				}
				
				break;
			}
			
			case BuyType.FreeGift:
			{
				// No charge
				break;
			}
			
			case BuyType.FreeHireSingleUse:
			{
				// No charge, single use
				singleUse = true;
				break;
			}
			
			case BuyType.FreeHire24Hours:
			{
				// No charge, 24 hour
				lifetimeHours = 24;
				break;
			}
			
			default:
			{
				return BuyStatus.Aborted;
			}
		}
				
		//------- Add the item to the basket ------
		if ( ! item.NotHeldInBasket())
		{
			if (basketItem != null)
			{
				// This stacks onto the existing count but resets uses to a full contentQuantity.
				basketItem.count         += quantity * item.packQuantity;
				basketItem.contentCount   = item.contentQuantity;
				basketItem.singleUse	  = singleUse;
			}
			else
			{
				basketItems.Add  (new BasketItem(item.basketId,
								quantity * item.packQuantity,		// count
								item.contentQuantity,				// contentCount
								false,								// active
								singleUse,							// ditch on death and other post use events
								lifetimeHours,
								DateTime.UtcNow));
			}
		}
		
		return BuyStatus.Bought;
	}

	//--------------------------------------
	// Inactivate all currently active items in a category
	//--------------------------------------
	public void DeactivateAllBasketItemsByCategory(ItemCategory category)
	{
		if (basketItems == null)
			return;
		
		for (int n=0; n<basketItems.Count; ++n)
		{
			StockItem item = FindStockItemByID(basketItems[n].id);
			
			if (item == null)
				continue;
				
			if (item.category == category)
			{
				basketItems[n].active = false;
			}
		}
	}
	
	//--------------------------------------
	// Update basket after player's death - decrement all single use worn singleUse items and remove them if they have been used up.
	//--------------------------------------
	public void UpdateBasketOnDeath()
	{
		if (basketItems == null)
			return;
			
		// Phase 1: each active single-use item loses one from its count per death.
		for (int n=0; n<basketItems.Count; ++n)
		{
			if (basketItems[n].active)
			{
				if (basketItems[n].singleUse)
				{
					basketItems[n].count--;
				}
			}
		}
		
		bool deletedAnItem = false;
		
		// The scan restarts after each RemoveAt, because removing shifts later entries down and a
		// continuing loop would skip the next one.
		while (true)
		{		
			bool deletedAnItemThisPass = false;
		
			// Phase 2 - ditch any worn single use items that have now been fully used
			for (int n=0; n<basketItems.Count; ++n)
			{
				if (basketItems[n].active)
				{
					if (basketItems[n].singleUse)
					{
						if (basketItems[n].count <= 0)
						{
							basketItems.RemoveAt(n);
							deletedAnItemThisPass = true;
							deletedAnItem         = true;
							break;
						}
					}
				}
			}
			
			if ( ! deletedAnItemThisPass)
			{
				break;
			}
		}
		
		// Phase 3 - replenish items with new full use count
		for (int n=0; n<basketItems.Count; ++n)
		{
			StockItem item = FindStockItemByID(basketItems[n].id);
			
			if (item == null)
				continue;
				
			if (item.Replenish())
			{
				basketItems[n].contentCount = item.contentQuantity;
			}
		}
		
		// Remove costumes and revert to naked is last resort
		if (deletedAnItem)
		{
			NudityCheck();
		}
	}
	
	//--------------------------------------
	// Time is passing
	//--------------------------------------
	public bool UpdateTimeLimitedItems()
	{
		if (basketItems == null)
			return false;
		
		bool deletedAnItem = false;
		
		DateTime now = DateTime.UtcNow;
			
		// This uses the same restart-after-remove pattern as UpdateBasketOnDeath. Basket entries
		// whose ID is not in the catalogue are never expired.
		while (true)
		{		
			bool deletedAnItemThisPass = false;
				
			for (int n=0; n<basketItems.Count; ++n)
			{
				StockItem item = FindStockItemByID(basketItems[n].id);
				
				if (item == null)
					continue;

				// Per-item lifetime (for example, a 24-hour hire) is checked first. The
				// stock-level TimeLimitedUse limit below applies as well, and whichever expires
				// first removes the item.
				if (basketItems[n].lifetimeHours > 0)
				{
					// Specific life remaining stored with this basket item instance
					TimeSpan age = now - basketItems[n].purchaseDateTime;

					if (age.TotalHours >= basketItems[n].lifetimeHours)
					{
						basketItems.RemoveAt(n);
						deletedAnItemThisPass = true;
						deletedAnItem         = true;
						break;
					}
				}

				if (item.TimeLimitedUse())
				{
					// Generic default life limit
					TimeSpan age = now - basketItems[n].purchaseDateTime;

					if (age.TotalHours >= item.timeLimitHours)
					{
						basketItems.RemoveAt(n);
						deletedAnItemThisPass = true;
						deletedAnItem         = true;
						break;
					}
				}
			}
			
			if ( ! deletedAnItemThisPass)
			{
				break;
			}
		}
		
		if (deletedAnItem)
		{
			// Returns true only when something expired. NudityCheck has already run by then, so
			// the active costume may have changed.
			NudityCheck();
			return true;
		}
		
		return false;
	}
	
	//--------------------------------------
	// No more costumes left? Revert to naked
	//--------------------------------------
	public void NudityCheck()
	{
		// This local shadows the basketItems field. It holds only the active costumes.
		List <Shop.BasketItem> basketItems = GetActiveBasketItemsByCategory(Shop.ItemCategory.Costume);
		
		if (basketItems != null && basketItems.Count > 0)
			return;
			
		// If someone made a game with no costumes, no need to revert to .CostumeNormal
		Shop.BasketItem freeCostume = FindBasketItemByID(Shop.ItemID.CostumeNormal);
		
		if (freeCostume != null)
		{
			freeCostume.active = true;
		}
	}
	
	//--------------------------------------
	//
	//--------------------------------------
	public bool  HasPremiumBasketItemInCategory(ItemCategory category)
	{
		for (int n=0; n<GetStockItemCount(); ++n)
		{
			Shop.StockItem stockItem = GetStockItem(n);
			
			if (stockItem.category != category)
			{
				continue;
			}
			
			if (stockItem.iapSku2.Length == 0)
			{
				continue;
			}
			
			if (FindBasketItemByID(stockItem.basketId) == null)
			{
				continue;
			}
			
			return true;
		}
		
		return false;
	}
}
