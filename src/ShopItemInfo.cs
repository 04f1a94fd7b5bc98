using UnityEngine;

// Pool aware version
public sealed partial class ShopItemInfo : GamePoolObject
{
	public Shop.ItemID itemID;
	[System.NonSerialized] public Bounds bounds; // Work out via renderers so debug bounding boxes include all mesh of child objects
	
	//--------------------------------------
	//
	//--------------------------------------
	public override void  PoolInitialise()
	{		
		// Find total bounds once when loaded
		CalculateBounds();
		
		base.PoolInitialise();
	}
	
	//--------------------------------------
	//
	//--------------------------------------
	public void CalculateBounds()
	{	
		CalculateBounds(out bounds);
	}
}
