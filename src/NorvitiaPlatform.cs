/*
 * Builds the platform-specific store behaviour when constructed, based on the static platformType.
 * The constructor picks an init routine for each platform group. Each routine instantiates the
 * matching prefab from Globals.TheSceneLoad if one is assigned and keeps its component. The
 * constructor then marks the analytics session as started and enables purchase events. Purchase
 * calls are forwarded to that behaviour. On systems where HasBelowMountainLion is false and Game
 * Center is available, Game Center authentication is requested and achievement progress is
 * reported. Amazon GameCircle readiness is tracked in a static flag set by two handlers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cross-platform interface.
/// </summary>
public class NorvitiaPlatform
{
	public enum PlatformType
	{
		iOS = 0,
		GooglePlay = 1,
		Amazon = 2,
		Samsung = 3,
		Nook = 4,
		PC = 5,
		MacAppStore = 6,
		Kongregate = 7,
		ChromeWebStore = 8,
		Blackberry = 9,
		WindowsStore = 10,
		WindowsPhone = 11,
		Web = 12,
		CasualPortal = 13,
        Facebook = 14,
		None = 100
	}

	public enum RegistrationType
	{
		Free = 0,
		Demo = 1,
		Full = 2,
		Trial = 3,
		None = 100
	}

	private bool flurrySessionOn = false;

    /// <summary>
    /// Read by the constructor, so it must be set before any NorvitiaPlatform is created.
    /// </summary>
    public static PlatformType platformType = PlatformType.PC;

	public static RegistrationType registrationType = RegistrationType.Trial;

	public static bool hasAuthenticatedGameService = false;
	public static bool isGameCircleReady = false;

	private NorvitiaPlatformMonobehaviour platformBehaviour;

	public NorvitiaPlatform()
	{
		// None only logs, and a value matching no case does nothing, so in both cases
		// platformBehaviour stays null.
		switch (platformType)
		{
			case PlatformType.iOS: 
				InitIOS();
				break;
			case PlatformType.GooglePlay:
			case PlatformType.Amazon: 
			case PlatformType.Samsung: 
			case PlatformType.Nook: 
				InitAndroid();
				break;
			case PlatformType.PC: 
			case PlatformType.MacAppStore: 
			case PlatformType.Kongregate: 
			case PlatformType.ChromeWebStore: 
			case PlatformType.WindowsStore:
			case PlatformType.Web:
			case PlatformType.CasualPortal:
            case PlatformType.Facebook:
				InitPC();
				break;
			case PlatformType.Blackberry:
			case PlatformType.WindowsPhone:
				InitOther();
				break;
			case PlatformType.None:
				Globals.Log("Wrong NorvitiaPlatform type.");
				break;
		}

		// These run after the switch for every platform type, including None.
		OnApplicationStart();
		EnablePaymentEvents();
	}

	void InitIOS()
	{
		if (Globals.TheSceneLoad.PrefabPlatformiOS != null)
		{
			GameObject go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformiOS) as GameObject;
			this.platformBehaviour = go.GetComponent<PlatformIosBehaviour>();
		}
	}

	void InitAndroid()
	{
		// Only the four Android types reach here; any of them other than GooglePlay, Amazon or
		// Samsung gets the Nook prefab.
		GameObject prefab = platformType == PlatformType.GooglePlay ? Globals.TheSceneLoad.PrefabPlatformGooglePlay
			: platformType == PlatformType.Amazon ? Globals.TheSceneLoad.PrefabPlatformAmazon
			: platformType == PlatformType.Samsung ? Globals.TheSceneLoad.PrefabPlatformSamsung : Globals.TheSceneLoad.PrefabPlatformNook;
		if (prefab != null)
		{
			GameObject go = Object.Instantiate(prefab) as GameObject;
			// The component is fetched as the base type here, where the other routines ask for a
			// platform-specific subclass.
			this.platformBehaviour = go.GetComponent<NorvitiaPlatformMonobehaviour>();
		}
	}

	void InitPC()
	{
		// Each branch leaves platformBehaviour null when its prefab is unassigned or the component
		// is not found.
		if (platformType == PlatformType.MacAppStore)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformMacAppStore != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformMacAppStore) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformMacAppStoreBehaviour>();
			}
			// Game Center setup runs even when the Mac App Store prefab is missing.
			this.InitGameCenterOSX();
		} 
		else if (platformType == PlatformType.PC)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformPc != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformPc) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformPcBehaviour>();
			}
		}
		else if (platformType == PlatformType.Kongregate)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformKongregate != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformKongregate) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformKongregateBehaviour>();
			}
		}
		else if (platformType == PlatformType.ChromeWebStore)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformChromeWebStore != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformChromeWebStore) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformChromeWebStoreBehaviour>();
			}
		}
		else if (platformType == PlatformType.WindowsStore)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformWindowsStore != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformWindowsStore) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformWindowsStoreBehaviour>();
			}
		}
		else if (platformType == PlatformType.Web)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformWeb != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformWeb) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformWebBehaviour>();
			}
		}
		else if (platformType == PlatformType.CasualPortal)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformCasualPortal != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformCasualPortal) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformCasualPortalBehaviour>();
			}
		}
        else if (platformType == PlatformType.Facebook)
        {
            GameObject go = null; 
            if (Globals.TheSceneLoad.PrefabPlatformFacebook != null)
            {
                go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformFacebook) as GameObject;
            }
            if (go != null)
            {
                this.platformBehaviour = go.GetComponent<PlatformFacebookBehaviour>();
            }
        }
	}

	void InitOther()
	{
		// Same pattern as InitPC: instantiate the assigned prefab and keep its component,
		// otherwise leave platformBehaviour null.
		if (platformType == PlatformType.Blackberry)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformBlackberry != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformBlackberry) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformBlackberryBehaviour>();
			}
		}
		else if (platformType == PlatformType.WindowsPhone)
		{
			GameObject go = null; 
			if (Globals.TheSceneLoad.PrefabPlatformWindowsPhone != null)
			{
				go = Object.Instantiate(Globals.TheSceneLoad.PrefabPlatformWindowsPhone) as GameObject;
			}
			if (go != null)
			{
				this.platformBehaviour = go.GetComponent<PlatformWindowsPhoneBehaviour>();
			}
		}
	}

    public void InitGameServicesAndroid(bool forceInit)
    {
    }

	void InitGameCenterIOS()
	{
	}

	void InitGameCenterOSX()
	{
		if (!Globals.HasBelowMountainLion())
		{
			if (GameCenterBinding.isGameCenterAvailable())
			{
				// this method will call playerAuthenticatedEvent in the GameCenterManager on success
				GameCenterBinding.authenticateLocalPlayer();
			}
		}
	}

	/// <summary>
	/// This method will be called on OnApplicationStart event (see MainScene.cs).
	/// </summary>
	public void OnApplicationStart()
	{
		StartFlurryLogging();
	}

	void StartFlurryLogging()
	{
		// Only a per-instance flag is set, so every call after the first on the same instance
		// returns here; a new instance starts over.
		if (flurrySessionOn)
		{
			return;
		}
		flurrySessionOn = true;
	}

	/// <summary>
	/// StartIAPurchase, DisablePaymentEvents and RestorePurchases dereference platformBehaviour
	/// directly, so they require a platform whose prefab was instantiated; EnablePaymentEvents
	/// tolerates null.
	/// </summary>
	public void StartIAPurchase()
	{
		this.platformBehaviour.StartIAPurchase();
	}

	public void EnablePaymentEvents()
	{
        if (this.platformBehaviour != null)
        {
            this.platformBehaviour.EnableIAPEvents();
        }
	}

	public void DisablePaymentEvents()
	{
		this.platformBehaviour.DisableIAPEvents();
	}

	public void RestorePurchases()
	{
		this.platformBehaviour.RestorePurchases();
	}


	public void ReportAchievement(Goal theGoal, int percentComplete)
	{
		// Goals with SPECIAL progress are never reported anywhere.
		if (theGoal.GoalProgress == Goal.GOAL_PROGRESS.SPECIAL)
		{
			return;
		}

		if (!Globals.HasBelowMountainLion())
		{
			if (GameCenterBinding.isGameCenterAvailable())
			{
				// The achievement id is "grp.mse." plus the goal ID, so a goal with ID "A1" is
				// reported as "grp.mse.A1" with the given percentage.
				GameCenterBinding.reportAchievement("grp.mse." + theGoal.ID, percentComplete);
			}
		}

		// The analytics event is sent only while the goal is not yet Obtained, with the goal ID
		// under the key "Achievement".
		if (!theGoal.Obtained)
		{
			//Flurry
			Dictionary<string, string> flurryParam = new Dictionary<string, string>(); 
			flurryParam.Add("Achievement", theGoal.ID); 
			SceneMain.Instance.FlurryLogEventWithParameters("Got Achievement", flurryParam);
		}
	}

    public void AmazonGameCircleServiceReadyHandler()
    {
        Debug.Log("AmazonGameCircleServiceReadyHandler");
        // The two GameCircle handlers only set or clear the static flag; on failure the error text
        // is also logged.
        isGameCircleReady = true;
    }

    public void AmazonGameCircleServiceNotReadyHandler(string error)
    {
        Debug.Log("AmazonGameCircleServiceNotReadyHandler: " + error);
        isGameCircleReady = false;
    }

    public NorvitiaPlatformMonobehaviour GetPlatformBehaviour()
    {
        return platformBehaviour;
    }
}
