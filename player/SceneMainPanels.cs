/*
 * Builds every SceneMain panel under the camera's anchor and wires each created object into fields
 * of SceneMain or of the panel's behaviour. It relies on the static main, mainGo and anchor, and
 * on SceneKit.Font, all set in Build before BuildPanels is called. Panels start inactive, parked
 * at HIDDEN_Y, except the title screen, which starts at y 0; each panel's z stacks it against the
 * others. Right panels share RightPanel, which makes a background sprite as the panel's first
 * child, and several builders fetch it again with GetChild(0). Button names that repeat across
 * panels get a prefix such as "Menu." so GamePlayer's click, which takes the first active object
 * of a name, can reach each one.
 */
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;
using H = GuiAnchor.AnchorHorizontal;
using V = GuiAnchor.AnchorVertical;

/// <summary>SceneMain's panels: the game menu on the left, the right panels, and the pop-ups.</summary>
public static partial class SceneMainBuilder
{
	/// <summary>
	/// Right panels shift their content by half the left menu's width. For a menu of width W on a
	/// 1024-wide screen, a background 1024 − W wide centred at W/2 spans from −512 + W to 512,
	/// starting just where the menu ends.
	/// </summary>
	const float RIGHT_X = SceneMain.LEFT_MENU_WIDTH / 2f;

	/// <summary>Backgrounds offered in the options: ScBackground-01..06 from Resources (05 and 06 premium), 07 and 08 from asset bundles.</summary>
	static readonly string[] Backgrounds = { "ScBackground-01", "ScBackground-02", "ScBackground-03", "ScBackground-04", "ScBackground-05", "ScBackground-06", "ScBackground-07", "ScBackground-08" };
	/// <summary>
	/// Seven tilesets, each given a TilesetItem in the options panel.
	/// </summary>
	static readonly string[] Tilesets = { "classic", "classic2", "classic3", "classic4", "flags", "alphabet", "colors" };

	static void BuildPanels()
	{
		BuildGameMenu();
		BuildBoardList();
		BuildGoalList();
		BuildOptions();
		BuildUpgrade();
		BuildCredits();
		BuildHelp();
		BuildFriends();
		BuildStartup();
		BuildNoMoreMatches();
		BuildFinished();
		BuildStars();
		BuildPopups();
		BuildMessageBox();
	}

	/// <summary>An inactive panel parked at HIDDEN_Y (shown panels slide in from their edge).</summary>
	static GameObject Panel(string name, float z, float y = NorvitiaPanel.HIDDEN_Y)
	{
		// The camera sits at z −100 and the anchor brings its children back to 0, so a more
		// negative z is nearer the camera; the message box at −40 covers a pop-up at −36.
		return Go(name, anchor, 0f, y, z, false);
	}

	/// <summary>A right panel: covers the screen right of the game menu.</summary>
	static T RightPanel<T>(string name, out Transform t, float z = Z_RIGHT, float y = NorvitiaPanel.HIDDEN_Y) where T : NorvitiaPanel
	{
		GameObject go = Panel(name, z, y);
		t = go.transform;
		// Created at local z 2, behind the panel's content, and before any other child, so it
		// stays child 0 for the GetChild(0) lookups; adding a child ahead of it would break them.
		ScreenSprite("Background", t, 2f, PanelColor, SceneMain.LEFT_MENU_WIDTH, RIGHT_X);
		return go.AddComponent<T>();
	}

	/// <summary>A child kept at the top of the right panel's area, y below the top edge.</summary>
	static Transform Top(Transform panel, float y)
	{
		GameObject go = Go("Top", panel);
		// Anchors to the top centre, shifted right by RIGHT_X; a negative y moves the child down
		// from the top edge.
		Anchor(go, H.Center, V.Upper, RIGHT_X, y);
		return go.transform;
	}

	/// <summary>A vertical list with its scrollbar at the right edge, top y below the screen's top.</summary>
	static tk2dUIScrollableArea List(Transform panel, float y, out tk2dUIScrollbar bar)
	{
		bar = Scrollbar("Scrollbar", panel, 0f, 0f, 700f, true);
		GuiAnchor barAnchor = Anchor(bar.gameObject, H.Right, V.Upper, -15f, y);
		barAnchor.tk2dUIScrollbar = bar;
		// For y = −40 this subtract is 50, the list's top offset plus 10.
		barAnchor.tk2dUIScrollbarScrollBarLengthSubtract = -y + 10f;
		// The area hangs from the Top point, because ScrollArea centres its 760 by 720 collider
		// half its height below that point.
		tk2dUIScrollableArea area = ScrollArea("List", Top(panel, y), 760f, 720f, bar);
		return area;
	}

