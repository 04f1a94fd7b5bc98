// Stands in for the Unity engine's KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape,
        JoystickButton0,
        JoystickButton12,
        JoystickButton13,
        JoystickButton14,
        JoystickButton15
    }
}
