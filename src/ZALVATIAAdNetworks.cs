/// <summary>
/// The ad networks the game can name: none, or the Fuse SDK.
/// </summary>
public enum ZALVATIAAdNetworks
{
    None,
    Fuse,
}
