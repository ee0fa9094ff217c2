/*
 * Runs the right-side upgrade panel. It lays the panel out as a nag or a normal view, fills in
 * texts and prices, and starts purchases or restores through the shared platform object. Purchase
 * and restore requests show a wait panel whose sprite Update spins each frame.
 * PurchaseWasSuccessful records a success, updates options and savegame, and refreshes menus.
 * FinishThePurchase clears the waiting state along with the attemptingPurchase and silentRestore
 * flags.
 */
using UnityEngine;

public class UpgradeBehaviour : NorvitiaPanel
{
	public GameObject GoUpgrade;

	public GameObject GoUpsell;

	public const string IAP_PREMIUM = "premium";

	public tk2dTextMesh[] LabelButtons;

	public tk2dBaseSprite SpriteUpgrade;

	public tk2dBaseSprite SpriteUpsell;

	public tk2dTextMesh LabelMessage;

	public tk2dTextMesh LabelHeader;

	public tk2dTextMesh LabelButtonUpgrade;

	public GameObject GoButtonUpgrade;

	public GameObject GoButtonRestore;

	/// <summary>
	/// When set, OnHide switches back to fullscreen and clears it.
	/// </summary>
	public bool wasFullscreen;

	/// <summary>
	/// Blocks a second StartIAPurchase until FinishThePurchase clears it.
	/// </summary>
	public bool attemptingPurchase;

	/// <summary>
	/// Set by SilentRestore; a successful restore then neither hides the panel nor plays the buy
	/// sound.
	/// </summary>
	public bool silentRestore;

	private bool didFinishPurchase;

	public GameObject GoButtonContinue;

	public tk2dTextMesh LabelButtonContinue;

	public GuiAnchor AnchorControls;

	public GuiAnchor AnchorBackground;

	public bool isExiting;

	/// <summary>
	/// Selects the centred nag layout in OnShow and, in trial mode, shows the continue button.
	/// </summary>
	public bool isNag;

	public GameObject PanelWaiting;

	public tk2dTextMesh LabelWaiting;

	public tk2dBaseSprite SpriteWaiting;

	public Transform TransformSpriteWaiting;

