using System;
using UnityEngine;
using static SceneKit;
using H = GuiAnchor.AnchorHorizontal;
using V = GuiAnchor.AnchorVertical;

/// <summary>
/// SceneMain as Unity would load it: the camera, the UI managers, the pool, SceneMain with its
/// gesture recognisers, the board with its undo list, the HUD, sound and music, the tutorial, every
/// panel, the prefabs the scripts spawn, and the network and error-report singletons unless an
/// earlier scene left them (they outlive their scene). Panels sit under the camera's anchor (the
/// screen centre), nearer the camera the higher they stack.
/// </summary>
public static partial class SceneMainBuilder
{
	const float Z_HUD = -10f, Z_LEFT = -12f, Z_NOMOREMATCHES = -14f, Z_STARTUP = -16f, Z_RIGHT = -20f, Z_BLACK = -22f,
		Z_FINISHED = -24f, Z_STARS = -26f, Z_TUTORIAL = -30f, Z_PROGRESS = -34f, Z_POPUP = -36f, Z_MESSAGEBOX = -40f, Z_OVERLAY = -90f;

	static readonly Color Clear = new Color(0f, 0f, 0f, 0f);
	static readonly Color PanelColor = new Color(0.1f, 0.1f, 0.1f, 0.9f);

	static SceneMain main;
	static GameObject mainGo;
	static Transform anchor;

	public static void Build()
	{
		GameObject goCamera = Go("CameraGame", null, 0f, 0f, -100f);
		Camera camera = goCamera.AddComponent<Camera>();
		camera.orthographic = true;
		tk2dCamera tk2dCam = goCamera.AddComponent<tk2dCamera>();
		anchor = Go("Anchor", goCamera.transform, 0f, 0f, 100f).transform;

		Add<tk2dUIAudioManager>("tk2dUIAudioManager", null).gameObject.AddComponent<AudioSource>();
		Add<SpawnPool>("PoolMain", null).poolName = "PoolMain";

		mainGo = Go("SceneMain", null);
		main = mainGo.AddComponent<SceneMain>();
		mainGo.AddComponent<TapRecognizer>();
		main.FingerGesturesDragRecognizer = mainGo.AddComponent<DragRecognizer>();
		mainGo.AddComponent<PinchRecognizer>();
		main.CameraGame = camera;
		main.tk2dCameraGame = tk2dCam;
		main.FontNormal = FontData("FontNormal", 32f);
		main.FontNormal26 = FontData("FontNormal26", 26f);
		Font = main.FontNormal;
		main.SpriteCollectionMain = MainCollection();

		BuildBoard();
		// Updated after the gesture recognisers and the board, so a tap that the board passes on
		// (the menu and hint buttons) reaches the board before the button's click acts.
		Add<tk2dUIManager>("tk2dUIManager", null).UICamera = camera;
		BuildHud();
		BuildSound();
		BuildTutorial();
		BuildPanels();
		BuildFacebook();
		// The Mac social plug-in's own GUI and event listener, as its demo scene has them.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
			Add<SocialNetworkingMacGUIManager>("SocialNetworkingMac", null).gameObject.AddComponent<SocialNetworkingMacEventListener>();
		if (NorvitiaNetwork.Instance == null)
			Go("NorvitiaNetwork", null).AddComponent<NorvitiaNetwork>();
		if (NorvitiaExceptionHandler.Instance == null)
			Go("NorvitiaExceptionHandler", null).AddComponent<NorvitiaExceptionHandler>();
	}

	static tk2dFontData FontData(string name, float lineHeight)
	{
		tk2dFontData font = Prefab(name).AddComponent<tk2dFontData>();
		font.lineHeight = lineHeight;
		return font;
	}

	/// <summary>The board (background behind, tiles in front), the tile and particle prefabs, and the undo list at the lower right.</summary>
	static void BuildBoard()
	{
		Board board = Add<Board>("Board", anchor);
		main.TheBoard = board;
		board.TransformBackground = Go("Background", board.transform, 0f, 0f, 50f).transform;
		main.SpriteBackground = Add<tk2dSprite>("SpriteBackground", board.TransformBackground);
		board.TransformTiles = Go("Tiles", board.transform).transform;
		board.SpriteCollectionDataMain = MainCollection();

		GameObject tile = Prefab("Tile");
		tile.tag = Globals.UNITY_TAG_TILE;
		Tile t = tile.AddComponent<Tile>();
		t.SpriteTile = tile.AddComponent<tk2dSprite>();
		t.TheBoxCollider = tile.AddComponent<BoxCollider>();
		board.PrefabTile = tile.transform;
		board.PrefabParticleMatch = Prefab("ParticleMatch").AddComponent<ParticleSystem>().transform;

		GameObject undoAnchor = Go("UndoListAnchor", anchor, 0f, 0f, -5f);
		Anchor(undoAnchor, H.Right, V.Lower, -45f, 50f);
		main.GoUndoList = Go("UndoList", undoAnchor.transform, SceneMain.UNDO_LIST_HIDDEN.x, SceneMain.UNDO_LIST_HIDDEN.y);
		board.SpriteUndoBackground = Sliced("UndoBackground", main.GoUndoList.transform, 0f, -Board.UNDO_BACKGROUND_HEIGHT / 2f, 1f,
			Board.UNDO_BACKGROUND_WIDTH, Board.UNDO_BACKGROUND_HEIGHT, new Color(0f, 0f, 0f, 0.5f));
		board.SpriteUndoBackground.anchor = tk2dBaseSprite.Anchor.LowerCenter;
		board.TransformUndoList = Go("UndoTiles", main.GoUndoList.transform).transform;
		board.ColliderUndoList = board.TransformUndoList.gameObject.AddComponent<BoxCollider>();
	}

