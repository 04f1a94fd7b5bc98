/// <summary>
/// Kinds of ad; None is the zero value, so an unset field reads None.
/// </summary>
public enum ZALVATIAAdTypes
{
    None,
    Video,
    View,
    Reward,
    Flex,
}
