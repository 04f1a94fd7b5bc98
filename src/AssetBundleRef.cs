using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using ZALVATIA;
using UnityEngine;

public sealed class AssetBundleRef : IAssetBundleRef
{
	/// <summary>
	/// Number of RequestBundle calls not yet matched by Unload. It never goes below zero.
	/// </summary>
	int				refCount;
	// name
	string			bundleName;
	
	// bundle of assets
	bool			loading;	// when a bundle is being loading asynchronously	
	bool			loaded;		// the asset bundle has been loaded
	
	bool			isCompressed;
	AssetBundle		assetBundle = null; 	// asset bundle for this item

	// the asset listing embedded in the bundle
	ZALVATIA.AssetList		assetList;

	bool			isRemote;
	/// <summary>
	/// Raw file bytes for the file-async path. A non-null value also marks that such a load has
	/// already begun, so later requests only wait for it.
	/// </summary>
	byte[]			readArray	= null;	// the file load content

	/// <summary>
	/// Passed to AssetBundle.Unload. True also destroys objects already loaded from the bundle,
	/// while false frees only the bundle's own data.
	/// </summary>
	static bool		compressedDataAndLoadedAssets	= true;	// unload the bundle and any loaded assets
	static bool		compressedDataOnly				= false;	// just unload the compressed data in the bundle

	// the file is often used more than once, query the length once, save it
	long fileLength	= -1;	// the file length
	
	// wwww data
	string wwwError		= string.Empty;
	
	// readonly accessors
	public bool Loaded {
		get { return loaded; }
	}
	public bool Loading {
		get { return loading; }
	}
	public AssetBundle Bundle {
		get { return assetBundle; }
	}
	public string Error {
		get { return wwwError; }
	}
	public string BundleName {
		get { return bundleName; }
	}
	
	public int RefCount {
		get
		{
			return refCount;
		}
	}

	public ZALVATIA.AssetList FileList {
		get {
			// Parsed lazily from the bundle's "localfilelist" text asset and then cached. Returns
			// null while no bundle is loaded or when the bundle lacks that asset. BuildAssetMaps
			// has not been called on the returned list.
			if (assetList == null && assetBundle != null) {
				TextAsset asset = assetBundle.Load("localfilelist", typeof(TextAsset)) as TextAsset;
				if (asset == null)
				{
					return null;
				}
				assetList = ZALVATIA.AssetList.DeSerialize(asset.text);
			}
			return assetList;
		}
	}

	public void Log()
	{
		if (assetList != null) {
			assetList.Log();
		}
	}
	
	public void RequestBundle(bool asyncLoad)
	{
		// Every call counts, even when the bundle is already loaded, so each call must be matched
		// by one Unload.
		refCount++;
		if (loaded == false) {
			// Remote bundles are read from disk asynchronously, and everything else, including
			// non-async requests, goes through the WWW loader. A second request during a load
			// starts another coroutine, which just waits on Loaded.
			if (asyncLoad) {
				if (isRemote) {
					AssetManager.Instance.StartCoroutine(this.BundleLoaderFileAsync());
				}
				else {
					AssetManager.Instance.StartCoroutine(this.BundleLoaderWWW());
				}
			}
			else {
				AssetManager.Instance.StartCoroutine(this.BundleLoaderFile());
			}
		}
	}
	
	public void Init(string name)
	{
		bool isCompressed = false;
		bool isRemote = false;
		
		string bundlePath = name;
		ZALVATIA.AssetInfo info = AssetManager.Instance.FindAssetInfoByBundle(name);
		if (info != null) {
			isCompressed = info.compressedAsset;
			isRemote = !info.localAsset;
			bundlePath = info.bundlePath;
		}
		else {
			// A missing entry is expected only for the runtime-created bundle name. The bare name
			// is then used as the path, and the bundle is treated as local and uncompressed.
			if (String.Compare (name , AssetManager.runtimeCreatedAssetName) != 0) {
				UnityEngine.Debug.LogError("Failed to find ANY assetInfo for bundle : " + name + ". Is your filelist up to date?");
			}
		}
		
		this.bundleName 			= bundlePath;
		this.isCompressed			= isCompressed;
		this.isRemote				= isRemote;
	}
	
	public bool UserUnload()
	{
		return (Unload());
	}
	
	public bool Unload()
	{
		// Returns false without any change when no references remain, so surplus Unload calls do
		// nothing.
		if (refCount > 0) {
			refCount--;

			if (refCount == 0 && Loaded == true) {
				ReleaseBundleI();
			}
			return (true);
		}
		return (false);
	}

	/// <summary>
	/// Frees only the bundle's data, keeps already loaded assets alive and leaves refCount as it
	/// is. Because loaded becomes false, a later RequestBundle loads the bundle again.
	/// </summary>
	public void UnloadCompressedData() {
		if (assetBundle) {
			assetBundle.Unload(compressedDataOnly);
		}
		loaded = false;
		assetBundle = null;
		readArray = null;
	}
	
