/*
 * Holds build constants, shared singleton references and platform queries that the rest of the
 * game reads through one static class. The language flow runs from the saved option through
 * SetGameLanguage into GameLanguage. GetLanguageString maps that back to a key, and
 * UpdateAllLocalizedText pushes it to every registered text component. Most predicates read
 * NorvitiaPlatform.platformType, so their answers, and the GAMENAME and ANDROIDID properties built
 * on them, are only right once the platform has been set. GetAssetBundleUrl combines several of
 * these predicates with asset bundle version data to build download paths. The bounds helpers fit
 * a UI item's collider to the meshes beneath it, and a registration-key check closes the class.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Globals
{
	public const string PORTAL_NORVITIA = "Norvitia";
	public const string PORTAL_BIGFISHGAMES = "BigFishGames";
	public const string PORTAL_GAMEHOUSE = "GameHouse";
	public const string PORTAL_OBERON = "Oberon";
		
	public const int VERSIONCODE = 3;
	public const string VERSION = "1.01";	
	public const string MAGICVALUE = "56";
	
	public const string WEBSITE 			= "http://www.norvitia.example/mahjongsolitaireepic/";
	public const string BUYLINK 			= "http://www.norvitia.example/redirect.php?f=PL-ME0GB&t=HP-ME";
	public const string BLACKBERRYID		= "com.norvitia.blackberry.mahjongsolitaireepic";
	public const string IOSID				= "com.norvitia.ios.mahjongsolitaireepic";
	public const string MACID				= "com.norvitia.mac.mahjongsolitaireepic";
	public const string MACAPPSTORECATEGORY	= "public.app-category.board-games"; 
	public const string MACAPPSTOREMINOSVERSION = "10.7";
	public const string OSXMINOSVERSION		= "10.6";
	
	public const bool DEBUG_BUILD			= false;        
			
    public const string TK2DSYSTEM_1X       = "1x";
    public const string TK2DSYSTEM_2X       = "2x";
    public const string TK2DSYSTEM_4X       = "4x";
	 
	public const int VERSION_ASSETBUNDLES	= 1;
    
	public enum GAME_LANGUAGE_TYPE
	{
		LANGUAGE_ENGLISH		= 0,
		LANGUAGE_NORWEGIAN      = 1,
		LANGUAGE_SWEDISH        = 2,
		LANGUAGE_DANISH         = 3,
		LANGUAGE_FINNISH        = 4,
		LANGUAGE_FRENCH         = 5,
		LANGUAGE_GERMAN         = 6,
		LANGUAGE_AMERICAN_SPANISH = 7,
		LANGUAGE_BRAZIL_PORTUGUESE = 8,
		LANGUAGE_ITALIAN        = 9,
		LANGUAGE_JAPANESE       = 10,
	}
	
    public const string             OPTION_DEFAULT_BACKGROUND   = "ScBackground-01";
    
	public const string             SCENE_MAIN                  = "SceneMain";
	public const string             SCENE_LOAD                  = "SceneLoad";
	
	public const string             UNITY_TAG_TILE				= "Tile";
    
    public const int                UNITY_LAYER_DEFAULT         = 0;
    public const int                UNITY_LAYER_GUI             = 8;
    
    /// <summary>
    /// Null until assigned elsewhere; ReplacePcBuildText dereferences it without a check, so it
    /// must be set before that call.
    /// </summary>
    public static TextManager       TextManager				    = null;
    	
	public static string			COMPANY						= "Norvitia Games";
	public static string			PORTAL						= Globals.PORTAL_NORVITIA;
	
    /// <summary>
    /// Evaluated on every read, so the name follows the current platform type rather than the value
    /// at startup.
    /// </summary>
    public static string            GAMENAME                    { get { return IsMahjongEpic2Build() ? "Mahjong Epic 2" : "Mahjong Solitaire Epic"; } }
    public static string            ANDROIDID                   { get { return IsNookDemo() ? "com.norvitia.android.mahjongsolitaireepic.demo" : "com.norvitia.android.mahjongsolitaireepic";   } }

	public static Color				COLOR_INVISIBLE				= new Color( 1, 1, 1, 0 );
    
	// reference to all GuiAnchors
	public static List<GuiAnchor>	ListGuiAnchor				= new List<GuiAnchor>();

	public static GAME_LANGUAGE_TYPE GameLanguage				= GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
	
	/// <summary>
	/// Components appear here only if something adds them. UpdateAllLocalizedText refreshes exactly
	/// the entries in this list and nothing else.
	/// </summary>
	public static List<TextBehavior> ListLocalizeText			= new List<TextBehavior>( );
	
	/// <summary>
	/// These references start out null and are filled elsewhere. SetGameLanguage and
	/// CutBufferLimited read TheOptions directly, so it must be assigned before either runs.
	/// </summary>
	public static SceneLoad			TheSceneLoad				= null;
    public static GoalManager       TheGoalManager              = null;
    public static Savegame          TheSavegame                 = null;
    public static Options           TheOptions                  = null;
	public static NorvitiaPlatform	ThePlatform					= null;
	public static AssetDownloadManager TheAssetDownloadManager 	= null;


	public static bool				HasRunInit					= false;
	public static bool				ScheduledCloudLoad			= false;
    public static bool              Is4x                        = false;

	public static kTimer            DemoTimer                   = null;
	
	public static void Log(object obj)
	{
		// Prefixes the message with Time.time, the seconds since startup, so log lines can be
		// ordered and spaced in time.
		Debug.Log(Time.time + " - " + obj);
	}
	
	/// <summary>
	/// Lowercases the saved option before matching, so "French" and "french" behave the same.
	/// "default" is resolved from the system language and written back to TheOptions.Language, so
	/// later calls skip detection. A key that matches no case below leaves GameLanguage at its
	/// previous value.
	/// </summary>
	public static void SetGameLanguage()
	{
		string strLang = TheOptions.Language.ToLower();
		// convert into a language key
		if( strLang == "default")
		{
			// Only these ten system languages are recognised; any other, such as Russian, falls to
			// "english". Spanish maps to "american_spanish" and Portuguese to "brazil_portuguese",
			// because these strings must match the keys in the second switch.
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Danish:
				strLang = "danish";
				break;
			case SystemLanguage.German:
				strLang = "german";
				break;
			case SystemLanguage.French:
				strLang = "french";
				break;
			case SystemLanguage.Spanish:
				strLang = "american_spanish";
				break;
			case SystemLanguage.Italian:
				strLang = "italian";
				break;
			case SystemLanguage.Japanese:
				strLang = "japanese";
				break;
			case SystemLanguage.Finnish:
				strLang = "finnish";
				break;
			case SystemLanguage.Norwegian:
				strLang = "norwegian";
				break;
			case SystemLanguage.Portuguese:
				strLang = "brazil_portuguese";
				break;
			case SystemLanguage.Swedish:
				strLang = "swedish";
				break;
			default:
				strLang = "english";
				break;
			}
			TheOptions.Language = strLang;
		}
		
		switch( strLang )
		{
			case "english":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
				break;
			case "norwegian":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
				break;
			case "swedish":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
				break;
			case "danish":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
				break;
			case "finnish":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
				break;
			case "french":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
				break;
			case "german":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
				break;
			case "american_spanish":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
				break;
			case "brazil_portuguese":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
				break;
			case "italian":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
				break;
			case "japanese":
				GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE;
				break;
		}
	}

	/// <summary>
	/// Inverse of the second switch in SetGameLanguage, using the same key strings so the two
	/// round-trip. The default label shares the English case, so any value outside the enum yields
	/// "english".
	/// </summary>
	public static string GetLanguageString()
	{
		string langKey = "english";
		switch (Globals.GameLanguage)
		{
			default:
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
				langKey = "english";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
				langKey = "norwegian";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
				langKey = "swedish";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
				langKey = "danish";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
				langKey = "finnish";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
				langKey = "french";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
				langKey = "german";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
				langKey = "american_spanish";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
				langKey = "brazil_portuguese";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
				langKey = "italian";
				break;
			case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE:
				langKey = "japanese";
				break;
		}
		return langKey;
	}

	public static void UpdateAllLocalizedText()
	{
		// Must run after GameLanguage changes. Each component then re-reads its text for the new
		// language.
		foreach(TextBehavior tb in ListLocalizeText )
		{
			tb.SetLocalizedText();
		}
	}
	
	public static void ReplacePcBuildText()
	{
		// Only mouse-driven platforms get this swap. Touch wording such as the "Tap" text is
		// replaced with mouse wording such as the "Click" text in every string held by
		// TextManager.
		if (IsPcBuild())
		{
			string replacee = TextManager.GetText("Tap", string.Empty);
			string replacer = TextManager.GetText("Click", string.Empty);
			TextManager.ReplaceOnAll(replacee, replacer);
			// Each pair is replaced a second time in lowercase, so mid-sentence occurrences change
			// as well as capitalised ones.
			TextManager.ReplaceOnAll(replacee.ToLower(), replacer.ToLower());
			
			replacee = TextManager.GetText("Pinch", string.Empty);
			replacer = TextManager.GetText("MouseWheel", string.Empty);
			TextManager.ReplaceOnAll(replacee, replacer);
			TextManager.ReplaceOnAll(replacee.ToLower(), replacer.ToLower());
			
			replacee = TextManager.GetText("Swipe", string.Empty);	
			replacer = TextManager.GetText("Drag", string.Empty);			
			TextManager.ReplaceOnAll(replacee, replacer);
			TextManager.ReplaceOnAll(replacee.ToLower(), replacer.ToLower());
		}	
	}

	/// <summary>
	/// Result is base + platform folder + key + "-" + tk2d system + optional "-version" +
	/// ".unity3d". For example, on PC with key "Tiles", system "2x" and a listed version of 3, the
	/// path ends in "pc/Tiles-2x-3.unity3d".
	/// </summary>
	public static string GetAssetBundleUrl(string key, string forcePlatform = "")
	{
		string platform = string.Empty;
		
		// Platform types not listed here, such as MacAppStore and CasualPortal, fall to the
		// default and share the "pc/" folder.
		switch (NorvitiaPlatform.platformType)
		{
			case NorvitiaPlatform.PlatformType.iOS:
				platform = "ios/";
				break;
			case NorvitiaPlatform.PlatformType.GooglePlay:
			case NorvitiaPlatform.PlatformType.Amazon:
			case NorvitiaPlatform.PlatformType.Samsung:
			case NorvitiaPlatform.PlatformType.Nook:
				platform = "android/";
				break;
			case NorvitiaPlatform.PlatformType.PC:
				platform = "pc/";
				break;
			case NorvitiaPlatform.PlatformType.Kongregate:
			case NorvitiaPlatform.PlatformType.ChromeWebStore:
			case NorvitiaPlatform.PlatformType.Web:
			case NorvitiaPlatform.PlatformType.Facebook:
				platform = "webplayer/";
				break;
			case NorvitiaPlatform.PlatformType.WindowsStore:
				platform = "windowsstore/";
				break;
			case NorvitiaPlatform.PlatformType.WindowsPhone:
				platform = "windowsphone/";
				break;
			case NorvitiaPlatform.PlatformType.Blackberry:
				platform = "blackberry/";
				break;
			default:
				platform = "pc/";
				break;
		}

		// Portal builds take bundles from the local AssetBundleManager path; every other platform
		// uses the online base URL.
		bool useOnlineUrl = !IsPortalBuild();
		
		string tk2d = string.Empty;
		string version = string.Empty;
		
		// forcePlatform lets a caller request a different tk2d resolution than the current one. A
		// null or empty value uses tk2dSystem.CurrentPlatform.
		tk2d = "-" + (string.IsNullOrEmpty(forcePlatform) ? tk2dSystem.CurrentPlatform : forcePlatform);
		
		string strAssetBundleUrl = OnlineOptions.assetbundleurl;
		// Facebook replaces the online base. This only matters because Facebook is not a portal
		// build, so useOnlineUrl is true for it.
		if(NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Facebook)
		{
			strAssetBundleUrl = "https://www.norvitia.example/onlinegames/mahjongsolitaireepic/assets/";
		}

		// The lookup key includes the tk2d suffix, so each resolution variant carries its own
		// version.
		AssetBundleVersionsItem item = AssetBundleVersions.GetItem(key + tk2d);
		
		// A suffix is added only when the listed version exceeds VERSION_ASSETBUNDLES (1). A
		// missing item or a version of 1 gives the unversioned name.
		if (item != null && item.Version > Globals.VERSION_ASSETBUNDLES)
		{
			version = "-" + item.Version;
		}
		return (useOnlineUrl ? strAssetBundleUrl : AssetBundleManager.GetPath(false)) + platform + key + tk2d + version + ".unity3d";
	}
	
	public static bool HasBelowMountainLion()
	{
		// Substring tests on the OS description string. This returns true for Mac OS X 10.4
		// through 10.7; HasBelowLion below is the same test without 10.7.
		string OS = SystemInfo.operatingSystem;
		bool result = OS.Contains("Mac OS X 10.4") 
					|| OS.Contains("Mac OS X 10.5") 
					|| OS.Contains("Mac OS X 10.6") 
					|| OS.Contains("Mac OS X 10.7");
		
		return result;
	}
	
	public static bool HasBelowLion()
	{
		string OS = SystemInfo.operatingSystem;
		bool result = OS.Contains("Mac OS X 10.4") 
					|| OS.Contains("Mac OS X 10.5") 
					|| OS.Contains("Mac OS X 10.6");
		
		return result;
	}
	
	public static bool HasBelowIos5()
	{
		string OS = SystemInfo.operatingSystem;
		// Each version is matched with its dot, so "iPhone OS 1." does not match 10.x.
		bool result = OS.Contains("iPhone OS 1.") 
					|| OS.Contains("iPhone OS 2.") 
					|| OS.Contains("iPhone OS 3.") 
					|| OS.Contains("iPhone OS 4.");
		
		return result;
	}

	/// <summary>
	/// Same test as HasBelowIos5 with major version 5 added.
	/// </summary>
	public static bool HasBelowIos6()
	{
		string OS = SystemInfo.operatingSystem;
		bool result = OS.Contains("iPhone OS 1.") 
					|| OS.Contains("iPhone OS 2.") 
					|| OS.Contains("iPhone OS 3.") 
					|| OS.Contains("iPhone OS 4.")
					|| OS.Contains("iPhone OS 5.");
		
		return result;
	}
	
	public static bool IsHdDevice()
	{
		try
		{
			// Requires both a maximum texture size of at least 4096 and a game camera at least
			// 1080 pixels high. Any exception, for example from a SceneMain instance not yet
			// created, makes the result false.
			return SystemInfo.maxTextureSize >= 4096 && SceneMain.Instance.CameraGame.pixelHeight >= 1080f;
		}
		catch
		{
		}
		return false;
	}
	
	public static bool IsAspectRatio43andSmall()
	{
		// Height over width as a truncated percentage: 768/1024 gives 75, 1536/2048 gives 75 and
		// 1080/1920 gives 56. Only an exact 75 counts as 4:3.
		int aspectRatio = (int)((float)Screen.height / (float)Screen.width * 100);
		int aspectRatio43 = 75;
		
		// Also requires the FitHeight mode, which SetGameResolutionScale sets only for cameras
		// below 640 pixels high.
		return SceneMain.Instance.tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight
								&& aspectRatio == aspectRatio43 ;
	}

	public static bool HasExtraMusic()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore;
	}
	
	public static bool IsPcBuild()
	{
		// Covers the desktop, web and portal platforms. ReplacePcBuildText uses it to switch touch
		// wording to mouse wording.
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Kongregate
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Facebook
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsTrialMode()
	{
		return NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Trial;
	}
	
	public static bool HasLimitedStandardBoards()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Nook;
	}
	
	public static bool IsMahjongEpic2Build()
	{
		// GAMENAME depends on this, so PC and CasualPortal builds show the second title.
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsStandalonePcBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsNookDemo()
	{
		// Needs both the Nook platform and Demo registration. ANDROIDID uses it to pick the demo
		// package id.
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Nook 
			&& NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo;
	}

	public static bool IsNotFriendsBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Kongregate
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Nook
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Facebook
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone;
	}
	
	public static bool IsPortalBuild()
	{
		// GetAssetBundleUrl uses this to choose the local asset path over the online URL.
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsRateBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsPhone 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry;
	}
		
	public static void SetGameResolutionScale(Camera theCamera, tk2dCamera thetk2dCamera)
	{
		// Screens under 640 pixels fit to height; taller ones use the closest multiple of two.
		// Only override index 0 is touched, so the camera needs at least one override entry.
		if (theCamera.pixelHeight < 640) 
		{ 
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		}
		else
		{
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.ClosestMultipleOfTwo;
		}		
	}
	
	/// <summary>
	/// Any exception from int.Parse gives defaultValue. For example, "12" gives 12, while "12a",
	/// null and "99999999999" (which overflows) give the default.
	/// </summary>
	public static int TryParseInt(string str, int defaultValue)
	{
		try
		{
			return int.Parse(str);
		}
		catch
		{
		}
		return defaultValue;
	}
	
	public static float TryParseFloat(string str, float defaultValue)
	{
		try
		{
			return float.Parse(str);
		}
		catch
		{
		}
		return defaultValue;
	}
	
	/// <summary>
	/// Computes the mesh bounds under the item in the item's local space. It skips
	/// editorIgnoreBounds and child subtrees that have their own collider, merges in
	/// editorExtraBounds, then resizes a box or sphere collider to the result.
	/// </summary>
	public static void FixColliderBounds(tk2dUIItem item)
	{
		// Make a new set that speeds up checking
		HashSet<Transform> ignoreItems = new HashSet<Transform>( item.editorIgnoreBounds );
		
		Transform t = item.transform;
		Collider col = item.collider;
		Bounds b = GetRendererBoundsInChildren( t, ignoreItems, t, false );
		
		foreach( Transform extraBoundsItem in item.editorExtraBounds ){
			if (extraBoundsItem == null) continue;
			Bounds b1 = GetRendererBoundsInChildren( t, ignoreItems, extraBoundsItem, false );
			// An extra item with no mesh yields a zero-size Bounds at the origin. Skipping it
			// stops that from stretching the box toward the origin.
			if( b1.size != Vector3.zero ){
				b.Encapsulate( b1 );
			}
		}
		
		if ( col is BoxCollider ){
			BoxCollider box = (BoxCollider) col;
			// don't change z thickness of box collider
			b.size = new Vector3( b.size.x, b.size.y, box.size.z );
		    b.center = new Vector3( b.center.x, b.center.y, box.center.z );
		    
			box.size = b.size;
			box.center = b.center;
		}
		if ( col is SphereCollider ){
			SphereCollider sphere = (SphereCollider)col;
			sphere.center = new Vector3( b.center.x, b.center.y, 0);
			// The radius is half the larger of width and height so the sphere covers both; the z
			// centre is fixed at 0.
			sphere.radius = 0.5f * Mathf.Max(b.size.x, b.size.y);
		}			
	}
	
	/// <summary>
	/// The eight sign combinations. Scaling extents by each and adding the centre gives the eight
	/// corners of a mesh's bounding box.
	/// </summary>
	static readonly Vector3[] boxExtents = 
	{
		new Vector3(-1, -1, -1),
		new Vector3(+1, -1, -1),
		new Vector3(-1, +1, -1),
		new Vector3(+1, +1, -1),
		new Vector3(-1, -1, +1),
		new Vector3(+1, -1, +1),
		new Vector3(-1, +1, +1),
		new Vector3(+1, +1, +1)						
	};
	
	/// <summary>
	/// Recursively widens minMax[0] (minimum) and minMax[1] (maximum) with the corners of every
	/// mesh found. Each corner is taken into root-local space, so rotated children still produce an
	/// axis-aligned box in the root's frame. An ignored transform stops the walk for its whole
	/// subtree.
	/// </summary>
	private static void GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal, Vector3[] minMax, 
													HashSet<Transform> ignoreItems, 
													Transform t, bool includeAllChildren)
	{
		if (ignoreItems.Contains(t))
			return;
		
		MeshFilter meshFilter = t.GetComponent<MeshFilter>();
		if ( meshFilter != null && meshFilter.sharedMesh != null ){
			Bounds meshBounds = meshFilter.sharedMesh.bounds;
			
			Matrix4x4 relativeXform = rootWorldToLocal * t.localToWorldMatrix; 
			for (int i = 0; i < 8; ++i)
			{
				Vector3 v = meshBounds.center + Vector3.Scale(meshBounds.extents, boxExtents[i]);
				v = relativeXform.MultiplyPoint(v);
				minMax[0] = Vector3.Min(minMax[0], v);
				minMax[1] = Vector3.Max(minMax[1], v);
			}
		}		
		
		for ( int i = 0; i < t.childCount; ++i ){
			Transform child = t.GetChild(i);
			
			// When includeAllChildren is false, a child with its own collider is skipped together
			// with its subtree, leaving it to its own bounds.
			if (!includeAllChildren && child.collider != null) {
				continue;
			}
			
			GetRendererBoundsInChildren( rootWorldToLocal, minMax, ignoreItems, child, includeAllChildren );
		}
	}
	/// <summary>
	/// The minimum is seeded at float.MaxValue and the maximum at float.MinValue, so the first mesh
	/// corner replaces both. The local names max and min refer to those seed values, not to their
	/// slots.
	/// </summary>
	private static Bounds GetRendererBoundsInChildren( Transform root, HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren )
	{
		const float MaxV = float.MaxValue;
		const float MinV = float.MinValue;
		Vector3 min = new Vector3(MinV, MinV, MinV);
		Vector3 max = new Vector3(MaxV, MaxV, MaxV);
		Vector3[] minMax = new Vector3[] { max, min };
		GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);
		
		Bounds result = new Bounds();
		// If no mesh was found the seeds stay unchanged, and the default Bounds (zero centre, zero
		// size) is returned. FixColliderBounds relies on that zero size to skip empty extras.
		if (minMax[0] != max && minMax[1] != min)
		{
			result.SetMinMax(minMax[0], minMax[1]);
		}
		return result;
	}
		
	public static Bounds GetRendererBoundsInChildren(Transform root, Transform transform)
	{
		// Public form that ignores nothing and descends into every child, including those with
		// colliders.
		return GetRendererBoundsInChildren(root, new HashSet<Transform>(), transform, true);
	}
	
#region CheatBuffer
	public static bool CutBufferLimited()
	{
		// Validates the registration key stored in options; TheOptions must be assigned first.
		return CutVerticalPlane(TheOptions.RegistrationKey);
	}
	
	/// <summary>
	/// Accepts a 16-character key after uppercasing, trimming and removing dashes. The key must not
	/// be on the reject list and must match the fixed prefix. Its two digits at dashed positions
	/// 12–13, divided by a sum, must reach limitMagic. Its dashed characters 17–18 must equal the
	/// first two characters of the CRC32 text of the first 17 dashed characters.
	/// </summary>
	public static bool CutVerticalPlane(string regkey)
	{
		string[] badRegKeys = new string[1] {"KX54255595195033"}; // Don't allow too simple reg key.
		string uniqueKey = string.Empty;
		string uKey = string.Empty;
		string tempString = regkey.ToUpper().Replace("-", string.Empty).Trim();
		string uFailSafeKey = string.Empty;
		
		int limitMagic = 1; // Any key with 1 or higher magic is ok.
		int uMagic = 0;
		int uK = 0;
		int uX = 0;
		
		CRC32 crc32 = new CRC32();
		
		foreach (string value in badRegKeys)
		{
			if (tempString == value)
				return false;
		}
		
		// Builds the required prefix in pieces; with the later append it becomes "KX56-".
		uniqueKey += "K";
		uniqueKey += "X";
		
		if (tempString.Length != 16)
			return false;
		else
		{
			// Dashes are inserted from the highest index down so earlier inserts don't shift later
			// positions. 16 characters become 19, with dashes at indices 4, 9 and 14.
			tempString = tempString.Insert(12, "-");
			tempString = tempString.Insert(8, "-");
			tempString = tempString.Insert(4, "-");
			uniqueKey += "56" + "-";
			if (!tempString.StartsWith(uniqueKey))
				return false;
		}
		
		// The prefix check fixes characters 2 and 3 to '5' and '6', so the divisor below is always
		// 11.
		uK = System.Int32.Parse(tempString[2].ToString());
		uX = System.Int32.Parse(tempString[3].ToString());
		
		uKey = string.Empty;
		// Dashed indices 12 and 13 are characters 10 and 11 of the undashed key. Both must be
		// digits or Int32.Parse throws.
		uKey += tempString[12];
		uKey += tempString[13];
		
		uMagic = System.Int32.Parse(uKey);
		// Integer division by 11: "07" gives 0 and fails the limit, while "33" gives 3 and passes
		// it.
		uMagic = uMagic / (uK + uX);
		
		uKey = string.Empty;
		// Dashed indices 17 and 18 are the last two characters of the undashed key.
		uKey += tempString[17];
		uKey += tempString[18];
		
		// The first 17 dashed characters, including the dashes, are the checksum input.
		uFailSafeKey = tempString.Substring(0, 17);
		uFailSafeKey = crc32.GetCrc32(uFailSafeKey).ToString();
		uFailSafeKey = uFailSafeKey.Substring(0, 2);
		
		if (uKey == uFailSafeKey)
		{
			if (uMagic < limitMagic)
				return false;
			else
				return true;
		}
		else
			return false;
	}
#endregion
}