	static void BuildGameMenu()
	{
		GameObject go = Panel("PanelLeftGameMenu", Z_LEFT);
		main.TransformPanelLeftGameMenu = go.transform;
		GameMenuBehaviour menu = go.AddComponent<GameMenuBehaviour>();
		main.TheGameMenuBehaviour = menu;
		tk2dSlicedSprite back = Sliced("Background", go.transform, 0f, 0f, 2f, SceneMain.LEFT_MENU_WIDTH, 768f, PanelColor);
		GuiAnchor backAnchor = Anchor(back.gameObject, H.Left, V.Middle, RIGHT_X);
		backAnchor.slicedSprite = back;
		backAnchor.slicedSpriteSubtractDimensions = new Vector2(-1f, 0f);

		List<tk2dTextMesh> labels = new List<tk2dTextMesh>();
		// Arguments are object name, method sent to the menu object, and text ID; the "Menu."
		// prefixes keep these names apart from the Upgrade, NoMoreMatches and Finished buttons
		// that send the same methods.
		menu.SpriteButtonBoards = MenuButton(menu, "Menu.ButtonBoards", "ButtonBoards", "boards", labels).sprite;
		menu.SpriteButtonOptions = MenuButton(menu, "ButtonOptions", "ButtonOptions", "options", labels).sprite;
		menu.SpriteButtonGoals = MenuButton(menu, "ButtonGoals", "ButtonGoals", "goals", labels).sprite;
		UiButton upgrade = MenuButton(menu, "Menu.ButtonUpgrade", "ButtonUpgrade", "upgrade", labels);
		menu.GoButtonUpgrade = upgrade.go;
		menu.SpriteButtonUpgrade = upgrade.sprite;
		UiButton friends = MenuButton(menu, "ButtonFriends", "ButtonFriends", "friends", labels);
		menu.GoButtonFriends = friends.go;
		menu.SpriteButtonFriends = friends.sprite;
		// The shuffle button is kept in no field; only its anchor in ListButtons and its label
		// reach the menu behaviour.
		MenuButton(menu, "Menu.ButtonShuffle", "ButtonShuffle", "shuffle", labels);
		menu.GoButtonExit = MenuButton(menu, "ButtonExit", "ButtonExit", "EXIT", labels).go;
		// Close is the one button here that is not added through MenuButton, so it is missing from
		// ListButtons and LabelButtons.
		UiButton close = Button("ButtonClose", go.transform, 0f, 0f, go, "ButtonClose", null, SceneMain.LEFT_MENU_WIDTH, 44f);
		Anchor(close.go, H.Left, V.Lower, RIGHT_X, 30f);
		// Labels are collected in creation order, so LabelButtons[i] belongs to the button whose
		// anchor is ListButtons[i].
		menu.LabelButtons = labels.ToArray();
	}

	static UiButton MenuButton(GameMenuBehaviour menu, string name, string method, string textId, List<tk2dTextMesh> labels)
	{
		UiButton b = Button(name, menu.transform, 0f, 0f, menu.gameObject, method, textId, SceneMain.LEFT_MENU_WIDTH, 44f);
		b.sprite.color = GameMenuBehaviour.COLOR_NOTACTIVE;
		// Every menu button gets the same anchor offset, half the menu width in from the left and
		// 22 below the top.
		menu.ListButtons.Add(Anchor(b.go, H.Left, V.Upper, RIGHT_X, -22f));
		labels.Add(b.label);
		return b;
	}

