// Stand-in for NeatPlug's SmartIAPItem: a store item's price. SmartIAP never hands one out.
namespace SmartIAPLib
{
	public class SmartIAPItem
	{
		public string currency;
		public float price;
	}
}
