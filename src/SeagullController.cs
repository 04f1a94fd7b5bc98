/*
 * Each frame, shows the silenced seagull object when the shop basket holds a SeagullRibbon item
 * and the idle object otherwise.
 */
using UnityEngine;

public class SeagullController : MonoSingleton<SeagullController> 
{
	public GameObject idleObj;
	public GameObject silencedObj;

	void Start()
	{
	}

	void Update()
	{
		UpdateSeagull();
	}

	public void UpdateSeagull()
	{
		// Without a valid shop instance, both objects keep their current state.
		if(MonoSingletonAuto<Shop>.ValidInstance() == false)
			return; 

		Shop.BasketItem basketItem = MonoSingletonAuto<Shop>.Instance.FindBasketItemByID( Shop.ItemID.SeagullRibbon );
		bool  silenced = (basketItem != null);

		// SetActive is called only when the state differs, so frames with no change touch nothing.
		if(idleObj != null && idleObj.activeSelf != !silenced)
			idleObj.SetActive( !silenced );

		if(silencedObj != null && silencedObj.activeSelf != silenced)
			silencedObj.SetActive( silenced );
	}
}