	static void BuildBoardList()
	{
		Transform t;
		BoardList list = RightPanel<BoardList>("PanelRightBoards", out t);
		main.TransformPanelRightBoards = t;
		main.TheBoardList = list;
		// The background made by RightPanel, fetched back as child 0.
		list.SpriteBackground = t.GetChild(0).GetComponent<tk2dSlicedSprite>();

		Transform top = Top(t, -20f);
		// Three 160-wide buttons at −170, 0 and 170 leave 10-pixel gaps; each filter's method name
		// doubles as its object name.
		UiButton all = FilterButton(list, top, "ButtonListAll", -170f, "list all", out list.SpriteSelectedButtonListAll);
		UiButton finished = FilterButton(list, top, "ButtonListFinished", 0f, "list finished", out list.SpriteSelectedButtonListFinished);
		UiButton unfinished = FilterButton(list, top, "ButtonListUnfinished", 170f, "list unfinished", out list.SpriteSelectedButtonListUnfinished);
		list.SpriteButtonListAll = all.sprite;
		list.SpriteButtonListFinished = finished.sprite;
		list.SpriteButtonListUnfinished = unfinished.sprite;
		list.LabelButtons = new[] { all.label, finished.label, unfinished.label };

		list.ScrollableArea = List(t, -BoardList.LIST_OFFSET, out list.Scrollbar);
		// Shifted down half a row, so a row placed at local y 0 has its top edge at the top of the
		// content.
		list.TransformListParent = Go("Rows", list.ScrollableArea.contentContainer.transform, 0f, -BoardList.ITEM_HEIGHT / 2f).transform;

		GameObject row = Prefab("BoardItem");
		BoardItem item = row.AddComponent<BoardItem>();
		// The collider is 2 pixels shorter than the row's ITEM_HEIGHT background.
		item.uiItem = Item(row, 760f, BoardList.ITEM_HEIGHT - 2f);
		item.SpriteBackground = Sliced("Background", row.transform, 0f, 0f, 0.5f, 760f, BoardList.ITEM_HEIGHT, BoardList.ITEM_UNSELECTED_1);
		item.SpriteBoard = Sprite("Board", row.transform, -340f, 0f, "info");
		item.TextBoardNumber = Label("Number", row.transform, -200f, 0f);
		item.SpriteClock = Sprite("Clock", row.transform, 40f, 0f, "clock");
		item.TextBestTime = Label("BestTime", row.transform, 110f, 0f);
		item.SpriteStar1 = Sprite("Star1", row.transform, 220f, 0f, "star-list-off");
		item.SpriteStar2 = Sprite("Star2", row.transform, 260f, 0f, "star-list-off");
		item.SpriteStar3 = Sprite("Star3", row.transform, 300f, 0f, "star-list-off");
		// The row is a prefab, an inactive object outside the scene, for the list to clone.
		list.PrefabBoardItem = row.transform;
	}

	/// <summary>A list filter button: its sprite shows when the filter is not chosen, the red one when it is.</summary>
	static UiButton FilterButton(BoardList list, Transform parent, string method, float x, string textId, out tk2dBaseSprite selected)
	{
		UiButton b = Button(method, parent, x, 0f, list.gameObject, method, textId);
		// The out parameter writes straight into the BoardList field; the sprite covers the
		// button's whole 160 by 40 area in COLOR_ACTIVE.
		selected = Sliced("Selected", b.go.transform, 0f, 0f, 0.1f, 160f, 40f, BoardList.COLOR_ACTIVE);
		return b;
	}

	static void BuildGoalList()
	{
		Transform t;
		GoalList goals = RightPanel<GoalList>("PanelRightGoals", out t);
		main.TransformPanelRightGoals = t;
		main.TheGoalList = goals;
		goals.SpriteBackground = t.GetChild(0).GetComponent<tk2dSlicedSprite>();
		goals.ScrollableArea = List(t, -GoalList.LIST_OFFSET, out goals.Scrollbar);
		goals.ColliderScrollableArea = goals.ScrollableArea.GetComponent<BoxCollider>();
		goals.TransformListParent = Go("Rows", goals.ScrollableArea.contentContainer.transform, 0f, -GoalList.ITEM_HEIGHT / 2f).transform;

		GameObject row = Prefab("GoalItem");
		GoalItem item = row.AddComponent<GoalItem>();
		// Goal rows get no UI item, so unlike board rows they take no clicks.
		item.SpriteBackground = Sliced("Background", row.transform, 0f, 0f, 0.5f, 760f, GoalList.ITEM_HEIGHT, GoalList.ITEM_UNSELECTED_1);
		item.SpriteObtained = Sprite("Obtained", row.transform, -350f, 0f, "check");
		item.LabelGoalDescription = Label("Description", row.transform, -60f, 10f);
		item.LabelGoalDescription.wordWrapWidth = 480;
		item.LabelGoalReward = Label("Reward", row.transform, 280f, 10f);
		item.LabelGoalProgress = Label("Progress", row.transform, 280f, -14f);
		goals.PrefabGoalItem = row.transform;
	}

