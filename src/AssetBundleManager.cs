using UnityEngine;
using System.Collections.Generic;

public class AssetBundleManager
{
	public static Dictionary<string, WWW> AssetBundleWwws = new Dictionary<string, WWW>();

	public static WWW GetAssetBundle(string key, bool isOnline = true)
	{
        string lcKey = key.ToLower();
		if (AssetBundleWwws.ContainsKey(lcKey))
		{
			return AssetBundleWwws[lcKey];
		}
		
		string path = GetPath(isOnline);

		GameObject go = new GameObject();
        go.name = "Loading - " + lcKey;
        LoadAssetBundle lab = (LoadAssetBundle)go.AddComponent(typeof(LoadAssetBundle));
		// The URL uses the key exactly as passed, while the cache entry and GameObject name use
		// its lower-cased form.
		WWW www = lab.GetWww(path + key);
		
		AssetBundleWwws.Add(lcKey, www);
		return www;
	}

	public static void UnloadAssetBundle(string theKey)
	{
		string key = theKey.ToLower();
		if (AssetBundleWwws.ContainsKey(key))
		{
			GameObject go = GameObject.Find("Loading - " + key);
            if (go != null)
            {
                Object.Destroy(go);
            }
			WWW www = AssetBundleWwws[key];
			if (www != null)
			{
				if (www.assetBundle != null)
				{
					www.assetBundle.Unload(false);
				}
				www.Dispose();
				www = null;
			}
			AssetBundleWwws.Remove(key);
		}
	}

	public static string GetPath (bool isOnline)
	{
		// Online mode gives an empty prefix, so the key must then be a complete URL by itself.
		string path = isOnline ? string.Empty : "file://" + Application.dataPath + "/StreamingAssets/";
		if (Application.platform == RuntimePlatform.Android)
		{
			path = isOnline ? string.Empty : "jar:file://" + Application.dataPath + "!/assets/";
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			path = isOnline ? string.Empty : "file://" + Application.dataPath + "/Raw/";
		}
		
		return path;
	}
}
