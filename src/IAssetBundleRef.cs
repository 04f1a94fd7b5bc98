/// <summary>
/// The handle that AssetManager.LoadBundle gives out for a bundle; AssetBundleRef implements it.
/// </summary>
public interface IAssetBundleRef
{
}