	// this just unloads the data not the counts or ref objects.
	void ReleaseBundleI()
	{
		if (assetBundle) {
			assetBundle.Unload(compressedDataAndLoadedAssets);
		}
		loaded = false;
		assetBundle = null;
		readArray	= null;
	}
	
	IEnumerator BundleLoaderWWW() {
		// A load is already in flight, so this waits for it instead of starting a second request.
		if (loading) {
			while (!Loaded) {
				yield return Core.WaitForEndOfFrame;
			}
			yield break;
		}
		loading = true;

		// make sure we only have a limited number of www requests allowed at any one time
		while (AssetManager.Instance.streamingWWWBundleCount > 0) {
			yield return Core.WaitForEndOfFrame;
		}
		AssetManager.Instance.streamingWWWBundleCount++;

		string bundlePath = TargetBundleURL() + "/" + bundleName;

        if ( AssetManager.CanLog(AssetManager.LogLevel.Verbose)) {
            DebugLog.Debug ("Load bundle (WWW) : {" + bundlePath + "}");
        }

		using (WWW www = new WWW(bundlePath))
		{
			// sometimes WWW hangs, this detects that and logs an error
			Stopwatch timer = new Stopwatch();
			timer.Start();

			while (!www.isDone)
			{
				// After 5000 ms this logs once per frame until the request finishes. It does not
				// cancel the request.
				if (timer.ElapsedMilliseconds > 5000) {
					DebugLog.Error("WWW request is stuck? " + bundlePath + " " + www.error);
				}
				yield return Core.WaitForEndOfFrame;
			}

			if (www.error != string.Empty && www.error != null) {
				UnityEngine.Debug.LogError(www.error);
			}
			// Loaded is set even when the request fails, so callers must check Bundle for null or
			// read Error.
			assetBundle = www.assetBundle;
			wwwError = www.error;
		}

		loaded = true;
		loading = false;
        if ( AssetManager.CanLog(AssetManager.LogLevel.Verbose)) {
		    DebugLog.Debug ("Bundle : {" + bundlePath + "} loaded");
	    }
		AssetManager.Instance.streamingWWWBundleCount--;
	}
	
	/// <summary>
	/// load a file using file IO
	/// </summary>
	/// <returns></returns>
	IEnumerator BundleLoaderFile() {
		// just call the www bundle loader
		yield return AssetManager.Instance.StartCoroutine(this.BundleLoaderWWW());
	}
	
	IEnumerator BundleLoaderFileAsync() {
		if (readArray != null)
		{
			// the request was made before, just wait until it completes.
			while (!Loaded) { yield return Core.WaitForEndOfFrame; }

			yield break;
		}

		string bundlePath = TargetBundlePath() + "/" + bundleName;
		
		// load the file using a FileIO approach
		if (fileLength == -1) {
			FileInfo fi = new FileInfo(bundlePath);
			fileLength = fi.Length;
		}
		
		FileStream fs = null;
		try { 
			fs = File.Open(bundlePath, FileMode.Open);
		}
		catch (Exception e) {
			UnityEngine.Debug.LogError("Bundle Loader exception : " + e.GetType().ToString() + " : " + e.ToString());
			UnityEngine.Debug.LogError(bundlePath);
			// Rethrowing after logging ends the coroutine. Loaded stays false and readArray is
			// still null, so a later request tries again.
			throw e;
		}
		
		readArray = new byte[fileLength];

		// The length is cast to int so the whole file is read in one call. Completion is polled
		// once per frame.
		IAsyncResult fsa = fs.BeginRead(readArray, 0, (int)fileLength, null, this);
		while (!fsa.IsCompleted) {
			yield return Core.WaitForEndOfFrame;
		}
		fs.EndRead(fsa);
		fs.Close();
		yield return Core.WaitForEndOfFrame;
	
		// now pass to the streamToAssetBundle System to create the required asset
		AssetBundleCreateRequest req = AssetBundle.CreateFromMemory(readArray);
		while (req.isDone == false) {
			yield return Core.WaitForEndOfFrame;
		}
		
		assetBundle = req.assetBundle;
        if ( AssetManager.CanLog(AssetManager.LogLevel.Verbose)) {
		    DebugLog.Debug ("Loaded bundle (FILEASYNC) : {" + bundlePath + "}");
	    }

		// Unlike the WWW loader, this path never sets loading; readArray serves as the in-progress
		// marker.
		loaded = true;
	}
	
	string TargetBundlePath() 
	{
		// Only the persistentDataPath branch is reached here, because the file loader runs for
		// remote bundles alone.
		if (!isRemote) {
            return Application.dataPath + "!/assets" ;
		} else {
			return Application.persistentDataPath;
		}
	}

	string TargetBundleURL()
	{
		if (!isRemote) {
            // Local bundles are addressed inside the archive at Application.dataPath through a
            // jar: URL. Remote bundles are plain files under persistentDataPath.
            return "jar:file://" + Application.dataPath + "!/assets";
		} else {
            return "file:///" + Application.persistentDataPath;
		}
	}
}
