/*
 * Loads assets out of asset bundles with reference counts, and downloads extra content for later
 * versions. The AssetManager singleton keeps one AssetRef per requested name and one
 * AssetBundleRef per bundle path, so repeated requests share them. A load adds a reference. If the
 * asset is not loaded yet, a coroutine fetches each dependency bundle and then the asset's own
 * bundle, takes the object out, and calls OnLoaded. OnLoaded fires, and then drops, the delegates
 * the manager collected for that AssetRef. AssetBlob loads a set of names through the manager and
 * reports once all of them have arrived. The remote path fetches per-version file lists, merges
 * them into the file list, and downloads missing bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using ZALVATIA;



/// <summary>
/// One shared record per asset name, holding the loaded object and the bundles it needs; Init must
/// run before LoadAsset.
/// </summary>
public sealed class AssetRef
{
	/// <summary>
	/// Counts LoadAsset calls not yet matched by UnloadAsset; the asset and its bundles are
	/// released when it drops to zero.
	/// </summary>
	private int refCount;

	private AssetBundleRef assetBundle;
	/// <summary>
	/// Filled by Init with each dependency bundle once, even when the asset info lists it twice.
	/// </summary>
	private List<AssetBundleRef> dependencyBundles = new List<AssetBundleRef>();
	private AssetInfo assetInfo;

	private bool loaded;
	private bool error;

	private UnityEngine.Object asset;

	public bool Loaded
	{
		get { return loaded; }
	}
	public bool Error
	{
		get { return error; }
	}
	public UnityEngine.Object Asset
	{
		get { return asset; }
	}

	public string Guid
	{
		get { return assetInfo.guid; }
	}
	public string AssetPath
	{
		get { return assetInfo.sourcePath; }
	}
	public string AssetName
	{
		get { return assetInfo.destinationPath; }
	}
	public string BundleName
	{
		get { return assetInfo.bundlePath; }
	}
	public int AssetRefCount
	{
		get { return refCount; }
	}

	/// <summary>
	/// Resolves the bundle refs through the manager, so assets in the same bundle share one
	/// AssetBundleRef.
	/// </summary>
	public void Init(AssetInfo info)
	{
		assetInfo = info;
		assetBundle = AssetManager.Instance.GetAssetBundleRef(info.LocalBundlePath());

		foreach (string dependencyBundle in info.dependencyBundles)
		{
			AssetBundleRef bundle = AssetManager.Instance.GetAssetBundleRef(dependencyBundle);

			if (!dependencyBundles.Contains(bundle))
				dependencyBundles.Add(bundle);
		}
	}

	/// <summary>
	/// The count goes up before loading so that the verbose log sees 1 on a first load and prints
	/// LOAD instead of ADDREF.
	/// </summary>
	public void LoadAsset(bool asyncLoad)
	{
		refCount++;
		LoadAssetI(asyncLoad);
	}
	/// <summary>
	/// Returns false when the count is already zero, so extra calls do nothing. For example, after
	/// two loads the first unload logs RELEASE REF (1) and the second releases the asset and its
	/// bundles.
	/// </summary>
	public bool UnloadAsset()
	{
		if (refCount > 0)
		{
			string msg = string.Empty;
			refCount--;
			if (refCount == 0)
			{
				msg = " [UNLOAD] ";

				if (assetBundle != null)
					ReleaseAsset();
			}
			else
			{
				msg = " [RELEASE REF (" + refCount + ")] ";
			}

			if (AssetManager.CanLog(AssetManager.LogLevel.Regular))
			{
				DebugLog.Debug("Unload asset :" + msg + "{" + assetInfo.destinationPath + "} [{" + assetInfo.bundlePath + "}]");
			}

			return true;
		}
		else
		{
			return false;
		}
	}


	/// <summary>
	/// Clearing loaded means the next LoadAsset starts the loader coroutine again instead of
	/// reporting at once.
	/// </summary>
	private void ReleaseAsset()
	{
		asset = null;
		ReleaseBundle();
		loaded = false;
	}

	/// <summary>
	/// Calls Unload on the asset's bundle and on each dependency once for this release.
	/// </summary>
	private void ReleaseBundle()
	{
		assetBundle.Unload();
		foreach (AssetBundleRef bundle in dependencyBundles)
		{
			bundle.Unload();
		}
	}

	private void LoadAssetI(bool asyncLoad)
	{
		LoadAssetFromBundle(asyncLoad);
	}
	private void LoadAssetFromBundle(bool asyncLoad)
	{
		if (AssetManager.CanLog(AssetManager.LogLevel.Verbose))
		{
			string msg = asyncLoad ? "(async)" : "(blocking)";
			string refMsg = (refCount == 1) ? " [LOAD] " : " [ADDREF (" + refCount + ")] ";
			DebugLog.Debug("Load asset " + msg + refMsg + " : {" + assetInfo.destinationPath + "} [{" + assetInfo.bundlePath + "}]");
		}

		// When the asset is already in memory, OnLoaded runs at once, so the caller's delegate
		// fires before LoadAsset returns.
		if (!loaded)
		{
			AssetManager.Instance.StartCoroutine(AssetLoader(asyncLoad));
		}
		else
		{
			OnLoaded();
		}
	}
	/// <summary>
	/// Dependencies are requested and waited on one at a time, in list order, before the main
	/// bundle, so they are all in memory when the asset is taken out.
	/// </summary>
	private IEnumerator AssetLoader(bool asyncLoad)
	{
		foreach (AssetBundleRef bundle in dependencyBundles)
		{
			bundle.RequestBundle(asyncLoad);

			while (!bundle.Loaded)
				yield return Core.WaitForEndOfFrame;
		}

		assetBundle.RequestBundle(asyncLoad);

		while (!assetBundle.Loaded)
			yield return Core.WaitForEndOfFrame;

		// OnLoaded still runs so that waiting callers are not left hanging; the asset stays null
		// while Loaded becomes true.
		if (assetBundle.Bundle == null)
		{
			DebugLog.Error("Fatal error : " + assetInfo.destinationPath + " has no bundle (" + assetBundle.Error + ")");
			OnLoaded();
			yield break;
		}

		// The async path waits on the bundle request across frames; the blocking path loads within
		// this frame.
		if (asyncLoad)
		{
			AssetBundleRequest req = assetBundle.Bundle.LoadAsync(assetInfo.destinationPath, typeof(UnityEngine.Object));
			if (req == null)
				DebugLog.Error("Asset request is NULL!");
			yield return req;

			asset = req.asset;
		}
		else
		{
			asset = assetBundle.Bundle.Load(assetInfo.destinationPath);
		}

		if (AssetManager.CanLog(AssetManager.LogLevel.Verbose))
		{
			DebugLog.Debug(assetInfo.destinationPath + " LOADED as " + (asset != null ? asset.GetType().ToString() : "null"));
		}

		OnLoaded();
	}
	/// <summary>
	/// Sets loaded before notifying, so callbacks such as AssetBlob's see this asset as loaded.
	/// </summary>
	public void OnLoaded()
	{
		loaded = true;
		AssetManager.OnAssetLoaded(this);
	}
}




/// <summary>
/// A named set of assets loaded together, with a callback once every name has arrived.
/// </summary>
public sealed class AssetBlob
{
	public delegate void LoadedDelegate(AssetBlob assetBlob);

	private LoadedDelegate onLoadedCallback;
	public LoadedDelegate OnLoadedCallback
	{
		set { onLoadedCallback = value; }
	}

	public object UserParameter { get; set; }
	
	/// <summary>
	/// Filled as loads arrive, keyed by AssetPath.
	/// </summary>
	private Dictionary<string, AssetRef> assetRefs = new Dictionary<string, AssetRef>();
	public AssetRef[] AssetRefArray
	{
		get { return assetRefs.Values.ToArray(); }
	}
	
	/// <summary>
	/// Requested names in order; AddAsset keeps out empty strings and duplicates.
	/// </summary>
	public List<string> assetNames = new List<string>();


	public AssetBlob()
	{
	}
	public AssetBlob(IEnumerable<string> names)
	{
		AddAssets(names);
	}

	/// <summary>
	/// Returns false for an empty name or one already present; true when it was added.
	/// </summary>
	public bool AddAsset(string name)
	{
		if ((name != string.Empty) && !assetNames.Contains(name))
		{
			assetNames.Add(name);
			return true;
		}
		else
		{
			return false;
		}
	}
	public void AddAssets(string[] names)
	{
		foreach (string name in names)
		{
			AddAsset(name);
		}
	}
	public void AddAssets(IEnumerable<string> names)
	{
		foreach (string name in names)
		{
			AddAsset(name);
		}
	}

	/// <summary>
	/// For use inside a coroutine: starts the loads, then checks Loaded once per frame until it is
	/// true.
	/// </summary>
	public IEnumerator LoadAndYield(bool asyncLoad)
	{
		Load(asyncLoad);
		
		while (!Loaded)
			yield return Core.WaitForEndOfFrame;
	}
	/// <summary>
	/// Each name adds one reference through the manager, and the blob's callback receives every
	/// arrival.
	/// </summary>
	public void Load(bool asyncLoad)
	{
		foreach (string name in assetNames)
		{
			AssetManager.LoadAsset(name, AssetLoadedCallback, asyncLoad);
		}
	}

	/// <summary>
	/// Releases one reference per loaded asset, then clears both collections so the blob can be
	/// filled and loaded again. An asset still loading gives its reference back when it arrives.
	/// </summary>
	public void Unload()
	{
		foreach (AssetRef aref in AssetRefArray)
		{
			if (aref != null)
			{
				aref.UnloadAsset();
			}
		}

		assetRefs.Clear();
		assetNames.Clear();
	}

	/// <summary>
	/// Looks up by AssetPath and returns null when that asset has not arrived.
	/// </summary>
	public AssetRef GetAssetRef(string name)
	{
		AssetRef assetRef = null;
		assetRefs.TryGetValue(name, out assetRef);
		return assetRef;
	}

	/// <summary>
	/// True only when every name has an arrived ref and each one reports Loaded. An empty blob has
	/// 0 names and 0 refs, so it counts as loaded.
	/// </summary>
	public bool Loaded
	{
		get
		{
			if (assetNames.Count != assetRefs.Count)
				return false;

			foreach (AssetRef assetRef in assetRefs.Values)
			{
				if (!assetRef.Loaded)
					return false;
			}
	
			return true;
		}
	}

	/// <summary>
	/// Compares names regardless of order: [a, b] matches [b, a]. Since AddAsset blocks duplicates,
	/// equal counts plus containment mean both blobs hold the same set.
	/// </summary>
	public bool Compare(AssetBlob otherBlob)
	{
		if (otherBlob == null)
			return false;

		if (otherBlob.assetNames.Count != assetNames.Count)
			return false;

		foreach (string name in assetNames)
		{
			if (!otherBlob.Contains(name))
				return false;
		}

		return true;
	}
	private bool Contains(string otherName)
	{
		return assetNames.Contains(otherName);
	}

	/// <summary>
	/// The user callback fires when this arrival completes the set.
	/// </summary>
	private void AssetLoadedCallback(AssetRef asset)
	{
		if (AssetManager.CanLog(AssetManager.LogLevel.Verbose))
		{
			DebugLog.Debug("Asset Blob : Loaded " + asset.AssetName);
		}

		// A load that arrives after Unload, or twice for one path, gives its reference back; the rest
		// are keyed by AssetPath.
		if (assetRefs.ContainsKey(asset.AssetPath) || !assetNames.Contains(asset.AssetPath) && !assetNames.Contains(asset.Guid))
		{
			asset.UnloadAsset();
			return;
		}
		assetRefs.Add(asset.AssetPath, asset);

		if (Loaded)
		{
			if (onLoadedCallback != null)
			{
				onLoadedCallback(this);
			}
		}
	}

}




/// <summary>
/// Singleton that owns the shared asset and bundle records, the pending load callbacks, and the
/// remote content download.
/// </summary>
public sealed class AssetManager : MonoSingletonAuto<AssetManager>
{
	public enum LogLevel
	{
		None,
		Regular,
		Verbose
	}
	public const string runtimeCreatedAssetName = "RUNTIME CREATED";
	/// <summary>
	/// CanLog passes when the tested level is at or below this one. With Regular, Regular passes (1
	/// &lt;= 1) and Verbose fails (2 &gt; 1); with None, neither passes.
	/// </summary>
	public LogLevel loggingLevel = LogLevel.Verbose;

	/// <summary>
	/// Built on first lookup from the FileList text resource; the remote update appends to it.
	/// </summary>
	private AssetList fileList;
	public AssetList FileList
	{
		get { return fileList; }
	}
	/// <summary>
	/// Keyed by the exact string passed to LoadAsset.
	/// </summary>
	private Dictionary<string, AssetRef> assetReferences = new Dictionary<string, AssetRef>();

	private Dictionary<string, AssetBundleRef> bundleReferences = new Dictionary<string, AssetBundleRef>();

	/// <summary>
	/// Callbacks waiting for each AssetRef; an entry is removed when it fires.
	/// </summary>
	private Dictionary<AssetRef, AssetLoadedDelegate> onLoadDelegates = new Dictionary<AssetRef, AssetLoadedDelegate>();

	public bool useAssetBundles;
	public int streamingWWWBundleCount;


	/// <summary>
	/// Progress counters that the download pass sets and updates.
	/// </summary>
	public int TotalRemoteFiles { get; private set; }
	public int CompletedRemoteFiles { get; private set; }

	public AssetList[] debugRemoteFilelists;


	public static bool CanLog(LogLevel testLevel)
	{
		return (testLevel <= Instance.loggingLevel);
	}

	public override void OnCreate()
	{
		useAssetBundles = true;

		Caching.CleanCache();
	}



	public delegate void AssetLoadedDelegate(AssetRef assetRef);



	public AssetRef[] AssetRefArray
	{
		get { return assetReferences.Values.ToArray(); }
	}
	public AssetBundleRef[] BundleRefArray
	{
		get { return bundleReferences.Values.ToArray(); }
	}


	/// <summary>
	/// Deserializes the FileList resource text and builds its lookup maps before returning it.
	/// </summary>
	private static AssetList FindFilelistObject()
	{
		TextAsset ta = Resources.Load("FileList") as TextAsset;
		AssetList list = AssetList.DeSerialize(ta.text);
		list.BuildAssetMaps();
	
		return list;
	}

	public static AssetRef LoadAsset(string asset, bool asyncLoad)
	{
		return Instance.LoadAssetI(asset, null, asyncLoad);
	}
	public static AssetRef LoadAsset(string asset, AssetLoadedDelegate del, bool asyncLoad)
	{
		return Instance.LoadAssetI(asset, del, asyncLoad);
	}
	public static bool UnloadAsset(string asset)
	{
		return Instance.UnloadAssetI(asset);
	}
	public static bool UnloadAsset(AssetRef asset)
	{
		return Instance.UnloadAssetI(asset);
	}

	public static IAssetBundleRef LoadBundle(string bundle, bool asyncLoad)
	{
		return Instance.LoadBundleI(bundle, asyncLoad);
	}

	public static AssetRef FindAsset(string asset)
	{
		AssetRef assetRef = null;
		Instance.assetReferences.TryGetValue(asset, out assetRef);
	
		return assetRef;
	}

	/// <summary>
	/// Returns the first key containing the text, in dictionary enumeration order; with several
	/// matches, which one comes back is not defined.
	/// </summary>
	public static AssetRef FindAssetByPartialPath(string asset)
	{
		foreach (KeyValuePair<string, AssetRef> kvp in Instance.assetReferences)
		{
			if (kvp.Key.Contains(asset))
				return kvp.Value;
		}
	
		return null;
	}

	/// <summary>
	/// Matches against sourcePath across the whole file list, including merged remote entries.
	/// Unlike FindAssetInfo, it does not load the file list first.
	/// </summary>
	public static AssetInfo[] FindAssetInfoByPartialPath(string asset)
	{
		List<AssetInfo> assetList = new List<AssetInfo>();
	
		foreach (AssetInfo info in Instance.fileList.assetInfo)
		{
			if (info.sourcePath.Contains(asset))
				assetList.Add(info);
		}
	
		return assetList.ToArray();
	}

	/// <summary>
	/// The record is made and initialised only the first time a name is seen; later calls reuse it
	/// and add a reference.
	/// </summary>
	private AssetRef LoadAssetI(string asset, AssetLoadedDelegate del, bool asyncLoad)
	{
		AssetInfo info = Instance.FindAssetInfo(asset);

		AssetRef assetRef;
		Instance.assetReferences.TryGetValue(asset, out assetRef);
		if (assetRef == null)
		{
			assetRef = new AssetRef();
			assetRef.Init(info);
			assetReferences.Add(asset, assetRef);
		}

		// Every caller's delegate is kept until the asset reports loaded, and then fires once.
		RegisterOnLoadCallback(assetRef, del);

		assetRef.LoadAsset(asyncLoad);
		return assetRef;
	}
	private IAssetBundleRef LoadBundleI(string bundle, bool asyncLoad)
	{
		AssetBundleRef bundleRef = GetAssetBundleRef(bundle);
		bundleRef.RequestBundle(asyncLoad);
		return bundleRef;
	}

	/// <summary>
	/// Creates and initialises a bundle record only the first time a path is seen, so every asset
	/// in that bundle shares it.
	/// </summary>
	public AssetBundleRef GetAssetBundleRef(string bundlePath)
	{
		AssetBundleRef bundle;
		bundleReferences.TryGetValue(bundlePath, out bundle);
		if (bundle == null)
		{
			bundle = new AssetBundleRef();
			bundle.Init(bundlePath);
	
			bundleReferences.Add(bundlePath, bundle);
		}
	
		return bundle;
	}

	private bool UnloadAssetI(AssetRef asset)
	{
		return asset.UnloadAsset();
	}
	/// <summary>
	/// Returns false for a name that was never loaded. Records stay in the dictionary at zero
	/// references, so a later load reuses them.
	/// </summary>
	private bool UnloadAssetI(string asset)
	{
		AssetRef assetRef;
		assetReferences.TryGetValue(asset, out assetRef);

		if (assetRef == null)
			return false;

		return UnloadAssetI(assetRef);
	}


	/// <summary>
	/// Loads the file list on first use before looking up the asset.
	/// </summary>
	public AssetInfo FindAssetInfo(string asset)
	{
		if (fileList == null)
		{
			fileList = FindFilelistObject();
		}

		return fileList.FindAsset(asset);
	}
	public AssetInfo FindAssetInfoByBundle(string asset)
	{
		if (fileList == null)
		{
			fileList = FindFilelistObject();
		}

		return fileList.FindAssetInfoByBundle(asset);
	}

	public static int GetNumAssets()
	{
		if (Instance.fileList == null)
		{
			Instance.fileList = FindFilelistObject();
		}
		return Instance.fileList.assetInfo.Count;
	}
	public static AssetInfo GetAssetInfoAtIndex(int idx)
	{
		if (Instance.fileList == null)
		{
			Instance.fileList = FindFilelistObject();
		}
		return Instance.fileList.assetInfo[idx];
	}

	/// <summary>
	/// Delegates combine: a null earlier entry plus del gives del, and a null del leaves the
	/// earlier entry unchanged.
	/// </summary>
	private void RegisterOnLoadCallback(AssetRef assetRef, AssetLoadedDelegate del)
	{
		AssetLoadedDelegate earlier;
		onLoadDelegates.TryGetValue(assetRef, out earlier);
		onLoadDelegates[assetRef] = earlier + del;
	}
	/// <summary>
	/// The entry is removed before invoking, so a callback that requests the same asset again
	/// registers a new entry that this call does not fire.
	/// </summary>
	public static void OnAssetLoaded(AssetRef assetRef)
	{
		AssetLoadedDelegate del;
		Instance.onLoadDelegates.TryGetValue(assetRef, out del);
		Instance.onLoadDelegates.Remove(assetRef);

		if (del != null)
		{
			del(assetRef);
		}
	}

	public static IEnumerator UpdateContent(string remoteContentRootURL, int[] versionIDs)
	{
		yield break;
	}

	/// <summary>
	/// Resets the counters, appends the platform folder to the root, makes sure the local file list
	/// exists, merges the remote lists into it, and then downloads their bundles.
	/// </summary>
	private static IEnumerator UpdateContentI(string remoteContentRootURL, int[] versionIDs)
	{
		Instance.TotalRemoteFiles = 0;
		Instance.CompletedRemoteFiles = 0;

		remoteContentRootURL = ResolveRemoteContentPlatformRootURL(remoteContentRootURL);

		if (Instance.fileList == null)
		{
			Instance.fileList = FindFilelistObject();
		}

		List<AssetList> remoteFilelists = new List<AssetList>();
		yield return Instance.StartCoroutine(UpdateFilelists(remoteContentRootURL, versionIDs, remoteFilelists));

		Instance.debugRemoteFilelists = remoteFilelists.ToArray();
		yield return Instance.StartCoroutine(DownloadContent(remoteContentRootURL, remoteFilelists));
	}
	/// <summary>
	/// For each version, uses the file list cached at persistentDataPath/3/filelist_3.txt (for
	/// version 3) or downloads it first; a failed download skips that version. Entries are marked
	/// non-local, and the maps are rebuilt once after all versions.
	/// </summary>
	private static IEnumerator UpdateFilelists(string remoteContentRootURL, int[] versionIDs, List<AssetList> remoteFilelists)
	{
		int i;
		for (i = 0; i < versionIDs.Length; i++)
		{
			int versionToCheck = versionIDs[i];

			string filelistPath = ResolveFilelistPath(versionToCheck);

			if (!File.Exists(filelistPath))
			{
				string filelist_url = ResolveFilelistURL(remoteContentRootURL, versionToCheck);

				RemoteFile remoteFile = new RemoteFile(filelist_url,
					ResolveDataVersionPathRoot(versionToCheck),
					filelistPath);

				yield return Instance.StartCoroutine(remoteFile.DownloadLocal_Async());

				if (remoteFile.Error)
				{
					UnityEngine.Debug.LogError("Error downloading / saving remote file");
					continue;
				}
			}

			string json = File.ReadAllText(filelistPath);
			AssetList filelist = AssetList.DeSerialize(json);
			remoteFilelists.Add(filelist);

			foreach (AssetInfo info in filelist.assetInfo)
				info.localAsset = false;

			Instance.fileList.assetInfo.AddRange(filelist.assetInfo);
		}

		Instance.fileList.BuildAssetMaps();
	}
	/// <summary>
	/// Queues every entry whose bundle file is missing from the persistent folder. The loop then
	/// starts at most one download per frame while fewer than ten are active, and ends once none
	/// are queued and none are active.
	/// </summary>
	private static IEnumerator DownloadContent(string remoteContentRootURL, List<AssetList> remoteFilelists)
	{
		List<RemoteFile> remoteDownloads = new List<RemoteFile>();

		foreach (AssetList filelist in remoteFilelists)
		{
			foreach (AssetInfo info in filelist.assetInfo)
			{
				if (!File.Exists(ResolveDataPathRoot() + info.BundleFolder() + info.BundleName()))
				{
					remoteDownloads.Add(new RemoteFile(info, remoteContentRootURL, ResolveDataPathRoot()));
				}
			}
		}

		Instance.TotalRemoteFiles = remoteDownloads.Count;
		Instance.CompletedRemoteFiles = 0;

		List<RemoteFile> activeDownloads = new List<RemoteFile>();

		const int maxConcurrentDownloads = 10;
		IEnumerator<RemoteFile> eRemoteDownloads = remoteDownloads.GetEnumerator();
		bool filesRemaining = eRemoteDownloads.MoveNext();

		while (true)
		{
			if (activeDownloads.Count < maxConcurrentDownloads)
			{
				if (filesRemaining)
				{
					RemoteFile file = eRemoteDownloads.Current;
					filesRemaining = eRemoteDownloads.MoveNext();

					file.Log();
					Instance.StartCoroutine(file.DownloadLocal_Async());

					activeDownloads.Add(file);
				}
			}

			// Finished files are counted here and removed just after, so each one is counted once;
			// failed downloads also set Complete and count as completed.
			foreach (RemoteFile file in activeDownloads)
			{
				if (file.Complete)
					Instance.CompletedRemoteFiles++;
			}

			activeDownloads.RemoveAll(x => x.Complete );

			if (!filesRemaining && activeDownloads.Count == 0)
				break;

			yield return Core.WaitForEndOfFrame;
		}
	}

	private static string ResolveDataVersionPathRoot(int version)
	{
		return ResolveDataPathRoot() + version + "/";
	}
	private static string ResolveDataPathRoot()
	{
		// Every local download path is rooted here, in the persistent data folder.
		return Application.persistentDataPath + "/";
	}
	private static string ResolveDataVersionURLRoot(string remoteContentRootURL, int version)
	{
		return remoteContentRootURL + version + "/";
	}

	private static string ResolveFilelistName(int version)
	{
		return "filelist_" + version + ".txt";
	}
	private static string ResolveFilelistPath(int version)
	{
		string path = ResolveDataVersionPathRoot(version);
	
		path += ResolveFilelistName(version);
	
		return path;
	}
	private static string ResolveFilelistURL(string remoteContentRootURL, int version)
	{
		string url = ResolveDataVersionURLRoot(remoteContentRootURL, version);
		url += ResolveFilelistName(version);
	
		return url;
	}

	/// <summary>
	/// Strips Player and Editor from the platform name, so WindowsPlayer and WindowsEditor both
	/// become Windows, and then appends it as a folder, giving root + "Windows/".
	/// </summary>
	private static string ResolveRemoteContentPlatformRootURL(string remoteContentRootURL)
	{
		string platform = Application.platform.ToString().Replace("RuntimePlatform.", string.Empty);
		platform = platform.Replace("Player", string.Empty);
		platform = platform.Replace("Editor", string.Empty);
		
		remoteContentRootURL += platform + "/";
		return remoteContentRootURL;
	}

	/// <summary>
	/// One download from a URL to a file on the device. Complete is set on success and on every
	/// failure; Error is set only on failure.
	/// </summary>
	private class RemoteFile
	{
		private string remoteFile;
		private string deviceFolder;
		private string deviceFile;

		public bool Error { get; private set; }
		public bool Complete { get; private set; }

		public RemoteFile(string _remoteFilename, string _deviceFolder, string _deviceFilename)
		{
			remoteFile = _remoteFilename;
			deviceFolder = _deviceFolder;
			deviceFile = _deviceFilename;

			Error = false;
		}

		/// <summary>
		/// The URL is the remote root plus bundlePath; the device path is the root plus the
		/// bundle's folder and name.
		/// </summary>
		public RemoteFile(AssetInfo assetInfo, string remoteRoot, string deviceRoot)
		{
			remoteFile = remoteRoot + assetInfo.bundlePath;
			deviceFolder = deviceRoot + assetInfo.BundleFolder();
			deviceFile = deviceRoot + assetInfo.BundleFolder() + assetInfo.BundleName();

			Error = false;
		}

		public string URL { get { return remoteFile; } }

		public void Log()
		{
			DebugLog.Debug("Remote Download :");
			DebugLog.Debug("remoteFile : " + remoteFile);
			DebugLog.Debug("deviceFolder : " + deviceFolder);
			DebugLog.Debug("deviceFile : " + deviceFile);
		}

		/// <summary>
		/// Checks the request for errors each frame and again once it is done, creates the folder
		/// if needed, and then writes the bytes. Every exit sets Complete so that DownloadContent
		/// can stop waiting.
		/// </summary>
		public IEnumerator DownloadLocal_Async()
		{
			Complete = false;
			using (WWW www = new WWW(remoteFile))
			{
				while (!www.isDone)
				{
					yield return Core.WaitForEndOfFrame;

					if (!string.IsNullOrEmpty(www.error))
					{
						Debug.LogError(remoteFile);
						Debug.LogError("WWW error - " + www.error);
						Error = true;
						Complete = true;
						yield break;
					}
				}

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError(remoteFile);
					Debug.LogError("WWW error - " + www.error);
					Error = true;
					Complete = true;
					yield break;
				}

				if (!Directory.Exists(deviceFolder))
				{
					DebugLog.Debug("[DLC] Try create folder : " + deviceFolder);

					try
					{
						Directory.CreateDirectory(deviceFolder);
					}
					catch (Exception e)
					{
						Error = true;
						Complete = true;

						Debug.LogError(e.GetType().Name);
						yield break;
					}
				}

				try
				{
					DebugLog.Debug("[DLC] Try write file : " + deviceFile);
					File.WriteAllBytes(deviceFile, www.bytes);
				}
				catch (Exception e)
				{
					Error = true;
					Complete = true;

					Debug.LogError(e.GetType().Name);
					yield break;
				}
			}

			Complete = true;
		}
	}

	public static void DownloadTest()
	{
		int[] ids = { 1 };
		Instance.StartCoroutine(UpdateContent("http://content.example:81/", ids));
	}
}
