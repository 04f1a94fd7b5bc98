// Stand-in for the Diffusion sharing plugin: there is no share sheet, so Share does nothing and no
// OnCompleted or OnCancelled message is sent.
using UnityEngine;

public class Diffusion : MonoBehaviour
{
	public GameObject eventReceiver;

	public void Share(string message, string path)
	{
	}
}
