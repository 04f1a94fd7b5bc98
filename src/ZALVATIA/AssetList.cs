/*
 * Describes each asset of a bundle build and indexes the list for lookup. AssetInfo holds one
 * asset's paths, guid, dependencies and local/compressed flags. AssetList is filled from JSON
 * through LitJson, and BuildAssetMaps must run before FindAsset or FindAssetInfoByBundle, because
 * their dictionaries are null until then.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace ZALVATIA
{
	[Serializable]
	public sealed class AssetInfo
	{
		public string bundlePath;
		public string sourcePath;
		public string destinationPath;

		public string guid;

		// the dependency files
		public List<string> dependencyBundles;

		public bool localAsset;
		public bool compressedAsset;

		[NonSerialized]
		public bool runtimeCreated;

		// constructor
		public AssetInfo(string bundle, string srcPath, string dstPath, string strguid, string[] dependencies, bool local, bool compressed)
		{
			bundlePath = bundle;
			sourcePath = srcPath;
			destinationPath = dstPath;
			guid = strguid;
			localAsset = local;
			compressedAsset = compressed;
			// Copies the dependency array, and a null array throws.
			dependencyBundles = new List<string>(dependencies);
		}
		public AssetInfo()
		{
		}
		public string BundleFolder()
		{
			// Returns the text before the last slash, so "a/b/c" gives "a/b". A path with no slash
			// throws.
			return bundlePath.Substring(0, bundlePath.LastIndexOf("/"));
		}
		public string BundleName()
		{
			// The result keeps the last slash, so "a/b/c" gives "/c".
			return (bundlePath.Substring(bundlePath.LastIndexOf("/"), (bundlePath.Length - bundlePath.LastIndexOf("/"))));
		}
		public string LocalBundlePath()
		{
			if (localAsset) {
				return bundlePath;
			} else {
				// For non-local assets this drops the first path segment, so "x/ui/c" gives
				// "ui/c". With no slash, IndexOf returns -1 and the whole path is kept.
				return bundlePath.Substring(bundlePath.IndexOf("/") + 1);
			}
		}
		
		public void Log()
		{
			DebugLog.Info("Asset : {0} {1} {2}", sourcePath, destinationPath, guid);
		}
	}

	// asset list
	public sealed class AssetList
	{
		// Asset name lookup dictionary
		Dictionary<string, AssetInfo> assetNameToAssetMap;
		
		// Asset guid lookup dictionary
		Dictionary<string, AssetInfo> assetGUIDToAssetMap;

		// AssetBundle name lookup
		Dictionary<string, AssetInfo> assetBundleNameToAssetMap;

		// AssetBundle local name lookup
		Dictionary<string, AssetInfo> assetBundleLocalNameToAssetMap;

		// asset info list
		public List<AssetInfo> assetInfo = new List<AssetInfo>();
		/// <summary>
		/// Stays -1 unless the JSON supplies a value.
		/// </summary>
		public int dataVersion = -1;

		public AssetList()
		{
		}
		
		public void Log()
		{
			foreach (AssetInfo info in assetInfo) {
				info.Log();
			}
		}

		public AssetInfo FindAsset(string asset) {
			AssetInfo info = null;
			// Tries the source path first and then the guid, and returns null if neither matches.
			if (!assetNameToAssetMap.TryGetValue(asset, out info)) {
				if (!assetGUIDToAssetMap.TryGetValue(asset, out info)) {
					return null;
				}
			}
			return info;
		}

		public AssetInfo FindAssetInfoByBundle(string asset) {
			AssetInfo info = null;
			// Matches the full bundle path first and then the local form produced by
			// LocalBundlePath.
			if (!assetBundleNameToAssetMap.TryGetValue(asset, out info)) {
				if (!assetBundleLocalNameToAssetMap.TryGetValue(asset, out info)) {
					return null;
				}
			}
			return info;
		}

		public static string Serialize(ZALVATIA.AssetList assetList)
		{
			return JsonMapper.ToJson(assetList);
		}
		
		public static AssetList DeSerialize(string jsonString)
		{
			return JsonMapper.ToObject<ZALVATIA.AssetList>(jsonString);
		}
		
		public void BuildAssetMaps()
		{
			// setup the bundle list
			// assign assets to bundle
			assetNameToAssetMap = new Dictionary<string, AssetInfo>();
			assetGUIDToAssetMap = new Dictionary<string, AssetInfo>();
			assetBundleNameToAssetMap = new Dictionary<string, AssetInfo>();
			assetBundleLocalNameToAssetMap = new Dictionary<string, AssetInfo>();
			foreach (AssetInfo info in assetInfo)
			{
				// The name and guid maps keep the last entry when keys repeat. The bundle maps
				// keep the first asset seen for each bundle, so bundle lookups return that asset.
				assetNameToAssetMap[info.sourcePath] = info;
				assetGUIDToAssetMap[info.guid] = info;

				if (!assetBundleNameToAssetMap.ContainsKey(info.bundlePath)) {
					assetBundleNameToAssetMap[info.bundlePath] = info;
				}

				if (!assetBundleLocalNameToAssetMap.ContainsKey(info.LocalBundlePath())) {
					assetBundleLocalNameToAssetMap[info.LocalBundlePath()] = info;
				}
			}
		}
	}
}
