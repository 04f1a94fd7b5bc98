// Stands in for the Unity engine's PhysicMaterial.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}
