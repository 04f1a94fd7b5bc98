/// <summary>
/// Indexes ZALVATIAAdManager's two-slot provider array; CreateAdProviders only ever fills Primary.
/// </summary>
public enum ZALVATIAAdProviderID
{
    Primary,
    Secondary,
}