	static void BuildOptions()
	{
		Transform t;
		OptionsBehaviour options = RightPanel<OptionsBehaviour>("PanelRightOptions", out t);
		main.TransformPanelRightOptions = t;
		main.TheOptionsBehaviour = options;
		GameObject go = options.gameObject;
		Transform top = Top(t, -40f);

		options.LabelSound = Label("LabelSound", top, -300f, 0f, "sound");
		options.ScollBarSound = Scrollbar("ScrollbarSound", top, -180f, 0f, 300f, false);
		options.LabelMusic = Label("LabelMusic", top, -300f, -50f, "music");
		options.ScollBarMusic = Scrollbar("ScrollbarMusic", top, -180f, -50f, 300f, false);
		// Shadows and time send no message; only the fullscreen box also sends CheckedFullscreen
		// to the options object.
		options.ToggleShadows = Checkbox("CheckboxShadows", top, -340f, -100f, "darken locked tiles", null, null);
		options.ItemCheckboxShadows = options.ToggleShadows.uiItem;
		// Item added this BoxCollider beside the UI item, so GetComponent finds it.
		options.ColliderCheckboxShadows = options.ItemCheckboxShadows.GetComponent<BoxCollider>();
		options.ToggleTime = Checkbox("CheckboxTime", top, -340f, -140f, "show time", null, null);
		options.ItemCheckboxTime = options.ToggleTime.uiItem;
		options.ColliderCheckboxTime = options.ItemCheckboxTime.GetComponent<BoxCollider>();
		options.ToggleFullscreen = Checkbox("CheckboxFullscreen", top, -340f, -180f, "fullscreen", go, "CheckedFullscreen");
		options.ItemCheckboxFullscreen = options.ToggleFullscreen.uiItem;
		options.ColliderCheckboxFullscreen = options.ItemCheckboxFullscreen.GetComponent<BoxCollider>();
		options.GoCheckboxFullscreen = options.ToggleFullscreen.gameObject;

		Label("LabelBackgrounds", top, -300f, -240f, "backgrounds");
		options.ListBackgroundItems = new List<BackgroundItem>();
		for (int i = 0; i < Backgrounds.Length; i++)
		{
			// Eight thumbnails 105 apart from x −300, so the last sits at −300 + 7 × 105 = 435.
			GameObject b = Go(Backgrounds[i], top, -300f + i * 105f, -300f);
			BackgroundItem item = b.AddComponent<BackgroundItem>();
			item.Background = Backgrounds[i];
			// Indices 4 and 5 are ScBackground-05 and 06, and 6 and 7 are 07 and 08.
			item.IsPremium = i == 4 || i == 5;
			item.IsAssetBundle = i >= 6;
			item.uiItem = Item(b, 100f, 75f);
			item.SpriteSelected = Sliced("Selected", b.transform, 0f, 0f, 0.3f, 104f, 79f, BoardList.COLOR_ACTIVE);
			// The download and lock icons share one spot at the thumbnail's lower right.
			item.SpriteDownload = Sprite("Download", b.transform, 30f, -20f, "download");
			item.SpriteLock = Sprite("Lock", b.transform, 30f, -20f, "lock");
			options.ListBackgroundItems.Add(item);
		}

		Label("LabelTilesets", top, -300f, -370f, "tilesets");
		for (int i = 0; i < Tilesets.Length; i++)
		{
			// Seven items from x −300 to 330; unlike backgrounds, tileset items go into no list on
			// the options behaviour.
			GameObject b = Go("Tileset-" + Tilesets[i], top, -300f + i * 105f, -420f);
			TilesetItem item = b.AddComponent<TilesetItem>();
			item.Tileset = Tilesets[i];
			item.uiItem = Item(b, 100f, 60f);
			item.SpriteSelected = Sliced("Selected", b.transform, 0f, 0f, 0.3f, 104f, 64f, BoardList.COLOR_ACTIVE);
		}

		GameObject buttons = Go("Buttons", t);
		// The button row sits 60 above the bottom, centred in the right area.
		options.GuiAnchorButtons = Anchor(buttons, H.Center, V.Lower, RIGHT_X, 60f);
		UiButton language = Button("ButtonLanguage", buttons.transform, -340f, 0f, go, "ButtonLanguage", "LANGUAGENAME");
		// A fixed "language" caption 36 above the button, whose own caption uses the
		// "LANGUAGENAME" text ID.
		Label("LabelLanguage", language.go.transform, 0f, 36f, "language");
		options.LabelButtonLanguage = language.label;
		Button("ButtonCredits", buttons.transform, -170f, 0f, go, "ButtonCredits", "credits");
		Button("ButtonHelp", buttons.transform, 0f, 0f, go, "ButtonHelp", "help");
		options.GoMoreGames = Button("ButtonMoreGames", buttons.transform, 170f, 0f, go, "ButtonMoreGames", "more games").go;
		// Five buttons 170 apart, from −340 to 340.
		options.GoDownloadHD = Button("ButtonDownloadHD", buttons.transform, 340f, 0f, go, "ButtonDownloadHD", "download hd").go;
	}

