/*
 * Tracks one player's scores, depths, counters and timestamps across dives, sessions, pauses,
 * invites and adverts. The expected call order is UpdateOnSessionStart, then for each dive
 * UpdateOnDiveStart, any UpdateOnPaused(true)/(false) pairs, and UpdateOnDiveFinish.
 * UpdateOnDiveFinish folds the dive into running totals, records, score history and session
 * figures. It also raises one-shot force flags from dive-count thresholds in the GameController
 * tweaks and counts down the premium reminder. Score and depth use anti-cheat Obscured types, so
 * arithmetic casts them to int or float first.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class PlayerStats
{
    public ObscuredInt score;		// score for current dive
    public ObscuredFloat	depth;		// depth for current dive
    public ObscuredInt hiScore;     // persistent high score
    public ObscuredInt	totalScore;		// persistent score over all games played
    public ObscuredFloat	bestDepth;		// persistent best depth
    public ObscuredFloat	totalDepth;		// persistent depth over all games played
    public bool				newHiScore;		// whether new hi-score has been achieved since last reset
    public bool				newBestDepth;	// whether new best depth has been achieved since last reset
    public bool				newHiScoreBannerDisplayed;	// whether hiscore banner has been displayed since last reset

    /// <summary>
    /// Last four dive scores, newest at index 0; UpdateOnDiveFinish shifts entries toward index 3
    /// and drops the oldest.
    /// </summary>
    public int[]			scoreHistory = new int[4];

    public int				usedAccessories;

    public int				sessionCount;
    public int				diveCount;

    /// <summary>
    /// Force flags: 0 means not yet triggered. UpdateOnDiveFinish sets the first four to 1 at their
    /// dive thresholds, and forcePremiumReminder when the reminder counter runs out; in this class
    /// only ResetAll sets them back to 0.
    /// </summary>
    public int				forceGiveHelmetMode;
    public int				forceGiveShrinkerMode;
    public int				forceIntoShopMode;
    public int				forceIntoRatingMode;
    public int				forceShopGachaMode;
    public int				forcePremiumReminder;

    public int				appLaunchCount;
	
	public int				lifetimeInviteCount;
    public DateTime			dateOfFirstInvite;
    public int				invitesThisPeriod;

    public int				invitorRewards;
    public int				inviteeRewards;

    public ObscuredInt sessionPearlsCollected;
    public ObscuredInt sessionMaxScore;
    public int sessionHiScoreCount;
    public ObscuredInt sessionPreviousHiScore;
    public int sessionDiveCount;
    public float sessionDiveDuration;
    public int sessionAdsOpportunityCount;
    public int sessionAdsAvailableCount;
    public int sessionAdsPresentedCount;
    public int sessionAdsCompletedCount;
    public DateTime firstSessionDateTime;
    public DateTime sessionStartTime;
    public DateTime sessionFinishTime;
    public DateTime diveStartTime;
    public DateTime diveFinishTime;
    public DateTime lastGachaOfferDateTime;
    public bool				linkedToLeaderboard;	// user has authorised a link to leaderboard
    public int				iapPurchaseCount;
    /// <summary>
    /// Set to 1 at each dive start and to 0 by ResetAll.
    /// </summary>
    public int				continueTokenCost;
    public DateTime			pauseStartTime;
    public DateTime			pauseEndTime;
    /// <summary>
    /// Seconds subtracted from the dive's wall-clock time in UpdateOnDiveFinish; UpdateOnPaused
    /// adds to pausedDuration, while limboDuration is only zeroed in this class.
    /// </summary>
    public float			pausedDuration;
    public float			limboDuration;

    public bool				deathAdvertPresented;
    public bool				deathAdvertAccepted;
    public bool				deathAdvertCompleted;
    public int				deathAdvertMode;

    public ZALVATIAAdTypes		deathAdvertCacheChoice;
    public ZALVATIAAdTypes		deathAdvertType;

    public bool				deathAdvertRewardReceived;
    public Shop.ItemID		deathAdvertRewardItem;
    public int				deathAdvertRewardQuantity;
    /// <summary>
    /// Dives left before a premium reminder is forced; it is counted down only once the player has
    /// been forced into the shop.
    /// </summary>
    public ObscuredInt		premiumReminderCounter;
    public bool				shownControlsHintDialog;

    public PlayerStats()
    {
        ResetAll();
    }

    /// <summary>
    /// Returns persistent and session stats to zero or None. The session, dive and pause timestamps
    /// and dateOfFirstInvite keep their values; only lastGachaOfferDateTime is reset, to
    /// DateTime.MinValue.
    /// </summary>
    public void ResetAll()
    {
        score			= 0;
        depth			= 0;
        hiScore			= 0;
        totalScore		= 0;
        bestDepth		= 0;
        totalDepth		= 0;
        newHiScore		= false;
        newBestDepth	= false;
	    newHiScoreBannerDisplayed = false;
	
    	usedAccessories	= 0;

        sessionCount		= 0;
        diveCount			= 0;

        forceGiveHelmetMode	= 0;
        forceGiveShrinkerMode	= 0;
        forceIntoShopMode	= 0;
        forceIntoRatingMode	= 0;
        forceShopGachaMode	= 0;
        forcePremiumReminder = 0;

        appLaunchCount		= 0;
	
	    lifetimeInviteCount	= 0;
	    invitesThisPeriod	= 0;
		
	    invitorRewards		= 0;
    	inviteeRewards		= 0;

        sessionPearlsCollected		= 0;
        sessionMaxScore		= 0;
        sessionHiScoreCount	= 0;
        sessionPreviousHiScore		= 0;
        sessionDiveCount		= 0;
        sessionDiveDuration	= 0;
        sessionAdsOpportunityCount = 0;
        sessionAdsAvailableCount = 0;
        sessionAdsPresentedCount = 0;
        sessionAdsCompletedCount = 0;

        linkedToLeaderboard = false;
        iapPurchaseCount	= 0;
        continueTokenCost	= 0;

        pausedDuration	= 0;
        limboDuration	= 0;

        // The array is cleared in place, so the field initializer's four-slot array is kept.
        scoreHistory[0] = 0;
        scoreHistory[1] = 0;
        scoreHistory[2] = 0;
        scoreHistory[3] = 0;

        deathAdvertMode = 0;
        deathAdvertCacheChoice = ZALVATIAAdTypes.None;
        deathAdvertType    = ZALVATIAAdTypes.None;
        deathAdvertRewardReceived = false;
        deathAdvertRewardItem = Shop.ItemID.None;
        deathAdvertRewardQuantity = 0;

        premiumReminderCounter = 0;
        lastGachaOfferDateTime = DateTime.MinValue;
        shownControlsHintDialog = false;
    }
    
	/// <summary>
	/// Stamps the session start and zeroes the per-session counters; persistent totals and records
	/// are untouched, and sessionCount grows by one per call.
	/// </summary>
	public void UpdateOnSessionStart()
	{
        sessionStartTime = DateTime.UtcNow;
        sessionCount++;

        sessionPearlsCollected = 0;
        sessionMaxScore = 0;
        sessionHiScoreCount = 0;
        sessionPreviousHiScore = 0;
        sessionDiveCount = 0;
        sessionDiveDuration = 0;
        sessionAdsOpportunityCount = 0;
        sessionAdsAvailableCount = 0;
        sessionAdsPresentedCount = 0;
        sessionAdsCompletedCount = 0;
    }
	
	public void UpdateOnSessionFinish()
	{
        sessionFinishTime = DateTime.UtcNow;
    }
    
	/// <summary>
	/// Must run before UpdateOnDiveFinish for the same dive. It sets diveStartTime, which the
	/// finish uses for the duration, and zeroes pausedDuration and limboDuration so only this
	/// dive's pauses are subtracted.
	/// </summary>
	public void UpdateOnDiveStart()
	{
        diveStartTime = DateTime.UtcNow;
        diveCount++;
        sessionDiveCount++;
        
        score					= 0;
        depth					= 0;
        newHiScore				= false;
        newBestDepth			= false;
        newHiScoreBannerDisplayed = false;

        // reset token memory
        continueTokenCost = 1;
		
        pausedDuration = 0;
        limboDuration	= 0;
    }
    
	public void UpdateOnDiveFinish()
	{
        DateTime now = DateTime.UtcNow;
        diveFinishTime = now;
        var duration = (float)(diveFinishTime - diveStartTime).TotalSeconds;
        // Pauses and limbo are taken off wall time and the result is clamped at 0; e.g. 120 s
        // elapsed, 15 s paused and 5 s in limbo adds 100 s to sessionDiveDuration.
        duration = Mathf.Max(duration - (pausedDuration + limboDuration), 0);
        sessionDiveDuration += duration; 
        
        // Cleared first so each flag ends true only if this dive sets a new record below.
        newHiScore			= false;
        newBestDepth		= false;
        							
    	newHiScoreBannerDisplayed = false;
    	
        // Totals include every dive's score and depth, whether or not it set a record.
        totalScore  = (int)totalScore + (int)score;
        totalDepth = (float)totalDepth + (float)depth;

        // Shift from the oldest slot down so nothing is overwritten before it moves; [a,b,c,d]
        // becomes [score,a,b,c].
        scoreHistory[3] = scoreHistory[2];
        scoreHistory[2] = scoreHistory[1];
        scoreHistory[1] = scoreHistory[0];
        scoreHistory[0] = score;

        // Strictly greater, so equalling the high score is not a new record.
        // sessionPreviousHiScore keeps the record being replaced; after two records in one session
        // it holds the one replaced second.
        if((int)score > (int)hiScore)
        {
	        sessionPreviousHiScore = hiScore;
	        
            sessionHiScoreCount++;
            hiScore				= score;
            newHiScore			= true;
        }
        
        if((float)depth > (float)bestDepth)
        {
            bestDepth			= depth;
            newBestDepth		= true;
        }

        // The session total adds every dive score, and sessionMaxScore keeps the session's best.
        sessionPearlsCollected = (int)sessionPearlsCollected + (int)score;
        if((int)score > (int)sessionMaxScore)
        {
            sessionMaxScore = score;
        }

    	GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;
    	GameSettings settings = MonoSingleton<GameController>.Instance.Settings;

        // Each flag is raised only when diveCount exactly equals its threshold and the flag is
        // still 0. For example, a threshold of 3 fires at the end of the third dive since
        // ResetAll, because session start does not reset diveCount.
        if(forceGiveHelmetMode == 0)
        {
            if(diveCount == (int)tweaks.rewardsSettings.giveFreeHelmetDiveCount)
                forceGiveHelmetMode = 1;
        }

        if(forceGiveShrinkerMode == 0)
        {
            if(diveCount == (int)tweaks.rewardsSettings.giveFreeShrinkerDiveCount)
                forceGiveShrinkerMode = 1;
        }

        if(forceIntoShopMode == 0)
        {
            if(diveCount == (int)tweaks.rewardsSettings.forceIntoShopDiveCount)
                forceIntoShopMode = 1;
        }

        if(forceIntoRatingMode == 0)
        {
            if(diveCount == (int)tweaks.rewardsSettings.forceIntoRatingDiveCount)
                forceIntoRatingMode = 1;
        }

        // Once the player has been forced into the shop, count down the
        // Premium Reminder on every dive; when it runs out, force a reminder
        // and reset the counter to a random value within frequency + variance.
        //      - if it's a dummy build, ignore
        if (forceIntoShopMode != 0
        &&	settings.Dummy == false)
        {
            // decrement the Premium Reminder on success.
            if (premiumReminderCounter > 0)
            {
                --premiumReminderCounter;

                // if the above decrement to 0 forces an early VC trigger, 
                if ( premiumReminderCounter <= 0)
                    forcePremiumReminder = 1;
            }

            // if the count is now 0, reset it
            if (premiumReminderCounter <= 0)
            {
                // reset the counter.
                ResetPremiumReminderCounter();
            }
        }
    }

    /// <summary>
    /// The new count is reminderFrequency plus an offset from RandomInt(0, reminderVariance+1). A
    /// counter already at 0 when UpdateOnDiveFinish reaches it, as after ResetAll, is refilled here
    /// without forcing a reminder.
    /// </summary>
    public void ResetPremiumReminderCounter()
    {
        GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;
        premiumReminderCounter = tweaks.reminderFrequency + ZALVATIA.Rand.RandomInt(0, tweaks.reminderVariance+1);
    }

    /// <summary>
    /// TimeSpan.Days counts whole days, so a new period begins only after at least 24 hours since
    /// the period's first invite. With no invites this period, nothing changes.
    /// </summary>
    public void UpdateInvitePeriod()
    {
        // check if our invite period has ended.
        if (this.invitesThisPeriod > 0)
        {
            DateTime curDateTime = DateTime.UtcNow;
            TimeSpan ts = curDateTime - this.dateOfFirstInvite;
            if (ts.Days >= 1) // one day has definitely passed so create a new invite period.
            {
                this.dateOfFirstInvite = curDateTime; // set first invite date to now
                this.invitesThisPeriod = 0; // reset invites this period.
            }
        }

    }

    /// <summary>
    /// Counts an invite only when rewardPossible. The first counted invite of a period stamps
    /// dateOfFirstInvite, which UpdateInvitePeriod measures from, and each counted invite adds one
    /// invitor reward.
    /// </summary>
    public void OnInvitePosted(bool rewardPossible)
    {
        if (rewardPossible)
        {
            if (invitesThisPeriod == 0)
                this.dateOfFirstInvite = DateTime.UtcNow;
            lifetimeInviteCount++;
            invitesThisPeriod++;
            invitorRewards++;
        }
    }

    /// <summary>
    /// Calls pair up: true stamps the pause start, and false adds the seconds since that stamp to
    /// pausedDuration for UpdateOnDiveFinish to subtract. Pauses of 3 s and 4 s in one dive give 7.
    /// </summary>
    public void UpdateOnPaused(bool paused)
    {
        if (paused)
        {
            pauseStartTime = DateTime.UtcNow;
        }
        else
        {
            pauseEndTime = DateTime.UtcNow;
            var duration = (float)(pauseEndTime - pauseStartTime).TotalSeconds;
            pausedDuration += duration;
        }
    }
}
