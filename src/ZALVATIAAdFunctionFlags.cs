/// <summary>
/// Bit flags for ZALVATIAAdManager.CreateAdProviders.
/// </summary>
public static class ZALVATIAAdFunctionFlags
{
    public const int Video = 1 << 0;
}
