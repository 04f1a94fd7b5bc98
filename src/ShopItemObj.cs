using UnityEngine;

/// <summary>
/// One item on the shop carousel and its presentation state.
/// </summary>
public struct ShopItemObj
{
	public GameObject obj;
	public Vector3 offset;
	public float spinnerAngle;
	public float focusTimer;
	public Shop.ShopPresentation presentation;
	public float tiltX;
	public float rot;
}
