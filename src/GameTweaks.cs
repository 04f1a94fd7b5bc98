/*
 * Holds the game's tunable values. Static preset tables cover pearl prices, rewards and
 * depth-to-difficulty steps, and each instance picks one preset per area by a tier number.
 * ApplyTweaks resets to defaults, sets hard-coded tiers, applies them through SetupInstallTiers,
 * then starts the WaitForConfig coroutine on GameController. WaitForConfig polls once per frame:
 * install tiers come from the ObscuredPrefs cache or the remote config store, and the ads tier
 * from the remote session config. It stops early once stats.forceIntoShopMode is nonzero, stores
 * the install tiers once, and then chains into WaitForAdInit. SetupInstallTiers turns unknown tier
 * numbers into valid ones, so later reads always find a preset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class GameTweaks
{
	/// <summary>
	/// Pairs a shop item with a pearl amount. It serves as a price in PearlPricing and as a
	/// quantity or override price in the per-instance lists; the int argument becomes an
	/// ObscuredInt on assignment.
	/// </summary>
	public class ItemPearlPair
	{
		public Shop.ItemID	itemID;
		public ObscuredInt	pearls;

		public ItemPearlPair(Shop.ItemID itemID, int pearls)
		{
			this.itemID = itemID;
			this.pearls = pearls;
		}
	}

	/// <summary>
	/// One pricing preset: the cost of opening the shop plus per-item prices. pearlPricingTier
	/// selects one of the three static presets below.
	/// </summary>
	public class PearlPricing
	{
		public ObscuredInt				pearlsForOpeningShop;
		public List<ItemPearlPair>		priceList;

		public PearlPricing(int pearlsForOpeningShop, List<ItemPearlPair> priceList)
		{
			this.pearlsForOpeningShop = pearlsForOpeningShop;
			this.priceList = priceList;
		}
	}

	/// <summary>
	/// One rewards preset, chosen through rewardsTier from the four static instances below. Every
	/// value is held in obscured types.
	/// </summary>
	public class RewardsSettings
	{
		public ObscuredInt	giveFreeHelmetDiveCount;
		public ObscuredInt	giveFreeShrinkerDiveCount;
		public ObscuredInt	forceIntoShopDiveCount;
		public ObscuredInt	forceIntoRatingDiveCount;
		public ObscuredInt	shopSpecialOfferItemID;

		public ObscuredInt	inviteRewardsPerDay;
		public ObscuredInt	inviteRewardItemID;
		public ObscuredInt	inviteRewardItemCount;

		public ObscuredInt	freeHireItemCount;

		public ObscuredInt	mediaBrixFlex1ScoredZero;
		public ObscuredInt	mediaBrixFlex2ScoredLT75Perc;
		public ObscuredFloat	mediaBrixRewardsPerc;
		public ObscuredFloat	mediaBrixViewsPerc;

		/// <summary>
		/// Arguments are positional. p1 to p9 fill the first nine fields in declaration order, and
		/// m1 to m4 fill the four mediaBrix fields. For example, rewardsSettings2 passes p2 = 4, so
		/// its giveFreeShrinkerDiveCount is 4.
		/// </summary>
		public RewardsSettings(int p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int m1, int m2, float m3, float m4)
		{
			this.giveFreeHelmetDiveCount = (ObscuredInt)p1;
			this.giveFreeShrinkerDiveCount = (ObscuredInt)p2;
			this.forceIntoShopDiveCount = (ObscuredInt)p3;
			this.forceIntoRatingDiveCount = (ObscuredInt)p4;
			this.shopSpecialOfferItemID = (ObscuredInt)p5;
			this.inviteRewardsPerDay = (ObscuredInt)p6;
			this.inviteRewardItemID = (ObscuredInt)p7;
			this.inviteRewardItemCount = (ObscuredInt)p8;
			this.freeHireItemCount = (ObscuredInt)p9;
			this.mediaBrixFlex1ScoredZero = (ObscuredInt)m1;
			this.mediaBrixFlex2ScoredLT75Perc = (ObscuredInt)m2;
			this.mediaBrixRewardsPerc = (ObscuredFloat)m3;
			this.mediaBrixViewsPerc = (ObscuredFloat)m4;
		}
	}

	/// <summary>
	/// One step of a difficulty transition list: a depth with a difficulty range. In every shown
	/// list the depths rise and minDifficulty never exceeds maxDifficulty.
	/// </summary>
	public class DepthRating
	{
		public float			depth;
		public int				minDifficulty;
		public int				maxDifficulty;

		public DepthRating(float depth, int minDifficulty, int maxDifficulty)
		{
			this.depth = depth;
			this.minDifficulty = minDifficulty;
			this.maxDifficulty = maxDifficulty;
		}
	}

// tweaks
// tier 1 (initial build)
    public static int showSonarMinHiScore = 5;
    public static int showSonarScoreRange = 5;

// tier 1 - pricing
    public static PearlPricing pearlPricing1 = new PearlPricing(1000, new List<ItemPearlPair>(new ItemPearlPair[] {
					new ItemPearlPair(Shop.ItemID.HitHelmet, 20),
					new ItemPearlPair(Shop.ItemID.Shrinker, 40),
					new ItemPearlPair(Shop.ItemID.PearlMagnet, 100),
					new ItemPearlPair(Shop.ItemID.SeagullRibbon, 50),
					new ItemPearlPair(Shop.ItemID.CostumeBoy, 200),
					new ItemPearlPair(Shop.ItemID.CostumeGirl, 200),
					new ItemPearlPair(Shop.ItemID.CostumeShark, 300),
					new ItemPearlPair(Shop.ItemID.CostumeFish, 500),
					new ItemPearlPair(Shop.ItemID.CostumeFrogman, 750),
				} ) );

    /// <summary>
    /// Same as pearlPricing1 apart from the four cheaper costumes, which are all priced at 250.
    /// </summary>
    public static PearlPricing pearlPricing2 = new PearlPricing(1000, new List<ItemPearlPair>(new ItemPearlPair[] {
					new ItemPearlPair(Shop.ItemID.HitHelmet, 20),
					new ItemPearlPair(Shop.ItemID.Shrinker, 40),
					new ItemPearlPair(Shop.ItemID.PearlMagnet, 100),
					new ItemPearlPair(Shop.ItemID.SeagullRibbon, 50),
					new ItemPearlPair(Shop.ItemID.CostumeBoy, 250),
					new ItemPearlPair(Shop.ItemID.CostumeGirl, 250),
					new ItemPearlPair(Shop.ItemID.CostumeShark, 250),
					new ItemPearlPair(Shop.ItemID.CostumeFish, 250),
					new ItemPearlPair(Shop.ItemID.CostumeFrogman, 750),
				} ) );

    /// <summary>
    /// Same item prices as pearlPricing1, but opening the shop costs 2000 instead of 1000.
    /// </summary>
    public static PearlPricing pearlPricing3 = new PearlPricing(2000, new List<ItemPearlPair>(new ItemPearlPair[] {
					new ItemPearlPair(Shop.ItemID.HitHelmet, 20),
					new ItemPearlPair(Shop.ItemID.Shrinker, 40),
					new ItemPearlPair(Shop.ItemID.PearlMagnet, 100),
					new ItemPearlPair(Shop.ItemID.SeagullRibbon, 50),
					new ItemPearlPair(Shop.ItemID.CostumeBoy, 200),
					new ItemPearlPair(Shop.ItemID.CostumeGirl, 200),
					new ItemPearlPair(Shop.ItemID.CostumeShark, 300),
					new ItemPearlPair(Shop.ItemID.CostumeFish, 500),
					new ItemPearlPair(Shop.ItemID.CostumeFrogman, 750),
				} ) );

// tier 1 - rewards
    public static RewardsSettings rewardsSettings1 = new RewardsSettings(-1, -1, 5, 10, 4, 10, 4, 3, 3, 4, 4, 0.5f, 0.25f);
    /// <summary>
    /// p3 to p9 are identical in all four presets. Tier 1 passes -1 for both free-item dive counts,
    /// while tiers 2 to 4 pass 3 or 4. The mediaBrix arguments step from 4,4,0.5 in tier 1 down to
    /// 2,1,1.0 in tier 4.
    /// </summary>
    public static RewardsSettings rewardsSettings2 = new RewardsSettings(3, 4, 5, 10, 4, 10, 4, 3, 3, 3, 3, 0.6f, 0.25f);
    public static RewardsSettings rewardsSettings3 = new RewardsSettings(3, 3, 5, 10, 4, 10, 4, 3, 3, 2, 2, 0.75f, 0.25f);
    public static RewardsSettings rewardsSettings4 = new RewardsSettings(3, 3, 5, 10, 4, 10, 4, 3, 3, 2, 1, 1.0f, 0.25f);

// tier 1 - difficulty transitions
    public static List<DepthRating> transitionSettings1 = new List<DepthRating>(new DepthRating[]{
				new DepthRating(50.0f, 2, 2),
				new DepthRating(100.0f, 2, 4),
				new DepthRating(200.0f, 2, 8),
				new DepthRating(300.0f, 2, 10),
	});

    /// <summary>
    /// Adds shallow steps at 20 and 60 with difficulty 0 and 1, and pushes the deeper steps out to
    /// 400.
    /// </summary>
    public static List<DepthRating> transitionSettings2 = new List<DepthRating>(new DepthRating[]{
				new DepthRating(20.0f, 0, 0),
				new DepthRating(60.0f, 1, 1),
				new DepthRating(125.0f, 2, 2),
				new DepthRating(200.0f, 2, 4),
				new DepthRating(300.0f, 2, 8),
				new DepthRating(400.0f, 2, 10),
	});

    /// <summary>
    /// The slowest ramp: difficulty stays at most 1 until 300, and the full 2 to 10 range comes
    /// only at 500.
    /// </summary>
    public static List<DepthRating> transitionSettings3 = new List<DepthRating>(new DepthRating[]{
				new DepthRating(20.0f, 0, 0),
				new DepthRating(100.0f, 1, 1),
				new DepthRating(200.0f, 1, 2),
				new DepthRating(300.0f, 1, 4),
				new DepthRating(400.0f, 2, 8),
				new DepthRating(500.0f, 2, 10),
	});

// per-account instance of this data
	public List<ItemPearlPair>		pearlPackQuantities = new List<ItemPearlPair>(new ItemPearlPair[] {
					new ItemPearlPair(Shop.ItemID.PearlPile, 1000),
					new ItemPearlPair(Shop.ItemID.PearlSack, 2500),
					new ItemPearlPair(Shop.ItemID.PearlChest, 5000),
				} );

	/// <summary>
	/// Unlike the static presets, both of these lists are built per instance, so changing one
	/// instance's entries leaves other instances untouched.
	/// </summary>
	public List<ItemPearlPair>		shopUnlockPricingOverride = new List<ItemPearlPair>(new ItemPearlPair[] {
					new ItemPearlPair(Shop.ItemID.HitHelmetTitanium3, 10000),
					new ItemPearlPair(Shop.ItemID.HitHelmetTitanium5, 15000),
					new ItemPearlPair(Shop.ItemID.PearlDoubler, 5000),
					new ItemPearlPair(Shop.ItemID.ContinueTokenPack5, 400),
					new ItemPearlPair(Shop.ItemID.ContinueTokenPack12, 750),
					new ItemPearlPair(Shop.ItemID.ContinueTokenPack25, 1500),
					new ItemPearlPair(Shop.ItemID.ContinueTokenPack60, 2500),
					new ItemPearlPair(Shop.ItemID.ContinueTokenPack125, 3500),
				} );

// other misc tweaks
	public ObscuredFloat					hitHelmetImmunityTime;
	/// <summary>
	/// These obscured fields have no initialiser; Initialise gives them their values, so read them
	/// only after Initialise or ApplyTweaks has run.
	/// </summary>
	public ObscuredInt						hitHelmetPrangs;
	public ObscuredFloat					maxDropSpeed;
	public ObscuredFloat					tiltSensitivity;
	public ObscuredFloat					touchSensitivity;
	public ObscuredFloat					continueImmunityTime;
	public ObscuredFloat					maxDropSpeedScalarFrogman;

// external strings
	public string							openShopSkuBase = "open_shop";
	/// <summary>
	/// Starts equal to the base name. SetupOpenShopTier replaces it with a tier-specific SKU, and
	/// leaves it unchanged for any tier it rejects.
	/// </summary>
	public string							openShopSku = "open_shop";
	/// <summary>
	/// -1 matches no case in the setup switches, so SetupInstallTiers always replaces it with a
	/// real tier.
	/// </summary>
	public int								openShopTier = -1;

	/// <summary>
	/// This assigns a reference to the shared static preset. Editing the preset's fields through
	/// this field changes it for every instance that uses the same tier.
	/// </summary>
	public PearlPricing						pearlPricing = pearlPricing1;
	public int								pearlPricingTier = -1;

	public RewardsSettings					rewardsSettings = rewardsSettings1;
	public int								rewardsTier = -1;

	public List<DepthRating>				transitionSettings = transitionSettings1;
	public int								transitionTier = -1;

	/// <summary>
	/// Changed only by ApplyTweaks, the remote session config or a nonzero AdsOverride. Initialise
	/// does not reset it. WaitForAdInit switches on it.
	/// </summary>
	public int								adsTier = -1;
	public int								reminderTier = -1;
	/// <summary>
	/// Derived from reminderTier in SetupInstallTiers. Initialise does not reset these two fields.
	/// </summary>
	public int								reminderFrequency = 5;
	public int								reminderVariance = 1;
	public int								logLevel = 1;

	public bool								premiumPurchaseAvailable = true;
	public bool								multiIAPAvailable = false;
	public string							gameURL = "www.game.example";
	public string							supportURL = "http://forum.studio.example/forumdisplay.php?7-ScubaDupa";
	public string							facebookURL = "https://www.facebook.com/pages/Example-Page/YOUR_FACEBOOK_PAGE_ID";
	public string							appStoreRatingURL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_STORE_ID";

	/// <summary>
	/// Restores defaults for tiers, presets, flags and the seven gameplay values. adsTier, the
	/// reminder values, the URLs and the item lists are left as they are.
	/// </summary>
	public void Initialise()
	{
		openShopSkuBase = "open_shop";
		openShopSku = "open_shop";
		openShopTier = -1;

		pearlPricing = pearlPricing1;
    	pearlPricingTier = -1;

    	rewardsSettings = rewardsSettings1;
    	rewardsTier = -1;

    	transitionSettings = transitionSettings1;
    	transitionTier = -1;

    	reminderTier = -1;

		logLevel = 1;

		premiumPurchaseAvailable = true;
		multiIAPAvailable = false;

        // This is the only place these seven gameplay values are given.
        hitHelmetImmunityTime = 1.0f;
        hitHelmetPrangs = 1;
        maxDropSpeed = -8.0f;
        tiltSensitivity = 0.5f;
	    touchSensitivity = 0.3f;
		continueImmunityTime = 2.0f;
		maxDropSpeedScalarFrogman = 0.85f;
    }

	/// <summary>
	/// The order matters. Initialise must come first so that the tier assignments below are not
	/// overwritten. SetupInstallTiers must run before the coroutine starts, so the presets already
	/// match these tiers if config never arrives.
	/// </summary>
	public void ApplyTweaks()
	{
		Initialise();

		premiumPurchaseAvailable = (true);

// don't enable this at this time
		multiIAPAvailable = false;

//header
		openShopTier	= 3;
		// These hard-coded tiers are the fallback. WaitForConfig overwrites them from the cache or
		// the remote store when either is available in time.
		pearlPricingTier = 1;
		rewardsTier	= 1;
		transitionTier = 1;
		reminderTier = 1;

// session config
		adsTier = 1;				// 1 : off, 2 : on

		SetupInstallTiers();

		// The coroutine runs on GameController, so it needs that singleton to exist and stay
		// active.
		GameController.Instance.StartCoroutine(WaitForConfig());
	}

	/// <summary>
	/// Polls once per frame until both install and session config are in, or until the shop-forcing
	/// mode starts. Anything not received by then keeps the tiers set in ApplyTweaks.
	/// </summary>
	public IEnumerator WaitForConfig()
	{
		PlayerStats stats = GameController.Instance.Stats;

		// Each flag is set once and never cleared, so each source is applied at most once per run.
		bool gotInstallConfig = false;
		bool gotSessionConfig = false;

		while(true)
		{
			// Config is suppose to be cached on startup, so at launch it always 
			// needs to check local cache for data
			if(!gotInstallConfig)
			{
				// The cached form is the comma-separated list written by FinaliseInstallConfig,
				// for example "3,1,1,1,1,1". An empty string means nothing is cached yet.
				string installSettings = ObscuredPrefs.GetString("installSettings", string.Empty);

				if (installSettings.Length > 0)
				{
					char[] separators = {','};
					string[] strSplit = installSettings.Split(separators);
					// At least five values are needed; a sixth is read as logLevel. For example,
					// "3,2,1,1,1" sets pearlPricingTier to 2 and keeps the current logLevel.
					if(strSplit.Length >= 5)
					{
						// Applied all or nothing. For "3,x,1,1,1", parsing stops at "x" and no
						// field changes.
						bool success = true;
						int[] values = new int[strSplit.Length];
						for(int i=0;i<strSplit.Length;i++)
						{
							if(!int.TryParse(strSplit[i], out values[i]))
							{
								success = false;
								break;
							}
						}
						if(success)
						{
							openShopTier = values[0];
							pearlPricingTier = values[1];
							rewardsTier = values[2];
							transitionTier = values[3];
							reminderTier = values[4];
							if(values.Length >= 6) logLevel = values[5];
						}
					}
				
					// This is set even when the cache was malformed or too short. Once any cached
					// string exists, the remote install config is never read.
					gotInstallConfig = true;
					SetupInstallTiers();
				}
				else if(ZALVATIARemoteConfigDataStore.isInstallReady && ZALVATIARemoteConfigDataStore.isInstallValid)
				{
					// Used only when nothing is cached, and only once the remote store reports the
					// install data as ready and valid.
					openShopTier = ZALVATIARemoteConfigDataStore.GetInstallInt("iap_pricing");
					pearlPricingTier = ZALVATIARemoteConfigDataStore.GetInstallInt("pearl_pricing");
					rewardsTier = ZALVATIARemoteConfigDataStore.GetInstallInt("rewards");
					transitionTier = ZALVATIARemoteConfigDataStore.GetInstallInt("transition");
					reminderTier = ZALVATIARemoteConfigDataStore.GetInstallInt("premium_reminders");
					logLevel = ZALVATIARemoteConfigDataStore.GetInstallInt("log_level");

					gotInstallConfig = true;
					SetupInstallTiers();
				}
			}

			// The session config has no local cache; it comes only from the remote store.
			if(!gotSessionConfig && ZALVATIARemoteConfigDataStore.isSessionReady	&& ZALVATIARemoteConfigDataStore.isSessionValid)
			{
				adsTier	= ZALVATIARemoteConfigDataStore.GetSessionInt("ads");

				gotSessionConfig = true;
				SetupSessionTiers();
			}

			if(gotInstallConfig && gotSessionConfig) break;

			// A nonzero forceIntoShopMode ends the wait with whatever has been received so far.
			if(stats.forceIntoShopMode != 0)
			{
				// we know it's the first wave of the game
				// so we should just go with whatevver we've got and not block the in-flow dive
				break;
			}

			// Waits one frame before polling again.
			yield return Core.WaitForEndOfFrame;
		}

		// now we have config, we can store it
		FinaliseInstallConfig();

		// if we timed out, use the last known install data to populate
		if(!gotInstallConfig) SetupInstallTiers();
		// After an early exit, the install tiers FinaliseInstallConfig has just saved may be the
		// hard-coded ones. Because that save happens only once, later launches read those values
		// from the cache.
		if(!gotSessionConfig) SetupSessionTiers();

		// Ad setup starts only after the config wait has finished, so adsTier is final here.
		yield return GameController.Instance.StartCoroutine(WaitForAdInit());
	}

	/// <summary>
	/// Waits for network access and for ads to be enabled in settings, creates the video ad
	/// providers, and initialises the primary network once forceIntoShopMode is nonzero. Ad caching
	/// then depends on adsTier.
	/// </summary>
	public IEnumerator WaitForAdInit()
	{
		// Blocks for as long as the device reports no internet reachability.
		while(Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield return Core.WaitForEndOfFrame;
		}

		while(!GameController.Instance.Settings.AdsEnabled) yield return Core.WaitForEndOfFrame;

		// Both branches create video providers, so adsTier does not affect this step.
		switch(adsTier)
		{
		case 2:	// video ads
			ScubaAdManager.CreateAdProviders(ZALVATIAAdFunctionFlags.Video);
			break;
		default:
			ScubaAdManager.CreateAdProviders(ZALVATIAAdFunctionFlags.Video);
			break;
		}

		// The ad network is initialised only after the shop-forcing mode starts.
		while (GameController.Instance.Stats.forceIntoShopMode == 0)
		{
			yield return Core.WaitForEndOfFrame;
		}

		yield return Core.WaitForEndOfFrame;

		ScubaAdManager.Initialise(ZALVATIAAdProviderID.Primary, ZALVATIAAdNetworks.Fuse);

		yield return Core.WaitForEndOfFrame;

		// Tier 2 caches a primary ad. Tier 3 waits for the secondary service and then asks
		// GameController to cache a gacha advert. Tier 1 and any unknown tier do nothing further.
		switch(adsTier)
		{
		case 2:	// video ads
			// cache our ad
			ScubaAdManager.CacheAd(ZALVATIAAdProviderID.Primary, ZALVATIAAdTypes.None);

			break;
		case 3:	// gacha ads
			while(!ScubaAdManager.IsServiceAvailable(ZALVATIAAdProviderID.Secondary)) yield return Core.WaitForEndOfFrame;

			GameController.Instance.GachaCacheAdvert();

			break;
		case 1:	// ads should be disabled
		default:
			break;
		}
	}

	/// <summary>
	/// Writes the current install tiers in the exact comma order that WaitForConfig parses.
	/// </summary>
	public void FinaliseInstallConfig()
	{
		// The plain PlayerPrefs key makes this a one-time write. Later calls keep the first stored
		// tiers, even if the values in memory differ.
		if(!PlayerPrefs.HasKey("dummyCount"))
		{
			// store install config
			ObscuredPrefs.SetString("installSettings", string.Format("{0},{1},{2},{3},{4},{5}",
				openShopTier,
				pearlPricingTier,
				rewardsTier,
				transitionTier,
				reminderTier,
				logLevel));

			PlayerPrefs.SetString("dummyCount", "1");	// add a count we can rely on to know if this has been set or not
		}
	}

	/// <summary>
	/// Sets openShopSku for tiers 1, 2, 3 and 5 and returns true for them. It returns false for 0,
	/// 4, 6 and unknown tiers. range is -1 for tier 0, 1 for tier 6 and 0 otherwise.
	/// </summary>
	public bool SetupOpenShopTier(out int range)
	{
		bool success = true;
		range = 0;

		openShopSkuBase = "open_shop";
		switch(openShopTier)
		{
		case	0:	// off mode
			success = false;
			range = -1;
			break;
		case	1:	// tier 1
			openShopSku = "open_shop_tier1";
			break;
		case	2:	// tier 2
			openShopSku = "open_shop_tier2";
			break;
		case	3:	// tier 3
			openShopSku = "open_shop_tier3";
			break;
		case	4:
			success = false;
			break;
		case	5:
			openShopSku = "open_shop_tier5";
			break;
		case	6:	// tier 6
			success = false;
			range = 1;
			break;
		default:	// unknown
			success = false;
			break;
		}

		return success;
	}

	public void SetupInstallTiers()
	{
		// set up the config based on the tier id numbers
		int range;
		// A rejected shop tier is replaced by tier 3. The second call then succeeds, so
		// openShopSku becomes "open_shop_tier3".
		if(!SetupOpenShopTier(out range))
		{
			openShopTier = 3;
			SetupOpenShopTier(out range);
		}

		// Each default case writes tier 1 back into the tier field. For example, a
		// pearlPricingTier of 7 becomes 1, so the stored tier matches the preset that is actually
		// selected.
		switch(pearlPricingTier)
		{
		case	1:
			pearlPricing = pearlPricing1;
			break;
		case	2:
			pearlPricing = pearlPricing2;
			break;
		case	3:
			pearlPricing = pearlPricing3;
			break;
		default:
			pearlPricingTier = 1;
			pearlPricing = pearlPricing1;
			break;
		}

		switch(rewardsTier)
		{
		case	1:
			rewardsSettings = rewardsSettings1;
			break;
		case	2:
			rewardsSettings = rewardsSettings2;
			break;
		case	3:
			rewardsSettings = rewardsSettings3;
			break;
		case	4:
			rewardsSettings = rewardsSettings4;
			break;
		default:
			rewardsTier = 1;
			rewardsSettings = rewardsSettings1;
			break;
		}

		switch(transitionTier)
		{
		case	1:
			transitionSettings = transitionSettings1;
			break;
		case	2:
			transitionSettings = transitionSettings2;
			break;
		case	3:
			transitionSettings = transitionSettings3;
			break;
		default:
			transitionTier = 1;
			transitionSettings = transitionSettings1;
			break;
		}

		// Frequencies of 5, 10 and 20 are paired with variances of 1, 2 or 5. Unknown tiers fall
		// back to tier 1, which gives 5 and 1.
		switch(reminderTier)
		{
		case	1:
			reminderFrequency = 5;
			reminderVariance = 1;
			break;
		case	2:
			reminderFrequency = 5;
			reminderVariance = 2;
			break;
		case	3:
			reminderFrequency = 10;
			reminderVariance = 1;
			break;
		case	4:
			reminderFrequency = 10;
			reminderVariance = 2;
			break;
		case	5:
			reminderFrequency = 10;
			reminderVariance = 5;
			break;
		case	6:
			reminderFrequency = 20;
			reminderVariance = 1;
			break;
		case	7:
			reminderFrequency = 20;
			reminderVariance = 2;
			break;
		case	8:
			reminderFrequency = 20;
			reminderVariance = 5;
			break;
		default:
			reminderTier = 1;
			reminderFrequency = 5;
			reminderVariance = 1;
			break;
		}

		// logLevel is passed on as it stands; no switch limits its range.
		ZALVATIAAnalyticsManager.SetLogLevel(logLevel);
	}

	/// <summary>
	/// A nonzero AdsOverride in settings replaces whatever adsTier the remote config or ApplyTweaks
	/// supplied.
	/// </summary>
	public void SetupSessionTiers()
	{
		if(GameController.Instance.Settings.AdsOverride != 0)
		{
			adsTier = GameController.Instance.Settings.AdsOverride;
		}
	}
}