	/// <summary>A check box (a toggle on its item, with its caption to the right); a method, if given, is sent on each click too.</summary>
	static tk2dUIToggleControl Checkbox(string name, Transform parent, float x, float y, string textId, GameObject target, string method)
	{
		GameObject go = Go(name, parent, x, y);
		tk2dUIToggleControl toggle = go.AddComponent<tk2dUIToggleControl>();
		// With no method, Item stores an empty name, so a click sends nothing beyond the toggle's
		// own handling.
		toggle.uiItem = Item(go, 32f, 32f, target, method);
		// The toggle switches between the empty box for off and the check sprite for on.
		toggle.offStateGO = Sliced("Box", go.transform, 0f, 0f, 0.1f, 28f, 28f, Color.white).gameObject;
		toggle.onStateGO = Sprite("Check", go.transform, 0f, 0f, "check").gameObject;
		tk2dTextMesh label = Label("Label", go.transform, 24f, 0f, textId);
		// Left-anchored 24 to the right, so longer captions grow away from the box.
		label.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		return toggle;
	}

	static void BuildUpgrade()
	{
		Transform t;
		UpgradeBehaviour upgrade = RightPanel<UpgradeBehaviour>("PanelRightUpgrade", out t);
		main.TransformPanelRightUpgrade = t;
		main.TheUpgradeBehaviour = upgrade;
		GameObject go = upgrade.gameObject;
		tk2dSlicedSprite back = t.GetChild(0).GetComponent<tk2dSlicedSprite>();
		// The GuiAnchor that ScreenSprite put on the background.
		upgrade.AnchorBackground = back.GetComponent<GuiAnchor>();

		GameObject controls = Go("Controls", t);
		upgrade.AnchorControls = Anchor(controls, H.Center, V.Middle, RIGHT_X);
		upgrade.LabelHeader = Label("LabelHeader", controls.transform, 0f, 250f);
		upgrade.LabelMessage = Label("LabelMessage", controls.transform, 0f, 150f);
		upgrade.LabelMessage.wordWrapWidth = 700;

		// The Upgrade and Upsell groups both start inactive and share the same layout: a logo at
		// 30 and a button at −100.
		upgrade.GoUpgrade = Go("Upgrade", controls.transform, 0f, 0f, 0f, false);
		upgrade.SpriteUpgrade = Sprite("SpriteUpgrade", upgrade.GoUpgrade.transform, 0f, 30f, "logo");
		UiButton buy = Button("Upgrade.ButtonUpgrade", upgrade.GoUpgrade.transform, 0f, -100f, go, "ButtonUpgrade");
		upgrade.GoButtonUpgrade = buy.go;
		upgrade.LabelButtonUpgrade = buy.label;
		// The caption's text ID is chosen by a Globals build check when the scene is built.
		UiButton restore = Button("ButtonRestore", upgrade.GoUpgrade.transform, 0f, -210f, go, "ButtonRestore", Globals.IsMahjongEpic2Build() ? "button enter key" : "button restore");
		upgrade.GoButtonRestore = restore.go;

		upgrade.GoUpsell = Go("Upsell", controls.transform, 0f, 0f, 0f, false);
		upgrade.SpriteUpsell = Sprite("SpriteUpsell", upgrade.GoUpsell.transform, 0f, 30f, "logo");
		UiButton checkOut = Button("ButtonCheckOut", upgrade.GoUpsell.transform, 0f, -100f, go, "ButtonCheckOut", "button check out");

		UiButton cont = Button("ButtonContinue", controls.transform, 0f, -155f, go, "ButtonContinue");
		upgrade.GoButtonContinue = cont.go;
		upgrade.LabelButtonContinue = cont.label;
		// Buy and continue get no text ID, so their captions start empty instead of being filled
		// by a TextBehavior.
		upgrade.LabelButtons = new[] { buy.label, restore.label, checkOut.label, cont.label };

		upgrade.PanelWaiting = Go("PanelWaiting", t, 0f, 0f, -1f, false);
		// Positioned at RIGHT_X by hand because the waiting panel has no anchor of its own.
		upgrade.SpriteWaiting = Sprite("SpriteWaiting", upgrade.PanelWaiting.transform, RIGHT_X, 40f, "progress");
		upgrade.TransformSpriteWaiting = upgrade.SpriteWaiting.transform;
		upgrade.LabelWaiting = Label("LabelWaiting", upgrade.PanelWaiting.transform, RIGHT_X, -20f);
	}

