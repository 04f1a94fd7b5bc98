using UnityEngine;

// --------------------------------------------------------

public sealed class VFXKillMarker : MonoBehaviour
{

}