	/// <summary>Menu and hint buttons, the time, the black screens and the few objects SceneMain only hides or destroys.</summary>
	static void BuildHud()
	{
		main.GoButtonMenu = Button("ButtonMenu", anchor, 0f, 0f, mainGo, "ButtonMenu", "menu", 90f, 40f).go;
		main.GoButtonMenu.transform.SetZ(Z_HUD);
		Anchor(main.GoButtonMenu, H.Left, V.Upper, 50f, -30f);

		GameObject hintAnchor = Go("HintAnchor", anchor, 0f, 0f, Z_HUD);
		Anchor(hintAnchor, H.Right, V.Upper, -50f, -30f);
		main.TransformHint = Go("Hint", hintAnchor.transform, SceneMain.POSITION_HINT_HIDDEN.x, 0f).transform;
		main.GoButtonHint = Button("ButtonHint", main.TransformHint, 0f, 0f, mainGo, "ButtonHint", "hint", 90f, 40f).go;
		main.GoButtonHint.SetActive(false);

		main.GoButtonGooglePlayLogin = Button("ButtonGooglePlusSignIn", anchor, 0f, 0f, mainGo, "ButtonGooglePlusSignIn", null, 60f, 60f).go;
		main.GoButtonGooglePlayLogin.transform.SetZ(Z_HUD);
		Anchor(main.GoButtonGooglePlayLogin, H.Left, V.Lower, 40f, 40f);

		GameObject time = Go("Time", anchor, 0f, 0f, Z_HUD);
		Anchor(time, H.Center, V.Upper, 0f, -24f);
		main.TextTime = Label("TextTime", time.transform, 0f, 0f, null, "00:00");
		main.TextTimeShadow = Label("TextTimeShadow", main.TextTime.transform, 2f, -2f, null, "00:00");
		main.TextTimeShadow.transform.SetZ(0.05f);
		main.TextTimeShadow.color = Color.black;

		main.TransformPanelFps = Go("PanelFps", anchor).transform;
		main.SpriteBlackBackground = ScreenSprite("BlackBackground", anchor, Z_BLACK, Clear);
		main.SpriteBlackBackground.gameObject.SetActive(false);
		main.SpriteOverlayBlackBackground = ScreenSprite("OverlayBlackBackground", anchor, Z_OVERLAY, Color.black);
	}

	/// <summary>Silent clips of a given length: the sound core's effects on eight sources, and the songs.</summary>
	static void BuildSound()
	{
		SoundCore sound = Add<SoundCore>("SoundCore", null);
		main.TheSoundCore = sound;
		sound.SoundTileMatch = Clip("SoundTileMatch", 0.6f);
		sound.SoundTileMatch2 = Clip("SoundTileMatch2", 0.5f);
		sound.SoundTileHit1 = Clip("SoundTileHit1", 0.2f);
		sound.SoundTileHit2 = Clip("SoundTileHit2", 0.2f);
		sound.SoundBoardFinished = Clip("SoundBoardFinished", 2f);
		sound.SoundGotStar = Clip("SoundGotStar", 0.5f);
		sound.SoundHint = Clip("SoundHint", 0.5f);
		sound.SoundStar = Clip("SoundStar", 0.6f);
		sound.SoundBuy = Clip("SoundBuy", 1f);
		sound.AudioSources = new AudioSource[8];
		for (int i = 0; i < sound.AudioSources.Length; i++)
			sound.AudioSources[i] = sound.gameObject.AddComponent<AudioSource>();

		MusicPlayer music = Add<MusicPlayer>("MusicPlayer", null);
		main.TheMusicPlayer = music;
		music.TheAudioSource = music.gameObject.AddComponent<AudioSource>();
		music.Songs = new[] { Clip("Song1", 150f), Clip("Song2", 170f), Clip("Song3", 190f) };
	}