	static void BuildCredits()
	{
		Transform t;
		CreditsBehaviour credits = RightPanel<CreditsBehaviour>("PanelRightCredits", out t);
		main.TransformPanelRightCredits = t;
		main.TheCreditsBehaviour = credits;
		credits.ScrollableArea = List(t, -40f, out credits.Scrollbar);
		// Content and visible lengths are both 700, so these lists start with nothing to scroll.
		credits.ScrollableArea.ContentLength = credits.ScrollableArea.VisibleAreaLength = 700f;
		Transform c = credits.ScrollableArea.contentContainer.transform;
		credits.LabelCreditsVersion = Label("LabelCreditsVersion", c, 0f, -30f);
		// Labels given text here keep it; the others start empty.
		credits.LabelCreditsUrl = Label("LabelCreditsUrl", c, 0f, -70f, null, "www.norvitia.com");
		credits.LabelCreditsCreated = Label("LabelCreditsCreated", c, 0f, -150f);
		credits.LabelCreditsNamesCreated = Label("LabelCreditsNamesCreated", c, 0f, -190f, null, Globals.COMPANY);
		credits.LabelCreditsArt = Label("LabelCreditsArt", c, 0f, -270f);
		credits.LabelCreditsNamesArt = Label("LabelCreditsNamesArt", c, 0f, -310f, null, Globals.COMPANY);
		credits.LabelCreditsMusic = Label("LabelCreditsMusic", c, 0f, -390f);
		credits.LabelCreditsNamesMusic = Label("LabelCreditsNamesMusic", c, 0f, -430f, null, Globals.COMPANY);
		credits.LabelCreditsMusicExtra = Label("LabelCreditsMusicExtra", c, 0f, -470f, null, Globals.COMPANY);
	}

	static void BuildHelp()
	{
		Transform t;
		HelpBehaviour help = RightPanel<HelpBehaviour>("PanelRightHelp", out t);
		main.TransformPanelRightHelp = t;
		main.TheHelpBehaviour = help;
		help.ScrollableArea = List(t, -40f, out help.Scrollbar);
		help.ScrollableArea.ContentLength = help.ScrollableArea.VisibleAreaLength = 700f;
		Transform c = help.ScrollableArea.contentContainer.transform;
		Label("LabelControls", c, 0f, -80f, "help controls").wordWrapWidth = 700;
		help.LabelStars = Label("LabelStars", c, 0f, -300f);
		help.LabelStars.wordWrapWidth = 700;
	}

	static void BuildFriends()
	{
		Transform t;
		FriendsBehaviour friends = RightPanel<FriendsBehaviour>("PanelRightFriends", out t);
		main.TransformPanelRightFriends = t;
		main.TheFriendsBehaviour = friends;
		GameObject go = friends.gameObject;

		// The login group starts active and the friends list group starts inactive.
		friends.GoLogin = Go("Login", t);
		Anchor(friends.GoLogin, H.Center, V.Middle, RIGHT_X);
		friends.LabelMessage = Label("LabelMessage", friends.GoLogin.transform, 0f, 80f);
		friends.LabelMessage.wordWrapWidth = 700;
		Button("ButtonLogin", friends.GoLogin.transform, 0f, -40f, go, "ButtonLogin", "login");

		friends.GoFriends = Go("Friends", t, 0f, 0f, 0f, false);
		friends.ScrollableArea = List(friends.GoFriends.transform, -FriendsBehaviour.LIST_OFFSET, out friends.Scrollbar);
		friends.ColliderScrollableArea = friends.ScrollableArea.GetComponent<BoxCollider>();
		friends.TransformListParent = Go("Rows", friends.ScrollableArea.contentContainer.transform, 0f, -FriendsBehaviour.ITEM_HEIGHT / 2f).transform;

		friends.GoIgnoreClicks = Go("IgnoreClicks", t, 0f, 0f, -2f, false);
		// An inactive 4000 by 4000 item, larger than any screen here, at z −2, in front of the
		// panel's content.
		Item(friends.GoIgnoreClicks, 4000f, 4000f);
		friends.TransformSpriteWaiting = Sprite("SpriteWaiting", t, RIGHT_X, 0f, "progress").transform;
		// At z −3, in front of the IgnoreClicks item.
		friends.TransformSpriteWaiting.SetZ(-3f);
		friends.TransformSpriteWaiting.gameObject.SetActive(false);
	}

