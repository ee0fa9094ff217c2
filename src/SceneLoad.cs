/*
 * Runs the first scene. It picks the 1x, 2x or 4x sprite set from the camera's pixel height and
 * sets up the shared Globals services once. Then it either loads the main scene right away or, on
 * portal builds, shows a series of logo images from disk with fades before loading it. Awake does
 * the setup, and Start calls StartScene, which may go through the asset download manager before
 * continuing at OnHdDownloadCompleted. NextLogo, Update and OnGUI drive the logo sequence through
 * logoList, logoIndex, logoLoad, currentLogo and fadeTimer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LogoPart
{
	public string imageFile = string.Empty;
}

public class SceneLoad : MonoBehaviour
{
	private const string LOGO_PATH = "/Data/Logos/";
	private const string LOGO_PATH_PREFIX = "logo-";
	private const float FADE_PHASE_1 = 1.75f;
	private const float FADE_PHASE_2 = 0.75f;
	private const float FADE_PHASE_3 = 1.5f;

	public Camera CameraGame;
	public tk2dCamera tk2dCameraGame;
	public Transform TransformAnchor;
	public GameObject PrefabSpriteLoad;
	public AssetDownloadManager TheAssetDownloadManager;

	/// <summary>
	/// Set when init has already run or this is the main scene; then Awake does no setup and the
	/// main scene is not loaded again from here.
	/// </summary>
	private bool dontStart = false;
	private bool isPortalBuild = false;

	public GameObject PrefabPlatformAmazon;
	public GameObject PrefabPlatformSamsung;
	public GameObject PrefabPlatformGooglePlay;
	public GameObject PrefabPlatformiOS;
	public GameObject PrefabPlatformNook;
	public GameObject PrefabPlatformMacAppStore;
	public GameObject PrefabPlatformKongregate;
	public GameObject PrefabPlatformChromeWebStore;
	public GameObject PrefabPlatformBlackberry;
	public GameObject PrefabPlatformWindowsStore;
	public GameObject PrefabPlatformWindowsPhone;
	public GameObject PrefabPlatformWeb;
	public GameObject PrefabPlatformCasualPortal;
	public GameObject PrefabPlatformPc;
	public GameObject PrefabPlatformFacebook;
	
	public Texture blackTexture;
	
	private List<LogoPart> logoList = new List<LogoPart>();
	private int logoIndex = 0;
	private Texture2D currentLogo = null;
	private WWW logoLoad = null;
	
	private kTimer fadeTimer = null;
	
	private bool hasResetInput = false;

	private void Awake()
	{
		if( Globals.HasRunInit || Application.loadedLevelName == Globals.SCENE_MAIN)
		{
			dontStart = true;
			return;
		}

		Globals.TheSceneLoad = this;
		
		// Exactly 320 pixels picks 1x, 1080 or more picks 4x, and anything else 2x; for example,
		// 720 gives 2x.
		if(CameraGame.pixelHeight == 320)
		{
			tk2dSystem.CurrentPlatform = Globals.TK2DSYSTEM_1X;
		}
		else if(CameraGame.pixelHeight >= 1080)
		{
			tk2dSystem.CurrentPlatform = Globals.TK2DSYSTEM_4X;
			
			Globals.Is4x = true;
		}
		else
		{
			tk2dSystem.CurrentPlatform = Globals.TK2DSYSTEM_2X;
		}
		
		Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);

		isPortalBuild = Globals.IsPortalBuild();

		if(!isPortalBuild)
		{
		GameObject goSpriteLoad = Instantiate(PrefabSpriteLoad, Vector3.zero, Quaternion.identity) as GameObject;
		goSpriteLoad.transform.parent = TransformAnchor;
		goSpriteLoad.transform.localPosition = Vector3.zero;
		}
		else
		{
			ScanForLogos();
		}

		Init ();
	}
	
	public void Init()
	{
		// Guarded by Globals.HasRunInit so repeated calls do nothing. Options, GoalManager and
		// platform are created only when still null.
		if( Globals.HasRunInit ) return;
		Globals.HasRunInit = true;
		
		Globals.TheAssetDownloadManager = TheAssetDownloadManager;
		
		Globals.TextManager = new TextManager();
		Globals.TextManager.Refresh();
		Globals.ReplacePcBuildText();
		
		if( Globals.TheOptions == null )
			Globals.TheOptions = new Options();
		if( Globals.TheGoalManager == null )
			Globals.TheGoalManager = new GoalManager();
		if( Globals.ThePlatform == null )
			Globals.ThePlatform = new NorvitiaPlatform();
	}
	
	private void StartScene()
	{
		// When AreAllCached reports true, handlers are hooked and Setup(false) starts the manager,
		// which calls back later. Otherwise the flow goes straight on.
		if(Globals.TheAssetDownloadManager.AreAllCached())
		{
			Globals.TheAssetDownloadManager.OnDownloadComplete = OnHdDownloadCompleted;
			Globals.TheAssetDownloadManager.OnDownloadError = OnHdDownloadError;
			
			Globals.TheAssetDownloadManager.Setup(false);
		}
		else
		{
			OnHdDownloadCompleted();
		}
	}
	
	private void OnHdDownloadCompleted()
	{
		if(!dontStart && !isPortalBuild )
			Application.LoadLevelAsync(Globals.SCENE_MAIN);
		else if(isPortalBuild)
			Invoke("NextLogo", 0.5f);
		
	}
	
	private void OnHdDownloadError(string error)
	{
		// An error continues the same way as a finished download.
		OnHdDownloadCompleted();
	}
	
	private void Start()
	{
		StartScene();
	}
	
	public void OnGUI()
	{
		if( isPortalBuild == false )
			return;
			
		if(currentLogo != null)
		{
			// Scales the logo to full screen height, keeping its aspect, and centres it. A
			// 1024x512 logo on a 1280x720 screen is 1440 wide at x = -80.
			float w = currentLogo.width * ( (float)Screen.height / (float)currentLogo.height );
			GUI.DrawTexture(new Rect( (Screen.width - w) / 2f, 0f, w, Screen.height), currentLogo);
		}
			
		if(fadeTimer != null)
		{
			Color oldColor = GUI.color;
			
			// Phase 0 draws black with alpha from GetPercentageInv, phase 1 draws it fully
			// transparent, and phase 2 uses GetPercentage. The phase lengths are set in NextLogo.
			switch( fadeTimer.currentPhase )
			{
			case 0:
				GUI.color = new Color(0f, 0f, 0f, fadeTimer.GetPercentageInv());
				break;
			case 1:
				GUI.color = new Color(0f, 0f, 0f, 0f);
				break;
			case 2:
				GUI.color = new Color(0f, 0f, 0f, fadeTimer.GetPercentage());
				break;
			}
			
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), blackTexture);
			
			GUI.color = oldColor;
		}
	}
	
	public void Update()
	{
		if( isPortalBuild == false )
			return;

		//Work around for bug in Unity Webplayer where key is stuck until you click once.
		if (hasResetInput == false && Input.GetMouseButtonDown(0) )
		{
			Input.ResetInputAxes();						
			hasResetInput = true;
		}
		
		// The download is polled each frame, and the texture is taken once, after which logoLoad
		// is cleared.
		if(logoLoad != null && logoLoad.isDone)
		{
			currentLogo = logoLoad.texture;
			logoLoad = null;
		}
		
		if(fadeTimer != null)
		{
			fadeTimer.Update();
			
			// A click, Escape or Return skips to the next logo. fadeTimer is tested again below
			// because NextLogo may have cleared it.
			if( Input.GetMouseButtonDown(0) ||
				Input.GetKeyDown(KeyCode.Escape) ||
				Input.GetKeyDown(KeyCode.Return))
				NextLogo();
			
			if(fadeTimer != null && fadeTimer.IsFinished() )
				NextLogo();
		}
	}
	
	private void NextLogo()
	{
		// Past the last logo, or with none found, the sequence ends and the main scene loads.
		if(logoList.Count == 0 || logoIndex >= logoList.Count)
		{
			fadeTimer = null;
			currentLogo = null;
		
			Application.LoadLevelAsync(Globals.SCENE_MAIN);
		}
		else
		{
			LogoPart item = logoList[logoIndex];
			// The texture is taken in Update once the load has finished.
			logoLoad = new WWW("file:///" + item.imageFile);
			// The old logo is dropped so nothing is drawn until the new file finishes loading.
			currentLogo = null;
			
			fadeTimer = new kTimer();
			fadeTimer.Start(new float[] { FADE_PHASE_1, FADE_PHASE_2, FADE_PHASE_3 });
			
			logoIndex++;
		}
	}
	
	private void ScanForLogos()
	{
		// Checks logo-0, logo-1 and so on in the data folder, preferring .png over .jpg, and stops
		// at the first index with neither. With logo-0.png and logo-1.jpg but no logo-2, two logos
		// are listed and a logo-3 is never seen.
		int index = 0;
		bool stop = false;
		
		while(!stop)
		{
			LogoPart item = new LogoPart();
			
			stop = true;
			
			string logoName = Application.dataPath + LOGO_PATH + LOGO_PATH_PREFIX + index.ToString();
			if( File.Exists(logoName + ".png") )
			{
				stop = false;
				item.imageFile = logoName + ".png";
			}
			else if( File.Exists(logoName + ".jpg") )
			{
				stop = false;
				item.imageFile = logoName + ".jpg";
			}
			
			if(item.imageFile != string.Empty)
			{
				logoList.Add(item);
			}
			
			index++;
		}
	}
}
