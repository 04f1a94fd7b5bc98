// Stands in for the Unity engine's ExecuteInEditMode attribute.
using System;

namespace UnityEngine
{
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
