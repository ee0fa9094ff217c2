using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SceneLoad as Unity would load it: the camera with its tk2d camera and anchor, the loading sprite
/// prefab, the HD asset download manager and one prefab for each platform's behaviour (the Mac one with the iCloud listener).
/// </summary>
public static class SceneLoadBuilder
{
	public static void Build()
	{
		GameObject goCamera = new GameObject("CameraGame");
		Camera camera = goCamera.AddComponent<Camera>();
		camera.orthographic = true;
		tk2dCamera tk2dCam = goCamera.AddComponent<tk2dCamera>();
		tk2dCam.resolutionOverride = new[] { new tk2dCameraResolutionOverride() };
		GameObject goAnchor = new GameObject("Anchor");
		goAnchor.transform.parent = goCamera.transform;

		GameObject prefabSpriteLoad = EngineHost.CreatePrefab("SpriteLoad");
		prefabSpriteLoad.AddComponent<tk2dSprite>();

		GameObject goDownload = new GameObject("AssetDownloadManager");
		AssetDownloadManager download = goDownload.AddComponent<AssetDownloadManager>();
		download.PlatformHD = "4x";
		// The HD set: tk2d keeps a downloaded collection under the name of the one it replaces.
		GameObject goTiles = new GameObject("ScTilesClassic");
		goTiles.transform.parent = goDownload.transform;
		download.ListSpriteCollections = new List<AssetDownloadManagerItem>
		{
			new AssetDownloadManagerItem { Key = goTiles.name, Data = goTiles.AddComponent<tk2dSpriteCollectionData>() },
		};

		SceneLoad load = new GameObject("SceneLoad").AddComponent<SceneLoad>();
		load.CameraGame = camera;
		load.tk2dCameraGame = tk2dCam;
		load.TransformAnchor = goAnchor.transform;
		load.PrefabSpriteLoad = prefabSpriteLoad;
		load.TheAssetDownloadManager = download;
		load.blackTexture = new Texture2D(1, 1);
		load.PrefabPlatformAmazon = Platform<PlatformAmazonBehaviour>();
		load.PrefabPlatformSamsung = Platform<PlatformSamsungBehaviour>();
		load.PrefabPlatformGooglePlay = Platform<PlatformGooglePlayBehaviour>();
		load.PrefabPlatformiOS = Platform<PlatformIosBehaviour>();
		load.PrefabPlatformNook = Platform<PlatformNookBehaviour>();
		load.PrefabPlatformMacAppStore = Platform<PlatformMacAppStoreBehaviour>();
		// The iCloud listener rides on the Mac platform object, which outlives SceneLoad.
		load.PrefabPlatformMacAppStore.AddComponent<NorvitiaiCloudEvents>();
		load.PrefabPlatformKongregate = Platform<PlatformKongregateBehaviour>();
		load.PrefabPlatformChromeWebStore = Platform<PlatformChromeWebStoreBehaviour>();
		load.PrefabPlatformBlackberry = Platform<PlatformBlackberryBehaviour>();
		load.PrefabPlatformWindowsStore = Platform<PlatformWindowsStoreBehaviour>();
		load.PrefabPlatformWindowsPhone = Platform<PlatformWindowsPhoneBehaviour>();
		load.PrefabPlatformWeb = Platform<PlatformWebBehaviour>();
		load.PrefabPlatformCasualPortal = Platform<PlatformCasualPortalBehaviour>();
		load.PrefabPlatformPc = Platform<PlatformPcBehaviour>();
		load.PrefabPlatformFacebook = Platform<PlatformFacebookBehaviour>();
	}

	static GameObject Platform<T>() where T : NorvitiaPlatformMonobehaviour
	{
		GameObject prefab = EngineHost.CreatePrefab(typeof(T).Name);
		prefab.AddComponent<T>();
		return prefab;
	}
}
