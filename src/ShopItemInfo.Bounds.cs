using UnityEngine;

public sealed partial class ShopItemInfo
{
	//--------------------------------------
	// Encapsulates the bounds of every renderer under the item, relative to its position. With no
	// renderer the box is empty and sits on the position.
	//--------------------------------------
	public void CalculateBounds(out Bounds itemBounds)
	{
		itemBounds = new Bounds(transform.position, Vector3.zero);
		bool first = true;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			if (first)
			{
				itemBounds = r.bounds;
				first = false;
			}
			else
			{
				itemBounds.Encapsulate(r.bounds);
			}
		}
		itemBounds.center -= transform.position;
	}
}
