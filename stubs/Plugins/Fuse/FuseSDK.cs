// Stand-in for the Fuse SDK: a device offline, so no ad is ever available or shown. Each call
// answers at once through its events.
using System;
using System.Collections.Generic;
using FuseMisc;
using UnityEngine;

public class FuseSDK : MonoBehaviour
{
#pragma warning disable 67	// raised only by a session with the Fuse servers
	public static event Action SessionStartReceived;
	public static event Action<FuseError> SessionLoginError;
	public static event Action<int, int> AdDidShow;
	public static event Action<RewardedInfo> RewardedAdCompletedWithObject;
	public static event Action<IAPOfferInfo> IAPOfferAcceptedWithObject;
	public static event Action<VGOfferInfo> VirtualGoodsOfferAcceptedWithObject;
#pragma warning restore 67
	public static event Action<bool, FuseError> AdAvailabilityResponse;
	public static event Action AdWillClose;
	public static event Action AdFailedToDisplay;

	public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options = null)
	{
		if (AdFailedToDisplay != null) AdFailedToDisplay();
		if (AdWillClose != null) AdWillClose();
	}

	public static void PreloadAdForZoneID(string zoneId)
	{
		if (AdAvailabilityResponse != null) AdAvailabilityResponse(false, FuseError.NOT_CONNECTED);
	}
}
