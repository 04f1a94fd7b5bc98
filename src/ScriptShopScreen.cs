using UnityEngine;

/// <summary>
/// Empty behaviour with no shown logic.
/// </summary>
public class ScriptShopScreen : MonoBehaviour
{
	// Use this for initialization
    void Start()
    {
	
    }
	
	// Update is called once per frame
	void Update()
    {
	
	}
} // end of ShopScreen