	/// <summary>The title screen; on first launch it is shown in place with the blinking tutorial prompt.</summary>
	static void BuildStartup()
	{
		Transform t;
		// Given y 0 instead of HIDDEN_Y, so it starts in place, though still inactive like every
		// panel.
		StartupBehaviour startup = RightPanel<StartupBehaviour>("PanelRightStartup", out t, Z_STARTUP, 0f);
		main.TransformPanelRightStartup = t;
		main.TheStartupBehaviour = startup;
		GameObject title = Go("Title", t);
		startup.CenterGuiAnchor = Anchor(title, H.Center, V.Middle, RIGHT_X, 60f);
		startup.SpriteLogo = Sprite("SpriteLogo", title.transform, 0f, 120f, "logo");
		startup.SpriteTitle = Sprite("SpriteTitle", title.transform, 0f, 0f, "title");
		startup.SpriteTitle2 = Sprite("SpriteTitle2", title.transform, 0f, 0f, "title2");

		startup.ButtonTutorialMessage = Go("ButtonTutorialTouch", t, 0f, 0f, -1f, false);
		// A full-screen item that sends ButtonTutorialTouch to the title screen behaviour.
		Item(startup.ButtonTutorialMessage, 4000f, 4000f, startup.gameObject, "ButtonTutorialTouch");
		startup.LabelTutorialMessage = Label("LabelTutorialMessage", t, RIGHT_X, -200f, "tutorial touch");
		startup.LabelTutorialMessage.gameObject.SetActive(false);
		// A child of the prompt, so deactivating the prompt hides its shadow too; it sits 2 right,
		// 2 down and 0.1 behind.
		startup.LabelTutorialShadowMessage = Label("LabelTutorialShadowMessage", startup.LabelTutorialMessage.transform, 2f, -2f, "tutorial touch");
		startup.LabelTutorialShadowMessage.transform.SetZ(0.1f);
	}

	static void BuildNoMoreMatches()
	{
		// This panel gets no behaviour; its two buttons send straight to SceneMain.
		GameObject go = Panel("PanelNoMoreMatches", Z_NOMOREMATCHES);
		main.TransformPanelNoMoreMatches = go.transform;
		GameObject box = Go("Box", go.transform);
		Anchor(box, H.Center, V.Lower, 0f, 70f);
		Label("Label", box.transform, 0f, 25f, "no more matches");
		Button("NoMoreMatches.ButtonShuffle", box.transform, -90f, -25f, mainGo, "ButtonShuffle", "shuffle");
		Button("NoMoreMatches.ButtonRestart", box.transform, 90f, -25f, mainGo, "ButtonRestart", "restart");
	}

	static void BuildFinished()
	{
		GameObject go = Panel("PanelFinished", Z_FINISHED);
		main.TransformPanelFinished = go.transform;
		FinishedBehaviour finished = go.AddComponent<FinishedBehaviour>();
		main.TheFinishedBehaviour = finished;
		Transform w = Go("Window", go.transform).transform;
		main.TransformPanelFinishedWindow = w;
		Label("LabelTitle", w, 0f, 150f, "board finished");
		finished.StarCompleted1 = Sprite("Star1", w, -150f, 80f, "star-list-on");
		finished.StarCompleted2 = Sprite("Star2", w, 0f, 80f, "star-list-on");
		finished.StarCompleted3 = Sprite("Star3", w, 150f, 80f, "star-list-on");
		finished.LabelTime = Label("LabelTime", w, 0f, 20f);
		finished.LabelLastStar = Label("LabelLastStar", w, 150f, 20f);
		// Captions in order: boards, restart, next.
		finished.LabelButtons = new[]
		{
			Button("Finished.ButtonBoards", w, -180f, -140f, mainGo, "ButtonBoards", "boards").label,
			Button("Finished.ButtonRestart", w, 0f, -140f, mainGo, "ButtonRestart", "restart").label,
			Button("Finished.ButtonNext", w, 180f, -140f, mainGo, "ButtonNext", "next").label,
		};
	}

	static void BuildStars()
	{
		GameObject go = Panel("PanelStars", Z_STARS);
		main.TransformPanelStars = go.transform;
		StarsBehaviour stars = go.AddComponent<StarsBehaviour>();
		main.TheStarsBehaviour = stars;
		stars.StarAudioSource = go.AddComponent<AudioSource>();
		GameObject box = Go("Box", go.transform);
		Anchor(box, H.Right, V.Upper, -90f, -80f);
		stars.LabelStars = Label("LabelStars", box.transform, 20f, 0f);
	}

