// Stands in for the Unity engine's DisallowMultipleComponent attribute.
using System;

namespace UnityEngine
{
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
