/*
 * Holds the main scene's shared references and runs its lifecycle. Awake loads the savegame when
 * none is loaded yet, applies the stored options, picks the startup panel and can show the upgrade
 * nag. Start runs platform-specific restore and social setup, records the camera size and starts
 * LateStart, which lays out the scene over several frames and then restores a saved board. Each
 * frame Update polls the background download, the Escape and Menu keys, window and fullscreen
 * changes, and the countdown timer. The static POSITION_* vectors are shared state: SetupPositions
 * derives them from the tk2d camera height, and the panel show and hide methods tween transforms
 * toward them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton to always have access to scene main variables and methods.
/// </summary>
public class SceneMain : MonoBehaviour 
{
    public const float LEFT_MENU_WIDTH = 100f;

    /// <summary>
    /// Local position that HideUndoList tweens GoUndoList to; ShowUndoList tweens it back to the
    /// origin.
    /// </summary>
    public static Vector3 UNDO_LIST_HIDDEN = new Vector3(0, -60, 0);

    public static Vector3 POSITION_LEFT_PANEL_SHOW = new Vector3(0, 0, 0);
    /// <summary>
    /// The *_HIDE vectors start at zero and only hold real offsets once SetupPositions has run,
    /// which Awake and every LateStartCode call do, so they follow changes to the camera height.
    /// </summary>
    public static Vector3 POSITION_LEFT_PANEL_HIDE = new Vector3(0, 0, 0);

    public static Vector3 POSITION_RIGHT_PANEL_SHOW = new Vector3(0, 0, 0);
    public static Vector3 POSITION_RIGHT_PANEL_HIDE = new Vector3(0, 0, 0);

    public static Vector3 POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);

    /// <summary>
    /// HidePanelFinished parks the finished panel at this fixed offset after deactivating it.
    /// </summary>
    public static Vector3 POSITION_COMPLETELY_HIDDEN = new Vector3(0, 5000, 0);

    /// <summary>
    /// SetupPositions sets this to (110, 0, 0).
    /// </summary>
    public static Vector3 POSITION_HINT_HIDDEN = new Vector3(0, 0, 0);

    public GameObject PrefabSceneLoad = null;

    public Camera CameraGame            = null;
    public tk2dCamera tk2dCameraGame      = null;
    public tk2dSprite SpriteBackground    = null;
    /// <summary>
    /// Stamped when the app pauses; on resume the elapsed time since this stamp selects the 5
    /// minute branch in OnApplicationPause.
    /// </summary>
    public DateTime LastSessionTime       = DateTime.Now;

    public Tileset TheTileset               = null;
    public Board TheBoard                         = null;
    public BoardList TheBoardList           = null;
    public GoalList TheGoalList             = null;

    public OptionsBehaviour TheOptionsBehaviour = null;
    public UpgradeBehaviour TheUpgradeBehaviour = null;
    public CreditsBehaviour TheCreditsBehaviour = null;
    public GameMenuBehaviour TheGameMenuBehaviour = null;
    public MessageBoxBehaviour TheMessageBoxBehaviour = null;
    public HelpBehaviour TheHelpBehaviour = null;
    public FriendsBehaviour TheFriendsBehaviour = null;
    public PopupMessageBehaviour ThePopupMessageBehaviour = null;
    public StarsBehaviour TheStarsBehaviour = null;
    public StartupBehaviour TheStartupBehaviour = null;
    public FinishedBehaviour TheFinishedBehaviour = null;
    public PopupProgressBehaviour ThePopupProgressBehaviour = null;

    public string TheBackground             = null;

    public tk2dTextMesh TextTime            = null;
    public tk2dTextMesh TextTimeShadow = null;

    public DragRecognizer FingerGesturesDragRecognizer = null;

    public GameObject GoButtonGooglePlayLogin = null;

    public GameObject SceneCode = null;

    public tk2dFontData FontNormal = null;
    public tk2dFontData FontNormal26 = null;

    public SoundCore TheSoundCore = null;
    public MusicPlayer TheMusicPlayer = null;

    public bool CreatedBannerAd = false;
    public bool IsShowingBannerAd = false;
    public bool CanShowBannerAds = false;

    public Transform TransformPanelRightBoards = null;
    public Transform TransformPanelRightOptions = null;
    public Transform TransformPanelRightGoals = null;
    public Transform TransformPanelRightUpgrade = null;
    public Transform TransformPanelRightCredits = null;
    public Transform TransformPanelRightStartup = null;
    public Transform TransformPanelRightHelp = null;
    public Transform TransformPanelRightFriends = null;

    public Transform TransformPanelLeftGameMenu = null;

    public Transform TransformPanelNoMoreMatches = null;
    public Transform TransformPanelFinished = null;
    public Transform TransformPanelFps = null;
    public Transform TransformPanelMessageBox = null;
    public Transform TransformPanelPopupMessage = null;
    public Transform TransformPanelPopupProgress = null;
    public Transform TransformPanelStars = null;

    public tk2dSlicedSprite SpriteBlackBackground = null;
    public tk2dSlicedSprite SpriteOverlayBlackBackground = null;

    public GameObject GoButtonMenu = null;
    public GameObject GoButtonHint = null;

    public Transform TransformHint = null;

    public Transform TransformPanelFinishedWindow = null;

    /// <summary>
    /// In-flight or finished background download that UpdateAssetBundle polls each frame while it
    /// is non-null; UnloadAssetBundleBackground resets it together with the item and key below.
    /// </summary>
    public WWW LoadingAssetBundleBackground = null;
    public BackgroundItem LoadingAssetBundleBackgroundItem = null;
    /// <summary>
    /// Key handed to AssetBundleManager.UnloadAssetBundle when the downloaded background is
    /// released.
    /// </summary>
    public string LoadingAssetBundleBackgroundKey = string.Empty;
    /// <summary>
    /// While true, UpdateAssetBundle shows the success or failure popup for the download and then
    /// clears it, so the success popup appears once even though polling repeats each frame.
    /// </summary>
    public bool IsDownloadingAssetBundleBackground = false;

    public tk2dSpriteCollectionData SpriteCollectionMain = null;

    /// <summary>
    /// Start overwrites both with the camera's pixel size, so the -1 values only stand until then;
    /// UpdateResize compares against them every frame.
    /// </summary>
    private float CurrentWindowWidth = -1f;
    private float CurrentWindowHeight = -1f;
    /// <summary>
    /// The first size change that UpdateResize sees is only recorded, and ResizedWindow runs only
    /// for changes after it.
    /// </summary>
    private bool firstResize = true;
    /// <summary>
    /// Captured in Awake; UpdateResize compares it with Screen.fullScreen to detect a toggle.
    /// </summary>
    private bool wasFullscreen;

    public Tutorial TheTutorial = null;
    public GameObject GoUndoList = null;
    /// <summary>
    /// Tween currently moving the undo list; ShowUndoList and HideUndoList destroy it before
    /// starting their own, so two tweens never drive the same transform at once.
    /// </summary>
    public GoTween TweenUndoList = null;
    public bool IsShowingUndoList = false;

    public NorvitiaPanel CurrentLeftPanel = null;
    /// <summary>
    /// When non-null, Escape calls Activate on this panel instead of opening the menu or quitting.
    /// </summary>
    public NorvitiaPanel CurrentRightPanel = null;

    // Singleton
    private static SceneMain s_Instance = null;
    public static SceneMain Instance
    {
        get
        {
            if (s_Instance == null)
            {
                // The lookup result is cached, so the scene search runs only until an instance is
                // found; while none exists every access searches again and returns null.
                s_Instance = FindObjectOfType(typeof(SceneMain)) as SceneMain;
                if (s_Instance == null)
                {
                    if (Application.isEditor)
                    {
                        // The error is logged only in the editor; in a player the getter returns
                        // null silently.
                        Debug.LogError("Could not locate a SceneMain object. You have to have exactly one SceneMain in the scene.");
                    }
                }
            }

            return s_Instance;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // Saving on pause covers apps that are suspended and never get a quit callback.
        if (paused)
        {
            Globals.TheSavegame.Save(false);
            LastSessionTime = System.DateTime.Now;
        } 
        else
        {
            // Example: a pause of 4.9 minutes takes the else branch and only checks for messages
            // on the listed platforms, while 5.0 minutes or more refreshes the online options and
            // calls ShowFullscreenAd.
            TimeSpan span = System.DateTime.Now.Subtract (LastSessionTime);

            // 5 minutes
            if (span.TotalMinutes >= 5)
            {
                OnlineOptions.Update();
                ShowFullscreenAd();
            }
            else
            {
                if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
                    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
                    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS
                    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone
                    || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore)
                {
                    NorvitiaNetwork.Instance.CheckForNewMessage();
                }
            }    
        }
    }

    private void OnApplicationQuit()
    {
        // Saving is skipped when the check has cancelled the quit to show the nag.
        if (OnApplicationQuitCheck())
        {
            Globals.TheSavegame.Save(false);
        }
    }

    public bool OnApplicationQuitCheck()
    {
        // Lets make sure the gos are no longer modified while saving stuff.
        Go.CheckIfModified();

        // Quitting is blocked only in trial mode when the upgrade panel is not already open and
        // CutBufferLimited is false; in every other case the method returns true and the quit
        // proceeds.
        if (Globals.IsTrialMode() && !TheUpgradeBehaviour.IsActive && !Globals.CutBufferLimited())
        {
            // CancelQuit is called before ShowNag so the app stays running while the nag panel is
            // shown, with isExiting set to true.
            Application.CancelQuit();

            ShowNag(true);

            return false;
        }

        return true;
    }

    private void Awake()
    {
        // Starts the 0.75 s delay plus 1 s fade of the black overlay that covers the scene while
        // it sets up.
        FadeOutOverlayBlack();

        if (Globals.Is4x)
        {
            FingerGesturesDragRecognizer.MoveTolerance = 60f;
        }

        // The resolution scale must be set before SetupPositions, because the hide positions are
        // derived from tk2dCameraGame.ScreenExtents.height.
        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);

        SetupPositions();

        if (tk2dSystem.CurrentPlatform == Globals.TK2DSYSTEM_4X)
        {
            FingerGestures.PixelDistanceScale = 0.5f;
        }

        // Initialize
        if (Globals.TheSavegame == null)
        {
            // load options first time load
            Globals.TheSavegame = new Savegame();
            // The local load runs first; a scheduled cloud load then loads again over it, and the
            // flag is cleared so the cloud load happens only once.
            Globals.TheSavegame.Load(false);

            if (Globals.ScheduledCloudLoad)
            {
                Globals.TheSavegame.Load(true);
                Globals.ScheduledCloudLoad = false;
            }
            
            // Language and texts are refreshed after loading, since they depend on the options
            // that the savegame just restored.
            Globals.SetGameLanguage();
            Globals.TextManager.Refresh();

            Globals.ReplacePcBuildText();

        }

        // start timer if applicable
        if (Globals.IsTrialMode() && !Globals.CutBufferLimited() && !Globals.TheOptions.HasExpired)
        {
            // The countdown is seeded from the remaining time stored in the options;
            // UpdateRegistration advances it each frame and ends the trial when it finishes.
            Globals.DemoTimer = new kTimer();
            Globals.DemoTimer.Start(new float[] { Globals.TheOptions.DemoTimeLeft });
        }

        // SetupOptions reads Globals.TheOptions, so it must follow the savegame load above.
        SetupOptions();

        OnlineOptions.Update();

        CreateBannerAd();

        ShowStartupFullscreenAd();

        // On a first launch the board list is shown and the startup panel opens with the tutorial
        // message; otherwise, when no board is loaded yet, the startup panel opens together with
        // the game menu.
        if (Globals.TheOptions.FirstLaunch)
        {
            TheBoardList.OnShow();

            TheTutorial.TutorialTouchMessage = true;

            TheStartupBehaviour.Setup();
            TransformPanelRightStartup.gameObject.SetActive(true);

            TheStartupBehaviour.ShowTutorialMessage();
        }
        else if (TheBoard.BoardState == Board.BOARD_STATE.NONE)
        {
            TheStartupBehaviour.Setup();
            TransformPanelRightStartup.gameObject.SetActive(true);

            TheGameMenuBehaviour.Activate();
        }

        ProcessNotifications();

        bool alwaysHideGooglePlus = false;
        // The login button survives only on the GooglePlay platform while the game service is not
        // yet authenticated; alwaysHideGooglePlus is a local false and never changes the outcome.
        if (NorvitiaPlatform.platformType !=  NorvitiaPlatform.PlatformType.GooglePlay || NorvitiaPlatform.hasAuthenticatedGameService || alwaysHideGooglePlus)
        {
            // The field is nulled after Destroy so later code sees that the button is gone.
            Destroy(GoButtonGooglePlayLogin); GoButtonGooglePlayLogin = null;
        }

        Destroy(TransformPanelFps.gameObject);

        wasFullscreen = Screen.fullScreen;

        if (Globals.TheOptions.FirstLaunch)
        {
            // The flag is cleared only after both first-launch checks in Awake have read it, so
            // the first-run branch above is taken once per savegame.
            Globals.TheOptions.FirstLaunch = false;
        }

        if (Globals.IsTrialMode() && !Globals.TheOptions.KulKar)
        {
            // The nag opens in exit mode only when the trial has already expired; KulKar
            // suppresses it.
            ShowNag(Globals.TheOptions.HasExpired);
        }

	}

    private void ProcessNotifications()
    {
    }

    private void Start()
    {
         
        if (
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry
            )
        {
            // SilentRestore runs only on the five listed platform types.
            Instance.TheUpgradeBehaviour.SilentRestore();
        }

        if (
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung
            )
        {
            // Facebook startup needs both the singleton and device support; WindowsPhone is
            // handled separately below with DoSetup.
            if (FacebookBehaviour.Instance != null &&
                FacebookBehaviour.Instance.IsFacebookEnabledOnDevice())
            {
                FacebookBehaviour.Instance.Startup();
            }
        }


        if (
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone
            && FacebookBehaviour.Instance != null)
        {
            FacebookBehaviour.Instance.DoSetup();
        }

        // This baseline lets UpdateResize detect the first later change in camera pixel size.
        CurrentWindowWidth = CameraGame.pixelWidth; 
        CurrentWindowHeight = CameraGame.pixelHeight; 

        // true makes LateStart restore a saved board instead of restarting the playing one.
        StartCoroutine(LateStart(true));
    }
    
    /// <summary>
    /// Runs the layout once at once and again after two end-of-frame waits, so positions and
    /// background scale also reflect camera extents that settle during the first frames. After that
    /// it sets up every GUI anchor, then either restores a saved board (startup) or restarts the
    /// board when one is playing (resize).
    /// </summary>
    private IEnumerator LateStart(bool isStartup)
    {
        LateStartCode();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        LateStartCode();

        // Each Setup is wrapped separately and exceptions are discarded, so one failing anchor
        // does not stop the remaining ones from being laid out.
        foreach(GuiAnchor ga in Globals.ListGuiAnchor)
        {
            try
            {
                ga.Setup();
            } 
            catch {
                
            }
        }

		if (isStartup) 
		{
			// A saved board is shown only when the savegame holds a true value under the key
			// "s.s.state".
			bool hasSave = Globals.TheSavegame.save.GetBool("s.s.state", false, false);
			if (hasSave) 
			{
				TheBoard.ShowLoadedBoard ();
			}
			
		}
		else
		{
			// After a resize only a board in the PLAYING state is restarted, with false passed to
			// StartBoard.
			if (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
			{
				TheBoard.StartBoard(false);
			}
			
		}	
	}

    private void LateStartCode()
    {
        // Positions are recomputed before the background scale; both depend on the current tk2d
        // camera height.
        SetupPositions();

        SetBackgroundScale();    
    }

    /// <summary>
    /// Derives the hidden offsets from the visible height. Example with ScreenExtents.height 320:
    /// the right panel hides at y 330, the bottom panel at y -330, the small bottom panel at y -170
    /// and the small top panel at y 170; the left panel and the hint use fixed x offsets of -110
    /// and 110.
    /// </summary>
    private void SetupPositions()
    {
        POSITION_LEFT_PANEL_HIDE = new Vector3(-110f, 0, 0);    

        POSITION_RIGHT_PANEL_HIDE = new Vector3(0, tk2dCameraGame.ScreenExtents.height + 10, 0);
        POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, -(tk2dCameraGame.ScreenExtents.height + 10), 0);

        POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, -((tk2dCameraGame.ScreenExtents.height / 2f) + 10), 0);
        POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, (tk2dCameraGame.ScreenExtents.height / 2f) + 10, 0);

        POSITION_HINT_HIDDEN = new Vector3(110f, 0, 0);
    }

    private void ShowStartupFullscreenAd()
    {
        // Every path in this method ends by calling AfterFullscreenAd and returning.
        if (Globals.TheOptions.KulKar || NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo)
        {
            AfterFullscreenAd();
            return;
        }

        if (!Globals.TheOptions.FirstLaunch && OnlineOptions.showad1 == 1)
        {
			AfterFullscreenAd();
			return;
        }
        else
        {
			AfterFullscreenAd();
			return;
        }
    }

    /// <summary>
    /// Shows the banner without setting CanShowBannerAds. The iOS and WindowsPhone platforms
    /// are skipped.
    /// </summary>
    public void AfterFullscreenAd()
    {
        // The banner is requested only when none has been created yet and the platform is neither
        // iOS nor WindowsPhone.
        if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.iOS
            && NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.WindowsPhone
            && !Instance.CreatedBannerAd)
        {
            Instance.ShowBannerAd(false);
        }
    }

    private void SetupOptions()
    {
        // Applies the saved volume to the tk2d UI audio source, shows or hides the clock, and
        // loads the saved background.
        tk2dUIAudioManager.Instance.audioSrc.volume = Globals.TheOptions.SoundVolume;

        TextTime.gameObject.SetActive(Globals.TheOptions.ShowTime);

        LoadBackground(Globals.TheOptions.Background);
    }

    public void ShowFullscreenAd()
    {
        if (Globals.TheOptions.KulKar)
            return;

        if (OnlineOptions.showad2 != 1)
            return;
    }

    public void CreateBannerAd()
    {
        if (Globals.TheOptions.KulKar)
            return;

        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo)
            return;
    }
	
    /// <summary>
    /// The guards run in order: a banner already showing, KulKar, a Demo registration, or showad3
    /// other than 1 each return without changing any state. Otherwise IsShowingBannerAd becomes
    /// true and CanShowBannerAds takes the parameter; ShowPanelFinished reads IsShowingBannerAd
    /// right after calling this to place its window.
    /// </summary>
    public void ShowBannerAd(bool setCanShowBannerAds = true)
    {
        // Dont show this banner progress
        if (IsShowingBannerAd)
            return;

        if (Globals.TheOptions.KulKar)
            return;

        if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo)
            return;

        if (OnlineOptions.showad3 != 1)
            return;

        IsShowingBannerAd = true;

        CanShowBannerAds = setCanShowBannerAds;
    }

    public void HideBannerAd()
    {
        // Returns early when no banner is showing, so repeated calls leave the state unchanged.
        if (!IsShowingBannerAd)
            return;

        IsShowingBannerAd = false;
    }

    /// <summary>
    /// The tap, drag and pinch handlers pass the gesture to TheBoard unchanged; this object handles
    /// none of them itself.
    /// </summary>
    private void OnTap(TapGesture gesture)
    {
        TheBoard.OnTap(gesture); 
    }

    private void OnDrag(DragGesture gesture)
    {
        TheBoard.OnDrag(gesture); 
    }


    public void  OnPinch( PinchGesture gesture )
    {
        TheBoard.OnPinch(gesture);    
	}

    // google play login

    void ButtonGooglePlusSignIn()
    {
    }

    // button show menu
    public void ButtonMenu()
    {
        // tutorial
        if (Instance.TheTutorial.TutorialMatchMessage)
        {
            // While the tutorial shows its match message, the menu button is ignored.
            return;
        }

        Instance.TheGameMenuBehaviour.Activate();

        // Opening the menu advances the tutorial when it is waiting for the menu.
        if (Instance.TheTutorial.TutorialMenuMessage)
        {
            Instance.TheTutorial.ShowingMenu();
        }

    }

    public void ButtonHint()
    {
        // Hints are requested only while a board is being played.
        if (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            TheBoard.Hint();
        }
    }

    // button shuffle tiles
    public void ButtonShuffle()
    {
        TheGameMenuBehaviour.ButtonShuffle();
    }

    // button boards
    public void ButtonBoards ()
    {
        // The menu is activated first when it is not already showing, so ButtonBoards acts on a
        // visible menu.
        if (TheGameMenuBehaviour.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            TheGameMenuBehaviour.Activate();
        }

        TheGameMenuBehaviour.ButtonBoards();
    }

    // button restart
    public void ButtonRestart ()
    {
        // Restart rebuilds the board from the file of the currently selected board item, with
        // false passed to CreateBoard.
        TheBoard.CreateBoard(TheBoardList.CurrentBoardItem.BoardFile, false);
    }

    // button next board
    public void ButtonNext ()
    {
        // Moving to the next board is refused while tile match animations are still pending.
        if (TheBoard.ListAnimationTileMatch.Count > 0)
        {
            return;
        }

        TheBoardList.SelectNextBoard();
    }

    public void LoadBackground(string background)
    {
        // A name with no matching background item changes nothing.
        BackgroundItem bi = TheOptionsBehaviour.FindBackgroundItem(background);

        if (bi != null)
        {
            bi.Init();
            TheOptionsBehaviour.SelectedBackground(bi);
        }
    }

    public void LoadBackgroundFromResource(string background)
    {
        // TheBackground is set first because LoadBackgroundData uses it as the sprite name inside
        // the loaded collection.
        TheBackground = background;

        // Example: background "wood" loads "backgrounds/wood Data/wood" from Resources.
        tk2dSpriteCollectionData collectionData = Resources.Load("backgrounds/" + TheBackground + " Data/" + TheBackground,
                                                                      typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

        LoadBackgroundData(collectionData);

        // Unloading unused assets after the switch releases the previous background's textures.
        Resources.UnloadUnusedAssets();
    }

    public void LoadBackgroundFromAssetBundle()
    {
        // The name comes from the pending download item, so LoadingAssetBundleBackgroundItem must
        // be set before this is called.
        TheBackground = LoadingAssetBundleBackgroundItem.Background;

        // Load asset from assetBundle.
        GameObject go = LoadingAssetBundleBackground.assetBundle.mainAsset as GameObject;

        // Instantiate the sprite collection if you want to fetch it.
        GameObject instance = Instantiate(go) as GameObject;
        // Do whatever you want with go. Before Unloading the assetBundle.
        tk2dSpriteCollectionData collectionData =   go.GetComponent<tk2dSpriteCollectionData>();

        // The collection data is taken from the bundle's main asset and applied before the bundle
        // is unloaded; a main asset without the component leaves the current background as it is.
        if (collectionData != null)
        {
            LoadBackgroundData(collectionData);
        }

        // Unloading also clears LoadingAssetBundleBackground, which stops UpdateAssetBundle from
        // polling this download.
        UnloadAssetBundleBackground();

        Destroy(instance);

        Resources.UnloadUnusedAssets();
    }

    public void UnloadAssetBundleBackground()
    {
        // Releases the bundle by its key and resets all three download fields, whether the
        // download failed or finished.
        AssetBundleManager.UnloadAssetBundle(LoadingAssetBundleBackgroundKey);

        LoadingAssetBundleBackgroundItem = null;
        LoadingAssetBundleBackground = null;
        LoadingAssetBundleBackgroundKey = string.Empty;
    }
    
    private void LoadBackgroundData(tk2dSpriteCollectionData SpriteCollectionData)
    {
        // The collection must contain a sprite named exactly like TheBackground.
        SpriteBackground.SetSprite(SpriteCollectionData, TheBackground);

        SetBackgroundScale();
    }

    public void SetBackgroundScale()
    {
        // Scales the background to fill the visible height, using the same factor on all axes.
        // Example: screen height 320 and sprite height 640 give a scale of 0.5; the width is not
        // taken into account.
        float scale = tk2dCameraGame.ScreenExtents.height / SpriteBackground.CurrentSprite.GetBounds().size.y;

        SpriteBackground.scale = new Vector3(scale, scale, scale);        
    }
    
    public void LoadTileset(string tileset)
    {
        // The previous tileset's collection reference is dropped before a new Tileset replaces it.
        if (TheTileset != null)
        {
            TheTileset.SpriteCollectionData = null;
            TheTileset = null;
        }

        bool isPcBuild =  Globals.IsPcBuild();
        bool is4x = tk2dSystem.CurrentPlatform == Globals.TK2DSYSTEM_4X; 

        string theTileName = string.Empty;

        TheTileset = new Tileset();
        // The ID is lowercased, so "Classic" and "classic" select the same case; an ID that
        // matches no case leaves theTileName empty and the metrics at the Tileset defaults.
        TheTileset.ID = tileset.ToLower();

        // Each case picks every metric from a pair, the first value for the 4x tk2d platform and
        // the second for all others. PC builds then replace the collider with one derived from the
        // tile size.
        switch (TheTileset.ID)
        {
            case "classic":
                theTileName = "ScTilesClassic";
                TheTileset.TileWidth = is4x ? 14.5f : 18f;
                TheTileset.TileHeight = is4x ? 21.5f : 27f;
                TheTileset.TileLayerWidth = is4x ? 3f : 4f;
                TheTileset.TileLayerHeight = is4x ? 3.5f : 5f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x ? 0.85f : 0.75f;
                TheTileset.MatchOffset = is4x ? 12f : 13f;
                TheTileset.UndoListHeight = is4x ? 42f : 44f;
                TheTileset.ColliderSize = is4x ? new Vector3(48f, 62f, 1f) : new Vector3(60f, 78f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
                if (isPcBuild)
                {
                    // Example for classic on a PC build that is not 4x: 18 * 2 + 4 = 40 wide and
                    // 27 * 2.2 + 4 = 63.4 high, giving a 40 x 63.4 x 1 collider.
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2f + 4f, TheTileset.TileHeight * 2f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2f + 4f, TheTileset.TileHeight * 2.2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(3f, 1.5f, 0f) : new Vector3(3f, 0f, 0f);
                }

                break;

            case "classic2":
                theTileName = "ScTilesClassic2";
                TheTileset.TileWidth = is4x ? 13.75f : 21f;
                TheTileset.TileHeight = is4x ? 17f : 26f;
                TheTileset.TileLayerWidth = is4x ? 0f : 0f; 
                TheTileset.TileLayerHeight = is4x ? 3.5f : 6f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x ? 0.95f : 0.7f;
                TheTileset.MatchOffset = is4x ? 13f : 15f;
                TheTileset.UndoListHeight = is4x ? 38f : 44f;
                TheTileset.ColliderSize = is4x ? new Vector3(43f, 50f, 1f) : new Vector3(66f, 78f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
                if (isPcBuild)
                {
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2.1f + 4f, TheTileset.TileHeight * 2.2f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2.1f + 4f, TheTileset.TileHeight * 2.2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0.5f, 0f) : new Vector3(1.5f, 1f, 0f);
                }

                break;
                
            case "classic3":
                theTileName = "ScTilesClassic3";
                TheTileset.TileWidth = is4x ? 14.25f : 18f;
                TheTileset.TileHeight = is4x ? 21.5f : 26f;
                TheTileset.TileLayerWidth = is4x ? 3f : 4f;
                TheTileset.TileLayerHeight = is4x ? 3.5f : 5f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x ? 0.85f : 0.75f;
                TheTileset.MatchOffset = is4x ? 12f : 13f;
                TheTileset.UndoListHeight = is4x ? 42f : 44f;
                TheTileset.ColliderSize = is4x ? new Vector3(48f, 62f, 1f) : new Vector3(60f, 78f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
                if (isPcBuild)
                {
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2.1f + 3f, TheTileset.TileHeight * 2f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2.1f + 4f, TheTileset.TileHeight * 2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(2f, 0.5f, 0f) : new Vector3(4f, 0f, 0f);
                }

                break;
                
            case "classic4":
                theTileName = "ScTilesClassic4";
                TheTileset.TileWidth = is4x ? 10.25f : 20.5f;
                TheTileset.TileHeight = is4x ? 14f : 28f;
                TheTileset.TileLayerWidth = is4x ? 0f : 0f;
                TheTileset.TileLayerHeight = is4x ? 4.5f : 9f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x ? 1f : 0.68f;
                TheTileset.MatchOffset = is4x ? 10.5f : 14f;
                TheTileset.UndoListHeight = is4x ? 35f : 45f;
                TheTileset.ColliderSize = is4x ? new Vector3(32f, 43f, 1f) : new Vector3(60f, 82f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
                if (isPcBuild)
                {
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2f + 4f, TheTileset.TileHeight * 2.1f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2.15f + 4f, TheTileset.TileHeight * 2.2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0.5f, 0f) : new Vector3(2f, 2f, 0f);
                    
                }

                break;
                
            case "flags":
                theTileName = "ScTilesFlags";
                TheTileset.TileWidth = is4x ? 13.5f : 17.5f;
                TheTileset.TileHeight = is4x ? 20f : 26.5f;
                TheTileset.TileLayerWidth = is4x ? 4f : 4f;
                TheTileset.TileLayerHeight = is4x ? 3.5f : 5f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x ? 0.9f : 0.75f;
                TheTileset.MatchOffset = is4x ? 12f : 13f;
                TheTileset.UndoListHeight = is4x ? 42f : 44f;
                TheTileset.ColliderSize = is4x ? new Vector3(45f, 59f, 1f) : new Vector3(60f, 78f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
                if (isPcBuild)
                {
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2f + 4f, TheTileset.TileHeight * 2f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2.1f + 4f, TheTileset.TileHeight * 2.2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(2.5f, 1f, 0f) : new Vector3(2f, 0f, 0f);
                }

                break;
                
            case "alphabet":
                theTileName = "ScTilesAlphabet";
                TheTileset.TileWidth = is4x ? 14.5f : 18f;
                TheTileset.TileHeight = is4x ? 21f : 27f;
                TheTileset.TileLayerWidth = is4x ? 3.5f : 4f;
                TheTileset.TileLayerHeight = is4x ? 3.5f : 5f;
                TheTileset.NumTiles = 35;
                TheTileset.UndoScale = is4x ? 0.85f : 0.75f;
                TheTileset.MatchOffset = is4x ? 12f : 13f;
                TheTileset.UndoListHeight = is4x ? 42f : 44f;
                TheTileset.ColliderSize = is4x ? new Vector3(48f, 62f, 1f) : new Vector3(60f, 78f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 0f, 0f) : new Vector3(1f, 0f, 0f);
                if (isPcBuild)
                {
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2.1f + 3f, TheTileset.TileHeight * 2f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2.1f + 4f, TheTileset.TileHeight * 2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(2f, 0.5f, 0f) : new Vector3(4f, 0f, 0f);
                }

                break;
                
            case "colors":
                theTileName = "ScTilesColors";
                TheTileset.TileWidth = is4x ? 14.5f : 17.5f;
                TheTileset.TileHeight = is4x ? 16f : 19f;
                TheTileset.TileLayerWidth = is4x ? 3f : 4f;
                TheTileset.TileLayerHeight = is4x ? 4f : 5f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x ? 0.85f : 0.75f;
                TheTileset.MatchOffset = is4x ? 12f : 13f;
                TheTileset.UndoListHeight = is4x ? 32f : 34f;
                TheTileset.ColliderSize = is4x ? new Vector3(50f, 48f, 1f) : new Vector3(60f, 58f, 1f);
                TheTileset.ColliderCenter = is4x ? new Vector3(1f, 1f, 0f) : new Vector3(1f, 1f, 0f);
                if (isPcBuild)
                {
                    TheTileset.ColliderSize = is4x ? new Vector3(TheTileset.TileWidth * 2f + 4f, TheTileset.TileHeight * 2f + 4f, 1f) : new Vector3(TheTileset.TileWidth * 2f + 4f, TheTileset.TileHeight * 2f + 4f, 1f);
                    TheTileset.ColliderCenter = is4x ? new Vector3(3f, 1f, 0f) : new Vector3(4f, 1f, 0f);
                }

                break;
                
        }

		// The collection is loaded from "tilesets/<name> Data/<name>" in Resources, for example
		// "tilesets/ScTilesFlags Data/ScTilesFlags".
		TheTileset.SpriteCollectionData = Resources.Load("tilesets/" + theTileName + " Data/" + theTileName,
                                                               typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		
        TheBoard.SetTileset(TheTileset.SpriteCollectionData);

        Resources.UnloadUnusedAssets();

        // When a board is playing, the undo list is updated first and the board is then restarted
        // with StartBoard(false), so both use the new tileset.
        if (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            TheBoard.UpdateUndoList();
        }

        if (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            TheBoard.StartBoard(false);
        }
        
    }

    public void ShowPanelNoMoreMatches()
    {
        // The call does nothing while the panel is already active, so repeated calls do not
        // restart its slide.
        if (!this.TransformPanelNoMoreMatches.gameObject.activeSelf)
        {
            // The panel starts at the small bottom hide offset with its own z and slides to the
            // origin over 1 s.
            this.TransformPanelNoMoreMatches.SetWithCurrentZ(POSITION_BOTTOM_SMALL_PANEL_HIDE);
            this.TransformPanelNoMoreMatches.gameObject.SetActive(true);

            Go.to(TransformPanelNoMoreMatches, 1f, 
                new GoTweenConfig().localPosition(new Vector3(0, 0, this.TransformPanelNoMoreMatches.localPosition.z)).setEaseType(GoEaseType.SineOut));

            if (TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
            {
                TheGameMenuBehaviour.Activate();
            }

            // The undo list is shown together with the panel.
            ShowUndoList();
        }
    }

    public void ShowPanelFinished(bool[] newStars)
    {
        if (!this.TransformPanelFinished.gameObject.activeSelf)
        {
            // The finished panel drops in from the right-panel hide position, ScreenExtents.height
            // + 10 above the origin, over 1 s.
            this.TransformPanelFinished.SetWithCurrentZ(POSITION_RIGHT_PANEL_HIDE);
            this.TransformPanelFinished.gameObject.SetActive(true);

            Go.to(TransformPanelFinished, 1f, 
                new GoTweenConfig().localPosition(new Vector3(0, 0, this.TransformPanelFinished.localPosition.z)).setEaseType(GoEaseType.SineOut));

            // Dims the scene to 50 % black behind the panel.
            FadeInBlack();

            TheFinishedBehaviour.Show(newStars);
            TheStarsBehaviour.Show(true);

            // The banner is requested before the window is placed; when it ends up showing, the
            // window moves to y 5 instead of 0.
            ShowBannerAd(true);

            // The clock is shown regardless of the ShowTime option; HidePanelFinished restores the
            // option's setting.
            TextTime.gameObject.SetActive(true);

            if (Instance.IsShowingBannerAd)
            {
                TransformPanelFinishedWindow.SetY(5f);
            }
            else
            {
                TransformPanelFinishedWindow.SetY(0f);
            }
        }
    }

    public void HidePanelFinished()
    {
        // The panel is deactivated at once rather than tweened out, then moved to the completely
        // hidden offset.
        TransformPanelFinished.gameObject.SetActive(false);
        this.TransformPanelFinished.SetWithCurrentZ(POSITION_COMPLETELY_HIDDEN);

        FadeOutBlack();
        TheStarsBehaviour.Hide();

        HideBannerAd();

        TextTime.gameObject.SetActive(Globals.TheOptions.ShowTime);
    }

    public void HidePanelNoMoreMatches(bool hideUndoList)
    {
        if (TransformPanelNoMoreMatches.gameObject.activeSelf)
        {
            TransformPanelNoMoreMatches.gameObject.SetActive(true);

            // Slides back to the small bottom hide offset over 0.5 s; the panel is only
            // deactivated in the completion callback, after the slide has finished.
            Go.to(TransformPanelNoMoreMatches, 0.5f, 
                new GoTweenConfig().localPosition(new Vector3(POSITION_BOTTOM_SMALL_PANEL_HIDE.x, POSITION_BOTTOM_SMALL_PANEL_HIDE.y, this.TransformPanelNoMoreMatches.localPosition.z)).setEaseType(GoEaseType.SineOut).onComplete(TweenCompletedHidePanelNoMoreMatches));

            // The undo list is hidden only when the caller asks for it.
            if (hideUndoList)
            {
                HideUndoList();
            }
        }
    }

    public void TweenCompletedHidePanelNoMoreMatches(AbstractGoTween at)
    {
        TransformPanelNoMoreMatches.gameObject.SetActive(false);
    }

    public void MakeScreenBlack()
    {
        // Sets full opacity at once with no tween, unlike FadeInBlack, which stops at 50 %.
        SpriteBlackBackground.color = new Color(0f, 0f, 0f, 1f);
        SpriteBlackBackground.gameObject.SetActive(true);
    }

    public void FadeInBlack()
    {
        // Alpha starts at 0 and is tweened to 0.5 over 1 s.
        SpriteBlackBackground.color = new Color(0f, 0f, 0f, 0f);
        SpriteBlackBackground.gameObject.SetActive(true);

        Go.to(SpriteBlackBackground, 1f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.50f)));
    }

    public void FadeOutBlack()
    {
        // Fades to transparent over 0.5 s, and the callback then deactivates the sprite so it no
        // longer draws.
        Go.to(SpriteBlackBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f)).onComplete(TweenFadeOutBlackCompleted));
    }

    public void FadeOutOverlayBlack()
    {
        SpriteOverlayBlackBackground.color = Color.black;
        // The overlay waits 0.75 s, then fades for 1 s, so it clears about 1.75 s after Awake.
        Go.to(SpriteOverlayBlackBackground, 1f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f)).setDelay(0.75f).onComplete(TweenFadeOutOverlayBlackCompleted));
    }

    public void TweenFadeOutBlackCompleted(AbstractGoTween tween)
    {
        this.SpriteBlackBackground.gameObject.SetActive(false);
    }

    public void TweenFadeOutOverlayBlackCompleted(AbstractGoTween tween)
    {
        this.SpriteOverlayBlackBackground.gameObject.SetActive(false);

        // The HD popup appears once: it needs the 4x platform and a fully cached download, and
        // ShownMessageHdEnabled is set before it shows.
        if (Globals.Is4x && Globals.TheAssetDownloadManager.AreAllCached() && !Globals.TheOptions.ShownMessageHdEnabled)
        {
            Globals.TheOptions.ShownMessageHdEnabled = true;

            ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("HD ACTIVATED"), "star-list-on", false, false);
        }

    }

    public void ShowUndoList()
    {
        if (TweenUndoList != null)
        {
            TweenUndoList.destroy();
            TweenUndoList = null;
        }

        // The flag changes at the moment the tween starts, not when it finishes.
        IsShowingUndoList = true;

        // Showing takes 0.5 s, while hiding takes 0.25 s.
        TweenUndoList = Go.to(GoUndoList.transform, 0.5f, new GoTweenConfig().localPosition(UnityEngine.Vector3.zero).setEaseType(GoEaseType.SineOut));
    }

    public void HideUndoList()
    {
        // While tile match animations are pending the hide is skipped, and IsShowingUndoList stays
        // true.
        if (TheBoard.ListAnimationTileMatch.Count > 0)
        {
            return;
        }

        if (TweenUndoList != null)
        {
            TweenUndoList.destroy();
            TweenUndoList = null;
        }

        IsShowingUndoList = false;

        TweenUndoList = Go.to(GoUndoList.transform, 0.25f, new GoTweenConfig().localPosition(UNDO_LIST_HIDDEN).setEaseType(GoEaseType.SineOut));    
    }

    public AudioSource PlaySoundClip(AudioClip theSound, bool loop = false)
    {

        // The clip and loop flag are set on the next source from TheSoundCore before it plays; the
        // source is returned so a caller can stop a looping clip.
        AudioSource audioSrc = TheSoundCore.GetNextAudioSource();

        audioSrc.clip = theSound;
        audioSrc.loop = loop;

        TheSoundCore.PlaySound(audioSrc);

        return audioSrc;
    }

    public void FlurryLogEvent(string name)
    {
    }

    public void FlurryLogEventWithParameters(string name, Dictionary<string, string> theDictionary)
    {
    }

    public void ResizedWindow()
    {
        // The resolution scale is reapplied, then LateStart is restarted with false so layout and
        // anchors are rebuilt and a playing board is restarted.
        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
        StopCoroutine("LateStart");
        StartCoroutine("LateStart", false);
        Globals.Log("Resized window.");
    }

    public void ShowNag(bool isExiting)
    {
        // Both flags are set before Activate so the upgrade panel opens in nag mode with the
        // requested exit behaviour.
        TheUpgradeBehaviour.isExiting = isExiting;
        TheUpgradeBehaviour.isNag = true;
        TheUpgradeBehaviour.Activate();
    }

    private void Update()
    {

        // The download is polled first, then keys, resize and the trial timer, once per frame
        // each.
        UpdateAssetBundle();
        UpdateKeys();
        UpdateResize();
        UpdateRegistration();

    }

    public void UpdateRegistration()
    {
        // The timer is not advanced while the upgrade panel is active, so time spent on the nag
        // does not count.
        if (!TheUpgradeBehaviour.IsActive && Globals.DemoTimer != null )
        {
            Globals.DemoTimer.Update();

            if (Globals.DemoTimer.IsFinished())
            {
                // Nulling the timer makes expiry run once: the trial is marked expired, the
                // remaining time is set to 0, a save is made with true passed, and the nag opens
                // in exit mode.
                Globals.DemoTimer = null;
                Globals.TheOptions.HasExpired = true;
                Globals.TheOptions.DemoTimeLeft = 0;
                Globals.TheSavegame.Save(true);

                ShowNag(true);
            }
        }
    }

    private void UpdateResize()
    {
        // A change in either camera dimension counts as a resize; the new size is stored before
        // deciding whether to react.
        if (CameraGame.pixelWidth != CurrentWindowWidth || CameraGame.pixelHeight != CurrentWindowHeight)
        {
            CurrentWindowWidth = CameraGame.pixelWidth;
            CurrentWindowHeight = CameraGame.pixelHeight;

            if (firstResize)
            {
                firstResize = false;
            }
            else
            {
                ResizedWindow();

            }
        }

        if(wasFullscreen != Screen.fullScreen)
        {
            wasFullscreen = Screen.fullScreen;

            // Restarting the coroutine on every toggle means only the last toggle within 1.5 s
            // changes the resolution.
            StopCoroutine("ThreadWaitFullscreen");
            StartCoroutine("ThreadWaitFullscreen");
        }
    }

    IEnumerator ThreadWaitFullscreen()
    {
        yield return new WaitForSeconds(1.5f);

        // Leaving fullscreen sets a 1024 x 720 window; entering it uses the last entry of
        // Screen.resolutions, and the layout is then rebuilt through ResizedWindow.
        if(!Screen.fullScreen)
        {
            Screen.SetResolution(1024, 720, false );
        }
        else
        {
            Screen.SetResolution(Screen.resolutions[ Screen.resolutions.Length - 1].width, Screen.resolutions[ Screen.resolutions.Length - 1].height, true);
        }

        ResizedWindow();
    }
    
    public void UpdateAssetBundle()
    {
        if (LoadingAssetBundleBackground != null)
        {
            // A non-empty error wins over isDone: the download is logged, released and flagged as
            // finished, and a failure popup is shown except in portal builds.
            if (!string.IsNullOrEmpty(LoadingAssetBundleBackground.error))
            {
                Globals.Log("Error downloading background: " + LoadingAssetBundleBackground.error);

                UnloadAssetBundleBackground();
                IsDownloadingAssetBundleBackground = false;

				if (!Globals.IsPortalBuild()) {
					Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background failed"), "cross", false, false);
				}			
            }
            else if (LoadingAssetBundleBackground.isDone)

            {
                // The success popup is guarded by the flag so it shows once, while the loaded item
                // is handed to SelectLoadedBackground on each poll that finds the download done.
                if (IsDownloadingAssetBundleBackground)
                {
                    IsDownloadingAssetBundleBackground = false;
                    
					if (!Globals.IsPortalBuild()) {
						Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background finished"), "check", false, false);
					}
                }

                Instance.TheOptionsBehaviour.SelectLoadedBackground(LoadingAssetBundleBackgroundItem);
            }
        }
        
    }

    private void UpdateKeys()
    {
        // Escape is handled in priority order: an open message box goes back first, then the
        // current right panel is activated, then PC builds open the game menu, and only otherwise
        // does the application quit.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (TheMessageBoxBehaviour.IsActive)
            {
                TheMessageBoxBehaviour.ButtonBack();
            }
            else if (CurrentRightPanel != null)
            {
                // While the upgrade panel is open as an exit nag, Escape is ignored so that it
                // cannot be dismissed this way.
                if (TheUpgradeBehaviour.IsActive && TheUpgradeBehaviour.IsActive &&
                    TheUpgradeBehaviour.isExiting && TheUpgradeBehaviour.isNag)
                {
                    // do nothing!
                }
                else
                {
                    CurrentRightPanel.Activate();
                }
            }
            else if (Globals.IsPcBuild())
            {
                TheGameMenuBehaviour.Activate();
            }
            else
            {
                Application.Quit();
            }
        }

        // The Menu key opens the game menu unless the tutorial is active or is showing its touch
        // message.
        if (Input.GetKeyUp(KeyCode.Menu) && !TheTutorial.IsActive && !TheTutorial.TutorialTouchMessage)
        {
            TheGameMenuBehaviour.Activate();
        }
    }
}
