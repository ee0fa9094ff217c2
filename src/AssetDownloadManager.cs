/*
 * Downloads a list of sprite-collection asset bundles one at a time, driven frame by frame from
 * Update once Setup has armed it. Each bundle's URL is built from the item's Key and PlatformHD.
 * When not at runtime, the bundle's main asset is cloned, kept across scenes and hidden, and its
 * collection is wired into the item's Data and fonts. After each bundle the index advances, and
 * past the last one Completed switches the platform unless a load failed, then fires
 * OnDownloadComplete. A download error halts the sequence and reports through OnDownloadError
 * instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class AssetDownloadManager : MonoBehaviour 
{
	// Public Variables
	public string PlatformHD;
    public List<AssetDownloadManagerItem> ListSpriteCollections = new List<AssetDownloadManagerItem>();
	public Action<string> OnDownloadError = null;
	public Action OnDownloadComplete = null;
	
	// Private Variables
    private WWW LoadingAssetBundleHD = null;
	/// <summary>
	/// Gates all work in Update; Setup sets it, and Completed or a download error clears it.
	/// </summary>
	private bool IsDownloadingAssetBundleHD = false;
	/// <summary>
	/// Index into ListSpriteCollections of the bundle being loaded; the progress label shows it
	/// one-based.
	/// </summary>
	private int BundleIndex = 0;
    /// <summary>
    /// When true, a progress popup is driven and bundle contents are only downloaded, not
    /// instantiated.
    /// </summary>
    private bool atRuntime = false;
    /// <summary>
    /// Set when instantiating any bundle throws; once set, Completed leaves the platform and Is4x
    /// unchanged.
    /// </summary>
    private bool failedLoading = false;
	
	private void Awake()
    {
        // Keeps the manager alive across scene loads so a download in progress is not cut off.
        DontDestroyOnLoad(gameObject);
    }
	
	/// <summary>
	/// Returns false if any item's URL is missing version 1 in the cache, and true for an empty
	/// list.
	/// </summary>
	public bool AreAllCached()
    {
         bool retVal = true;
        
        for (int i = 0; i < ListSpriteCollections.Count; i++)
        {
            AssetDownloadManagerItem Item = ListSpriteCollections[i];
            
            if (!Caching.IsVersionCached(Globals.GetAssetBundleUrl(Item.Key, PlatformHD), 1))
            {
                retVal = false;
            }
        }
        
        return retVal;
    }
	
	/// <summary>
	/// Only arms the state; the first request is made on the next Update, because
	/// LoadingAssetBundleHD is null.
	/// </summary>
	public void Setup(bool isAtRuntime = false)
    {
        atRuntime = isAtRuntime;
        
        IsDownloadingAssetBundleHD = true;
        
        LoadingAssetBundleHD = null;
        BundleIndex = 0;
        
        UpdateProgressLabel();
        
        if(isAtRuntime)
        {
            SceneMain.Instance.ThePopupProgressBehaviour.Show();
        }
    }
	
	public void Completed()
    {
        IsDownloadingAssetBundleHD = false;
        
        // Switching to the HD platform and setting Is4x happen only if no bundle failed to
        // instantiate.
        if (!failedLoading)
        {
            tk2dSystem.CurrentPlatform = PlatformHD;
            Globals.Is4x = true;
        }
        
        if (OnDownloadComplete != null)
        {
            OnDownloadComplete.Invoke();
        }
        
        if(atRuntime)
        {
            SceneMain.Instance.ThePopupProgressBehaviour.Hide();
        
            SceneMain.Instance.FlurryLogEvent("Tapped - Finished Downloading HD");
        }
    }
	
	private void Update () 
    {
        if (IsDownloadingAssetBundleHD)
        {
            if (LoadingAssetBundleHD == null)
            {
                // A request is started once per bundle; later frames take the else branch and poll
                // it.
                LoadingAssetBundleHD = AssetBundleManager.GetAssetBundle(Globals.GetAssetBundleUrl(ListSpriteCollections[BundleIndex].Key, PlatformHD), true);
                
                UpdateProgressLabel();
            }
            else
            {
                #region Common UpdateCode
                
                UpdateProgressBar();
            
                #endregion
            
                // The error is checked before isDone, so a failed download is reported rather than
                // treated as finished.
                if (!String.IsNullOrEmpty(LoadingAssetBundleHD.error))
                {
                    string error = LoadingAssetBundleHD.error;
                    
                    AssetBundleManager.UnloadAssetBundle(Globals.GetAssetBundleUrl(ListSpriteCollections[BundleIndex].Key, PlatformHD));
                    LoadingAssetBundleHD = null;
                    Resources.UnloadUnusedAssets();
                    
                    // Stopping here leaves BundleIndex on the failed bundle and does not call
                    // Completed; Setup restarts from the first bundle.
                    IsDownloadingAssetBundleHD = false;
                    
                    if (OnDownloadError != null)
                    {
                        OnDownloadError.Invoke(error);
                    }
                }
                else if (LoadingAssetBundleHD.isDone)
                {
                    // At runtime the bundle's contents are not used, so it is only fetched and
                    // then unloaded.
                    if (!atRuntime)
                    {
                        try
                        {
                            GameObject SpriteCollectionRootObject = LoadingAssetBundleHD.assetBundle.mainAsset as GameObject;
                            GameObject SpriteCollectionObject = GameObject.Instantiate(SpriteCollectionRootObject) as GameObject;
                                    
                            DontDestroyOnLoad(SpriteCollectionObject);
                            // The clone is kept inactive so its collection data survives after the
                            // bundle is unloaded below.
                            SpriteCollectionObject.SetActive(false);
                                
                            tk2dSpriteCollectionData SpriteCollectionData = SpriteCollectionObject.GetComponent<tk2dSpriteCollectionData>();
                            
                            ListSpriteCollections[BundleIndex].Data.inst = SpriteCollectionData;
                            
                            for (int i = 0; i < ListSpriteCollections[BundleIndex].ListFonts.Count; i++)
                            {
                                tk2dFontData FontData = ListSpriteCollections[BundleIndex].ListFonts[i];
                                
                                FontData.spriteCollection = SpriteCollectionData;
                                // Every font is bound to the collection's first material.
                                FontData.material = SpriteCollectionData.materials[0];
                                FontData.Init();
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Failed Loading AssetBundle: " + ex.ToString());
                            failedLoading = true;
                        }
                    }
                    
                    // Now unload and get ready for the next one.
                    AssetBundleManager.UnloadAssetBundle(Globals.GetAssetBundleUrl(ListSpriteCollections[BundleIndex].Key, PlatformHD));
                    LoadingAssetBundleHD = null;
                    Resources.UnloadUnusedAssets();
                    
                    // For example, with three items, finishing the third raises the index to 3,
                    // which reaches Count and triggers Completed.
                    BundleIndex++;
                    
                    if (BundleIndex >= ListSpriteCollections.Count)
                    {
                        Completed();
                    }
                }
            }
        }
    }
	
	#region Common UpdateCode
	
	private void UpdateProgressBar()
    {
        if (atRuntime)
        {
            // Shows the progress of the current bundle only, from 0 to 1, not the overall
            // progress.
            SceneMain.Instance.ThePopupProgressBehaviour.Scrollbar.Value = LoadingAssetBundleHD.progress;
        }
    }
    
    private void UpdateProgressLabel()
    {
        if (atRuntime)
        {
            SceneMain.Instance.ThePopupProgressBehaviour.LabelMessage.text = String.Format("{0} / {1}", BundleIndex + 1, ListSpriteCollections.Count);
            // Sizes maxChars to the new text so the whole "n / total" string is displayed.
            SceneMain.Instance.ThePopupProgressBehaviour.LabelMessage.maxChars = SceneMain.Instance.ThePopupProgressBehaviour.LabelMessage.text.Length;
    
            SceneMain.Instance.ThePopupProgressBehaviour.LabelMessage.Commit();
        }
    }
    
    #endregion
}

/// <summary>
/// Serializable so the list can be filled in the inspector: Key names the bundle for its URL, Data
/// gets its inst replaced, and ListFonts are rebound to the loaded collection.
/// </summary>
[System.Serializable]
public class AssetDownloadManagerItem
{
    public string Key;
    public tk2dSpriteCollectionData Data;
    public List<tk2dFontData> ListFonts = new List<tk2dFontData>();
}
