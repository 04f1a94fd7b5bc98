using UnityEngine;

/// <summary>
/// Empty behaviour with no shown logic.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
