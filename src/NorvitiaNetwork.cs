/*
 * Handles a remote promo message and the rating prompt. CheckForNewMessage counts uses in
 * PlayerPrefs and, past PROMO_COUNT and at least an hour after the last promo, downloads a
 * per-platform text file. WaitForDownload polls that download and hands the text to
 * ProcessNewMessage, which shows a yes/no box once per promo id and opens its link on confirm.
 * AskRate counts prompts in the game options and shows the rate box after a one-second delay. Both
 * flows call StopAllCoroutines, so starting one cancels any pending step of the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvitiaNetwork : MonoBehaviour
{
	public const string PROMO_URL_IOS = "http://www.promofeed.example/feed/ios/ios_mahjongsolitaireepic_message.txt";
	public const string PROMO_URL_AMAZON = "http://www.promofeed.example/feed/android/amazon_mahjongsolitaireepic_message.txt";
	public const string PROMO_URL_ANDROID = "http://www.promofeed.example/feed/android/android_mahjongsolitaireepic_message.txt";
	public const string PROMO_URL_WINDOWSPHONE = "http://www.promofeed.example/feed/metro/windowsphone_mahjongsolitaireepic_message.txt";
	public const string PROMO_URL_WINDOWSSTORE = "http://www.promofeed.example/feed/metro/windowsstore_mahjongsolitaireepic_message.txt";
	/// <summary>
	/// Number of CheckForNewMessage calls before a promo is considered; the counter is never reset
	/// here, so every call after that qualifies.
	/// </summary>
	public const int PROMO_COUNT = 6;

	public const string ASKRATE_URL_IOS = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=687207809&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
	public const string ASKRATE_URL_AMAZON = "http://www.amazon.com/gp/mas/dl/android?p=com.norvitia.android.mahjongsolitaireepic";
	public const string ASKRATE_URL_ANDROID = "market://details?id=com.norvitia.android.mahjongsolitaireepic";
	public const string ASKRATE_URL_WINDOWSSTORE = "http://apps.microsoft.com/windows/app/mahjong-solitaire-epic/cd557db5-8cce-4bab-8182-a9c183a93c31";
	public const string ASKRATE_URL_WINDOWSPHONE = "http://www.windowsphone.com/s?appid=2c71913c-b807-497e-965f-c9e4252368be";
	public const string ASKRATE_URL_MACAPPSTORE = "https://itunes.apple.com/app/mahjong-solitaire-epic/id687208243?ls=1&mt=12";
	public const string ASKRATE_URL_BLACKBERRY = "appworld://content/36443887";
	public const string ASKRATE_URL_CHROMEWEBSTORE = "https://chrome.google.com/webstore/detail/mahjong-solitaire-epic/lafhgjfcojhgohcbcajngnekpjkdoaka";
	public const int ASKRATE_COUNT = 6;
	
	public const string FACEBOOK_URL = "http://www.facebook.com/examplegamestudio/";
	
	/// <summary>
	/// PlayerPrefs keys: the use counter, the ticks of the last shown promo, and a '|'-joined list
	/// of promo ids already shown.
	/// </summary>
	public const string PROMOUSAGE_KEY = "PromoUsage";
	public const string LASTSHOWN_PROMOUSAGE_KEY = "LastShownPromoUsage";
	public const string ALREADYSHOWN_KEY = "AlreadyShownPromos";
	
	#region Singleton
    private static NorvitiaNetwork s_Instance = null;

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static NorvitiaNetwork Instance
    {
        get
        {
            if (s_Instance == null)
            {

                s_Instance = FindObjectOfType(typeof(NorvitiaNetwork)) as NorvitiaNetwork;

                if (s_Instance == null && Application.isEditor)
                {
                    Debug.LogError("Could not locate a NorvitiaNetwork object. You have to have exactly one NorvitiaNetwork in the scene.");
                }
            }

            return s_Instance;
        }
    }
    #endregion
		
	
	/// <summary>
	/// Created by DownloadFile, and read and cleared by WaitForDownload when the request is done.
	/// </summary>
	private WWW downloadingFile;
	/// <summary>
	/// openUrl and promoId hold the promo being shown and are read later by the message box
	/// callback.
	/// </summary>
	private string openUrl = string.Empty;
	private string promoId = string.Empty;
	
	
	public void CheckForNewMessage()
	{
		if (Globals.IsPortalBuild())
		{
			return;
		}
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so the first call stores 1.
		int promoUsage = PlayerPrefs.GetInt(PROMOUSAGE_KEY);
		promoUsage++;
		PlayerPrefs.SetInt(PROMOUSAGE_KEY, promoUsage);
		
		if (promoUsage >= PROMO_COUNT)
		{
			// Stored as DateTime ticks; the -1 default means no promo has been shown yet.
			long lastShown = long.Parse(PlayerPrefs.GetString(LASTSHOWN_PROMOUSAGE_KEY, "-1"));
			if (lastShown != -1)
			{
				System.DateTime start = new System.DateTime(lastShown);
			    System.TimeSpan timeSpan = System.DateTime.Now - start;
				// For example, a promo shown 30 minutes ago gives 0.5 hours, so nothing is
				// downloaded.
				if (timeSpan.TotalHours < 1)
				{
					// dont show this message
					return;
				}
			}
			
			StopAllCoroutines();
			StartCoroutine(DownloadFile(GetUrlPromoMessageBox()));
			StartCoroutine(WaitForDownload());
		}
	}
	
	public void ProcessNewMessage(string fileContents)
	{
		// Assume fileContents is in the format
		/*
			PROMOID
			PROMOTITLE
			PROMOMESSAGE
			URL
		 */
		if (fileContents != string.Empty)
		{
			// replaces enters with \n
			fileContents = fileContents.Replace("\n\n", "\n");
			// Windows and old Mac line endings become \n so the split below sees a single
			// separator.
			fileContents = fileContents.Replace("\r\n", "\n");
			fileContents = fileContents.Replace("\r", "\n");
			
			string[] lines = fileContents.Split(new string[]{"\n"}, System.StringSplitOptions.None);
			
			// An upper bound of 3 means at least four lines: id, title, message and link; any
			// extra lines are ignored.
			if (lines.GetUpperBound(0) >= 3)
			{
				string theAlreadyShownPromoIds = PlayerPrefs.GetString(ALREADYSHOWN_KEY);
				promoId = lines[0].ToLower();
				
				// A trailing '|' lets the last id match too: stored "|a|b" becomes "|a|b|", which
				// contains "|b|".
				if ((theAlreadyShownPromoIds + "|").Contains("|" + promoId + "|") == false)
				{
					openUrl = lines[3];
					// If the box can't show now, the id isn't recorded, so the same promo is tried
					// again on a later download.
					if (CanShowMessageBox())
					{
						ShowMessageBoxYesNo(lines[1], lines[2]);
						
						theAlreadyShownPromoIds += "|" + promoId;
						PlayerPrefs.SetString(ALREADYSHOWN_KEY, theAlreadyShownPromoIds);

						PlayerPrefs.SetString(LASTSHOWN_PROMOUSAGE_KEY, System.DateTime.Now.Ticks.ToString());
					}
				}
			}
		}
	}
	
	private IEnumerator DownloadFile(string file)
	{
		downloadingFile = new WWW(file);
		yield return downloadingFile;
	}

	private IEnumerator WaitForDownload()
	{
		bool finished = false;
		while(finished == false)
		{
			if (downloadingFile != null)
			{
				// Checks once per second until the request is done; an error, null text or a
				// server error page means nothing is shown, but the wait still ends.
				yield return new WaitForSeconds(1f);
				if (downloadingFile != null && downloadingFile.isDone)
				{
					if (downloadingFile.error == null &&
						downloadingFile.text != null &&
						downloadingFile.text.ToLower().Contains("internal server error") == false)
					{
						ProcessNewMessage(downloadingFile.text);
					}
					finished = true;
					downloadingFile = null;
				}
			}
		}
	}
	
	public bool CanShowMessageBox()
	{
		// False while another message box is open or a purchase is in progress.
		return !SceneMain.Instance.TheMessageBoxBehaviour.IsActive && 
			!SceneMain.Instance.TheUpgradeBehaviour.attemptingPurchase;
	}
	public void ShowMessageBoxYesNo(string theTitle, string theMessage)
	{
		// Two-character \n sequences in the message become real line breaks.
		SceneMain.Instance.TheMessageBoxBehaviour.Show(
			MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, 
			theTitle + "\n\n" + theMessage.Replace("\\n", "\n"), 
			Globals.TextManager.GetText("yes"), 
			Globals.TextManager.GetText("no"),
			string.Empty,
			OnCompleteShowMessageBoxYesNo);
	}
	
	public void OnCompleteShowMessageBoxYesNo(MessageBoxBehaviour.MSGBOX_RESULT msgBoxResult)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Result", msgBoxResult.ToString());
		
		// The result is logged under an event name that includes the trimmed promo id.
		SceneMain.Instance.FlurryLogEventWithParameters("Promo Result - " + promoId.Trim(), parameters);
		
		if (msgBoxResult == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			OpenPromoURL();
		}
	}
	
	public void OpenPromoURL()
	{
		Application.OpenURL(openUrl);
	}
	
	
	
	public void AskRate(bool showMessage)
	{
		if (!Globals.IsRateBuild())
		{
			return;
		}
		if (Globals.TheOptions.RateShow)
		{
			Globals.TheOptions.RateAskCount++;
			// RateAskCount rises on every call while RateShow is on, even when showMessage is
			// false; once it reaches ASKRATE_COUNT, the box can show if the online setting allows.
			if ((Globals.TheOptions.RateAskCount >= ASKRATE_COUNT))
			{
				if (OnlineOptions.showrating == 1)
				{
					if (showMessage)
					{
						StopAllCoroutines();
						StartCoroutine(ThreadShowMessageBox());
					}
				}
			}
		}
	}

	
	private IEnumerator ThreadShowMessageBox()
	{
		yield return new WaitForSeconds(1);
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.RATE, string.Empty, string.Empty, string.Empty);
	}
	
	public void OpenFacebook()
	{
		Application.OpenURL(FACEBOOK_URL);
	}
	
	public string GetUrlRateReview()
	{
		string url = string.Empty;
		
		// Platforms without a case get an empty string.
		switch (NorvitiaPlatform.platformType)
		{
		case NorvitiaPlatform.PlatformType.iOS:
			url = ASKRATE_URL_IOS;
			break;
		case NorvitiaPlatform.PlatformType.Amazon:
			url = ASKRATE_URL_AMAZON;
			break;
		case NorvitiaPlatform.PlatformType.GooglePlay:
			url = ASKRATE_URL_ANDROID;
			break;
		case NorvitiaPlatform.PlatformType.WindowsStore:
			url = ASKRATE_URL_WINDOWSSTORE;
			break;
		case NorvitiaPlatform.PlatformType.WindowsPhone:
			url = ASKRATE_URL_WINDOWSPHONE;
			break;
		case NorvitiaPlatform.PlatformType.MacAppStore:
			url = ASKRATE_URL_MACAPPSTORE;
			break;
		case NorvitiaPlatform.PlatformType.Blackberry:
			url = ASKRATE_URL_BLACKBERRY;
			break;
		case NorvitiaPlatform.PlatformType.ChromeWebStore:
			url = ASKRATE_URL_CHROMEWEBSTORE;
			break;
		}
		return url;
	}
	
	public string GetUrlPromoMessageBox()
	{
		string url = string.Empty;
		
		// Only five platforms have a promo feed; any other gets an empty string.
		switch (NorvitiaPlatform.platformType)
		{
		case NorvitiaPlatform.PlatformType.iOS:
			url = PROMO_URL_IOS;
			break;
		case NorvitiaPlatform.PlatformType.GooglePlay:
			url = PROMO_URL_ANDROID;
			break;
		case NorvitiaPlatform.PlatformType.Amazon:
			url = PROMO_URL_AMAZON;
			break;
		case NorvitiaPlatform.PlatformType.WindowsPhone:
			url = PROMO_URL_WINDOWSPHONE;
			break;
		case NorvitiaPlatform.PlatformType.WindowsStore:
			url = PROMO_URL_WINDOWSSTORE;
			break;
		}
		return url;
	}
}
