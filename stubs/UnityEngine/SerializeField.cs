// Stands in for the Unity engine's SerializeField attribute.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }
}
