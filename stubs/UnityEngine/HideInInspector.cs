// Stands in for the Unity engine's HideInInspector attribute.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
