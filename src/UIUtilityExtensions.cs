/// <summary>
/// Lets a float be scaled for the current definition in place: value.AdjustForDefinition().
/// </summary>
public static class UIUtilityExtensions
{
    public static float AdjustForDefinition(this float value)
    {
        return UIUtility.AdjustForDefinition(value);
    }
}
