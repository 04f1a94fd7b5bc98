/*
 * Holds an array of materials set on the component; it has no behaviour of its own.
 */
using UnityEngine;

public sealed class WarmupManager : MonoBehaviour
{
    public Material[] shaderMaterials;
}
