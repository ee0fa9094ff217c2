/*
 * A selectable background entry in the options list. Init marks backgrounds other than the default
 * as asset bundles on non-PC builds when Is4x is set. Start highlights the entry that matches the
 * current option and registers it with the options screen. The download and lock icons are
 * refreshed on Start and OnEnable. A press records the position and time, and a click selects the
 * entry only if it moved less than MOVE_LENGTH pixels horizontally.
 */
using System;
using UnityEngine;

public class BackgroundItem : MonoBehaviour 
{
	// Constants
    public const float MOVE_LENGTH = 10.0f;
    
    // Public Variables
	public string Background = String.Empty;
    
    public tk2dSlicedSprite SpriteSelected = null;
    public tk2dSprite SpriteDownload = null;
    public tk2dSprite SpriteLock = null;
    public tk2dUIItem uiItem = null;
    
    public bool IsAssetBundle = false;
    public bool IsPremium = false;
    
    // Private Variables
    private Vector3 downPosition = Vector3.zero;
    private float downTime = 0.0f;
    private bool didClickThisFrame = false;
    
    /// <summary>
    /// Lets other code call Init before Start, so that Start does not repeat it.
    /// </summary>
    private bool hasRunInit = false;
    
    public void Init()
    {
        hasRunInit = true;

        if (!Globals.IsPcBuild() && Globals.Is4x == true)
        {
            if (Background != Globals.OPTION_DEFAULT_BACKGROUND)
            {
                IsAssetBundle = true;
            }
        }
    }
    
	private void Start () 
    {
        if (!hasRunInit)
        {
            Init();
        }

        bool isActive = Globals.TheOptions.Background == Background;
        
        if (isActive)
        {
            SceneMain.Instance.TheOptionsBehaviour.CurrentBackgroundItem = this;
        }
        
        SpriteSelected.gameObject.SetActive(isActive);
        
        CheckIsCached();
        CheckIsPremium();
	}
	
    public void CheckIsCached()
    {
        if (Globals.IsPortalBuild())
        {
            SpriteDownload.gameObject.SetActive(false);
        }
        else
        {
            // The download icon shows only for bundle backgrounds not yet cached, and never on
            // portal builds.
            SpriteDownload.gameObject.SetActive(IsAssetBundle && !IsAssetBundleCached());
        }
    }
    
    public void CheckIsPremium()
    {
        // Must run after CheckIsCached: a locked premium item hides the download icon set there,
        // while an unlocked one leaves it as it was.
        if (IsPremium)
        {
            if (!Globals.TheOptions.KulKar)
            {
                SpriteDownload.gameObject.SetActive(false);
            }
            
            SpriteLock.gameObject.SetActive(Globals.TheOptions.KulKar ? false : true);
        }
        else
        {
            SpriteLock.gameObject.SetActive(false);
        }
    }
    
	private void OnEnable () 
    {
        // OnDisable removes the same three handlers, so repeated enable and disable cycles do not
        // stack subscriptions.
        uiItem.OnDownUIItem += OnDown;
        uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
        
        CheckIsCached();
        CheckIsPremium();
	}
	
	private void OnDisable () 
    {
        uiItem.OnDownUIItem -= OnDown;
        uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}
    
    private void OnDown(tk2dUIItem theUIItem)
    {
        didClickThisFrame = false;
        downPosition = theUIItem.transform.position;
        downTime = Time.time;
    }
    
    private void OnRelease(tk2dUIItem theUIItem)
    {
        // A release within 0.5 s of the press acts as a click, unless a click has already run
        // since that press.
        if (!didClickThisFrame && Time.time - downTime < 0.5f)
        {
            OnClick(theUIItem);
        }
    }
    
    private void OnClick(tk2dUIItem theUIItem)
    {
        Vector3 positionDifference = theUIItem.transform.position - downPosition;
        
        // Screen pixels per world unit; for example, 1536 px over 768 units gives 2, so the 10 px
        // limit becomes 5 world units.
        float pixelToWorldRatio = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
        
        if (Mathf.Abs(positionDifference.x) < MOVE_LENGTH / pixelToWorldRatio)
        {
            Globals.TheOptions.HasChangedBackgroundTileset = true;
            
            SceneMain.Instance.TheOptionsBehaviour.SelectedBackground(this);
        }
        
        didClickThisFrame = true;
    }
    
    public bool IsAssetBundleCached()
    {
        // Checks the cache for version 1 of the URL built from the background name with an empty
        // platform string.
        return Caching.IsVersionCached(Globals.GetAssetBundleUrl(Background, String.Empty), 1);
    }
}