	static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	/// <summary>The tutorial's prompts: the message band at the top, the undo prompt by the undo list, the hint prompt under the hint button.</summary>
	static void BuildTutorial()
	{
		Tutorial tutorial = Add<Tutorial>("Tutorial", anchor, 0f, 0f, Z_TUTORIAL);
		main.TheTutorial = tutorial;

		tutorial.GoTutorialMessage = Go("TutorialMessage", tutorial.transform, 0f, 0f, 0f, false);
		Anchor(tutorial.GoTutorialMessage, H.Center, V.Upper, 0f, -110f);
		tutorial.SpriteTutorialBackground = Sliced("Background", tutorial.GoTutorialMessage.transform, 0f, 0f, 0.2f, 900f, 100f, Clear);
		PromptLabels(tutorial.GoTutorialMessage.transform, out tutorial.LabelTutorialMessage, out tutorial.LabelTutorialMessageShadow);

		tutorial.GoTutorialUndoMessage = Go("TutorialUndoMessage", tutorial.transform, 0f, 0f, 0f, false);
		Anchor(tutorial.GoTutorialUndoMessage, H.Right, V.Lower, -260f, 110f);
		tutorial.SpriteTutorialUndoBackground = Sliced("Background", tutorial.GoTutorialUndoMessage.transform, 0f, 0f, 0.2f, 400f, 80f, new Color(0f, 0f, 0f, 0.5f));
		PromptLabels(tutorial.GoTutorialUndoMessage.transform, out tutorial.LabelTutorialUndoMessage, out tutorial.LabelTutorialUndoMessageShadow);

		GameObject hintAnchor = Go("TutorialHintAnchor", tutorial.transform);
		Anchor(hintAnchor, H.Right, V.Upper, -260f, -90f);
		tutorial.GoTutorialHintMessage = Go("TutorialHintMessage", hintAnchor.transform, Tutorial.HINT_HIDDEN.x, Tutorial.HINT_HIDDEN.y, 0f, false);
		PromptLabels(tutorial.GoTutorialHintMessage.transform, out tutorial.LabelTutorialHintMessage, out tutorial.LabelTutorialHintMessageShadow);
	}

	/// <summary>A wrapped white label over its black shadow, texts set by the code.</summary>
	static void PromptLabels(Transform parent, out tk2dTextMesh label, out tk2dTextMesh shadow)
	{
		label = Label("Label", parent, 0f, 0f);
		label.wordWrapWidth = 380;
		shadow = Label("Shadow", parent, 2f, -2f);
		shadow.transform.SetZ(0.1f);
		shadow.wordWrapWidth = 380;
		shadow.color = Color.black;
	}

	/// <summary>The platform's social backend (kept across loads) with the friend row prefab; builds without friends have none.</summary>
	static void BuildFacebook()
	{
		Type type = null;
		switch (NorvitiaPlatform.platformType)
		{
			case NorvitiaPlatform.PlatformType.MacAppStore: type = typeof(FacebookBehaviourMacAppStore); break;
			case NorvitiaPlatform.PlatformType.iOS: type = typeof(FacebookBehaviourIos); break;
			case NorvitiaPlatform.PlatformType.GooglePlay:
			case NorvitiaPlatform.PlatformType.Amazon:
			case NorvitiaPlatform.PlatformType.Samsung:
			case NorvitiaPlatform.PlatformType.Nook: type = typeof(FacebookBehaviourAndroid); break;
			case NorvitiaPlatform.PlatformType.WindowsStore: type = typeof(FacebookBehaviourWindowsStore); break;
			case NorvitiaPlatform.PlatformType.WindowsPhone: type = typeof(FacebookBehaviourWindowsPhone); break;
		}
		if (type == null || FacebookBehaviour.Instance != null)
			return;
		FacebookBehaviour facebook = (FacebookBehaviour)Go("FacebookBehaviour", null).AddComponent(type);

		GameObject row = Prefab("FriendItem");
		FriendItem item = row.AddComponent<FriendItem>();
		item.uiItem = Item(row, 760f, 58f);
		item.SpriteBackground = Sliced("Background", row.transform, 0f, 0f, 0.5f, 760f, 60f, FriendsBehaviour.ITEM_UNSELECTED_1);
		item.LabelPosition = Label("Position", row.transform, -330f, 0f);
		GameObject picture = Go("Picture", row.transform, -260f, 0f);
		item.SpriteTexture = picture.AddComponent<tk2dSpriteFromTexture>();
		item.DownloadTexture = picture.AddComponent<NorvitiaDownloadTexture>();
		item.LabelName = Label("Name", row.transform, 0f, 0f);
		item.SpriteStar = Sprite("Star", row.transform, 260f, 0f, "star-list-on");
		item.LabelStars = Label("Stars", row.transform, 320f, 0f);
		facebook.PrefabFriendItem = row.transform;
	}
}
