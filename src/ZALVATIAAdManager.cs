using UnityEngine;

/// <summary>
/// Holds one ZALVATIAAdProvider per ZALVATIAAdProviderID. ScubaAdManager initialises and drives
/// them; an ID without a provider answers null.
/// </summary>
public sealed class ZALVATIAAdManager : MonoSingletonAuto<ZALVATIAAdManager>
{
    private ZALVATIAAdProvider[] providers = new ZALVATIAAdProvider[2];

    /// <summary>
    /// The primary provider is always made; it serves Video, the only function flag so far.
    /// </summary>
    public void CreateAdProviders(int functionFlags)
    {
        if (providers[(int)ZALVATIAAdProviderID.Primary] == null)
            providers[(int)ZALVATIAAdProviderID.Primary] = new ZALVATIAAdProvider();
    }

    public ZALVATIAAdProvider GetAdProvider(ZALVATIAAdProviderID providerID)
    {
        return providers[(int)providerID];
    }
}
