/*
 * Routes advert calls through providers fetched from the ZALVATIAAdManager singleton, and returns
 * a neutral result such as false or None when a provider is null. ShowAd stores the caller's
 * callback in a static field and hooks the provider's start and finish events, so only one caller
 * callback is pending at a time. When an ad ends, the game is unpaused, completion is reported,
 * another ad is cached on the primary provider, and then the stored callback runs.
 */
using UnityEngine;

/// <summary>
/// Static front for the ZALVATIAAdManager singleton, which is created on first use.
/// </summary>
public class ScubaAdManager
{
    /// <summary>
    /// Set by ShowAd and read by AdvertFinishedCallback; each later ShowAd replaces it.
    /// </summary>
    static AdvertShownDelegate advertShownDelegate = null;

    public delegate void AdvertShownDelegate(bool ad_shown);

    public static void CreateAdProviders( int functionFlags )
    {
        if (MonoSingletonAuto<ZALVATIAAdManager>.ValidInstance() == false)
            MonoSingletonAuto<ZALVATIAAdManager>.Create();

        MonoSingletonAuto<ZALVATIAAdManager>.Instance.CreateAdProviders(functionFlags);
    }

    public static ZALVATIAAdProvider GetAdProvider( ZALVATIAAdProviderID providerID )
    {
        if (MonoSingletonAuto<ZALVATIAAdManager>.ValidInstance() == false)
            MonoSingletonAuto<ZALVATIAAdManager>.Create();

        return MonoSingletonAuto<ZALVATIAAdManager>.Instance.GetAdProvider(providerID);
    }

    public static void Initialise( ZALVATIAAdProviderID providerID, ZALVATIAAdNetworks network )
    {
        var provider = GetAdProvider(providerID);

        if (provider == null)
            return;

        provider.Initialize( network );
    }

    public static bool IsServiceAvailable( ZALVATIAAdProviderID providerID )
    {
        var provider = GetAdProvider(providerID);

        if (provider == null)
            return false;

        return provider.IsServiceAvailable();
    }
    
    public static ZALVATIAAdNetworks GetAdNetwork(ZALVATIAAdProviderID providerID)
    {
        var provider = GetAdProvider(providerID);

        if (provider == null)
            return ZALVATIAAdNetworks.None;

        return provider.GetAdNetwork();
    }

    /// <summary>
    /// With no network reachability this returns false without asking the provider.
    /// </summary>
    public static bool IsAdAvailable(ZALVATIAAdProviderID providerID, ZALVATIAAdTypes adType = ZALVATIAAdTypes.Video)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false; 
        }
        

        var provider = GetAdProvider(providerID);

        if (provider == null)
            return false;

        return provider.IsAdAvailable(adType);
    }

    public static void ShowAd(ZALVATIAAdProviderID providerID, MenuController.DialogButtonPressedDelegate editorAdvertDialogOk, MenuController.DialogButtonPressedDelegate editorAdvertDialogCancel, AdvertShownDelegate advertShownDel, ZALVATIAAdTypes adType = ZALVATIAAdTypes.Video)
    {
        var provider = GetAdProvider(providerID);

        if (provider == null)
            return;

        // If no ad of this type is available, nothing is shown and the stored callback is neither
        // set nor called.
        if ( provider.IsAdAvailable(adType) )
        {
            advertShownDelegate = advertShownDel;
            provider.OnVideoStarted   = AdvertStartedCallback;
            provider.OnVideoFinished  = AdvertFinishedCallback;
            provider.ShowAd(adType);
        }
    }

    public static void CacheAd(ZALVATIAAdProviderID providerID, ZALVATIAAdTypes adType = ZALVATIAAdTypes.Video)
    {
        var provider = GetAdProvider(providerID);

        if (provider == null)
            return;
     
        provider.CacheAd( adType );
    }

    // should be connected to advert started
    public static void AdvertStartedCallback()
    {
        // Pauses the game and counts a presented ad, only when a GameController instance exists.
        if (MonoSingleton<GameController>.ValidInstance(false))
        {
            MonoSingleton<GameController>.Instance.PauseState = true;
            MonoSingleton<GameController>.Instance.OnAdPresented();
        }
    }

    // should be connected to advert finished
    public static void AdvertFinishedCallback( bool ad_shown )
    {
        if (MonoSingleton<GameController>.ValidInstance(false))
        {
            MonoSingleton<GameController>.Instance.PauseState = false;
            
            if (ad_shown)
                MonoSingleton<GameController>.Instance.OnAdCompleted();
        }

        // Always requests the next ad on the primary provider with type None, whichever provider
        // played this one, before the caller's callback runs.
        CacheAd( ZALVATIAAdProviderID.Primary, ZALVATIAAdTypes.None );
        
        if (advertShownDelegate != null)
        {
            advertShownDelegate(ad_shown);	
        }
    }
}
