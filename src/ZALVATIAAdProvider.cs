/*
 * Hides a video ad network behind private delegate hooks that FuseInitialize binds to the
 * FuseSDK-backed methods; ShowAd, CacheAd, IsAdAvailable, OnEnable and OnDisable only forward
 * through those hooks, so before Initialize they do nothing and IsAdAvailable returns false.
 * Initialize stores the requested network, then binds the Fuse methods whatever that value is,
 * subscribes to FuseSDK events and requests a preload. AdDidShow and AdFailedToDisplay set the
 * AdWatched flag; AdWillClose passes it to OnVideoFinished and then clears it. SetAdType only
 * records the type, which GetAdType returns.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using FuseMisc;

public sealed class ZALVATIAAdProvider
{
    #region DELEGATES

    /// <summary>
    /// Signatures for the per-network hooks held in the member variables below.
    /// </summary>
    private delegate void CacheVideoAdDelegate();
    private delegate bool IsVideoAvailableDelegate();
    private delegate void OnDisableDelegate();
    private delegate void OnEnableDelegate();
    private delegate void ShowVideoAdDelegate();

    #endregion

    #region EVENT HANDLERS

    /// <summary>
    /// Raised from FuseSDK_AdWillClose with true only if AdDidShow fired after the last close or
    /// display failure.
    /// </summary>
    public delegate void VideoFinishedDelegate(bool ad_shown);
    public VideoFinishedDelegate OnVideoFinished;

    public delegate void VideoStartedDelegate();
    public VideoStartedDelegate OnVideoStarted;

    #endregion

    #region MEMBER VARIABLES
    /// <summary>
    /// These stay null until FuseInitialize assigns them, which is why every forwarding method
    /// null-checks before calling.
    /// </summary>
    private OnEnableDelegate NetworkOnEnable;
    private OnDisableDelegate NetworkOnDisable;
    private CacheVideoAdDelegate NetworkCacheVideoAd;
    private ShowVideoAdDelegate NetworkShowVideoAd;
    private IsVideoAvailableDelegate NetworkIsVideoAvailable;
    #endregion

    #region INTERNAL PROPERTIES

    private ZALVATIAAdNetworks adNetwork { get; set; }
    private ZALVATIAAdTypes adType { get; set; }
    /// <summary>
    /// Records the outcome of the most recent AdAvailabilityResponse from FuseSDK.
    /// </summary>
    private bool Available = false;

    #endregion

    #region CONSTRUCTORS

    /// <summary>
    /// Starts with no network, no ad type and no hooks bound.
    /// </summary>
    public ZALVATIAAdProvider()
    {
        adNetwork = ZALVATIAAdNetworks.None;
        adType = ZALVATIAAdTypes.None;
    }
    #endregion

    #region PUBLIC APIs

    // Init Network.
    public void Initialize(ZALVATIAAdNetworks network)
    {
        // The network is stored for GetAdNetwork, but the binding that follows is the same for any
        // value.
        adNetwork = network;
        FuseInitialize();
    }

    // Show Video Ad.
    public void ShowAd(ZALVATIAAdTypes advertType = ZALVATIAAdTypes.None)
    {
        // None keeps the current ad type; any other value replaces it before the ad is shown.
        if (ZALVATIAAdTypes.None != advertType)
            SetAdType(advertType);

        if (null != NetworkShowVideoAd)
            NetworkShowVideoAd();
    }

    // Cache Video Ad.
    public void CacheAd(ZALVATIAAdTypes advertType = ZALVATIAAdTypes.None)
    {
        if (ZALVATIAAdTypes.None != advertType)
            SetAdType(advertType);

        if (null != NetworkCacheVideoAd)
            NetworkCacheVideoAd();
    }

    // Check to see if the video is ready to view.
    public bool IsAdAvailable(ZALVATIAAdTypes advertType = ZALVATIAAdTypes.None)
    {
        if (ZALVATIAAdTypes.None != advertType)
            SetAdType(advertType);

        // Before Initialize the hook is null and this falls through to false.
        if (null != NetworkIsVideoAvailable)
            return (NetworkIsVideoAvailable());

        return false;
    }

    /// <summary>
    /// Each OnEnable adds another full set of FuseSDK handlers, and Initialize has already added
    /// one set, so OnEnable and OnDisable calls must stay balanced or AdWillClose will invoke
    /// OnVideoFinished more than once per ad.
    /// </summary>
    public void OnEnable()
    {
        if (null != NetworkOnEnable)
            NetworkOnEnable();
    }

    public void OnDisable()
    {
        if (null != NetworkOnDisable)
            NetworkOnDisable();

    }

    public void SetAdType(ZALVATIAAdTypes advertType)
    {
        // Equal values skip the assignment; the result is the same either way.
        if (advertType != adType)
            adType = advertType;
    }

    public ZALVATIAAdTypes GetAdType()
    {
        return adType;
    }

    public ZALVATIAAdNetworks GetAdNetwork()
    {
        return adNetwork;
    }

    public bool IsServiceAvailable()
    {
        // Returns false on every call.
        return false;
    }
    #endregion

    #region  Fuseboxx
    /// <summary>
    /// True from AdDidShow until the next AdWillClose or AdFailedToDisplay.
    /// </summary>
    private bool AdWatched = false;
    /// <summary>
    /// Zone passed to every preload and show request.
    /// </summary>
    private string FuseZoneID = string.Empty;

    public void FuseInitialize()
    {
        Debug.Log("Init Fuseboxx");

        NetworkCacheVideoAd = FuseCacheVideoAd;
        NetworkShowVideoAd = FuseShowVideoAd;
        NetworkIsVideoAvailable = FuseIsVideoAvailable;

        NetworkOnEnable = FuseboxxOnEnable;
        NetworkOnDisable = FuseboxxOnDisable;

        // Subscribes and starts a preload at once, so no separate OnEnable call is needed after
        // Initialize.
        FuseboxxOnEnable();
    }

    public bool FuseIsVideoAvailable()
    {
        Debug.Log("FuseIsVideoAvailable");
        // Reports true without asking the SDK or reading Available.
        return true;
    }

    public void FuseShowVideoAd()
    {
        // bool.ToString gives "False", so both options are sent as that string to turn off the
        // pre-roll and post-roll.
        Dictionary<string, string> customOptions = new Dictionary<string, string>() {
            {FuseMisc.Constants.RewardedAdOptionKey_ShowPreRoll, false.ToString()},
            {FuseMisc.Constants.RewardedAdOptionKey_ShowPostRoll, false.ToString()}
        };

        Debug.Log("Show Ad for Zone: " + FuseZoneID);
        FuseSDK.ShowAdForZoneID(FuseZoneID, customOptions);
    }

    public void FuseCacheVideoAd()
    {
        Debug.Log("FuseCacheVideoAd");

        FuseSDK.PreloadAdForZoneID(FuseZoneID);
    }

    void FuseboxxOnEnable()
    {
        FuseSDK.SessionStartReceived += FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError += FuseSDK_SessionLoginError;
        FuseSDK.AdAvailabilityResponse += FuseSDK_AdAvailabilityResponse;
        FuseSDK.AdWillClose += FuseSDK_AdWillClose;
        FuseSDK.RewardedAdCompletedWithObject += FuseSDK_RewardedAdCompletedWithObject;
        FuseSDK.IAPOfferAcceptedWithObject += FuseSDK_IAPOfferAcceptedWithObject;
        FuseSDK.VirtualGoodsOfferAcceptedWithObject += FuseSDK_VirtualGoodsOfferAcceptedWithObject;

        FuseSDK.AdFailedToDisplay += OnAdFailedToDisplay;
        FuseSDK.AdDidShow += OnAdDidShow;
        // A preload is requested every time the handlers are attached.
        FuseCacheVideoAd();
    }

    private void OnAdFailedToDisplay()
    {
        AdWatched = false;
    }

    private void OnAdDidShow(int networkId, int mediaType)
    {
        AdWatched = true;
    }

    void FuseboxxOnDisable()
    {
        // Removes the same handlers OnEnable added; removal drops one subscription per call.
        FuseSDK.SessionStartReceived -= FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError -= FuseSDK_SessionLoginError;
        FuseSDK.AdAvailabilityResponse -= FuseSDK_AdAvailabilityResponse;
        FuseSDK.AdWillClose -= FuseSDK_AdWillClose;
        FuseSDK.RewardedAdCompletedWithObject -= FuseSDK_RewardedAdCompletedWithObject;
        FuseSDK.IAPOfferAcceptedWithObject -= FuseSDK_IAPOfferAcceptedWithObject;
        FuseSDK.VirtualGoodsOfferAcceptedWithObject -= FuseSDK_VirtualGoodsOfferAcceptedWithObject;

        FuseSDK.AdFailedToDisplay -= OnAdFailedToDisplay;
        FuseSDK.AdDidShow -= OnAdDidShow;
    }

    void FuseSDK_SessionStartReceived()
    {
    }
    void FuseSDK_SessionLoginError(FuseError obj)
    {
        Debug.Log(obj.ToString());
    }
    void FuseSDK_AdAvailabilityResponse(bool adAvailable, FuseError error)
    {
        if (adAvailable)
        {
            Debug.Log("AdAvailabilityResponse available");
            Available = true;
        }
        else
        {
            Available = false;
            // The error is logged only on the unavailable branch.
            Debug.Log(error.ToString());
        }
    }
    void FuseSDK_AdWillClose()
    {
        // Reports whether the ad was actually shown, then clears the flag so the next ad starts
        // from false.
        if (null != OnVideoFinished)
            OnVideoFinished.Invoke(AdWatched);

        AdWatched = false;
    }
    void FuseSDK_RewardedAdCompletedWithObject(RewardedInfo rewardedInfo)
    {
    }
    void FuseSDK_IAPOfferAcceptedWithObject(IAPOfferInfo iapOfferInfo)
    {
    }
    void FuseSDK_VirtualGoodsOfferAcceptedWithObject(VGOfferInfo vgOfferInfo)
    {
    }
    #endregion
}
