// Stand-in for NeatPlug's SmartIAPListener: the events SmartIAP answers through. No transaction
// is ever completed and no item data arrives.
using System.Collections.Generic;

public class SmartIAPListener
{
	public enum IAPEventStatus
	{
		Failed,
		Cancelled,
		Completed,
		IAP_COMPLETE
	}

	public delegate void PurchaseEvent(IAPEventStatus eventType, string sku, string error);
	public delegate void RestoreEvent(IAPEventStatus eventType);
	public delegate void ItemDataEvent(IAPEventStatus eventType, string error);

	public static event PurchaseEvent onPurchaseEvent;
	public static event RestoreEvent onRestoreEvent;
	public static event ItemDataEvent onItemDataEvent;

	private static List<string> transactions = new List<string>();

	public static List<string> completedTransactions
	{
		get { return transactions; }
	}

	public static bool itemDataValid
	{
		get { return false; }
	}

	internal static void RaisePurchaseEvent(IAPEventStatus eventType, string sku, string error)
	{
		if (onPurchaseEvent != null) onPurchaseEvent(eventType, sku, error);
	}

	internal static void RaiseRestoreEvent(IAPEventStatus eventType)
	{
		if (onRestoreEvent != null) onRestoreEvent(eventType);
	}

	internal static void RaiseItemDataEvent(IAPEventStatus eventType, string error)
	{
		if (onItemDataEvent != null) onItemDataEvent(eventType, error);
	}
}
