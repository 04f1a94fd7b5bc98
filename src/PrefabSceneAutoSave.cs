/*
 * Declares a sealed MonoBehaviour component that has no fields, properties or methods of its own.
 */
using UnityEngine;
using ZALVATIA;

public sealed class PrefabSceneAutoSave : MonoBehaviour
{

}
