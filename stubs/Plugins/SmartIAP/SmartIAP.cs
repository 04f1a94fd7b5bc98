// Stand-in for NeatPlug's SmartIAP: a device with no store account. Nothing is ever bought,
// restored or priced; each request is answered at once through SmartIAPListener with Failed.
using System.Collections.Generic;
using SmartIAPLib;

public class SmartIAP
{
	private const string NoStore = "billing unavailable";

	private static SmartIAP instance;

	public static SmartIAP Instance()
	{
		if (instance == null) instance = new SmartIAP();
		return instance;
	}

	public SmartIAPItem GetItemInfo(string sku)
	{
		return null;
	}

	public void Purchase(string sku)
	{
		SmartIAPListener.RaisePurchaseEvent(SmartIAPListener.IAPEventStatus.Failed, sku, NoStore);
	}

	public void RestoreCompletedTransactions()
	{
		SmartIAPListener.RaiseRestoreEvent(SmartIAPListener.IAPEventStatus.Failed);
	}

	public void RefreshItems(string[] consumableSkus, string[] nonconsumableSkus, string[] subscriptionSkus, Dictionary<string, string> samsungSkusMap)
	{
		SmartIAPListener.RaiseItemDataEvent(SmartIAPListener.IAPEventStatus.Failed, NoStore);
	}
}
