using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using ZALVATIA;

public class AssetTests : GameTest
{
	// Frames until done, while a bundle file is read in the background.
	static void Until( Func<bool> done ) {
		for( int i = 0; i < 500 && !done(); i++ ) {
			Frames( 1 );
			Thread.Sleep( 1 );
		}
	}

	// Two remote bundles, as the content update saves them: under their version in the data folder.
	[Fact]
	public void RemoteAssetsLoadAndEveryBlobHearsOfItsOwn() {
		AssetManager.GetNumAssets();
		AssetList list = AssetManager.Instance.FileList;
		list.assetInfo.Add( new AssetInfo( "1/a.unity3d", "A", "a", "guid-a", new string[0], false, false ) );
		list.assetInfo.Add( new AssetInfo( "1/b.unity3d", "B", "b", "guid-b", new string[0], false, false ) );
		list.BuildAssetMaps();
		Directory.CreateDirectory( Path.Combine( dataPath, "1" ) );
		File.WriteAllBytes( Path.Combine( dataPath, "1", "a.unity3d" ), new byte[16] );
		File.WriteAllBytes( Path.Combine( dataPath, "1", "b.unity3d" ), new byte[16] );

		// A blob unloaded while its asset loads gives the reference back when the asset arrives
		AssetBlob blob = new AssetBlob( new[] { "A" } );
		blob.Load( true );
		blob.Unload();
		Until( () => AssetManager.FindAsset( "A" ).AssetRefCount == 0 );
		Assert.Equal( 0, AssetManager.FindAsset( "A" ).AssetRefCount );
		Assert.Empty( blob.AssetRefArray );

		// Two blobs loading one asset at once both hear of it
		int heard = 0;
		AssetBlob first = new AssetBlob( new[] { "A" } ) { OnLoadedCallback = b => heard++ };
		AssetBlob second = new AssetBlob( new[] { "A" } ) { OnLoadedCallback = b => heard++ };
		first.Load( true );
		second.Load( true );
		Until( () => first.Loaded && second.Loaded );
		Assert.True( first.Loaded && second.Loaded );
		Assert.Equal( 2, heard );

		// A blocking load reads its bundle through the web loader
		Assert.True( AssetManager.LoadAsset( "B", false ).Loaded );
		Assert.NotNull( AssetManager.Instance.GetAssetBundleRef( "b.unity3d" ).Bundle );
	}
}
