/*
 * Runs the right-hand options panel. OnShow copies the saved options into the scrollbars, toggles
 * and language label. OnHide writes the toggles back and saves, and the volume scrollbars apply
 * their changes live while being dragged. Start first destroys the widgets the current build does
 * not offer and leaves their fields null, and later methods test that null. Background and tileset
 * picks are routed through here: a background comes from resources or from an asset bundle, and
 * when the bundle is not cached the network type decides whether to start, ask or refuse. The
 * language button steps through a fixed ring and refreshes every localized view.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionsBehaviour : NorvitiaPanel {

    /// <summary>
    /// Both scrollbars feed the options through MusicOnScroll and SoundOnScroll while this panel is
    /// enabled.
    /// </summary>
    public tk2dUIScrollbar ScollBarMusic;
    public tk2dUIScrollbar ScollBarSound;
    public tk2dUIToggleControl ToggleShadows;
    public tk2dUIToggleControl ToggleTime;

    /// <summary>
    /// Shows the current language's own name; it is rewritten in OnShow and after each
    /// ButtonLanguage press.
    /// </summary>
    public tk2dTextMesh LabelButtonLanguage;

    public tk2dTextMesh LabelSound;
    public tk2dTextMesh LabelMusic;

    /// <summary>
    /// GoMoreGames and GoDownloadHD are destroyed in Start on builds that do not offer them, and
    /// are null from then on.
    /// </summary>
    public GameObject GoMoreGames;
    public GameObject GoDownloadHD;

    /// <summary>
    /// These checkbox items and colliders are resized together by UpdateUiElements.
    /// </summary>
    public tk2dUIItem ItemCheckboxTime;
    public BoxCollider ColliderCheckboxTime;
    public tk2dUIItem ItemCheckboxShadows;
    public BoxCollider ColliderCheckboxShadows;
    public tk2dUIItem ItemCheckboxFullscreen;
    public BoxCollider ColliderCheckboxFullscreen;
    /// <summary>
    /// Null on any build that is not a standalone PC build, and methods below use that null to mean
    /// there is no fullscreen option.
    /// </summary>
    public GameObject GoCheckboxFullscreen;

    public GuiAnchor GuiAnchorButtons;

    public tk2dUIToggleControl ToggleFullscreen;

    /// <summary>
    /// The items whose SpriteSelected highlight is on; picking the same item again only closes the
    /// menu.
    /// </summary>
    public BackgroundItem CurrentBackgroundItem;
    public TilesetItem CurrentTilesetItem;

    /// <summary>
    /// Holds the background between the YES_NO download question and MessageBoxBackgroundReply,
    /// which downloads it.
    /// </summary>
    public BackgroundItem AskBackgroundItem;

    /// <summary>
    /// The list searched by FindBackgroundItem.
    /// </summary>
    public List<BackgroundItem> ListBackgroundItems;

    public override Transform GetPanelTransform() {
        return SceneMain.Instance.TransformPanelRightOptions;
    }

    public override PANEL_TYPE GetPanelType() {
        return NorvitiaPanel.PANEL_TYPE.RIGHT;
    }

    void Start() {
        // Trims the panel by build type before UpdateUiElements runs, so that sizing skips a
        // fullscreen checkbox that has already been removed.
        if (!Globals.IsStandalonePcBuild()) {
            Destroy(GoCheckboxFullscreen);
            GoCheckboxFullscreen = null;
        }
        else {
            // The button anchor moves by -34 on y only when the fullscreen checkbox stays, and
            // Setup is called again so the new offset takes effect.
            GuiAnchorButtons.anchorOffset.y -= 34;
            GuiAnchorButtons.Setup();
        }

        if (Globals.IsPortalBuild()) {
            Destroy(GoMoreGames);
            GoMoreGames = null;
        }

        // The HD download is kept only on HD devices that are not already running 4x.
        if (!Globals.IsHdDevice() || Globals.Is4x) {
            Destroy(GoDownloadHD);
            GoDownloadHD = null;
        }

        UpdateUiElements();
    }

    public override void OnShow() {
        // Update the UI
        ScollBarMusic.Value = Globals.TheOptions.MusicVolume;
        ScollBarSound.Value = Globals.TheOptions.SoundVolume;
        ToggleShadows.IsOn = Globals.TheOptions.DarkenLockedTiles;
        ToggleTime.IsOn = Globals.TheOptions.ShowTime;
        LabelButtonLanguage.text = Globals.TextManager.GetText("LANGUAGENAME");
        LabelButtonLanguage.Commit();
        // ToggleFullscreen is set only when its checkbox still exists, and it is read from the
        // real screen state, not from the options.
        if (GoCheckboxFullscreen != null) {
            ToggleFullscreen.IsOn = Screen.fullScreen;
        }

        // Once a game service has signed in, the login button is destroyed and the reference is
        // cleared, so other code sees it as gone; the null check covers a button that was removed
        // on an earlier show.
        if (NorvitiaPlatform.hasAuthenticatedGameService) {
            if (SceneMain.Instance.GoButtonGooglePlayLogin != null) {
                Destroy(SceneMain.Instance.GoButtonGooglePlayLogin);
            }
            SceneMain.Instance.GoButtonGooglePlayLogin = null;
        }
    }

    public override void OnHide() {
        // Update the game
        bool wasDarkenLockedTiles = Globals.TheOptions.DarkenLockedTiles;
        Globals.TheOptions.DarkenLockedTiles = ToggleShadows.IsOn;
        Globals.TheOptions.ShowTime = ToggleTime.IsOn;
        // Saves once on hide; the volume values set while scrolling are stored in the same options
        // object and are saved here too.
        Globals.TheSavegame.Save(true);

        if (wasDarkenLockedTiles != Globals.TheOptions.DarkenLockedTiles) {
            SceneMain.Instance.TheBoard.UpdateTilesetStates();
        }

        // The on-screen timer follows ShowTime straight away, with no restart needed.
        SceneMain.Instance.TextTime.gameObject.SetActive(Globals.TheOptions.ShowTime);
    }

    #region OnEnableDisable
    void OnEnable() {
        // Handlers are added in OnEnable and removed in OnDisable, so repeated show and hide
        // cycles never stack duplicate subscriptions.
        ScollBarMusic.OnScroll += MusicOnScroll;
        ScollBarSound.OnScroll += SoundOnScroll;
    }

    void OnDisable() {
        ScollBarMusic.OnScroll -= MusicOnScroll;
        ScollBarSound.OnScroll -= SoundOnScroll;
    }
    #endregion

    #region UI Methods
    private void UpdateUiElements() {
        // Each checkbox collider is first fitted to its item, then widened by 15 and given a fixed
        // height of 32 and a thin depth of 0.02; this runs again after a language change because
        // label widths change.
        Globals.FixColliderBounds(ItemCheckboxTime);
        ColliderCheckboxTime.size = new Vector3(ColliderCheckboxTime.size.x + 15, 32, 0.02f);
        Globals.FixColliderBounds(ItemCheckboxShadows);
        ColliderCheckboxShadows.size = new Vector3(ColliderCheckboxShadows.size.x + 15, 32, 0.02f);
        if (GoCheckboxFullscreen != null) {
            Globals.FixColliderBounds(ItemCheckboxFullscreen);
            ColliderCheckboxFullscreen.size = new Vector3(ColliderCheckboxFullscreen.size.x + 15, 32, 0.02f);
        }

    }

    void MusicOnScroll(tk2dUIScrollbar scrollbar) {
        // Values under 0.05 snap to silence: 0.04 gives 0 and 0.05 stays 0.05. The music player
        // then reads the new volume from the options.
        Globals.TheOptions.MusicVolume = scrollbar.Value >= 0.05f ? scrollbar.Value : 0;
        SceneMain.Instance.TheMusicPlayer.UpdateVolume();
    }

    void SoundOnScroll(tk2dUIScrollbar scrollbar) {
        Globals.TheOptions.SoundVolume = scrollbar.Value >= 0.05f ? scrollbar.Value : 0;
        // Sound volume is pushed directly onto the tk2d UI audio source rather than through a
        // player update.
        tk2dUIAudioManager.Instance.audioSrc.volume = Globals.TheOptions.SoundVolume;
    }
    #endregion

    #region Backgrounds

    // Search all our background items for a particular background name.
    public BackgroundItem FindBackgroundItem(string background) {
        for (int i = 0; i < ListBackgroundItems.Count; i++) {
            BackgroundItem bitem = ListBackgroundItems[i];
            // The match ignores case, so "Forest" finds "forest". The first match is returned, and
            // null when there is none.
            if (bitem.Background.ToLower() == background.ToLower()) {
                return bitem;
            }
        }
        return null;
    }


    public void SelectedBackground(BackgroundItem background) {
        // Picking the active background again only closes the menu.
        if (CurrentBackgroundItem == background) {
            SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
            return;
        }

        // A premium background is refused unless KulKar is set; the reply handler can lead on to
        // the upgrade screen.
        if (background.IsPremium && !Globals.TheOptions.KulKar) {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("background premium"), Globals.TextManager.GetText("OK"), "", "", MessageBoxBackgroundPremiumReply);
            return;
        }

        // is this an asset bundle?
        if (background.IsAssetBundle) {
            // is it cached?
            if (!background.IsAssetBundleCached()) {
                // Outside portal builds, an uncached bundle with no network gets a message and
                // nothing more.
                if (!Globals.IsPortalBuild() && Application.internetReachability == NetworkReachability.NotReachable) {
                    SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("background no internet"), Globals.TextManager.GetText("OK"), "", "", null);
                    return;
                }

                // Portal builds and mobile data start the download at once with no question; the
                // progress popup appears only outside portal builds.
                if (Globals.IsPortalBuild() || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
                    SceneMain.Instance.IsDownloadingAssetBundleBackground = true;
                    if (!Globals.IsPortalBuild()) {
                        SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background downloading"), "progress", true, true, null);
                    }
                    StartDownloadingAssetBundleBackground(background);
                    SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
                    return;
                }

                // On a local area network outside portal builds, the user is asked first and the
                // item is parked in AskBackgroundItem for the reply.
                if (!Globals.IsPortalBuild() && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
                    AskBackgroundItem = background;
                    SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("background ask download"), Globals.TextManager.GetText("Yes"), Globals.TextManager.GetText("No"), "", MessageBoxBackgroundReply);
                    return;
                }
            }
            else {
                // A cached bundle goes through the same loader call, but without the downloading
                // flag, popup or menu close.
                StartDownloadingAssetBundleBackground(background);
                return;
            }

        }
        else {
            // Built-in backgrounds are applied at once.
            SelectLoadedBackground(background);
        }
    }

    public void MessageBoxBackgroundPremiumReply(MessageBoxBehaviour.MSGBOX_RESULT result) {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
            SceneMain.Instance.TheGameMenuBehaviour.ButtonUpgrade();
        }
    }

    public void MessageBoxBackgroundReply(MessageBoxBehaviour.MSGBOX_RESULT result) {
        // On confirm this does the same as the mobile-data branch, using the background parked in
        // AskBackgroundItem.
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
            SceneMain.Instance.IsDownloadingAssetBundleBackground = true;
            SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background downloading"), "progress", true, true, null);
            StartDownloadingAssetBundleBackground(this.AskBackgroundItem);
            SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
        }
    }

    public void StartDownloadingAssetBundleBackground(BackgroundItem background) {
        // Only records the item, the URL as a key and the bundle handle on SceneMain; nothing here
        // applies the background.
        string url = Globals.GetAssetBundleUrl(background.Background);
        SceneMain.Instance.LoadingAssetBundleBackgroundItem = background;
        SceneMain.Instance.LoadingAssetBundleBackgroundKey = url;
        SceneMain.Instance.LoadingAssetBundleBackground = AssetBundleManager.GetAssetBundle(url);
    }

    public void SelectLoadedBackground(BackgroundItem background) {
        // Moves the selection highlight, stores the name in the options, then loads from the
        // bundle or from resources by name.
        if (CurrentBackgroundItem != null) {
            CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(false);
        }
        CurrentBackgroundItem = background;
        CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(true);

        Globals.TheOptions.Background = background.Background;

        if (background.IsAssetBundle) {
            SceneMain.Instance.LoadBackgroundFromAssetBundle();
        }
        else {
            SceneMain.Instance.LoadBackgroundFromResource(background.Background);
        }

        // The menu is closed only while it is showing, because this can also run when the panel is
        // not open.
        if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == PANEL_STATE.SHOWING) {
            SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
        }

    }
    #endregion

    #region Tilesets

    public void SelectedTileset(TilesetItem tileset) {
        // Works like the background pick, but tilesets always load straight away and always close
        // the menu.
        if (CurrentTilesetItem == tileset) {
            SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
            return;
        }
        if (CurrentTilesetItem != null) {
            CurrentTilesetItem.SpriteSelected.gameObject.SetActive(false);
        }
        CurrentTilesetItem = tileset;
        CurrentTilesetItem.SpriteSelected.gameObject.SetActive(true);

        Globals.TheOptions.Tileset = tileset.Tileset;

        SceneMain.Instance.LoadTileset(tileset.Tileset);
        SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
    }
    #endregion

    public void CheckedFullscreen() {
        // Flips the real screen mode instead of reading the checkbox, so the two stay linked only
        // through OnShow.
        Screen.fullScreen = !Screen.fullScreen;
    }

    #region Language

    public void ButtonLanguage() {
        // Steps through a fixed ring: Danish, English, Finnish, French, German, Italian, Japanese,
        // Norwegian, Brazil Portuguese, American Spanish, Swedish, then back to Danish. Any
        // language outside the switch moves to English.
        Globals.GAME_LANGUAGE_TYPE nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
        switch (Globals.GameLanguage) {
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
                break;
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
                nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
                break;
        }
        // The order matters: the enum is set first, then stored as a string, applied, and the
        // texts reloaded before any label reads them.
        Globals.GameLanguage = nextLanguage;
        Globals.TheOptions.Language = Globals.GetLanguageString();
        Globals.SetGameLanguage();
        Globals.TextManager.Refresh();
        Globals.ReplacePcBuildText();

        LabelButtonLanguage.text = Globals.TextManager.GetText("LANGUAGENAME");
        LabelButtonLanguage.Commit();

        // After the texts change, every localized view is updated and several screens reset their
        // fonts.
        Globals.UpdateAllLocalizedText();
        SceneMain.Instance.ResizedWindow();
        SceneMain.Instance.TheGameMenuBehaviour.SetFont();
        SceneMain.Instance.TheFinishedBehaviour.SetFont();
        SceneMain.Instance.TheBoardList.SetFont();
        SceneMain.Instance.TheUpgradeBehaviour.SetFont();

        // Checkbox hit areas are fitted again because the new label widths differ.
        UpdateUiElements();
    }
    #endregion

    #region More Games / HD Download
    private void ButtonCredits() {
        SceneMain.Instance.TheCreditsBehaviour.Activate();
    }

    private void ButtonHelp() {
        SceneMain.Instance.TheHelpBehaviour.Activate();
    }

    private void ButtonMoreGames() {
        // Opens the Mac App Store page on that platform and a web page elsewhere, and logs the tap
        // either way.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore) {
            Application.OpenURL("macappstore://itunes.apple.com/artist/studio-apps/id000000000?mt=12");
        }
        else {
            Application.OpenURL("http://www.studio-apps.example/macgames/");
        }
        SceneMain.Instance.FlurryLogEvent("Tapped - More Games");
    }

    public void ButtonDownloadHD() {
        // No network shows a message; mobile data starts at once; a local area network asks first,
        // outside portal builds only.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("INTERNET UNAVAILABLE"), Globals.TextManager.GetText("OK"), "", "", null);
            return;
        }

        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
            StartHdDownload();
            return;
        }

        if (!Globals.IsPortalBuild() && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("ASK DOWNLOAD HD"), Globals.TextManager.GetText("Yes"), Globals.TextManager.GetText("No"), "", MessageBoxDownloadHdReply);
        }
    }

    private void StartHdDownload() {
        // The completion and error callbacks are assigned before Setup(true) starts the download,
        // so neither can be missed.
        Globals.TheAssetDownloadManager.OnDownloadComplete = OnHdDownloadCompleted;
        Globals.TheAssetDownloadManager.OnDownloadError = OnHdDownloadError;
        Globals.TheAssetDownloadManager.Setup(true);

        SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("DOWNLOADING HD"), "progress", true, true, null);

        if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == PANEL_STATE.SHOWING) {
            SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
        }
    }

    void OnHdDownloadCompleted() {
        // The OK reply goes to MessageBoxHdReply, which quits the app.
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("FINISHED DOWNLOADING HD"), Globals.TextManager.GetText("OK"), "", "", MessageBoxHdReply);
    }

    void OnHdDownloadError(string error) {
        SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("ERROR DOWNLOADING HD"), "progress", true, true, null);
    }

    public void MessageBoxDownloadHdReply(MessageBoxBehaviour.MSGBOX_RESULT result) {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
            StartHdDownload();
        }
    }

    public void MessageBoxHdReply(MessageBoxBehaviour.MSGBOX_RESULT result) {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {

            // Blacks out the screen, puts the background back to the default, and quits 0.1 s
            // later through Invoke. The string "WaitAndQuit" must match the method name.
            SceneMain.Instance.MakeScreenBlack();
            Globals.TheOptions.Background = Globals.OPTION_DEFAULT_BACKGROUND;
            Invoke("WaitAndQuit", 0.1f);
        }
    }

    void WaitAndQuit() {
        Application.Quit();
    }

    #endregion
}