	/// <summary>The message pop-up and the download progress pop-up, both sliding in from the top.</summary>
	static void BuildPopups()
	{
		GameObject go = Panel("PanelPopupMessage", Z_POPUP);
		main.TransformPanelPopupMessage = go.transform;
		PopupMessageBehaviour popup = go.AddComponent<PopupMessageBehaviour>();
		main.ThePopupMessageBehaviour = popup;
		GameObject box = Go("Box", go.transform);
		Anchor(box, H.Center, V.Upper, 0f, -60f);
		popup.TransformIcon = Go("Icon", box.transform, -230f, 0f).transform;
		popup.SpriteIcon = Sprite("SpriteIcon", popup.TransformIcon, 0f, 0f, "info");
		popup.LabelMessage = Label("LabelMessage", box.transform, 30f, 0f);
		popup.LabelMessage.wordWrapWidth = 460;

		// The go and box variables are reused for the second pop-up.
		go = Panel("PanelPopupProgress", Z_PROGRESS);
		main.TransformPanelPopupProgress = go.transform;
		PopupProgressBehaviour progress = go.AddComponent<PopupProgressBehaviour>();
		main.ThePopupProgressBehaviour = progress;
		box = Go("Box", go.transform);
		Anchor(box, H.Center, V.Upper, 0f, -160f);
		progress.LabelMessage = Label("LabelMessage", box.transform, 0f, 20f);
		// Used as a progress bar; its collider is centred half its length along, so starting at
		// −200 it spans −200 to 200.
		progress.Scrollbar = Scrollbar("Scrollbar", box.transform, -200f, -20f, 400f, false);
	}

	static void BuildMessageBox()
	{
		GameObject go = Panel("PanelMessageBox", Z_MESSAGEBOX);
		main.TransformPanelMessageBox = go.transform;
		MessageBoxBehaviour box = go.AddComponent<MessageBoxBehaviour>();
		main.TheMessageBoxBehaviour = box;
		box.SpriteBlackBackground = ScreenSprite("BlackBackground", go.transform, 2f, Clear);
		box.SpriteBlackBackground.gameObject.layer = LAYER_GUI;
		// The full-screen background is put on the GUI layer with a BoxCollider, which its
		// GuiAnchor is given.
		box.SpriteBlackBackground.GetComponent<GuiAnchor>().boxCollider = box.SpriteBlackBackground.gameObject.AddComponent<BoxCollider>();

		Transform w = Go("Window", go.transform).transform;
		box.TransformWindow = w;
		box.LabelMessage = Label("LabelMessage", w, 0f, 70f);
		box.LabelMessage.wordWrapWidth = 600;
		UiButton confirm = Button("ButtonConfirm", w, -110f, -110f, go, "ButtonConfirm");
		box.GoButtonConfirm = confirm.go;
		box.LabelButtonConfirm = confirm.label;
		UiButton cancel = Button("ButtonCancel", w, 110f, -110f, go, "ButtonCancel");
		box.GoButtonCancel = cancel.go;
		box.LabelButtonCancel = cancel.label;
		// OK sends ButtonConfirm like the confirm button, and sits between confirm and cancel at x
		// 0.
		UiButton ok = Button("ButtonOK", w, 0f, -110f, go, "ButtonConfirm");
		box.GoButtonOK = ok.go;
		box.LabelButtonOK = ok.label;

		// The rating group starts inactive, with its own message and three buttons.
		box.GoRate = Go("Rate", w, 0f, 0f, 0f, false);
		box.LabelMessageRate = Label("LabelMessageRate", box.GoRate.transform, 0f, 70f);
		box.LabelMessageRate.wordWrapWidth = 600;
		Button("ButtonRateYes", box.GoRate.transform, -200f, -110f, go, "ButtonRateYes", "rate yes");
		Button("ButtonRateMaybe", box.GoRate.transform, 0f, -110f, go, "ButtonRateMaybe", "rate maybe");
		Button("ButtonRateNo", box.GoRate.transform, 200f, -110f, go, "ButtonRateNo", "rate no");

		box.GoTextInput = Go("TextInput", w, 0f, -20f, 0f, false);
		Keytk2dUITextInput input = box.GoTextInput.AddComponent<Keytk2dUITextInput>();
		box.TextInput = input;
		input.uiItem = Item(box.GoTextInput, 440f, 44f);
		// Input is capped at 40 characters.
		input.maxCharacterLength = 40;
		// Label and cursor both start left-anchored at −210, 10 pixels inside the 440-wide item's
		// left edge at −220.
		input.inputLabel = Label("LabelInput", box.GoTextInput.transform, -210f, 0f);
		input.inputLabel.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		box.LabelTextCursor = Label("LabelTextCursor", box.GoTextInput.transform, -210f, 0f, null, "|");
		box.LabelTextCursor.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		input.cursor = box.LabelTextCursor.transform;
	}
}
