// Stand-in for NeatPlug's SmartIAPAgent: the scene object that holds the store's SKU lists.
using System.Collections.Generic;
using UnityEngine;

public class SmartIAPAgent : MonoBehaviour
{
	public string[] consumableProductSkus;
	public string[] nonconsumableProductSkus;
	public string[] subscriptionProductSkus;
	public Dictionary<string, string> samsungSkusMap;
}