	/// <summary>
	/// While true, Update spins TransformSpriteWaiting.
	/// </summary>
	public bool RotatingWaiting;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightUpgrade;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.RIGHT;
	}

	public void Awake()
	{
		// Activates exactly one of the upsell and upgrade groups: upsell on the listed platform
		// types or when the demo check is true, upgrade otherwise.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Kongregate || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Facebook || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web || Globals.IsNookDemo())
		{
			GoUpsell.SetActive(true);
		}
		else
		{
			GoUpgrade.SetActive(true);
		}
		// One platform type has no restore button.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung)
		{
			GoButtonRestore.SetActive(false);
		}
	}

	/// <summary>
	/// Reverses OnShow's runInBackground setting, and returns to fullscreen if wasFullscreen was
	/// set.
	/// </summary>
	public override void OnHide()
	{
		if (wasFullscreen)
		{
			wasFullscreen = false;
			Screen.fullScreen = true;
		}
		Application.runInBackground = false;
	}

	public override void OnShow()
	{
		// Nag layout uses no offsets and the full background width, with the buttons side by side
		// at x = -80 and 80. Otherwise the controls and background shift 40 units right, the
		// background loses 80 units of width, and both buttons are centred.
		if (isNag)
		{
			AnchorControls.anchorOffset = Vector2.zero;
			AnchorBackground.anchorOffset = Vector2.zero;
			AnchorBackground.slicedSpriteSubtractDimensions = Vector2.zero;
			GoButtonUpgrade.transform.SetX(-80f);
			GoButtonContinue.transform.SetX(80f);
		}
		else
		{
			AnchorControls.anchorOffset = new Vector2(40f, 0f);
			AnchorBackground.anchorOffset = new Vector2(40f, 0f);
			AnchorBackground.slicedSpriteSubtractDimensions = new Vector2(80f, 0f);
			GoButtonUpgrade.transform.SetX(0f);
			GoButtonContinue.transform.SetX(0f);
		}
		// Setup reapplies both anchors after the offsets change.
		AnchorControls.Setup();
		AnchorBackground.Setup();
		LabelButtonContinue.text = Globals.TextManager.GetText(isExiting ? "EXIT" : "PLAY");
		LabelButtonContinue.Commit();
		// The continue button appears only for a nag in trial mode.
		GoButtonContinue.SetActive(Globals.IsTrialMode() && isNag);
		int timeBasedDemoLeft = 0;
		if (Globals.IsTrialMode() && Globals.DemoTimer != null)
		{
			// Whole seconds left in the demo phase, truncated, then divided by 60 to get minutes.
			// For example, 150 s gives 2, and 45 s gives 0 but is raised to 1 so the message never
			// says zero minutes while time remains. Values of 0 or less are not raised.
			int lengthInSeconds = (int)(Globals.DemoTimer.GetCurrentPhaseLength() - Globals.DemoTimer.GetElapsedTime());
			timeBasedDemoLeft = lengthInSeconds / 60;
			if (lengthInSeconds >= 1 && lengthInSeconds <= 59)
			{
				timeBasedDemoLeft = 1;
			}
		}
		LabelHeader.text = Globals.TextManager.GetText(Globals.IsTrialMode() ? "full version" : "premium edition");
		LabelHeader.maxChars = LabelHeader.text.Length;
		LabelHeader.Commit();
		string messageTag = NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry ? "upgrade message no ads" : "upgrade message";
		// In the message, '#' becomes the price for the current mode and '%' the minutes left.
		LabelMessage.text = Globals.TextManager.GetText(Globals.IsTrialMode() ? "upgrade message trial" : messageTag).Replace("#", Globals.IsTrialMode() ? "$9.95" : "$2.99").Replace("%", timeBasedDemoLeft.ToString());
		LabelMessage.maxChars = LabelMessage.text.Length;
		LabelMessage.Commit();
		LabelButtonUpgrade.text = Globals.TextManager.GetText(Globals.IsTrialMode() ? "button buy" : "button upgrade");
		LabelButtonUpgrade.maxChars = LabelButtonUpgrade.text.Length;
		LabelButtonUpgrade.Commit();
		Application.runInBackground = true;
		// On one store platform, once its products are loaded, the message is rebuilt from the
		// non-trial text with the store's price for the premium item. This replaces the text set
		// above, and '%' is not substituted here.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
		{
			PlatformMacAppStoreBehaviour platformMacAppStoreBehaviour = Globals.ThePlatform.GetPlatformBehaviour() as PlatformMacAppStoreBehaviour;
			if (platformMacAppStoreBehaviour != null && platformMacAppStoreBehaviour.products != null)
			{
				string priceString = platformMacAppStoreBehaviour.GetProductPrice(GetPurchaseItem());
				LabelMessage.text = Globals.TextManager.GetText("upgrade message").Replace("#", priceString);
				LabelMessage.maxChars = LabelMessage.text.Length;
				LabelMessage.Commit();
			}
		}
		// Small 4:3 screens shrink both artwork sprites to 85 percent.
		if (Globals.IsAspectRatio43andSmall())
		{
			SpriteUpgrade.scale = new Vector3(0.85f, 0.85f, 0.85f);
			SpriteUpsell.scale = new Vector3(0.85f, 0.85f, 0.85f);
		}
		else
		{
			SpriteUpgrade.scale = Vector3.one;
			SpriteUpsell.scale = Vector3.one;
		}
        SetFont();
	}

	/// <summary>
	/// Hides the restore button and, unless the KulKar option is already set, requests a restore
	/// without the wait panel. Setting silentRestore stops a success from closing the panel.
	/// </summary>
	public void SilentRestore()
	{
		GoButtonRestore.SetActive(false);
		if (!Globals.TheOptions.KulKar)
		{
			silentRestore = true;
			Globals.ThePlatform.RestorePurchases();
		}
	}

	public bool IsShowingNag()
	{
		if (Globals.IsTrialMode() && isNag && IsActive)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// When the build check is true, restoring means typing a key into a text message box, which
	/// MessageBoxKeyReply handles. Otherwise the wait panel shows and the platform restore starts.
	/// </summary>
	public void ButtonRestore()
	{
		if (Globals.IsMahjongEpic2Build())
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.TEXT, Globals.TextManager.GetText("ENTER KEY"), Globals.TextManager.GetText("OK"), Globals.TextManager.GetText("Cancel"), string.Empty, MessageBoxKeyReply);
		}
		else
		{
			StartWaiting(Globals.TextManager.GetText("please wait"));
			Globals.ThePlatform.RestorePurchases();
		}
	}

	/// <summary>
	/// In exit mode the button quits the application. Otherwise it calls Activate and, if the
	/// tutorial's TutorialTouchMessage flag is set, hides the menu button again.
	/// </summary>
	public void ButtonContinue()
	{
		if (isExiting)
		{
			Application.Quit();
			return;
		}
		Activate();
		if (SceneMain.Instance.TheTutorial.TutorialTouchMessage)
		{
			SceneMain.Instance.GoButtonMenu.SetActive(false);
		}
	}

	public void ButtonUpgrade()
	{
		PurchasePremium();
	}

	public void ButtonCheckOut()
	{
		if (Globals.IsNookDemo())
		{
			Application.OpenURL("http://www.studio.example/game/");
		}
		else
		{
			Application.OpenURL("http://www.studio.example/game/");
		}
	}

    /// <summary>
    /// Uses FontNormal when GameLanguage is enum value 0 or the registration type is not Trial, and
    /// FontNormal26 otherwise. Labels already on that font are left alone, so Commit runs only for
    /// labels that change, and null entries are skipped.
    /// </summary>
    public void SetFont()
    {
        tk2dFontData usefont;
        if ((int)Globals.GameLanguage == 0 || NorvitiaPlatform.registrationType != NorvitiaPlatform.RegistrationType.Trial)
        {
            usefont = SceneMain.Instance.FontNormal;
        }
        else
        {
            usefont = SceneMain.Instance.FontNormal26;
        }
		
        foreach (var label in LabelButtons)
        {
            if(label == null)
            continue;

            if(label.font != usefont)
            {
                label.font = usefont;
				label.Commit();
            }
        }
    }

	/// <summary>
	/// The spinner is reset to upright before the panel shows, so each wait starts from the same
	/// angle.
	/// </summary>
	public void StartWaiting(string message)
	{
		LabelWaiting.text = message;
		LabelWaiting.maxChars = LabelWaiting.text.Length;
		LabelWaiting.Commit();
		TransformSpriteWaiting.localRotation = Quaternion.identity;
		RotatingWaiting = true;
		PanelWaiting.SetActive(true);
	}

	public void StopWaiting()
	{
		PanelWaiting.SetActive(false);
		RotatingWaiting = false;
	}

	/// <summary>
	/// Marks the purchase in the options, saves, hides the banner ad and refreshes the menu's
	/// upgrade button and layout. A new purchase shows a thank-you box whose reply hides the panel.
	/// A restore hides the panel at once, unless silentRestore is set, in which case nothing more
	/// happens.
	/// </summary>
	public void PurchaseWasSuccessful(bool restoring)
	{
		didFinishPurchase = true;
		Globals.TheOptions.KulKar = true;
		Globals.TheSavegame.Save(true);
		if (!Globals.IsTrialMode())
		{
			// Premium boards are added here only outside trial mode.
			SceneMain.Instance.TheBoardList.AddPremiumBoards();
		}
		SceneMain.Instance.HideBannerAd();
		SceneMain.Instance.TheGameMenuBehaviour.SetUpgradeButton();
		SceneMain.Instance.TheGameMenuBehaviour.RepositionButtons();
		if (!restoring)
		{
			if (Globals.IsTrialMode())
			{
				// The '#' becomes the index range of the last 250 board items, so with 500 items
				// it reads 250-499.
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("thanks for your purchase trial").Replace("#", string.Format("{0}-{1}", SceneMain.Instance.TheBoardList.ListAllBoardItems.Count - 250, SceneMain.Instance.TheBoardList.ListAllBoardItems.Count - 1)), Globals.TextManager.GetText("ok"), string.Empty, string.Empty, MessageBoxPurchasedReply);
			}
			else
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("thanks for your purchase").Replace("#", string.Format("{0}-{1}", SceneMain.Instance.TheBoardList.ListAllBoardItems.Count - 250, SceneMain.Instance.TheBoardList.ListAllBoardItems.Count - 1)), Globals.TextManager.GetText("ok"), string.Empty, string.Empty, MessageBoxPurchasedReply);
			}
			SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundBuy, false);
		}
		else if (!silentRestore)
		{
			Hide(true);
			SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundBuy, false);
		}
	}

	/// <summary>
	/// Clears the wait panel and the purchase and silent-restore flags, whether or not a purchase
	/// succeeded.
	/// </summary>
	public void FinishThePurchase()
	{
		StopWaiting();
		if (didFinishPurchase)
		{
			didFinishPurchase = false;
		}
		attemptingPurchase = false;
		silentRestore = false;
	}

	/// <summary>
	/// Returns the same product id as IAP_PREMIUM.
	/// </summary>
	public string GetPurchaseItem()
	{
		return "premium";
	}

	/// <summary>
	/// There are three outcomes. When the build check is true, the game leaves fullscreen and opens
	/// a web page. With no network, a message box says so. Otherwise, unless a purchase is already
	/// pending, the flag and wait panel are set and the platform purchase starts.
	/// </summary>
	public void PurchasePremium()
	{
		if (Globals.IsMahjongEpic2Build())
		{
			if (Screen.fullScreen)
			{
				Screen.fullScreen = false;
			}
			Application.OpenURL("http://www.studio.example/redirect.php?f=PL-ME0GB&t=HP-ME");
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("internet unavailable"), Globals.TextManager.GetText("OK"), string.Empty, string.Empty);
		}
		else if (!attemptingPurchase)
		{
			Debug.Log("Attempting purchase.");
			attemptingPurchase = true;
			StartWaiting(Globals.TextManager.GetText("please wait"));
			Globals.ThePlatform.StartIAPurchase();
		}
	}

	public void MessageBoxPurchasedReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		Hide(true);
	}

	/// <summary>
	/// Spins the wait sprite one full turn per second about the negative z axis, scaled by frame
	/// time so the speed does not depend on frame rate.
	/// </summary>
	private void Update()
	{
		if (RotatingWaiting && TransformSpriteWaiting != null)
		{
			TransformSpriteWaiting.Rotate(-Vector3.forward * 360f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Only CONFIRM is handled; any other result does nothing. A key accepted by
	/// Globals.CutVerticalPlane clears the demo timer, is stored with HasExpired cleared, and
	/// counts as a new purchase. A rejected key shows an error box.
	/// </summary>
	public void MessageBoxKeyReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			if (Globals.CutVerticalPlane(SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text))
			{
				Globals.DemoTimer = null;
				Globals.TheOptions.RegistrationKey = SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text;
				Globals.TheOptions.HasExpired = false;
				PurchaseWasSuccessful(false);
			}
			else
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("KEY WRONG"), Globals.TextManager.GetText("OK"), string.Empty, string.Empty);
			}
		}
	}
}
